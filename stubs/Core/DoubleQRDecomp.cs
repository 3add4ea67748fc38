// Stand-in for the base numeric library: the QR decomposition of a matrix.
using System;
using CenterSpace.NMath.Core;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// The QR decomposition A = Q R of an m x n matrix by Householder reflections, without column
  /// pivoting: QFull is the m x m orthogonal Q, and with k = min(m, n), R is the k x n upper
  /// triangular (trapezoidal when m &lt; n) factor.
  /// </summary>
  [Serializable]
  public class DoubleQRDecomp
  {
    private DoubleMatrix q_;
    private DoubleMatrix r_;

    internal DoubleQRDecomp( DoubleMatrix A )
    {
      var qr = MatrixFunctions.ToMathNet( A ).QR( QRMethod.Full );
      q_ = MatrixFunctions.FromMathNet( qr.Q );
      r_ = MatrixFunctions.FromMathNet( qr.R )[new Slice( 0, Math.Min( A.Rows, A.Cols ) ), Slice.All].Clone();
    }

    /// <summary>The m x m orthogonal factor Q (not a copy).</summary>
    public DoubleMatrix QFull { get { return q_; } }

    /// <summary>The k x n upper triangular factor R (not a copy).</summary>
    public DoubleMatrix R { get { return r_; } }

    /// <summary>The diagonal of R, k elements.</summary>
    public DoubleVector RDiagonal()
    {
      return r_.Diagonal().Clone();
    }

    /// <summary>Q' x, for x of length m.</summary>
    public DoubleVector QTx( DoubleVector x )
    {
      if ( x.Length != q_.Rows )
      {
        throw new MismatchedSizeException( "QTx", q_.Rows, q_.Cols, x.Length );
      }
      DoubleVector y = new DoubleVector( q_.Cols );
      for ( int j = 0; j < q_.Cols; j++ )
      {
        y[j] = NMathFunctions.Dot( q_.Col( j ), x );
      }
      return y;
    }

    /// <summary>
    /// The solution z of R z = x by back substitution on the leading k x k triangle of R, using
    /// the first k elements of x; when n &gt; k the last n - k elements of z are zero.
    /// </summary>
    public DoubleVector RInvx( DoubleVector x )
    {
      int k = r_.Rows;
      if ( x.Length < k )
      {
        throw new MismatchedSizeException( "RInvx", r_.Rows, r_.Cols, x.Length );
      }
      DoubleVector z = new DoubleVector( r_.Cols );
      for ( int i = k - 1; i >= 0; i-- )
      {
        double sum = x[i];
        for ( int j = i + 1; j < k; j++ )
        {
          sum -= r_[i, j] * z[j];
        }
        z[i] = sum / r_[i, i];
      }
      return z;
    }
  }

  /// <summary>Makes QR decompositions.</summary>
  public class DoubleQRDecompServer
  {
    private bool pivoting_;

    /// <summary>Whether to pivot columns; the stand-in factors only without pivoting.</summary>
    public bool Pivoting
    {
      get { return pivoting_; }
      set { pivoting_ = value; }
    }

    /// <summary>
    /// The QR decomposition of A. A is never overwritten, so preserve changes nothing; nor does
    /// economy, since the decomposition always keeps the full Q.
    /// </summary>
    /// <exception cref="NMathException">Pivoting is on.</exception>
    public DoubleQRDecomp GetDecomp( DoubleMatrix A, bool economy, bool preserve )
    {
      if ( pivoting_ )
      {
        throw new NMathException( "The QR decomposition of the stand-in does not pivot columns." );
      }
      return new DoubleQRDecomp( A );
    }
  }
}
