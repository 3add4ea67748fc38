// Stand-in for the base numeric library: the array that float vectors and matrices view.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>An array of floats and the offset of the first element a view uses.</summary>
  [Serializable]
  public class FloatDataBlock
  {
    private float[] data_;
    private int offset_;

    public FloatDataBlock( float[] data, int offset )
    {
      data_ = data;
      offset_ = offset;
    }

    public float[] Data { get { return data_; } }

    public int Offset { get { return offset_; } }
  }
}
