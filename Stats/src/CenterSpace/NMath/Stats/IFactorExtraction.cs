using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;
using CenterSpace.NMath.Analysis;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Specifies the interface for factor extraction methods used
  /// in factor analysis.
  /// </summary>
  public interface IFactorExtraction : ICloneable {

    /// <summary>
    /// Determines the factor matrix from an estimated covariance matrix.
    /// </summary>
    /// <remarks>
    /// The factors are computed such that the
    /// product of the factor matrix and its transpose equals
    /// the sample covariance matrix.
    /// </remarks>
    /// <param name="covarianceMatrix">covariance matrix from which the factor matrix is to be obtained.</param>
    DoubleMatrix ExtractFactors( DoubleSymmetricMatrix covarianceMatrix );

    /// <summary>
    /// Gets the variance proportions associated with the extracted factors.
    /// </summary>
    /// <remarks>
    ///These proportions are determined
    ///by computing the squared length of each factor and
    ///dividing by the total variance.  The result is the
    ///proportion of the total variance accounted for by
    ///the factor.
    ///</remarks>
    DoubleVector VarianceProportions { get; }

  }
}
