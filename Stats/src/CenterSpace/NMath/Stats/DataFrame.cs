using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using App.Filters;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A table of equal-length, typed, named columns (<see cref="IDFColumn"/>) with one key for
  /// each row.
  /// </summary>
  [Serializable]
  public class DataFrame
  {
    /// <summary>The columns, all of length <see cref="Rows"/>.</summary>
    protected List<IDFColumn> columns_ = new List<IDFColumn>();

    /// <summary>The key of each row.</summary>
    protected ArrayList rowKeys_ = new ArrayList();

    /// <summary>The header of the row key column.</summary>
    protected string rowKeyHeader_ = String.Empty;

    /// <summary>The time the data frame was made.</summary>
    protected DateTime creationDate_ = DateTime.Now;

    private string name_ = String.Empty;

    #region Constructors

    /// <summary>
    /// Creates an empty data frame.
    /// </summary>
    public DataFrame()
    {
    }

    /// <summary>
    /// Creates a data frame from a table of strings. A column whose non-missing cells all read as
    /// integers becomes a <see cref="DFIntColumn"/>, else one whose cells all read as numbers a
    /// <see cref="DFNumericColumn"/>, else a <see cref="DFStringColumn"/>; cells that are missing
    /// tokens (<see cref="StatsSettings"/>) become the column's missing value.
    /// </summary>
    /// <param name="table">The cells, row by row.</param>
    /// <param name="withRowNames">Whether the first column holds the row keys.</param>
    /// <param name="withColNames">Whether the first row holds the column names.</param>
    /// <param name="parseNames">Whether row keys that read as numbers are stored as numbers.</param>
    internal DataFrame( Table table, bool withRowNames, bool withColNames, bool parseNames )
    {
      int firstRow = withColNames ? 1 : 0;
      int firstCol = withRowNames ? 1 : 0;
      if( withRowNames && withColNames )
        rowKeyHeader_ = table[0, 0].ToString();

      for( int j = firstCol; j < table.ColumnCount; j++ )
      {
        string name = withColNames ? table[0, j].ToString() : ( j - firstCol ).ToString();
        bool allInt = true, allDouble = true;
        int n;
        double x;
        for( int i = firstRow; i < table.RowCount; i++ )
        {
          string cell = table[i, j].ToString();
          if( StatsSettings.IsMissingToken( cell ) )
            continue;
          allInt &= Int32.TryParse( cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out n );
          allDouble &= Double.TryParse( cell, NumberStyles.Float, CultureInfo.InvariantCulture, out x );
        }

        IDFColumn column;
        if( allInt )
          column = new DFIntColumn( name );
        else if( allDouble )
          column = new DFNumericColumn( name );
        else
          column = new DFStringColumn( name );

        for( int i = firstRow; i < table.RowCount; i++ )
        {
          string cell = table[i, j].ToString();
          if( StatsSettings.IsMissingToken( cell ) )
            column.Add( column.MissingValue );
          else if( allInt )
            column.Add( Int32.Parse( cell, NumberStyles.Integer, CultureInfo.InvariantCulture ) );
          else if( allDouble )
            column.Add( Double.Parse( cell, NumberStyles.Float, CultureInfo.InvariantCulture ) );
          else
            column.Add( cell );
        }
        columns_.Add( column );
      }

      for( int i = firstRow; i < table.RowCount; i++ )
      {
        if( !withRowNames )
        {
          rowKeys_.Add( i - firstRow );
          continue;
        }
        string key = table[i, 0].ToString();
        int n;
        double x;
        if( parseNames && Int32.TryParse( key, NumberStyles.Integer, CultureInfo.InvariantCulture, out n ) )
          rowKeys_.Add( n );
        else if( parseNames && Double.TryParse( key, NumberStyles.Float, CultureInfo.InvariantCulture, out x ) )
          rowKeys_.Add( x );
        else
          rowKeys_.Add( key );
      }
    }

    #endregion

    #region Properties

    /// <summary>Gets or sets the name of the data frame.</summary>
    public string Name
    {
      get { return name_; }
      set { name_ = value; }
    }

    /// <summary>Gets or sets the header of the row key column.</summary>
    public string RowKeyHeader
    {
      get { return rowKeyHeader_; }
      set { rowKeyHeader_ = value; }
    }

    /// <summary>Gets the number of rows.</summary>
    public int Rows
    {
      get { return rowKeys_.Count; }
    }

    /// <summary>Gets the number of columns.</summary>
    public int Cols
    {
      get { return columns_.Count; }
    }

    /// <summary>Gets the column names.</summary>
    public string[] ColumnHeaders
    {
      get
      {
        string[] headers = new string[Cols];
        for( int j = 0; j < Cols; j++ )
          headers[j] = columns_[j].Name;
        return headers;
      }
    }

    /// <summary>Gets the column at the given index.</summary>
    public IDFColumn this[int col]
    {
      get { return columns_[col]; }
    }

    /// <summary>Gets or sets the element at the given row and column.</summary>
    public object this[int row, int col]
    {
      get { return columns_[col][row]; }
      set { columns_[col][row] = value; }
    }

    /// <summary>Gets a new column holding the rows of column col that the subset picks.</summary>
    public IDFColumn this[int col, Subset rows]
    {
      get { return columns_[col].SubColumn( rows ); }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns the index of the column with the given name, or -1.
    /// </summary>
    public int IndexOfColumn( string name )
    {
      for( int j = 0; j < Cols; j++ )
      {
        if( columns_[j].Name == name )
          return j;
      }
      return -1;
    }

    /// <summary>
    /// Returns the index of the row with the given key, or -1.
    /// </summary>
    public int IndexOfKey( object key )
    {
      return rowKeys_.IndexOf( key );
    }

    /// <summary>
    /// Appends a column. The first column added to an empty data frame fixes the number of rows
    /// and the row keys 0, 1, 2 ...
    /// </summary>
    /// <returns>This data frame.</returns>
    /// <exception cref="MismatchedSizeException">
    /// Thrown when the column length differs from the number of rows.
    /// </exception>
    public DataFrame AddColumn( IDFColumn column )
    {
      if( Cols == 0 && Rows == 0 )
      {
        for( int i = 0; i < column.Count; i++ )
          rowKeys_.Add( i );
      }
      else if( column.Count != Rows )
      {
        throw new MismatchedSizeException( "Add column", Rows, column.Count );
      }
      columns_.Add( column );
      return this;
    }

    /// <summary>
    /// Appends a row with the given key and one value for each column.
    /// </summary>
    /// <returns>This data frame.</returns>
    /// <exception cref="MismatchedSizeException">
    /// Thrown when the number of values differs from the number of columns.
    /// </exception>
    public DataFrame AddRow( object key, params object[] values )
    {
      if( values.Length != Cols )
        throw new MismatchedSizeException( "Add row", Cols, values.Length );
      for( int j = 0; j < Cols; j++ )
        columns_[j].Add( values[j] );
      rowKeys_.Add( key );
      return this;
    }

    /// <summary>
    /// Returns a new data frame without the rows that hold a missing value.
    /// </summary>
    public DataFrame CleanRows()
    {
      List<int> keep = new List<int>();
      for( int i = 0; i < Rows; i++ )
      {
        bool missing = false;
        for( int j = 0; j < Cols; j++ )
          missing |= columns_[j].IsMissing( i );
        if( !missing )
          keep.Add( i );
      }
      return SubFrame( new Subset( keep.ToArray() ) );
    }

    /// <summary>
    /// Returns a new data frame without the columns that hold a missing value.
    /// </summary>
    public DataFrame CleanCols()
    {
      DataFrame clean = SubFrame( new Subset( Rows ) );
      for( int j = Cols - 1; j >= 0; j-- )
      {
        for( int i = 0; i < Rows; i++ )
        {
          if( columns_[j].IsMissing( i ) )
          {
            clean.columns_.RemoveAt( j );
            break;
          }
        }
      }
      return clean;
    }

    /// <summary>
    /// Sorts the rows by the values of the given columns, the first column first; rows that
    /// compare equal keep their order.
    /// </summary>
    /// <param name="cols">The indices of the columns to sort by.</param>
    /// <param name="orders">The order for each of those columns.</param>
    public void SortRows( int[] cols, SortingType[] orders )
    {
      int[] order = new int[Rows];
      for( int i = 0; i < Rows; i++ )
        order[i] = i;
      Array.Sort( order, ( a, b ) =>
      {
        for( int k = 0; k < cols.Length; k++ )
        {
          int c = Comparer.Default.Compare( columns_[cols[k]][a], columns_[cols[k]][b] );
          if( c != 0 )
            return orders[k] == SortingType.Descending ? -c : c;
        }
        return a.CompareTo( b );
      } );

      Subset subset = new Subset( order );
      for( int j = 0; j < Cols; j++ )
        columns_[j] = columns_[j].SubColumn( subset );
      ArrayList keys = new ArrayList( Rows );
      for( int i = 0; i < Rows; i++ )
        keys.Add( rowKeys_[order[i]] );
      rowKeys_ = keys;
    }

    /// <summary>
    /// Returns the data as a matrix of doubles, one matrix column for each column.
    /// </summary>
    public DoubleMatrix ToDoubleMatrix()
    {
      DoubleMatrix m = new DoubleMatrix( Rows, Cols );
      for( int j = 0; j < Cols; j++ )
      {
        double[] col = columns_[j].ToDoubleArray();
        for( int i = 0; i < Rows; i++ )
          m[i, j] = col[i];
      }
      return m;
    }

    /// <summary>
    /// Returns the given column as a factor.
    /// </summary>
    public Factor GetFactor( int col )
    {
      return columns_[col].GetFactor();
    }

    /// <summary>
    /// Returns the row key header and the column names, then one line for each row with its key
    /// and cells, separated by tabs.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder( rowKeyHeader_ );
      foreach( IDFColumn column in columns_ )
        sb.Append( '\t' ).Append( column.Name );
      for( int i = 0; i < Rows; i++ )
      {
        sb.Append( Environment.NewLine ).Append( rowKeys_[i] );
        foreach( IDFColumn column in columns_ )
          sb.Append( '\t' ).Append( column.ToString( i ) );
      }
      return sb.Append( Environment.NewLine ).ToString();
    }

    private DataFrame SubFrame( Subset rows )
    {
      DataFrame sub = new DataFrame();
      sub.name_ = name_;
      sub.rowKeyHeader_ = rowKeyHeader_;
      for( int j = 0; j < Cols; j++ )
        sub.columns_.Add( columns_[j].SubColumn( rows ) );
      for( int i = 0; i < rows.Length; i++ )
        sub.rowKeys_.Add( rowKeys_[rows[i]] );
      return sub;
    }

    #endregion
  }
}
