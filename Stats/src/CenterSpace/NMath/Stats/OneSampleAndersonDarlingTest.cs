using CenterSpace.NMath.Core;
using System;
using System.Text;

namespace CenterSpace.NMath.Stats
{
  #region Class OneSampleAndersonDarlingTest

  /// <summary>
  /// A One-Sample Anderson-Darling test for normally distributed data of
  /// unknown estimated mean and variance.
  /// </summary>
  /// <remarks>
  /// <para><see cref="OneSampleAndersonDarlingTest"/> computes the normalized
  /// Anderson-Darling statistic (Algorithm AS226) for a given sample,
  /// together with additional statistics.</para>
  ///
  /// <para>The one-sample Anderson-Darling test tests whether a sample
  /// of data comes from a specified distribution. Users need
  /// to specify parameters for the distribution compared to the data sample.</para>
  ///
  /// <para><see cref="OneSampleAndersonDarlingTest"/> performs a test
  /// to determine if a uni-sample of data comes from
  /// a normally distributed population. The test allows for setting
  /// (input) confidence values, and check whether the hypothesis of normally
  /// distributed population should be accepted or rejected.</para>
  /// </remarks>
  [Serializable]
  public class OneSampleAndersonDarlingTest : ICloneable
  {

    /// <summary>
    /// The default significance level is taken from ShapiroWilkTest so both normality tests share
    /// it.
    /// </summary>
    static double cDefaultAlpha = ShapiroWilkTest.DefaultAlpha;
    /// <summary>
    /// One shared standard normal instance is used for every CDF evaluation.
    /// </summary>
    static NormalDistribution normal_ = new NormalDistribution();

    // Containers for final calculations and user-input
    private bool _isGood;
    private double alpha_ = cDefaultAlpha;

    #region Constructors

    /// <summary>
    /// Default constructor, initializes alpha to the default significance level.
    /// </summary>
    public OneSampleAndersonDarlingTest() { }

    /// <summary>
    /// Constructor to initialize sample vector passed in.
    /// </summary>
    /// <param name="data">Data vector for analysis.</param>
    public OneSampleAndersonDarlingTest(DoubleVector data)
      : this(data, cDefaultAlpha)
    { }

    /// <summary>
    /// Constructor to initialize sample vector passed in and to set an
    /// alpha for the hypothesis test.
    /// </summary>
    /// <param name="data">Data vector for analysis.</param>
    /// <param name="alpha">The desired significance level.</param>
    public OneSampleAndersonDarlingTest(DoubleVector data, double alpha)
    {
      this.Alpha = alpha;
      Update(data);
    }

    /// <summary>
    /// Constructor to initialize sample vector passed in with an array.
    /// </summary>
    /// <param name="data">An array.</param>
    public OneSampleAndersonDarlingTest(double[] data)
      : this(data, cDefaultAlpha)
    { }

    /// <summary>
    /// Constructor to initialize sample vector passed in with an array
    /// and to set an alpha for the hypothesis test.
    /// </summary>
    /// <param name="data">An array.</param>
    /// <param name="alpha">The desired significance level.</param>
    public OneSampleAndersonDarlingTest(double[] data, double alpha)
    {
      this.Alpha = alpha;
      Update(data);
    }

    /// <summary>
    /// Constructor to initializes sample vector passed in with an array of
    /// integers.
    /// </summary>
    /// <param name="data">An array of integers.</param>
    public OneSampleAndersonDarlingTest(int[] data)
      : this(data, cDefaultAlpha)
    { }

    /// <summary>
    /// Constructor to initializes sample vector passed in with an array of
    /// integers and to set an alpha for the hypothesis test.
    /// </summary>
    /// <param name="data">An array of integers.</param>
    ///  /// <param name="alpha">The desired significance level.</param>
    public OneSampleAndersonDarlingTest(int[] data, double alpha)
    {
      this.Alpha = alpha;
      Update(data);
    }

    /// <summary>
    /// Constructor to initializes sample vector passed in with data from
    /// an <see cref="IDFColumn"/>.
    /// </summary>
    /// <param name="data"><see cref="IDFColumn"/>.</param>
    public OneSampleAndersonDarlingTest(IDFColumn data)
      : this(data, cDefaultAlpha)
    { }

    /// <summary>
    /// Constructor to initializes sample vector passed in with data from
    /// an <see cref="IDFColumn"/>, to set an
    /// <see cref="ParametricTestBase.Alpha"/> for the hypothesis test.
    /// </summary>
    /// <param name="data"><see cref="IDFColumn"/>.</param>
    /// <param name="alpha">The desired significance level.</param>
    public OneSampleAndersonDarlingTest(IDFColumn data, double alpha)
    {
      this.Alpha = alpha;
      Update(data);
    }

    #endregion

