// Stand-in for the base numeric library: a function of one variable with parameters to fit.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>A real function f(parameters, x) of one real variable and a parameter vector.</summary>
  [Serializable]
  public class DoubleParameterizedFunction
  {
    private Func<DoubleVector, double, double> function_;

    public DoubleParameterizedFunction( Func<DoubleVector, double, double> function )
    {
      function_ = function;
    }

    /// <summary>The value of the function at x for the given parameters.</summary>
    public double Evaluate( DoubleVector parameters, double x )
    {
      return function_( parameters, x );
    }
  }
}
