// Stand-in for the base numeric library: a Levenberg-Marquardt nonlinear least squares minimizer.
using System;
using CenterSpace.NMath.Core;
using MathNet.Numerics.Optimization;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Minimizes the squared norm of a vector function by the Levenberg-Marquardt method of
  /// MathNet.Numerics.
  /// </summary>
  [Serializable]
  public class LevenbergMarquardtMinimizer : INonlinearLeastSqMinimizer
  {
    private const double TOLERANCE = 1e-10;
    private const int MAX_ITERATIONS = 100;

    public DoubleVector Minimize( DoubleMultiVariableFunction f, DoubleVector x0 )
    {
      MathNet.Numerics.Optimization.LevenbergMarquardtMinimizer minimizer =
        new MathNet.Numerics.Optimization.LevenbergMarquardtMinimizer( 1e-3, TOLERANCE, TOLERANCE, TOLERANCE, MAX_ITERATIONS );
      NonlinearMinimizationResult result = minimizer.FindMinimum( f.LeastSquaresModel(), x0.ToArray() );
      DoubleVector solution = new DoubleVector( result.MinimizingPoint.ToArray() );
      // The last evaluation is left at the solution, for functions that keep state from it.
      DoubleVector y = new DoubleVector( f.YDimension );
      f.Evaluate( solution, ref y );
      return solution;
    }
  }
}
