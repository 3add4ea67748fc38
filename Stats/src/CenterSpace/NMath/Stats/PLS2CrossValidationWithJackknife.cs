using System;
using App.Filters;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a cross-validation algorithm using the jacknife.
  /// </summary>
  [Serializable]
  public class PLS2CrossValidationWithJackknife : ICloneable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PLS2CrossValidationWithJackknife"/> class.
    /// </summary>
    public PLS2CrossValidationWithJackknife()
    {}

    /// <summary>
    /// Initializes a new instance of the <see cref="PLS2CrossValidationWithJackknife"/> class.
    /// </summary>
    public PLS2CrossValidationWithJackknife( bool scale )
    {
      scale_ = scale;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PLS2CrossValidationWithJackknife"/> class.
    /// </summary>
    public PLS2CrossValidationWithJackknife( ICrossValidationSubsets subsetGenerator )
    {
      subsetGenerator_ = subsetGenerator;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PLS2CrossValidationWithJackknife"/> class.
    /// </summary>
    public PLS2CrossValidationWithJackknife( IPLS2Calc calculator, ICrossValidationSubsets subsetGenerator )
    {
      subsetGenerator_ = subsetGenerator;
      calculator_ = calculator;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PLS2CrossValidationWithJackknife"/> class.
    /// </summary>
    public PLS2CrossValidationWithJackknife( ICrossValidationSubsets subsetGenerator, bool scale, bool useMean )
      : this( subsetGenerator )
    {
      scale_ = scale;
      useMean_ = useMean;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PLS2CrossValidationWithJackknife"/> class.
    /// </summary>
    public PLS2CrossValidationWithJackknife( ICrossValidationSubsets subsetGenerator, bool scale )
      : this( subsetGenerator )
    {
      scale_ = scale;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PLS2CrossValidationWithJackknife"/> class.
    /// </summary>
    public PLS2CrossValidationWithJackknife( IPLS2Calc calculator, ICrossValidationSubsets subsetGenerator, bool scale, bool useMean )
      : this( calculator, subsetGenerator )
    {
      scale_ = scale;
      useMean_ = useMean;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PLS2CrossValidationWithJackknife"/> class.
    /// </summary>
    public PLS2CrossValidationWithJackknife( IPLS2Calc calculator, ICrossValidationSubsets subsetGenerator, bool scale )
      : this( calculator, subsetGenerator )
    {
      scale_ = scale;
    }

    #region Properties

    /// <summary>
    /// Gets or sets whether to compute the model coefficient variances 
    /// from the mean of the model coefficients of the subsets.
    /// </summary>
    public bool UseMeans
    {
      get { return useMean_; }
      set { useMean_ = value; }
    }

    /// <summary>
    /// If true the data descriptor matrix has each column scaled to have mean zero and unit
    /// variance and the dependent data is scaled to have mean zero and unit variance before the
    /// partial least squares algorithm run. Otherwise there is no scaling.
    /// </summary>
    public bool Scale
    {
      get { return scale_; }
      set { scale_ = value; }
    }

    /// <summary>
    /// Gets the output coefficient variances.
    /// </summary>
    public DoubleMatrix CoefficientVariance
    {
      get { return coefficientVariance_; }
    }

    /// <summary>
    /// Gets the message describing the outcome of the cross-validation.
    /// </summary>
    public string Message
    {
      get { return message_; }
    }

    /// <summary>
    /// Gets the results of individual cross-validation calculations.
    /// </summary>
    public PLS2CrossValidationResult[] Results
    {
      get { return results_; }
    }

    /// <summary>
    /// Gets the average mean squared error for testing sets.
    /// </summary>
    public DoubleVector AverageMeanSqrError
    {
      get { return averageMeanSqrError_; }
    }

    /// <summary>
    /// Gets and sets the calculator used by the class.
    /// </summary>
    public IPLS2Calc Calculator
    {
      get { return calculator_; }
      set { calculator_ = value; }
    }

    /// <summary>
    /// Gets and sets the subset generator.
    /// </summary>
    public ICrossValidationSubsets SubsetGenerator
    {
      get { return subsetGenerator_; }
      set { subsetGenerator_ = value; }
    }

    /// <summary>
    /// Gets whether cross-validation algorithm was successful or not.
    /// </summary>
    public bool IsGood
    {
      get { return isGood_; }
    }

    /// <summary>
    /// Gets the full fit coefficients matrix.
    /// </summary>
    public DoubleMatrix Coefficients
    {
      get { return fullModelCoefficients_; }
    }
    #endregion

    /// <summary>
    /// Returns upper and lower limits for confidence intervals on
    /// the model coefficients. The limits are based on Student's t distribution using 
    /// (numSubsets - 1) degrees of freedom for a two-tailed test with confidence level 1-alpha.
    /// </summary>
    /// <remarks>
    /// If the confidence interval covers zero, the hypothesis that its true value is zero cannot
    /// be rejected at the 100(1-alpha)% confidence level.
    /// </remarks>
    /// <param name="alpha">A value between 0 and 1, exclusive. (1-alpha) is the confidence level.
    /// Often alpha is chosen to be 0.05.</param>
    public Interval[,] CoefficientConfidenceIntervals( double alpha )
    {
      // Only valid after DoCrossValidation has set the testing subsets, coefficients and
      // variances; with one subset df is zero.
      int df = testingSubsets_.Length - 1; // degrees of freedom
      int p = fullModelCoefficients_.Cols; // number of columns in full model coefficient matrix
      int k = fullModelCoefficients_.Rows; // number of rows in full model coefficient matrix
      // The inverse CDF at alpha/2 is negative, so its absolute value gives the two-tailed
      // critical value.
      double critical_value = Math.Abs( new TDistribution( df ).InverseCDF( alpha / 2.0 ) );
      Interval[,] limits = new Interval[k, p];
      for ( int i = 0; i < k; i++ )
      {
        for ( int j = 0; j < p; j++ )
        {
          // Half-width is the jackknife standard error times t; each interval is centred on the
          // full-model coefficient rather than the subset mean.
          double d = Math.Sqrt( coefficientVariance_[i, j] ) * critical_value;
          double midpoint = fullModelCoefficients_[i, j];
          limits[i, j] = new Interval( midpoint - d, midpoint + d, Interval.Type.Closed );
        }
      }
      return limits;
    }

    #region ICloneable Members

    /// <summary>
    /// Returns a deep copy of the <see cref="PLS2CrossValidationWithJackknife"/> object.
    /// </summary>
    /// <returns>A clone of the current <see cref="PLS2CrossValidationWithJackknife"/> object.</returns>
    public object Clone()
    {
      PLS2CrossValidationWithJackknife dup = new PLS2CrossValidationWithJackknife();
      dup.subsetGenerator_ = (ICrossValidationSubsets) subsetGenerator_.Clone();
      dup.calculator_ = (IPLS2Calc) calculator_.Clone();
      if ( testingSubsets_ != null )
      {
        dup.testingSubsets_ = new Subset[testingSubsets_.Length];
        for ( int i = 0; i < dup.testingSubsets_.Length; i++ )
        {
          dup.testingSubsets_[i] = (Subset) testingSubsets_[i].Clone();
        }
      }
      if ( results_ != null )
      {
        dup.results_ = new PLS2CrossValidationResult[results_.Length];
        for ( int i = 0; i < dup.results_.Length; i++ )
        {
          dup.results_[i] = (PLS2CrossValidationResult) results_[i].Clone();
        }
      }
      // The error vector is shared with the original rather than copied.
      dup.averageMeanSqrError_ = averageMeanSqrError_;
      dup.isGood_ = isGood_;
      dup.message_ = ( message_ != null ) ? String.Copy( message_ ) : null;
      dup.scale_ = scale_;
      dup.useMean_ = useMean_;
      dup.coefficientVariance_ = ( coefficientVariance_ != null ) ? (DoubleMatrix) coefficientVariance_.Clone() : null;
      dup.fullModelCoefficients_ = ( fullModelCoefficients_ != null ) ? (DoubleMatrix) fullModelCoefficients_.Clone() : null;
      return dup;
    }

    #endregion

    public void DoCrossValidation( DoubleMatrix X, DoubleMatrix Y, int numComponents )
    {
      DoCrossValidation( X, Y, calculator_, numComponents );
    }

    public void DoCrossValidation( DoubleMatrix X, DoubleMatrix Y, IPLS2Calc calculator, int numComponents )
    {
      isGood_ = true;
      message_ = "Success";
      // Subsets are built from the unscaled data; only the row counts matter here.
      testingSubsets_ = subsetGenerator_.GetTestingSubsets( X, Y );
      results_ = new PLS2CrossValidationResult[testingSubsets_.Length];
      DoubleMatrix x = null;
      DoubleMatrix y = null;
      if ( scale_ )
      {
        // Standardized copies are made once and every subset is cut from them, so the caller's X
        // and Y are left unchanged.
        x = StandardizeCopy( X );
        y = StandardizeCopy( Y );
        // The full model is fitted first, and its coefficients are cloned before each subset fit
        // reuses the same calculator.
        calculator.Calculate( x, y, numComponents );
      }
      else
      {
        calculator.Calculate( X, Y, numComponents );
      }
      fullModelCoefficients_ = getCoefficients( calculator );
      averageMeanSqrError_ = new DoubleVector( Y.Cols );
      DoubleMatrix[] subsetModelCoefficients = new DoubleMatrix[testingSubsets_.Length];
      for ( int i = 0; i < testingSubsets_.Length; i++ )
      {
        // Each result gets its own data object.
        PLS2CrossValidationData data = new PLS2CrossValidationData();
        if ( scale_ )
        {
          data.SetData( x, y, testingSubsets_[i] );
          // Under scaling, the training predictors of each subset are standardized again after the
          // split, and the testing predictors with the training set's means and deviations.
          Tuple<DoubleVector, DoubleVector> meanSd = MatrixFunctions2.CenterAndScaleColumns( data.PredictorTrainingSet );
          data.PredictorTestingSet = MatrixFunctions2.Scale( data.PredictorTestingSet, meanSd.Item1, meanSd.Item2 );
        }
        else
        {
          data.SetData( X, Y, testingSubsets_[i] );
        }
        results_[i] = new PLS2CrossValidationResult( data, calculator, numComponents );
        // Must run right after each subset fit, since the next fit overwrites the calculator's
        // coefficients; the result is a clone.
        subsetModelCoefficients[i] = getCoefficients( calculator );
        if ( !results_[i].IsGood )
        {
          // The first failure replaces "Success" and later failures are appended with commas,
          // while isGood_ stays false.
          if ( isGood_ )
          {
            isGood_ = false;
            message_ = results_[i].Message;
          }
          else
          {
            message_ = message_ + ", " + results_[i].Message;
          }
        }
        for ( int j = 0; j < averageMeanSqrError_.Length; j++ )
        {
          averageMeanSqrError_[j] += results_[i].MeanSqrError[j];
        }
      }
      for ( int j = 0; j < averageMeanSqrError_.Length; j++ )
      {
        // Averages over subsets; this divides by zero if the generator returned no subsets.
        averageMeanSqrError_[j] /= testingSubsets_.Length;
      }
      // The jackknife spread is measured either around the mean of the subset coefficients or
      // around the full-model coefficients.
      if ( useMean_ )
      {
        DoubleMatrix avCoefficients = getMean( subsetModelCoefficients );
        coefficientVariance_ = getVariance( subsetModelCoefficients, avCoefficients );
      }
      else
      {
        coefficientVariance_ = getVariance( subsetModelCoefficients, fullModelCoefficients_ );
      }
    }
    private static DoubleMatrix getCoefficients( IPLS2Calc calculator )
    {
      DoubleMatrix returnValue = null;
      if ( calculator is PLS2NipalsAlgorithm )
        returnValue = ( (PLS2NipalsAlgorithm) calculator ).Coefficients;
      else if ( calculator is PLS2SimplsAlgorithm )
        returnValue = ( (PLS2SimplsAlgorithm) calculator ).Coefficients;
      // Cloning keeps the stored coefficients apart from the calculator's later fits; any other
      // calculator type throws.
      if ( returnValue != null ) { return (DoubleMatrix) returnValue.Clone(); }
      throw new NMathException( "PLS2CrossValidationWithJackknife is only supported for calculators\n" +
        "PLS2NipalsAlgorithm and PLS2SimplsAlgorithm" );
    }

    //Jackknife variance estimate for each element: ((n-1)/n) times the sum of the squared
    //deviations of the n matrices from the given center matrix.
    private static DoubleMatrix getVariance( DoubleMatrix[] data, DoubleMatrix mean )
    {
      // Matrices are assumed to share data[0]'s shape and the center's shape; no check is made
      // here.
      if ( data == null || data.Length == 0 ) { return new DoubleMatrix(); }
      int rows = data[0].Rows;
      int cols = data[0].Cols;
      double n = data.Length;
      // Example: 5 subsets whose squared deviations sum to 0.2 give 0.8 * 0.2 = 0.16.
      double scale = ( n - 1.0 ) / n;
      DoubleMatrix returnValue = new DoubleMatrix( rows, cols );
      for ( int i = 0; i < rows; i++ )
      {
        for ( int j = 0; j < cols; j++ )
        {
          double sqrsum = 0;
          for ( int k = 0; k < data.Length; k++ )
          {
            double diff = data[k][i, j] - mean[i, j];
            sqrsum += diff * diff;
          }
          returnValue[i, j] = scale * sqrsum;
        }
      }
      return returnValue;
    }

    /***
     *   The increment matrix must have the same number of rows and columns as the matrix that is incremented.
     *   This routine increments by adding the matrix elements.
     ***/
    private static void increment( DoubleMatrix incrementMatrix, DoubleMatrix incrementedMatrix )
    {
      if ( incrementMatrix.Cols != incrementedMatrix.Cols || incrementMatrix.Rows != incrementedMatrix.Rows )
      {
        throw new MismatchedSizeException( "Increment Matrix", incrementMatrix.Rows, incrementMatrix.Cols,
          incrementedMatrix.Rows, incrementedMatrix.Cols );
      }
      for ( int i = 0; i < incrementMatrix.Cols; ++i )
      {
        NMathKernel.Kernel.Add( incrementMatrix.Rows, incrementMatrix.Col( i ).DataBlock,
          incrementMatrix.Col( i ).Stride, incrementedMatrix.Col( i ).DataBlock, incrementedMatrix.Col( i ).Stride );
      }
    }

    //Same as matlab function 'mean', works on a collection of matrices returning the mean matrix.
    private static DoubleMatrix getMean( DoubleMatrix[] data )
    {
      if ( data == null || data.Length == 0 ) { return new DoubleMatrix(); }
      int rows = data[0].Rows;
      int cols = data[0].Cols;
      double n = data.Length;
      DoubleMatrix returnValue = null;
      for ( int whichMatrix = 0; whichMatrix < data.Length; whichMatrix++ )
      {
        DoubleMatrix thisMatrix = data[whichMatrix];
        if ( thisMatrix.Rows != rows || thisMatrix.Cols != cols )
        {
          throw new InvalidArgumentException( "Variance: all matrices must have the same dimensions." );
        }
        if ( returnValue == null )
        {
          // The first matrix is cloned as the accumulator so the inputs are not changed by the
          // running sum.
          returnValue = (DoubleMatrix) thisMatrix.Clone();
        }
        else
        {
          increment( thisMatrix, returnValue );
        }
      }
      returnValue.Scale( 1.0 / n );
      return returnValue;
    }

    //Returns a copy of the matrix with its columns standardized.
    internal static DoubleMatrix StandardizeCopy( DoubleMatrix matrix )
    {
      DoubleMatrix returnValue = (DoubleMatrix) matrix.Clone();
      MatrixHelpers.StandardizeColumns( returnValue );
      return returnValue;
    }

    private ICrossValidationSubsets subsetGenerator_ = new LeaveOneOutSubsets();
    private IPLS2Calc calculator_ = new PLS2NipalsAlgorithm();
    private Subset[] testingSubsets_;
    private PLS2CrossValidationResult[] results_;
    private DoubleVector averageMeanSqrError_;
    private bool isGood_;
    private string message_;
    private bool scale_;
    private bool useMean_;
    private DoubleMatrix fullModelCoefficients_;
    private DoubleMatrix coefficientVariance_;
  }
}
