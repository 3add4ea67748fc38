using System;
using CenterSpace.NMath.Analysis;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Specifies the interface for regression methods which
  /// calculates the regression parameters given the predictor matrix
  /// and dependent variable observations.
  /// </summary>
  public interface IRegressionCalculation : ICloneable {
    /// <summary>
    /// Indicates whether the predictor matrix rank is available.
    /// </summary>
    /// <returns><c>True</c> if the rank is available, <c>False</c> otherwise.</returns>
    bool RankAvailable { get; }

    /// <summary>
    /// Returns the rank of the predictor matrix.
    /// </summary>
    /// <returns>Rank of the predictor matrix.</returns>
    /// <exception cref="InvalidOperationException">
    /// This exception is thrown if the rank is not available.
    /// </exception>  
    int Rank { get; }

    /// <summary>
    /// Indicates whether the inverse of the crossproduct matrix is available.
    /// </summary>
    /// <returns><c>True</c> if <c>XTXInv</c> is available, <c>False</c> otherwise</returns>
    bool XTXInvAvailable { get; }

    /// <summary>
    /// Returns the inverse of the crossproduct matrix.
    /// </summary>
    /// <remarks>This matrix can be multiplied by the mean
    /// squared error from the regression to estimate the coefficient
    /// covariance matrix.
    /// </remarks>
    /// <returns>Inverse of the crossproduct matrix.</returns>
    /// <exception cref="InvalidOperationException">
    /// This exception is thrown if <c>XTXInv</c> is not available.
    /// </exception>
    DoubleMatrix XTXInv { get; }

    /// <summary>
    /// Calculate regression parameters for unweighted data.
    /// </summary>
    /// <param name="predictorMatrix">matrix of predictors</param>
    /// <param name="observations">vector of response observations</param>
    /// <returns>vector of parameter estimates</returns>
    /// <exception cref="ArgumentException">
    /// Thrown if row dimension of predictor matrix is not the same
    /// as the dimension of the observation vector.
    /// </exception>
    DoubleVector CalculateParameters( DoubleMatrix predictorMatrix, 
                                      DoubleVector observations );


    /// <summary>
    /// Calculate regression parameters dealing with constants in the
    /// data matrix based on the specification in the last call. 
    /// </summary>
    /// <param name="predictorMatrix">matrix of predictors</param>
    /// <param name="observations">vector of response observations</param>
    /// <param name="dataCleansed"><c>true</c> if the data has been cleansed of 
    /// constants, or <c>false</c> if not</param>
    /// <exception cref="ArgumentException">
    /// Thrown if row dimension of predictor matrix is not the same
    /// as the dimension of the observation vector.
    /// </exception>
    /// <remarks>
    /// <para>
    /// If <c>dataCleansed</c> is <c>true</c>, then preprocessing will not be 
    /// performed on the predictor matrix to determine if it contains constant
    /// columns. It is used when performing a regression
    /// that includes an intercept term in the model; see the remarks for
    /// <see cref="RobustRegressionCalc"/> for an example.
    /// </para>
    /// </remarks>
    DoubleVector CalculateParameters( DoubleMatrix predictorMatrix, DoubleVector observations, bool dataCleansed );
  }
}
