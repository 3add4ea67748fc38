// Stand-in for the base numeric library: a matrix of floats that may view another object's data.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// A matrix of floats stored in a data block: element (i, j) lies at
  /// offset + i * RowStride + j * ColStride. A new matrix is compact and column-major; columns
  /// and the transpose are views that share the data.
  /// </summary>
  [Serializable]
  public class FloatMatrix
  {
    private FloatDataBlock data_;
    private int rows_;
    private int cols_;
    private int rowStride_;
    private int colStride_;

    public FloatMatrix( int rows, int cols )
      : this( new FloatDataBlock( new float[rows * cols], 0 ), rows, cols, 1, rows ) { }

    private FloatMatrix( FloatDataBlock data, int rows, int cols, int rowStride, int colStride )
    {
      data_ = data;
      rows_ = rows;
      cols_ = cols;
      rowStride_ = rowStride;
      colStride_ = colStride;
    }

    public int Rows { get { return rows_; } }

    public int Cols { get { return cols_; } }

    public float this[int i, int j]
    {
      get { return data_.Data[Index( i, j )]; }
      set { data_.Data[Index( i, j )] = value; }
    }

    /// <summary>The view of the elements of column j that the slice selects.</summary>
    public FloatVector this[Slice rows, int j]
    {
      get
      {
        FloatVector col = Col( j );
        int n = rows.Length( rows_ );
        return new FloatVector( new FloatDataBlock( data_.Data, col.DataBlock.Offset + rows.Start * rowStride_ ),
          n, rowStride_ * rows.Stride );
      }
    }

    private int Index( int i, int j )
    {
      if ( i < 0 || i >= rows_ || j < 0 || j >= cols_ )
      {
        throw new IndexOutOfRangeException( String.Format( "Index ({0}, {1}) is outside a {2} x {3} matrix.", i, j, rows_, cols_ ) );
      }
      return data_.Offset + i * rowStride_ + j * colStride_;
    }

    public FloatVector Col( int j )
    {
      int offset = rows_ > 0 && cols_ > 0 ? Index( 0, j ) : data_.Offset;
      return new FloatVector( new FloatDataBlock( data_.Data, offset ), rows_, rowStride_ );
    }

    /// <summary>The transpose, as a view of this matrix's data.</summary>
    public FloatMatrix Transpose()
    {
      return new FloatMatrix( data_, cols_, rows_, colStride_, rowStride_ );
    }
  }
}
