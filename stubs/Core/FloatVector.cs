// Stand-in for the base numeric library: a vector of floats that may view another object's data.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// A vector of floats: Length elements of a data block, the first at the block's offset and
  /// each next one Stride further on. Columns of a float matrix are views that share its data.
  /// </summary>
  [Serializable]
  public class FloatVector
  {
    private FloatDataBlock data_;
    private int length_;
    private int stride_;

    public FloatVector( int length ) : this( new FloatDataBlock( new float[length], 0 ), length, 1 ) { }

    public FloatVector( FloatDataBlock data, int length, int stride )
    {
      data_ = data;
      length_ = length;
      stride_ = stride;
    }

    public int Length { get { return length_; } }

    public int Stride { get { return stride_; } }

    public FloatDataBlock DataBlock { get { return data_; } }

    public float this[int i]
    {
      get
      {
        CheckIndex( i );
        return data_.Data[data_.Offset + i * stride_];
      }
      set
      {
        CheckIndex( i );
        data_.Data[data_.Offset + i * stride_] = value;
      }
    }

    private void CheckIndex( int i )
    {
      if ( i < 0 || i >= length_ )
      {
        throw new IndexOutOfRangeException( String.Format( "Index {0} is outside a vector of length {1}.", i, length_ ) );
      }
    }

    /// <summary>A copy of the elements in a new array.</summary>
    public float[] ToArray()
    {
      float[] a = new float[length_];
      for ( int i = 0; i < length_; i++ )
      {
        a[i] = data_.Data[data_.Offset + i * stride_];
      }
      return a;
    }

    /// <summary>The element-wise product of two vectors.</summary>
    public static FloatVector operator *( FloatVector a, FloatVector b )
    {
      if ( a.Length != b.Length )
      {
        throw new MismatchedSizeException( "Vector operation", a.Length, b.Length );
      }
      FloatVector r = new FloatVector( a.Length );
      for ( int i = 0; i < a.Length; i++ )
      {
        r[i] = a[i] * b[i];
      }
      return r;
    }

    /// <summary>Each element divided by a scalar, in a new vector.</summary>
    public static FloatVector operator /( FloatVector a, float s )
    {
      FloatVector r = new FloatVector( a.Length );
      for ( int i = 0; i < a.Length; i++ )
      {
        r[i] = a[i] / s;
      }
      return r;
    }
  }
}
