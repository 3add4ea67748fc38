using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents an F probability distribution with numerator degrees of freedom
  /// DegreesOfFreedom1 and denominator degrees of freedom DegreesOfFreedom2.
  /// </summary>
  [Serializable]
  public class FDistribution : ProbabilityDistribution
  {
    private int df1_;
    private int df2_;

    /// <summary>
    /// Constructs an F distribution with the given degrees of freedom.
    /// </summary>
    /// <exception cref="InvalidArgumentException">A degrees of freedom &lt;= 0.</exception>
    public FDistribution( int df1, int df2 )
    {
      DegreesOfFreedom1 = df1;
      DegreesOfFreedom2 = df2;
    }

    /// <summary>
    /// Gets or sets the numerator degrees of freedom.
    /// </summary>
    public int DegreesOfFreedom1
    {
      get { return df1_; }
      set
      {
        if ( value <= 0 )
          throw new InvalidArgumentException(
            "Expected positive degrees of freedom in FDistribution, found df1 = " + value + "." );
        df1_ = value;
      }
    }

    /// <summary>
    /// Gets or sets the denominator degrees of freedom.
    /// </summary>
    public int DegreesOfFreedom2
    {
      get { return df2_; }
      set
      {
        if ( value <= 0 )
          throw new InvalidArgumentException(
            "Expected positive degrees of freedom in FDistribution, found df2 = " + value + "." );
        df2_ = value;
      }
    }

    /// <summary>
    /// The F probability density at x.
    /// </summary>
    public override double PDF( double x )
    {
      if ( x < 0.0 ) return 0.0;
      if ( x == 0.0 ) return df1_ < 2 ? Double.PositiveInfinity : ( df1_ == 2 ? 1.0 : 0.0 );
      double d1 = df1_;
      double d2 = df2_;
      double lnBeta = SpecialFunctions.GammaLn( d1 / 2.0 ) + SpecialFunctions.GammaLn( d2 / 2.0 ) -
        SpecialFunctions.GammaLn( ( d1 + d2 ) / 2.0 );
      return Math.Exp( 0.5 * ( d1 * Math.Log( d1 * x ) + d2 * Math.Log( d2 ) -
        ( d1 + d2 ) * Math.Log( d1 * x + d2 ) ) - Math.Log( x ) - lnBeta );
    }

    /// <summary>
    /// The F cumulative distribution function at x, I(d1 x/(d1 x + d2); d1/2, d2/2).
    /// </summary>
    public override double CDF( double x )
    {
      if ( x <= 0.0 ) return 0.0;
      double d1x = df1_ * x;
      return SpecialFunctions.IncompleteBeta( df1_ / 2.0, df2_ / 2.0, d1x / ( d1x + df2_ ) );
    }

    /// <summary>
    /// The F inverse cumulative distribution function at p, found by numerical search.
    /// NaN for p outside [0, 1].
    /// </summary>
    public override double InverseCDF( double p )
    {
      if ( p < 0.0 || p > 1.0 ) return Double.NaN;
      if ( p == 0.0 ) return 0.0;
      if ( p == 1.0 ) return Double.PositiveInfinity;
      // The bracket [0, hi] starts at 1 and doubles until it holds p.
      double hi = 1.0;
      while ( CDF( hi ) < p ) hi *= 2.0;
      return InverseCdfUsingBracket( p, 0.0, hi );
    }

    /// <summary>
    /// Makes a deep copy of this distribution.
    /// </summary>
    public override object Clone()
    {
      return new FDistribution( df1_, df2_ );
    }
  }
}
