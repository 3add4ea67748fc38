using CenterSpace.NMath.Core;
using System;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Represents the Kruskal-Wallis rank sum test for the location parameter
  /// of two or more samples that are independent of one another and whose
  /// distribution functions are assumed to be continuous.
  /// </summary>
  [Serializable]
  public class KruskalWallisTest : ICloneable {
    private DoubleVector[] ranks_;
    private double grandMeanRank_;
    private DoubleVector groupMeanRanks_;
    private int[] groupSizes_;
    private int n_;
    private object[] groupNames_;
    private bool correct_for_ties_;
    private KruskalWallisTable table_;

    /// <summary>
    /// Initializes an instance of KruskalWallisTest.
    /// </summary>
    public KruskalWallisTest() {
      // The table exists from construction, so Table is never null. Its cells stay missing until
      // SetData runs.
      table_ = new KruskalWallisTable();
    }

    /// <summary>
    /// Initializes an instance of KruskalWallisTest from a vector of
    /// sample data.
    /// Ranks are adjusted for ties.  If ties do not need to be corrected
    /// for, use the constructor with the correct_for_ties parameter and
    /// pass in false.
    /// </summary>
    /// <param name="data">Array of arrays to be tested.</param>
    public KruskalWallisTest(DoubleVector[] data)
      : this() {
      SetData(data, true);
    }

    /// <summary>
    /// Initializes an instance of KruskalWallisTest from a vector of
    /// sample data.
    /// </summary>
    /// <param name="data">Array of arrays to be tested.</param>
    /// <param name="correct_for_ties">If true standard corrections for ties
    /// are made to the DoubleVector.</param>
    public KruskalWallisTest(DoubleVector[] data, bool correct_for_ties)
      : this() {
      SetData(data, correct_for_ties);
    }

    /// <summary>
    /// Initializes an instance of KruskalWallisTest from matrix of
    /// sample data.  Each sample data must be a column of the DoubleMatrix.
    /// Ranks are adjusted for ties.  If ties do not need to be corrected
    /// for, use the constructor with the correct_for_ties parameter and
    /// pass in false.
    /// </summary>
    /// <param name="data"></param>
    public KruskalWallisTest(DoubleMatrix data)
      : this() {
      SetData(data, true);
    }

    /// <summary>
    /// Initializes an instance of KruskalWallisTest from matrix of 
    /// sample data.  Each sample data must be a column of the DoubleMatrix.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="correct_for_ties">If true standard corrections for ties
    /// are made to the DoubleVector.</param>
    public KruskalWallisTest(DoubleMatrix data, bool correct_for_ties)
      : this() {
      SetData(data, correct_for_ties);
    }

    /// <summary>
    /// Initializes an instance of KruskalWallisTest from a factor in a
    /// data frame and a data column in a data frame.  The ith element
    /// in the data column is treated as belonging to the group indicated by
    /// the ith element in the factor.  
    /// Ranks are adjusted for ties.  If ties do not need to be corrected
    /// for, use the constructor with the correct_for_ties parameter and
    /// pass in false.
    /// </summary>
    /// <param name="data">
    /// DataFrame with one column containing sample data and another
    /// containing a factor specifying group membership.
    /// </param>
    /// <param name="groupColumn">Factor column index in data frame.</param>
    /// <param name="dataColumn">Numeric column index in data frame.</param>
    public KruskalWallisTest(DataFrame data, int groupColumn, int dataColumn)
      : this() {
      SetData(data, groupColumn, dataColumn, true);
    }

    /// <summary>
    /// Initializes an instance of KruskalWallisTest from a factor in a
    /// data frame and a data column in a data frame.  The ith element
    /// in the data column is treated as belonging to the group indicated by
    /// the ith element in the factor.  
    /// </summary>
    /// <param name="data">
    /// DataFrame with one column containing sample data and another
    /// containing a factor specifying group membership.
    /// </param>
    /// <param name="groupColumn">Factor column index in data frame.</param>
    /// <param name="dataColumn">Numeric column index in data frame.</param>
    /// <param name="correct_for_ties">If true standard corrections for ties
    /// are made to the DoubleVector.</param>
    public KruskalWallisTest(DataFrame data, int groupColumn, 
                             int dataColumn, bool correct_for_ties)
      : this()
    {
      SetData(data, groupColumn, dataColumn, correct_for_ties);
    }

    /// <summary>
    /// Resolved results of the KW Test.
    /// </summary>
    /// <value>KruskalWallisTable</value>
    public KruskalWallisTable Table {
      get { return table_; }
    }

    /// <summary>
    /// Data ranks - one vector for each group.
    /// </summary>
    /// <value>A DoubleVector[] array.</value>
    public DoubleVector[] Ranks {
      get { return ranks_; }
    }

    ///<summary>Obtain the grand mean rank for all samples.</summary>
    ///<value>A double.</value>
    public double GrandMeanRank {
      get { return grandMeanRank_; }
    }

    /// <summary>
    /// The mean ranks for each group.
    /// </summary>
    /// <value>A DoubleVector.</value>
    public DoubleVector GroupMeanRanks {
      get { return groupMeanRanks_; }
    }

    /// <summary>
    /// Get the total number of observations.
    /// </summary>
    /// <value>An integer.</value>
    public int N {
      get { return n_; }
    }

    /// <summary>
    /// Obtains the number of observations in each group.
    /// </summary>
    /// <value>An integer array.</value>
    public int[] GroupSizes {
      get { return groupSizes_; }
    }

    /// <summary>
    /// Obtains the names of each group.
    /// </summary>
    /// <value>A string array.</value>
    public object[] GroupNames {
      get { return groupNames_; }
    }

    /// <summary>
    /// Retrieve the value of the chi sq statistic.
    /// </summary>
    /// <returns>A double.</returns>
    public double Statistic {
      get { return Table.Statistic; }
    }

    /// <summary>
    /// Get the p-value.
    /// </summary>
    /// <returns>A double.</returns>
    public double PValue {
      get { return Table.PValue; }
    }

    /// <summary>
    /// Is this object corrected for ties?
    /// </summary>
    /// <value>A boolean.</value>
    public bool IsTieCorrected {
      get { return correct_for_ties_; }
    }

    /// <summary>
    /// Setup the parameters of this object from sample data.
    /// Ranks are adjusted for ties.  If ties do not need to be corrected
    /// for, use the method with the correct_for_ties parameter and
    /// pass in false.
    /// </summary>
    /// <param name="data">Array of arrays to be tested.</param>
    public void SetData(DoubleVector[] data) {
      SetData(data, true);
    }

    /// <summary>
    /// Setup the parameters of this object from sample data.
    /// </summary>
    /// <param name="data">Array of arrays to be tested.</param>
    /// <param name="correct_for_ties">If true standard corrections for ties
    /// are made to the DoubleVector.</param>
    public void SetData(DoubleVector[] data, bool correct_for_ties) {
      // Names default to "Group_0", "Group_1" and so on, in the order of the input array.
      // GetGroupRanks(object) and the other name lookups need these exact names.
      SetupNameArray(data.Length);
      SetupParameters(data, correct_for_ties);
    }

    /// <summary>
    /// Setup the parameters of this object from a sample matrix.  Each column
    /// of the matrix should be a sample data.  
    /// Ranks are adjusted for ties.  If ties do not need to be corrected
    /// for, use the method with the correct_for_ties parameter and
    /// pass in false.
    /// </summary>
    /// <param name="data"></param>
    public void SetData(DoubleMatrix data) {
      SetData(data, true);
    }

    /// <summary>
    /// Setup the parameters of this object from a sample matrix.  Each column
    /// of the matrix should be a sample data.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="correct_for_ties">If true standard corrections for ties
    /// are made to the DoubleVector.</param>
    public void SetData(DoubleMatrix data, bool correct_for_ties) {
      // Each matrix column becomes one group, so column i gets the name "Group_i".
      DoubleVector[] groups = ConvertMatrix(data);
      SetupNameArray(groups.Length);
      SetupParameters(groups, correct_for_ties);
    }

    /// <summary>
    /// Setup the parameters of this object from a factor in a
    /// data frame and a data column in a data frame.  The ith element
    /// in the data column is treated as belonging to the group indicated by
    /// the ith element in the factor.  
    /// Ranks are adjusted for ties.  If ties do not need to be corrected
    /// for, use the method with the correct_for_ties parameter and
    /// pass in false.
    /// </summary>
    /// <param name="data">
    /// DataFrame with one column containing sample data and another
    /// containing a factor specifying group membership.
    /// </param>
    /// <param name="groupColumn">Factor column index in data frame.</param>
    /// <param name="dataColumn">Numeric column index in data frame.</param>
    public void SetData(DataFrame data, int groupColumn, int dataColumn) {
      SetData(data, groupColumn, dataColumn, true);
    }

    /// <summary>
    /// Setup the parameters of this object from a factor in a
    /// data frame and a data column in a data frame.  The ith element
    /// in the data column is treated as belonging to the group indicated by
    /// the ith element in the factor.
    /// </summary>
    /// <param name="data">
    /// DataFrame with one column containing sample data and another
    /// containing a factor specifying group membership.
    /// </param>
    /// <param name="groupColumn">Factor column index in data frame.</param>
    /// <param name="dataColumn">Numeric column index in data frame.</param>
    /// <param name="correct_for_ties">If true standard corrections for ties
    /// are made to the DoubleVector.</param>
    public void SetData(DataFrame data, int groupColumn, int dataColumn, 
                        bool correct_for_ties) {
      // Groups follow the factor's level order. SetupNameArray(DataFrame, int) copies the levels
      // in that same order, so names and groups stay aligned by index.
      DoubleVector[] groups = ConvertDataFrame(data, groupColumn, dataColumn);
      SetupNameArray(data, groupColumn);
      SetupParameters(groups, correct_for_ties);
    }

    /// <summary>
    /// Gets a vector containing the ranks of the observations in group groupNum, 
    /// where groups are ordered as specified in the constructor.
    /// </summary>
    /// <param name="groupNum">Index of group.</param>
    /// <returns>A DoubleVector.</returns>
    public DoubleVector GetGroupRanks(int groupNum) {
      return ranks_[groupNum];
    }

    /// <summary>
    /// Gets a vector containing the ranks of the observations in group groupName.
    /// </summary>
    /// <param name="groupName">Name of the group.</param>
    /// <returns>A DoubleVector.</returns>
    public DoubleVector GetGroupRanks(object groupName) {
      // Array.IndexOf compares with Equals, so a name matches by value. For example, the string
      // "Group_1" finds index 1.
      int i = Array.IndexOf(groupNames_, groupName);
      if (i < 0) {
        throw new InvalidArgumentException("Could not find group "
          + groupName + " in KruskalWallisTest");
      }
      return ranks_[i];
    }
    /// <summary>
    /// Gets the mean rank of the observations in group groupNum, where groups
    ///  are ordered as specified in the constructor.
    /// </summary>
    /// <param name="groupNum">Index of group.</param>
    /// <returns>A double.</returns>
    public double GetGroupMeanRank(int groupNum) {
      return groupMeanRanks_[groupNum];
    }
    /// <summary>
    /// Gets the mean rank of the observations in group groupName.
    /// </summary>
    /// <param name="groupName">Name of the group.</param>
    /// <returns>A double.</returns>
    public double GetGroupMeanRank(object groupName) {
      int i = Array.IndexOf(groupNames_, groupName);
      if (i < 0) {
        throw new InvalidArgumentException("Could not find group "
          + groupName + " in KruskalWallisTest");
      }
      return groupMeanRanks_[i];
    }

    /// <summary>
    /// Gets the size of group groupNum.
    /// </summary>
    /// <param name="groupNum">Index of group.</param>
    /// <returns>An integer.</returns>
    public int GetGroupSize(int groupNum) {
      return groupSizes_[groupNum];
    }

    /// <summary>
    /// Gets the size of group groupName.
    /// </summary>
    /// <param name="groupName">Name of group.</param>
    /// <returns>An integer.</returns>
    public int GetGroupSize(object groupName) {
      int i = Array.IndexOf(groupNames_, groupName);
      if (i < 0) {
        throw new InvalidArgumentException("Could not find group "
          + groupName + " in KruskalWallisTest");
      }
      return groupSizes_[i];
    }

    /// <summary>
    /// Gets the critical value for rejecting the null-hypothesis.  That is,
    /// it finds the chi-square statistic value that returns the specified
    /// probability.
    /// </summary>
    /// <param name="alpha">Probability for finding the statistic.</param>
    /// <returns>A double.</returns>
    public double StatisticCriticalValue(double alpha) {
      // Degrees of freedom are the number of groups minus one, taken from the table. This is only
      // meaningful after SetData has run.
      ChiSquareDistribution chisq = new ChiSquareDistribution(
        (double)table_.DegreesOfFreedomBetween);
      // The critical value is the upper-alpha quantile. For example, alpha = 0.05 gives the 95th
      // percentile of the chi-square distribution.
      return chisq.InverseCDF(1.0 - alpha);
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public Object Clone() {
      KruskalWallisTest test = new KruskalWallisTest();

      test.table_ = (KruskalWallisTable)table_.Clone();

      // This assignment copies the reference only, so the clone and the original point to the same
      // rank vectors.
      test.ranks_ = ranks_;

      test.grandMeanRank_ = grandMeanRank_;

      test.groupMeanRanks_ = (DoubleVector)groupMeanRanks_.Clone();

      if (groupSizes_ != null) {
        test.groupSizes_ = new int[groupSizes_.Length];
        Array.Copy(groupSizes_, test.groupSizes_, groupSizes_.Length);
      }

      test.n_ = n_;

      if (groupNames_ != null) {
        test.groupNames_ = new object[groupNames_.Length];
        Array.Copy(groupNames_, test.groupNames_, groupNames_.Length);
      }

      test.correct_for_ties_ = correct_for_ties_;

      return test;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    /// 
    public override string ToString() {
      return this.Table.ToString();
    }

    private void SetupParameters(DoubleVector[] data, bool correct_for_ties) {
      correct_for_ties_ = correct_for_ties;
      // At least two groups are required, because the between-groups degrees of freedom is the
      // number of groups minus one.
      if (data.Length < 2) {
        throw new InvalidArgumentException("All observations are in the same group.");
      }

      groupSizes_ = new int[data.Length];
      n_ = 0;
      for (int i = 0; i < data.Length; i++) {
        // NaN entries are treated as missing. A group's size counts only its non-NaN values, and a
        // group that is all NaN is rejected as empty.
        groupSizes_[i] = StatsFunctions.NaNCount(data[i]);
        if (groupSizes_[i] == 0)
        {
          throw new InvalidArgumentException("All groups must contain data.");
        }
        // n_ must be complete before CorrectForTies runs, because that method sizes its pooled
        // vector from n_.
        n_ += groupSizes_[i];
      }

      // This call also fills ranks_, so it must come before the mean-rank loop below. The
      // correction factor is always computed, but it is applied only when tie correction is
      // requested.
      double tieCorrectionFactor = CorrectForTies(data);

      groupMeanRanks_ = new DoubleVector(ranks_.Length);
      grandMeanRank_ = 0;
      for (int i = 0; i < ranks_.Length; i++) {
        // The group mean skips NaN ranks, which sit at the positions where the input data was
        // missing.
        groupMeanRanks_[i] = NMathFunctions.NaNMean(ranks_[i]);
        for (int j = 0; j < ranks_[i].Length; j++) {
          if (!Double.IsNaN(ranks_[i][j])) {
            grandMeanRank_ += ranks_[i][j];
          }
        }
      }
      // With average ranks, the grand mean is always (n + 1) / 2. For n = 4 the ranks sum to 10,
      // and 10 / 4 = 2.5.
      grandMeanRank_ /= n_;

      // Both sum-of-squares steps read groupMeanRanks_ and grandMeanRank_, so they must follow the
      // loop above.
      CalculateBetweenGroupsStatistics();

      CalculateWithinGroupsStatistics(ranks_);

      table_[table_.IndexOfKey(KruskalWallisTable.BetweenGroupsRowKey),
        table_.IndexOfColumn(KruskalWallisTable.DegressOfFreedomColName)] = 
          ranks_.Length - 1;
      // Within-groups degrees of freedom is n minus the number of groups. It is zero when every
      // group holds a single observation.
      table_[table_.IndexOfKey(KruskalWallisTable.WithinGroupsRowKey),
        table_.IndexOfColumn(KruskalWallisTable.DegressOfFreedomColName)] = 
          n_ - ranks_.Length;

      // The mean squares read back the sums of squares just stored, so the two Calculate calls
      // must come first.
      table_[table_.IndexOfKey(KruskalWallisTable.BetweenGroupsRowKey),
        table_.IndexOfColumn(KruskalWallisTable.MeanSquareColName)] =
          table_.SumOfSquaresBetween / table_.DegreesOfFreedomBetween;
      table_[table_.IndexOfKey(KruskalWallisTable.WithinGroupsRowKey),
        table_.IndexOfColumn(KruskalWallisTable.MeanSquareColName)] =
          table_.SumOfSquaresWithin / table_.DegreesOfFreedomWithin;

      // Total
      table_[table_.IndexOfKey(KruskalWallisTable.TotalRowKey),
        table_.IndexOfColumn(KruskalWallisTable.DegressOfFreedomColName)] =
          table_.DegreesOfFreedomBetween + table_.DegreesOfFreedomWithin;
      // The total row is derived from the between and within rows, not computed from the ranks
      // directly.
      table_[table_.IndexOfKey(KruskalWallisTable.TotalRowKey),
        table_.IndexOfColumn(KruskalWallisTable.SumOfSquaresColName)] =
          table_.SumOfSquaresBetween + table_.SumOfSquaresWithin;
      table_[table_.IndexOfKey(KruskalWallisTable.TotalRowKey),
        table_.IndexOfColumn(KruskalWallisTable.MeanSquareColName)] =
          table_.SumOfSquaresTotal / table_.DegreesOfFreedomTotal;

      double chi_sq = 0.0;
      for (int i = 0; i < groupMeanRanks_.Length; i++) {
        chi_sq += groupMeanRanks_[i] * groupMeanRanks_[i] * groupSizes_[i];
      }
      // This is H = 12 / (n(n+1)) · Σ nᵢR̄ᵢ² − 3(n+1). Example: groups with ranks {1,2} and {3,4}
      // give means 1.5 and 3.5. The sum is 2·2.25 + 2·12.25 = 29, so H = 12·29/20 − 15 = 2.4.
      chi_sq = (12.0 * chi_sq) / (n_ * (n_ + 1.0)) - 3 * (n_ + 1.0);

      if (correct_for_ties_) {
        // Dividing by the factor makes the statistic larger when ties exist. With no ties the
        // factor is 1 and the statistic is unchanged.
        chi_sq /= tieCorrectionFactor;
      }

      table_[table_.IndexOfKey(KruskalWallisTable.BetweenGroupsRowKey),
        table_.IndexOfColumn(KruskalWallisTable.StatisticColName)] = chi_sq;

      ChiSquareDistribution chisq = new ChiSquareDistribution(
      (double)table_.DegreesOfFreedomBetween);
      // The p-value is the upper tail of the chi-square distribution, with the number of groups
      // minus one as degrees of freedom.
      table_[table_.IndexOfKey(KruskalWallisTable.BetweenGroupsRowKey),
        table_.IndexOfColumn(KruskalWallisTable.PvalueColName)] = 1.0 - chisq.CDF(chi_sq);
    }

    private DoubleVector[] ConvertDataFrame(DataFrame data, int groupCol, int dataCol) {
      Factor groups = data.GetFactor(groupCol);
      Subset[] subsets = Subset.GetGroupings(groups);
      // The result has one entry per factor level, indexed by level position, and the subsets are
      // taken in the same order.
      DoubleVector[] result = new DoubleVector[groups.NumberOfLevels];
      for (int i = 0; i < groups.NumberOfLevels; i++) {
        result[i] = data[dataCol, subsets[i]].ToDoubleVector();
      }
      return result;
    }
    private DoubleVector[] ConvertMatrix(DoubleMatrix m) {
      DoubleVector[] result = new DoubleVector[m.Cols];
      for (int i = 0; i < m.Cols; ++i) {
        result[i] = m.Col(i);
      }
      return result;
    }

    private void SetupNameArray(int numGroups) {
      // A string[] is stored in the object[] field. The default names are strings, while names
      // taken from a data frame are the factor's level objects.
      groupNames_ = new string[numGroups];
      for (int i = 0; i < numGroups; i++) {
        groupNames_[i] = "Group_" + i;
      }
    }

    private void SetupNameArray(DataFrame data, int groupCol) {
      Factor groups = data.GetFactor(groupCol);
      groupNames_ = new object[groups.Levels.Length];
      Array.Copy(groups.Levels, groupNames_, groups.Levels.Length);
    }

    private void CalculateBetweenGroupsStatistics() {
      double tempSumOfSquares = 0.0;
      for (int i = 0; i < groupMeanRanks_.Length; i++) {
        // For each group, this computes the group size times the squared distance of its mean rank
        // from the grand mean rank.
        double diff = groupMeanRanks_[i] - grandMeanRank_;
        double diffsq = diff * diff;
        tempSumOfSquares += (groupSizes_[i]) * diffsq;
      }
      table_[table_.IndexOfKey(KruskalWallisTable.BetweenGroupsRowKey),
        table_.IndexOfColumn(KruskalWallisTable.SumOfSquaresColName)] = tempSumOfSquares;
    }

    private void CalculateWithinGroupsStatistics(DoubleVector[] ranks) {
      double tempSumOfSquares = 0.0;
      for (int i = 0; i < ranks.Length; i++) {
        double sumOfSquaredDeviations = 0.0;
        for (int j = 0; j < ranks[i].Length; j++) {
          if (!Double.IsNaN(ranks[i][j])) {
            // Each rank is compared with its own group's mean, and NaN placeholders are skipped so
            // that missing data adds nothing.
            double diff = ranks[i][j] - groupMeanRanks_[i];
            sumOfSquaredDeviations += diff * diff;
          }
        }
        tempSumOfSquares += sumOfSquaredDeviations;
      }
      table_[table_.IndexOfKey(KruskalWallisTable.WithinGroupsRowKey),
        table_.IndexOfColumn(KruskalWallisTable.SumOfSquaresColName)] = tempSumOfSquares;
    }

    private double CorrectForTies(DoubleVector[] data) {
      // construct one big fat vector for ranking
      DoubleVector grandList = new DoubleVector(n_);
      // The pooled vector holds only non-NaN values, in group order and then element order. The
      // split-back loop below walks in the same order, so each rank returns to its source
      // position.
      int k = 0;
      foreach (DoubleVector v in data) {
        for (int i = 0; i < v.Length; i++) {
          if (!double.IsNaN(v[i])) {
            grandList[k++] = v[i];
          }
        }
      }

      // The ranks are 1-based integers where tied values share one rank. The tie handling below
      // assumes that shared rank is the lowest position in the tied block.
      int[] rank = StatsFunctions.Ranks(grandList);

      // determine how many ties we have
      int[] nties = new int[rank.Length];
      for (int i = 0; i < rank.Length; i++) {
        // nties[r-1] ends up as the number of values that received rank r. For 5, 7, 7, 9 the
        // ranks are 1, 2, 2, 4, so nties[1] is 2.
        nties[rank[i]-1]++;
      }

      double correctionFactor = 0.0;
      for (int i = 0; i < nties.Length; i++) {
        correctionFactor += Math.Pow(nties[i], 3) - nties[i];
      }
      // The factor is 1 − Σ(t³ − t) / (n³ − n). For 5, 7, 7, 9: Σ = 8 − 2 = 6 and n³ − n = 60, so
      // the factor is 1 − 0.1 = 0.9.
      correctionFactor = 1 - (correctionFactor / (Math.Pow(n_, 3) - n_));

      // update ranks to reflect avg number for ties
      DoubleVector fixedRanks = new DoubleVector(rank.Length);
      for (int i = 0; i < fixedRanks.Length; i++) {
        int ntie = nties[rank[i]-1];
        // This shifts the lowest rank of a tied block to the block's average. For a tie of two at
        // rank 2, the result is 2 + 0.5 = 2.5.
        fixedRanks[i] = rank[i] + (ntie - 1) / 2.0;
      }

      // separate ranks back out into original vectors
      ranks_ = new DoubleVector[data.Length];
      k = 0;
      for (int i = 0; i < ranks_.Length; i++) {
        // Each group's rank vector keeps the original length, with NaN wherever the data was NaN,
        // so positions match the input.
        ranks_[i] = new DoubleVector(data[i].Length, Double.NaN);
        for (int j = 0; j < data[i].Length; j++) {
          if (!Double.IsNaN(data[i][j])) {
            ranks_[i][j] = fixedRanks[k++];
          }
        }
      }

      return correctionFactor;
    }

  }
}
