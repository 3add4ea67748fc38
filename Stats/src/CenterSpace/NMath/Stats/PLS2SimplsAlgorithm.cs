/*
 * Fits a multi-response partial least squares model with SIMPLS and predicts from it. Calculate
 * takes the mean of each X and Y column and works on the centered data. For each component it
 * takes the leading left singular vector of the cross-product S as the weight r. From r it forms
 * the unit score t = X0 r and the loadings p and q. It then deflates S so the next score stays
 * orthogonal to the earlier ones. Predict uses the coefficients B = R Q' built from the stored
 * weights, loadings and means, so Calculate must run before Predict.
 */
using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;
using App.Filters;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Computes a PLS2 model with de Jong's SIMPLS algorithm: each weight vector is the dominant
  /// left singular vector of the cross-product X'Y, deflated so that the scores stay orthogonal.
  /// </summary>
  [Serializable]
  public class PLS2SimplsAlgorithm : IPLS2Calc
  {
    public PLS2SimplsAlgorithm()
    { }

    #region Public Methods and Properties
    //====================================

    override public void Calculate(DoubleMatrix X, DoubleMatrix Y, int numComponents)
    {
      if (X.Rows != Y.Rows)
      {
        throw new MismatchedSizeException("Number of rows in X must equal the number of rows in Y",
          X.Rows, Y.Rows);
      }
      if (numComponents > X.Cols)
      {
        throw new InvalidArgumentException("Number of components must not exceed the number of X variables.");
      }

      isGood_ = true;
      message_ = "Success";
      // Kept so Predict(DoubleMatrix) can size its result to the response count of the last fit.
      numResponseVars_ = Y.Cols;

      DoubleMatrix X0 = MatrixHelpers.CenterColumns(X);
      DoubleMatrix Y0 = MatrixHelpers.CenterColumns(Y);
      // Means of the raw columns, kept so Predict can center a new row the same way and add the
      // response level back.
      predictorMean_ = NMathFunctions.Mean(X);
      responseMean_ = NMathFunctions.Mean(Y);

      R_ = new DoubleMatrix(X.Cols, numComponents);
      T_ = new DoubleMatrix(X.Rows, numComponents);
      P_ = new DoubleMatrix(X.Cols, numComponents);
      Q_ = new DoubleMatrix(Y.Cols, numComponents);
      DoubleMatrix V = new DoubleMatrix(X.Cols, numComponents);

      // S starts as the p x m cross-product of centered X and Y and is deflated in place on each
      // pass. The SVD below therefore sees only what earlier components left.
      DoubleMatrix S = NMathFunctions.TransposeProduct(X0, Y0);
      for (int a = 0; a < numComponents; a++)
      {
        DoubleVector r = new DoubleSVDecomp(S).LeftVector(0);
        DoubleVector t = NMathFunctions.Product(X0, r);

        // Scores have unit length, so X0 is approximated by T * trans(P).
        double tNorm = t.TwoNorm();
        t.Scale(1 / tNorm);
        // r is scaled by the same factor so that t = X0 r still holds after t is normalized.
        r.Scale(1 / tNorm);
        DoubleVector p = NMathFunctions.TransposeProduct(X0, t);
        DoubleVector q = NMathFunctions.TransposeProduct(Y0, t);

        // v is the loading made orthonormal to the earlier ones; removing it from S keeps the
        // next score orthogonal to the earlier scores.
        DoubleVector v = p.Clone();
        for (int b = 0; b < a; b++)
        {
          DoubleVector vb = V.Col(b);
          v -= NMathFunctions.Dot(vb, v) * vb;
        }
        v.Scale(1 / v.TwoNorm());
        // Subtracting v (S'v)' equals (I - v v') S because v has unit length, which removes the
        // direction v from S.
        S -= NMathFunctions.OuterProduct(v, NMathFunctions.TransposeProduct(S, v));

        R_.Col(a)[Slice.All] = r;
        T_.Col(a)[Slice.All] = t;
        P_.Col(a)[Slice.All] = p;
        Q_.Col(a)[Slice.All] = q;
        V.Col(a)[Slice.All] = v;
      }

      // B is p x m. With 4 predictors and 2 responses, Predict maps a 4-element row to 2
      // responses.
      B_ = NMathFunctions.Product(R_, Q_, ProductTransposeOption.TransposeSecond);
    }

    override public bool IsGood
    {
      get { return isGood_; }
    }

    override public string Message
    {
      get { return message_; }
    }

    /// <summary>
    /// PLSR regression coefficients, one column for each response variable, without a constant
    /// term: B = R * trans(Q).
    /// </summary>
    override public DoubleMatrix Coefficients
    {
      get { return B_; }
    }

    override public DoubleMatrix PredictorScores
    {
      get { return T_; }
    }

    override public DoubleMatrix PredictorLoadings
    {
      get { return P_; }
    }

    override public DoubleVector Predict(DoubleVector z)
    {
      return responseMean_ + NMathFunctions.Product(B_.Transpose(), z - predictorMean_);
    }

    override public DoubleMatrix Predict(DoubleMatrix X)
    {
      // Each row of X is predicted on its own through the vector overload.
      DoubleMatrix ret = new DoubleMatrix(X.Rows, numResponseVars_);
      for (int i = 0; i < ret.Rows; i++)
      {
        ret.Row(i)[Slice.All] = Predict(X.Row(i));
      }
      return ret;
    }

    override public object Clone()
    {
      PLS2SimplsAlgorithm clone = new PLS2SimplsAlgorithm();
      clone.isGood_ = isGood_;
      clone.message_ = message_;
      clone.numResponseVars_ = numResponseVars_;
      // B_ is set only by Calculate, so an unfitted instance clones just its status fields.
      if (B_ != null)
      {
        clone.R_ = (DoubleMatrix)R_.Clone();
        clone.T_ = (DoubleMatrix)T_.Clone();
        clone.P_ = (DoubleMatrix)P_.Clone();
        clone.Q_ = (DoubleMatrix)Q_.Clone();
        clone.B_ = (DoubleMatrix)B_.Clone();
        clone.predictorMean_ = (DoubleVector)predictorMean_.Clone();
        clone.responseMean_ = (DoubleVector)responseMean_.Clone();
      }
      return clone;
    }

    #endregion

    #region Private Fields
    //====================

    private DoubleMatrix R_;
    private DoubleMatrix T_;
    private DoubleMatrix P_;
    private DoubleMatrix Q_;
    private DoubleMatrix B_;
    private DoubleVector predictorMean_;
    private DoubleVector responseMean_;

    private string message_ = "No calculation has been done.";
    private int numResponseVars_;
    private bool isGood_;

    #endregion
  }
}
