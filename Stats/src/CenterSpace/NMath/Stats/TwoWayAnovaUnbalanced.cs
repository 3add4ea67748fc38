using System;

using CenterSpace.NMath.Core;
using App.Filters;

namespace CenterSpace.NMath.Stats
{
   /// <summary>
   /// Encapsulates the results of an unbalanced <c>TwoWayAnova</c>, with or without a
   /// factor interaction effect.
   /// </summary>
   /// <seealso cref="TwoWayAnova"/>
   /// <seealso cref="TwoWayAnovaBalanced"/>
   /// <seealso cref="TwoWayAnovaBalancedInt"/>
   /// <seealso cref="TwoWayAnovaUnbalancedInt"/>
   /// <remarks>
   /// <para>
   /// <b>See Also:</b>
   /// <list type="bullet">
   /// <item><description><see cref="TwoWayAnova"/>
   /// <item><description><see cref="TwoWayAnovaBalanced"/>
   /// <item><description><see cref="TwoWayAnovaBalancedInt"/>
   /// <item><description><see cref="TwoWayAnovaUnbalancedInt"/>
   /// </list>
   /// </para>
   /// </remarks>
   [Serializable]
   public class TwoWayAnovaUnbalanced : TwoWayAnovaBase
   {
      /// <summary>
      /// Describes the order of the factor A and factor B regressor parameters.
      /// </summary>
      public enum ParameterOrder
      {
         /// <summary>
         /// Factor A parameters only.
         /// </summary>
         FactorA,

         /// <summary>
         /// Parameter order is factor B, interaction, factor A.
         /// </summary>
         FactorB_Interaction_FactorA,

         /// <summary>
         /// Parameter order is factor A, interaction, factor B.
         /// </summary>
         FactorA_Interaction_FactorB,

         /// <summary>
         /// Parameter order is factor A, factor B followed by interaction.
         /// </summary>
         FactorA_FactorB_Interaction,

         /// <summary>
         /// Parameter order is factor A, factor B.
         /// </summary>
         FactorA_FactorB,

         /// <summary>
         /// Parameter order is factor B, factor A.
         /// </summary>
         FactorB_FactorA,

         /// <summary>
         /// Parameter order is interaction, factor B, factor A.
         /// </summary>
         Interaction_FactorB_FactorA
      }

      /// <summary>
      ///  Helper class that describes the ordering of the factor parameters and interaction
      ///  parameters in the regressor.
      /// </summary>
      public class ParameterSlices
      {
         private bool hasFactorAparams_;
         private bool hasFactorBparams_;
         private bool hasInteractionParams_;
         private ParameterOrder paramOrder_;
         private Slice factorAregressionSlice_;
         private Slice factorBregressionSlice_;
         private Slice interactionregressionSlice_;

         /// <summary>
         /// Constructs a ParameterSlices object.
         /// </summary>
         public ParameterSlices()
         {
         }

         /// <summary>
         /// Gets or sets whether or not there are factor A parameters.
         /// </summary>
         public bool HasFactorAparams
         {
            get { return hasFactorAparams_; }
            set { hasFactorAparams_ = value; }
         }

         /// <summary>
         /// Gets or sets whether or not there are factor B parameters.
         /// </summary>
         public bool HasFactorBparams
         {
            get { return hasFactorBparams_; }
            set { hasFactorBparams_ = value; }
         }

         /// <summary>
         /// Gets or sets whether or not there are factor interaction parameters.
         /// </summary>
         public bool HasInteractionParams
         {
            get { return hasInteractionParams_; }
            set { hasInteractionParams_ = value; }
         }

         /// <summary>
         /// Gets or sets the parameter order.
         /// </summary>
         public ParameterOrder ParamOrder
         {
            get { return paramOrder_; }
            set { paramOrder_ = value; }
         }

         /// <summary>
         /// Gets or sets the slice that specifies the regression factor A parameters.
         /// </summary>
         public Slice FactorAregressionSlice
         {
            get { return factorAregressionSlice_; }
            set { factorAregressionSlice_ = value; }
         }

         /// <summary>
         /// Gets or sets the slice that specifies the regression factor B parameters.
         /// </summary>
         public Slice FactorBregressionSlice
         {
            get { return factorBregressionSlice_; }
            set { factorBregressionSlice_ = value; }
         }

         /// <summary>
         /// Gets or sets the slice that specifies the regression interaction parameters.
         /// </summary>
         public Slice InteractionRegressionSlice
         {
            get { return interactionregressionSlice_; }
            set { interactionregressionSlice_ = value; }
         }


         /// <summary>
         /// Gets the predictor matrix slice of the factor A parameters.
         /// </summary>
         public Slice FactorApredictorSlice
         {
            // Regression parameter index 0 is the intercept, which the predictor matrix does not
            // hold. Subtracting 1 maps a regression column to its predictor column. A regression
            // slice starting at 1 with 2 elements becomes predictor columns 0..1.
            get { return new Slice(FactorAstartCol - 1, NumFactorAparams); }
         }

         /// <summary>
         /// Gets the predictor matrix slice of the factor B parameters.
         /// </summary>
         public Slice FactorBpredictorSlice
         {
            get { return new Slice(FactorBstartCol - 1, NumFactorBparams); }
         }

         /// <summary>
         /// Gets the predictor matrix slice of the interaction parameters.
         /// </summary>
         public Slice InteractionPredictorSlice
         {
            get { return new Slice(InteractionStartCol - 1, NumInteractionParams); }
         }


