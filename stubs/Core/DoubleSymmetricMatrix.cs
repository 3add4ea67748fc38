// Stand-in for the base numeric library: a symmetric matrix in packed storage.
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// A symmetric matrix of doubles. One triangle is stored, packed in DataVector: element (i, j)
  /// with i &lt;= j lies at j * (j + 1) / 2 + i, so the upper triangle is packed column by column,
  /// which is the lower triangle row by row. Element (j, i) is the same element.
  /// </summary>
  [Serializable]
  public class DoubleSymmetricMatrix : ICloneable
  {
    /// <summary>The packed triangle, Order * (Order + 1) / 2 elements.</summary>
    protected DoubleVector dataVector_;
    private int order_;

    /// <summary>A zero matrix of the given order.</summary>
    public DoubleSymmetricMatrix( int order )
      : this( new DoubleVector( order * ( order + 1 ) / 2 ), order ) { }

    /// <summary>A matrix over the given packed triangle; the order follows from its length.</summary>
    public DoubleSymmetricMatrix( DoubleVector data )
      : this( data, MatrixFunctions.PackedOrder( data.Length ) ) { }

    /// <summary>A matrix of the given order over the given packed triangle (not copied).</summary>
    public DoubleSymmetricMatrix( DoubleVector data, int order )
    {
      dataVector_ = data;
      order_ = order;
    }

    /// <summary>The symmetric matrix read from the lower triangle of A; its order is A.Rows.</summary>
    public DoubleSymmetricMatrix( DoubleMatrix A )
      : this( A.Rows )
    {
      if ( A.Rows != A.Cols )
      {
        throw new MatrixNotSquareException( String.Format( "A symmetric matrix needs a square matrix, found {0} x {1}.", A.Rows, A.Cols ) );
      }
      for ( int j = 0; j < order_; j++ )
      {
        for ( int i = j; i < order_; i++ )
        {
          this[i, j] = A[i, j];
        }
      }
    }

    public int Order { get { return order_; } }

    public int Rows { get { return order_; } }

    public int Cols { get { return order_; } }

    /// <summary>The packed triangle itself, not a copy.</summary>
    public DoubleVector DataVector
    {
      get { return dataVector_; }
      set { dataVector_ = value; }
    }

    public double this[int i, int j]
    {
      get { return dataVector_[Index( i, j )]; }
      set { dataVector_[Index( i, j )] = value; }
    }

    private int Index( int i, int j )
    {
      if ( i < 0 || i >= order_ || j < 0 || j >= order_ )
      {
        throw new CenterSpace.NMath.Core.IndexOutOfRangeException( String.Format( "Index ({0}, {1}) is outside a symmetric matrix of order {2}.", i, j, order_ ) );
      }
      return i <= j ? j * ( j + 1 ) / 2 + i : i * ( i + 1 ) / 2 + j;
    }

    /// <summary>A deep copy of the same type with its own packed data.</summary>
    public DoubleSymmetricMatrix Clone()
    {
      DoubleSymmetricMatrix c = (DoubleSymmetricMatrix)MemberwiseClone();
      c.dataVector_ = dataVector_.Clone();
      return c;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    /// <summary>True when o is a symmetric matrix of the same order and elements.</summary>
    public override bool Equals( object o )
    {
      DoubleSymmetricMatrix m = o as DoubleSymmetricMatrix;
      if ( m == null || m.order_ != order_ || m.dataVector_.Length != dataVector_.Length )
      {
        return false;
      }
      for ( int i = 0; i < dataVector_.Length; i++ )
      {
        if ( m.dataVector_[i] != dataVector_[i] )
        {
          return false;
        }
      }
      return true;
    }

    public override int GetHashCode()
    {
      int hash = order_;
      for ( int i = 0; i < dataVector_.Length; i++ )
      {
        hash = hash * 31 + dataVector_[i].GetHashCode();
      }
      return hash;
    }
  }
}
