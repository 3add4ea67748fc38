using CenterSpace.NMath.Core;
using System;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Table representation of the results of a <see cref="KruskalWallisTest"/>.
  /// </summary>
  [Serializable]
  public class KruskalWallisTable : DataFrame, ICloneable {

    /// <summary>
    /// Indicates the source in the <see cref="KruskalWallisTable"/> of the
    /// between groups statistics.
    /// </summary>
    public static readonly string BetweenGroupsRowKey = "Between groups";

    /// <summary>
    /// Indicates the source in the <see cref="KruskalWallisTable"/> of the
    /// within groups statistics.
    /// </summary>
    public static readonly string WithinGroupsRowKey = "Within groups";

    /// <summary>
    /// Indicates the source in the <see cref="KruskalWallisTable"/> of the
    /// total statistics.
    /// </summary>
    public static readonly string TotalRowKey = "Total         ";

    /// <summary>
    /// Indicates the label for the degrees of freedom column of the 
    /// <see cref="KruskalWallisTable"/>.
    /// </summary>
    public static readonly string DegressOfFreedomColName = "Degrees of Freedom";

    /// <summary>
    /// Indicates the label for the sum of squares column of the 
    /// <see cref="KruskalWallisTable"/>.
    /// </summary>
    public static readonly string SumOfSquaresColName = "Sum Of Squares";

    /// <summary>
    /// Indicates the label for the mean square of the 
    /// <see cref="KruskalWallisTable"/>.
    /// </summary>
    public static readonly string MeanSquareColName = "Mean Square";

    /// <summary>
    /// Indicates the label for the chi-squared statistic column of the 
    /// <see cref="KruskalWallisTable"/>.
    /// </summary>
    public static readonly string StatisticColName = "Chi-sq";

    /// <summary>
    /// Indicates the label for the p-value of the <see cref="KruskalWallisTable"/>.
    /// </summary>
    public static readonly string PvalueColName = "P";

    /// <summary>
    /// The constructor builds the fixed three-row, five-column layout that every getter and Clone
    /// depend on. All cells start as the missing-value markers until a KruskalWallisTest fills them
    /// in.
    /// </summary>
    internal KruskalWallisTable() {
      // The trailing spaces here and in TotalRowKey pad the keys so the text rendering lines up.
      // Any lookup by key must use these exact strings, padding included.
      RowKeyHeader = "Source        ";

      // construct the data frame
      DataFrame df;
      // Column order is significant, because Clone copies cells by position into a freshly built
      // table and relies on this same order.
      df = AddColumn(new DFIntColumn(DegressOfFreedomColName));
      df = AddColumn(new DFNumericColumn(SumOfSquaresColName));
      df = AddColumn(new DFNumericColumn(MeanSquareColName));
      df = AddColumn(new DFNumericColumn(StatisticColName));
      df = AddColumn(new DFNumericColumn(PvalueColName));
      // The statistic and p-value are written only to the between-groups row. The other rows keep
      // the missing-value marker in those columns.
      df = AddRow(BetweenGroupsRowKey, StatsSettings.IntegerMissingValue,
                  StatsSettings.NumericMissingValue,
                  StatsSettings.NumericMissingValue,
                  StatsSettings.NumericMissingValue, 
                  StatsSettings.NumericMissingValue);
      df = AddRow(WithinGroupsRowKey, StatsSettings.IntegerMissingValue,
                  StatsSettings.NumericMissingValue,
                  StatsSettings.NumericMissingValue, 
                  StatsSettings.NumericMissingValue, 
                  StatsSettings.NumericMissingValue);
      df = AddRow(TotalRowKey, StatsSettings.IntegerMissingValue,
                  StatsSettings.NumericMissingValue,
                  StatsSettings.NumericMissingValue, 
                  StatsSettings.NumericMissingValue, 
                  StatsSettings.NumericMissingValue);
    }

    /// <summary>
    /// Gets the sum of squares between the groups.
    /// </summary>
    public double SumOfSquaresBetween {
      // Each property reads the current cell, so it reflects whatever the test last wrote. Before
      // any data is set, the property returns the missing-value marker.
      get { return GetSumOfSquares(BetweenGroupsRowKey); }
    }

    /// <summary>
    /// Gets the sum of squares within groups.
    /// </summary>
    public double SumOfSquaresWithin {
      get { return GetSumOfSquares(WithinGroupsRowKey); }
    }

    /// <summary>
    /// Gets the total sum of squares.
    /// </summary>
    public double SumOfSquaresTotal {
      get { return GetSumOfSquares(TotalRowKey); }
    }

    /// <summary>
    /// Gets the degrees of freedom between the groups.
    /// </summary>
    public int DegreesOfFreedomBetween {
      get { return GetDegreesOfFreedom(BetweenGroupsRowKey); }
    }

    /// <summary>
    /// Gets the degrees of freedom within the groups.
    /// </summary>
    public int DegreesOfFreedomWithin {
      get { return GetDegreesOfFreedom(WithinGroupsRowKey); }
    }

    /// <summary>
    /// Gets the total degrees of freedom.
    /// </summary>
    public int DegreesOfFreedomTotal {
      get { return GetDegreesOfFreedom(TotalRowKey); }
    }

    /// <summary>
    /// Gets the mean sqaure deviation between the groups.
    /// </summary>
    public double MeanSquareBetween {
      get { return GetMeanSquare(BetweenGroupsRowKey); }
    }
    
    /// <summary>
    /// Gets the mean square deviation within the groups.
    /// </summary>
    public double MeanSquareWithin {
      get { return GetMeanSquare(WithinGroupsRowKey); }
    }

    /// <summary>
    /// Gets the total mean square.
    /// </summary>
    public double MeanSquareTotal {
      get { return GetMeanSquare(TotalRowKey); }
    }

    /// <summary>
    /// Gets the value of the test statistic.
    /// </summary>
    public double Statistic {
      get { 
      // The chi-square statistic is stored in the between-groups row only, so reading it from
      // another row would give the missing-value marker.
      return (double)this[IndexOfKey(BetweenGroupsRowKey), 
                          IndexOfColumn(StatisticColName)]; 
      }
    }

    /// <summary>
    /// Gets the p-value of the test.
    /// </summary>
    public double PValue {
      get { 
      return (double)this[IndexOfKey(BetweenGroupsRowKey), 
                          IndexOfColumn(PvalueColName)]; 
      }
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public object Clone() {
      // The new table has the same shape as this one because both come from the same constructor.
      // That is why positional indices line up without any key lookups.
      KruskalWallisTable table = new KruskalWallisTable();
      for (int i = 0; i < table.Rows; i++) {
        for (int j = 0; j < table.Cols; j++) {
          // Only cell values are copied. The row keys and column names come from the constructor
          // rather than from this instance.
          table[i, j] = this[i, j];
        }
      }
      return table;
    }

    private double GetSumOfSquares(string rowKey) {
      return (double)this[IndexOfKey(rowKey),
                          IndexOfColumn(SumOfSquaresColName)];
    }

    private int GetDegreesOfFreedom(string rowKey) {
      // The cast to int matches the DFIntColumn created for degrees of freedom. The other getters
      // cast to double for the numeric columns.
      return (int)this[IndexOfKey(rowKey),
                        IndexOfColumn(DegressOfFreedomColName)];
    }

    private double GetMeanSquare(string rowKey) {
      return (double)this[IndexOfKey(rowKey), 
                          IndexOfColumn(MeanSquareColName)];
    }

  }
}