         /// <summary>
         /// Gets the start column index of the regression Factor A parameters.
         /// </summary>
         public int FactorAstartCol
         {
            get { return FactorAregressionSlice.Start; }
         }

         /// <summary>
         /// Gets number or regression Factor A parameters.
         /// </summary>
         public int NumFactorAparams
         {
            // Returns 0 when the term is absent, so callers can sum the counts over all three
            // terms without first checking which slices were assigned.
            get
            {
               if (!HasFactorAparams)
                  return 0; ;
               return FactorAregressionSlice.NumElements;
            }
         }

         /// <summary>
         /// Gets number or regression Factor B parameters.
         /// </summary>
         public int NumFactorBparams
         {
            get
            {
               if (!HasFactorBparams)
                  return 0; ;
               return FactorBregressionSlice.NumElements;

            }
         }

         /// <summary>
         /// Gets number or regression interaction parameters.
         /// </summary>
         public int NumInteractionParams
         {
            get
            {
               if (!HasInteractionParams)
                  return 0;
               return InteractionRegressionSlice.NumElements;
            }
         }

         /// <summary>
         /// Gets the start column index of the regression Factor B parameters.
         /// </summary>
         public int FactorBstartCol
         {
            get { return FactorBregressionSlice.Start; }
         }

         /// <summary>
         /// Gets the start column index of the regression interaction parameters.
         /// </summary>
         public int InteractionStartCol
         {
            get { return InteractionRegressionSlice.Start; }
         }

         /// <summary>
         /// Gets the column index of a predictor matrix that corresponds to the first
         /// Factor A predictor.
         /// </summary>
         public int FactorAPredictorMatStartCol
         {
            get { return FactorAstartCol - 1; }
         }

         /// <summary>
         /// Gets the column index of a predictor matrix that corresponds to the first
         /// Factor B predictor.
         /// </summary>
         public int FactorBPredictorMatStartCol
         {
            get { return FactorBstartCol - 1; }
         }

         /// <summary>
         /// Gets the column index of a predictor matrix that corresponds to the first
         /// interaction predictor.
         /// </summary>
         public int InteractionPredictorMatStartCol
         {
            get { return InteractionStartCol - 1; }
         }
      }


      /// <summary>
      /// Helper class containing a <c>LinearRegression</c> object and the
      /// <c>ParameterSlices</c> specifying the order of the parameters.
      /// </summary>
      public class OrderedLinearRegression
      {
         private ParameterSlices paramSlices_;
         private LinearRegression lr_;

         /// <summary>
         /// Constructs an OrderedLinearRegression object.
         /// </summary>
         public OrderedLinearRegression()
         {
         }

         /// <summary>
         /// Gets or sets the <c>ParameterSlices</c>.
         /// </summary>
         public ParameterSlices ParamSlices
         {
            get { return paramSlices_; }
            set { paramSlices_ = value; }
         }

         /// <summary>
         /// Gets or sets the <c>LinearRegression</c> object.
         /// </summary>
         public LinearRegression Regression
         {
            get { return lr_; }
            set { lr_ = value; }
         }
      }

      /// <summary>
      /// Protected default contructor.
      /// </summary>
      protected TwoWayAnovaUnbalanced() { }

      #region Properties

      /// <summary>
      /// Gets the ANOVA table for the unbalanced analysis of variance.
      /// </summary>
      public TwoWayAnovaUnbalancedTable AnovaTable
      {
         get { return anovaTable_; }
      }

      /// <summary>
      /// Gets the mean of all the observations.
      /// </summary>
      /// <remarks>
      /// This value is the first element of the regression parameter vector.
      /// </remarks>
      public override double GrandMean
      {
         get { return grandMean_; }
      }


      /// <summary>
      /// The parameter corresponding to the intercept of the regression equation.
      /// </summary>
      public override AnovaRegressionParameter RegressionInterceptParameter
      {
         get { return interceptParameter_; }
      }

      /// <summary>
      /// Gets the regression parameters corresponding to the levels of Factor A.
      /// </summary>
      public AnovaRegressionFactorParam[] FactorARegressionFactorParameters
      {
         get { return factorAparams_; }
      }

      /// <summary>
      /// Gets the regression parameters corresponding to the levels of Factor B.
      /// </summary>
      public AnovaRegressionFactorParam[] FactorBRegressionFactorParameters
      {
         get { return factorBparams_; }
      }

      /// <summary>
      /// Gets the regression parameters corresponding to the levels of the
      /// factor interaction.
      /// </summary>
      public AnovaRegressionInteractionParam[] InteractionRegressionFactorParameters
      {
         get { return interactionParams_; }
      }
      #endregion


      #region Instrumentation

