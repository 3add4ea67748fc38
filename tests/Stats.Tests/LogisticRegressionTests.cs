using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;
using static MathNet.Numerics.SpecialFunctions;

namespace Stats.Tests
{
  public class LogisticRegressionTests
  {
    // Four covariate patterns x = -2, -1, 1, 2 of 15 rows each with 4, 3, 12, 11 positives.
    // Hand calculation: at b = (0, ln 2) the model gives p = 1/5, 1/3, 2/3, 4/5, expected
    // positives 3, 5, 10, 12, so the score sum (y - p) = 1 - 2 + 2 - 1 = 0 and
    // sum x (y - p) = -2 + 2 + 2 - 2 = 0: (0, ln 2) is the maximum likelihood.
    static readonly double[] Xs = { -2, -1, 1, 2 };
    static readonly int[] Positives = { 4, 3, 12, 11 };

    static LogisticRegression<TrustRegionParameterCalc> Fit( double shift = 0 )
    {
      var x = new DoubleMatrix( 60, 1 );
      var y = new DoubleVector( 60 );
      for( int i = 0; i < 60; i++ )
      {
        x[i, 0] = Xs[i / 15] + shift * ( i % 3 );
        y[i] = i % 15 < Positives[i / 15] ? 1 : 0;
      }
      return new LogisticRegression<TrustRegionParameterCalc>( x, y, true );
    }

    static LogisticRegressionFitAnalysis<TrustRegionParameterCalc> Analysis()
    {
      return new LogisticRegressionFitAnalysis<TrustRegionParameterCalc>( Fit() );
    }

    [Fact]
    public void ParametersAtMaximumLikelihoodWithWaldStatistics()
    {
      var lr = Fit();
      Assert.True( lr.IsGood );
      Assert.Equal( 0, lr.Parameters[0], 1e-6 );
      Assert.Equal( Math.Log( 2 ), lr.Parameters[1], 1e-6 );
      // The score X'(y - p) is zero at the fitted parameters.
      DoubleVector residual = lr.Observations - lr.PredictedProbabilities( lr.PredictorMatrix );
      Assert.Equal( 0, NMathFunctions.Sum( residual ), 1e-6 );
      Assert.Equal( 0, NMathFunctions.Dot( lr.PredictorMatrix.Col( 0 ), residual ), 1e-6 );

      // Information sum n p (1-p) (1, x)(1, x)': weights 2.4, 10/3, 10/3, 2.4; off-diagonal 0
      // by symmetry, I11 = 2 (2.4 * 4 + 10/3). Wald = b^2 I11, chi-square(1) tail erfc(sqrt(W/2)).
      double info = 2 * ( 2.4 * 4 + 10.0 / 3 ), se = 1 / Math.Sqrt( info );
      var slope = new LogisticRegressionParameter<TrustRegionParameterCalc>( lr, 1 );
      Assert.Equal( se, slope.StandardError, 1e-6 );
      double wald = Math.Log( 2 ) * Math.Log( 2 ) * info;
      Assert.Equal( wald, slope.WaldChiSquareStatistic, 1e-4 );
      Assert.Equal( Erfc( Math.Sqrt( wald / 2 ) ), slope.WaldChiSqStatisticPValue, 1e-7 );
      // 95% interval b -/+ z(0.975) SE, z = 1.959964 from the normal table.
      Interval ci = slope.ConfidenceInterval( 0.05 );
      Assert.Equal( Math.Log( 2 ) - 1.959964 * se, ci.Min, 1e-5 );
      Assert.Equal( Math.Log( 2 ) + 1.959964 * se, ci.Max, 1e-5 );
      var intercept = new LogisticRegressionParameter<TrustRegionParameterCalc>( lr, 0 );
      Assert.Equal( 1 / Math.Sqrt( 2 * ( 2.4 + 10.0 / 3 ) ), intercept.StandardError, 1e-6 );
      Assert.Equal( 1, intercept.WaldChiSqStatisticPValue, 1e-6 );

      // Log-likelihood sum k ln p + (n - k) ln(1 - p) over the patterns; the intercept-only
      // model has p = 30/60, so G = 2 (LL - 60 ln 0.5) on 1 df.
      var analysis = new LogisticRegressionFitAnalysis<TrustRegionParameterCalc>( lr );
      double ll = 2 * ( 4 * Math.Log( 0.2 ) + 11 * Math.Log( 0.8 ) + 3 * Math.Log( 1.0 / 3 )
        + 12 * Math.Log( 2.0 / 3 ) );
      Assert.Equal( ll, analysis.LogLikelihood, 1e-9 );
      double g = 2 * ( ll - 60 * Math.Log( 0.5 ) );
      Assert.Equal( g, analysis.GStatistic, 1e-8 );
      Assert.Equal( Erfc( Math.Sqrt( g / 2 ) ), analysis.GStatisticPValue, 1e-8 );
    }

