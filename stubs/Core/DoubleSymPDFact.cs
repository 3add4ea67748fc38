// Stand-in for the base numeric library: the Cholesky factorization of a symmetric matrix.
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// The Cholesky factorization A = U' U of a symmetric positive definite matrix. IsGood is
  /// false when the matrix is not positive definite.
  /// </summary>
  [Serializable]
  public class DoubleSymPDFact
  {
    private DoubleUpperTriMatrix choleskyFactor_;

    public DoubleSymPDFact( DoubleSymmetricMatrix A )
    {
      try
      {
        // The package gives the lower factor L = U'; its lower triangle read row by row is U
        // packed column by column.
        DoubleMatrix lower = MatrixFunctions.FromMathNet(
          MatrixFunctions.ToMathNet( MatrixFunctions.ToGeneralMatrix( A ) ).Cholesky().Factor );
        choleskyFactor_ = new DoubleUpperTriMatrix( new DoubleSymmetricMatrix( lower ).DataVector, A.Order );
      }
      catch ( ArgumentException )
      {
        choleskyFactor_ = null;
      }
    }

    /// <summary>True when the matrix was positive definite and has been factored.</summary>
    public bool IsGood { get { return choleskyFactor_ != null; } }

    /// <summary>The upper triangular factor U; null when IsGood is false.</summary>
    public DoubleUpperTriMatrix CholeskyFactor { get { return choleskyFactor_; } }
  }
}
