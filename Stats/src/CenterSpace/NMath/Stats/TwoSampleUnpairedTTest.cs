using System;
using System.Text;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace CenterSpace.NMath.Stats
{
#region TwoSampleUnpairedTTest Class

  /// <summary>
  /// Ccomputes an UnPaired T test from (1) the sample means and standard
  /// deviations, the sample size N, and a hypothesis (2) from the data. The
  /// results are automatically updated if the hypothesis is tested at a
  /// different significance level or with a different alternative hypothesis.
  /// </summary>
  /// <seealso cref="TwoSampleUnpairedWelchTTest"/>
  /// <seealso cref="TwoSamplePairedTTest"/>
  [Serializable]
  public class TwoSampleUnpairedTTest : ICloneable
  {

    #region Static constructed classes
    /// <summary>
    /// This default is read by every constructor that takes no alpha. Changing DefaultAlpha affects
    /// all later instances but not existing ones.
    /// </summary>
    private static double defaultAlpha_ = 0.01;
    private static HypothesisType defaultType_ = HypothesisType.TwoSided;
    #endregion

    #region Member variables
    private double alpha_;
    private HypothesisType type_;

    private TDistribution distribution_ = new TDistribution();

    private double xbar1_;
    private int n1_;
    private double s1_;
    private double xbar2_;
    private int n2_;
    private double s2_;

    private double sp_;
    private double statistic_;
    private double sem_;
    private double leftcv_;
    private double rightcv_;
    private double pstat_;
    #endregion

    #region Properties
    /// <summary>
    /// Gets <see cref="TDistribution"/> object that describes the distribution for
    /// this test.
    ///</summary>
    public TDistribution Distribution
    {
      get { return distribution_; }
    }

    ///<summary>
    /// Gets the number of degrees of freedom for the calculation.
    ///</summary>
    public int DegreesOfFreedom
    {
      get { return (int)distribution_.DegreesOfFreedom; }
    }

    /// <summary>
    /// Gets or sets the significance level, a.k.a. Type I Error probability.
    /// </summary>
    /// <value>The significance level, a.k.a. Type I Error probability.</value>
    /// <remarks>
    /// Setting the Alpha level causes the left and right critical values to be
    /// updated to reflect the new level.
    /// </remarks>
    public double Alpha
    {
      get { return alpha_; }
      set
      {
        alpha_ = value;
        // Setting Alpha throws if the stored sample sizes are below two, because the recomputation
        // validates them again.
        CostructerBlock();
      }
    }

    /// <summary>
    /// Gets or sets the hypothesis type.
    /// </summary>
    /// <value>The statistical hypothesis type.</value>
    /// <remarks>
    /// <para>
    /// There are three different hypothesis types that can be
    /// tested:<code>HypothesisType.TwoSided</code>,
    /// <code>HypothesisType.Left</code>, or
    /// <code>HypothesisType.Right</code>. In the first case, the system tests
    /// the (2-sided) a null hypothesis that the true difference in the mean is
    /// zero (<code>u1 - u2 = 0.0</code>) against an alternative hypothesis that
    /// the mean is not equal to zero. The conclusion of the test will be HIGHLY
    /// sensitive to to outliers with the two-sided test as well.
    /// </para>
    /// <para>
    /// In the one-sided cases, it tests a null hypothesis that the mean is
    /// equal to zero (<code>u1 - u2 = 0.0</code>) against, respectively, an
    /// alternative <code>HypothesisType.Left</code> hypothesis the true
    /// difference in the mean is less than zero (<code>u1 - u2 &lt; 0.0</code>)
    /// or an alternative <code>HypothesisType.Right</code> hypothesis that the
    /// true difference in the mean is greater than zero (<code>u1 - u2 &gt;
    /// 0.0</code>).
    /// </para>
    /// </remarks>
    public HypothesisType Type
    {
      get { return type_; }
      set
      {
        type_ = value;
        // The new hypothesis type is stored before recomputation, so an undefined enum value
        // throws from CostructerBlock after it has already been assigned.
        CostructerBlock();
      }
    }

    /// <summary>
    /// Gets the mean of the sample data set 1.
    /// </summary>
    /// <value>The mean of the sample data set 1.</value>
    public double Xbar1
    {
      get { return xbar1_; }
    }
    /// <summary>
    /// Gets the standard deviation from the sample data set 1.
    /// </summary>
    public double S1
    {
      get { return s1_; }
    }

    /// <summary>
    /// Gets the sample size of data set 1.
    /// </summary>
    public int N1
    {
      get { return n1_; }
    }

    /// <summary>
    /// Gets the mean of the sample data set 2.
    /// </summary>
    /// <value>The mean of the sample data set 2.</value>
    public double Xbar2
    {
      get { return xbar2_; }
    }
    /// <summary>
    /// Gets the standard deviation from the sample data set 2.
    /// </summary>
    public double S2
    {
      get { return s2_; }
    }

    /// <summary>
    /// Gets the sample size of data set 2.
    /// </summary>
    public int N2
    {
      get { return n2_; }
    }

    /// <summary>
    /// Gets the pooled standard deviation.
    /// </summary>
    public double SPooled
    {
      get { return sp_; }
    }

    /// <summary>
    /// Gets the t statistic.
    /// </summary>
    public double Statistic
    {
      get { return statistic_; }
    }

    /// <summary>
    /// Gets the standard error of the mean.
    /// </summary>
    public double SEM
    {
      get { return sem_; }
    }

    /// <summary>
    /// Gets the left critical value.
    /// </summary>
    public double LeftCriticalValue
    {
      get { return leftcv_; }
    }

    /// <summary>
    /// Gets the right critical value.
    /// </summary>
    public double RightCriticalValue
    {
      get { return rightcv_; }
    }

    /// <summary>
    /// Gets the lower confidence coeffiicent.
    /// </summary>
    public double LowerConfidenceLimit
    {
      get
      {
        // A left-sided test has no lower bound, so only the upper limit is finite. rightcv_ is
        // used for both limits because the t distribution is symmetric.
        if (type_ == HypothesisType.Left)
          return Double.NegativeInfinity;
        else
          return (xbar1_ - xbar2_ - rightcv_ * sem_ );
      }
    }

    /// <summary>
    /// Gets the upper confidence coefficent level.
    /// </summary>
    public double UpperConfidenceLimit
    {
      get
      {
        // A right-sided test has no upper bound, so the limit is +infinity.
        if (type_ == HypothesisType.Right)
          return Double.PositiveInfinity;
        else
          return (xbar1_ - xbar2_ + rightcv_ * sem_ );
      }
    }

    /// <summary>
    /// Gets the left probability value.
    /// </summary>
    public double LeftProbability
    {
      get { return pstat_; }
    }

    /// <summary>
    /// Gets the right probability value.
    /// </summary>
    public double RightProbability
    {
      get { return (1.0 - pstat_); }
    }

    /// <summary>
    /// Gets the p-value of this test statistic.
    /// </summary>
    public double PValue
    {
      get
      {
        switch (type_)
        {

        case HypothesisType.Left:
          return LeftProbability;

        case HypothesisType.Right:
          return RightProbability;

        case HypothesisType.TwoSided:
          {
            // The two-sided p-value doubles the smaller tail probability. For example, a left tail
            // of 0.02 gives 0.04.
            double p = 2;
            p *= (LeftProbability < RightProbability) ?
                 LeftProbability : RightProbability;
            return p;
          }
        default:
          throw new InvalidArgumentException(
            "Unknown HypothesisType enumerated value.");
        } // switch
      } // get
    } // PValue


    /// <summary>
    /// Gets whether we should reject the null hypothesis.
    /// </summary>
    /// <value>True if we should reject the null hypothesis.</value>
    public bool Reject
    {
      // The decision uses a strict comparison, so a p-value exactly equal to alpha retains the
      // null hypothesis.
      get { return ( PValue < alpha_ ); }
    }
    #endregion
    #region Static Properties

    /// <summary>
    /// Gets or sets the default significance level.
    /// </summary>
    /// <value>The default significance level, a.k.a. Type I Error probability.</value>
    public static double DefaultAlpha
    {
      get { return defaultAlpha_; }
      set { defaultAlpha_ = value; }
    }

    /// <summary>
    /// Gets or sets the defulat hypothesis type.
    /// </summary>
    /// <value>The default statistical hypothesis type.</value>
    public static HypothesisType DefaultType
    {
      get { return defaultType_; }
      set { defaultType_ = value; }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Create a TwoSampleUnpairedTTest
    /// </summary>
    public TwoSampleUnpairedTTest()
      : this(0, 1, 2, 0, 1, 2)
    {

    }

    /// <summary>
    /// Create TwoSampleUnpairedTest by calculating the mean,
    /// standard deviation, and the sample size.
    /// </summary>
    /// <param name="xbar1">mean of sample 1</param>
    /// <param name="s1">standard deviation of sample 1</param>
    /// <param name="n1">sample size of sample 1</param>
    /// <param name="xbar2">mean of sample 2</param>
    /// <param name="s2">standard deviation of sample 2</param>
    /// <param name="n2">sample size of sample 2</param>
    public TwoSampleUnpairedTTest(
      double xbar1,
      double s1,
      int n1,
      double xbar2,
      double s2,
      int n2)
      : this(xbar1, s1, n1, xbar2, s2, n2, defaultAlpha_, defaultType_)
    {
    }


    /// <summary>
    /// Create a TwoSampleUnpairedTTest from the means, standard deviations and
    /// sample sizes of two samples.
    /// </summary>
    /// <param name="xbar1">sample mean 1</param>
    /// <param name="s1">sample std. deviation 1</param>
    /// <param name="n1">sample size 1</param>
    /// <param name="xbar2">sample mean 2</param>
    /// <param name="s2">sample std. deviation 2</param>
    /// <param name="n2">sample size 2</param>
    /// <param name="alpha">the alpha level</param>
    /// <param name="type">who is our null hypothesis</param>
    public TwoSampleUnpairedTTest(
      double xbar1,
      double s1,
      int n1,
      double xbar2,
      double s2,
      int n2,
      double alpha,
      HypothesisType type)
    {

      xbar1_ = xbar1;
      s1_ = s1;
      n1_ = n1;
      xbar2_ = xbar2;
      s2_ = s2;
      n2_ = n2;
      alpha_ = alpha;
      type_ = type;

      CostructerBlock();
    }


    /// <summary>
    /// Create an TwoSampleUnpairedTTest for the difference in means of a data
    /// vector.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    /// <remarks>
    /// Equivalent to <code>TwoSampleUnpairedTTest(data1, data2,
    /// TwoSampleUnpairedTTest.DefaultAlpha,
    /// TwoSampleUnpairedTTest.DefaultType)</code>. See the other constructors
    /// below for important details.
    /// </remarks>
    /// <exception cref="ArgumentException">
    /// thrown if the vector contains too few valid samples (less than 2).
    /// </exception>
    /// <seealso cref="TwoSampleUnpairedTTest(DoubleVector, DoubleVector, double, HypothesisType)"/>
    public TwoSampleUnpairedTTest(DoubleVector data1, DoubleVector data2)
      : this(data1, data2,
             DefaultAlpha, DefaultType)
    {
    }

    /// <summary>
    /// Create an TwoSampleUnpairedTTest for the difference in means of a data
    /// vector.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    /// <param name="alpha">the alpha level</param>
    /// <param name="type">who is our null hypothesis</param>
    /// <exception cref="ArgumentException">
    /// thrown if the vector contains too few valid samples (less than 2).
    /// </exception>
    /// <remarks>
    /// <note type="note">
    /// Note that elements of the vector that are not valid numbers
    /// (<code>Double.NaN</code>) will be omitted from the computation of the
    /// mean, and the sample size (the number of elements) will be updated to
    /// reflect the number of valid samples.
    /// </note>
    /// </remarks>
    public TwoSampleUnpairedTTest(
      DoubleVector data1, DoubleVector data2,
      double alpha, HypothesisType type)
      : this(NMathFunctions.NaNMean(data1),
             StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased),
             StatsFunctions.NaNCount(data1),
             NMathFunctions.NaNMean(data2),
             StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased),
             StatsFunctions.NaNCount(data2),
             alpha, type)
    {
    }

    /// <summary>
    /// Creates an UnPaired Hypothesis Test for the difference in the means of
    /// two double arrays.
    /// </summary>
    /// <param name="data1">first double[] data set</param>
    /// <param name="data2">second double[] data set</param>
    ///<seealso cref="TwoSampleUnpairedTTest(DoubleVector, DoubleVector)"/>
    public TwoSampleUnpairedTTest(
      double[] data1, double[] data2)
      : this(data1, data2,
             DefaultAlpha, DefaultType)
    {
    }

    /// <summary>
    /// Creates an UnPaired Hypothesis Test for the difference in the means of
    /// two double array.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    /// <param name="alpha">the alpha level</param>
    /// <param name="type">who is our null hypothesis</param>
    ///<seealso cref="TwoSampleUnpairedTTest(DoubleVector, DoubleVector, double, HypothesisType)"/>
    public TwoSampleUnpairedTTest(
      double[] data1, double[] data2,
      double alpha, HypothesisType type)
      : this(StatsFunctions.NaNMean(data1),
             StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased),
             StatsFunctions.NaNCount(data1),
             StatsFunctions.NaNMean(data2),
             StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased),
             StatsFunctions.NaNCount(data2),
             alpha, type)
    {
    }

    /// <summary>
    /// Creates an UnPaired Hypothesis Test from the difference of
    /// means of two int arrays.
    /// </summary>
    /// <param name="data1">first int array data set</param>
    /// <param name="data2">second int array data set</param>
    ///<seealso cref="TwoSampleUnpairedTTest(DoubleVector, DoubleVector)"/>
    public TwoSampleUnpairedTTest(int[] data1, int[] data2)
      : this(data1, data2,
             DefaultAlpha, DefaultType)
    {
    }

    /// <summary>
    /// Creates an UnPaired Hypothesis Test from a difference of
    /// means of two int arrays.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    /// <param name="alpha">the alpha level</param>
    /// <param name="type">who is our null hypothesis</param>
    ///<seealso cref="TwoSampleUnpairedTTest(DoubleVector, DoubleVector, double, HypothesisType)"/>
    public TwoSampleUnpairedTTest(
      int[] data1, int[] data2,
      double alpha, HypothesisType type)
      : this(StatsFunctions.Mean(data1),
             StatsFunctions.StandardDeviation(data1, BiasType.Unbiased),
             data1.Length,
             StatsFunctions.Mean(data2),
             StatsFunctions.StandardDeviation(data2, BiasType.Unbiased),
             data2.Length,
             alpha, type)
    {
    }

    /// <summary>
    /// Creates an UnPaired Hypothesis Test from the difference of
    /// means of two columns in a dataframe.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    ///<seealso cref="TwoSampleUnpairedTTest(DoubleVector, DoubleVector)"/>
    public TwoSampleUnpairedTTest(IDFColumn data1, IDFColumn data2)
      : this(data1, data2,
             DefaultAlpha, DefaultType)
    {
    }

    /// <summary>
    /// Creates an UnPaired Hypothesis Test from a difference of
    /// means of two columns in a dataframe.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    /// <param name="alpha">the alpha level</param>
    /// <param name="type">who is our null hypothesis</param>
    ///<seealso cref="TwoSampleUnpairedTTest(DoubleVector, DoubleVector, double, HypothesisType)"/>
    public TwoSampleUnpairedTTest(
      IDFColumn data1, IDFColumn data2,
      double alpha, HypothesisType type)
      : this(StatsFunctions.NaNMean(data1),
             StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased),
             StatsFunctions.NaNCount(data1),
             StatsFunctions.NaNMean(data2),
             StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased),
             StatsFunctions.NaNCount(data2),
             alpha, type)
    {
    } // constructor

    #endregion

    #region Methods


    /// <summary>
    /// Updates the difference of the means from the means, estimated
    /// standard deviations, and sizes of two samples.
    /// </summary>
    /// <param name="xbar1">mean of sample 1</param>
    /// <param name="s1">standard deviation of sample 1</param>
    /// <param name="n1">sample size of sample 1</param>
    /// <param name="xbar2">mean of sample 2</param>
    /// <param name="s2">standard deviation of sample 2</param>
    /// <param name="n2">sample size of sample 2</param>
    public void Update(
      double xbar1,
      double s1,
      int n1,
      double xbar2,
      double s2,
      int n2)
    {
      // All six inputs are assigned before recomputation, so a failed validation leaves the new
      // inputs stored alongside the previous results.
      xbar1_ = xbar1;
      s1_ = s1;
      n1_ = n1;
      xbar2_ = xbar2;
      s2_ = s2;
      n2_ = n2;

      CostructerBlock();
    }

    /// <summary>
    /// Update an TwoSampleUnpairedTTest from two DoubleVector data sets.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    /// <remarks>
    /// <note type="note">
    /// Note that elements of the vector that are not valid numbers
    /// (<code>Double.NaN</code>) will be omitted from the computation of the
    /// mean, and the sample size (the number of elements) will be updated to
    /// reflect the number of valid samples.
    /// </note>
    /// </remarks>
    /// <exception cref="ArgumentException">
    /// thrown if the vector contains too few valid samples (less than 2).
    /// </exception>

    public void Update(DoubleVector data1, DoubleVector data2)
    {
      // NaN elements are excluded from the mean, the standard deviation and the count alike, so
      // the sample size reflects only valid values.
      this.Update(NMathFunctions.NaNMean(data1),
                  StatsFunctions.NaNStandardDeviation(
                    data1, BiasType.Unbiased),
                  StatsFunctions.NaNCount(data1),
                  NMathFunctions.NaNMean(data2),
                  StatsFunctions.NaNStandardDeviation(
                    data2, BiasType.Unbiased),
                  StatsFunctions.NaNCount(data2));
    }

    /// <summary>
    /// Updates an training UnPaired Hypothesis Test from two double arrays.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    ///<seealso cref="TwoSampleUnpairedTTest.Update()"/>
    public void Update(double[] data1, double[] data2)
    {
      this.Update(StatsFunctions.NaNMean(data1),
                  StatsFunctions.NaNStandardDeviation(
                    data1, BiasType.Unbiased),
                  StatsFunctions.NaNCount(data1),
                  StatsFunctions.NaNMean(data2),
                  StatsFunctions.NaNStandardDeviation(
                    data2, BiasType.Unbiased),
                  StatsFunctions.NaNCount(data2));
    }

    /// <summary>
    /// Updates an training UnPaired Hypothesis Test from two int arrays.
    /// </summary>
    /// <param name="data1">first int array data set</param>
    /// <param name="data2">second int array data set</param>
    ///<seealso cref="TwoSampleUnpairedTTest.Update()"/>
    public void Update(int[] data1, int[] data2)
    {
      // The int-array overloads use the full Length rather than a NaN count, because integers
      // cannot hold NaN.
      this.Update(StatsFunctions.Mean(data1),
                  StatsFunctions.StandardDeviation(
                    data1, BiasType.Unbiased),
                  data1.Length,
                  StatsFunctions.Mean(data2),
                  StatsFunctions.StandardDeviation(
                    data2, BiasType.Unbiased),
                  data2.Length);
    }

    /// <summary>
    /// Updates an training UnPaired Hypothesis Test from two columns of a DataFrame.
    /// </summary>
    /// <param name="data1">first data set</param>
    /// <param name="data2">second data set</param>
    ///<seealso cref="TwoSampleUnpairedTTest.Update(DoubleVector,DoubleVector)"/>
    public void Update(IDFColumn data1, IDFColumn data2)
    {
      this.Update(StatsFunctions.NaNMean(data1),
                  StatsFunctions.NaNStandardDeviation(
                    data1, BiasType.Unbiased),
                  StatsFunctions.NaNCount(data1),
                  StatsFunctions.NaNMean(data2),
                  StatsFunctions.NaNStandardDeviation(
                    data2, BiasType.Unbiased),
                  StatsFunctions.NaNCount(data2));
    }

    /// <summary>
    /// Returns a deep copy of the TwoSampleUnpairedTTest instance.
    /// </summary>
    public object Clone()
    {
      // The parameterless constructor is used only to get a valid instance. All of its fields are
      // overwritten and the results recomputed below.
      TwoSampleUnpairedTTest ttest = new TwoSampleUnpairedTTest();

      ttest.alpha_ = this.alpha_;
      ttest.type_ = this.type_;

      ttest.xbar1_ = this.xbar1_;
      ttest.n1_ = this.n1_;
      ttest.s1_ = this.s1_;
      ttest.xbar2_ = this.xbar2_;
      ttest.n2_ = this.n2_;
      ttest.s2_ = this.s2_;

      // Recomputation rebuilds the derived statistics and the distribution's degrees of freedom
      // from the copied inputs.
      ttest.CostructerBlock();

      return ttest;
    }

    /// <summary>
    /// Returns a string representation of the results.
    /// </summary>
    /// <returns>Formatted output of the statistical results.</returns>
    /// <remarks>
    /// This method creates a nicely formatted string report of the
    /// statistical results in the UnPaired Hypothesis Test.
    /// </remarks>
    public override string ToString()
    {
      string eol = Environment.NewLine;
      StringBuilder s = new StringBuilder();

      s.Append(eol);

      s.Append("Two Sample t Test (Unpaired)" + eol);
      s.Append("----------------------------" + eol);
      s.Append(eol);

      s.Append("Sample means = " + xbar1_ + " and " + xbar2_ + eol);
      s.Append("Sample standard deviations = "
        + s1_ + " and " + s2_ + eol);
      s.Append("Sample sizes = " + n1_ + " and " + n2_ + eol);

      s.Append("Difference in means = " + (xbar1_ - xbar2_) + eol);
      s.Append("Pooled standard deviation = " + sp_ + eol);

      s.Append("Computed t statistic: " + statistic_ + ", df = "
        + DegreesOfFreedom + eol);

      s.Append(eol);

      switch (type_)
      {
      case HypothesisType.Left:
        s.Append("Hypothesis type: one-sided to the left" + eol);
        s.Append("Null hypothesis: true difference in means = 0" + eol);
        s.Append("Alt hypothesis: true difference in means < 0" + eol);
        break;
      case HypothesisType.TwoSided:
        s.Append("Hypothesis type: two-sided" + eol);
        s.Append("Null hypothesis: true difference in means = 0" + eol);
        s.Append("Alt hypothesis: true difference in means != 0" + eol);
        break;
      case HypothesisType.Right:
        s.Append("Hypothesis type: one-sided to the right" + eol);
        s.Append("Null hypothesis: true difference in means = 0" + eol);
        s.Append("Alt hypothesis: true difference in means > 0" + eol);
        break;
      default:
        throw new InvalidArgumentException(
        "Unknown HypothesisType enumerated value.");
      } // switch

      s.Append("P-value: " + this.PValue.ToString() + eol);

      s.Append(
        "Decision:" +
        (Reject ? " REJECT " : " RETAIN ") +
        "the null hypothesis for alpha = " + alpha_ + eol);

      // Confidence is reported as 1-alpha. For one-sided types one end of the interval is
      // infinite.
      s.Append((1 - alpha_).ToString() + " confidence interval: " +
        LowerConfidenceLimit.ToString() + " " +
        UpperConfidenceLimit.ToString() + eol);

      return s.ToString();
    } // ToString

    #endregion

    #region Test Implementation
    /// <summary>
    /// Private constructor blocks.
    /// </summary>
    private void CostructerBlock()
    {
      // Runs on every change to sizes, alpha or hypothesis type, so all derived results are
      // recomputed together. Each sample needs at least two values because its standard deviation
      // uses n-1 and the pooled variance divides by n1+n2-2.
      if ((n1_ < 2) || (n2_ < 2))
        throw new InvalidArgumentException(
          "Sample size cannot be less than two.");

      // Converts each standard deviation back to a sum of squared deviations, s*s*(n-1). For
      // example, s1=2 and n1=5 give ss1 = 4*2*2 = 16.
      double ss1 = (n1_-1) * s1_ * s1_;
      double ss2 = (n2_-1) * s2_ * s2_;

      // Pooled standard deviation weights each sample's variance by its degrees of freedom. With
      // ss1=16, ss2=9, n1=5 and n2=4, this is sqrt(25/7) ≈ 1.89.
      sp_ = System.Math.Sqrt((ss1 + ss2) / (n1_+n2_-2));
      // Standard error of the difference in means under equal variances, sp*sqrt(1/n1 + 1/n2).
      // With sp ≈ 1.89, n1=5 and n2=4, it is 1.89*sqrt(0.45) ≈ 1.27.
      sem_ = sp_ * System.Math.Sqrt(1.0/n1_ + 1.0/n2_);

      // special check for divide by zero. This can happen when
      // there is not variance enough to compute the sem_.
      if ( sem_ == 0.0 )
        throw new InvalidArgumentException(
          "Faulty data. Standard error of the mean equals zero, causing division by zero.");

      // The t statistic tests a null difference of zero, so a positive value means sample 1 has
      // the larger mean.
      statistic_ = (xbar1_ - xbar2_) / sem_;

      // The degrees of freedom must be set before CDF and InverseCDF are called, because both read
      // them from the shared distribution object.
      distribution_.DegreesOfFreedom = (n1_ + n2_ - 2);
      // pstat_ is the lower-tail probability P(T <= t). LeftProbability, RightProbability and
      // PValue are all derived from it, so they follow any recomputation.
      pstat_ = distribution_.CDF(statistic_);

      switch (type_)
      {

      // For the one-sided types both critical values use the full alpha in each tail. The
      // confidence limits read rightcv_, so changing these values also changes the interval width.
      case HypothesisType.Left:
        leftcv_ = distribution_.InverseCDF(alpha_);
        rightcv_ = distribution_.InverseCDF(1.0 - alpha_);
        break;

      case HypothesisType.Right:
        leftcv_ = distribution_.InverseCDF(alpha_);
        rightcv_ = distribution_.InverseCDF(1.0 - alpha_);
        break;

      case HypothesisType.TwoSided:
        // A two-sided test splits alpha across the two tails. For alpha=0.05 this uses the 0.025
        // and 0.975 quantiles.
        leftcv_ = distribution_.InverseCDF(alpha_ / 2.0);
        rightcv_ = distribution_.InverseCDF(1.0 - alpha_ / 2.0);
        break;

      default:
        throw new InvalidArgumentException(
          "Unknown HypothesisType enumerated value.");

      } // switch
    } // CostructerBlock
    #endregion
  } // class


  [Serializable]
  public class TwoWayAnova : TwoWayAnovaBase, ICloneable
  {
    #region Members

    protected DoubleMatrix regressionMatrix_;
    protected LinearRegression lr_;
    protected LinearRegressionAnova lrAnova_;
    protected DoubleVector parameterSumsOfSquares_;
    protected TwoWayAnovaTable anovaTable_;
    protected AnovaRegressionFactorParam[] factorParameters_;
    protected AnovaRegressionInteractionParam[] interactionParameters_;
    protected AnovaRegressionParameter interceptParameter_;
    #endregion

    #region Accessors and Properties

    public TwoWayAnovaTable AnovaTable
    {
      get { return anovaTable_; }
    }

    public override double GrandMean
    {
      // The first regression parameter is the intercept. Under the +1/-1 effect coding it
      // estimates the grand mean in a balanced design.
      get { return lr_.Parameters[0]; }
    }

    /// <summary>
    /// Gets a vector of regression factor parameters.
    /// </summary>
    public AnovaRegressionFactorParam[] RegressionFactorParameters
    {
      get
      {
        // Factor parameters are built lazily on first access and then cached.
        if (factorParameters_ == null)
          GetRegressionFactorParameters();

        return factorParameters_;
      }
    }

    /// <summary>
    /// Gets a vector of regression interaction parameters.
    /// </summary>
    public AnovaRegressionInteractionParam[] RegressionInteractionParameters
    {
      get
      {
        if (interactionParameters_ == null)
          GetRegressionInteractionParameters();

        return interactionParameters_;
      }
    }

    /// <summary>
    /// Gets a regression parameter corresponding to the means parameter
    /// in the regression matrix.
    /// </summary>
    public override AnovaRegressionParameter RegressionInterceptParameter
    {
      get
      {
        if (interceptParameter_ == null)
          GetRegressionInterceptParameter();

        return interceptParameter_;
      }
    }

    /// <summary>
    /// Returns a specific AnovaRegressionParameter.
    /// </summary>
    /// <param name="factorName">factor name</param>
    /// <param name="factorLevel">factor level</param>
    /// <returns>The AnovaRegressionParameter. If none exists, returns null.</returns>
    public AnovaRegressionFactorParam GetRegressionFactorParameter(
      string factorName, object factorLevel)
    {
      foreach (AnovaRegressionFactorParam param in RegressionFactorParameters)
        if (param.FactorName.Equals(factorName) &&
          param.FactorLevel.Equals(factorLevel))
          return param;

      return null;
    }

    /// <summary>
    /// Returns a specific AnovaRegressionInteractionParam.
    /// </summary>
    /// <param name="factorAName">factor A name</param>
    /// <param name="factorALevel">factor A level</param>
    /// <param name="factorBName">factor B name</param>
    /// <param name="factorBLevel">factor B level</param>
    /// <returns>The AnovaRegressionInteractionParam. If none exists, returns null.</returns>
    public AnovaRegressionInteractionParam GetRegressionInteractionParameter(
      string factorAName, object factorALevel,
      string factorBName, object factorBLevel)
    {
      // Either factor may be named first, so the match is checked in both orders.
      foreach (AnovaRegressionInteractionParam param in
        RegressionInteractionParameters)
        if (
          (param.FactorAName.Equals(factorAName)
          &&
          param.FactorALevel.Equals(factorALevel)
          &&
          param.FactorBName.Equals(factorBName)
          &&
          param.FactorBLevel.Equals(factorBLevel))
          ||
          (param.FactorAName.Equals(factorBName)
          &&
          param.FactorALevel.Equals(factorBLevel)
          &&
          param.FactorBName.Equals(factorAName)
          &&
          param.FactorBLevel.Equals(factorALevel))
        )
          return param;

      return null;
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Equivalent to <code>TwoWayAnova(data,factorAColIndex,factorBColIndex,dataColIndex</code>.
    /// </summary>
    public TwoWayAnova(DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex)
      : base(data, factorAColIndex, factorBColIndex, dataColIndex)
    {
      // Any InvalidArgumentException from the computation is rethrown as a conversion failure of
      // the data column, with the original kept as the inner exception.
      try
      {
        ComputeAnova(data, factorAColIndex, factorBColIndex, dataColIndex);
      }
      catch (InvalidArgumentException e)
      {
        throw new InvalidArgumentException(
          "Data in column \"" +
          data[dataColIndex].Label +
          "\" could not be converted to floating-point values.", e);
      }
    }

    /// <summary>
    /// Used by Clone.
    /// </summary>
    protected TwoWayAnova()
    {
    }
    #endregion

    /// <summary>
    /// Makes a deep copy of the TwoWayAnova instance.
    /// </summary>
    /// <returns>A deep copy of the TwoWayAnova instance.</returns>
    public virtual object Clone()
    {
      TwoWayAnova copy = new TwoWayAnova();
      // The observations and the parameter sums of squares are shared by reference with the
      // original rather than copied. Cached parameter arrays are not copied and are rebuilt lazily
      // on the copy.
      copy.regressionMatrix_ = (DoubleMatrix)this.regressionMatrix_.Clone();
      copy.observations_ = this.observations_;
      copy.lr_ = (LinearRegression)this.lr_.Clone();

      // A new cell array is allocated, but each cell column is shared with the original.
      copy.cells_ = new DFNumericColumn[cells_.GetLength(0), cells_.GetLength(1)];
      for (int i = 0; i < cells_.GetLength(0); ++i)
        for (int j = 0; j < cells_.GetLength(1); ++j)
          copy.cells_[i, j] = cells_[i, j];

      copy.factorA_ = (Factor)this.factorA_.Clone();
      copy.factorB_ = (Factor)this.factorB_.Clone();

      copy.lrAnova_ = (LinearRegressionAnova)this.lrAnova_.Clone();
      copy.parameterSumsOfSquares_ = this.parameterSumsOfSquares_;
      copy.anovaTable_ = (TwoWayAnovaTable)this.anovaTable_.Clone();

      return copy;
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    public override string ToString()
    {
      return AnovaTable.ToString();
    }

    #region Private methods

    protected virtual void GetRegressionFactorParameters()
    {
      // Index 0 of the sums of squares belongs to the intercept, so factor terms start at 1.
      factorParameters_ = MakeFactorParameters(1);
    }

    /// <summary>
    /// Makes regression factor parameters.
    /// </summary>
    protected AnovaRegressionFactorParam[] MakeFactorParameters(int sumOfSquaresIndex)
    {
      // Each factor contributes levels-1 columns, because its last level is expressed as minus the
      // sum of the others. For example, 3 and 4 levels give 2+3 = 5 parameters.
      AnovaRegressionFactorParam[] factorParams =
        new AnovaRegressionFactorParam[(factorA_.NumberOfLevels)+(factorB_.NumberOfLevels)-2];

      int parmIndex = 0;

      for (int i = 0; i < factorA_.NumberOfLevels - 1; i++)
      {
        factorParams[parmIndex++] = new AnovaRegressionFactorParam(lr_,
          sumOfSquaresIndex, parameterSumsOfSquares_[sumOfSquaresIndex],
          factorA_.Name, factorA_.Levels[i],1.0);
        sumOfSquaresIndex++;
      }

      for (int i = 0; i < factorB_.Levels.Length - 1; i++)
      {
        factorParams[parmIndex++] = new AnovaRegressionFactorParam(lr_,
          sumOfSquaresIndex, parameterSumsOfSquares_[sumOfSquaresIndex],
          factorB_.Name, factorB_.Levels[i], 1.0);
        sumOfSquaresIndex++;
      }

      return factorParams;
    }

    protected virtual void GetRegressionInteractionParameters()
    {
      // Interaction sums of squares follow the intercept and all main-effect terms. With 3 and 4
      // levels they start at 1+2+3 = 6.
      int sumOfSquaresIndex = factorA_.NumberOfLevels + factorB_.NumberOfLevels - 1;
      interactionParameters_ = MakeInteractionParameters(sumOfSquaresIndex);
    }

    /// <summary>
    /// Gets this factor's regression interaction parameters.
    /// </summary>
    protected AnovaRegressionInteractionParam[] MakeInteractionParameters(int sumOfSquaresIndex)
    {
      AnovaRegressionInteractionParam[] ip =
        new AnovaRegressionInteractionParam[(factorA_.Levels.Length - 1) * (factorB_.Levels.Length - 1)];

      int k = 0;

      for (int i = 0; i < factorA_.Levels.Length - 1; i++)
      {
        for (int j = 0; j < factorB_.Levels.Length - 1; j++)
        {
          ip[k++] = new AnovaRegressionInteractionParam(
            lr_, sumOfSquaresIndex, parameterSumsOfSquares_[sumOfSquaresIndex],
            factorA_.Name, factorA_.Levels[i], factorB_.Name, factorB_.Levels[j]);

          sumOfSquaresIndex++;
        }
      }

      return ip;
    }

    protected virtual void CreateAnovaTable()
    {
      // Skips index 0, the grand mean, so the table receives only factor and interaction sums of
      // squares.
      Range r = new Range(1, Position.End); //sum of squares for factors & interactions

      anovaTable_ = new TwoWayAnovaTable(
        factorA_, factorB_, parameterSumsOfSquares_[r], lrAnova_);
    }

    protected virtual void FillInRegressionMatrix(DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex)
    {
      // Set regression matrix and observations from data
      int nparms = (factorA_.NumberOfLevels - 1)
        + (factorB_.NumberOfLevels - 1)
        + ((factorA_.NumberOfLevels - 1) * (factorB_.NumberOfLevels - 1));

      regressionMatrix_ = new DoubleMatrix(data.Rows, nparms);
      observations_ = new DoubleVector(data.Rows);

      DoubleVector facA = new DoubleVector(factorA_.NumberOfLevels - 1);
      DoubleVector facB = new DoubleVector(factorB_.NumberOfLevels - 1);
      DoubleVector interact;

      int k = 0;

      for (int i = 0; i < factorA_.NumberOfLevels; i++)
      {
        for (int j = 0; j < factorB_.NumberOfLevels; j++)
        {
          // Effect coding: a level gets 1 in its own column, the last level gets -1 in every
          // column, and all other entries are 0.
          for (int l = 0; l < factorA_.NumberOfLevels - 1; l++)
            if (l == i)
              facA[l] = 1.0;
            else if (i == factorA_.NumberOfLevels - 1)
              facA[l] = -1.0;
            else
              facA[l] = 0.0;

          for (int l = 0; l < factorB_.NumberOfLevels - 1; l++)
            if (l == j)
              facB[l] = 1.0;
            else if (j == factorB_.NumberOfLevels - 1)
              facB[l] = -1.0;
            else
              facB[l] = 0.0;

          interact = ConcatData(facA, facB);

          // Every observation in a cell shares the same design row. Rows are laid out in cell
          // order, so observations_ matches the rows of regressionMatrix_.
          for (int l = 0; l < cells_[i, j].Count; l++)
          {
            regressionMatrix_.Row(k)[Slice.All] = interact;
            observations_[k] = cells_[i, j][l];
            k++;
          }
        }
      }
    }


    protected virtual void ComputeAnova(DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex)
    {
      FillInRegressionMatrix(data, factorAColIndex, factorBColIndex, dataColIndex);

      // Fit linear regression
      lr_ = new LinearRegression(regressionMatrix_, observations_, true);

      // Create regression anova
      lrAnova_ = new LinearRegressionAnova(lr_);

      ComputeFactorSumsOfSquares();
      CreateAnovaTable();
    }

    /// <summary>
    /// Compute sums of squares.
    /// </summary>
    protected void ComputeFactorSumsOfSquares()
    {
      //  Compute sums of squares for each term in model, starting with the grand mean
      parameterSumsOfSquares_ = new DoubleVector(regressionMatrix_.Cols + 1);

      LinearRegression reg = new LinearRegression();
      LinearRegressionAnova regAnova;
      Slice s = new Slice(1, 1);
      double ssModel = 0.0;

      // Grand mean
      reg.SetRegressionData(regressionMatrix_[Slice.All, new Slice(0, 1)], observations_, true);
      double mean = NMathFunctions.Mean(reg.Observations);

      DoubleVector pred = reg.PredictedObservations(reg.PredictorMatrix);
      for (int i = 0; i < pred.Length; ++i)
      {
        double temp = pred[i] - mean;
        ssModel += temp * temp;
      }

      // The same column is refitted without an intercept. The difference between the two fits is
      // recorded as the grand mean's sum of squares.
      reg.SetRegressionData(regressionMatrix_[Slice.All, new Slice(0, 1)], observations_, false);
      mean = NMathFunctions.Mean(reg.Observations);

      pred = reg.PredictedObservations(reg.PredictorMatrix);
      double ssBetween = 0.0;
      for (int i = 0; i < pred.Length; ++i)
      {
        double temp = pred[i] - mean;
        ssBetween += temp * temp;
      }

      parameterSumsOfSquares_[0] = ssBetween - ssModel;

      ssModel = 0.0;
      // Sequential (Type I) sums of squares: each column's share is the increase in regression sum
      // of squares when that column is added, so the order of the columns determines the results.
      for (int i = 0; i < regressionMatrix_.Cols; ++i)
      {
        // The slice grows to cover columns 0 through i.
        s.Set(0, i + 1, 1);
        reg.SetRegressionData(regressionMatrix_[Slice.All, s], observations_, true);
        if (!reg.IsGood)
          throw new NMathException("Catastrophic failure. Contact CenterSpace Software technical support (support@vendor.example).  This error should not occur.");

        regAnova = new LinearRegressionAnova(reg);

        parameterSumsOfSquares_[i + 1] = regAnova.RegressionSumOfSquares - ssModel;
        ssModel = regAnova.RegressionSumOfSquares;
      }
    }

    /// <summary>
    /// Gets the regression intercept parameter.
    /// </summary>
    private void GetRegressionInterceptParameter()
    {
      interceptParameter_ = new AnovaRegressionParameter(
        lr_, 0, parameterSumsOfSquares_[0]);
    }
 
    /// <summary>
    /// Equivalent to [data1]' [data2]'.
    /// </summary>
    private DoubleVector ConcatData(DoubleVector data1, DoubleVector data2)
    {
      // The layout is the A codes, then the B codes, then every product A[k]*B[j] with A as the
      // outer loop. This matches the order of the interaction parameters.
      DoubleVector result = new DoubleVector(data1.Length + data2.Length + data1.Length * data2.Length);

      Slice s = new Slice(0, data1.Length);
      result[s] = data1;
      s.Set(data1.Length, data2.Length, 1);
      result[s] = data2;

      int i = data1.Length + data2.Length;
      for (int k = 0; k < data1.Length; k++)
      {
        for (int j = 0; j < data2.Length; j++)
          result[i++] = data1[k] * data2[j];
      }

      return result;
    }

    private void FillInCells(DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex)
    {
      // Fill cell values and make sure cell values are all the same size
      Subset[,] subsets = Subset.GetGroupings(factorA_, factorB_);
      cells_ = new DFNumericColumn[factorA_.NumberOfLevels, factorB_.NumberOfLevels];

      for (int i = 0; i < factorA_.NumberOfLevels; i++)
      {
        for (int j = 0; j < factorB_.NumberOfLevels; j++)
        {
          // The design must be balanced. Every cell must be nonempty and hold as many rows as cell
          // [0,0], otherwise this throws.
          if (subsets[i, j].Length == 0 || subsets[i, j].Length != subsets[0, 0].Length)
            throw new NMathException(
              "Data has missing elements. Is this anova unbalanced?");

          // Non-numeric cells are wrapped in a new numeric column so that later indexing returns
          // doubles.
          if (data[dataColIndex, subsets[i, j]] is DFNumericColumn)
            cells_[i, j] = (DFNumericColumn)data[dataColIndex, subsets[i, j]];
          else
            cells_[i, j] = new DFNumericColumn("cells",data[dataColIndex, subsets[i, j]]);
        }
      }
    }

    #endregion Private methods
  }
  #endregion
}
