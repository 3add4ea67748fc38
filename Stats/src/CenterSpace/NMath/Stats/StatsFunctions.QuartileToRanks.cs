// StatsFunctions.cs 

using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Mathematical functions specific to statistics.
  /// </summary>
  public partial class StatsFunctions : NMathFunctions
  {

    #region Methods
    
    #region Calculations of quartiles

    /// <summary>
    /// Returns the value at the specified quartile, between zero
    /// and four.
    /// </summary>
    /// <param name="data"><c>int[]</c> of data values.</param>
    /// <param name="quartile">Quartile position [0,4].</param>
    /// <returns><c>double</c> The specified <c>quartile</c> value of
    /// the one dimensional <c>int[]</c> <c>data</c>.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if <c>quartile</c>
    /// is not one of the integers { 0, 1, 2, 3, 4 }.</exception>     
    public static double Quartile(
      int[] data,
      int quartile
      )
    {
      if (quartile < 0 || quartile > 4)
      {
        throw new InvalidArgumentException(
          "Quartile must be between zero and four.");
      }

      // Quartiles 0 and 4 are the minimum and maximum, which need no sort.
      if (quartile == 0)
        return MinValue(data);

      if (quartile == 4)
        return MaxValue(data);

      // Sort returns an ordered copy; interpolation below depends on ascending order.
      int[] sortedArray = Sort(data);
      // Linear-interpolation position in the sorted data: quartile/4 of the way from the first to
      // the last index. With 5 values and quartile 1 this is 0.25 * 4 = 1.0, an exact index. With
      // 6 values it is 0.25 * 5 = 1.25.
      double tempd = ((double)quartile)/4.0 * (sortedArray.Length - 1);
      int floorIndex = (int)Math.Floor(tempd);
      int ceilIndex = (int)Math.Ceiling(tempd);
      // When the position is a whole number, the element there is returned directly.
      if (floorIndex == ceilIndex)
        return sortedArray[floorIndex];
      // A fractional position blends the two neighbours. For position 1.25 the result is s[1] +
      // 0.25 * (s[2] - s[1]).
      return sortedArray[floorIndex] + 
        (tempd - floorIndex)*(sortedArray[ceilIndex] - sortedArray[floorIndex]);
    }


    /// <summary>
    /// Returns the value at the specified quartile, between zero
    /// and four.
    /// </summary>
    /// <param name="data"><c>IDFColumn</c> of data values. Must be
    /// convertible to numeric type.</param>
    /// <param name="quartile">Quartile position [0,4].</param>
    /// <returns><c>double</c> The specified <c>quartile</c> value of
    /// the one dimensional <c>IDFColumn</c> <c>data</c>.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if <c>quartile</c>
    /// is not one of the integers { 0, 1, 2, 3, 4 }.</exception>
    /// <exception cref="ColumnConversionException">Thrown if <c>data</c>
    /// values cannot be converted to numeric type (e.g., have string values).
    /// </exception>     
    public static double Quartile(
      IDFColumn data,
      int quartile
      )
    {
      if (quartile < 0 || quartile > 4)
        throw new InvalidArgumentException(
          "Quartile must be between zero and four.");

      if (quartile == 0)
        return MinValue(data);

      if (quartile == 4)
        return MaxValue(data);

      // Numeric and integer columns are sorted and interpolated directly. Any other column type is
      // converted element by element to double.
      if (data is DFNumericColumn)
      {
        DFNumericColumn sortedArray = (DFNumericColumn)Sort(data);
        // Same interpolation position as the array overload: quartile/4 times (Count - 1).
        double tempd = ((double)quartile)/4.0 * (sortedArray.Count - 1);
        int floorIndex = (int)Math.Floor(tempd);
        int ceilIndex = (int)Math.Ceiling(tempd);
        if (floorIndex == ceilIndex)
          return sortedArray[floorIndex];
        // The fractional part weights the gap between the two neighbouring sorted values.
        return (double)(sortedArray[floorIndex] + 
          (tempd - floorIndex)*(sortedArray[ceilIndex] - sortedArray[floorIndex]));
      }

      if (data is DFIntColumn)
      {
        DFIntColumn sortedArray = (DFIntColumn)Sort(data);
        // Integer column values are widened to double for the interpolation, so the result can be
        // fractional.
        double tempd = ((double)quartile)/4.0 * (sortedArray.Count - 1);
        int floorIndex = (int)Math.Floor(tempd);
        int ceilIndex = (int)Math.Ceiling(tempd);
        if (floorIndex == ceilIndex)
          return sortedArray[floorIndex];
        return sortedArray[floorIndex] + 
          (tempd - floorIndex)*(sortedArray[ceilIndex] - sortedArray[floorIndex]);
      }

      // Fallback for other column types. Every value must convert to double before the array
      // overload is used.
      double[] nd = new double[data.Count];
      try
      {
        for (int i = 0; i < nd.Length; i++)
          nd[i] = ConvertToDouble(data[i]);
      }
      catch(FormatException e)
      {
        // A conversion failure is reported as a column conversion error naming this function, with
        // the format error kept as the inner exception.
        throw new ColumnConversionException("Quartile", statsFunctionsType, e);
      }
        
      return Quartile(nd, quartile);
    }

    #endregion // Calculations of quartiles

    #region Calculations of rank

    /// <summary>
    /// Returns the index of the <c>val</c> in the data set <c>data</c>
    /// using <c>StatsSettings.Sorting</c> to determine whether ranking
    /// is calculated based upon an ascending of descending sort order.
    /// </summary>
    /// <param name="data"><c>DoubleVector</c> of data values.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> index of value <c>val</c> in data set
    /// <c>data</c>.</returns>
    public static int Rank(
      DoubleVector data,
      double val
      )
    {
      // Uses the global sort order setting in StatsSettings.
      return Rank(data, val, StatsSettings.Sorting);
    }
    /// <summary>
    /// Returns the index of the <c>val</c> in the data set <c>data</c>
    /// using the specified sort order.
    /// </summary>
    /// <param name="data"><c>DoubleVector</c> of data values.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <param name="order"> Specifies whether a SortingType is
    /// ascending or descending. The default setting is
    /// SortingType.Ascending.</param>
    /// <returns><c>int</c> index of value <c>val</c> in data set
    /// <c>data</c>.</returns>
    /// <overloads>
    /// <summary>
    /// Determines the rank of a value relative to a collection of
    /// possibilities.
    /// </summary>
    /// </overloads>
    public static int Rank(
      DoubleVector data,
      double val,
      SortingType order
      )
    {
      // The data is sorted in the requested order before the binary search, which assumes that
      // order.
      if (order == SortingType.Descending)
      {
        return FindDescendingRank(Sort(data,SortingType.Descending),
          0, data.Length-1, val);
      }
      else
      {
        return FindAscendingRank(Sort(data,SortingType.Ascending),
          0, data.Length-1, val);
      }
    }
    
    /// <summary>
    /// Returns the index of the <c>val</c> in the data set <c>data</c>
    /// using <c>StatsSettings.Sorting</c> to determine whether ranking
    /// is calculated based upon an ascending of descending sort order.
    /// </summary>
    /// <param name="data"><c>double[]</c> of data values.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> index of value <c>val</c> in data set
    /// <c>data</c>.</returns>
    public static int Rank(
      double[] data,
      double val
      )
    {
      return Rank(data, val, StatsSettings.Sorting);
    }
    /// <summary>
    /// Returns the index of the <c>val</c> in the data set <c>data</c>
    /// using the specified sort order.
    /// </summary>
    /// <param name="data"><c>double[]</c> of data values.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <param name="order"> Specifies whether a SortingType is
    /// ascending or descending. The default setting is
    /// SortingType.Ascending.</param>
    /// <returns><c>int</c> index of value <c>val</c> in data set
    /// <c>data</c>.</returns>
    /// <overloads>
    /// <summary>
    /// Determines the rank of a value relative to a collection of
    /// possibilities.
    /// </summary>
    /// </overloads>
    public static int Rank(
      double[] data,
      double val,
      SortingType order
      )
    {
      if (order == SortingType.Descending)
      {
        return FindDescendingRank( Sort(data, SortingType.Descending),
          0, data.Length-1, val);
      }
      else
      {
        return FindAscendingRank( Sort(data, SortingType.Ascending),
          0, data.Length-1, val);
      }
    }
    
    /// <summary>
    /// Returns the index of the <c>val</c> in the data set <c>data</c>
    /// using <c>StatsSettings.Sorting</c> to determine whether ranking
    /// is calculated based upon an ascending of descending sort order.
    /// </summary>
    /// <param name="data"><c>int</c> of data values.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> index of value <c>val</c> in data set
    /// <c>data</c>.</returns>
    public static int Rank(
      int[] data,
      double val
      )
    {
      return Rank(data, val, StatsSettings.Sorting);
    }
    /// <summary>
    /// Returns the index of the <c>val</c> in the data set <c>data</c>
    /// using the specified sort order.
    /// </summary>
    /// <param name="data"><c>int</c> of data values.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <param name="order"> Specifies whether a SortingType is
    /// ascending or descending. The default setting is
    /// SortingType.Ascending.</param>
    /// <returns><c>int</c> index of value <c>val</c> in data set
    /// <c>data</c>.</returns>
    /// <overloads>
    /// <summary>
    /// Determines the rank of a value relative to a collection of
    /// possibilities.
    /// </summary>
    /// </overloads>
    public static int Rank(
      int[] data,
      double val,
      SortingType order
      )
    {
      if (order == SortingType.Descending)
      {
        return FindDescendingRank( Sort(data, SortingType.Descending),
          0, data.Length-1, val);
      }
      else
      {
        return FindAscendingRank( Sort(data, SortingType.Ascending),
          0, data.Length-1, val);
      }
    }

    /// <summary>
    /// Returns the index of the <c>val</c> in the data set <c>data</c>
    /// using <c>StatsSettings.Sorting</c> to determine whether ranking
    /// is calculated based upon an ascending of descending sort order.
    /// </summary>
    /// <param name="data"><c>IDFColumn</c> of data values. Values must
    /// be convertable to <c>double</c>.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> index of value <c>val</c> in data set
    /// <c>data</c>.</returns>
    /// <exception cref="ColumnConversionException">Thrown if <c>data</c>
    /// values cannot be converted to numeric type (e.g., have string values).
    /// </exception>
    public static int Rank(
      IDFColumn data,
      double val
      )
    {
      return Rank(data, val, StatsSettings.Sorting);
    }
    /// <summary>
    /// Returns the index of the <c>val</c> in the data set <c>data</c>
    /// using the specified sort order.
    /// </summary>
    /// <param name="data"><c>IDFColumn</c> of data values. Values must
    /// be convertable to <c>double</c>.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <param name="order"> Specifies whether a SortingType is
    /// ascending or descending. The default setting is
    /// SortingType.Ascending.</param>
    /// <returns><c>int</c> index of value <c>val</c> in data set
    /// <c>data</c>.</returns>
    /// <overloads>
    /// <summary>
    /// Determines the rank of a value relative to a collection of
    /// possibilities.
    /// </summary>
    /// </overloads>
    /// <exception cref="ColumnConversionException">Thrown if <c>data</c>
    /// values cannot be converted to numeric type (e.g., have string values).
    /// </exception>
    public static int Rank(
      IDFColumn data,
      double val,
      SortingType order
      )
    {
      // Numeric and integer columns are searched directly after sorting; other columns are
      // converted to a double array first.
      if (data is DFNumericColumn)
      {
        if (order == SortingType.Descending)
        {
          return FindDescendingRank(
            (DFNumericColumn)Sort(data, SortingType.Descending),
            0, data.Count-1, val);
        }
        else
        {
          return FindAscendingRank(
            (DFNumericColumn)Sort(data, SortingType.Ascending),
            0, data.Count-1, val);
        }
      }

      if (data is DFIntColumn)
      {
        if (order == SortingType.Descending)
        {
          return FindDescendingRank(
            (DFIntColumn)Sort(data, SortingType.Descending),
            0, data.Count-1, val);
        }
        else
        {
          return FindAscendingRank(
            (DFIntColumn)Sort(data, SortingType.Ascending),
            0, data.Count-1, val);
        }
      }

      // Every column value is converted before ranking; a value that cannot be converted ends the
      // call.
      double[] nd = new double[data.Count];
      try
      {
        for (int i = 0; i < nd.Length; i++)
          nd[i] = ConvertToDouble(data[i]);

        return Rank(nd, val, order);
      }
      catch(FormatException e)
      {
        // Format errors from conversion are rewrapped as a column conversion error for Rank.
        throw new ColumnConversionException("Rank", statsFunctionsType, e);
      }
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// a descending sorted order. This function assumes that
    /// the data is sorted in descending order.
    /// </summary>
    /// <param name="array"><c>DoubleVector</c> of data sorted
    /// in descending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindDescendingRank(DoubleVector array, int low, int high,
      double val)
    {
      // The search narrows until low and high are adjacent. The result is the 1-based position val
      // would take in descending order; values at or above array[low] go before it.
      if (high<=(low+1))
      {
        if (val >= array[low])
          return low+1;

        // A value below the last element ranks one past high, so the result can be one more than
        // the element count.
        if (val < array[high])
          return high+2;

        return high+1;
      }

      // Ties go to the left half, so val ranks ahead of any equal elements.
      int middle  = (low+high)/2;
      if (val >= array[middle])
        return FindDescendingRank(array, low, middle, val);
      return FindDescendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// an ascending sorted order. This function assumes that
    /// the data is sorted in ascending order.
    /// </summary>
    /// <param name="array"><c>DoubleVector</c> of data sorted
    /// in ascending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindAscendingRank(DoubleVector array, int low, int high,
      double val)
    {
      // Ascending case: the result is the 1-based insertion position. For {1, 3, 5, 7}, val 4
      // narrows to (1, 2) and returns 3; val 0 returns 1; val 9 returns 5.
      if (high<=(low+1))
      {
        if (val <= array[low])
          return low+1;

        if (val > array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      // Equal values send the search left, so val ranks at the first of any equal elements.
      if (val <= array[middle])
        return FindAscendingRank(array, low, middle, val);
      return FindAscendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// a descending sorted order. This function assumes that
    /// the data is sorted in descending order.
    /// </summary>
    /// <param name="array"><c>double[]</c> of data sorted
    /// in descending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindDescendingRank(double[] array, int low, int high,
      double val)
    {
      if (high<=(low+1))
      {
        if (val >= array[low])
          return low+1;

        if (val < array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      if (val >= array[middle])
        return FindDescendingRank(array, low, middle, val);
      return FindDescendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// an ascending sorted order. This function assumes that
    /// the data is sorted in ascending order.
    /// </summary>
    /// <param name="array"><c>double[]</c> of data sorted
    /// in ascending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindAscendingRank(double[] array, int low, int high,
      double val)
    {
      if (high<=(low+1))
      {
        if (val <= array[low])
          return low+1;

        if (val > array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      if (val <= array[middle])
        return FindAscendingRank(array, low, middle, val);
      return FindAscendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// a descending sorted order. This function assumes that
    /// the data is sorted in descending order.
    /// </summary>
    /// <param name="array"><c>int[]</c> of data sorted
    /// in descending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindDescendingRank(int[] array, int low, int high,
      double val)
    {
      if (high<=(low+1))
      {
        if (val >= array[low])
          return low+1;

        if (val < array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      if (val >= array[middle])
        return FindDescendingRank(array, low, middle, val);
      return FindDescendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// an ascending sorted order. This function assumes that
    /// the data is sorted in ascending order.
    /// </summary>
    /// <param name="array"><c>int[]</c> of data sorted
    /// in ascending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindAscendingRank(int[] array, int low, int high,
      double val)
    {
      if (high<=(low+1))
      {
        if (val <= array[low])
          return low+1;

        if (val > array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      if (val <= array[middle])
        return FindAscendingRank(array, low, middle, val);
      return FindAscendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// a descending sorted order. This function assumes that
    /// the data is sorted in descending order.
    /// </summary>
    /// <param name="array"><c>DFNumericColumn</c> of data sorted
    /// in descending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindDescendingRank(DFNumericColumn array, int low, int high,
      double val)
    {
      if (high<=(low+1))
      {
        if (val >= array[low])
          return low+1;

        if (val < array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      if (val >= array[middle])
        return FindDescendingRank(array, low, middle, val);
      return FindDescendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// an ascending sorted order. This function assumes that
    /// the data is sorted in ascending order.
    /// </summary>
    /// <param name="array"><c>DFNumericColumn</c> of data sorted
    /// in ascending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindAscendingRank(DFNumericColumn array, int low, int high,
      double val)
    {
      if (high<=(low+1))
      {
        if (val <= array[low])
          return low+1;

        if (val > array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      if (val <= array[middle])
        return FindAscendingRank(array, low, middle, val);
      return FindAscendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// a descending sorted order. This function assumes that
    /// the data is sorted in descending order.
    /// </summary>
    /// <param name="array"><c>DFIntColumn</c> of data sorted
    /// in descending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindDescendingRank(DFIntColumn array, int low, int high,
      double val)
    {
      if (high<=(low+1))
      {
        if (val >= array[low])
          return low+1;

        if (val < array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      if (val >= array[middle])
        return FindDescendingRank(array, low, middle, val);
      return FindDescendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// an ascending sorted order. This function assumes that
    /// the data is sorted in ascending order.
    /// </summary>
    /// <param name="array"><c>DFIntColumn</c> of data sorted
    /// in ascending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    private static int FindAscendingRank(DFIntColumn array, int low, int high,
      double val)
    {
      if (high<=(low+1))
      {
        if (val <= array[low])
          return low+1;

        if (val > array[high])
          return high+2;

        return high+1;
      }

      int middle  = (low+high)/2;
      if (val <= array[middle])
        return FindAscendingRank(array, low, middle, val);
      return FindAscendingRank(array, middle, high, val);
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// a descending sorted order. This function assumes that
    /// the data is sorted in descending order.
    /// </summary>
    /// <param name="array"><c>IDFColumn</c> of data sorted
    /// in descending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    /// <exception cref="ColumnConversionException">Thrown if <c>array</c>
    /// values cannot be converted to numeric type (e.g., have string values).
    /// </exception>
    private static int FindDescendingRank(IDFColumn array, int low, int high,
      double val)
    {
      // Values are converted lazily at each probe, so a bad value only raises an error if the
      // search touches it.
      try
      {
        if (high<=(low+1))
        {
          if (val >= ConvertToDouble(array[low]))
            return low+1;

          if (val < ConvertToDouble(array[high]))
            return high+2;

          return high+1;
        }

        int middle  = (low+high)/2;
        if (val >= ConvertToDouble(array[middle]))
          return FindDescendingRank(array, low, middle, val);
        return FindDescendingRank(array, middle, high, val);
      }
      catch(FormatException e)
      {
        throw new ColumnConversionException("Rank", statsFunctionsType, e);
      }     
    }

    /// <summary>
    /// Recursive method to determine the rank of an object in
    /// an ascending sorted order. This function assumes that
    /// the data is sorted in ascending order.
    /// </summary>
    /// <param name="array"><c>IDFColumn</c> of data sorted
    /// in ascending order.</param>
    /// <param name="low"><c>int</c> low index of array, typically
    /// specified as the first index of the data set.</param>
    /// <param name="high"><c>int</c> high index of array, typically 
    /// specified as the last index of the data set.</param>
    /// <param name="val"><c>double</c> value to be ranked.</param>
    /// <returns><c>int</c> The rank of the value given the data
    /// in array.</returns>
    /// <exception cref="ColumnConversionException">Thrown if <c>array</c>
    /// values cannot be converted to numeric type (e.g., have string values).
    /// </exception>
    private static int FindAscendingRank(IDFColumn array, int low, int high,
      double val)
    {
      // Conversion happens only at the indices probed by the search, and any format error is
      // reported as a column conversion error.
      try
      {
        if (high<=(low+1))
        {
          if (val <= ConvertToDouble(array[low]))
            return low+1;

          if (val > ConvertToDouble(array[high]))
            return high+2;

          return high+1;
        }

        int middle  = (low+high)/2;
        if (val <= ConvertToDouble(array[middle]))
          return FindAscendingRank(array, low, middle, val);
        return FindAscendingRank(array, middle, high, val);
      }
      catch(FormatException e)
      {
        throw new ColumnConversionException("Rank", statsFunctionsType, e);
      }     
    }
    #endregion // Calculations of rank

    #region Ranks

    /// <summary>
    /// Gets the "rank" of each value in the <c>data.Length</c> sample.
    /// </summary>
    /// <param name="data"><c>DoubleVector</c> with no missing values.</param>
    /// <param name="order"><c>SortingType</c> must be equal to one of the following:
    /// SortingType.Ascending or SortingType.Descending, indicating the order is
    /// ascending or descending. The default setting is SortingType.Ascending.</param>   
    /// <returns><c>int[]</c> with the rank of each value in the sample <c>data</c>.
    /// </returns>
    /// <remarks>
    /// <para>See: Robert Sedgewick's text, Algorithms in C 3E, p. 278</para>
    /// </remarks>
    public static int[] Ranks(DoubleVector data, SortingType order)
    {
      int t, h, i, j, k;
      int p = 0;
      double v = 0.0;
      // The sort runs on a copy so the caller's vector is left unchanged. The tie pass below still
      // reads the original values through the index permutation in b.
      DoubleVector a = (DoubleVector)data.Clone();
      int[] b = new int[a.Length];

      // b starts as the identity permutation. Every swap of values in a is mirrored in b, so after
      // the sort b[i] holds the original index of the i-th smallest value.
      for (i = 0; i < b.Length; i++) b[i] = i;
      // A single sample always gets rank 1, so the sorting network below is skipped.
      if (data.Length == 1)
      {
        int[] result = { 1 };
        return result;
      }

      // p starts at the smallest power of two that is at least the sample count. For 5 samples,
      // Log(5)/LogOfTwo is about 2.32, its ceiling is 3, and p = 8.
      p = (int)Math.Pow(2.0, Math.Ceiling(Math.Log((double)a.Length)
        / LogOfTwo)); // log 2

      // Sorting network over the copied values: each pass compares elements h apart and swaps
      // out-of-order pairs. Outer passes halve p down to 1; inner passes walk k down from the top
      // power of two until it meets p.
      do
      {
        k = (int)Math.Pow(2.0, Math.Ceiling(Math.Log((double)a.Length) / LogOfTwo));
        j = 0;
        h = p;
        for ( ; ; )
        {
          for (i = 0; i < a.Length - h; i++)
          {
            // The mask picks which positions take part in this pass. On the first inner pass j is
            // 0; on later ones j equals p, so a different half of each block is compared.
            if (((i + 1) & p) == j)
            {
              // Only a strict greater-than swaps, so equal values never trade places and their
              // indices in b keep a consistent order.
              if (a[i] > a[i + h])
              {
                v = a[i];
                a[i] = a[i + h];
                a[i + h] = v;
                t = b[i];
                b[i] = b[i + h];
                b[i + h] = t;
              }
            }
          }
          // The inner loop ends once k has been halved down to p. Otherwise the next stride is k -
          // p and later passes use the selector j = p.
          if (k == p) break;
          h = k - p;
          k >>= 1;
          j = p;
        }
        p >>= 1;
      }
      while (p > 0);

      // Reversing the index permutation turns the ascending order into descending order, so rank 1
      // goes to the largest value.
      if (order == SortingType.Descending)
        Array.Reverse(b);
       
      // Positions in the sorted order become 1-based ranks written back at each value's original
      // index.
      int[] rank = new int[b.Length];
      for(i=0; i<b.Length; i++)
        rank[b[i]] = i+1;

      // Equal values sit next to each other in sorted order, so each run of ties gets the rank of
      // its first member. Ascending {10, 20, 20, 30} gives ranks 1, 2, 2, 4. The rank after a tied
      // run is not shifted down.
      for(i=0; i<b.Length-1; i++)
      {
        double val = data[b[i]];
        for(j=i+1; j<b.Length; j++)
        {
          // Exact equality of doubles decides a tie; values that differ only by rounding get
          // separate ranks.
          if (val != data[b[j]])
            break;
          rank[b[j]] = rank[b[i]];
        }
      }
      return rank;
    }

    /// <summary>
    /// Gets the "rank" of each value in the <c>data.Length</c> sample.
    /// </summary>
    /// <param name="data"><c>double[]</c> with no missing values.</param>
    /// <param name="order"><c>SortingType</c> must be equal to one of the following:
    /// SortingType.Ascending or SortingType.Descending, indicating the order is
    /// ascending or descending. The default setting is SortingType.Ascending.</param>   
    /// <returns><c>int[]</c> with the rank of each value in the sample <c>data</c>.
    /// </returns>
    /// <remarks>
    /// <para>See: Robert Sedgewick's text, Algorithms in C 3E, p. 278</para>
    /// </remarks>
    public static int[] Ranks(double[] data, SortingType order)
    {
      int t, h, i, j, k;
      int p = 0;
      double v = 0.0;
      // The caller's array is copied so the sort below never reorders it. The tie pass reads the
      // original data through the index permutation.
      double[] a = new double[data.Length];
      Array.Copy(data, a, data.Length);
      int[] b = new int[a.Length];

      // b starts as the identity permutation and follows every swap, ending as the original index
      // of each sorted position.
      for (i = 0; i < b.Length; i++) b[i] = i;
      // A single sample always gets rank 1, so the sorting network is skipped.
      if (data.Length == 1) return new int[] { 1 };

      // p starts at the smallest power of two not below the sample count. For example, 6 samples
      // give p = 8.
      p = (int)Math.Pow(2.0, Math.Ceiling(Math.Log((double)a.Length)
        / LogOfTwo)); // log 2

      // Sorting network: compare-and-swap passes at stride h, with p halving each outer pass until
      // it reaches zero.
      do
      {
        k = (int)Math.Pow(2.0, Math.Ceiling(Math.Log((double)a.Length) / LogOfTwo));
        j = 0;
        h = p;
        for ( ; ; )
        {
          for (i = 0; i < a.Length - h; i++)
          {
            // Selects which positions are compared in this pass. j is 0 on the first inner pass
            // and p afterwards.
            if (((i + 1) & p) == j)
            {
              // A strict comparison means equal values are never swapped.
              if (a[i] > a[i + h])
              {
                v = a[i];
                a[i] = a[i + h];
                a[i + h] = v;
                t = b[i];
                b[i] = b[i + h];
                b[i + h] = t;
              }
            }
          }
          // The inner passes stop when k has been halved down to p.
          if (k == p) break;
          h = k - p;
          k >>= 1;
          j = p;
        }
        p >>= 1;
      }
      while (p > 0);

      // Reversing the sorted index order gives descending ranks, with rank 1 for the largest
      // value.
      if (order == SortingType.Descending)
        Array.Reverse(b);
       
      // Converts sorted positions to 1-based ranks stored at each value's original index.
      int[] rank = new int[b.Length];
      for(i=0; i<b.Length; i++)
        rank[b[i]] = i+1;

      // Runs of equal values share the rank of the first value in the run. For example, {5, 5, 7}
      // ascending gives 1, 1, 3.
      for(i=0; i<b.Length-1; i++)
      {
        double val = data[b[i]];
        for(j=i+1; j<b.Length; j++)
        {
          if (val != data[b[j]])
            break;
          rank[b[j]] = rank[b[i]];
        }
      }
      return rank;
    }

    #endregion // Ranks
    #endregion // Methods
  }
}
