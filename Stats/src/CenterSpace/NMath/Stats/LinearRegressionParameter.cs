using System;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Linear Regression parameter class.
  /// </summary>
  /// <remarks>
  /// In a linear regression, each parameter has a value, a standard error, and 
  /// a t-statistic. In addition, a large number of diagnostic functions are 
  /// computed.
  /// </remarks>

  [Serializable]
  public class LinearRegressionParameter : ICloneable
  {
    // Constructor support
    protected int paramIndex_;
    protected double parameterValue_;
    protected int degreesOfFreedom_;
    protected double modelVariance_;
    protected double parameterVariance_;
    protected double beta_;
    
    // Default constructor for PLinearRegression
    protected LinearRegressionParameter() {}
    
    /// <summary>
    /// Constructs a parameter from a LinearRegression.
    /// </summary>
    /// <param name="lr">The underlying LinearRegression.</param>
    /// <param name="paramIndex">Index of the parameter.</param>
    /// <remarks>
    /// There is no need to use this constructor directly. Instead, use:
    /// </remarks>
    /// <example>
    /// <code>
    /// LinearRegression regression = new LinearRegression(ydata, xdata);
    /// LinearRegressionParameter parameter = regression[1]; //@ or
    /// LinearRegressionParameter parameter = regression.XParameter;
    /// </code>
    /// </example>
		public LinearRegressionParameter(LinearRegression lr, int paramIndex)
		{
      SetRegression(lr, paramIndex);
    }

    /// <summary>
    /// Constructs a parameter with the supplied property values.
    /// </summary>
    /// <param name="parameterIndex">Index of the parameter.</param>
    /// <param name="parameterValue">Value of the parameter.</param>
    /// <param name="parameterVariance">Variance of the parameter.</param>
    /// <param name="modelVariance">Variance of the model.</param>
    /// <param name="degreesOfFreedom">Degrees of freedom of the parameter.</param>
    /// <param name="beta">Parameter's beta coefficient.</param>
		public LinearRegressionParameter(int parameterIndex, double parameterValue, double parameterVariance, double modelVariance, int degreesOfFreedom, double beta)
		{
      SetParameterValues(parameterIndex, parameterValue, parameterVariance, modelVariance, degreesOfFreedom, beta);
    }

    /// <summary>
    /// The parameters beta coefficient as a measure relative to other parameters.
    /// </summary>
    public double Beta
    {
      get { return beta_; }
    }

    /// <summary>
    /// The parameter's float value.
    /// </summary>
    /// <remarks>
    /// Default implicit conversions to double and Value are supplied.
    /// Thus the Value property does not need to be explicitly called.
    /// For example:
    /// <code>
    /// double value = parameter.Value;
    /// // or
    /// double value = parameter;
    /// </code>
    /// </remarks>
    public double Value
    {
      get { return parameterValue_; }
    }

    /// <summary>
    /// The parameter's standard error.
    /// </summary>
    public double StandardError
    {
      get { return System.Math.Sqrt(parameterVariance_); }
    }

    /// <summary>
    /// Index of the parameter.
    /// </summary>
    public int ParameterIndex { get { return paramIndex_; } }

    /// <summary>
    /// Associates a parameter with LinearRegression result.
    /// </summary>
    /// <param name="lr">The underlying LinearRegression.</param>
    /// <param name="paramIndex">Index of the underlying parameter.</param>
    public void SetRegression(LinearRegression lr, int paramIndex)
    {
      paramIndex_ = paramIndex;
      parameterValue_ = lr.Parameters[paramIndex_];
      modelVariance_ = lr.Variance;
      // Standard error squared is the model variance times the matching diagonal entry of
      // (X'X)^-1, so StandardError is the square root of this product.
      parameterVariance_ = modelVariance_ * lr.XTXInv[paramIndex_, paramIndex_];
      // Residual degrees of freedom, n minus p. For 20 observations and 3 parameters this gives
      // 17, which every t-distribution below uses.
      degreesOfFreedom_ = lr.NumberOfObservations - lr.NumberOfParameters;

      // Beta comes from the regression's standardized coefficient, so it can be compared across
      // parameters whose units differ.
      beta_ = lr.GetStandardizedCoefficient(paramIndex);
    } 

    /// <summary>
    /// Sets the underlying parameter's property values.
    /// </summary>
    /// <param name="parameterIndex">Index of the parameter.</param>
    /// <param name="parameterValue">Value of the parameter.</param>
    /// <param name="parameterVariance">Variance of the parameter.</param>
    /// <param name="modelVariance">Variance of the model.</param>
    /// <param name="degreesOfFreedom">Degrees of freedom of the parameter.</param>
    /// <param name="beta">Parameter's beta coefficient.</param>
    public void SetParameterValues(int parameterIndex, double parameterValue, double parameterVariance, double modelVariance, int degreesOfFreedom,  double beta)
    {
      paramIndex_ = parameterIndex;
      parameterValue_ = parameterValue;
      modelVariance_ = modelVariance;
      parameterVariance_ = parameterVariance;
      degreesOfFreedom_ = degreesOfFreedom;
      beta_ = beta;
    } 

    /// <summary>
    /// 1 - alpha % confidence interval of parameter.
    /// </summary>
    /// <param name="alpha">Percent signficance.</param>
    /// <example>
    /// To get the 95% confidence interval:
    /// <code>
    /// Interval confidence95 = parameter.ConfidenceInterval( 0.05 );
    /// </code>
    /// </example>
    public Interval ConfidenceInterval(double alpha)
    {
      // The t-distribution takes the residual degrees of freedom set by SetRegression or
      // SetParameterValues. It is built again on each call because those fields can change.
      TDistribution dist = new TDistribution(degreesOfFreedom_);
      // InverseCDF of alpha/2 is the lower-tail quantile, which is negative for alpha below 1. For
      // alpha = 0.05 and 17 degrees of freedom it is about -2.11.
      double tstat = dist.InverseCDF(alpha / 2.0);
      // Because tstat is negative, wid is negative too, so the value plus wid is the lower end.
      double wid = System.Math.Sqrt( parameterVariance_ ) * tstat;
      return new Interval(parameterValue_ + wid, parameterValue_ - wid, Interval.Type.Closed);
    }

    /// <summary>
    /// T-Statistic for the given value.
    /// </summary>
    public double TStatistic(double b)
    {
      // A zero parameter variance gives a zero standard error here, so the result is infinite, or
      // NaN when the value equals b.
      return (parameterValue_ - b) / StandardError;
    }

    /// <summary>
    /// The T-Statistic P-Value.
    /// </summary>
    public double TStatisticPValue(double b)
    {
      double tStat;
      TDistribution dist = new TDistribution(degreesOfFreedom_);
      tStat = TStatistic(b);
      // This is a two-sided test. The smaller tail is doubled, so the result lies in [0, 1]
      // whatever the sign of the t-statistic.
      double p = dist.CDF(tStat);
      double q = 1.0 - p;
      double twiceTail = 2.0 * ((q < p) ? q : p);
      return twiceTail;
    }

    /// <summary>
    /// The T-Statistic Critical Value.
    /// </summary>
    public double TStatisticCriticalValue(double alpha)
    {
      TDistribution dist = new TDistribution(degreesOfFreedom_);
      // Abs turns the negative lower-tail quantile into the positive critical value that |t| is
      // compared against.
      return System.Math.Abs(dist.InverseCDF(alpha / 2.0));
    }

    /// <summary>
    /// Clones the Parameter.
    /// </summary>
    public object Clone()
    {
      // The protected parameterless constructor skips SetRegression, so the copy holds only these
      // fields and does not depend on the source regression.
      return new LinearRegressionParameter ()
      {
        paramIndex_         = paramIndex_,
        parameterValue_     = parameterValue_,
        degreesOfFreedom_   = degreesOfFreedom_,
        modelVariance_      = modelVariance_,
        parameterVariance_  = parameterVariance_,
        beta_               = beta_
      };

    }

    public override string ToString()
    {
      string n = System.Environment.NewLine;
      var buf = new StringBuilder();
      buf.Append(String.Format("Value                        : {0}", Value)); buf.Append(n);
      buf.Append(String.Format("Standard Error               : {0}", StandardError)); buf.Append(n);
      // The default summary tests against zero and reports a 95% interval.
      buf.Append(String.Format("t-Statistic for parameter = 0: {0}", TStatistic(0.0))); buf.Append(n);
      buf.Append(String.Format("p-value for t-Statistic      : {0}", TStatisticPValue(0.0))); buf.Append(n);
      buf.Append(String.Format("0.05 confidence interval     : {0}", ConfidenceInterval(0.05))); buf.Append(n);
      buf.Append(String.Format("Beta                         : {0}", Beta));
      return buf.ToString();
    }
  }
}
