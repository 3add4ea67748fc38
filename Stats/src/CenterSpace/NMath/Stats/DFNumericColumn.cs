using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A strongly typed DFColumn that contains <see cref="Double"/> elements.
  /// <see cref="DFColumn.IsMissing(int)"/> is defined by element equality with
  /// <see cref="DFColumn.MissingValue"/>, by default <see cref="StatsSettings.NumericMissingValue"/>
  /// (NaN equals NaN).
  /// </summary>
  [Serializable]
  public class DFNumericColumn : DFColumn
  {
    #region Constructors

    /// <summary>
    /// Creates an empty column with the given name.
    /// </summary>
    public DFNumericColumn( string name ) : base( name )
    {
      MissingValue = StatsSettings.NumericMissingValue;
    }

    /// <summary>
    /// Creates a column with the given name holding the given elements.
    /// </summary>
    public DFNumericColumn( string name, params double[] data ) : this( name )
    {
      list_.AddRange( data );
    }

    /// <summary>
    /// Creates a column with the given name holding the elements of another column converted to
    /// doubles; missing elements stay missing.
    /// </summary>
    /// <exception cref="InvalidArgumentException">
    /// Thrown when an element of <paramref name="data"/> cannot be converted.
    /// </exception>
    public DFNumericColumn( string name, IDFColumn data ) : this( name )
    {
      try
      {
        for( int i = 0; i < data.Count; i++ )
        {
          if( data.IsMissing( i ) )
            Add( MissingValue );
          else
            Add( data[i] );
        }
      }
      catch( FormatException e )
      {
        throw new InvalidArgumentException( "Could not convert data in column constructor.", e );
      }
    }

    // Clone only.
    protected DFNumericColumn()
    {
    }

    #endregion

    #region Properties

    // See base.
    public override Type ColumnType
    {
      get { return typeof( Double ); }
    }

    /// <summary>
    /// Gets or sets the value at the specified position.
    /// </summary>
    public new double this[int position]
    {
      get { return (Double)base[position]; }
      set { base[position] = value; }
    }

    #endregion

    #region Methods

    // See base.
    public override object Convert( object obj )
    {
      return System.Convert.ToDouble( obj );
    }

    // See base.
    public override object Clone()
    {
      DFNumericColumn clone = new DFNumericColumn();
      SetClone( this, clone );
      return clone;
    }

    // See base.
    public override IDFColumn SubColumn( Subset subset )
    {
      DFNumericColumn clone = new DFNumericColumn();
      SetClone( this, clone, subset );
      return clone;
    }

    /// <summary>
    /// Replaces each element x with function(x) and returns this column.
    /// </summary>
    public DFNumericColumn Transform( Func<double, double> function )
    {
      for( int i = 0; i < Count; i++ )
        this[i] = function( this[i] );
      return this;
    }

    /// <summary>
    /// Replaces each element x with function(x, d) and returns this column.
    /// </summary>
    public DFNumericColumn Transform( Func<double, double, double> function, double d )
    {
      return Transform( x => function( x, d ) );
    }

    /// <summary>
    /// Replaces each element x with function(x, n) and returns this column.
    /// </summary>
    public DFNumericColumn Transform( Func<double, int, double> function, int n )
    {
      return Transform( x => function( x, n ) );
    }

    /// <summary>
    /// Replaces each element x[i] with function(x[i], v[i]) and returns this column.
    /// </summary>
    /// <exception cref="MismatchedSizeException">
    /// Thrown when the vector length differs from the column count.
    /// </exception>
    public DFNumericColumn Transform( Func<double, double, double> function, DoubleVector v )
    {
      if( Count != v.Length )
        throw new MismatchedSizeException( "Apply binary function", Count, v.Length );
      for( int i = 0; i < Count; i++ )
        this[i] = function( this[i], v[i] );
      return this;
    }

    /// <summary>
    /// Replaces each element x[i] with function(x[i], column[i]) and returns this column.
    /// </summary>
    /// <exception cref="MismatchedSizeException">
    /// Thrown when the column counts differ.
    /// </exception>
    public DFNumericColumn Transform( Func<double, double, double> function, DFNumericColumn column )
    {
      return Transform( function, column.ToDoubleVector() );
    }

    #endregion
  }
}
