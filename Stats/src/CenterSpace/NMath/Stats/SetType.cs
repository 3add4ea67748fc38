using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Set types.
  /// </summary>
  internal enum SetType {
    /// <summary>
    /// These are the set kinds; the Multi kinds name multisets.
    /// </summary>
    SortedSet, SortedMultiSet, HashSet, HashMultiSet
  }
}
