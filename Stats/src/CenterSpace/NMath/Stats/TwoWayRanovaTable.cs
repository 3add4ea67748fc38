/*
 * Builds a randomized-block ANOVA table on the two-factor table's columns and adds a Subjects row.
 * Factor A and the interaction are tested against the residual mean square through the inherited
 * helper. Factor B's F instead uses the Subjects mean square as its denominator. Rows are added in
 * the order A, Subjects, B, Interaction, Error, Total.
 */
using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Encapsulates an analysis of variance table for a randomized block design
  /// (RBD) with one random block factor and one 
  /// fixed treatment factor.
  /// </summary>
  [Serializable]
  public class TwoWayRanovaTable : TwoWayAnovaTable, ICloneable
  {
    #region Construction

    /// <summary>
    /// Runs the public base constructor, which sets the row-key header and the five standard
    /// columns.
    /// </summary>
    internal TwoWayRanovaTable()
      : base()
    {
    }
    
    internal TwoWayRanovaTable( Factor factorA, Factor factorB,
      DoubleVector subjectsSumsOfSquares, DoubleVector parameterSumsOfSquares,
      LinearRegressionAnova lrAnova )
      : this()
    {
      // The layout matches the base table: a-1 entries for A, then b-1 for B, then (a-1)(b-1) for
      // the interaction; the subject sums of squares arrive as a separate vector.
      Slice trtSlice = new Slice( 0, factorA.NumberOfLevels - 1 );
      DoubleVector ssA = parameterSumsOfSquares[trtSlice];
      
      AddAnovaRowForFactor( ssA, lrAnova, factorA.Name );

      // add subjects row.
      int subjectsDf = subjectsSumsOfSquares.Length;

      // Compute factor sum of squares
      double ss = NMathFunctions.Sum( subjectsSumsOfSquares );
      // The Subjects mean square must be computed before factor B's row, because B's F statistic
      // divides by it; the Subjects row itself has no F or p.
      double subjectsMs = ss / subjectsDf;

      DataFrame subjectsRow = AddRow( SubjectsRowKey, new object[]
      {
        subjectsDf, ss, subjectsMs, StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue
      } );

      // factor B is tested against the subjects mean square
      trtSlice.Set( factorA.NumberOfLevels - 1, factorB.NumberOfLevels - 1, 1 );
      DoubleVector ssB = parameterSumsOfSquares[trtSlice];
      int df = ssB.Length;
      ss = NMathFunctions.Sum(ssB);
      double ms = ss / df;
      double fStat = ms / subjectsMs;

      // The numerator df is the length of B's block, and the denominator df is the length of the
      // subjects vector.
      FDistribution fDist = new FDistribution( df, subjectsDf );
      double p = 1.0 - fDist.CDF( fStat );

      DataFrame trtRow = AddRow( factorB.Name, new object[]
      {
        df, ss, ms, fStat, p
      } );

      trtSlice.Set( factorA.NumberOfLevels + factorB.NumberOfLevels - 2,
        (factorA.NumberOfLevels - 1) * (factorB.NumberOfLevels - 1), 1 );
      DoubleVector ssInteraction = parameterSumsOfSquares[trtSlice];

      AddAnovaRowForFactor( ssInteraction, lrAnova, TwoWayAnovaTable.InteractionRowKey);

      ss = lrAnova.ResidualSumOfSquares;
      df = lrAnova.ErrorDegreesOfFreedom;
      ms = ss / df;
      DataFrame errorRow = AddRow( TwoWayAnovaTable.ErrorRowKey, new object[]
      {
        df, ss, ms, StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue
      } );

      DataFrame totalRow = AddRow( TwoWayAnovaTable.TotalRowKey, new object[]
      {
        lrAnova.ErrorDegreesOfFreedom + lrAnova.ModelDegreesOfFreedom,
        lrAnova.ResidualSumOfSquares + lrAnova.RegressionSumOfSquares, 
        StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue, 
        StatsSettings.NumericMissingValue
      } );
    }
    #endregion // Construction

    #region Public Methods and Properties

    /// <summary>
    /// Row key for the subjects row, which the three getters below read.
    /// </summary>
    public static readonly string SubjectsRowKey = "Subjects";

    public double SubjectsSumOfSquares
    {
      get { return SumOfSquares( SubjectsRowKey ); }
    }

    public int SubjectsDegreesOfFreedom
    {
      get { return DegreesOfFreedom( SubjectsRowKey ); }
    }

    public double SubjectsMeanSquare
    {
      get { return MeanSquare( SubjectsRowKey ); }
    }

    #endregion //  Public Methods and Properties
  }
}
