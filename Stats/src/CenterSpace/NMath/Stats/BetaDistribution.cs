using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a beta probability distribution.
  /// </summary>
  /// <remarks>
  /// <para>
  /// For the beta distribution with 
  /// shape parameters alpha and beta,
  /// the standard probability density function 
  /// is defined as follows.  For 
  /// <m>0 &lt; x &lt; 1</m> 
  /// and
  /// <m>\alpha &gt; 0</m>, 
  /// <m>\beta &gt; 0</m>, 
  /// <m>\alpha, \; \beta \in \mathbb{R}</m>, 
  /// the probability density function of the beta distribution 
  /// is simply <m>x^{\alpha-1}(1-x)^{\beta-1} / B(\alpha, \beta)</m>. 
  /// Note that the cumulative distribution function
  /// is defined so that for any value of <m>x</m>,
  /// <c>CDF(x) == 0</c> when <m>x &lt;= 0</m>
  /// and <c>CDF(x) == 1</c> when <m>x &gt;= 1</m>.
  /// </para>
  /// <para>
  /// Inverse cumulative distribution functions are not
  /// available in closed form.  Hence, inverse cdf evaluation
  /// is performed by numerical search.  Therefore, it is slow
  /// and should be used judiciously to avoid increased computation cost.  
  /// </para>
  /// </remarks>
  [Serializable]
  /// <include file='examples.xmldoc' path='class/example[@name="BetaDistribution"]/*' />
  public class BetaDistribution : ProbabilityDistribution, IRandomVariableMoments
  {
    private double alpha_;
    private double beta_;

    /// <include file='BetaDistribution.xmldoc' path='class/constructor[@name="Default"]/*' />
    public BetaDistribution()
      : this(1.0, 1.0)
    {
    }

    /// <include file='BetaDistribution.xmldoc' path='class/constructor[@name="DoubleDouble"]/*' />
    public BetaDistribution(double alpha, double beta)
    {
      // Construction goes through the setters so that the positive-parameter checks run.
      Alpha = alpha;
      Beta = beta;
    }

    /// <include file='BetaDistribution.xmldoc' path='class/property[@name="Alpha"]/*' />
    public double Alpha
    {
      get { return alpha_; }
      set
      {
        // Zero is rejected as well as negatives, because the density and B(alpha, beta) need both
        // shapes strictly positive.
        if (value <= 0)
          throw new InvalidArgumentException(
            string.Format("Expected alpha > 0, found alpha = {0}", value));
        alpha_ = value;
      }
    }

    /// <include file='BetaDistribution.xmldoc' path='class/property[@name="Beta"]/*' />
    public double Beta
    {
      get { return beta_; }
      set
      {
        if (value <= 0)
          throw new InvalidArgumentException(
            string.Format("Expected beta > 0, found beta = {0}", value));
        beta_ = value;
      }
    }

    /// <include file='BetaDistribution.xmldoc' path='class/property[@name="Mean"]/*' />
    public double Mean
    {
      get { return alpha_ / (alpha_ + beta_); }
    }

    /// <include file='BetaDistribution.xmldoc' path='class/property[@name="Variance"]/*' />
    public double Variance
    {
      get
      {
        double apb = alpha_ + beta_;
        // The variance is alpha*beta / ((a+b)^2 (a+b+1)); for alpha = beta = 1, that is 1/(4*3) =
        // 1/12.
        return alpha_ * beta_ / (apb * apb * (apb + 1));
      }
    }

    /// <include file='BetaDistribution.xmldoc' path='class/property[@name="Skewness"]/*' />
    public double Skewness
    {
      get
      {
        double apb = alpha_ + beta_;
        // Skewness is zero when alpha == beta; it is positive when beta > alpha, since the mass
        // then leans toward 0.
        return 2 * (beta_ - alpha_) * Math.Sqrt(apb + 1) /
          (Math.Sqrt(alpha_ * beta_) * (apb + 2));
      }
    }

    /// <include file='BetaDistribution.xmldoc' path='class/property[@name="Kurtosis"]/*' />
    public double Kurtosis
    {
      get
      {
        double apb = alpha_ + beta_;
        double ab = alpha_ * beta_;
        // This is excess kurtosis; the uniform case, alpha = beta = 1, gives 6*(1-1+2-6)/(1*4*5) =
        // -1.2.
        return 6 * (Math.Pow(alpha_, 3) + alpha_ * alpha_ * (1 - 2 * beta_) +
          beta_ * beta_ * (beta_ + 1.0) - 2 * ab * (beta_ + 2.0)) /
          (ab * (apb + 2) * (apb + 3));
      }
    }

    /// <include file='BetaDistribution.xmldoc' path='class/method[@name="PDF"]/*' />
    public override double PDF(double x)
    {
      // Endpoints return 0 even where the density would be infinite or nonzero, for example at x =
      // 0 when alpha <= 1.
      if (x <= 0.0 || x >= 1.0) return 0.0;
      else return Math.Pow(x, alpha_ - 1.0) * Math.Pow(1.0 - x, beta_ - 1.0) /
        SpecialFunctions.Beta(alpha_, beta_);
    }

    /// <include file='BetaDistribution.xmldoc' path='class/method[@name="CDF"]/*' />
    public override double CDF(double x)
    {
      if (x <= 0.0) return 0.0;
      if (x >= 1.0) return 1.0;
      return SpecialFunctions.IncompleteBeta(alpha_, beta_, x);
    }

    /// <include file='BetaDistribution.xmldoc' path='class/method[@name="InverseCDF"]/*' />
    public override double InverseCDF(double p)
    {
      // A probability outside [0,1] yields NaN rather than an exception, unlike the binomial
      // distribution.
      if (p < 0 || p > 1) return double.NaN;
      // The exact endpoints are answered directly, so the search is only run on the open interval.
      if (p == 0) return 0;
      if (p == 1) return 1;

      // The search is bracketed on [0,1], the support.
      return InverseCdfUsingBracket(p, 0, 1);
    }

    #region ICloneable Members

    /// <include file='ProbabilityDistribution.xmldoc' path='class/method[@name="Clone"]/*' />
    public override object Clone()
    {
      return new BetaDistribution(alpha_, beta_);
    }

    #endregion

    #region Helper Methods


    /// <include file='NMathObject.xmldoc' path='class/method[@name="ToString"]/*' />
    public override string ToString()
    {
      string info = string.Format("Beta distribution, alpha = {0}, beta = {1}",
        alpha_,
        beta_);
      return info;
    }

    #endregion
  }

}
