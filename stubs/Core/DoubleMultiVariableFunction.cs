// Stand-in for the base numeric library: a function from R^XDimension to R^YDimension.
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// A vector function y = f(x) of XDimension variables with YDimension components. Subclasses
  /// give Evaluate; the Jacobian defaults to central differences.
  /// </summary>
  [Serializable]
  public abstract class DoubleMultiVariableFunction
  {
    private int xDimension_;
    private int yDimension_;

    protected DoubleMultiVariableFunction( int xDimension, int yDimension )
    {
      xDimension_ = xDimension;
      yDimension_ = yDimension;
    }

    /// <summary>The number of variables.</summary>
    internal int XDimension { get { return xDimension_; } }

    /// <summary>The number of components of the value.</summary>
    internal int YDimension { get { return yDimension_; } }

    /// <summary>Writes f(x) into y, which has YDimension elements.</summary>
    public abstract void Evaluate( DoubleVector x, ref DoubleVector y );

    /// <summary>
    /// Writes the YDimension x XDimension matrix of partial derivatives dy_i/dx_j at x into
    /// jacobian, by central differences.
    /// </summary>
    public virtual void Jacobian( DoubleVector x, ref DoubleMatrix jacobian )
    {
      if ( jacobian == null || jacobian.Rows != yDimension_ || jacobian.Cols != xDimension_ )
      {
        jacobian = new DoubleMatrix( yDimension_, xDimension_ );
      }
      DoubleVector point = x.Clone();
      DoubleVector above = new DoubleVector( yDimension_ );
      DoubleVector below = new DoubleVector( yDimension_ );
      for ( int j = 0; j < xDimension_; j++ )
      {
        // Step of the order of the cube root of the machine epsilon, scaled to x_j.
        double h = 6.0e-6 * Math.Max( 1.0, Math.Abs( x[j] ) );
        point[j] = x[j] + h;
        Evaluate( point, ref above );
        point[j] = x[j] - h;
        Evaluate( point, ref below );
        point[j] = x[j];
        for ( int i = 0; i < yDimension_; i++ )
        {
          jacobian[i, j] = ( above[i] - below[i] ) / ( 2.0 * h );
        }
      }
    }

    /// <summary>
    /// The least squares model of this function for the MathNet minimizers: observed values 0
    /// and model values f(x), so the minimizers minimize the sum of the squared components.
    /// </summary>
    internal IObjectiveModel LeastSquaresModel()
    {
      Func<Vector<double>, Vector<double>, Vector<double>> values = ( p, unused ) =>
      {
        DoubleVector y = new DoubleVector( yDimension_ );
        Evaluate( new DoubleVector( p.ToArray() ), ref y );
        return Vector<double>.Build.Dense( y.ToArray() );
      };
      Func<Vector<double>, Vector<double>, Matrix<double>> derivatives = ( p, unused ) =>
      {
        DoubleMatrix jacobian = new DoubleMatrix( yDimension_, xDimension_ );
        Jacobian( new DoubleVector( p.ToArray() ), ref jacobian );
        return Matrix<double>.Build.Dense( yDimension_, xDimension_, ( i, j ) => jacobian[i, j] );
      };
      return ObjectiveFunction.NonlinearModel( values, derivatives,
        Vector<double>.Build.Dense( yDimension_ ), Vector<double>.Build.Dense( yDimension_ ) );
    }
  }
}
