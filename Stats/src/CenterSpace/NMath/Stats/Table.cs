/*
 * Stores a grid of objects as a list of rows, each row an ArrayList, and keeps every row the same
 * length by checking sizes before a row or column is added or inserted. The first row added to an
 * empty table sets the column count for all later rows. Tables come from delimited strings, from
 * files or readers line by line, or from a fixed size filled with one value. They can be converted
 * to typed jagged arrays or written back as delimited text.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace CenterSpace.NMath.Stats
{
	internal class Table : ICloneable
	{
    #region Constructors
    internal Table() { }
    internal Table(string[] strs, string delims)
    {
      FromStrings(strs, delims);
    }
    private void FromStrings(IEnumerable sv, string delims)
    {
      int i = 1;
      string errMsg;
      try
      {        
        foreach (string str in sv)
        {
          string[] strs = StringArray.Split(str, delims);
          if (strs.Length != 0)
            Add(DirectionType.Bottom, new ArrayList(strs));
          i++;
        }
      }
      catch (Exception) 
      {
        errMsg = "Not a valid table. Not all rows have the same " +
          "number of words." + "(at line " + i + ").";

        throw new NMathFormatException(errMsg);
      }
    }

    internal Table(string str, string delims)
    {
      // Rows are separated by Environment.NewLine, and each row is then split by delims.
      string rowDelim = Environment.NewLine;
      string[] rowStrs = StringArray.Split(str, rowDelim);

      FromStrings(rowStrs, delims);
    }
    internal Table(int xSize, int ySize, object obj)
    {
      // Each row is a Clone of one repeated list, so setting a cell in one row leaves the other
      // rows unchanged, though every cell starts out referring to the same obj.
      ArrayList aList = ArrayList.Repeat(obj, ySize);
      for (int i = 0; i < xSize; i++)
      {
        rows.Add(aList.Clone());
      }
    }
    internal Table(int xSize, int ySize) : this(xSize, ySize, null) 
    {}
    #endregion

    #region Indexing 
    /// <summary>
    /// Gets and sets an object at a specified location by row and column.
    /// </summary>
    internal object this[int rowIndex, int colIndex]
    {
      get { return ((ArrayList)rows[rowIndex])[colIndex]; }
      set { ((ArrayList)rows[rowIndex])[colIndex] = value; }
    }


    internal void Fill(object val) 
    {
      for (int i = 0; i < this.RowCount; i++)
      {
        for (int j=0; j < this.ColumnCount; j++)
        {
          this[i,j] = val;
        }
      }
    } 

    #endregion

    #region Predicates
    /// <summary>
    /// Returns the number of rows of the table.
    /// </summary>
    internal int RowCount
    {
      get { return rows.Count; }
    }

    /// <summary>
    /// Returns the number of Columns of the table.
    /// </summary>
    internal int ColumnCount
    {
      get 
      { 
        // The column count is the length of row 0, which is right only while all rows have equal
        // length.
        if (rows.Count == 0) return 0;
        return this.Row(0).Count;
      }
    }
    internal bool IsSquare
    {
      get { return this.RowCount == this.ColumnCount; }
    }
    internal bool IsSymmetric
    {
      get 
      {
        // Checks the upper triangle, including the diagonal, against its mirror by calling Equals
        // on the upper cell, so those cells must be non-null.
        if (!this.IsSquare) return false;
        for (int i = 0; i < this.RowCount; i++)
        {
          for (int j = i; j < this.ColumnCount; j++)
          {
            if (!this[i,j].Equals(this[j,i])) return false;
          }
        }
        return true;
      }
    }
    #endregion 
 
    #region Column/Row
    /// <summary>
    /// Returns the specified row.
    /// </summary>
    internal ICollection Row(int rowIndex)
    {
      // Returns the row's own ArrayList, so changes made through it change the table and can break
      // the equal-length rule.
      return (ArrayList)rows[rowIndex];
    }

    internal string[] StringRow(int rowIndex)
    {
      return StringArray.ToArray((ArrayList)rows[rowIndex]);
    }

    /// <summary>
    /// Returns the specified Column.
    /// </summary>
    internal ICollection Column(int colIndex)
    {
      // Copies the column into a new object array, so unlike Row the result does not follow later
      // changes to the table.
      object[] temp = new object[this.RowCount];
      int i = 0;
      foreach (ArrayList aArrayList in rows)
      {
        temp[i++] = aArrayList[colIndex];
      }
      return temp;
    }

    internal string[] StringColumn(int colIndex)
    {
      return StringArray.ToArray(Column(colIndex));
    }
    #endregion

    #region Add/Remove
    /// <summary>
    /// When the table has no rows or no columns, it is reset to count empty rows so a column of
    /// count items can be attached. For example, adding {a,b,c} on the Left of an empty table gives
    /// three one-cell rows.
    /// </summary>
    private void CheckZeroCount(int count)
    {
      if (this.RowCount  == 0 || this.ColumnCount == 0)
      {
        rows.Clear();
        for (int i = 0; i < count; i++)
        {
          rows.Add(new ArrayList());
        }
      }
    }
    private void MatchSize(DirectionType direction, ICollection c)
    {
      if (this.RowCount == 0 || this.ColumnCount == 0) return;

      bool match = false;
      bool isRow = true;
      int realCount = 0;
      int hintLocation = 0;
      switch (direction)
      {
        case DirectionType.Top:
        case DirectionType.Bottom:
        case DirectionType.MiddleRow:
          realCount = this.ColumnCount;
          // hintLocation is the 1-based position the new row or column would take if appended, and
          // it is used only in the message. For example, adding three words to a table of 3 rows
          // and 2 columns reports "Expect 2 words at row 4."
          hintLocation = this.RowCount + 1;
          match = c.Count == realCount;
          break;
        case DirectionType.Left:
        case DirectionType.Right:
        case DirectionType.MiddleColumn:
          realCount = this.RowCount;
          hintLocation = this.ColumnCount + 1;
          isRow = false;
          match = c.Count == realCount;
          break;
        default:
          throw new ArgumentException("Invalid direction.");
      }
      if (!match)
      {
        throw new NMathException("Invalid table: size does not match! Expect " + 
          realCount + " words at " + (isRow?"row ":"column ") + hintLocation + "."); 
      }
    }

    internal void Add(DirectionType direction, ICollection c)
    {
      MatchSize(direction, c);

      // Only the four edges are handled here; MiddleRow and MiddleColumn pass the size check but
      // throw ArgumentException, and belong to InsertAt.
      switch (direction)
	    {
	      case DirectionType.Bottom:
          // The collection is copied into a new ArrayList, so later changes to c do not reach the
          // table.
          rows.Add(new ArrayList(c));
          break;
        case DirectionType.Top:
          rows.Insert(0, new ArrayList(c));
          break;
        case DirectionType.Left:
          CheckZeroCount(c.Count);
          // The enumerator advances once per row, and the size check or CheckZeroCount makes sure
          // c has exactly one item for each row.
          IEnumerator enumerator = c.GetEnumerator();
          foreach (ArrayList aArrayList in rows)
          {
            enumerator.MoveNext();
            aArrayList.Insert(0, enumerator.Current);
          }
          break;
        case DirectionType.Right:
          CheckZeroCount(c.Count);
          enumerator = c.GetEnumerator();
          foreach (ArrayList aArrayList in rows)
          {
            enumerator.MoveNext();
            aArrayList.Add(enumerator.Current);
          }
          break;
        default:
          throw new ArgumentException("Invalid direction.");
	    }
    }

    internal ICollection Remove(DirectionType direction)
    {
      ICollection result = null;
      // An empty table returns null for every direction, valid or not.
      if (this.RowCount == 0) return null;

      switch (direction)
      {
        case DirectionType.Bottom:
          // A removed row is returned as the row's own list, while a removed column is returned as
          // a copied array.
          result = this.Row(this.RowCount-1);
          rows.RemoveAt(this.RowCount-1);
          break;
        case DirectionType.Top:
          result = this.Row(0);
          rows.RemoveAt(0);
          break;
        case DirectionType.Left:
          result = this.Column(0);
          foreach (ArrayList aArrayList in rows)
          {
            aArrayList.RemoveAt(0);
          }
          break;
        case DirectionType.Right:
          result = this.Column(this.ColumnCount-1);
          foreach (ArrayList aArrayList in rows)
          {
            aArrayList.RemoveAt(aArrayList.Count-1);
          }
          break;
        default:
          throw new ArgumentException("Invalid direction.");
      }
      return result;
    }
    internal void InsertAt(DirectionType direction, int index, ICollection c)
    {
      MatchSize(direction, c);

      switch (direction)
      {
        case DirectionType.MiddleRow:
          // index is the row position for MiddleRow and the position within each row for
          // MiddleColumn; ArrayList.Insert accepts an index equal to the count, which appends.
          rows.Insert(index, new ArrayList(c));
          break;
        case DirectionType.MiddleColumn:
          CheckZeroCount(c.Count);
          IEnumerator enumerator = c.GetEnumerator();
          foreach (ArrayList aArrayList in rows)
          {
            enumerator.MoveNext();
            aArrayList.Insert(index, enumerator.Current);
          }
          break;
        default:
          throw new ArgumentException("Invalid direction.");
      }
    }

    internal ICollection RemoveAt(DirectionType direction, int index)
    {
      ICollection result = null;
      if (this.RowCount == 0) return null;

      switch (direction)
      {
        case DirectionType.MiddleRow:
          result = this.Row(index);
          this.rows.RemoveAt(index);
          break;
        case DirectionType.MiddleColumn:
          result = this.Column(index);
          foreach (ArrayList aArrayList in rows)
          {
            aArrayList.RemoveAt(index);
          }
          break;
        default:
          throw new ArgumentException("Invalid direction.");
      }
      return result;
    }
    #endregion

    #region Replace
    internal void Replace(object obj1, object obj2)
    {
      for (int i = 0; i < this.rows.Count; i++)
      {
        ArrayList aArrayList = (ArrayList)this.rows[i];
        for (int j = 0; j < aArrayList.Count; j++)
        {
          // Every matching cell is replaced, and Equals is called on the cell itself, so a null
          // cell throws before obj2 is written.
          if (aArrayList[j].Equals(obj1))
            aArrayList[j] = obj2;
        }
      }
    }
    #endregion

    #region Transpose
    internal Table Transpose()
    {
      Table result = new Table();
      // Each column becomes a row through Add, so the first added row sets the width to this
      // table's row count. Cells are shared, not copied, and an empty table transposes to an empty
      // table.
      for (int i=0; i < this.ColumnCount; i++)
      {
        result.Add(DirectionType.Bottom, this.Column(i));
      }
      return result;
    }
    #endregion 
 
    #region Load/Save
    internal static Table Load(StreamReader sr, string colDelim)
    {
      Table table = new Table();
      string line = null;
      while( (line = sr.ReadLine()) != null)
      {
        string[] strings = StringArray.Split(line, colDelim);
        // Lines that give no words are skipped. A line with the wrong word count throws the
        // NMathException from the size check, not the NMathFormatException that the string
        // constructors raise.
        if (strings.Length != 0)  // in case of empty line
        {
          table.Add(DirectionType.Bottom, strings);
        }
      }
      return table;
    }
    internal static Table Load(string fileName, string colDelim)
    {
      Stream s = new BufferedStream( new FileStream(fileName, 
        FileMode.Open, FileAccess.Read));
      StreamReader sr = new StreamReader(s, Encoding.ASCII);
      Table t = Load(sr, colDelim);
      sr.Close();
      s.Close();
      return t;
    }
    // Splits with String.Split on a single character instead of StringArray.Split.
    // NOTE: doesn't consider " ".
    internal static Table Load(string fileName, char delimChar)
    {
      Stream s = new BufferedStream( new FileStream(fileName, 
        FileMode.Open, FileAccess.Read));
      StreamReader sr = new StreamReader(s, Encoding.ASCII);
      Table t = new Table();
      string line = null;
      char[] delim = { delimChar };
      while((line = sr.ReadLine())!=null)
      {
        string[] strings = line.Split(delim);
        // String.Split on an empty line gives one empty string, so blank lines are detected by the
        // line's length instead. A line of only delimiters still adds a row of empty strings; for
        // example, "," with ',' gives two.
        if (line.Length != 0)  // in case of empty line
        {
          t.Add(DirectionType.Bottom, strings);
        }
      }
      sr.Close();
      s.Close();
      return t;
    }

    internal void Save(string fileName, string colDelim)
    {
      Stream s = new BufferedStream( new FileStream(fileName, 
        FileMode.Create));
      StreamWriter sw = new StreamWriter(s);
      Save(sw, colDelim);
      sw.Close();
      s.Close();
    }

    internal void Save(StreamWriter sw, string colDelim)
    {
      foreach (ArrayList aArrayList in rows)
      {
        sw.WriteLine(Functions.ToString(aArrayList, colDelim));
      }
    }
    #endregion 
    
    #region Conversion 
    internal int[][] ToInt()
    {
      int[][] result = new int[RowCount][];
      for (int i = 0; i < RowCount; i++)
      {
        result[i] = new int[ColumnCount];
        for (int j = 0; j < ColumnCount; j++)
          result[i][j] = (int)this[i,j];
      }
      return result;
    }
    /// <summary>
    /// Parses each cell's ToString with int.Parse, so non-numeric text throws FormatException, and
    /// an empty table gives an empty array.
    /// </summary>
    internal int[][] ParseInt()
    {
      int[][] result = new int[RowCount][];
      for (int i = 0; i < RowCount; i++)
      {
        result[i] = new int[ColumnCount];
        for (int j = 0; j < ColumnCount; j++)
        result[i][j] = int.Parse(this[i,j].ToString());
      }
      return result;
    }
    internal double[][] ToDouble()
    {
      double[][] result = new double[RowCount][];
      for (int i = 0; i < RowCount; i++)
      {
        result[i] = new double[ColumnCount];
        for (int j = 0; j < ColumnCount; j++)
          result[i][j] = (double)this[i,j];
      }
      return result;
    }
    /// <summary>
    /// double.Parse uses the current culture, so the decimal separator in the cells must match that
    /// culture.
    /// </summary>
    internal double[][] ParseDouble()
    {
      double[][] result = new double[RowCount][];
      for (int i = 0; i < RowCount; i++)
      {
        result[i] = new double[ColumnCount];
        for (int j = 0; j < ColumnCount; j++)
          result[i][j] = double.Parse(this[i,j].ToString());
      }
      return result;
    }
    internal bool[][] ToBool()
    {
      bool[][] result = new bool[RowCount][];
      for (int i = 0; i < RowCount; i++)
      {
        result[i] = new bool[ColumnCount];
        for (int j = 0; j < ColumnCount; j++)
          result[i][j] = (bool)this[i,j];
      }
      return result;
    }
    /// <summary>
    /// bool.Parse accepts only true or false in any letter case, with surrounding whitespace; any
    /// other text throws FormatException.
    /// </summary>
    internal bool[][] ParseBool()
    {
      bool[][] result = new bool[RowCount][];
      for (int i = 0; i < RowCount; i++)
      {
        result[i] = new bool[ColumnCount];
        for (int j = 0; j < ColumnCount; j++)
          result[i][j] = bool.Parse(this[i,j].ToString());
      }
      return result;
    }
    public static implicit operator String[][](Table table)
    {
      // Unlike the To and Parse methods, this result is column-major: result[i] holds column i, so
      // a table of 2 rows and 3 columns gives 3 arrays of 2 strings.
      String[][] result = new String[table.ColumnCount][];
      for (int i = 0; i < result.Length; i++)
      {
        result[i] = new String[table.RowCount];
        for (int j = 0; j < table.rows.Count; j++)
          result[i][j] = table[j,i].ToString();
      }
      return result;
    }
    #endregion

    #region ToString Methods 
    internal string ToString(string rDelim, string cDelim)
    {
      return StringArray.ToString(ToStringArray(cDelim), rDelim);
    }
    public override string ToString()
    {
      string rowDelim = Environment.NewLine;
      return ToString(rowDelim, "\t");
    }
    internal string[] ToStringArray(string linker)
    {
      string[] result = new string[RowCount];
      for (int i = 0; i < RowCount; i++)
      {
        result[i] = Functions.ToString(Row(i), linker);
      }
      return result;
    }
    #endregion

    #region ICloneable Methods 
    // Deep Copy
    public object Clone()
    {
      Table aTable = new Table();
      for (int j = 0; j < this.RowCount; j++)  
      {
        // Each row list is cloned, so the copy's rows and shape change independently of this
        // table. ArrayList.Clone is shallow, however, so the cell objects themselves are shared.
        aTable.rows.Add(((ArrayList)rows[j]).Clone());
      }
      return aTable;
    }
    #endregion

    /// <summary>
    /// Each element is the ArrayList for one row. The equal-length rule is checked only by Add and
    /// InsertAt, not by the indexer or by lists handed out through Row.
    /// </summary>
    private ArrayList rows = new ArrayList();
	}
}
