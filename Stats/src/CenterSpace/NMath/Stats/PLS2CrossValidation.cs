using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Performs a m-fold cross-validation of a PLS analysis.
  /// </summary>
  /// <remarks>
  /// <para>
  /// <see cref="PLS2CrossValidation"/> provides cross-validation capability for
  /// evaluating the effectiveness of PLS models.  The <see cref="PLS2CrossValidation"/>
  /// is used in conjunction with <see cref="ICrossValidationSubsets"/> to 
  /// generate a series of testing and training data sets.  The PLS analysis is
  /// performed for a maximum number of components on each of the training
  /// data sets.  The prediction error for the testing data set is then calculated.
  /// </para>
  /// <para>
  /// The general calling sequence is first perform the cross-validation:
  /// <code>
  /// double[][] predictorData = ... ;
  /// double[][] responseData = ... ;
  /// PLS2 pls = new PLS2(...);  // Or other PLS2 descendant.
  /// PLS2CrossValidation cv = new PLS2CrossValidation( pls.Calculator );
  /// cv.DoCrossValidation( predictorData, responseData, pls.NumComponents );
  /// </code>
  /// Then determine the optimal number of components for the PLS analysis:
  /// <code>
  /// int numComponents = cv.OptimalNumberOfComponents();
  /// </code>
  /// Finally, perform the entire PLS analysis with the optimal number of
  /// number of components:
  /// <code>
  /// PLS2 result = new PLS2(...);  // Or other PLS2 descendant.
  /// result.NumComponents = numComponents;  // Use optimal number of comps.
  /// result.Calculate( predictorData,  responseData );
  /// </code>
  /// </para>
  /// <para>
  /// The default cross-validation subset is a <see cref="LeaveOneOutSubsets"/> for
  /// which each testing subset has exactly one sample.  You may, instead, create a
  /// <see cref="PLS2CrossValidation"/> with a different <see cref="ICrossValidationSubsets"/>
  /// to get a m-fold cross-validation.  That is, the data is divided into m subsets with one
  /// subset as the testing subset and the other m-1 subsets as the training subset.
  /// </para>
  /// <para>
  /// It is possible to employ any of the PLS analysis variants
  /// (<see cref="PLS2NipalsAlgorithm"/>, <see cref="PLS2SimplsAlgorithm"/>) for the analysis
  /// of the training subsets. For example, to perform bootstrapped cross-validation, create a
  /// more complex <see cref="ICrossValidationSubsets"/> implementation (such as decorate the
  /// <see cref="LeaveOneOutSubsets"/> with another implementation that generates a random
  /// subsample of the <see cref="LeaveOneOutSubsets"/>).  Instantiate the
  /// <see cref="PLS2CrossValidation"/> object with the new
  /// <see cref="ICrossValidationSubsets"/>.
  /// </para>
  /// </remarks>
  /// <seealso cref="PLS2"/>
  [Serializable]
    public class PLS2CrossValidation : ICloneable
    {
        /// <summary>
        /// With the default constructor, cross-validation uses leave-one-out subsets and the NIPALS
        /// calculator.
        /// </summary>
        ICrossValidationSubsets subsetGenerator_ = new LeaveOneOutSubsets();
        IPLS2Calc calculator_ = new PLS2NipalsAlgorithm();

        Subset[] testingSubsets_;
        PLS2CrossValidationResult[] results_;

        DoubleVector averageMeanSqrError_;
        bool isGood_;
        string message_;

        /// <summary>
        /// Constructs a <see cref="PLS2CrossValidation"/> object for leave one
        /// out cross-validation.
        /// </summary>
        /// <remarks>By default, <see cref="PLS2CrossValidation"/> employs
        /// calculator of type <see cref="PLS2NipalsAlgorithm"/>.</remarks>
        public PLS2CrossValidation()
        {
        }

        /// <summary>
        /// Constructs a <see cref="PLS2CrossValidation"/> object that uses
        /// a specified [<see cref="ICrossValidationSubsets"/> implementation for
        /// evaluting test subsets.
        /// </summary>
        /// <param name="subsetGenerator">The <see cref="ICrossValidationSubsets"/> used to
        /// generate trianing and testing subsets for cross-validation.</param>
        /// <remarks>By default, <see cref="PLS2CrossValidation"/> employs
        /// calculator of type <see cref="PLS2NipalsAlgorithm"/>.</remarks>
        public PLS2CrossValidation( ICrossValidationSubsets subsetGenerator )
        {
            subsetGenerator_ = subsetGenerator;
        }

        /// <summary>
        /// Constructs a <see cref="PLS2CrossValidation"/> object that uses
        /// a specified [<see cref="ICrossValidationSubsets"/> implementation for
        /// evaluting test subsets.
        /// </summary>
        /// <param name="calculator">The <see cref="IPLS2Calc"/> implementation
        /// used to perform the analysis (calculates the regression coefficients).</param>
        /// <param name="subsetGenerator">The <see cref="ICrossValidationSubsets"/> used to
        /// generate trianing and testing subsets for cross-validation.</param>
        public PLS2CrossValidation( IPLS2Calc calculator,
          ICrossValidationSubsets subsetGenerator )
        {
            subsetGenerator_ = subsetGenerator;
            calculator_ = calculator;
        }

        #region Public members

        /// <summary>
        /// Returns a message describing the outcome of the analysis.
        /// </summary>
        public string Message
        {
            get
            {
                return message_;
            }
        }


        /// <summary>
        /// Returns the validation results for each testing data set.
        /// </summary>
        public PLS2CrossValidationResult[] Results
        {
            get
            {
                return results_;
            }
        }

        /// <summary>
        /// Returns a vector of the mean square error of the cross-validation.
        /// </summary>
        public DoubleVector AverageMeanSqrError
        {
            get
            {
                return averageMeanSqrError_;
            }
        }

        /// <summary>
        /// Returns or sets the cross-validation analysis implementation.
        /// </summary>
        public IPLS2Calc Calculator
        {
            get
            {
                return calculator_;
            }
            set
            {
                calculator_ = value;
            }
        }

        /// <summary>
        /// Returns or sets the implementation of
        /// <see cref="ICrossValidationSubsets"/> used in this cross-validation.
        /// </summary>
        public ICrossValidationSubsets SubsetGenerator
        {
            get
            {
                return subsetGenerator_;
            }
            set
            {
                subsetGenerator_ = value;
            }
        }

        /// <summary>
        /// Whether the analysis is valid.
        /// </summary>
        /// <remarks>
        /// <para>
        /// When <see cref="IsGood"/> is true, the calculation was performed
        /// successfully.  When <see cref="IsGood"/> is false,
        /// something went wrong in the calculation and the results are probably
        /// meaningless. 
        /// </para>
        /// </remarks>
        public bool IsGood
        {
            get
            {
                return isGood_;
            }
        }
        #endregion

        #region Misc. public members

        /// <summary>
        /// Returns a clone of this <see cref="PLS2CrossValidation"/>.
        /// </summary>
        public object Clone()
        {
            PLS2CrossValidation result = new PLS2CrossValidation();
            // The subset generator and the calculator are cloned so that running the copy does not
            // change the state of this instance's calculator.
            result.subsetGenerator_ = (ICrossValidationSubsets)this.subsetGenerator_.Clone();
            result.calculator_ = (IPLS2Calc)this.calculator_.Clone();

            if ( testingSubsets_ != null )
            {
                result.testingSubsets_ = new Subset[testingSubsets_.Length] ;
                for ( int i=0; i<result.testingSubsets_.Length; i++ )
                {
                    result.testingSubsets_[i] = (Subset) testingSubsets_[i].Clone() ;
                }
            }
            if ( results_ != null )
            {
                result.results_ = new PLS2CrossValidationResult[results_.Length] ;
                for ( int i=0; i<result.results_.Length; i++ )
                {
                    result.results_[i] = (PLS2CrossValidationResult)results_[i].Clone() ;
                }
            }
            // The vector reference is copied, not the vector, so the clone and this instance share
            // the same averageMeanSqrError_.
            result.averageMeanSqrError_ = averageMeanSqrError_ ;
            result.isGood_ = isGood_ ;
            result.message_ = message_ == null ? null : String.Copy( message_ ) ;
            return result ;
        }
        #endregion



        #region DoCrossValidation


        /// <summary>
        /// Perform the cross-validation calculation.
        /// </summary>
        /// <param name="X">The <c>n x p</c> predictor matrix.  Each row of <paramref name="X"/>
        /// is a sample of <c>p</c> predictor data.</param>
        /// <param name="Y">The <c>n x m</c> response matrix.  Each row of <paramref name="Y"/>
        /// is a sample of <c>m</c> predictor data.</param>
        /// <param name="numComponents">The maximum number of PLS components to
        /// calculate.</param>
        /// <remarks>
        /// <para>
        /// The number of training data sets is determined by the
        /// <see cref="ICrossValidationSubsets"/> object used with this
        /// <see cref="PLS2CrossValidation"/> (<see cref="SubsetGenerator"/>).  By
        /// default, the <see cref="PLS2CrossValidation"/> employs a
        /// <see cref="LeaveOneOutSubsets"/> object to generate
        /// training and testing data sets.  This will result in <c>n</c> total training
        /// data sets, each having
        /// <c>n-1</c> rows.  Each training data set has
        /// <c>numComponents</c> PLS calculations performed on it.
        ///</para>
        /// <para>
        /// The results of the cross-validation can be extracted from the
        /// <see cref="Results"/> property.  The <see cref="AverageMeanSqrError"/> is
        /// another useful quantity.  The <see cref="AverageMeanSqrError"/> is an <c>m-by-numComponents</c>
        /// matrix whose <c>i</c>-th column is the the mean square prediction error as a function of the
        /// number of PLS components used in the analysis.  The average is taken over the
        /// <c>m</c> components of the PLS analysis.
        /// </para>
        /// <para>
        /// The <see cref="OptimalNumberOfComponents"/> is the number of PLS components that
        /// minimizes the <see cref="AverageMeanSqrError"/>.  The PLS analysis should be redone
        /// on the entire <c>X,Y</c> data set with <see cref="OptimalNumberOfComponents"/>
        /// as the <see cref="PLS2.NumComponents"/> property of the <see cref="PLS2"/> analysis object.
        /// </para>
        /// </remarks>
    public void DoCrossValidation( DoubleMatrix X, DoubleMatrix Y, int numComponents )
    {
      // Uses the calculator held by this instance. That calculator is refitted many times, so
      // after the call it holds the fit for the last training subset.
      DoCrossValidation(X, Y, calculator_, numComponents);
    }

    /// <summary>
    /// Perform the cross-validation calculation.
    /// </summary>
    /// <param name="X">The <c>n x p</c> predictor matrix.  Each row of <paramref name="X"/>
    /// is a sample of <c>p</c> predictor data.</param>
    /// <param name="Y">The <c>n x m</c> response matrix.  Each row of <paramref name="Y"/>
    /// is a sample of <c>m</c> predictor data.</param>
    /// <param name="calculator"><see cref="IPLS2Calc"/> implentation for performing
    /// cross-validation calculations.</param>
    /// <param name="numComponents">The maximum number of PLS components to
    /// calculate.</param>
    /// <remarks>
    /// <para>
    /// The number of training data sets is determined by the
    /// <see cref="ICrossValidationSubsets"/> object used with this
    /// <see cref="PLS2CrossValidation"/> (<see cref="SubsetGenerator"/>).  By
    /// default, the <see cref="PLS2CrossValidation"/> employs a
    /// <see cref="LeaveOneOutSubsets"/> object to generate
    /// training and testing data sets.  This will result in <c>n</c> total training
    /// data sets, each having
    /// <c>n-1</c> rows.  Each training data set has
    /// <c>numComponents</c> PLS calculations performed on it.
    ///</para>
    /// <para>
    /// The results of the cross-validation can be extracted from the
    /// <see cref="Results"/> property.  The <see cref="AverageMeanSqrError"/> is
    /// another useful quantity.  The <see cref="AverageMeanSqrError"/> is an <c>m-by-numComponents</c>
    /// matrix whose <c>i</c>-th column is the the mean square prediction error as a function of the
    /// number of PLS components used in the analysis.  The average is taken over the
    /// <c>m</c> components of the PLS analysis.
    /// </para>
    /// <para>
    /// The <see cref="OptimalNumberOfComponents"/> is the number of PLS components that
    /// minimizes the <see cref="AverageMeanSqrError"/>.  The PLS analysis should be redone
    /// on the entire <c>X,Y</c> data set with <see cref="OptimalNumberOfComponents"/>
    /// as the <see cref="PLS2.NumComponents"/> property of the <see cref="PLS2"/> analysis object.
    /// </para>
    /// </remarks>
    public virtual void DoCrossValidation(DoubleMatrix X, DoubleMatrix Y, IPLS2Calc calculator, int numComponents)
    {
    // Starts as success. Any failing subset below switches it to false and replaces the message.
    isGood_ = true;
    message_ = "Success";

    // Generate training and testing data sets for cross-validation.
    testingSubsets_ = subsetGenerator_.GetTestingSubsets(X, Y);

    // Allocate working space for each cross-validation.
    results_ = new PLS2CrossValidationResult[testingSubsets_.Length];

    // Perform the regression using the entire data set.  This establishes
    // the max number of components that can be used for the calculation
    // of the regression coefficients.
    calculator.Calculate(X, Y, numComponents);

    // Calculate the cross-validation for each constituent data set.
    averageMeanSqrError_ = new DoubleVector(Y.Cols);
    for (int i = 0; i < testingSubsets_.Length; i++)
    {
        // Each result gets its own data object. Predictor scaling is turned off here, so training
        // and testing rows keep their raw values.
        PLS2CrossValidationData data = new PLS2CrossValidationData();
        data.SetData(X, Y, testingSubsets_[i], false);
        results_[i] = new PLS2CrossValidationResult(data,
          calculator, numComponents);
        if (!results_[i].IsGood)
        {
        // The first failure replaces "Success". Later failures are added after it, separated by
        // commas.
        if (isGood_)
        {
            isGood_ = false;
            message_ = results_[i].Message;
        }
        else
        {
            message_ += ", " + results_[i].Message;
        }
        }
        // Subsets that failed still add their error to the running total.
        for (int j = 0; j < averageMeanSqrError_.Length; j++)
        {
        averageMeanSqrError_[j] += results_[i].MeanSqrError[j];
        }
    }
    // This is a plain average over subsets, not weighted by subset size. Two subsets with errors
    // of 1.0 and 3.0 average to 2.0. With no subsets the division is by zero and each entry
    // becomes NaN.
    for (int i = 0; i < averageMeanSqrError_.Length; i++)
    {
        averageMeanSqrError_[i] /=
          testingSubsets_.Length;
    }
    }
    #endregion
    }
}
