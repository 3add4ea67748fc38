using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Performs a <a href="http://en.wikipedia.org/wiki/Analysis_of_variance">two-way analysis of variances</a> on an 
  /// unbalanced experimental design. Types I and II sums of squares (see below).
  /// Type III sums of squares can be calculated by using the library's support for <a href="http://en.wikipedia.org/wiki/Linear_regression">
  /// linear regression</a> with two-level categorical variables.
  /// </summary>
  /// <remarks>
  /// Two-way ANOVA is used here to understand the various ways that the response variable values, such as drug
  /// response in a clinical trial, are affected by the two factors (categorical variables).
  /// <para>
  /// Unbalanced analysis of variances is two-way ANOVA run on data where every <i>cell</i> does not have the same 
  /// number of observations.  Consider factor A as gender with levels male and female, and factor B as marital status 
  /// with levels single, married, and divorced.  Then a cell would represent, say, male, married and the cell would contain 
  /// all the observations where gender was male and marital status was married. In a balanced design all the cells would 
  /// have the same number of observations.  In an unbalanced design not all cells would have the same number of observations.
  /// </para>
  /// <para>
  /// Type II ANOVA is for unbalanced data sets.  In particular it assume that there might be missing cells, may
  /// not have all the observations (there is, by definition, no grand sum of all the observations).  The goal
  /// of the analysis is to determine what is the affect of factors on the response variables, so it decomposes
  /// this variation.  For example, if we have factors A and B, Type II ANOVA decomposes the total variation into
  /// variation of A alone, variation of B alone, variation of the interaction of A and B, and error.  Note
  /// that the total variation cannot be decomposed, as with Type I.  This is because in an unbalanced ANOVA
  /// data set there may be missing cells, so the total is undefined.  Furthermore if there are missing cells
  /// then some of the levels of use in the ANOVA may not be present, preventing us from determining the variation.
  /// Thus:
  /// </para>
  /// <code>
  /// 
  ///   Source          DF         SS          MS           F        P
  ///   Factor A        df_A       SS_A        MS_A         F_A       P_A
  ///   Factor B        df_B       SS_B        MS_B         F_B       P_B
  ///   Factor AxB      df_AxB     SS_AxB      MS_AxB       F_AB      P_AB
  ///   Residual Error  df_E       SSE         MSE
  /// 
  /// </code>
  /// </remarks>
  public class TwoWayAnovaTypeII : TwoWayAnovaUnbalanced
  {

    #region Constructors

    /// <summary>
    /// Constructs a Type II two-way analysis of variance from the given data.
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
    public TwoWayAnovaTypeII( DataFrame data,
                              int factorAColIndex, int factorBColIndex, int dataColIndex,
                              bool fullIncrementalSumOfSquares = true )
    {
      // Same setup as Type I; only the regression orderings used below differ.
      bool isUnbalanced = InitializeFactorsAndCellData(data, factorAColIndex, factorBColIndex, dataColIndex);
      numInteractionParams_ = numFactorAparams_ * numFactorBparams_;

      try
      {
        if( !isUnbalanced )
        {
          ComputeBalancedAnova( data, factorAColIndex, factorBColIndex, dataColIndex );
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
        throw new InvalidArgumentException(
          "Data in column \"" + data[dataColIndex].Label + "\" could not be converted to floating-point values.",
          ex );
      }
    }




    #endregion


    #region Protected/private methods

    private void ComputeIncrementalSumOfSquares( DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex)
    {
      // Factor B is placed before factor A here, so factor A's sums of squares are taken after
      // factor B has been entered.
      OrderedLinearRegression olROrderF1F2 = GetOrderedRegression(data, factorAColIndex, factorBColIndex, dataColIndex, ParameterOrder.FactorB_FactorA);

      DoubleVector varSumsOfSquares = ComputeFactorSumsOfSquares(olROrderF1F2.Regression.RegressionMatrix,
                                                                 olROrderF1F2.ParamSlices.ParamOrder, olROrderF1F2.ParamSlices);
      Slice sliceF1order = olROrderF1F2.ParamSlices.FactorAregressionSlice;

      // Does the ANOVA partition for factor 1, base level for factor 2
      var partitionF1 = Tuple.Create(factorA_, varSumsOfSquares[sliceF1order]);

      factorAparams_ = MakeFactorParameters(olROrderF1F2.Regression, varSumsOfSquares,
                                            olROrderF1F2.ParamSlices.FactorAstartCol, factorA_);

      // Get the parameter slices for the ParameterOrder.FactorA_FactorB ordering.
      ParameterSlices parSolF2F1OrdTmp = GetParameterSlices(ParameterOrder.FactorA_FactorB);

      // The same matrix is read with the A then B slices so that factor B is measured after factor
      // A; using both orders is what makes each factor adjusted for the other.
      varSumsOfSquares = ComputeFactorSumsOfSquares(olROrderF1F2.Regression.RegressionMatrix,
                                                    parSolF2F1OrdTmp.ParamOrder,
                                                    olROrderF1F2.ParamSlices);
      Slice F2SliceTmp = parSolF2F1OrdTmp.FactorBregressionSlice;

      // Does the ANOVA partition for factor B, base level for factor A
      var partitionF2 = Tuple.Create(factorB_, varSumsOfSquares[F2SliceTmp]);

      factorBparams_ = MakeFactorParameters(olROrderF1F2.Regression, varSumsOfSquares,
                                            olROrderF1F2.ParamSlices.FactorBstartCol, factorB_);

      // The interaction is entered after both main effects, so its sums of squares are adjusted
      // for A and B.
      OrderedLinearRegression olRIntr12F2F1Ord = GetOrderedRegression(data, factorAColIndex, factorBColIndex,
                                                                          dataColIndex, ParameterOrder.FactorA_FactorB_Interaction);

      ParameterSlices olRIntr12F2F1OrdPar = olRIntr12F2F1Ord.ParamSlices;
      varSumsOfSquares = ComputeFactorSumsOfSquares(olRIntr12F2F1Ord.Regression.RegressionMatrix,
                                                    olRIntr12F2F1OrdPar.ParamOrder, olRIntr12F2F1Ord.ParamSlices);


      // Finally get the interaction terms
      DoubleVector varSumsOfSquaresInter12 = varSumsOfSquares[olRIntr12F2F1OrdPar.InteractionRegressionSlice];
      interactionParams_ = MakeInteractionParameters(olRIntr12F2F1Ord.Regression, varSumsOfSquares,
                                                    olRIntr12F2F1Ord.ParamSlices.InteractionStartCol);

      LinearRegressionAnova lrAnova = new LinearRegressionAnova( olRIntr12F2F1Ord.Regression );

      anovaTable_ = new TwoWayAnovaUnbalancedTable( partitionF1, partitionF2,
                                                   varSumsOfSquaresInter12,
                                                   ParameterOrder.FactorA_FactorB_Interaction,
                                                   lrAnova );

      // The intercept and grand mean come from the regression with the interaction, matching the
      // table's residual row.
      interceptParameter_ = new AnovaRegressionParameter(olRIntr12F2F1Ord.Regression, 0, varSumsOfSquares[0]);
      grandMean_ = olRIntr12F2F1Ord.Regression.Parameters[0];
    }

    private void ComputeCriteriaSumSquares( DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex)
    {
      OrderedLinearRegression olrF2F1 = GetOrderedRegression( data, factorAColIndex, factorBColIndex, dataColIndex, ParameterOrder.FactorB_FactorA );

      // for many reasons I think it's better to pass the observed data mean than have the computation do it.
      double mean = NMathFunctions.Mean( observations_ );
      double factorAsumOfSquares = IncrementalSumOfSquares( olrF2F1.Regression, numFactorAparams_, observations_, mean );

      factorAparams_ = MakeFactorParameters(olrF2F1.Regression, null, olrF2F1.ParamSlices.FactorAstartCol, factorA_);

      // the sum of squares of the matrix is different, don't modify the original olrF2F1
      DoubleMatrix regressionMatrix = new DoubleMatrix(olrF2F1.Regression.RegressionMatrix.Rows,
                                                       olrF2F1.Regression.RegressionMatrix.Cols);
      ReorderRegressionMatrix(olrF2F1.Regression.RegressionMatrix, ParameterOrder.FactorA_FactorB, olrF2F1.ParamSlices,
                              regressionMatrix);
      double factorBsumOfSquares = IncrementalSumOfSquares(regressionMatrix, numFactorBparams_, observations_, 
                                                                    mean, factorB_, out factorBparams_);

      // Of course, the regression matrix with interactions will have the cols permuted from what
      // was passed in.  However if we get the early parameters first then this won't matter;
      // all the interactions will be to the right.

      olrF2F1 = GetOrderedRegression( data, factorAColIndex, factorBColIndex, dataColIndex, ParameterOrder.FactorA_FactorB_Interaction );
      // The interaction is taken from a fresh regression ordered A, B, interaction, so it is a
      // gain over both main effects.
      double interaction12SumOfSquares = IncrementalSumOfSquares( 
        olrF2F1.Regression, numInteractionParams_, observations_, mean );

      interactionParams_ = MakeInteractionParameters(olrF2F1.Regression, null, olrF2F1.ParamSlices.InteractionStartCol);

      LinearRegressionAnova lrAnova = new LinearRegressionAnova(olrF2F1.Regression);
      var partitionF1 = Tuple.Create(factorA_, factorAsumOfSquares);
      var partitionF2 = Tuple.Create(factorB_, factorBsumOfSquares);

      anovaTable_ = new TwoWayAnovaUnbalancedTable(partitionF1, partitionF2, interaction12SumOfSquares,
                                                   ParameterOrder.FactorA_FactorB_Interaction, lrAnova );

      // Per-parameter sums of squares are not computed on this path, so the intercept gets NaN.
      interceptParameter_ = new AnovaRegressionParameter(olrF2F1.Regression, 0, double.NaN);
      grandMean_ = olrF2F1.Regression.Parameters[0];
    }
    #endregion
  }
}
