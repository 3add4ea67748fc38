using System;
using App.Filters;
using CenterSpace.NMath.Core;


namespace CenterSpace.NMath.Stats
{

    /// <summary>
    /// Represents the independent data used during through cross-validation of a PLS
    /// analysis.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <see cref="PLS2CrossValidationData"/> is used by a <see cref="PLS2CrossValidation"/>
    /// object to perform cross-validation analysis of PLS results.  Each instance of
    /// PLS2CrossValidationData represents a mutually exclusive testing and training
    /// set partition of the data.
    /// </para>
    /// </remarks>
    /// <seealso cref="PLS2CrossValidation"/>
    /// <seealso cref="PLS2CrossValidationResult"/>
    [Serializable]
    public class PLS2CrossValidationData : ICloneable
    {
        /// <summary>
        /// These four matrices are filled by SetData. They keep their storage between calls when
        /// the shapes stay the same.
        /// </summary>
        DoubleMatrix predictorTrainingSet_;
        DoubleMatrix responseTrainingSet_;
        DoubleMatrix predictorTestingSet_;
        DoubleMatrix responseTestingSet_;
        int numTrainingDataRows_;
        int numTestingDataRows_;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PLS2CrossValidationData()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PLS2CrossValidationData( DoubleMatrix predictorData,
          DoubleMatrix responseData, Subset testingSubset )
        {
            // Forwards to the overload with scaling turned off.
            SetData( predictorData, responseData, testingSubset );
        }


        /// <summary>
        /// Returns the number of sample rows in the testing data set.
        /// </summary>
        public int NumTestingSamples
        {
            get
            {
                return numTestingDataRows_ ;
            }
        }

        /// <summary>
        /// Returns the number of sample rows in the training data set.
        /// </summary>
        public int NumTrainingSamples
        {
            get
            {
                return numTrainingDataRows_ ;
            }
        }

        /// <summary>
        /// Gets or sets the response training samples.
        /// </summary>
        public DoubleMatrix ResponseTrainingSet
        {
            get
            {
                return responseTrainingSet_ ;
            }
            set
            {
                responseTrainingSet_ = value ;
            }
        }

        /// <summary>
        /// Gets or sets the predictor training samples.
        /// </summary>
        public DoubleMatrix PredictorTrainingSet
        {
            get
            {
                return predictorTrainingSet_ ;
            }
            set
            {
                predictorTrainingSet_ = value ;
            }
        }

