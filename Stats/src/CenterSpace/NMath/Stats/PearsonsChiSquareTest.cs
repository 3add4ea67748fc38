using System;
using System.Linq;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// The Pearson's Chi-Square test assesses the null hypothesis that a
    /// random sample of observations came from a distribution with an
    /// assumed probability structure.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The Pearson's Chi-Square test assesses the null hypothesis that a
    /// random sample of observations came from a distribution with an
    /// assumed probability structure.  Under the null hypothesis
    /// the normalized sum of squared residuals between observed 
    /// and assumed cell frequencies follows a Chi-Square distribution
    /// for large samples.
    /// </para>
    /// </remarks>
    [Serializable]
    public class PearsonsChiSquareTest : ICloneable
    {
        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> with default significance level,
        /// degrees of freedom, and Yates correction.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Note this constructor leaves the object in a state such that it is only
        /// suitable for use with the <see cref="Update(double)"/> method
        /// to calculate the Pearson's Chi-Square test given a chi-square statistic
        /// that has been calculated elsewhere.
        /// </para>
        /// </remarks>
        public PearsonsChiSquareTest()
          : this( 0, DefaultDF, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> with default significance level and 
        /// Yates correction for two given vectors: one of integer observations and the
        /// other of probabilities of those observations coming from the distribution
        /// to be tested.
        /// </summary>
        /// <param name="outcomes">Vector of observational counts.</param>
        /// <param name="probabilities">Vector of probabilities of those observations.</param>
        public PearsonsChiSquareTest(int[] outcomes, DoubleVector probabilities)
            : this(outcomes, probabilities, DefaultAlpha) { }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> with default degrees of freedom for two given 
        /// vectors: one of integer observations and the other of probabilities of those observations 
        /// coming from the distribution to be tested.
        /// </summary>
        /// <param name="outcomes">Vector of observational counts.</param>
        /// <param name="probabilities">Vector of probabilities of those observations.</param>
        /// <param name="alpha">Significance level.</param>
        public PearsonsChiSquareTest(int[] outcomes, DoubleVector probabilities, double alpha)
        {
            // This passes the probabilities through unchanged. Yates correction here is whatever
            // IsYatesCorrected already holds, which is false for a new object.
            Update(outcomes, probabilities, alpha);
        }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> object for a given chi-squared statistic
        /// with default significance level, degrees of freedom, and hypothesis type.
        /// </summary>
        /// <param name="chiSquareStatistic">Chi-square statistic.</param>
        public PearsonsChiSquareTest(double chiSquareStatistic)
          : this(chiSquareStatistic, DefaultDF) { }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> object for a given chi-squared statistic 
        /// with specified degrees of freedom and a default significance level 
        /// and hypothesis type.
        /// </summary>
        /// <param name="chiSquareStatistic">Chi-square statistic.</param>
        /// <param name="df">Degrees of freedom for chi-squared distribution.</param>
        public PearsonsChiSquareTest(double chiSquareStatistic, double df)
          : this(chiSquareStatistic, df, DefaultAlpha) { }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> object for a given chi-squared statistic 
        /// with specified degrees of freedom and a specified significance level
        /// with a default hypothesis type.
        /// </summary>
        /// <param name="chiSquareStatistic">Chi-square statistic.</param>
        /// <param name="df">Degrees of freedom for chi-squared distribution.</param>
        /// <param name="alpha">Significance level.</param>
        public PearsonsChiSquareTest(double chiSquareStatistic, double df, double alpha)
        {
            // The order matters: Alpha is set first, then the distribution for df, and only then
            // the p-value, which reads that distribution.
            Update(chiSquareStatistic, df, alpha);
        }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> object from a contingency table.
        /// </summary>
        /// <param name="contingencyTable">Contingency table with m rows and n columns where the rows represent m possible
        /// outcomes and the columns represents the count of outcomes under each of n individual trials.  
        /// For independent and very large count data, the normalized sum of the squared deviations of observed
        /// cell counts from expected cell counts should approximate the chi-square distribution with
        /// degrees of freedom (m - 1)(n - 1).</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <param name="isYatesCorrected">Indicates whether the Yates correction is applied to account for
        /// smaller sample sizes.</param>
        public PearsonsChiSquareTest(int[,] contingencyTable, double alpha, bool isYatesCorrected)
        {
            Alpha = alpha;
            IsYatesCorrected = isYatesCorrected;
            // Alpha and the Yates flag must be assigned before the table update, because the
            // statistic it computes reads IsYatesCorrected.
            Update(contingencyTable);
        }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> object from a contingency table.
        /// </summary>
        /// <param name="contingencyTable">Contingency table with m rows and n columns where the rows represent m possible
        /// outcomes and the columns represents the count of outcomes under each of n individual trials.  
        /// For independent and very large count data, the normalized sum of the squared deviations of observed
        /// cell counts from expected cell counts should approximate the chi-square distribution with
        /// degrees of freedom (m - 1)(n - 1).</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        public PearsonsChiSquareTest(int[,] contingencyTable, double alpha)
          : this(contingencyTable, alpha, DefaultIsYatesCorrected) { }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> object from a contingency table.
        /// </summary>
        /// <param name="contingencyTable">Contingency table with m rows and n columns where the rows represent m possible
        /// outcomes and the columns represents the count of outcomes under each of n individual trials.  
        /// For independent and very large count data, the normalized sum of the squared deviations of observed
        /// cell counts from expected cell counts should approximate the chi-square distribution with
        /// degrees of freedom (m - 1)(n - 1).</param>
        /// <param name="isYatesCorrected">Indicates whether the Yates correction is applied to account for
        /// smaller sample sizes.</param>
        public PearsonsChiSquareTest(int[,] contingencyTable, bool isYatesCorrected)
          : this(contingencyTable, DefaultAlpha, isYatesCorrected) { }

        /// <summary>
        /// Construct a <c>PearsonsChiSquareTest</c> object from a contingency table.
        /// </summary>
        /// <param name="contingencyTable">Contingency table with m rows and n columns where the rows represent m possible
        /// outcomes and the columns represents the count of outcomes under each of n individual trials.  
        /// For independent and very large count data, the normalized sum of the squared deviations of observed
        /// cell counts from expected cell counts should approximate the chi-square distribution with
        /// degrees of freedom (m - 1)(n - 1).</param>
        public PearsonsChiSquareTest(int[,] contingencyTable)
          : this(contingencyTable, DefaultAlpha, DefaultIsYatesCorrected) { }

        #region Statistical parameters


        /// <summary>
        /// The chi-square distribution.
        /// </summary>
        public ChiSquareDistribution Distribution { get; internal set; }

        /// <summary>
        /// The chiSquare test statistic.
        /// </summary>
        public double ChiSquareStatistic { get; internal set; }

        /// <summary>
        /// The degrees of freedom for the chi-square distribution.
        /// </summary>
        public double DegreesOfFreedom
        {
            // This is read from the distribution, so it stays consistent with whatever Update last
            // built; it requires Distribution to be set.
            get { return Distribution.DegreesOfFreedom; }
        }

        /// <summary>
        /// Significance level used to determine hypotheses.
        /// </summary>
        public double Alpha { get; set; }

        /// <summary>
        /// Sample size, i.e. the sum of the observed counts.
        /// </summary>
        public int N { get; internal set; }

        /// <summary>
        /// The probability that the given chi-square statistic arises
        /// by chance if the null hypothesis is true.
        /// </summary>
        public double P { get; internal set; }

        /// <summary>
        /// Whether yates correction was applicable
        /// </summary>
        public bool IsYatesCorrected { get; internal set; }

        /// <summary>
        /// Indicates whether or not the null hypothesis should be rejected based
        /// on comparison of probabiltiy with significance level.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If probability is less than significance level then null hypothesis is
        /// rejected, otherwise, null hypothesis is retained.
        /// </para>
        /// </remarks>
        public bool Reject
        {
            // This is a strict comparison, so p equal to Alpha retains; it is recomputed from the
            // stored P and the current Alpha on each read.
            get { return P < Alpha; }
        }

        #endregion

        #region Defaults

        /// <summary>
        /// Default significance level used by all PearsonsChiSquareTest instances.
        /// </summary>
        public static double DefaultAlpha { get; set; } = 0.01;

        /// <summary>
        /// Default degrees of freedom used by all PearsonsChiSquareTest instances.
        /// </summary>
        public static double DefaultDF { get; } = 1;

        /// <summary>
        /// Default indication of whether Yates correction is used.
        /// </summary>
        public static bool DefaultIsYatesCorrected { get; } = false;

        #endregion

        #region Update methods

        /// <summary>
        /// Creates a deep copy of the PearsonsChiSquareTest object.
        /// </summary>
        /// <returns>A deep copy of the PearsonsChiSquareTest object.</returns>
        public object Clone()
        {
            // The default constructor builds a distribution that is then replaced. Cloning the
            // distribution keeps the copy's degrees of freedom independent of this instance.
            return new PearsonsChiSquareTest()
            {
                Alpha = this.Alpha,
                ChiSquareStatistic = this.ChiSquareStatistic,
                Distribution = (ChiSquareDistribution)this.Distribution.Clone(),
                N = this.N,
                P = this.P,
                IsYatesCorrected = this.IsYatesCorrected
            };
        }

        /// <summary>
        /// Updates the test statistic and P-value.
        /// </summary>
        /// <param name="outcomes">Array of outcome observations.</param>
        /// <param name="probabilities">Vector of probabilities</param>
        /// <param name="alpha">Significance level.</param>
        public void Update(int[] outcomes, DoubleVector probabilities, double alpha)
        {
            Alpha = alpha;
            Update(outcomes, probabilities);
        }

        /// <summary>
        /// Updates the Pearson's Chi-Square statistic and P-value.
        /// </summary>
        /// <param name="outcomes">Array of outcome observations.</param>
        /// <param name="probabilities">Vector of probabilities</param>
        public void Update(int[] outcomes, DoubleVector probabilities)
        {
            // Passing true recomputes N as the sum of the counts, so the expected count for each
            // cell is N times its probability. The results are stored in properties; the return
            // values are not used.
            double chiSquare = ComputeChiSquareStatistic(outcomes, probabilities, true);
            double p = CalcP();
        }

        /// <summary>
        /// Updates the Pearson's Chi-Square statistic and P-value given a chi-square statistic
        /// that has been calculated elsewhere.
        /// </summary>
        /// <param name="chiSquareStatistic">Chi-square statistic.</param>
        public void Update(double chiSquareStatistic)
        {
            // This keeps the current Distribution and its degrees of freedom, so one must already
            // exist. Every constructor sets one.
            ChiSquareStatistic = chiSquareStatistic;
            double p = CalcP();
        }

        /// <summary>
        /// Updates the test statistic, P-value, and other state object state variables.
        /// </summary>
        /// <param name="chiSquareStatistic">Chi-square statistic.</param>
        /// <param name="d">Degrees of freedom.</param>
        public void Update(double chiSquareStatistic, double d)
        {
            // A new distribution is built before the p-value is computed, because CalcP reads it.
            Distribution = new ChiSquareDistribution(d);
            Update(chiSquareStatistic);
        }

        /// <summary>
        /// Updates the test statistic, P-value, and other state object state variables.
        /// </summary>
        /// <param name="chiSquareStatistic">Chi-square statistic.</param>
        /// <param name="d">Degrees of freedom.</param>
        /// <param name="alpha">Significance level used to determine hypotheses</param>
        public void Update(double chiSquareStatistic, double d, double alpha)
        {
            Alpha = alpha;
            Update(chiSquareStatistic, d);
        }

        /// <summary>
        /// Updates the Pearson's chi-square test statistic and P-value
        /// given a contingency table.
        /// </summary>
        /// <param name="contingencyTable">Contingency table with m rows and n columns where the rows represent m possible
        /// outcomes and the columns represents the count of outcomes under each of n independent trials.  For independent
        /// and very large count data, the normalized sum of the squared deviations of observed
        /// cell counts from expected cell counts should approximate the chi-square distribution with
        /// degrees of freedom (m - 1)(n - 1).</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <param name="isYatesCorrected">Indicates whether the Yates correction is applied to account for
        /// smaller sample sizes.</param>
        public void Update(int[,] contingencyTable, double alpha, bool isYatesCorrected)
        {
            IsYatesCorrected = isYatesCorrected;
            Update(contingencyTable, alpha);
        }

        /// <summary>
        /// Updates the Pearson's chi-square test statistic and P-value given a contingency table.
        /// </summary>
        /// <param name="contingencyTable">Contingency table with m rows and n columns where the rows represent m possible
        /// outcomes and the columns represent the count of outcomes under each of n independent trials.  
        /// For independent and very large count data, the normalized sum of the squared deviations of observed cell
        /// counts from expected cell counts should approximate the chi-square distribution with degrees of freedom 
        /// (m - 1)(n - 1).</param>
        /// <param name="isYatesCorrected">Indicates whether the Yates correction is applied to account for
        /// smaller sample sizes.</param>
        public void Update(int[,] contingencyTable, bool isYatesCorrected)
        {
            IsYatesCorrected = isYatesCorrected;
            Update(contingencyTable);
        }

        /// <summary>
        /// Updates the Pearson's chi-square test statistic and P-value given a contingency table.
        /// </summary>
        /// <param name="contingencyTable">Contingency table with m rows and n columns where the rows represent m possible
        /// outcomes and the columns represent the count of outcomes under each of n independent trails.  
        /// For independent and very large count data, the normalized sum of squared deviations of observed cell counts
        /// from expected cell counts should approximate the chi-square distribution with degrees of freedom
        /// (m - 1)(n - 1).</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        public void Update(int[,] contingencyTable, double alpha)
        {
            Alpha = alpha;
            Update(contingencyTable);
        }

        /// <summary>
        /// Updates the Pearson's chi-square test statistic and P-value given a contingency table.
        /// </summary>
        /// <param name="contingencyTable">Contingency table with m rows and n columns where the rows represent m possible
        /// outcomes and the columns represent the count of outcomes under each of n independent trails.  
        ///  For independent and very large count data, the normalized sum of squared deviations of observed 
        ///  cell counts from expected cell counts should approximate the chi-square distribution with degrees of freedom
        /// (m - 1)(n - 1).</param>
        public void Update(int[,] contingencyTable)
        {
            DoubleMatrix contingencyDoubleTable = new DoubleMatrix(contingencyTable.GetLength(0), contingencyTable.GetLength(1));
            for (int i = 0; i < contingencyDoubleTable.Rows; i++)
            {
                for (int j = 0; j < contingencyDoubleTable.Cols; j++)
                {
                    contingencyDoubleTable[i, j] = (double)contingencyTable[i, j];
                }
            }

            // For m rows and n columns, df = (m - 1)(n - 1); a 2 x 3 table gives 2.
            int df = (contingencyDoubleTable.Rows - 1) * (contingencyDoubleTable.Cols - 1);
            // Summing the transpose gives one total per row, and summing the table itself gives
            // one total per column.
            DoubleVector binSums = NMathFunctions.Sum(contingencyDoubleTable.Transpose());
            DoubleVector triaSums = NMathFunctions.Sum(contingencyDoubleTable);
            // The grand total is cast to int because the cell counts are integers; it becomes N.
            int sampSize = (int)NMathFunctions.Sum(binSums);
            // The expected count of each cell is its row total times its column total, divided by
            // N. For [[10, 20], [30, 40]] the row totals are 30 and 70, the column totals 40 and
            // 60, and N = 100, so the top-left cell expects 12.
            DoubleMatrix expectedProb = NMathFunctions.OuterProduct(binSums, triaSums) / (double)sampSize;
            DoubleMatrix residualTable = NMathFunctions.Abs(contingencyDoubleTable - expectedProb);
            double reduceSimple = 0;
            // The Yates adjustment applies only to 2 x 2 tables; for any other shape it is skipped
            // even when requested.
            if (IsYatesCorrected)
            {
                if (contingencyDoubleTable.Rows == 2 && contingencyDoubleTable.Cols == 2)
                {
                    // In a 2 x 2 table all four residuals have the same size, so the minimum
                    // equals each of them. Capping the deduction at that value keeps (|O - E| -
                    // 0.5) from going negative; in the example above the residual of 2 gives 0.5.
                    double minResid = NMathFunctions.MinValue(NMathFunctions.MinValue(residualTable));
                    reduceSimple = Math.Min(.5, minResid);
                }
            }
            // This is the sum over all cells of (|O - E| - c)^2 / E. The example table without
            // correction gives 4/12 + 4/18 + 4/28 + 4/42, about 0.79.
            double outChiSq = NMathFunctions.Sum(NMathFunctions.Sum(NMathFunctions.Pow(residualTable - reduceSimple, 2) / expectedProb));
            N = sampSize;
            // N, the distribution and the statistic are all set before CalcP, which reads the last
            // two.
            Distribution = new ChiSquareDistribution(df);
            ChiSquareStatistic = outChiSq;
            double p = CalcP();
        }

        /// <summary>
        /// Calculates the sum of counts in each cell. Useful if different cells
        /// have different runs.
        /// </summary>
        /// <param name="exprOutcomeCounts">The cells of the table.</param>
        /// <returns>The total of the counts, which is also stored in <see cref="N"/>.</returns>
        public double calculateExprRuns(int[] exprOutcomeCounts)
        {
            int Ns = 0;
            for (int i = 0; i < exprOutcomeCounts.Length; i++)
                Ns = Ns +  exprOutcomeCounts[i];
            // This method stores N as well as returning it, and the per-cell expected counts in
            // ComputeChiSquareStatistic depend on that.
            this.N = Ns;
            return N;
        }

        /// <summary>
        /// Calculates the Pearson's chi-square statistic.
        /// </summary>
        /// <param name="exprOutcomeCounts">The integer counts that represent
        /// observations.</param>
        /// <param name="exprOutcomeProbabilities">The probabilities of those
        /// observations.</param>
        /// <returns>The chi-square statistic.</returns>
        double ComputeChiSquareStatistic(int[] exprOutcomeCounts, DoubleVector exprOutcomeProbabilities)
        {
            return ComputeChiSquareStatistic(exprOutcomeCounts, exprOutcomeProbabilities, true);
        }

        /// <summary>
        /// Calculates the Pearson's chi-square statistic.
        /// </summary>
        /// <param name="exprOutcomeCounts">The integer counts that represent
        /// observations.</param>
        /// <param name="exprOutcomeProbabilities">The probabilities of those
        /// observations.</param>
        /// <param name="calcExprRuns">Whether the sample size is recomputed from the counts.</param>
        /// <returns>The chi-square statistic.</returns>
        double ComputeChiSquareStatistic(int[] exprOutcomeCounts,
            DoubleVector exprOutcomeProbabilities, bool calcExprRuns)
        {
            // Counts and probabilities are paired index by index, so their lengths must match. The
            // code does not check that the probabilities sum to 1.
            if (exprOutcomeCounts.Length != exprOutcomeProbabilities.Length)
                throw new InvalidArgumentException("exprOutcomeCounts length must be equal to exprOutcomeProbabilities");

            // With false, the N left by an earlier call is reused.
            if (calcExprRuns) {double Nns = this.calculateExprRuns(exprOutcomeCounts);}
            // The goodness-of-fit df is the number of categories minus one; three categories give
            // df = 2.
            double df = exprOutcomeProbabilities.Length - 1.0;
            Distribution = new ChiSquareDistribution(df);

            double chiSquare = 0.0;
            for (int i = 0; i < exprOutcomeCounts.Length; i++)
            {
                // For counts {10, 20, 30} and probabilities {1/6, 1/3, 1/2}, N = 60 and the
                // expected counts are 10, 20 and 30, so the statistic is 0.
                double exprOutcomeExpCount = this.N * exprOutcomeProbabilities[i];
                double exprOutcomeCount = exprOutcomeCounts[i];

                double correctedTerm = 0.0;
                // Unlike the table path, this correction subtracts a fixed 0.5 from every |O - E|
                // with no cap, for any number of categories.
                if (IsYatesCorrected)
                    correctedTerm = Math.Pow(Math.Abs(exprOutcomeCount - exprOutcomeExpCount) - .5, 2) / exprOutcomeExpCount;
                else
                    correctedTerm = Math.Pow((exprOutcomeCount - exprOutcomeExpCount), 2) / exprOutcomeExpCount;
                chiSquare = chiSquare + correctedTerm;
            }
            ChiSquareStatistic = chiSquare;
            return ChiSquareStatistic;
        }

        /// <summary>
        /// Calculates probability based upon sum of squared cell deviations.
        /// </summary>
        /// <returns>P value.</returns>
        double CalcP()
        {
            // This is the upper-tail probability of the statistic under the current distribution;
            // a statistic of 0 gives P = 1.
            P = 1.0 - Distribution.CDF(ChiSquareStatistic);
            return P;
        }

        #endregion Update methods

        /// <summary>
        /// Summarizes chi-square test results: test statistics, df, probability, 
        /// and whether to reject null or not.
        /// </summary>
        /// <returns>Summary string.</returns>
        public override string ToString()
        {
            string NewLine = System.Environment.NewLine;
            StringBuilder sb = new StringBuilder();
            sb.Append(NewLine);
            sb.Append("Pearson chi-square test" + NewLine);
            sb.Append("-----------------" + NewLine);
            sb.Append(NewLine);
            sb.Append("Sample size = " + N + NewLine);
            sb.Append("Yates corrected = " + this.IsYatesCorrected.ToString() + NewLine);
            sb.Append("Computed chi-square statistic: " + this.ChiSquareStatistic + ", df = " + this.Distribution.DegreesOfFreedom + NewLine);
            sb.Append(NewLine);
            sb.Append("P-value: " + P + NewLine);
            sb.Append((this.Reject ? "REJECT " : "RETAIN ") + "the null hypothesis for alpha = " + this.Alpha + NewLine);
            return sb.ToString();
        }

    }
}
