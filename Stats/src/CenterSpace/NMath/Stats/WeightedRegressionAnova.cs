using System;
using CenterSpace.NMath.Core;


namespace CenterSpace.NMath.Stats {
    /// <summary> 
    /// The WeightedRegressionAnova class implements the Analysis of Variance for
    /// weighted least squares regression.
    /// </summary>
    /// <remarks> 
    /// <para> 
    /// Consider the weighted linear regression model: Y = X*beta + e where the errors
    /// (the components of the vector e) are uncorrelated, but do not have constant
    /// variance. Instead we assume that var(ei) = sigma^2/wi, where w1, ..., wn are
    /// known positive constants. 
    /// </para>
    /// <para> 
    /// Weighted Linear least squares computes the weighted residual sum of squares
    ///  s(beta) = sum( wi(yi-xi . beta)^2 ). The weight wi is inversely proportional
    /// to the error variance, so that minimizing the weighted 
    /// sum of squared residuals produces estimates with the smallest 
    /// possible total variance. 
    ///</para>
    /// <para>
    /// For the construction of this ANOVA, the residuals are defined to be the scaled 
    /// difference between Y and X*beta (where beta is estimated by weighted least squares). The 
    /// model degrees of freedom p is equal to the number of model parameters and the error degrees
    /// of freedom is equal to the number of observations n minus p.  Thus the weighted 
    /// sum of squared residuals is defined as R^Tx*(inv covariance of Y)*R = ||W^(-1/2)*(Y-X*beta)||
    /// where W^(-1/2) = inv(W^(-1/2)). 
    /// </para>
    /// <para>If the number of columns in the regression matrix <c>X</c> is 
    /// the same as the length of the <c>observations</c> vector <c>y</c>, 
    /// then the regression is performed with zero residual degrees of freedom. This 
    /// corresponds to the case where the number of observations and model parameters 
    /// are equal (e.g. a polynomial fit of degree 2 with 3 data points). In this case 
    /// the residuals are forced to zero, the R-squared and the F statistics are set to
    /// <c>Double.NaN</c>, and the mean squared residual is set to 
    /// <c>Double.PositiveInfinity</c>.
    /// </para>
    /// </remarks>
    public class WeightedRegressionAnova
    {
        #region Data Members
        private LinearRegressionAnova regAnova_;
        private LinearRegressionParameter[] parameterEstimates_;
        private bool parameterEstimatesAvailable_;
        #endregion

        #region Private Data Members


        //! Regression matrix (a.k.a. design matrix)
        private DoubleMatrix regressionMatrix_;

        //! Observations vector
        private DoubleVector observations_;

        //! Parameters vector
        private DoubleVector parameters_;

        //! Weighted residuals
        private DoubleVector weightedResiduals_;

        //! Weights
        private DoubleVector weights_;

        #endregion

        #region Constructors
        /// <include file='LinearRegressionAnova.xmldoc' path='class/constructor[@name="Matrix"]/*' />
        public WeightedRegressionAnova(DoubleMatrix regressionMatrix,
                                              DoubleVector parameters,
                                              DoubleVector observations,
                                              DoubleVector weights)
        {
            // The inputs are kept as given, not copied, so later changes by the caller show up in
            // WeightedResiduals, which reads them lazily.
            regressionMatrix_ = regressionMatrix;
            observations_ = observations;
            parameters_ = parameters;
            weights_ = weights;

            // Use LinearRegressionAnova to compute the overall statistics
            regAnova_ = new LinearRegressionAnova(regressionMatrix,
                                                  parameters,
                                                  observations,
                                                  weights);


            // q is the parameter count and n the observation count; the error degrees of freedom
            // are n - q.
            int q = parameters.Length;         // Length of parameter list
            int n = observations.Length;        // Length of observation list

            parameterEstimates_ = new LinearRegressionParameter[q];

            // Calculate the mean squared error
            double MSE = regAnova_.ResidualSumOfSquares/(n - q);

            int dof_SSE = n - q; // Error DF.

            // Set up the W matrix.
            DoubleMatrix W = new DoubleMatrix(n, n);
            for (int k = 0; k < W.Rows; k++) {
              W[k, k] = Math.Sqrt(weights[k]);
            }

            // Calculate W^(1/2)*X
            DoubleMatrix weightedRegressionMatrix_ = NMathFunctions.Product(W, regressionMatrix);

            // This factors (W^(1/2) X)^T (W^(1/2) X), which is X^T W X; its inverse times MSE
            // gives the parameter covariance.
            DoubleLUFact weightedHatFact = new DoubleLUFact(NMathFunctions.TransposeProduct(weightedRegressionMatrix_, weightedRegressionMatrix_));
            DoubleMatrix SE_Beta_Inv = null;
            
            // check for singularity:
            if(weightedHatFact.IsSingular) {
                parameterEstimatesAvailable_ = false;
            } else {
                parameterEstimatesAvailable_ = true;  // Set flag so we know estimates were computed.
                SE_Beta_Inv = weightedHatFact.Inverse();
            }
            if (parameterEstimatesAvailable_) {
				// The standardized estimate scales each coefficient by sd(column)/sd(y), using
				// unweighted standard deviations; for example, beta 2, sd x 3 and sd y 6 give 1.
				double sdY = StatsFunctions.StandardDeviation(observations);
				DoubleVector sdX = new DoubleVector(regressionMatrix.Cols);
				for (int i=0; i < regressionMatrix.Cols; ++i) {
					sdX[i] = StatsFunctions.StandardDeviation(regressionMatrix.Col(i));
				}
				// This part is only executed if the regression matrix has rank q.
                // Loop through the diagonals
                for (int i = 0; i < q; i++)
                {
                    // tmp1 is the variance of parameter i, the diagonal entry of MSE times inv(X^T
                    // W X).
                    double tmp1 = MSE * SE_Beta_Inv[i, i];
                    double standardizedEstimate = parameters[i]*(sdX[i]/sdY);
                    parameterEstimates_[i] = new LinearRegressionParameter(i, 
                                                                parameters[i],
                                                                tmp1,
                                                                MSE,
                                                                dof_SSE,
																standardizedEstimate);
                }   
            }
        }
        #endregion

