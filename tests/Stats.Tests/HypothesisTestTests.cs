using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class HypothesisTestTests
  {
    // Shapiro & Wilk (1965), Biometrika 52, 591-611: weights in pounds of eleven men. Their Table 5
    // coefficients give W = 70.08^2 / 6226 = 0.7888 (printed as W = .79), below the 1% point .792
    // of their Table 6 for n = 11.
    static readonly int[] Weights = { 148, 154, 158, 160, 161, 162, 166, 170, 182, 195, 236 };
    // Expected normal order statistics for n = 10, rounded: a sample that looks normal.
    static readonly double[] NormalScores = { -1.55, -1.0, -0.66, -0.38, -0.12, 0.12, 0.38, 0.66, 1.0, 1.55 };

    // {10, 12, 14}, mu0 = 10: xbar = 12, s = 2, SEM = 2/sqrt(3), t = sqrt(3), df = 2. For df = 2
    // the t CDF is 1/2 + t / (2 sqrt(2 + t^2)) and its inverse (2p - 1) / sqrt(2p(1 - p)).
    [Theory]
    [InlineData( HypothesisType.TwoSided, 0.2254033, 7.0317246, 16.9682754 )]
    [InlineData( HypothesisType.Right, 0.1127017, 8.6282911, double.PositiveInfinity )]
    [InlineData( HypothesisType.Left, 0.8872983, double.NegativeInfinity, 15.3717089 )]
    public void OneSampleTTest( HypothesisType type, double p, double lower, double upper )
    {
      var test = new OneSampleTTest( new double[] { 10, 12, 14 }, 10, 0.05, type );
      Assert.Equal( Math.Sqrt( 3 ), test.Statistic, 1e-9 );
      Assert.Equal( 2, test.DegreesOfFreedom );
      Assert.Equal( p, test.P, 1e-6 );
      Assert.Equal( lower, test.LowerConfidenceLimit, 1e-5 );
      Assert.Equal( upper, test.UpperConfidenceLimit, 1e-5 );
      Assert.False( test.Reject );
      test.Alpha = 0.25;
      Assert.Equal( type != HypothesisType.Left, test.Reject );
      // The same sample as a data-frame column.
      var column = new OneSampleTTest( new DFNumericColumn( "x", 10, 12, 14 ), 10, 0.05, type );
      Assert.Equal( test.P, column.P, 1e-12 );
    }

    // {9, 11, 13, 15}, mu0 = 10, sigma = 2: SEM = 1, z = 2; Phi(2) = 0.9772499, z(0.975) = 1.959964.
    [Fact]
    public void OneSampleZTest()
    {
      var test = new OneSampleZTest( new DoubleVector( 9, 11, 13, 15 ), 10, 2, 0.05, HypothesisType.TwoSided );
      Assert.Equal( 2.0, test.Statistic, 1e-12 );
      Assert.Equal( 0.0455003, test.PValue, 1e-6 );
      Assert.True( test.Reject );
      Assert.Equal( 10.040036, test.LowerConfidenceLimit, 1e-5 );
      Assert.Equal( 13.959964, test.UpperConfidenceLimit, 1e-5 );
      test.Type = HypothesisType.Right;
      Assert.Equal( 0.0227501, test.PValue, 1e-6 );
      test.Type = HypothesisType.Left;
      Assert.Equal( 0.9772499, test.PValue, 1e-6 );
      test.Alpha = 0.01;
      Assert.False( test.Reject );
    }

    [Fact]
    public void OneSampleTestsRefuseTooFewObservations()
    {
      // t needs two non-NaN values, z one; a zero standard error is refused too.
      Assert.Throws<InvalidArgumentException>( () => new OneSampleTTest( new[] { 3, double.NaN }, 0 ) );
      Assert.Throws<InvalidArgumentException>( () => new OneSampleZTest( 10, 0, 10, 1 ) );
      Assert.Throws<InvalidArgumentException>( () => new OneSampleTTest( new[] { 4, 4, 4 }, 0 ) );
    }

    [Fact]
    public void ShapiroWilkTest()
    {
      var skewed = new ShapiroWilkTest( Weights );
      Assert.Equal( 0.7888, skewed.Statistic, 0.002 );
      Assert.True( skewed.P < 0.01 );   // W is below the published 1% point
      Assert.True( skewed.Reject );
      var normal = new ShapiroWilkTest( NormalScores );
      Assert.True( normal.Statistic > 0.97 );
      Assert.False( normal.Reject );
      Assert.Throws<InvalidArgumentException>( () => new ShapiroWilkTest( new[] { 1.0, 2.0, double.NaN } ) );
    }

    [Fact]
    public void AndersonDarlingTest()
    {
      // Hand calculation from the definition A^2 = -n - (1/n) sum (2i - 1)[ln F(y_i) + ln(1 - F(y_n+1-i))]
      // on the weights: A^2 = 0.94677, A* = A^2 (1 + 0.75/n + 2.25/n^2) = 1.02893. D'Agostino & Stephens
      // (1986), Goodness-of-Fit Techniques, Table 4.7 (normal, both parameters estimated) gives the
      // upper points 0.873 (2.5%) and 1.035 (1%) for A*, so P lies between 0.01 and 0.025.
      var skewed = new OneSampleAndersonDarlingTest( Weights, 0.05 );
      Assert.Equal( 0.94677, skewed.Statistic, 1e-4 );
      Assert.Equal( 1.02893, skewed.StatisticStar, 1e-4 );
      Assert.InRange( skewed.P, 0.01, 0.025 );
      Assert.True( skewed.Reject );
      Assert.True( skewed.IsGood );
      // Normal scores: A* = 0.0858 by the same hand calculation, far below the 10% point 0.631.
      var normal = new OneSampleAndersonDarlingTest( NormalScores, 0.05 );
      Assert.Equal( 0.0858, normal.StatisticStar, 1e-3 );
      Assert.True( normal.P > 0.1 );
      Assert.False( normal.Reject );
      Assert.Throws<InvalidArgumentException>( () => new OneSampleAndersonDarlingTest( new[] { 1.0, 2, 3, 4 } ) );
    }

    // Differences {1, -2, 3, 4, 5}: W+ = 13. Of the 32 sign patterns of ranks 1..5, 3 have a positive
    // rank sum >= 13 and 2 have one >= 14, so P(W >= 13) = 3/32 and P(W <= 13) = 30/32.
    [Theory]
    [InlineData( HypothesisType.Right, 3 / 32.0 )]
    [InlineData( HypothesisType.Left, 30 / 32.0 )]
    [InlineData( HypothesisType.TwoSided, 6 / 32.0 )]
    public void WilcoxonSignedRankExact( HypothesisType type, double p )
    {
      var test = new WilcoxonSignedRankTest( new double[] { 2, 0, 5, 4, 6 }, new double[] { 1, 2, 2, 0, 1 }, 0.05, type, true );
      Assert.Equal( 13, test.Statistic );
      Assert.Equal( p, test.P, 1e-12 );
    }

    [Fact]
    public void WilcoxonSignedRankTiesAndZerosNormalApproximation()
    {
      // Differences {2, 0, 5, -2, 6, 1}: the zero is dropped, |2| ties at rank 2.5, W+ = 12.5, n = 5.
      // sigma^2 = 5*6*11/24 - (2^3 - 2)/48 = 13.625; z = (12.5 - 7.5 - 0.5)/sigma = 1.219114.
      var test = new WilcoxonSignedRankTest( new[] { 3, 5, 9, 1, 8, 2 }, new[] { 1, 5, 4, 3, 2, 1 } );
      Assert.Equal( 5, test.N );
      Assert.Equal( new[] { 2.5, 4, -2.5, 5, 1 }, test.SignedRanks.ToArray() );
      Assert.Equal( 12.5, test.Statistic );
      Assert.Equal( 0.2228010, test.P, 1e-6 );
      Assert.Throws<InvalidArgumentException>( () => new WilcoxonSignedRankTest( new[] { 1, 2 }, new[] { 1, 2 } ) );
      // n = 1100: signs + - - + in each run of four ranks, and rank 1100 negative, give
      // W+ = 1100*1101/4 - 1100; sigma^2 = 1100*1101*2201/24, z = (-1100 + 0.5)/sigma = -0.1043280,
      // two-sided P = 2 Phi(z) = 0.9169091.
      var d = new double[1100];
      for ( int i = 1; i <= 1100; i++ )
        d[i - 1] = ( i % 4 == 1 || i % 4 == 0 ) && i < 1100 ? i : -i;
      Assert.Equal( 0.9169091, new WilcoxonSignedRankTest( d, new double[1100] ).P, 1e-6 );
    }

    [Fact]
    public void WilcoxonSignedRankRecomputesWhenASettingChanges()
    {
      // Differences {1, -2, 3, 4, 5} as in WilcoxonSignedRankExact: left tail P(W <= 13) = 30/32.
      var test = new WilcoxonSignedRankTest( new double[] { 2, 0, 5, 4, 6 }, new double[] { 1, 2, 2, 0, 1 }, 0.05, HypothesisType.TwoSided, true );
      test.Type = HypothesisType.Left;
      Assert.Equal( 30 / 32.0, test.P, 1e-12 );
      // Normal approximation, left tail: z = (13 - 7.5 + 0.5) / sqrt(5*6*11/24) = 1.618080, Phi(z) = 0.947177.
      test.ExactPValue = false;
      Assert.Equal( 0.947177, test.P, 1e-6 );
    }

    [Fact]
    public void TwoSampleFTest()
    {
      // s1^2 = 2.5, s2^2 = 4: F = 0.625 on (4, 2) df. For 2 denominator df the CDF is
      // (d1 x / (d1 x + 2))^(d1/2) = (5/9)^2, and its 97.5% and 2.5% points are 39.24842 and 0.093904.
      var test = new TwoSampleFTest( new double[] { 1, 2, 3, 4, 5 }, new double[] { 2, 4, 6 }, 0.05, HypothesisType.TwoSided );
      Assert.Equal( 0.625, test.Statistic, 1e-12 );
      Assert.Equal( 4, test.DegreesOfFreedom1 );
      Assert.Equal( 2, test.DegreesOfFreedom2 );
      Assert.Equal( 50 / 81.0, test.P, 1e-6 );
      Assert.Equal( 0.0159242, test.LowerConfidenceLimit, 1e-6 );
      Assert.Equal( 6.655694, test.UpperConfidenceLimit, 1e-4 );
      Assert.Throws<InvalidArgumentException>( () => new TwoSampleFTest( 1, 1, 1, 5 ) );
    }

    [Fact]
    public void TwoSampleKSTest()
    {
      // The empirical CDFs differ most after 1.5: 5/5 against 2/6, so D = 2/3. Ne = 30/11 and
      // lambda = (sqrt(Ne) + 0.12 + 0.11/sqrt(Ne)) D = 1.225369; 2 sum (-1)^(j-1) exp(-2 j^2 lambda^2) = 0.0992578.
      double[] a = { 0.1, 0.4, 0.7, 1.2, 1.5 }, b = { 0.9, 1.4, 1.8, 2.2, 2.5, 3.0 };
      var test = new TwoSampleKSTest( a, b, 0.05 );
      Assert.Equal( 2 / 3.0, test.Statistic, 1e-12 );
      Assert.Equal( 0.0992578, test.P, 1e-6 );
      Assert.False( test.Reject );
      var vector = new TwoSampleKSTest( new DoubleVector( b ), new DoubleVector( a ) );
      Assert.Equal( 2 / 3.0, vector.Statistic, 1e-12 );
      // {1, 5} against {2}: after 2 the CDFs are 1/2 and 1, after 5 both are 1, so D = 1/2.
      Assert.Equal( 0.5, new TwoSampleKSTest( new[] { 1, 5 }, new[] { 2 } ).Statistic, 1e-12 );
      Assert.Throws<InvalidArgumentException>( () => new TwoSampleKSTest( new double[0], b ) );
    }

    [Fact]
    public void TwoSampleKSTestTiesAcrossSamples()
    {
      // {1, 1} against {1, 1, 1, 1, 2, 3, 4, 5}: after all the 1s the CDFs are 2/2 and 4/8, then only
      // the second climbs, so D = 1/2 (the statistic of scipy's ks_2samp). Ne = 16/10, lambda =
      // (sqrt(Ne) + 0.12 + 0.11/sqrt(Ne)) D = 0.735937; 2 sum (-1)^(j-1) exp(-2 j^2 lambda^2) = 0.650873.
      double[] a = { 1, 1 }, b = { 1, 1, 1, 1, 2, 3, 4, 5 };
      var test = new TwoSampleKSTest( a, b );
      Assert.Equal( 0.5, test.Statistic, 1e-12 );
      Assert.Equal( 0.650873, test.P, 1e-6 );
      Assert.Equal( 0.5, new TwoSampleKSTest( new[] { 1, 1 }, new[] { 1, 1, 1, 1, 2, 3, 4, 5 } ).Statistic, 1e-12 );
      Assert.Equal( 0.5, new TwoSampleKSTest( new DoubleVector( a ), new DoubleVector( b ) ).Statistic, 1e-12 );
      Assert.Equal( 0.5, new TwoSampleKSTest( new DFNumericColumn( "a", a ), new DFNumericColumn( "b", b ) ).Statistic, 1e-12 );
    }

    [Fact]
    public void UnpairedTTests()
    {
      // Pooled: {1, 2, 3} and {3, 5, 7}, sp^2 = (2 + 8)/4, SEM = sqrt(5/3), t = -3/SEM, df = 4. For
      // df = 4 the t CDF is 1/2 + (3/4) x (1 - x^2/3), x = t / sqrt(4 + t^2); t(0.975, 4) = 2.776445.
      var pooled = new TwoSampleUnpairedTTest( new double[] { 1, 2, 3 }, new double[] { 3, 5, 7 }, 0.05, HypothesisType.TwoSided );
      Assert.Equal( -2.3237900, pooled.Statistic, 1e-6 );
      Assert.Equal( 4, pooled.DegreesOfFreedom );
      Assert.Equal( 0.0808001, pooled.PValue, 1e-6 );
      Assert.Equal( -6.584375, pooled.LowerConfidenceLimit, 1e-5 );
      Assert.Equal( 0.584375, pooled.UpperConfidenceLimit, 1e-5 );
      // Welch: s1^2/n1 = 1 and s2^2/n2 = 0.5 give SEM = sqrt(1.5), t = 2/SEM and
      // df = 1.5^2 / (1/2 + 0.25/4) = 4.
      var welch = new TwoSampleUnpairedUnequalTTest( 10, Math.Sqrt( 3 ), 3, 8, Math.Sqrt( 2.5 ), 5, 0.05, HypothesisType.TwoSided );
      Assert.Equal( 1.6329932, welch.Statistic, 1e-6 );
      Assert.Equal( 4.0, welch.DegreesOfFreedom, 1e-12 );
      Assert.Equal( 0.1778078, welch.P, 1e-6 );
      Assert.Equal( -1.400437, welch.LowerConfidenceLimit, 1e-5 );
      Assert.Equal( 5.400437, welch.UpperConfidenceLimit, 1e-5 );
      Assert.Throws<InvalidArgumentException>( () => new TwoSampleUnpairedTTest( 0, 1, 1, 0, 1, 5 ) );
      Assert.Throws<InvalidArgumentException>( () => new TwoSampleUnpairedUnequalTTest( 0, 0, 3, 1, 0, 3 ) );
    }

    [Fact]
    public void KruskalWallisOverFactorGroups()
    {
      // Pooled ranks: a {1, 2, 3.5}, b {3.5, 5, 6}, c {7, 8, 9.5, 9.5}; n = 10, grand mean rank 5.5.
      // H = 12/110 (6.5^2/3 + 14.5^2/3 + 34^2/4) - 33 = 7.709091, divided by 1 - (6 + 6)/990 for
      // the two ties: 7.803681. Two df: P = exp(-H/2).
      var df = new DataFrame()
        .AddColumn( DataFrameTests.Strings( "Group", "b", "a", "c", "b", "a", "c", "b", "c", "a", "c" ) )
        .AddColumn( new DFNumericColumn( "Value", 4, 1, 7, 5, 2, 9, 6, 8, 4, 9 ) );
      var test = new KruskalWallisTest( df, 0, 1 );
      Assert.Equal( new object[] { "a", "b", "c" }, test.GroupNames );
      Assert.Equal( 8.5, test.GetGroupMeanRank( "c" ), 1e-12 );
      Assert.Equal( 7.803681, test.Statistic, 1e-6 );
      Assert.Equal( 0.0202047, test.PValue, 1e-6 );
      Assert.Equal( 7.709091, new KruskalWallisTest( df, 0, 1, false ).Statistic, 1e-6 );

      // The table: between SS = 3(13/6 - 5.5)^2... = 70.6667, within SS = 10.8333, total = 81.5.
      KruskalWallisTable table = test.Table;
      Assert.Equal( 2, table.DegreesOfFreedomBetween );
      Assert.Equal( 7, table.DegreesOfFreedomWithin );
      Assert.Equal( 9, table.DegreesOfFreedomTotal );
      Assert.Equal( 212 / 3.0, table.SumOfSquaresBetween, 1e-9 );
      Assert.Equal( 65 / 6.0, table.SumOfSquaresWithin, 1e-9 );
      Assert.Equal( 81.5, table.SumOfSquaresTotal, 1e-9 );
      Assert.Equal( 65 / 42.0, table.MeanSquareWithin, 1e-9 );
      Assert.Equal( test.Statistic, ( (KruskalWallisTable)table.Clone() ).Statistic );

      Assert.Throws<InvalidArgumentException>( () => new KruskalWallisTest( new[] { new DoubleVector( new double[] { 1, 2 } ) } ) );
      Assert.Throws<InvalidArgumentException>( () => new KruskalWallisTest( new[] { new DoubleVector( new double[] { 1, 2 } ), new DoubleVector( double.NaN ) } ) );
    }

    // Expected counts are row total x column total / N. [[10, 20], [30, 40]]: E = [[12, 18], [28, 42]],
    // every |O - E| = 2: X^2 = 4 (1/12 + 1/18 + 1/28 + 1/42) = 0.793651, with Yates 2.25 (...) = 0.446429;
    // one df: P = 2 (1 - Phi(sqrt(X^2))). [[10, 20, 30], [20, 20, 20]]: E = 15, 20, 25 in both rows,
    // X^2 = 16/3, two df: P = exp(-8/3); Yates is not applied beyond 2 x 2.
    [Theory]
    [InlineData( 2, false, 0.7936508, 1, 0.3729985 )]
    [InlineData( 2, true, 0.4464286, 1, 0.5040359 )]
    [InlineData( 3, true, 5.3333333, 2, 0.0694835 )]
    public void PearsonsChiSquareIndependence( int cols, bool yates, double chiSquare, int df, double p )
    {
      int[,] table = cols == 2 ? new[,] { { 10, 20 }, { 30, 40 } } : new[,] { { 10, 20, 30 }, { 20, 20, 20 } };
      var test = new PearsonsChiSquareTest( table, 0.05, yates );
      Assert.Equal( chiSquare, test.ChiSquareStatistic, 1e-6 );
      Assert.Equal( df, test.DegreesOfFreedom );
      Assert.Equal( p, test.P, 1e-4 );
      Assert.Equal( p < 0.05, test.Reject );
    }

    [Fact]
    public void PearsonsChiSquareRefusesMismatchedCounts()
    {
      // The code checks only that counts and probabilities pair up; it has no check on non-positive counts.
      Assert.Throws<InvalidArgumentException>( () => new PearsonsChiSquareTest( new[] { 1, 2, 3 }, new DoubleVector( new[] { 0.5, 0.5 } ) ) );
    }
  }
}
