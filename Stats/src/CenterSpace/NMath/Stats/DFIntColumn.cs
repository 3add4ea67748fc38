using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A strongly typed DFColumn that contains <see cref="Int32"/> elements.
  /// <see cref="DFColumn.IsMissing(int)"/> is defined by element equality with
  /// <see cref="DFIntColumn.MissingValue"/>.
  /// </summary>
  [Serializable]
  public class DFIntColumn : DFColumn
    {
    #region Constructors

    /// <summary>
    /// Creates a new column with the given <paramref name="name"/>. The
    /// <see cref="DFColumn.Count"/> is 0.
    /// </summary>
    /// <param name="name">
    /// The name of the new column.
    /// </param>
    public DFIntColumn( string name ) : base( name )
      {
      // Every new column starts from the global defaults; setting MissingValue later changes which
      // elements count as missing.
      IntegerFormat = StatsSettings.IntegerFormat;
      MissingValue = StatsSettings.IntegerMissingValue;
      }


    /// <summary>
    /// Creates a column with the given <paramref name="name"/> and fills it
    /// with elements from <paramref name="data"/>. The
    /// <see cref="DFColumn.Count"/> will be equal to the length of
    /// <paramref name="data"/>.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <param name="data">The elements which will comprise the new column.
    /// </param>
    public DFIntColumn( string name, params int[] data ) : this( name )
      {
      // Elements are appended unchanged, so any element equal to MissingValue is treated as
      // missing.
      list_.AddRange( data );
      }


    /// <summary>
    /// Creates a column with the given <paramref name="name"/> and fills it
    /// with elements from <paramref name="data"/>. The
    /// <see cref="DFColumn.Count"/> of the new column will be equal to the
    /// <see cref="DFColumn.Count"/> of <paramref name="data"/>.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <param name="data">
    /// The column from which to initialize the elements of the new column.
    /// </param>
    /// <exception cref="InvalidArgumentException">
    /// Thrown when there is a problem converting data from <paramref name="data"/>.
    /// </exception>
    public DFIntColumn( string name, IDFColumn data ) : base( name )
      {
      // Only a source column of the same element type lends its format and missing value; the
      // casts below would fail for any other column type, so other types take the global defaults.
      if( data.ColumnType == ColumnType )
        {
        IntegerFormat = ((DFIntColumn)data).IntegerFormat;
        MissingValue = ((DFIntColumn)data).MissingValue;
        }
      else
        {
        IntegerFormat = StatsSettings.IntegerFormat;
        MissingValue = StatsSettings.IntegerMissingValue;
        }

      // Conversion of each element happens inside Add, so a FormatException from any element
      // aborts construction and is rethrown as InvalidArgumentException with the original as inner
      // exception.
      try
        {
        for( int i = 0; i < data.Count; i++ )
          {
          // Missing entries of the source are stored as this column's MissingValue, which makes
          // them stay missing even when the source column used a different sentinel.
          if( data.IsMissing( i ) )
            Add( MissingValue );
          else
            Add( data[i] );
          }
        }
      catch( FormatException e )
        {
        // Elements already added before the failing one are discarded with the half-built column.
        throw new InvalidArgumentException(
          "Could not convert data in column constructor.", e );
        }
      }

    // Clone only.
    protected DFIntColumn()
      {
      }
      
    #endregion // Constructors

    #region Properties

    // See base.
    public override Type ColumnType
      {
      get
        {
        return typeof( Int32 );
        }
      }


    /// <summary>
    /// The format string for element values. Defaults to
    /// <see cref="StatsSettings.IntegerFormat"/>.
    /// </summary>
    public new string IntegerFormat
      {
      get
        {
        return (string)properties_.GetOrDefault( "IntegerFormat",
          StatsSettings.IntegerFormat );
        }

      set
        {
        // Assigning null restores the global default instead of storing null, so the getter always
        // returns a usable format.
        if( value == null )
          properties_["IntegerFormat"] = StatsSettings.IntegerFormat;
        else
          properties_["IntegerFormat"] = value;
        }
      }
      

    /// <summary>
    /// The value used to represent missing data. Defaults to
    /// <see cref="StatsSettings.IntegerMissingValue"/>
    /// </summary>
    public int MissingValue
      {
      get
        {
        // The stored value is cast back to Int32, so missingValue_ is expected to hold an int;
        // only this setter writes it here.
        return (Int32)missingValue_;
        }

      set
        {
        missingValue_ = value;
        }
      }
    

    /// <summary>
    /// Gets or sets the value at the specified position.
    /// </summary>
    public new int this[ int position ]
      {
      get
        {
        // The base indexer stores elements as objects; this cast fails if an element of another
        // type was stored.
        return (Int32)base[position];
        }
      set
        {
        base[position] = value;
        }
      }

    #endregion // Properties

    #region  Methods for applying functions to each element.
    /// <summary>
    /// Applies the given <see cref="Func{TResult}"/> to each element
    /// and returns the results in a new column.
    /// </summary>
    /// <param name="name">The name of the new column.</param>
    /// <param name="function">
    /// The <see cref="Func{TResult}"/> that operates on the column. It should accept
    /// Int32 values and return Int32 values.
    /// </param>
    /// <remarks>
    /// Takes a method that is applied to each element of the column and returns a new
    /// column with the results of those method calls. Enables creation of additional columns
    /// using existing column transformations.
    /// 
    /// <code>
    /// DFIntColumn doubledSales = sales.Apply( "Doubled Sales", x => 2 * x );
    /// </code> 
    /// </remarks>
    public DFIntColumn Apply( string name, Func<int, int> function )
      {
      // The new column starts as a copy of this column's values so it has the same Count and its
      // indexer can be assigned; it gets the default format and missing value, not this column's.
      // Missing entries are passed to the function like any other value.
      DFIntColumn column = new DFIntColumn( name, this.ToIntArray() );
      for( int i = 0; i < Count; i++ )
        column[i] = function( this[i] );

      return column;
      }


    /// <summary>
    /// Applies the given <see cref="Func{TResult}"/> and the given integer
    /// to each element in this column and returns the results in a new column.
    /// </summary>
    /// <param name="name">The name of the new column.</param>
    /// <param name="function">
    /// The <see cref="Func{TResult}"/> that operates on the column. It should
    /// accept two Int32 values and return an Int32 value.
    /// </param>
    /// <param name="x">The integer operand.</param>
    public DFIntColumn Apply( string name, Func<int, int, int> function, int x )
      {
      // Same pattern as the unary Apply: copy for size, then overwrite every element with
      // function(element, x).
      DFIntColumn column = new DFIntColumn( name, this.ToIntArray() );
      for( int i = 0; i < Count; i++ )
        column[i] = function( this[i], x );

      return column;
      }


    /// <summary>
    /// Applies the given <see cref="Func{TResult}"/> and the given column to
    /// each element in this column and returns the results in a new column.
    /// </summary>
    /// <param name="name">The name of the new column.</param>
    /// <param name="function">
    /// The <see cref="Func{TResult}"/> that operates on the column. It should
    /// accept two Int32 values and return an Int32 value.
    /// </param>
    /// <param name="column">The column operand.</param>
    /// <exception cref="MismatchedSizeException">
    /// Thrown when the size of <paramref name="column"/> size does not match
    /// <see cref="DFColumn.Count"/>.
    /// </exception>
    public DFIntColumn Apply( string name, Func<int, int, int> function, DFIntColumn column )
      {
      // Both columns must have the same Count, for example 5 and 5; 5 and 4 throws before any
      // result column is built.
      if( Count != column.Count )
        throw new MismatchedSizeException( "Apply binary function",
          Count, column.Count );

      // The result is sized from this column and is never written to the operand column.
      DFIntColumn newColumn = new DFIntColumn( name, this.ToIntArray() );

      for( int i = 0; i < Count; i++ )
        newColumn[i] = function( this[i], column[i] );

      return newColumn;
      }

#endregion Methods for applying functions to each element.

    #region IDFColumn implementation

    /// <summary>
    /// Returns the elements of this column
    /// that satisify the <paramref name="function"/>
    /// in a new column.
    /// </summary>
    /// <param name="name">The name for the new column.</param>
    /// <param name="function">
    /// The <see cref="Func{TResult}"/> for selection criteria. Returns <see langword="true"/> 
    /// if the element is to be included in the resulting column and
    /// <see langword="false"/> if it should be exclude.
    /// </param>
    /// <returns>A new column with only the selected elements.</returns>
    /// <remarks>
    /// <para>
    /// Use this method when your selection criteria can
    /// be expressed with an anonymous function. For example, to create a column
    /// containing only prices less than 200 from a column of prices:
    /// <code>
    /// int[] data = { 179, 88, 169, 254, 287 };
    /// priceColumn = new DFIntColumn( "Prices", data );
    /// 
    /// DFIntColumn lowerPrices = priceColumn.Apply( 
    ///   "Lower Prices", x => x &lt; 200 );
    ///
    /// Console.WriteLine( lowerPrices );
    /// </code>
    /// <c>lowerPrices</c> then contains the elements:
    /// <code>
    /// 179, 88, 169
    /// </code>
    /// </para>
    /// <para>
    /// This method loses the element positions in the resulting
    /// column. If you require that the element position be maintained, then
    /// you should use the <see cref="M:CenterSpace.NMath.Stats.DFIntColumn.Apply(String,Func{int, int})"/>. For example,
    /// to select elements with prices less than 200 from
    /// a column of prices and 
    /// have the missing data represented accordingly, you should use the method
    /// <see cref="M:CenterSpace.NMath.Stats.DFIntColumn.Apply(String,Func{int, int})"/> as follows:
    /// <code>
    /// int[] data = { 179, 88, 169, 254, 287 };
    /// priceColumn = new DFIntColumn( "Prices", data );
    /// 
    /// DFIntColumn lowerPrices = priceColumn.Apply(
    ///   "Lower Prices", x => ( x &lt; 200 ) ? x : StatsSettings.IntegerMissingValue );
    ///
    /// Console.WriteLine( lowerPrices );
    /// </code>
    /// <c>lowerPrices</c> then contains the elements:
    /// <code>
    /// 179, 88, 169, -2147483648, -2147483648
    /// </code>
    /// You will then be able to use methods that don't take into account the
    /// missing data. For example, to sum the elements of a column without
    /// getting <see cref="double.NaN"/> because of missing
    /// data, you should clean the column first to effectively remove the missing elements:
    /// <code>
    /// lowerPrices.Clean();
    /// Console.WriteLine( lowerPrices.Sum() )
    /// </code>
    /// Cleaning the column compacts the column without the missing elements. This
    /// changes the column size. Trying to manipulate two 
    /// different columns independently results in an <see cref="ArgumentOutOfRangeException"/>.
    /// To avoid this, you should use the
    /// method <see cref="Stats.DFTable.Apply(String,Func{DFTable, bool})"/> to clean all the columns of the table together.
    /// </para>
    /// </remarks>
    public new DFIntColumn Apply( string name, Func<int, bool> function )
      {
      // Copying first passes elements through the IDFColumn constructor, which maps missing
      // entries to the copy's MissingValue before the filter is run on the copy.
      DFIntColumn column = new DFIntColumn( name, this );
      // Only passing elements are kept, in their original order; for {179, 88, 169, 254, 287} with
      // x < 200 the result is {179, 88, 169}. An empty column or no match gives a column with
      // Count 0.
      return (DFIntColumn)column.SubColumn( new Subset(
        StatsFunctions.If( column, function ) ) );
      }
      
    
    //-------------------------------------------------------------------------
    // NumericColum Apply methods
    //-------------------------------------------------------------------------
    
    // DFIntColumn Apply methods that apply a NumericColumn (i.e., DFDouble) transformation
    
    // See comment above in this file.
    public new DFNumericColumn Apply( string name, Func<double, double> function )
      {
      // Each element is converted into a new numeric column and the double function runs there;
      // this column is left unchanged.
      DFNumericColumn column = new DFNumericColumn( name, this );
      return column.Transform( function );
      }


    // See comment above in this file.
    public new DFNumericColumn Apply( string name, Func<double,double,double> function, double d )
      {
      DFNumericColumn column = new DFNumericColumn( name, this );
      return column.Transform( function, d );
      }


    // See comment above in this file.
    public new DFNumericColumn Apply( string name, Func<double, int, double> function, int x )
      {
      DFNumericColumn column = new DFNumericColumn( name, this );
      return column.Transform( function, x );
      }


    // See comment above in this file.
    public new DFNumericColumn Apply( string name, Func<double, double, double> function, DoubleVector v )
      {
      DFNumericColumn column = new DFNumericColumn( name, this );
      return column.Transform( function, v );
      }


    // See comment above in this file.
    public new DFNumericColumn Apply( string name, Func<double, double, double> function, DFNumericColumn column )
      {
      DFNumericColumn newColumn = new DFNumericColumn( name, this );
      return newColumn.Transform( function, column );
      }


    // See comment above in this file.
    public new DFNumericColumn Apply( string name, Func<double, bool> function )
      {
      DFNumericColumn column = new DFNumericColumn( name, this );
      // Filters the numeric copy, so the test sees double values and the result is a numeric
      // column, not an integer one.
      return (DFNumericColumn)column.SubColumn( new Subset(
        StatsFunctions.If( column, function ) ) );
      }

    #endregion // IDFColumn implementation
    
    #region ICloneable Members
    // See base.
    public override object Clone()
      {
      // The parameterless constructor sets no format or missing value; SetClone is relied on to
      // copy the state from this column.
      DFIntColumn clone = new DFIntColumn();
      SetClone( this, clone );
      return clone;
      }

    #endregion // ICloneable Members
    
#region Static methods

    // See base.
    public override object Convert( object obj )
      {
      // Values are converted with System.Convert, so a value that is out of Int32 range or not
      // numeric throws rather than being truncated.
      return System.Convert.ToInt32( obj );
      }

#endregion // Static methods

#region Instance methods


    /// <summary>
    /// Converts the element at the given index to a <c>String</c> using the
    /// given format.
    /// </summary>
    /// <param name="index">Index of element.</param>
    /// <param name="format">Format string.</param>
    /// <returns>
    /// String representation of the element at <paramref name="index"/>.
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown if <paramref name="index"/> is out of range.
    /// </exception>
    /// <remarks>
    /// If the element is missing data, this method returns 
    /// <see cref="StatsSettings.StringMissingValue"/>. This
    /// method overrides <see cref="DFColumn.ToString(Int32, String)"/> to
    /// incorporate the <see cref="DFIntColumn.MissingValue"/> functionality.
    /// </remarks>
    public override string ToString( int index, string format )
      {
      // Missing elements print as the shared string missing value regardless of format, so the
      // sentinel number itself never shows.
      if( IsMissing( index ) )
        return StatsSettings.StringMissingValue;
      else
        return this[index].ToString( format );
      }


    /// <summary>
    /// Converts the element at the given index to a string using <see cref="IntegerFormat"/>.
    /// </summary>
    /// <param name="index">Index of element.</param>
    /// <returns>
    /// String representation of the element at <paramref name="index"/>.
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown if <paramref name="index"/> is out of range.
    /// </exception>
    public override string ToString( int index )
      {
      return ToString( index, IntegerFormat );
      }


    /// <summary>
    /// Converts column to a c# string array.
    /// </summary>
    /// <param name="format">
    /// String format.
    /// </param>
    /// <returns>Array of strings.</returns>
    public override string[] ToStringArray( string format )
      {
      string[] a = new string[Count];
      for( int i = 0; i < Count ; i++ )
        a[i] = ToString( i, format );
      return a;
      }


    // See base.
    public override string[] ToStringArray()
      {
      return ToStringArray( IntegerFormat );
      }


    /// <summary>
    /// Sets each element in column to the value returned by
    /// the given <see cref="Func{TResult}"/>. 
    /// </summary>
    /// <param name="function">
    /// The <see cref="Func{TResult}"/> that produces the new element values.
    /// It takes no arguments and returns an int.
    /// </param>
    /// <returns>
    /// Resulting column.
    /// </returns>
    /// <remarks>
    /// For example,
    /// <code>
    /// int[] x = new int[] {1, 2, 3};
    /// DFIntColumn column = new DFIntColumn( "X", x );
    /// column.Transform( () => 7 );
    /// </code>
    /// produces a column of elements <c>{ 7, 7, 7 }</c>.
    /// </remarks>
    public DFIntColumn Transform( Func<int> function )
      {
      // The function is called once per element in index order, so a stateful function can give
      // different values per position.
      for( int i = 0; i < Count; i++ )
        this[i] = function();

      // Transform changes this column in place and returns the same instance, not a copy, so calls
      // can be chained.
      return this;
      }

    /// <summary>
    /// Transforms each element in column to a value which is 
    /// derived by applying taking the element as the argument to
    /// the given <see cref="Func{TResult}"/>. 
    /// </summary>
    /// <param name="function">
    /// The <see cref="Func{TResult}"/> that operates on the column to produce the transformed
    /// column. It should accept an int and return an int.
    /// </param>
    /// <returns>
    /// Resulting column.
    /// </returns>
    /// <remarks>
    /// Use anonymous function to transform each element to some specified function
    /// of the element value. For example,
    /// <code>
    /// int[] x = new int[] {1, 2, 3};
    /// DFIntColumn column = new DFIntColumn( "X", x );
    /// column.Transform( r => 2*r + 10 );
    /// </code>
    /// produces a column of elements <c>{ 12, 14, 16 }</c>.
    /// </remarks>
    public DFIntColumn Transform( Func<int, int> function )
      {
      for( int i = 0; i < Count; i++ )
        {
        // The current value is read before it is overwritten; missing entries are passed through
        // the function too, so a result may stop equalling MissingValue.
        int t = this[i];
        this[i] = function( t );
        }
      return this;
      }


    /// <summary>
    /// Transforms each element of this column by applying the given 
    /// <see cref="Func{TResult}"/> and the given integer
    /// to each element in this column.
    /// </summary>
    /// <param name="function">
    /// The <see cref="Func{TResult}"/> that operates on the column. It should
    /// accept two int values and return an int value.
    /// </param>
    /// <param name="x">The int operand.</param>
    public DFIntColumn Transform( Func<int, int, int> function, int x )
      {
      for( int i = 0; i < Count; i++ )
        {
        int t = this[i];
        this[i] = function( t, x );
        }
      return this;
      }


    /// <summary>
    /// Transforms each element of this column by applying the given 
    /// <see cref="Func{TResult}"/> and the given column
    /// to each element of <paramref name="column"/>.
    /// </summary>
    /// <param name="function">
    /// The <see cref="Func{TResult}"/> that operates on the column. It should
    /// accept two int values and return an int value.
    /// </param>
    /// <param name="column">The column operand.</param>
    public DFIntColumn Transform( Func<int, int, int> function, DFIntColumn column )
      {
      // The size check comes before any write, so a mismatch leaves this column untouched.
      if( Count != column.Count )
        throw new MismatchedSizeException( "Apply binary function",
          Count, column.Count );

      for( int i = 0; i < Count; i++ )
        {
        int t = this[i];
        // Elements are updated in place one at a time; if the function throws partway, earlier
        // elements are already changed.
        this[i] = function( t, column[i] );
        }

      return this;
      }


    /// <summary>
    /// Clean this column of missing data.
    /// </summary>
    /// <remarks>
    /// Removes missing values in column.
    /// </remarks>
    public new DFIntColumn Clean()
      {
      // Cleaning removes missing elements and reduces Count, so other columns of the same table no
      // longer line up by index.
      return (DFIntColumn)base.Clean();
      }

#endregion // Instance methods

#region IDFColumn Members
    // See base.
    public override IDFColumn SubColumn( Subset subset )
      {
      DFIntColumn clone = new DFIntColumn();
      // The subset picks which elements the new column gets; format and missing value are set by
      // SetClone as in Clone.
      SetClone( this, clone, subset );
      return clone;
      }


    /// <summary>
    /// Determines whether or not the <paramref name="i"/>-th 
    /// element is interpreted as missing.
    /// </summary>
    public override bool IsMissing( int i )
      {
      // Missing means equal to MissingValue, so a real element that happens to equal it is also
      // treated as missing; changing MissingValue changes which stored elements count as missing
      // without touching the data.
      return this[i] == MissingValue;
      }

#endregion // IDFColumn Members
    }
}
