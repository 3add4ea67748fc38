using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a normal (Gaussian) probability distribution with given mean and variance.
  /// </summary>
  [Serializable]
  public class NormalDistribution : ProbabilityDistribution
  {
    private double mean_;
    private double variance_;

    /// <summary>
    /// Constructs the standard normal distribution, mean 0 and variance 1.
    /// </summary>
    public NormalDistribution()
      : this( 0.0, 1.0 )
    {
    }

    /// <summary>
    /// Constructs a normal distribution with the given mean and variance.
    /// </summary>
    /// <exception cref="InvalidArgumentException">variance &lt;= 0.</exception>
    public NormalDistribution( double mean, double variance )
    {
      if ( variance <= 0.0 )
        throw new InvalidArgumentException(
          String.Format( "Expected variance > 0 in NormalDistribution. Found variance = {0}", variance ) );
      mean_ = mean;
      variance_ = variance;
    }

    /// <summary>
    /// The normal probability density at x.
    /// </summary>
    public override double PDF( double x )
    {
      double d = x - mean_;
      return Math.Exp( -d * d / ( 2.0 * variance_ ) ) / Math.Sqrt( 2.0 * Math.PI * variance_ );
    }

    /// <summary>
    /// The normal cumulative distribution function at x, 0.5 erfc(-(x - mean)/sqrt(2 variance)),
    /// which keeps the lower tail.
    /// </summary>
    public override double CDF( double x )
    {
      double z = ( x - mean_ ) / Math.Sqrt( 2.0 * variance_ );
      return 0.5 * SpecialFunctions.Erfc( -z );
    }

    /// <summary>
    /// The normal inverse cumulative distribution function at p, found by numerical search.
    /// NaN for p outside [0, 1].
    /// </summary>
    public override double InverseCDF( double p )
    {
      if ( p < 0.0 || p > 1.0 ) return Double.NaN;
      if ( p == 0.0 ) return Double.NegativeInfinity;
      if ( p == 1.0 ) return Double.PositiveInfinity;
      // Steps of 10 standard deviations outward from the mean bracket p.
      double step = 10.0 * Math.Sqrt( variance_ );
      double lo = mean_;
      double hi = mean_;
      if ( CDF( mean_ ) > p )
      {
        while ( CDF( lo ) > p ) lo -= step;
      }
      else
      {
        while ( CDF( hi ) < p ) hi += step;
      }
      return InverseCdfUsingBracket( p, lo, hi );
    }

    /// <summary>
    /// Makes a deep copy of this distribution.
    /// </summary>
    public override object Clone()
    {
      return new NormalDistribution( mean_, variance_ );
    }
  }
}
