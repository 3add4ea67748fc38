using System;
using System.Linq;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class DescriptiveStatisticsTests
  {
    // Sorted: 2 4 4 4 5 5 7 9; mean 5; deviations -3 -1 -1 -1 0 0 2 4.
    // Sums of powers of the deviations: squares 32, cubes 42, fourth powers 356.
    static readonly double[] D = { 2, 4, 4, 4, 5, 5, 7, 9 };

    [Fact]
    public void ArraysAndVectors()
    {
      Assert.Equal( 5.0, StatsFunctions.Mean( D ) );
      Assert.Equal( 4.5, StatsFunctions.Median( D ) );       // (4 + 5) / 2
      Assert.Equal( 4.0, StatsFunctions.Mode( D ) );
      Assert.Equal( 4.0, StatsFunctions.Variance( D, BiasType.Biased ) );  // 32 / 8
      Assert.Equal( 32.0 / 7, StatsFunctions.Variance( D, BiasType.Unbiased ), 12 );
      Assert.Equal( 2.0, StatsFunctions.StandardDeviation( D, BiasType.Biased ) );
      Assert.Equal( 32.0, StatsFunctions.SumOfSquaredErrors( D ) );
      // Position p * (n - 1) in the sorted data, interpolated: 0.5 * 7 = 3.5 -> 4.5; 0.75 * 7 = 5.25 -> 5 + 0.25 * 2.
      Assert.Equal( 4.5, StatsFunctions.Percentile( D, 0.5 ) );
      Assert.Equal( 4.0, StatsFunctions.Quartile( D, 1 ) );
      Assert.Equal( 5.5, StatsFunctions.Quartile( D, 3 ) );
      double[] unsorted = { 3, 1, 2 };
      Assert.Equal( 2.0, StatsFunctions.Percentile( unsorted, 0.5 ) );
      Assert.Equal( new double[] { 3, 1, 2 }, unsorted );   // the caller's order is kept
      // Skewness: biased m3 / m2^1.5 = (42/8) / 8; unbiased n / ((n-1)(n-2)) * 42 / s^3 with s^2 = 32/7.
      Assert.Equal( 0.65625, StatsFunctions.Skewness( D, BiasType.Biased ), 12 );
      Assert.Equal( 8.0 / ( 7 * 6 ) * 42 / Math.Pow( 32.0 / 7, 1.5 ), StatsFunctions.Skewness( D, BiasType.Unbiased ), 12 );
      // Excess kurtosis: biased (356/8) / 16 - 3; unbiased n(n+1)/((n-1)(n-2)(n-3)) * 356 / s^4 - 3(n-1)^2/((n-2)(n-3)).
      Assert.Equal( -0.21875, StatsFunctions.Kurtosis( D, BiasType.Biased ), 12 );
      Assert.Equal( 0.940625, StatsFunctions.Kurtosis( D, BiasType.Unbiased ), 12 );

      DoubleVector v = new DoubleVector( D );
      Assert.Equal( 32.0 / 7, StatsFunctions.Variance( v, BiasType.Unbiased ), 12 );
      Assert.Equal( 4.5, StatsFunctions.Percentile( v, 0.5 ) );
      Assert.Equal( 0.65625, StatsFunctions.Skewness( v, BiasType.Biased ), 12 );

      // Squares of ints are taken in double: sqrt((50000^2 + 50000^2) / 2) = 50000.
      Assert.Equal( 50000.0, StatsFunctions.RMS( new[] { 50000, 50000 } ) );
      Assert.Equal( 50000.0, StatsFunctions.RMS( new DFIntColumn( "n", 50000, 50000 ) ) );
      Assert.Equal( 50000.0, StatsFunctions.WeightedMean( new[] { 50000 }, new[] { 50000 } ) );
    }

    [Fact]
    public void TrimmedMeanOfOneIsTheMedian()
    {
      // trim = 1 would drop everything from 1 2 3 4; the doc gives the median instead, (2 + 3) / 2.
      Assert.Equal( 2.5, StatsFunctions.TrimmedMean( new double[] { 1, 2, 3, 4 }, 1.0 ) );
      Assert.Equal( 2.5, StatsFunctions.TrimmedMean( new[] { 1, 2, 3, 4 }, 1.0 ) );
      Assert.Equal( 2.5, StatsFunctions.TrimmedMean( new DoubleVector( 1, 2, 3, 4 ), 1.0 ) );
      Assert.Equal( 2.5, StatsFunctions.TrimmedMean( new DFIntColumn( "n", 1, 2, 3, 4 ), 1.0 ) );
    }

    [Fact]
    public void CovarianceCorrelationAndRanks()
    {
      // Deviations x: -1.5 -0.5 0.5 1.5, y: -3 -1 0 4; cross sum 11, squares 5 and 26.
      double[] x = { 1, 2, 3, 4 }, y = { 2, 4, 5, 9 };
      Assert.Equal( 2.75, StatsFunctions.Covariance( x, y, BiasType.Biased ), 12 );
      Assert.Equal( 11.0 / 3, StatsFunctions.Covariance( x, y, BiasType.Unbiased ), 12 );
      Assert.Equal( 11 / Math.Sqrt( 130 ), StatsFunctions.Correlation( x, y ), 12 );
      Assert.Equal( 11 / Math.Sqrt( 130 ), StatsFunctions.Correlation( new DoubleVector( x ), new DoubleVector( y ) ), 12 );

      DoubleSymmetricMatrix r = StatsFunctions.CorrelationMatrix( new DoubleMatrix( new double[,] { { 1, 2 }, { 2, 4 }, { 3, 5 }, { 4, 9 } } ) );
      Assert.Equal( 1.0, r[0, 0], 12 );
      Assert.Equal( 11 / Math.Sqrt( 130 ), r[1, 0], 12 );

      // Ties share the rank of the first of the run.
      Assert.Equal( new[] { 4, 1, 2, 2 }, StatsFunctions.Ranks( new double[] { 3, 1, 2, 2 } ) );
      Assert.Equal( new[] { 1, 4, 2, 2 }, StatsFunctions.Ranks( new double[] { 3, 1, 2, 2 }, SortingType.Descending ) );
      Assert.Equal( new[] { 1 }, StatsFunctions.Ranks( new[] { 7 } ) );   // one value has rank 1
      // Among one value 5, 7 goes after it and 3 before it.
      Assert.Equal( 2, StatsFunctions.Rank( new double[] { 5 }, 7.0, SortingType.Ascending ) );
      Assert.Equal( 1, StatsFunctions.Rank( new double[] { 5 }, 3.0, SortingType.Ascending ) );
    }

    [Fact]
    public void NaNVariantsSkipMissingValues()
    {
      double[] a = { 1, double.NaN, 3 };
      Assert.True( double.IsNaN( StatsFunctions.Mean( a ) ) );
      Assert.Equal( 2.0, StatsFunctions.NaNMean( a ) );
      Assert.Equal( 1.0, StatsFunctions.NaNVariance( a, BiasType.Biased ) );   // ((-1)^2 + 1^2) / 2
      Assert.Equal( Math.Sqrt( 2 ), StatsFunctions.NaNStandardDeviation( a, BiasType.Unbiased ), 12 );
      Assert.Equal( 1.0, StatsFunctions.NaNCorrelation( new double[] { 1, 2, double.NaN, 3 }, new double[] { 2, 4, 7, 6 } ), 12 );
    }

    [Fact]
    public void VectorizedPredicates()
    {
      double[] a = { 1, -2, 3, double.NaN };
      Func<double, bool> notPositive = x => !( x > 0 );
      Assert.Equal( 2, StatsFunctions.CountIf( a, notPositive ) );      // -2 and NaN
      Assert.Equal( 1, StatsFunctions.NaNCountIf( a, notPositive ) );   // NaN skipped
      Assert.Equal( 2, StatsFunctions.CountIf( new DoubleVector( a ), notPositive ) );
      Assert.Equal( 4.0, StatsFunctions.SumIf( a, x => x > 0 ) );
      Assert.True( double.IsNaN( StatsFunctions.SumIf( a, x => true ) ) );
      Assert.Equal( 2.0, StatsFunctions.NaNSumIf( a, x => true ) );
      // Sums the second array where the first passes.
      Assert.Equal( 40.0, StatsFunctions.SumIf( new double[] { 1, -2, 3 }, x => x > 0, new double[] { 10, 20, 30 } ) );
      Assert.Equal( new[] { true, false, true, false }, StatsFunctions.If( a, x => x > 0 ) );
      Assert.Equal( new[] { true, false, true }, StatsFunctions.NaNIf( a, x => x > 0 ) );

      IDFColumn replaced = StatsFunctions.If( new DFNumericColumn( "x", 1, -2, 3 ), x => x < 0, 0.0 );
      Assert.Equal( new[] { 1.0, 0, 3 }, replaced.ToDoubleArray() );
      Assert.Equal( 2, StatsFunctions.CountIf( new DFIntColumn( "n", 1, 5, 7 ), ( int x ) => x > 2 ) );
      // int.MinValue marks the second data row missing, so the sum column adds rows 1 and 3 only.
      Assert.Equal( 40.0, StatsFunctions.NaNSumIf( new DFIntColumn( "d", 1, int.MinValue, 3 ), ( int x ) => true, new DFNumericColumn( "s", 10, 20, 30 ) ) );
    }

    [Fact]
    public void TestsAndCoefficients()
    {
      // Margins 3/9 and 5/7, n = 12: P(a = k) = C(3,k) C(9,5-k) / 792 = 126, 378, 252, 36 for k = 0..3.
      // Observed a = 2; two-sided sums the tables no more likely: (126 + 252 + 36) / 792; right tail: (252 + 36) / 792.
      Assert.Equal( 414.0 / 792, StatsFunctions.FishersExactTest( 2, 1, 3, 6, HypothesisType.TwoSided ), 10 );
      Assert.Equal( 288.0 / 792, StatsFunctions.FishersExactTest( 2, 1, 3, 6, HypothesisType.Right ), 10 );
      // Without a type the test is two-sided, whichever way the association runs
      // (the columns swapped: P(a = k) = 36, 252, 378, 126, observed a = 1, 36 + 252 + 126).
      Assert.Equal( 414.0 / 792, StatsFunctions.FishersExactTest( 2, 1, 3, 6 ), 10 );
      Assert.Equal( 414.0 / 792, StatsFunctions.FishersExactTest( 1, 2, 6, 3 ), 10 );
      DataFrame table = new DataFrame().AddColumn( new DFIntColumn( "A", 2, 3 ) ).AddColumn( new DFIntColumn( "B", 1, 6 ) );
      Assert.Equal( 414.0 / 792, StatsFunctions.FishersExactTest( table, HypothesisType.TwoSided ), 10 );
      Assert.Equal( 414.0 / 792, StatsFunctions.FishersExactTest( table ), 10 );
      Assert.Throws<InvalidArgumentException>( () => StatsFunctions.FishersExactTest( -1, 1, 1, 1 ) );

      // No ties: 1 - 6 * sum d^2 / (n (n^2 - 1)) = 1 - 6 * 4 / 120.
      Assert.Equal( 0.8, StatsFunctions.Spearmans( new double[] { 1, 2, 3, 4, 5 }, new double[] { 2, 1, 4, 3, 5 } ), 12 );
      // Items {1,2,3}, {2,3,5}, totals {3,5,8}: variances 6/9, 14/9, 38/9; alpha = 2 * (38 - 20) / 38.
      Assert.Equal( 36.0 / 38, StatsFunctions.Cronbach( new DoubleMatrix( new double[,] { { 1, 2 }, { 2, 3 }, { 3, 5 } } ) ), 12 );
      // Successive differences 1, 2, 3 -> 14; squared deviations from 3.5 -> 21.
      Assert.Equal( 14.0 / 21, StatsFunctions.DurbinWatson( new double[] { 1, 2, 4, 7 } ), 12 );
    }

    [Fact]
    public void CorrelatedRandomInputsKeepTheMarginals()
    {
      int n = 200;
      DoubleMatrix inputs = new DoubleMatrix( n, 2 );
      for ( int i = 0; i < n; i++ )
      {
        inputs[i, 0] = i;
        inputs[i, 1] = ( i * 37 ) % n;   // a permutation of 0..199, rank correlation near 0
      }
      DoubleSymmetricMatrix target = new DoubleSymmetricMatrix( 2 );
      target[0, 0] = target[1, 1] = 1;
      target[0, 1] = 0.8;

      DoubleMatrix result = StatsFunctions.CorrelatedRandomInputs( inputs, target );
      for ( int j = 0; j < 2; j++ )
        Assert.Equal( inputs.Col( j ).ToArray().OrderBy( x => x ), result.Col( j ).ToArray().OrderBy( x => x ) );
      Assert.InRange( StatsFunctions.Spearmans( result.Col( 0 ), result.Col( 1 ) ), 0.7, 0.9 );
    }

    [Fact]
    public void ColumnStatistics()
    {
      DFIntColumn n = new DFIntColumn( "n", 1, 2, 3, 4 );
      Assert.Equal( 2.5, StatsFunctions.Mean( n ) );
      Assert.Equal( (double)int.MaxValue, StatsFunctions.Mean( new DFIntColumn( "big", int.MaxValue, int.MaxValue ) ) );
      Assert.Equal( 5.0 / 3, StatsFunctions.Variance( n, BiasType.Unbiased ), 12 );  // squares 2.25 + 0.25 + 0.25 + 2.25
      Assert.Equal( 2.5, StatsFunctions.Median( n ) );
      Assert.Equal( 2.5, StatsFunctions.Percentile( n, 0.5 ) );

      DFNumericColumn x = new DFNumericColumn( "x", 1, double.NaN, 3 );
      Assert.Equal( 2.0, StatsFunctions.NaNMean( x ) );
      // int.MinValue is the int column's missing value: the median of 1, 3, 5.
      Assert.Equal( 3.0, StatsFunctions.NaNMedian( new DFIntColumn( "m", 1, int.MinValue, 3, 5 ) ) );
      Assert.Equal( 1.0, StatsFunctions.Correlation( new DFNumericColumn( "a", 1, 2, 3 ), n.SubColumn( new Subset( 3 ) ) ), 12 );

      // A string column is read as numbers where it can be; "x" cannot.
      Assert.Equal( 2.0, StatsFunctions.Mean( DataFrameTests.Strings( "s", "1", "3" ) ) );
      foreach ( Func<IDFColumn, double> statistic in new Func<IDFColumn, double>[] { StatsFunctions.Mean, StatsFunctions.Variance, StatsFunctions.Median } )
      {
        Exception e = Assert.ThrowsAny<InvalidArgumentException>( () => statistic( DataFrameTests.Strings( "s", "1", "x" ) ) );
        Assert.Equal( "ColumnConversionException", e.GetType().Name );
        Assert.IsType<FormatException>( e.InnerException );
      }
    }
  }
}