      // Main Analysis
      // Compute the unbalanced, two-way, multi-replicate linear regression model anova
      // data: the data set
      // factorAColIndex: the column index of the factor A categorical data
      // factorBColIndex: the column index of the factor B categorical data
      // dataColIndex: the column index of the observations
      protected void ComputeBalancedAnova( DataFrame data,
                                           int factorAColIndex,
                                           int factorBColIndex,
                                           int dataColIndex )
      {

         // The full model with A, B and the interaction in that order. Because every cell has its
         // own mean under this coding, the intercept is the unweighted average of the cell means.
         OrderedLinearRegression oreg = GetOrderedRegression( data, 
                                                              factorAColIndex, factorBColIndex,
                                                              dataColIndex, 
                                                              ParameterOrder.FactorA_FactorB_Interaction );

         DoubleVector paramSSSs = ComputeFactorSumsOfSquares( oreg.Regression,
                                                              numFactorAparams_,
                                                              numFactorBparams_,
                                                              numInteractionParams_ );


         factorAparams_ = MakeFactorParameters( oreg.Regression, null, oreg.ParamSlices.FactorAstartCol, factorA_ );
         factorBparams_ = MakeFactorParameters( oreg.Regression, null, oreg.ParamSlices.FactorBstartCol, factorB_ );
         interactionParams_ = MakeInteractionParameters( oreg.Regression, null, oreg.ParamSlices.InteractionStartCol );

         // ANOVA summary of the full model's fit.
         var lra = new LinearRegressionAnova( oreg.Regression );

         // Entries 0, 1 and 2 of the sums of squares are read as factor A, factor B and
         // interaction.
         var facAss = new Tuple<Factor, double>( factorA_, paramSSSs[0] );
         var facBss = new Tuple<Factor, double>( factorB_, paramSSSs[1] );

         // Built from the sequential sums of squares of the A, B, interaction order.
         anovaTable_ = new TwoWayAnovaUnbalancedTable( facAss, facBss, paramSSSs[2], oreg.ParamSlices.ParamOrder, lra );

         // Parameter 0 is the intercept column of the regression.
         interceptParameter_ = new AnovaRegressionParameter( oreg.Regression, 0, Double.NaN );

         // Intercept of the effect-coded fit.
         grandMean_ = oreg.Regression.Parameters[0];
      }

      // Builds the factors and the cell data set from a DataFrame
      protected bool InitializeFactorsAndCellData( DataFrame data,
                                                int factorAColIndex,
                                                int factorBColIndex,
                                                int dataColIndex )
      {
         // The factors and parameter counts set here are read later by GetParameterSlices and
         // GetOrderedRegression, so this must run first.
         factorA_ = data.GetFactor( factorAColIndex );
         factorB_ = data.GetFactor( factorBColIndex );

         // One parameter per level except the last, because of the sum-to-zero coding. Interaction
         // parameters are the product of the two counts. For example, 3 and 4 levels give 2, 3 and
         // 6 parameters.
         numFactorAparams_ = factorA_.NumberOfLevels - 1;
         numFactorBparams_ = factorB_.NumberOfLevels - 1;
         numInteractionParams_ = numFactorAparams_ * numFactorBparams_;

         // Passed to MakeCellData as its type-1 flag, here false.
         bool anovaType1 = false;

         return MakeCellData( data, factorAColIndex, factorBColIndex, dataColIndex, anovaType1 );
      }

      /// <summary>
      /// Builds the design for the given order. The factors and cells_ must already be set up,
      /// because the loop reads factorA_, factorB_ and cells_.
      /// </summary>
      protected OrderedLinearRegression GetOrderedRegression( DataFrame data,
                                                              int factorAColIndex,
                                                              int factorBColIndex,
                                                              int dataColIndex,
                                                              ParameterOrder co )
      {
         var od = new OrderedLinearRegression();

         // The slices fix which columns each term occupies in every coded row.
         od.ParamSlices = GetParameterSlices( co );

         // The predictor matrix has no intercept column, only the factor and interaction
         // predictors of the chosen order.
         int numParams = od.ParamSlices.NumFactorAparams + od.ParamSlices.NumFactorBparams + od.ParamSlices.NumInteractionParams;

         var X = new DoubleMatrix( data.Rows, numParams );


         // Filled in cell order, together with the rows of X.
         observations_ = new DoubleVector( data.Rows );

         DoubleVector oneRow;

         // Reused for every cell and overwritten in full for each (i, j).
         var effectA = new DoubleVector( factorA_.NumberOfLevels - 1 );
         var effectB = new DoubleVector( factorB_.NumberOfLevels - 1 );

         int count = 0;
         // Rows are written cell by cell, with factor A level as the outer loop and factor B level
         // as the inner one. observations_ is filled in the same order, so row count of X always
         // matches observations_[count]. Empty cells add no rows, so unequal cell sizes only
         // change how many times each coded row repeats.
         for ( int i = 0; i < factorA_.NumberOfLevels; i++ )
         {
            for ( int j = 0; j < factorB_.NumberOfLevels; j++ )
            {
               // Effect (sum-to-zero) coding. Levels 0..n-2 get a 1 in their own column, and the
               // last level gets -1 in every column. For 3 levels: level 0 -> [1, 0], level 1 ->
               // [0, 1], level 2 -> [-1, -1]. This is why each factor has NumberOfLevels - 1
               // parameters and the last level has none of its own.
               for ( int k = 0; k < factorA_.NumberOfLevels - 1; k++ )
               {
                  if ( k == i )
                     effectA[k] = 1.0;
                  else if ( i == factorA_.NumberOfLevels - 1 )
                     effectA[k] = -1.0;
                  else
                     effectA[k] = 0.0;
               }


               for ( int l = 0; l < factorB_.NumberOfLevels - 1; l++ )
               {
                  if ( l == j )
                     effectB[l] = 1.0;
                  else if ( j == factorB_.NumberOfLevels - 1 )
                     effectB[l] = -1.0;
                  else
                     effectB[l] = 0.0;
               }

               // The same coded row serves every observation in cell (i, j), so it is built once
               // per cell, before the replicate loop.
               oneRow = GetRegressionParameterRow( effectA, effectB, od.ParamSlices );

               for ( int l = 0; l < cells_[i, j].Count; l++ )
               {
                  // Every replicate in the cell gets the identical coded row. Only the observation
                  // value differs.
                  X.Row( count )[Slice.All] = oneRow;
                  observations_[count] = cells_[i, j][l];
                  count++;
               }
            }
         }

         bool checkData = true;
         // The design is built entirely here.
         od.Regression = new LinearRegression();
         od.Regression.CheckData = false;
         od.Regression.SetRegressionData( X, observations_, checkData );

         return od;
      }

