using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Implements the regression factor score computation method.
  /// </summary>
  /// 
  /// <remarks>
  /// <para>
  /// In the regression method for computing factor scores, the matrix of data
  /// is used in conjunction with the covariance matrix to compute the factor
  /// coefficients.
  /// </para>
  /// <para>
  /// If we let <latex>$${\bf Z}$$</latex> denote the standardized case data, 
  /// <latex>$${\bf R}$$</latex> denote the covariance matrix, and <latex>$${\bf F}$$</latex>
  /// denote the rotated factor matrix (where each row of <latex>$${\bf F}$$</latex>
  /// represents a variable and each column represents the factor loadings for
  /// that factor), then the standardized case data can be approximated by a
  /// linear combination of the factor scores <latex>$${\bf B}$$</latex>.
  /// Hence <latex>$${\bf Z \approx FB}$$</latex>.
  /// </para>
  /// <para>
  /// Factors scores can be computed directly. Since the covariance matrix and
  /// the factors span the same space, the factor scores are the solution to
  /// <latex>$${\bf RB=F}$$</latex>
  /// </para>
  /// </remarks>
  /// 
  /// <seealso cref="PrincipalFactorAnalysis"/> 
  /// <seealso cref="CommonFactorAnalysis"/> 
  /// 
  public class RegressionFactorScores : IFactorScores
  {
    private double corrTol_;

    ///<summary>
    /// Constructs a RegressionFactorScores object using the default correlation
    /// tolerance of 1e-10.
    ///</summary>
    ///
    public RegressionFactorScores()
    {
      CorrelationTolerance = 1e-10;
    }

    ///<summary>
    /// Constructs a RegressionFactorScores object using correlationTolerance
    /// for the correlationTolerance.
    ///</summary>
    ///
    public RegressionFactorScores( double correlationTolerance )
    {
      CorrelationTolerance = correlationTolerance;
    }

    ///<summary>
    /// Gets or sets the correlation tolerance.
    ///</summary>
    ///
    public double CorrelationTolerance
    {
      get { return corrTol_; }
      set { corrTol_ = value; }
    }

    /// <summary>
    /// Computes factor score coefficients.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// Given factor scores that span the same space as the underlying factors,
    /// we assume that the data can be approximated by a linear combination of
    /// the factor scores.  The factor coefficients are the scaling factors for
    /// the factors.
    /// </para>
    /// <para>
    /// Factor scores can be computed directly.  If we let <latex>$${\bf R}$$</latex>
    /// denote the covariance matrix and <latex>$${\bf F}$$</latex> denoted the
    /// rotated factor matrix (where each row of <latex>$${\bf F}$$</latex>
    /// represents a variable and each column represents the factor loadings
    /// for that factor), then the factor coefficients <latex>$${\bf B}$$</latex>
    /// are the solution to 
    /// $$\begin{eqnarray}
    /// {\bf RB}=&{\bf F} 
    /// \end{eqnarray}$$
    /// or <latex>$${\bf B}={\bf R}^{-1}{\bf F}$$</latex>.
    /// </para>
    /// </remarks>
    /// 
    public DoubleMatrix ComputeFactorScores( DoubleMatrix data, DoubleSymmetricMatrix covarianceMatrix,
      DoubleMatrix factorMatrix )
    {
      DoubleSymFact sf = new DoubleSymFact( covarianceMatrix );
      DoubleMatrix ret = null;

      // The symmetric factorization is tried first. When it reports the matrix as singular, the
      // solve falls back to the SVD; in any other failure state the result is null.
      if( sf.IsGood )
      {
        ret = sf.Solve( factorMatrix );
      }
      else if( sf.IsSingular )
      {
        ret = SolveWithSingularValueDecomposition( covarianceMatrix, factorMatrix );
      }
      return ret;
    }

    #region Helpers

    // See section 12.5 of LAPACK Users' Guide, 3rd Edition.
    private DoubleMatrix SolveWithSingularValueDecomposition( DoubleSymmetricMatrix V,
      DoubleMatrix B )
    {
      DoubleMatrix A = MatrixFunctions.ToGeneralMatrix( V );
      // Singular values below this tolerance are treated as zero, which gives a pseudo-inverse in
      // place of a true inverse.
      var rcond = CorrelationTolerance;

      DoubleSVDecomp svd = new DoubleSVDecomp( A );
      DoubleVector values = svd.SingularValues.Apply( x => ( x < rcond ) ? 0f : 1.0f / x );
      DoubleMatrix vectorsRight = svd.RightVectors;

      for( int i = 0; i < vectorsRight.Cols; ++i )
      {
        var row = vectorsRight.Col( i ).Scale( values[i] );
      }

      // The right-hand side is projected onto the left singular vectors before the result is
      // mapped back through the right singular vectors.
      DoubleMatrix lhs = svd.LeftVectors.Transpose();
      DoubleMatrix product = NMathFunctions.Product( lhs, B );

      return NMathFunctions.Product( vectorsRight, product );
    }
    #endregion
  }
}
