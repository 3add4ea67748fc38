/*
 * Fits a partial least squares regression of several response columns on several predictor columns
 * using the NIPALS method, and predicts responses for new predictor rows. Calculate first calls
 * Check, which validates sizes, clears cached products, allocates the result matrices and centers
 * copies of X and Y. Then, for each component, FindScoresForResponse runs a power iteration that
 * writes into columns of W_, T_, Q_ and U_, and Calculate deflates the residuals. The result
 * properties, Coefficients and Predict all read this stored state, so Calculate must run first; B_
 * and CQT_ are built lazily.
 */
using System;
using CenterSpace.NMath.Core;
using App.Filters;

namespace CenterSpace.NMath.Stats
{
  [Serializable]
  public class PLS2NipalsAlgorithm : IPLS2Calc
  {
    /// <summary>
    /// Result fields stay null until Calculate runs, so Predict and most result properties are
    /// unusable before then.
    /// </summary>
    public PLS2NipalsAlgorithm()
    { }

    #region Public Methods and Properties
    //====================================

    #region Performing the calculation

    override public void Calculate(DoubleMatrix X, DoubleMatrix Y, int numComponents)
    {
      // Status is reset before Check, so a failure from an earlier fit is dropped;
      // FindScoresForResponse sets it false if a component does not converge.
      isGood_ = true;
      message_ = "Success";

      Check(X, Y, numComponents);

      Slice k1 = Slice.All;
      // c is the diagonal of C_, so writing c[j] stores the inner-relation coefficient for
      // component j in C_.
      DoubleVector c = C_.Diagonal();
      DoubleVector xprod = new DoubleVector(Xj_.Rows);

      // Scratch matrices for the rank-one deflation products, allocated once and overwritten by
      // each OuterProduct call.
      DoubleMatrix temp_mat1 = new DoubleMatrix(T_.Rows, P_.Rows);
      DoubleMatrix temp_mat2 = new DoubleMatrix(T_.Rows, Q_.Rows);

      for (int j = 0; j < numComponents; j++)
      {
        DoubleVector u_j = U_.Col(j);
        // The power iteration for every component starts from the first column of the centred,
        // deflated response residual Yj_. Because of the Slice.All assignment, this writes into
        // column j of U_ rather than rebinding the local.
        u_j[k1] = Yj_.Col(0);

        DoubleVector t_j = T_.Col(j);
        DoubleVector p_j = P_.Col(j);
        DoubleVector q_j = Q_.Col(j);


        // Fills column j of W_, T_ and Q_ and refines u_j in place; t_j and q_j are views of those
        // columns, so they see the results.
        FindScoresForResponse(j, Xj_, Yj_, u_j);

        // Despite the name, this is the squared length t·t, which both divisions below need.
        double tj_Norm = NMathFunctions.Dot(t_j, t_j);

        // Least-squares slope of u on t: for t = (1,2) and u = (2,4), t·t = 5, t·u = 10, so c[j] =
        // 2.
        c[j] = NMathFunctions.Dot(t_j, u_j) / tj_Norm;

        xprod = NMathFunctions.TransposeProduct(Xj_, t_j);
        // Predictor loading p_j = Xj'·t_j / (t·t), the regression of each residual predictor
        // column on t_j.
        p_j[k1] = xprod.Scale(1 / tj_Norm);

        NMathFunctions.OuterProduct(t_j, p_j, temp_mat1);
        // Deflation removes what t_j explains, so the next component is found from the remainder;
        // after the loop Xj_ and Yj_ are what the residual properties return.
        Xj_ -= temp_mat1;

        NMathFunctions.OuterProduct(t_j, q_j, temp_mat2);
        // The response is deflated by its fitted part c_j·t_j·q_j', not by projection onto t_j.
        Yj_ -= c[j] * temp_mat2;

      }  // for (int j = 0; j < numComponents; j++)

    }  // Calculate(DoubleMatrix X, DoubleMatrix Y, int numComponents)

    #endregion

    #region Accessing calculation results


    override public bool IsGood
    {
      get { return isGood_; }
    }

    override public string Message
    {
      get { return message_; }
    }

    public DoubleVector PredictorMean
    {
      get { return predictorMean_; }
    }

    public DoubleVector ResponseMean
    {
      get { return responseMean_; }
    }

    /// <summary>
    /// PLSR regression coefficients.
    /// 
    /// <para>An aMatrix of regression coefficients, one column for each response
    /// variable. Each column B(:,i) contains the regression coefficients for the
    /// fit of the response variable Y(:,i) on each of the predictor variables
    /// X(1), X(2), ... X(NX) (in that order). Each column B(:,i) 
    /// does not include a constant term.
    /// </para>
    /// </summary>
    override public DoubleMatrix Coefficients
    {
      get
      {
        if (B_ == null)
        {
          // Built once per fit from W_, P_, C_ and Q_; Check clears B_, so a new Calculate forces
          // a rebuild. Inverting the components × components matrix P'W accounts for the weights
          // being found on deflated X rather than on X itself.
          DoubleMatrix pwProdInv =
            NMathFunctions.Inverse(NMathFunctions.TransposeProduct(P_, W_));

          // B_ = W_ * inv( trans(P_) * W_ ) * C_ * trans(Q_);
          B_ =
            NMathFunctions.Product(NMathFunctions.Product(W_, pwProdInv), CQT);
        }

        return B_;
      }
    }


