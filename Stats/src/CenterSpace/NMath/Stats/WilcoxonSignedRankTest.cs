using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
   /////////////////////////////////////////////////////////////////////////////
   /// <summary>
   /// Wilcoxon Signed Rank Test (sometimes just called the Signed Rank Test).
   /// </summary>
   /// <remarks>
   /// <para>
   /// Pair-wise compare two given data sets, computing p-value either using the
   /// exact, enumerative technique (only for n less than 31), or using normal
   /// approximation with continuity correction.
   /// </para>
   /// 
   /// <para>
   /// Use the min() of the returned test statistic and N*(N+1)/2-temp to compare 
   /// with tables. Let N = sample size, and N0 = number of data where difference 
   /// between the paired data is zero.   Then the expected value is 
   /// N*(N+1)/4 - N0*(N0+1)/4 = (N-N0)(2N+N0+1)/4; the standard deviation is 
   /// \sqrt{N*(N+1)(2N+1)/24 - N0*(N0+1)(2N+1)/24 - \sum_{i=1}^g (t_i^3 - t_i)/48}
   /// where g is the number of groups of tied (i.e., not counting the zero 
   /// difference) observations and t_i is the number of observations in the 
   /// i-th group. 
   /// </para>
   /// 
   /// <para>
   /// Pairs whose difference is zero are discarded before the ranks are
   /// computed.
   /// </para> 
   /// </remarks>
   /////////////////////////////////////////////////////////////////////////////

   [Serializable]
   public class WilcoxonSignedRankTest : ICloneable
   {
      #region Constructors
      #region overloads accepting DoubleVector arguments
      /// <summary>
      /// Constructs a <c>WilcoxonSignedRankTest</c> with default 
      /// significance level, null hypothesis type, and method for computing 
      /// p-value.
      /// </summary>
      /// <param name="data1">The first of the paired data sets.</param>
      /// <param name="data2">The second of the paired data sets.</param>
      public WilcoxonSignedRankTest( DoubleVector data1, 
                                     DoubleVector data2 )
         : this( data1, data2, DefaultAlpha, DefaultType, DefaultExactPValue )
      {
      }

      /// <summary>
      /// Constructs a <c>WilcoxonSignedRankTest</c> with specified 
      /// sample data, significance level, null hypothesis type, and 
      /// method for computing p-value.
      /// </summary>
      /// <param name="data1">The first of the paired data sets.</param>
      /// <param name="data2">The second of the paired data sets.</param>
      /// <param name="alpha">The desired significance level.</param>
      /// <param name="type">The null hypothesis type.</param>
      /// <param name="exactPValue">True to compute exact p-value, false to 
      /// approximate p value with normal distribution.</param>
      public WilcoxonSignedRankTest( DoubleVector data1, 
                                     DoubleVector data2, 
                                     double alpha, 
                                     HypothesisType type, 
                                     bool exactPValue )
      { 
         // Type and ExactPValue must be set before GetVecDifIgnRa, because it reads them to choose
         // how LeftProbability is computed.
         Alpha = alpha; 
         Type = type; 
         ExactPValue = exactPValue;

         GetVecDifIgnRa(_compose_DoubleVector_from_2_DoubleVector(data1,data2));
      }
      #endregion overloads

      #region overloads accepting Double[] arguments

      /// <summary>
      /// Constructs a <c>WilcoxonSignedRankTest</c> with default 
      /// significance level, null hypothesis type, and method for computing 
      /// p-value.
      /// </summary>
      /// <param name="data1">The first of the paired data sets.</param>
      /// <param name="data2">The second of the paired data sets.</param>
      public WilcoxonSignedRankTest( double[] data1,
                                     double[] data2 )
         : this( data1, data2, DefaultAlpha, DefaultType, DefaultExactPValue )
      {
      }

      /// <summary>
      /// Constructs a <c>WilcoxonSignedRankTest</c> with specified 
      /// sample data, significance level, null hypothesis type, and 
      /// method for computing p-value.
      /// </summary>
      /// <param name="data1">The first of the paired data sets.</param>
      /// <param name="data2">The second of the paired data sets.</param>
      /// <param name="alpha">The desired significance level.</param>
      /// <param name="type">The null hypothesis type.</param>
      /// <param name="exactPValue">True to compute exact p-value, false to 
      /// approximate p value with normal distribution.</param>
      public WilcoxonSignedRankTest( double[] data1,
                                     double[] data2,  
                                     double alpha, 
                                     HypothesisType type, 
                                     bool exactPValue )
      { 
         // Set before the computation below, because it reads Type and ExactPValue.
         Alpha = alpha; 
         Type = type; 
         ExactPValue = exactPValue;

         GetVecDifIgnRa(_compose_DoubleVector_from_2_DoubleVector(data1,data2));
      }
      #endregion overloads

      #region overloads accepting Int[] arguments

      /// <summary>
      /// Constructs a <c>WilcoxonSignedRankTest</c> with default 
      /// significance level, null hypothesis type, and method for computing 
      /// p-value.
      /// </summary>
      /// <param name="data1">The first of the paired data sets.</param>
      /// <param name="data2">The second of the paired data sets.</param>
      public WilcoxonSignedRankTest( int[] data1,
                                     int[] data2 )
         : this( data1, data2, DefaultAlpha, DefaultType, DefaultExactPValue )
      {
      }

      /// <summary>
      /// Constructs a <c>WilcoxonSignedRankTest</c> with specified 
      /// sample data, significance level, null hypothesis type, and 
      /// method for computing p-value.
      /// </summary>
      /// <param name="data1">The first of the paired data sets.</param>
      /// <param name="data2">The second of the paired data sets.</param>
      /// <param name="alpha">The desired significance level.</param>
      /// <param name="type">The null hypothesis type.</param>
      /// <param name="exactPValue">True to compute exact p-value, false to 
      /// approximate p value with normal distribution.</param>
      public WilcoxonSignedRankTest( int[] data1,
                                     int[] data2,
                                     double alpha, 
                                     HypothesisType type, 
                                     bool exactPValue )
      { 
         // Set before the computation below, because it reads Type and ExactPValue.
         Alpha = alpha; 
         Type = type; 
         ExactPValue = exactPValue;

         GetVecDifIgnRa(_compose_DoubleVector_from_2_DoubleVector(data1,data2));
      }
      #endregion overloads

      #region overloads accepting IDFColumn arguments

      /// <summary>
      /// Constructs a <c>WilcoxonSignedRankTest</c> with default 
      /// significance level, null hypothesis type, and method for computing 
      /// p-value.
      /// </summary>
      /// <param name="data1">The first of the paired data sets.</param>
      /// <param name="data2">The second of the paired data sets.</param>
      public WilcoxonSignedRankTest( IDFColumn data1,
                                     IDFColumn data2 )
         : this( data1, data2, DefaultAlpha, DefaultType, DefaultExactPValue )
      {
      }

      /// <summary>
      /// Constructs a <c>WilcoxonSignedRankTest</c> with specified 
      /// sample data, significance level, null hypothesis type, and 
      /// method for computing p-value.
      /// </summary>
      /// <param name="data1">The first of the paired data sets.</param>
      /// <param name="data2">The second of the paired data sets.</param>
      /// <param name="alpha">The desired significance level.</param>
      /// <param name="type">The null hypothesis type.</param>
      /// <param name="exactPValue">True to compute exact p-value, false to 
      /// approximate p value with normal distribution.</param>
      public WilcoxonSignedRankTest( IDFColumn data1,
                                     IDFColumn data2,
                                     double alpha, 
                                     HypothesisType type, 
                                     bool exactPValue )
      { 
         // Set before the computation below, because it reads Type and ExactPValue.
         Alpha = alpha; 
         Type = type; 
         ExactPValue = exactPValue;

         GetVecDifIgnRa(_compose_DoubleVector_from_2_DoubleVector(data1,data2));
      }
      #endregion overloads

      #endregion Constructors

      #region Default values

      /// <summary>
      /// These static defaults are shared by every instance. Changing one affects only tests built
      /// later through the short constructors, not tests already built.
      /// </summary>
      private static double _alpha = 0.01;
      private static HypothesisType _type = HypothesisType.TwoSided;
      private static bool _exactPValue = false;
      
      /// <summary>
      /// Gets or sets the default significance level for a 
      /// <c>WilcoxonSignedRankTest</c>.
      /// </summary>
      public static double DefaultAlpha
      {
         get { return _alpha; }
         set { _alpha = value; }
      }

      /// <summary>
      /// Gets or sets the default null hypothesis type for a 
      /// <c>WilcoxonSignedRankTest</c>.
      /// </summary>
      public static HypothesisType DefaultType
      {
         get { return _type; }
         set { _type = value; }
      }

      /// <summary>
      /// Gets or sets the default computation type (exact or approximate 
      /// p-value) for a <c>WilcoxonSignedRankTest</c>.
      /// </summary>
      public static bool DefaultExactPValue
      {
         get { return _exactPValue; }
         set { _exactPValue = value; }
      }

      #endregion Default values

      #region Properties

      /// <summary>
      /// Gets or sets the desired significance level.
      /// </summary>
      /// <remarks>
      /// The confidence level is defined as 1 - Alpha.
      /// </remarks>
      public double Alpha { get; set; }

      // The non-zero differences of the last data, kept so that a new Type or ExactPValue
      // recomputes LeftProbability.
      private DoubleVector _differences;

      private HypothesisType _hypothesisType;
      /// <summary>
      /// Gets or sets the null hypothesis type.
      /// </summary>
      public HypothesisType Type
      {
         get { return _hypothesisType; }
         set { _hypothesisType = value; if (_differences != null) GetVecDifIgnRa(_differences); }
      }

      private bool _computeExactPValue;
      /// <summary>
      /// Gets or sets whether or not to compute the exact p-value.
      /// </summary>
      /// <remarks>
      /// If false, the p-value is computed using the normal approximation
      /// with continuity correction.
      /// </remarks>
      public bool ExactPValue
      {
         get { return _computeExactPValue; }
         set { _computeExactPValue = value; if (_differences != null) GetVecDifIgnRa(_differences); }
      }
      
      /// <summary>
      /// Gets number of data pairs for which the random variable to be tested
      /// is known.
      /// </summary>
      public int N { get; internal set; }

      private DoubleVector _signedRanks;
      /// <summary>
      /// Gets signed ranks. 
      /// Signed rank converts values into ranks, assigning the rank values of \pm 1, \ldots, \pm N to 
      /// the N values of the paired sample data, such that the smallest differences in pairs are 
      /// assigned ranks of +-1, the next smallest +-2, etc. (Differences equal to zero are ignored.) 
      /// If there are several “ties” of equal values, then the ranks assigned to those values are an 
      /// 'average'.
      /// </summary>
      public DoubleVector SignedRanks 
      {
         get { return _signedRanks; }
         internal set { _signedRanks = value; }
      }

      private double _stat;
      /// <summary>
      /// Gets Wilcoxon signed rank statistic. 
      /// </summary>
      /// <remarks>
      /// The Wilcoxon signed rank statistic( or W-statistic) is defined to be
      /// the sum of positive signed ranks. 
      /// </remarks>
      public double Statistic
      {
         get { return _stat;}
         internal set { _stat = value; }
      }

      private double _probLeft;
      /// <summary>
      /// Gets the pi_1 = probability(W-statistic <= w).
      /// </summary>
      public double LeftProbability
      {
         get { return _probLeft;}
         internal set { _probLeft = value; }
      }

      public double RightProbability
      {
         // Derived, not stored, so it always matches the latest LeftProbability.
         get { return 1.0D - LeftProbability;}
      }

      /// <summary>
      /// Gets the p-value for the hypothesis test.
      /// </summary>
      public double P
      {
         get
         {
            switch ( Type )
            {
               case HypothesisType.Left:
                  return LeftProbability;
               case HypothesisType.Right:
                  return RightProbability;
               case HypothesisType.TwoSided:
                  // The smaller tail is doubled, so a statistic at the centre gives P = 1.
                  return 2.0 * Math.Min( LeftProbability, RightProbability);
               default:
                  throw new InvalidArgumentException(
                     "Unknown HypothesisType enumerated value.");
            }
         }
      }

      /// <summary>
      /// Gets whether or not to reject the null hypothesis for the
      /// confidence level defined by Alpha.
      /// </summary>
      public bool Reject { get { return this.P < this.Alpha; } }

      #endregion Properties

      #region Static internal stuff

      // Standard normal distribution used to approximate the left probability
      NormalDistribution _distribution = new NormalDistribution( 0.0, 1.0 );
      #endregion Static internal stuff

      #region Public Methods

      /// <summary>
      /// Update test with new data, and test specifications.
      /// </summary>
      /// <param name="data1">First sample.</param>
      /// <param name="data2">Second sample.</param>
      /// <param name="exactPValue">Whether or not to compute p-value using an
      /// exact (non-parametric) method, or using an approximation with a 
      /// normal distribution.</param>
      public void Update( DoubleVector data1, 
                          DoubleVector data2, 
                          bool exactPValue )
      { 
         // Alpha and Type keep their current values. N, SignedRanks, Statistic and LeftProbability
         // are all recomputed from the new data.
         _computeExactPValue = exactPValue;

         GetVecDifIgnRa(_compose_DoubleVector_from_2_DoubleVector(data1,data2));
      }

      /// <summary>
      /// Update test with new data, and test specifications.
      /// </summary>
      /// <param name="data1">First sample.</param>
      /// <param name="data2">Second sample.</param>
      /// <param name="exactPValue">Whether or not to compute p-value using an
      /// exact (non-parametric) method, or using an approximation with a 
      /// normal distribution.</param>
      public void Update( double[] data1,
                          double[] data2,
                          bool exactPValue )
      {
         // Alpha and Type keep their current values. All results are recomputed from the new data.
         _computeExactPValue = exactPValue;
         
         GetVecDifIgnRa(_compose_DoubleVector_from_2_DoubleVector(data1,data2));
      }

      /// <summary>
      /// Update test with new data, and test specifications.
      /// </summary>
      /// <param name="data1">First sample.</param>
      /// <param name="data2">Second sample.</param>
      /// <param name="exactPValue">Whether or not to compute p-value using an
      /// exact (non-parametric) method, or using an approximation with a 
      /// normal distribution.</param>
      public void Update( int[] data1, 
                          int[] data2, 
                          bool exactPValue )
      {
         // Alpha and Type keep their current values. All results are recomputed from the new data.
         _computeExactPValue = exactPValue;

         GetVecDifIgnRa(_compose_DoubleVector_from_2_DoubleVector(data1,data2));
      }

      /// <summary>
      /// Update test with new data, and test specifications.
      /// </summary>
      /// <param name="data1">First sample.</param>
      /// <param name="data2">Second sample.</param>
      /// <param name="exactPValue">Whether or not to compute p-value using an
      /// exact (non-parametric) method, or using an approximation with a 
      /// normal distribution.</param>
      public void Update( IDFColumn data1, 
                          IDFColumn data2, 
                          bool exactPValue )
      {
         // Alpha and Type keep their current values. All results are recomputed from the new data.
         _computeExactPValue = exactPValue;

         GetVecDifIgnRa(_compose_DoubleVector_from_2_DoubleVector(data1,data2));
      }

      /// <summary>
      /// Clones the test. Always returns null.
      /// </summary>
      public object Clone()
      {
         return null;
      }


      /// <summary>
      /// Summarize results of the Wilcoxon signed rank test.
      /// </summary>
      /// <returns>The results of the test.</returns>
      public override string ToString()
      {
          string enter = System.Environment.NewLine;
          StringBuilder b = new StringBuilder();

          b.Append(enter);
          b.Append("Wilcoxon signed rank test");
          // The label follows ExactPValue, which P was last computed with.
          b.Append(ExactPValue ? " (exact p-value)" : " (normal approximation with continuity correction)");
          b.Append(enter);
          b.Append("--------------------------------------------------------" + enter);
          b.Append("Statistic: " + Statistic + enter);

          switch (Type)
          {
              case HypothesisType.Left:
                  b.Append("Hypothesis type: one-sided to the left" + enter);
                  b.Append("Null hypothesis: true location shift = 0" + enter);
                  b.Append("Alt hypothesis: true location shift < 0" + enter);
                  break;
              case HypothesisType.Right:
                  b.Append("Hypothesis type: one-sided to the right" + enter);
                  b.Append("Null hypothesis: true location shift = 0" + enter);
                  b.Append("Alt hypothesis: true location shift > 0" + enter);
                  break;
              case HypothesisType.TwoSided:
                  b.Append("Hypothesis type: two-sided" + enter);
                  b.Append("Null hypothesis: true location shift = 0" + enter);
                  b.Append("Alt hypothesis: true location shift != 0" + enter);
                  break;
              default:
                  throw new InvalidArgumentException(
                     "Unknown HypothesisType enumerated value.");
          }

          b.Append("P-value: " + P + enter);
          // Reject is strict: P equal to Alpha retains the null hypothesis.
          b.Append( (Reject ? "REJECT " : "RETAIN ") + "the null hypothesis for alpha = " +
                                                         Alpha + enter);

          return b.ToString();
      }
      #endregion Public Methods

      #region Internals

      #region Computing Signed Rank and Statistics
      
      /// <summary>
      /// Computes signed ranks and statistic of the given data
      /// </summary>
      /// <param name="composedData">Input data set, may contain 
      /// both positive and negatives</param>
      void GetVecDifIgnRa(DoubleVector composedData)
      {
         _differences = composedData;
         double temp = 0;

         // GetSignedRanks fills temp with the tie correction, so this call must come before
         // sigma_W is computed. Ranks come from absolute differences, and the signs are put back
         // in the loop below.
         DoubleVector ranks = GetSignedRanks(NMathFunctions.Abs(composedData), ref temp);

         N = ranks.Length;

         // A fresh vector is created, so the result does not share storage with the ranks.
         SignedRanks = new DoubleVector(N);

         // The sign of each difference is put back onto its rank. Every difference is non-zero, so
         // no rank gets sign zero.
         for (int i = 0; i < N; i++)
            SignedRanks[i] = ranks[i] * Math.Sign(composedData[i]);

         //----------------------------------------
         // The statistic is the sum of positive ranks. Starting with 1,
         // it's maximum is N*(N+1)/2.
         //----------------------------------------
         double stat = 0.0;

         // The sum ranges from 0 up to N(N+1)/2, and tied ranks can make it a half-integer.
         foreach (double num in this.SignedRanks)
         {
            if (num > 0)
               stat = stat + num;
         }

         Statistic = stat;

         //----------------------------------------
         // Now that we have the test statistic, use it to compute
         // the left (pi_1) probability; the right probability is 1-pi_1.
         //
         // For the exact p-value, we compute the left probability by counting
         // over all possible rank sign assignments whose sum is less than
         // or equal to the Wilcoxon test statistic.
         //
         // Otherwise, the normal distribution with
         // continuity correction is used to approximate the distribution
         // of the Statistic under the null hypothesis, and the left
         // probability is computed using that continuous distribution.
         // For the one tailed tests, continuity correction is +/- (1/2) in
         // the numerator of the standardized distribution variable (test 
         // statistic).  For two tailed test, the abs doesn't work properly 
         // with the odd +/- continuity correction, so use a signed version.
         // Implemented by using sign function and 'corrected' statistic
         // before subtracting continuity correction.
         //----------------------------------------
         if (ExactPValue)
         {
            switch (this.Type)
            {
               case HypothesisType.Left:
                  // Here LeftProbability = P(W <= Statistic), the left tail including the
                  // observed value.
                  this.LeftProbability = 
                     ComputeExactPValue(this.Statistic, N);
                  break;
               case HypothesisType.Right:
               default:
                  // Here RightProbability = 1 - P(W <= Statistic - 1), which is P(W >= Statistic).
                  this.LeftProbability = 
                     ComputeExactPValue(this.Statistic - 1, N);
                  break;
               case HypothesisType.TwoSided:
                  // Above the midpoint the Statistic - 1 form is used, so the right tail becomes
                  // P(W >= Statistic). At or below it, the left tail is P(W <= Statistic). Both
                  // cases include the observed value in the tail that P doubles.
                  if (this.Statistic > N * (N + 1) / 4)
                     this.LeftProbability = 
                        ComputeExactPValue(this.Statistic - 1, N);
                  else
                     this.LeftProbability = 
                        ComputeExactPValue(this.Statistic, N);
                  break;
            } // ~switch (this.Type)
         }
         else
         {
            // Use normal approximation
            double xw = this.Statistic - (double)N * (N + 1) / 4.0;
            double continuityCorrection = 0.0;

            switch (this.Type)
            {
               case HypothesisType.Left:
                  {
                     continuityCorrection = -0.5;
                     break;
                  }
               case HypothesisType.Right:
                  {
                     continuityCorrection = 0.5;
                     break;
                  }
               case HypothesisType.TwoSided:
                  {
                     // The correction moves the standardized value toward the mean on whichever
                     // side xw lies. When xw is exactly zero, Math.Sign gives no correction.
                     continuityCorrection = Math.Sign(xw) * 0.5;
                     break;
                  }
               default:
                  {
                     throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
                  }
            }

            // The variance N(N+1)(2N+1)/24 is reduced by the tie term. Zero differences were
            // already removed, so N counts only non-zero pairs.
            double sigma_W = Math.Sqrt(((double)N * (N + 1) * (2 * N + 1) / 24.0 - temp));
            // Example: N = 4, Statistic 8, no ties. Mean 5, xw 3, sigma sqrt(7.5) ≈ 2.739. A
            // two-sided correction of 0.5 gives w ≈ 0.913.
            double w = (xw - continuityCorrection) / sigma_W;
            // The continuous CDF of w stands in for P(W <= Statistic). RightProbability is its
            // complement.
            this.LeftProbability = _distribution.CDF(w);
         }
      }

      #endregion Computing Signed Rank and Statistics

      #region Computing Signed Ranks
      /// <summary>
      /// Computes signed ranks of the given data.
      /// </summary>
      /// <param name="data">Input data set, contain no negatives.</param>
      /// <param name="c">Correction factor.</param>
      /// <returns>Signed rank of the given data. Data should
      /// be non-negative.
      /// The input is already the abs of the input data set.
      /// Notes:
      /// The smallest value has rank 1. In case of ties, all identical values included
      /// in the tie get a rank that is the average of the lowest and highest rank
      /// that would have been assigned had it not been ties.
      /// </returns>
      DoubleVector GetSignedRanks(DoubleVector data, ref double c)
      {
         // Ranks of the data.
         int[] ranks = StatsFunctions.Ranks(data);

         // Number of data with same value
         DoubleVector cnt = new DoubleVector(ranks.Length);

         // cnt is indexed by rank - 1. Tied values share one rank, so that slot collects the size
         // of the tie group, and slots skipped over by the tie stay zero.
         for (int i = 0; i < ranks.Length; i++)
               ++cnt[ranks[i] - 1];            // Plus 1 to all elements at ranks [i] - 1

         // Tie correction sum(t^3 - t)/48 over groups of equal values. Untied values (t = 1) and
         // empty rank slots (t = 0) add nothing. Example: |differences| {1, 2, 2, 5} give one tie
         // group with t = 2, so c = (8 - 2)/48 = 0.125.
         c = NMathFunctions.Sum(NMathFunctions.Pow(cnt, 3.0) - cnt) / (double)48.0;

         DoubleVector avg_ranks = new DoubleVector(ranks.Length);
         
         for (int i = 0; i < avg_ranks.Length; i++)
         {
            double cnt_double = cnt[ranks[i] - 1];
            // A tied value gets its shared rank plus (t - 1)/2, the average of the positions the
            // group covers. Example: two values sharing rank 2 both become 2.5.
            avg_ranks[i] = (double)ranks[i] + (cnt_double - 1) / 2;
         }
         return avg_ranks;
      }
      
      /// <summary>
      /// Differentiates the given data.
      /// </summary>
      /// <param name="data1">First data set.</param>
      /// <param name="data2">Second data set.</param>
      /// <returns>Differentiated data.</returns>
      DoubleVector _compose_DoubleVector_from_2_DoubleVector(DoubleVector data1, DoubleVector data2)
      {
         // Only the first min(length) pairs are used, and extra trailing values in the longer set
         // are ignored.
         int len = data1.Length < data2.Length ? data1.Length : data2.Length;
         List<double> temp_data = new List<double>();

         for (int i = 0; i < len; i++)
         {
            // Pairs with a NaN on either side are dropped, and so are equal pairs. Only non-zero
            // differences reach the ranking.
            if (double.IsNaN(data1[i]) == false)
               if (double.IsNaN(data2[i]) == false)
                  if (data1[i] != data2[i])
                  {
                     temp_data.Add(data1[i] - data2[i]);
                  }
         }

         // Throwing here guarantees N >= 1 for the ranking and the p-value code.
         if (temp_data.Count == 0)
            throw new InvalidArgumentException("Data in WilcoxonSignedRankTest has zero non-NaN, unequal pairs.");
         else return new DoubleVector(temp_data.ToArray());
      }

      DoubleVector _compose_DoubleVector_from_2_DoubleVector(int[] data1, int[] data2)
      {
         // Pairs past the shorter array's length are ignored.
         int len = data1.Length < data2.Length ? data1.Length : data2.Length;
         List<double> temp_data = new List<double>();

         for (int i = 0; i < len; i++)
         {
            // Equal pairs give a zero difference and are discarded.
            if (data1[i] != data2[i])
            {
               // The subtraction is done in int before widening to double.
               temp_data.Add(data1[i] - data2[i]);
            }
         }

         if (temp_data.Count == 0)
            throw new InvalidArgumentException("Data in WilcoxonSignedRankTest has zero non-NaN, unequal pairs.");
         else
            return new DoubleVector(temp_data.ToArray());
      }

      DoubleVector _compose_DoubleVector_from_2_DoubleVector(double[] data1, double[] data2)
      {
         // Pairs past the shorter array's length are ignored.
         int len = data1.Length < data2.Length ? data1.Length : data2.Length;
         List<double> temp_data = new List<double>();

         for (int i = 0; i < len; i++)
         {
            // NaN on either side drops the pair.
            if (double.IsNaN(data1[i]) == false)
               if (double.IsNaN(data2[i]) == false)
               {
                  if (data1[i] != data2[i])
                  {
                     temp_data.Add(data1[i] - data2[i]);
                  }
               }
         }

         if (temp_data.Count == 0)
            throw new InvalidArgumentException("Data in WilcoxonSignedRankTest has zero non-NaN, unequal pairs.");
         else
            return new DoubleVector(temp_data.ToArray());
      }

      DoubleVector _compose_DoubleVector_from_2_DoubleVector(IDFColumn data1, IDFColumn data2)
      {
         // Rows past the shorter column's count are ignored.
         int len = data1.Count < data2.Count ? data1.Count : data2.Count;
         List<double> temp_data = new List<double>();

         for (int i = 0; i < len; i++)
         {
            // Rows missing in either column are skipped.
            if (!data1.IsMissing(i))
               if (!data2.IsMissing(i))
                  if (data1[i] != data2[i])
                  {
                     try
                     {
                        // Cells that differ as objects can still convert to the same double. That
                        // is why the result is checked again for zero.
                        double temp2 = System.Convert.ToDouble(data1[i]) - System.Convert.ToDouble(data2[i]);
                        if (temp2 != 0)
                           temp_data.Add(temp2);
                     }
                     catch (System.FormatException)
                     {
                        // A non-numeric cell aborts the whole test instead of being skipped.
                        throw new InvalidArgumentException("Data in WilcoxonSignedRankTest is not numeric.");
                     }
                  }
         }
         // Throwing here guarantees N >= 1 downstream.
         if (temp_data.Count == 0)
            throw new InvalidArgumentException("Data in WilcoxonSignedRankTest has zero non-NaN, unequal pairs.");
         else return new DoubleVector(temp_data.ToArray());
      }
      #endregion Computing Signed Ranks

      #region P-value calculation(for < 30)
      /// <summary>
      /// Calculates exact p-value using enumeration over all possible
      /// rank combinations.
      /// </summary>
      /// <param name="statistic">Wilcoxon paired-rank statistic.</param>
      /// <param name="n">The number of paired-rank data.</param>
      /// <returns>Probability of happeninig</returns>
      public static double ComputeExactPValue(double statistic, int n)
      {
         // total is 1 << n in an Int32, so n must stay at or below 30 for the count to stay
         // positive. The loop runs 2^n times, about 1.07e9 for n = 30.
         if (n > 30)
            throw new InvalidArgumentException("Can't compute exact p-value for n > 30");
         
         //----------------------------------------
         // first, compute all possible permutations of weighting.
         // Count the permutations where the sum of weighting products
         // is less than or equal to the statistic, and compute the
         // probability of that event.
         //----------------------------------------
         Int32 total = 1 << n;
         Int32 count = 0;
         // Each i is one assignment of signs to ranks 1..n, and all assignments are equally likely
         // under the null hypothesis. Example: n = 3 gives 8 subsets with sums 0..6. For statistic
         // 2 the subsets {}, {1} and {2} qualify, so the result is 3/8 = 0.375.
         for (int i = 0; i < total; i++) 
         {
            // Zero-ith rank is eliminated.
            Int32 sum = 0;
            for (int j = 0; j < n; j++){
               // Bit j set means rank j + 1 is counted as positive.
               if (((i >> j) & 1) == 1)
                  sum += j + 1;
            }
            if (sum <= statistic)
               ++count;
         }

         double probability_left_less_than_statistic = ((double)count / (double)total);

         return probability_left_less_than_statistic;
      }
      #endregion P-value calculation(for < 30)

      #endregion
   }
}
