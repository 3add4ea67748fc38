using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary> Update algorithm for non-negative matrix factorization.</summary>
  /// <remarks><para>The loss function is</para>
  /// <p align="center">
  /// <m>||V - WH||<sup>2</sup></m>,
  /// </p>
  /// <para>given constraints</para>
  /// <p align="center">
  /// <m>W_{ik} &ge; 0</m>, <m>H_{ik} &ge; 0</m>
  /// </p>
  /// <para>for all <m>i</m> and <m>k</m>.</para></remarks>
  [Serializable]
  public class NMFMultiplicativeUpdate : INMFUpdateAlgorithm
  {
    /// <summary> Constructor.</summary>
    public NMFMultiplicativeUpdate()
    {
    }

    /// <summary> Deserialization constructor, called by the derived classes.</summary>
    protected NMFMultiplicativeUpdate( System.Runtime.Serialization.SerializationInfo si,
      System.Runtime.Serialization.StreamingContext ctx )
    {
    }

    ///<summary>Returns a deep copy of this object.</summary>
    public object Clone()
    {
      // The algorithm keeps no state, so a new instance is a complete copy.
      return new NMFMultiplicativeUpdate();
    }

    /// <summary> Cost function for this algorithm.</summary>
    /// <remarks><m>||V - WH||<sup>2</sup></m></remarks>
    /// <param name="V"> Data matrix.</param>
    /// <param name="W"> Metagene matrix.</param>
    /// <param name="H"> Coefficient matrix.</param>
    public double Cost( DoubleMatrix V, DoubleMatrix W, DoubleMatrix H )
    {
      return 0.5 * NMathFunctions.FrobNormDiffSqr( V, NMathFunctions.Product( W, H ) );
    }

    /// <summary> Computes initial factor matrices.</summary>
    /// <param name="V"> Data matrix.</param>
    /// <param name="k"> Rank of approximating factorization.</param>
    /// <param name="W"> Initial metagene matrix.</param>
    /// <param name="H"> Initial coefficient matrix.</param>
    public void InitialFactors( ref DoubleMatrix V, int k, ref DoubleMatrix W, ref DoubleMatrix H )
    {
      RandGenUniform rngU1 = new RandGenUniform( new Interval( 0.0, 1.0 ) );
      W = new DoubleMatrix( V.Rows, k, rngU1 );
      H = new DoubleMatrix( k, V.Cols, rngU1 );
    }

    /// <summary> Performs a single update step.</summary>
    /// <param name="V"> Data matrix.</param>
    /// <param name="W"> Metagene matrix.</param>
    /// <param name="H"> Coefficient matrix.</param>
    public void IterationStep( DoubleMatrix V, ref DoubleMatrix W, ref DoubleMatrix H )
    {
      DoubleMatrix WH = NMathFunctions.Product( W, H );

      // WH is overwritten in place with V ./ WH; it is not used as the product after this.
      NMathKernel.Kernel.SafeDivide( V.Rows, V.Cols,
          V.DataBlock, V.RowStride, V.ColStride,
          WH.DataBlock, WH.RowStride, WH.ColStride );

      DoubleMatrix WorkNbyK = NMathFunctions.Product( WH, H, ProductTransposeOption.BTrans );

      // W is multiplied elementwise in place by (V ./ WH) H'.
      NMathKernel.Kernel.Multiply( W.Rows, W.Cols,
        WorkNbyK.DataBlock, WorkNbyK.RowStride, WorkNbyK.ColStride,
        W.DataBlock, W.RowStride, W.ColStride );


      // WorkNbyK is refilled with W's column sums repeated down every row, reusing its storage.
      NMathFunctions.RepMat( NMathFunctions.Sum( W ), WorkNbyK );

      // Dividing by the column sums makes each column of W sum to 1, so H carries the scale of the
      // factorization.
      NMathKernel.Kernel.Divide( W.Rows, W.Cols,
        W.DataBlock, W.RowStride, W.ColStride,
        WorkNbyK.DataBlock, WorkNbyK.RowStride, WorkNbyK.ColStride );

      // H is updated using the normalized W, so this order matters for the result.
      WH = NMathFunctions.Product( W, H );

      NMathKernel.Kernel.SafeDivide( V.Rows, V.Cols,
          V.DataBlock, V.RowStride, V.ColStride,
          WH.DataBlock, WH.RowStride, WH.ColStride );

      DoubleMatrix WorkKbyM = NMathFunctions.TransposeProduct( W, WH );

      // H is multiplied elementwise by W' (V ./ WH). This step has no denominator because the
      // columns of W already sum to 1.
      NMathKernel.Kernel.Multiply( H.Rows, H.Cols,
        WorkKbyM.DataBlock, WorkKbyM.RowStride, WorkKbyM.ColStride,
        H.DataBlock, H.RowStride, H.ColStride );
    }
  }

}
