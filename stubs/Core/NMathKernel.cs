// Stand-in for the base numeric library: low-level operations on the arrays behind vectors and matrices.
using System;
using MathNet.Numerics.LinearAlgebra;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Low-level kernels. A strided operand is a data block, its element k lying at
  /// block.Offset + k * stride; a matrix operand adds a row and a column stride, or a leading
  /// dimension (column-major).
  /// </summary>
  public class NMathKernel
  {
    /// <summary>Operations on strided vectors and matrices and the linear solvers.</summary>
    public class Kernel
    {
      /// <summary>Copies n elements of x, from x.Offset + xOffset, into y, from y.Offset + yOffset.</summary>
      public static void copy( int n, DoubleDataBlock x, int xOffset, int xStride,
        DoubleDataBlock y, int yOffset, int yStride )
      {
        for ( int k = 0; k < n; k++ )
        {
          y.Data[y.Offset + yOffset + k * yStride] = x.Data[x.Offset + xOffset + k * xStride];
        }
      }

      /// <summary>y = y + x over n strided elements.</summary>
      public static void Add( int n, DoubleDataBlock x, int xStride, DoubleDataBlock y, int yStride )
      {
        for ( int k = 0; k < n; k++ )
        {
          y.Data[y.Offset + k * yStride] += x.Data[x.Offset + k * xStride];
        }
      }

      /// <summary>x = x - y over n strided elements.</summary>
      public static void Subtract( int n, DoubleDataBlock x, int xStride, DoubleDataBlock y, int yStride )
      {
        for ( int k = 0; k < n; k++ )
        {
          x.Data[x.Offset + k * xStride] -= y.Data[y.Offset + k * yStride];
        }
      }

      /// <summary>y = y + A x, A being m x n.</summary>
      public static void Product( int m, int n, DoubleDataBlock a, int aRowStride, int aColStride,
        DoubleDataBlock x, int xStride, DoubleDataBlock y, int yStride )
      {
        for ( int i = 0; i < m; i++ )
        {
          double sum = 0.0;
          for ( int j = 0; j < n; j++ )
          {
            sum += a.Data[a.Offset + i * aRowStride + j * aColStride] * x.Data[x.Offset + j * xStride];
          }
          y.Data[y.Offset + i * yStride] += sum;
        }
      }

      /// <summary>The sum of squared deviations from their mean of n strided elements.</summary>
      public static double SumOfSquares( int n, DoubleDataBlock x, int stride )
      {
        double mean = 0.0;
        for ( int k = 0; k < n; k++ )
        {
          mean += x.Data[x.Offset + k * stride];
        }
        mean /= n;
        double sum = 0.0;
        for ( int k = 0; k < n; k++ )
        {
          double d = x.Data[x.Offset + k * stride] - mean;
          sum += d * d;
        }
        return sum;
      }

      /// <summary>The sum of squared deviations from their mean of n strided elements.</summary>
      public static float SumOfSquares( int n, FloatDataBlock x, int stride )
      {
        float mean = 0;
        for ( int k = 0; k < n; k++ )
        {
          mean += x.Data[x.Offset + k * stride];
        }
        mean /= n;
        float sum = 0;
        for ( int k = 0; k < n; k++ )
        {
          float d = x.Data[x.Offset + k * stride] - mean;
          sum += d * d;
        }
        return sum;
      }

      /// <summary>The sum of squared deviations from their mean of the elements.</summary>
      public static double SumOfSquares( double[] x )
      {
        return SumOfSquares( x.Length, new DoubleDataBlock( x, 0 ), 1 );
      }

      /// <summary>c[k] = a[k] / b[k] for the first n elements; 0 where b[k] is 0.</summary>
      public static void SafeDivide( int n, double[] a, double[] b, double[] c )
      {
        for ( int k = 0; k < n; k++ )
        {
          c[k] = b[k] == 0.0 ? 0.0 : a[k] / b[k];
        }
      }

      /// <summary>B = A ./ B element-wise, in place in B; 0 where B's element is 0.</summary>
      public static void SafeDivide( int rows, int cols,
        DoubleDataBlock a, int aRowStride, int aColStride,
        DoubleDataBlock b, int bRowStride, int bColStride )
      {
        for ( int j = 0; j < cols; j++ )
        {
          for ( int i = 0; i < rows; i++ )
          {
            int ib = b.Offset + i * bRowStride + j * bColStride;
            double denominator = b.Data[ib];
            b.Data[ib] = denominator == 0.0 ? 0.0 : a.Data[a.Offset + i * aRowStride + j * aColStride] / denominator;
          }
        }
      }

      /// <summary>B = A .* B element-wise, in place in B.</summary>
      public static void Multiply( int rows, int cols,
        DoubleDataBlock a, int aRowStride, int aColStride,
        DoubleDataBlock b, int bRowStride, int bColStride )
      {
        for ( int j = 0; j < cols; j++ )
        {
          for ( int i = 0; i < rows; i++ )
          {
            b.Data[b.Offset + i * bRowStride + j * bColStride] *= a.Data[a.Offset + i * aRowStride + j * aColStride];
          }
        }
      }

      /// <summary>A = A ./ B element-wise, in place in A.</summary>
      public static void Divide( int rows, int cols,
        DoubleDataBlock a, int aRowStride, int aColStride,
        DoubleDataBlock b, int bRowStride, int bColStride )
      {
        for ( int j = 0; j < cols; j++ )
        {
          for ( int i = 0; i < rows; i++ )
          {
            a.Data[a.Offset + i * aRowStride + j * aColStride] /= b.Data[b.Offset + i * bRowStride + j * bColStride];
          }
        }
      }

      /// <summary>Sets the negative elements of a matrix to zero.</summary>
      public static void MakeNonNegative( int rows, int cols, DoubleDataBlock a, int rowStride, int colStride )
      {
        for ( int j = 0; j < cols; j++ )
        {
          for ( int i = 0; i < rows; i++ )
          {
            int k = a.Offset + i * rowStride + j * colStride;
            if ( a.Data[k] < 0.0 )
            {
              a.Data[k] = 0.0;
            }
          }
        }
      }

      /// <summary>
      /// Solves A X = B for a symmetric positive definite n x n matrix A, of which the triangle
      /// uplo ('U' or 'L') is read, by Cholesky factorization. X overwrites the n x nrhs matrix B.
      /// </summary>
      public static void SolveSymPd( char uplo, int n, int nrhs, DoubleDataBlock a, int lda,
        DoubleDataBlock b, int ldb )
      {
        bool upper = uplo == 'U' || uplo == 'u';
        Matrix<double> A = Matrix<double>.Build.Dense( n, n );
        for ( int j = 0; j < n; j++ )
        {
          for ( int i = 0; i <= j; i++ )
          {
            double v = upper ? a.Data[a.Offset + i + j * lda] : a.Data[a.Offset + j + i * lda];
            A[i, j] = v;
            A[j, i] = v;
          }
        }
        Matrix<double> B = ReadColumnMajor( b, n, nrhs, ldb );
        Matrix<double> X;
        try
        {
          X = A.Cholesky().Solve( B );
        }
        catch ( ArgumentException e )
        {
          throw new NMathException( "Matrix is not positive definite.", e );
        }
        WriteColumnMajor( X, b, ldb );
      }

      /// <summary>
      /// Least squares solution of A X = B by a complete orthogonal factorization of the m x n
      /// matrix A: a QR factorization with column pivoting, whose rank counts the diagonal
      /// elements of R larger than tolerance times the first; for a rank below n the solution of
      /// least norm is taken. A is overwritten with R (pivoted columns); the first n rows of the
      /// m x nrhs matrix B receive X; pivots[j] gets the original index of the column in place j.
      /// Returns the rank, or -i when argument i is invalid.
      /// </summary>
      public static int LeastSquareCO( int m, int n, int nrhs, DoubleDataBlock a, int lda,
        DoubleDataBlock b, int ldb, int[] pivots, double tolerance )
      {
        if ( m < 0 ) return -1;
        if ( n < 0 ) return -2;
        if ( nrhs < 0 ) return -3;
        if ( lda < Math.Max( 1, m ) ) return -5;
        if ( ldb < Math.Max( 1, Math.Max( m, n ) ) ) return -7;
        if ( pivots.Length < n ) return -8;

        // r holds A and, in its last nrhs columns, B; Q' is applied to both as R is formed.
        double[,] r = new double[m, n + nrhs];
        for ( int j = 0; j < n + nrhs; j++ )
        {
          for ( int i = 0; i < m; i++ )
          {
            r[i, j] = j < n ? a.Data[a.Offset + i + j * lda] : b.Data[b.Offset + i + ( j - n ) * ldb];
          }
        }
        for ( int j = 0; j < n; j++ )
        {
          pivots[j] = j;
        }

        // Householder QR with column pivoting: each step brings the remaining column of largest
        // norm forward.
        int steps = Math.Min( m, n );
        for ( int j = 0; j < steps; j++ )
        {
          int pivot = j;
          double largest = -1.0;
          for ( int p = j; p < n; p++ )
          {
            double norm = 0.0;
            for ( int i = j; i < m; i++ )
            {
              norm += r[i, p] * r[i, p];
            }
            if ( norm > largest )
            {
              largest = norm;
              pivot = p;
            }
          }
          if ( pivot != j )
          {
            for ( int i = 0; i < m; i++ )
            {
              double t = r[i, j];
              r[i, j] = r[i, pivot];
              r[i, pivot] = t;
            }
            int tp = pivots[j];
            pivots[j] = pivots[pivot];
            pivots[pivot] = tp;
          }
          double alpha = Math.Sqrt( largest );
          if ( alpha == 0.0 )
          {
            break;
          }
          if ( r[j, j] > 0.0 )
          {
            alpha = -alpha;
          }
          // The reflector I - 2 v v' / (v'v) maps column j onto alpha e_j.
          double[] v = new double[m - j];
          double vv = 0.0;
          for ( int i = j; i < m; i++ )
          {
            v[i - j] = r[i, j];
          }
          v[0] -= alpha;
          for ( int i = 0; i < v.Length; i++ )
          {
            vv += v[i] * v[i];
          }
          for ( int p = j + 1; p < n + nrhs && vv > 0.0; p++ )
          {
            double dot = 0.0;
            for ( int i = j; i < m; i++ )
            {
              dot += v[i - j] * r[i, p];
            }
            double f = 2.0 * dot / vv;
            for ( int i = j; i < m; i++ )
            {
              r[i, p] -= f * v[i - j];
            }
          }
          r[j, j] = alpha;
          for ( int i = j + 1; i < m; i++ )
          {
            r[i, j] = 0.0;
          }
        }

        int rank = 0;
        while ( rank < steps && r[rank, rank] != 0.0 &&
          Math.Abs( r[rank, rank] ) > tolerance * Math.Abs( r[0, 0] ) )
        {
          rank++;
        }

        // With S the first rank rows of R: S z = (Q'b)[0, rank); z = S' (S S')^-1 (Q'b) is the
        // solution of least norm, and S^-1 (Q'b) when S is square.
        Matrix<double> S = Matrix<double>.Build.Dense( rank, n, ( i, j ) => r[i, j] );
        Matrix<double> rhs = Matrix<double>.Build.Dense( rank, nrhs, ( i, k ) => r[i, n + k] );
        Matrix<double> z = Matrix<double>.Build.Dense( n, nrhs );
        if ( rank > 0 )
        {
          z = rank == n ? S.Solve( rhs ) : S.TransposeThisAndMultiply( ( S * S.Transpose() ).Solve( rhs ) );
        }

        for ( int j = 0; j < n; j++ )
        {
          for ( int i = 0; i < m; i++ )
          {
            a.Data[a.Offset + i + j * lda] = r[i, j];
          }
          for ( int k = 0; k < nrhs; k++ )
          {
            b.Data[b.Offset + pivots[j] + k * ldb] = z[j, k];
          }
        }
        return rank;
      }

      private static Matrix<double> ReadColumnMajor( DoubleDataBlock x, int rows, int cols, int ld )
      {
        return Matrix<double>.Build.Dense( rows, cols, ( i, j ) => x.Data[x.Offset + i + j * ld] );
      }

      private static void WriteColumnMajor( Matrix<double> source, DoubleDataBlock x, int ld )
      {
        for ( int j = 0; j < source.ColumnCount; j++ )
        {
          for ( int i = 0; i < source.RowCount; i++ )
          {
            x.Data[x.Offset + i + j * ld] = source[i, j];
          }
        }
      }
    }

    /// <summary>Element-wise operations on the first n elements of arrays.</summary>
    public class VectorMathKernel
    {
      /// <summary>c[k] = a[k] * b[k].</summary>
      public static void mul( int n, double[] a, double[] b, double[] c )
      {
        for ( int k = 0; k < n; k++ )
        {
          c[k] = a[k] * b[k];
        }
      }

      /// <summary>c[k] = a[k] - b[k].</summary>
      public static void sub( int n, double[] a, double[] b, double[] c )
      {
        for ( int k = 0; k < n; k++ )
        {
          c[k] = a[k] - b[k];
        }
      }
    }
  }
}
