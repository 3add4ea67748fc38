using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  internal class PLSFunctions
  {
    #region Matrix Functions
    /// <summary>
    /// Returns a deepen copy of the current data with columns normalized by centering.
    /// </summary>
    public static DoubleMatrix CenterData(DoubleMatrix X)
    {
      DoubleMatrix result = (DoubleMatrix)X.Clone(); // deepen copy
      
      for (int col=0; col<X.Cols; col++)
      {
        double mean = NMathFunctions.Mean(X.Col(col));
        for (int row=0; row<X.Rows; row++)
        {
          result[row, col] = 
            result[row,col]-mean;
        }
      }
      return result;
    }

    /// <summary>
    /// Subtracts B from A, element wise A-B
    /// </summary>
    public static void Decrement(DoubleMatrix A, DoubleMatrix B)
    {
      if (A.Cols != B.Cols || A.Rows != B.Rows)
        throw new MismatchedSizeException("Decrement Matrix", 
          A.Rows, A.Cols, B.Rows, B.Cols);

      for (int col=0; col< A.Cols; col++)
      {
        NMathKernel.Kernel.Subtract(A.Rows,
          A.Col(col).DataBlock, A.Col(col).Stride,
          B.Col(col).DataBlock, B.Col(col).Stride);
      }
        
    }

    #endregion


    #region Vector Functions
    /// <summary>
    /// Centers the data by subtracting the mean
    /// <math>v_i = v - mean(v)</math> 
    /// </summary>
    public static void CenterData(DoubleVector v)
    {
      double mean = NMathFunctions.Mean(v);
      for (int i=0; i < v.Length; i++)
      {
        v[i] = v[i] - mean;
      }
    }


    /// <summary>
    /// Normalizes the vector by dividing by the 2-Norm of the vector,
    /// <math>v = \frac{v}{\|v\|}</math> so that the norm of the vector
    /// is now 1.
    /// </summary>
    /// <param name="x">Modified in place.</param>
    /// <returns>Returns <c>x</c> in normalized version.</returns>
    public static DoubleVector Normalize(DoubleVector x)
    {
      // A null or empty vector is returned as is.
      if (x == null || x.Length == 0)
        return x;

      double norm = 1 / x.TwoNorm();
      x.Scale(norm);
      return x;
    }

    public static double EuclideanDistance(DoubleVector v, DoubleVector w)
    {
      if (v.Length != w.Length)
        throw new MismatchedSizeException("NormSqr", v.Length, w.Length);

      double norm2 = 0;
      double temp = 0;
      for (int i=0; i < v.Length; i++)
      {
        temp = v[i] - w[i];
        norm2 += temp*temp;
      }
      return Math.Sqrt(norm2);
    }

    /// <summary>
    /// result must be preallocated with A.Rows elements, and x must have A.Cols elements. result is
    /// cleared before the kernel product writes into it.
    /// </summary>
    public static void Product(DoubleMatrix A, DoubleVector x,
      DoubleVector result)
    {
      if (A.Cols != x.Length)
        throw new MismatchedSizeException("Matrix/Vector multiply", 
          A.Cols, x.Length);

      if (A.Rows != result.Length)
        throw new MismatchedSizeException("Matrix/Vector multiply", 
          A.Rows, result.Length);

      // zero out result matrix
      result.Set(Slice.All,0);

      NMathKernel.Kernel.Product(A.Rows, A.Cols, A.DataBlock, A.RowStride,
        A.ColStride, x.DataBlock, x.Stride, result.DataBlock, result.Stride);
    }
    #endregion
  }
}
