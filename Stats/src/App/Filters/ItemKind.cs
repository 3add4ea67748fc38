namespace App.Filters {

  /// <summary>
  /// The kinds of item a stateful enumerator can be on.
  /// </summary>
  internal enum ItemKind {
  }
}
