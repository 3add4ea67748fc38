// Stand-in for the base numeric library: the factorization of a symmetric matrix.
using CenterSpace.NMath.Core;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// Factors a symmetric, possibly indefinite matrix for solving linear systems. The stand-in
  /// factors the full matrix by LU with partial pivoting, which solves the same systems.
  /// </summary>
  public class DoubleSymFact
  {
    private LU<double> lu_;
    private bool isSingular_;

    public DoubleSymFact( DoubleSymmetricMatrix A )
    {
      lu_ = MatrixFunctions.ToMathNet( MatrixFunctions.ToGeneralMatrix( A ) ).LU();
      isSingular_ = lu_.U.Diagonal().Exists( x => x == 0.0 );
    }

    /// <summary>True when the matrix is exactly singular.</summary>
    public bool IsSingular { get { return isSingular_; } }

    /// <summary>True when the factorization can be used to solve systems.</summary>
    public bool IsGood { get { return !isSingular_; } }

    /// <summary>The solution X of A X = B.</summary>
    public DoubleMatrix Solve( DoubleMatrix B )
    {
      if ( B.Rows != lu_.U.RowCount )
      {
        throw new MismatchedSizeException( "Symmetric solve", lu_.U.RowCount, lu_.U.ColumnCount, B.Rows, B.Cols );
      }
      return MatrixFunctions.FromMathNet( lu_.Solve( MatrixFunctions.ToMathNet( B ) ) );
    }
  }
}
