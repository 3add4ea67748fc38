// Stand-in for the base numeric library: a matrix of doubles that may view another object's data.
using System;
using System.Text;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// A matrix of doubles stored in a data block: element (i, j) lies at
  /// offset + i * RowStride + j * ColStride. A new matrix is compact and column-major
  /// (RowStride 1, ColStride Rows); rows, columns, the diagonal, sub-matrices and the transpose
  /// are views that share the data.
  /// </summary>
  [Serializable]
  public class DoubleMatrix : ICloneable
  {
    private DoubleDataBlock data_;
    private int rows_;
    private int cols_;
    private int rowStride_;
    private int colStride_;

    public DoubleMatrix() : this( 0, 0 ) { }

    public DoubleMatrix( int rows, int cols )
      : this( rows, cols, new DoubleDataBlock( new double[rows * cols], 0 ) ) { }

    public DoubleMatrix( int rows, int cols, double value )
      : this( rows, cols )
    {
      for ( int i = 0; i < data_.Data.Length; i++ )
      {
        data_.Data[i] = value;
      }
    }

    /// <summary>A matrix filled with draws from a random number generator, column by column.</summary>
    public DoubleMatrix( int rows, int cols, RandomNumberGenerator rng )
      : this( rows, cols )
    {
      for ( int i = 0; i < data_.Data.Length; i++ )
      {
        data_.Data[i] = rng.NextDouble();
      }
    }

    /// <summary>A compact column-major matrix over the given data block.</summary>
    public DoubleMatrix( int rows, int cols, DoubleDataBlock data )
      : this( data, rows, cols, 1, rows ) { }

    public DoubleMatrix( double[,] values )
      : this( values.GetLength( 0 ), values.GetLength( 1 ) )
    {
      for ( int i = 0; i < rows_; i++ )
      {
        for ( int j = 0; j < cols_; j++ )
        {
          this[i, j] = values[i, j];
        }
      }
    }

    private DoubleMatrix( DoubleDataBlock data, int rows, int cols, int rowStride, int colStride )
    {
      data_ = data;
      rows_ = rows;
      cols_ = cols;
      rowStride_ = rowStride;
      colStride_ = colStride;
    }

    public int Rows { get { return rows_; } }

    public int Cols { get { return cols_; } }

    public int RowStride { get { return rowStride_; } }

    public int ColStride { get { return colStride_; } }

    public DoubleDataBlock DataBlock { get { return data_; } }

    /// <summary>True when the data is column-major with no gaps.</summary>
    public bool IsCompactStride
    {
      get { return rowStride_ == 1 && colStride_ == rows_; }
    }

    public double this[int i, int j]
    {
      get { return data_.Data[Index( i, j )]; }
      set { data_.Data[Index( i, j )] = value; }
    }

    private int Index( int i, int j )
    {
      if ( i < 0 || i >= rows_ || j < 0 || j >= cols_ )
      {
        throw new IndexOutOfRangeException( String.Format( "Index ({0}, {1}) is outside a {2} x {3} matrix.", i, j, rows_, cols_ ) );
      }
      return data_.Offset + i * rowStride_ + j * colStride_;
    }

    #region Views

    private DoubleMatrix View( Slice rows, Slice cols )
    {
      int m = rows.Length( rows_ );
      int n = cols.Length( cols_ );
      int offset = data_.Offset;
      if ( m > 0 && n > 0 )
      {
        Index( rows.Start + ( m - 1 ) * rows.Stride, cols.Start + ( n - 1 ) * cols.Stride );
        offset = Index( rows.Start, cols.Start );
      }
      return new DoubleMatrix( new DoubleDataBlock( data_.Data, offset ), m, n,
        rowStride_ * rows.Stride, colStride_ * cols.Stride );
    }

    public DoubleMatrix this[Slice rows, Slice cols]
    {
      get { return View( rows, cols ); }
      set { View( rows, cols ).CopyFrom( value ); }
    }

    public DoubleMatrix this[Range rows, Range cols]
    {
      get { return View( rows.ToSlice( rows_ ), cols.ToSlice( cols_ ) ); }
      set { View( rows.ToSlice( rows_ ), cols.ToSlice( cols_ ) ).CopyFrom( value ); }
    }

    public DoubleMatrix this[Slice rows, Range cols]
    {
      get { return View( rows, cols.ToSlice( cols_ ) ); }
      set { View( rows, cols.ToSlice( cols_ ) ).CopyFrom( value ); }
    }

    public DoubleMatrix this[Range rows, Slice cols]
    {
      get { return View( rows.ToSlice( rows_ ), cols ); }
      set { View( rows.ToSlice( rows_ ), cols ).CopyFrom( value ); }
    }

    /// <summary>The view of the elements of row i that the slice selects.</summary>
    public DoubleVector this[int i, Slice cols]
    {
      get { return Row( i )[cols]; }
      set { Row( i )[cols] = value; }
    }

    /// <summary>The view of the elements of column j that the slice selects.</summary>
    public DoubleVector this[Slice rows, int j]
    {
      get { return Col( j )[rows]; }
      set { Col( j )[rows] = value; }
    }

    public DoubleVector this[int i, Range cols]
    {
      get { return Row( i )[cols]; }
      set { Row( i )[cols] = value; }
    }

    public DoubleVector this[Range rows, int j]
    {
      get { return Col( j )[rows]; }
      set { Col( j )[rows] = value; }
    }

    public DoubleVector Row( int i )
    {
      int offset = rows_ > 0 && cols_ > 0 ? Index( i, 0 ) : data_.Offset;
      return new DoubleVector( new DoubleDataBlock( data_.Data, offset ), cols_, colStride_ );
    }

    public DoubleVector Col( int j )
    {
      int offset = rows_ > 0 && cols_ > 0 ? Index( 0, j ) : data_.Offset;
      return new DoubleVector( new DoubleDataBlock( data_.Data, offset ), rows_, rowStride_ );
    }

    public DoubleVector Diagonal()
    {
      return new DoubleVector( data_, Math.Min( rows_, cols_ ), rowStride_ + colStride_ );
    }

    /// <summary>The transpose, as a view of this matrix's data.</summary>
    public DoubleMatrix Transpose()
    {
      return new DoubleMatrix( data_, cols_, rows_, colStride_, rowStride_ );
    }

    #endregion

    private void CopyFrom( DoubleMatrix a )
    {
      if ( a.Rows != rows_ || a.Cols != cols_ )
      {
        throw new MismatchedSizeException( "Matrix assignment", rows_, cols_, a.Rows, a.Cols );
      }
      DoubleMatrix source = a.Clone();
      for ( int j = 0; j < cols_; j++ )
      {
        for ( int i = 0; i < rows_; i++ )
        {
          this[i, j] = source[i, j];
        }
      }
    }

    /// <summary>Sets the sub-matrix the slices select to a value and returns its view.</summary>
    public DoubleMatrix Set( Slice rows, Slice cols, double value )
    {
      return View( rows, cols ).Transform( x => value );
    }

    /// <summary>A deep copy with its own compact data.</summary>
    public DoubleMatrix Clone()
    {
      DoubleMatrix c = new DoubleMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
      {
        for ( int i = 0; i < rows_; i++ )
        {
          c[i, j] = this[i, j];
        }
      }
      return c;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    /// <summary>Gives this matrix its own compact copy of its data and returns it.</summary>
    public DoubleMatrix DeepenThisCopy()
    {
      DoubleMatrix c = Clone();
      data_ = c.data_;
      rowStride_ = 1;
      colStride_ = rows_;
      return this;
    }

    /// <summary>Changes the size, keeping the top-left elements and padding with zeros.</summary>
    public void Resize( int rows, int cols )
    {
      DoubleMatrix c = new DoubleMatrix( rows, cols );
      for ( int j = 0; j < Math.Min( cols, cols_ ); j++ )
      {
        for ( int i = 0; i < Math.Min( rows, rows_ ); i++ )
        {
          c[i, j] = this[i, j];
        }
      }
      data_ = c.data_;
      rows_ = rows;
      cols_ = cols;
      rowStride_ = 1;
      colStride_ = rows;
    }

    /// <summary>Multiplies each element by a scalar, in place.</summary>
    public DoubleMatrix Scale( double factor )
    {
      return Transform( x => x * factor );
    }

    /// <summary>Applies a function to each element, in place, and returns this matrix.</summary>
    public DoubleMatrix Transform( Func<double, double> function )
    {
      for ( int j = 0; j < cols_; j++ )
      {
        for ( int i = 0; i < rows_; i++ )
        {
          this[i, j] = function( this[i, j] );
        }
      }
      return this;
    }

    public static DoubleMatrix Identity( int order )
    {
      DoubleMatrix m = new DoubleMatrix( order, order );
      m.Diagonal().Transform( x => 1.0 );
      return m;
    }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append( rows_ ).Append( 'x' ).Append( cols_ ).Append( " [ " );
      for ( int i = 0; i < rows_; i++ )
      {
        sb.Append( String.Join( " ", Row( i ).ToArray() ) ).Append( "  " );
      }
      return sb.Append( "]" ).ToString();
    }

    #region Element-wise arithmetic

    private static DoubleMatrix Combine( DoubleMatrix a, DoubleMatrix b, Func<double, double, double> f )
    {
      if ( a.Rows != b.Rows || a.Cols != b.Cols )
      {
        throw new MismatchedSizeException( "Matrix operation", a.Rows, a.Cols, b.Rows, b.Cols );
      }
      DoubleMatrix r = a.Clone();
      for ( int j = 0; j < r.Cols; j++ )
      {
        for ( int i = 0; i < r.Rows; i++ )
        {
          r[i, j] = f( r[i, j], b[i, j] );
        }
      }
      return r;
    }

    /// <summary>The element-wise product of a and b, written into c.</summary>
    public static void Multiply( DoubleMatrix a, DoubleMatrix b, DoubleMatrix c )
    {
      c.CopyFrom( a * b );
    }

    /// <summary>The element-wise quotient of a and b, written into c.</summary>
    public static void Divide( DoubleMatrix a, DoubleMatrix b, DoubleMatrix c )
    {
      c.CopyFrom( a / b );
    }

    public static DoubleMatrix operator -( DoubleMatrix a, DoubleMatrix b ) { return Combine( a, b, ( x, y ) => x - y ); }
    public static DoubleMatrix operator *( DoubleMatrix a, DoubleMatrix b ) { return Combine( a, b, ( x, y ) => x * y ); }
    public static DoubleMatrix operator /( DoubleMatrix a, DoubleMatrix b ) { return Combine( a, b, ( x, y ) => x / y ); }
    public static DoubleMatrix operator -( DoubleMatrix a, double s ) { return a.Clone().Transform( x => x - s ); }
    public static DoubleMatrix operator *( double s, DoubleMatrix a ) { return a.Clone().Transform( x => s * x ); }
    public static DoubleMatrix operator /( DoubleMatrix a, double s ) { return a.Clone().Transform( x => x / s ); }

    #endregion
  }
}
