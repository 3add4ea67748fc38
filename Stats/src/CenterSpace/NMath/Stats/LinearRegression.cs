using System;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Ordinary least squares linear regression: finds the parameters b that minimize
  /// ||y - Ab|| for a regression matrix A and observations y, with or without an
  /// intercept parameter.
  /// </summary>
  /// <remarks>
  /// The parameters are computed by an <see cref="IRegressionCalculation"/>; the default is
  /// a <see cref="CORegressionCalculation"/>.
  /// </remarks>
  [Serializable]
  public class LinearRegression : RegressionBase, ICloneable
  {
    /// <summary>
    /// Constructs an empty regression; give it data with SetRegressionData.
    /// </summary>
    public LinearRegression()
      : this( new CORegressionCalculation() )
    {
    }

    /// <summary>
    /// Constructs a regression from a regression matrix and observations.
    /// </summary>
    /// <param name="regressionMatrix">The regression matrix, one row for each observation.</param>
    /// <param name="observations">The observations.</param>
    /// <param name="addIntercept">If true, a column of ones is put in front of the
    /// regression matrix for the intercept parameter.</param>
    /// <exception cref="MismatchedSizeException">
    /// If the number of rows of <paramref name="regressionMatrix"/> is not the number of
    /// observations.
    /// </exception>
    public LinearRegression( DoubleMatrix regressionMatrix, DoubleVector observations,
      bool addIntercept )
      : this( regressionMatrix, observations, new CORegressionCalculation(), addIntercept )
    {
    }

    /// <summary>
    /// Constructs a regression from a regression matrix and observations, whose parameters
    /// are computed by the given regression calculation.
    /// </summary>
    /// <param name="regressionMatrix">The regression matrix, one row for each observation.</param>
    /// <param name="observations">The observations.</param>
    /// <param name="regressionMethod">Computes the parameters.</param>
    /// <param name="addIntercept">If true, a column of ones is put in front of the
    /// regression matrix for the intercept parameter.</param>
    /// <exception cref="MismatchedSizeException">
    /// If the number of rows of <paramref name="regressionMatrix"/> is not the number of
    /// observations.
    /// </exception>
    public LinearRegression( DoubleMatrix regressionMatrix, DoubleVector observations,
      IRegressionCalculation regressionMethod, bool addIntercept )
      : this( regressionMethod )
    {
      SetRegressionData( regressionMatrix, observations, addIntercept );
    }

    private LinearRegression( IRegressionCalculation regressionMethod )
    {
      regressionCalculation_ = regressionMethod;
      SetData( new DoubleMatrix( 0, 0 ), new DoubleVector( 0 ), false );
      parameters_ = new DoubleVector( 0 );
    }

    private LinearRegression( LinearRegression other )
      : base( other )
    {
      regressionCalculation_ = (IRegressionCalculation)other.regressionCalculation_.Clone();
      checkData_ = other.checkData_;
    }

    /// <summary>
    /// If true (the default), the regression calculation is free to look for constant
    /// columns in the regression matrix; if false, the data are taken as already cleansed.
    /// </summary>
    public bool CheckData
    {
      get { return checkData_; }
      set { checkData_ = value; }
    }

    /// <summary>
    /// The variance of the model: the residual sum of squares divided by the residual
    /// degrees of freedom, n - p.
    /// </summary>
    public double Variance
    {
      get
      {
        DoubleVector residuals = Residuals;
        return NMathFunctions.Dot( residuals, residuals ) /
          ( NumberOfObservations - NumberOfParameters );
      }
    }

    /// <summary>
    /// The residuals: the observations less the predicted observations.
    /// </summary>
    public DoubleVector Residuals
    {
      get { return observations_ - NMathFunctions.Product( regressionMatrix_, parameters_ ); }
    }

    /// <summary>
    /// The inverse of the crossproduct matrix X'X of the regression matrix X.
    /// </summary>
    /// <remarks>
    /// Taken from the regression calculation where it has it, else computed from X'X.
    /// </remarks>
    /// <exception cref="SingularMatrixException">If X'X is singular.</exception>
    public DoubleMatrix XTXInv
    {
      get
      {
        if( regressionCalculation_.XTXInvAvailable )
          return regressionCalculation_.XTXInv;
        DoubleLUFact fact = new DoubleLUFact(
          NMathFunctions.TransposeProduct( regressionMatrix_, regressionMatrix_ ) );
        if( fact.IsSingular )
          throw new SingularMatrixException( "XTX is singular; the regression matrix is not of full rank." );
        return fact.Inverse();
      }
    }

    /// <summary>
    /// Replaces the data of this regression and recalculates the parameters.
    /// </summary>
    /// <param name="regressionMatrix">The regression matrix, one row for each observation.</param>
    /// <param name="observations">The observations.</param>
    /// <param name="addIntercept">If true, a column of ones is put in front of the
    /// regression matrix for the intercept parameter.</param>
    /// <exception cref="MismatchedSizeException">
    /// If the number of rows of <paramref name="regressionMatrix"/> is not the number of
    /// observations.
    /// </exception>
    public void SetRegressionData( DoubleMatrix regressionMatrix, DoubleVector observations,
      bool addIntercept )
    {
      if( regressionMatrix.Rows != observations.Length )
      {
        throw new MismatchedSizeException( "Number of rows in the regression matrix is not "
          + "equal to the number of observations.", regressionMatrix.Rows,
          regressionMatrix.Cols, observations.Length );
      }
      SetData( regressionMatrix, observations, addIntercept );
      RecalculateParameters();
    }

    /// <summary>
    /// The predicted observations for the given predictor values.
    /// </summary>
    /// <param name="predictorValues">One row of predictor values for each prediction, without
    /// the intercept column (a matrix with all NumberOfParameters columns is taken whole).</param>
    /// <returns>The predicted observations.</returns>
    /// <exception cref="MismatchedSizeException">
    /// If the number of columns of <paramref name="predictorValues"/> is neither the number of
    /// predictors nor the number of parameters.
    /// </exception>
    public DoubleVector PredictedObservations( DoubleMatrix predictorValues )
    {
      if( predictorValues.Cols == NumberOfParameters )
        return NMathFunctions.Product( predictorValues, parameters_ );
      if( predictorValues.Cols != NumberOfPredictors )
      {
        throw new MismatchedSizeException( "Number of predictor values is not equal to the "
          + "number of predictors in PredictedObservations()." );
      }
      return NMathFunctions.Product( predictorValues, parameters_[new Slice( 1, NumberOfPredictors )] )
        + Intercept;
    }

    /// <summary>
    /// The standardized coefficient of a parameter: its value times the standard deviation
    /// of its column of the regression matrix over the standard deviation of the observations.
    /// </summary>
    /// <param name="i">Index of the parameter.</param>
    /// <returns>The standardized coefficient; 0 for the intercept parameter.</returns>
    public double GetStandardizedCoefficient( int i )
    {
      return parameters_[i] * StatsFunctions.StandardDeviation( regressionMatrix_.Col( i ) ) /
        StatsFunctions.StandardDeviation( observations_ );
    }

    /// <summary>
    /// Calculates the parameters from the regression matrix and observations.
    /// </summary>
    /// <remarks>
    /// If the calculation fails, IsGood is false and ParameterCalculationErrorMessage tells why.
    /// </remarks>
    public override void RecalculateParameters()
    {
      try
      {
        if( checkData_ )
          parameters_ = regressionCalculation_.CalculateParameters( regressionMatrix_, observations_ );
        else
          parameters_ = regressionCalculation_.CalculateParameters( regressionMatrix_, observations_, true );
        isGood_ = true;
        errorMessage_ = null;
      }
      catch( NMathException e )
      {
        parameters_ = new DoubleVector( NumberOfParameters, Double.NaN );
        isGood_ = false;
        errorMessage_ = e.Message;
      }
    }

    /// <summary>
    /// Returns a deep copy of this regression.
    /// </summary>
    public object Clone()
    {
      return new LinearRegression( this );
    }

    private IRegressionCalculation regressionCalculation_;
    private bool checkData_ = true;
  }
}