    override public DoubleMatrix PredictorScores
    {
      get { return T_; }
    }

    override public DoubleMatrix PredictorLoadings
    {
      get { return P_; }
    }

    public DoubleMatrix PredictorWeights
    {
      get { return W_; }
    }

    public DoubleMatrix PredictorResiduals
    {
      get { return Xj_; }
    }

    public DoubleMatrix ResponseScores
    {
      get { return U_; }
    }

    public DoubleMatrix ResponseLoadings
    {
      get { return Q_; }
    }

    public DoubleMatrix ResponseWeights
    {
      // Returns the same Q_ object as ResponseLoadings; here the normalized q vectors serve as
      // both.
      get { return Q_; }
    }

    public DoubleMatrix ResponseResiduals
    {
      get { return Yj_; }
    }

    public int MaxIterations
    {
      get { return maxIterations_; }
      // The cap applies to each component separately and is read only while Calculate runs.
      set { maxIterations_ = value; }
    }

    #endregion

    #region Cloneable Interface

    override public object Clone()
    {
      PLS2NipalsAlgorithm clone = new PLS2NipalsAlgorithm();

      clone.isGood_ = isGood_;
      clone.maxIterations_ = maxIterations_;
      // Fit state is copied only after a successful fit. B_ and CQT_ are not copied and are
      // rebuilt on first use.
      if (isGood_)
      {
        clone.C_ = (DoubleMatrix)(C_.Clone());
        clone.W_ = (DoubleMatrix)(W_.Clone());
        clone.P_ = (DoubleMatrix)(P_.Clone());
        clone.Q_ = (DoubleMatrix)(Q_.Clone());
        clone.T_ = (DoubleMatrix)(T_.Clone());
        clone.Xj_ = (DoubleMatrix)(Xj_.Clone());
        clone.Yj_ = (DoubleMatrix)(Yj_.Clone());
        clone.U_ = (DoubleMatrix)(U_.Clone());
        clone.numComponents_ = numComponents_;
        clone.numPredictorVars_ = numPredictorVars_;
        clone.numResponseVars_ = numResponseVars_;
        clone.numSamples_ = numSamples_;
        clone.message_ = String.Copy(message_);

        clone.predictorMean_ = (DoubleVector)(predictorMean_.Clone());
        clone.responseMean_ = (DoubleVector)(responseMean_.Clone());
      }
      return clone;
    }

    #endregion

    #region Making predictions


    override public DoubleVector Predict(DoubleVector z)
    {
      // Repeats the training deflation on one centered row: each score t_i is the row's projection
      // on w_i, and p_i times that score is removed before the next component. The result is mean
      // + Q·C·t. Example with one component, w = (1,0), p = (1,0.5), C = [2], q = (1): a centered
      // row (3,1) gives t = 3 and a prediction of mean + 6.
      DoubleVector zj = z - predictorMean_;
      DoubleVector t = new DoubleVector(numComponents_);

      for (int i = 0; i < numComponents_; i++)
      {
        t[i] = NMathFunctions.Dot(zj, W_.Col(i));
        zj -= t[i] * P_.Col(i);
      }

      return responseMean_ + NMathFunctions.Product(CQT.Transpose(), t);
    }

    override public DoubleMatrix Predict(DoubleMatrix X)
    {
      // Each row of X is predicted independently, so X must have as many columns as the training
      // predictors.
      DoubleMatrix ret = new DoubleMatrix(X.Rows, numResponseVars_);
      for (int i = 0; i < ret.Rows; i++)
      {
        ret.Row(i)[Slice.All] = Predict(X.Row(i));
      }

      return ret;
    }

    #endregion

    #endregion

    #region Private Fields
    //====================

    private DoubleMatrix C_;
    /// <summary>
    /// Columns index components: W_ and P_ are predictors × components, Q_ is responses ×
    /// components, T_ and U_ are samples × components, and C_ is components × components with only
    /// its diagonal set by Calculate.
    /// </summary>
    private DoubleMatrix W_;
    private DoubleMatrix P_;
    private DoubleMatrix Q_;
    private DoubleMatrix T_;
    private DoubleMatrix Xj_;
    private DoubleMatrix Yj_;
    private DoubleMatrix U_;
    private DoubleMatrix B_;
    private DoubleMatrix CQT_;
    private DoubleVector predictorMean_;
    private DoubleVector responseMean_;

    private string message_ = "No calcualtion has been done.";

    private int numComponents_;
    private int numPredictorVars_;
    private int numResponseVars_;
    private int numSamples_;

    private int maxIterations_ = 500;
    private bool isGood_;

    #endregion

    #region Private/protected Properties
    //===================================

