// Stand-in for the base numeric library: the array that vectors and matrices view.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>An array of doubles and the offset of the first element a view uses.</summary>
  [Serializable]
  public class DoubleDataBlock
  {
    private double[] data_;
    private int offset_;

    public DoubleDataBlock( double[] data, int offset )
    {
      data_ = data;
      offset_ = offset;
    }

    public double[] Data { get { return data_; } }

    public int Offset { get { return offset_; } }
  }
}
