using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
/// <summary>Least-squares update algorithm for non-negative matrix factorization.</summary>
/// <remarks>
/// <para>
/// This is an implementation of Paatero's (1999) least squares method.
/// </para>
/// <para>
/// The loss function is
/// </para>
/// <p align="center">
/// <m>||V - WH||<sup>2</sup></m>,
/// </p>
/// <para>
/// given constraints
/// </para>
/// <p align="center">
/// <m>W_{ik} &ge; 0</m>, <m>H_{ik} &ge; 0</m>
/// </p>
/// <para>
/// for all <m>i</m> and <m>k</m>, and where <m>|| A || = &Sigma;A<sub>ij</sub><sup>2</sup></m>
/// is the squared Frobenius norm.
/// </para>
/// </remarks>
[Serializable]
public class NMFAlsUpdate : INMFUpdateAlgorithm
{

  /// <summary>Constructor</summary>
  public NMFAlsUpdate()
  {
  }

  /// <summary>Deserialization constructor, called by the derived classes.</summary>
  protected NMFAlsUpdate( System.Runtime.Serialization.SerializationInfo si,
    System.Runtime.Serialization.StreamingContext ctx )
  {
  }
  
  /// <summary> Cost function for this algorithm. </summary>
  /// <remarks>
  /// This method computes:
  ///  <p align="center">
  ///  <m>||V - WH||^2 / 2</m>
  ///  </p>
  ///  as per Paatero (1999).
  /// </remarks>
  /// <param name="V"> Data matrix. </param>
  /// <param name="W"> Metagene matrix. </param>
  /// <param name="H"> Coefficient matrix. </param>
  public double Cost( DoubleMatrix V, DoubleMatrix W, DoubleMatrix H )
  {
    // Half the squared Frobenius norm of the residual, so the value differs by a factor of 2 from
    // the loss stated on the class.
    return 0.5 * NMathFunctions.FrobNormDiffSqr( V, NMathFunctions.Product( W, H ) );
  }

  /// <summary> Computes initial values for factor matrices. </summary>
  /// <param name="V"> Data matrix. </param>
  /// <param name="k"> Rank of approximating factorization. </param>
  /// <param name="W"> Initial metagene matrix. </param>
  /// <param name="H"> Initial coefficient matrix. </param>
  public void InitialFactors( ref DoubleMatrix V, int k, ref DoubleMatrix W, ref DoubleMatrix H )
  {
    // A new generator each call, so each factorization starts from a different random W and H.
    RandGenUniform rngU1 = new RandGenUniform( new Interval( 0.0, 1.0 ) );
    W = new DoubleMatrix( V.Rows, k, rngU1 );
    H = new DoubleMatrix( k, V.Cols, rngU1 );
  }

  /// <summary> Performs a single update step. </summary>
  /// <param name="V"> Data matrix. </param>
  /// <param name="W"> Metagene matrix. </param>
  /// <param name="H"> Coefficient matrix. </param>
  public void IterationStep( DoubleMatrix V, ref DoubleMatrix W, ref DoubleMatrix H )
  {
    // compute H
    DoubleMatrix WTrans_times_W = NMathFunctions.TransposeProduct( W, W );
    // H is the unconstrained least-squares solution of (W'W) H = W'V, and negatives are then
    // clamped to zero. This projection is what keeps H non-negative.
    DoubleMatrix WTrans_times_V = NMathFunctions.TransposeProduct( W, V );
    H = NMathFunctions.Solve( WTrans_times_W, WTrans_times_V );
    NMathKernel.Kernel.MakeNonNegative( H.Rows, H.Cols,
      H.DataBlock, H.RowStride, H.ColStride );

    // compute W
    NMathFunctions.Product( H, H, WTrans_times_W, ProductTransposeOption.BTrans );
    DoubleMatrix H_times_Vtrans = NMathFunctions.Product( H, V, ProductTransposeOption.BTrans );
    // Solving (HH') X = H V' gives X = W', hence the transpose; negatives are then clamped the
    // same way as for H.
    W = NMathFunctions.Solve( WTrans_times_W, H_times_Vtrans ).Transpose();
    NMathKernel.Kernel.MakeNonNegative( W.Rows, W.Cols,
      W.DataBlock, W.RowStride, W.ColStride );
  }

  ///<summary>Returns a deep copy of this object.</summary>
  public object Clone()
  {
    // The algorithm holds no state, so a new instance is a complete copy.
    return new NMFAlsUpdate();
  }
}

}
