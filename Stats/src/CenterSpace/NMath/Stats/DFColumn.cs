using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Base class of the typed data frame columns: a named list of elements of one type, with a
  /// missing value marker.
  /// </summary>
  [Serializable]
  public abstract class DFColumn : IDFColumn
  {
    /// <summary>The elements, each of the column's type.</summary>
    protected ArrayList list_ = new ArrayList();

    /// <summary>The value that marks an element as missing.</summary>
    protected object missingValue_;

    /// <summary>Named settings of the column, such as its format.</summary>
    internal Dictionary properties_ = new Dictionary();

    private string name_;
    private string label_ = String.Empty;

    /// <summary>
    /// Creates an empty column with the given name.
    /// </summary>
    protected DFColumn( string name )
    {
      name_ = name;
    }

    /// <summary>
    /// Creates an empty, unnamed column; subclasses fill it with <see cref="SetClone(DFColumn, DFColumn)"/>.
    /// </summary>
    protected DFColumn()
    {
    }

    #region Properties

    /// <summary>Gets the type of the column's elements.</summary>
    public abstract Type ColumnType { get; }

    /// <summary>Gets whether the column holds numbers.</summary>
    public bool IsNumeric
    {
      get { return ColumnType == typeof( double ) || ColumnType == typeof( int ); }
    }

    /// <summary>Gets or sets the column's label.</summary>
    public string Label
    {
      get { return label_; }
      set { label_ = value; }
    }

    /// <summary>Gets or sets the value that marks an element as missing.</summary>
    public object MissingValue
    {
      get { return missingValue_; }
      set { missingValue_ = value; }
    }

    /// <summary>Gets the column name.</summary>
    public string Name
    {
      get { return name_; }
    }

    /// <summary>Gets or sets the element at the given position.</summary>
    public object this[int position]
    {
      get { return list_[position]; }
      set { list_[position] = Convert( value ); }
    }

    /// <summary>Gets the number of elements.</summary>
    public int Count
    {
      get { return list_.Count; }
    }

    /// <summary>Gets whether access to the column is synchronized; it is not.</summary>
    public bool IsSynchronized
    {
      get { return false; }
    }

    /// <summary>Gets an object that can be used to synchronize access to the column.</summary>
    public object SyncRoot
    {
      get { return list_.SyncRoot; }
    }

    #endregion

    #region Operations

    /// <summary>Converts an object to the column's type.</summary>
    public abstract object Convert( object obj );

    /// <summary>Creates a deep copy of the column.</summary>
    public abstract object Clone();

    /// <summary>Creates a column of the same type from the elements picked by the subset.</summary>
    public abstract IDFColumn SubColumn( Subset subset );

    /// <summary>Creates a column of the same type from the elements picked by the slice.</summary>
    public IDFColumn SubColumn( Slice slice )
    {
      return SubColumn( new Subset( slice.Start, slice.Length( Count ), slice.Stride ) );
    }

    /// <summary>Adds an element, converted to the column's type, at the end.</summary>
    public void Add( object obj )
    {
      list_.Add( Convert( obj ) );
    }

    /// <summary>Inserts an element, converted to the column's type, at the given position.</summary>
    public void Insert( int position, object obj )
    {
      list_.Insert( position, Convert( obj ) );
    }

    /// <summary>Removes the element at the given position and returns it.</summary>
    public object RemoveAt( int position )
    {
      object obj = list_[position];
      list_.RemoveAt( position );
      return obj;
    }

    /// <summary>Swaps two elements.</summary>
    public void Swap( int position1, int position2 )
    {
      object obj = list_[position1];
      list_[position1] = list_[position2];
      list_[position2] = obj;
    }

    /// <summary>Determines whether the element at position i equals the missing value.</summary>
    public virtual bool IsMissing( int i )
    {
      return Object.Equals( list_[i], missingValue_ );
    }

    /// <summary>Returns a new column without the missing elements.</summary>
    public IDFColumn Clean()
    {
      bool[] present = new bool[Count];
      for( int i = 0; i < Count; i++ )
        present[i] = !IsMissing( i );
      return SubColumn( new Subset( present ) );
    }

    /// <summary>Returns a factor whose levels are the distinct values of the column.</summary>
    public Factor GetFactor()
    {
      return new Factor( name_, list_.ToArray() );
    }

    /// <summary>Returns a factor with the given levels.</summary>
    public Factor GetFactor( object[] levels )
    {
      return new Factor( name_, list_.ToArray(), levels );
    }

    /// <summary>Returns the elements as an array of the column's type.</summary>
    public Array ToArray()
    {
      return list_.ToArray( ColumnType );
    }

    /// <summary>Returns the elements converted to doubles.</summary>
    public double[] ToDoubleArray()
    {
      double[] a = new double[Count];
      for( int i = 0; i < Count; i++ )
        a[i] = System.Convert.ToDouble( list_[i] );
      return a;
    }

    /// <summary>Returns the elements converted to doubles in a vector.</summary>
    public DoubleVector ToDoubleVector()
    {
      return new DoubleVector( ToDoubleArray() );
    }

    /// <summary>Returns the elements converted to integers.</summary>
    public int[] ToIntArray()
    {
      int[] a = new int[Count];
      for( int i = 0; i < Count; i++ )
        a[i] = System.Convert.ToInt32( list_[i] );
      return a;
    }

    /// <summary>Returns the element at index in the given format, or the string missing value.</summary>
    public virtual string ToString( int index, string format )
    {
      if( IsMissing( index ) )
        return StatsSettings.StringMissingValue;
      IFormattable f = list_[index] as IFormattable;
      return f == null ? list_[index].ToString() : f.ToString( format, null );
    }

    /// <summary>Returns the element at index as a string.</summary>
    public virtual string ToString( int index )
    {
      return ToString( index, null );
    }

    /// <summary>Returns the elements as strings in the given format.</summary>
    public virtual string[] ToStringArray( string format )
    {
      string[] a = new string[Count];
      for( int i = 0; i < Count; i++ )
        a[i] = ToString( i, format );
      return a;
    }

    /// <summary>Returns the elements as strings.</summary>
    public virtual string[] ToStringArray()
    {
      return ToStringArray( null );
    }

    /// <summary>Copies the elements to an array.</summary>
    public void CopyTo( Array array, int index )
    {
      list_.CopyTo( array, index );
    }

    /// <summary>Returns an enumerator over the elements.</summary>
    public IEnumerator GetEnumerator()
    {
      return list_.GetEnumerator();
    }

    /// <summary>
    /// Copies the name, label, missing value, properties and all elements of source into clone.
    /// </summary>
    protected static void SetClone( DFColumn source, DFColumn clone )
    {
      SetClone( source, clone, new Subset( source.Count ) );
    }

    /// <summary>
    /// Copies the name, label, missing value and properties of source into clone, and the
    /// elements of source that the subset picks.
    /// </summary>
    protected static void SetClone( DFColumn source, DFColumn clone, Subset subset )
    {
      clone.name_ = source.name_;
      clone.label_ = source.label_;
      clone.missingValue_ = source.missingValue_;
      clone.properties_ = new Dictionary();
      foreach( DictionaryEntry entry in source.properties_ )
        clone.properties_.Add( entry.Key, entry.Value );
      clone.list_ = new ArrayList( subset.Length );
      for( int i = 0; i < subset.Length; i++ )
        clone.list_.Add( source.list_[subset[i]] );
    }

    #endregion
  }
}
