using System;
using System.Linq;
using CenterSpace.NMath.Core;
using App.Filters;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Abstract base class for two-way ANOVA computations.
  /// </summary>
  [Serializable]
  public abstract class TwoWayAnovaBase {

    #region Constructors

    /// <summary>
    /// Constructor for a two-way analysis of variances.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The constructor checks to see if any data values are NaN.
    /// If one is, it throws an <see cref="InvalidArgumentException"/>.
    /// </para>
    /// </remarks>
    /// <param name="data">Trial result data where capability data is stored as
    /// <see cref="DFNumericColumn"/>.</param>
    /// <param name="factorAColIndex">Column number in the DataFrame for factor A.</param>
    /// <param name="factorBColIndex">Column number in the DataFrame for factor B.</param>
    /// <param name="dataColIndex">Column number in the DataFrame for the main
    /// experimental data.</param>
    public TwoWayAnovaBase(DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex) {
      // Both factors are read before MakeCellData runs, because the cell grid is sized from their
      // level counts and grouped by their levels.
      factorA_ = data.GetFactor(factorAColIndex);
      factorB_ = data.GetFactor(factorBColIndex);

      // MakeCellData is called with its default requireBalancedData of true, so any empty or
      // unequal cell makes this constructor throw and the returned flag is never false-with-gaps
      // here.
      bool hasMissingCells = MakeCellData(data, factorAColIndex, factorBColIndex, dataColIndex);
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other">Two way anaova object to copy.</param>
    protected TwoWayAnovaBase(TwoWayAnovaBase other) {
      observations_ = other.observations_;
      // The cell array is new, but each cell reference is shared with the source object rather
      // than cloned, unlike the two factors below.
      cells_ = new DFNumericColumn[other.cells_.GetLength(0), other.cells_.GetLength(1)];

      for( int i = 0; i < other.cells_.GetLength(0); i++ ) {
        for( int j = 0; j < other.cells_.GetLength(1); j++ ) {
          cells_[i, j] = other.cells_[i, j];
        }
      }

      // Factors are cloned so that later changes to one object's factors do not show through in
      // the copy.
      factorA_ = (Factor)other.factorA_.Clone();
      factorB_ = (Factor)other.factorB_.Clone();
    }

    /// <summary>
    /// Protected default constructor.  Can't instantiate abstract class.
    /// </summary>
    protected TwoWayAnovaBase() {}

    #endregion Constructors 

    #region Public methods and properties

    /// <summary>
    /// Gets the grand mean of the observations.
    /// </summary>
    public abstract double GrandMean {
      get;
    }

    /// <summary>
    /// Gets the regression parameter for the intercept.
    /// </summary>
    public abstract AnovaRegressionParameter RegressionInterceptParameter {
      get;
    }

    /// <summary>
    /// Returns the mean of the cell corresponding to the given factor
    /// names and factor levels.
    /// </summary>
    /// <remarks>
    /// Recall that cells represent the combination of the levels of factor A and factor B.
    /// </remarks>
    /// <param name="factorAName">Name of factor A.</param>
    /// <param name="factorALevel">Level of factor A.</param>
    /// <param name="factorBName">Name of factor B.</param>
    /// <param name="factorBLevel">Level of factor B.</param>
    /// <returns>The cell mean corresponding to the given factor names and factor levels.</returns>
    public double GetMeanForCell(string factorAName, object factorALevel,
      string factorBName, object factorBLevel ) {
      // Goes through GetCellData, so the same name swap and level lookup rules apply, and the mean
      // is taken over a cloned column.
      return StatsFunctions.Mean( GetCellData(factorAName, factorALevel, factorBName, factorBLevel) );
    }

    /// <summary>
    /// Returns the data of the cell corresponding to the given factor
    /// names and factor levels.
    /// </summary>
    /// <remarks>
    /// Recall that cells represent the combination of the levels of factor A and factor B.
    /// </remarks>
    /// <param name="factorAName">Name of factor A.</param>
    /// <param name="factorALevel">Level of factor A.</param>
    /// <param name="factorBName">Name of factor B.</param>
    /// <param name="factorBLevel">Level of factor B.</param>
    /// <returns>The cell data corresponding to the given factor names and factor
    ///   levels, in a copy.
    ///   The data in the df column returned is sorted in the original order
    ///   in the df column. </returns>
    public DFNumericColumn GetCellData( string factorAName, 
      object factorALevel, string factorBName, object factorBLevel ) {

      object levelA, levelB;
      // Any name other than factor A's is treated as factor B's name without being checked, and
      // the two levels are swapped so levelA always indexes factor A.
      if( factorAName.Equals(factorA_.Name) ) {
        levelA = factorALevel;
        levelB = factorBLevel;
      } else {  // factorAName.Equals(factorB_.Name)
        levelA = factorBLevel;
        levelB = factorALevel;
      }

      // Array.IndexOf compares with Equals, so a level must match the stored level object's type
      // as well as its value; for example the int 1 does not match the string "1".
      int rowIndex = Array.IndexOf( factorA_.Levels, levelA );
      int colIndex = Array.IndexOf( factorB_.Levels, levelB );

      if( rowIndex < 0 || colIndex < 0 ) {
        throw new InvalidArgumentException(
          string.Format( "No cell for factor A = {0}, factor A level = {1}, factor B = {2}, factor B level = {3}",
            factorAName, factorALevel, factorBName, factorBLevel ) );
      }

      // A clone is returned so callers cannot alter the cell data held by this object.
      return (DFNumericColumn)cells_[rowIndex, colIndex].Clone();
    }

    /// <summary>
    /// Gets the mean for the given factor level.
    /// </summary>
    /// <remarks>
    /// The mean is computed as the mean of all the data cells of the
    /// given factor level.  For example, if <paramref name="factorName"/> is "factor A",
    /// and <paramref name="factorLevel"/> is "a", then the mean for
    /// level "a" is the sum of all the observations where factor A is at
    /// level "a", divided by the number of observations.  If there are
    /// missing cells (as would be the case in an unbalanced ANOVA) the mean
    /// is computed as the average of the means of the non-missing cells.
    /// </remarks>
    /// <param name="factorName">The name of a two-way ANOVA factor.</param>
    /// <param name="factorLevel">A level of the two-way ANOVA factor with the given name.</param>
    /// <returns>The mean for the given factor level.</returns>
    public double GetMeanForFactorLevel( string factorName, object factorLevel ) {
      double levelMean = 0;
      if( factorName.Equals(factorA_.Name) ) {
        int rowIndex = Array.IndexOf( factorA_.Levels, factorLevel );
        // A level that is not found gives -1, which would index outside cells_, so it is rejected
        // before the loop.
        if( rowIndex < 0 )
          throw new InvalidArgumentException("No level = " + factorLevel + " for factor " + factorName + " in two way ANOVA.");

        for( int j = 0; j < factorB_.NumberOfLevels; j++ ) {
          levelMean += StatsFunctions.Mean( cells_[rowIndex, j] );
        }
        // This is the unweighted mean of cell means; for example cell means 2 and 4 with 1 and 3
        // observations give 3, not the pooled mean of 3.5.
        levelMean /= factorB_.NumberOfLevels;
      }
      else if( factorName.Equals(factorB_.Name) ) {
        int colIndex = Array.IndexOf( factorB_.Levels, factorLevel );
        if( colIndex < 0 )
          throw new InvalidArgumentException("No level = " + factorLevel + " for factor " + factorName + " in two way ANOVA.");

        for( int i = 0; i < factorA_.NumberOfLevels; i++ ) {
          levelMean += StatsFunctions.Mean( cells_[i, colIndex] );
        }
        levelMean /= factorA_.NumberOfLevels;
      }
      else {
        throw new InvalidArgumentException("No factor: " + factorName + " for two way ANOVA.");
      }

      return levelMean;
    }

    #endregion Public methods and properties

    #region Protected methods and properties

    // Reusable subroutine to compute the sum of squares of model parameters to left of the intercept parameter.
    protected virtual DoubleVector ComputeFactorSumsOfSquares( DoubleMatrix regressionMatrix ) {

      // The sum of squares to the left of the intercept terms.
      // This corresponds to the X(j) | X(0) value at index 0,
      //   and the X(j) | X(0), ..., X(j-1) values at indices 1,...,n.
      DoubleVector allNparams = new DoubleVector( regressionMatrix.Cols + 1 );

      // Want a linear regression that includes the intercept parameter
      // to compute model sums of squares of parameters to left of intercept.
      LinearRegression lr = new LinearRegression();

      LinearRegressionAnova lrAnova;
      Slice incrementalSlice = new Slice( 1, 1 );
      // The trailing underscore matches the field naming, but this is a local used first for the
      // intercept model and then for the running model sum of squares.
      double modelSS_ = 0;  // model sum of squares, intercept model

      // Calculate the X(j) | X(0) value, the model sum of squares left of the intercept term.
      // Regress the observations on the first column of the regression matrix, with intercept.
      lr.SetRegressionData( regressionMatrix[Slice.All, new Slice( 0, 1 )], observations_, true );
      // The deviations are measured from the mean of the regression's own observations, so both
      // models in this step use the same reference.
      double mean = NMathFunctions.Mean( lr.Observations );
      DoubleVector YhatforTh1 = lr.PredictedObservations( lr.PredictorMatrix );
      double temp;
      for( int i = 0; i < YhatforTh1.Length; i++ ) {
        temp = YhatforTh1[i] - mean;
        modelSS_ += temp*temp;
      }

      // Compute the regession without intercept:
      //   regress the observations on the first column of the regression matrix.
      lr.SetRegressionData( regressionMatrix[Slice.All, new Slice( 0, 1 )], observations_, false );
      mean = NMathFunctions.Mean( lr.Observations );
      YhatforTh1 = lr.PredictedObservations( lr.PredictorMatrix );
      double noIntRemainingModelSS = 0;  // model sum of squares, no-intercept model
      for( int i = 0; i < YhatforTh1.Length; i++ ) {
        temp = YhatforTh1[i] - mean;
        noIntRemainingModelSS += temp*temp;
      }

      // X(j) | X(0) = regression of no-intercept model - regression of intercept model
      allNparams[0] = noIntRemainingModelSS - modelSS_;

      // Now go through each parameter and calculate the model sum of squares left of it
      // (excluding the intercept term).
      modelSS_ = 0;  // model sum of squares, previous regression
      for( int i = 0; i < regressionMatrix.Cols; i++ ) {
        // We want to regress every model parameter to left of the intercept separately,
        // so go through each one by one, indexing the regression matrix of all model 
        // parameters incrementally, one more regression parameter with each iteration.
        incrementalSlice.Set( 0, (i+1), 1 );

        // Do the linear regression. This does a lot of extra work because we only want the mode sum of square for 
        // the model parameters.  
        lr.SetRegressionData( regressionMatrix[Slice.All, incrementalSlice], observations_, true );

        // A failed fit would leave RegressionSumOfSquares unusable, and every later increment
        // depends on the previous one, so the loop stops here.
        if( !lr.IsGood ) {
          throw new NMathException("Catastrophic failure. Contact CenterSpace Software technical support (support@vendor.example).  This error should not occur.");
        }

        lrAnova = new LinearRegressionAnova( lr );
        // Each entry is the gain over the previous, smaller model; for example running totals 10,
        // 14 and 15 give increments 10, 4 and 1.
        allNparams[i + 1] = lrAnova.RegressionSumOfSquares - modelSS_;
        modelSS_ = lrAnova.RegressionSumOfSquares;
      }

      return allNparams;
    }

    // Computes the sequential sums of squares of three consecutive groups of regression matrix columns.
    protected virtual DoubleVector ComputeFactorSumsOfSquares( LinearRegression lr,
                                                               int numFirstFactors, int numSecondFactors, int numThirdFactors ) {

      double observationsMean = NMathFunctions.Mean( observations_ );
      DoubleVector parameters = lr.Parameters;
      DoubleMatrix matrix = lr.RegressionMatrix;
      // totalSS is the model sum of squares of the fit already held by lr, using all columns,
      // measured about the observation mean.
      double totalSS = LeastSquaresSolver.SumSquaredDeviations( NMathFunctions.Product( matrix, parameters ).DataBlock.Data, observationsMean );

      LeastSquaresSolver solver = new LeastSquaresSolver();
      // Columns are assumed to be ordered as first group, second group, then third group; the
      // third group is always the right-most block that is dropped first.
      Slice currentSlice = new Slice( 0, matrix.Cols - numThirdFactors );
      DoubleMatrix currentMatrix = matrix[Slice.All, currentSlice];
      parameters = solver.Solve( currentMatrix, observations_, true );
      double ss2 = LeastSquaresSolver.SumSquaredDeviations( NMathFunctions.Product( currentMatrix, parameters ).DataBlock.Data, observationsMean );

      // This is the gain from adding the third group to the first two.
      double X1X2X3SS = totalSS - ss2;

      // This slice ends before both the second and third groups, so it holds only the first group.
      currentSlice.Set( 0, matrix.Cols - numSecondFactors - numThirdFactors, 1 );
      currentMatrix = matrix[Slice.All, currentSlice];
      parameters = solver.Solve( currentMatrix, observations_, true );
      double ss23 = LeastSquaresSolver.SumSquaredDeviations( NMathFunctions.Product( currentMatrix, parameters ).DataBlock.Data, observationsMean );

      // The first group's value is its own model sum of squares, and the later groups get their
      // sequential gains, so the three values add up to totalSS.
      double X2X3SS = ss2 - ss23;
      double X1SS = ss23;


      return new DoubleVector(new[] { X1SS, X2X3SS, X1X2X3SS }); 
    }

    /// <summary>
    /// Makes the parameter objects for the given factor, based on the regression done to 
    /// calculate the sum of squares of the factor.
    /// </summary>
    /// <param name="lr">Regression used in ANOVA computation.</param>
    /// <param name="parameterSumsOfSquares">Computed parameter sum of squares.
    /// Can be null, in which case each parameters SS is set to NaN.</param>
    /// <param name="sumOfSquaresIndex">Column of regression matrix where the sum of 
    /// squares parameter for the given factor starts.</param>
    /// <param name="factor">Factor that parameter objects are being made for.</param>
    /// <returns>The newly created parameter objects.</returns>
    protected AnovaRegressionFactorParam[] MakeFactorParameters(
      LinearRegression lr, DoubleVector parameterSumsOfSquares,
      int sumOfSquaresIndex, Factor factor ) {
      // One parameter per level except the last, since the last level is the base level with no
      // regression column of its own.
      AnovaRegressionFactorParam[] factorParams = new AnovaRegressionFactorParam[factor.NumberOfLevels - 1];

      int pIdx = 0;
      double ss;
      for( int i = 0; i < factor.NumberOfLevels - 1; i++ ) {
        // With no sums of squares given, NaN marks each parameter's value as not computed.
        ss = parameterSumsOfSquares == null ? double.NaN : parameterSumsOfSquares[sumOfSquaresIndex];
        factorParams[pIdx++] = new AnovaRegressionFactorParam( lr, sumOfSquaresIndex, ss,
                                                               factor.Name, factor.Levels[i],
                                                               1.0 );
        // The index walks the factor's regression columns in step with its levels, so the caller's
        // start column must be where this factor's block begins.
        sumOfSquaresIndex++;
      }

      return factorParams;
    }

    // Returns the intercept parameter sum of squares. This amount is the amount of sum of squares that is deocmposed for parameter
    // associated with the intercept.
    protected double InterceptParameterSumOfSquares( DoubleMatrix regressionMatrix, double observationsMean ) {
      // Column 1 alone is fitted with no intercept, and this model sum of squares is the baseline
      // subtracted below.
      DoubleMatrix lhs = regressionMatrix[Slice.All, new Slice(1, 1)];
      LinearRegression lr = new LinearRegression(lhs, observations_, false);
      DoubleVector YhatforTh1 = lr.PredictedObservations(lr.PredictorMatrix);
      double modelSSIntercept = 0;
      for( int i = 0; i < YhatforTh1.Length; i++ ) {
        double temp = YhatforTh1[i] - observationsMean;
        modelSSIntercept += temp * temp;
      }

      // Columns 0 and 1 together are fitted, so the difference is the share added by column 0 over
      // column 1 alone.
      DoubleMatrix xMatrix = regressionMatrix[Slice.All, new Slice(0, 2)];
      lr.SetRegressionData(xMatrix, observations_, false);
      YhatforTh1 = lr.PredictedObservations(lr.PredictorMatrix);
      double modelSSInterceptPlusF1 = 0;
      for( int i = 0; i < YhatforTh1.Length; i++ ) {
        double temp = YhatforTh1[i] - observationsMean;
        modelSSInterceptPlusF1 += temp * temp;
      }

      return modelSSInterceptPlusF1 - modelSSIntercept;
    }

    /// <summary>
    /// Makes the parameter objects for the interaction term, based on the regression done to
    /// calculate the sum of squares of the interaction terms.
    /// </summary>
    /// <param name="lr">Regression used in ANOVA computation.</param>
    /// <param name="parameterSumsOfSquares">Computed parameter sum of squares.
    /// Can be null, in which case each parameters SS is set to NaN.</param>
    /// <param name="sumOfSquaresIndex">Column of regression matrix where the sum of 
    /// squares parameter for the given factor starts.</param>
    /// <returns>The newly created parameter objects.</returns>
    protected AnovaRegressionInteractionParam[] MakeInteractionParameters(
      LinearRegression lr, DoubleVector parameterSumsOfSquares,
      int sumOfSquaresIndex ) {

      // One interaction parameter per pair of non-base levels; for example 2 and 3 levels give 1 ×
      // 2 = 2 parameters.
      AnovaRegressionInteractionParam[] interactionParams = new AnovaRegressionInteractionParam[
        (factorA_.Levels.Length - 1) * (factorB_.Levels.Length - 1) ];

      int pIdx = 0;
      double ss;
      for( int i = 0; i < factorA_.Levels.Length - 1; i++ ) {
        for( int j = 0; j < factorB_.Levels.Length - 1; j++ ) {
          // The nested loops visit factor B's levels fastest, so the interaction columns must be
          // laid out in that order from the start column.
          ss = parameterSumsOfSquares == null ? double.NaN : parameterSumsOfSquares[sumOfSquaresIndex];
          interactionParams[pIdx++] = new AnovaRegressionInteractionParam( lr, sumOfSquaresIndex, ss,
                                                                           factorA_.Name, factorA_.Levels[i],
                                                                           factorB_.Name, factorB_.Levels[j] );
          sumOfSquaresIndex++;
        }
      }

      return interactionParams;
    }

    /// <summary>
    /// Returns true if any cell is empty or differs in size from the first cell.
    /// </summary>
    protected bool MakeCellData( DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex, bool requireBalancedData = true ) {
      // The NaN check runs before any grouping, so no cell is built from data with missing values.
      if( StatsFunctions.NaNCheck( data[dataColIndex] ) ) {
        throw new InvalidArgumentException( "Data for two-way ANOVA cannot contain missing values (NaNs)." );
      }

      // create the groupings (a Subset per cell) for computing cell data
      Subset[,] indexMatrix = Subset.GetGroupings( factorA_, factorB_ );

      // create each cell
      cells_ = new DFNumericColumn[factorA_.NumberOfLevels, factorB_.NumberOfLevels];
      bool hasMissingCells = false;

      for( int i = 0; i < factorA_.NumberOfLevels; i++ ) {
        for( int j = 0; j < factorB_.NumberOfLevels; j++ ) {
          // Cell [0,0] is the reference size, so a design is only called balanced when every cell
          // matches that first cell and none is empty.
          if( indexMatrix[i, j].Length == 0
            || indexMatrix[i, j].Length != indexMatrix[0, 0].Length ) {

            // In balanced mode the first uneven cell throws; otherwise the flag is set and the
            // cell is still stored, even if it is empty.
            if( requireBalancedData ) {
              throw new NMathException( "Data has missing elements. Is this anova unbalanced?" );
            } else {
              hasMissingCells = true;
            }
          }

          // Data already in a numeric column is used as it stands; anything else is wrapped in a
          // new numeric column, and a failed conversion there turns into the message that the
          // derived constructors rethrow.
          if( data[dataColIndex, indexMatrix[i, j]] is DFNumericColumn ) {
            cells_[i, j] = (DFNumericColumn)data[dataColIndex, indexMatrix[i, j]];
          } else {
            cells_[i, j] = new DFNumericColumn( "cells", data[dataColIndex, indexMatrix[i, j]] );
          }
        }
      }

      return hasMissingCells;
    }

    // Data on which ANOVA test is being performed
    protected DoubleVector observations_;

    // Cell data: hold subsets of observations_.
    protected DFNumericColumn[,] cells_;

    // Levels and names of factors
    protected Factor factorA_;
    protected Factor factorB_;

    #endregion Protected methods and properties
  }

}
