// Stand-in for the base numeric library: a lower triangular matrix in packed storage.
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Matrix
{
  /// <summary>
  /// A square lower triangular matrix of doubles. The lower triangle is packed row by row:
  /// element (i, j) with i &gt;= j lies at i * (i + 1) / 2 + j, the place of element (j, i) of
  /// the transposed upper triangular matrix; elements above the diagonal are zero.
  /// </summary>
  [Serializable]
  public class DoubleLowerTriMatrix
  {
    private DoubleVector data_;
    private int order_;

    internal DoubleLowerTriMatrix( DoubleVector data, int order )
    {
      data_ = data;
      order_ = order;
    }

    internal int Order { get { return order_; } }

    /// <summary>Element (i, j); zero above the diagonal.</summary>
    internal double this[int i, int j]
    {
      get { return i < j ? 0.0 : data_[i * ( i + 1 ) / 2 + j]; }
      set { data_[i * ( i + 1 ) / 2 + j] = value; }
    }
  }
}
