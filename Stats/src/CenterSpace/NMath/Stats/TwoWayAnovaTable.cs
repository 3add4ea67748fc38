/*
 * Builds a two-factor ANOVA table as a DataFrame. Its rows are keyed by source (each factor, the
 * interaction, error and total), and its five columns hold degrees of freedom, sum of squares,
 * mean square, F and p. The constructor slices a vector of per-parameter sums of squares into the
 * A, B and interaction blocks. Each block becomes a row through AddAnovaRowForFactor, which sums
 * the block, divides by its length and tests the result against the regression's residual mean
 * square. The error and total rows come straight from the LinearRegressionAnova, and the typed
 * getters read cells back by row key and column name.
 */
using System;
using System.Collections;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents an analysis of variance (ANOVA) table for a two factor, 
  /// completely randomized, model.
  /// </summary>
  /// <remarks>
  /// <para>This table may also be requested following a two factor ANOVA (that is, 
  /// without first constructing a <c>TwoWayAnovaTable</c>) through 
  /// the <see cref="TwoWayAnova.AnovaTable"/> property.</para>
  /// </remarks> 
  /// <seealso cref="OneWayAnovaTable"/> 
  [Serializable]
    public class TwoWayAnovaTable : DataFrame, ICloneable
  {
    #region Public class members

    /// <summary>
    /// Row keys for the rows that are not named after a factor; the getters below look rows up by
    /// these strings.
    /// </summary>
    public static readonly string InteractionRowKey = "Interaction";
    public static readonly string ErrorRowKey = "Error";
    public static readonly string TotalRowKey = "Total";

    /// <summary>
    /// Column names; the accessors find columns by these same strings, so each one serves as both
    /// the header and the lookup key.
    /// </summary>
    public static readonly string DegressOfFreedomColName = "Degrees of Freedom";
    public static readonly string SumOfSquaresColName = "SumOfSquares";
    public static readonly string MeanSquareColName = "Mean Square";
    public static readonly string FstatisticColName = "F";
    public static readonly string PvalueColName = "P";

    #endregion // Public class members

    #region Private class members

    protected static readonly string RowKeyHeaderName = "Source";

    #endregion // Private class members

    #region Construction

    /// <summary>
    /// Calls the DataFrame base without adding the five standard columns, so Clone can append
    /// cloned columns without duplicating them.
    /// </summary>
    private TwoWayAnovaTable( bool dummy ): base() {}

    /// <summary>
    /// Constructor.
    /// </summary> 
    public TwoWayAnovaTable()
    {
      RowKeyHeader = RowKeyHeaderName;

      // Degrees of freedom live in an integer column, which is why DegreesOfFreedom casts its cell
      // to int while the other accessors cast to double.
      DFIntColumn degreesOfFreedom = new DFIntColumn( DegressOfFreedomColName );
      AddColumn( degreesOfFreedom );

      DFNumericColumn sumOfSquares = new DFNumericColumn( SumOfSquaresColName );
      AddColumn( sumOfSquares );

      DFNumericColumn meanSquare = new DFNumericColumn( MeanSquareColName );
      AddColumn( meanSquare );

      DFNumericColumn fStatistic = new DFNumericColumn( FstatisticColName );
      AddColumn( fStatistic );

      DFNumericColumn pValue = new DFNumericColumn( PvalueColName );
      AddColumn( pValue );
    }


    /// <summary>
    /// Constructs a two-way analysis of variance table.
    /// </summary>
    /// <param name="factorA">First factor.</param>
    /// <param name="factorB">Second factor.</param>
    /// <param name="parameterSumsOfSquares">Vector containing aggregate sums
    /// of squares for the first factor, the second factor, and their interaction,
    /// in that order.</param> 
    /// <param name="lrAnova">Regression anova for the associated linear model.</param>
    public TwoWayAnovaTable( Factor factorA, Factor factorB,
      DoubleVector parameterSumsOfSquares, LinearRegressionAnova lrAnova )
      : this()
    {
      // The parameter vector holds a-1 entries for factor A, then b-1 for B, then (a-1)(b-1) for
      // the interaction, where a and b are level counts; with a=3 and b=4 these are indices 0-1,
      // 2-4 and 5-10.
      Slice sliceA = new Slice( 0, factorA.NumberOfLevels - 1 );
      DoubleVector ssA = parameterSumsOfSquares[sliceA];
      AddAnovaRowForFactor( ssA, lrAnova, factorA.Name );

      sliceA.Set( factorA.NumberOfLevels - 1, factorB.NumberOfLevels - 1, 1 );
      DoubleVector ssB = parameterSumsOfSquares[sliceA];
      AddAnovaRowForFactor( ssB, lrAnova, factorB.Name );

      // The interaction block starts right after both main-effect blocks, at (a-1)+(b-1) = a+b-2.
      sliceA.Set( factorA.NumberOfLevels + factorB.NumberOfLevels - 2,
        (factorA.NumberOfLevels - 1) * (factorB.NumberOfLevels - 1), 1 );
      DoubleVector ssInteraction = parameterSumsOfSquares[sliceA];
      AddAnovaRowForFactor( ssInteraction, lrAnova, TwoWayAnovaTable.InteractionRowKey );

      int df = lrAnova.ErrorDegreesOfFreedom;
      double ss = lrAnova.ResidualSumOfSquares;
      // Error mean square; this row's F and P are left as missing values because it serves as the
      // denominator for the factor tests.
      double ms = ss / df;
      DataFrame errorRow = AddRow( TwoWayAnovaTable.ErrorRowKey, new object[]
      {
        df, ss, ms, StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue
      } );

      // The total row adds the error and model degrees of freedom and the residual and regression
      // sums of squares; it has no mean square, F or p.
      DataFrame totalRow = AddRow( TwoWayAnovaTable.TotalRowKey, new object[]
      {
        lrAnova.ErrorDegreesOfFreedom + lrAnova.ModelDegreesOfFreedom,
        lrAnova.ResidualSumOfSquares + lrAnova.RegressionSumOfSquares, 
        StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue, 
        StatsSettings.NumericMissingValue
      } );

    }
    #endregion // Construction

    #region Public methods and properties

    /// <summary>
    /// Each getter passes its fixed row key to the key-based accessors below.
    /// </summary>
    public double InteractionSumOfSquares
    {
      get { return SumOfSquares( InteractionRowKey ); }
    }

    public double ErrorSumOfSquares
    {
      get { return SumOfSquares( ErrorRowKey ); }
    }

    public double TotalSumOfSquares
    {
      get { return SumOfSquares( TotalRowKey ); }
    }

    public int InteractionDegreesOfFreedom
    {
      get { return DegreesOfFreedom( InteractionRowKey ); }
    }

    public int ErrorDegreesOfFreedom
    {
      get { return DegreesOfFreedom( ErrorRowKey ); }
    }

    public int TotalDegreesOfFreedom
    {
      get { return DegreesOfFreedom( TotalRowKey ); }
    }

    public double InteractionMeanSquare
    {
      get { return MeanSquare( InteractionRowKey ); }
    }

    public double ErrorMeanSquare
    {
      get { return MeanSquare( ErrorRowKey ); }
    }

    public double InteractionFstatistic
    {
      get { return Fstatistic( InteractionRowKey ); }
    }

    public double InteractionFstatisticPvalue
    {
      get { return FstatisticPvalue( InteractionRowKey ); }
    }


    /// <summary>
    /// Finds the row by key and the column by name, then unboxes the cell as a double; factor rows
    /// are keyed by the factor's Name.
    /// </summary>
    public double SumOfSquares( string factorName )
    {
      int row = IndexOfKey( factorName );
      int col = IndexOfColumn( SumOfSquaresColName );
      return (double)this[IndexOfKey( factorName ), IndexOfColumn( SumOfSquaresColName )];
    }

    public int DegreesOfFreedom( string factorName )
    {
      return (int)this[IndexOfKey( factorName ), IndexOfColumn( DegressOfFreedomColName )];
    }

    public double MeanSquare( string factorName )
    {
      return (double)this[IndexOfKey( factorName ), IndexOfColumn( MeanSquareColName )];
    }

    public double Fstatistic( string factorName )
    {
      return (double)this[IndexOfKey( factorName ), IndexOfColumn( FstatisticColName )];
    }

    public double FstatisticPvalue( string factorName )
    {
      return (double)this[IndexOfKey( factorName ), IndexOfColumn( PvalueColName )];
    }

    /// <summary>
    /// Builds the copy through the column-less constructor, clones each column and the row-key
    /// list, copies the key header and stamps a new creation time.
    /// </summary>
    public object Clone()
    {
      TwoWayAnovaTable table = new TwoWayAnovaTable( true );

      for ( int i = 0; i < Cols; i++ )
      {
        table.columns_.Add( columns_[i].Clone() as DFColumn );
      }

      table.rowKeys_ = rowKeys_.Clone() as ArrayList;
      table.creationDate_ = DateTime.Now;
      table.rowKeyHeader_ = rowKeyHeader_;

      return table;
    }

    #endregion // Public methods and properties

    #region Protected methods

    /// <summary>
    /// In this variant the caller supplies both the sum of squares and its degrees of freedom; mean
    /// square, F and p are then formed as in the vector overload.
    /// </summary>
    protected virtual void AddAnovaRowForFactor( double factorSumOfSquares,
      int degreesOfFreedom, LinearRegressionAnova lrAnova,
      string factorName )
    {
      double factorMS = factorSumOfSquares / degreesOfFreedom;
      double fStat = factorMS / lrAnova.MeanSquaredResidual;
      double factorPvalue;
      if ( lrAnova.ErrorDegreesOfFreedom == 0 )
      {
        factorPvalue = StatsSettings.NumericMissingValue;
      }
      else
      {
        FDistribution fDist = new FDistribution( degreesOfFreedom,
          lrAnova.ErrorDegreesOfFreedom );
        factorPvalue = 1.0 - fDist.CDF( fStat );
      }

      DataFrame factorRow = AddRow( factorName, new object[]
      {
        degreesOfFreedom, factorSumOfSquares, factorMS, fStat, factorPvalue
      } );
    }

    /// <summary>
    /// Each vector entry is one parameter's sum of squares, so the row's df is the vector length
    /// and its SS is their total. For example, [2.0, 4.0] gives df 2, SS 6 and MS 3; with a
    /// residual mean square of 1.5, F is 2, and p is the upper tail of F(2, error df) at 2.
    /// </summary>
    protected virtual void AddAnovaRowForFactor( DoubleVector factorSumOfSquares,
      LinearRegressionAnova lrAnova, string factorName )
    {
      // Compute degrees of freedom
      int df = factorSumOfSquares.Length;

      // Compute factor sum of squares
      double ss = 0.0d;
      for ( int i = 0; i < factorSumOfSquares.Length; i++ ) 
        ss += factorSumOfSquares[i];
      
      // Compute mean square for treatment
      double ms = ss / df;

      // Compute F statistic -- ratio of mean square treatment to mean square error.
      double fStat = ms / lrAnova.MeanSquaredResidual;

      // Lookup the p-value.
      double p;
      // With zero error degrees of freedom no F distribution can be formed, so p is stored as the
      // missing value while F is still written.
      if ( lrAnova.ErrorDegreesOfFreedom == 0 ) p = StatsSettings.NumericMissingValue;
      else
      {
        FDistribution fDist =
          new FDistribution( df, lrAnova.ErrorDegreesOfFreedom );
        p = 1.0 - fDist.CDF( fStat );
      }

      DataFrame factorRow = AddRow( factorName, new object[]
      {
        df, ss, ms, fStat, p
      } );
    }

    #endregion // Protected methods
  }
}
