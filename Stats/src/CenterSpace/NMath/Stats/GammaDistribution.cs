using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a gamma probability distribution with shape alpha and scale beta, density
  /// x^(alpha-1) e^(-x/beta) / (Γ(alpha) beta^alpha) for x &gt;= 0.
  /// </summary>
  [Serializable]
  public class GammaDistribution : ProbabilityDistribution
  {
    private double alpha_;
    private double beta_;

    /// <summary>
    /// Constructs a gamma distribution with the given shape and scale.
    /// </summary>
    /// <exception cref="InvalidArgumentException">alpha &lt;= 0 or beta &lt;= 0.</exception>
    public GammaDistribution( double alpha, double beta )
    {
      Alpha = alpha;
      if ( beta <= 0.0 )
        throw new InvalidArgumentException(
          String.Format( "Expected beta > 0 in GammaDistribution, found beta = {0}", beta ) );
      beta_ = beta;
    }

    /// <summary>
    /// Gets or sets the shape parameter alpha.
    /// </summary>
    public double Alpha
    {
      get { return alpha_; }
      set
      {
        if ( value <= 0.0 )
          throw new InvalidArgumentException(
            String.Format( "Expected alpha > 0 in GammaDistribution, found alpha = {0}", value ) );
        alpha_ = value;
      }
    }

    /// <summary>
    /// The gamma probability density at x.
    /// </summary>
    public override double PDF( double x )
    {
      if ( x < 0.0 ) return 0.0;
      if ( x == 0.0 ) return alpha_ < 1.0 ? Double.PositiveInfinity : ( alpha_ == 1.0 ? 1.0 / beta_ : 0.0 );
      return Math.Exp( ( alpha_ - 1.0 ) * Math.Log( x ) - x / beta_ -
        SpecialFunctions.GammaLn( alpha_ ) - alpha_ * Math.Log( beta_ ) );
    }

    /// <summary>
    /// The gamma cumulative distribution function at x, P(alpha, x/beta).
    /// </summary>
    public override double CDF( double x )
    {
      if ( x <= 0.0 ) return 0.0;
      return SpecialFunctions.IncompleteGamma( alpha_, x / beta_ );
    }

    /// <summary>
    /// The gamma inverse cumulative distribution function at p, found by numerical search.
    /// NaN for p outside [0, 1].
    /// </summary>
    public override double InverseCDF( double p )
    {
      if ( p < 0.0 || p > 1.0 ) return Double.NaN;
      if ( p == 0.0 ) return 0.0;
      if ( p == 1.0 ) return Double.PositiveInfinity;
      // The bracket [0, hi] starts at the mean and doubles until it holds p.
      double hi = alpha_ * beta_;
      while ( CDF( hi ) < p ) hi *= 2.0;
      return InverseCdfUsingBracket( p, 0.0, hi );
    }

    /// <summary>
    /// Makes a deep copy of this distribution.
    /// </summary>
    public override object Clone()
    {
      return new GammaDistribution( alpha_, beta_ );
    }
  }
}
