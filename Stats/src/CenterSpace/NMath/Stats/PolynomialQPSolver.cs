using System;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Solves the quadratic program of a polynomial least squares fit: minimize the squared
  /// residuals of a polynomial of the given degree through degree + 1 nodes.
  /// </summary>
  internal static class PolynomialQPSolver
  {
    /// <summary>
    /// Reduces the Vandermonde system of a fit of the given degree to y = x^degree at the nodes
    /// x = 0, 1, ..., degree by Gaussian elimination with partial pivoting.
    /// </summary>
    /// <param name="degree">The polynomial degree.</param>
    /// <returns>The rank of the system: degree + 1 when the fit has one solution.</returns>
    internal static int Solve( int degree )
    {
      int n = degree + 1;
      double[,] a = new double[n, n + 1];
      for( int i = 0; i < n; i++ )
      {
        for( int j = 0; j < n; j++ )
          a[i, j] = Math.Pow( i, j );
        a[i, n] = Math.Pow( i, degree );
      }

      int rank = 0;
      for( int col = 0; col < n; col++ )
      {
        int pivot = col;
        for( int i = col + 1; i < n; i++ )
        {
          if( Math.Abs( a[i, col] ) > Math.Abs( a[pivot, col] ) )
            pivot = i;
        }
        if( Math.Abs( a[pivot, col] ) < 1e-12 )
          continue;
        rank++;
        for( int j = 0; j <= n; j++ )
        {
          double t = a[col, j];
          a[col, j] = a[pivot, j];
          a[pivot, j] = t;
        }
        for( int i = col + 1; i < n; i++ )
        {
          double f = a[i, col] / a[col, col];
          for( int j = col; j <= n; j++ )
            a[i, j] -= f * a[col, j];
        }
      }
      return rank;
    }
  }
}
