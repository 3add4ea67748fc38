// Stand-in for the base numeric library: the LU factorization of a square matrix.
using CenterSpace.NMath.Matrix;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace CenterSpace.NMath.Core
{
  /// <summary>The LU factorization P A = L U of a square matrix, with partial pivoting.</summary>
  public class DoubleLUFact
  {
    private LU<double> lu_;

    public DoubleLUFact( DoubleMatrix A )
    {
      lu_ = MatrixFunctions.ToMathNet( A ).LU();
    }

    /// <summary>True when a diagonal element of U is exactly zero.</summary>
    public bool IsSingular
    {
      get { return lu_.U.Diagonal().Exists( x => x == 0.0 ); }
    }

    /// <summary>The inverse of the factored matrix.</summary>
    /// <exception cref="SingularMatrixException">The matrix is singular.</exception>
    public DoubleMatrix Inverse()
    {
      if ( IsSingular )
      {
        throw new SingularMatrixException( "LU factorization: matrix is singular." );
      }
      return MatrixFunctions.FromMathNet( lu_.Inverse() );
    }
  }
}
