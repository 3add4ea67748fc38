/*
 * Fits a two-way analysis of variance in which each factor's and the interaction's sums of squares
 * are measured with that term entered last in a regression model. The constructor sorts the cell
 * data. Balanced data goes to the inherited balanced computation. Unbalanced data takes one of two
 * paths: a full path that builds a per-column sum-of-squares vector, or an approximate path that
 * builds one scalar per term. Both unbalanced paths fill the inherited parameter, table, intercept
 * and grand-mean fields, using the last regression fitted (interaction last) for the table and
 * intercept.
 */
namespace CenterSpace.NMath.Stats
{
    #region Using

    using System;
    using System.Linq;
    using Core;

    #endregion Using

    public class TwoWayAnovaTypeIII : TwoWayAnovaUnbalanced
    {
        public TwoWayAnovaTypeIII(DataFrame data, int factorAColIndex,
                              int factorBColIndex, int dataColIndex,
                              bool fullIncrementalSumOfSquares = true)
        {
            numInteractionParams_ = numFactorAparams_*numFactorBparams_;
            // The returned flag is true when the cells are unbalanced, and only then does the
            // fullIncrementalSumOfSquares choice matter.
            var unbalanced = InitializeFactorsAndCellData(data, factorAColIndex,
                                                        factorBColIndex,
                                                        dataColIndex);

            // don't attempt this if table contents are strings
            try {
                if (!unbalanced)
                    ComputeBalancedAnova(data, factorAColIndex, factorBColIndex, dataColIndex);
                else
                {
                    // The full path yields a sum-of-squares vector per term and per-parameter sums
                    // of squares; the approximate path yields one scalar per term and builds
                    // parameters with no sums of squares.
                    if (fullIncrementalSumOfSquares)
                        ComputeFullIncrementalSumsOfSquares(data, factorAColIndex, factorBColIndex, dataColIndex);
                    else
                        ComputeApproximateIncrementalSumOfSquares(data, factorAColIndex, factorBColIndex, dataColIndex);
                }
            }
            catch (InvalidArgumentException e) {
                // The failure is rethrown with the data column's label, and the original exception
                // is kept as the inner exception.
                throw new InvalidArgumentException("Data in column \"" + data[dataColIndex].Label +
                                                   "\" could not be converted to floating-point values.", e);
            }
        }

        private void ComputeApproximateIncrementalSumOfSquares(DataFrame data, int factorAColIndex,
                                                                 int factorBColIndex, int dataColIndex)
        {
            // With the order B, interaction, A, factor A's columns come last, so the incremental
            // sum over the last numFactorAparams_ columns is A adjusted for B and the interaction.
            OrderedLinearRegression orderedRegression = GetOrderedRegression(data, factorAColIndex,
                                                                              factorBColIndex, dataColIndex,
                                                                              ParameterOrder.FactorB_Interaction_FactorA);

            // The same observation mean is the baseline for all three incremental sums below.
            double grandMean = NMathFunctions.Mean(observations_);

            // compute SSA and factorA parameters            
            double ssFactorA = IncrementalSumOfSquares(
                orderedRegression.Regression,
                numFactorAparams_,
                observations_,
                grandMean);

            // A null sum-of-squares argument builds the factor A parameters without per-parameter
            // sums, unlike the full path.
            factorAparams_ = MakeFactorParameters(
                orderedRegression.Regression,
                null,
                orderedRegression.ParamSlices.FactorAstartCol,
                factorA_);

            // compute SSB and factorB parameters
            DoubleMatrix B = new DoubleMatrix(
                orderedRegression.Regression.RegressionMatrix.Rows,
                orderedRegression.Regression.RegressionMatrix.Cols);

            // The columns of the fitted matrix are copied into B in the order A, interaction, B.
            // Factor B then comes last without running a new GetOrderedRegression.
            ReorderRegressionMatrix(orderedRegression.Regression.RegressionMatrix,
                                    ParameterOrder.FactorA_Interaction_FactorB,
                                    orderedRegression.ParamSlices,
                                    B);

            // This matrix overload also fills factorBparams_ through its out argument, so no
            // separate MakeFactorParameters call for B is needed.
            double ssFactorB = IncrementalSumOfSquares(
                B,
                numFactorBparams_,
                observations_,
                grandMean,
                factorB_, out factorBparams_);

            // compute SSAB and interaction parameters
            orderedRegression =
                GetOrderedRegression(data, factorAColIndex,
                                     factorBColIndex, dataColIndex,
                                     ParameterOrder.FactorA_FactorB_Interaction);

            // In the third ordering the interaction columns are last, so their incremental sum is
            // the interaction adjusted for both main effects.
            double ssInteraction = IncrementalSumOfSquares(
                orderedRegression.Regression,
                numInteractionParams_,
                observations_,
                grandMean);

            interactionParams_ = MakeInteractionParameters(
                orderedRegression.Regression,
                null,
                orderedRegression.ParamSlices.InteractionStartCol);

            // We're using the anova table from this regression.
            var regressionAnova = new LinearRegressionAnova(orderedRegression.Regression);

            // Each factor is paired with its scalar sum of squares for the table constructor.
            var factorAssTuple = new Tuple<Factor, double>(factorA_, ssFactorA);
            var factorBssTuple = new Tuple<Factor, double>(factorB_, ssFactorB);

            // The order passed here matches the third regression, whose ANOVA supplies the rest of
            // the table.
            anovaTable_ = new TwoWayAnovaUnbalancedTable(
                factorAssTuple, factorBssTuple, ssInteraction,
                TwoWayAnovaUnbalanced.ParameterOrder.FactorA_FactorB_Interaction, regressionAnova);

            // No sum of squares is computed for the intercept on this path, so NaN is stored for
            // it.
            interceptParameter_ = new AnovaRegressionParameter(orderedRegression.Regression, 0, double.NaN);
            // The grand mean is the fitted intercept (parameter 0), not the observation mean
            // computed above.
            grandMean_ = orderedRegression.Regression.Parameters[0];
        }

