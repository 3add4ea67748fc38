/*
 * A sorted key-value map built on SortedList that holds named settings parsed from text and reads
 * them back as typed values. Two factories build it: one maps each element of a collection to its
 * position, the other reads "key=value" pieces from a string. Add and the indexer setter replace
 * an existing entry instead of rejecting a repeated key. Each getter either treats a missing or
 * null value as an error, rethrowing conversion failures with the key's name, or returns the
 * caller's default. Array getters tokenize text, and GetDataFrame parses parenthesized rows into a
 * table.
 */
using System;
using System.Collections;
using App.Filters;

namespace CenterSpace.NMath.Stats
{
  /////////////////////////////////////////////////////////////////////
  // Class Dictionary 
  ////////////////////////////////////////////////////////////////////

  [Serializable]
    class Dictionary : SortedList
    {
        #region Static Public Factory Methods
	/// <summary>
	/// Wraps the collection in a Set of type SortedSet and maps each element, in the Set's index
	/// order, to its index 0..Count-1; because Add overwrites, an element met twice keeps its later
	/// index.
	/// </summary>
	internal static Dictionary CreateIndexMap( ICollection c )
	{
	    Set s = new Set(c, SetType.SortedSet);
	    Dictionary d = new Dictionary();
	    int i=0;
	    while (i<s.Count)
		d.Add(s[i],i++);	    
	    return d;
	}

	/// <summary>
	/// Pieces from StringUtils.Split are kept only if they contain "=" after their first character;
	/// for example " a = 1 " gives key "a" and value "1". A repeated key keeps its last value
	/// because Add overwrites.
	/// </summary>
	internal static Dictionary ParseKeyValues( string s )
	{
	    string[] split = StringUtils.Split(s);
	    Dictionary d = new Dictionary();
	    for (int i=0; i<split.Length; i++)
	    {
		int j=split[i].IndexOf("=");
		// A result of -1 (no "=") and a result of 0 (empty key, as in "=1") are both skipped.
		if (j > 0)
		{
		    string key = split[i].Substring(0,j);
		    string val = split[i].Substring(j+1);
		    d.Add(key.Trim(),val.Trim());
		}
	    }
	    return d;
	}

        #endregion // Static Public Factory Methods

        #region Indexers

	/// <summary>
	/// The base indexer returns null for a missing key, so the setter updates a present key and
	/// adds a missing one.
	/// </summary>
	internal Object this[object key]
	{
	    get { return base[key]; }
	    set 
	    { 
		if (base[key] != null)
		    base[key] = value; 
		else
		    base.Add(key,value); 
	    }
	}
	/// <summary>
	/// SortedList.Add throws on a duplicate key; this override turns that case into an overwrite.
	/// </summary>
	public override void Add(object key, object val)
	{
	    if (ContainsKey(key))
		base[key] = val;
	    else
		base.Add(key,val);
	}

	internal string[] StringKeys
	{
	    get { return StringUtils.ToStringArray(Keys); }
	}

	/// <summary>
	/// Casts each key by position, so any key that is not a boxed int, such as the string keys from
	/// ParseKeyValues, throws InvalidCastException.
	/// </summary>
	internal int[] IntKeys
	{
	    get 
	    { 
		int[] intKeys = new int[Count];
		for (int i=0; i<Count; i++)
		    intKeys[i] = (int) GetKey(i);
		return intKeys;
	    }
	}

	internal Object GetOrDefault(object key, object def)
	{
	    Object x = base[key];
	    // A key stored with a null value is treated the same as a missing key.
	    if (x == null)
		return def;
	    else
		return x;
	}

	/// <summary>
	/// Every required getter calls this first, so a missing key or a null value fails here, before
	/// any conversion.
	/// </summary>
	private Object GetRequired(object key)
	{
	    Object x = base[key];
	    if (x == null)
		throw new Exception("The following field is required:" + 
				    key.ToString());
	    return x;
	}

	internal int GetInt(object key)
	{
	    Object x = GetRequired(key);
	    try
	    {
		// A stored string such as "12" is parsed; any conversion failure is rethrown with the
		// field's name.
		return Convert.ToInt32(base[key]);
	    }
	    catch (Exception)
	    {
		throw new Exception("Numeric value is required for field:" +                                     key.ToString());
	    }
	}
	
	internal int GetIntOrDefault(object key, int def)
	{
	    Object x = base[key];
	    // There is no try here, so a value that cannot be converted propagates Convert's own
	    // exception.
	    if (x == null)
		return def;
	    else
		return Convert.ToInt32(x);
	}

	internal double GetDouble(object key)
	{
	    Object x = GetRequired(key);
	    try
	    {
		return Convert.ToDouble(base[key]);
	    }
	    catch (Exception)
	    {
		throw new Exception("Numeric value is required for field:" + 
				    key.ToString());	 
	    }
	}
	
	internal double GetDoubleOrDefault(object key, double def)
	{
	    Object x = base[key];
	    if (x == null)
		return def;
	    else
		return Convert.ToDouble(x);
	}

