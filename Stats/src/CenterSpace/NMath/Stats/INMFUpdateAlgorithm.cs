using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Interface for nonnegative matrix factorization update algorithms.
  /// </summary>
  /// <remarks>Users should not need to use this interface for anything other
  /// than defining their own algorithms.  In that case they would inherit
  /// from <see cref="NMFUpdateAlgorithm" /> which implements this
  /// interface using the member functions of this interface.
  /// </remarks>
  public interface INMFUpdateAlgorithm : ICloneable {
    #region Methods
    /// <summary>
    /// Cost of the objective function.
    /// </summary>
    /// <param name="V">(<c>m</c> by <c>k</c>) matrix</param>
    /// <param name="W">(<c>m</c> by <c>r</c>) matrix </param>
    /// <param name="H">(<c>r</c> by <c>n</c>) matrix</param>
    /// <returns>The cost</returns>
    /// <remarks>The matrices might not meet the necessary
    /// dimensions for the matrix factorization.</remarks>
    double Cost( DoubleMatrix V, DoubleMatrix W, DoubleMatrix H );

    /// <summary>
    /// Initial guess at the matrix factors
    /// </summary>
    /// <param name="V">(<c>m</c> by <c>n</c>)</param>
    /// <param name="k">inner dimension of the factored matrix</param>
    /// <param name="W">(<c>m</c> by <c>k</c>)</param>
    /// <param name="H">(<c>k</c> by <c>n</c>)</param>
    void InitialFactors( ref DoubleMatrix V, int k,
                         ref DoubleMatrix W, ref DoubleMatrix H );
   
    /// <summary>
    /// Perform one iteration updating the guess at the the matrices
    /// <c>W</c> and <c>H</c>
    /// <c>W</c> and <c>H</c> must already have reasonable initial values.
    /// </summary>
    /// <param name="V">(<c>m</c> by <c>n</c>)</param>
    /// <param name="W">(<c>m</c> by <c>k</c>)</param>
    /// <param name="H">(<c>k</c> by <c>n</c>)</param>
    void IterationStep( DoubleMatrix V, 
                        ref DoubleMatrix W, ref DoubleMatrix H );
    #endregion Methods
  }
}
