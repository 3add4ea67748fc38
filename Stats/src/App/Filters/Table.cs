using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using CenterSpace.NMath.Core;

namespace App.Filters
{
  /// <summary>
  /// A table of values stored as a list of rows.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The underlying data structure of this class is a list of rows.
  /// This class provides an indexer that uses the row-major convention.
  /// </para>
  /// </remarks>
  internal class Table : ICloneable 
  {
    #region Constructors

    internal Table()
    {
    }

    internal Table( string[] wordList, string separator )
    {
      ParseTable( wordList, separator );
    }

    internal Table( string input, string separator )
    {
      string[] lines = StringUtils.Tokenize( input, Environment.NewLine );
      ParseTable( lines, separator );
    }

    /// <summary>
    /// Every row is a separate copy of the same list of numCols references to initialValue, so
    /// setting one cell never changes another row. A reference-type initialValue is still shared by
    /// every cell.
    /// </summary>
    internal Table(
      int numRows,
      int numCols,
      object initialValue )
    {
      // Each row gets its own copy of this template, so rows stay independent.
      ArrayList a = ArrayList.Repeat( initialValue, numCols );
      for ( int i = 0; i < numRows; i++ )
      {
        int j = mElements.Add( new ArrayList( a ) );
      }
    }

    internal Table( int numRows, int numCols ) : this( numRows, numCols, null ) {}

    /// <summary>
    /// Blank lines, which tokenize to no words, are skipped, but they still advance lineCount, so
    /// the line reported in the error matches the input.
    /// </summary>
    void ParseTable( IEnumerable input, string separator )
    {
      int lineCount = 1;
      try
      {
        foreach( string line in input )
        {
          string[] wordList = StringUtils.Tokenize( line, separator );
          if ( wordList.Length > 0 )
          {
            Add( StepKind.Level1, new ArrayList( wordList ) );
          }
          lineCount++;
        }
      }
      catch ( Exception )
      {
        // Any exception raised while adding rows, including the size mismatch from TestSizeError,
        // is reported as this single format error for the line being parsed.
        throw new NMathFormatException( 
            "Not a valid table. Not all rows have the same number of words."
              + "(at line " + lineCount + ")."
        );
      }
    }
    #endregion

    #region Read/write values

    /// <summary>
    /// Gets or sets the element at a specified row and column.
    /// </summary>
    /// <param name="i">The zero-based row index.</param>
    /// <param name="j">The zero-based column index.</param>
    /// <returns>The value at the specified row and column.</returns>
    /// <remarks>
    /// This indexer uses Zero-based index 
    /// </remarks>
    /// <exception cref="System.ArgumentOutOfRangeException">if:
    ///   <list type="bullet">
    ///   <item><paramref name="i"/> is less than zero</item>
    ///   <item><paramref name="i"/> is greater than or equal to <see cref="RowCount"/></item>
    ///   <item><paramref name="j"/> is less than zero</item>
    ///   <item><paramref name="j"/> is greater than or equal to <see cref="ColumnCount"/></item>
    ///   </list>
    /// </exception>

    internal object this[ int i, int j ]
    {
      get
      {
        return ( (ArrayList)mElements[ i ] )[ j ];
      }
      
      set
      {
        ( (ArrayList)mElements[ i ] )[ j ] = value;
      }
    }


    internal void Fill( object value )
    {
      for ( int i = 0; i < RowCount; i++ )
      {
        for ( int j = 0; j < ColumnCount; j++ )
        {
          this[ i, j ] = value;
        }
      }
    }
    #endregion // Read/write values

    #region Public Methods

