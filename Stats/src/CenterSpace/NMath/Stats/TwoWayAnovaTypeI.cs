using System;
using System.Linq;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Performs a <a href="http://en.wikipedia.org/wiki/Analysis_of_variance">two-way analysis of variances</a> on an 
  /// unbalanced experimental design. Types I and II sums of squares (see below).
  /// Type III sums of squares can be calcualted by using the library's support for <a href="http://en.wikipedia.org/wiki/Linear_regression">
  /// linear regression</a> with two-level categorical variables.
  /// </summary>
  /// <remarks>
  /// Two-way ANOVA is used here to undrestand the various ways that the response variable values, such as drug
  /// response in a clinical trial, are affected by the two factors (categorical variables).
  /// <para>
  /// Unbalanced analysis of variances is two-way ANOVA run on data where every <i>cell</i> does not have the same 
  /// number of observations.  Consider factor A as gender with levels male and female, and factor B as marital status 
  /// with levels single, married, and divorced.  Then a cell would represent, say, male, married and the cell would contain 
  /// all the observations where gender was male and marital status was married. In a balanced design all the cells would 
  /// have the same number of observations.  In an unbalanced design not all cells would have the same number of observations.
  /// </para>
  /// <para>
  /// Type I sums of squares analysis assumes all the data is available.  In particular, it assumes there are no missing
  /// cells and the sum of the squares of the observations is available.  Thus in following example ANOVA table:
  /// </para>
  /// <code>
  /// 
  ///   Source          DF             SS            MS             F        P
  ///   Factor          df_F       SS_F deltaB        MS_F         F_0     P_0
  ///   Variation(Factor)
  ///   Factor          df_E       SS_E deltaA         MS_E         F_0     P_0
  ///   Variation(Interaction)
  ///   Factor          df_AxB     SS_AxB             MS_AxB
  ///   Variation(Interaction)
  ///   Residual Error  df_E       SSE                MSE
  ///   Total           df_Total   SS_Total
  ///   (Corrected)
  ///   
  /// </code>
  /// <para>
  /// the <c>deltaB</c> and <c>deltaA</c> will be the same value.  It doesn't matter in which order the factors are used to 
  /// determine how to decompose the observations sum of squares into the factor A and factor B degrees of freedom.  In
  /// unbalanced ANOVA not all the observations are available, there are missing cells, and the total sum of squares is
  /// only a portion of the total.  Thus if factor A is used first to decompose sum of squares we will obtain a different
  /// result than if we use factor B first.  Type II analysis resolves this problem by giving a performing ANOVA that
  /// gives a decomposition that is independent of the factor order.  See <see cref="TwoWayAnovaTypeII"/>.
  /// </para>
  /// </remarks>
  public class TwoWayAnovaTypeI : TwoWayAnovaUnbalanced
  {

    #region Constructors

    /// <summary>
    /// Constructs a Type I two-way analysis of variance from the given data.
    /// </summary>
    /// <param name="data">Data frame holding the data.</param>
    /// <param name="factorAColIndex">Column in the <paramref name="data"/> DataFrame for factor A.</param>
    /// <param name="factorBColIndex">Column in the <paramref name="data"/> DataFrame for factor B.</param>
    /// <param name="dataColIndex">Column in the <paramref name="data"/> DataFrame for the dependent variable (response variable).</param>
    /// <param name="fullIncrementalSumOfSquares">If true, the sums of squares are computed from successive
    /// regressions, giving a sum of squares for every regression parameter. Otherwise only the incremental
    /// sums of squares of the factors and the interaction are computed.</param>
    /// <exception cref="InvalidArgumentException">If any of the dependent variable values are <c>NaN</c>
    /// then an exception will be thrown.</exception>
    /// <exception cref="InvalidArgumentException">If the dependent variable values that aren't <c>NaN</c> cannot
    /// be converted to floating point values then an exception will be thrown.</exception>
    /// <exception cref="NMathException">A significant error in the computation has been found.</exception>
    /// <remarks>
    /// If <paramref name="fullIncrementalSumOfSquares"/> is true then the results are expected to be the same as 
    /// found in textbooks and statistics packages such as R, that is, the associated <i>p-values</i> with factors
    /// A and B will be the same.
    /// </remarks>
    public TwoWayAnovaTypeI( DataFrame data,
                             int factorAColIndex, int factorBColIndex, int dataColIndex,
                             bool fullIncrementalSumOfSquares = true )
    {
      // The interaction count comes after initialization because the per-factor parameter counts
      // are set there.
      bool isUnbalanced = InitializeFactorsAndCellData(data, factorAColIndex, factorBColIndex, dataColIndex);
      numInteractionParams_ = numFactorAparams_ * numFactorBparams_;

      try
      {
        // Balanced data takes a separate path; the choice of sums of squares only applies when the
        // design is unbalanced.
        if( !isUnbalanced )
        {
          ComputeBalancedAnova(data, factorAColIndex, factorBColIndex, dataColIndex);
        }
        else if( fullIncrementalSumOfSquares )
        {
          ComputeIncrementalSumOfSquares( data, factorAColIndex, factorBColIndex, dataColIndex );
        }
        else
        {
          ComputeCriteriaSumSquares( data, factorAColIndex, factorBColIndex, dataColIndex );
        }
      }
      catch( InvalidArgumentException ex )
      {
        throw new InvalidArgumentException( "Data in column \"" + data[dataColIndex].Label + "\" could not be converted to floating-point values.",
          ex );
      }
    }

    #endregion


    #region Protected/private methods

    private void ComputeIncrementalSumOfSquares( DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex)
    {
      OrderedLinearRegression olROrderF2F1 = GetOrderedRegression(data, factorAColIndex, factorBColIndex, dataColIndex, ParameterOrder.FactorA);
      ParameterSlices olROrderF2F1ParGol = olROrderF2F1.ParamSlices;

      // This sequential pass on the factor-A-only regression gives factor A's sums of squares
      // before factor B is entered.
      DoubleVector varSumsOfSquares = ComputeFactorSumsOfSquares(olROrderF2F1.Regression.RegressionMatrix,
                                                   olROrderF2F1ParGol.ParamOrder, olROrderF2F1.ParamSlices);

      // Does the ANOVA partition for factor A, base level for factor B
      var partitionVarF1 = Tuple.Create(factorA_, varSumsOfSquares[olROrderF2F1ParGol.FactorAregressionSlice]);

      factorAparams_ = MakeFactorParameters(olROrderF2F1.Regression, varSumsOfSquares,
                                            olROrderF2F1.ParamSlices.FactorAstartCol, factorA_);


      // Need to recreate the regression matrix with an ordering where the second factor is first
      olROrderF2F1 = GetOrderedRegression(data, factorAColIndex, factorBColIndex, dataColIndex,
                                              ParameterOrder.FactorB_FactorA);

      // Get the parameter slices for the ParameterOrder.FactorA_FactorB ordering.
      ParameterSlices olROrderF1F2ParSol = GetParameterSlices(ParameterOrder.FactorA_FactorB);

      varSumsOfSquares = ComputeFactorSumsOfSquares(olROrderF2F1.Regression.RegressionMatrix,
                                                    olROrderF1F2ParSol.ParamOrder, olROrderF2F1.ParamSlices);

      // Does the ANOVA partition for factor B, base level for factor A
      var partitionVarF2 = Tuple.Create(factorB_, varSumsOfSquares[olROrderF1F2ParSol.FactorBregressionSlice]);

      factorBparams_ = MakeFactorParameters(olROrderF2F1.Regression, varSumsOfSquares,
                                            olROrderF2F1.ParamSlices.FactorBstartCol, factorB_);


      // Now recreate the regression matrix with the interaction parameters present.
      olROrderF2F1 = GetOrderedRegression(data, factorAColIndex, factorBColIndex, dataColIndex,
                                                ParameterOrder.FactorA_FactorB_Interaction);

      // Get the parameter slices for the ParameterOrder.FactorA_FactorB_Interaction ordering.
      ParameterSlices olRInter12F2F1ParSol = GetParameterSlices(ParameterOrder.FactorA_FactorB_Interaction);

      varSumsOfSquares = ComputeFactorSumsOfSquares(olROrderF2F1.Regression.RegressionMatrix,
                                                    olRInter12F2F1ParSol.ParamOrder, olROrderF2F1.ParamSlices);

      // Finally get the interaction terms
      DoubleVector varSumsOfSquaresInter12 = varSumsOfSquares[olRInter12F2F1ParSol.InteractionRegressionSlice];
      // The full sums of squares vector is passed together with the interaction start column, so
      // the interaction parameters read their own entries from the full vector.
      interactionParams_ = MakeInteractionParameters(olROrderF2F1.Regression, varSumsOfSquares,
                                                    olROrderF2F1.ParamSlices.InteractionStartCol);

      // The residual and total rows of the table come from the full regression that includes the
      // interaction.
      LinearRegressionAnova lrAnova = new LinearRegressionAnova( olROrderF2F1.Regression );

      anovaTable_ = new TwoWayAnovaUnbalancedTable( partitionVarF1, partitionVarF2,
                                                    varSumsOfSquaresInter12,
                                                    ParameterOrder.FactorA_FactorB_Interaction,
                                                    lrAnova );

      // Parameter 0 of the full model is used as the grand mean, and index 0 of the same sums of
      // squares vector is used for the intercept parameter.
      grandMean_ = olROrderF2F1.Regression.Parameters[0];
      interceptParameter_ = new AnovaRegressionParameter( olROrderF2F1.Regression, 0, varSumsOfSquares[0] );
    }

    private void ComputeCriteriaSumSquares( DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex)
    {
      OrderedLinearRegression lrF2F1 = GetOrderedRegression( data, factorAColIndex, factorBColIndex, dataColIndex, ParameterOrder.FactorA );

      double meanObs = NMathFunctions.Mean( observations_ );
      // This pass works out one total per term rather than one per parameter, so the parameter
      // objects are given null and take NaN sums of squares.
      double factorASumOfSqurs = IncrementalSumOfSquares( lrF2F1.Regression, numFactorAparams_, observations_, meanObs );

      factorAparams_ = MakeFactorParameters(lrF2F1.Regression, null, lrF2F1.ParamSlices.FactorAstartCol, factorA_);

      lrF2F1 = GetOrderedRegression( data, factorAColIndex, factorBColIndex, dataColIndex, ParameterOrder.FactorA_FactorB );
      // This overload also builds factor B's parameter objects through the out argument.
      double factorBsumSqrs = IncrementalSumOfSquares(lrF2F1.Regression.RegressionMatrix, numFactorBparams_, observations_,
                                                                    meanObs, factorB_,
                                                                    out factorBparams_);

      // The regression matrix with interactions will have the cols permuted from what
      // was passed in.  However if we get the early parameters first then this won't matter;
      // all the interactions will be to the right.

      lrF2F1 = GetOrderedRegression( data, factorAColIndex, factorBColIndex, dataColIndex, ParameterOrder.FactorA_FactorB_Interaction );
      // The interaction block is entered last, after both factors, in the same order as the
      // table's FactorA_FactorB_Interaction layout.
      double interaction12SumOfSquares = IncrementalSumOfSquares( lrF2F1.Regression,
                                                  numInteractionParams_, observations_, meanObs );

      interactionParams_ = MakeInteractionParameters(lrF2F1.Regression, null, lrF2F1.ParamSlices.InteractionStartCol);
      LinearRegressionAnova lra = new LinearRegressionAnova( lrF2F1.Regression );
      var partitionF1 = Tuple.Create(factorA_, factorASumOfSqurs);
      var partitionF2 = Tuple.Create(factorB_, factorBsumSqrs);
      anovaTable_ = new TwoWayAnovaUnbalancedTable(partitionF1, partitionF2, interaction12SumOfSquares,
                                                   ParameterOrder.FactorA_FactorB_Interaction, lra );

      // No intercept sum of squares is computed on this path, so it is marked NaN.
      interceptParameter_ = new AnovaRegressionParameter( lrF2F1.Regression, 0, double.NaN);
      grandMean_ = lrF2F1.Regression.Parameters[0];
    }

    #endregion
  }
}
