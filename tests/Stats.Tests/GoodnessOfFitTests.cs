/*
 * Checks that goodness-of-fit statistics for a straight line agree whether the line comes from a
 * degree-1 polynomial least-squares fit or from fitting a two-parameter function with a
 * trust-region or Levenberg-Marquardt minimizer. Make picks the fitter by name and gives
 * GoodnessOfFit the fitter and the data, plus the fitted parameters for the function fitters. The
 * theory compares each statistic with hand-worked values, and a last test checks that x and y of
 * unequal length are refused.
 */
using System;
using CenterSpace.NMath.Analysis;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class GoodnessOfFitTests
  {
    static readonly DoubleVector X = new DoubleVector( 0, 1, 2, 3 );
    static readonly DoubleVector Y = new DoubleVector( 1, 3, 2, 5 );
    /// <summary>
    /// p[0] is the intercept and p[1] the slope, the order in which Parameters[0] and Parameters[1]
    /// are read below.
    /// </summary>
    static readonly DoubleParameterizedFunction Line = new DoubleParameterizedFunction( ( p, x ) => p[0] + p[1] * x );

    static GoodnessOfFit Make( string fit )
    {
      // Both minimizers start from intercept 0 and slope 0; the asserts expect them to reach b =
      // (1.1, 1.1) within their tolerances.
      DoubleVector start = new DoubleVector( 0.0, 0.0 );
      switch( fit )
      {
        case "polynomial":
          return new GoodnessOfFit( new PolynomialLeastSquares( 1, X, Y ), X, Y );
        case "trust region":
          var tr = new OneVariableFunctionFitter<TrustRegionMinimizer>( Line );
          return new GoodnessOfFit( tr, X, Y, tr.Fit( X, Y, start ) );
        // Any name other than the first two, including "levenberg marquardt", takes this branch.
        default:
          var lm = new OneVariableFunctionFitter<LevenbergMarquardtMinimizer>( Line );
          return new GoodnessOfFit( lm, X, Y, lm.Fit( X, Y, start ) );
      }
    }

    [Theory]
    [InlineData( "polynomial" )]
    [InlineData( "trust region" )]
    [InlineData( "levenberg marquardt" )]
    public void StatisticsOfStraightLineFit( string fit )
    {
      // Hand calculation: Sxx = 5, Sxy = 5.5, Syy = 8.75, so b = (1.1, 1.1), fitted 1.1, 2.2, 3.3,
      // 4.4, RSS = 2.7, regression SS = 6.05, MSE = 2.7/2 on 2 error df, 1 model df.
      GoodnessOfFit gof = Make( fit );
      Assert.Equal( 6.05 / 8.75, gof.RSquared, 1e-8 );
      // Adjusted R^2 = 1 - (RSS/(n - 2)) / (Syy/(n - 1)) with n = 4.
      Assert.Equal( 1 - 2.7 * 3 / ( 8.75 * 2 ), gof.AdjustedRsquared, 1e-8 );
      Assert.Equal( Math.Sqrt( 1.35 ), gof.ResidualStandardError, 1e-8 );
      double f = 6.05 / 1.35;
      Assert.Equal( f, gof.FStatistic, 1e-7 );
      // F(1, 2) = t(2)^2 and the t(2) CDF is 1/2 + t/(2 sqrt(2 + t^2)): tail 1 - sqrt(F/(2+F)).
      Assert.Equal( 1 - Math.Sqrt( f / ( 2 + f ) ), gof.FStatisticPValue, 1e-7 );

      // SE(b1) = sqrt(MSE/Sxx), SE(b0) = sqrt(MSE (1/n + xbar^2/Sxx)).
      GoodnessOfFitParameter slope = gof.Parameters[1];
      double se = Math.Sqrt( 0.27 );
      Assert.Equal( 1.1, slope.Value, 1e-7 );
      Assert.Equal( se, slope.StandardError, 1e-6 );
      Assert.Equal( Math.Sqrt( 0.945 ), gof.Parameters[0].StandardError, 1e-6 );
      double t = 1.1 / se;
      // This is the two-sided tail 2(1 - F(t)) of the df-2 CDF; since t^2 = 1.21/0.27 = 4.48
      // equals the F statistic, it matches the F-test p-value.
      Assert.Equal( 1 - t / Math.Sqrt( 2 + t * t ), slope.TStatisticPValue( 0 ), 1e-6 );
      // 95% interval, lower end first: t(0.975, 2) = (2q - 1)/sqrt(2q(1 - q)) at q = 0.975.
      double tq = 0.95 / Math.Sqrt( 2 * 0.975 * 0.025 );
      Interval ci = slope.ConfidenceInterval( 0.05 );
      Assert.Equal( 1.1 - tq * se, ci.Min, 1e-6 );
      Assert.Equal( 1.1 + tq * se, ci.Max, 1e-6 );
    }

    [Fact]
    public void MismatchedDataLengthsAreRejected()
    {
      DoubleVector shortY = new DoubleVector( 1.0, 3.0, 2.0 );
      var fitter = new OneVariableFunctionFitter<TrustRegionMinimizer>( Line );
      Assert.Throws<MismatchedSizeException>( () =>
        new GoodnessOfFit( new PolynomialLeastSquares( 1, X, Y ), X, shortY ) );
      Assert.Throws<MismatchedSizeException>( () =>
        new GoodnessOfFit( fitter, X, shortY, new DoubleVector( 1.1, 1.1 ) ) );
    }
  }
}