	internal bool GetBool(object key)
	{
	    Object x = GetRequired(key);
	    try
	    {
		return Convert.ToBoolean(base[key]);
	    }
	    catch (Exception)
	    {
		throw new Exception("Boolean value is required for field:" + 
				    key.ToString());	 
	    }
	}

	internal bool GetBoolOrDefault(object key, bool def)
	{
	    Object x = base[key];
	    if (x == null)
		return def;
	    else
		return Convert.ToBoolean(x);
	}
 

	internal string GetString(object key)
	{
	    Object x = GetRequired(key);
	    try
	    {
		return Convert.ToString(base[key]);
	    }
	    catch (Exception)
	    {
		throw new Exception("String value is required for field:" + 
				    key.ToString());	 
	    }
	}
	internal string GetStringOrDefault(object key, string def)
	{
	    Object x = base[key];
	    if (x == null)
		return def;
	    else
		return x.ToString();
	}

	internal int[] GetIntArray(object key)
	{
	    // A missing key yields an empty array; a stored int[] is returned as the same instance;
	    // anything else is tokenized as text, so "(1, 2;3)" becomes "1", "2", "3".
	    Object x = base[key]; // GetRequired is not used!
	    if (x == null)
		return new int[] {};
	    if (x is int[])
		return (int[]) x;
	    try
	    {
		return ArrayLengthHelpers.ParseStrings(StringUtils.Tokenize(x.ToString(), " \t\r\n,;()"));
	    }
	    catch (Exception)
	    {
		throw new Exception("Numeric array value is required for field:" + 
				    key.ToString());	 
	    }
	}
	
	internal double[] GetDoubleArray(object key)
	{
	    Object x = base[key]; // GetRequired is not used!
	    if (x == null)
		return new double[] {};
	    if (x is double[])
		return (double[]) x;
	    try
	    {
		return Sample2.ParseStrings(StringUtils.Tokenize(x.ToString(), " \t\r\n,;()"));
	    }
	    catch (Exception)
	    {
		throw new Exception("Numeric array value is required for field:" + 
				    key.ToString());	 
	    }
	}
 
	internal string[] GetStringArray(object key)
	{
	    Object x = base[key]; // GetRequired is not used!
	    if (x == null)
		return new string[] {};
	    if (x is string[])
		return (string[]) x;
	    return StringUtils.Tokenize(x.ToString(), " \t\r\n,;()");
	}

	// Table value is of the form (
	//    (1.0,2.0,3.0)
	//    (4.0,5.0,6.0)
	// )
	internal DataFrame GetDataFrame(object key, 
					bool withRowNames, 
					bool withColNames,
					bool parseNames)
	{
	    // GetString makes the field required.
	    string str = GetString(key);
	    // Clean it first
	    str = str.TrimStart(new char[] 
		{'\r','\n',' ','\t',',',';'});
	    str = str.TrimEnd(new char[] 
		{'\r','\n',' ','\t',',',';'});
	    
	    // Parse only outer level of tokens
	    if ((str.Length <= 2) || (str[0] != '(') 
		|| (str[str.Length-1] != ')'))
		throw new Exception("Table value is expected for field:" + key);
	    str = str.Substring(1,str.Length-2); // Remove outer parens
	    // Each piece must itself be a parenthesized row; the loop below checks this.
	    string[] s = StringUtils.SplitTopLevel(str, " \r\n\t,;"); // Split into list of rows

	    int numRows = s.Length;
	    int numCols = 0;
	    Table v = new Table();
	    for (int i=0; i<numRows; i++)
	    {
		string row = s[i];
		if ((row.Length <= 2) || (row[0] != '(') 
		    || (row[row.Length-1] != ')'))
		    throw new Exception("Table value is expected for field:" + key);
		row = row.Substring(1,row.Length-2);
		string[] rv = StringUtils.SplitTopLevel(row, " \r\n\t,;");
		// The first row fixes the column count; for example, rows (1,2) then (3) throw.
		if (i==0)
		    numCols = rv.Length;
		else if (rv.Length != numCols)
		    throw new Exception("Table value is expected for field:" + key);	

		v.Add(StepKind.Level1, rv);
	    }
	    // An outer list with no rows yields an empty DataFrame instead of an error.
	    if ((numRows==0) || (numCols==0))
		return new DataFrame();
	    return new DataFrame(v,withRowNames,withColNames,parseNames);
	}
	#endregion // Indexers
	
        #region Language Interface

        public override String ToString()
        {
	    String NL = Environment.NewLine;
	    // Writes each entry as key "=" value, with entries separated by ";" and a newline.
	    return CollectionHelpers.Join(this, ";" + NL, "=", true);
        }
        internal string ToDelimitedString(string sep, string sep2)
        {
		return CollectionHelpers.Join(this,sep,sep2,true);
        }
        #endregion

        #region Cloning

        /// <summary>
        /// Entries are re-added one by one, so the copy is a Dictionary; its values are the same
        /// objects as in the source.
        /// </summary>
        public override object Clone()
        {
            Dictionary d = new Dictionary();
            foreach (DictionaryEntry e in this)
                d.Add(e.Key, e.Value);
            return d;
        }
        #endregion // Cloning
    }
}