    [Fact]
    public void PearsonAndHosmerLemeshowOverCovariatePatterns()
    {
      var analysis = Analysis();
      // Pearson residual (k - np)/sqrt(np(1-p)) per pattern: 1/sqrt 2.4, -2/sqrt(10/3),
      // 2/sqrt(10/3), -1/sqrt 2.4; chi-square = 2 (1/2.4 + 1.2) on 4 - 2 df, tail exp(-X2/2).
      var pearson = analysis.PearsonStatistic();
      double x2 = 2 * ( 1 / 2.4 + 1.2 );
      Assert.Equal( 4, pearson.NumberCovariatePatterns );
      Assert.Equal( x2, pearson.Value, 1e-6 );
      Assert.Equal( Math.Exp( -x2 / 2 ), pearson.PValue, 1e-6 );
      var last = Array.Find( pearson.Residuals, r => r.CovariatePattern[0] == 2 );
      Assert.Equal( 15, last.NumberWithCovariatePattern );
      Assert.Equal( 11, last.NumberPositiveOutcomes );
      Assert.Equal( -1 / Math.Sqrt( 2.4 ), last.Residual, 1e-6 );

      // g = 4 gives groups of 15 = one pattern each, so H-L equals the Pearson value, g - 2 df.
      var hl = analysis.HLStatistic( 4 );
      Assert.Equal( 4, hl.NumberOfGroups );
      Assert.Equal( x2, hl.Value, 1e-6 );
      Assert.Equal( Math.Exp( -x2 / 2 ), hl.PValue, 1e-6 );

      // Groups of 30, 15, 15 by increasing probability: (O - E)^2 / (E (1 - E/n)) with
      // (7, 8, 30), (12, 10, 15), (11, 12, 15); 1 df.
      var sized = analysis.HLStatistic( lr => new[] { 30, 15, 15 } );
      double h = 1 / ( 8 * 22.0 / 30 ) + 4 / ( 10 / 3.0 ) + 1 / 2.4;
      Assert.Equal( 7, sized.Groups[0].NumberPositiveOutcomes );
      Assert.Equal( 8.0 / 30, sized.Groups[0].AverageEstimatedProbability, 1e-7 );
      Assert.Equal( h, sized.Value, 1e-6 );
      Assert.Equal( Erfc( Math.Sqrt( h / 2 ) ), sized.PValue, 1e-6 );

      // A comparer that tells every row apart leaves 60 one-row patterns, 15 to each probability;
      // groups of 15 are again the four patterns, so the value is the same.
      Assert.Equal( x2, analysis.HLStatistic( 4, System.Collections.Generic.EqualityComparer<DoubleVector>.Default ).Value, 1e-6 );
    }

    [Fact]
    public void LogLikelihoodOfLargeLinearPredictors()
    {
      // y x'b - ln(1 + e^(x'b)) at x'b = 800, y = 1 and x'b = -800, y = 0 is 800 - 800 and 0 - 0,
      // less ln(1 + e^-800), which is 0 in double: 0, by hand.
      Assert.Equal( 0.0, LogisticRegression<TrustRegionParameterCalc>.LogLikelihood( new DoubleMatrix( new double[,] { { 800 }, { -800 } } ), new DoubleVector( 1.0 ), new DoubleVector( 1.0, 0.0 ) ) );
    }

    [Fact]
    public void RowsEqualWithinTheToleranceShareOnePattern()
    {
      // Shifts of 1e-9 and 2e-9 are far inside the relative 1e-6 tolerance (|x| >= 1): still the
      // four patterns and the Pearson value of the test above.
      var pearson = new LogisticRegressionFitAnalysis<TrustRegionParameterCalc>( Fit( 1e-9 ) ).PearsonStatistic();
      Assert.Equal( 4, pearson.NumberCovariatePatterns );
      Assert.Equal( 2 * ( 1 / 2.4 + 1.2 ), pearson.Value, 1e-6 );
    }

    [Fact]
    public void WithoutInterceptTheNullModelHasProbabilityOneHalf()
    {
      // x = -1 (1 of 4 positive) and x = 1 (3 of 4): the score 6 - 8 p(1) = 0 gives p(1) = 3/4,
      // b = ln 3; G = 2 (LL - 8 ln 0.5) = 12 ln 3 - 16 ln 2 on 1 df.
      var x = new DoubleMatrix( 8, 1 );
      var y = new DoubleVector( 0, 0, 0, 1, 0, 1, 1, 1 );
      for( int i = 0; i < 8; i++ )
        x[i, 0] = i < 4 ? -1 : 1;
      var lr = new LogisticRegression<TrustRegionParameterCalc>( x, y, false );
      // The default stopping tolerance of the minimizer leaves b about 1e-6 from ln 3.
      Assert.Equal( Math.Log( 3 ), lr.Parameters[0], 1e-5 );
      Assert.Equal( 0.75, lr.PredictedProbabilities( lr.PredictorMatrix )[7], 1e-5 );
      var analysis = new LogisticRegressionFitAnalysis<TrustRegionParameterCalc>( lr );
      Assert.Equal( 12 * Math.Log( 3 ) - 16 * Math.Log( 2 ), analysis.GStatistic, 1e-8 );
    }

    [Fact]
    public void InvalidGroupsAndMismatchedDataAreRejected()
    {
      var analysis = Analysis();
      Assert.Throws<InvalidArgumentException>( () => analysis.HLStatistic( 2 ) );
      Assert.Throws<InvalidArgumentException>( () => analysis.HLStatistic( lr => new[] { 30, 20 } ) );
      Assert.Throws<MismatchedSizeException>( () =>
        new LogisticRegression<TrustRegionParameterCalc>( new DoubleMatrix( 3, 1 ), new DoubleVector( 2 ), true ) );
    }
  }
}
