// Stand-in for the base numeric library: the eigenvalue decomposition of a symmetric matrix.
using System;
using CenterSpace.NMath.Core;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// The eigenvalue decomposition A = V D V' of a symmetric matrix: EigenValues in ascending
  /// order, and the orthonormal EigenVectors V, one a column, in the same order.
  /// </summary>
  [Serializable]
  public class DoubleSymEigDecomp
  {
    private DoubleVector eigenValues_;
    private DoubleMatrix eigenVectors_;
    private bool isGood_;

    public DoubleSymEigDecomp( DoubleSymmetricMatrix A )
    {
      try
      {
        var evd = MatrixFunctions.ToMathNet( MatrixFunctions.ToGeneralMatrix( A ) ).Evd( Symmetricity.Symmetric );
        eigenValues_ = new DoubleVector( evd.EigenValues.Real().ToArray() );
        eigenVectors_ = MatrixFunctions.FromMathNet( evd.EigenVectors );
        isGood_ = true;
      }
      catch ( NonConvergenceException )
      {
        eigenValues_ = new DoubleVector( 0 );
        eigenVectors_ = new DoubleMatrix( 0, 0 );
      }
    }

    /// <summary>True when the decomposition converged.</summary>
    public bool IsGood { get { return isGood_; } }

    /// <summary>The eigenvalues in ascending order (not a copy).</summary>
    public DoubleVector EigenValues { get { return eigenValues_; } }

    /// <summary>The eigenvectors, one a column (not a copy).</summary>
    public DoubleMatrix EigenVectors { get { return eigenVectors_; } }
  }
}
