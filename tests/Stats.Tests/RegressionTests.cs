using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class RegressionTests
  {
    // A replicated 2x2 design: x1, x2 and the residuals e are orthogonal to each other and to the
    // ones column, so X'X = 8 I and y = 10 + 2 x1 + 3 x2 + e is fitted exactly by (10, 2, 3).
    static readonly double[] X1 = { -1, -1, -1, -1, 1, 1, 1, 1 };
    static readonly double[] X2 = { -1, -1, 1, 1, -1, -1, 1, 1 };
    static readonly double[] E = { 0.5, -0.5, 0.5, -0.5, 0.5, -0.5, 0.5, -0.5 };

    static DoubleVector Y()
    {
      var y = new DoubleVector( 8 );
      for( int i = 0; i < 8; i++ )
        y[i] = 10 + 2 * X1[i] + 3 * X2[i] + E[i];
      return y;
    }

    static DoubleMatrix Columns( params double[][] cols )
    {
      var a = new DoubleMatrix( cols[0].Length, cols.Length );
      for( int j = 0; j < cols.Length; j++ )
        for( int i = 0; i < cols[j].Length; i++ )
          a[i, j] = cols[j][i];
      return a;
    }

    [Fact]
    public void OrdinaryLeastSquaresParametersAndAnova()
    {
      var lr = new LinearRegression( Columns( X1, X2 ), Y(), true );
      // Hand calculation: RSS = 8 (0.25) = 2, MSE = 2/5, SE = sqrt(MSE/8) for every parameter.
      double se = Math.Sqrt( 0.05 );
      double[] b = { 10, 2, 3 };
      for( int i = 0; i < 3; i++ )
      {
        var p = new LinearRegressionParameter( lr, i );
        Assert.Equal( b[i], p.Value, 1e-10 );
        Assert.Equal( se, p.StandardError, 1e-10 );
        Assert.Equal( b[i] / se, p.TStatistic( 0 ), 1e-8 );
        // Two-sided p-value from the closed form of the t CDF with 5 df, theta = atan(t/sqrt 5):
        // p = 1 - (2/pi) (theta + sin cos (1 + 2/3 cos^2)).
        double th = Math.Atan( b[i] / se / Math.Sqrt( 5 ) ), c = Math.Cos( th );
        double pValue = 1 - 2 / Math.PI * ( th + Math.Sin( th ) * c * ( 1 + 2.0 / 3 * c * c ) );
        Assert.Equal( pValue, p.TStatisticPValue( 0 ), 1e-9 );
      }
      // 95% interval: b1 -/+ t(0.975, 5) SE, t = 2.570582 from the t table; lower end first.
      Interval ci = new LinearRegressionParameter( lr, 1 ).ConfidenceInterval( 0.05 );
      Assert.Equal( 2 - 2.570582 * se, ci.Min, 1e-5 );
      Assert.Equal( 2 + 2.570582 * se, ci.Max, 1e-5 );
      // Beta = b1 sd(x1)/sd(y) = 2 sqrt(8/7) / sqrt(106/7).
      Assert.Equal( 2 * Math.Sqrt( 8.0 / 106 ), new LinearRegressionParameter( lr, 1 ).Beta, 1e-10 );

      // Regression SS = 8 (2^2 + 3^2) = 104, residual SS = 2, F = 52 / 0.4; the F(2, 5) upper
      // tail is (1 + 2F/5)^(-5/2).
      var anova = new LinearRegressionAnova( lr );
      Assert.Equal( 104, anova.RegressionSumOfSquares, 1e-9 );
      Assert.Equal( 2, anova.ResidualSumOfSquares, 1e-9 );
      Assert.Equal( 2, anova.ModelDegreesOfFreedom );
      Assert.Equal( 5, anova.ErrorDegreesOfFreedom );
      Assert.Equal( 130, anova.FStatistic, 1e-7 );
      Assert.Equal( Math.Pow( 53, -2.5 ), anova.FStatisticPValue, 1e-9 );
      Assert.Equal( 104.0 / 106, anova.RSquared, 1e-12 );
      Assert.Equal( 1 - 2.0 / 106 * 7 / 5, anova.AdjustedRsquared, 1e-12 );
    }

    [Fact]
    public void SvdCalculationOnRankDeficientMatrix()
    {
      // Columns x1 and 2 x1: only b1 + 2 b2 = 2 is fixed; the least-norm answer is (2/5)(1, 2).
      // x2 and e then stay in the residuals: residual SS = 8 (9) + 2, regression SS = 8 (4).
      var x1Twice = Array.ConvertAll( X1, v => 2 * v );
      var svd = new SVDRegressionCalculation() { Tolerance = 1e-8 };
      var lr = new LinearRegression( Columns( X1, x1Twice ), Y(), svd, true );
      Assert.True( lr.IsGood );
      Assert.Equal( 2, svd.Rank );
      Assert.Equal( 10, lr.Parameters[0], 1e-10 );
      Assert.Equal( 0.4, lr.Parameters[1], 1e-10 );
      Assert.Equal( 0.8, lr.Parameters[2], 1e-10 );
      var anova = new LinearRegressionAnova( lr );
      Assert.Equal( 32, anova.RegressionSumOfSquares, 1e-9 );
      Assert.Equal( 74, anova.ResidualSumOfSquares, 1e-9 );
    }

    [Fact]
    public void SvdCalculationCloneKeepsTolerance()
    {
      // The clone truncates the same zero singular value, so it refits the least-norm (10, 0.4, 0.8).
      var x1Twice = Array.ConvertAll( X1, v => 2 * v );
      var svd = new SVDRegressionCalculation() { Tolerance = 1e-8 };
      var clone = (LinearRegression)new LinearRegression( Columns( X1, x1Twice ), Y(), svd, true ).Clone();
      clone.RecalculateParameters();
      Assert.Equal( 0.4, clone.Parameters[1], 1e-10 );
      Assert.Equal( 0.8, clone.Parameters[2], 1e-10 );
    }

    // x = (1, 2, 3), y = (1, 3, 2). With intercept: b = (1, 1/2), fitted (1.5, 2, 2.5), SS about
    // the mean 0.5 and residual SS 1.5. Without: b = sum xy / sum x^2 = 13/14, SS about zero
    // b^2 14 = 169/14, residual SS 14 - 169/14, model df 1 (no intercept to take off).
    [Theory]
    [InlineData( true, 1.5, 0.5, 1.5, 1, 1 )]
    [InlineData( false, 13.0 / 14, 169.0 / 14, 27.0 / 14, 1, 2 )]
    public void InterceptOrNot( bool intercept, double firstFitted, double regressionSS,
      double residualSS, int modelDf, int errorDf )
    {
      var lr = new LinearRegression( Columns( new double[] { 1, 2, 3 } ), new DoubleVector( 1.0, 3, 2 ), intercept );
      Assert.Equal( firstFitted, lr.PredictedObservations( lr.PredictorMatrix )[0], 1e-12 );
      var anova = new LinearRegressionAnova( lr );
      Assert.Equal( regressionSS, anova.RegressionSumOfSquares, 1e-12 );
      Assert.Equal( residualSS, anova.ResidualSumOfSquares, 1e-12 );
      Assert.Equal( modelDf, anova.ModelDegreesOfFreedom );
      Assert.Equal( errorDf, anova.ErrorDegreesOfFreedom );
    }

    // Adding or removing the intercept refits the same data as above: (1, 1/2) with it, 13/14 without.
    [Theory]
    [InlineData( false, new double[] { 1, 0.5 } )]
    [InlineData( true, new double[] { 13.0 / 14 } )]
    public void AddingOrRemovingTheInterceptRefits( bool intercept, double[] expected )
    {
      var lr = new LinearRegression( Columns( new double[] { 1, 2, 3 } ), new DoubleVector( 1.0, 3, 2 ), intercept );
      if( intercept )
        lr.RemoveInterceptParameter();
      else
        lr.AddInterceptParameter();
      Assert.Equal( expected.Length, lr.Parameters.Length );
      for( int i = 0; i < expected.Length; i++ )
        Assert.Equal( expected[i], lr.Parameters[i], 1e-12 );
    }

    [Fact]
    public void SizeMismatchAndFailedCalculation()
    {
      Assert.Throws<MismatchedSizeException>( () =>
        new LinearRegression( new DoubleMatrix( 3, 1 ), new DoubleVector( 2 ), true ) );
      // The SVD calculation refuses fewer rows than columns: the regression is not good.
      var lr = new LinearRegression( new DoubleMatrix( 1, 2 ), new DoubleVector( 1 ),
        new SVDRegressionCalculation(), false );
      Assert.False( lr.IsGood );
      Assert.NotNull( lr.ParameterCalculationErrorMessage );
    }

    [Fact]
    public void WeightedRegressionAnova()
    {
      // x = (-1, -1, 1, 1), w = (1, 3, 3, 1), y = 5 + 2x + e with e = (3, -1, 1, -3): sum w e =
      // sum w x e = 0, so (5, 2) is the weighted fit. Weighted mean 5, regression SS
      // sum w (2x)^2 = 32, residual SS sum w e^2 = 24, MSE = 24/2, X'WX = 8 I.
      var w = new DoubleVector( 1.0, 3, 3, 1 );
      var anova = new WeightedRegressionAnova( Columns( new double[] { 1, 1, 1, 1 }, new double[] { -1, -1, 1, 1 } ),
        new DoubleVector( 5.0, 2 ), new DoubleVector( 6.0, 2, 8, 4 ), w );
      Assert.Equal( 32, anova.RegressionSumOfSquares, 1e-10 );
      Assert.Equal( 24, anova.ResidualSumOfSquares, 1e-10 );
      Assert.Equal( 1, anova.ModelDegreesOfFreedom );
      Assert.Equal( 2, anova.ErrorDegreesOfFreedom );
      Assert.Equal( 4.0 / 7, anova.RSquared, 1e-12 );
      Assert.Equal( 8.0 / 3, anova.FStatistic, 1e-12 );
      // F(1, 2) is t^2 with 2 df: P(F > f) = 1 - sqrt(f / (2 + f)) = 1 - 2/sqrt 7.
      Assert.Equal( 1 - 2 / Math.Sqrt( 7 ), anova.FStatisticPValue, 1e-9 );
      Assert.Equal( Math.Sqrt( 1.5 ), anova.ParameterEstimates[1].StandardError, 1e-10 );
      Assert.Equal( -Math.Sqrt( 3 ), anova.WeightedResiduals[1], 1e-12 );
    }

    [Fact]
    public void BoxCoxLambdaMaximizesLogLikelihood()
    {
      // ln x is symmetric about ln 4 and the likelihood does not change with scale, so L(lambda)
      // = L(-lambda): the maximum is at lambda = 0, the log transform.
      var bc = new BoxCox( new DoubleVector( 1.0, 2, 4, 8, 16 ) );
      Assert.Equal( 0, bc.Lambda, 1e-4 );
      Assert.Equal( Math.Log( 16 ), bc.TransformedData[4], 1e-3 );
    }

    [Fact]
    public void BoxCoxGridSearchTakesTheGivenStep()
    {
      // L(lambda) = L(-lambda) here and falls with |lambda| (by the formula: L(0.2) = -7.461,
      // L(-0.3) = -7.549), so on the grid -1.3, -0.8, -0.3, 0.2, 0.7, ... the best point is 0.2.
      var bc = new BoxCox( new DoubleVector( 1.0, 2, 4, 8, 16 ), -1.3, 2, 0.5 );
      Assert.Equal( 0.2, bc.Lambda, 1e-12 );
      Assert.Equal( ( Math.Pow( 16, 0.2 ) - 1 ) / 0.2, bc.TransformedData[4], 1e-12 );
    }

    [Fact]
    public void BoxCoxTransformedDataUsesTheSearchEpsilon()
    {
      // Within the given epsilon the lambda found is taken as 0, so the data are transformed by ln x:
      // 0.2 on the grid above with epsilon 0.25; the likelihood is flat on (-0.5, 0.5) with epsilon 0.5.
      var data = new DoubleVector( 1.0, 2, 4, 8, 16 );
      var grid = new BoxCox( data, new Interval( -1.3, 2, Interval.Type.Closed ), 0.5, 0.25 );
      Assert.Equal( Math.Log( 16 ), grid.TransformedData[4], 1e-12 );
      var brent = new BoxCox( data, new Interval( -2, 2, Interval.Type.Closed ), 0.5 );
      Assert.InRange( brent.Lambda, -0.5, 0.5 );
      Assert.Equal( Math.Log( 16 ), brent.TransformedData[4], 1e-12 );
    }

    [Theory]
    [InlineData( 0.0 )]
    [InlineData( -1.0 )]
    public void BoxCoxRejectsNonPositiveData( double bad )
    {
      Assert.Throws<InvalidArgumentException>( () => new BoxCox( new DoubleVector( 1.0, bad, 2 ) ) );
    }

    // (x^lambda - 1)/lambda by hand; within the epsilon of 0 it is ln x.
    [Theory]
    [InlineData( 4.0, 0.5, 2.0 )]
    [InlineData( 4.0, -1.0, 0.75 )]
    [InlineData( Math.E, 1e-9, 1.0 )]
    public void BoxCoxTransform( double x, double lambda, double expected )
    {
      Assert.Equal( expected, BoxCox.Transform( new DoubleVector( x ), lambda )[0], 1e-12 );
    }
  }
}
