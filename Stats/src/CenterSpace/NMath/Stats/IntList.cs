/*
 * Adds only internal constructors to List<int>; the capacity overload reserves storage ahead
 * without adding elements.
 */
using System;
using System.Collections.Generic;

namespace CenterSpace.NMath.Stats
{
  /// <summary>A growable list of ints.</summary>
  [Serializable]
  internal class IntList : List<int>
  {
    internal IntList() { }

    internal IntList( int capacity ) : base( capacity ) { }
  }
}
