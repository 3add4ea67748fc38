using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A strongly typed DFColumn that contains <see cref="String"/> elements.
  /// <see cref="DFColumn.IsMissing(int)"/> is defined by element equality with
  /// <see cref="DFColumn.MissingValue"/>, by default <see cref="StatsSettings.StringMissingValue"/>.
  /// </summary>
  [Serializable]
  public class DFStringColumn : DFColumn
  {
    #region Constructors

    /// <summary>
    /// Creates an empty column with the given name.
    /// </summary>
    public DFStringColumn( string name ) : base( name )
    {
      MissingValue = StatsSettings.StringMissingValue;
    }

    /// <summary>
    /// Creates a column with the given name holding the text form of each element of another
    /// column; missing elements stay missing.
    /// </summary>
    public DFStringColumn( string name, IDFColumn data ) : this( name )
    {
      for( int i = 0; i < data.Count; i++ )
      {
        if( data.IsMissing( i ) )
          Add( MissingValue );
        else
          Add( data.ToString( i ) );
      }
    }

    // Clone only.
    protected DFStringColumn()
    {
    }

    #endregion

    #region Properties

    // See base.
    public override Type ColumnType
    {
      get { return typeof( String ); }
    }

    /// <summary>
    /// Gets or sets the value at the specified position.
    /// </summary>
    public new string this[int position]
    {
      get { return (String)base[position]; }
      set { base[position] = value; }
    }

    #endregion

    #region Methods

    // See base.
    public override object Convert( object obj )
    {
      return obj.ToString();
    }

    // See base.
    public override object Clone()
    {
      DFStringColumn clone = new DFStringColumn();
      SetClone( this, clone );
      return clone;
    }

    // See base.
    public override IDFColumn SubColumn( Subset subset )
    {
      DFStringColumn clone = new DFStringColumn();
      SetClone( this, clone, subset );
      return clone;
    }

    #endregion
  }
}
