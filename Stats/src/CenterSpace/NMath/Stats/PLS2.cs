using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A PLS2 regression model: fits the predictor matrix X to the response matrix Y with a given
  /// number of components through an <see cref="IPLS2Calc"/>, and predicts responses.
  /// </summary>
  /// <seealso cref="PLS2NipalsAlgorithm"/>
  /// <seealso cref="PLS2SimplsAlgorithm"/>
  /// <seealso cref="PLS2Anova"/>
  [Serializable]
  public class PLS2
  {
    /// <summary>
    /// Constructs a PLS2 model that fits with the given calculator.
    /// </summary>
    /// <param name="calculator">The algorithm that computes the components.</param>
    public PLS2( IPLS2Calc calculator )
    {
      calculator_ = calculator;
    }

    /// <summary>
    /// Constructs a PLS2 model and fits X to Y with the given number of components.
    /// </summary>
    /// <param name="calculator">The algorithm that computes the components.</param>
    /// <param name="X">The n x p predictor matrix, one sample a row.</param>
    /// <param name="Y">The n x m response matrix, one sample a row.</param>
    /// <param name="numComponents">The number of components.</param>
    public PLS2( IPLS2Calc calculator, DoubleMatrix X, DoubleMatrix Y, int numComponents )
      : this( calculator )
    {
      Calculate( X, Y, numComponents );
    }

    /// <summary>
    /// The algorithm that computes the components.
    /// </summary>
    public IPLS2Calc Calculator
    {
      get { return calculator_; }
    }

    /// <summary>
    /// The predictor matrix of the last fit.
    /// </summary>
    public DoubleMatrix X
    {
      get { return x_; }
    }

    /// <summary>
    /// The response matrix of the last fit.
    /// </summary>
    public DoubleMatrix Y
    {
      get { return y_; }
    }

    /// <summary>
    /// The number of components of the last fit.
    /// </summary>
    public int NumComponents
    {
      get { return numComponents_; }
    }

    /// <summary>
    /// Fits X to Y with the given number of components.
    /// </summary>
    /// <param name="X">The n x p predictor matrix, one sample a row.</param>
    /// <param name="Y">The n x m response matrix, one sample a row.</param>
    /// <param name="numComponents">The number of components.</param>
    public void Calculate( DoubleMatrix X, DoubleMatrix Y, int numComponents )
    {
      calculator_.Calculate( X, Y, numComponents );
      x_ = X;
      y_ = Y;
      numComponents_ = numComponents;
    }

    /// <summary>
    /// Predicts the responses of one predictor row.
    /// </summary>
    public DoubleVector Predict( DoubleVector z )
    {
      return calculator_.Predict( z );
    }

    /// <summary>
    /// Predicts the responses of each predictor row.
    /// </summary>
    public DoubleMatrix Predict( DoubleMatrix Z )
    {
      return calculator_.Predict( Z );
    }

    private IPLS2Calc calculator_;
    private DoubleMatrix x_;
    private DoubleMatrix y_;
    private int numComponents_;
  }
}
