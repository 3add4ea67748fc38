using System;
using CenterSpace.NMath.Analysis;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Specifies the interface for regression methods which
  /// calculates the regression parameters given the predictor matrix
  /// and dependent variable observations.
  /// </summary>
  public interface ILogisticRegressionCalc : ICloneable {
    /// <summary>
    /// The information matrix from the last calculation, or
    /// null if none.
    /// </summary>
    /// <remarks>
    /// The information matrix is the inverse of the covariance 
    /// matrix.
    /// </remarks>
    DoubleMatrix InformationMatrix { get; }

    /// <summary>
    /// Calculate regression parameters.
    /// </summary>
    /// <param name="X">matrix of predictors</param>
    /// <param name="observations">vector of response observations</param>
    /// <returns>vector of parameter estimates</returns>
    /// <exception cref="ArgumentException">
    /// Thrown if row dimension of the predictor matrix is not the same
    /// as the dimension of the observation vector.
    /// </exception>
    DoubleVector CalculateParameters( DoubleMatrix X, 
                                      DoubleVector observations );

    /// <summary>
    /// Was the last calculation successful?
    /// </summary>
    /// <returns><c>true</c> if the last calculation was successful, <c>false</c> otherwise.</returns>
    bool IsGood
    { get; }

    /// <summary>
    /// The message associated with the last calculation.
    /// </summary>
    string CalculationMessage
    { get; }
  }
}
