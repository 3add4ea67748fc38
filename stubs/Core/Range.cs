// Stand-in for the base numeric library: a range selects elements from a start to an end.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>Positions that a range can name instead of an index.</summary>
  public enum Position
  {
    /// <summary>The last element.</summary>
    End
  }

  /// <summary>
  /// Selects the elements from Start to End, both included, Stride apart. The end may be
  /// Position.End, the last element of the object that the range indexes.
  /// </summary>
  [Serializable]
  public class Range
  {
    private int start_;
    private int end_;
    private int stride_;
    private bool toEnd_;

    public Range( int start, int end ) : this( start, end, 1 ) { }

    public Range( int start, int end, int stride )
    {
      Set( start, end, stride );
    }

    public Range( int start, Position end )
    {
      start_ = start;
      stride_ = 1;
      toEnd_ = true;
    }

    public void Set( int start, int end, int stride )
    {
      start_ = start;
      end_ = end;
      stride_ = stride;
      toEnd_ = false;
    }

    /// <summary>A range of every element.</summary>
    public static Range All
    {
      get { return new Range( 0, Position.End ); }
    }

    /// <summary>The slice this range selects from an object of length n.</summary>
    internal Slice ToSlice( int n )
    {
      int end = toEnd_ ? n - 1 : end_;
      int count = ( end - start_ ) / stride_ + 1;
      return new Slice( start_, Math.Max( count, 0 ), stride_ );
    }
  }
}
