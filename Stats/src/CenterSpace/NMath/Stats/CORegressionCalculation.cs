using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Performs least squares regression on a control matrix and a vector of
  /// observations using the LINPACK DQRCO and DQRSL routines.
  /// </summary>
  /// <remarks>
  /// <para>DQRCO is used to compute a QR factorization of the control matrix that
  /// is not subject to fatal numeric failure. The specified tolerance and the
  /// inherent numeric properties of the control matrix determine the rank of this
  /// factorization (and also the apparent rank of the control matrix). If this
  /// tolerance is non-zero, then the rank of the matrix is no more than the
  /// number of rows. The rank of the control matrix will be no more than the
  /// number of rows.</para>
  /// <para>Once the QR factorization of the control matrix is computed by DQRCO,
  /// the rank of the control matrix is used by DQRSL to compute a projection of
  /// the observations, upon which the regression coefficients are determined.</para>
  /// <para>See LINPACK DQRCO and the LINPACK users guide for more information.</para>
  /// </remarks>
  [Serializable]
  public class CORegressionCalculation : IRegressionCalculation, ICloneable
  {
    #region Private fields
    /// <summary>
    /// Column pivots written by the factorization call, one per column of the control matrix.
    /// </summary>
    private int[] pivots_;
    /// <summary>
    /// Holds the factored copy after each call; the caller's matrix is left as it was.
    /// </summary>
    private DoubleMatrix decomp_;
    /// <summary>
    /// Rank found by the last factorization; 0 until CalculateParameters has been called.
    /// </summary>
    private int rank_;
    private double tolerance_;
    #endregion

    #region Constructors
    /// <summary>
    /// Construct an ordinary least squares regression calculation with the
    /// tolerance set to <paramref name="tolerance"/>.
    /// </summary>
    /// <param name="tolerance">Tolerance used in QR decomposition calculation</param>
    public CORegressionCalculation( double tolerance )
    {
      // Negative tolerances are clamped to 0 here; the Tolerance setter has no such clamp.
      tolerance_ = tolerance >= 0 ? tolerance : 0;
    }

    /// <summary>
    /// Construct an ordinary least squares regression calculation with the
    /// tolerance set to zero.
    /// </summary>
    public CORegressionCalculation()
      : this( 0.0 )
    {
    }
    #endregion

    #region IRegressionCalculation implementation

    /// <summary>
    /// Determine whether rank of control matrix is available.
    /// </summary>
    public bool RankAvailable
    {
      get { return true; }
    }

    /// <summary>
    /// Returns the rank of the control matrix.
    /// </summary>
    public int Rank
    {
      get { return rank_; }
    }


    /// <summary>
    /// Accesses the tolerance property.
    /// </summary>
    public double Tolerance
    {
      get { return tolerance_; }
      set { tolerance_ = value; }
    }

    /// <summary>
    /// Determine whether the X^TX inverse matrix is availble.
    /// </summary>
    public bool XTXInvAvailable
    {
      get { return false; }
    }

    /// <summary>
    /// Returns the (X^TX) inverse.
    /// </summary>
    /// <exception cref="NMathException">Thrown if X^TX inverse is not
    /// available.</exception>
    public DoubleMatrix XTXInv
    {
      get { throw new NMathException( "XTXInv is not available." ); }
    }

    /// <summary>
    /// Calculates the regression parameters for a control matrix and
    /// vector of observations.
    /// </summary>
    /// <param name="regressionMatrix">The control matrix, where each column
    /// is a series of values from the same variable.</param>
    /// <param name="observations">Series of observations corresponding
    /// to the regression matrix columns.</param>
    /// <param name="dataCleansed"> If true the control matrix has been
    /// cleansed of missing values by setting them to zero.</param>
    /// <returns>A vector of regression coefficients.</returns>
    public DoubleVector CalculateParameters( DoubleMatrix regressionMatrix,
      DoubleVector observations,
      bool dataCleansed )
    {
      if (regressionMatrix.Rows != observations.Length)
        throw new MismatchedSizeException( "CO regression calculation. " +
          "Number of matrix rows not equal to vector length." );

      // The kernel overwrites its input with the factorization, so it is given a copy.
      decomp_ = NMathFunctions.CopyOnlyReal( regressionMatrix );
      pivots_ = new int[decomp_.Cols];
      // Cloned because the kernel writes the solution into y in place; the caller's observations
      // stay unchanged.
      DoubleVector y = (DoubleVector) observations.Clone();

      // The kernel gets one right-hand side, with leading dimensions equal to the row count and
      // vector length; the return value is the rank, or the negative index of the argument it
      // rejected.
      rank_ = NMathKernel.Kernel.LeastSquareCO( decomp_.Rows, decomp_.Cols, 1,
        decomp_.DataBlock, decomp_.Rows, y.DataBlock, y.Length, pivots_, tolerance_ );

      // A negative rank marks the rejected argument; -rank_ gives its position.
      if (rank_ < 0)
        throw new NMathException( String.Format( "Please notify CenterSpace " +
          "technical support with the following message:\n" +
          "Illegal argument {0} in DotNetBlas.LeastSquareCO.", -rank_ ) );

      // The first Cols entries of y hold the coefficients after the solve; the remaining entries
      // are dropped.
      Slice range = new Slice( 0, regressionMatrix.Cols );
      return y[range];
    }


    /// <summary>
    /// Calculates the regression parameters for a control matrix and
    /// vector of observations.
    /// </summary>
    /// <param name="regressionMatrix">The control matrix, where each column
    /// is a series of values from the same variable.</param>
    /// <param name="observations">Series of observations corresponding
    /// to the regression matrix columns.</param>
    /// <returns>A vector of regression coefficients.</returns>
    public DoubleVector CalculateParameters( DoubleMatrix regressionMatrix,
      DoubleVector observations )
    {
      if (regressionMatrix.Rows != observations.Length)
        throw new MismatchedSizeException( "CO regression calculation. " +
          "Number of matrix rows not equal to vector length." );

      // dataCleansed in the other overload is ignored, so both overloads compute the same result.
      decomp_ = NMathFunctions.CopyOnlyReal( regressionMatrix );
      pivots_ = new int[decomp_.Cols];
      DoubleVector y = (DoubleVector) observations.Clone();

      rank_ = NMathKernel.Kernel.LeastSquareCO( decomp_.Rows, decomp_.Cols, 1,
        decomp_.DataBlock, decomp_.Rows, y.DataBlock, y.Length, pivots_, tolerance_ );

      if (rank_ < 0)
        throw new NMathException( String.Format( "Please notify CenterSpace " +
          "technical support with the following message:\n" +
          "Illegal argument {0} in DotNetBlas.LeastSquareCO.", -rank_ ) );

      Slice range = new Slice( 0, regressionMatrix.Cols );
      return y[range];
    }
    #endregion

    #region Cloneable implementation

    /// <summary>
    /// Returns a deep copy of this least squares regression calculation.
    /// </summary>
    public object Clone()
    {
      // Only the tolerance is copied; the new instance has no decomposition, pivots or rank until
      // it is used.
      return new CORegressionCalculation( tolerance_ );
    }
    #endregion
  }
}
