using System;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// The entry of a set that a set enumerator is on.
  /// </summary>
  internal class SetEntry {
  }
}
