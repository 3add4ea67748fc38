using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Single class containing static methods that implement statistical functions.
  /// </summary>
  /// <remarks>
  /// <para>Class <see cref="StatsFunctions"/> provides methods for the
  /// statistical analysis of data.  Methods' names are overloaded as
  /// appropriate for the arugment data type.  If the arugument is a
  /// <see cref="IDFColumn"/> and a method's overload is not specific the
  /// <see cref="IDFColumn"/> subtype, an attempt will be made to recast the
  /// <see cref="IDFColumn"/> as a <see cref="DFNumericColumn"/> or
  /// <see cref="DFIntColumn"/> as appropriate. Otherwise, the
  /// <see cref="IDFColumn"/> must consist of objects that implement the
  /// <see cref="IConvertible"/> interface.
  /// </para>
  /// </remarks>
  ///
  public partial class StatsFunctions : NMathFunctions
  {
    #region Weighted Mean

    /// <summary>
    /// Weighted mean of double data with integer weights.
    /// </summary>
    /// <remarks>
    /// Returns the sum of <paramref name="data"/>[<i>i</i>] * <paramref name="weights"/>[<i>i</i>]
    /// divided by the sum of the weights.
    /// </remarks>

    public static double WeightedMean(double[] data, int[] weights)
    {
      // The lengths must match because weights[i] pairs with data[i]. An empty pair of arrays
      // passes this check and returns 0 / 0, which is NaN.
      if (data.Length != weights.Length)
      {
        throw new MismatchedSizeException("Weighted mean", data.Length, weights.Length);
      }

      double sum = 0;
      double weightSum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += data[i] * weights[i];
        weightSum += weights[i];
      }

      // The weight sum is accumulated as a double, so a zero total gives Infinity or NaN instead
      // of throwing. For example, data {1, 2, 3} with weights {1, 1, 2} gives (1 + 2 + 6) / 4 =
      // 2.25.
      return sum / weightSum;
    }

    /// <summary>
    /// Weighted mean of integer data with double weights.
    /// </summary>
    /// <remarks>
    /// Returns the sum of <paramref name="data"/>[<i>i</i>] * <paramref name="weights"/>[<i>i</i>]
    /// divided by the sum of the weights.
    /// </remarks>

    public static double WeightedMean(int[] data, double[] weights)
    {
      if (data.Length != weights.Length)
      {
        throw new MismatchedSizeException("Weighted mean", data.Length, weights.Length);
      }

      double sum = 0;
      double weightSum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += data[i] * weights[i];
        weightSum += weights[i];
      }

      // A zero weight total gives Infinity or NaN under double division rather than an exception.
      return sum / weightSum;
    }

    /// <summary>
    /// Weighted mean of integer data with integer weights.
    /// </summary>
    /// <remarks>
    /// Returns the sum of <paramref name="data"/>[<i>i</i>] * <paramref name="weights"/>[<i>i</i>]
    /// divided by the sum of the weights.
    /// </remarks>

    public static double WeightedMean(int[] data, int[] weights)
    {
      if (data.Length != weights.Length)
      {
        throw new MismatchedSizeException("Weighted mean", data.Length, weights.Length);
      }

      double sum = 0;
      double weightSum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += (double)data[i] * weights[i];
        weightSum += weights[i];
      }

      // The result is a double division, so {1, 2} with weights {1, 2} gives 5 / 3, not the
      // integer 1.
      return sum / weightSum;
    }

    /// <summary>
    /// Weighted mean of double data with double weights.
    /// </summary>
    /// <remarks>
    /// Returns the sum of <paramref name="data"/>[<i>i</i>] * <paramref name="weights"/>[<i>i</i>]
    /// divided by the sum of the weights.
    /// </remarks>

    public static double WeightedMean(double[] data, double[] weights)
    {
      if (data.Length != weights.Length)
      {
        throw new MismatchedSizeException("Weighted mean", data.Length, weights.Length);
      }

      double sum = 0;
      double weightSum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += data[i] * weights[i];
        weightSum += weights[i];
      }

      // A zero weight total gives Infinity or NaN rather than an exception. Negative weights are
      // accepted as given.
      return sum / weightSum;
    }

    /// <summary>
    /// Weighted mean of <see cref="IDFColumn"/> elements with weights from another column.
    /// </summary>
    /// <remarks>
    /// Numeric columns are recast as <see cref="DFNumericColumn"/> or <see cref="DFIntColumn"/>
    /// as appropriate. All other column elements must implement the <see cref="IConvertible"/> interface.
    /// </remarks>

    public static double WeightedMean(IDFColumn data, IDFColumn weights)
    {
      if (data.Count != weights.Count)
      {
        throw new MismatchedSizeException("Weighted mean", data.Count, weights.Count);
      }

      double sum = 0;
      double weightSum = 0;
      try
      {
        // Numeric and int columns are read through their typed indexers; only the fallback
        // branches go through ConvertToDouble, so a mix of column types picks the matching pair of
        // loops.
        if (data is DFNumericColumn)
        {
          DFNumericColumn d = (DFNumericColumn)data;
          if (weights is DFNumericColumn)
          {
            DFNumericColumn w = (DFNumericColumn)weights;
            for (int i = 0; i < d.Count; i++)
            {
              sum += d[i] * w[i];
              weightSum += w[i];
            }
          }
          else if (weights is DFIntColumn)
          {
            DFIntColumn w = (DFIntColumn)weights;
            for (int i = 0; i < d.Count; i++)
            {
              sum += d[i] * w[i];
              weightSum += w[i];
            }
          }
          else
          {
            for (int i = 0; i < d.Count; i++)
            {
              double w = ConvertToDouble(weights[i]);
              sum += d[i] * w;
              weightSum += w;
            }
          }
        }
        else if (data is DFIntColumn)
        {
          DFIntColumn d = (DFIntColumn)data;
          if (weights is DFNumericColumn)
          {
            DFNumericColumn w = (DFNumericColumn)weights;
            for (int i = 0; i < d.Count; i++)
            {
              sum += d[i] * w[i];
              weightSum += w[i];
            }
          }
          else if (weights is DFIntColumn)
          {
            DFIntColumn w = (DFIntColumn)weights;
            for (int i = 0; i < d.Count; i++)
            {
              sum += (double)d[i] * w[i];
              weightSum += w[i];
            }
          }
          else
          {
            for (int i = 0; i < d.Count; i++)
            {
              double w = ConvertToDouble(weights[i]);
              sum += d[i] * w;
              weightSum += w;
            }
          }
        }
        else if (weights is DFNumericColumn)
        {
          DFNumericColumn w = (DFNumericColumn)weights;
          for (int i = 0; i < data.Count; i++)
          {
            sum += ConvertToDouble(data[i]) * w[i];
            weightSum += w[i];
          }
        }
        else if (weights is DFIntColumn)
        {
          DFIntColumn w = (DFIntColumn)weights;
          for (int i = 0; i < data.Count; i++)
          {
            sum += ConvertToDouble(data[i]) * w[i];
            weightSum += w[i];
          }
        }
        else
        {
          for (int i = 0; i < data.Count; i++)
          {
            double w = ConvertToDouble(weights[i]);
            sum += ConvertToDouble(data[i]) * w;
            weightSum += w;
          }
        }
      }
      catch (FormatException e)
      {
        throw new ColumnConversionException("WeightedMean", statsFunctionsType, e);
      }

      // The sum of the weights is a double, so a zero total gives Infinity or NaN rather than a
      // DivideByZeroException. For example, data {1, 2, 3} with weights {1, 1, 2} gives 9 / 4 =
      // 2.25.
      return sum / weightSum;
    }

    #endregion

     #region Mean Deviation

    /// <summary>Mean deviation of the difference from the mean (N-weighted).</summary>
    /// <remarks>
    /// <para><see cref="MeanDeviation"/> calculates the average absolute difference from the mean. Let
    /// n = <paramref name="data"/>.Length, and <i>m</i>
    /// be the mean of the values in <paramref name="data"/>.Then
    /// <see cref="MeanDeviation"/> returns abs(<i>d</i>[0]-<i>m</i>) + abs(<i>d</i>[1]-<i>m</i>)
    /// + ... + abs(<i>d</i>[<i>n</i>-1]/<i>n</i>.
    /// </para>
    /// <para>The <see cref="NaNMeanDeviation(DoubleVector)"/> function ignores missing values. It
    /// determines the number of non-NaN values then calculates the mean deviation.
    /// </para>
    /// </remarks>
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MedianDeviationFromMean(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="NaNMean(DoubleVector)"/>

    public static double MeanDeviation(DoubleVector data)
    {
      // An empty vector would give 0 / 0 below, so it is rejected up front.
      if (data.Length == 0)
      {
        throw new InvalidArgumentException(
          "MeanDeviation requires at least one value in the data.");
      }

      // The mean must be complete before the second pass, because every deviation is measured from
      // it. For {1, 2, 6} the mean is 3, the deviations are 2, 1 and 3, and the result is 6 / 3 =
      // 2.
      double m = Sum(data) / data.Length;

      double meandev = 0;
      for (int i = 0; i < data.Length; i++)
      {
        meandev += Math.Abs(data[i] - m);
      }

      return meandev / data.Length;
    }


    /// <summary>
    /// Mean deviation of the difference from the mean (N-weighted) for int data.
    /// </summary>
    /// <remarks>
    /// <para><see cref="MeanDeviation(int[])"/> calculates the average absolute difference from the mean. Let
    /// n = <paramref name="data"/>.Length, and <i>m</i>
    /// be the mean value of <paramref name="data"/>. Then
    /// <see cref="MeanDeviation(int[])"/> returns abs(<i>d</i>[0]-<i>m</i>) + abs(<i>d</i>[1]-<i>m</i>)
    /// + ... + abs(<i>d</i>[<i>n</i>-1]/<i>n</i>.
    /// </para>
    /// </remarks>
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MedianDeviationFromMean(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="NaNMean(DoubleVector)"/>

    public static double MeanDeviation(int[] data)
    {
      if (data.Length == 0)
      {
        throw new InvalidArgumentException(
          "MeanDeviation requires at least one value in the data.");
      }

      double sum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum = sum + data[i];
      }
      // The sum is kept as a double, so the mean keeps its fraction. {1, 2} gives 1.5, not 1.
      double mean = sum / data.Length;

      // The accumulator is reused for the absolute deviations, so it must be reset to zero after
      // the mean has been taken.
      sum = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += Math.Abs(data[i] - mean);
      }

      return sum / data.Length;
    }

    /// <summary>
    /// Mean deviation of the difference from the mean (N-weighted) for double data.
    /// </summary>
    /// <remarks>
    /// <para><see cref="MeanDeviation(double[])"/> calculates the average absolute difference from the mean. 
    /// Let n = <paramref name="data"/>.Length, and <i>m</i>
    /// be the mean value of <paramref name="data"/>. Then
    /// <see cref="MeanDeviation(double[])"/> returns abs(<i>d</i>[0]-<i>m</i>) + abs(<i>d</i>[1]-<i>m</i>)
    /// + ... + abs(<i>d</i>[<i>n</i>-1]/<i>n</i>.
    /// </para>
    /// </remarks>
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MedianDeviationFromMean(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="NaNMean(DoubleVector)"/>

    public static double MeanDeviation(double[] data)
    {
      if (data.Length == 0)
      {
        throw new InvalidArgumentException(
          "MeanDeviation requires at least one value in the data.");
      }

      double sum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum = sum + data[i];
      }
      // The full mean is needed before the second pass over the data. For {1, 2, 6} the result is
      // (2 + 1 + 3) / 3 = 2.
      double mean = sum / data.Length;

      sum = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += Math.Abs(data[i] - mean);
      }

      return sum / data.Length;
    }


    /// <summary>
    /// Mean deviation of <see cref="IDFColumn"/> elements. Numeric columns are recast as 
    /// <see cref="DFNumericColumn"/> or <see cref="DFIntColumn"/> as appropriate. All other 
    /// <see cref="IDFColumn"/> elements must implement the <see cref="IConvertible"/> interface.
    /// </summary>
    /// 
    /// <remarks>
    /// <para><see cref="MeanDeviation(IDFColumn)"/> calculates the average absolute difference from the
    /// mean. Let n = <paramref name="data"/>.Count, and <i>m</i>
    /// be the mean value of  the data<paramref name="data"/>. Then
    /// <see cref="MeanDeviation(IDFColumn)"/> returns abs(<i>d</i>[0]-<i>m</i>) + abs(<i>d</i>[1]-<i>m</i>)
    /// + ... + abs(<i>d</i>[<i>n</i>-1]/<i>n</i>.
    /// </para>
    /// <para>
    /// The <see cref="NaNMeanDeviation(IDFColumn)"/> method ignores missing data elements in its calculations.
    /// It will determine the number <i>n</i> of non-missing data elements in <paramref name="data"/>, then
    /// calculate <c>abs(<i>d</i>[0]-<i>m</i>) + abs(<i>d</i>[1]-<i>m</i>) + ... + abs(<i>d</i>[<i>n</i>-1]/<i>n</i></c>
    /// </para>
    /// </remarks>
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MedianDeviationFromMean(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="NaNMean(DoubleVector)"/>

    public static double MeanDeviation(IDFColumn data)
    {
      // This check keeps the divisions by Count from producing 0 / 0.
      if (data.Count == 0)
      {
        throw new InvalidArgumentException(
          "MeanDeviation requires at least one value in the data.");
      }

      double sum = 0;
      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;
        for (int i = 0; i < d.Count; i++)
        {
          sum = sum + d[i];
        }
        double mean = sum / d.Count;
        // The running sum is reused for the deviations and must be cleared only after the mean has
        // been computed.
        sum = 0.0;
        for (int i = 0; i < d.Count; i++)
        {
          sum += Math.Abs(d[i] - mean);
        }

      }
      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;
        for (int i = 0; i < d.Count; i++)
        {
          sum = sum + d[i];
        }
        double mean = sum / d.Count;

        sum = 0.0;
        for (int i = 0; i < d.Count; i++)
        {
          sum += Math.Abs(d[i] - mean);
        }
      }
      else
      {
        // Each element is converted twice, once per pass, so a conversion failure can surface in
        // either pass.
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            sum = sum + ConvertToDouble(data[i]);
          }
          double mean = sum / data.Count;

          sum = 0.0;
          for (int i = 0; i < data.Count; i++)
          {
            sum += Math.Abs(ConvertToDouble(data[i]) - mean);
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("MeanDeviation", statsFunctionsType, e);
        }
      }

      // Every branch leaves the total of the absolute deviations in sum, so one division by Count
      // serves all three branches.
      return sum / data.Count;
    }


    /// <summary>
    /// Mean deviation of the difference from the mean (N-weighted) ignoring NaN
    /// data items.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="NaNMeanDeviation(DoubleVector)"/> method ignores <c>NaN</c> data elements in its
    /// calculations. It will determine the number <i>n</i> of non-<c>NaN</c> data elements in <paramref
    /// name="data"/>, then calculate <c>abs(<i>d</i>[0]-<i>m</i>) + abs(<i>d</i>[1]-<i>m</i>) + ... +
    /// abs(<i>d</i>[<i>n</i>-1]/<i>n</i></c>, where <i>m</i> is the mean of the non-<c>NaN</c> values in <paramref
    /// name="data"/>.
    /// </para>
    /// </remarks>
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MedianDeviationFromMean(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="NaNMean(DoubleVector)"/>

    public static double NaNMeanDeviation(DoubleVector data)
    {
      int nvalues = 0;
      // The mean comes from NaNMean over the non-NaN values, and the loop below counts those same
      // values, so the numerator and the divisor cover the same elements.
      double s = NaNMean(data);
      double meandev = 0;

      for (int i = 0; i < data.Length; i++)
      {
        if (!Double.IsNaN(data[i]))
        {
          meandev += Math.Abs(data[i] - s);
          nvalues++;
        }
      }

      // If every element is NaN, nvalues stays 0 and the result is 0 / 0, which is NaN; no
      // exception is thrown here. For {1, NaN, 3} the mean is 2 and the result is (1 + 1) / 2 = 1.
      return meandev / nvalues;
    }

    /// <summary>
    /// Mean deviation of the difference from the mean (N-weighted) of double data
    /// ignoring NaN data items.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="NaNMeanDeviation(double[])"/> function ignore NaNs in its calculations. Let N be the 
    /// number of non-NaN values in <paramref name="data"/>, then
    /// <see cref="NaNMeanDeviation(double[])"/> returns |<i>d</i>[0]-<i>m</i>| + |<i>d</i>[1]-<i>m</i>|
    /// + ... + |<i>d</i>[N-1]-<i>m</i>|, where <i>m</i> is the mean of the non-NaN values in <paramref name="data"/>.
    /// </para>
    /// </remarks>
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MedianDeviationFromMean(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="NaNMean(DoubleVector)"/>

    public static double NaNMeanDeviation(double[] data)
    {
      int nvalues = 0;
      double s = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if (!Double.IsNaN(data[i]))
        {
          s += data[i];
          nvalues++;
        }
      }
      // When every element is NaN this is 0 / 0 and gives NaN. The exception below is what reports
      // that case to the caller.
      double mean = s/nvalues;

      double meandev = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if (!Double.IsNaN(data[i]))
        {
          meandev += Math.Abs(data[i] - mean);
        }
      }

      // This test comes after the loops but before the division, so an all-NaN input throws
      // instead of returning NaN. An empty array also lands here.
      if (nvalues == 0)
      {
        throw new InvalidArgumentException(
          "NaNMeanDeviation requires at least one non-NaN in the data.");
      }

      // For {1, NaN, 3} the NaN is skipped, the mean is 2 and the result is 2 / 2 = 1.
      return meandev / nvalues;
    }

    /// <summary>
    /// Mean deviation of <see cref="IDFColumn"/> elements.
    /// </summary>
    /// <remarks>
    /// The <see cref="NaNMeanDeviation(IDFColumn)"/> method ignore missing elements in its calculations. 
    /// It determines the number of non-missing values then calculates the mean deviation of the non-missing 
    /// data elements.
    /// <para>Numeric <see cref="IDFColumn"/>s are recast as 
    /// <see cref="DFNumericColumn"/> or <see cref="DFIntColumn"/> as appropriate. All other 
    /// <see cref="IDFColumn"/> elements must implement the <see cref="IConvertible"/> interface.
    /// </para>
    /// </remarks>
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MedianDeviationFromMean(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="NaNMean(DoubleVector)"/>

    public static double NaNMeanDeviation(IDFColumn data)
    {
      // The nvalues counter is shared by all three branches, so the check for zero values after
      // them applies to every column type.
      int nvalues = 0;
      double sum = 0;

      // check for DFNumericColumn or DFIntColumn; otherwise, convert the elements to double
      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;
        for (int i = 0; i < d.Count; i++)
        {
          // Only flagged missing entries are skipped. A NaN stored in a numeric column that is not
          // flagged as missing is still summed and makes the result NaN.
          if (!d.IsMissing(i))
          {
            sum += d[i];
            nvalues++;
          }
        }

        // If every entry is missing, this is 0 / 0. The exception further down reports that case.
        double mean2 = sum / nvalues;
        sum = 0.0;
        for (int i = 0; i < d.Count; i++)
        {
          if (!d.IsMissing(i))
            sum += Math.Abs(d[i] - mean2);
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;
        for (int i = 0; i < d.Count; i++)
        {
          if (!d.IsMissing(i))
          {
            sum += d[i];
            nvalues++;
          }
        }

        double mean2 = sum / nvalues;
        sum = 0.0;
        for (int i = 0; i < d.Count; i++)
        {
          if (!d.IsMissing(i))
            sum += Math.Abs(d[i] - mean2);
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if (!data.IsMissing(i))
            {
              sum += ConvertToDouble(data[i]);
              nvalues++;
            }
          }

          // Each non-missing element is converted in both passes, so a bad value can fail in
          // either pass.
          double mean2 = sum / nvalues;
          sum = 0.0;
          for (int i = 0; i < data.Count; i++)
          {
            if (!data.IsMissing(i))
              sum += Math.Abs(ConvertToDouble(data[i]) - mean2);
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("NaNMeanDeviation", statsFunctionsType, e);
        }
      }

      // This covers both an empty column and a column in which every entry is missing.
      if (nvalues == 0)
      {
        throw new InvalidArgumentException(
          "NaNMeanDeviation requires at least one value in the data.");
      }

      return sum / nvalues;
    }

    #endregion

    #region Median Deviation

    /// <summary>
    /// Median value of <see cref="IDFColumn"/> elements.
    /// </summary>
    /// <remarks>
    /// <para><see cref="Median(IDFColumn)"/> recasts <see cref="IDFColumn"/> as
    /// <see cref="DFNumericColumn"/> or <see cref="DFIntColumn"/> as appropriate. All other
    /// <see cref="IDFColumn"/> elements must implement the <see cref="IConvertible"/> interface.
    /// </para>
    /// </remarks>
    /// <seealso cref="Median"/>
    /// <seealso cref="NaNMedian(IDFColumn)"/>

    public static double Median(IDFColumn data)
    {
      // An empty column is rejected here, before any branch hands an array to the shared Median
      // routine.
      if (data.Count == 0)
        throw new InvalidArgumentException("No data");

      if (data is DFNumericColumn)
      {
        return NMathFunctions.Median(((DFNumericColumn)data).ToDoubleArray(), false);
      }
      else if (data is DFIntColumn)
      {
        return NMathFunctions.Median(((DFIntColumn)data).ToIntArray(), false);
      }
      else
      {
        // The values are copied into a new array, so the column itself is never reordered.
        double[] Data = new double[data.Count];

        for (int i = 0; i < Data.Length; i++)
        {
          try
          {
            Data[i] = ConvertToDouble(data[i]);
          }
          catch (FormatException e)
          {
            throw new ColumnConversionException("Median", statsFunctionsType, e);
          }
        }

        return NMathFunctions.Median(Data, false);
      }
    }

    /// <summary>
    /// Median value of <see cref="IDFColumn"/> elements ignoring missing values.
    /// </summary>
    /// <remarks>
    /// The <see cref="NaNMedian(IDFColumn)"/> method ignore <c>missing</c> elements in its calculations.
    /// Values that convert to NaN are ignored as well.
    /// <para>Numeric <see cref="IDFColumn"/>s are recast as 
    /// <see cref="DFNumericColumn"/> or <see cref="DFIntColumn"/> as appropriate. All other 
    /// <see cref="IDFColumn"/> elements must implement the <see cref="IConvertible"/> interface.
    /// </para>
    /// </remarks>
    /// <seealso cref="Median"/>
    /// <seealso cref="NaNMedian(IDFColumn)"/>
    ///
    public static double NaNMedian(IDFColumn data)
    {
      if (data.Count == 0)
        throw new InvalidArgumentException("No data");

      DoubleVector d = new DoubleVector(data.Count);
      int numNonMissing = 0;
      for (int i = 0; i < d.Length; i++)
      {
        // Missing entries are skipped as the column's IsMissing reports them.
        if (!data.IsMissing(i))
        {
          try
          {
            double x = ConvertToDouble(data[i]);
            if (!Double.IsNaN(x))
            {
              // Accepted values are packed at the front of d, so the slots from numNonMissing
              // onward stay unused until the resize.
              d[numNonMissing] = x;
              numNonMissing++;
            }
          }
          catch (FormatException e)
          {
            throw new ColumnConversionException("Median", statsFunctionsType, e);
          }
        }
      }

      if (numNonMissing == 0)
      {
        throw new InvalidArgumentException("No non-NaN data");
      }

      // Cutting d down to the accepted count keeps the unused trailing slots out of the median.
      d.Resize(numNonMissing);

      // For a column {5, missing, NaN, 1, 3}, d becomes {5, 1, 3} and the median is 3.
      return NMathFunctions.Median(d);
    }

    /// <summary>
    /// Median deviation from the mean.
    /// </summary>
    ///
    /// <remarks>
    /// Let <i>n</i> = <paramref name="data"/>.Length, <i>m</i>
    /// be the mean value of <paramref name="data"/>, let <i>u</i> be a vector of length <i>n</i> with
    /// elements <paramref name="data"/>[<i>i</i>] - <i>m</i>,
    /// for <i>i</i> &isin; (0, 1, ... <i>n</i> - 1), and let <i>v</i> be a vector with
    /// elements abs(<i>u[i]</i>), for <i>i</i> &isin; (0, 1, ... <i>n</i> - 1),
    /// <see cref="MedianDeviationFromMean(DoubleVector)"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </remarks>
    ///
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MeanDeviation(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="Median(DoubleVector)"/>
    ///
    public static double MedianDeviationFromMean(DoubleVector data)
    {
      if (data.Length == 0)
      {
        throw new InvalidArgumentException(
          "MedianDeviationFromMean requires at least one data element.");
      }

      double sum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += data[i];
      }

      // The mean must be finished before any absolute difference is taken. For {1, 2, 6} the mean
      // is 3, the differences are {2, 1, 3} and the median is 2.
      double mean = sum / data.Length;

      // The differences go into a new array, so the caller's data is left unchanged.
      double[] diffFromMean = new double[data.Length];
      for (int i = 0; i < diffFromMean.Length; i++)
      {
        diffFromMean[i] = Math.Abs(data[i] - mean);
      }

      return NMathFunctions.Median(diffFromMean);
    }

    /// <summary>
    /// Median deviation from the mean for double data.
    /// </summary>
    ///
    /// <remarks>
    /// Let <i>n</i> = <paramref name="data"/>.Length, <i>m</i>
    /// be the mean value of <paramref name="data"/>, let <i>u</i> be a vector of length <i>n</i> with
    /// elements <paramref name="data"/>[<i>i</i>] - <i>m</i>,
    /// for <i>i</i> &isin; (0, 1, ... <i>n</i> - 1), and let <i>v</i> be a vector with
    /// elements abs(<i>u[i]</i>), for <i>i</i> &isin; (0, 1, ... <i>n</i> - 1),
    /// <see cref="MedianDeviationFromMean(double[])"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </remarks>
    ///
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MeanDeviation(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="Median(DoubleVector)"/>
    ///
    public static double MedianDeviationFromMean(double[] data)
    {
      if (data.Length == 0)
      {
        throw new InvalidArgumentException(
          "MedianDeviationFromMean requires at least one data element.");
      }

      double sum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += data[i];
      }

      // For {1, 2, 6}: mean 3, absolute differences {2, 1, 3}, median 2.
      double mean = sum / data.Length;

      double[] diffFromMean = new double[data.Length];
      for (int i = 0; i < diffFromMean.Length; i++)
      {
        diffFromMean[i] = Math.Abs(data[i] - mean);
      }

      return NMathFunctions.Median(diffFromMean);
    }

    /// <summary>
    /// Median deviation from the mean for integer data.
    /// </summary>
    ///
    /// <remarks>
    /// Let <i>n</i> = <paramref name="data"/>.Length, <i>m</i>
    /// be the mean value of <paramref name="data"/>, let <i>u</i> be a vector of length <i>n</i> with
    /// elements <paramref name="data"/>[<i>i</i>] - <i>m</i>,
    /// for <i>i</i> &isin; (0, 1, ... <i>n</i> - 1), and let <i>v</i> be a vector with
    /// elements abs(<i>u[i]</i>), for <i>i</i> &isin; (0, 1, ... <i>n</i> - 1),
    /// <see cref="MedianDeviationFromMean(int[])"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </remarks>
    ///
    /// <seealso cref="Mean(DoubleVector)"/>
    /// <seealso cref="MeanDeviation(DoubleVector)"/>
    /// <seealso cref="WeightedMean(double[],int[])"/>
    /// <seealso cref="Median(DoubleVector)"/>
    ///
    public static double MedianDeviationFromMean(int[] data)
    {
      if (data.Length == 0)
      {
        throw new InvalidArgumentException(
          "MedianDeviationFromMean requires at least one data element.");
      }

      double sum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        sum += data[i];
      }

      // The integer data is summed as a double, so the mean keeps its fraction. For {1, 2} it is
      // 1.5, which gives differences {0.5, 0.5}.
      double mean = sum / data.Length;

      double[] diffFromMean = new double[data.Length];
      for (int i = 0; i < diffFromMean.Length; i++)
      {
        diffFromMean[i] = Math.Abs(data[i] - mean);
      }

      return NMathFunctions.Median(diffFromMean);
    }

    /// <summary>
    /// Median deviation from the mean for <see cref="IDFColumn"/> elements.
    /// </summary>
    ///
    /// <remarks>
    /// Numeric <see cref="IDFColumn"/>s are recast as <see cref="DFNumericColumn"/> 
    /// or <see cref="DFIntColumn"/> as appropriate.All other<see cref="IDFColumn"/> elements must
    /// implement the <see cref="IConvertible"/> interface.
    /// <para>MedianDeviationFromMean(c) returns the symmetric deviation about the median of the
    /// elements of <i>c</i>.</para>
    /// </remarks>
    ///
    public static double MedianDeviationFromMean(IDFColumn data)
    {
      if (data.Count == 0)
      {
        throw new InvalidArgumentException(
          "MedianDeviationFromMean requires at least one data element.");
      }

      // The sum is shared by all three branches, and each branch computes its own mean from it.
      double sum = 0;
      double[] diffFromMean;

      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;
        for (int i = 0; i < d.Count; i++)
        {
          sum += d[i];
        }
        double mean = sum / d.Count;

        diffFromMean = new double[d.Count];
        for (int i = 0; i < diffFromMean.Length; i++)
        {
          diffFromMean[i] = Math.Abs(d[i] - mean);
        }

      }
      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;
        for (int i = 0; i < d.Count; i++)
        {
          sum += d[i];
        }
        double mean = sum / d.Count;

        diffFromMean = new double[d.Count];
        for (int i = 0; i < diffFromMean.Length; i++)
        {
          diffFromMean[i] = Math.Abs(d[i] - mean);
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            sum = sum + ConvertToDouble(data[i]);
          }
          double mean = sum / data.Count;

          diffFromMean = new double[data.Count];
          for (int i = 0; i < diffFromMean.Length; i++)
          {
            diffFromMean[i] = Math.Abs(ConvertToDouble(data[i]) - mean);
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("MedianDeviationFromMean", statsFunctionsType, e);
        }
      }

      // Every branch fills diffFromMean, so the median is taken at one point after them.
      return NMathFunctions.Median(diffFromMean);
    }

    /// <summary>
    /// Median deviation from the median.
    /// </summary>
    /// <remarks>
    /// Let
    /// <i>v</i> be a vectorwith elements <paramref name="data"/>[<i>i</i>], and <i>m</i> be
    /// median value of <paramref name="data"/>, for
    /// <i>i</i> &isin; (0, 1, ... <paramref name="data"/>.Length - 1),
    /// <see cref="MedianDeviationFromMedian(DoubleVector)"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </remarks>
    ///
    /// <seealso cref="Median(DoubleVector)"/>
    ///
    public static double MedianDeviationFromMedian(DoubleVector data)
    {
      // No length check is made here; an empty vector goes straight to Median. For {1, 2, 6} the
      // median is 2, the absolute differences are {1, 0, 4} and the result is 1.
      double med = NMathFunctions.Median(data);

      double[] diffFromMed = new double[data.Length];
      for (int i = 0; i < diffFromMed.Length; i++)
      {
        diffFromMed[i] = Math.Abs(data[i] - med);
      }

      return NMathFunctions.Median(diffFromMed);
    }

    /// <summary>
    /// Median deviation from the median for float data.
    /// </summary>
    /// <remarks>
    /// Let
    /// <i>v</i> be a vectorwith elements <paramref name="data"/>[<i>i</i>], and <i>m</i> be
    /// median value of <paramref name="data"/>, for
    /// <i>i</i> &isin; (0, 1, ... <paramref name="data"/>.Length - 1),
    /// <see cref="MedianDeviationFromMedian(FloatVector)"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </remarks>
    ///
    /// <seealso cref="Median(FloatVector)"/>
    ///
    public static double MedianDeviationFromMedian(FloatVector data)
    {
      // All of the arithmetic stays in float precision, and the result is widened to double only
      // on return.
      float med = NMathFunctions.Median(data);

      float[] diffFromMed = new float[data.Length];
      for (int i = 0; i < diffFromMed.Length; i++)
      {
        diffFromMed[i] = Math.Abs(data[i] - med);
      }

      return NMathFunctions.Median(diffFromMed);
    }

    /// <summary>
    /// Median deviation from the median for double data.
    /// </summary>
    /// <remarks>
    /// Let
    /// <i>v</i> be a vectorwith elements <paramref name="data"/>[<i>i</i>], and <i>m</i> be
    /// median value of <paramref name="data"/>, for
    /// <i>i</i> &isin; (0, 1, ... <paramref name="data"/>.Length - 1),
    /// <see cref="MedianDeviationFromMedian(double[])"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </remarks>
    ///
    /// <seealso cref="Median(double[])"/>
    ///
    public static double MedianDeviationFromMedian(double[] data)
    {
      // For {1, 2, 6}: median 2, absolute differences {1, 0, 4}, result 1.
      double med = NMathFunctions.Median(data);

      double[] diffFromMed = new double[data.Length];
      for (int i = 0; i < diffFromMed.Length; i++)
      {
        diffFromMed[i] = Math.Abs(data[i] - med);
      }

      return NMathFunctions.Median(diffFromMed);
    }

    /// <summary>
    /// Median deviation from the median for double data.
    /// </summary>
    /// <remarks>
    /// Let
    /// <i>v</i> be a vectorwith elements <paramref name="data"/>[<i>i</i>], and <i>m</i> be
    /// median value of <paramref name="data"/>, for
    /// <i>i</i> &isin; (0, 1, ... <paramref name="data"/>.Length - 1),
    /// <see cref="MedianDeviationFromMedian(float[])"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </remarks>
    ///
    /// <seealso cref="Median(float[])"/>
    ///
    public static float MedianDeviationFromMedian(float[] data)
    {
      // This overload keeps float precision throughout and returns a float.
      float med = NMathFunctions.Median(data);

      float[] diffFromMed = new float[data.Length];
      for (int i = 0; i < diffFromMed.Length; i++)
      {
        diffFromMed[i] = Math.Abs(data[i] - med);
      }

      return NMathFunctions.Median(diffFromMed);
    }

    /// <summary>
    /// Median deviation from the median for integer data.
    /// </summary>
    /// <remarks>
    /// Let
    /// <i>v</i> be a vectorwith elements <paramref name="data"/>[<i>i</i>], and <i>m</i> be
    /// median value of <paramref name="data"/>, for
    /// <i>i</i> &isin; (0, 1, ... <paramref name="data"/>.Length - 1),
    /// <see cref="MedianDeviationFromMedian(int[])"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </remarks>
    ///
    /// <seealso cref="Median(int[])"/>
    ///
    public static double MedianDeviationFromMedian(int[] data)
    {
      // The median of int data may have a fractional part, so the differences are kept as doubles.
      // For {1, 2, 3, 10} the median is 2.5.
      double med = NMathFunctions.Median(data);

      double[] diffFromMed = new double[data.Length];
      for (int i = 0; i < diffFromMed.Length; i++)
      {
        diffFromMed[i] = Math.Abs(data[i] - med);
      }

      return NMathFunctions.Median(diffFromMed);
    }

    /// <summary>
    /// Median deviation from the median for <see cref="IDFColumn"/> elements.
    /// </summary>
    ///
    /// <remarks>
    /// <para>
    /// Numeric <see cref="IDFColumn"/>s are recast as <see cref="DFNumericColumn"/>
    /// or <see cref="DFIntColumn"/> as appropriate. All other <see cref="IDFColumn"/> elements must
    /// implement the <see cref="IConvertible"/> interface.
    /// </para>
    /// <para>
    /// Let
    /// <i>v</i> be a vectorwith elements <paramref name="data"/>[<i>i</i>], and <i>m</i> be
    /// median value of <paramref name="data"/>, for
    /// <i>i</i> &isin; (0, 1, ... <paramref name="data"/>.Length - 1),
    /// <see cref="MedianDeviationFromMedian(IDFColumn)"/> returns the median z<sub>0.5</sub> of
    /// v. The median z<sub>0.5</sub> is the element of <i>v</i> sorted
    /// into ascending order that minimized
    /// &sum;abs(<i>v</i>[<i>i</i>] - z<sub>0.5</sub>).
    /// </para>
    /// </remarks>
    ///
    public static double MedianDeviationFromMedian(IDFColumn data)
    {
      // Median(IDFColumn) throws on an empty column. It also copies the data, so the column's
      // order is unaffected before it is read again below.
      double med = Median(data);

      double[] diffFromMed = new double[data.Count];

      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;
        for (int i = 0; i < diffFromMed.Length; i++)
        {
          diffFromMed[i] = Math.Abs(d[i] - med);
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;
        for (int i = 0; i < diffFromMed.Length; i++)
        {
          diffFromMed[i] = Math.Abs(d[i] - med);
        }
      }
      else
      {
        try
        {
          // Each element is converted once more here, independently of the conversion done inside
          // Median.
          for (int i = 0; i < diffFromMed.Length; i++)
          {
            diffFromMed[i] = Math.Abs(ConvertToDouble(data[i]) - med);
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("MedianDeviationFromMedian", statsFunctionsType, e);
        }
      }

      return NMathFunctions.Median(diffFromMed);
    }

    #endregion

    #region MinAbs

    /// <summary>
    /// Array index of the absolute minimum element.
    /// </summary>
    /// <remarks>
    /// Calculates the array index of the value in an array of double-precision
    /// floating point numbers whose absolute value is smallest.
    /// </remarks>
    ///
    public static int MinAbsIndex(double[] data)
    {
      // Starting at MaxValue with a strict < means an empty array returns -1. It also means an
      // array whose absolute values are all MaxValue or Infinity returns -1. NaN never compares
      // less, so a NaN is never chosen.
      double minVal = Double.MaxValue;
      int minValIndex = -1;

      for (int i = 0; i < data.Length; i++)
      {
        double val = Math.Abs(data[i]);
        // The strict comparison keeps the first index among ties. For {-2, 1, -1}, index 1 is
        // returned.
        if (val < minVal)
        {
          minValIndex = i;
          minVal = val;
        }
      }

      return minValIndex;
    }

    /// <summary>
    /// Array index of the absolute minimum element.
    /// </summary>
    /// <remarks>
    /// Calculates the array index of the value in an array of integers
    /// whose absolute value is smallest.
    /// </remarks>
    ///
    public static int MinAbsIndex(int[] data)
    {
      int minVal = Int32.MaxValue;
      int minValIndex = -1;

      for (int i = 0; i < data.Length; i++)
      {
        // Math.Abs throws an OverflowException for Int32.MinValue.
        int val = Math.Abs(data[i]);
        if (val < minVal)
        {
          minValIndex = i;
          minVal = val;
        }
      }

      return minValIndex;
    }

    /// <summary>
    /// Array index of the absolute minimum element of a <see cref="IDFColumn"/>.
    /// </summary>
    /// <remarks>
    /// Calculates the array index of the value in an array of any data type whose absolute value is smallest.
    /// Numeric <see cref="IDFColumn"/>s are recast as <see cref="DFNumericColumn"/>
    /// or <see cref="DFIntColumn"/> as appropriate. All other <see cref="IDFColumn"/> elements must
    /// implement the <see cref="IConvertible"/> interface.
    /// </remarks>
    ///
    public static int MinAbsIndex(IDFColumn data)
    {
      // The result stays -1 for an empty column, and also when no value compares below the
      // starting maximum.
      int minValIndex = -1;

      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;

        double minVal = Double.MaxValue;

        for (int i = 0; i < d.Count; i++)
        {
          double val = Math.Abs(d[i]);
          if (val < minVal)
          {
            minValIndex = i;
            minVal = val;
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;

        int minVal = Int32.MaxValue;

        for (int i = 0; i < d.Count; i++)
        {
          // Math.Abs throws an OverflowException for Int32.MinValue.
          int val = Math.Abs(d[i]);
          if (val < minVal)
          {
            minValIndex = i;
            minVal = val;
          }
        }
      }
      else
      {
        double minVal = Double.MaxValue;

        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            double val = Math.Abs(ConvertToDouble(data[i]));
            if (val < minVal)
            {
              minValIndex = i;
              minVal = val;
            }
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("MinAbsIndex", statsFunctionsType, e);
        }
      }

      return minValIndex;
    }

    /// <summary>
    /// Index of the minimum element of an array, ignoring NaNs.
    /// </summary>
    ///
    public static int NaNMinAbsIndex(DoubleVector data)
    {
      double minVal = Double.MaxValue;
      int minValIndex = -1;

      for (int i = 0; i < data.Length; i++)
      {
        // Without this check a NaN would simply fail the < test. Skipping it explicitly keeps that
        // rule clear. An all-NaN input returns -1.
        if (!Double.IsNaN(data[i]))
        {
          double val = Math.Abs(data[i]);
          if (val < minVal)
          {
            minValIndex = i;
            minVal = val;
          }
        }
      }

      return minValIndex;
    }

    /// <summary>
    /// Index of the minimum element of an array, ignoring NaNs.
    /// </summary>
    ///
    public static int NaNMinAbsIndex(double[] data)
    {
      double minVal = Double.MaxValue;
      int minValIndex = -1;

      for (int i = 0; i < data.Length; i++)
      {
        if (!Double.IsNaN(data[i]))
        {
          double val = Math.Abs(data[i]);
          if (val < minVal)
          {
            minValIndex = i;
            minVal = val;
          }
        }
      }

      return minValIndex;
    }

    /// <summary>
    /// Index of the minimum element of an array, ignoring Missing values.
    /// </summary>
    /// <remarks>
    /// Note that missing values and NaN values are not the same. Double and float <see cref="IDFColumn"/>
    /// elements can have both missing values and/or NaN values.
    /// </remarks>
    ///
    public static int NaNMinAbsIndex(IDFColumn data)
    {
      int minValIndex = -1;

      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;

        double minVal = Double.MaxValue;

        for (int i = 0; i < d.Count; i++)
        {
          // Only flagged missing entries are skipped. An unflagged NaN is still passed over,
          // because NaN never compares less than minVal.
          if (!d.IsMissing(i))
          {
            double val = Math.Abs(d[i]);
            if (val < minVal)
            {
              minValIndex = i;
              minVal = val;
            }
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;

        int minVal = Int32.MaxValue;

        for (int i = 0; i < d.Count; i++)
        {
          if (!d.IsMissing(i))
          {
            int val = Math.Abs(d[i]);
            if (val < minVal)
            {
              minValIndex = i;
              minVal = val;
            }
          }
        }
      }
      else
      {
        double minVal = Double.MaxValue;

        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if (!data.IsMissing(i))
            {
              double val = Math.Abs(ConvertToDouble(data[i]));
              if (val < minVal)
              {
                minValIndex = i;
                minVal = val;
              }
            }
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("NaNMinAbsIndex", statsFunctionsType, e);
        }

      }

      return minValIndex;
    }

    /// <summary>
    /// Absolute minimum value.
    /// </summary>
    ///
    /// <returns>
    /// The min of the absolute values of the double data in <paramref name="data"/>.
    /// </returns>
    ///
    /// <seealso cref="Min(DoubleVector)"/>
    ///
    public static double MinAbsValue(double[] data)
    {
      if (data.Length < 1)
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }

      // The first element seeds the minimum, which is why an empty array must be rejected above. A
      // NaN at index 0 stays the result, because no later comparison against NaN succeeds.
      double minimum = Math.Abs(data[0]);
      for (int i = 1; i < data.Length; i++)
      {
        double current = Math.Abs(data[i]);
        if (current < minimum)
        {
          minimum = current;
        }
      }

      return minimum;
    }

    /// <summary>
    /// Absolute minimum value.
    /// </summary>
    ///
    /// <returns>
    /// The min of the absolute values of the  int data in <paramref name="data"/>.
    /// </returns>
    ///
    /// <seealso cref="Min(DoubleVector)"/>
    ///
    public static double MinAbsValue(int[] data)
    {
      if (data.Length < 1)
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }

      // Math.Abs throws an OverflowException if any element is Int32.MinValue.
      int minimum = Math.Abs(data[0]);
      for (int i = 1; i < data.Length; i++)
      {
        int current = Math.Abs(data[i]);
        if (current < minimum)
        {
          minimum = current;
        }
      }

      // The int minimum is widened to double on return.
      return minimum;
    }

    /// <summary>
    /// Absolute minimum value.
    /// </summary>
    ///
    /// <returns>
    /// The min of the absolute values of the <see cref="IDFColumn"/> data in <paramref name="data"/>.
    /// </returns>
    ///
    /// <seealso cref="Min(DoubleVector)"/>
    ///
    public static double MinAbsValue(IDFColumn data)
    {
      if (data.Count < 1)
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }

      double minimum;
      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;

        // The scan is seeded from element 0, which the Count check above guarantees exists.
        minimum = Math.Abs(d[0]);
        for (int i = 1; i < data.Count; i++)
        {
          double current = Math.Abs(d[i]);
          if (current < minimum)
          {
            minimum = current;
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;

        int min = Math.Abs(d[0]);
        for (int i = 1; i < data.Count; i++)
        {
          int current = Math.Abs(d[i]);
          if (current < min)
          {
            min = current;
          }
        }
        minimum = min;
      }
      else
      {
        try
        {
          minimum = Math.Abs(ConvertToDouble(data[0]));
          for (int i = 1; i < data.Count; i++)
          {
            double current = Math.Abs(ConvertToDouble(data[i]));
            if (current < minimum)
            {
              minimum = current;
            }
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("MinAbsValue", statsFunctionsType, e);
        }
      }

      return minimum;
    }

    /// <summary>
    /// The smallest absolute value ignoring NaN values.
    /// </summary>
    /// <returns>
    /// The smallest of the absolute values in the data.
    /// </returns>

    public static double NaNMinAbsValue(DoubleVector data)
    {
      if (data.Length < 1)
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }

      // The scan is seeded from element 0 even when it is NaN. The IsNaN(minimum) test below then
      // replaces that seed with the first non-NaN value.
      double minimum = Math.Abs(data[0]);

      for (int i = 1; i < data.Length; i++)
      {
        double current = Math.Abs(data[i]);

        if (!Double.IsNaN(current))
        {
          // For {NaN, -3, 2} the minimum starts as NaN, then becomes 3, then 2. An all-NaN input
          // returns NaN.
          if (Double.IsNaN(minimum) || current < minimum)
          {
            minimum = current;
          }
        }
      }

      return minimum;
    }

    /// <summary>
    /// The smallest absolute value ignoring NaN values.
    /// </summary>
    /// <returns>
    /// The smallest of the absolute values in the data.
    /// </returns>

    public static double NaNMinAbsValue(double[] data)
    {
      if (data.Length < 1)
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }

      double minimum = Math.Abs(data[0]);

      for (int i = 1; i < data.Length; i++)
      {
        double current = Math.Abs(data[i]);

        if (!Double.IsNaN(current))
        {
          // Testing IsNaN on minimum first lets a NaN seed from index 0 be replaced by the first
          // usable value.
          if (Double.IsNaN(minimum) || current < minimum)
          {
            minimum = current;
          }
        }
      }

      return minimum;
    }

    /// <summary>
    /// The smallest absolute value ignoring Missing flagged values.
    /// </summary>
    /// <returns>
    /// The smallest of the absolute values in the data.
    /// </returns>
    /// <remarks>
    /// Note that missing values and NaN values are not the same. Double
    /// and float DataFrameColumns can have both missing values and/or
    /// NaN values.
    /// </remarks>

    public static double NaNMinAbsValue(IDFColumn data)
    {
      if (data.Count < 1)
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }

      // Starting from NaN marks that nothing has been accepted yet. A column whose entries are all
      // missing returns NaN rather than throwing.
      double minimum = Double.NaN;

      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;

        for (int i = 0; i < d.Count; i++)
        {
          if (!d.IsMissing(i))
          {
            double current = Math.Abs(d[i]);

            // An unflagged NaN can be taken while minimum is still NaN. After that, the next real
            // value replaces it.
            if (Double.IsNaN(minimum) || current < minimum)
            {
              minimum = current;
            }
          }

        }
      }

      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;

        for (int i = 0; i < d.Count; i++)
        {
          if (!d.IsMissing(i))
          {
            // The int value is widened to double so it can be compared against the NaN starting
            // value.
            double current = Math.Abs(d[i]);

            if (Double.IsNaN(minimum) || current < minimum)
            {
              minimum = current;
            }
          }
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if (!data.IsMissing(i))
            {
              double current = Math.Abs(ConvertToDouble(data[i]));

              if (Double.IsNaN(minimum) || current < minimum)
              {
                minimum = current;
              }
            }
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("NaNMinAbsValue", statsFunctionsType, e);
        }
      }

      return minimum;
    }

    #endregion

    #region Min

    /// <summary>
    /// Array index of the minimum element.
    /// </summary>
    ///
    public static int MinIndex(double[] data)
    {
      // An empty array returns -1. Because the comparison is strict, an array whose values are all
      // MaxValue also returns -1, and NaN elements are never chosen.
      double minVal = Double.MaxValue;
      int minValIndex = -1;

      for (int i = 0; i < data.Length; i++)
      {
        double val = data[i];
        if (val < minVal)
        {
          minValIndex = i;
          minVal = val;
        }
      }

      return minValIndex;
    }

    /// <summary>
    /// Array index of the minimum element.
    /// </summary>
    ///
    public static int MinIndex(int[] data)
    {
      // An empty array returns -1, and so does one whose values are all Int32.MaxValue. Among
      // equal minimums the first index is kept.
      int minVal = Int32.MaxValue;
      int minValIndex = -1;

      for (int i = 0; i < data.Length; i++)
      {
        int val = data[i];
        if (val < minVal)
        {
          minValIndex = i;
          minVal = val;
        }
      }

      return minValIndex;
    }

    /// <summary>
    /// Array index of the minimum element.
    /// </summary>
    ///
    public static int MinIndex(IDFColumn data)
    {
      // The result stays -1 for an empty column.
      int minValIndex = -1;

      if (data is DFNumericColumn)
      {
        DFNumericColumn d = (DFNumericColumn)data;

        double minVal = Double.MaxValue;

        for (int i = 0; i < d.Count; i++)
        {
          double val = d[i];
          if (val < minVal)
          {
            minValIndex = i;
            minVal = val;
          }
        }
      }

      else if (data is DFIntColumn)
      {
        DFIntColumn d = (DFIntColumn)data;

        int minVal = Int32.MaxValue;

        for (int i = 0; i < d.Count; i++)
        {
          int val = d[i];
          if (val < minVal)
          {
            minValIndex = i;
            minVal = val;
          }
        }
      }
      else
      {
        double minVal = Double.MaxValue;

        for (int i = 0; i < data.Count; i++)
        {
          double val;
          try
          {
            val = ConvertToDouble(data[i]);
          }
          catch (FormatException e)
          {
            throw new ColumnConversionException("MinAbsIndex", statsFunctionsType, e);
          }
          // A value that converts to NaN fails this comparison and is never selected.
          if (val < minVal)
          {
            minValIndex = i;
            minVal = val;
          }
        }
      }

      return minValIndex;
    }

    /// <summary>
    /// Index of the minimum element of a vector, ignoring NaNs.
    /// </summary>
    ///
    public static int NaNMinIndex(double[] data)
    {
      double minVal = Double.MaxValue;
      int minValIndex = -1;

      for (int i = 0; i < data.Length; i++)
      {
        // An all-NaN or empty array returns -1. The strict < keeps the first of any tied minimums.
        if (!Double.IsNaN(data[i]))
        {
          double val = data[i];
          if (val < minVal)
          {
            minValIndex = i;
            minVal = val;
          }
        }
      }

      return minValIndex;
    }
    #endregion
  }
}
