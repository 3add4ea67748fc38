// Stand-in for the base numeric library: the base of the quasi-random (low-discrepancy) generators.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Generates a low-discrepancy sequence of points in the unit cube [0, 1)^Dimension.
  /// </summary>
  [Serializable]
  public abstract class QuasiRandomNumberGenerator : ICloneable
  {
    private int dimension_;

    protected QuasiRandomNumberGenerator( int dimension )
    {
      if ( dimension < 1 )
      {
        throw new InvalidArgumentException( "Dimension of a quasi-random generator must be positive." );
      }
      dimension_ = dimension;
    }

    /// <summary>The dimension of the points.</summary>
    public int Dimension { get { return dimension_; } }

    /// <summary>Writes the coordinates of the next point of the sequence into point.</summary>
    protected abstract void NextPoint( double[] point );

    /// <summary>
    /// Fills values with draws from the distribution: the coordinates of successive points,
    /// Dimension at a time, each mapped to an integer.
    /// </summary>
    public void Fill( IntRandomUniformDistribution distribution, int[] values )
    {
      double[] point = new double[dimension_];
      for ( int i = 0; i < values.Length; i++ )
      {
        if ( i % dimension_ == 0 )
        {
          NextPoint( point );
        }
        values[i] = distribution.FromUniform( point[i % dimension_] );
      }
    }

    public abstract object Clone();
  }
}