        #region Properties
        /// <summary> Gets the weighted residuals.
        /// </summary>
        /// <returns>the weighted residuals. </returns>
        public DoubleVector WeightedResiduals
        {
            get
            {
                // The residuals are computed once on first access and cached.
                if (weightedResiduals_ == null)
                {
                    DoubleVector tmpY = NMathFunctions.Product(regressionMatrix_, parameters_);
                    weightedResiduals_ = new DoubleVector(observations_.Length);
                    for (int i = 0; i < observations_.Length; i++) { 
                        // The raw residual y - X*beta is scaled by sqrt(w_i); with weights 4 and a
                        // residual of 0.5 the stored value is 1.
                        double currentValue = observations_[i] - tmpY[i]; 
                        // Check for weights.
                        if (weights_ != null) {
                            weightedResiduals_[i] = Math.Sqrt(weights_[i]) * currentValue;
                        } 
                    }
                 }
                return weightedResiduals_;
            }
        }

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="RegressionSumOfSquares"]/*' />
        public double RegressionSumOfSquares
        {
            get
            {
                return regAnova_.RegressionSumOfSquares;
            }
        }


        /// <include file='ResultTables3.xmldoc' path='class/property[@name="ResidualSumOfSquares"]/*' />
        public double ResidualSumOfSquares
        {
            get
            {
                return regAnova_.ResidualSumOfSquares;
            }
        }

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="ModelDegreesOfFreedom"]/*' />
        public int ModelDegreesOfFreedom
        {
            get
            {
                return regAnova_.ModelDegreesOfFreedom;
            }
        }

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="ErrorDegreesOfFreedom"]/*' />
        public int ErrorDegreesOfFreedom
        {
            get
            {
                return regAnova_.ErrorDegreesOfFreedom;
            }
        }

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="RSquared"]/*' />
        public double RSquared
        {
            get
            {
                return regAnova_.RSquared;
            }
        }
        
		/// <include file='ResultTables3.xmldoc' path='class/property[@name="AdjustedRsquared"]/*' />
		public double AdjustedRsquared
		{ 
		  get 
          {
		    return regAnova_.AdjustedRsquared;
		  }
		}

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="MeanSquaredResidual"]/*' />
        public double MeanSquaredResidual
        {
            get
            {
				return regAnova_.MeanSquaredResidual;
            }
        }

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="MeanSquaredRegression"]/*' />
        public double MeanSquaredRegression
        {
            get
            {
                return regAnova_.MeanSquaredRegression;
            }
        }

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="FStatistic"]/*' />
        public double FStatistic
        {
            get
            {
				return regAnova_.FStatistic;
            }
        }

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="FStatisticPValue"]/*' />
        public double FStatisticPValue
        {
            get
            {
                // The p-value associated with the F statistic is
                // defined to be the probability that the F statistic
                // greater than the one observed.  This can be obtained
                // from our F Distribution function:

				// Check for special case where we have no error DF or no model DF.
				if (regAnova_.ModelDegreesOfFreedom == 0 ||
				    regAnova_.ErrorDegreesOfFreedom == 0 ) {
                    return Double.NaN;
                }

                FDistribution fDist = new FDistribution(regAnova_.ModelDegreesOfFreedom, 
                                                        regAnova_.ErrorDegreesOfFreedom);

				// The p-value is the upper tail, P(F > observed).
				return 1.0 - fDist.CDF(regAnova_.FStatistic);
            }
        }
        /// <include file='ResultTables3.xmldoc' path='class/property[@name="ParameterEstimatesAvailable"]/*' />
        public bool ParameterEstimatesAvailable 
        {
            get
            {
                return parameterEstimatesAvailable_;
            }
        }

        /// <include file='ResultTables3.xmldoc' path='class/property[@name="ParameterEstimates"]/*' />
        public LinearRegressionParameter[] ParameterEstimates {
            get {
                // Reading ParameterEstimates is only valid when X^T W X was nonsingular; check
                // ParameterEstimatesAvailable first.
                if (parameterEstimatesAvailable_) {
                    return parameterEstimates_;
                } else {
                    throw new NMathException("Paramter statistics not available. Regression matrix did not have full rank.");
                }
            }
        }
        #endregion
    }
}
