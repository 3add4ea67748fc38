using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// The analysis of variance of a linear regression: regression and residual sums of
  /// squares, their degrees of freedom and mean squares, R squared and the F statistic.
  /// </summary>
  /// <remarks>
  /// With an intercept the regression sum of squares is taken about the (weighted) mean of
  /// the observations and has p - 1 degrees of freedom; without one it is taken about zero
  /// and has p. The residual degrees of freedom are n - p. When they are zero the residual
  /// sum of squares is 0, the mean squared residual is positive infinity and R squared and
  /// F are NaN.
  /// </remarks>
  [Serializable]
  public class LinearRegressionAnova : ICloneable
  {
    /// <summary>
    /// Constructs the analysis of variance of a linear regression.
    /// </summary>
    /// <param name="lr">The linear regression.</param>
    public LinearRegressionAnova( LinearRegression lr )
    {
      Compute( lr.RegressionMatrix, lr.Parameters, lr.Observations, null,
        lr.HasInterceptParameter );
    }

    /// <summary>
    /// Constructs the analysis of variance of a weighted linear regression.
    /// </summary>
    /// <param name="regressionMatrix">The regression matrix; a first column of all ones
    /// stands for the intercept parameter.</param>
    /// <param name="parameters">The regression parameters.</param>
    /// <param name="observations">The observations.</param>
    /// <param name="weights">The weight of each observation.</param>
    /// <exception cref="MismatchedSizeException">
    /// If the sizes of the arguments do not agree.
    /// </exception>
    public LinearRegressionAnova( DoubleMatrix regressionMatrix, DoubleVector parameters,
      DoubleVector observations, DoubleVector weights )
    {
      if( regressionMatrix.Rows != observations.Length || weights.Length != observations.Length )
      {
        throw new MismatchedSizeException( "Number of rows in the regression matrix, "
          + "observations and weights are not all equal." );
      }
      Compute( regressionMatrix, parameters, observations, weights,
        regressionMatrix.Cols > 0 && RegressionBase.FirstColumnIsAllOnes( regressionMatrix ) );
    }

    /// <summary>
    /// The regression (model) sum of squares.
    /// </summary>
    public double RegressionSumOfSquares
    {
      get { return regressionSumOfSquares_; }
    }

    /// <summary>
    /// The residual (error) sum of squares.
    /// </summary>
    public double ResidualSumOfSquares
    {
      get { return residualSumOfSquares_; }
    }

    /// <summary>
    /// The model degrees of freedom.
    /// </summary>
    public int ModelDegreesOfFreedom
    {
      get { return modelDegreesOfFreedom_; }
    }

    /// <summary>
    /// The residual (error) degrees of freedom, n - p.
    /// </summary>
    public int ErrorDegreesOfFreedom
    {
      get { return errorDegreesOfFreedom_; }
    }

    /// <summary>
    /// The regression sum of squares over its degrees of freedom.
    /// </summary>
    public double MeanSquaredRegression
    {
      get { return regressionSumOfSquares_ / modelDegreesOfFreedom_; }
    }

    /// <summary>
    /// The residual sum of squares over its degrees of freedom.
    /// </summary>
    public double MeanSquaredResidual
    {
      get
      {
        if( errorDegreesOfFreedom_ == 0 )
          return Double.PositiveInfinity;
        return residualSumOfSquares_ / errorDegreesOfFreedom_;
      }
    }

    /// <summary>
    /// The share of the total sum of squares that the regression explains.
    /// </summary>
    public double RSquared
    {
      get
      {
        if( errorDegreesOfFreedom_ == 0 )
          return Double.NaN;
        return regressionSumOfSquares_ / ( regressionSumOfSquares_ + residualSumOfSquares_ );
      }
    }

    /// <summary>
    /// R squared adjusted for the number of parameters:
    /// 1 - (1 - R squared) (total degrees of freedom) / (residual degrees of freedom).
    /// </summary>
    public double AdjustedRsquared
    {
      get
      {
        int totalDegreesOfFreedom = modelDegreesOfFreedom_ + errorDegreesOfFreedom_;
        return 1.0 - ( 1.0 - RSquared ) * totalDegreesOfFreedom / errorDegreesOfFreedom_;
      }
    }

    /// <summary>
    /// The F statistic: the mean squared regression over the mean squared residual.
    /// </summary>
    public double FStatistic
    {
      get
      {
        if( errorDegreesOfFreedom_ == 0 )
          return Double.NaN;
        return MeanSquaredRegression / MeanSquaredResidual;
      }
    }

    /// <summary>
    /// The probability that an F distributed variable with the model and residual degrees of
    /// freedom exceeds the F statistic.
    /// </summary>
    public double FStatisticPValue
    {
      get
      {
        if( modelDegreesOfFreedom_ == 0 || errorDegreesOfFreedom_ == 0 )
          return Double.NaN;
        FDistribution fDist = new FDistribution( modelDegreesOfFreedom_, errorDegreesOfFreedom_ );
        return 1.0 - fDist.CDF( FStatistic );
      }
    }

    /// <summary>
    /// Returns a copy of this analysis of variance.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }

    // Fills in the sums of squares and degrees of freedom; weights may be null (all ones).
    private void Compute( DoubleMatrix regressionMatrix, DoubleVector parameters,
      DoubleVector observations, DoubleVector weights, bool hasIntercept )
    {
      int n = observations.Length;
      int p = parameters.Length;
      DoubleVector predicted = NMathFunctions.Product( regressionMatrix, parameters );

      double mean = 0.0;
      if( hasIntercept )
      {
        double sumOfWeights = 0.0;
        for( int i = 0; i < n; i++ )
        {
          double w = weights == null ? 1.0 : weights[i];
          sumOfWeights += w;
          mean += w * observations[i];
        }
        mean /= sumOfWeights;
      }

      regressionSumOfSquares_ = 0.0;
      residualSumOfSquares_ = 0.0;
      for( int i = 0; i < n; i++ )
      {
        double w = weights == null ? 1.0 : weights[i];
        double model = predicted[i] - mean;
        double residual = observations[i] - predicted[i];
        regressionSumOfSquares_ += w * model * model;
        residualSumOfSquares_ += w * residual * residual;
      }

      modelDegreesOfFreedom_ = hasIntercept ? p - 1 : p;
      errorDegreesOfFreedom_ = n - p;
      // With as many parameters as observations the fit is exact; rounding is not reported.
      if( errorDegreesOfFreedom_ == 0 )
        residualSumOfSquares_ = 0.0;
    }

    private double regressionSumOfSquares_;
    private double residualSumOfSquares_;
    private int modelDegreesOfFreedom_;
    private int errorDegreesOfFreedom_;
  }
}
