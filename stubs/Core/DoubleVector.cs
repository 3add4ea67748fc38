// Stand-in for the base numeric library: a vector of doubles that may view another object's data.
using System;
using System.Collections;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// A vector of doubles: Length elements of a data block, the first at the block's offset and
  /// each next one Stride further on. Rows, columns and slices of other objects are views that
  /// share the viewed data.
  /// </summary>
  [Serializable]
  public class DoubleVector : ICloneable, IEnumerable
  {
    private DoubleDataBlock data_;
    private int length_;
    private int stride_;

    public DoubleVector( int length ) : this( new DoubleDataBlock( new double[length], 0 ), length, 1 ) { }

    public DoubleVector( int length, double value ) : this( length, value, 0.0 ) { }

    /// <summary>Elements value, value + increment, value + 2 increment, ...</summary>
    public DoubleVector( int length, double value, double increment )
      : this( length )
    {
      for ( int i = 0; i < length; i++ )
      {
        data_.Data[i] = value + i * increment;
      }
    }

    /// <summary>A vector holding a copy of the given values.</summary>
    public DoubleVector( params double[] values )
      : this( new DoubleDataBlock( (double[])values.Clone(), 0 ), values.Length, 1 ) { }

    public DoubleVector( DoubleDataBlock data, int length, int stride )
    {
      data_ = data;
      length_ = length;
      stride_ = stride;
    }

    public int Length { get { return length_; } }

    public int Stride { get { return stride_; } }

    public DoubleDataBlock DataBlock { get { return data_; } }

    public double this[int i]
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

    /// <summary>The view of the elements the slice selects.</summary>
    public DoubleVector this[Slice slice]
    {
      get
      {
        int n = slice.Length( length_ );
        if ( n > 0 )
        {
          CheckIndex( slice.Start );
          CheckIndex( slice.Start + ( n - 1 ) * slice.Stride );
        }
        return new DoubleVector( new DoubleDataBlock( data_.Data, data_.Offset + slice.Start * stride_ ),
          n, stride_ * slice.Stride );
      }
      set { this[slice].CopyFrom( value ); }
    }

    public DoubleVector this[Range range]
    {
      get { return this[range.ToSlice( length_ )]; }
      set { this[range.ToSlice( length_ )] = value; }
    }

    private void CheckIndex( int i )
    {
      if ( i < 0 || i >= length_ )
      {
        throw new IndexOutOfRangeException( String.Format( "Index {0} is outside a vector of length {1}.", i, length_ ) );
      }
    }

    private void CopyFrom( DoubleVector v )
    {
      if ( v.Length != length_ )
      {
        throw new MismatchedSizeException( "Vector assignment", length_, v.Length );
      }
      double[] values = v.ToArray();
      for ( int i = 0; i < length_; i++ )
      {
        this[i] = values[i];
      }
    }

    /// <summary>Sets the elements the slice selects to a value and returns their view.</summary>
    public DoubleVector Set( Slice slice, double value )
    {
      DoubleVector view = this[slice];
      for ( int i = 0; i < view.Length; i++ )
      {
        view[i] = value;
      }
      return view;
    }

    /// <summary>A copy of the elements in a new array.</summary>
    public double[] ToArray()
    {
      double[] a = new double[length_];
      for ( int i = 0; i < length_; i++ )
      {
        a[i] = data_.Data[data_.Offset + i * stride_];
      }
      return a;
    }

    /// <summary>A deep copy with its own compact data.</summary>
    public DoubleVector Clone()
    {
      return new DoubleVector( new DoubleDataBlock( ToArray(), 0 ), length_, 1 );
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    /// <summary>Gives this vector its own compact copy of its data and returns it.</summary>
    public DoubleVector DeepenThisCopy()
    {
      data_ = new DoubleDataBlock( ToArray(), 0 );
      stride_ = 1;
      return this;
    }

    /// <summary>Changes the length, keeping the first elements and padding with zeros.</summary>
    public void Resize( int length )
    {
      double[] a = new double[length];
      Array.Copy( ToArray(), a, Math.Min( length, length_ ) );
      data_ = new DoubleDataBlock( a, 0 );
      length_ = length;
      stride_ = 1;
    }

    /// <summary>Multiplies each element by a scalar, in place.</summary>
    public DoubleVector Scale( double factor )
    {
      return Transform( x => x * factor );
    }

    /// <summary>Applies a function to each element, in place, and returns this vector.</summary>
    public DoubleVector Transform( Func<double, double> function )
    {
      for ( int i = 0; i < length_; i++ )
      {
        this[i] = function( this[i] );
      }
      return this;
    }

    /// <summary>A new vector holding a function of each element.</summary>
    public DoubleVector Apply( Func<double, double> function )
    {
      return Clone().Transform( function );
    }

    /// <summary>A new vector holding a function of each element and a scalar.</summary>
    public DoubleVector Apply( Func<double, double, double> function, double y )
    {
      return Clone().Transform( x => function( x, y ) );
    }

    public double TwoNormSquared()
    {
      double sum = 0.0;
      for ( int i = 0; i < length_; i++ )
      {
        sum += this[i] * this[i];
      }
      return sum;
    }

    public double TwoNorm()
    {
      return Math.Sqrt( TwoNormSquared() );
    }

    /// <summary>A new vector holding the elements in reverse order.</summary>
    public DoubleVector Reverse()
    {
      double[] a = ToArray();
      Array.Reverse( a );
      return new DoubleVector( new DoubleDataBlock( a, 0 ), length_, 1 );
    }

    public IEnumerator GetEnumerator()
    {
      return ToArray().GetEnumerator();
    }

    public override string ToString()
    {
      return "[" + String.Join( " ", ToArray() ) + "]";
    }

    #region Element-wise arithmetic

    private static DoubleVector Combine( DoubleVector a, DoubleVector b, Func<double, double, double> f )
    {
      if ( a.Length != b.Length )
      {
        throw new MismatchedSizeException( "Vector operation", a.Length, b.Length );
      }
      DoubleVector r = new DoubleVector( a.Length );
      for ( int i = 0; i < a.Length; i++ )
      {
        r[i] = f( a[i], b[i] );
      }
      return r;
    }

    /// <summary>u / s, written into result.</summary>
    public static void Divide( DoubleVector u, double s, DoubleVector result )
    {
      result.CopyFrom( u / s );
    }

    public static DoubleVector Subtract( DoubleVector u, double s )
    {
      return u - s;
    }

    public static DoubleVector operator +( DoubleVector a, DoubleVector b ) { return Combine( a, b, ( x, y ) => x + y ); }
    public static DoubleVector operator -( DoubleVector a, DoubleVector b ) { return Combine( a, b, ( x, y ) => x - y ); }
    public static DoubleVector operator *( DoubleVector a, DoubleVector b ) { return Combine( a, b, ( x, y ) => x * y ); }
    public static DoubleVector operator /( DoubleVector a, DoubleVector b ) { return Combine( a, b, ( x, y ) => x / y ); }
    public static DoubleVector operator +( DoubleVector a, double s ) { return a.Apply( x => x + s ); }
    public static DoubleVector operator -( DoubleVector a, double s ) { return a.Apply( x => x - s ); }
    public static DoubleVector operator -( double s, DoubleVector a ) { return a.Apply( x => s - x ); }
    public static DoubleVector operator *( DoubleVector a, double s ) { return a.Apply( x => x * s ); }
    public static DoubleVector operator *( double s, DoubleVector a ) { return a.Apply( x => s * x ); }
    public static DoubleVector operator /( DoubleVector a, double s ) { return a.Apply( x => x / s ); }
    public static DoubleVector operator /( double s, DoubleVector a ) { return a.Apply( x => s / x ); }
    public static DoubleVector operator -( DoubleVector a ) { return a.Apply( x => -x ); }
    public static DoubleVector operator ++( DoubleVector a ) { return a.Apply( x => x + 1 ); }
    public static DoubleVector operator --( DoubleVector a ) { return a.Apply( x => x - 1 ); }

    #endregion
  }
}
