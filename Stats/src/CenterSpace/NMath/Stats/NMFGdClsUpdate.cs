using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>Additive update algorithm for non-negative matrix factorization.</summary>
  /// <remarks>
  /// <para>
  /// The loss function is given by
  /// </para>
  /// <p align="center">
  /// <m>||V - WH||<sup>2</sup></m>
  /// </p>
  /// <para>
  /// subject to constraints
  /// </para>
  /// <p align="center">
  /// <m>W_{ik} > &epsilon; > 0</m> and <m>H_{ik> &epsilon; > 0</m>, <m>&Sigma;W<sub>ik</sub> = 1</m>
  /// </p>
  /// <para>
  /// for all <m>i</m> and <m>k</m>, where &epsilon; is a small positive number.
  /// </para></remarks>
  [Serializable]
  public class NMFGdClsUpdate : INMFUpdateAlgorithm
  {
    #region Constructors

    /// <summary>Constructor</summary>
    /// <param name="lambda">non-negative constant</param>
    public NMFGdClsUpdate( double lambda )
    {
      // lambda is added to the diagonal of W'W, which acts as ridge regularization on the H solve.
      // It is not validated.
      lambda_ = lambda;
    }

    /// <summary>Constructor</summary>
    public NMFGdClsUpdate()
      : this( DEFAULT_LAMBDA )
    {
    }

    /// <summary>Deserialization constructor, called by the derived classes; it takes the default
    /// lambda.</summary>
    protected NMFGdClsUpdate( System.Runtime.Serialization.SerializationInfo si,
      System.Runtime.Serialization.StreamingContext ctx )
      : this( DEFAULT_LAMBDA )
    {
    }
    #endregion

    /// <summary>Least square updates default lambda</summary>
    protected static double DEFAULT_LAMBDA = 0.0;

    /// <summary>Least square updates lambda</summary>
    protected double lambda_;

    /// <summary>Least square updates lambda</summary>
    public double Lambda
    {
      get { return lambda_; }
    }

    ///<summary>Returns a deep copy of this object.</summary>
    public object Clone()
    {
      return new NMFGdClsUpdate( lambda_ );
    }

    /// <summary>Cost function for this algorithm.</summary>
    /// <remarks><m>||V - WH||<sup>2</sup></m></remarks>
    /// <param name="V">Data matrix.</param>
    /// <param name="W">Metagene matrix.</param>
    /// <param name="H">Coefficient matrix.</param>
    public double Cost( DoubleMatrix V, DoubleMatrix W, DoubleMatrix H )
    {
      return 0.5 * NMathFunctions.FrobNormDiffSqr( V, NMathFunctions.Product( W, H ) );
    }

    /// <summary>Computes initial factor matrices.</summary>
    /// <param name="V">Data matrix.</param>
    /// <param name="k">Rank of approximating factorization.</param>
    /// <param name="W">Initial metagene matrix.</param>
    /// <param name="H">Initial coefficient matrix.</param>
    public void InitialFactors( ref DoubleMatrix V, int k, ref DoubleMatrix W, ref DoubleMatrix H )
    {
      RandGenUniform rngU1 = new RandGenUniform( new Interval( 0.0, 1.0 ) );
      W = new DoubleMatrix( V.Rows, k, rngU1 );
      // H starts as all zeros because the first step solves for H from W alone.
      H = new DoubleMatrix( k, V.Cols, 0.0 );
    }

    /// <summary>Performs a single update step.</summary>
    /// <param name="V">Data matrix.</param>
    /// <param name="W">Metagene matrix.</param>
    /// <param name="H">Coefficient matrix.</param>
    public void IterationStep( DoubleMatrix V, ref DoubleMatrix W, ref DoubleMatrix H )
    {
      // compute H
      DoubleMatrix WTrans_times_W = NMathFunctions.TransposeProduct( W, W );
      DoubleMatrix WTrans_times_V;

      // Diagonal() is assumed to be a view, so the additions change WTrans_times_W itself.
      if ( lambda_ != 0 )
      {
        DoubleVector diagonal = WTrans_times_W.Diagonal();
        for ( int i = 0; i < diagonal.Length; i++ )
        {
          diagonal[i] = diagonal[i] + lambda_;
        }
      }

      WTrans_times_V = NMathFunctions.TransposeProduct( W, V );


      NMathKernel.Kernel.SolveSymPd( 'U', WTrans_times_W.Rows, WTrans_times_V.Cols,
        WTrans_times_W.DataBlock, WTrans_times_W.Rows, WTrans_times_V.DataBlock,
        WTrans_times_V.Rows );
      H = WTrans_times_V;

      // check if there are any negative elements of H and replace them with 0
      NMathKernel.Kernel.MakeNonNegative( H.Rows, H.Cols,
        H.DataBlock, H.RowStride, H.ColStride );

      // next compute W
      DoubleMatrix V_times_Htrans = NMathFunctions.Product( V, H, ProductTransposeOption.BTrans );
      // The elementwise product W .* (V H').
      DoubleMatrix WtimesVHt = W * V_times_Htrans;

      // V_times_Htrans is reused as the buffer for (WH) H', the denominator of the multiplicative
      // W update.
      NMathFunctions.Product( NMathFunctions.Product( W, H ),
        H, V_times_Htrans, ProductTransposeOption.BTrans );
      // W is overwritten in place with W .* (VH') ./ (WHH'), and zero denominators are not
      // guarded.
      DoubleMatrix.Divide( WtimesVHt, V_times_Htrans, W );
    }
  }
}
