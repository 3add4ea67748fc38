// Stand-in for the base numeric library: the interface of the nonlinear least squares minimizers.
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>Minimizes the sum of the squared components of a vector function.</summary>
  public interface INonlinearLeastSqMinimizer
  {
    /// <summary>
    /// Starting at x0, finds the x that minimizes the squared norm of f(x) and returns it.
    /// </summary>
    DoubleVector Minimize( DoubleMultiVariableFunction f, DoubleVector x0 );
  }
}
