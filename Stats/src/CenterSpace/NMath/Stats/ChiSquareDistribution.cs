using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a chi-square probability distribution.
  /// </summary>
  /// <remarks>
  ///<para>
  ///The chi squared distribution is a special case of the
  ///gamma distribution.  The chi-square probability function
  ///takes one argument <m>\nu</m>, which is referred to as the degrees of  
  ///freedom.  If <m>x</m> is the random variable, then the chi-squared probability  
  ///density function f(x) is defined as follows:
  ///<blockquote>
  ///<m>f(x) = \frac{1}{\Gamma(\nu/2) 2^{\nu/2}} x^{\nu/2 - 1} e^{-x/2}</m>
  ///</blockquote>
  ///where <m>x \geq 0</m>, <m>\nu \in \mathbb{N}</m> (natural number).
  ///</para>
  /// </remarks>
  [Serializable]
  /// <include file='examples.xmldoc' path='class/example[@name="ChiSquareDistribution"]/*' />
  public class ChiSquareDistribution : ProbabilityDistribution,
    IRandomVariableMoments
  {
    private double df_;
    /// <summary>
    /// Chi-square(df) is Gamma(shape df/2, scale 2); only the shape is updated later, so the scale
    /// of 2.0 here must stay.
    /// </summary>
    private GammaDistribution distribution_ = new GammaDistribution(1.0, 2.0);

    /// <include file='ChiSquareDistribution.xmldoc' path='class/constructor[@name="Default"]/*' />
    public ChiSquareDistribution()
      : this(1.0)
    {
    }

    /// <include file='ChiSquareDistribution.xmldoc' path='class/constructor[@name="Double"]/*' />
    public ChiSquareDistribution(double df)
    {
      // Assigning through the property also sets the inner gamma shape; assigning df_ directly
      // would leave the gamma at shape 1.
      DegreesOfFreedom = df;
    }

    /// <include file='ChiSquareDistribution.xmldoc' path='class/property[@name="DegreesOfFreedom"]/*' />
    public double DegreesOfFreedom
    {
      get { return df_; }
      set
      {
        // Fractional degrees of freedom are accepted; only non-positive values are rejected.
        if (value <= 0.0)
          throw new InvalidArgumentException(
            "Expected positive degrees of freedom in ChiSquareDistribution, found df = " +
            value + ".");
        df_ = value;
        // For example, df = 4 gives gamma shape 2 and scale 2, with mean 4.
        distribution_.Alpha = df_ / 2.0;
      }
    }

    /// <include file='RandomVariableMoments.xmldoc' path='class/property[@name="Mean"]/*' />
    public double Mean
    {
      get { return df_; }
    }

    /// <include file='RandomVariableMoments.xmldoc' path='class/property[@name="Variance"]/*' />
    public double Variance
    {
      get { return 2 * df_; }
    }

    /// <include file='RandomVariableMoments.xmldoc' path='class/property[@name="Skewness"]/*' />
    public double Skewness
    {
      // This gives skewness sqrt(8/df) and excess kurtosis 12/df below; df = 2 gives 2 and 6.
      get { return Math.Sqrt(8.0 / df_); }
    }

    /// <include file='RandomVariableMoments.xmldoc' path='class/property[@name="Kurtosis"]/*' />
    public double Kurtosis
    {
      get { return 12.0 / df_; }
    }

    #region ProbabilityDistribution members

    /// <include file='GammaDistribution.xmldoc' path='class/method[@name="PDF"]/*' />
    public override double PDF(double x)
    {
      // PDF, CDF and inverse are all delegated to the gamma instance, so their range handling is
      // the gamma's.
      return distribution_.PDF(x);
    }

    /// <include file='GammaDistribution.xmldoc' path='class/method[@name="CDF"]/*' />
    public override double CDF(double x)
    {
      return distribution_.CDF(x);
    }

    /// <include file='GammaDistribution.xmldoc' path='class/method[@name="InverseCDF"]/*' />
    public override double InverseCDF(double p)
    {
      return distribution_.InverseCDF(p);
    }

    #endregion

    #region ICloneable Members

    /// <include file='ProbabilityDistribution.xmldoc' path='class/method[@name="Clone"]/*' />
    public override object Clone()
    {
      // The clone is rebuilt from df, so it gets its own gamma instance instead of sharing one.
      return new ChiSquareDistribution(df_);
    }

    #endregion

    #region Converter Methods


    /// <include file='NMathObject.xmldoc' path='class/method[@name="ToString"]/*' />
    public override string ToString()
    {
      string info = string.Format("Chi-square distribution, degrees of freedom = {0}",
        df_);
      return info;
    }

    #endregion
  }

}
