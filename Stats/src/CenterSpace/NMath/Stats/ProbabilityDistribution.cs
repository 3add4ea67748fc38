using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Abstract base class for probability distributions.
  /// </summary>
  [Serializable]
  public abstract class ProbabilityDistribution : ICloneable
  {
    /// <summary>
    /// The distance from 1.0 to the next larger double, 2^-52.
    /// </summary>
    protected const double MACHINE_EPSILON = 2.220446049250313e-16;

    /// <summary>
    /// The probability density (or mass) function evaluated at x.
    /// </summary>
    public abstract double PDF( double x );

    /// <summary>
    /// The cumulative distribution function evaluated at x.
    /// </summary>
    public abstract double CDF( double x );

    /// <summary>
    /// The inverse cumulative distribution function evaluated at p.
    /// </summary>
    public abstract double InverseCDF( double p );

    /// <summary>
    /// Makes a deep copy of this distribution.
    /// </summary>
    public abstract object Clone();

    /// <summary>
    /// Returns the smallest x in [lo, hi] with CDF(x) &gt;= p, found by bisection.
    /// </summary>
    /// <exception cref="NMathException">CDF(hi) &lt; p, so [lo, hi] does not bracket p.</exception>
    protected double InverseCdfUsingBracket( double p, double lo, double hi )
    {
      if ( CDF( lo ) >= p ) return lo;
      return FindOneZero( new Func<double, double>( CDF ), p, lo, hi );
    }

    /// <summary>
    /// Finds an x in [lo, hi] with function(x) = y for a monotone function, by bisection to full
    /// precision. Of the last two points it returns the one where function(x) &gt;= y.
    /// </summary>
    /// <exception cref="NMathException">function(lo) - y and function(hi) - y have the same sign.</exception>
    public static double FindOneZero( Func<double, double> function, double y, double lo, double hi )
    {
      double fLo = function( lo ) - y;
      double fHi = function( hi ) - y;
      if ( fLo == 0.0 ) return lo;
      double below, above;
      if ( fLo < 0.0 && fHi >= 0.0 )
      {
        below = lo;
        above = hi;
      }
      else if ( fLo > 0.0 && fHi < 0.0 )
      {
        below = hi;
        above = lo;
      }
      else if ( fHi == 0.0 )
      {
        return hi;
      }
      else
      {
        throw new NMathException( String.Format(
          "Unable to bracket the zero: function - {0} has the same sign at {1} and {2}.", y, lo, hi ) );
      }
      // function(below) < y <= function(above) holds throughout; the loop stops when the two are
      // neighbouring doubles.
      while ( true )
      {
        double mid = below + ( above - below ) / 2.0;
        if ( mid == below || mid == above ) return above;
        if ( function( mid ) < y ) below = mid;
        else above = mid;
      }
    }
  }
}
