/*
 * Fits a sparse partial least squares model of a response matrix Y on a predictor matrix X, one
 * component at a time, and predicts new responses from it. Calculate validates the input, records
 * the positions FindMissing reports, and centers and scales copies of X and Y. doCalc then runs a
 * NIPALS-style loop for each component: an SVD of XᵀY seeds the weights, soft thresholding honours
 * KeepX and KeepY, and X and Y are deflated before the next component. When positions are
 * reported, sparsify zeroes them and normalizeC divides products by sums over only the observed
 * entries. Both Predict overloads use the lazily built Coefficients, so Calculate must run before
 * they are called.
 */
using System;
using System.Linq;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;
using App.Filters;
using System.Collections.Generic;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Settings (mode, keep counts, tolerance, iteration cap) persist across fits, and each Calculate
  /// replaces all fitted state.
  /// </summary>
  public class SparsePls : IPLS2Calc
  {
    public SparsePls(
      SparsePLSMode mode = SparsePLSMode.Regression, int[] keepX = null, int[] keepY = null,
      int maxIterations = 500, double tolerance = 1e-6
      )
    {
      // A non-positive cap or tolerance falls back to the default here; the MaxIterations and
      // Tolerance setters store values as given.
      m_maxIterations = maxIterations <= 0 ? 500 : maxIterations;
      m_tol = tolerance <= 0 ? 1e-6 : tolerance;
      m_mode = mode;
      // The keep arrays are stored by reference and are only checked when Calculate runs.
      m_keepX = keepX;
      m_keepY = keepY;
    }

    public SparsePls(
      DoubleMatrix X, DoubleMatrix Y, int numComponents,
      int[] keepX = null, int[] keepY = null,
      SparsePLSMode mode = SparsePLSMode.Regression,
      int maxIterations = 500, double tolerance = 1e-6)
      : this(mode, keepX, keepY, maxIterations, tolerance)
    {
        // Fitting happens at once, so invalid input throws from this constructor.
        Calculate(X, Y, numComponents);
    }


    public int[] KeepX
    {
        get { return m_keepX; }
        // A new value takes effect at the next Calculate, which checks its length against the
        // component count; the current fit is unchanged.
        set { m_keepX = value; }
    }

    public int[] KeepY
    {
        get { return m_keepY; }
        set { m_keepY = value; }
    }

    /// <summary>
    /// Returns the regression coefficients.
    /// </summary>
    public override DoubleMatrix Coefficients
    {
      get
      {
        // The coefficients are built on first use after each fit and then reused. The formula is
        // B = W (PᵀW)⁻¹ R Qᵀ, in the scaled units of X and Y.
        if (_B == null)
        {
          // PᵀW is numComponents by numComponents, so with W of size xCols by numComponents and Q
          // of size yCols by numComponents, B comes out xCols by yCols.
          DoubleMatrix inversePTP = NMathFunctions.Inverse(NMathFunctions.TransposeProduct(m_P, m_W));
          DoubleMatrix CQt = NMathFunctions.Product(m_R, m_Q, ProductTransposeOption.TransposeSecond);
          _B = NMathFunctions.Product(NMathFunctions.Product(m_W, inversePTP), CQt);
        }
        return _B;
      }
    }

    /// <summary>
    /// Returns the loadings for the X.
    /// </summary>
    public DoubleMatrix XLoadings { get { return m_W; } }

    /// <summary>
    /// Returns the loadings for the Y.
    /// </summary>
    public DoubleMatrix YLoadings { get { return m_Q; } }

    /// <summary>
    /// Returns the X variates.
    /// </summary>
    public DoubleMatrix XVariates { get { return m_T; } }

    /// <summary>
    /// Returns the Y variates.
    /// </summary>
    public DoubleMatrix YVariates { get { return m_Ty; } }

    /// <summary>
    /// Returns the P matrix of the X regression loadings.
    /// </summary>
    public DoubleMatrix CMatrix { get { return m_P; } }

    /// <summary>
    /// Returns the (scaled and centered) X matrix.
    /// </summary>
    public DoubleMatrix CenteredScaledX { get { return m_X; } }

    /// <summary>
    /// Returns the (scaled and centered) Y matrix.
    /// </summary>
    public DoubleMatrix CenteredScaledY { get { return m_Y; } }

    /// <summary>
    /// PLS algorithm mode.
    /// </summary>
    public SparsePLSMode Mode { get { return m_mode; } set { m_mode = value; } }

    public int NumComponents { get { return m_numComponents; } protected set { m_numComponents = value; } }
    /// <summary>
    /// After a fit this holds one entry per component: the pass count at which its loop stopped. A
    /// new list is made on each Calculate.
    /// </summary>
    public List<int> Iterations { get { return m_iterations; } protected set { m_iterations = value; } }

    /// <summary>
    /// Convergence tolerance.
    /// </summary>
    public double Tolerance { get { return m_tol; } set { m_tol = value; } }

    /// <summary>
    /// Maximum number of iterations.
    /// </summary>
    public int MaxIterations { get { return m_maxIterations; } set { m_maxIterations = value; } }

    /// <summary>
    /// Were the calculation results good.
    /// </summary>
    public override bool IsGood { get { return m_isGood; } }

    /// <summary>
    /// Result status message.
    /// </summary>
    public override string Message { get { return m_message; } }

    /// <summary>
    /// Returns the predictor scores.
    /// </summary>
    public override DoubleMatrix PredictorScores
    {
      get { return XVariates; }
    }

    /// <summary>
    /// Returns the predictor weights.
    /// </summary>
    public override DoubleMatrix PredictorLoadings
    {
      get { return XLoadings; }
    }

    /// <summary>
    /// Performs a PLS analysis of predictor matrix <paramref name="X"/> on response
    /// matrix <paramref name="Y"/>, calculating the number of components specified by
    /// <paramref name="numComponents"/>.
    /// </summary>
    /// <param name="X">The predictor matrix.</param>
    /// <param name="Y">The response matrix.</param>
    /// <param name="numComponents">The number of components.</param>
    public override void Calculate(DoubleMatrix X, DoubleMatrix Y, int numComponents)
    {
      // Validation runs before any field is touched, so input rejected here leaves the previous
      // fit intact.
      checkvalid(X, Y, numComponents, m_keepX, m_keepY);


      // Do NIPALS-like algorithm to maximize the covariance between X and Y.

      m_iterateSparseX = MatrixFunctions2.FindMissing(X, out m_spcX);
      // Each flag selects the sparse path for its matrix, and its out array lists the (row,
      // column) pairs that sparsify zeroes and normalizeC leaves out of its divisors.
      m_iterateSparseY = MatrixFunctions2.FindMissing(Y, out m_spcY);
      m_xRows = X.Rows;
      m_xCols = X.Cols;
      m_yCols = Y.Cols;
      m_numComponents = numComponents;
      // The copies keep the caller's matrices untouched, because the centering and scaling below
      // work on m_X and m_Y.
      m_X = (DoubleMatrix)X.Clone();
      m_Y = (DoubleMatrix)Y.Clone();

      Tuple<DoubleVector, DoubleVector> xmeansd = MatrixFunctions2.CenterAndScaleColumns(m_X);
      m_meanX = xmeansd.Item1;
      m_sdX = xmeansd.Item2;
      // A zero standard deviation marks a constant column that cannot be scaled; the message
      // reports the first such column.
      int idx = System.Array.IndexOf(m_sdX.DataBlock.Data, 0);
      if (idx >= 0)
        throw new NMathException($"X variable with zero variance found in column {idx}");

      Tuple<DoubleVector, DoubleVector> ymeansd = MatrixFunctions2.CenterAndScaleColumns(m_Y);
      m_meanY = ymeansd.Item1;
      m_sdY = ymeansd.Item2;
      idx = System.Array.IndexOf(m_sdY.DataBlock.Data, 0);
      if (idx >= 0)
        throw new NMathException($"Y variable with zero variance found in column {idx}");

      m_iterations = new List<int>();
      // Dropping the cached coefficients makes Coefficients rebuild them from this fit.
      _B = null;

      doCalc();
    }


    public override DoubleVector Predict(DoubleVector z)
    {
      // A null input gives a null result rather than an exception.
      if (z == null) return null;

      if (z.Length != m_X.Cols)
        throw new MismatchedSizeException("SparsePls.Predict", z.Length, m_X.Cols);

      // z is mapped into the fitting units and wrapped as a one-row matrix for the product. Each
      // output is then unscaled per column: a scaled prediction of 0.5 with sdY 2 and meanY 10
      // becomes 0.5 × 2 + 10 = 11.
      DoubleVector scaled = MatrixFunctions2.Scale(z, m_meanX, m_sdX);
      DoubleMatrix scaledMatrix = new DoubleMatrix(1, scaled.Length, scaled.DataBlock);
      var y = NMathFunctions.Product(scaledMatrix, this.Coefficients).Row(0);
      for (int i = 0; i < y.Length; i++)
        y[i] = y[i] * m_sdY[i] + m_meanY[i];
      return y;
    }


    public override DoubleMatrix Predict(DoubleMatrix X)
    {
      // Same mapping as the vector overload, applied row by row; this overload has no null or
      // column-count check.
      DoubleMatrix scaled = MatrixFunctions2.Scale(X, m_meanX, m_sdX);
      DoubleMatrix Y = NMathFunctions.Product(scaled, this.Coefficients);
      for (int c = 0; c < Y.Cols; c++)
      {
        double sd = m_sdY[c];
        double mean = m_meanY[c];
        for (int r = 0; r < Y.Rows; r++)
          Y[r, c] = Y[r, c] * sd + mean;
      }
      return Y;
    }

    public override object Clone()
    {
        // The keep arrays are passed by reference, so the clone shares them, while each fitted
        // matrix, vector, position array and the iteration list is copied.
        SparsePls clone = new SparsePls(m_mode, m_keepX, m_keepY, m_maxIterations, m_tol)
        {
            m_message = m_message,
            m_isGood = m_isGood,
            m_meanX = m_meanX == null ? null : (DoubleVector)m_meanX.Clone(),
            m_sdX = m_sdX == null ? null : (DoubleVector)m_sdX.Clone(),
            m_meanY = m_meanY == null ? null : (DoubleVector)m_meanY.Clone(),
            m_sdY = m_sdY == null ? null : (DoubleVector)m_sdY.Clone(),
            m_X = m_X == null ? null : (DoubleMatrix)m_X.Clone(),
            m_Y = m_Y == null ? null : (DoubleMatrix)m_Y.Clone(),
            m_numComponents = m_numComponents,
            _B = _B == null ? null : (DoubleMatrix)_B.Clone(),
            m_W = m_W == null ? null : (DoubleMatrix)m_W.Clone(),
            m_Q = m_Q == null ? null : (DoubleMatrix)m_Q.Clone(),
            m_P = m_P == null ? null : (DoubleMatrix)m_P.Clone(),
            m_C = m_C == null ? null : (DoubleMatrix)m_C.Clone(),
            m_Cm = m_Cm == null ? null : (DoubleMatrix)m_Cm.Clone(),
            m_R = m_R == null ? null : (DoubleMatrix)m_R.Clone(),
            m_T = m_T == null ? null : (DoubleMatrix)m_T.Clone(),
            m_Ty = m_Ty == null ? null : (DoubleMatrix)m_Ty.Clone(),
            m_t = m_t == null ? null : (DoubleVector)m_t.Clone(),
            m_u = m_u == null ? null : (DoubleVector)m_u.Clone(),
            m_iterations = m_iterations == null ? null : m_iterations.Select(i => i).ToList(),
            m_xRows = m_xRows,
            m_xCols = m_xCols,
            m_yCols = m_yCols,
            m_iterateSparseX = m_iterateSparseX,
            m_spcX = m_spcX == null ? null : m_spcX.Select(p => new IntPair(p.I, p.J)).ToArray(),
            m_iterateSparseY = m_iterateSparseY,
            m_spcY = m_spcY == null ? null : m_spcY.Select(p => new IntPair(p.I, p.J)).ToArray()
        };

        return clone;
    }


    #region Calculator Implementation

    /// <summary>
    /// Fits one component per pass on the working copies x and y. Both are deflated after each
    /// pass, so each later component works on what is left, and its results go into column i of
    /// each output matrix.
    /// </summary>
    private void doCalc()
    {
      // Starts as good; any component that reaches the iteration cap sets this false for the whole
      // fit.
      m_isGood = true;
      // Working copies leave m_X and m_Y as they were for CenteredScaledX and CenteredScaledY
      // while deflation reduces x and y.
      DoubleMatrix x = (DoubleMatrix)m_X.Clone();
      DoubleMatrix y = (DoubleMatrix)m_Y.Clone();
      DoubleMatrix sparseX = null;
      DoubleMatrix sparseY = null;

      // Allocate storage for the matrices
      m_T = new DoubleMatrix(m_xRows, m_numComponents);
      m_Ty = new DoubleMatrix(m_xRows, m_numComponents);
      m_W = new DoubleMatrix(m_xCols, m_numComponents);
      m_Q = new DoubleMatrix(m_yCols, m_numComponents);
      m_P = new DoubleMatrix(m_xCols, m_numComponents);
      m_C = new DoubleMatrix(m_yCols, m_numComponents);
      m_Cm = new DoubleMatrix(m_yCols, m_numComponents);
      m_R = new DoubleMatrix(m_numComponents, m_numComponents);

      // One server is reused for the decomposition of every component.
      var svdServer = new DoubleSVDecompServer();
      for (int i = 0; i < m_numComponents; i++)
      {
        // The number of variables dropped from this component; zero skips the soft threshold. With
        // 10 columns in X and keepX[i] = 3, seven weights are driven to zero. A null keep array
        // keeps every variable, and stays null so that a later fit may ask for other components.
        int senaltalaX = m_keepX == null ? 0 : m_xCols - m_keepX[i];
        int senaltalaY = m_keepY == null ? 0 : m_yCols - m_keepY[i];

        // The zeroing is redone on each pass because deflation changes x and y.
        sparseX = m_iterateSparseX? sparsify(x, m_spcX) : x;
        sparseY = m_iterateSparseY? sparsify(y, m_spcY) : y;

        // XᵀY is xCols by yCols; its first left and right singular vectors seed the X and Y
        // weights u and v.
        DoubleMatrix M = NMathFunctions.Product(sparseX, sparseY, ProductTransposeOption.TransposeFirst);

        DoubleSVDecomp svd = svdServer.GetDecomp(M);
        DoubleVector u = svd.LeftVector(0);
        DoubleVector v = svd.RightVector(0);
        // Initial X scores are X·u, or with missing positions the per-row ratio that normalizeC
        // returns.
        if (m_iterateSparseX)
        {
          m_t = normalizeC(m_spcX, sparseX, u, true);
        }
        else 
        {
          m_t = NMathFunctions.Product(x, u);
          DoubleVector tt = m_t.Scale(1/NMathFunctions.Dot(u,u));
        }

        if (m_iterateSparseY)
        {
          m_u = normalizeC(m_spcY, sparseY, v, true);
        }
        else
        {
          m_u = NMathFunctions.Product(y, v);
          DoubleVector uu = m_u.Scale(1/NMathFunctions.Dot(v,v));
        }

        // k counts passes of the loop and starts at 1, so a component that converges on its first
        // pass records 1.
        int k = 1;
        DoubleVector w = null;
        DoubleVector c = null;

        while(true)
        {
          // Step 3.
          if (m_iterateSparseX)
          {
            // The X weights implied by the current Y scores, Xᵀ·m_u.
            w = NMathFunctions.TransposeProduct(sparseX, m_u);
          }
          else
          {
            w = NMathFunctions.TransposeProduct(x, m_u);
          }

            // Step 4.
            if (senaltalaX != 0)
          {
            MatrixFunctions2.SoftThreshold(w, senaltalaX);
          }

            // Step 5.
            MatrixFunctions2.Normalize(w);

            // Step 6.
            if (m_iterateSparseX)
          {
            // New X scores from the updated weights; on the sparse path each row's sum is divided
            // by the squared weights of its observed columns only.
            m_t = normalizeC(m_spcX, sparseX, w, true);
          }
          else
          {
            m_t = NMathFunctions.Product(x, w);
          }

          // Step 7.
          if (m_iterateSparseY)
          {
            // Mirrors the X-weight step on the Y side, using the new X scores.
            c = NMathFunctions.TransposeProduct(sparseY, m_t);
          }
          else
          {
            c = NMathFunctions.TransposeProduct(y, m_t);
          }

            // Step 8.
            if (senaltalaY != 0)
          {
            MatrixFunctions2.SoftThreshold(c, senaltalaY);
          }

            // Step 9.
            MatrixFunctions2.Normalize(c);

            // Step 10.
            if (m_iterateSparseY)
          {
            m_u = normalizeC(m_spcY, sparseY, c, true);
          }
          else
          {
            m_u = NMathFunctions.Product(y, c);
          }

            //  Step 11.
            if (MatrixFunctions2.SquaredDistance(w, u) < m_tol || k == m_maxIterations)
          {
            // The cap test does not look at the distance, so a pass that reaches the cap is marked
            // not good even if it also met the tolerance.
            if (k == m_maxIterations)
            {
              m_isGood = false;
              m_message = $"Maximum iterations {m_maxIterations} exceeded computing component {i}";
            }
            break;
          }

          // Step 12.
          u[Slice.All] = w;
          // u and v now hold this pass's weights for the next comparison; only u enters the
          // convergence test, so Y weights are not tested directly.
          v[Slice.All] = c;
          k++;
        }

        // With the default cap of 500, a recorded 500 means this component stopped at the cap.
        Iterations.Add(k);

        // Calculate covariance
        double ctc = NMathFunctions.Dot(m_t, m_t);
        // The diagonal of R holds tᵀu / tᵀt, the least-squares slope of Y scores on X scores: t =
        // (1, 2) and u = (2, 4) give 10 / 5 = 2.
        m_R[i, i] = NMathFunctions.Dot(m_t, m_u) / ctc;

        DoubleVector p = null;
        // The X loadings p come from the scores t; the step after removes the rank-one part t·pᵀ
        // from x.
        if (m_iterateSparseX) {
          p = normalizeC(m_spcX, sparseX, m_t, false);
        }
        else
        {
          p = NMathFunctions.TransposeProduct(x, m_t);
          DoubleVector pc = p.Scale(1/ctc);
        }
        MatrixFunctions2.Subtract(x, NMathFunctions.OuterProduct(m_t, p));

        DoubleVector d = null;
        DoubleVector E = null;
        // Canonical mode deflates y by its own scores u, while Regression deflates y by the X
        // scores t, so later Y components fit only what X has not yet explained.
        if (m_mode == SparsePLSMode.Canonical)
        {
          if (m_iterateSparseY)
          {
            E = normalizeC(m_spcY, sparseY, m_u, false);
          }
          else
          {
            E = NMathFunctions.TransposeProduct(y, m_u);
            E.Scale(1/NMathFunctions.Dot(m_u,m_u));
          }
          y = y - NMathFunctions.OuterProduct(m_u, E);
        }
        else if (m_mode == SparsePLSMode.Regression)
        {
          if (m_iterateSparseY)
          {
            d = normalizeC(m_spcY, sparseY, m_t, false);
          }
          else
          {
            d = NMathFunctions.TransposeProduct(y, m_t);
            d.Scale(1/ctc);
          }
          y = y - NMathFunctions.OuterProduct(m_t, d);
        }
        else
        {
          // The mode is checked only here, after the scores were computed, so an unknown mode
          // throws during the first component.
          throw new NMathException("Unknown Mode in Sparse PLS.");
        }

        // Put in matrices
        m_T[Slice.All, i] = m_t;
        // W and Q keep the thresholded, unit-length weights from the last pass of the loop.
        m_Ty[Slice.All, i] = m_u;
        m_W[Slice.All, i] = w;
        m_Q[Slice.All, i] = c;
        m_P[Slice.All, i] = p;

        // Only the matrix for the active mode is filled; the other keeps the zeros it was
        // allocated with.
        if (m_mode == SparsePLSMode.Regression)
        {
          m_C[Slice.All, i] = d;
        }
        else if (m_mode == SparsePLSMode.Canonical)
        {
          m_Cm[Slice.All, i] = E;
        }
      }
    }

    /// <summary>
    /// Returns a copy with each listed (row I, column J) entry set to zero, so those positions add
    /// nothing to later products; the input matrix is not changed.
    /// </summary>
    private static DoubleMatrix sparsify(DoubleMatrix mat, IntPair[] zeros)
    {
      DoubleMatrix sparseX = (DoubleMatrix)mat.Clone();
      for (int i = 0; i < zeros.Length; i++)
      {
        var tuple = zeros[i];
        sparseX[tuple.I, tuple.J] = 0;
      }
      return sparseX;
    }

    /// <summary>
    /// Computes S·vec (untransposed) or Sᵀ·vec, then divides entry i by the sum of vec² over only
    /// the positions observed in row i (or column i). The outer product with ones holds vec in
    /// every column; zeroing the missing positions and forming outpᵀ·outp puts those sums on the
    /// diagonal, the only part read. Example: vec = (1, 2, 2) and a row missing column 2 give a
    /// divisor of 1 + 4 = 5 instead of 9.
    /// </summary>
    private static DoubleVector normalizeC(IntPair[] zeros, DoubleMatrix sparse, DoubleVector vec, bool untransposed)
    {
      DoubleVector u = untransposed ? NMathFunctions.Product(sparse, vec) : NMathFunctions.TransposeProduct(sparse, vec);
      var ones = new DoubleVector(untransposed? sparse.Rows : sparse.Cols, 1);
      DoubleMatrix outp = NMathFunctions.OuterProduct(vec, ones);
      for (int i = 0; i < zeros.Length; i++)
      {
        var tuple = zeros[i];
        if (untransposed) {
          // The indices are swapped because outp is laid out as the transpose of the sparse matrix
          // in this case.
          outp[tuple.J, tuple.I] = 0;
        }
        else
        {
          outp[tuple.I, tuple.J] = 0;
        }
      }

      DoubleMatrix scaler = NMathFunctions.Product(outp, outp, ProductTransposeOption.TransposeFirst);

      for (int i = 0; i < u.Length; i++)
        u[i] /= scaler[i,i];
      return u;
    }


    #endregion
    #region Protected and Private Members and Methods

    // Partial least squares components.
    private bool m_isGood;
    private string m_message;
    private DoubleVector m_meanX;
    private DoubleVector m_meanY;
    private double m_tol;
    private int m_maxIterations;
    /// <summary>
    /// Centered and scaled copies of the inputs; fitting leaves them unchanged so the centered
    /// properties can return them.
    /// </summary>
    private DoubleMatrix m_X;
    private DoubleMatrix m_Y;
    private int m_numComponents;
    /// <summary>
    /// Cached coefficients; null until Coefficients is first read after a fit.
    /// </summary>
    private DoubleMatrix _B;
    private DoubleMatrix m_W;
    private DoubleMatrix m_Q;
    private DoubleMatrix m_P;
    /// <summary>
    /// Y loadings from Regression mode, one column d per component.
    /// </summary>
    private DoubleMatrix m_C;
    /// <summary>
    /// Y loadings from Canonical mode, one column E per component.
    /// </summary>
    private DoubleMatrix m_Cm;
    /// <summary>
    /// Only the diagonal is set, one score slope per component.
    /// </summary>
    private DoubleMatrix m_R;
    private DoubleMatrix m_T;
    private DoubleMatrix m_Ty;
    /// <summary>
    /// Scores of the most recent component; after a fit they equal the last columns of m_T and
    /// m_Ty.
    /// </summary>
    private DoubleVector m_t;
    private DoubleVector m_u;
    private DoubleVector m_sdX;
    private DoubleVector m_sdY;
    private List<int> m_iterations;
    private SparsePLSMode m_mode;
    private int m_xRows;
    private int m_xCols;
    private int m_yCols;
    private bool m_iterateSparseX;
    /// <summary>
    /// Positions from FindMissing; read only when the matching flag is true.
    /// </summary>
    private IntPair[] m_spcX;
    private bool m_iterateSparseY;
    private IntPair[] m_spcY;
    private int[] m_keepX;
    private int[] m_keepY;

    /// <summary>
    /// A keep value may equal the column count, which makes the dropped count zero and turns
    /// thresholding off for that component.
    /// </summary>
    private void checkvalid(DoubleMatrix X, DoubleMatrix Y, int numComponents, int[] keepX, int[] keepY)
    {
        if (X.Rows != Y.Rows)
        {
            throw new InvalidArgumentException("Number Rows in the predictor matrix X must equal the number of rows in the response matrix Y." +
              $"X.Rows = {X.Rows}, Y.Rows = {Y.Rows}");
        }

        if (numComponents <= 0)
        {
            throw new InvalidArgumentException("Number of components must be greater than zero.");
        }

        if (numComponents > X.Cols)
        {
            throw new InvalidArgumentException($"Number of components, {numComponents}, exceeds the number of columns in X, {X.Cols}");
        }

        if ((keepX != null) && (keepX.Length != numComponents))
        {
            throw new InvalidArgumentException($"The length of keepX, {keepX.Length}, must equal the number of components, {numComponents}");
        }

        if ((keepY != null) && (keepY.Length != numComponents))
        {
            throw new InvalidArgumentException($"The length of keepY, {keepY.Length}, must equal the number of components, {numComponents}");
        }

        if (keepX != null) {
          for (int j = 0; j < keepX.Length; j++)
          {
            if (keepX[j] > X.Cols)
            {
              throw new InvalidArgumentException($"KeepX[{j}] = {keepX[j]} is exeeds the number of columns, {X.Cols}, in X");
            }
          }
        }

        if (keepY != null)
        {
          for (int j = 0; j < keepY.Length; j++)
          {
            if (keepY[j] > Y.Cols)
            {
              throw new InvalidArgumentException($"KeepY[{j}] = {keepY[j]} is exeeds the number of columns, {Y.Cols}, in Y");
            }
          }
        }
    }
    #endregion
  }
}
