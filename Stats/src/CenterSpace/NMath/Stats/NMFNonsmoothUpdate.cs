using System;
using App.Filters;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Implements the algorithm for computing non-negative matrix factorizations using nonsmooth initialization.
  /// </summary>
  [Serializable()]
  public class NMFNonsmoothUpdate : INMFUpdateAlgorithm, ICloneable
  {
    /// <summary>
    /// Constructor with specified sparseness parameter.
    /// </summary>
    /// <param name="theta">The sparseness parameter.</param>
    public NMFNonsmoothUpdate( double theta )
    {
      Theta = theta;
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public NMFNonsmoothUpdate()
      : this( 0.0 )
    {}

    /// <summary>
    /// Gets or sets the sparseness parameter theta.
    /// If <c>theta == 0</c> the solution is not sparse.
    /// </summary>
    public double Theta
    {
      get { return theta_; }
      set
      {
        // Both ends are accepted: theta = 0 leaves the smoothing matrix as the identity, and theta
        // = 1 makes every entry 1/k.
        if ( value < 0.0 || value > 1.0 )
        {
          throw new InvalidArgumentException( "Sparseness parameter theta must be greater than 0 " +
            "and less than one. Found theta = " + value );
        }
        theta_ = value;
        // The smoothing matrix depends on theta, so it is rebuilt here, but only once k is known
        // from a factorization call.
        setSmoothingMatrix();
      }
    }

    /// <summary>
    /// Gets the smoothing matrix.
    /// </summary>
    public DoubleMatrix SmoothingMatrix
    {
      get { return smoothingMatrix_; }
    }

    /// <summary>
    /// Computes the cost of the factorization of a matrix <c>V</c> 
    /// into <paramref name="W"/> and <paramref name="H"/>. 
    /// The cost is a measure of how well the factorization WH approximates V.
    /// For the divergence based cost function the measure is
    /// <code>
    ///         S                                           
    ///         _                                           
    /// F   =   \    V  * Log[ V  / (WH) ] - V  + (WH)      
    /// div     /___  s,l        s,l   s,l      s,l         
    ///        s,l                                          
    /// </code>
    /// </summary>
    /// <param name="V">The factored matrix.</param>
    /// <param name="W">The first factor matrix.</param>
    /// <param name="H">The second factor matrix.</param>
    /// <returns>A measure of how well the matrices <paramref name="W"/>x<paramref name="H"/>
    /// approximate <paramref name="V"/>.</returns>
    public double Cost( DoubleMatrix V, DoubleMatrix W, DoubleMatrix H )
    {
      double cost = 0;
      // wh_ must already have V's shape, which holds only after InitialFactors or IterationStep
      // has sized the working storage for this V and k.
      NMathFunctions.Product( W, H, wh_ );

      for ( int i = 0; i < V.Rows; ++i )
      {
        for ( int j = 0; j < V.Cols; ++j )
        {
          double x = V[i, j];
          double wh = wh_[i, j];
          cost += ( ( x == 0.0 ? 0.0 : x * Math.Log( x / wh ) ) - x + wh );
        }
      }
      return cost;
    }

    /// <summary>
    /// Initializes the factor matrices.
    /// The <paramref name="k"/> is the <c>W.Cols</c> and <c>H.Rows</c>.  The <c>W</c> and <c>H</c>
    /// matrices are returned randomly.
    /// </summary>
    /// <param name="V">The matrix to factor.</param>
    /// <param name="k">The number of columns of <paramref name="W"/> and 
    /// rows <paramref name="H"/>.</param>
    /// <param name="H">The then computed second factor matrix.</param>
    /// <param name="W">The then computed first factor matrix.</param>
    public void InitialFactors( ref DoubleMatrix V, int k, ref DoubleMatrix W, ref DoubleMatrix H )
    {
      setWorkingStorage( V, k );
      // Both factors are seeded from the millisecond clock, so repeated runs give different
      // starting points and W and H may share a seed.
      W = NMathFunctions.DoubleRandomMatrix( n_, k_, 0.0, 1.0, DateTime.Now.Millisecond );
      H = NMathFunctions.DoubleRandomMatrix( k_, m_, 0.0, 1.0, DateTime.Now.Millisecond );
    }

    /// <summary>
    /// Performs one iteration step of the multiplicative update algorithm which iteratively changes 
    /// the factor matrices <c>W</c> and <c>H</c> to improve how <c>WH</c> approximates <c>V</c>.
    /// Thhe algorithm is the Lee Seung multiplicative update algorithm based on the
    /// divergence cost function. It may converge to a local minimum.
    /// </summary>
    /// <param name="V">The original matrix.</param>
    /// <param name="W">The initial first factor matrix.</param>
    /// <param name="H">The initial second factor matrix.</param>
    public void IterationStep( DoubleMatrix V, ref DoubleMatrix W, ref DoubleMatrix H )
    {
      // Resizes the buffers only when V's shape or the number of factors changes, so repeated
      // steps on the same problem reuse them.
      setWorkingStorage( V, W.Cols );
      // The H update uses W*S in place of W; x1_ holds the column sums of W*S repeated across all
      // m columns to serve as the divisor.
      NMathFunctions.Product( W, smoothingMatrix_, ws_ );
      DoubleVector column_sums = NMathFunctions.Sum( ws_ );
      ReplicationHelpers.ReplicateColumnsCompact( column_sums, 1, m_, x1_ );
      NMathFunctions.Product( ws_, H, wh_ );
      int count = V.Rows * V.Cols;
      // Elementwise V ./ (W*S*H) over all n*m entries; the count assumes V and wh_ are both stored
      // as contiguous n-by-m blocks.
      NMathKernel.Kernel.SafeDivide( count, V.DataBlock.Data, wh_.DataBlock.Data, vDivByWh_.DataBlock.Data );
      NMathFunctions.TransposeProduct( ws_, vDivByWh_, wTransTimesVdivByWh_ );
      NMathKernel.VectorMathKernel.mul( H.Rows * H.Cols, H.DataBlock.Data, wTransTimesVdivByWh_.DataBlock.Data, tmpKbyM_.DataBlock.Data );
      int count2 = tmpKbyM_.Rows * tmpKbyM_.Cols;
      // The quotient is written straight into H's storage, so the W update below already sees the
      // new H.
      NMathKernel.Kernel.SafeDivide( count2, tmpKbyM_.DataBlock.Data, x1_.DataBlock.Data, H.DataBlock.Data );
      // The W update uses S*H in place of H; x2_ holds the row sums of S*H repeated down all n
      // rows to serve as the divisor.
      NMathFunctions.Product( smoothingMatrix_, H, sh_ );
      ReplicationHelpers.ReplicateRowsStrided( NMathFunctions.Sum( sh_.Transpose() ), n_, 1, x2_ );
      NMathFunctions.Product( W, sh_, wh_ );
      NMathKernel.Kernel.SafeDivide( count, V.DataBlock.Data, wh_.DataBlock.Data, vDivByWh_.DataBlock.Data );
      NMathFunctions.Product( vDivByWh_, sh_, vDivBywhTimesHtrans_, ProductTransposeOption.TransposeSecond );
      NMathKernel.VectorMathKernel.mul( W.Rows * W.Cols, W.DataBlock.Data, vDivBywhTimesHtrans_.DataBlock.Data, tmpNbyK_.DataBlock.Data );
      int count4 = tmpNbyK_.Rows * tmpNbyK_.Cols;
      NMathKernel.Kernel.SafeDivide( count4, tmpNbyK_.DataBlock.Data, x2_.DataBlock.Data, W.DataBlock.Data );
      // Normalize W
      column_sums = NMathFunctions.Sum( W );
      // Each column is scaled by the reciprocal of its sum, so a column summing to zero gives
      // infinite scale factors.
      for ( int col = 0; col < W.Cols; ++col )
      {
        DoubleVector Wcol = W.Col( col ).Scale( 1.0 / column_sums[col] );
      }
    }

    /// <summary>
    /// Clones the object and returns a clone.
    /// </summary>
    public object Clone()
    {
      // Only theta is copied; the working storage of the clone is rebuilt on its first call.
      return new NMFNonsmoothUpdate( theta_ );
    }

    // Creates working storage.
    private void setWorkingStorage( DoubleMatrix X, int k )
    {
      // A fresh instance has n_, m_ and k_ at zero, so the first call with any non-empty V always
      // allocates.
      if ( n_ != X.Rows || m_ != X.Cols || k_ != k )
      {
        n_ = X.Rows;
        m_ = X.Cols;
        k_ = k;
        wh_ = new DoubleMatrix( n_, m_ );
        vDivByWh_ = new DoubleMatrix( n_, m_ );
        wTransTimesVdivByWh_ = new DoubleMatrix( k_, m_ );
        tmpKbyM_ = new DoubleMatrix( k_, m_ );
        vDivBywhTimesHtrans_ = new DoubleMatrix( n_, k_ );
        tmpNbyK_ = new DoubleMatrix( n_, k_ );
        x1_ = new DoubleMatrix( k_, m_ );
        x2_ = new DoubleMatrix( n_, k_ );
        // Must run after k_ is assigned, since the smoothing matrix is k-by-k.
        setSmoothingMatrix();
        ws_ = new DoubleMatrix( n_, k_ );
        sh_ = new DoubleMatrix( k_, m_ );
      }
    }

    //The smoothing matrix.
    private void setSmoothingMatrix()
    {
      if ( k_ > 0 )
      {
        // Example with theta = 0.5 and k = 2: off-diagonal entries are 0.25 and diagonal entries
        // 0.75, so every row and column sums to 1.
        double offDiagonal = theta_ / k_;
        smoothingMatrix_ = new DoubleMatrix( k_, k_, offDiagonal );
        smoothingMatrix_.Diagonal().Set( Slice.All, 1.0 - theta_ + offDiagonal );
      }
    }

    private DoubleMatrix wh_;

    private DoubleMatrix vDivByWh_;

    private DoubleMatrix wTransTimesVdivByWh_;

    private DoubleMatrix tmpKbyM_;

    private DoubleMatrix vDivBywhTimesHtrans_;

    private DoubleMatrix tmpNbyK_;

    private DoubleMatrix x1_;

    private DoubleMatrix x2_;

    private int n_;

    private int m_;

    private int k_;

    private double theta_;

    private DoubleMatrix smoothingMatrix_;

    private DoubleMatrix ws_;

    private DoubleMatrix sh_;
  }
}