    /// <summary>
    /// Gets the number of rows in this <see cref="Table"/>.
    /// </summary>
    /// <value>The number of rows.</value>
    internal int RowCount
    {
      get
      {
        return mElements.Count;
      }
    }
    /// <summary>
    /// Gets the number of columns in this <see cref="Table"/>.
    /// </summary>
    /// <value>The number of columns.</value>
    internal int ColumnCount
    {
      get
      {
        // With no rows, the column count is zero. Otherwise it is the length of row 0, and every
        // add or insert keeps all rows that long.
        if ( mElements.Count == 0 )
        {
          return 0;
        }
        else
        {
          return ( GetRow(0) ).Count;
        } 
      }
    }
    /// <summary>
    /// Gets a value indicating whether this <see cref="Table"/> 
    /// is square.
    /// </summary>
    internal bool IsSquare
    {
      get
      {
        return ( RowCount == ColumnCount );
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Table"/> 
    /// is symmetric.
    /// </summary>                   
    internal bool IsSymmetric
    {
      // Only the upper triangle, including the diagonal, is compared with its mirror, because
      // checking both halves would repeat every pair. A null cell throws at Equals.
      get
      {
       if (!IsSquare) return false;

       for (int i=0; i<RowCount; i++)
          for (int j=i; j<ColumnCount; j++)
          {
             if ( !( this[ i, j ].Equals( this[ j, i ] ) ) )
             {
                return false;
             }
          }

       return true;
      }

    }
                               
    /// <summary>
    /// Return the indicated row as a collection
    /// </summary>
    /// <param name="i">an index into the collection</param>
    /// <returns>a collection of values</returns>
    internal ICollection GetRow( int i )
    {
       // The row list itself is returned, not a copy, so changes made through it change the table.
       return (ArrayList)mElements[ i ];
    }

    /// <summary>
    /// Returns the indicated row as a string array.
    /// </summary>
    /// <param name="i">index of row.</param>
    /// <returns>An array of strings</returns>
    internal string[] GetRowStrings( int i )
    {
      return StringUtils.ToStringArray(
        (System.Collections.ICollection)
          (ArrayList)mElements[ i ] );
    }

    /// <summary>
    /// Return the indicated column
    /// </summary>
    /// <param name="j">an index into the column</param>
    /// <returns>a collection of values</returns>
    internal ICollection GetColumn( int j )
    {
      // The column is copied into a new array, so changes to the result do not affect the table.
      object[] words = new Object[ RowCount ];
      int wordCount = 0;
      foreach ( ArrayList list in mElements )
      {
        words[ wordCount++ ] = list[ j ];
      }

      return words;
    }
    /// <summary>
    /// Returns the indicated column as a string array.
    /// </summary>
    /// <param name="j">index of column.</param>
    /// <returns>An array of strings.</returns>
    internal string[] GetColumnStrings( int j )
    {
      return StringUtils.ToStringArray( GetColumn( j ) );
    }

    /// <summary>
    /// Check the list size.  If the list is empty, then
    /// initialize mElements.
    /// </summary>
    /// <param name="newSize">number of rows to create</param>
    void CheckSize( int newSize )
    {
      // initialize elements if necessary
      if ( RowCount == 0 || ColumnCount == 0 )
      {
        mElements.Clear();
        for ( int i = 0; i < newSize; i++ )
        {
          mElements.Add( new ArrayList() );
        }
      }
    }
    void TestSizeError(
      StepKind direction,
      ICollection col)
    {
      // A table with no rows or no columns accepts a collection of any length, because that first
      // row or column sets the shape.
      if ( RowCount == 0 || ColumnCount == 0 )
      {
        return;
      }

      bool error = false;
      bool isRow = true;
      int size = 0;
      int index = 0;
      switch ( direction )
      {
        case StepKind.Level0:
        case StepKind.Level1:
        case StepKind.Level4:
          size = ColumnCount;
          index = RowCount + 1;
          error = ( col.Count != size );
          break;

        // Level2, Level3 and Level5 add or insert a column, so the collection must hold RowCount
        // values, one per row.
        case StepKind.Level2:
        case StepKind.Level3:
        case StepKind.Level5:
          size = RowCount;
          index = ColumnCount + 1;
          isRow = false;
          error = ( col.Count != size );
          break;

        default:
          throw new InvalidArgumentException( 
              "Invalid direction." );
      }

      if ( error )
      {
        string msg = "Invalid table: size does not match! Expect " + size
          + " words at " 
          + ( isRow ? "row " : "column " ) + index + ".";
        throw new NMathException( msg );
      }
    }
    /// <summary>
    /// Adds the indicated row or column at the start or end of the table.
    /// </summary>
    /// <param name="direction">specifies row or column operation</param>
    /// <param name="col">a collection of values.</param>
    internal void Add(
      StepKind direction,
      ICollection col )
    {
      TestSizeError( direction, col );

      switch ( direction )
      {
        case StepKind.Level1:
          int idx = mElements.Add( new ArrayList( col ) );
          break;

        case StepKind.Level0:
          mElements.Insert( 0, new ArrayList( col ) );
          break;

        case StepKind.Level2:
          CheckSize( col.Count );
          // The enumerator is advanced once per row, and the collection length was checked against
          // RowCount, so each row takes the value at its own position.
          IEnumerator colenum = col.GetEnumerator();
          foreach ( ArrayList list in mElements )
          {
            bool success = colenum.MoveNext();
            list.Insert( 0, colenum.Current );
          }
          break;

        case StepKind.Level3:
          CheckSize( col.Count );
          IEnumerator enum2 = col.GetEnumerator();
          foreach ( ArrayList list in mElements )
          {
            bool success = enum2.MoveNext();
            int idx2 = list.Add( enum2.Current );
          }
          break;
        default:
          throw new InvalidArgumentException( 
              "Invalid direction." );
      }

    }

    /// <summary>
    /// Removes the row or column at the start or end of the table.
    /// </summary>
    /// <param name="direction">specifies row or column operation</param>
    /// <returns>the removed values, or null if the table is empty.</returns>
    internal ICollection Remove(
      StepKind direction )
    {
      ICollection removedList = null;
      // Returns null on an empty table. After removing the last column, the rows stay in place as
      // empty lists, so ColumnCount becomes zero while RowCount does not.
      if ( RowCount == 0 )
      {
        return null;
      }

      switch ( direction )
      {
        case StepKind.Level1:
          // The row is taken before removal. Once it is removed, it is no longer part of the table
          // and can be returned to the caller.
          removedList = GetRow( RowCount - 1 );
          mElements.RemoveAt( RowCount - 1 );
          break;

        case StepKind.Level0:
          removedList = GetRow( 0 );
          mElements.RemoveAt( 0 );
          break;

        case StepKind.Level2:
          removedList = GetColumn( 0 );
          foreach ( ArrayList list in mElements )
          {
            list.RemoveAt( 0 );
          }
          break;

        case StepKind.Level3:
          removedList = GetColumn( ColumnCount - 1 );
          foreach ( ArrayList list in mElements )
          {
            list.RemoveAt( list.Count - 1 );
          }
          break;
        default:
          throw new InvalidArgumentException( 
              "Invalid direction." );
      }
      return removedList;
    }

    /// <summary>
    /// Inserts the indicated row or column at
    /// the specified index.
    /// </summary>
    /// <param name="direction">specifies row or column operation</param>
    /// <param name="index">position of the new row or column</param>
    /// <param name="col">a collection of values.</param>
    internal void InsertAt(
      StepKind direction,
      int index,
      ICollection col )
    {
      TestSizeError( direction, col );

      switch ( direction )
      {
        case StepKind.Level4:
          mElements.Insert( index, new ArrayList( col ) );
          break;

        case StepKind.Level5:
          CheckSize( col.Count  );
          IEnumerator colenum = col.GetEnumerator();
          foreach ( ArrayList list in mElements )
          {
            bool success = colenum.MoveNext();
            list.Insert( index, colenum.Current );
          }
          break;

        default:
          throw new InvalidArgumentException( 
              "Invalid direction." );
      }
    }


    /// <summary>
    /// Removes the row or column at the specified index.
    /// </summary>
    /// <param name="direction">specifies row or column operation</param>
    /// <param name="index">position of the row or column to remove</param>
    /// <returns>the removed values, or null if the table is empty.</returns>
    internal ICollection RemoveAt2(
      StepKind direction,
      int index)
    {
      ICollection removedList = null;
      // Returns null when there are no rows. An index outside the valid range throws from the
      // underlying list.
      if ( RowCount == 0 )
      {
        return null;
      }

      switch ( direction )
      {
        case StepKind.Level4:
          removedList = GetRow(index);
          mElements.RemoveAt( index );
          break;
        case StepKind.Level5:
          removedList = GetColumn( index );
          foreach ( ArrayList list in mElements )
          {
            list.RemoveAt( index );
          }
          break;

        default:
          throw new InvalidArgumentException( 
              "Invalid direction." );
      }
      return removedList;
    }

    /// <summary>
    /// Changes any value of oldValue to newValue.
    /// </summary>
    /// <param name="oldValue">old value</param>
    /// <param name="newValue">new value</param>
    internal void Replace( object oldValue, object newValue )
    {
      for ( int i = 0; i < mElements.Count; i++ )
      {
        ArrayList list = (ArrayList)mElements[ i ];
        for ( int j = 0; j < list.Count; j++ )
        {
          // Cells are compared with oldValue by calling Equals on the cell, so a null cell throws.
          // Replacing a null oldValue is therefore not supported.
          if ( list[ j ].Equals( oldValue ) )
          {
            list[ j ] = newValue;
          }
        }
      }
    }

    /// <summary>
    /// Returns a transpose of this table.
    /// </summary>                            
    internal Table Transpose()
    {
      // Column i becomes row i of the new table. Transposing a 2x3 table gives a 3x2 table. Cell
      // values are shared with the original table, not copied.
      Table newTable = new Table();
      for ( int i = 0; i < ColumnCount; i++ )
      {
        newTable.Add( StepKind.Level1, GetColumn( i ) );
      }
      return newTable;
    }

    /// <summary>
    /// Reads strings into a table from
    /// a stream reader (i.e a file). Reading stops at the
    /// first empty line.
    /// </summary>
    /// <param name="reader">An stream reader</param>
    /// <param name="separator">Separator string</param>
    internal static Table Read( StreamReader reader, string separator )
    {
      Table newTable = new Table();
      string line;
      while ( ( line = reader.ReadLine() ) != null )
      {
        // An empty line ends the read, so anything after it is ignored. A line of only separators
        // is skipped instead, and reading continues.
        if ( line.Length == 0 ) break;

        string[] wordList = StringUtils.Tokenize( line, separator );

        if ( wordList.Length > 0 )
        {
          newTable.Add( StepKind.Level1, wordList );
        }
      }
      return newTable;
    }

    /// <summary>
    /// Reads strings into a table from
    /// a file. Reading stops at the first empty line.
    /// </summary>
    /// <param name="filename">Path to the text file to load from</param>
    /// <param name="separator">Separator string</param>
    internal static Table Read( string filename, string separator )
    {
      // The reader decodes the file as ASCII, so non-ASCII characters will not come through
      // intact.
      Stream fstream =
        new BufferedStream( new FileStream( filename, FileMode.Open, FileAccess.Read ) );
      StreamReader reader =
        new StreamReader( fstream, Encoding.ASCII );
      Table newTable = Read( reader, separator );
      reader.Close();
      fstream.Close();
      return newTable;
    }

    /// <summary>
    /// Read strings into a table from
    /// a file. Reading stops at the first empty line.
    /// </summary>
    /// <param name="filename">Path to the text file to load from</param>
    /// <param name="separator">Separator character</param>
    internal static Table Read( string filename, char separator )
    {
      Stream fstream =
        new BufferedStream( 
        new FileStream( filename, FileMode.Open, FileAccess.Read ) );
      StreamReader reader =
        new StreamReader( fstream, Encoding.ASCII );

      Table newTable = new Table();
      string line;
      while ( ( line = reader.ReadLine() ) != null )
      {
        if ( line.Length == 0 ) break;

        // The char separator is turned into a one-character string so it can use the same
        // tokenizer as the string overload.
        char[] seps = { separator };
        string stringSep = new string( seps );
        string[] wordList = StringUtils.Tokenize( line,  
          stringSep );

        if ( wordList.Length > 0 )
        {
          newTable.Add( StepKind.Level1, wordList );
        }
      }
      reader.Close();
      fstream.Close();
      return newTable;
    }

    /// <summary>
    /// Write the table to the named file with the specified
    /// text separator between elements.
    /// </summary>
    /// <param name="filename">path to text file to be writtento</param>
    /// <param name="separator">separator string</param>
    internal void Write( string filename, string separator )
    {
      // FileMode.Create overwrites an existing file. Each row is written on its own line.
      Stream stream = new 
        BufferedStream ( new FileStream ( filename, 
        FileMode.Create ) );
      StreamWriter writer = new StreamWriter ( stream );
      this.Write ( writer, separator );

      writer.Close();
      stream.Close();
    }


    /// <summary>
    /// Write the elements to a stream writer with 
    /// the specified text separator between elements.
    /// </summary>
    /// <param name="stream">stream to be written to.</param>
    /// <param name="separator">separator string</param>
    internal void Write( StreamWriter stream,
    string separator )
    {
      foreach ( ArrayList list in mElements )
      {
        stream.WriteLine( CollectionHelpers.Join( list,
            separator ) );
      }
    }

    /// <summary>
    /// Each cell must already be a boxed int. Unboxing any other type, including a string read from
    /// a file, throws InvalidCastException.
    /// </summary>
    internal int[][] ToIntArray()
    {
      int[][] intElements = new int[RowCount][];

      for ( int i = 0; i < RowCount; i++ )
      {
        intElements[ i ] = new int[ ColumnCount ];

        for ( int j = 0; j < ColumnCount; j++ )
        {
          intElements[ i][ j ] = (int)this[ i, j ];
        }
      }

      return intElements;
    }
                               
    /// <summary>
    /// Parses the text form of each cell, so values read from text files can be converted. A value
    /// that is not an integer throws FormatException.
    /// </summary>
    internal int[][] ParseIntArray()
    {
      int[][] intElements = new int[RowCount][];

      for ( int i = 0; i < RowCount; i++ )
      {
        intElements[ i ] = new int[ ColumnCount ];

        for ( int j = 0; j < ColumnCount; j++ )
        {
          intElements[ i][ j ] = int.Parse( this[ i, j ].ToString() );
        }
      }

      return intElements;
    }
                          
    /// <summary>
    /// Each cell must already be a boxed double. For table data held as text, use ParseDoubleArray.
    /// </summary>
    internal double[][] ToDoubleArray()
    {
      double[][] doubleElements = new double[RowCount][];

      for ( int i = 0; i < RowCount; i++ )
      {
        doubleElements[ i ] = new double[ ColumnCount ];

        for ( int j = 0; j < ColumnCount; j++ )
        {
          doubleElements[ i][ j ] = (double)this[ i, j];
        }
      }

      return doubleElements;
    }
                               
    internal double[][] ParseDoubleArray()
    {
      double[][] doubleElements = new double[RowCount][];

      for ( int i = 0; i < RowCount; i++ )
      {
        doubleElements[ i ] = new double[ ColumnCount ];

        for ( int j = 0; j < ColumnCount; j++ )
        {
          // double.Parse uses the current culture, so the decimal separator it expects depends on
          // the machine's settings.
          doubleElements[ i][ j ] = double.Parse( this[ i, j].ToString() );
        }
      }

      return doubleElements;
    }

    /// <summary>
    /// Each cell must already be a boxed bool.
    /// </summary>
    internal bool[][] ToBoolArray()
    {
      bool[][] doubleElements = new bool[RowCount][];

      for ( int i = 0; i < RowCount; i++ )
      {
        doubleElements[ i ] = new bool[ ColumnCount ];

        for ( int j = 0; j < ColumnCount; j++ )
        {
          doubleElements[ i][ j ] = (bool)this[ i, j];
        }
      }

      return doubleElements;
    }
                               
    internal bool[][] ParseBoolArray()
    {
      bool[][] doubleElements = new bool[RowCount][];

      for ( int i = 0; i < RowCount; i++ )
      {
        doubleElements[ i ] = new bool[ ColumnCount ];

        for ( int j = 0; j < ColumnCount; j++ )
        {
          // bool.Parse accepts only "True" or "False", in any letter case and with optional
          // surrounding white space.
          doubleElements[ i][ j ] = bool.Parse( this[ i, j].ToString() );
        }
      }

      return doubleElements;
    }
                               
    /// <summary>
    /// Converts the table into a jagged String array, one array per column.
    /// </summary>          
    /// <param name="nmaTable">Table to be converted</param>
    /// <returns>a String array for each column</returns>
    public static String[ ][ ] ToStringArray( Table nmaTable )
    {
      String[ ][ ] rowNames = new String[ nmaTable.ColumnCount ][ ];

      for ( int i = 0; i < rowNames.Length; i++ )
      {
        rowNames[ i ] = new String[ nmaTable.RowCount ];
        for ( int j = 0; j < nmaTable.mElements.Count; j++ )
        {
          rowNames[ i ][ j ] = nmaTable[ j, i ].ToString();
        }

      }

      return rowNames;
    } 
    #endregion // Public Methods

    #region ToString methods                      
    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="Table"/>.
    /// </summary>
    /// <remarks>
    /// Each row of the table is written on its own line.
    /// Elements in a row are separated by a tab.
    /// </remarks>
    /// <returns>
    /// A <see cref="System.String"/> that represents the current <see cref="Table"/>.
    /// </returns>
    public override string ToString()
    {
      string separator = Environment.NewLine;

      return Format( separator, "\t" );
    }

    /// <summary>
    /// Converts value of this Table to a string with
    /// the indicated text separators between rows and elements.
    /// </summary>
    /// <param name="separator">specifies separation between rows.</param>
    /// <param name="elementSeparator">specifies separation between elements.</param>
    /// <returns>a string representation of a table</returns>
    internal string Format( string separator, string elementSeparator )
    {
      return CollectionHelpers.Join( FormatRows( elementSeparator ), separator );
    }

    internal string[] FormatRows( string sep )
    {
      string[] rowList = new string[ RowCount ];
      for ( int i = 0; i < RowCount; i++ )
      {
        rowList[ i ] = CollectionHelpers.Join(
          GetRow( i ), sep );
      }

      return rowList;
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Each row list is cloned, so rows can be added, removed or reordered independently. The cell
    /// objects themselves are still shared with the original table.
    /// </summary>
    public object Clone()
    {
      Table table = new Table();
      for ( int i = 0; i < RowCount; i++ )
      {
        int j = table.mElements.Add( ( (ArrayList)this.mElements[ i ] ).Clone() );
      }

      return table;
    }

    #endregion

    #region Data members
    /// <summary>
    /// Each element is an ArrayList holding one row. All rows are kept the same length.
    /// </summary>
    ArrayList mElements = new ArrayList();
    #endregion
  } // class Table
}
