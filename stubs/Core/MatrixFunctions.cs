// Stand-in for the base numeric library: functions on symmetric and triangular matrices.
using System;
using CenterSpace.NMath.Core;
using MathNet.Numerics.LinearAlgebra;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// Static functions on the structured matrices: conversion to a general matrix, the inverse
  /// of a lower triangular matrix and triangular solves.
  /// </summary>
  public class MatrixFunctions
  {
    /// <summary>The symmetric matrix with both triangles filled in.</summary>
    public static DoubleMatrix ToGeneralMatrix( DoubleSymmetricMatrix A )
    {
      DoubleMatrix m = new DoubleMatrix( A.Order, A.Order );
      for ( int j = 0; j < A.Order; j++ )
      {
        for ( int i = 0; i < A.Order; i++ )
        {
          m[i, j] = A[i, j];
        }
      }
      return m;
    }

    /// <summary>The triangular matrix with zeros below the diagonal.</summary>
    public static DoubleMatrix ToGeneralMatrix( DoubleUpperTriMatrix A )
    {
      DoubleMatrix m = new DoubleMatrix( A.Rows, A.Cols );
      for ( int j = 0; j < A.Cols; j++ )
      {
        for ( int i = 0; i <= j; i++ )
        {
          m[i, j] = A[i, j];
        }
      }
      return m;
    }

    /// <summary>The triangular matrix with zeros above the diagonal.</summary>
    public static DoubleMatrix ToGeneralMatrix( DoubleLowerTriMatrix A )
    {
      DoubleMatrix m = new DoubleMatrix( A.Order, A.Order );
      for ( int j = 0; j < A.Order; j++ )
      {
        for ( int i = j; i < A.Order; i++ )
        {
          m[i, j] = A[i, j];
        }
      }
      return m;
    }

    /// <summary>The inverse, itself lower triangular, by forward substitution.</summary>
    /// <exception cref="SingularMatrixException">A diagonal element is zero.</exception>
    public static DoubleLowerTriMatrix Inverse( DoubleLowerTriMatrix A )
    {
      int n = A.Order;
      DoubleLowerTriMatrix inverse = new DoubleLowerTriMatrix( new DoubleVector( n * ( n + 1 ) / 2 ), n );
      for ( int j = 0; j < n; j++ )
      {
        for ( int i = j; i < n; i++ )
        {
          if ( A[i, i] == 0.0 )
          {
            throw new SingularMatrixException( "Lower triangular matrix is singular." );
          }
          double sum = i == j ? 1.0 : 0.0;
          for ( int k = j; k < i; k++ )
          {
            sum -= A[i, k] * inverse[k, j];
          }
          inverse[i, j] = sum / A[i, i];
        }
      }
      return inverse;
    }

    /// <summary>The solution X of A X = B, by back substitution on each column of B.</summary>
    public static DoubleMatrix Solve( DoubleUpperTriMatrix A, DoubleMatrix B )
    {
      DoubleMatrix x = new DoubleMatrix( B.Rows, B.Cols );
      for ( int j = 0; j < B.Cols; j++ )
      {
        x.Col( j )[Slice.All] = Solve( A, B.Col( j ) );
      }
      return x;
    }

    /// <summary>The solution x of A x = b, by back substitution.</summary>
    public static DoubleVector Solve( DoubleUpperTriMatrix A, DoubleVector b )
    {
      if ( b.Length != A.Rows )
      {
        throw new MismatchedSizeException( "Triangular solve", A.Rows, A.Cols, b.Length );
      }
      DoubleVector x = new DoubleVector( b.Length );
      for ( int i = b.Length - 1; i >= 0; i-- )
      {
        double sum = b[i];
        for ( int j = i + 1; j < b.Length; j++ )
        {
          sum -= A[i, j] * x[j];
        }
        x[i] = sum / A[i, i];
      }
      return x;
    }

    /// <summary>The order n of a matrix whose packed triangle holds n(n+1)/2 elements.</summary>
    internal static int PackedOrder( int length )
    {
      int n = (int)Math.Round( ( Math.Sqrt( 8.0 * length + 1.0 ) - 1.0 ) / 2.0 );
      if ( n * ( n + 1 ) / 2 != length )
      {
        throw new InvalidArgumentException( "Packed triangle length " + length + " is not n(n+1)/2 for any order n." );
      }
      return n;
    }

    /// <summary>A copy of a matrix in the numerics package's dense form.</summary>
    internal static Matrix<double> ToMathNet( DoubleMatrix A )
    {
      return Matrix<double>.Build.Dense( A.Rows, A.Cols, ( i, j ) => A[i, j] );
    }

    /// <summary>A copy of a dense matrix of the numerics package.</summary>
    internal static DoubleMatrix FromMathNet( Matrix<double> A )
    {
      return new DoubleMatrix( A.RowCount, A.ColumnCount, new DoubleDataBlock( A.ToColumnMajorArray(), 0 ) );
    }
  }
}
