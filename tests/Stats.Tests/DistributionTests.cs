using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class DistributionTests
  {
    // x, density (or mass) at x, CDF at x. Table rows: standard normal, t, chi-square and F
    // quantile tables (6-7 digits), densities there from the density formula. Other rows: closed
    // forms of the definition, worked by hand.
    public static TheoryData<ProbabilityDistribution, double, double, double> Points = new()
    {
      { new NormalDistribution(), 0.0, 1 / Math.Sqrt( 2 * Math.PI ), 0.5 },
      // mean 1, variance 4: x = 1 + 2 z(0.975), density phi(z)/2
      { new NormalDistribution( 1, 4 ), 1 + 2 * 1.959964, 0.0292225, 0.975 },
      { new TDistribution( 10 ), 2.228139, 0.0423850, 0.975 },
      // t with 1 df is Cauchy: F(1) = 3/4, f(1) = 1/(2 pi)
      { new TDistribution( 1 ), 1.0, 1 / ( 2 * Math.PI ), 0.75 },
      { new ChiSquareDistribution( 4 ), 9.487729, 0.0206475, 0.95 },
      // shape 2, scale 3: F(3) = 1 - e^-1 (1 + 1), f(3) = 3 e^-1 / 9
      { new GammaDistribution( 2, 3 ), 3.0, Math.Exp( -1 ) / 3, 1 - 2 * Math.Exp( -1 ) },
      { new FDistribution( 5, 10 ), 3.325835, 0.0405862, 0.95 },
      // F(2, 2): F(x) = x/(1+x), f(x) = 1/(1+x)^2
      { new FDistribution( 2, 2 ), 3.0, 1.0 / 16, 0.75 },
      // Beta(2, 3): f = 12 x (1-x)^2, F = 6x^2 - 8x^3 + 3x^4
      { new BetaDistribution( 2, 3 ), 0.5, 1.5, 0.6875 },
      // Binomial(4, 1/2): P(2) = 6/16, P(X <= 2) = 11/16
      { new BinomialDistribution( 4, 0.5 ), 2.0, 0.375, 0.6875 },
      // trials until the 2nd success, p = 1/2: P(x) = (x-1)/2^x, P(X <= 3) = 1/4 + 1/4
      { new NegativeBinomialDistribution( 2, 0.5 ), 3.0, 0.25, 0.5 },
      // location 1, scale 2, x = 1 + 2 ln 3: F = 1/(1 + 1/3), f = 3 / (2 (1 + 3)^2)
      { new LogisticDistribution( 1, 2 ), 1 + 2 * Math.Log( 3 ), 0.09375, 0.75 },
      // ln X ~ N(0, 1): x = e^z(0.975), f = phi(z) / x
      { new LognormalDistribution( 0, 1 ), Math.Exp( 1.959964 ), 0.0082328, 0.975 },
      { new UniformDistribution( 8, 2 ), 5.0, 1.0 / 6, 0.5 },
      // scale 2, shape 2: F = 1 - e^-(x/2)^2, f = (x/2) e^-(x/2)^2
      { new WeibullDistribution( 2, 2 ), 2.0, Math.Exp( -1 ), 1 - Math.Exp( -1 ) },
      // a = 0, b = 4, mode 1: left side f = 2x/4, F = x^2/4; right side f = 2(4-x)/12, F = 1 - (4-x)^2/12
      { new TriangularDistribution( 0, 4, 1 ), 0.5, 0.25, 0.0625 },
      { new TriangularDistribution( 0, 4, 1 ), 2.0, 1.0 / 3, 2.0 / 3 },
    };

    [Theory, MemberData( nameof( Points ) )]
    public void DensityCdfAndInverseCdf( ProbabilityDistribution d, double x, double pdf, double cdf )
    {
      Assert.Equal( pdf, d.PDF( x ), 1e-6 );
      Assert.Equal( cdf, d.CDF( x ), 1e-6 );
      // Just below F(x) the quantile is still x for the discrete rows and x - 1e-9/f(x) for the
      // continuous ones.
      Assert.Equal( x, d.InverseCDF( cdf - 1e-9 ), 1e-5 );
    }

    // mean, variance, excess kurtosis from the textbook formulas
    public static TheoryData<IRandomVariableMoments, double, double, double> Moments = new()
    {
      { new TDistribution( 10 ), 0, 10.0 / 8, 1 },
      // 1 < df <= 2: the variance integral diverges; the kurtosis is undefined
      { new TDistribution( 1.5 ), 0, double.PositiveInfinity, double.NaN },
      { new ChiSquareDistribution( 4 ), 4, 8, 3 },
      // 6[(a-b)^2(a+b+1) - ab(a+b+2)] / [ab(a+b+2)(a+b+3)] = 6(6 - 42)/336
      { new BetaDistribution( 2, 3 ), 0.4, 0.04, -36.0 / 56 },
      { new BinomialDistribution( 4, 0.5 ), 2, 1, -0.5 },
      // trials until the n-th success: mean n/p, variance n(1-p)/p^2, kurtosis 6/n + p^2/(n(1-p))
      { new NegativeBinomialDistribution( 2, 0.5 ), 4, 4, 3.25 },
      { new LogisticDistribution( 1, 2 ), 1, Math.PI * Math.PI * 4 / 3, 1.2 },
      // e^(s^2/2), (e^(s^2) - 1) e^(s^2), e^(4s^2) + 2e^(3s^2) + 3e^(2s^2) - 6
      { new LognormalDistribution( 0, 1 ), Math.Exp( 0.5 ), ( Math.E - 1 ) * Math.E, Math.Exp( 4 ) + 2 * Math.Exp( 3 ) + 3 * Math.Exp( 2 ) - 6 },
      { new UniformDistribution( 2, 8 ), 5, 3, -1.2 },
      // shape 1 is the exponential distribution with mean 2
      { new WeibullDistribution( 2, 1 ), 2, 4, 6 },
      // (a+b+c)/3, (a^2+b^2+c^2-ab-ac-bc)/18
      { new TriangularDistribution( 0, 4, 1 ), 5.0 / 3, 13.0 / 18, -0.6 },
    };

    [Theory, MemberData( nameof( Moments ) )]
    public void MeanVarianceAndKurtosis( IRandomVariableMoments d, double mean, double variance, double kurtosis )
    {
      Assert.Equal( mean, d.Mean, 1e-9 );
      Assert.Equal( variance, d.Variance, 1e-9 );
      Assert.Equal( kurtosis, d.Kurtosis, 1e-9 );
    }

    // Points off the plain formulas: the call, its value from the definition (or scipy where
    // named), the tolerance.
    public static TheoryData<Func<double>, double, double> EdgePoints = new()
    {
      // Binomial(10, 1/2) takes integers: P(X <= 2.5) = P(X <= 2) = (1 + 10 + 45) / 1024
      { () => new BinomialDistribution( 10, 0.5 ).CDF( 2.5 ), 56.0 / 1024, 1e-9 },
      // the smallest x with P(X <= x) >= P(X <= 2) is 2
      { () => { var b = new BinomialDistribution( 10, 0.5 ); return b.InverseCDF( b.CDF( 2 ) ); }, 2, 0 },
      // f = e^-z / (s (1 + e^-z)^2), z = 1499/2: e^-749.5 is below the smallest double
      { () => new LogisticDistribution( 1, 2 ).PDF( 1500 ), 0, 0 },
      // no mass below 0
      { () => new LognormalDistribution( 0.5, 0.8 ).CDF( -1 ), 0, 0 },
      { () => new WeibullDistribution( 2, 1.7 ).CDF( -1 ), 0, 0 },
      // Phi(-9) = erfc(9 / sqrt 2) / 2 = 1.1285884e-19 (scipy norm.cdf)
      { () => new NormalDistribution().CDF( -9 ), 1.1285884e-19, 1e-26 },
      // scipy norm.ppf(1e-12) = -7.0344838
      { () => new NormalDistribution().InverseCDF( 1e-12 ), -7.0344838, 1e-7 },
    };

    [Theory, MemberData( nameof( EdgePoints ) )]
    public void ValueAtEdgePoint( Func<double> value, double expected, double tolerance )
    {
      Assert.Equal( expected, value(), tolerance );
    }

    public static TheoryData<Func<object>> InvalidParameters = new()
    {
      () => new NormalDistribution( 0, 0 ),
      () => new TDistribution( 0 ),
      () => new ChiSquareDistribution( -1 ),
      () => new GammaDistribution( 0, 1 ),
      () => new FDistribution( 3, 0 ),
      () => new BetaDistribution( 1, 0 ),
      () => new BinomialDistribution( 4, 1.5 ),
      () => new NegativeBinomialDistribution( -1, 0.5 ),
      () => new LogisticDistribution( 0, 0 ),
      () => new LognormalDistribution( 0, -1 ),
      () => new UniformDistribution( 1, 1 ),
      () => new WeibullDistribution( 1, 0 ),
      () => new TriangularDistribution( 0, 4, 5 ),
    };

    [Theory, MemberData( nameof( InvalidParameters ) )]
    public void InvalidParameterIsRejected( Func<object> create )
    {
      Assert.Throws<InvalidArgumentException>( create );
    }

    public static TheoryData<ProbabilityDistribution> Continuous = new()
    {
      new NormalDistribution(), new TDistribution( 3 ), new ChiSquareDistribution( 2 ), new GammaDistribution( 2, 1 ),
      new FDistribution( 2, 3 ), new BetaDistribution( 2, 2 ), new LogisticDistribution(), new LognormalDistribution(),
      new UniformDistribution(), new WeibullDistribution( 1, 2 ), new TriangularDistribution(),
    };

    [Theory, MemberData( nameof( Continuous ) )]
    public void InverseCdfOutsideUnitIntervalIsNaN( ProbabilityDistribution d )
    {
      Assert.True( double.IsNaN( d.InverseCDF( -0.1 ) ) );
      Assert.True( double.IsNaN( d.InverseCDF( 1.1 ) ) );
    }

    [Fact]
    public void DiscreteInverseCdfOutsideUnitIntervalThrows()
    {
      Assert.Throws<InvalidArgumentException>( () => new BinomialDistribution( 4, 0.5 ).InverseCDF( 1.1 ) );
      Assert.Throws<InvalidArgumentException>( () => new NegativeBinomialDistribution( 2, 0.5 ).InverseCDF( -0.1 ) );
    }
  }
}