      protected AnovaRegressionFactorParam[] MakeFactorParameters( Factor factor,
                                                                   DoubleVector sumOfSquares,
                                                                   LinearRegression lr,
                                                                   int factorStartIndex,
                                                                   int numFactorParameters )
      {
         AnovaRegressionFactorParam[] factorParams = new AnovaRegressionFactorParam[numFactorParameters];

         int i = 0;
         int paramNum = factorStartIndex;

         // Level j is paired with parameter factorStartIndex + j, and sumOfSquares is indexed by
         // that same parameter number. The last level gets no entry.
         for ( int j = 0; j < numFactorParameters; j++, paramNum++ )
            factorParams[i++] = new AnovaRegressionFactorParam( lr,
                                                                paramNum,
                                                                sumOfSquares[paramNum],
                                                                factor.Name,
                                                                factor.Levels[j],
                                                                1.0 );

         return factorParams;
      }

      internal AnovaRegressionFactorParam[] MakeFactorParametersFromSolution( LeastSquaresSolver solver,
                                                         int factorStartIndex,
                                                         DoubleVector parameters,
                                                         DoubleMatrix regressionMatrix,
                                                         DoubleVector resid,
                                                         Factor factor )
      {
         // The parameters for this factor are taken to be the NumberOfLevels - 1 consecutive
         // columns starting at factorStartIndex. Level j is paired with column factorStartIndex +
         // j, and the last level has no entry.
         int numParameters = factor.NumberOfLevels - 1;

         var rhoParams = new AnovaRegressionFactorParam[numParameters];

         int i = 0;
         int paramNum = factorStartIndex;

         // Residual sum of squares over the residual degrees of freedom, rows minus columns of the
         // full regression matrix.
         int dof = regressionMatrix.Rows - regressionMatrix.Cols;
         double mse = NMathFunctions.Dot( resid, resid ) / dof;
         double sdy = StatsFunctions.StandardDeviation( observations_ );

         for ( int j = 0; j < numParameters; j++ )
         {
            // The solver's covariance matrix is the unscaled (X'X)^-1, so the variance is mse
            // times this parameter's diagonal entry.
            double paramSE = mse * solver.CovarianceMatrix[paramNum, paramNum];
            // The spread of the coded column enters the standardized coefficient.
            double sdx = StatsFunctions.StandardDeviation( regressionMatrix.Col( paramNum ) );
            // Standardized coefficient: the raw coefficient scaled by the ratio of the predictor's
            // standard deviation to the response's.
            double stdPartCorr = parameters[paramNum] * ( sdx / sdy );

            rhoParams[i++] = new AnovaRegressionFactorParam( factor.Name,
                                                             factor.Levels[j],
                                                             paramNum,
                                                             parameters[paramNum],
                                                             paramSE,
                                                             mse,
                                                             dof,
                                                             stdPartCorr );
            // Advances to the next parameter of this factor.
            paramNum++;
         }

         return rhoParams;
      }

      // Returns increment in sum of squares due to adding variables to the
      // linear regression.
      // <param name="lr">
      // A LinearRegression that includes all factors and interactions available.
      // </param>
      // <param name="numVariables">
      // the number of newest variables (ex. factor interaction) added to lr for which to return
      // the incremental sum of squares (in this case 1)
      // </param>
      // <param name="observations">cell observations</param>
      // <param name="ybar">mean of cell observations</param>
      // <remarks>
      // Starts with the current linear regression model and using the filter
      // linear regression that only considers the leading variable and measures
      // sum of squares
      // </remarks>
      protected double IncrementalSumOfSquares( LinearRegression lr,
                                                int numVariables,
                                                DoubleVector observations,
                                                double ybar )
      {
         double currentSS;

         DoubleMatrix rm;

         // Get the sums of squares for the current model
         rm = lr.RegressionMatrix;
         DoubleVector parameters = lr.Parameters;

         // Regression sum of squares for the current model
         currentSS = LeastSquaresSolver.SumSquaredDeviations( NMathFunctions.Product( rm, parameters ).DataBlock.Data, ybar );

         //--------------------------------------
         // Regression sum of squares for the preceding model

         // get column part of matrix needed for preceding model
         var cs = new Slice( 0, rm.Cols - numVariables );
         rm = rm[Slice.All, cs];
         // A new solver, so the reduced fit does not depend on the full model's state.
         var solver = new LeastSquaresSolver();
         // Refits the reduced model from scratch on the leading columns.
         parameters = solver.Solve( rm, observations, true );

         // Regression sum of squares of the reduced model. The difference gives the increment.
         double prevSS = LeastSquaresSolver.SumSquaredDeviations( NMathFunctions.Product( rm, parameters ).DataBlock.Data, ybar );

         // increment in sum of squares
         return ( currentSS - prevSS );
      }

