using System;
using System.Runtime.Serialization;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Class to create, update and display results from an F test on the equality
  /// of two data set variances.
  /// </summary>
  /// <remarks>
  ///
  /// <para>
  /// When the underlying probability distributions of the data sets are normal
  /// (Gaussian), the ratio of their computed variances will have an F
  /// probability distribution.  This should be most applicable when the central
  /// limit theorem holds for the sample means, i.e. when the sample size of the 
  /// data sets is moderately large. 
  /// </para>
  ///
  /// <para>
  /// Upon construction, a default alpha (significance) level of .01 is
  /// assumed.  The constructor will also accept equivalent <see cref="IDFColumn"/>, 
  /// <see cref="DoubleVector"/>, double[] or int[] data set arguments.
  /// The Update method may be used to update with new data and recompute all
  /// statistics.  A property of this class is its F distribution which can be 
  /// used directly to obtain F statistic probabilities or plotting information.
  /// </para>
  ///
  /// <para>
  /// Here is an example using <c>TwoSampleFTest</c> that simply constructs a test with 
  /// the given data sets using defaults for alpha level and hypothesis type,
  /// prints out the results, then becomes revised and updated before printing
  /// out the results once more.
  /// </para>
  ///
  /// <code>
  /// // Create two samples
  /// DoubleVector s1 = new DoubleVector( 30, 1, 15, 38, 32, 42, 25, 30, 39 );
  /// DoubleVector s2 = new DoubleVector( 64, 32, 27, 29, 42, 45, 30, 58, 49, 41, 25 );
  ///
  /// // Construct a test for the sample means
  /// TwoSampleFTest f = new TwoSampleFTest( s1, s2 );
  ///
  /// // Print out the results of the test
  /// Console.WriteLine( "Results 1..." );
  /// Console.WriteLine( f );
  ///
  /// // Update the test with new data
  /// f.Update(67.2, 9, 24.5, 11);
  ///
  /// // Print out the results of the updated test
  /// Console.WriteLine( "Results 2..." );
  /// Console.WriteLine( f );
  /// </code>
  ///
  /// <para>
  /// Here is the output of the above program:
  /// </para>
  ///
  /// <code>
  /// Results 1...
  /// 
  /// Two Sample F Test
  /// -----------------
  /// 
  /// Sample Sizes = 9 and 11
  /// Standard Deviations = 12.328828005938 and 12.9606327115756
  /// Variances = 152 and 167.99999999999989
  /// Computed F statistic: 0.904761904761905, num df = 8, denom df = 10
  /// 
  /// Hypothesis type: two-sided
  /// Null hypothesis: true ratio of variances = 1
  /// Alt hypothesis: true ratio of variances != 1
  /// P-value: 0.928061383024535
  /// RETAIN the null hypothesis for alpha = 0.01
  /// 0.99 confidence interval: 0.222457451845289 1.35060281189052
  /// 
  /// Results 2...
  /// 
  /// Two Sample F Test
  /// -----------------
  /// 
  /// Sample Sizes = 9 and 11
  /// Standard Deviations = 12.328828005938 and 9.15881213506096
  /// Variances = 152 and 83.8875000000005
  /// Computed F statistic: 1.81265550239235, num df = 8, denom df = 10
  /// 
  /// Hypothesis type: two-sided
  /// Null hypothesis: true ratio of variances = 1
  /// Alt hypothesis: true ratio of variances != 1
  /// P-value: 0.353400573315232
  /// RETAIN the null hypothesis for alpha = 0.01
  /// 0.99 confidence interval: 0.445466427636651 2.70533727413736
  /// </code>
  ///
  /// </remarks>
  [Serializable]
  public class TwoSampleFTest : ICloneable {
    // Default data set 1 standard deviation value,
    // default data set 1 size value, default data set 2 standard deviation
    // value, default data set 2 size value, default alpha value and
    // default hypothesis value.
    static double s1_default_ = 1.0;
    /// <summary>
    /// Defaults used by the parameterless constructor and the data-free overloads. Sizes of 2 are
    /// the smallest Validate accepts, giving one degree of freedom per sample, and equal deviations
    /// of 1.0 give an F statistic of exactly 1.
    /// </summary>
    static int n1_default_ = 2;
    static double s2_default_ = 1.0;
    static int n2_default_ = 2;
    /// <summary>
    /// Static and writable through DefaultAlpha, so changing it affects every instance built
    /// afterwards without an explicit alpha, on every thread.
    /// </summary>
    static double alpha_default_ = 0.01; // 99% confidence interval by default
    static HypothesisType type_default_ = HypothesisType.TwoSided;

    #region Serialization

    /// <summary>
    /// Derived values such as the statistic, critical values and distribution degrees of freedom
    /// are recomputed from the stored inputs after deserialization, so they always follow s1_, n1_,
    /// s2_, n2_, alpha_ and type_.
    /// </summary>
    [OnDeserialized]
    public void OnDeserialized(StreamingContext ctx) {
      Validate();
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructs a two-sample F test. 
    /// </summary>
    public TwoSampleFTest()
      : this(s1_default_, n1_default_, s2_default_, n2_default_) {
    }

    /// <summary>
    /// Constructs a two-sample F test from two normal sample standard deviations and samples sizes.
    /// </summary>
    /// <param name="s1">standard deviation of sample set one</param>
    /// <param name="n1">size of sample set one</param>
    /// <param name="s2">standard deviation of sample set two</param>
    /// <param name="n2">size of sample set two</param>
    public TwoSampleFTest(double s1, int n1, double s2, int n2)
      : this(s1, n1, s2, n2, alpha_default_, type_default_) {
    }

    /// <summary>
    /// Construct a two sample F test for two normal sample standard deviations and samples sizes,
    /// significance level and hypothesis type.
    /// </summary>
    /// <param name="s1">standard deviation of sample set one</param>
    /// <param name="n1">size of sample set one</param>
    /// <param name="s2">standard deviation of sample set two</param>
    /// <param name="n2">size of sample set two</param>
    /// <param name="alpha">alpha or confidence level</param>
    /// <param name="type">type of hypothesis test</param>
    public TwoSampleFTest( double s1, int n1, double s2, int n2,
      double alpha, HypothesisType type ) {
      // All six inputs are assigned before Validate runs, because Validate reads every one of them
      // to derive the statistic, p and critical values.
      s1_ = s1;
      n1_ = n1;
      s2_ = s2;
      n2_ = n2;
      alpha_ = alpha;
      type_ = type;
      // Throws when either size is below two or s2 is zero. Any instance that exists therefore has
      // consistent derived state.
      Validate();
    }

    /// <summary>
    /// Constructs an F test from two <see cref="DoubleVector"/>s.
    /// </summary>
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    public TwoSampleFTest( DoubleVector data1, DoubleVector data2)
      : this( StatsFunctions.NaNStandardDeviation( data1, BiasType.Unbiased), StatsFunctions.NaNCount( data1),
      StatsFunctions.NaNStandardDeviation( data2, BiasType.Unbiased), StatsFunctions.NaNCount( data2),
      alpha_default_, type_default_) {
    }

    /// <summary>
    /// Construct a two sample F test from two <see cref="DoubleVector"/>s, 
    /// significance level and hypothesis type.
    /// </summary>
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    /// <param name="alpha">alpha or confidence level</param>
    /// <param name="type">type of hypothesis test</param>
    public TwoSampleFTest( DoubleVector data1, DoubleVector data2, double alpha, HypothesisType type )
      : this(StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1),
      StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2),
      alpha, type) {
    }

    /// <summary>
    /// Constructs an F test from two <see cref="Double"/>[]s.
    /// </summary>
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    public TwoSampleFTest(double[] data1, double[] data2)
      : this(StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount( data1),
      StatsFunctions.NaNStandardDeviation( data2, BiasType.Unbiased), StatsFunctions.NaNCount( data2),
      alpha_default_, type_default_) {
    }

    /// <summary>
    /// Constructs an F test from two <see cref="Int32"/>[]s, alpha level and hypothesis type.
    /// </summary>
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    /// <param name="alpha">alpha or significance level</param>
    /// <param name="type">hypothesis type</param>
    public TwoSampleFTest(int[] data1, int[] data2, double alpha, HypothesisType type)
      : this(StatsFunctions.StandardDeviation(data1, BiasType.Unbiased), data1.Length,
      StatsFunctions.StandardDeviation(data2, BiasType.Unbiased), data2.Length,
      alpha, type) {
    }

    /// <summary>
    /// Constructs an F test from two <see cref="Int32"/>[]s.
    /// </summary>
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    public TwoSampleFTest(int[] data1, int[] data2)
      : this(StatsFunctions.StandardDeviation(data1, BiasType.Unbiased), data1.Length,
      StatsFunctions.StandardDeviation(data2, BiasType.Unbiased), data2.Length,
      alpha_default_, type_default_) {
    }

    /// <summary>
    /// Constructs an F test from two <see cref="Double"/>[]s, alpha level and
    /// hypothesis type.
    /// </summary>
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    /// <param name="alpha">alpha or significance level</param>
    /// <param name="type">hypothesis test type</param>
    public TwoSampleFTest( double[] data1, double[] data2, double alpha, HypothesisType type)
      : this(StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1),
      StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2),
      alpha, type) {
    }

    /// <summary>
    /// Constructs an F test from two <see cref="IDFColumn"/>s.
    /// </summary>
    /// <param name="data1">first sample values</param>
    /// <param name="data2">second sample values</param>
    public TwoSampleFTest( IDFColumn data1, IDFColumn data2 )
      : this(StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1),
      StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2),
      alpha_default_, type_default_) {
    }

    /// <summary>
    /// Construct a two sample F test from two <see cref="IDFColumn"/>s, 
    /// significance level and hypothesis type.
    /// </summary>
    /// <param name="data1">first sample values</param>
    /// <param name="data2">second sample values</param>
    /// <param name="alpha">alpha or confidence level</param>
    /// <param name="type">type of hypothesis test</param>
    public TwoSampleFTest( IDFColumn data1, IDFColumn data2, double alpha, HypothesisType type)
      : this(StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1),
      StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2),
      alpha, type) {
    }
    #endregion

    #region Instance Properties

    /// <summary>
    /// Gets the F distribution associated with this test.
    /// </summary>
    public FDistribution Distribution {
      get { return distribution_; }
    }

    /// <summary>
    /// Gets the degrees of freedom associated with data set one in this test.
    /// </summary>
    public int DegreesOfFreedom1 {
      // Read from the distribution, which Validate sets to N1 - 1. For example, nine values give
      // 8.
      get { return this.distribution_.DegreesOfFreedom1; }
    }

    /// <summary>
    /// Gets the degrees of freedom associated with data set two in this test.
    /// </summary>
    public int DegreesOfFreedom2 {
      get { return this.distribution_.DegreesOfFreedom2; }
    }

    /// <summary>
    /// Gets or sets the alpha (significance) level of this test.
    /// </summary>
    public double Alpha {
      get{ return alpha_; }
      set{
        // Setting alpha reruns Validate, so the critical values and confidence limits stay in step
        // with the new level.
        alpha_ = value;
        Validate();
      }
    }
 
    /// <summary>
    /// Gets or sets the <see cref="HypothesisType"/> of this test.
    /// </summary>
    public HypothesisType Type {
      get{ return type_; }
      set{
        // An unknown enum value makes Validate throw, but type_ has already been overwritten by
        // then, so the instance keeps the bad value.
        type_ = value;
        Validate();
      }
    }

    /// <summary>
    /// Gets the standard deviation of data set one in this F test.
    /// </summary>
    public double S1 {
      get{ return s1_; }
    }

    /// <summary>
    /// Gets the size of data set one.
    /// </summary>
    public int N1 {
      get { return n1_; }
    }

    /// <summary>
    /// Gets the standard deviation of sample set two in this F test.
    /// </summary>
    public double S2 {
      get{ return s2_; }
    }

    /// <summary>
    /// Gets the size of data set two.
    /// </summary>
    public int N2 {
      get { return n2_; }
    }

    /// <summary>
    /// Gets the F distribution statistic associated with the test.
    /// </summary>
    public double Statistic {
      get{ return statistic_; }
    }
  
    /// <summary>
    /// Gets computed F distribution critical value of left tail probability
    /// for the given <see cref="Alpha"/> level.
    /// </summary>
    public double LeftCriticalValue {
      get{ return leftcv_; }
    }

    /// <summary>
    /// Gets computed F distribution critical value of right tail probability
    /// for the given <see cref="Alpha"/> level.
    /// </summary>
    public double RightCriticalValue {
      get{ return rightcv_; }
    }

    /// <summary>
    /// Gets the computed probability of having a left tail F distribution effect
    /// that is at least as extreme as the F statistic computed by this instance 
    /// over this instance's F distribution.
    /// </summary>
    /// <seealso cref="RightProbability"/>
    public double LeftProbability {
      // pstat_ is the F CDF at the statistic, meaning the probability of a ratio at or below the
      // observed one.
      get{ return pstat_; }
    }

    /// <summary>
    /// Gets the computed probability of having a right tail F distribution effect
    /// that is at least as extreme as the F statistic computed by this instance 
    /// over this instance's F distribution.
    /// </summary>
    /// <seealso cref="LeftProbability"/>
    public double RightProbability {
      // This is the upper tail as the complement of the CDF. For the class example, a CDF of about
      // 0.464 gives about 0.536.
      get{ return 1.0 - pstat_; }
    }

    /// <summary>
    /// Gets the minimum value of the one-tailed <see cref="Alpha"/>-level confidence
    /// interval; ie, the interval [Min,<see cref="Double.PositiveInfinity"/>]
    /// </summary>
    public double LowerConfidenceLimit {
      get {
        // A left-sided test has a one-sided interval starting at 0, since a variance ratio cannot
        // be negative. Otherwise the limit divides the statistic by the upper critical value.
        return (type_ == HypothesisType.Left) ?
           0.0 : statistic_/RightCriticalValue;
      }
    }

    /// <summary>
    /// Gets the maximum value of the one-tailed <see cref="Alpha"/>-level confidence
    /// interval; ie, the interval [<see cref="Double.PositiveInfinity"/>, Max]
    /// </summary>
    public double UpperConfidenceLimit {
      get {
        // A right-sided test leaves the top of the interval unbounded. Otherwise the limit divides
        // the statistic by the lower critical value.
        return (type_ == HypothesisType.Right) ?
          Double.PositiveInfinity : statistic_/LeftCriticalValue;
      }
    }

    /// <summary>
    /// Gets the p-value, or probability of obtaining the computed F distribution 
    /// statistic.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Depending on <see cref="Type"/> this value is computed as follows.
    /// </para>
    /// <para>
    /// For a <see cref="HypothesisType"/> of <see cref="HypothesisType.Left"/>:
    /// </para>
    /// <para>
    /// p = <see cref="LeftProbability"/>.
    /// </para>
    /// <para>
    /// For a <see cref="HypothesisType"/> of <see cref="HypothesisType.Right"/>:
    /// </para>
    /// <para>
    /// p = <see cref="RightProbability"/>.
    /// </para>
    /// <para>
    /// For a <see cref="HypothesisType"/> of <see cref="HypothesisType.TwoSided"/>:
    /// </para>
    /// <para>
    /// p = 2 * min( <see cref="LeftProbability"/>, <see cref="RightProbability"/> ).
    /// </para>  
    /// </remarks>
    public double P {
      get{
        switch (type_) {
          case HypothesisType.Left:
            return LeftProbability;
          case HypothesisType.Right:
            return RightProbability;
          case HypothesisType.TwoSided:
            // The two-sided p-value doubles the smaller tail, so it can exceed 1 only if both
            // tails are above 0.5, which cannot happen because they sum to 1. For example, 0.464
            // gives 0.928, matching the sample output.
            return 2.0 * ( LeftProbability < RightProbability ?
              LeftProbability : RightProbability );
          default:
            throw new InvalidArgumentException( "Unknown HypothesisType enumerated value." );
        }
      }
    }

    /// <summary>
    /// Gets whether to reject the null hypothesis of the test
    /// based on this instance's <see cref="Alpha"/> (significance)
    /// level.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Returns true if <see cref="P"/> &lt; <see cref="Alpha"/> and false otherwise.
    /// </para>
    /// </remarks>
    public bool Reject {
      // Strictly less than, so p equal to alpha retains the null hypothesis.
      get{ return this.P < this.alpha_; }
    }

    #endregion

    #region Class Properties
    /// <summary>
    /// Affects only instances constructed later. Existing instances keep their own alpha_.
    /// </summary>
    public static double DefaultAlpha {
      get { return alpha_default_; }
      set { alpha_default_ = value; }
    }

    public static HypothesisType DefaultType {
      get { return type_default_; }
      set { type_default_ = value; }
    }
    #endregion

    #region Instance Methods

    /// <summary>
    /// Update new data and recompute all statistics.
    /// </summary>
    /// <param name="s1">new data set one standard deviation</param>
    /// <param name="n1">new data set one size</param>
    /// <param name="s2">new data set two standard deviation</param>
    /// <param name="n2">new data set two sample size</param>
    public void Update(double s1, int n1, double s2, int n2) {
      // The fields change before Validate checks them. If Validate throws, the object holds the
      // new, invalid inputs alongside stale derived values.
      s1_ = s1;
      n1_ = n1;
      s2_ = s2;
      n2_ = n2;
      Validate();
    }

    /// <summary>
    /// Update new data and recompute all statistics.
    /// </summary>
    /// <param name="data1">new data set one</param>
    /// <param name="data2">new data set two</param>
    public void Update(DoubleVector data1, DoubleVector data2) {
      // NaN entries are excluded from both the deviation and the count, so n reflects only usable
      // values.
      Update( StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased),
        StatsFunctions.NaNCount(data1),
        StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased),
      StatsFunctions.NaNCount(data2) );
    }

    /// <summary>
    /// Update new data and recompute all statistics.
    /// </summary>
    /// <param name="data1">new data set one</param>
    /// <param name="data2">new data set two</param>
    public void Update(double[] data1, double[] data2) {
      Update(StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased),
        StatsFunctions.NaNCount(data1),
        StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased),
      StatsFunctions.NaNCount(data2));
    }

    /// <summary>
    /// Update new data and recompute all statistics.
    /// </summary>
    /// <param name="data1">new data set one</param>
    /// <param name="data2">new data set two</param>
    public void Update(int[] data1, int[] data2) {
      // Integer arrays cannot hold NaN, so the raw length is used as the sample size.
      Update(StatsFunctions.StandardDeviation(data1, BiasType.Unbiased), data1.Length,
        StatsFunctions.StandardDeviation(data2, BiasType.Unbiased), data2.Length);
    }

    /// <summary>
    /// Update new data and recompute all statistics.
    /// </summary>
    /// <param name="data1">new data set one</param>
    /// <param name="data2">new data set two</param>
    public void Update(IDFColumn data1, IDFColumn data2) {
      Update(StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1),
        StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2) );
    }

    /// <summary>
    /// Returns a formatted string representation of the test results.
    /// </summary>
    /// <returns>the test results as a string</returns>
    public override string ToString() {
      string nl = Environment.NewLine;
      StringBuilder sb = new StringBuilder();
      sb.Append( nl );
      sb.Append( "Two Sample F Test" + nl );
      sb.Append( "-----------------" + nl );
      sb.Append( nl );
      sb.Append( "Sample Sizes = " + n1_ + " and " + n2_ + nl );
      sb.Append( "Standard Deviations = " + s1_ + " and " + s2_ + nl );
      // Variances are shown by squaring the stored deviations, which explains why output such as
      // 167.99999999999989 has rounding noise.
      sb.Append( "Variances = " + ( s1_ * s1_ ) + " and " + ( s2_ * s2_ ) + nl );
      sb.Append( "Computed F statistic: " + statistic_ + ", num df = " + distribution_.DegreesOfFreedom1 +
        ", denom df = " + distribution_.DegreesOfFreedom2 + nl );
      sb.Append( nl );
      switch( type_ ) {
        case HypothesisType.Left:
          sb.Append( "Hypothesis type: one-sided to the left" + nl );
          sb.Append( "Null hypothesis: true ratio of variances = 1" + nl );
          sb.Append( "Alt hypothesis: true ratio of variances < 1" + nl );
          break;
        case HypothesisType.Right:
          sb.Append( "Hypothesis type: one-sided to the right" + nl );
          sb.Append( "Null hypothesis: true ratio of variances = 1" + nl );
          sb.Append( "Alt hypothesis: true ratio of variances > 1" + nl );
          break;
        case HypothesisType.TwoSided:
          sb.Append( "Hypothesis type: two-sided" + nl );
          sb.Append( "Null hypothesis: true ratio of variances = 1" + nl );
          sb.Append( "Alt hypothesis: true ratio of variances != 1" + nl );
          break;
        default:
          throw new InvalidArgumentException( "Unknown HypothesisType enumerated value." );
      }
      sb.Append( "P-value: " + P + nl );
      sb.Append( ( Reject ? "REJECT " : "RETAIN " ) + "the null hypothesis for alpha = " + alpha_ + nl );
      // The confidence level printed is 1 - alpha. With the default 0.01 it reads 0.99.
      sb.Append( ( 1.0 - alpha_ ) + " confidence interval: " + LowerConfidenceLimit + " " +
        UpperConfidenceLimit + nl );
      return sb.ToString();
    }
    #endregion
    #region ICloneable Members

    public object Clone() {
      // The parameterless constructor runs its own Validate with the defaults first. The
      // initializer then overwrites the inputs, and Validate runs again below so the derived
      // fields and distribution match the copied inputs.
      TwoSampleFTest newobj = new TwoSampleFTest() {
        alpha_ = alpha_,
        type_ = type_,
        n1_ = n1_,
        s1_ = s1_,
        n2_ = n2_,
        s2_ = s2_
      };

      // The copy gets its own distribution object rather than sharing this one, because Validate
      // writes degrees of freedom into it.
      newobj.Validate();

      return newobj;
    }
    #endregion

    #region Private data

    void Validate() {
      // With fewer than two values the degrees of freedom n - 1 would be zero or negative.
      if (n1_ < 2 || n2_ < 2)
        throw new InvalidArgumentException(
          "Sample size cannot be less than two." );
      // Only s2 is checked because it is the divisor. A zero s1 gives a statistic of 0.
      if( s2_ == 0.0 )
        throw new InvalidArgumentException("Faulty data. Sample standard deviation "+
                                            "of zero causes division by zero.");
      // F is the ratio of sample variances. For the class example, 152 / 168 ≈ 0.905.
      statistic_ = (s1_ * s1_)/(s2_ * s2_);
      // Degrees of freedom must be set before CDF is called, so that the p-value uses this test's
      // sizes.
      distribution_.DegreesOfFreedom1 = n1_ - 1;
      distribution_.DegreesOfFreedom2 = n2_ - 1;
      pstat_ = distribution_.CDF( statistic_ );
      switch( type_ ) {
        case HypothesisType.Left:
          // One-sided tests put all of alpha in each tail. For alpha = 0.01 that means the 1% and
          // 99% quantiles.
          leftcv_ = distribution_.InverseCDF(alpha_);
          rightcv_ = distribution_.InverseCDF(1.0 - alpha_);
          return;
        case HypothesisType.Right:
          leftcv_ = distribution_.InverseCDF(alpha_);
          rightcv_ = distribution_.InverseCDF(1.0 - alpha_);
          return;
        case HypothesisType.TwoSided:
          // Two-sided tests split alpha between the tails. For alpha = 0.01 that means the 0.5%
          // and 99.5% quantiles.
          leftcv_ = distribution_.InverseCDF(alpha_/2.0);
          rightcv_ = distribution_.InverseCDF(1.0 - alpha_/2.0);
          return;
        default:
          throw new InvalidArgumentException( "Unknown HypothesisType enumerated value." );
      }
    }

    private double alpha_;
    private HypothesisType type_;
    private double s1_;
    private int n1_;
    private double s2_;
    private int n2_;
    private double statistic_;
    private double leftcv_;
    private double rightcv_;
    private double pstat_;
    /// <summary>
    /// Starts at (2, 2) as a placeholder. Validate always overwrites both degrees of freedom before
    /// the distribution is used.
    /// </summary>
    private FDistribution distribution_ = new FDistribution( 2, 2 );


    #endregion
  }
}
