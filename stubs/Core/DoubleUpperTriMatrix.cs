// Stand-in for the base numeric library: an upper triangular matrix in packed storage.
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// A square upper triangular matrix of doubles. The upper triangle is packed column by column:
  /// element (i, j) with i &lt;= j lies at j * (j + 1) / 2 + i; elements below the diagonal are zero.
  /// </summary>
  [Serializable]
  public class DoubleUpperTriMatrix : ICloneable
  {
    private DoubleVector data_;
    private int order_;

    /// <summary>A matrix over the given packed upper triangle; the order follows from its length.</summary>
    public DoubleUpperTriMatrix( DoubleVector data )
      : this( data, MatrixFunctions.PackedOrder( data.Length ) ) { }

    internal DoubleUpperTriMatrix( DoubleVector data, int order )
    {
      data_ = data;
      order_ = order;
    }

    public int Rows { get { return order_; } }

    public int Cols { get { return order_; } }

    /// <summary>Element (i, j); zero below the diagonal.</summary>
    internal double this[int i, int j]
    {
      get { return i > j ? 0.0 : data_[j * ( j + 1 ) / 2 + i]; }
    }

    /// <summary>The transpose, as a view of this matrix's data.</summary>
    public DoubleLowerTriMatrix Transpose()
    {
      return new DoubleLowerTriMatrix( data_, order_ );
    }

    /// <summary>A deep copy with its own packed data.</summary>
    public DoubleUpperTriMatrix Clone()
    {
      return new DoubleUpperTriMatrix( data_.Clone(), order_ );
    }

    object ICloneable.Clone()
    {
      return Clone();
    }
  }
}
