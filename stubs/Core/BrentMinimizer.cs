// Stand-in for the base numeric library: Brent's minimization of a function of one variable.
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Finds a minimum of a function of one variable in an interval by Brent's method: parabolic
  /// interpolation where it makes progress, golden section steps where it does not.
  /// </summary>
  [Serializable]
  public class BrentMinimizer
  {
    private double tolerance_ = 1e-8;
    private int maxIterations_ = 100;
    private bool toleranceMet_;

    /// <summary>True if the last minimization located the minimum within the tolerance.</summary>
    public bool ToleranceMet { get { return toleranceMet_; } }

    /// <summary>The x in the interval where f is smallest (a local minimum).</summary>
    public double Minimize( OneVariableFunction f, Interval interval )
    {
      double golden = 0.5 * ( 3.0 - Math.Sqrt( 5.0 ) );
      double eps = Math.Sqrt( 2.2204460492503131e-16 );
      double a = interval.Min;
      double b = interval.Max;
      double x = a + golden * ( b - a );
      double w = x;
      double v = x;
      double fx = f.Evaluate( x );
      double fw = fx;
      double fv = fx;
      double d = 0.0;
      double e = 0.0;
      toleranceMet_ = false;
      for ( int iteration = 0; iteration < maxIterations_; iteration++ )
      {
        double m = 0.5 * ( a + b );
        double tol = eps * Math.Abs( x ) + tolerance_;
        double tol2 = 2.0 * tol;
        if ( Math.Abs( x - m ) <= tol2 - 0.5 * ( b - a ) )
        {
          toleranceMet_ = true;
          break;
        }
        double p = 0.0, q = 0.0, r = 0.0;
        if ( Math.Abs( e ) > tol )
        {
          // Parabola through (v, fv), (w, fw) and (x, fx).
          r = ( x - w ) * ( fx - fv );
          q = ( x - v ) * ( fx - fw );
          p = ( x - v ) * q - ( x - w ) * r;
          q = 2.0 * ( q - r );
          if ( q > 0.0 )
          {
            p = -p;
          }
          else
          {
            q = -q;
          }
          r = e;
          e = d;
        }
        if ( Math.Abs( p ) < Math.Abs( 0.5 * q * r ) && p > q * ( a - x ) && p < q * ( b - x ) )
        {
          d = p / q;
          double t = x + d;
          if ( t - a < tol2 || b - t < tol2 )
          {
            d = x < m ? tol : -tol;
          }
        }
        else
        {
          e = ( x < m ? b : a ) - x;
          d = golden * e;
        }
        double u = x + ( Math.Abs( d ) >= tol ? d : ( d > 0.0 ? tol : -tol ) );
        double fu = f.Evaluate( u );
        if ( fu <= fx )
        {
          if ( u < x )
          {
            b = x;
          }
          else
          {
            a = x;
          }
          v = w; fv = fw;
          w = x; fw = fx;
          x = u; fx = fu;
        }
        else
        {
          if ( u < x )
          {
            a = u;
          }
          else
          {
            b = u;
          }
          if ( fu <= fw || w == x )
          {
            v = w; fv = fw;
            w = u; fw = fu;
          }
          else if ( fu <= fv || v == x || v == w )
          {
            v = u; fv = fu;
          }
        }
      }
      return x;
    }
  }
}
