namespace CenterSpace.NMath.Stats {
  using System;
  using CenterSpace.NMath.Core;

  /// <summary>
  /// Class that encapsulates a linear regression parameter with Anova information.
  /// </summary>
  [Serializable]
  public class AnovaRegressionParameter : LinearRegressionParameter {
    /// <summary>
    /// Sum of squares value.
    /// </summary>
    protected double sumOfSquares_;

    /// <summary>
    /// Constructor for a linear regression parameter.
    /// </summary>
    protected AnovaRegressionParameter() {
    }

    /// <summary>
    /// Constructor for an Anova based linear regression parameter.
    /// </summary>
    /// <param name="parameterIndex">Index of the parameter in the parameter list.</param>
    /// <param name="parameterValue">Regression parameter value.</param>
    /// <param name="parameterVariance">Variance of the parameter.</param>
    /// <param name="modelVariance">Variance of the model.</param>
    /// <param name="degreesOfFreedom">Degrees of freedom.</param>
    /// <param name="beta">Aka Type II error.</param>
    public AnovaRegressionParameter(int parameterIndex, double parameterValue, double parameterVariance, 
      double modelVariance, int degreesOfFreedom, double beta)
      : base(parameterIndex, parameterValue, parameterVariance, modelVariance, degreesOfFreedom, beta) { 
        // NaN marks that no sum of squares was supplied for this parameter, so it cannot be
        // mistaken for a real zero value.
        sumOfSquares_ = double.NaN;
      }

    /// <summary>
    /// Constructor for an Anova based linear regression parameter.
    /// </summary>
    /// <param name="lr"><see cref="LinearRegression"/> to which this parameter refers.</param>
    /// <param name="paramIndex">Parameter Index.</param>
    /// <param name="sumOfSquares">Sum of squares</param>
    public AnovaRegressionParameter(LinearRegression lr, int paramIndex, double sumOfSquares) 
      : base(lr, paramIndex) {
      sumOfSquares_ = sumOfSquares;
      }

    /// <summary>
    /// Sum of squares value.
    /// </summary>
    public double SumOfSquares { get { return sumOfSquares_; } }

    /// <summary>
    /// Clone this instance by deep copy.
    /// </summary>
    /// <returns>Deep copy of this instance.</returns>
    new public object Clone() {
      // Like the derived classes, this copy hides the base Clone rather than overriding it.
      return new AnovaRegressionParameter() {
        paramIndex_ = paramIndex_,
        parameterValue_ = parameterValue_,
        degreesOfFreedom_ = degreesOfFreedom_,
        modelVariance_ = modelVariance_,
        parameterVariance_ = parameterVariance_,
        beta_ = beta_,
        sumOfSquares_ = sumOfSquares_
      };
    }
  }
}
