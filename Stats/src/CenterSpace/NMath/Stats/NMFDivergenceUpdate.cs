using System;

using CenterSpace.NMath.Core;
using App.Filters;

namespace CenterSpace.NMath.Stats
{
/// <summary>Multiplicative update algorithm for the Divergence Image Space (DIS) model.</summary>
/// <remarks>
/// <para>
/// The loss function is
/// </para>
/// <p align="center">
/// <m>D<sub>KL</sub>(V || WH) = &Sigma;<sub>i=1</sub><sup>n</sup>&Sigma;<sub>j=1</sub><sup>m</sup>(V<sub>ij</sub>ln<m>(</m>V<sub>ij</sub>/(<m>WH</m>)<sub>ij</sub><m>)</m> - V<sub>ij</sub> + (<m>WH</m>)<sub>ij</sub>)</m>
/// </p>
/// <para>
/// given constraints
/// </para>
/// <p align="center">
/// <m>W<sub>ik</sub> &ge; 0</m>, <m>H<sub>ik</sub> &ge; 0</m>, and <m>&Sigma;<sub>i</sub>W<sub>ik</sub> = 1</m>
/// </p>
/// <para>
/// for all <m>i</m> and <m>k</m>, and where <m>|| A || = &Sigma;A<sub>ij</sub><sup>2</sup></m>
/// is the squared Frobenius norm.
/// </para>
/// </remarks>
[Serializable]
public class NMFDivergenceUpdate : INMFUpdateAlgorithm
{
  /// <summary> Cost function for this algorithm. </summary>
  /// <remarks>
  /// This method computes:
  ///  <p align="center">
  ///  <m>D<sub>KL</sub>(V || WH) = &Sigma;<sub>i=1</sub><sup>n</sup>&Sigma;<sub>j=1</sub><sup>m</sup>(V<sub>ij</sub>ln<m>(</m>V<sub>ij</sub>/(<m>WH</m>)<sub>ij</sub><m>)</m> - V<sub>ij</sub> + (<m>WH</m>)<sub>ij</sub>)</m>
  ///  </p>
  /// </remarks>
  /// <param name="V"> Data matrix. </param>
  /// <param name="W"> Metagene matrix. </param>
  /// <param name="H"> Coefficient matrix. </param>
  public double Cost( DoubleMatrix V, DoubleMatrix W, DoubleMatrix H )
  {
    // A zero V entry contributes only WH, taking 0 * log(0) as 0; a nonzero V with WH = 0
    // gives infinity.
    double sum = 0.0;
    // wh_ must already be allocated at n x m, which only happens after InitialFactors or
    // IterationStep has run for this shape.
    NMathFunctions.Product( W, H, wh_ );
    for ( int i = 0; i < V.Rows; i++ )
    {
      for ( int j = 0; j < V.Cols; j++ )
      {
        double tmp = V[i, j];
        double wh = wh_[i, j];
        sum += ( tmp == 0.0 ? 0.0 : tmp * Math.Log( tmp / wh ) ) - tmp + wh;
      }
    }
    return sum;
  }

  /// <summary> Computes initial values for factor matrices. </summary>
  /// <param name="V"> Data matrix. </param>
  /// <param name="k"> Rank of approximating factorization. </param>
  /// <param name="W"> Initial metagene matrix. </param>
  /// <param name="H"> Initial coefficient matrix. </param>
  public void InitialFactors( ref DoubleMatrix V, int k, ref DoubleMatrix W,
    ref DoubleMatrix H )
  {
    AllocateMatrices( V, k );
    // Both seeds come from the same millisecond, so W and H are filled from the same seed. Runs
    // started within the same millisecond repeat each other.
    W = NMathFunctions.DoubleRandomMatrix( n_, k_, 0.0, 1.0, System.DateTime.Now.Millisecond );
    H = NMathFunctions.DoubleRandomMatrix( k_, m_, 0.0, 1.0, System.DateTime.Now.Millisecond );
  }

