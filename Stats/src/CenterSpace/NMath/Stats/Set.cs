using System;
using System.Collections;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// A set of objects that counts how many times each was added. Sorted kinds keep their
  /// elements in ascending order; hash kinds keep them in no particular order.
  /// </summary>
  [Serializable]
  internal class Set {

    private IDictionary counts_;

    internal Set( SetType type ) {
      if ( type == SetType.SortedSet || type == SetType.SortedMultiSet )
        counts_ = new SortedList();
      else
        counts_ = new Hashtable();
    }

    internal Set( ICollection c, SetType type ) : this( type ) {
      foreach ( object o in c ) Add( o );
    }

    /// <summary>
    /// Adds an element and returns how many times it has been added, 1 for a new element.
    /// </summary>
    internal int Add( object o ) {
      Integer count = (Integer)counts_[o];
      if ( count == null ) {
        count = new Integer( 0 );
        counts_.Add( o, count );
      }
      count.Add();
      return count.IntValue;
    }

    /// <summary>
    /// The number of distinct elements.
    /// </summary>
    internal int Count {
      get { return counts_.Count; }
    }

    /// <summary>
    /// The distinct elements.
    /// </summary>
    internal ICollection Keys {
      get { return counts_.Keys; }
    }

    /// <summary>
    /// The distinct element at a position.
    /// </summary>
    internal object this[int i] {
      get { return new ArrayList( counts_.Keys )[i]; }
    }
  }
}
