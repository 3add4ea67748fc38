/*
 * Builds an unbalanced two-way ANOVA table as rows of the inherited TwoWayAnovaTable. Rows are
 * added in a fixed order: factor A, factor B, an optional interaction row, then error and total
 * rows. The error and total rows come from a LinearRegressionAnova, so the same regression fit
 * feeds every row. One constructor takes each sum of squares as a scalar and works out degrees of
 * freedom from the factor levels. The others take vectors and hand them to the vector overload of
 * AddAnovaRowForFactor.
 */
using System;


using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Summary description for TwoWayAnovaUnbalancedTable.
  /// </summary>
  public class TwoWayAnovaUnbalancedTable :
    TwoWayAnovaTable
  {
    #region Construction

    /// <summary>
    /// DataFrame for display.  
    /// </summary>
    public TwoWayAnovaUnbalancedTable()
      :
      base()
    {
    }

    /// <summary>
    /// Scalar form. Each factor's degrees of freedom is its level count minus one, and the
    /// interaction's is their product; for example, 3 and 4 levels give 2, 3 and 6.
    /// </summary>
    public TwoWayAnovaUnbalancedTable(Tuple<Factor, double> factorAandSumSquares, Tuple<Factor, double> factorBandSumSquares, double interactionSumOfSquares, TwoWayAnovaUnbalanced.ParameterOrder coefficientOrder, LinearRegressionAnova lrAnova)
      : 
      this()
    {
      // The table is named after the parameter order, so tables built for different orders can be
      // told apart.
      this.Name = coefficientOrder.ToString();


      this.CoefficientOrder = coefficientOrder;
      
      int aMinus1 = factorAandSumSquares.Item1.NumberOfLevels - 1;
      int bMinus1 = factorBandSumSquares.Item1.NumberOfLevels - 1;
      int  ab_minus1 = aMinus1 * bMinus1;

      if (factorAandSumSquares != null)
      {
        Factor factor = factorAandSumSquares.Item1;
        double ss = factorAandSumSquares.Item2;
        AddAnovaRowForFactor(ss, aMinus1, lrAnova, factor.Name);
      }

      if (factorBandSumSquares != null)
      {
        Factor factor = factorBandSumSquares.Item1;
        double ss = factorBandSumSquares.Item2;
        AddAnovaRowForFactor(ss, bMinus1, lrAnova, factor.Name);
      }

      // Passing NaN as the interaction sum of squares leaves out the interaction row entirely.
      if (!Double.IsNaN(interactionSumOfSquares))
      {
        AddAnovaRowForFactor(interactionSumOfSquares, ab_minus1, lrAnova, InteractionRowKey);
      }

      // Add error row
      double ssError = lrAnova.ResidualSumOfSquares;
      int dfError = lrAnova.ErrorDegreesOfFreedom;
      // The mean square is the residual sum of squares over the error degrees of freedom; for
      // example, 12 over 4 gives 3. Zero degrees of freedom gives infinity or NaN under double
      // division.
      double msError = ssError / dfError;

      // The error row carries no F or p-value. The total row that follows adds the error and model
      // degrees of freedom and the residual and regression sums of squares, leaving its mean
      // square, F and p-value missing.
      DataFrame dfError_row = AddRow(
          ErrorRowKey, 
        new object[]{                       
            dfError, 
            ssError, 
            msError,
            StatsSettings.NumericMissingValue, // F
            StatsSettings.NumericMissingValue, // p-value
          }
      );

      // Add total row
      DataFrame dfTotal_row = AddRow(
          TotalRowKey, 
        new object[]{                       
            lrAnova.ErrorDegreesOfFreedom + lrAnova.ModelDegreesOfFreedom,
            lrAnova.ResidualSumOfSquares + lrAnova.RegressionSumOfSquares, 
            StatsSettings.NumericMissingValue, // msTotal
            StatsSettings.NumericMissingValue, // F
            StatsSettings.NumericMissingValue, // p-value
          }
      );
    }

    /// <summary>
    /// Vector form. Degrees of freedom are not computed here, because each vector is passed whole
    /// to the vector overload of AddAnovaRowForFactor. A null factor tuple adds no row for that
    /// factor.
    /// </summary>
    public TwoWayAnovaUnbalancedTable(Tuple<Factor, DoubleVector> factorAandSumSquares, Tuple<Factor, DoubleVector> factorBandSumSquares, DoubleVector interactionSumOfSquares, TwoWayAnovaUnbalanced.ParameterOrder coefficientOrder, LinearRegressionAnova lrAnova)
      :
      this()
    {
      this.Name = coefficientOrder.ToString();
      this.CoefficientOrder = coefficientOrder;

      // These locals are reused for factor A and then factor B.
      DoubleVector ss = null;
      Factor factor = null;

      if (factorAandSumSquares != null)
      {
        ss = factorAandSumSquares.Item2;
        factor = factorAandSumSquares.Item1;
        AddAnovaRowForFactor(ss, lrAnova, factor.Name);
      }

      if (factorBandSumSquares != null)
      {
        
        ss = factorBandSumSquares.Item2;
        factor = factorBandSumSquares.Item1;
        AddAnovaRowForFactor(ss, lrAnova, factor.Name);
      }

      if (interactionSumOfSquares != null)
      {
        // An interaction vector that is null or empty adds no interaction row, so the error row
        // follows the factor rows directly.
        if (interactionSumOfSquares.Length > 0)
        {
          AddAnovaRowForFactor(interactionSumOfSquares, lrAnova, InteractionRowKey);
        }
      }

      // Add error row
      double ssError = lrAnova.ResidualSumOfSquares;
      int dfError = lrAnova.ErrorDegreesOfFreedom;
      // Same error mean square as the scalar form: residual sum of squares over error degrees of
      // freedom.
      double msError = ssError / dfError;

      DataFrame dfError_row = AddRow(
          ErrorRowKey,
        new object[]{                       
            dfError, 
            ssError, 
            msError,
            StatsSettings.NumericMissingValue, // F
            StatsSettings.NumericMissingValue, // p-value
          }
      );

      // Add total row
      DataFrame dfTotal_row = AddRow(
          TotalRowKey,
        new object[]{                       
            lrAnova.ErrorDegreesOfFreedom + lrAnova.ModelDegreesOfFreedom,
            lrAnova.ResidualSumOfSquares + lrAnova.RegressionSumOfSquares, 
            StatsSettings.NumericMissingValue, // msTotal
            StatsSettings.NumericMissingValue, // F
            StatsSettings.NumericMissingValue, // p-value
          }
      );
    }

    /// <summary>
    /// Main-effects-only form. It passes a null interaction vector to the vector constructor, so
    /// the table never has an interaction row.
    /// </summary>
    public TwoWayAnovaUnbalancedTable(Tuple<Factor, DoubleVector> factorAandSumSquares, Tuple<Factor, DoubleVector> factorBandSumSquares, TwoWayAnovaUnbalanced.ParameterOrder coefficientOrder, LinearRegressionAnova lrAnova)
      :
      this(factorAandSumSquares, factorBandSumSquares, (DoubleVector)null, coefficientOrder, lrAnova)
    {
    }
    #endregion Construction

    #region Properties

        /// <summary>
    /// Gets the order of the coefficients of this solution.
    /// </summary>
    public TwoWayAnovaUnbalanced.ParameterOrder CoefficientOrder { get; private set; }

    #endregion Properties

  }
}
