// Stand-in for the base numeric library: functions on vectors and matrices.
using System;
using MathNet.Numerics.LinearAlgebra;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Static functions on vectors and matrices; StatsFunctions derives from it. Functions of a
  /// matrix that give a vector work column by column. Variances divide by n.
  /// </summary>
  public class NMathFunctions
  {
    #region Sums, means and variances

    /// <summary>The sum of the elements.</summary>
    public static double Sum( DoubleVector v )
    {
      double sum = 0.0;
      for ( int i = 0; i < v.Length; i++ )
      {
        sum += v[i];
      }
      return sum;
    }

    /// <summary>The sum of the elements.</summary>
    public static float Sum( FloatVector v )
    {
      float sum = 0;
      for ( int i = 0; i < v.Length; i++ )
      {
        sum += v[i];
      }
      return sum;
    }

    /// <summary>The column sums.</summary>
    public static DoubleVector Sum( DoubleMatrix A )
    {
      return ByColumn( A, Sum );
    }

    /// <summary>The column sums.</summary>
    public static FloatVector Sum( FloatMatrix A )
    {
      return ByColumn( A, Sum );
    }

    /// <summary>The running sums: element i is the sum of elements 0 to i.</summary>
    public static DoubleVector CumulativeSum( DoubleVector v )
    {
      DoubleVector r = new DoubleVector( v.Length );
      double sum = 0.0;
      for ( int i = 0; i < v.Length; i++ )
      {
        sum += v[i];
        r[i] = sum;
      }
      return r;
    }

    /// <summary>The product of the elements.</summary>
    public static double Product( DoubleVector v )
    {
      double product = 1.0;
      for ( int i = 0; i < v.Length; i++ )
      {
        product *= v[i];
      }
      return product;
    }

    /// <summary>The mean of the elements.</summary>
    public static double Mean( DoubleVector v )
    {
      return Sum( v ) / v.Length;
    }

    /// <summary>The column means.</summary>
    public static DoubleVector Mean( DoubleMatrix A )
    {
      return ByColumn( A, Mean );
    }

    /// <summary>The mean of the elements that are not NaN.</summary>
    public static double NaNMean( DoubleVector v )
    {
      double sum = 0.0;
      int count = 0;
      for ( int i = 0; i < v.Length; i++ )
      {
        if ( !Double.IsNaN( v[i] ) )
        {
          sum += v[i];
          count++;
        }
      }
      return sum / count;
    }

    /// <summary>The column means of the elements that are not NaN.</summary>
    public static DoubleVector NaNMean( DoubleMatrix A )
    {
      return ByColumn( A, NaNMean );
    }

    /// <summary>The sum of squared deviations of the elements from their mean.</summary>
    public static double SumOfSquares( DoubleVector v )
    {
      return NMathKernel.Kernel.SumOfSquares( v.Length, v.DataBlock, v.Stride );
    }

    /// <summary>The sums of squared deviations of each column from its mean.</summary>
    public static DoubleVector SumOfSquares( DoubleMatrix A )
    {
      return ByColumn( A, SumOfSquares );
    }

    /// <summary>The variance of the elements, dividing by n.</summary>
    public static double Variance( DoubleVector v )
    {
      return SumOfSquares( v ) / v.Length;
    }

    /// <summary>The variance of the elements, dividing by n.</summary>
    public static float Variance( FloatVector v )
    {
      return NMathKernel.Kernel.SumOfSquares( v.Length, v.DataBlock, v.Stride ) / v.Length;
    }

    /// <summary>The column variances, dividing by n.</summary>
    public static DoubleVector Variance( DoubleMatrix A )
    {
      return ByColumn( A, Variance );
    }

    /// <summary>The column variances, dividing by n.</summary>
    public static FloatVector Variance( FloatMatrix A )
    {
      return ByColumn( A, Variance );
    }

    /// <summary>The variance of the elements that are not NaN, dividing by their count.</summary>
    public static double NaNVariance( DoubleVector v )
    {
      double mean = NaNMean( v );
      double sum = 0.0;
      int count = 0;
      for ( int i = 0; i < v.Length; i++ )
      {
        if ( !Double.IsNaN( v[i] ) )
        {
          sum += ( v[i] - mean ) * ( v[i] - mean );
          count++;
        }
      }
      return sum / count;
    }

    #endregion

    #region Order statistics

    /// <summary>The smallest element.</summary>
    public static double MinValue( DoubleVector v )
    {
      double min = v[0];
      for ( int i = 1; i < v.Length; i++ )
      {
        min = Math.Min( min, v[i] );
      }
      return min;
    }

    /// <summary>The column minima.</summary>
    public static DoubleVector MinValue( DoubleMatrix A )
    {
      return ByColumn( A, MinValue );
    }

    /// <summary>The largest element.</summary>
    public static double MaxValue( DoubleVector v )
    {
      double max = v[0];
      for ( int i = 1; i < v.Length; i++ )
      {
        max = Math.Max( max, v[i] );
      }
      return max;
    }

    /// <summary>The index of the largest element; the first one on ties.</summary>
    public static int MaxIndex( DoubleVector v )
    {
      int index = 0;
      for ( int i = 1; i < v.Length; i++ )
      {
        if ( v[i] > v[index] )
        {
          index = i;
        }
      }
      return index;
    }

    /// <summary>A new vector holding the elements in ascending order.</summary>
    public static DoubleVector Sort( DoubleVector v )
    {
      double[] a = v.ToArray();
      Array.Sort( a );
      return new DoubleVector( new DoubleDataBlock( a, 0 ), a.Length, 1 );
    }

    /// <summary>The median; the mean of the two middle elements for an even count.</summary>
    public static double Median( DoubleVector v )
    {
      return Median( v.ToArray(), false );
    }

    /// <summary>The median; the mean of the two middle elements for an even count.</summary>
    public static float Median( FloatVector v )
    {
      return Median( v.ToArray() );
    }

    /// <summary>The median of a copy of the array.</summary>
    public static double Median( double[] data )
    {
      return Median( data, true );
    }

    /// <summary>The median; with copy false the array is sorted in place.</summary>
    public static double Median( double[] data, bool copy )
    {
      double[] a = copy ? (double[])data.Clone() : data;
      Array.Sort( a );
      int n = a.Length;
      return n % 2 == 1 ? a[n / 2] : ( a[n / 2 - 1] + a[n / 2] ) / 2.0;
    }

    /// <summary>The median of a copy of the array.</summary>
    public static float Median( float[] data )
    {
      float[] a = (float[])data.Clone();
      Array.Sort( a );
      int n = a.Length;
      return n % 2 == 1 ? a[n / 2] : ( a[n / 2 - 1] + a[n / 2] ) / 2.0f;
    }

    /// <summary>The median of a copy of the array.</summary>
    public static double Median( int[] data )
    {
      return Median( data, true );
    }

    /// <summary>The median; with copy false the array is sorted in place.</summary>
    public static double Median( int[] data, bool copy )
    {
      int[] a = copy ? (int[])data.Clone() : data;
      Array.Sort( a );
      int n = a.Length;
      return n % 2 == 1 ? a[n / 2] : ( a[n / 2 - 1] + (double)a[n / 2] ) / 2.0;
    }

    /// <summary>
    /// The n-th smallest element (from 0); next gets the one after it in order, or the same
    /// element when it is the largest. The array is sorted in place.
    /// </summary>
    protected static double NthElement( double[] data, int n, out double next )
    {
      Array.Sort( data );
      next = data[Math.Min( n + 1, data.Length - 1 )];
      return data[n];
    }

    /// <summary>
    /// The n-th smallest element (from 0); next gets the one after it in order, or the same
    /// element when it is the largest. The array is sorted in place.
    /// </summary>
    protected static int NthElement( int[] data, int n, out int next )
    {
      Array.Sort( data );
      next = data[Math.Min( n + 1, data.Length - 1 )];
      return data[n];
    }

    /// <summary>
    /// The linear interpolation at position between the values at leftIndex and rightIndex;
    /// the left value when the two indices are equal.
    /// </summary>
    protected static double WeightedSum( int leftIndex, int rightIndex, double leftValue, double rightValue,
      double position )
    {
      if ( leftIndex == rightIndex )
      {
        return leftValue;
      }
      double weight = ( position - leftIndex ) / ( rightIndex - leftIndex );
      return ( 1.0 - weight ) * leftValue + weight * rightValue;
    }

    #endregion

    #region Element functions

    public static double Asin( double x ) { return Math.Asin( x ); }
    public static double Exp( double x ) { return Math.Exp( x ); }
    public static double Log( double x ) { return Math.Log( x ); }
    public static double Pow( double x, double y ) { return Math.Pow( x, y ); }
    public static double Sqrt( double x ) { return Math.Sqrt( x ); }

    /// <summary>A new vector of the absolute values.</summary>
    public static DoubleVector Abs( DoubleVector v ) { return v.Apply( Math.Abs ); }

    /// <summary>A new matrix of the absolute values.</summary>
    public static DoubleMatrix Abs( DoubleMatrix A ) { return A.Clone().Transform( Math.Abs ); }

    /// <summary>A new vector of the natural logarithms.</summary>
    public static DoubleVector Log( DoubleVector v ) { return v.Apply( Math.Log ); }

    /// <summary>A new vector of the square roots.</summary>
    public static DoubleVector Sqrt( DoubleVector v ) { return v.Apply( Math.Sqrt ); }

    /// <summary>A new vector of the elements raised to a power.</summary>
    public static DoubleVector Pow( DoubleVector v, double y ) { return v.Apply( x => Math.Pow( x, y ) ); }

    /// <summary>A new matrix of the elements raised to a power.</summary>
    public static DoubleMatrix Pow( DoubleMatrix A, double y ) { return A.Clone().Transform( x => Math.Pow( x, y ) ); }

    #endregion

    #region Products

    /// <summary>The inner product of two vectors.</summary>
    public static double Dot( DoubleVector u, DoubleVector v )
    {
      if ( u.Length != v.Length )
      {
        throw new MismatchedSizeException( "Dot product", u.Length, v.Length );
      }
      double sum = 0.0;
      for ( int i = 0; i < u.Length; i++ )
      {
        sum += u[i] * v[i];
      }
      return sum;
    }

    /// <summary>The outer product u v'.</summary>
    public static DoubleMatrix OuterProduct( DoubleVector u, DoubleVector v )
    {
      DoubleMatrix result = new DoubleMatrix( u.Length, v.Length );
      OuterProduct( u, v, result );
      return result;
    }

    /// <summary>The outer product u v', written into result.</summary>
    public static void OuterProduct( DoubleVector u, DoubleVector v, DoubleMatrix result )
    {
      if ( result.Rows != u.Length || result.Cols != v.Length )
      {
        throw new MismatchedSizeException( "Outer product", result.Rows, result.Cols, u.Length, v.Length );
      }
      for ( int j = 0; j < v.Length; j++ )
      {
        for ( int i = 0; i < u.Length; i++ )
        {
          result[i, j] = u[i] * v[j];
        }
      }
    }

    /// <summary>The matrix product A B.</summary>
    public static DoubleMatrix Product( DoubleMatrix A, DoubleMatrix B )
    {
      return FromMathNet( Multiply( A, B ) );
    }

    /// <summary>The matrix product A' B or A B', as the option says.</summary>
    public static DoubleMatrix Product( DoubleMatrix A, DoubleMatrix B, ProductTransposeOption option )
    {
      return option == ProductTransposeOption.TransposeFirst ? Product( A.Transpose(), B ) : Product( A, B.Transpose() );
    }

    /// <summary>The matrix product A B, written into result.</summary>
    public static void Product( DoubleMatrix A, DoubleMatrix B, DoubleMatrix result )
    {
      CopyInto( Multiply( A, B ), result );
    }

    /// <summary>The matrix product A' B or A B', as the option says, written into result.</summary>
    public static void Product( DoubleMatrix A, DoubleMatrix B, DoubleMatrix result, ProductTransposeOption option )
    {
      if ( option == ProductTransposeOption.TransposeFirst )
      {
        Product( A.Transpose(), B, result );
      }
      else
      {
        Product( A, B.Transpose(), result );
      }
    }

    /// <summary>The matrix-vector product A x.</summary>
    public static DoubleVector Product( DoubleMatrix A, DoubleVector x )
    {
      if ( A.Cols != x.Length )
      {
        throw new MismatchedSizeException( "Matrix-vector product", A.Rows, A.Cols, x.Length );
      }
      DoubleVector y = new DoubleVector( A.Rows );
      NMathKernel.Kernel.Product( A.Rows, A.Cols, A.DataBlock, A.RowStride, A.ColStride,
        x.DataBlock, x.Stride, y.DataBlock, y.Stride );
      return y;
    }

    /// <summary>The matrix product A' B.</summary>
    public static DoubleMatrix TransposeProduct( DoubleMatrix A, DoubleMatrix B )
    {
      return Product( A.Transpose(), B );
    }

    /// <summary>The matrix product A' B, written into result.</summary>
    public static void TransposeProduct( DoubleMatrix A, DoubleMatrix B, DoubleMatrix result )
    {
      Product( A.Transpose(), B, result );
    }

    /// <summary>The matrix-vector product A' x.</summary>
    public static DoubleVector TransposeProduct( DoubleMatrix A, DoubleVector x )
    {
      return Product( A.Transpose(), x );
    }

    #endregion

    #region Matrix functions

    /// <summary>The Frobenius norm, the square root of the sum of squared elements.</summary>
    public static double FrobeniusNorm( DoubleMatrix A )
    {
      return Math.Sqrt( FrobNormDiffSqr( A, new DoubleMatrix( A.Rows, A.Cols ) ) );
    }

    /// <summary>The squared Frobenius norm of A - B.</summary>
    public static double FrobNormDiffSqr( DoubleMatrix A, DoubleMatrix B )
    {
      if ( A.Rows != B.Rows || A.Cols != B.Cols )
      {
        throw new MismatchedSizeException( "Frobenius norm of difference", A.Rows, A.Cols, B.Rows, B.Cols );
      }
      double sum = 0.0;
      for ( int j = 0; j < A.Cols; j++ )
      {
        for ( int i = 0; i < A.Rows; i++ )
        {
          double d = A[i, j] - B[i, j];
          sum += d * d;
        }
      }
      return sum;
    }

    /// <summary>The inverse of a square matrix, by LU factorization.</summary>
    public static DoubleMatrix Inverse( DoubleMatrix A )
    {
      return Solve( A, DoubleMatrix.Identity( A.Rows ) );
    }

    /// <summary>The solution X of A X = B for a square matrix A, by LU factorization.</summary>
    public static DoubleMatrix Solve( DoubleMatrix A, DoubleMatrix B )
    {
      if ( A.Rows != A.Cols )
      {
        throw new MatrixNotSquareException( "Cannot solve with a non-square matrix." );
      }
      if ( A.Rows != B.Rows )
      {
        throw new MismatchedSizeException( "Solve", A.Rows, A.Cols, B.Rows, B.Cols );
      }
      var lu = ToMathNet( A ).LU();
      if ( lu.Determinant == 0.0 )
      {
        throw new SingularMatrixException( "Matrix is singular." );
      }
      return FromMathNet( lu.Solve( ToMathNet( B ) ) );
    }

    /// <summary>A compact copy of the matrix.</summary>
    public static DoubleMatrix CopyOnlyReal( DoubleMatrix A )
    {
      return A.Clone();
    }

    /// <summary>Sets every row of result to v.</summary>
    public static void RepMat( DoubleVector v, DoubleMatrix result )
    {
      if ( result.Cols != v.Length )
      {
        throw new MismatchedSizeException( "RepMat", result.Rows, result.Cols, v.Length );
      }
      for ( int i = 0; i < result.Rows; i++ )
      {
        result.Row( i )[Slice.All] = v;
      }
    }

    /// <summary>A matrix of Mersenne Twister deviates uniform in [min, max), from a seed.</summary>
    public static DoubleMatrix DoubleRandomMatrix( int rows, int cols, double min, double max, int seed )
    {
      RandGenMTwist rng = new RandGenMTwist( seed );
      DoubleMatrix A = new DoubleMatrix( rows, cols );
      return A.Transform( x => min + ( max - min ) * rng.NextDouble() );
    }

    #endregion

    #region Helpers

    private static DoubleVector ByColumn( DoubleMatrix A, Func<DoubleVector, double> f )
    {
      DoubleVector r = new DoubleVector( A.Cols );
      for ( int j = 0; j < A.Cols; j++ )
      {
        r[j] = f( A.Col( j ) );
      }
      return r;
    }

    private static FloatVector ByColumn( FloatMatrix A, Func<FloatVector, float> f )
    {
      FloatVector r = new FloatVector( A.Cols );
      for ( int j = 0; j < A.Cols; j++ )
      {
        r[j] = f( A.Col( j ) );
      }
      return r;
    }

    private static Matrix<double> Multiply( DoubleMatrix A, DoubleMatrix B )
    {
      if ( A.Cols != B.Rows )
      {
        throw new MismatchedSizeException( "Matrix product", A.Rows, A.Cols, B.Rows, B.Cols );
      }
      return ToMathNet( A ) * ToMathNet( B );
    }

    private static Matrix<double> ToMathNet( DoubleMatrix A )
    {
      double[] data = A.DataBlock.Data;
      int offset = A.DataBlock.Offset;
      return Matrix<double>.Build.Dense( A.Rows, A.Cols,
        ( i, j ) => data[offset + i * A.RowStride + j * A.ColStride] );
    }

    private static DoubleMatrix FromMathNet( Matrix<double> M )
    {
      return new DoubleMatrix( M.RowCount, M.ColumnCount, new DoubleDataBlock( M.ToColumnMajorArray(), 0 ) );
    }

    private static void CopyInto( Matrix<double> M, DoubleMatrix result )
    {
      if ( result.Rows != M.RowCount || result.Cols != M.ColumnCount )
      {
        throw new MismatchedSizeException( "Matrix product", result.Rows, result.Cols, M.RowCount, M.ColumnCount );
      }
      for ( int j = 0; j < M.ColumnCount; j++ )
      {
        for ( int i = 0; i < M.RowCount; i++ )
        {
          result[i, j] = M[i, j];
        }
      }
    }

    #endregion
  }
}
