/*
 * Builds an ANOVA table in which each main effect is tested against its own factor-by-subject
 * interaction. Factor A's F divides by the A-by-subject mean square, and factor B's F divides by
 * the B-by-subject mean square. The A-by-B interaction is tested against the residual through the
 * inherited helper. The two subject-interaction rows are keyed by factor name plus a suffix and
 * carry NaN for F and p, as do the error and total rows.
 */
using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Encapsulates an analysis of variance table for a RBD with one random block 
  /// factor and one  fixed treatment factor.
  /// </summary>
  [Serializable]
  public class TwoWayRanovaTwoTable : TwoWayAnovaTable, ICloneable
  {
    #region Construction

    internal TwoWayRanovaTwoTable()
    : base()
    {
    }

    internal TwoWayRanovaTwoTable( Factor factorA, Factor factorB,
      DoubleVector trtSumsSq, DoubleVector blockSumSq, DoubleVector interactionSumSq, 
      DoubleVector subject1SumSq, DoubleVector subject2SumSq, 
         LinearRegressionAnova lrAnova )
      : this()
    {
      // Each subject-interaction vector holds one sum of squares per parameter, so its length is
      // the degrees of freedom; both mean squares are computed first because they are the F
      // denominators.
      int subject1Df = subject1SumSq.Length;
      double subject1Ss = NMathFunctions.Sum( subject1SumSq );
      double subject1Ms = subject1Ss / subject1Df;

      int subject2Df = subject2SumSq.Length;
      double subject2Ss = NMathFunctions.Sum( subject2SumSq );
      double subject2Ms = subject2Ss / subject2Df;

      // calculate sum of squares, df, and ms for factor A
      double ss = NMathFunctions.Sum( trtSumsSq );
      int df = trtSumsSq.Length;
      double ms = ss / df;

      // For example, an A block of [3, 5] gives SS 8, df 2 and MS 4; with an A-by-subject mean
      // square of 2, F is 2, tested on F(2, length of subject1SumSq).
      double fstat = ms / subject1Ms;

      FDistribution fDist = new FDistribution( df, subject1Df );
      double p = 1.0 - fDist.CDF( fstat );

      DataFrame factorARow = AddRow( factorA.Name, new object[]{ df, ss, ms, fstat, p } );


      // calculate sum of squares for block.
      ss = NMathFunctions.Sum( blockSumSq );
      df = blockSumSq.Length;
      ms = ss / df;

      fstat = ms / subject2Ms;

      fDist = new FDistribution( df, subject2Df );
      p = 1.0 - fDist.CDF( fstat );

      DataFrame factorBRow2 = AddRow( factorB.Name, new object[]{ df, ss, ms, fstat, p } );


      // Calculate interaction correctly.

      AddAnovaRowForFactor( interactionSumSq, lrAnova, TwoWayAnovaTable.InteractionRowKey );

      // B's subject-interaction row is added before A's; lookups go by key, so this order affects
      // only how the table is displayed.
      DataFrame factorBRow = AddRow( factorB.Name + SubjectInteractionSuffix, 
        new object[]{ subject2Df, subject2Ss, subject2Ms, double.NaN, double.NaN } );

      factorARow = AddRow( factorA.Name + SubjectInteractionSuffix, 
        new object[]{ subject1Df, subject1Ss, subject1Ms, double.NaN, double.NaN } );

      // calculate error sum of squares.
      double sumSquares = lrAnova.ResidualSumOfSquares;
      df = lrAnova.ErrorDegreesOfFreedom;
      ms = sumSquares / df;

      DataFrame errorRow = AddRow( TwoWayAnovaTable.ErrorRowKey, new object[]{
        df,
          sumSquares, ms, double.NaN, double.NaN } );

      DataFrame totalRow = AddRow( TwoWayAnovaTable.TotalRowKey, new object[]
      {
        lrAnova.ErrorDegreesOfFreedom + lrAnova.ModelDegreesOfFreedom,
          lrAnova.ResidualSumOfSquares + lrAnova.RegressionSumOfSquares, 
          double.NaN, double.NaN, double.NaN
      } );
    }

    #endregion // Construction

    /// <summary>
    /// Appended to a factor name to form the key of that factor's subject-interaction row.
    /// </summary>
    private static readonly string SubjectInteractionSuffix = ", Subject Interaction";

    public double SubjectInteractionSumOfSquares(string factorName )
    {
      string key = factorName + SubjectInteractionSuffix;
      return SumOfSquares( key );
    }


    /// <summary>
    /// Returns the integer degrees of freedom widened to double.
    /// </summary>
    public double SubjectInteractionDegreesOfFreedom( string factorName )
    {
      string key = factorName + SubjectInteractionSuffix;
      return DegreesOfFreedom( key );
    }

    public double SubjectInteractionMeanSquare( string factorName )
    {
      string key = factorName + SubjectInteractionSuffix;
      return MeanSquare( key );
    }

  }
}
