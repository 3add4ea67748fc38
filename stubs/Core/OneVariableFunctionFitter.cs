// Stand-in for the base numeric library: fits the parameters of a function of one variable.
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Fits the parameters of f(parameters, x) to data points (x_i, y_i) by minimizing the sum of
  /// the squared residuals y_i - f(parameters, x_i) with a minimizer of type M.
  /// </summary>
  [Serializable]
  public class OneVariableFunctionFitter<M> where M : INonlinearLeastSqMinimizer, new()
  {
    private DoubleParameterizedFunction function_;
    private M minimizer_;

    public OneVariableFunctionFitter( DoubleParameterizedFunction function )
    {
      function_ = function;
      minimizer_ = new M();
    }

    /// <summary>The function whose parameters are fitted.</summary>
    public DoubleParameterizedFunction Function { get { return function_; } }

    /// <summary>The parameters that best fit the data, starting from initialParameters.</summary>
    public DoubleVector Fit( DoubleVector x, DoubleVector y, DoubleVector initialParameters )
    {
      return minimizer_.Minimize( new CurveFitResidualFunction( function_, x, y, initialParameters.Length ),
        initialParameters );
    }

    /// <summary>The residuals y_i - f(parameters, x_i).</summary>
    public DoubleVector ResidualVector( DoubleVector x, DoubleVector y, DoubleVector parameters )
    {
      DoubleVector residuals = new DoubleVector( x.Length );
      new CurveFitResidualFunction( function_, x, y, parameters.Length ).Evaluate( parameters, ref residuals );
      return residuals;
    }

    /// <summary>
    /// The residuals y_i - f(parameters, x_i) as a function of the parameters: numParameters
    /// variables, one component per data point.
    /// </summary>
    [Serializable]
    public class CurveFitResidualFunction : DoubleMultiVariableFunction
    {
      private DoubleParameterizedFunction function_;
      private DoubleVector x_;
      private DoubleVector y_;

      public CurveFitResidualFunction( DoubleParameterizedFunction function, DoubleVector x, DoubleVector y,
        int numParameters )
        : base( numParameters, x.Length )
      {
        if ( x.Length != y.Length )
        {
          throw new MismatchedSizeException( "Curve fit data", x.Length, y.Length );
        }
        function_ = function;
        x_ = x;
        y_ = y;
      }

      public override void Evaluate( DoubleVector parameters, ref DoubleVector residuals )
      {
        for ( int i = 0; i < x_.Length; i++ )
        {
          residuals[i] = y_[i] - function_.Evaluate( parameters, x_[i] );
        }
      }
    }
  }
}
