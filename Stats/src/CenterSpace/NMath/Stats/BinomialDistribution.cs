using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a binomial probability distribution.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Let P(x; N, p) be that the probability of x successes
  /// in N trials given the probability of success p.
  /// The binomial density function is defined by:
  /// <blockquote>
  /// P(x; N, p) = P(x) = <m> \left( \begin{array}{c}N\\x\end{array} \right)
  ///  \left(p\right)^x (1 - p)^{N - x}</m>
  /// where
  /// <m> \left( \begin{array}{c}N\\x\end{array} \right) = 
  /// \frac{N!}{(N-x)!x!} </m>.
  /// </blockquote>
  /// </para>
  /// </remarks>
  [Serializable]
  /// <include file='examples.xmldoc' path='class/example[@name="BinomialDistribution"]/*' />
  public class BinomialDistribution : ProbabilityDistribution,
    IRandomVariableMoments
  {
    private int n_;
    private double p_;

    /// <include file='BinomialDistribution.xmldoc' path='class/constructor[@name="Default"]/*' />
    public BinomialDistribution()
      : this(2, .5)
    {
    }

    /// <include file='BinomialDistribution.xmldoc' path='class/constructor[@name="IntDouble"]/*' />
    public BinomialDistribution(int n, double p)
    {
      // n = 0 is allowed; it is a degenerate distribution with all mass at 0.
      if (n < 0)
        throw new InvalidArgumentException(
          "Total number of trials must be >=0 in BinomialDistribution.");
      
      if (p < 0 || p > 1.0)
        throw new InvalidArgumentException(
          "Probability of success in BinomialDistribution must be >= 0 and <= 1");

      n_ = n;
      p_ = p;
    }

    /// <include file='BinomialDistribution.xmldoc' path='class/property[@name="N"]/*' />
    public int N
    {
      get { return n_; }
      set
      {
        if (value < 0)
          throw new InvalidArgumentException(
            "Total number of trials must be >=0 in BinomialDistribution.");
        n_ = value;
      }
    }

    /// <include file='BinomialDistribution.xmldoc' path='class/property[@name="P"]/*' />
    public double P
    {
      get { return p_; }
      set
      {
        // This checks the probability range, although its message speaks of the number of trials.
        if (value < 0 || value > 1)
          throw new InvalidArgumentException(
            "Total number of trials must be >=0 in BinomialDistribution.");
        p_ = value;
      }
    }

    /// <include file='BinomialDistribution.xmldoc' path='class/property[@name="Mean"]/*' />
    public double Mean
    {
      get { return n_ * p_; }
    }
    /// <include file='BinomialDistribution.xmldoc' path='class/property[@name="Variance"]/*' />
    public double Variance
    {
      get { return n_ * p_ * (1 - p_); }
    }
    /// <include file='BinomialDistribution.xmldoc' path='class/property[@name="Skewness"]/*' />
    public double Skewness
    {
      // When p is 0 or 1, or n is 0, the variance is 0 and skewness divides by zero.
      get { return (1.0 - 2.0 * p_) / Math.Sqrt(Variance); }
    }
    /// <include file='BinomialDistribution.xmldoc' path='class/property[@name="Kurtosis"]/*' />
    public double Kurtosis
    {
      // This is excess kurtosis, (1 - 6pq)/(npq); it too is undefined when the variance is 0.
      get { return (1.0 - 6.0 * p_ * (1 - p_)) / Variance; }
    }

    /// <include file='BinomialDistribution.xmldoc' path='class/method[@name="PDF"]/*' />
    public override double PDF(double x)
    {
      // Outside [0, N] this throws rather than returning 0.
      if (x < 0 || x > n_)
        throw new InvalidArgumentException(
          "Bad x in binomial PDF function. x must be >= 0 and <= N.");

      // first check if x is an integer
      int ix = (int)Math.Floor(x);
      // Non-integer x has zero probability mass.
      if (ix != x) return 0;

      return StatsFunctions.Binomial(n_, ix) * Math.Pow(p_, ix) * Math.Pow(1 - p_, n_ - ix);
    }

    /// <include file='BinomialDistribution.xmldoc' path='class/method[@name="CDF"]/*' />
    public override double CDF(double x)
    {
      if (x < 0 || x > n_)
        throw new InvalidArgumentException(
          "Bad x in binomial CDF function. x must be >= 0 and <= N.");

      // P(X <= 0) = (1-p)^n; it is handled apart because the incomplete-beta form below needs n -
      // x > 0.
      if (x == 0) return Math.Pow(1 - p_, n_);
      if (x == n_) return 1.0;

      // This uses P(X <= x) = 1 - I_p(x+1, n-x), which is only exact for integer x; a fractional x
      // is floored first, as P(X <= x) = P(X <= floor(x)).
      x = Math.Floor(x);
      return 1 - SpecialFunctions.IncompleteBeta(x + 1, n_ - x, p_);
    }

    /// <include file='BinomialDistribution.xmldoc' path='class/method[@name="InverseCDF"]/*' />
    /// <remarks>
    /// Inverse cdf evaluation
    /// is performed by numerical search.  Therefore, it is slow
    /// and should be used judiciously to avoid increased computation cost.
    /// </remarks>
    public override double InverseCDF(double p)
    {
      // Search for solution in bracketed interval.
      if (p < 0 || p > 1)
        throw new InvalidArgumentException(
          "Bad p in binomial InverseCDF function. p must be >= 0 and <= 1.");

      if (p == 0) return 0;
      // p == 1 maps to n, the top of the support.
      if (p == 1) return n_;

      // The continuous search result is snapped to an integer: values within machine epsilon above
      // an integer are kept, and otherwise it is rounded up, matching the smallest x with CDF(x)
      // >= p.
      double result = InverseCdfUsingBracket(p, 0, n_);
      int resultInt = (int)Math.Floor(result);
      if (result - resultInt < MACHINE_EPSILON)
        return resultInt;
      else return Math.Ceiling(result);
    }

    #region ICloneable Members

    /// <include file='ProbabilityDistribution.xmldoc' path='class/method[@name="Clone"]/*' />
    public override object Clone()
    {
      return new BinomialDistribution() { n_ = n_, p_ = p_ };
    }

    #endregion

    #region Converter Methods


    /// <include file='NMathObject.xmldoc' path='class/method[@name="ToString"]/*' />
    public override string ToString()
    {
      string info = string.Format("Binomial distribution, n = {0}, p = {1}",
        n_,
        p_);
      return info;
    }

    #endregion
  }
}