      // Returns increment in sum of squares due to adding variables to the
      // linear regression.
      // regressionMatrix : a LinearRegression's or a re-ordered regression matrix
      // numParameters : number of params corresponding to current Factor
      // observations : cell observations
      // ybar : mean of cell observations
      // factor : currect factor
      // factorParameters : receives the regression parameters of the current factor
      // <remarks>
      // Starts with the current linear regression model and using the filter
      // linear regression that only considers the leading variable and measures
      // sum of squares
      // </remarks>
      protected double IncrementalSumOfSquares( DoubleMatrix regressionMatrix,
                                                int numParameters,
                                                DoubleVector observations,
                                                double ybar,
                                                Factor factor,
                                                out AnovaRegressionFactorParam[] factorParameters )
      {
         double[] rhohat;

         // The factor being measured must occupy the last numParameters columns of
         // regressionMatrix. The reduced model is every column before them.
         int factorStartIndex = regressionMatrix.Cols - numParameters;

         //--------------------------------------
         // get column part of matrix needed for preceding model
         var cs = new Slice( 0, regressionMatrix.Cols - numParameters );
         DoubleMatrix rm = regressionMatrix[Slice.All, cs];
         var solver = new LeastSquaresSolver();
         // Reduced model fitted first. Its solver is reused below when columns are added.
         DoubleVector parameters = solver.Solve( rm, observations, true );

         // Regression sum of squares for the preceding model
         rhohat = NMathFunctions.Product( rm, parameters ).DataBlock.Data;

         //--------------------------------------

         double prevSS = LeastSquaresSolver.SumSquaredDeviations( rhohat, ybar );

         // When the factor adds fewer than half the columns, the existing reduced solution is
         // extended column by column. Otherwise the full matrix is solved from scratch. Both
         // branches yield coefficients for the full model.
         if ( numParameters < regressionMatrix.Cols / 2 )
         {
            // add the factor columns to the existing solution
            for ( int k = regressionMatrix.Cols - numParameters; k < regressionMatrix.Cols; k++ )
               solver.AddColumn( regressionMatrix.Col( k ) );

            parameters = solver.ComputeCoefficients( observations );
         }
         else
         {
            parameters = solver.Solve( regressionMatrix, observations, true );
         }

         // Fitted values of the full model.
         rhohat = NMathFunctions.Product( regressionMatrix, parameters ).DataBlock.Data;

         // Regression sum of squares of the full model, measured around the observation mean.
         double currentSS = LeastSquaresSolver.SumSquaredDeviations( rhohat, ybar );

         // increment in sum of squares
         double sse = currentSS - prevSS;

         // Residuals are observations minus fitted values of the full model, and they feed the
         // mean squared error of the factor parameters.
         var residuals = new DoubleVector( rhohat.Length );
         NMathKernel.VectorMathKernel.sub( rhohat.Length,
            observations.DataBlock.Data,
                                          rhohat, residuals.DataBlock.Data );

         // set Factor params
         factorParameters = MakeFactorParametersFromSolution( solver,
                                                  factorStartIndex,
                                                  parameters,
                                                  regressionMatrix,
                                                  residuals,
                                                  factor );

         return sse;
      }

      /// <summary>
      /// Picks out the sum of squares of the term placed last in the order, which sequential sums
      /// of squares adjust for every other term. For FactorA_FactorB_Interaction only the
      /// interaction is last, so no factor pair is set. Outputs start as null so that any term not
      /// picked stays null.
      /// </summary>
      protected void GetFactorSumOfSquares( ParameterSlices paramSlices,
                                            DoubleVector parameterSumOfSquares,
                                            out Tuple<Factor, DoubleVector> factandSSpair,
                                            out DoubleVector interactionSS )
      {
         interactionSS = null;
         factandSSpair = null;

         ParameterOrder orderType = paramSlices.ParamOrder;
         // initialize the factor A and B params and their SS
         switch ( orderType )
         {
            // 1 parameter in the order
            case ParameterOrder.FactorA:
               {
                  factandSSpair = new Tuple<Factor, DoubleVector>( factorA_,
                     parameterSumOfSquares[paramSlices.FactorAregressionSlice] );

               }
               break;
            // 3 parameters in order
            case ParameterOrder.FactorB_Interaction_FactorA:
               {
                  factandSSpair = new Tuple<Factor, DoubleVector>( factorA_,
                     parameterSumOfSquares[paramSlices.FactorAregressionSlice] );
                  // The interaction is taken alongside factor A for this order.
                  interactionSS = parameterSumOfSquares[paramSlices.InteractionRegressionSlice];
               }
               break;
            // 3 parameters in order
            case ParameterOrder.FactorA_Interaction_FactorB:
               {
                  factandSSpair = new Tuple<Factor, DoubleVector>( factorB_,
                     parameterSumOfSquares[paramSlices.FactorBregressionSlice] );
                  interactionSS = parameterSumOfSquares[paramSlices.InteractionRegressionSlice];
               }
               break;
            // 3 parameters in order
            case ParameterOrder.FactorA_FactorB_Interaction:
               {
                  interactionSS = parameterSumOfSquares[paramSlices.InteractionRegressionSlice];
               }
               break;
            case ParameterOrder.FactorB_FactorA:
               {
                  factandSSpair = new Tuple<Factor, DoubleVector>( factorA_,
                     parameterSumOfSquares[paramSlices.FactorAregressionSlice] );
               }
               break;
            case ParameterOrder.FactorA_FactorB:
               {
                  factandSSpair = new Tuple<Factor, DoubleVector>( factorB_,
                     parameterSumOfSquares[paramSlices.FactorBregressionSlice] );
               }
               break;
            case ParameterOrder.Interaction_FactorB_FactorA:
               {
                  factandSSpair = new Tuple<Factor, DoubleVector>( factorA_,
                     parameterSumOfSquares[paramSlices.FactorAregressionSlice] );
               }
               break;
            // An order missing from this switch fails loudly instead of leaving both outputs null
            // without warning.
            default: throw new NMathException( "Invalid parameter order: " + orderType.ToString() );
         }
      }

