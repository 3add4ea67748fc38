// Stand-in for the base numeric library: distance functions between vectors.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>Functions that give the distance between two vectors.</summary>
  public class DistanceFunction
  {
    /// <summary>Type of a distance function.</summary>
    public delegate double Function( DoubleVector x, DoubleVector y );

    /// <summary>The Euclidean distance, the square root of the sum of squared differences.</summary>
    public static Function EuclideanFunction = new Function( EuclideanDistance );

    private static double EuclideanDistance( DoubleVector x, DoubleVector y )
    {
      if ( x.Length != y.Length )
      {
        throw new MismatchedSizeException( "Euclidean distance", x.Length, y.Length );
      }
      return MathNet.Numerics.Distance.Euclidean( x.ToArray(), y.ToArray() );
    }
  }
}
