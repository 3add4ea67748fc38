using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Encapsulates a logistic regression parameter and its covariance
  /// in relation to the rest of the parameters.
  /// </summary>
  /// <typeparam name="ParameterCalc">Logistic regression parameter calculation
  /// function.
  /// </typeparam>
  [Serializable]
  public class
  LogisticRegressionParameter<ParameterCalc> : ICloneable
    where ParameterCalc : ILogisticRegressionCalc, new()
  {
    #region Construction

    /// <summary>
    /// Default constructor.
    /// </summary>
    protected LogisticRegressionParameter()
    {}

    /// <summary>
    /// Initializes a new instance of the <see cref="LogisticRegressionParameter{ParameterCalc}"/> class.
    /// </summary>
    /// <param name="lr">The logistic regression object.</param>
    /// <param name="paramIndex">Index of this parameter.</param>
    public LogisticRegressionParameter(
      LogisticRegression<ParameterCalc> lr, int paramIndex)
    {
      paramIndex_ = paramIndex;
      parameterValue_ = lr.Parameters[paramIndex_];
      // The variance is the diagonal entry of the parameter covariance matrix. If it is zero, the
      // Wald statistic divides by zero.
      parameterVariance_ = lr.ParameterCovarianceMatrix[paramIndex_,paramIndex_];
      // compute these two things now
      WaldChiSquareStatistic = parameterValue_*parameterValue_/
        parameterVariance_;
      ChiSquareDistribution chiSquareDist =
        new ChiSquareDistribution(1.0);
      // With one degree of freedom this tests whether the parameter is zero; for example value 2
      // and variance 1 give a statistic of 4 and p of about 0.0455.
      WaldChiSqStatisticPValue = 1.0 -
        chiSquareDist.CDF(WaldChiSquareStatistic);
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets the value of the parameter.
    /// </summary>
    /// <value>The parameter value.</value>
    public double Value { get { return parameterValue_; } }

    /// <summary>
    /// Gets the standard error for this parameter.
    /// </summary>
    /// <value>The standard error.</value>
    public double StandardError
    {
      get { return Math.Sqrt(parameterVariance_); }
    }

    /// <summary>
    /// Gets the index of this parameter.
    /// </summary>
    /// <value>This parameter index.</value>
    public int ParameterIndex { get { return paramIndex_; } }

    /// <summary>
    /// Gets the value of the Wald Chi Square Statistic testing the
    /// hypothesis that the parameter values is equal to null.
    /// </summary>
    public double WaldChiSquareStatistic { get; private set; }

    /// <summary>
    /// Gets the PValue for the Wald chi square statistic.
    /// </summary>
    public double WaldChiSqStatisticPValue { get; private set; }
    #endregion

    #region Methods

    /// <summary>
    /// Returns the confidence interval with probability 1-alpha.
    /// </summary>
    /// <param name="alpha">Probability that parameter lies outsite [x,y]
    /// interval.
    /// </param>
    public Interval ConfidenceInterval(double alpha)
    {
      NormalDistribution norm = new NormalDistribution();
      // A symmetric normal interval: alpha = 0.05 uses z of about 1.96, giving value ± 1.96·SE.
      double norm_x = norm.InverseCDF(1.0 - alpha/2.0)*StandardError;
      Interval conf_int = new Interval(parameterValue_ - norm_x,
        parameterValue_ + norm_x, Interval.Type.Closed);
      return conf_int;
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Makes a copy of this paramter instance.
    /// </summary>
    /// <returns>A copy of this parameter.</returns>
    public object Clone()
    {
      // All values are plain copies, and the Wald results are taken as already computed rather
      // than recomputed.
      return
        new LogisticRegressionParameter<ParameterCalc>()
        {
          paramIndex_ = paramIndex_,
          parameterValue_ = parameterValue_,
          parameterVariance_ = parameterVariance_,
          WaldChiSquareStatistic = WaldChiSquareStatistic,
          WaldChiSqStatisticPValue = WaldChiSqStatisticPValue
        };
    }
    #endregion

    #region public methods
    /// <summary>
    /// Returns a formatted string.
    /// </summary>
    public override string ToString()
    {
      string ls = Environment.NewLine;

      System.Text.StringBuilder buf = new System.Text.StringBuilder();

      buf.Append(String.Format("Value                        : {0}", Value));
      buf.Append(ls);
      buf.Append(String.Format("Standard Error               : {0}",
        StandardError));
      buf.Append(ls);
      buf.Append(String.Format(
        "Wald-Chi-Square-Statistic for parameter = 0: {0}",
        WaldChiSquareStatistic));
      buf.Append(ls);
      buf.Append(String.Format(
        "p-value for Wald-Chi-Square-Statistic      : {0}",
        WaldChiSqStatisticPValue));
      buf.Append(ls);
      buf.Append(String.Format("0.05 confidence interval     : {0}",
        ConfidenceInterval(0.05)));
      buf.Append(ls);

      return buf.ToString();
    }
    #endregion

    #region Data
    // Parameter index
    protected int paramIndex_;
    // Parameter value
    protected double parameterValue_;
    // Parameter variance
    protected double parameterVariance_;
    #endregion
  }
}
