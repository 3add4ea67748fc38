// Stand-in for the base numeric library: a trust-region nonlinear least squares minimizer.
using System;
using CenterSpace.NMath.Core;
using MathNet.Numerics.Optimization;
using MathNet.Numerics.Optimization.TrustRegion;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Minimizes the squared norm of a vector function by the trust-region (dog-leg) method of
  /// MathNet.Numerics. It stops when the gradient, the step or the squared norm falls below
  /// the tolerance, or after MaxIterations iterations.
  /// </summary>
  [Serializable]
  public class TrustRegionMinimizer : INonlinearLeastSqMinimizer, ICloneable
  {
    // The tolerance and the iteration limit used when none is given.
    private const double DEFAULT_TOLERANCE = 1e-10;
    private const int DEFAULT_MAX_ITERATIONS = 100;

    private double tolerance_;
    private int maxIterations_;
    private int iterations_;
    private ExitCondition stopCriterion_;

    public TrustRegionMinimizer() : this( DEFAULT_TOLERANCE, DEFAULT_MAX_ITERATIONS ) { }

    public TrustRegionMinimizer( double tolerance ) : this( tolerance, DEFAULT_MAX_ITERATIONS ) { }

    public TrustRegionMinimizer( int maxIterations ) : this( DEFAULT_TOLERANCE, maxIterations ) { }

    public TrustRegionMinimizer( double tolerance, int maxIterations )
    {
      tolerance_ = tolerance;
      maxIterations_ = maxIterations;
      stopCriterion_ = ExitCondition.None;
    }

    public int MaxIterations
    {
      get { return maxIterations_; }
      set { maxIterations_ = value; }
    }

    /// <summary>The number of iterations of the last minimization.</summary>
    public int Iterations { get { return iterations_; } }

    /// <summary>True if the last minimization stopped at the iteration limit.</summary>
    public bool MaxIterationsMet
    {
      get { return stopCriterion_ == ExitCondition.ExceedIterations; }
    }

    /// <summary>Why the last minimization stopped.</summary>
    public ExitCondition StopCriterion { get { return stopCriterion_; } }

    public DoubleVector Minimize( DoubleMultiVariableFunction f, DoubleVector x0 )
    {
      TrustRegionDogLegMinimizer minimizer =
        new TrustRegionDogLegMinimizer( tolerance_, tolerance_, tolerance_, 1e-18, maxIterations_ );
      NonlinearMinimizationResult result = minimizer.FindMinimum( f.LeastSquaresModel(), x0.ToArray() );
      iterations_ = result.Iterations;
      stopCriterion_ = result.ReasonForExit;
      DoubleVector solution = new DoubleVector( result.MinimizingPoint.ToArray() );
      // The last evaluation is left at the solution, for functions that keep state from it.
      DoubleVector y = new DoubleVector( f.YDimension );
      f.Evaluate( solution, ref y );
      return solution;
    }

    public object Clone()
    {
      return MemberwiseClone();
    }
  }
}