        /// <summary>
        /// Gets or sets the response testing samples.
        /// </summary>
        public DoubleMatrix ResponseTestingSet
        {
            get
            {
                return responseTestingSet_;
            }
            set
            {
                responseTestingSet_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the predictor testing samples.
        /// </summary>
        public DoubleMatrix PredictorTestingSet
        {
            get
            {
                return predictorTestingSet_;
            }
            set
            {
                predictorTestingSet_ = value;
            }
        }

        /// <summary>
        /// Returns an object that is a clone of this <see cref="PLS2CrossValidationData"/> instance.
        /// </summary>
        public object Clone()
        {
            // Copies every matrix. It requires that SetData has been called, since each matrix is
            // dereferenced.
            return new PLS2CrossValidationData()
            {
                predictorTrainingSet_ = (DoubleMatrix)
                  this.predictorTrainingSet_.Clone(),
                responseTrainingSet_ = (DoubleMatrix)
                  this.responseTrainingSet_.Clone(),
                predictorTestingSet_ = (DoubleMatrix)
                  this.predictorTestingSet_.Clone(),
                responseTestingSet_ = (DoubleMatrix)
                  this.responseTestingSet_.Clone(),
                numTrainingDataRows_ = this.numTrainingDataRows_,
                numTestingDataRows_ = this.numTestingDataRows_
            };
        }

        /// <summary>
        /// Sets the cross-validation data sets for this
        /// <see cref="PLS2CrossValidationData"/> object.
        /// </summary>
        /// <param name="predictorData">A <c>n x p</c> matrix of the predictor samples.</param>
        /// <param name="responseData">A <c>n x m</c> matrix of the response samples.</param>
        /// <param name="testingSubset">A <see cref="Subset"/> denoting the rows of the
        /// predictor and response data matrix which should be used as the testing
        /// data.  The rows of the dataset that are not denoted by
        /// <paramref name="testingSubset" /> are used as the training data set.</param>
        public void SetData( DoubleMatrix predictorData, DoubleMatrix responseData,
          Subset testingSubset )
        {
            // Scaling is turned off, the same setting PLS2CrossValidation uses.
            SetData(predictorData, responseData, testingSubset, false);
        }


        /// <summary>
        /// Sets the cross-validation data sets for this
        /// <see cref="PLS2CrossValidationData"/> object.
        /// </summary>
        /// <param name="predictorData">A <c>n x p</c> matrix of the predictor samples.</param>
        /// <param name="responseData">A <c>n x m</c> matrix of the response samples.</param>
        /// <param name="testingSubset">A <see cref="Subset"/> denoting the rows of the
        /// predictor and response data matrix which should be used as the testing
        /// data.  The rows of the dataset that are not denoted by
        /// <paramref name="testingSubset" /> are used as the training data set.</param>
        /// <param name="scaleData">Whether the predictor training and testing data
        /// sets should be standardized.</param>
        public void SetData(DoubleMatrix predictorData,
          DoubleMatrix responseData, Subset testingSubset, bool scaleData)
        {
            // Rows line up across predictor and response matrices, so a mismatch is rejected
            // before any matrix is resized.
            if (responseData.Rows != predictorData.Rows)
            {
                throw new MismatchedSizeException
                  ("Response and predictor data matrices must have same number of rows",
                   responseData.Rows, predictorData.Rows);
            }

            numTestingDataRows_ = testingSubset.Length;
            // The training count assumes that subset indices are distinct and in range. A
            // duplicate or out-of-range index makes the counts differ from the rows actually
            // copied, and the copy loop then runs past a matrix's bounds.
            numTrainingDataRows_ = predictorData.Rows - testingSubset.Length;

            // Must run after both counts are set, because it sizes the matrices from them.
            ResizeMatrices(responseData, predictorData);

            // Separate the data into testing and training sets.
            int trainingRow = 0;
            int testingRow = 0;
            Slice allColumns = Slice.All;
            // Rows keep their original relative order inside both the training set and the testing
            // set.
            for (int row = 0; row < predictorData.Rows; row++)
            {
                // Is the row in the testing set?
                if (IsTestingSample(testingSubset, row))
                {
                    predictorTestingSet_[testingRow, allColumns] =
                      predictorData[row, allColumns];
                    responseTestingSet_[testingRow, allColumns] =
                      responseData[row, allColumns];
                    testingRow++;
                }
                else
                {
                    predictorTrainingSet_[trainingRow, allColumns] =
                      predictorData[row, allColumns];
                    responseTrainingSet_[trainingRow, allColumns] =
                      responseData[row, allColumns];
                    trainingRow++;
                }
            }

            // The training set is standardized against its own columns, and the testing set is
            // divided by the same deviations, the scale the model is fitted on.
            if (scaleData)
            {
                MatrixHelpers.StandardizeColumns(predictorTrainingSet_, predictorTestingSet_);
            }
        }

        /// <summary>
        /// Existing matrices are reused when their shape already fits, so a loop over equal-sized
        /// folds allocates only once.
        /// </summary>
        private void ResizeMatrices(DoubleMatrix responseData,
          DoubleMatrix predictorData)
        {
            // Resize the matrices if needed.
            if ((predictorTrainingSet_ == null) ||
              (predictorTrainingSet_.Rows != numTrainingDataRows_) ||
              (predictorTrainingSet_.Cols != predictorData.Cols))
            {
                predictorTrainingSet_ = new DoubleMatrix(numTrainingDataRows_,
                  predictorData.Cols);
            }
            if ((responseTrainingSet_ == null) ||
               (responseTrainingSet_.Rows != numTrainingDataRows_) ||
               (responseTrainingSet_.Cols != responseData.Cols))
            {
                responseTrainingSet_ = new DoubleMatrix(numTrainingDataRows_,
                  responseData.Cols);
            }
            if ((predictorTestingSet_ == null) ||
               (predictorTestingSet_.Rows != numTestingDataRows_) ||
               (predictorTestingSet_.Cols != predictorData.Cols))
            {
                predictorTestingSet_ = new DoubleMatrix(numTestingDataRows_,
                  predictorData.Cols);
            }
            if ((responseTestingSet_ == null) ||
               (responseTestingSet_.Rows != numTestingDataRows_) ||
               (responseTestingSet_.Cols != responseData.Cols))
            {
                responseTestingSet_ = new DoubleMatrix(numTestingDataRows_,
                  responseData.Cols);
            }
        }

        /// <summary>
        /// A linear scan, called once for each data row. The cost is rows times subset length.
        /// </summary>
        internal static bool IsTestingSample(Subset sampleSubset, int sampleNumber)
        {
            for (int i = 0; i < sampleSubset.Length; i++)
            {
                if (sampleSubset[i] == sampleNumber)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
