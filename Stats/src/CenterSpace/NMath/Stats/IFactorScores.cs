using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Specifies the interface for computing factor scores used in factor analysis.
  /// </summary>
  public interface IFactorScores {
    /// <summary>Computes the factor scores matrix from the unrotated
    /// factor matrix and data.</summary>
    /// <param name="data">Data matrix used to determine covariance matrix.
    /// Assumes rows of data have been centered and non-constant variables
    /// have been scaled to have variance one.</param>
    /// <param name="covarianceMatrix">Covariance matrix of data.</param>
    /// <param name="factorMatrix">Unrotated factor matrix.</param>
    /// <returns>Factor scores matrix (<c>m</c> by <c>f</c>) where <c>m</c> is the number
    /// of predictor variables and <c>f</c> is the number of factors.</returns>
    DoubleMatrix ComputeFactorScores( DoubleMatrix data,
                                      DoubleSymmetricMatrix covarianceMatrix,
                                      DoubleMatrix factorMatrix );
  }
}