      /// <summary>
      /// Sequential (order-dependent) sums of squares. Columns are entered left to right in the
      /// requested order, and each column is credited with the rise in regression sum of squares it
      /// adds to the model before it. Because of this, an earlier term is not adjusted for later
      /// terms, and with unequal cell sizes the result changes with the order. Index 0 holds the
      /// intercept term.
      /// </summary>
      protected DoubleVector ComputeFactorSumsOfSquares( DoubleMatrix regressionMatrix,
                                                       ParameterOrder sumOfSquaresOrder,
                                                       ParameterSlices predictorMatrixOrder )
      {
         DoubleMatrix reorderedX = null;
         // The input is cloned, or copied into a new matrix, so the fits below never alter the
         // caller's regression matrix.
         if ( sumOfSquaresOrder == predictorMatrixOrder.ParamOrder )
            reorderedX = (DoubleMatrix)regressionMatrix.Clone();
         else
         {
            reorderedX = new DoubleMatrix( regressionMatrix.Rows, regressionMatrix.Cols );
            ReorderRegressionMatrix( regressionMatrix, sumOfSquaresOrder, predictorMatrixOrder,
                                     reorderedX );
         }

         // One entry per column, including the intercept at index 0.
         DoubleVector parameterSS = new DoubleVector( reorderedX.Cols );
         double prevSS = 0.0;
         // The sums of squares are deviations about this mean.
         double observationsMean = NMathFunctions.Mean(observations_);

         // the intercept
         double interceptSS = InterceptParameterSumOfSquares( reorderedX, observationsMean );
         parameterSS[0] = interceptSS;
         var solver = new LeastSquaresSolver();
         DoubleVector coeffs;

         //-- compute parameter sums of squares
         DoubleMatrix rm;
         // Column 0 is the intercept, which is handled above and not entered in the loop.
         int numParams = reorderedX.Cols - 1;
         // Reset to the widening leading slice on each pass of the loop.
         var  cs = new Slice( 0, 1 );
         for ( int i = 0; i < numParams; i++ )
         {
            // Takes columns 0..i+1, which is the intercept plus the first i+1 predictors. On the
            // first pass that is 2 columns. After that the solver is only extended by column i+1,
            // so the slice and the solver always describe the same model.
            cs.Set( 0,  i + 2, 1 );
            rm = reorderedX[Slice.All, cs];

            // solve the first model from scratch, then add one column at a time
            if ( i == 0 )
               coeffs = solver.Solve( rm, observations_ ,true);
            else
               coeffs = solver.AddColumnAndSolve( reorderedX.Col( i + 1 ), observations_ );

            // Regression sum of squares for the current model
            double currentSS = LeastSquaresSolver.SumSquaredDeviations( NMathFunctions.Product( rm, coeffs ).DataBlock.Data, observationsMean );
            // Increment over the previous model. For example, cumulative regression sums of
            // squares of 10, 14 and 15 give 10, 4 and 1 for the first three predictor columns.
            parameterSS[i + 1] = currentSS - prevSS;
            prevSS = currentSS;
         }

         return parameterSS;
      }

      // reorder columns of the regression matrix based on the input ordering
      protected void ReorderRegressionMatrix( DoubleMatrix regMat, ParameterOrder paramOrder,
                                              ParameterSlices paramSlices,
                                              DoubleMatrix reorderedRegmat )
      {
         // fill in the intercept column
         reorderedRegmat.Col( 0 )[Slice.All] = regMat.Col( 0 );

         // Next free output column. Each copied term advances it by its parameter count.
         int colIndex = 1;
         switch ( paramOrder )
         {
            case ParameterOrder.FactorA_FactorB_Interaction:
            case ParameterOrder.FactorA_FactorB:
               for ( int i = 0; i < paramSlices.NumFactorAparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorAstartCol + i );
                  ++colIndex;
               }

               for ( int i = 0; i < paramSlices.NumFactorBparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorBstartCol + i );
                  ++colIndex;
               }