        /// <summary>
        /// Computes per-column sums of squares under three orderings, each putting one term last,
        /// and slices out the last term's entries. Factor B reuses the first regression's matrix
        /// under a new ordering, and only the interaction needs a second fit.
        /// </summary>
        private void ComputeFullIncrementalSumsOfSquares(DataFrame data, int factorAColIndex,
                                                                int factorBColIndex, int dataColIndex)
        {
            Tuple<Factor, DoubleVector> factorAssTuple;
            Tuple<Factor, DoubleVector> factorBssTuple;
            DoubleVector ssInteraction;
            DoubleVector ssFactors;

            // interaction last
            OrderedLinearRegression orderedRegression =
                GetOrderedRegression(data, factorAColIndex,
                                     factorBColIndex, dataColIndex,
                                     ParameterOrder.FactorB_Interaction_FactorA);

            // These slices describe the column layout of the fitted matrix. Later orderings are
            // read against this layout.
            ParameterSlices paramSlices = orderedRegression.ParamSlices;

            // In the order B, interaction, A, the factor A slice of the result holds A's sums
            // adjusted for the other terms.
            ssFactors = ComputeFactorSumsOfSquares(orderedRegression.Regression.RegressionMatrix,
                                                   ParameterOrder.FactorB_Interaction_FactorA,
                                                   orderedRegression.ParamSlices);

            // compute factorAss Tuple and factor A parameters
            factorAssTuple = new Tuple<Factor, DoubleVector>(
                factorA_, ssFactors[paramSlices.FactorAregressionSlice]);

            // The whole ssFactors vector is passed so each A parameter can take its own sum of
            // squares.
            factorAparams_ = MakeFactorParameters(
                orderedRegression.Regression,
                ssFactors,
                orderedRegression.ParamSlices.FactorAstartCol,
                factorA_);

            // factorA interaction last
            ParameterSlices paramOrder = GetParameterSlices(ParameterOrder.FactorA_Interaction_FactorB);


            // The same matrix is re-sequenced as A, interaction, B. paramOrder then gives B's
            // position in that ordering, while orderedRegression.ParamSlices gives the source
            // layout.
            ssFactors = ComputeFactorSumsOfSquares(orderedRegression.Regression.RegressionMatrix,
                                                   paramOrder.ParamOrder,
                                                   orderedRegression.ParamSlices);

            // Compute factorBss Tuple and factorB parameters 
            factorBssTuple = new Tuple<Factor, DoubleVector>(
                factorB_, ssFactors[paramOrder.FactorBregressionSlice]);

            factorBparams_ = MakeFactorParameters(
                orderedRegression.Regression,
                ssFactors,
                orderedRegression.ParamSlices.FactorBstartCol,
                factorB_);

            // factorA factorB interaction last
            orderedRegression =
                GetOrderedRegression(data, factorAColIndex,
                                     factorBColIndex, dataColIndex,
                                     ParameterOrder.FactorA_FactorB_Interaction);

            // Fresh slices for the A, B, interaction ordering locate the interaction entries in
            // the third result.
            paramOrder = GetParameterSlices(ParameterOrder.FactorA_FactorB_Interaction);

            ssFactors =
                ComputeFactorSumsOfSquares(orderedRegression.Regression.RegressionMatrix,
                                           paramOrder.ParamOrder,
                                           orderedRegression.ParamSlices);

            // These entries are the interaction sums with both main effects already in the model.
            ssInteraction = ssFactors[paramOrder.InteractionRegressionSlice];

            interactionParams_ = MakeInteractionParameters(
                orderedRegression.Regression,
                ssFactors,
                orderedRegression.ParamSlices.InteractionStartCol);

            // We're using the anova table from the third regression.
            var regressionAnova = new LinearRegressionAnova(orderedRegression.Regression);

            anovaTable_ = new TwoWayAnovaUnbalancedTable(
                factorAssTuple, factorBssTuple, ssInteraction,
                ParameterOrder.FactorA_FactorB_Interaction, regressionAnova);
   
            // Entry 0 of the third result is used as the intercept's sum of squares, unlike the
            // NaN on the approximate path.
            interceptParameter_ = new AnovaRegressionParameter(orderedRegression.Regression, 0, ssFactors[0]);
            // As in the approximate path, the grand mean is the intercept of the interaction-last
            // regression.
            grandMean_ = orderedRegression.Regression.Parameters[0];
        }
    }
}
