// Stand-in for the base numeric library: functions on vectors and matrices.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>Static functions on vectors and matrices; StatsFunctions derives from it.</summary>
  public class NMathFunctions
  {
    /// <summary>The mean of the elements.</summary>
    public static double Mean( DoubleVector v )
    {
      return Sum( v ) / v.Length;
    }

    /// <summary>The sum of the elements.</summary>
    public static double Sum( DoubleVector v )
    {
      double sum = 0.0;
      for ( int i = 0; i < v.Length; i++ )
      {
        sum += v[i];
      }
      return sum;
    }

    /// <summary>The inner product of two vectors.</summary>
    public static double Dot( DoubleVector u, DoubleVector v )
    {
      if ( u.Length != v.Length )
      {
        throw new MismatchedSizeException( "Dot product", u.Length, v.Length );
      }
      double sum = 0.0;
      for ( int i = 0; i < u.Length; i++ )
      {
        sum += u[i] * v[i];
      }
      return sum;
    }

    /// <summary>The index of the largest element; the first one on ties.</summary>
    public static int MaxIndex( DoubleVector v )
    {
      int index = 0;
      for ( int i = 1; i < v.Length; i++ )
      {
        if ( v[i] > v[index] )
        {
          index = i;
        }
      }
      return index;
    }
  }
}
