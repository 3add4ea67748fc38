// Stand-in for the base numeric library: a pair of integers.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>A pair of integers I and J, such as the row and column of a matrix element.</summary>
  [Serializable]
  public class IntPair
  {
    private int i_;
    private int j_;

    public IntPair( int i, int j )
    {
      i_ = i;
      j_ = j;
    }

    public int I { get { return i_; } }

    public int J { get { return j_; } }
  }
}
