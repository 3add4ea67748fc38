/*
 * Tests DataFrame building, factors and groupings, cleaning and sorting rows, size checks and
 * parsing from key-value text. Each test starts from a new frame from Made, so changes such as
 * AddRow or SortRows stay within that test. Strings is also used by DescriptiveStatisticsTests.
 */
using System;
using System.Linq;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class DataFrameTests
  {
    /// <summary>
    /// Builds a string column by adding the values one at a time. It is internal so other test
    /// classes in the assembly can use it.
    /// </summary>
    internal static DFStringColumn Strings( string name, params string[] values )
    {
      DFStringColumn column = new DFStringColumn( name );
      foreach ( string value in values )
        column.Add( value );
      return column;
    }

    /// <summary>
    /// Returns a new frame on every call: three columns, four rows, with the default row keys 0 to
    /// 3.
    /// </summary>
    static DataFrame Made()
    {
      return new DataFrame()
        .AddColumn( Strings( "Group", "b", "a", "b", "c" ) )
        .AddColumn( new DFNumericColumn( "Score", 1, 2, 3, 4 ) )
        .AddColumn( new DFIntColumn( "Count", 7, 5, 9, 5 ) );
    }

    [Fact]
    public void BuiltFromColumns()
    {
      DataFrame df = Made();
      Assert.Equal( 4, df.Rows );
      Assert.Equal( new[] { "Group", "Score", "Count" }, df.ColumnHeaders );
      Assert.Equal( 2, df.IndexOfColumn( "Count" ) );
      // Indexed row first, then column: row 2 of Score is 3.
      Assert.Equal( 3.0, df[2, 1] );
      Assert.Equal( 2, df.IndexOfKey( 2 ) );   // default keys are the row numbers
    }

    [Fact]
    public void FactorLevelsCountsAndSubsets()
    {
      DataFrame df = Made();
      Factor f = df.GetFactor( 0 );
      Assert.Equal( new object[] { "a", "b", "c" }, f.Levels );   // distinct values, sorted
      // Each row holds the index of its value in Levels: "b" is 1, "a" is 0, "c" is 2.
      Assert.Equal( new[] { 1, 0, 1, 2 }, f.Data );
      Subset[] groups = Subset.GetGroupings( f );
      // The groups follow level order: "a" once, "b" twice, "c" once.
      Assert.Equal( new[] { 1, 2, 1 }, groups.Select( g => g.Length ) );
      Assert.Equal( new[] { 1.0, 3.0 }, df[1, groups[1]].ToDoubleArray() );   // the scores of group b
      Assert.Equal( new[] { 5, 7, 9 }, df.GetFactor( 2 ).Levels.Cast<int>() );
      // The levels given leave out "c", which occurs in the column, and the call is expected to
      // throw.
      Assert.Throws<InvalidArgumentException>( () => df[0].GetFactor( new object[] { "a", "b" } ) );
    }

    [Fact]
    public void RowsAndColumnsOperations()
    {
      DataFrame df = new DataFrame()
        .AddColumn( new DFNumericColumn( "x", 3, double.NaN, 1, 2 ) )
        .AddColumn( new DFIntColumn( "n", 1, 1, 2, 2 ) );
      // CleanCols drops x because it holds a NaN.
      Assert.Equal( new[] { "n" }, df.CleanCols().ColumnHeaders );
      // CleanRows drops row 1, the NaN row, which leaves 3, 1, 2.
      Assert.Equal( new[] { 3.0, 1, 2 }, df.CleanRows()[0].ToDoubleArray() );

      // Descending by n, then ascending by x (NaN sorts first); row keys follow their rows.
      df.SortRows( new[] { 1, 0 }, new[] { SortingType.Descending, SortingType.Ascending } );
      Assert.Equal( new[] { 2, 2, 1, 1 }, df[1].ToIntArray() );
      Assert.Equal( new[] { 1, 2, double.NaN, 3 }, df[0].ToDoubleArray() );
      // Key 2 belonged to the row x = 1, n = 2, which the sort moved to the top.
      Assert.Equal( 0, df.IndexOfKey( 2 ) );

      // The sorted NaN row is dropped, so the first remaining row is x = 1, n = 2.
      DoubleMatrix m = df.CleanRows().ToDoubleMatrix();
      Assert.Equal( 1.0, m[0, 0] );
      Assert.Equal( 2.0, m[0, 1] );
    }

    [Fact]
    public void RefusesMismatchedSizes()
    {
      DataFrame df = Made();
      Assert.Throws<MismatchedSizeException>( () => df.AddColumn( new DFIntColumn( "short", 1, 2 ) ) );
      // A key with two values for three columns is refused; a key with three values adds a fifth
      // row.
      Assert.Throws<MismatchedSizeException>( () => df.AddRow( "k", "a", 1.0 ) );
      Assert.Equal( 5, df.AddRow( "k", "a", 1.0, 3 ).Rows );
    }

    // Dictionary.GetDataFrame reads the table stored under a key of key-value text.
    static DataFrame Parse( string text, bool withRowNames, bool withColNames, bool parseNames )
    {
      return Dictionary.ParseKeyValues( text ).GetDataFrame( "T", withRowNames, withColNames, parseNames );
    }

    [Fact]
    public void ParsedFromText()
    {
      // The first parenthesized row gives the row-key header and the column names. In every later
      // row, the first value is that row's key.
      DataFrame df = Parse( "T = ((Id, Group, Score) (r1, b, 1.5) (r2, a, NA) (r3, b, 3))", true, true, false );
      Assert.Equal( "Id", df.RowKeyHeader );
      Assert.Equal( new[] { "Group", "Score" }, df.ColumnHeaders );
      Assert.Equal( 1, df.IndexOfKey( "r2" ) );
      Assert.IsType<DFStringColumn>( df[0] );
      Assert.IsType<DFNumericColumn>( df[1] );   // 1.5 is not an integer
      Assert.True( df[1].IsMissing( 1 ) );        // NA is a missing token
      Assert.Equal( 2, df.CleanRows().Rows );

      // Without names the columns are numbered; parseNames reads numeric row keys as numbers.
      DataFrame numbers = Parse( "T = ((1, 5) (2, 7))", true, false, true );
      Assert.IsType<DFIntColumn>( numbers[0] );
      Assert.Equal( 1, numbers.IndexOfKey( 2 ) );
      // A row with one value where two are expected makes the parse fail.
      Assert.Throws<Exception>( () => Parse( "T = ((1, 5) (2))", true, false, true ) );
    }
  }
}