               // only FactorA_FactorB_Interaction has the interaction params between
               // the two factor params, FactorA_FactorB does not, continuing on...
               if ( paramOrder == ParameterOrder.FactorA_FactorB_Interaction )
               {
                  for ( int i = 0; i < paramSlices.NumInteractionParams; i++ )
                  {
                     reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.InteractionStartCol + i );
                     ++colIndex;
                  }
               }
               break;
            case ParameterOrder.FactorB_FactorA:
               for ( int i = 0; i < paramSlices.NumFactorBparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorBstartCol + i );
                  ++colIndex;
               }

               for ( int i = 0; i < paramSlices.NumFactorAparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorAstartCol + i );
                  ++colIndex;
               }
               break;
            case ParameterOrder.FactorA_Interaction_FactorB:
               for ( int i = 0; i < paramSlices.NumFactorAparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorAstartCol + i );
                  ++colIndex;
               }

               for ( int i = 0; i < paramSlices.NumInteractionParams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.InteractionStartCol + i );
                  ++colIndex;
               }

               for ( int i = 0; i < paramSlices.NumFactorBparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorBstartCol + i );
                  ++colIndex;
               }
               break;
            case ParameterOrder.Interaction_FactorB_FactorA:
               for ( int i = 0; i < paramSlices.NumInteractionParams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.InteractionStartCol + i );
                  ++colIndex;
               }

               for ( int i = 0; i < paramSlices.NumFactorBparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorBstartCol + i );
                  ++colIndex;
               }

               for ( int i = 0; i < paramSlices.NumFactorAparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorAstartCol + i );
                  ++colIndex;
               }

               break;
            case ParameterOrder.FactorB_Interaction_FactorA:
               for ( int i = 0; i < paramSlices.NumFactorBparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorBstartCol + i );
                  ++colIndex;
               }

               for ( int i = 0; i < paramSlices.NumInteractionParams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.InteractionStartCol + i );
                  ++colIndex;
               }

               for ( int i = 0; i < paramSlices.NumFactorAparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorAstartCol + i );
                  ++colIndex;
               }

               break;
            case ParameterOrder.FactorA:
               for ( int i = 0; i < paramSlices.NumFactorAparams; i++ )
               {
                  reorderedRegmat.Col( colIndex )[Slice.All] = regMat.Col( paramSlices.FactorAstartCol + i );
                  ++colIndex;
               }
               break;
            // An order missing from this switch fails loudly instead of leaving the reordered
            // matrix partly filled.
            default: throw new NMathException( "Unknown Paremeter Index Option: " + paramSlices );
         }
      }

      // fills in the factor and interaction regressor parameters of the predictor row
      private DoubleVector GetRegressionParameterRow( DoubleVector regEffectA,
                                                   DoubleVector regEffectB, 
                                                   ParameterSlices parms )
      {
         // Length is the total predictor count of the order. Terms whose Has flag is false stay
         // absent, and their section is not written.
         var predictors = new DoubleVector( parms.NumFactorAparams + parms.NumFactorBparams + parms.NumInteractionParams );

         Slice cs = new Slice( 0, 1 );
         if ( parms.HasFactorAparams )
         {
            // The predictor row has no intercept column, so these are the regression slice starts
            // shifted down by one. For example, regression start 1 becomes predictor index 0.
            cs.Set( parms.FactorAPredictorMatStartCol, parms.NumFactorAparams, 1 );
            predictors[cs] = regEffectA;
         }

         if ( parms.HasFactorBparams )
         {
            cs.Set( parms.FactorBPredictorMatStartCol, parms.NumFactorBparams, 1 );
            predictors[cs] = regEffectB;
         }

         if ( parms.HasInteractionParams )
         {
            // Interaction columns are the products of every A effect column with every B effect
            // column, A index outer. With 2 A columns and 3 B columns, the order is a0b0, a0b1,
            // a0b2, a1b0, a1b1, a1b2. Code that maps interaction parameters back to level pairs
            // must use the same order.
            int paramNum = parms.InteractionPredictorMatStartCol;
            for ( int i = 0; i < regEffectA.Length; i++ )
            {
               for ( int j = 0; j < regEffectB.Length; j++ )
               {
                  predictors[paramNum] = regEffectA[i] * regEffectB[j];
                  paramNum++;
               }
            }
         }

         return predictors;
      }


      /// <summary>
      /// Builds the table from whichever terms the slices mark as present. An absent factor or
      /// interaction is passed as null rather than as an empty vector, so the table can tell "not
      /// in the model" apart from "zero sum of squares".
      /// </summary>
      private TwoWayAnovaUnbalancedTable MakeUnbalancedTable( ParameterSlices paramSlices,
                                                              DoubleVector sumOfSquares,
                                                              LinearRegression lr )
      {
         Tuple<Factor, DoubleVector> facAss = null;
         // A factor that is missing from the order is left null in the table.
         if ( paramSlices.HasFactorAparams )
            facAss = new Tuple<Factor, DoubleVector>( factorA_, sumOfSquares[paramSlices.FactorAregressionSlice] );

         Tuple<Factor, DoubleVector> facBss = null;
         if ( paramSlices.HasFactorBparams )
            facBss = new Tuple<Factor, DoubleVector>( factorB_, sumOfSquares[paramSlices.FactorBregressionSlice] );

         // The table keeps the fitted regression's ANOVA summary.
         var lra = new LinearRegressionAnova( lr );
         DoubleVector interactionSS = null;
         if ( paramSlices.HasInteractionParams )
            interactionSS = sumOfSquares[paramSlices.InteractionRegressionSlice];

         return new TwoWayAnovaUnbalancedTable( facAss, facBss, interactionSS, paramSlices.ParamOrder, lra );
      }

      /// <summary>
      /// Lays the terms out back to back, starting at regression column 1 after the intercept. Each
      /// later slice starts where the previous one ends. With 3 A levels and 4 B levels (2, 3 and 6
      /// parameters), FactorA_FactorB_Interaction gives A at 1..2, B at 3..5 and interaction at
      /// 6..11, which is 12 regression columns including the intercept. Slices for terms not in the
      /// order are never assigned, and their Has flag is false.
      /// </summary>
      protected ParameterSlices GetParameterSlices( ParameterOrder paramOrder )
      {
         // A new object on every call, so callers never share slices.
         var oreg = new ParameterSlices();

         oreg.ParamOrder = paramOrder;

         switch ( paramOrder )
         {
            // Model with factor A only, which has no B or interaction slices.
            case ParameterOrder.FactorA:
               oreg.FactorAregressionSlice = new Slice( 1, numFactorAparams_ );

               oreg.HasFactorAparams = true;
               oreg.HasFactorBparams = false;
               oreg.HasInteractionParams = false;

               break;
            case ParameterOrder.FactorB_Interaction_FactorA:
               // B, then the interaction, then A, so A enters last.
               oreg.FactorBregressionSlice = new Slice( 1, numFactorBparams_ );
               // Each slice starts where the previous one ends.
               oreg.InteractionRegressionSlice = new Slice( oreg.FactorBregressionSlice.Start + numFactorBparams_,
                                                                  numInteractionParams_ );

               // A takes the final columns.
               oreg.FactorAregressionSlice = new Slice( oreg.InteractionRegressionSlice.Start + numInteractionParams_,
                                                                numFactorAparams_ );

               oreg.HasFactorAparams = true;
               oreg.HasFactorBparams = true;
               oreg.HasInteractionParams = true;

               break;
            case ParameterOrder.FactorA_Interaction_FactorB:
               // A, then the interaction, then B, so B enters last.
               oreg.FactorAregressionSlice = new Slice( 1, numFactorAparams_ );
               oreg.InteractionRegressionSlice = new Slice( oreg.FactorAregressionSlice.Start + numFactorAparams_,
                                                            numInteractionParams_ );

               // B takes the final columns.
               oreg.FactorBregressionSlice = new Slice( oreg.InteractionRegressionSlice.Start + numInteractionParams_,
                                                        numFactorBparams_ );

               oreg.HasFactorAparams = true;
               oreg.HasFactorBparams = true;
               oreg.HasInteractionParams = true;

               break;
            case ParameterOrder.FactorA_FactorB_Interaction:
               // Standard order: A, then B, then the interaction.
               oreg.FactorAregressionSlice = new Slice( 1, numFactorAparams_ );
               oreg.FactorBregressionSlice = new Slice( oreg.FactorAregressionSlice.Start + numFactorAparams_,
                                                         numFactorBparams_ );
               // The interaction takes the final columns.
               oreg.InteractionRegressionSlice = new Slice( oreg.FactorBregressionSlice.Start + numFactorBparams_,
                                                            numInteractionParams_ );

               oreg.HasFactorAparams = true;
               oreg.HasFactorBparams = true;
               oreg.HasInteractionParams = true;

               break;
            case ParameterOrder.FactorB_FactorA:
               // B first, then A, so A is adjusted for B.
               oreg.FactorBregressionSlice = new Slice( 1, numFactorBparams_ );
               // A follows B.
               oreg.FactorAregressionSlice = new Slice( oreg.FactorBregressionSlice.Start + numFactorBparams_,
                                                         numFactorAparams_ );

               oreg.HasFactorAparams = true;
               oreg.HasFactorBparams = true;
               oreg.HasInteractionParams = false;

               break;
            case ParameterOrder.FactorA_FactorB:
               // A, then B, so B is adjusted for A.
               oreg.FactorAregressionSlice = new Slice( 1, numFactorAparams_ );
               // B follows A.
               oreg.FactorBregressionSlice = new Slice( oreg.FactorAregressionSlice.Start + numFactorAparams_,
                                                         numFactorBparams_ );

               oreg.HasFactorAparams = true;
               oreg.HasFactorBparams = true;
               oreg.HasInteractionParams = false;

               break;

            // The interaction comes first, then B, then A.
            case ParameterOrder.Interaction_FactorB_FactorA:
               // The interaction starts right after the intercept.
               oreg.InteractionRegressionSlice = new Slice( 1, numInteractionParams_ );
               oreg.FactorBregressionSlice = new Slice(oreg.InteractionRegressionSlice.Start  + numInteractionParams_,
                                                         numFactorBparams_ );
               // A takes the final columns.
               oreg.FactorAregressionSlice = new Slice(oreg.FactorBregressionSlice.Start + numFactorBparams_,
                                                         numFactorAparams_ );

               oreg.HasFactorAparams = true;
               oreg.HasFactorBparams= true;
               oreg.HasInteractionParams = true;

               break;

            // An order missing from this switch fails loudly instead of returning slices with
            // nothing set.
            default: throw new NMathException( "Invalid parameter order: " + paramOrder.ToString() );
         }

         return oreg;
      }
      #endregion

      #region Fields

      /// <summary>
      /// Per-factor parameter counts, each equal to levels minus one. The interaction count is
      /// their product.
      /// </summary>
      protected int numFactorAparams_;
      protected int numFactorBparams_;
      protected int numInteractionParams_;

      /// <summary>
      /// The parameters corresponding to the factor levels for Factor A.
      /// </summary>
      protected AnovaRegressionFactorParam[] factorAparams_;

      /// <summary>
      /// The parameters corresponding to the factor levels for Factor B.
      /// </summary>
      protected AnovaRegressionFactorParam[] factorBparams_;

      /// <summary>
      /// The parameters corresponding to the factor interaction levels.
      /// </summary>
      protected AnovaRegressionInteractionParam[] interactionParams_;

      /// <summary>
      /// The ANOVA table for the unbalanced analysis of variance.
      /// </summary>
      protected TwoWayAnovaUnbalancedTable anovaTable_;

      /// <summary>
      /// The mean of all the observations.
      /// </summary>
      protected double grandMean_;

      /// <summary>
      /// Intercept parameter of regression.
      /// </summary>
      protected AnovaRegressionParameter interceptParameter_;

      #endregion

   }
}
