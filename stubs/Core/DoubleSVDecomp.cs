// Stand-in for the base numeric library: the singular value decomposition of a matrix.
using System;
using CenterSpace.NMath.Core;
using MathNet.Numerics;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// The thin singular value decomposition A = U S V' of an m x n matrix: with k = min(m, n),
  /// LeftVectors U is m x k, SingularValues S holds k values in descending order and
  /// RightVectors V is n x k. Truncate drops the small singular values and their vectors.
  /// </summary>
  [Serializable]
  public class DoubleSVDecomp : ICloneable
  {
    private int rows_;
    private int cols_;
    private DoubleMatrix leftVectors_;
    private DoubleVector singularValues_;
    private DoubleMatrix rightVectors_;
    private bool fail_;

    /// <summary>The empty decomposition of a 0 x 0 matrix.</summary>
    public DoubleSVDecomp()
      : this( new DoubleMatrix( 0, 0 ) ) { }

    public DoubleSVDecomp( DoubleMatrix A )
    {
      rows_ = A.Rows;
      cols_ = A.Cols;
      int k = Math.Min( rows_, cols_ );
      leftVectors_ = new DoubleMatrix( rows_, k );
      singularValues_ = new DoubleVector( k );
      rightVectors_ = new DoubleMatrix( cols_, k );
      if ( k == 0 )
      {
        return;
      }
      try
      {
        var svd = MatrixFunctions.ToMathNet( A ).Svd( true );
        Slice first = new Slice( 0, k );
        leftVectors_ = MatrixFunctions.FromMathNet( svd.U )[Slice.All, first].Clone();
        singularValues_ = new DoubleVector( svd.S.ToArray() );
        rightVectors_ = MatrixFunctions.FromMathNet( svd.VT ).Transpose()[Slice.All, first].Clone();
      }
      catch ( NonConvergenceException )
      {
        fail_ = true;
      }
    }

    /// <summary>The number of rows of the factored matrix.</summary>
    public int Rows { get { return rows_; } }

    /// <summary>The number of columns of the factored matrix.</summary>
    public int Cols { get { return cols_; } }

    /// <summary>True when the decomposition did not converge.</summary>
    public bool Fail { get { return fail_; } }

    /// <summary>
    /// The numerical rank: the number of singular values above max(m, n) * S[0] * 2^-52.
    /// </summary>
    public int Rank
    {
      get
      {
        if ( singularValues_.Length == 0 )
        {
          return 0;
        }
        double tolerance = Math.Max( rows_, cols_ ) * singularValues_[0] * Precision.PositiveDoublePrecision;
        int rank = 0;
        while ( rank < singularValues_.Length && singularValues_[rank] > tolerance )
        {
          rank++;
        }
        return rank;
      }
    }

    /// <summary>The left singular vectors, one a column (not a copy).</summary>
    public DoubleMatrix LeftVectors { get { return leftVectors_; } }

    /// <summary>The right singular vectors, one a column (not a copy).</summary>
    public DoubleMatrix RightVectors { get { return rightVectors_; } }

    /// <summary>The singular values in descending order (not a copy).</summary>
    public DoubleVector SingularValues { get { return singularValues_; } }

    public DoubleVector LeftVector( int i )
    {
      return leftVectors_.Col( i );
    }

    public DoubleVector RightVector( int i )
    {
      return rightVectors_.Col( i );
    }

    public double SingularValue( int i )
    {
      return singularValues_[i];
    }

    /// <summary>
    /// Drops the singular values smaller than the tolerance, with their left and right vectors.
    /// </summary>
    public void Truncate( double tolerance )
    {
      int k = 0;
      while ( k < singularValues_.Length && singularValues_[k] >= tolerance )
      {
        k++;
      }
      Slice first = new Slice( 0, k );
      singularValues_ = singularValues_[first].Clone();
      leftVectors_ = leftVectors_[Slice.All, first].Clone();
      rightVectors_ = rightVectors_[Slice.All, first].Clone();
    }

    /// <summary>A deep copy.</summary>
    public DoubleSVDecomp Clone()
    {
      DoubleSVDecomp c = (DoubleSVDecomp)MemberwiseClone();
      c.leftVectors_ = leftVectors_.Clone();
      c.singularValues_ = singularValues_.Clone();
      c.rightVectors_ = rightVectors_.Clone();
      return c;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }
  }

  /// <summary>Makes singular value decompositions.</summary>
  public class DoubleSVDecompServer
  {
    public DoubleSVDecomp GetDecomp( DoubleMatrix A )
    {
      return new DoubleSVDecomp( A );
    }
  }
}
