using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Abstract base class for regression types.
  /// </summary>
  [Serializable]
  public abstract class RegressionBase
  {
    /// <summary>
    /// Initializes a new instance of the RegressionBase class. 
    /// </summary>
    protected RegressionBase() { }

    /// <summary>
    /// Initializes a new instance of the RegressionBase class. 
    /// </summary>
    /// <remarks>
    /// Used by subclasses MultipleLinearRegression and LogisticRegression 
    /// constructors.
    /// </remarks>
    /// <param name="other">RegressionBase instance to copy.</param>
    protected RegressionBase( RegressionBase other )
    {
      isGood_ = other.isGood_;
      errorMessage_ = other.errorMessage_;
      // The backing matrix is larger than the visible regression matrix; spare rows and columns
      // are kept so adds can usually avoid a resize.
      regressionData_ = (DoubleMatrix)other.regressionData_.Clone();
      regMatRowSlice_ = (Slice)other.regMatRowSlice_.Clone();
      regMatColSlice_ = (Slice)other.regMatColSlice_.Clone();
      // The view is taken from the new copy of the data, so the copy shares no storage with the
      // source instance.
      regressionMatrix_ = regressionData_[other.regMatRowSlice_,other.regMatColSlice_];
      observationData_ = (DoubleVector)other.observationData_.Clone();
      // Observations are a view over the copied backing vector using the same row slice, so both
      // stay aligned row for row.
      observations_ = observationData_[regMatRowSlice_];
      parameters_ = (DoubleVector)other.parameters_.Clone();
      hasIntercept_ = other.hasIntercept_;
      rowResizeIncrement_ = other.rowResizeIncrement_;
      colResizeIncrement_ = other.colResizeIncrement_;
    }

    /// <summary>
    /// The calculated parameters as a DoubleVector.
    /// </summary>
    public DoubleVector Parameters
    {
      get { return parameters_; }
    }

    /// <summary>
    /// The regression matrix.
    /// </summary>
    /// <remarks>
    /// Returns a read-only DoubleMatrix.
    /// </remarks>
    public DoubleMatrix RegressionMatrix
    {
      get { return regressionMatrix_; }
    }

    /// <summary>
    /// The regression matrix without the intercept column.
    /// </summary>
    /// <remarks>
    /// Returns a read-only DoubleMatrix.
    /// </remarks>
    public DoubleMatrix PredictorMatrix
    {
      get
      {
        if( hasIntercept_ )
        {
          // With only the intercept column present there are no predictors, so the whole
          // regression matrix is returned rather than an empty view.
          if( regressionMatrix_.Cols > 1 )
          {
            Range rows = Range.All;
            Range cols = new Range( 1, Position.End );
            return regressionMatrix_[rows, cols];
          }
        }
        return regressionMatrix_;
      }
    }

    /// <summary>
    /// The observation (or dependent variable) values.
    /// </summary>
    public DoubleVector Observations
    {
      get { return observations_; }
    }

    /// <summary>
    /// The number of predictor (or independent) variables.
    /// </summary>
    public int NumberOfPredictors
    {
      get
      {
        // The intercept occupies column 0 and counts as a parameter but not as a predictor.
        if( hasIntercept_ )
          return regressionMatrix_.Cols - 1;
        else
          return regressionMatrix_.Cols;
      }
    }

    /// <summary>
    /// The number of parameters.
    /// </summary>
    public int NumberOfParameters
    {
      get { return regressionMatrix_.Cols; }
    }

    /// <summary>
    /// The number of observations.
    /// </summary>
    public int NumberOfObservations
    {
      get { return observations_.Length; }
    }

    /// <summary>
    /// The row resize increment for this regression.
    /// </summary>
    /// <remarks>
    /// This value determines the number of rows to increase the size of the
    /// internal data matrix when it needs to be resized when a new observation
    /// is added. The default is 10.
    /// </remarks>
    public int RowResizeIncrement
    {
      get { return rowResizeIncrement_; }
      set { rowResizeIncrement_ = value; }
    }

    /// <summary>
    /// The column resize increment for this regression.
    /// </summary>
    /// <remarks>
    /// This value determines the number of columns to increase the size of
    /// the internal data matrix when it needs to be resized when a new
    /// predictor is added. The default is 10.
    /// </remarks>
    public int ColumnResizeIncrement
    {
      get { return colResizeIncrement_; }
      set { colResizeIncrement_ = value; }
    }

    /// <summary>
    /// Indicates whether or not the regression model has an intercept parameter.
    /// </summary>
    public bool HasInterceptParameter
    {
      get { return hasIntercept_; }
    }

    /// <summary>
    /// True if the regression is good.
    /// </summary>
    /// <seealso cref="ParameterCalculationErrorMessage"/>
    public bool IsGood
    {
      get { return isGood_; }
    }

    /// <summary>
    /// If the calculation of the regression parameters fails (the regression
    /// is not good), then this message is set, otherwise it is null.
    /// </summary>
    /// <seealso cref="IsGood"/>
    public string ParameterCalculationErrorMessage
    {
      get { return errorMessage_; }
    }

    /// <summary>
    /// The intercept parameter.
    /// </summary>
    public double Intercept
    {
      get
      {
        // Parameter 0 is the intercept only when the intercept column exists; otherwise 0.0 is
        // reported.
        if( HasInterceptParameter )
          return parameters_[0];
        else
          return 0.0;
      }
    }

    /// <summary>
    /// Adds a predictor to the regression.
    /// </summary>
    /// <param name="predictorValues">
    /// Values for the new predictor variable.
    /// </param>
    /// <exception cref="MismatchedSizeException">
    /// If the size of <paramref name="predictorValues"/> does not match the 
    /// number of rows in the regression matrix.
    /// </exception>
    public void AddPredictor( DoubleVector predictorValues )
    {
      if( predictorValues.Length != regressionMatrix_.Rows )
      {
        throw new MismatchedSizeException( "Number of predictor values "
          + "does not match the number of rows in regresssion matrix.", 
          predictorValues.Length, regressionMatrix_.Rows, 
          regressionMatrix_.Cols );
      }
      
      // Check to see if regression matrix needs to be resized
      if( regressionMatrix_.Cols == regressionData_.Cols )
      {
        regressionData_.Resize( regressionData_.Rows, 
          regressionData_.Cols + colResizeIncrement_ );
      }
            
      // Slice representing rows of the incoming predictor vector
      Slice predictorRows = new Slice( 0, regressionMatrix_.Rows ); 

      // Place predictor into last column of regression matrix
      regressionData_.Col( regressionMatrix_.Cols )[predictorRows] = predictorValues;

      // Increment column slice and re-do regression matrix
      regMatColSlice_.Set( regMatColSlice_.Start,
        regMatColSlice_.NumElements + 1, regMatColSlice_.Stride );

      // Re-evaluate regression matrix
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      // Recalulate regression parameters
      RecalculateParameters();
    }

    /// <summary>
    /// Adds multuple predictors to the regression.
    /// </summary>
    /// <param name="predictorValues">
    /// Values for the new predictor variables.
    /// </param>
    /// <exception cref="MismatchedSizeException">
    /// If the number of <b>rows</b> of <paramref name="predictorValues"/> does
    /// not match the number of <b>rows</b> in the regression matrix.
    /// </exception>
    public void AddPredictors( DoubleMatrix predictorValues )
    {
      if( predictorValues.Rows != regressionMatrix_.Rows )
      {
        throw new MismatchedSizeException( "Number of predictor rows "
          + "does not match the number of rows in regresssion matrix.", 
          predictorValues.Rows, regressionMatrix_.Rows, 
          regressionMatrix_.Cols );
      }
            
      // Check to see if regression matrix needs to be resized
      if( regressionMatrix_.Cols + predictorValues.Cols >= regressionData_.Cols )
      {
        regressionData_.Resize( regressionData_.Rows, 
          regressionData_.Cols + predictorValues.Cols + colResizeIncrement_ );
      }
            
      // Slice representing columns of the regression data matrix to receive
      // the new predictor column(s).
      Slice dataMatColSlice = 
        new Slice( regressionMatrix_.Cols, predictorValues.Cols );

      // Place predictors into last column(s) of regression matrix
      regressionData_[regMatRowSlice_, dataMatColSlice] = predictorValues;

      // Increment column slice and re-do regression matrix
      regMatColSlice_.Set( regMatColSlice_.Start,
        regMatColSlice_.NumElements + predictorValues.Cols, 
        regMatColSlice_.Stride );

      // Re-evaluate regression matrix
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      // Recalulate regression parameters
      RecalculateParameters();
    }

    /// <summary>
    /// Adds the intercept parameter to the regression.
    /// </summary>
    /// <remarks>
    /// This has no effect if the regression model already has an intercept
    /// parameter.
    /// </remarks>
    public void AddInterceptParameter()
    {
      if( !hasIntercept_ )
      {
        // Check to see if regression matrix needs to be resized
        if( regressionMatrix_.Cols == regressionData_.Cols )
        {
          regressionData_.Resize( regressionData_.Rows, 
            regressionData_.Cols + colResizeIncrement_ );
        }
            
        // Slice representing all rows
        Slice all = Slice.All;

        // shift existing columns over one
        for( int col = regressionMatrix_.Cols; col >= 1; col-- )
        {
          regressionData_.Col( col )[all] = regressionData_.Col( col - 1 )[all];
        }
        // now set first (intercept) column to 1.0
        DoubleVector intercept = regressionData_.Col( 0 ).Set( all, 1.0 );

        // Increment column slice and re-do regression matrix
        regMatColSlice_.Set( regMatColSlice_.Start,
          regMatColSlice_.NumElements + 1, regMatColSlice_.Stride );

        // Re-evaluate regression matrix
        regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

        hasIntercept_ = true;
        RecalculateParameters();
      }
    }

    /// <summary>
    /// Abstract method to calculate the regression parameters.
    /// </summary>
    public abstract void RecalculateParameters();

    /// <summary>
    /// Removes a predictor from the regression.
    /// </summary>
    /// <param name="i">Index of the predictor column to remove.</param>
    /// <remarks>
    /// If the regression model has an intercept, the first column cannot
    /// be removed.
    /// </remarks>
    /// <exception cref="CenterSpace.NMath.Core.IndexOutOfRangeException">
    /// If <paramref name="i"/> is not a valid predictor column index.
    /// </exception>
    public void RemovePredictor( int i )
    {
      RemovePredictors( i, 1 );
    }

    /// <summary>
    /// Removes predictors from the regression.
    /// </summary>
    /// <param name="startIndex">
    /// Index of the first predictor column to remove.
    /// </param>
    /// <param name="numberToRemove">
    /// The number of predictor columns to remove.
    /// </param>
    /// <remarks>
    /// If the regression model has an intercept, any column containing the
    /// intercept column can not be removed.
    /// </remarks>
    /// <exception cref="CenterSpace.NMath.Core.IndexOutOfRangeException">
    /// If <paramref name="startIndex"/> is not a valid predictor column index
    /// or <paramref name="numberToRemove"/> goes beyond the last predictor 
    /// column.
    /// </exception>
    public void RemovePredictors( int startIndex, int numberToRemove )
    {
      // Bounds are checked against predictor columns, so startIndex is relative to the predictors,
      // not to the regression matrix.
      int sourceCols = PredictorMatrix.Cols - startIndex - numberToRemove;

      if( sourceCols < 0 )
      {
        throw new CenterSpace.NMath.Core.IndexOutOfRangeException( string.Format(
          "Invalid index range: start = {0}, number to remove = {1}, in RemovePredictors.", 
          startIndex, numberToRemove ) );
      }

      // Predictor index 0 maps to column 1 when an intercept is present, so the intercept column
      // cannot be removed here.
      if( hasIntercept_ ) 
        startIndex++;

      // Slice representing all the rows
      Slice all = Slice.All;

      // shift over succeeding columns
      for( int i = 0; i < sourceCols; i++ )
      {
        // Columns after the removed block are moved left to close the gap; e.g. 5 predictors,
        // removing 1 at index 1 copies predictors 2..4 to 1..3.
        int sourceCol = i + startIndex + numberToRemove;
        if( sourceCol >= regressionMatrix_.Cols )
          break;
        regressionData_.Col( i + startIndex )[all] = 
          regressionData_.Col( sourceCol )[all];
      }

      // Set the column slice to the new width, effectively removing the columns
      regMatColSlice_.Set( regMatColSlice_.Start,
        regMatColSlice_.NumElements - numberToRemove, regMatColSlice_.Stride );

      // re-evaluate regression matrix
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      // recalulate regression parameters
      RecalculateParameters();
    }

    /// <summary>
    /// Removes the intercept parameter from the regression.
    /// </summary>
    /// <remarks>
    /// If the regression model does not have an intercept parameter, this 
    /// call has no effect.
    /// </remarks>
    public void RemoveInterceptParameter()
    {
      if( hasIntercept_ )
      {
        // shift over succeeding columns in regression data matrix
        Slice all = Slice.All;
        // Columns are moved left from the lowest index up, so each source is read before it is
        // overwritten.
        for( int col = 1; col < regressionMatrix_.Cols; col++ )
          regressionData_.Col( col - 1 )[all] = regressionData_.Col( col )[all];

        // do not resize regression data matrix

        // Set the column slice to the new width, effectively removing the column
        regMatColSlice_.Set( regMatColSlice_.Start,
          regMatColSlice_.NumElements - 1, regMatColSlice_.Stride );

        // re-evaluate regression matrix
        regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

        hasIntercept_ = false;
        RecalculateParameters();
      }
    }

    /// <summary>
    /// Adds an observation to the regression.
    /// </summary>
    /// <param name="observedPredictorValues">
    /// Values for all the predictors that produced the observation.
    /// </param>
    /// <param name="observation">
    /// The value of the observation.
    /// </param>
    /// <exception cref="MismatchedSizeException">
    /// If the number of observed predictor values is not equal to the number
    /// of predictors.
    /// </exception>
    public void AddObservation( DoubleVector observedPredictorValues, 
      double observation )
    {
      // The caller supplies only predictor values; the intercept value is filled in here.
      if( observedPredictorValues.Length != NumberOfPredictors )
      {
        throw new MismatchedSizeException( "Number of observed predictor "
          + "values is not equal to number of predictors in AddObservation()." );
      }

      // Check to see if regression data matrix needs to be resized
      if( regressionData_.Rows <= regressionMatrix_.Rows )
      {
        regressionData_.Resize( regressionData_.Rows + rowResizeIncrement_, 
          regressionData_.Cols );
        observationData_.Resize( observationData_.Length + rowResizeIncrement_ );
      }

      int predictorCol;
      if( hasIntercept_ )
      {
        predictorCol = 1;
        // set intercept value to 1.0
        regressionData_.Row( regressionMatrix_.Rows )[0] = 1.0;
      }
      else
      {
        predictorCol = 0;
      }

      // Set values of next row to the observed predictor valuse
      Slice predictors = new Slice( predictorCol, observedPredictorValues.Length );
      regressionData_.Row( regressionMatrix_.Rows )[predictors] = 
        observedPredictorValues;

      // Increment row slice and re-do regression matrix
      regMatRowSlice_.Set( regMatRowSlice_.Start,
        regMatRowSlice_.NumElements + 1, regMatRowSlice_.Stride );

      // re-evaluate regression and predictor matrices
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      // add observation
      observationData_[observations_.Length] = observation;

      // Re-evaluate observation data matrix
      observations_ = observationData_[regMatRowSlice_];
      
      // Recalulate regression parameters
      RecalculateParameters();
    }

    /// <summary>
    /// Adds observations to the regression.
    /// </summary>
    /// <param name="observedPredictorValues">
    /// Values for all the predictors that produced the observations. Each
    /// row corresponds to an observation.
    /// </param>
    /// <param name="observations">The values of the observations.</param>
    /// <exception cref="MismatchedSizeException">
    /// If the number of observed predictor values is not equal to the number
    /// of predictors or if the number of rows in
    /// <paramref name="observedPredictorValues"/> is not equal to the number
    /// of <paramref name="observations"/>.
    /// </exception>
    public void AddObservations( DoubleMatrix observedPredictorValues, 
      DoubleVector observations )
    {
      if( observedPredictorValues.Cols != NumberOfPredictors )
      {
        throw new MismatchedSizeException( "Number of observed predictor "
          + "values is not equal to number of predictors in AddObservations()." );
      }

      if( observedPredictorValues.Rows != observations.Length )
      {
        throw new MismatchedSizeException( "Number of predictor rows is "
          + "not equal to number of observations in AddObservations()." );
      }
      
      // Check to see if regression data matrix needs to be resized
      if( NumberOfObservations + observedPredictorValues.Rows 
        > regressionData_.Rows )
      {
        regressionData_.Resize( regressionData_.Rows 
          + observedPredictorValues.Rows + rowResizeIncrement_, 
          regressionData_.Cols );
        observationData_.Resize( observationData_.Length 
          + observedPredictorValues.Rows + rowResizeIncrement_ );
      }

      // Slice representing rows of the incoming data rows of regression data
      // matrix
      Slice predictorRows = 
        new Slice( regressionMatrix_.Rows, observedPredictorValues.Rows ); 

      int predictorCol;
      if( hasIntercept_ )
      {
        predictorCol = 1;
        // set intercept column to 1.0
        DoubleVector intercept = regressionData_.Col( 0 ).Set( 
          predictorRows, 1.0 );
      }
      else
      {
        predictorCol = 0;
      }

      // Place observed predictors in regression data matrix
      Slice predictorCols = 
        new Slice( predictorCol, observedPredictorValues.Cols );
      regressionData_[predictorRows, predictorCols] = observedPredictorValues;

      // Extend row slice and re-do regression matrix
      regMatRowSlice_.Set( regMatRowSlice_.Start,
        regMatRowSlice_.NumElements + observedPredictorValues.Rows, 
        regMatRowSlice_.Stride );

      // re-evaluate regression and predictor matrices
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      // add observations
      observationData_[predictorRows] = observations;

      // re-evaluate observation matrix
      observations_ = observationData_[regMatRowSlice_];

      // Recalulate regression parameters
      RecalculateParameters();
    }

    /// <summary>
    /// Removes an observation from the regression.
    /// </summary>
    /// <param name="row">
    /// The row index of the observation row in the regression matrix.
    /// </param>
    /// <exception cref="CenterSpace.NMath.Core.IndexOutOfRangeException">
    /// If <paramref name="row"/> does not specify a valid row of the 
    /// regression matrix.
    /// </exception>
    public void RemoveObservation( int row )
    {
      RemoveObservations( row, 1 );
    }

    /// <summary>
    /// Removes observations from the regression.
    /// </summary>
    /// <param name="startRow">
    /// The (zero-based) row index of the first observation row to remove.
    /// </param>
    /// <param name="numberToRemove">
    /// The number of observation rows to remove.
    /// </param>
    /// <exception cref="CenterSpace.NMath.Core.IndexOutOfRangeException">
    /// If <paramref name="startRow"/> is not a valid row index or
    /// <paramref name="numberToRemove"/> specifies an out of range row.
    /// </exception>
    public void RemoveObservations( int startRow, int numberToRemove )
    {
      // A negative remainder means the range runs past the last row; e.g. 10 rows, start 8, remove
      // 3 gives -1.
      int sourceRows = regressionMatrix_.Rows - startRow - numberToRemove;

      if( sourceRows < 0 )
      {
        throw new CenterSpace.NMath.Core.IndexOutOfRangeException( string.Format(
          "Invalid index range: start = {0}, number to remove = {1}, in RemoveObservations.", 
          startRow, numberToRemove ) );
      }

      // Slice representing all the columns
      Slice all = Slice.All;

      // shift over succeeding rows with observations
      for( int i = 0; i < sourceRows; i++ )
      {
        // Rows after the removed block move up to close the gap, and the observation entry moves
        // with its row so they stay paired.
        int sourceRow = i + startRow + numberToRemove;
        int destRow = i + startRow;
        if( sourceRow >= regressionMatrix_.Rows )
          break;
        regressionData_.Row( destRow )[all] = 
          regressionData_.Row( sourceRow )[all];
              
        observationData_[destRow] = observationData_[sourceRow];
      }

      // Set the row slice to the new height, effectively removing the observations
      regMatRowSlice_.Set( regMatRowSlice_.Start,
        regMatRowSlice_.NumElements - numberToRemove, regMatRowSlice_.Stride );

      // re-evaluate regression matrix
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];
      // The observation view must use the new row slice so its length matches the regression
      // matrix rows.
      observations_ = observationData_[regMatRowSlice_];

      // recalulate regression parameters
      RecalculateParameters();
    }

    /// <summary>
    /// Returns true if the first column of the given matrix contains all 1.0
    /// values.
    /// </summary>
    /// <param name="A">DoubleMatrix to check.</param>
    /// <returns>True if the first column contains all 1.0 values.</returns>
    /// <remarks>
    /// This is useful for checking whether the first column of a predictor 
    /// matrix was used to indicate a regression intercept term.
    /// </remarks>
    public static bool FirstColumnIsAllOnes( DoubleMatrix A )
    {
      return FirstColumnIsAllOnes( A[Slice.All, 0] );
    }

    // Copies the data into a new backing matrix (ones in column 0 if addIntercept) and takes the
    // views RegressionBase works on.
    protected void SetData( DoubleMatrix regressionMatrix, DoubleVector observations, bool addIntercept )
    {
      int firstCol = addIntercept ? 1 : 0;
      regressionData_ = new DoubleMatrix( regressionMatrix.Rows, regressionMatrix.Cols + firstCol );
      if( addIntercept )
        regressionData_.Col( 0 ).Set( Slice.All, 1.0 );
      if( regressionMatrix.Cols > 0 )
        regressionData_[Slice.All, new Slice( firstCol, regressionMatrix.Cols )] = regressionMatrix;
      regMatRowSlice_ = new Slice( 0, regressionData_.Rows );
      regMatColSlice_ = new Slice( 0, regressionData_.Cols );
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];
      observationData_ = (DoubleVector)observations.Clone();
      observations_ = observationData_[regMatRowSlice_];
      hasIntercept_ = addIntercept;
    }

    protected static bool FirstColumnIsAllOnes( DoubleVector v )
    {
      for( int i = 0; i < v.Length; i++ )
      {
        // Exact equality is used, so a value like 0.9999999 counts as not one. An empty column
        // returns true.
        if( v[i] != 1.0 )
          return false;
      }
      return true;
    }

    protected static bool FirstColumnIsAllOnes( DFNumericColumn c )
    {
      for( int i = 0; i < c.Count; i++ )
      {
        if( c[i] != 1.0 )
          return false;
      }
      return true;
    }

    /// <summary>
    /// isGood_, errorMessage_ and parameters_ are expected to be set by RecalculateParameters in
    /// subclasses.
    /// </summary>
    protected bool isGood_;
    protected string errorMessage_;

    /// <summary>
    /// regressionData_ is the backing store with spare capacity; regressionMatrix_ is the live view
    /// selected by the two slices, and every mutation must rebuild that view after changing a
    /// slice.
    /// </summary>
    protected DoubleMatrix regressionData_;
    protected DoubleMatrix regressionMatrix_;
    protected Slice regMatRowSlice_;
    protected Slice regMatColSlice_;

    protected DoubleVector observationData_;
    protected DoubleVector observations_;

    protected DoubleVector parameters_;
    protected bool hasIntercept_;

    protected int rowResizeIncrement_ = 10;
    protected int colResizeIncrement_ = 10;
  }
}
