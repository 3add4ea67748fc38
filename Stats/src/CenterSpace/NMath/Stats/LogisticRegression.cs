using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Binary logistic regression: models the probability of a positive (1) observation as
  /// 1/(1 + exp(-x'b)) for a row x of the regression matrix, and finds the parameters b that
  /// maximize the likelihood of the 0/1 observations, with or without an intercept parameter.
  /// </summary>
  /// <typeparam name="ParameterCalc">Computes the parameters, for example a
  /// <see cref="TrustRegionParameterCalc"/>.</typeparam>
  [Serializable]
  public class LogisticRegression<ParameterCalc> : RegressionBase, ICloneable
    where ParameterCalc : ILogisticRegressionCalc, new()
  {
    /// <summary>
    /// Constructs a logistic regression from a predictor matrix and observations and
    /// calculates its parameters.
    /// </summary>
    /// <param name="predictorMatrix">The predictor values, one row for each observation.</param>
    /// <param name="observations">The observations, each 0 or 1.</param>
    /// <param name="addIntercept">If true, a column of ones is put in front of the
    /// predictor matrix for the intercept parameter.</param>
    /// <exception cref="MismatchedSizeException">
    /// If the number of rows of <paramref name="predictorMatrix"/> is not the number of
    /// observations.
    /// </exception>
    public LogisticRegression( DoubleMatrix predictorMatrix, DoubleVector observations,
      bool addIntercept )
    {
      if( predictorMatrix.Rows != observations.Length )
      {
        throw new MismatchedSizeException( "Number of rows in the predictor matrix is not "
          + "equal to the number of observations.", predictorMatrix.Rows,
          predictorMatrix.Cols, observations.Length );
      }
      SetData( predictorMatrix, observations, addIntercept );
      parameterCalc_ = new ParameterCalc();
      RecalculateParameters();
    }

    private LogisticRegression( LogisticRegression<ParameterCalc> other )
      : base( other )
    {
      parameterCalc_ = (ParameterCalc)other.parameterCalc_.Clone();
    }

    /// <summary>
    /// The parameter calculation object that computed the parameters.
    /// </summary>
    public ParameterCalc ParameterCalculator
    {
      get { return parameterCalc_; }
    }

    /// <summary>
    /// The covariance matrix of the parameters: the inverse of the information matrix at
    /// the calculated parameters.
    /// </summary>
    /// <exception cref="SingularMatrixException">If the information matrix is singular.</exception>
    public DoubleMatrix ParameterCovarianceMatrix
    {
      get { return new DoubleLUFact( parameterCalc_.InformationMatrix ).Inverse(); }
    }

    /// <summary>
    /// The predicted probabilities of a positive observation for the given predictor values.
    /// </summary>
    /// <param name="predictorValues">One row of predictor values for each prediction, without
    /// the intercept column (a matrix with all NumberOfParameters columns is taken whole).</param>
    /// <returns>The predicted probabilities.</returns>
    /// <exception cref="MismatchedSizeException">
    /// If the number of columns of <paramref name="predictorValues"/> is neither the number of
    /// predictors nor the number of parameters.
    /// </exception>
    public DoubleVector PredictedProbabilities( DoubleMatrix predictorValues )
    {
      DoubleVector linear;
      if( predictorValues.Cols == NumberOfParameters )
        linear = NMathFunctions.Product( predictorValues, parameters_ );
      else if( predictorValues.Cols == NumberOfPredictors )
        linear = NMathFunctions.Product( predictorValues, parameters_[new Slice( 1, NumberOfPredictors )] )
          + Intercept;
      else
        throw new MismatchedSizeException( "Number of predictor values is not equal to the "
          + "number of predictors in PredictedProbabilities()." );
      return linear.Apply( z => 1.0 / ( 1.0 + Math.Exp( -z ) ) );
    }

    /// <summary>
    /// The log-likelihood of 0/1 observations y under the logistic model with regression
    /// matrix X and parameters beta: the sum of y_i x_i'beta - ln(1 + exp(x_i'beta)).
    /// </summary>
    /// <param name="X">The regression matrix, one row for each observation.</param>
    /// <param name="beta">The parameters.</param>
    /// <param name="y">The observations.</param>
    /// <returns>The log-likelihood.</returns>
    public static double LogLikelihood( DoubleMatrix X, DoubleVector beta, DoubleVector y )
    {
      DoubleVector linear = NMathFunctions.Product( X, beta );
      double logLikelihood = 0.0;
      for( int i = 0; i < y.Length; i++ )
        logLikelihood += y[i] * linear[i] - ( Math.Max( linear[i], 0.0 ) + Math.Log( 1.0 + Math.Exp( -Math.Abs( linear[i] ) ) ) );
      return logLikelihood;
    }

    /// <summary>
    /// Calculates the parameters from the regression matrix and observations.
    /// </summary>
    /// <remarks>
    /// If the calculation fails, IsGood is false and ParameterCalculationErrorMessage tells why.
    /// </remarks>
    public override void RecalculateParameters()
    {
      parameters_ = parameterCalc_.CalculateParameters( regressionMatrix_, observations_ );
      isGood_ = parameterCalc_.IsGood;
      errorMessage_ = isGood_ ? null : parameterCalc_.CalculationMessage;
    }

    /// <summary>
    /// Returns a deep copy of this regression.
    /// </summary>
    public object Clone()
    {
      return new LogisticRegression<ParameterCalc>( this );
    }

    private ParameterCalc parameterCalc_;
  }
}
