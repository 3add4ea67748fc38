using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
  /// Represents the results of the cross validation for PLS
  /// analysis based on one set of testing and training data sets.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Instances of this class are produced by <see cref="PLS2CrossValidation"/> objects
  /// performing a cross-validation analysis.
  /// </para>
  /// <para>
  /// Each PLS calculation for cross-validation analysis is performed by a
  /// <see cref="PLS2NipalsAlgorithm"/> object which is a class implementing the <see cref="IPLS2Calc"/>
  /// interface.  The default calculator is <see cref="PLS2NipalsAlgorithm"/>, but it may
  /// be changed to <see cref="PLS2SimplsAlgorithm"/> for different performance/memory usage
  /// in the cross-validation.  (see comments on <see cref="PLS2SimplsAlgorithm"/> and
  /// <see cref="PLS2NipalsAlgorithm"/> for detailed information about the performance
  ///  characteristics of the implementations).
  /// </para>
  /// </remarks>
  /// <seealso cref="PLS2CrossValidation"/>
  /// <seealso cref="PLS2CrossValidationData"/>
  [Serializable]
    public class PLS2CrossValidationResult : ICloneable
    {
        PLS2CrossValidationData crossValidationData_;
        DoubleVector meanSqrError_;
        bool isGood_;
        string message_;

        #region Constructors

        // Constructor
        /// <summary>
        /// Constructs a <see cref="PLS2CrossValidationResult"/> instance.
        /// </summary>
        /// <param name="data">The <see cref="PLS2CrossValidationData"/> instance which
        /// has data for both the training and testing data sets.</param>
        public PLS2CrossValidationResult( PLS2CrossValidationData data,
          IPLS2Calc calculator, int numComponents )
        {
            // Copy data to the output class.
            crossValidationData_ = data;

            // Perform the calculation on the current subset.
            calculator.Calculate(data.PredictorTrainingSet,
                                data.ResponseTrainingSet, numComponents);
            // The calculator is shared and refitted for every subset. IsGood and Message are read
            // straight away, before the next subset overwrites them.
            isGood_ = calculator.IsGood;
            message_ = calculator.Message;

            // Compute residuals and associated quantities based on the
            // predictor testing data set.
			DoubleMatrix residuals = PLS2Anova.ComputeResiduals( data.PredictorTestingSet,
              data.ResponseTestingSet, calculator ) ;

            // Testing residuals come from the calculator fitted on this subset's training rows
            // only.
            meanSqrError_ = PLS2Anova.ComputeColumnSumOfSquares( residuals );
            for ( int i = 0; i < meanSqrError_.Length; i++ )
            {
                // Divides by the number of testing rows to turn the sum into a mean. With one
                // held-out row the value is simply the squared error. An empty testing subset
                // divides by zero.
                meanSqrError_[i] /= data.NumTestingSamples;
            }
        }

        #endregion


        /// <summary>
        /// Used only by Clone, which sets every field.
        /// </summary>
        private PLS2CrossValidationResult()
        {

        }

        /// <summary>
        /// Returns the <see cref="PLS2CrossValidationData"/> instance which has the
        /// training and testing data set used for this cross-validation.
        /// </summary>
        public PLS2CrossValidationData CrossValidationData
        {
            get { return crossValidationData_; }
        }

        /// <summary>
        /// The cross-validation prediction error for the testing data set.
        /// </summary>
        public DoubleVector MeanSqrError
        {
            get { return meanSqrError_; }
        }


        /// <summary>
        /// <c>true</c> if this analysis returned successfully.  <c>false</c> otherwise.
        /// </summary>
        public bool IsGood
        {
            get { return isGood_; }
        }

        /// <summary>
        /// Returns a <c>string</c> with the messaged returned by the
        /// PLS analysis.
        /// </summary>
        public string Message
        {
            get { return message_; }
        }

        #region Misc public methods

        /// <summary>
        /// Creates a deep full clone of this <see cref="PLS2CrossValidationResult"/>.
        /// </summary>
        public object Clone()
        {
            PLS2CrossValidationResult result = new PLS2CrossValidationResult();
            // Deep-copies the data. In the original, several results can share one data object,
            // but each clone gets its own copy.
            result.crossValidationData_ = (PLS2CrossValidationData)
              crossValidationData_.Clone() ;
            result.meanSqrError_ = (DoubleVector) this.meanSqrError_.Clone() ;
            result.isGood_ = isGood_ ;
            result.message_ = String.Copy( message_ ) ;
            return result ;
        }
        #endregion
    }
}
