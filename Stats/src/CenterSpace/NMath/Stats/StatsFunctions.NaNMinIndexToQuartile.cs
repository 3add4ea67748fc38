using System;
using System.Xml.Serialization;
using CenterSpace.NMath.Core;


namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A collection of statistical utility functions.
  ///</summary>
  public partial class StatsFunctions : NMathFunctions {


    //=================================================================
    // MIN/MAX LOCATION OVERLOADS.
    //=================================================================

    /// <summary>
    /// Returns the index of the first minimum element in an <see cref="IDFColumn"/> of
    /// data. Ignores <c>NaN</c>s
    /// </summary>
    /// <param name="data">An
    /// <see cref="IDFColumn"/> of data</param>
    /// <returns>The zero-based index of the first minimum element. Returns
    /// -1 if all the elements of <paramref name="data"/> are <c>NaN</c>.</returns>
    public static int NaNMinIndex( IDFColumn data ) {
      // Stays -1 when every entry is missing or no value is below Double.MaxValue. Because the
      // comparison is strict, the first of equal minima wins.
      Int32 index = -1;

      if( data is DFNumericColumn )
      {
        DFNumericColumn nCol = (DFNumericColumn) data;

        // Starting at Double.MaxValue means an element equal to Double.MaxValue is never selected,
        // which also leaves index at -1.
        double min = Double.MaxValue;
        for( int i = 0; i < nCol.Count; i++ ) {
          if( !nCol.IsMissing(i) && nCol[i] < min ) {
            index = i;
            min = nCol[i];
          }
        }
      }
      else if( data is DFIntColumn )
      {
        DFIntColumn intCol = (DFIntColumn) data;

        double min = Double.MaxValue;
        for( int i = 0; i < intCol.Count; i++ ) {
          if( !intCol.IsMissing(i) ) {
            if( intCol[i] < min ) {
              index = i;
              min = intCol[i];
            }
          }
        }
      }
      else
      {
        try 
        {
          double value;

          double min = Double.MaxValue;
          for( int i = 0; i < data.Count; i++ ) {
            if( !data.IsMissing(i) ) {
              value = ConvertToDouble( data[i] );
              if( value < min ) {
                index = i;
                min = value;
              }
            }
          }
        }
        catch( FormatException ex )
        {
          // The error names NaNMaxIndex even though this method finds the minimum index.
          throw new ColumnConversionException( "NaNMaxIndex", statsFunctionsType, ex );
        }
      }
      return index;
    }

    //=================================================================
    // MIN/MAX VALUE OVERLOADS.
    //=================================================================

    /// <summary>
    /// Returns the minimum element in an array of
    /// data.
    /// </summary>
    /// <param name="data">An
    /// array of data</param>
    /// <returns>The minimum element in <paramref name="data"/>.</returns>
    public static double MinValue( double[] data ) {
      if( data.Length < 1 ) {
        throw new InvalidArgumentException("Data must have at least one element.");
      }

      // Seeding from data[0] means a NaN in the first slot can propagate, since no comparison with
      // NaN is ever true.
      double min = data[0];
      for( int i = 1; i < data.Length; i++ ) {
        double value = data[i];
        if(value < min ) {
          min = value;
        }
      }
      return min;
    }

    /// <summary>
    /// Returns the minimum element in an array of
    /// data.
    /// </summary>
    /// <param name="data">An
    /// array of data</param>
    /// <returns>The minimum element in <paramref name="data"/>.</returns>
    public static double MinValue( int[] data ) {
      if( data.Length < 1 ) {
        throw new InvalidArgumentException("Data must have at least one element.");
      }
      int min = data[0];
      for( int i = 1; i < data.Length; i++ ) {
        int value = data[i];
        if(value < min ) {
          min = value;
        }
      }
      return min;
    }

    /// <summary>
    /// Returns the minimum element in an <see cref="IDFColumn"/> of
    /// data.
    /// </summary>
    /// <param name="data">An
    /// <see cref="IDFColumn"/> of data</param>
    /// <returns>The minimum element in <paramref name="data"/>.</returns>
    public static double MinValue( IDFColumn data ) {
      // Unlike the NaN overload, this method reads every slot, including those marked missing.
      if( data.Count < 1 ) {
        throw new InvalidArgumentException("Data must have at least one element.");
      }

      double min;
      {
        if( data is DFNumericColumn )
        {
          DFNumericColumn nCol = (DFNumericColumn) data;
          min = nCol[0];
          for( int i = 1; i < nCol.Count; i++ ) {
            if( nCol[i] < min ) {
              min = nCol[i];
            }
          }
        }
        else if( data is DFIntColumn )
        {
          DFIntColumn intCol = (DFIntColumn) data;
          min = intCol[0];
          for( int i = 1; i < intCol.Count; i++ ) {
            if( intCol[i] < min ) {
              min = intCol[i];
            }
          }
        }
        else
        {
          {
            try 
            {
              min = ConvertToDouble( data[0] );
              double value;

              for( int i = 1; i < data.Count; i++ ) {
                value = ConvertToDouble( data[i] );
                if( value < min ) {
                  min = value;
                }
              }
            }
            catch( FormatException ex )
            {
              throw new ColumnConversionException( "MinValue", statsFunctionsType, ex );
            }
          }
        }
      }
      return min;
    }

    /// <summary>
    /// Returns the minimum element in an array of
    /// data. Ignores <c>NaN</c>s
    /// </summary>
    /// <param name="data">An
    /// array of data</param>
    /// <returns>The minimum element in <paramref name="data"/>, ignoring <c>NaN</c>.</returns>
    public static double NaNMinValue( double[] data ) {
      if( data.Length < 1 ) {
        throw new InvalidArgumentException("Data must have at least one element.");
      }

      // A leading NaN is replaced by the first non-NaN value because of the IsNaN(min) test. The
      // result is NaN only when every element is NaN.
      double min = data[0];
      for( int i = 1; i < data.Length; i++ ) {
        double value = data[i];
        if(!Double.IsNaN(value)) {
          if( Double.IsNaN(min) || value < min ) {
            min = value;
          }
        }
      }
      return min;
    }

    /// <summary>
    /// Returns the minimum element in an <see cref="IDFColumn"/> of
    /// data. Ignores <c>NaN</c>s
    /// </summary>
    /// <param name="data">An
    /// <see cref="IDFColumn"/> of data</param>
    /// <returns>The minimum element in <paramref name="data"/>, ignoring <c>NaN</c>.</returns>
    public static double NaNMinValue( IDFColumn data ) {

      if( data.Count < 1 ) {
        throw new InvalidArgumentException("Data must have at least one element.");
      }

      double min;
      {
        if( data is DFNumericColumn )
        {
          DFNumericColumn nCol = (DFNumericColumn) data;
          // NaN acts as the "nothing seen yet" marker. If every entry is missing, NaN is returned
          // instead of an exception being thrown.
          min = Double.NaN;
          for( int i = 0; i < nCol.Count; i++ ) {
            if( !nCol.IsMissing(i) ) {
              if( Double.IsNaN(min) || nCol[i] < min ) {
                min = nCol[i];
              }
            }
          }
        }
        else if( data is DFIntColumn )
        {
          DFIntColumn intCol = (DFIntColumn) data;
          min = Double.NaN;
          for( int i = 0; i < intCol.Count; i++ ) {
            if( !intCol.IsMissing(i) ) {
              if( Double.IsNaN(min) || intCol[i] < min ) {
                min = intCol[i];
              }
            }
          }
        }
        else
        {
          min = Double.NaN;
          try 
          {
            double item;

            for( int i = 0; i < data.Count; i++ ) {
              if( !data.IsMissing(i) ) {
              item = ConvertToDouble( data[i] );
                if( Double.IsNaN(min) || item < min ) {
                  min = item;
                }
              }
            }
          }
          catch( FormatException ex )
          {
            throw new ColumnConversionException( "NaNMinValue", statsFunctionsType, ex );
          }
        }
      }
      return min;
    }

    
    //=================================================================
    // MODE OVERLOADS.
    //=================================================================

    /// <summary>
    /// Returns the mode of data
    /// </summary>
    /// <param name="data">An
    /// </param>
    /// <returns>The mode</returns>
    public static double Mode( DoubleVector data ) {

      // Hash table to keep track of unique elements.
      int[] hashCount = new int[data.Length];
      // hash holds distinct values in order of first appearance, with hashCount at the same slot.
      // Only the first hashCountLen slots are valid, and the lookup is linear, so the method is
      // O(n^2) overall.
      double[] hash = new double[data.Length];
      int hashCountLen = 0;

      // Build hash table.
      for( int i = 0; i < data.Length; i++ ) {

        // The search is limited to the filled prefix, so the unused zero slots never match a real
        // 0.0.
        int fi = Array.IndexOf<double>( hash, data[i], 0, hashCountLen );
        if( fi >= 0 ) {
          hashCount[fi]++;
        }
        else {
          hash[hashCountLen] = data[i];
          hashCount[hashCountLen] = 1;
          hashCountLen++;
        }
      }

      // Find max in hash table.
      int maxCount = 0;
      int maxIndex = 0;
      for( int i = 0; i < hashCountLen; i++ ) {
        // The strict greater-than comparison makes ties go to the value that appeared first. For
        // an empty input the loop never runs and hash[0] is read from a zero-length array.
        if( hashCount[i] > maxCount ) {
          maxCount = hashCount[i];
          maxIndex = i;
        }
      }

      return hash[maxIndex];
    }

    /// <summary>
    /// Returns the mode of data
    /// </summary>
    /// <param name="data">An
    /// </param>
    /// <returns>The mode</returns>
    public static double Mode( double[] data ) {

      // Hash table to keep track of unique elements.
      int[] hashCount = new int[data.Length];
      double[] hash = new double[data.Length];
      int hashCountLen = 0;

      // Build hash table.
      for( int i = 0; i < data.Length; i++ ) {

        int fi = Array.IndexOf<double>( hash, data[i], 0, hashCountLen );
        if( fi >= 0 ) {
          hashCount[fi]++;
        }
        else {
          hash[hashCountLen] = data[i];
          hashCount[hashCountLen] = 1;
          hashCountLen++;
        }
      }

      // Find max in hash table.
      int maxCount = 0;
      int maxIndex = 0;
      for( int i = 0; i < hashCountLen; i++ ) {
        if( hashCount[i] > maxCount ) {
          maxCount = hashCount[i];
          maxIndex = i;
        }
      }

      return hash[maxIndex];
    }

    /// <summary>
    /// Returns the mode of data
    /// </summary>
    /// <param name="data">An
    /// </param>
    /// <returns>The mode</returns>
    public static int Mode( int[] data ) {

      // Hash table to keep track of unique elements.
      int[] hashCount = new int[data.Length];
      int[] hash = new int[data.Length];
      int hashCountLen = 0;

      // Build hash table.
      for( int i = 0; i < data.Length; i++ ) {

        int fi = Array.IndexOf<int>( hash, data[i], 0, hashCountLen );
        if( fi >= 0 ) {
          hashCount[fi]++;
        }
        else {
          hash[hashCountLen] = data[i];
          hashCount[hashCountLen] = 1;
          hashCountLen++;
        }
      }

      // Find max in hash table.
      int maxCount = 0;
      int maxIndex = 0;
      for( int i = 0; i < hashCountLen; i++ ) {
        if( hashCount[i] > maxCount ) {
          maxCount = hashCount[i];
          maxIndex = i;
        }
      }

      return hash[maxIndex];
    }

    /// <summary>
    /// Returns the mode of data
    /// </summary>
    /// <param name="data">An
    /// <see cref="IDFColumn"/> of data </param>
    /// <returns>The mode</returns>
    public static double Mode( IDFColumn data ) {

      // Hash table to keep track of unique elements.
      int[] hashCount = new int[data.Count];
      double[] hash = new double[data.Count];
      int hashCountLen = 0;

      if( data is DFNumericColumn )
      {
        DFNumericColumn nCol = (DFNumericColumn) data;

        // Build hash table.
        for( int i = 0; i < nCol.Count; i++ ) {

          int fi = Array.IndexOf<double>( hash, nCol[i], 0, hashCountLen );
          if( fi >= 0 ) {
            hashCount[fi]++;
          }
          else {
            hash[hashCountLen] = nCol[i];
            hashCount[hashCountLen] = 1;
            hashCountLen++;
          }
        }
      }
      else if( data is DFIntColumn )
      {
        DFIntColumn intCol = (DFIntColumn) data;

        // Build hash table.
        for( int i = 0; i < intCol.Count; i++ ) {

          int fi = Array.IndexOf<double>( hash, intCol[i], 0, hashCountLen );
          if( fi >= 0 ) {
            hashCount[fi]++;
          }
          else {
            hash[hashCountLen] = intCol[i];
            hashCount[hashCountLen] = 1;
            hashCountLen++;
          }
        }
      }
      else
      {
        try 
        {
          // Build hash table.
          double item;

          for( int i = 0; i < data.Count; i++ ) {

            item = ConvertToDouble( data[i] );
            int fi = Array.IndexOf<double>( hash, item, 0, hashCountLen );
            if( fi >= 0 ) {
              hashCount[fi]++;
            }
            else {
              hash[hashCountLen] = item;
              hashCount[hashCountLen] = 1;
              hashCountLen++;
            }
          }
        }
        catch( FormatException ex )
        {
          throw new ColumnConversionException( "Mode", statsFunctionsType, ex );
        }
      }

      // Find max in hash table.
      int maxCount = 0;
      int maxIndex = 0;
      for( int i = 0; i < hashCountLen; i++ ) {
        if( hashCount[i] > maxCount ) {
          maxCount = hashCount[i];
          maxIndex = i;
        }
      }

      return hash[maxIndex];
    }

    /// <summary>
    /// Returns the mode of data, ignoring <c>NaN</c>s
    /// </summary>
    /// <param name="data">An
    /// </param>
    /// <returns>The mode</returns>
    public static double NaNMode( DoubleVector data ) {

      // Hash table to keep track of unique elements.
      int[] hashCount = new int[data.Length];
      double[] hash = new double[data.Length];
      int hashCountLen = 0;

      // Build hash table.
      for( int i = 0; i < data.Length; i++ ) {
        // NaN never equals itself, so each NaN would otherwise take its own slot. NaN values are
        // skipped before lookup.
        if( !Double.IsNaN( data[i] ) ) {
          int fi = Array.IndexOf<double>( hash, data[i], 0, hashCountLen );
          if( fi >= 0 ) {
            hashCount[fi]++;
          }
          else {
            hash[hashCountLen] = data[i];
            hashCount[hashCountLen] = 1;
            hashCountLen++;
          }
        }
      }

      // Find max in hash table.
      int maxCount = 0;
      int maxIndex = 0;
      for( int i = 0; i < hashCountLen; i++ ) {
        if( hashCount[i] > maxCount ) {
          maxCount = hashCount[i];
          maxIndex = i;
        }
      }

      // If every element is NaN, nothing is counted and hash[0] is returned. That slot holds its
      // default 0 because the array is non-empty.
      return hash[maxIndex];
    }

    /// <summary>
    /// Returns the mode of data, ignoring <c>NaN</c>s
    /// </summary>
    /// <param name="data">An
    /// </param>
    /// <returns>The mode</returns>
    public static double NaNMode( double[] data ) {

      // Hash table to keep track of unique elements.
      int[] hashCount = new int[data.Length];
      double[] hash = new double[data.Length];
      int hashCountLen = 0;

      // Build hash table.
      for( int i = 0; i < data.Length; i++ ) {
        if( !Double.IsNaN( data[i] ) ) {
          int fi = Array.IndexOf<double>( hash, data[i], 0, hashCountLen );
          if( fi >= 0 ) {
            hashCount[fi]++;
          }
          else {
            hash[hashCountLen] = data[i];
            hashCount[hashCountLen] = 1;
            hashCountLen++;
          }
        }
      }

      // Find max in hash table.
      int maxCount = 0;
      int maxIndex = 0;
      for( int i = 0; i < hashCountLen; i++ ) {
        if( hashCount[i] > maxCount ) {
          maxCount = hashCount[i];
          maxIndex = i;
        }
      }

      return hash[maxIndex];
    }

    /// <summary>
    /// Returns the mode of data, ignoring <c>NaN</c>s
    /// </summary>
    /// <param name="data">An
    /// <see cref="IDFColumn"/> of data </param>
    /// <returns>The mode</returns>
    public static double NaNMode( IDFColumn data ) {

      // Hash table to keep track of unique elements.
      int[] hashCount = new int[data.Count];
      double[] hash = new double[data.Count];
      int hashCountLen = 0;

      if( data is DFNumericColumn )
      {
        DFNumericColumn nCol = (DFNumericColumn) data;

        // Build hash table.
        for( int i = 0; i < nCol.Count; i++ ) {
          if( !nCol.IsMissing(i) ) {
            int fi = Array.IndexOf<double>( hash, nCol[i], 0, hashCountLen );
            if( fi >= 0 ) {
              hashCount[fi]++;
            }
            else {
              hash[hashCountLen] = nCol[i];
              hashCount[hashCountLen] = 1;
              hashCountLen++;
            }
          }
        }
      } 
      else if( data is DFIntColumn )
      {
        DFIntColumn intCol = (DFIntColumn) data;
        
        // Build hash table.
        for( int i = 0; i < intCol.Count; i++ ) {
          if( !intCol.IsMissing(i) ) {
            int fi = Array.IndexOf<double>( hash, intCol[i], 0, hashCountLen );
            if( fi >= 0 ) {
              hashCount[fi]++;
            }
            else {
              hash[hashCountLen] = intCol[i];
              hashCount[hashCountLen] = 1;
              hashCountLen++;
            }
          }
        }
      }
      else
      {
        try 
        {
          // Build hash table.
          double item;

          for( int i = 0; i < data.Count; i++ ) {
            if( !data.IsMissing(i) ) {
              item = ConvertToDouble( data[i] );
              int fi = Array.IndexOf<double>( hash, item, 0, hashCountLen );
              if( fi >= 0 ) {
                hashCount[fi]++;
              }
              else {
                hash[hashCountLen] = item;
                hashCount[hashCountLen] = 1;
                hashCountLen++;
              }
            }
          }
        }
        catch( FormatException ex )
        {
          throw new ColumnConversionException( "NaNMode", statsFunctionsType, ex );
        }
      }

      // Find max in hash table.
      int maxCount = 0;
      int maxIndex = 0;
      for( int i = 0; i < hashCountLen; i++ ) {
        if( hashCount[i] > maxCount ) {
          maxCount = hashCount[i];
          maxIndex = i;
        }
      }

      return hash[maxIndex];
    }

    //=================================================================
    // CLEAN OVERLOADS.
    //=================================================================

    /// <summary>
    /// Returns true if data contains any <c>NaN</c>
    /// </summary>
    /// <param name="data">An
    /// </param>
    /// <returns>true if any elements of data are <c>NaN</c></returns>
    public static bool NaNCheck( DoubleVector data ) {

      for ( int i = 0; i < data.Length ; i++ ) {

        if ( Double.IsNaN(data[i]) ) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns true if data contains any <c>NaN</c>
    /// </summary>
    /// <param name="data">An
    /// </param>
    /// <returns>true if any elements of data are <c>NaN</c></returns>
    public static bool NaNCheck( double[] data ) {

      for( int i = 0; i < data.Length; i++ ) {

        if( Double.IsNaN(data[i]) ) {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Returns true if data contains any <c>NaN</c>
    /// </summary>
    /// <param name="data">An
    /// <see cref="IDFColumn"/> of data </param>
    /// <returns>true if any elements of data are <c>NaN</c></returns>
    public static bool NaNCheck( IDFColumn data ) {

      for ( int i = 0; i < data.Count ; i++ ) {

        if ( data.IsMissing(i) ) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Cleans data by removing <c>NaN</c>s
    /// </summary>
    /// <param name="data">A
    /// <see cref="DoubleVector"/> to remove the NaN values from <paramref name="data"/></param>
    /// <returns>data without the <c>NaN</c></returns>
    public static DoubleVector NaNRemove( DoubleVector data ) {
      // First count the number of NaN values.
      int nanCount = 0;
      for ( int i = 0; i < data.Length ; i++ ) {

        if ( Double.IsNaN(data[i]) ) {
          nanCount++;
        }
      }

      // A first pass counts NaNs so the result can be sized exactly. The second pass fills it in
      // order.
      DoubleVector result = new DoubleVector(data.Length - nanCount);

      // cleanIndex keeps track of the location in the new array where
      // previous values are inserted.
      int cleanIndex = 0;
      for ( int i = 0; i < data.Length ; i++ ) {
        // If the original array has a value, copy that value into the new arrray.
        if ( !Double.IsNaN(data[i]) ) {
          result[cleanIndex] = data[i];
          cleanIndex++;
        }
      }

      return result;
    }

    /// <summary>
    /// Cleans data by removing <c>NaN</c>s
    /// </summary>
    /// <param name="data">An array of data</param>
    /// <returns>data without the <c>NaN</c></returns>
    public static double[] NaNRemove( double[] data )
    {
      // First count the number of NaN values.
      int nanCount = 0;
      for( int i = 0; i < data.Length; i++ )
      {
        if( Double.IsNaN(data[i]) ) {
          nanCount++;
        }
      }

      double[] result = new double[data.Length - nanCount];

      // cleanIndex keeps track of the location in the new array where
      // previous values are inserted.
      int cleanIndex = 0;
      for( int i = 0; i < data.Length; i++ ) {
        // If the original array has a value, copy that value into the new arrray.
        if( !Double.IsNaN(data[i]) ) {
          result[cleanIndex] = data[i];
          cleanIndex++;
        }
      }

      return result;
    }

    /// <summary>
    /// Cleans data by removing <c>NaN</c>s
    /// </summary>
    /// <param name="data">The Column to clean</param>
    /// <returns>A new column that is sorted if the original column was sorted.</returns>
    public static IDFColumn NaNRemove( IDFColumn data )
    {
      // The clone gives a working column of the same type. Kept values are compacted to its front,
      // in their original order.
      IDFColumn result = (IDFColumn) data.Clone();

      // Only copy non missing values
      int validIndex = 0;
      for( int i = 0; i < result.Count; i++ ) {
        if( !data.IsMissing(i) ) {
          // Safe in place because validIndex never exceeds i, and reads come from data, not from
          // result.
          result[validIndex] = data[i];
          validIndex++;
        }
      }

      // With no valid entries, validIndex is 0 and the slice is empty.
      return result.SubColumn( new Slice( 0, validIndex ) );
    }

    /// <summary>
    /// Cleans and returns a copy of data by removing any rows containing NaN
    /// </summary>
    /// <param name="data">A <see cref="DoubleMatrix"/> to remove the NaN values from <paramref name="data"/></param>
    /// <returns>data without the <c>NaN</c></returns>
    public static DoubleMatrix NaNRemoveRows( DoubleMatrix data )
    {
        // Rows are allocated at full size first and shrunk by Resize once the number of clean rows
        // is known.
        DoubleMatrix result = new DoubleMatrix(data.Rows, data.Cols);

        int validIndex = 0;

        for( int i = 0; i < data.Rows; i++ )
        {
            if( !NaNCheck( data[i, Slice.All] ) )
            {
                // Each clean row is copied to the next free row, so surviving rows keep their
                // relative order.
                result[validIndex, Slice.All] = (DoubleVector) data[i, Slice.All].Clone();
                validIndex++;
            }
        }

        result.Resize( validIndex, data.Cols );

        return result;
    }

    /// <summary>
    /// Cleans and returns a copy of data by removing any columns with NaN
    /// </summary>
    /// <param name="data">A <see cref="DoubleMatrix"/> to remove the columns with NaN values from <paramref name="data"/></param>
    /// <returns>data without the <c>NaN</c> columns</returns>
    public static DoubleMatrix NaNRemoveCols( DoubleMatrix data ) 
    {
        DoubleMatrix result = new DoubleMatrix( data.Rows, data.Cols );

        int validIndex = 0;

        for( int i = 0; i < data.Cols; i++ )
        {
            if( !NaNCheck( data[Slice.All, i] ) )
            {
                result[Slice.All, validIndex] = (DoubleVector) data[Slice.All, i].Clone();
                validIndex++;
            }
        }

        result.Resize( data.Rows, validIndex );
        return result;
    }

    /// <summary>
    /// Cleans and returns a copy of data by removing any rows containing NaN
    /// </summary>
    /// <param name="data"> A DataFrame holding the values to remove NaN rows from.
    /// </param>
    /// <returns> The given DataFrame with all the NaN rows removed.
    /// </returns>
    public static DataFrame NaNRemoveRows( DataFrame data ) {
      // Delegates to the DataFrame's own cleaning, which defines what counts as missing here.
      return data.CleanRows();
    }

    /// <summary>
    /// Cleans and returns a copy of data by removing any columns containing NaN
    /// </summary>
    /// <param name="data"> A DataFrame holding the values to remove NaN columns from.
    /// </param>
    /// <returns> The given DataFrame with all the NaN columns removed.
    /// </returns>
    public static DataFrame NaNRemoveCols( DataFrame data ) {
      return data.CleanCols();
    }


    //=================================================================
    // PERCENTILE FUNCTIONS.
    //=================================================================

    /// <summary>
    /// Percentile function
    /// </summary>
    /// <param name="data">A
    /// <see cref="DoubleVector"/> of data</param>
    /// <param name="n">The percentile, 0 to 1</param>
    /// <returns>The nth percentile of the data</returns>
    public static double Percentile( DoubleVector data, double n ) {

      if ( n < 0.0 || n > 1.0 ) {
        throw new InvalidArgumentException( "Percentile must be between zero and one.");
      }

      // Exact 0 and 1 return early through min and max. This also keeps rightIndex from reaching
      // Length when n is 1.
      if ( n == 0.0 ) {
        return NMathFunctions.MinValue( data );
      }

      if ( n == 1.0 ) {
        return NMathFunctions.MaxValue( data );
      }

      // ToArray gives a working copy, so reordering done by NthElement cannot disturb the caller's
      // vector.
      double[] sortedData = data.ToArray();

      // The position is a fraction of the last index, not of the count, so n = 0.5 on 5 elements
      // gives index 2.0, the exact middle. Example: n = 0.3 with 11 elements gives 3.0, and with
      // 10 elements gives 2.7, which interpolates 70% of the way from the 3rd to the 4th smallest.
      double floatIndex = n * ( sortedData.Length - 1 );

      int leftIndex = (int)Math.Floor( floatIndex );
      int rightIndex = (int)Math.Ceiling( floatIndex );

      double rightVal;
      // NthElement returns the leftIndex-th smallest value and hands back the following order
      // statistic through rightVal. For that reason the data does not need a full sort even though
      // the comment above mentions sorting.
      double leftVal = NthElement( sortedData, leftIndex, out rightVal );

      // When floatIndex is an integer, leftIndex equals rightIndex and no interpolation weight
      // applies.
      return WeightedSum( leftIndex, rightIndex, leftVal, rightVal, floatIndex );
    }

    /// <summary>
    /// Percentile function
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="n">The percentile, 0 to 1</param>
    /// <returns>The nth percentile of the data</returns>
    public static double Percentile( double[] data, double n ) {

      if( n < 0.0 || n > 1.0 ) {
        throw new InvalidArgumentException( "Percentile must be between zero and one.");
      }

      // Edge case: quick return if 0th or 100th percentile is desired.
      if( n == 0.0 ) {
        return MinValue( data );
      }

      if( n == 1.0 ) {
        return MaxValue( data );
      }

      // Now the real work. We want to linearly interpolate between the two
      // data points, x_1 and x_2, that straddle the percentile.
      // We need to get the data sorted.
      double floatIndex = n * (data.Length - 1);

      int leftIndex = (int) Math.Floor( floatIndex );
      int rightIndex = (int) Math.Ceiling( floatIndex );

      double rightVal;
      // This overload passes a copy of the caller's array to NthElement, like the DoubleVector
      // overload, which also copies first.
      double leftVal = NthElement( (double[]) data.Clone(), leftIndex, out rightVal );

      return WeightedSum( leftIndex, rightIndex, leftVal, rightVal, floatIndex );
    }

    /// <summary>
    /// Percentile function
    /// </summary>
    /// <param name="data">An
    /// array of data</param>
    /// <param name="n">The percentile, 0 to 1</param>
    /// <returns>The nth percentile of the data</returns>
    public static double Percentile( int[] data, double n ) {

      if( n < 0.0 || n > 1.0 ) {
        throw new InvalidArgumentException( "Percentile must be between zero and one.");
      }

      // Edge case: quick return if 0th or 100th percentile is desired.
      if( n == 0.0 ) {
        return MinValue( data );
      }

      if( n == 1.0 ) {
        return MaxValue( data );
      }

      // Now the real work. We want to linearly interpolate between the two
      // data points, x_1 and x_2, that straddle the percentile.
      // We need to get the data sorted.
      double floatIndex = n * (data.Length - 1);

      int leftIndex = (int) Math.Floor( floatIndex );
      int rightIndex = (int) Math.Ceiling( floatIndex );

      int rightVal;
      int leftVal = NthElement( (int[]) data.Clone(), leftIndex, out rightVal );

      // Integer order statistics are widened to double only at the end, so the interpolated result
      // can fall between two integers.
      return WeightedSum( leftIndex, rightIndex, (double) leftVal, (double) rightVal, floatIndex );

    }


    /// <summary>
    /// Percentile function
    /// </summary>
    /// <param name="data">An
    /// <see cref="IDFColumn"/> of data</param>
    /// <param name="n">The percentile, 0 to 1</param>
    /// <returns>The nth percentile of the data</returns>
    public static double Percentile( IDFColumn data, double n ) {
      if ( n < 0.0 || n > 1.0 ) {
        throw new InvalidArgumentException("Percentile must be between zero and one.");
      }

      // Edge case: quick return if 0th or 100th percentile is desired.
      if( n == 0.0 ) {
        // The 0 and 1 shortcuts use MinValue and MaxValue, which do not skip missing entries.
        return MinValue( data );
      }

      if( n == 1.0 ) {
        return MaxValue( data );
      }

      // Now the real work. We want to linearly interpolate between the two
      // data points, x_1 and x_2, that straddle the percentile.
      // We need to get the data sorted and turn it into an array.
      if( data is DFNumericColumn )
      {
        // Numeric and integer columns are converted to arrays and then delegated, so the
        // interpolation rule lives only in the array overloads.
        return Percentile( data.ToDoubleArray(), n );
      }
      else if( data is DFIntColumn )
      {
        return Percentile( data.ToIntArray(), n );
      }
      else
      {
        // Conversion happens in full before the percentile call, so any unconvertible entry fails
        // the whole call.
        double[] workingData = new double[data.Count];
        try 
        {
          for( int i = 0; i < workingData.Length; i++ ) {
            workingData[i] = ConvertToDouble( data[i] );
          }
        }
        catch( FormatException ex )
        {
          throw new ColumnConversionException( "Percentile", statsFunctionsType, ex );
        }

        return Percentile( workingData, n );
      }
    }



    //=================================================================
    // PERCENTILERANK FUNCTIONS.
    //=================================================================

    /// <summary>
    /// PercentileRank function
    /// </summary>
    /// <param name="data">A
    /// <see cref="DoubleVector"/> of data</param>
    /// <param name="val">The value to check the percentile of</param>
    /// <returns>val percentile in data</returns>
    public static double PercentileRank( DoubleVector data, double val ) {

      DoubleVector sorted = NMathFunctions.Sort( data );

      // Values outside the data range clamp to 0 or 1 before any division. A single-element input
      // that equals val reaches a division by Length - 1 == 0.
      if ( val < sorted[0] ) {
        return 0.0;
      }

      if ( val > sorted[sorted.Length - 1] ) {
        return 1.0;
      }

      // This point is reached only when sorted[0] <= val <= sorted[last]. FindBracket then returns
      // adjacent indices low and high with data[low] <= val <= data[high], or low == high when the
      // data has one element.
      int[] indexBetween = FindBracket( sorted, 0, sorted.Length - 1, val );
      int leftIndex = indexBetween[0];
      int rightIndex = indexBetween[1];


      if ( val == sorted[ leftIndex ] ) {
        // The cast to double happens before the division, so the result is a fraction rather than
        // an integer quotient. With duplicate values, FindBracket returns the lowest bracket whose
        // left or right end equals val, so the rank is that of the first equal element.
        return (double) leftIndex / ( sorted.Length - 1 );
      }

      if ( val == sorted[ rightIndex ] ) {
        // Adding 1.0 in the divisor forces floating-point division; with integer division,
        // (leftIndex + 1) / (Length - 1) would truncate to 0 for most ranks.
        return ( leftIndex + 1 ) / ( sorted.Length - 1.0 );
      }

      // Linear interpolation between the bracketing neighbours, scaled so index 0 maps to 0 and
      // the last index to 1. Example: sorted {10, 20, 30, 40}, val 25 gives leftIndex 1,
      // rightIndex 2, so (1 + 5/10) / 3 = 0.5.
      return ( leftIndex + ( val - sorted[ leftIndex ] )
        / ( sorted[ rightIndex ] - sorted[ leftIndex ] ) ) / ( sorted.Length - 1 );
    }

    /// <summary>
    /// Binary search by recursion over a sorted range [low, high]. The range halves on each call
    /// until its ends are adjacent, so the depth is about log2 of the length. The test val &lt;=
    /// data[mid] keeps the left half on ties, which biases the result toward the first of equal
    /// values.
    /// </summary>
    private static int[] FindBracket( DoubleVector data, int low, int high, double val ) {
      if( high <= low + 1 ) {
        return new int[] { low, high };
      }

      // The range never drops below two elements before returning, so mid is always strictly
      // between low and high and the recursion always shrinks.
      int mid = ( low + high ) / 2;
      if( val <= data[mid] ) {
        return FindBracket( data, low, mid, val );
      }
      return FindBracket( data, mid, high, val );
    }

    /// <summary>
    /// PercentileRank function
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="val">The value to check the percentile of</param>
    /// <returns>val percentile in data</returns>
    public static double PercentileRank( double[] data, double val ) {

      double[] sorted = Sort( data );

      if( val < sorted[0] ) {
        return 0.0;
      }

      if( val > sorted[sorted.Length - 1] ) {
        return 1.0;
      }

      // Same bracket-and-interpolate rule as the DoubleVector overload, applied here to the sorted
      // copy.
      int[] indexBetween = FindBracket( sorted, 0, sorted.Length - 1, val );
      int leftIndex = indexBetween[0];
      int rightIndex = indexBetween[1];


      if( val == sorted[ leftIndex ] ) {
        return (double) leftIndex / ( sorted.Length  - 1 );
      }

      if( val == sorted[ rightIndex ] ) {
        return ( leftIndex + 1 ) / ( sorted.Length - 1.0 );
      }

      return ( leftIndex + ( val - sorted[ leftIndex ] ) 
        / ( sorted[ rightIndex ] - sorted[ leftIndex ] ) ) / ( sorted.Length - 1 );
    }

    private static int[] FindBracket( double[] data, int low, int high, double val ) {
      if( high <= low + 1 ) {
        return new int[] { low, high };
      }

      int mid = ( low + high ) / 2;
      if( val <= data[mid] ) {
        return FindBracket( data, low, mid, val );
      }
      return FindBracket( data, mid, high, val );
    }

    /// <summary>
    /// PercentileRank function
    /// </summary>
    /// <param name="data">An
    /// array of data</param>
    /// <param name="val">The value to check the percentile of</param>
    /// <returns>val percentile in data</returns>
    public static double PercentileRank( int[] data, double val ) {

      int[] sorted = Sort( data );

      if( val < sorted[0] ) {
        return 0.0;
      }

      if( val > sorted[sorted.Length - 1] ) {
        return 1.0;
      }

      // Comparisons promote int elements to double, so a non-integral val can still fall strictly
      // between two neighbours.
      int[] indexBetween = FindBracket( sorted, 0, sorted.Length - 1, val );
      int leftIndex = indexBetween[0];
      int rightIndex = indexBetween[1];

      if( val == sorted[ leftIndex ] ) {
        return (double) leftIndex / ( sorted.Length - 1 );
      }

      if( val == sorted[ rightIndex ] ) {
        return ( leftIndex + 1 ) / ( sorted.Length - 1.0 );
      }

      return ( leftIndex + ( val - sorted[ leftIndex ] ) 
        / ( sorted[ rightIndex ] - sorted[ leftIndex ] ) ) / ( sorted.Length - 1 );
    }

    private static int[] FindBracket( int[] data, int low, int high, double val ) {
      if( high <= low + 1 ) {
        return new int[] { low, high };
      }

      int mid = ( low + high ) / 2;
      if( val <= data[mid] ) {
        return FindBracket( data, low, mid, val );
      }
      return FindBracket( data, mid, high, val );
    }

    /// <summary>
    /// PercentileRank function
    /// </summary>
    /// <param name="data">A
    /// <see cref="IDFColumn"/> of data</param>
    /// <param name="val">The value to check the percentile of</param>
    public static double PercentileRank( IDFColumn data, double val ) {

      if( data is DFNumericColumn )
      {
        // The cast relies on Sort returning the same concrete column type it was given.
        DFNumericColumn sorted = (DFNumericColumn) Sort( data );

        if( val < sorted[0] ) {
          return 0.0;
        }

        if( val > sorted[sorted.Count - 1] ) {
          return 1.0;
        }

        int[] indexBetween = FindBracket( sorted, 0, sorted.Count - 1, val );
        int leftIndex = indexBetween[0];
        int rightIndex = indexBetween[1];


        if( val == sorted[ leftIndex ] ) {
          return (double) leftIndex / ( sorted.Count - 1 );
        }

        if( val == sorted[ rightIndex ] ) {
          return ( leftIndex + 1 ) / ( sorted.Count - 1.0 );
        }

        return ( leftIndex + ( val - sorted[ leftIndex ] ) 
          / ( sorted[ rightIndex ] - sorted[ leftIndex ] ) ) / ( sorted.Count - 1 );
      }
      else if( data is DFIntColumn )
      {
        DFIntColumn sorted = (DFIntColumn) Sort( data );

        if( val < sorted[0] ) {
          return 0.0;
        }

        if( val > sorted[sorted.Count - 1] ) {
          return 1.0;
        }

        int[] indexBetween = FindBracket( sorted, 0, sorted.Count - 1, val );
        int leftIndex = indexBetween[0];
        int rightIndex = indexBetween[1];

        if( val == sorted[ leftIndex ] ) {
          return (double) leftIndex / ( sorted.Count - 1 );
        }

        if( val == sorted[ rightIndex ] ) {
          return ( leftIndex + 1 ) / ( sorted.Count - 1.0 );
        }

        return ( leftIndex + ( val - sorted[ leftIndex ] ) 
          / ( sorted[ rightIndex ] - sorted[ leftIndex ] ) ) / ( sorted.Count - 1 );
      }
      else
      {
        try
        {
          double[] work = new double[data.Count];
          for( int i = 0; i < work.Length; i++ ) {
            work[i] = ConvertToDouble( data[i] );
          }

          // Non-numeric columns are converted element by element and then ranked through the
          // double[] overload. A FormatException thrown during conversion is rewrapped so the
          // caller sees the column error.
          return PercentileRank( work, val );
        }
        catch( FormatException ex )
        {
          throw new ColumnConversionException( "PercentileRank", statsFunctionsType, ex );
        }
      }
    }

    private static int[] FindBracket( DFNumericColumn data, int low, int high, double val ) {
      if( high <= low + 1 ) {
        return new int[] { low, high };
      }

      int mid = ( low + high ) / 2;
      if( val <= data[mid] ) {
        return FindBracket( data, low, mid, val );
      }
      return FindBracket( data, mid, high, val );
    }

    private static int[] FindBracket( DFIntColumn data, int low, int high, double val ) {
      if( high <= low + 1 ) {
        return new int[] { low, high };
      }

      int mid = ( low + high ) / 2;
      if( val <= data[mid] ) {
        return FindBracket( data, low, mid, val );
      }
      return FindBracket( data, mid, high, val );
    }


    //=================================================================
    // QUARTILE FUNCTIONS.
    //=================================================================

    /// <summary>
    /// Quartile function
    /// </summary>
    /// <param name="data">A
    /// <see cref="DoubleVector"/> of data</param>
    /// <param name="quartile">The quartile, 0 to 4</param>
    /// <returns>The nth quartile of the data</returns>
    public static double Quartile( DoubleVector data, int quartile ) {
      if ( quartile < 0 || quartile > 4 ) {
        throw new InvalidArgumentException( "Quartile must be between zero and four.");

      }

      // Quartiles 0 and 4 skip the sort and return the extremes.
      if ( quartile == 0 ) {
        return NMathFunctions.MinValue( data );
      }

      if ( quartile == 4 ) {
        return NMathFunctions.MaxValue( data );
      }

      // Here the data is fully sorted rather than passed to NthElement, so interpolation can read
      // both neighbours directly.
      DoubleVector sortedData = NMathFunctions.Sort( data );
      // Get the fractional part of the index.
      double floatIndex = (quartile / 4.0) * (sortedData.Length - 1);
      int leftIndex = (int) Math.Floor( floatIndex );
      int rightIndex = (int) Math.Ceiling( floatIndex );

      // If the float index is right on an integer, use that as the quartile value.
      if ( leftIndex == rightIndex ) {
        return sortedData[leftIndex];
      }

      // Otherwise interpolate between the two values.
      return sortedData[leftIndex] + (floatIndex - leftIndex) * (sortedData[rightIndex] - sortedData[leftIndex]);
    }

    /// <summary>
    /// Quartile function
    /// </summary>
    /// <param name="data">An
    /// array of data</param>
    /// <param name="quartile">The quartile, 0 to 4</param>
    /// <returns>The nth quartile of the data</returns>
    public static double Quartile( double[] data, int quartile ) {
      if( quartile < 0 || quartile > 4 ) {
        throw new InvalidArgumentException( "Quartile must be between zero and four.");

      }

      if( quartile == 0 ) {
        return MinValue( data );
      }

      if( quartile == 4 ) {
        return MaxValue( data );
      }

      // The interpolation below reads sortedData, which is the result returned by Sort.
      double[] sortedData = Sort( data );
      // Get the fractional part of the index.
      double floatIndex = (quartile / 4.0) * (sortedData.Length - 1);
      int leftIndex = (int) Math.Floor( floatIndex );
      int rightIndex = (int) Math.Ceiling( floatIndex );

      // If the float index is right on an integer, use that as the quartile value.
      if( leftIndex == rightIndex ) {
        return sortedData[leftIndex];
      }

      // Otherwise interpolate between the two values.
      return sortedData[leftIndex] + (floatIndex - leftIndex) * (sortedData[rightIndex] - sortedData[leftIndex]);
    }
  }
}
