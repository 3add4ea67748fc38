// Stand-in for the base numeric library: a function of one real variable.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>A real function of one real variable, given as a delegate.</summary>
  [Serializable]
  public class OneVariableFunction
  {
    private Func<double, double> function_;

    public OneVariableFunction( Func<double, double> function )
    {
      function_ = function;
    }

    /// <summary>The value of the function at x.</summary>
    public double Evaluate( double x )
    {
      return function_( x );
    }
  }
}
