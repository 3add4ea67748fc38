// Stand-in for the base numeric library: a slice selects elements by start, count and stride.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Selects NumElements elements, the first at Start and each next one Stride further on.
  /// Slice.All selects every element of the object it indexes.
  /// </summary>
  [Serializable]
  public class Slice : ICloneable
  {
    private int start_;
    private int numElements_;
    private int stride_;
    private bool all_;

    public Slice( int start, int numElements ) : this( start, numElements, 1 ) { }

    public Slice( int start, int numElements, int stride )
    {
      Set( start, numElements, stride );
    }

    /// <summary>A slice of every element.</summary>
    public static Slice All
    {
      get { return new Slice( 0, 0, 1 ) { all_ = true }; }
    }

    public int Start { get { return start_; } }

    /// <summary>The number of elements; for Slice.All use Length(n).</summary>
    public int NumElements { get { return numElements_; } }

    public int Stride { get { return stride_; } }

    /// <summary>The number of elements the slice selects from an object of length n.</summary>
    public int Length( int n )
    {
      return all_ ? n : numElements_;
    }

    public void Set( int start, int numElements, int stride )
    {
      if ( numElements < 0 )
      {
        throw new InvalidArgumentException( "Number of elements in a slice must be non-negative." );
      }
      start_ = start;
      numElements_ = numElements;
      stride_ = stride;
      all_ = false;
    }

    public object Clone()
    {
      return MemberwiseClone();
    }
  }
}
