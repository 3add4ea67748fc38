using System;
using System.Runtime.Versioning;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// A-priori comparison procedure for the unequal variance case.
  /// </summary> 
  [Serializable]
  public class TwoSampleUnpairedUnequalTTest : ICloneable {

    #region Construtors

    /// <summary>
    /// Create a new <c>TwoSampleUnpairedUnequalTTest</c> instance with 0 sample means, 1 sample standard 
    /// deviations, 2 samples sizes, significance values of <m>alpha = 0.01</m>, and 
    /// <c>HypothesisType.TwoSided</c> hypothesis test.
    /// </summary> 
    public TwoSampleUnpairedUnequalTTest()
      : this(0d, 1d, 2, 0d, 1d, 2) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the specified sample means, 
    /// sample standard deviations, and sample sizes for the two samples, significance values of <m>alpha = 0.01</m>, 
    /// and <c>HypothesisType.TwoSided</c> hypothesis test.
    /// </summary>
    /// <param name="xbar1">The sample mean from the first sample.</param>
    /// <param name="s1">The sample standard deviation from the first sample.</param>
    /// <param name="n1">The sample size for the first sample.</param>
    /// <param name="xbar2">The sample mean from the second sample.</param>
    /// <param name="s2">The sample standard deviation from the second sample.</param>
    /// <param name="n2">The sample size for the second sample.</param>
    public TwoSampleUnpairedUnequalTTest( double xbar1, double s1, int n1, 
                                          double xbar2, double s2, int n2 )
      : this(xbar1, s1, n1, xbar2, s2, n2, DefaultAlpha, DefaultType) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the specified sample means, 
    /// sample standard deviations, sample sizes for the two samples, significance value <paramref name="alpha"/>, 
    /// and hypothesis test of type <paramref name="type"/>.
    /// </summary>
    /// <param name="xbar1">The sample mean from the first sample.</param>
    /// <param name="s1">The sample standard deviation from the first sample.</param>
    /// <param name="n1">The sample size for the first sample.</param>
    /// <param name="xbar2">The sample mean from the second sample.</param>
    /// <param name="s2">The sample standard deviation from the second sample.</param>
    /// <param name="n2">The sample size for the second sample.</param>
    /// <param name="alpha">The significance value; specifies the rejection region in a hypothesis test.</param>
    /// <param name="type">The type of hypothesis test: <c>HypothesisType.Left</c>, 
    /// <c>HypothesisType.Right</c>, or <c>HypothesisType.TwoSided</c>.</param>
    public TwoSampleUnpairedUnequalTTest( double xbar1, double s1, int n1, 
                                          double xbar2, double s2, int n2, 
                                          double alpha, HypothesisType type ) {
      // Fields are assigned before Execute runs because Execute reads all of them. A size below
      // two or a zero standard error makes the constructor throw.
      xbar1_ = xbar1;
      s1_ = s1;
      n1_ = n1;
      xbar2_ = xbar2;
      s2_ = s2;
      n2_ = n2;
      alpha_ = alpha;
      type_ = type;
      // Every derived value (statistic, standard error, degrees of freedom, critical values, left
      // probability) is computed once here and cached. The getters return cached values, so every
      // setter or Update path must call Execute again.
      Execute();
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the sample mean, sample standard deviation,
    /// and sample size of <paramref name="data1"/> and <paramref name="data2"/>, significance values of
    /// <m>alpha = 0.01</m>, and <c>HypothesisType.TwoSided</c> hypothesis test.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    public TwoSampleUnpairedUnequalTTest(DoubleVector data1, DoubleVector data2)
      : this(data1, data2, DefaultAlpha, DefaultType) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the sample mean, sample standard deviation,
    /// and sample size of <paramref name="data1"/> and <paramref name="data2"/>, significance value 
    /// <paramref name="alpha"/>, and a hypothesis test of type <paramref name="type"/>.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    /// <param name="alpha">significance value; specifies the rejection region in a hypothesis test.</param>
    /// <param name="type">The type of hypothesis test: <c>HypothesisType.Left</c>, 
    /// <c>HypothesisType.Right</c>, or <c>HypothesisType.TwoSided</c>.</param>
    public TwoSampleUnpairedUnequalTTest(DoubleVector data1, DoubleVector data2,
	double alpha, HypothesisType type)
      : this(NMathFunctions.NaNMean(data1), 
        StatsFunctions.NaNStandardDeviation(data1,BiasType.Unbiased),
        StatsFunctions.NaNCount(data1), 
        NMathFunctions.NaNMean(data2), 
        StatsFunctions.NaNStandardDeviation(data2,BiasType.Unbiased),
        StatsFunctions.NaNCount(data2), alpha, type) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the sample mean, sample standard deviation,
    /// and sample size of <paramref name="data1"/> and <paramref name="data2"/>, significance values of
    /// <m>alpha = 0.01</m>, and <c>HypothesisType.TwoSided</c> hypothesis test.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    public TwoSampleUnpairedUnequalTTest(double[] data1, double[] data2)
      : this(data1, data2, DefaultAlpha, DefaultType) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the sample mean, sample standard deviation,
    /// and sample size of <paramref name="data1"/> and <paramref name="data2"/>, significance value 
    /// <paramref name="alpha"/>, and a hypothesis test of type <paramref name="type"/>.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    /// <param name="alpha">significance value; specifies the rejection region in a hypothesis test.</param>
    /// <param name="type">The type of hypothesis test: <c>HypothesisType.Left</c>, 
    /// <c>HypothesisType.Right</c>, or <c>HypothesisType.TwoSided</c>.</param>
    public TwoSampleUnpairedUnequalTTest(double[] data1, double[] data2,
	double alpha, HypothesisType type)
      : this(StatsFunctions.NaNMean(data1), 
	StatsFunctions.NaNStandardDeviation(data1,BiasType.Unbiased),
        StatsFunctions.NaNCount(data1), 
        StatsFunctions.NaNMean(data2), 
        StatsFunctions.NaNStandardDeviation(data2,BiasType.Unbiased),
        StatsFunctions.NaNCount(data2), alpha, type) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the sample mean, sample standard deviation,
    /// and sample size of <paramref name="data1"/> and <paramref name="data2"/>, significance values of
    /// <m>alpha = 0.01</m>, and <c>HypothesisType.TwoSided</c> hypothesis test.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    public TwoSampleUnpairedUnequalTTest(int[] data1, int[] data2)
      : this(data1, data2, DefaultAlpha, DefaultType) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the sample mean, sample standard deviation,
    /// and sample size of <paramref name="data1"/> and <paramref name="data2"/>, significance value 
    /// <paramref name="alpha"/>, and a hypothesis test of type <paramref name="type"/>.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    /// <param name="alpha">significance value; specifies the rejection region in a hypothesis test.</param>
    /// <param name="type">The type of hypothesis test: <c>HypothesisType.Left</c>, 
    /// <c>HypothesisType.Right</c>, or <c>HypothesisType.TwoSided</c>.</param>
    public TwoSampleUnpairedUnequalTTest(int[] data1, int[] data2,
	double alpha, HypothesisType type) :
      this(StatsFunctions.Mean(data1),
        StatsFunctions.StandardDeviation(data1, BiasType.Unbiased),
        data1.Length, StatsFunctions.Mean(data2), 
        StatsFunctions.StandardDeviation(data2, BiasType.Unbiased), 
        data2.Length, alpha, type) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the sample mean, sample standard deviation,
    /// and sample size of <paramref name="data1"/> and <paramref name="data2"/>, significance values of
    /// <m>alpha = 0.01</m>, and <c>HypothesisType.TwoSided</c> hypothesis test.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    public TwoSampleUnpairedUnequalTTest(IDFColumn data1, IDFColumn data2)
      : this(data1, data2, DefaultAlpha, DefaultType) {
    }

    /// <summary>
    /// Construct a new <c>TwoSampleUnpairedUnequalTTest</c> instance with the sample mean, sample standard deviation,
    /// and sample size of <paramref name="data1"/> and <paramref name="data2"/>, significance value 
    /// <paramref name="alpha"/>, and a hypothesis test of type <paramref name="type"/>.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    /// <param name="alpha">significance value; specifies the rejection region in a hypothesis test.</param>
    /// <param name="type">The type of hypothesis test: <c>HypothesisType.Left</c>, 
    /// <c>HypothesisType.Right</c>, or <c>HypothesisType.TwoSided</c>.</param>
    public TwoSampleUnpairedUnequalTTest(IDFColumn data1, IDFColumn data2,
	double alpha, HypothesisType type) 
	: this(StatsFunctions.NaNMean(data1), 
	  StatsFunctions.NaNStandardDeviation(data1,BiasType.Unbiased),
          StatsFunctions.NaNCount(data1), StatsFunctions.NaNMean(data2), 
	  StatsFunctions.NaNStandardDeviation(data2,BiasType.Unbiased),
          StatsFunctions.NaNCount(data2), alpha, type) {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the <c>TDistribution</c>.
    /// </summary>
    public TDistribution Distribution => distribution_;

    /// <summary>
    /// Gets the degrees of freedom.
    /// </summary>
    public double DegreesOfFreedom => distribution_.DegreesOfFreedom;

    /// <summary>
    /// Gets and sets the significance value used in the test.
    /// </summary>
    public double Alpha {
      get {
        return alpha_;
      }
      // Changing alpha changes the critical values, so Execute runs again. The degrees of freedom
      // and statistic come out the same.
      set {
        alpha_ = value;
        Execute();
      }
    }

    /// <summary>
    /// Gets and sets the type of hypothesis test.
    /// </summary>
    public HypothesisType Type {
      get {
        return type_;
      }
      // Setting an enum value outside Left, Right and TwoSided makes Execute throw. The new value
      // is already stored by then, so later reads of P and ToString also throw.
      set {
        type_ = value;
        Execute();
      }
    }

    /// <summary>
    /// Gets the first sample mean.
    /// </summary>
    public double Xbar1 => xbar1_;

    /// <summary>
    /// Gets the first sample standard deviation.
    /// </summary>
    public double S1 => s1_;

    /// <summary>
    /// Gets the first sample size.
    /// </summary>
    public int N1 => n1_;

    /// <summary>
    /// Gets the second sample mean.
    /// </summary>
    public double Xbar2 => xbar2_;

    /// <summary>
    /// Gets the second sample standard deviation.
    /// </summary>
    public double S2 => s2_;

    /// <summary>
    /// Gets the second sample size.
    /// </summary>
    public int N2 => n2_;

    /// <summary>
    /// Gets the test statistic (t).
    /// </summary>
    public double Statistic => statistic_;

    /// <summary>
    /// Gets the computed standard error (SEM).
    /// </summary>
    public double SEM => sem_;

    /// <summary>
    /// Gets the left critical value.
    /// </summary>
    public double LeftCriticalValue => leftcv_;

    /// <summary>
    /// Gets the right critical value.
    /// </summary>
    public double RightCriticalValue => rightcv_;

    /// <summary>
    /// Gets the lower confidence limit.
    /// </summary>
    public double LowerConfidenceLimit {
      // For a Left test the interval is open below. Otherwise the limit is the difference in means
      // minus rightcv_ standard errors.
      get {
        if (type_ == HypothesisType.Left) {
	  return Double.NegativeInfinity;
        }
	return (xbar1_ - xbar2_) - rightcv_ * sem_;
      }
    }

    /// <summary>
    /// Gets the upper confidence limit.
    /// </summary>
    public double UpperConfidenceLimit {
      // For a Right test the interval is open above. For a two-sided test this uses the 1 -
      // alpha/2 quantile, which gives a symmetric interval around the difference in means.
      get {
        if (type_ == HypothesisType.Right) {
	  return Double.PositiveInfinity;
        }
	return (xbar1_ - xbar2_) + rightcv_ * sem_;
      }
    }

    /// <summary>
    /// Gets the probability of being less than or equal to the test statistic (t).
    /// </summary>
    public double LeftProbability => pstat_;

    /// <summary>
    /// Gets the probability of being greater than or equal to the test statistic (t).
    /// </summary>
    public double RightProbability => 1.0 - pstat_;

    /// <summary>
    /// Gets the P value from the test.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If the property <c>Type</c> is <c>HypothesisType.Left</c> it sets p to the LeftProbability. 
    /// If the property <c>Type</c> is <c>HypothesisType.Right</c> it sets p to the RightProbability.
    /// If the property <c>Type</c> is <c>HypothesisType.TwoSided</c>, it sets p to twice the lesser of LeftProbability and RightProbability.
    /// </para>
    /// </remarks>
    public double P {
      // Read from the cached left-tail probability, so this reflects the state at the last
      // Execute.
      get {
        switch (type_) {
        case HypothesisType.Left:
          return LeftProbability;
        case HypothesisType.Right:
          return RightProbability;
        // Two-sided p doubles the smaller tail. For example, a left probability of 0.03 gives p =
        // 0.06. The result never exceeds 1 because one of the tails is at most 0.5.
        case HypothesisType.TwoSided:
          double LeftWasLess = 2 * LeftProbability;
          double RightWasLess = 2 * RightProbability;
          return (LeftWasLess < RightWasLess) ? LeftWasLess : RightWasLess;
        }
        throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }
    }

    /// <summary>
    /// Gets whether the null hypothesis can be rejected or not.
    /// </summary>
    public bool Reject {
      // Strict comparison, so p exactly equal to alpha retains the null hypothesis.
      get {
        return (P < alpha_);
      }
    }
    #endregion

    #region Defaults

    /// <summary>
    /// These defaults are static and shared by every instance. Changing them affects all later
    /// constructions that do not pass alpha and type explicitly, including the construction inside
    /// Clone.
    /// </summary>
    private static double DEFAULT_ALPHA = 0.01;
    private static HypothesisType DEFAULT_TYPE = HypothesisType.TwoSided;

    /// <summary>
    /// Gets and sets the default significance value.
    /// </summary>
    static public double DefaultAlpha {
      get {
	return DEFAULT_ALPHA;
      }
      set {
	DEFAULT_ALPHA = value;
      }
    }

    /// <summary>
    /// Gets and sets the default type of test.
    /// </summary>
    static public HypothesisType DefaultType {
      get {
	return DEFAULT_TYPE;
      }
      set {
	DEFAULT_TYPE = value;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Update with the specified sample means, sample standard deviations, and sample sizes for the two samples.
    /// </summary>
    /// <param name="xbar1">The sample mean from the first sample.</param>
    /// <param name="s1">The sample standard deviation from the first sample.</param>
    /// <param name="n1">The sample size for the first sample.</param>
    /// <param name="xbar2">The sample mean from the second sample.</param>
    /// <param name="s2">The sample standard deviation from the second sample.</param>
    /// <param name="n2">The sample size for the second sample.</param>
    public void Update(double xbar1, double s1, int n1, double xbar2, double s2, int n2) {
      xbar1_ = xbar1;
      s1_ = s1;
      n1_ = n1;
      xbar2_ = xbar2;
      s2_ = s2;
      n2_ = n2;
      Execute();
    }

    /// <summary>
    /// Update with the sample means, sample standard deviations, and sample sizes, of <paramref name="data1"/> 
    /// and <paramref name="data2"/>.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    public void Update(DoubleVector data1, DoubleVector data2) {
      // NaN entries are skipped both in the mean and standard deviation and in the count, so n
      // reflects only the non-NaN values. Fewer than two of them makes Execute throw.
      Update(NMathFunctions.NaNMean(data1), 
	StatsFunctions.NaNStandardDeviation(data1,BiasType.Unbiased), 
	StatsFunctions.NaNCount(data1), NMathFunctions.NaNMean(data2), 
        StatsFunctions.NaNStandardDeviation(data2,BiasType.Unbiased), 
        StatsFunctions.NaNCount(data2));
    }

    /// <summary>
    /// Update with the sample means, sample standard deviations, and sample sizes, of <paramref name="data1"/> 
    /// and <paramref name="data2"/>.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    public void Update(double[] data1, double[] data2) {
      Update(StatsFunctions.NaNMean(data1), 
	StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), 
	StatsFunctions.NaNCount(data1), StatsFunctions.NaNMean(data2), 
	StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), 
	StatsFunctions.NaNCount(data2));
    }

    /// <summary>
    /// Update with the sample means, sample standard deviations, and sample sizes, of <paramref name="data1"/> 
    /// and <paramref name="data2"/>.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    public void Update(int[] data1, int[] data2) {
      // Integer arrays have no NaN, so the plain mean, standard deviation and length are used.
      Update(StatsFunctions.Mean(data1), 
	StatsFunctions.StandardDeviation(data1, BiasType.Unbiased), 
        data1.Length, StatsFunctions.Mean(data2), 
        StatsFunctions.StandardDeviation(data2, BiasType.Unbiased), 
        data2.Length);
    }

    /// <summary>
    /// Update with the sample means, sample standard deviations, and sample sizes, of <paramref name="data1"/> 
    /// and <paramref name="data2"/>.
    /// </summary>
    /// <param name="data1">The first sample.</param>
    /// <param name="data2">The second sample.</param>
    public void Update(IDFColumn data1, IDFColumn data2) {
      Update(StatsFunctions.NaNMean(data1), 
	StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), 
	StatsFunctions.NaNCount(data1), StatsFunctions.NaNMean(data2), 
        StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), 
        StatsFunctions.NaNCount(data2));
    }

    /// <summary>
    /// Creates a deep copy.
    /// </summary>
    /// <returns>A deep copy.</returns>
    public object Clone() {
      // The parameterless constructor first runs Execute on placeholder values and the static
      // defaults. The copied fields then overwrite those values, and the second Execute recomputes
      // every cached result from them.
      TwoSampleUnpairedUnequalTTest copy = new TwoSampleUnpairedUnequalTTest() {
	alpha_ = this.alpha_,
        type_ = this.type_,
        xbar1_ = this.xbar1_,
        n1_ = this.n1_,
        s1_ = this.s1_,
        xbar2_ = this.xbar2_,
        n2_ = this.n2_,
        s2_ = this.s2_
      };
      // This call is needed because the initializer only sets raw inputs. Without it the copy
      // would report the placeholder statistic and distribution.
      copy.Execute();
      return copy;  
    }

    /// <summary>
    /// Returns an abbreviated report represented as a string.
    /// </summary>
    /// <returns>A string representing an abbreviated report.</returns>
    public override string ToString() {
      string nl = Environment.NewLine;
      StringBuilder repBld = new StringBuilder();
      repBld.Append(nl);
      repBld.Append("Two Sample t Test (Unpaired)" + nl);
      repBld.Append("----------------------------" + nl);
      repBld.Append(nl);
      repBld.Append("Sample means = " + xbar1_ + " and " + xbar2_ + nl);
      repBld.Append("Sample standard deviations = " + s1_ + " and " + s2_ + nl);
      repBld.Append("Sample sizes = " + n1_ + " and " + n2_ + nl);
      repBld.Append("Difference in means = " + (xbar1_-xbar2_) + nl);
      repBld.Append("Computed t statistic: " + statistic_ + ", df = " + DegreesOfFreedom + nl);
      repBld.Append(nl);
      switch (type_) {
      case HypothesisType.Left:
	repBld.Append("Hypothesis type: one-sided to the left" + nl);
	repBld.Append("Null hypothesis: true difference in means = 0" + nl);
	repBld.Append("Alt hypothesis: true difference in means < 0" + nl);
	break;
      case HypothesisType.Right:
	repBld.Append("Hypothesis type: one-sided to the right" + nl);
	repBld.Append("Null hypothesis: true difference in means = 0" + nl);
	repBld.Append("Alt hypothesis: true difference in means > 0" + nl);
	break;
      case HypothesisType.TwoSided:
	repBld.Append("Hypothesis type: two-sided" + nl);
	repBld.Append("Null hypothesis: true difference in means = 0" + nl);
	repBld.Append("Alt hypothesis: true difference in means != 0" + nl);
	break;
      default:
	throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }
      repBld.Append("P-value: " + P + nl);
      repBld.Append("Decision:" + (Reject ? " REJECT " : " RETAIN ") + 
		    "the null hypothesis for alpha = " + alpha_ + nl);	    
      // The confidence level is printed as 1 - alpha, for example 0.99 when alpha is 0.01.
      repBld.Append(1.0-alpha_ + " confidence interval: " + LowerConfidenceLimit + " " + UpperConfidenceLimit + nl);
      return repBld.ToString();
    }

    #endregion

    #region Private Methods

    // Execute test using the current settings.
    void Execute() {
      // At least two observations per sample are required, because the degrees-of-freedom formula
      // divides by n - 1.
      if (n1_ < 2 || n2_ < 2) {
        throw new InvalidArgumentException("Sample size cannot be less than two.");
      }
      // Each term is the squared standard error of one sample mean, s squared over n. For example,
      // s1 = 2 with n1 = 4 gives 1, and s2 = 3 with n2 = 9 also gives 1.
      double s1Sqrd = (s1_ * s1_)/n1_;
      double s2Sqrd = (s2_ * s2_) / n2_;
      // The standard errors are combined without pooling the variances, which suits samples with
      // unequal variances. With the numbers above, sem = sqrt(2), about 1.414.
      sem_ = Math.Sqrt(s1Sqrd + s2Sqrd);
      // A zero standard error can only occur when both standard deviations are zero. The statistic
      // would then divide by zero, so the data are rejected here.
      if (sem_ == 0.0) {
        throw new InvalidArgumentException("Faulty data. Standard error of the mean equals zero, causing division by zero.");
      }
      statistic_ = (xbar1_ - xbar2_) / sem_;
      // Welch-Satterthwaite degrees of freedom: (a + b)^2 / (a^2/(n1-1) + b^2/(n2-1)). With a = b
      // = 1, n1 = 4 and n2 = 9 this is 4 / (1/3 + 1/8), about 8.73. The result is generally not an
      // integer.
      double num = (s1Sqrd + s2Sqrd) * (s1Sqrd + s2Sqrd);
      double denom = (s1Sqrd * s1Sqrd / (n1_ - 1)) + (s2Sqrd * s2Sqrd / (n2_ - 1));
      double df = num / denom;
      // The distribution object is reused and updated in place, so Distribution returns the same
      // instance with the new degrees of freedom.
      distribution_.DegreesOfFreedom = df;
      // Only the left-tail probability is cached. The right tail and P are derived from it on each
      // read.
      pstat_ = distribution_.CDF(statistic_);
      switch (type_) {
      // One-sided tests take both critical values at alpha and 1 - alpha. Two-sided tests split
      // alpha between the tails.
      case HypothesisType.Left:
	leftcv_ = distribution_.InverseCDF(alpha_);
	rightcv_ = distribution_.InverseCDF(1.0-alpha_);
	break;
      case HypothesisType.Right:
	leftcv_ = distribution_.InverseCDF(alpha_);
	rightcv_ = distribution_.InverseCDF(1.0-alpha_);
	break;
      case HypothesisType.TwoSided:
	leftcv_ = distribution_.InverseCDF(alpha_/2.0);
	rightcv_ = distribution_.InverseCDF(1.0-(alpha_/2.0));
	break;
      default:
	throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }
    }

    #endregion

    #region Data Members

    TDistribution distribution_ = new TDistribution();
    double alpha_;
    HypothesisType type_;
    double xbar1_;
    int n1_;
    double s1_;
    double xbar2_;
    int n2_;
    double s2_;
    double statistic_;
    double sem_;
    double leftcv_;
    double rightcv_;
    double pstat_;

    #endregion
  }
}
