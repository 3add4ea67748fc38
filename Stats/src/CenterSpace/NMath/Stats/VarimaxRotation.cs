using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{

#region Class VarimaxRotation

  /// <summary>
  /// Orthogonally rotates a factor pattern to maximize the variance of loadings
  /// within columns of the factor pattern.
  /// </summary>
  [Serializable]
  public class VarimaxRotation : IFactorRotation, ICloneable
  {
    // Working variable
    DoubleVector scale_;

    /// <summary>
    /// Defaults: tolerance 1e-12, Kaiser row scaling on, at most 15000 iterations;
    /// TransformationMatrix starts as an empty 0x0 matrix until Rotate runs.
    /// </summary>
    public VarimaxRotation()
    {
      Tolerance = 1e-12;
      Normalize = true;
      MaxIterations = 15000;
      Iterations = 0;
      TransformationMatrix = new DoubleMatrix(0, 0);
    }

    #region IFactorRotation Members

    /// <summary>
    /// Gets or sets the convergence criterion.
    /// </summary>
    public double Tolerance { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="Normalize"/>  flag.
    /// </summary>
    /// <remarks>If true, the factor pattern will be divided row-wise
    /// by the square roots of the variables' communalities prior to rotation.
    /// After rotation, the rows will then be multiplied
    /// by the same square roots of communalities. Some literature suggests
    /// that the resulting rotation may be preferable to rotating the
    /// unnormalized factor pattern. Doesn't actually normalize (in the
    /// linear algebra sense).
    /// </remarks>
    public bool Normalize { get; set; }

    /// <summary>
    /// Gets the number of iterations that were actually taken
    /// for the method to converge.
    /// </summary>
    public int Iterations { get; private set; }

    /// <summary>
    /// Gets or sets the maximum number of iterations
    /// </summary>
    public int MaxIterations { get; set; }

    /// <summary>
    /// Gets the transformation matrix used to rotate the factor pattern.
    /// </summary>
    public DoubleMatrix TransformationMatrix { get; private set; }

    /// <summary>
    /// Gets the convergence status from the last time the method was run.
    /// </summary>
    public bool Converged
    {
      get
      {
        // Zero iterations means Rotate has not run or took the fewer-than-two-columns shortcut;
        // hitting MaxIterations means the loop ran out without the break firing.
        return (Iterations > 0) && (Iterations != MaxIterations);
      }
    }

    /// <summary>
    /// Orthogonally rotates a factor pattern using the Varimaxcriterion.
    /// </summary>
    /// <returns>The rotated factor pattern.</returns>
    public DoubleMatrix Rotate(DoubleMatrix X)
    {
      var rotated = new DoubleMatrix(X.Rows, X.Cols);

      // With a single column there is nothing to rotate against, so a copy of X is returned and
      // Iterations and TransformationMatrix are left as they were.
      if (X.Cols < 2)
      {
        rotated[Slice.All, Slice.All] = X;
        return rotated;
      }

      DoubleMatrix T;
      double f, fp;

      // (p,p)
      T = new DoubleMatrix(X.Cols, X.Cols);
      // T starts as the p x p identity, so it stays meaningful even if the loop body never runs.
      T.Diagonal().Set(Slice.All, 1.0);

      f = 0.0;

      // work matrices
      // (p,p)
      DoubleMatrix M = new DoubleMatrix(X.Cols, X.Cols);

      // (n,p)
      DoubleMatrix XT = new DoubleMatrix(rotated.Rows, M.Cols);
      // (n,p)
      DoubleMatrix YXT = new DoubleMatrix(rotated.Rows, rotated.Cols);
      // (n,p)
      DoubleMatrix Y2 = new DoubleMatrix(rotated.Rows, rotated.Cols);

      Slice all = Slice.All;

      // Kaiser normalization
      if (Normalize)
      {
        // Each entry of scale_ is the square root of a row's sum of squared loadings; for a row
        // (3, 4) it is 5, and that row becomes (0.6, 0.8).
        scale_ = NMathFunctions.Sqrt(
          NMathFunctions.Sum((X*X).Transpose()));

        // X is cloned before scaling so the caller's matrix is never changed in place.
        X = (DoubleMatrix)X.Clone();
        for (int j = 0; j < X.Cols; j++)
        {
          var vec = X.Col(j);
          // Dividing each column elementwise by scale_ divides every row by its own scale value,
          // because scale_ has one entry per row.
          vec[Slice.All] = vec / scale_;
        }
      }

      Copy(X, rotated);
      Iterations = 0;
      for (int i = 0; i < MaxIterations; i++)
      {
        // Y2 = rotated .* rotated
        SquareCopy(rotated, Y2);

        // M is reused across iterations and also receives the TransposeProduct result, so it must
        // be zeroed before only its diagonal is filled.
        System.Array.Clear(M.DataBlock.Data, 0, M.DataBlock.Data.Length);
        M.Diagonal()[all] = NMathFunctions.Sum(Y2);
        // Column sums of squares divided by the row count; for n = 4 and a sum of 2 this gives
        // 0.5.
        var diagRotSquared = M.Diagonal().Transform(val => val/X.Rows);

        // XT = rotated * M
        NMathFunctions.Product(rotated, M, XT);

        // M = X' * (rotated .* Y2 - XT)
        NMathFunctions.TransposeProduct(X,
          Subtract(rotated, Y2, XT, YXT), M);

        // SingularValueDecomp
        var svd = new DoubleSVDecomp(M);

        // T = U * V'
        NMathFunctions.Product(svd.LeftVectors,
          svd.RightVectors, T, ProductTransposeOption.TransposeSecond);

        // rotated is always recomputed from the scaled X and the newest T, never from the previous
        // rotated, so rounding error does not build up.
        NMathFunctions.Product(X, T, rotated);

        fp = f;
        // The criterion f is the sum of singular values of M; with f starting at 0, the first pass
        // cannot meet the stop test unless its own f is negative.
        f = NMathFunctions.Sum(svd.SingularValues);
        Iterations++;

        // Stop when the relative gain in f drops below Tolerance; for fp = 10 and Tolerance 1e-12,
        // f must exceed 10 + 1e-11 to go on.
        if (f < fp*(1.0 + Tolerance))
        {
          break;
        }
      } // maxit

      // T is the last orthogonal product U*V', so X times T reproduces rotated before the rows are
      // scaled back.
      TransformationMatrix = T;

      if (Normalize)
      {
        for (int j = 0; j < rotated.Cols; j++)
        {
          // Multiplying by the same per-row scale_ undoes the Kaiser division, returning loadings
          // to the caller's original row magnitudes.
          rotated[Slice.All, j] = rotated[Slice.All, j]*scale_;
        }
      }

      return rotated;
    }

    #endregion

    public object Clone()
    {
      // TransformationMatrix is assigned by reference, so the clone and the original share that
      // matrix; scale_ is not copied.
      var copy = new VarimaxRotation
      {
        Tolerance = Tolerance,
        MaxIterations = MaxIterations,
        Iterations = Iterations,
        TransformationMatrix = TransformationMatrix,
        Normalize = Normalize
      };
      return copy;
    }

    #region Utility functions
    // Helper functions for matrix objects. These are
    // here to make reading the above code simpler.
    static bool IsCompact(params DoubleMatrix[] matrixList)
    {
      for (int i = 0; i < matrixList.Length; i++)
      {
        DoubleMatrix X = matrixList[i];
        // The flat-array loops below work only when elements are contiguous and start at index
        // zero of the backing array.
        if (!X.IsCompactStride) return false;
        if (X.DataBlock.Offset != 0) return false;
      }
      return true;
    }// IsCompact

    /// <summary>
    /// return YXT = X .* Y - XT
    /// </summary>
    static DoubleMatrix Subtract(DoubleMatrix X, DoubleMatrix Y,
      DoubleMatrix XT, DoubleMatrix YXT)
    {
      if (IsCompact(X, Y, XT, YXT))
      {
        double[] Xd = X.DataBlock.Data;
        double[] Yd = Y.DataBlock.Data;
        double[] diagd = XT.DataBlock.Data;
        double[] YXTd = YXT.DataBlock.Data;
        // Walking the raw arrays relies on all four matrices having the same shape and the same
        // storage layout.
        for (int i = 0; i < Xd.Length; i++)
        {
          YXTd[i] = Xd[i]*Yd[i] - diagd[i];
        }
      }
      else
      {
        // The strided path needs an elementwise product here; the compact path above computes it
        // as Xd[i]*Yd[i].
        DoubleMatrix.Multiply(X, Y, YXT);
        if (IsCompact(XT, YXT))
        {
          double[] diagd = XT.DataBlock.Data;
          double[] YXTd = YXT.DataBlock.Data;
          for (int i = 0; i < diagd.Length; i++)
          {
            YXTd[i] -= diagd[i];
          }
        }
        else
        {
          for (int i = 0; i < XT.Rows; i++)
          {
            for (int j = 0; j < XT.Cols; j++)
            {
              YXT[i, j] -= XT[i, j];
            }
          }
        }
      }
      return YXT;
    }

    /// <summary>
    /// Returns Y2 = Y .* Y
    /// </summary>
    /// <param name="Y">Input</param>
    /// <param name="Y2">output is squared copy of Y</param>
    /// <returns></returns>
    static DoubleMatrix SquareCopy(DoubleMatrix Y, DoubleMatrix Y2)
    {
      if (IsCompact(Y, Y2))
      {
        double[] yd = Y.DataBlock.Data;
        double[] y2d = Y2.DataBlock.Data;
        // this ought to work ok for double matrix proxies that aren't physically
        // transposed.
        for (int i = 0; i < yd.Length; i++)
        {
          y2d[i] = yd[i]*yd[i];
        }
      }
      else
      {
        DoubleMatrix.Multiply(Y, Y, Y2);
      }
      return Y2;
    }

    /// <summary>
    /// Copies X into rotated
    /// </summary>
    static void Copy(DoubleMatrix X, DoubleMatrix rotated)
    {
      if (X.IsCompactStride && rotated.IsCompactStride)
      {
        DoubleDataBlock db1 = X.DataBlock;
        DoubleDataBlock db2 = rotated.DataBlock;
        // Both offsets are honoured here, so unlike IsCompact this path does not require a zero
        // offset.
        Array.Copy(db1.Data, db1.Offset, db2.Data, db2.Offset,
          X.Rows * X.Cols);
      }
      else
      {
        for (int i = 0; i < X.Rows; i++)
        {
          for (int j = 0; j < X.Cols; j++)
          {
            rotated[i, j] = X[i, j];
          }
        }
      }
    }
    #endregion
  }

#endregion

} // end namespace
