using System;
using CenterSpace.NMath.Core;
namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Class representing the ANOVA quantities for a PLS analysis.</summary>
    /// <remarks>
    /// <para>
    /// Instances of this class are typically produced by the <see cref="PLS2"/>
    /// class. The quantities calculated describe how well the PLS model
    /// fits the data with both X and Y.  They are explained in greater detail
	/// in the <see cref="PLS2"/> Class documentation.
	/// </para>
	/// </remarks>
	public class PLS2Anova : ICloneable
	{
		/// <summary>
		/// Holds Y minus the model's prediction for each sample, one row per sample and one column
		/// per response variable.
		/// </summary>
		private DoubleMatrix residuals_ ;
		private DoubleVector totalSumSquares_ ;
		private DoubleVector residualsSumSquares_ ;
		private DoubleVector determinationCoeff_ ;	   
		private int numSamples_ ;
		private int numComponents_;
        private DoubleVector mse_;

		/// <summary>
		/// Constructs a <see cref="PLS2Anova"/> instance.  These quantities are
		/// automatically calculated when a <see cref="PLS2"/> instance is created.
		/// </summary>
		/// <param name="pls">The <see cref="PLS2"/> analysis for which to
		/// perform ANOVA.</param>
		public PLS2Anova( PLS2 pls )
		{
			// All stored quantities are computed once, here. The instance does not follow later
			// changes to the PLS2 object.
			SetupPls( pls );
		}

        /// <summary>
        /// Used only by Clone, which fills every field itself.
        /// </summary>
        private PLS2Anova()
        {
        }

		/// <summary>
        /// Returns the sum of squares in the response matrix.
		/// </summary>
		/// <remarks>
		/// <para>This is the sum of squares for the model with no components.</para>
		/// </remarks>
		public DoubleVector SumOfSquaresTotal
		{
			get
			{
				return totalSumSquares_ ;
			}
		}
        /// <summary>
        /// The sum of squared residuals.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The <see cref="Residuals"/> is a <c>n x m</c> matrix of errors in modeling
        /// the response variables for a PLS analysis.  The <c>j</c>-th element of
        /// <see cref="SumOfSquaresResiduals"/> is the sum of squared elements in the
        /// <c>j</c>-th column of <see cref="Residuals"/>:
        /// </para>
        /// <para>
        /// <c>SumOfSquaresResiduals[j] = sum Residuals[i,j] * Residuals[i,j],  i=0,...,n-1</c>.
        /// </para>
        /// <para>
        /// The sum of squared residuals are used to calculate several derived statistical
        /// quantities, such as the <see cref="StandardError"/> of regession coefficients
        /// and the <see cref="CoefficientOfDetermination"/> of the sample data.
        /// </para>
        /// </remarks>
        /// <seealso cref="Residuals"/>
        /// <seealso cref="StandardError"/>
        /// <seealso cref="CoefficientOfDetermination"/>
		public DoubleVector SumOfSquaresResiduals 
		{
			get
			{
				return residualsSumSquares_ ;
			}
		} 
		
        /// <summary>
        /// The matrix of response residuals.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The <see cref="Residuals"/> is a <c>n x m</c> matrix of errors in modeling
        /// the response variables for a PLS analysis.  The <c>j</c>-th element of
        /// <see cref="SumOfSquaresResiduals"/> is the sum of squared elements in the
        /// <c>j</c>-th column of <see cref="Residuals"/>:
        /// </para>
        /// <para>
        /// <c>SumOfSquaresResiduals[j] = sum Residuals[i,j] * Residuals[i,j],  i=0,...,n-1</c>.
        /// </para>
        /// <para>
        /// The sum of squared residuals are used to calculate several derived statistical
        /// quantities, such as the <see cref="StandardError"/> of regession coefficients
        /// and the <see cref="CoefficientOfDetermination"/> of the sample data.
        /// </para>
        /// </remarks>
        /// <seealso cref="SumOfSquaresResiduals"/>
        /// <seealso cref="StandardError"/>
        /// <seealso cref="CoefficientOfDetermination"/>
        public DoubleMatrix Residuals
		{
			get
			{
				return residuals_ ;
			}
		} 


		/// <summary>
		/// Returns a vector where the <c>i</c>-th element is the mean-square
		/// estimated prediction error for the <c>i+1</c> response variable.
		/// </summary>
		public DoubleVector MeanSqrErrorPrediction 
		{
			get
			{
				if ( mse_ == null )
				{
					// Computed on first read and cached. numSamples_ and residualsSumSquares_ are
					// never reassigned after setup, so the cached value cannot go stale. With 10
					// samples and a residual sum of squares of 4.0, the value is 0.4.
					mse_ = residualsSumSquares_ / (double)numSamples_ ;
				}
				return mse_ ;
			}
		} 

		/// <summary>
		/// Returns a vector where the <c>i</c>-th element is the root-mean-square
		/// estimated prediction error for the <c>i+1</c> response variable.
		/// </summary>
		public DoubleVector RootMeanSqrErrorPrediction
		{
			get
			{
				// A new vector is built on every call. Changing it does not touch the cached
				// mean-square vector.
				DoubleVector rmse = MeanSqrErrorPrediction ;
				DoubleVector result = new DoubleVector( rmse.Length ) ;
				for ( int i=0; i<rmse.Length; i++ )
				{
					result[i] =  Math.Sqrt( rmse[i] );
				}
				return result ;
			}
		} 

		/// <summary>
		/// Returns the degrees of freedom associated with the PLS model.
		/// </summary>
		public int DegreesOfFreedom
		{
			get
			{
				// One degree of freedom is taken for each component plus one more. With 10 samples
				// and 3 components this gives 6. When samples equal components plus one it is 0,
				// and StandardError then divides by zero.
				return numSamples_ - numComponents_ - 1 ;
			}
		} 

        /// <summary>
        /// The standard error of the response variables.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The standard error of the response variables is used to create confidence
        /// intervals or perform hypothesis tests on the model response.
        /// </para>
        /// </remarks>
		public DoubleVector StandardError
		{
			get
			{
				// The vector division produces a new vector, so taking square roots in place
				// leaves residualsSumSquares_ unchanged. With a residual sum of squares of 6.0 and
				// 6 degrees of freedom, the standard error is 1.0.
				DoubleVector se = residualsSumSquares_ / (double)DegreesOfFreedom ;
				for ( int i=0; i<se.Length; i++ )
				{
					se[i] = Math.Sqrt( se[i] ) ;
				}
				return se ;
			}
		} 


        /// <summary>
        /// The coefficients of determination for the PLS analysis.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The coefficient of determination summarizes the overall effectiveness of the
        /// PLS model in describing the response data.
        /// </para>
        /// </remarks>
        public DoubleVector CoefficientOfDetermination
        {
            get
            {
                return determinationCoeff_;
            }
        }

        #region Misc public members

		/// <summary>
		/// Returns an object that is a clone of this <see cref="PLS2Anova"/> instance.
		/// </summary>
		public object Clone()
		{ 
			PLS2Anova result = new PLS2Anova();
			// Every array field is cloned, so the copy can be changed without affecting this
			// instance.
			result.residuals_ = (DoubleMatrix) residuals_.Clone() ;
			result.totalSumSquares_ = (DoubleVector)totalSumSquares_.Clone() ;
			result.residualsSumSquares_ = (DoubleVector)residualsSumSquares_.Clone() ;
			result.determinationCoeff_ = (DoubleVector)determinationCoeff_.Clone() ;	    
			result.numSamples_ = numSamples_;
			result.numComponents_ = numComponents_;
			// mse_ is null until MeanSqrErrorPrediction is first read, so the copy keeps that lazy
			// state.
			result.mse_ = mse_ == null ? null : (DoubleVector) mse_.Clone() ;
			return result ;
		}

		#endregion

        #region Private and internal methods

        //=====================================
        // SetupPls
        //=====================================
        private void SetupPls( PLS2 pls )
        {
            // The sample count comes from the rows of Y and later divides the residual sums of
            // squares.
            numSamples_ = pls.Y.Rows;
            numComponents_ = pls.NumComponents;
            totalSumSquares_ = NMathFunctions.SumOfSquares( pls.Y );
            // Residuals are found by predicting every row of X with the calculator already fitted
            // in pls. The calculator must be fitted before this runs.
            residuals_ = ComputeResiduals( pls.X, pls.Y, pls.Calculator );
            residualsSumSquares_ = ComputeColumnSumOfSquares( residuals_ );   
            // One minus the ratio of residual to total sum of squares, per response column. A
            // column with residual 2.0 and total 8.0 gives 0.75.
            determinationCoeff_ = 1.0 - residualsSumSquares_ /
              totalSumSquares_;
            for ( int i = 0; i < determinationCoeff_.Length; i++ )
            {
                // Clamps the result into [0, 1]. A fit worse than the total gives a negative
                // ratio, which becomes 0. A zero total sum of squares gives NaN or infinity from
                // the division, and the Min and Max calls then decide the stored value.
                determinationCoeff_[i] =
                  Math.Min(1.0, Math.Max(0.0, determinationCoeff_[i] ) );
            }
        }

        //===================================================
        // ComputeResiduals
        //===================================================
        internal static DoubleMatrix ComputeResiduals(DoubleMatrix predictors,
          DoubleMatrix responses, IPLS2Calc calculator)
        {
            // One row for each predictor sample. The predictor and response matrices must have the
            // same number of rows, or the loop reads past the end of the responses or leaves rows
            // at zero.
            DoubleMatrix resids = new DoubleMatrix(predictors.Rows,
              responses.Cols);

            for ( int row = 0; row < predictors.Rows; row++ )
            {
                DoubleVector estimates =
                  calculator.Predict(predictors.Row(row));
                // The prediction must have as many entries as responses has columns, so the
                // subtraction and the row copy line up.
                resids.Row(row)[Slice.All] = responses.Row(row) - estimates;
            }

            return resids;
        }

        //====================================================
        // ComputeColumnSumOfSquares
        //====================================================
        internal static DoubleVector ComputeColumnSumOfSquares(
          DoubleMatrix matrix )
        {
            // Columns with no rows keep a sum of 0.
            DoubleVector sumSquares = new DoubleVector( matrix.Cols );
            for ( int column = 0; column < matrix.Cols; column++ )
            {
                double sum = 0.0;
                for ( int row = 0; row < matrix.Rows; row++ )
                {
                    // This is a raw sum of squares. No mean is subtracted, so each entry is the
                    // squared distance from zero.
                    double squaredEntry = matrix[row, column] *
                      matrix[row, column];
                    sum += squaredEntry;
                }
                sumSquares[column] = sum;
            }
            return sumSquares ;
        }
        #endregion
    }
}
