// Stand-in for the base numeric library: a polynomial with real coefficients.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// The polynomial c[0] + c[1] x + ... + c[n] x^n; the coefficients are in ascending order of
  /// the power.
  /// </summary>
  [Serializable]
  public class Polynomial
  {
    private double[] coefficients_;

    public Polynomial( DoubleVector coefficients )
    {
      coefficients_ = coefficients.ToArray();
    }

    /// <summary>The value of the polynomial at x.</summary>
    public double Evaluate( double x )
    {
      return MathNet.Numerics.Polynomial.Evaluate( x, coefficients_ );
    }

    /// <summary>The values of the polynomial at each element of x.</summary>
    public DoubleVector Evaluate( DoubleVector x )
    {
      return x.Apply( Evaluate );
    }
  }
}