  /// <summary>Performs a single update step.</summary>
  /// <param name="V"> Data matrix. </param>
  /// <param name="W"> Metagene matrix. </param>
  /// <param name="H"> Coefficient matrix. </param>
  public void IterationStep( DoubleMatrix V, ref DoubleMatrix W, ref DoubleMatrix H )
  {
    // Reallocates scratch space only when the shape changes, so one instance can be reused across
    // inputs of different size.
    AllocateMatrices( V, W.Cols );

    // update H

    ReplicationHelpers.ReplicateColumnsCompact(
      NMathFunctions.Sum( W ), 1, m_, x1_ );

    NMathFunctions.Product( W, H, wh_ );

    // The raw data arrays are used as flat buffers, which assumes V is stored contiguously with no
    // offset.
    int elements = V.Rows * V.Cols;
    NMathKernel.Kernel.SafeDivide(
      elements, V.DataBlock.Data, wh_.DataBlock.Data, vDivByWh_.DataBlock.Data );

    NMathFunctions.TransposeProduct( W, vDivByWh_, wTransTimesVdivByWh_ );

    // The elementwise H .* (W' (V ./ WH)) is written to scratch space first, because H receives
    // the quotient below.
    NMathKernel.VectorMathKernel.mul(
      H.Rows * H.Cols,
      H.DataBlock.Data,
      wTransTimesVdivByWh_.DataBlock.Data,
      tmpKbyM_.DataBlock.Data );

    int elements2 = tmpKbyM_.Rows * tmpKbyM_.Cols;
    // Dividing by the replicated column sums of W completes the Kullback-Leibler multiplicative
    // update for H; SafeDivide keeps zero denominators from producing infinities.
    NMathKernel.Kernel.SafeDivide(
      elements2, tmpKbyM_.DataBlock.Data, x1_.DataBlock.Data, H.DataBlock.Data );

    // update W

    ReplicationHelpers.ReplicateRowsStrided(
      NMathFunctions.Sum( H.Transpose() ), n_, 1, x2_ );

    // WH is recomputed with the new H so that the W update uses current values.
    NMathFunctions.Product( W, H, wh_ );

    NMathKernel.Kernel.SafeDivide(
      elements, V.DataBlock.Data, wh_.DataBlock.Data, vDivByWh_.DataBlock.Data );
    NMathFunctions.Product(
      vDivByWh_, H, vDivBywhTimesHtrans_, ProductTransposeOption.BTrans );

    NMathKernel.VectorMathKernel.mul(
      W.Rows * W.Cols,
      W.DataBlock.Data,
      vDivBywhTimesHtrans_.DataBlock.Data,
      tmpNbyK_.DataBlock.Data );

    int elements3 = tmpNbyK_.Rows * tmpNbyK_.Cols;
    // The new W is written into W's own buffer, so the caller's matrix changes in place and its
    // reference stays the same.
    NMathKernel.Kernel.SafeDivide(
      elements3, tmpNbyK_.DataBlock.Data, x2_.DataBlock.Data, W.DataBlock.Data );
  }

  private void AllocateMatrices( DoubleMatrix V, int k )
  {
    // Allocate only if V or k have changed since the last time one of the
    // factorization methods was called. Otherwise, the matrices are already
    // the right size, and we don't have to waste time re-allocating.
    if ( n_ == V.Rows && m_ == V.Cols && k_ == k )
    {
      return;
    }

    n_ = V.Rows;
    m_ = V.Cols;
    k_ = k;

    wh_ = new DoubleMatrix( n_, m_ );
    vDivByWh_ = new DoubleMatrix( n_, m_ );
    wTransTimesVdivByWh_ = new DoubleMatrix( k_, m_ );
    tmpKbyM_ = new DoubleMatrix( k_, m_ );
    vDivBywhTimesHtrans_ = new DoubleMatrix( n_, k_ );
    tmpNbyK_ = new DoubleMatrix( n_, k_ );
    x1_ = new DoubleMatrix( k_, m_ );
    x2_ = new DoubleMatrix( n_, k_ );
  }

  ///<summary>Returns a deep copy of this object.</summary>
  public object Clone()
  {
    // Scratch buffers are not copied; the clone allocates its own on first use.
    return new NMFDivergenceUpdate();
  }

  #region Private members

  private DoubleMatrix wh_;                    // n x m : product of W and H.
  private DoubleMatrix vDivByWh_;              // n x m : V elements divided by wh elements
  private DoubleMatrix wTransTimesVdivByWh_;   // k x m : W transpose times vDivByWh
  private DoubleMatrix tmpKbyM_;               // k x m : H times wTransTimesVdivByWh elementwise
  private DoubleMatrix vDivBywhTimesHtrans_;   // n x k : vDivByWh times Htrans
  private DoubleMatrix tmpNbyK_;               // n x k : W times vDivBywhTimesHtrans elementwise
  private DoubleMatrix x1_;                    // k x m : repmat(sum(W,0)',1,m)
  private DoubleMatrix x2_;                    // n x k : repmat(sum(H,1),n,1)
  private int n_;                              // number of rows in V
  private int m_;                              // number of columns in V
  private int k_;                              // inner dimension of WH product
  #endregion
}

}
