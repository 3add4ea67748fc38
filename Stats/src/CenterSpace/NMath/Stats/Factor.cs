using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A categorical column: the distinct values of a column (its levels), and for each row the
  /// index of its value among the levels.
  /// </summary>
  [Serializable]
  public class Factor : ICloneable
  {
    private string name_;
    private object[] levels_;
    private int[] data_;

    /// <summary>
    /// Creates a factor from the given values; the levels are the distinct values, sorted.
    /// </summary>
    /// <param name="name">The factor name.</param>
    /// <param name="values">One value for each row.</param>
    public Factor( string name, object[] values )
      : this( name, values, DistinctSorted( values ) )
    {
    }

    /// <summary>
    /// Creates a factor from the given values with the given levels.
    /// </summary>
    /// <param name="name">The factor name.</param>
    /// <param name="values">One value for each row.</param>
    /// <param name="levels">The levels; each value must equal one of them.</param>
    /// <exception cref="InvalidArgumentException">Thrown when a value is not one of the levels.</exception>
    public Factor( string name, object[] values, object[] levels )
    {
      name_ = name;
      levels_ = levels;
      data_ = new int[values.Length];
      for( int i = 0; i < values.Length; i++ )
      {
        data_[i] = Array.IndexOf( levels, values[i] );
        if( data_[i] < 0 )
          throw new InvalidArgumentException( "Value " + values[i] + " is not a level of factor " + name + "." );
      }
    }

    private Factor()
    {
    }

    /// <summary>Gets the factor name.</summary>
    public string Name
    {
      get { return name_; }
    }

    /// <summary>Gets the levels, the distinct values of the factor.</summary>
    public object[] Levels
    {
      get { return levels_; }
    }

    /// <summary>Gets the level index of each row.</summary>
    public int[] Data
    {
      get { return data_; }
    }

    /// <summary>Gets the number of rows.</summary>
    public int Length
    {
      get { return data_.Length; }
    }

    /// <summary>Gets the number of levels.</summary>
    public int NumberOfLevels
    {
      get { return levels_.Length; }
    }

    /// <summary>Creates a deep copy of this factor.</summary>
    public object Clone()
    {
      Factor clone = new Factor();
      clone.name_ = name_;
      clone.levels_ = (object[])levels_.Clone();
      clone.data_ = (int[])data_.Clone();
      return clone;
    }

    private static object[] DistinctSorted( object[] values )
    {
      ArrayList levels = new ArrayList();
      foreach( object value in values )
      {
        if( !levels.Contains( value ) )
          levels.Add( value );
      }
      levels.Sort();
      return levels.ToArray();
    }
  }
}