    private DoubleMatrix CQT
    {
      // Cleared by Check, so it is rebuilt for each fit; Predict uses its transpose Q·C to map
      // component scores to centered responses.
      get
      {
        if (CQT_ == null)
        {
          // Cache C * Q' as it is used a lot in predicting.
          CQT_ = NMathFunctions.Product(C_, Q_.Transpose());
        }

        return CQT_;
      }
    }

    #endregion

    #region Private/protected Implementation Methods
    //==============================================

    private void Check(DoubleMatrix PredictorMatrix, DoubleMatrix ResponseVector, int numComponents)
    {
      // Only row counts are compared. numComponents must be strictly below the predictor column
      // count, so with 3 predictors at most 2 components are allowed.
      if (PredictorMatrix.Rows != ResponseVector.Rows)
      {
        throw new MismatchedSizeException("Number of rows in PredictorMatrix matrix must equal the number of rows in ResponseVector matrix",
          PredictorMatrix.Rows, ResponseVector.Rows);
      }

      if (numComponents >= PredictorMatrix.Cols)
      {
        throw new InvalidArgumentException("Number of components must be less than the number of PredictorMatrix variables.");
      }

      // initialize cache
      CQT_ = null;
      B_ = null;

      numPredictorVars_ = PredictorMatrix.Cols;
      numResponseVars_ = ResponseVector.Cols;
      numSamples_ = PredictorMatrix.Rows;

      numComponents_ = numComponents;

      W_ = new DoubleMatrix(PredictorMatrix.Cols, numComponents);
      T_ = new DoubleMatrix(PredictorMatrix.Rows, numComponents);
      Q_ = new DoubleMatrix(ResponseVector.Cols, numComponents);
      U_ = new DoubleMatrix(ResponseVector.Rows, numComponents);
      P_ = new DoubleMatrix(PredictorMatrix.Cols, numComponents);
      C_ = new DoubleMatrix(numComponents, numComponents);

      // Xj_ and Yj_ start as centered copies that Calculate deflates in place. The means are kept
      // so Predict can center new rows and shift predictions back.
      Xj_ = MatrixHelpers.CenterColumns(PredictorMatrix);
      Yj_ = MatrixHelpers.CenterColumns(ResponseVector);

      predictorMean_ = NMathFunctions.Mean(PredictorMatrix);
      responseMean_ = NMathFunctions.Mean(ResponseVector);
    }

    private void FindScoresForResponse(int componentNum, DoubleMatrix XMinusMean,
                                       DoubleMatrix YMinusMean, DoubleVector y)
    {
      // Power method for computing dominant eigenvector. 

      Slice k1 = Slice.All;
      int numIterations = 0;

      // The stopping threshold is relative to the starting vector: if y·y is 2e3, the squared
      // change in u must fall below 2e-8.
      double convergenceMetric = (NMathFunctions.Dot(y, y) / 1e11);

      DoubleVector wCol = W_.Col(componentNum);
      DoubleVector tCol = T_.Col(componentNum);
      DoubleVector qCol = Q_.Col(componentNum);
      
      
      for (; ; )
      {
        // One round sets w to X'u scaled to unit length, t = Xw, q to Y't scaled to unit length,
        // and the new u = Yq; repeating it drives u toward the dominant direction shared by X and
        // Y.
        DoubleVector w = NMathFunctions.TransposeProduct(XMinusMean, y);
        DoubleVector.Divide(w, w.TwoNorm(), wCol);

        tCol[k1] = NMathFunctions.Product(XMinusMean, wCol);

        DoubleVector q = NMathFunctions.TransposeProduct(YMinusMean, tCol);
        DoubleVector.Divide(q, q.TwoNorm(), qCol);

        DoubleVector uTest = NMathFunctions.Product(YMinusMean, qCol);

        numIterations++;

        if ((SquaredDistance(y, uTest) < convergenceMetric))
        {
          break;
        }

        // At the cap, the W, T and Q columns keep the last iterate and the method returns without
        // throwing; only IsGood and Message report it, and later failures are appended to the
        // message.
        if (numIterations >= maxIterations_)
        {
          if (isGood_)
          {
            isGood_ = false;
            message_ = "Power method for computing dominant eigenvector for component " + componentNum +
                       " falied to converge after " + numIterations + " iterations";
          }
          else
          {
            message_ += "\nPower method for computing dominant eigenvector for component " + componentNum +
                        " falied to converge after " + numIterations + " iterations";
          }
          return;
        }
        
        // y is a view of U_'s column, so copying uTest into it updates the stored response scores.
        y[k1] = uTest;

      }
    }

    #endregion

    #region Helper Methods
    //=====================

    internal static double SquaredDistance(DoubleVector a, DoubleVector b)
    {
      // Returns the sum of squared element differences with no square root, for example (1,2) and
      // (3,2) give 4; empty vectors give 0.
      if (a.Length != b.Length)
      {
        throw new MismatchedSizeException("NormSqr",
          a.Length, b.Length);
      }

      double norm = 0;
      double temp;

      for (int i = 0; i < a.Length; i++)
      {
        temp = a[i] - b[i];
        norm += temp * temp;
      }

      return norm;
    }

    #endregion
  }
}