    #region Public properties.
    /// <summary>
    /// Gets or sets the significance/confidence level for the test.
    /// </summary>
    /// <value>The significance level, alpha.</value>
    /// <remarks>
    /// If the p-value computed in the test is less than alpha, the test is
    /// considered significant and the null hypothesis rejected. Additionally,
    /// the Reject property is set to true.
    /// </remarks>
    public double Alpha
    {
      get { return alpha_; }
      set { alpha_ = value; }
    }

    /// <summary>
    /// Gets the number of valid observations used in the test.
    /// </summary>
    public int N { get; internal set; }

    /// <summary>
    /// Gets flag indicating if the current object is in a valid state.
    /// </summary>
    public bool IsGood
    {
      get { return _isGood; }
      internal set { _isGood = value; }
    }

    /// <summary>
    /// Gets the error message for the current object.
    /// </summary>
    public string Error { get; internal set; }

    /// <summary>
    /// Gets flag indicating if the null hypothesis has been rejected.
    /// </summary>
    public bool Reject
    {
      // Reject is recomputed from P on every read, so changing Alpha after Update changes the
      // decision without rerunning the test.
      get { return P < this.Alpha; }
    }

    /// <summary>
    /// A measure of significance of the test result. The smaller the p-value, the
    /// more significant the result. More precisely, the p-value gives
    /// the probability of observing the computed statistic (or a value
    /// more extreme), assuming the null hypothesis (i.e., a normal distribution) is true.
    /// <para>
    /// P-values that are less than the desired significance level a lead to rejection
    /// of the null hypothesis.
    /// </para>
    /// </summary>
    public double P
    {
      get
      {
        double p = 0.0;
       
        // Piecewise fit of the p-value against the corrected statistic; for StatisticStar = 1.0
        // the top branch gives exp(1.2937 - 5.709 + 0.0186), about 0.012.
        if( StatisticStar >= 0.6 )
        {
          p = Math.Exp( 1.2937 - 5.709 * StatisticStar + 0.0186 * Math.Pow( StatisticStar, 2 ) );
        }
        else if( 0.34 < StatisticStar && StatisticStar < 0.6 )
        {
          p = Math.Exp( 0.9177 - 4.279 * StatisticStar - 1.38 * Math.Pow( StatisticStar, 2 ) );
        }
        else if( 0.2 < StatisticStar && StatisticStar < 0.34 )
        {
          p = 1 - Math.Exp( -8.318 + 42.796 * StatisticStar - 59.938 * Math.Pow( StatisticStar, 2 ) );
        }
        else // StatisticStar <= 0.2
        {
          p= 1 - Math.Exp( -13.436 + 101.14 * StatisticStar - 223.73 * Math.Pow( StatisticStar, 2 ) );
        }

        return p;
      }
    }

    /// <summary>
    /// Gets the un-normalized Anderson-Darling test Statistic.
    /// </summary>
    public double Statistic { get; internal set; }

    /// <summary>
    /// Gets the standardized Anderson-Darling test Statistic.
    /// </summary>
    public double StatisticStar { get; internal set; }

    /// <summary>
    /// Gets the user data sample mean.
    /// </summary>
    public double Xbar { get; internal set; }

    /// <summary>
    /// Gets the user data sample standard deviation.
    /// </summary>
    public double S { get; internal set; }

    /// <summary>
    /// Gets the default significance value.
    /// </summary>
    public static double DefaultAlpha
    {
      get { return cDefaultAlpha; }
    }

    #endregion

    #region Update Data Method Overloads

    /// <summary>
    /// Updates the test with data from an integer array.
    /// </summary>
    /// <param name="data">Data array.</param>
    public void Update(int[] data)
    {
      DoubleVector vector = new DoubleVector(data.Length);
      for (int i = 0; i < data.Length; i++)
        vector[i] = (double)data[i];
      Update(vector);
    }

    /// <summary>
    /// Updates the test with data from an double array.
    /// </summary>
    /// <param name="data">Data array.</param>
    public void Update(double[] data)
    {
      DoubleVector vector = new DoubleVector(data);
      Update(vector);
    }

    /// <summary>
    /// Updates the test with data from an <see cref="IDFColumn"/>.
    /// </summary>
    /// <param name="data">Data in <see cref="IDFColumn"/> format.</param>
    public void Update(IDFColumn data)
    {
      DoubleVector dv;
      try
      {
        // Only a FormatException is turned into the numeric-conversion error; any other exception
        // from the conversion passes straight up.
        dv = data.ToDoubleVector();
      }
      catch (FormatException)
      {
        Error = "Could not convert data to numeric values.";
        IsGood = false;
        throw new InvalidArgumentException(Error);
      }
      Update(dv);
    }

    #endregion

    #region Update Data Method Implementation

