using System;
using System.Collections.Generic;
using System.Text;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// The goodness of fit analysis for <see cref="LogisticRegression{TParameterCalc}"/> 
  /// problems.
  /// </summary>
  /// <typeparam name="ParameterCalc">Parameter calculation type.</typeparam>
  [Serializable]
  public class
  LogisticRegressionFitAnalysis<ParameterCalc> : ICloneable
    where ParameterCalc : ILogisticRegressionCalc, new()
  {
    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="LogisticRegressionFitAnalysis{TParameterCalc}"/> class.
    /// </summary>
    /// <param name="logisticRegression">A LogisticRegression object.</param>
    public LogisticRegressionFitAnalysis(
      LogisticRegression<ParameterCalc> logisticRegression)
    {
      logisticRegression_ = logisticRegression;
    }
    #endregion

    #region properties

    /// <summary>
    /// Gets the value of the G statistic.
    /// </summary>
    /// <value>The value of the G statistic.</value>
    public double GStatistic
    {
      get
      {
        // G, its p-value and the log-likelihood are computed once on first read and cached through
        // the NaN sentinel, so later changes to the regression object are not reflected.
        if (double.IsNaN(gStatistic_))
        {
          int n0 = 0;
          int n1 = 0;
          // Any nonzero observation counts as a positive outcome here, while the Pearson and
          // grouped tests sum the raw observation values, so the two agree only for 0/1 data.
          int n = logisticRegression_.Observations.Length;
          for (int i=0; i < n; i++)
          {
            DoubleVector observations = logisticRegression_.Observations;
            if (observations[i] != 0)
              n1++;
            else
              n0++;
          }
          double logLLNull = 0.0;
          if (logisticRegression_.HasInterceptParameter)
          {
            // This is the log-likelihood of an intercept-only fit, where every case gets
            // probability n1/n; for example n1 = 3, n0 = 1, n = 4 gives 3ln3 + 0 - 4ln4, about
            // -2.25. If n1 or n0 is zero, 0*ln0 gives NaN and G becomes NaN.
            logLLNull = n1*Math.Log(n1) +
              n0*Math.Log(n0) -
              n*Math.Log(n);
          }
          else
            logLLNull = n*Math.Log(0.5);

          // G is twice the gain in log-likelihood of the fitted model over the null model.
          gStatistic_ = 2.0*(LogLikelihood - logLLNull);
        }
        return gStatistic_;
      }
    }

    /// <summary>
    /// Gets the p-value associated with the G statistic.
    /// </summary>
    /// <value>The p-value associated with the G statistic.</value>
    public double GStatisticPValue
    {
      get
      {
        if (double.IsNaN(gStatisticPvalue_))
        {
          ChiSquareDistribution chiSquare =
            new ChiSquareDistribution(
              (double)logisticRegression_.NumberOfPredictors);
          double gStat = GStatistic;
          // An upper-tail probability: large G gives a small p-value.
          gStatisticPvalue_ = 1.0 - chiSquare.CDF(gStat);
        }
        return gStatisticPvalue_;
      }
    }

    /// <summary>
    /// Gets the log-likelihood at the predicted parameters.
    /// </summary>
    /// <value>The log-likelihood at the predicted parameters.</value>
    public double LogLikelihood
    {
      get
      {
        if (double.IsNaN(logLikelihood_))
        {
          ParameterCalc paramCalc = logisticRegression_.ParameterCalculator;
          DoubleMatrix X = logisticRegression_.RegressionMatrix;
          DoubleVector beta = logisticRegression_.Parameters;
          DoubleVector y = logisticRegression_.Observations;
          logLikelihood_ =
            LogisticRegression<ParameterCalc>.LogLikelihood(X, beta, y);
        }
        return logLikelihood_;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns the Pearson chi square goodness of fit test statistic.
    /// </summary>
    public PearsonChiSqrStatistic PearsonStatistic()
    {
      // Predictor rows whose entries all agree within a relative difference of 1e-6 are treated as
      // one covariate pattern.
      return PearsonStatistic(new RelativeToleranceComparer(1.0e-6));
    }

    /// <summary>
    /// Returns the Pearson chi square goodness of fit test statistic.
    /// </summary>
    /// <param name="covariatesEqualityComparer">
    /// Double vector equality comparer used to determine whether two covariate
    /// vectors are the same covariate pattern.
    /// </param>
    public PearsonChiSqrStatistic PearsonStatistic(
      IEqualityComparer<DoubleVector> covariatesEqualityComparer)
    {
      // Determine the estimated proabilities
      DoubleVector estimatedProbabilities =
        logisticRegression_.PredictedProbabilities(
          logisticRegression_.PredictorMatrix);

      // Determine cov pattern indices
      Dictionary<int, List<int>> covPatternIndices =
        CreatePredictorToIndicesMap(covariatesEqualityComparer);

      // Create the residual array
      PearsonResidual[] residuals = new PearsonResidual[covPatternIndices.Count];

      // Each dictionary key is the first row index seen for its pattern; its predicted probability
      // stands for the whole pattern because all member rows share the same predictors.
      DoubleVector beta = logisticRegression_.Parameters;
      DoubleVector observations = logisticRegression_.Observations;
      int i = 0;
      foreach (KeyValuePair<int, List<int>> classIndices in covPatternIndices)
      {
        // Determine number of positive observations
        double nPositiveObservations = 0.0;
        foreach (int index in classIndices.Value)
          nPositiveObservations += observations[index];
        // Our estimated probability
        double estimatedProbability = estimatedProbabilities[classIndices.Key];
        // Generate the residual
        PearsonResidual res = new PearsonResidual();
        res.NumberWithCovariatePattern = classIndices.Value.Count;
        res.EstimatedProbability = estimatedProbability;
        // Truncating to int assumes 0/1 observations; fractional values would lose their
        // fractional part.
        res.NumberPositiveOutcomes = (int)nPositiveObservations;
        res.CovariatePattern =
          logisticRegression_.PredictorMatrix.Row(classIndices.Key);
        // Expected positives for this pattern, for example 5 rows at p = 0.2 give 1.0. An
        // estimated probability of exactly 0 or 1 makes the denominator zero and the residual
        // infinite or NaN.
        double n = ((double)res.NumberWithCovariatePattern)*res.EstimatedProbability;
        res.Residual =  (res.NumberPositiveOutcomes - n) /
            Math.Sqrt(n*(1.0-res.EstimatedProbability));
        residuals[i++] = res;
      }

      // Determine test statistic
      double chiSqStat = 0.0;
      for (int j=0; j < residuals.Length; j++)
      {
        double residual = residuals[j].Residual;
        chiSqStat += residual*residual;
      }
      ChiSquareDistribution chiSquareDist =
        new ChiSquareDistribution((double)(covPatternIndices.Count - logisticRegression_.NumberOfParameters));
      double pValue = 1.0 - chiSquareDist.CDF(chiSqStat);
      PearsonChiSqrStatistic statistic = new PearsonChiSqrStatistic();
      statistic.PValue = pValue;
      statistic.Residuals = residuals;
      statistic.Value = chiSqStat;
      return statistic;
    }

    /// <summary>
    /// Returns the Hosmer-Lemeshow goodness of fit test statistic with
    /// a given number of groups.
    /// </summary>
    /// <param name="g">Number of groups.</param>
    public HosmerLemeshowStatistic HLStatistic(int g = 10)
    {
      return HLStatistic(g, new RelativeToleranceComparer(1.0e-6));
    }

    /// <summary>
    /// Returns the Hosmer-Lemeshow goodness of fit test statistic with
    ///  a given number of groups and double vector comparer used to determine
    /// if two double vectors (i.e. predictor vectors) represent the same class of
    /// data.
    /// </summary>
    /// <param name="g">Number of groups.</param>
    /// <param name="covariatesEqualityComparer">Double vector equality
    /// comparer.</param>
    public HosmerLemeshowStatistic HLStatistic(int g,
      IEqualityComparer<DoubleVector> covariatesEqualityComparer)
    {
      // Tests
      DoubleVector observations = logisticRegression_.Observations;
      // The checks below require g >= 3 (the message's wording says "greater than") and at least g
      // observations.
      int nObservations = logisticRegression_.NumberOfObservations;
      // Test for valid arguments
      if (g < 3)
      {
        string msg = String.Format(
          "Number of groups, {0}, must be greater than 3.", g);
        throw new InvalidArgumentException(msg);
      }
      if (nObservations < g)
      {
        string msg = String.Format(
          "Number of groups, {0}, must be greater or equal to number of observations, {1}",
          g, nObservations);
        throw new InvalidArgumentException(msg);
      }

      // Determine the estimated proabilities
      DoubleVector estProbs =
        logisticRegression_.PredictedProbabilities(
        logisticRegression_.PredictorMatrix);

      // Determine cov pattern indices
      Dictionary<int, List<int>> indMap =
        CreatePredictorToIndicesMap(covariatesEqualityComparer);
      // Sort the indices based on the estimated probability
      // Need a Comparer<int> so we can sort by sorting function
      IComparer<int> comparer = new ProbabilityComparer(estProbs);
      // Patterns are ordered by the predicted probability of their representative row, and
      // patterns with equal probability by that row's index.
      SortedDictionary<int, List<int>> sortedCovMap =
        new SortedDictionary<int, List<int>>(indMap, comparer);
      // Now assign to groups
      List<List<int>> groups = new List<List<int>>();
      // The target group size rounds n/g to nearest, for example 105/10 gives 11.
      int groupSize = (int)((double)logisticRegression_.NumberOfObservations/
        (double)g + 0.5);
      List<int> currGroup = new List<int>();
      foreach (KeyValuePair<int, List<int>> kvp in sortedCovMap)
      {
        List<int> classIndices = kvp.Value;
        if (currGroup.Count == 0)
          currGroup.AddRange(classIndices);
        else if (currGroup.Count < groupSize)
        {
          // A whole pattern is never split. It joins the current group only if at most half of it
          // would push past the target; otherwise it starts a new group.
          if (currGroup.Count + 0.5*classIndices.Count < groupSize)
            currGroup.AddRange(classIndices);
          else
          {
            groups.Add(currGroup);
            currGroup = new List<int>();
            currGroup.AddRange(classIndices);
          }
        }
        else
        {
          groups.Add(currGroup);
          currGroup = new List<int>();
          currGroup.AddRange(classIndices);
        }
      }
      // "Left over" group
      if (currGroup.Count > 0)
      {
        // A trailing remainder of at most half the target is merged into the previous group. If no
        // earlier group exists, the index is -1 and this throws.
        if (currGroup.Count > groupSize/2)
          groups.Add(currGroup);
        else
        {
          int previousGroup = groups.Count - 1;
          groups[previousGroup].AddRange(currGroup);
        }
      }
      return ComputeHLStatistic(groups, estProbs, covariatesEqualityComparer);
    }

    /// <summary>
    /// Returns the Hosmer-Lemeshow goodness of fit test statistic.
    /// </summary>
    /// <param name="groups">Function to group data points.</param>
    public HosmerLemeshowStatistic HLStatistic(
      Func<LogisticRegression<ParameterCalc>, int[]> groups)
    {
      // The delegate returns consecutive group sizes; those sizes are applied to rows sorted by
      // increasing predicted probability.
      int[] cellSizes = groups(logisticRegression_);
      return StatisticFromGroupSizes(cellSizes);
    }

    // Internal function to calc HL Statistic
    internal HosmerLemeshowStatistic StatisticFromGroupSizes(int[] cellSizes)
    {
      // Test that we really have a collection of disjoint classes.
      int totalInClasses = 0;
      for (int i=0; i < cellSizes.Length; i++)
        totalInClasses += cellSizes[i];
      // The sizes must cover every observation exactly once. Zero-sized groups pass this check but
      // produce a 0/0 term later.
      if (totalInClasses != logisticRegression_.NumberOfObservations)
      {
        string msg = String.Format("Total in groups {0} is not equal to number of observations {1}",
          totalInClasses, logisticRegression_.NumberOfObservations);
        throw new InvalidArgumentException(msg);
      }

      // Determine the estimated proabilities
      DoubleVector estimatedProbabilities =
        logisticRegression_.PredictedProbabilities(logisticRegression_.PredictorMatrix);
      DoubleVector y = logisticRegression_.Observations;
      int nObs = logisticRegression_.NumberOfObservations;
      // Sort indices to match the estimated proabilities
      List<int> sortedIndices = new List<int>();
      for (int i=0; i < nObs; i++)
        sortedIndices.Add(i);
      // Rows with equal probability are kept in index order.
      sortedIndices.Sort(new ProbabilityComparer(estimatedProbabilities));
      List<List<int>> groupsIndices = new List<List<int>>();
      int currIndexPosition = 0;
      for (int i=0; i < cellSizes.Length; i++)
      {
        List<int> ithGroupIndices = new List<int>();
        for (int j=0; j < cellSizes[i]; j++)
          ithGroupIndices.Add(sortedIndices[currIndexPosition++]);
        groupsIndices.Add(ithGroupIndices);
      }
      // A null comparer is recorded because these groups were formed from counts rather than
      // covariate patterns.
      return ComputeHLStatistic(groupsIndices, estimatedProbabilities, null);
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Makes a copy of this LogisticRegressionFitAnalysis.
    /// </summary>
    /// <returns>A copy of this LogisticRegressionFitAnalysis</returns>
    public object Clone()
    {
      return new LogisticRegressionFitAnalysis<ParameterCalc>(
        (LogisticRegression<ParameterCalc>)logisticRegression_.Clone());
    }

    #endregion

    #region private parts
    // Private data
    LogisticRegression<ParameterCalc> logisticRegression_;
    double gStatistic_ = double.NaN;
    double gStatisticPvalue_ = double.NaN;
    double logLikelihood_ = double.NaN;

    #endregion

    #region Private methods

    // Returns the H L statistic
    private HosmerLemeshowStatistic ComputeHLStatistic(List<List<int>> groupMembers,
      DoubleVector estimatedProbabilities, IEqualityComparer<DoubleVector> comparer)
    {
      // Our observation
      DoubleVector y = logisticRegression_.Observations;
      HosmerLemeshowGroup[] groups =
        new HosmerLemeshowGroup[groupMembers.Count];
      double HLStat = 0.0;
      int i = 0;
      foreach (List<int> groupMemberList in groupMembers)
      {
        // Inner sum
        double nPositive = 0.0;
        double sumProbability = 0.0;
        foreach (int ind in groupMemberList)
        {
          sumProbability += estimatedProbabilities[ind];
          nPositive += y[ind];
        }
        double averageProbability = sumProbability/
          (double)groupMemberList.Count;
        double num = (nPositive - sumProbability)*(nPositive - sumProbability);
        // The denominator is n*pbar*(1-pbar) written with the group's summed probability; for
        // example 10 rows summing to 3.0 give 3.0*(1-0.3) = 2.1.
        double den = sumProbability*(1.0 - sumProbability/
          (double)groupMemberList.Count);
        HLStat += num/den;
        HosmerLemeshowGroup group = new HosmerLemeshowGroup();
        group.MemberIndices = groupMemberList;
        group.AverageEstimatedProbability = averageProbability;
        group.NumberPositiveOutcomes = (int)nPositive;
        groups[i++] = group;
      }
      ChiSquareDistribution chiSquareDist =
        new ChiSquareDistribution((double)(groups.Length-2));
      double pValue = 1.0 - chiSquareDist.CDF(HLStat);
      HosmerLemeshowStatistic statistic = new HosmerLemeshowStatistic();
      statistic.Value = HLStat;
      statistic.Groups = groups;
      statistic.PValue = pValue;
      statistic.CovariatesEqualityComparer = comparer;
      return statistic;
    }

    /// <summary>
    /// Maps the first row index of each covariate pattern to all row indices sharing it, in
    /// ascending order. Lookups go through CovariatePatternComparer, so an int key matches any row
    /// with equal predictors.
    /// </summary>
    private Dictionary<int, List<int>> CreatePredictorToIndicesMap(
      IEqualityComparer<DoubleVector> compFn)
    {
      // Determine cov pattern indices
      Dictionary<int, List<int>> covPatternIndices =
        new Dictionary<int, List<int>>(
          new CovariatePatternComparer(logisticRegression_.PredictorMatrix,
            compFn));
      int i = 0;
      while (i < logisticRegression_.NumberOfObservations)
      {
        List<int> res = null;
        // Because keys compare by predictor row, TryGetValue finds the earlier representative's
        // list for a later duplicate row.
        if (!covPatternIndices.TryGetValue(i, out res))
        {
          res = new List<int>();
          covPatternIndices.Add(i, res);
        }
        res.Add(i);
        ++i;
      }
      return covPatternIndices;
    }

    /// <summary>
    /// Class encapsulating the result of the Pearson chi square test.
    /// </summary>
    [Serializable]
    public class
    PearsonChiSqrStatistic : ICloneable
    {
      /// <summary>
      /// Gets the PValue for chi square statistic.
      /// </summary>
      /// <value>The PValue for chi square statistic.</value>
      public double PValue { get; internal set; }

      /// <summary>
      /// Gets the number of covariate patterns with at least one data
      /// observation.
      /// </summary>
      /// <value>The Covariate patterns.</value>
      public int NumberCovariatePatterns
      {
        get { return Residuals.Length; }
      }

      /// <summary>
      /// Gets the value of the chi square statistic.
      /// </summary>
      /// <value>The value of the chi square statistic.</value>
      public double Value { get; internal set; }

      /// <summary>
      /// Gets the Pearson residuals.
      /// </summary>
      /// <value>The residuals.</value>
      public PearsonResidual[] Residuals { get; internal set; }

      /// <summary>
      /// Returns a formatted string.
      /// </summary>
      public override string ToString()
      {
        StringBuilder builder = new StringBuilder();
        builder.Append("Pearson chi square statistic: " + Value);
        builder.Append(Environment.NewLine);
        builder.Append("Number of covariate patterns: " + Residuals.Length);
        builder.Append(Environment.NewLine);
        builder.Append("PValue: " + PValue);
        return builder.ToString();
      }

      /// <summary>
      /// Makes a copy of this PearsonChiSqrStatistic.
      /// </summary>
      /// <returns>A copy of this PearsonChiSqrStatistic.</returns>
      public object Clone()
      {
        PearsonResidual[] resid = null;
        if (Residuals != null)
        {
          resid = new PearsonResidual[Residuals.Length];
          for (int i=0; i < Residuals.Length; i++)
            resid[i] = (PearsonResidual)Residuals[i].Clone();
        }
        return new PearsonChiSqrStatistic()
          {
            Value = Value,
            Residuals = resid,
            PValue = PValue
          };
      }
    }

    /// <summary>
    /// Class encapsulating the result of the Hosmer-Lemeshow test.
    /// </summary>
    [Serializable]
    public class
    HosmerLemeshowStatistic : ICloneable
    {
      /// <summary>
      /// Gets the PValue for the H-L statistic.
      /// </summary>
      /// <value>The PValue for the H-L statistic.</value>
      public double PValue { get; internal set; }

      /// <summary>
      /// Gets the number of groups in the test.
      /// </summary>
      /// <value>The number of groups in the test.</value>
      public int NumberOfGroups
      {
        get
        {
          if (Groups != null)
            return Groups.Length;
          else
            return 0;
        }
      }

      /// <summary>
      /// Gets the value of the H-L statistic.
      /// </summary>
      /// <value>The value of the H-L statistic.</value>
      public double Value { get; internal set; }

      /// <summary>
      /// Gets the H-L groups.
      /// </summary>
      /// <value>The groups.</value>
      public HosmerLemeshowGroup[] Groups { get; internal set; }

      /// <summary>
      /// Gets the double vector equality comparer used to determine if two
      /// double vectors (i.e. predictor vectors) represent the same class of data.
      /// </summary>
      public IEqualityComparer<DoubleVector> CovariatesEqualityComparer
      {
        get; internal set;
      }

      /// <summary>
      /// Returns a formatted string.
      /// </summary>
      public override string ToString()
      {
        StringBuilder builder = new StringBuilder();
        builder.Append("Hosmer Lemeshow statistic: " + Value);
        builder.Append(Environment.NewLine);
        builder.Append("Number of groups: " + NumberOfGroups);
        builder.Append(Environment.NewLine);
        builder.Append("PValue: " + PValue);
        return builder.ToString();
      }

      /// <summary>
      /// Makes a copy of this Hosmer Lemeshow statistic.
      /// </summary>
      /// <returns>A copy of this Hosmer Lemeshow statistic.</returns>
      public object Clone()
      {
        HosmerLemeshowGroup[] groups = null;
        if (Groups != null)
        {
          groups = new HosmerLemeshowGroup[Groups.Length];
          for (int i=0; i < Groups.Length; i++)
            groups[i] = (HosmerLemeshowGroup)Groups[i].Clone();
        }
        return new HosmerLemeshowStatistic()
          {
            Value = Value,
            Groups = groups,
            PValue = PValue
          };
      }
    }

    /// <summary>
    /// Class encapsulating a group from the Hosmer-Lemeshow test.
    /// </summary>
    [Serializable]
    public class
    HosmerLemeshowGroup : ICloneable
    {
      /// <summary>
      /// Gets the average estimated probability of data points in a group.
      /// </summary>
      /// <value>The average estimated probability for this group.</value>
      public double AverageEstimatedProbability { get; internal set; }

      /// <summary>
      /// Gets the number of positive outcomes for this group.
      /// </summary>
      /// <value>The number of positive outcomes.</value>
      public int NumberPositiveOutcomes { get; internal set; }

      /// <summary>
      /// Gets the member indices.
      /// </summary>
      /// <value>The member indices.</value>
      public IList<int> MemberIndices { get; internal set; }

      /// <summary>
      /// Gets the size of this group.
      /// </summary>
      /// <value>The size of this group.</value>
      public int GroupSize
      {
        get
        {
          if (MemberIndices != null)
            return MemberIndices.Count;
          else
            return 0;
        }
      }

      /// <summary>
      /// Gets the predicted number of positive outcomes for this group based
      /// upon the number of observations in the group and the average estimated
      /// probability.
      /// </summary>
      /// <value>The predicted number of positive outcomes.</value>
      public double PredictedNumberOfPositiveOutcomes
      {
        get
        {
          return GroupSize*AverageEstimatedProbability;
        }
      }

      /// <summary>
      /// Returns a formatted string.
      /// </summary>
      public override string ToString()
      {
        StringBuilder builder = new StringBuilder();
        builder.Append("Group size: " + GroupSize);
        builder.Append(Environment.NewLine);
        builder.Append("Average estimated probability: " +
          AverageEstimatedProbability);
        builder.Append(Environment.NewLine);
        builder.Append("Number of positive outcomes: " +
          NumberPositiveOutcomes);
        builder.Append(Environment.NewLine);
        builder.Append(
          "Predicted number of positive outcomes: " +
          PredictedNumberOfPositiveOutcomes);
        return builder.ToString();
      }

      /// <summary>
      /// Makes a copy of this group  from the Hosmer-Lemeshow test.
      /// </summary>
      /// <returns>A copy of this group from the
      /// Hosmer-Lemeshow test.</returns>
      public object Clone()
      {
        List<int> memberIndices = null;
        if (MemberIndices != null)
        {
          memberIndices = new List<int>(MemberIndices);
        }
        return new HosmerLemeshowGroup()
          {
            AverageEstimatedProbability = AverageEstimatedProbability,
            NumberPositiveOutcomes = NumberPositiveOutcomes,
            MemberIndices = memberIndices
          };
      }
    }

    /// <summary>
    /// Class encapsulating a Pearson residual for one covariate pattern.
    /// </summary>
    [Serializable]
    public class
    PearsonResidual : ICloneable
    {
      /// <summary>
      /// Default constructor.
      /// </summary>
      public PearsonResidual()
      {}

      /// <summary>
      /// Gets the number positive outcomes for this covariate pattern.
      /// </summary>
      /// <value>The number of positive outcomes.</value>
      public int NumberPositiveOutcomes { get; internal set; }

      /// <summary>
      /// Gets the number of data points having this covariate pattern.
      /// </summary>
      /// <value>The number of this covariate pattern.</value>
      public int NumberWithCovariatePattern { get; internal set; }

      /// <summary>
      /// Gets the estimated probability of a positive outcome for this
      /// covariate pattern.
      /// </summary>
      /// <value>The estimated probability.</value>
      public double EstimatedProbability { get; internal set; }

      /// <summary>
      /// Gets the residual for this group.
      /// <para>
      /// The residual of this group
      /// is (r_k - n_k*p_k)/sqrt(n_k*p_k*(1 - p_k)), where n_k is the number of data points in group k,
      /// p_k is the estimated probability of a positive outcome for group k
      /// and r_k is the number of positive outcomes observed in the group.
      /// </para>
      /// </summary>
      /// <value>The residual.</value>
      public double Residual { get; internal set; }

      /// <summary>
      /// Gets the covariate pattern represented in this residual.
      /// </summary>
      /// <value>The covariate pattern.</value>
      /// <remarks>
      /// The covariate pattern is the vector of predictor values shared by the
      /// data points of this group.
      /// </remarks>
      public DoubleVector CovariatePattern { get; internal set; }

      /// <summary>
      /// Returns a formatted string.
      /// </summary>
      public override string ToString()
      {
        StringBuilder builder = new StringBuilder();
        builder.Append("Residual: " + Residual);
        builder.Append(Environment.NewLine);
        builder.Append("Covariate pattern: " + CovariatePattern);
        builder.Append("Number with covariate pattern: " +
          NumberWithCovariatePattern);
        builder.Append(Environment.NewLine);
        builder.Append("Number of positive outcomes: " +
          NumberPositiveOutcomes);
        builder.Append(Environment.NewLine);
        builder.Append("Estimated probability: " + EstimatedProbability);
        return builder.ToString();
      }

      /// <summary>
      /// Makes a copy of this PearsonResidual.
      /// </summary>
      /// <returns>
      /// A copy of this PearsonResidual.
      /// </returns>
      public object Clone()
      {
        return new PearsonResidual()
          {
            NumberPositiveOutcomes = NumberPositiveOutcomes,
            NumberWithCovariatePattern = NumberWithCovariatePattern,
            EstimatedProbability = EstimatedProbability,
            Residual = Residual,
            CovariatePattern = (DoubleVector)CovariatePattern.Clone()
          };
      }
    }
      #endregion

    #region Helper classes

    internal class RelativeToleranceComparer
      : IEqualityComparer<DoubleVector>
    {
      public RelativeToleranceComparer(double epsilon)
      {
        epsilon_ = epsilon;
      }

      #region IEqualityComparer<VectorD> Members

      /// <summary>
      /// Equality is relative to x, so Equals(x, y) can differ from Equals(y, x). A zero entry in x
      /// divides by zero, and 0/0 gives NaN, which is not greater than epsilon, so that entry
      /// passes.
      /// </summary>
      public bool Equals(DoubleVector x, DoubleVector y)
      {
        if (x == null && y == null)
          return true;
        if (x == null && y != null)
          return false;
        if (x != null && y == null)
          return false;
        if (x.Length != y.Length)
          return false;
        for (int i=0; i < x.Length; i++)
          if (Math.Abs(x[i]-y[i])/Math.Abs(x[i]) > epsilon_)
            return false;
        return true;
      }

      /// <summary>
      /// Only the length is hashed, as rows equal within the tolerance may differ in every entry.
      /// </summary>
      public int GetHashCode(DoubleVector obj)
      {
        return obj.Length;
      }
      #endregion

      private double epsilon_ = 1.0e-6;
    }

    internal class ProbabilityComparer :
      IComparer<int>
    {
      public ProbabilityComparer(DoubleVector estimatedProbs)
      {
        estimatedProbs_ = estimatedProbs;
      }

      #region IComparer<int> Members

      /// <summary>
      /// Equal probabilities, and a NaN against anything, are ordered by index, so distinct indices
      /// never compare equal. A NaN probability still breaks ordering consistency.
      /// </summary>
      public int Compare(int x, int y)
      {
        double xp = estimatedProbs_[x];
        double yp = estimatedProbs_[y];
        if (xp < yp)
          return -1;
        else if (xp > yp)
          return 1;
        return x.CompareTo(y);
      }
      #endregion

      DoubleVector estimatedProbs_;
    }

    internal class CovariatePatternComparer :
      IEqualityComparer<int>
    {
      public CovariatePatternComparer(DoubleMatrix predMatrix,
        IEqualityComparer<DoubleVector> comparer)
      {
        comparer_ = comparer;
        predMatrix_ = predMatrix;
      }

      #region IEqualityComparer<int> Members

      public bool Equals(int x, int y)
      {
        return comparer_.Equals(predMatrix_.Row(x), predMatrix_.Row(y));
      }

      public int GetHashCode(int obj)
      {
        // Hashes through the vector comparer so that equal predictor rows can be looked up by
        // index.
        return comparer_.GetHashCode(predMatrix_.Row(obj));
      }
      #endregion

      IEqualityComparer<DoubleVector> comparer_;
      DoubleMatrix predMatrix_;
    }
    #endregion
  }
}
