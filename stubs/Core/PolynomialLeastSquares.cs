// Stand-in for the base numeric library: the least squares fit of a polynomial to data.
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Fits a polynomial of a given degree to points (x_i, y_i) by linear least squares (QR, in
  /// MathNet.Numerics).
  /// </summary>
  [Serializable]
  public class PolynomialLeastSquares
  {
    /// <summary>The solution of the least squares problem.</summary>
    [Serializable]
    public class Solution
    {
      private DoubleVector residuals_;

      internal Solution( DoubleVector residuals )
      {
        residuals_ = residuals;
      }

      /// <summary>The residuals y_i - p(x_i).</summary>
      public DoubleVector Residuals { get { return residuals_; } }
    }

    private DoubleVector coefficients_;
    private DoubleMatrix designMatrix_;
    private Solution solution_;

    public PolynomialLeastSquares( int degree, DoubleVector x, DoubleVector y )
    {
      if ( x.Length != y.Length )
      {
        throw new MismatchedSizeException( "Polynomial least squares", x.Length, y.Length );
      }
      coefficients_ = new DoubleVector( MathNet.Numerics.Fit.Polynomial( x.ToArray(), y.ToArray(), degree ) );
      designMatrix_ = new DoubleMatrix( x.Length, degree + 1 );
      for ( int i = 0; i < x.Length; i++ )
      {
        for ( int j = 0; j <= degree; j++ )
        {
          designMatrix_[i, j] = Math.Pow( x[i], j );
        }
      }
      solution_ = new Solution( y - FittedPolynomial.Evaluate( x ) );
    }

    /// <summary>The coefficients of the fitted polynomial, constant term first.</summary>
    public DoubleVector Coefficients { get { return coefficients_; } }

    public Polynomial FittedPolynomial { get { return new Polynomial( coefficients_ ); } }

    /// <summary>The design matrix: row i holds 1, x_i, x_i^2, ... x_i^degree.</summary>
    public DoubleMatrix DesignMatrix { get { return designMatrix_; } }

    public Solution LeastSquaresSolution { get { return solution_; } }
  }
}
