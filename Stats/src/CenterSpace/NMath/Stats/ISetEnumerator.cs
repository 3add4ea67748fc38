using System;
using System.Collections.Generic;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// An enumerator for set classes.
  /// </summary>

  internal interface ISetEnumerator : System.Collections.IEnumerator {
    
    /// <summary>
    /// Gets the number of elements in the set.
    /// </summary>
    int Length { get; }
    
    /// <summary>
    /// Gets the set entry associated with the enumerator's current element.
    /// </summary>
    /// <value>The set entry associated with the enumerator's current element.</value>
    SetEntry SetEntry { get; }
  }
}
