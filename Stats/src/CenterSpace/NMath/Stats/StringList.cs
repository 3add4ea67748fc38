using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace CenterSpace.NMath.Stats {
/// <summary>
///   The <see cref="StringList"/> class is a simple implementation of a
///   dynamically sized list of strings.
/// </summary>
[Serializable]
internal class StringList : ICollection, IList, ICloneable {

  #region Constructors

  /// <summary>
  ///   Initializes a new empty instance of the <see cref="StringList"/> class.
  /// </summary>
  internal StringList() {
    m_array = new string[__Initializer];
  }

  /// <summary>
  ///   Initializes a new instance of the <see cref="StringList"/> class with an initial capacity.
  /// </summary>
  /// <param name="capacity">initial capacity of collection, must be greater or equal to 0</param>
  internal StringList(int capacity) {
    m_array = new string[capacity];
  }

  /// <summary>
  ///   Initializes a new instance of the <see cref="StringList"/> class as
  ///   the exact copy of another <see cref="StringList"/>.
  /// </summary>
  /// <remarks>
  /// <para>
  ///   The contents of the collection parameter are copied into this
  ///   collection.
  /// </para>
  /// <para>
  ///   The capacity of this collection will start at the actual number
  ///   of elements in the given collection and will grow as needed.
  /// </para>
  /// </remarks>
  /// <param name="collection">a <see cref="StringList"/> to copy.</param>
  internal StringList(StringList collection) {
    // Capacity starts at exactly the source count, so the first Add afterwards doubles it.
    m_array = new string[collection.Count];
    AddRange(collection);
  }

  internal StringList(string[] stringArray) {
    m_array = new string[stringArray.Length];
    // The returned count is not used; AddRange already updates m_count.
    int stringArrayIndex = AddRange(stringArray);
  }

  // This enum is here to avoid overload conflicts.
  protected enum CreationTag {
    Default = 0
  }

  protected StringList(CreationTag tag) {
    m_array = null; // Doesn't allocate an array.
  }
  #endregion

  #region Public Instance Methods

  /// <summary>
  ///   Copies this <see cref="StringList"/> into a new string array.
  /// </summary>
  /// <returns>A new string array.</returns>
  internal string[] ToArray() {
    string[] temp = new string[Count];
    CopyTo(temp);
    return temp;
  }

  /// <summary>
  ///   Returns a read-only wrapper for a custom <see cref="StringList"/>.
  /// </summary>
  /// <param name="list">A custom <see cref="StringList"/>.</param>
  /// <returns>
  ///   A read-only <see cref="StringList"/> version of <paramref name="list"/>.
  /// </returns>
  /// <exception cref="System.ArgumentNullException">
  ///  <paramref name="list"/> is <see langword="null"/>.
  /// </exception>
  internal static StringList ReadOnly(StringList list) {
    if( list == null ) {
      throw new ArgumentNullException("list");
    }

    return new ReadOnlyStringList(list);
  }


  /// <summary>
  ///   Returns a thread-safe version of a custom <see cref="StringList"/>.
  /// </summary>
  /// <param name="list">A custom <see cref="StringList"/>.</param>
  /// <returns>
  ///   A thread-safe <see cref="StringList"/> version of <paramref name="list"/>.
  /// </returns>
  /// <exception cref="System.ArgumentNullException">
  ///  <paramref name="list"/> is <see langword="null"/>.
  /// </exception>
  internal static StringList Synchronized(StringList list) {
    if (list == null)
        throw new ArgumentNullException("list");

    return new SynchronizedStringList(list);
  }

  /// <summary>
  ///   Gets the number of elements actually contained in the <see cref="StringList"/>.
  /// </summary>
  /// <remarks>
  ///   Count is the number of valid items in the collection.
  ///   To determine the size of the underlying array in the
  ///   collection, use <see cref="StringList.Capacity"/> instead.
  /// </remarks>
  /// <returns>The number of elements contained in the <see cref="StringList"/>.</returns>
  public virtual int Count {
    get { return m_count; }
  }

  /// <summary>
  ///   Copies the <see cref="StringList"/> or a portion of it to a
  ///   string array.
  /// </summary>
  /// <param name="arr">A one-dimensional string array.</param>
  internal virtual void CopyTo(string[] arr) {
    CopyTo(arr, 0);
  }

  /// <summary>
  ///   Copies the <see cref="StringList"/> or a portion of it to a
  ///   string array starting at a particular index.
  /// </summary>
  /// <param name="arr">A one-dimensional string array.</param>
  /// <param name="index">The zero-based index in array at which copying begins.</param>
  /// <exception cref="System.ArgumentException">
  ///   <para>
  ///     <paramref name="index"/> is equal to or greater than the length of
  ///     <paramref name="arr"/>
  ///   </para>
  ///   <para>
  ///     -or-
  ///   </para>
  ///   <para>The number of elements in the source <see cref="StringList"/> is
  ///   greater than the available space from <paramref name="index"/> to the
  ///   end of the destination array.</para>
  /// </exception>
  /// <exception cref="System.ArgumentOutOfRangeException">
  ///   <paramref name="index"/> is less than zero.
  /// </exception>
  internal virtual void CopyTo(string[] arr, int index) {
    // Available room is arr.Length - index. Example: length 10 and index 7 gives room 3, so
    // copying 4 items throws. A negative index passes this test and is rejected by Array.Copy
    // instead.
    if( m_count > (arr.GetUpperBound(0)+1-index)) {
      throw new ArgumentException("Destination array was not long enough.");
    }

    Array.Copy(m_array, 0, arr, index, m_count);
  }

  /// <summary>
  ///   Gets a value indicating whether access to the
  ///   <see cref="StringList"/> is synchronized (thread-safe).
  /// </summary>
  /// <returns>
  ///   <see langword="true"/> if access to the <see cref="StringList"/> is
  ///   synchronized (thread-safe); otherwise, <see langword="false"/>.
  /// </returns>
  public virtual bool IsSynchronized {
    // This answers from the backing array, so the plain list reports not synchronized.
    get { return m_array.IsSynchronized; }
  }

  /// <summary>
  ///   Gets an object that can be used to synchronize access to the
  ///   <see cref="StringList"/>.
  /// </summary>
  /// <returns>
  ///   An object that can be used to synchronize access to the
  ///   <see cref="StringList"/>.
  /// </returns>
  public virtual object SyncRoot {
    get { return this; }
  }

  #endregion

  #region Public Instance Properties

  /// <summary>
  ///   Gets or sets the element at the specified index.
  /// </summary>
  /// <returns>
  ///   The element at the specified index.
  /// </returns>
  /// <param name="index">The zero-based index of the element to get or set.</param>
  /// <exception cref="System.ArgumentOutOfRangeException">
  ///   <paramref name="index"/> is less than zero.
  /// </exception>
  internal virtual string this[int index] {
    get {
      ValidateIndex(index); // throws
      return m_array[index];
    }
    set {
      ValidateIndex(index); // throws

      ++version;
      m_array[index] = value;
    }
  }

  #endregion

  #region Public Instance Methods

  /// <summary>
  ///   Adds an object to the end of the <see cref="StringList"/>.
  /// </summary>
  /// <param name="value">
  /// The object to be added to the end of the <see cref="StringList"/>.
  /// </param>
  /// <returns>
  ///   The <see cref="StringList"/> index at which the <paramref name="value"/> has been added.
  /// </returns>
  internal virtual int Add(string value) {
    // Storage grows only when every slot is full; otherwise the value goes into the next free slot
    // at m_count.
    if (m_count == m_array.Length) {
      EnsureCapacity(m_count + 1);
    }

    m_array[m_count] = value;
    version++;

    // Returns the index the value was written to, then advances the count; the post-increment
    // supplies both at once.
    return m_count++;
  }

  /// <summary>
  /// Removes all elements from the <see cref="StringList"/>.
  /// </summary>
  public virtual void Clear() {
    version++;
    // Clear replaces the array with a fresh default-size one rather than shrinking in place, so an
    // earlier large capacity is released.
    m_array = new string[__Initializer];
    m_count = 0;
  }

  /// <summary>
  ///   Creates a shallow copy of the <see cref="StringList"/>.
  /// </summary>
  /// <returns>A shallow copy of the <see cref="StringList"/>.</returns>
  public virtual object Clone() {
    // The clone gets capacity equal to Count, shares the same string references, and copies
    // version so the counters line up; enumerators are still tied to their original list.
    StringList newColl = new StringList(Count);
    CopyTo(newColl.m_array);
    newColl.m_count = newColl.m_array.Length;
    newColl.version = version;
    return newColl;
  }

  /// <summary>
  ///   Determines whether a given element is in the <see cref="StringList"/>.
  /// </summary>
  /// <param name="value">
  ///   The object to locate in the <see cref="StringList"/>.
  /// </param>
  /// <returns>
  ///   <see langword="true"/> if the <paramref name="value"/> is found in the
  ///   <see cref="StringList"/>; otherwise, <see langword="false"/>.
  /// </returns>
  internal virtual bool Contains(string value) {
    for (int i=0; i != m_count; ++i) {
      // Elements are compared with string.Equals, so null entries are handled and searching for
      // null finds the first null entry.
      if (string.Equals(m_array[i], value)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  ///   Returns the zero-based index of the first occurrence of a value in
  ///   the <see cref="StringList"/>.
  /// </summary>
  /// <remarks>
  ///   The elements of the <see cref="StringList"/> are compared to the
  ///   specified value using the <see cref="Object.Equals(Object)"/>
  ///   method.
  /// </remarks>
  /// <param name="value">
  ///   The object to locate in the <see cref="StringList"/>.
  /// </param>
  /// <returns>
  ///   The zero-based index of the first occurrence of <paramref name="value"/>
  ///   within the <see cref="StringList"/>, if found; otherwise, -1.
  /// </returns>
  internal virtual int IndexOf(string value) {
    for (int i=0; i != m_count; ++i) {
      if (string.Equals(m_array[i], value)) {
        return i;
      }
    }
    
    return -1;
  }

  /// <summary>
  ///   Inserts an element into the <see cref="StringList"/> at the specified
  ///   index.
  /// </summary>
  /// <remarks>
  ///   The elements of the <see cref="StringList"/> are shifted to
  ///   accommodate the new element if necessary.
  /// </remarks>
  /// <param name="index">
  ///   The zero-based index at which
  ///   <paramref name="value"/> should be inserted.
  /// </param>
  /// <param name="value">An object to insert.</param>
  /// <exception cref="System.ArgumentOutOfRangeException">
  ///   <paramref name="index"/> is less than zero
  /// </exception>
  /// <exception cref="System.ArgumentOutOfRangeException">
  ///   <paramref name="index"/> is greater than the size of the collection
  ///   prior to inserting.
  /// </exception>
  internal virtual void Insert(int index, string value) {
    // Passing true lets index equal Count, so inserting at the end appends. Valid range is
    // 0..Count inclusive.
    ValidateIndex(index, true); // throws

    if (m_count == m_array.Length) {
      EnsureCapacity(m_count + 1);
    }

    // Elements from index onward shift up by one before the new value is written; Array.Copy
    // handles the overlapping source and destination correctly.
    if (index < m_count) {
      Array.Copy(m_array, index, m_array, index + 1, m_count - index);
    }

    m_array[index] = value;
    m_count++;
    ++version;
  }

  /// <summary>
  ///   Removes the first occurrence of a given element from the
  ///   <see cref="StringList"/>.
  /// </summary>
  /// <param name="value">
  ///   The element to remove.
  /// </param>
  /// <exception cref="System.ArgumentException">
  ///   <paramref name="value"/> was not found in the
  ///   <see cref="StringList"/>.
  /// </exception>
  internal virtual void Remove(string value) {
    int loc = IndexOf(value);
    if (loc < 0) {
      throw new ArgumentException("Cannot remove the specified item because it was not found in the specified Collection.");
    }

    // Together with RemoveAt's own bump, version increases twice here; enumerators only compare
    // for equality, so that is fine.
    ++version;
    RemoveAt(loc);
  }

  /// <summary>
  ///   Removes the element at the specified index.
  /// </summary>
  /// <remarks>
  ///   The elements of the <see cref="StringList"/> following the removed
  ///   element are shifted down by one.
  /// </remarks>
  /// <param name="index">The zero-based index of the element to remove.</param>
  /// <exception cref="System.ArgumentOutOfRangeException">
  ///   <paramref name="index"/> is less than zero.
  /// </exception>
  /// <exception cref="System.ArgumentOutOfRangeException">
  ///   <paramref name="index"/> is equal to or greater than
  ///   <see cref="StringList.Count"/>.
  /// </exception>
  internal virtual void RemoveAt(int index) {
    ValidateIndex(index); // throws

    // Count drops first, so m_count - index is the number of elements after the removed one.
    // Example: Count 5 and index 1 leaves count 4 and moves 3 items down.
    m_count--;

    if (index < m_count) {
      Array.Copy(m_array, index + 1, m_array, index, m_count - index);
    }
    // The vacated last slot is overwritten with null so the array no longer references the removed
    // string.
    string[] temp = new string[1];
    Array.Copy(temp, 0, m_array, m_count, 1);
    ++version;
  }

  /// <summary>
  ///   Gets a value indicating whether the
  ///   <see cref="StringList"/> has a fixed size.
  /// </summary>
  /// <returns>
  ///   <see langword="true"/> if the <see cref="StringList"/> has a fixed size;
  ///   otherwise, <see langword="false"/>.
  /// </returns>
  public virtual bool IsFixedSize {
    get { return false; }
  }

  /// <summary>
  ///   Gets a value indicating whether the
  ///   <see cref="StringList"/> is read-only.
  /// </summary>
  /// <returns>
  ///   <see langword="true"/> if the <see cref="StringList"/> is read-only;
  ///   otherwise, <see langword="false"/>.
  /// </returns>
  public virtual bool IsReadOnly {
    get { return false; }
  }

  /// <summary>
  ///   Returns an enumerator that can iterate through the
  ///   <see cref="StringList"/>.
  /// </summary>
  /// <returns>
  ///   A <see cref="IStringEnumerator"/> for the entire
  ///   <see cref="StringList"/>.
  /// </returns>
  internal virtual IStringEnumerator GetStringEnumerator() {
    return new StringListEnumerator(this);
  }

  #endregion

  #region Public Instance Properties

  /// <summary>
  ///   Gets or sets the number of elements that the <see cref="StringList"/> can contain.
  /// </summary>
  /// <remarks>
  ///   Capacity is the number of elements that the collection can store.
  ///   To determine the number of valid elements in the collection, use
  ///   <see cref="StringList.Count"/> instead.
  /// </remarks>
  /// <returns>
  /// The number of elements that the <see cref="StringList"/> can contain.
  /// </returns>
  internal virtual int Capacity {
    get {
      return m_array.Length;
    }
    set {
      // Capacity is clamped to at least Count, so shrinking never discards items. A value of zero
      // or less, with an empty list, resets to a fresh array of the default 16 instead of a
      // zero-length one.
      if (value < m_count) {
        value = m_count;
      }

      // When the requested size equals the current length, no reallocation happens.
      if (value != m_array.Length) {
        if (value > 0) {
          string[] newarray = new string[value];
          Array.Copy(m_array, newarray, m_count);
          m_array = newarray;
        }
        else {
          m_array = new string[__Initializer];
        }
      }
    }
  }

  /// <summary>
  ///   Adds the elements of another <see cref="StringList"/> to the end of the
  ///   <see cref="StringList"/>.
  /// </summary>
  /// <param name="c">
  ///   The <see cref="StringList"/> whose elements should be added to
  ///   the end of the <see cref="StringList"/>.
  /// </param>
  /// <returns>
  ///   The new <see cref="StringList.Count"/> of the <see cref="StringList"/>.
  /// </returns>
  internal virtual int AddRange(StringList c) {
    // The test uses >= so an exact fit also grows; the extra room is harmless. When the list is
    // empty with a zero-length array, this also allocates before Array.Copy writes.
    if ((m_count + c.Count) >= m_array.Length) {
      EnsureCapacity(m_count + c.Count);
    }

    // Copying through c.CopyTo lets a read-only or synchronized wrapper supply its wrapped items.
    // Only the first c.Count slots are copied, so spare capacity in c
    // is ignored.
    c.CopyTo(m_array, m_count);
    m_count += c.Count;
    version++;

    return m_count;
  }

  /// <summary>
  ///   Adds the elements of a string array to the end of the
  ///   <see cref="StringList"/>.
  /// </summary>
  /// <param name="c">
  ///   The string array whose elements should be added to
  ///   the end of the <see cref="StringList"/>.
  /// </param>
  /// <returns>
  ///   The new <see cref="StringList.Count"/> of the <see cref="StringList"/>.
  /// </returns>
  internal virtual int AddRange(string[] c) {
    if ((m_count + c.Length) >= m_array.Length) {
      EnsureCapacity(m_count + c.Length);
    }

    Array.Copy( c, 0, m_array, m_count, c.Length );
    m_count += c.Length;
    version++;

    return m_count;
  }

  /// <summary>
  ///   Sets the capacity of the <see cref="StringList"/> to the actual number
  ///   of elements.
  /// </summary>
  /// <seealso cref="StringList.Capacity"/>
  internal virtual void TrimToSize() {
    // For an empty list this gives 16 slots rather than zero, because of the Capacity setter's
    // rule for values of zero or less.
    Capacity = m_count;
  }
  #endregion

  #region RangeChecking Methods

  void ValidateIndex(int i)
  {
    ValidateIndex(i, false); // throws
  }

  void ValidateIndex(int i, bool allowEqualEnd)
  {
    // For plain access the valid range is 0..Count-1, so with an empty list every index fails.
    // Insert allows up to Count.
    int max = (allowEqualEnd) ? (m_count) : (m_count-1);
    if (i < 0 || i > max)
      throw new ArgumentOutOfRangeException("Index was out of range.  Must be non-negative and less than the size of the collection.", (object)i, "Specified argument was out of the range of valid values.");
  }

  void EnsureCapacity(int min)
  {
    // Growth doubles the current length, or starts at 16 from an empty array, but never goes below
    // the requested minimum. Example: length 16 and min 17 gives 32; length 16 and min 40 gives
    // 40.
    int newCapacity = ((m_array.Length == 0) ? __Initializer : m_array.Length * 2);
    if (newCapacity < min)
      newCapacity = min;
    Capacity = newCapacity;
  }

  #endregion RangeChecking Methods

  #region Private ICollection Implementations

  void ICollection.CopyTo(Array arr, int index) {
    // Any array type that can hold strings, such as an object array, is accepted.
    string[] items = ToArray();
    Array.Copy(items, 0, arr, index, items.Length);
  }

  #endregion ICollection Implementations

  #region Private IList Implementations

  object IList.this[int i] {
    get { return this[i]; }
    // The non-generic IList members cast object to string, so a non-string value throws
    // InvalidCastException; null passes through.
    set { this[i] = (string)value; }
  }

  int IList.Add(object value) {
    return Add((string)value);
  }

  bool IList.Contains(object value) {
    return Contains((string)value);
  }

  int IList.IndexOf(object value) {
    return IndexOf((string)value);
  }

  void IList.Insert(int index, object value) {
    Insert(index, (string)value);
  }

  void IList.Remove(object value) {
    Remove((string)value);
  }

  void IList.RemoveAt(int index) {
    RemoveAt(index);
  }

  #endregion

  #region Private IEnumerable Implementation
  IEnumerator IEnumerable.GetEnumerator() {
    // The list enumerator implements both interfaces, so this cast holds for a plain list; a
    // wrapper returns the wrapped list's enumerator.
    return (IEnumerator)GetStringEnumerator();
  }
  #endregion

  #region Instance Fields


  private const int __Initializer = 16;
  // We could call this array an _items array because the members of the array are obtainable
  // using indices, like _items[0], _items[1] and so forth.
  private string[] m_array;
  private int m_count;
  [NonSerialized] private int version;
  #endregion

  #region ReadOnlyStringList Class

  /// <summary>
  /// <para>
  ///   The <see cref="ReadOnlyStringList"/> class is a simple class that
  ///   derives from <see cref="StringList"/> which overrides all of the
  ///   modifier methods and throwing a <see cref="NotSupportedException"/>
  ///   if any calls are made.
  /// </para>
  /// </summary>
  private class ReadOnlyStringList : StringList
  {
    #region Constructor

    /// <summary>
    /// The CreationTag constructor leaves m_array null, so the wrapper owns no storage and every
    /// member it exposes must be overridden to forward to m_Collection; any base member not
    /// overridden here would dereference the null array.
    /// </summary>
    internal ReadOnlyStringList(StringList list) : base(StringList.CreationTag.Default)
    {
      m_Collection = list;
    }
    #endregion

    #region Public Properties

    internal override void CopyTo(string[] arr)
    {
      m_Collection.CopyTo(arr);
    }

    internal override void CopyTo(string[] arr, int index)
    {
      m_Collection.CopyTo(arr, index);
    }

    /// <summary>
    /// Number of items actually contained in the list.
    /// See <see cref="StringList.Capacity"/> to determine how many items the
    /// list can contain.
    /// </summary>
    public override int Count
    {
      get { return m_Collection.Count; }
    }

    /// <summary>
    /// Is this a synchronized list (thread-safe)?
    /// </summary>
    public override bool IsSynchronized
    {
      get { return m_Collection.IsSynchronized; }
    }

    /// <summary>
    /// Access to an element of the list.
    /// </summary>
    internal override string this[int i]
    {
      get { return m_Collection[i]; }
      // Reads delegate to the wrapped list; every mutating member throws NotSupportedException, so
      // the underlying list can only change through its own reference, and this view shows those
      // changes.
      set { throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified"); }
    }

    /// <summary>
    /// A synchronization object for the collection, see <seealso cref="ICollection"/>
    /// interface for details.
    /// </summary>
    public override object SyncRoot
    {
      get { return m_Collection.SyncRoot; }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Add the value <paramref name="o"/> to the end of the list.
    /// </summary>
    /// <param name="o">The new object to add.</param>
    /// <returns>The index of the new collection size. </returns>
    /// <exception cref="System.NotSupportedException">
    ///     Operation is not supported by custom implementation of collection.
    /// </exception>
    internal override int Add(string o)
    {
      throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified");
    }

    /// <summary>
    /// Remove all objects from the collection.
    /// </summary>
    /// <exception cref="System.NotSupportedException">
    ///      Operation is not supported by custom implementation of collection.
    /// </exception>
    public override void Clear()
    {
      throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified");
    }

    /// <summary>
    /// Returns true if <paramref name="o"/> is found in the list.
    /// </summary>
    /// <param name="o">The object to find, see also <seealso cref="object.Equals(Object)"/></param>
    /// <returns> True if <paramref name="o"/> is found in the list.</returns>
    internal override bool Contains(string o)
    {
      return m_Collection.Contains(o);
    }

    /// <summary>
    /// Returns the index of the first occurrence of <paramref name="o"/>.
    /// The index corresponds to the zero based index into the list of an object
    /// that returns true for the expression <c>o.Equals(object)</c> where o
    /// is a contained element and object is the parameter <paramref name="o"/>.
    /// </summary>
    /// <param name="o">The object to find, see also <seealso cref="object.Equals(Object)"/></param>
    /// <returns> The zero based index of the first occurrence of <paramref name="o"/>
    /// if found else the return is -1.</returns>
    internal override int IndexOf(string o)
    {
      return m_Collection.IndexOf(o);
    }

    /// <summary>
    /// Insert the value <paramref name="o"/> in the list at index
    /// <paramref name="pos"/>.  All elements following <paramref name="pos"/>
    /// are shifted up by one.
    /// </summary>
    /// <param name="pos"> The zero based index in the list to insert the object.</param>
    /// <param name="o"> The new object to insert.</param>
    /// <exception cref="System.NotSupportedException">
    ///    Operation is not supported by custom implementation of collection.
    /// </exception>
    internal override void Insert(int pos, string o)
    {
      throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified");
    }

    /// <summary>
    /// Removes an element from the list.
    /// </summary>
    /// <param name="o">The element to be removed.</param>
    /// <exception cref="System.NotSupportedException">
    ///      Operation is not supported by custom implementation of collection.
    /// </exception>
    internal override void Remove(string o)
    {
      throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified");
    }

    /// <summary>
    /// Removes the object at index <paramref name="pos"/>.  All elements following
    /// <paramref name="pos"/> are shifted down by one.
    /// </summary>
    /// <param name="pos">The zero based index of the element to be removed.</param>
    /// <exception cref="System.NotSupportedException">
    ///    Operation is not supported by custom implementation of collection.
    /// </exception>
    internal override void RemoveAt(int pos)
    {
      throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified");
    }

    /// <summary>
    /// Fixed size list cannot have objects added to it through <see cref="IList.Add"/>,
    /// and does not allow <see cref="StringList.Insert"/> and <see cref="StringList.Remove"/>.
    /// </summary>
    public override bool IsFixedSize
    {
      get { return true; }
    }
    /// <summary>
    /// Returns whether this list is read-only.  If true, none of the methods which
    /// modify the collection will be supported.
    /// </summary>
    /// <returns>True if the collection is read only.</returns>
    public override bool IsReadOnly
    {
      get { return true; }
    }

    /// <summary>
    /// Returns an enumerator for this object.
    /// </summary>
    /// <returns> An enumerator for this list.</returns>
    internal override IStringEnumerator GetStringEnumerator()
    {
      return m_Collection.GetStringEnumerator();
    }

    /// <summary>
    /// Gets/Sets the capacity(number of items this list can hold before
    /// resizing) of the list.
    /// </summary>
    /// <remarks>
    /// Capacity is not the same as <see cref="StringList.Count"/> which represents
    /// how many items are actually contained in the list.
    /// </remarks>
    internal override int Capacity
    {
      get { return m_Collection.Capacity; }
      set { throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified");}
    }

    /// <summary>
    /// Add a new list of objects to the end of the current list.
    /// </summary>
    /// <param name="c">The new list of elements to add</param>
    /// <returns> The new collection size.</returns>
    /// <exception cref="System.NotSupportedException">
    ///     Operation is not supported by custom implementation of collection.
    /// </exception>
    internal override int AddRange(StringList c)
    {
      throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified");
    }

    /// <summary>
    /// Add a new list of objects to the end of the current list.
    /// </summary>
    /// <param name="c">The new list of elements to add</param>
    /// <returns>The new collection size.</returns>
    /// <exception cref="System.NotSupportedException">
    ///     Operation is not supported by custom implementation of collection.
    /// </exception>
    internal override int AddRange(string[] c)
    {
      throw new NotSupportedException(
          "This is a Read Only Collection and can not be modified");
    }
    #endregion

    #region Instance Fields

    private StringList m_Collection;

    #endregion

  }

  #endregion ReadOnlyStringList Class

  #region SynchronizedStringList Class

  private class SynchronizedStringList : StringList
  {
    #region Constructor

    /// <summary>
    /// Same rule as the read-only wrapper: no array of its own, so every used member must forward
    /// to m_Collection. The lock object is captured once from the wrapped list, so code locking
    /// list.SyncRoot directly and code using this wrapper exclude each other.
    /// </summary>
    internal SynchronizedStringList(StringList list) : base(StringList.CreationTag.Default)
    {
      // Caching SyncRoot is safe because the wrapped list's lock object stays the same when its
      // array is replaced.
      m_SyncRoot = list.SyncRoot;
      m_Collection = list;
    }

    #endregion

    #region Public Properties

    internal override void CopyTo(string[] arr)
    {
      lock (m_SyncRoot)
        m_Collection.CopyTo(arr);
    }

    internal override void CopyTo(string[] arr, int index)
    {
      lock (m_SyncRoot)
        m_Collection.CopyTo(arr, index);
    }


    public override int Count
    {
      get { lock (m_SyncRoot)
          return m_Collection.Count;
      }
    }

    public override bool IsSynchronized
    {
      // Always true for this wrapper, while the base list answers from its array, which reports
      // false.
      get { return true; }
    }

    internal override string this[int i]
    {
      get {
        lock(m_SyncRoot) {
          return m_Collection[i];
        }
      }
      set {
        lock(m_SyncRoot) {
          m_Collection[i] = value;
        }

      }
    }
    public override object SyncRoot
    {
      get { return m_SyncRoot; }
    }
    #endregion

    #region Methods

    internal override int Add(string o)
    {
      lock (m_SyncRoot) {
        return m_Collection.Add(o);
      }
    }

    public override void Clear()
    {
      lock (m_SyncRoot) {
        m_Collection.Clear();
      }
    }

    internal override bool Contains(string o)
    {
      lock(m_SyncRoot) {
        return m_Collection.Contains(o);
      }
    }

    internal override int IndexOf(string o)
    {
      lock (m_SyncRoot) {
        return m_Collection.IndexOf(o);
      }
    }

    internal override void Insert(int pos, string o)
    {
      lock(m_SyncRoot) {
        m_Collection.Insert(pos, o);
      }
    }

    internal override void Remove(string o)
    {
      lock (m_SyncRoot) {
        m_Collection.Remove(o);
      }
    }

    internal override void RemoveAt(int pos)
    {
      lock (m_SyncRoot) {
        m_Collection.RemoveAt(pos);
      }
    }

    public override bool IsFixedSize
    {
      // These two flags are read without the lock, since the wrapped list's answers do not change.
      get { return m_Collection.IsFixedSize; }
    }

    public override bool IsReadOnly
    {
      get { return m_Collection.IsReadOnly; }
    }

    internal override IStringEnumerator GetStringEnumerator()
    {
      lock(m_SyncRoot) {
        // The lock covers only creating the enumerator; the enumeration itself runs unlocked, and
        // callers must hold SyncRoot across the loop to iterate safely against other threads.
        return m_Collection.GetStringEnumerator();
      }
    }
    internal override int Capacity
    {
      get {
        lock (m_SyncRoot) {
          return m_Collection.Capacity;
        }
      }
      set {
        lock(m_SyncRoot) {
          m_Collection.Capacity = value;
        }
      }
    }

    internal override int AddRange(StringList c)
    {
      lock(m_SyncRoot) {
        return m_Collection.AddRange(c);
      }
    }

    internal override int AddRange(string[] c)
    {
      lock (m_SyncRoot) {
        return m_Collection.AddRange(c);
      }
    }
    #endregion

    private StringList m_Collection;
    private object m_SyncRoot;
  }

  #endregion SynchronizedStringList Class

  #region Safe Enumerator

  internal interface IStringEnumerator {
    string Current { get; }
    bool MoveNext();
    void Reset();
  }

  /// <summary>
  ///   Supports a simple iteration over a <see cref="StringList"/>.
  /// </summary>
  private class StringListEnumerator : IEnumerator, IStringEnumerator {
    #region Constructor

    /// <summary>
    /// Constructor for the <see cref="StringList.StringListEnumerator"/> class.
    /// </summary>
    /// <param name="collection">
    ///   The <see cref="StringList"/> that this enumerator will iterate over.
    /// </param>
    internal StringListEnumerator( StringList collection ) {
      m_collection = collection;
      index = -1;
      // The version field is NonSerialized, so a deserialized list starts at version 0;
      // enumerators only compare against the live list they were created on.
      version = collection.version;
    }
    #endregion

    #region Public Methods
    /// <summary>
    ///     The current element in the collection.
    /// </summary>
    /// <returns>The current element in the collection.</returns>
    public string Current {
      // Current reads through the list indexer, so calling it before the first MoveNext (index -1)
      // or after MoveNext returned false (index == Count) throws ArgumentOutOfRangeException from
      // ValidateIndex.
      get { return m_collection[index]; }
    }

    /// <summary>
    ///  Advances the enumerator to the next element of the collection.
    /// </summary>
    /// <returns>
    ///  true if the enumerator was successfully advanced to the next element;
    ///  false if the enumerator has passed the end of the collection.
    /// </returns>
    /// <exception cref="System.InvalidOperationException">
    ///   If the collection was modified while the enumerator is being used.
    /// </exception>
    public bool MoveNext() {
      // The enumerator snapshots the list's version at creation; every mutating method bumps
      // version, so any add, insert, remove, set or clear after creation makes the next MoveNext
      // throw. Reset does not refresh the snapshot, so a reset enumerator still throws after a
      // change.
      if( version != m_collection.version) {
        throw new InvalidOperationException(
            "Collection was modified; enumeration operation may not execute.");
      }

      index++;
      // Count is read on every step rather than cached, so the loop bound follows the list; the
      // version check above keeps it from changing mid-iteration.
      if (index >= m_collection.Count) {
        return false;
      }
      else {
        return true;
      }
    }

    /// <summary>
    ///   Sets the enumerator to its initial position, which is before the first element
    ///   in the collection.
    /// </summary>
    public void Reset() {
      index = -1;
    }

    #endregion

    #region Private IEnumerator Implementation

    object IEnumerator.Current {
      get { return Current; }
    }

    #endregion Private IEnumerator Implementation

    #region instance Members

    private StringList m_collection;
    private int version;
    int index;

    #endregion

  }
  #endregion // enumerator

}
}
