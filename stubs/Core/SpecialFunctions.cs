// Stand-in for the base numeric library: the special functions the statistics library calls,
// handed on to MathNet.Numerics.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>Gamma, complementary error, beta, factorial and binomial functions.</summary>
  public static class SpecialFunctions
  {
    /// <summary>The natural logarithm of the gamma function, ln Γ(x).</summary>
    public static double GammaLn( double x )
    {
      return MathNet.Numerics.SpecialFunctions.GammaLn( x );
    }

    /// <summary>The regularized lower incomplete gamma function P(a, x).</summary>
    public static double IncompleteGamma( double a, double x )
    {
      // P(a, x) tends to 1 as x grows without bound.
      if ( Double.IsPositiveInfinity( x ) ) return 1.0;
      return MathNet.Numerics.SpecialFunctions.GammaLowerRegularized( a, x );
    }

    /// <summary>The complementary error function erfc(x) = 1 - erf(x).</summary>
    public static double Erfc( double x )
    {
      return MathNet.Numerics.SpecialFunctions.Erfc( x );
    }

    /// <summary>The beta function B(a, b).</summary>
    public static double Beta( double a, double b )
    {
      return MathNet.Numerics.SpecialFunctions.Beta( a, b );
    }

    /// <summary>The regularized incomplete beta function I<sub>x</sub>(a, b).</summary>
    public static double IncompleteBeta( double a, double b, double x )
    {
      return MathNet.Numerics.SpecialFunctions.BetaRegularized( a, b, x );
    }

    /// <summary>n!; infinity past the double range.</summary>
    public static double Factorial( int n )
    {
      return MathNet.Numerics.SpecialFunctions.Factorial( n );
    }

    /// <summary>ln n!.</summary>
    public static double FactorialLn( int n )
    {
      return MathNet.Numerics.SpecialFunctions.FactorialLn( n );
    }

    /// <summary>The binomial coefficient (n, k); 0 when k lies outside [0, n].</summary>
    public static double Binomial( int n, int k )
    {
      return MathNet.Numerics.SpecialFunctions.Binomial( n, k );
    }

    /// <summary>ln (n, k).</summary>
    public static double BinomialLn( int n, int k )
    {
      return MathNet.Numerics.SpecialFunctions.BinomialLn( n, k );
    }
  }
}