    /// <summary>
    /// Update test statistics based on new data assigned to the
    /// specified column.
    /// </summary>
    /// <param name="data">New data.</param>
    /// <remarks>
    /// This function computes the normalized Anderson-Darling statistic (Algorithm AS
    /// 226) for the given data.
    /// </remarks>
    public void Update(DoubleVector data)
    {
      // NaNs are dropped before sorting; the statistic pairs the i-th smallest value with the i-th
      // largest, so ascending order is required.
      data = StatsFunctions.NaNRemove(data);
      data = NMathFunctions.Sort(data);
      N = data.Length;


      // Checks for too small sample size
      if (N < 5)
      {
        IsGood = false;
        Error =
          String.Format(
            "Invalid number of valid observations ({0}).  The test requires that there be at least five non-NaN observations.",
            N);
        throw new InvalidArgumentException(Error);
      }

      // Estimate mean and sigma_hat based on data.
      S = StatsFunctions.StandardDeviation(data, BiasType.Unbiased);
      Xbar = NMathFunctions.Mean(data);

      double xbar = Xbar;
      // Calculation of sigma_hat
      double sigma_hat = 0.0;
      foreach (double element in data)
      {
        sigma_hat += NMathFunctions.Pow(element - Xbar, 2);
      }
      // Unbiased n-1 divisor, matching the standard deviation stored in S.
      sigma_hat /= (N - 1);

      sigma_hat = Math.Sqrt(sigma_hat);
      // A constant sample gives zero spread, and dividing by it would make every standardized
      // value infinite or NaN.
      if (sigma_hat == 0.0)
      {
        Error =
          "sigma_hat derived from data is 0, Anderson-Darling statistic cannot be computed";
        IsGood = false;
        throw new InvalidArgumentException(Error);
      }

      // Normalization of each element
      DoubleVector stdData = new DoubleVector(N);
      for (int i = 0; i < N; i++)
      {
        // Standardizing with the estimated mean and sigma means the test is for normality with
        // unknown parameters.
        stdData[i] = (data[i] - xbar) / sigma_hat;
      }
      // Computation of Anderson-Darling statistic.
      double sum = 0.0;
      for (int i = 0; i < N; i++)
      {
        // A CDF of 0 or 1 would put log(0) into the sum, so such an extreme value stops the
        // computation with an exception.
        if (normal_.CDF(stdData[i]) == 0 || normal_.CDF(stdData[i]) == 1)
        {
          IsGood = false;
          Error = String.Format("Standard Normal Distribution CDF value ({0}) of standardized element y[{1}] ({2}) cannot be 0 or 1", normal_.CDF( stdData[i]), i, stdData[i]);
          throw new InvalidArgumentException(String.Format("normal CDF of standardized element {0} of data is 0 or 1, Anderson-Darling statistic cannot be computed", i));
        }
        // Term (2i-1)[ln F(y_i) + ln(1 - F(y_{N+1-i}))] with one-based i; index N-i-1 is the
        // matching element from the top end.
        double temp = (2 * (i + 1) - 1) * (Math.Log(normal_.CDF(stdData[i])) + Math.Log(1 - normal_.CDF(stdData[N - i - 1])));
        sum += temp;
      }
      // The terms are negative logs, so the statistic is -N minus their average with the 1/N
      // weighting.
      double a2 = -N - sum / N;

      // Small-sample correction; for N = 10 the factor is 1 + 0.075 + 0.0225 = 1.0975.
      double corrected_a2 = a2 * (1.0 + 0.75 / N + 2.25 / Math.Pow(N, 2));
      Statistic = a2;
      StatisticStar = corrected_a2;
      IsGood = true;
      Error = null;
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new AndersonDarling object that is a copy of this instance.</returns>
    public object Clone()
    {
      // The clone copies results and Alpha only; P and Reject are derived, so they follow from
      // StatisticStar and Alpha.
      var copy = new OneSampleAndersonDarlingTest
      {
        N = N,
        IsGood = IsGood,
        Error = Error,
        Statistic = Statistic,
        StatisticStar = StatisticStar,
        Alpha = Alpha,
        S = S,
        Xbar = Xbar,
      };

      return copy;
    }

    #endregion

    #region Overriden Method
    /// <summary>
    /// Returns a string representation of the One-Sample Anderson Darling test.
    /// </summary>
    /// <returns>A string representation of the One-Sample Anderson Darling test.</returns>
    public override string ToString()
    {
      string newline = Environment.NewLine;
      StringBuilder buffer = new StringBuilder();

      buffer.Append(newline);
      buffer.Append("One-Sample Anderson Darling test" + newline);
      buffer.Append("-----------------" + newline);
      buffer.Append(newline);

      buffer.Append("Sample mean = " + Xbar + newline);
      buffer.Append("Sample standard deviation = " + S + newline);
      buffer.Append("Sample size = " + N + newline);
      buffer.Append("Computed Anderson Darling statistic (A^*): " + Statistic + newline);
      buffer.Append("Modified Anderson Darling statistic (A^(*2)): " + StatisticStar + newline);
      buffer.Append(newline);

      buffer.Append("P-value: " + P + newline);
      buffer.Append((Reject ? "REJECT " : "RETAIN ") + "the null hypothesis for alpha = " + Alpha + newline);


      return buffer.ToString();
    }
    #endregion

  }

  #endregion

} // end namespace
