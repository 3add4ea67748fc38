using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class TwoWayAnovaTests
  {
    // A frame of two factor columns ("A", "B") and a numeric column ("Y"); cells are "a|b:y,y;".
    static DataFrame Frame( string cells )
    {
      var a = new DFStringColumn( "A" );
      var b = new DFStringColumn( "B" );
      var y = new DFNumericColumn( "Y" );
      foreach ( string cell in cells.Split( ';', StringSplitOptions.RemoveEmptyEntries ) )
      {
        string[] parts = cell.Split( ':' );
        string[] levels = parts[0].Split( '|' );
        foreach ( string value in parts[1].Split( ',' ) )
        {
          a.Add( levels[0] );
          b.Add( levels[1] );
          y.Add( double.Parse( value, System.Globalization.CultureInfo.InvariantCulture ) );
        }
      }
      return new DataFrame().AddColumn( a ).AddColumn( b ).AddColumn( y );
    }

    // Upper tail of F(1, v) = two-sided t(v) tail at t = sqrt(F), closed forms of the t CDF with
    // theta = atan(t / sqrt v): v = 2: sin; v = 4: sin (1 + c^2/2); v = 6: sin (1 + c^2/2 + 3c^4/8).
    static double P1( double f, int v )
    {
      double th = Math.Atan( Math.Sqrt( f / v ) ), c2 = Math.Cos( th ) * Math.Cos( th );
      double sum = v == 2 ? 1 : v == 4 ? 1 + c2 / 2 : 1 + c2 / 2 + 3 * c2 * c2 / 8;
      return 1 - Math.Sin( th ) * sum;
    }

    static void Row( TwoWayAnovaTable t, string key, int df, double ss, double f, double p )
    {
      Assert.Equal( df, t.DegreesOfFreedom( key ) );
      Assert.Equal( ss, t.SumOfSquares( key ), 1e-9 );
      Assert.Equal( ss / df, t.MeanSquare( key ), 1e-9 );
      Assert.Equal( f, t.Fstatistic( key ), 1e-8 );
      Assert.Equal( p, t.FstatisticPvalue( key ), 1e-7 );
    }

    // 2 x 3, two replicates, each cell mean -/+ 1.
    const string Balanced = "a1|b1:1,3;a1|b2:4,6;a1|b3:7,9;a2|b1:2,4;a2|b2:3,5;a2|b3:10,12;";

    [Fact]
    public void BalancedTwoWayAnova()
    {
      var anova = new TwoWayAnova( Frame( Balanced ), 0, 1, 2 );
      TwoWayAnovaTable t = anova.AnovaTable;
      // Hand calculation: cell means 2 5 8 / 3 4 11, row means 5 6, column means 2.5 4.5 9.5,
      // grand mean 5.5. SSA = 6 (0.5^2 + 0.5^2) = 3, SSB = 4 (9 + 1 + 16) = 104, interaction
      // residuals 0 1 -1 / 0 -1 1 give SSAB = 2 * 4 = 8, SSE = 12 (df 6, MSE 2).
      // F(2, 6) upper tail is (1 + 2F/6)^-3.
      Row( t, "A", 1, 3, 1.5, P1( 1.5, 6 ) );
      Row( t, "B", 2, 104, 26, Math.Pow( 1 + 52.0 / 6, -3 ) );
      Row( t, TwoWayAnovaTable.InteractionRowKey, 2, 8, 2, Math.Pow( 1 + 4.0 / 6, -3 ) );
      Assert.Equal( 6, t.ErrorDegreesOfFreedom );
      Assert.Equal( 12, t.ErrorSumOfSquares, 1e-9 );
      Assert.Equal( 2, t.ErrorMeanSquare, 1e-9 );
      Assert.Equal( 11, t.TotalDegreesOfFreedom );
      Assert.Equal( 127, t.TotalSumOfSquares, 1e-9 );
      Assert.Equal( 5.5, anova.GrandMean, 1e-9 );
      Assert.Equal( 5, anova.GetMeanForCell( "A", "a1", "B", "b2" ), 1e-12 );
      Assert.Equal( 11, anova.GetMeanForCell( "B", "b3", "A", "a2" ), 1e-12 );
      Assert.Equal( 4.5, anova.GetMeanForFactorLevel( "B", "b2" ), 1e-12 );
    }

    // 2 x 2 with cell sizes 3 2 / 1 2: cell means 3 5 / 6 9, within-cell SS 8 + 2 + 0 + 2 = 12.
    const string Unbalanced = "a1|b1:1,3,5;a1|b2:4,6;a2|b1:6;a2|b2:8,10;";

    // Definitions, with cell means m and sizes n:
    // Type I A = n1 n2 / N (row mean difference)^2 = 15/8 * 4.2^2 = 33.075.
    // B | A = (sum w d)^2 / sum w, w = n_i1 n_i2 / (n_i1 + n_i2), d = m_i1 - m_i2 within each row:
    // (1.2 (-2) + 2/3 (-3))^2 / (28/15) = 363/35; A | B the same by columns: 6.25^2 / 1.75 = 625/28.
    // Type III: L^2 / sum(1/n) with the unweighted contrast L, sum(1/n) = 7/3:
    // A: L = 3 + 5 - 6 - 9 = -7 -> 21; B: L = 3 - 5 + 6 - 9 = -5 -> 75/7;
    // AB: L = 3 - 5 - 6 + 9 = 1 -> 3/7, which is also the model SS 43.875 - 33.075 - 363/35.
    [Theory]
    [InlineData( 1, true, 33.075, 363.0 / 35 )]
    [InlineData( 1, false, 33.075, 363.0 / 35 )]
    [InlineData( 2, true, 625.0 / 28, 363.0 / 35 )]
    [InlineData( 2, false, 625.0 / 28, 363.0 / 35 )]
    [InlineData( 3, true, 21, 75.0 / 7 )]
    [InlineData( 3, false, 21, 75.0 / 7 )]
    public void UnbalancedTypesOfSumsOfSquares( int type, bool full, double ssA, double ssB )
    {
      DataFrame data = Frame( Unbalanced );
      TwoWayAnovaUnbalanced anova = type == 1 ? new TwoWayAnovaTypeI( data, 0, 1, 2, full )
        : type == 2 ? (TwoWayAnovaUnbalanced)new TwoWayAnovaTypeII( data, 0, 1, 2, full )
        : new TwoWayAnovaTypeIII( data, 0, 1, 2, full );
      TwoWayAnovaUnbalancedTable t = anova.AnovaTable;
      // Error: within-cell SS 12 on 8 - 4 = 4 df, MSE 3; each term has 1 df, F = SS / 3.
      Row( t, "A", 1, ssA, ssA / 3, P1( ssA / 3, 4 ) );
      Row( t, "B", 1, ssB, ssB / 3, P1( ssB / 3, 4 ) );
      Row( t, TwoWayAnovaTable.InteractionRowKey, 1, 3.0 / 7, 1.0 / 7, P1( 1.0 / 7, 4 ) );
      Assert.Equal( 4, t.ErrorDegreesOfFreedom );
      Assert.Equal( 12, t.ErrorSumOfSquares, 1e-9 );
      // Effect coding of a full cell-means model: the intercept is the unweighted mean of the cell
      // means, (3 + 5 + 6 + 9) / 4.
      Assert.Equal( 5.75, anova.GrandMean, 1e-9 );
    }

    [Fact]
    public void TypeIIIFactorBParameterWithoutFullIncrementalSumsOfSquares()
    {
      // Effect coding on Unbalanced: b1's parameter is (m11 - m12 + m21 - m22) / 4 = -1.25 with
      // variance MSE sum(1/n) / 16 = 3 (7/3) / 16 = 7/16 on 4 df; t^2 = 25/7, B's F in the table.
      AnovaRegressionFactorParam b = new TwoWayAnovaTypeIII( Frame( Unbalanced ), 0, 1, 2, false ).FactorBRegressionFactorParameters[0];
      Assert.Equal( -1.25, b.Value, 1e-9 );
      Assert.Equal( Math.Sqrt( 7 / 16.0 ), b.StandardError, 1e-9 );
      Assert.Equal( P1( 25 / 7.0, 4 ), b.TStatisticPValue( 0 ), 1e-7 );
    }

    [Fact]
    public void ParameterClonesCopyEveryField()
    {
      // Beta is value sd(column) / sd(Y). On Unbalanced the a1 and a1 x b1 columns are +1 five
      // times and -1 three times (squared deviations 7.5), Y's squared deviations 43.875 + 12;
      // the values are -1.75 and (3 - 5 - 6 + 9) / 4 = 0.25.
      var anova = new TwoWayAnovaTypeIII( Frame( Unbalanced ), 0, 1, 2 );
      double scale = Math.Sqrt( 7.5 / 55.875 );
      Assert.Equal( -1.75 * scale, ( (AnovaRegressionFactorParam)anova.FactorARegressionFactorParameters[0].Clone() ).Beta, 1e-9 );
      Assert.Equal( 0.25 * scale, ( (AnovaRegressionInteractionParam)anova.InteractionRegressionFactorParameters[0].Clone() ).Beta, 1e-9 );
      Assert.Equal( -0.1511, ( (AnovaRegressionParameter)new AnovaRegressionParameter( 1, 2, 0.5, 3, 4, -0.1511 ).Clone() ).Beta );
      // A subject parameter's copy keeps its factor name, level, encoding and beta, so it is
      // Equals to the original.
      AnovaRegressionSubjectParam subject = new TwoWayRanova( Frame( "t1|g1:2,4,6;t2|g1:4,8,6;t1|g2:5,7,9;t2|g2:9,9,15;" ), 0, 1, 2 ).RegressionSubjectParameters[0];
      var copy = (AnovaRegressionSubjectParam)subject.Clone();
      Assert.True( copy.Equals( subject ) );
      Assert.Equal( new[] { subject.Encoding, subject.Beta }, new[] { copy.Encoding, copy.Beta } );
    }

    [Fact]
    public void InteractionParameterHashIgnoresFactorOrder()
    {
      // Equals ignores the order of the two factors, so the hash must too: with the factor columns
      // swapped, (A = a1, B = b1) becomes (B = b1, A = a1).
      DataFrame data = Frame( Unbalanced );
      AnovaRegressionInteractionParam ab = new TwoWayAnovaTypeIII( data, 0, 1, 2 ).InteractionRegressionFactorParameters[0];
      AnovaRegressionInteractionParam ba = new TwoWayAnovaTypeIII( data, 1, 0, 2 ).InteractionRegressionFactorParameters[0];
      Assert.True( ab.Equals( ba ) );
      Assert.Equal( ab.GetHashCode(), ba.GetHashCode() );
    }

    [Fact]
    public void UnbalancedClassOnBalancedDataGivesTheBalancedTable()
    {
      // Same hand calculation as BalancedTwoWayAnova.
      TwoWayAnovaUnbalancedTable t = new TwoWayAnovaTypeIII( Frame( Balanced ), 0, 1, 2 ).AnovaTable;
      Row( t, "A", 1, 3, 1.5, P1( 1.5, 6 ) );
      Row( t, "B", 2, 104, 26, Math.Pow( 1 + 52.0 / 6, -3 ) );
      Row( t, TwoWayAnovaTable.InteractionRowKey, 2, 8, 2, Math.Pow( 1 + 4.0 / 6, -3 ) );
      Assert.Equal( 12, t.ErrorSumOfSquares, 1e-9 );
    }

    [Fact]
    public void RepeatedMeasuresOneFactorRepeated()
    {
      // Treatment T (repeated, t1 t2) on subjects nested in groups G; the k-th row of each cell
      // is subject k of its group. Group g1: (2,4) (4,8) (6,6); group g2: (5,9) (7,9) (9,15).
      DataFrame data = Frame( "t1|g1:2,4,6;t2|g1:4,8,6;t1|g2:5,7,9;t2|g2:9,9,15;" );
      TwoWayRanovaTable t = new TwoWayRanova( data, 0, 1, 2 ).RanovaTable;
      // Split-plot definitions: SST 126 = T 27 + G 48 + subjects within G 40 (df 4, MS 10)
      // + T x G 3 + error (T x subjects) 8 (df 4, MS 2). G is tested against subjects.
      Row( t, "A", 1, 27, 13.5, P1( 13.5, 4 ) );
      Row( t, "B", 1, 48, 4.8, P1( 4.8, 4 ) );
      Row( t, TwoWayAnovaTable.InteractionRowKey, 1, 3, 1.5, P1( 1.5, 4 ) );
      Assert.Equal( 4, t.SubjectsDegreesOfFreedom );
      Assert.Equal( 40, t.SubjectsSumOfSquares, 1e-9 );
      Assert.Equal( 4, t.ErrorDegreesOfFreedom );
      Assert.Equal( 8, t.ErrorSumOfSquares, 1e-9 );
      Assert.Equal( 126, t.TotalSumOfSquares, 1e-9 );
      // Subject parameters 1-2 code g1 (the first level of G), 3-4 code g2; each is the subject
      // mean less its group mean: g1 subjects 3, 6, 6 about 5, g2 subjects 7, 8, 12 about 9.
      AnovaRegressionSubjectParam[] subjects = new TwoWayRanova( data, 0, 1, 2 ).RegressionSubjectParameters;
      for ( int i = 0; i < 4; i++ )
      {
        Assert.Equal( i < 2 ? "g1" : "g2", subjects[i].FactorLevel );
        Assert.Equal( new double[] { -2, 1, -2, -1 }[i], subjects[i].Value, 1e-9 );
      }
    }

    [Fact]
    public void RepeatedMeasuresBothFactorsRepeated()
    {
      // Three subjects each measured in all four A x B cells (k-th row of a cell = subject k):
      // s1: 3 5 6 10, s2: 5 7 8 14, s3: 4 6 10 12 for a1b1 a1b2 a2b1 a2b2.
      DataFrame data = Frame( "a1|b1:3,5,4;a1|b2:5,7,6;a2|b1:6,8,10;a2|b2:10,14,12;" );
      TwoWayRanovaTwoTable t = new TwoWayRanovaTwo( data, 0, 1, 2 ).RanovaTable;
      // Definitions: SST 125 = subjects 14 + A 75 + B 27 + AB 3 + A x S 2 + B x S 2 + error 2,
      // each error term on 2 df (MS 1). A is tested against A x S, B against B x S, AB against
      // the error; F(1, 2) upper tail is 1 - sqrt(F / (F + 2)).
      Row( t, "A", 1, 75, 75, P1( 75, 2 ) );
      Row( t, "B", 1, 27, 27, P1( 27, 2 ) );
      Row( t, TwoWayAnovaTable.InteractionRowKey, 1, 3, 3, P1( 3, 2 ) );
      Assert.Equal( 2, t.SubjectInteractionSumOfSquares( "A" ), 1e-9 );
      Assert.Equal( 2, t.SubjectInteractionDegreesOfFreedom( "B" ) );
      Assert.Equal( 1, t.SubjectInteractionMeanSquare( "B" ), 1e-9 );
      Assert.Equal( 2, t.ErrorDegreesOfFreedom );
      Assert.Equal( 2, t.ErrorSumOfSquares, 1e-9 );
    }

    [Theory]
    [InlineData( 0, 1, 0, typeof( InvalidArgumentException ) )]  // data column holds strings
    [InlineData( 0, 2, 2, typeof( NMathException ) )]            // "factor" of distinct values: empty cells
    [InlineData( 0, 1, 3, typeof( ArgumentOutOfRangeException ) )] // no such column
    public void WrongColumnIndex( int a, int b, int y, Type expected )
    {
      Exception e = Record.Exception( () => new TwoWayAnova( Frame( Balanced ), a, b, y ) );
      Assert.IsType( expected, e );
    }

    [Fact]
    public void MissingDataIsRejected()
    {
      Assert.Throws<InvalidArgumentException>( () => new TwoWayAnova( Frame( Balanced + "a1|b1:NaN;" ), 0, 1, 2 ) );
    }
  }
}
