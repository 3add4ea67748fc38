using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;
using System.Threading.Tasks;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// <b>StatsFunctions</b> contains static methods for performing a variety
  /// of statistical calculations.
  /// </summary>
  public partial class StatsFunctions : NMathFunctions
  {
    #region Correlation matrix

    /// <summary>
    /// Computes the correlation matrix from some data matrix.
    /// </summary>
    /// <param name="A">a DoubleMatrix</param>
    /// <returns>a new DoubleSymmetricMatrix</returns>
    /// <remarks>
    /// <para>
    /// Each of the columns represents a different variable. The returned
    /// correlation matrix computes the correlation between all pairs of 
    /// variables.
    /// </para>
    /// </remarks>
    /// <exception cref="NMathException">
    /// Thrown if there is no data in the input matrix.
    /// </exception>
    public static DoubleSymmetricMatrix CorrelationMatrix(DoubleMatrix A)
    {
      // The worker holds the input, the result and the per-column statistics that both parallel
      // passes share.
      CorrelationWorker worker = new CorrelationWorker();
      worker.Data = A;
      // Only a matrix with no columns is rejected here. The row count is not checked at this
      // point.
      if ( worker.Data.Cols < 1 )
      {
        throw new NMathException("No data in input matrix.");
      }

      // The result has one row and one column per input column. The means and standard deviations
      // hold one entry per column, filled by the first pass.
      worker.Correlations = new DoubleSymmetricMatrix(worker.Data.Cols);
      worker.StandardDeviations = new DoubleVector(worker.Data.Cols);
      worker.Means = new DoubleVector(worker.Data.Cols);

      // First compute the statistics of each column of the matrix
      Parallel.For(0, worker.Data.Cols, new Action<int>(worker.ComputeColumnStats));

      // Keep the two Parallel.For calls in this order. Each call returns only after all of its
      // iterations have finished, so every column's statistics from the first pass exist before
      // any iteration of this pass starts.
      Parallel.For(0, worker.Data.Cols, new Action<int>(worker.FillCorrelations));
      return worker.Correlations;
    }
    #endregion

    #region Correlation

    /// <summary>
    /// Computes the correlation of two double arrays.
    /// </summary>
    /// <param name="data1">a double array</param>
    /// <param name="data2">a double array</param>
    /// <returns>a double</returns>
    /// <exception cref="MismatchedSizeException">
    /// Thrown if the data vectors have different sizes.
    /// </exception>
    public static double Correlation(double[] data1, double[] data2)
    {
      // The size mismatch is checked first, so two arrays of different lengths report the mismatch
      // even when one of them is empty.
      if (data1.Length != data2.Length)
        throw new MismatchedSizeException("Correlation", data1.Length,
          data2.Length);

      if (data1.Length == 0)
        throw new InvalidArgumentException(
          "Data in correlation method has zero length.");

      if (data1.Length == 1)
        throw new InvalidArgumentException(
          "Single data point is insufficient for correlation.");

      // Example: data1 = {1, 2, 3} and data2 = {2, 4, 6} give means 2 and 4. The cross products
      // sum to 4, so prod2 = 4/3. The squared deviations sum to 2 and 8, so var = sqrt(2/3) and
      // var2 = sqrt(8/3), whose product is 4/3. The result is 1.
      double sum = 0.0;
      double sum2 = 0.0;
      for (int i = 0; i < data1.Length; i++)
      {
        sum += data1[i];
        sum2 += data2[i];
      }
      double mean = sum / data1.Length;
      double mean2 = sum2 / data2.Length;

      double prod1 = 0.0;
      for (int i = 0; i < data1.Length; i++)
      {
        prod1 += (data1[i] - mean) * (data2[i] - mean2);
      }
      // Dividing by n rather than n - 1 gives the population covariance. The standard deviations
      // below use the same n, so the factor cancels and the ratio is the usual Pearson
      // coefficient.
      double prod2 = prod1 / data1.Length;

      sum = 0.0;
      sum2 = 0.0;
      for (int i = 0; i < data1.Length; i++)
      {
        sum += (data1[i] - mean) * (data1[i] - mean);
        sum2 += (data2[i] - mean2) * (data2[i] - mean2);
      }
      double var = Math.Sqrt(sum / data1.Length);
      double var2 = Math.Sqrt(sum2 / data2.Length);
      double prod3 = var * var2;
      // double.Epsilon is the smallest positive double, not a tolerance. A nonnegative product is
      // below it only when it is exactly zero, including when it underflows to zero. So this
      // rejects only an exactly zero spread and behaves like the == 0 tests in NaNCorrelation.
      if (Math.Abs(prod3) < double.Epsilon)
        throw new InvalidArgumentException(
          "One of the standard deviations is zero.");

      return prod2 / prod3;
    }

    /// <summary>
    /// Computes the correlation of two integer vectors.
    /// </summary>
    /// <param name="data1">an int vector</param>
    /// <param name="data2">an int vector</param>
    /// <returns>a double</returns>
    /// <exception cref="MismatchedSizeException">
    /// Thrown if the data vectors have different sizes.
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// Thrown if data lengths are zero, or only one,
    /// or if one of the standard deviations are zero.
    /// </exception>
    public static double Correlation(int[] data1, int[] data2)
    {
      if (data1.Length != data2.Length)
        throw new MismatchedSizeException("Correlation", data1.Length,
          data2.Length);

      if (data1.Length == 0)
        throw new InvalidArgumentException(
          "Data in correlation method has zero length.");

      if (data1.Length == 1)
        throw new InvalidArgumentException(
          "Single data point is insufficient for correlation.");

      // The int values are summed into doubles, and every subtraction of a mean is done in double,
      // so large int inputs do not overflow the sums.
      double sum = 0.0;
      double sum2 = 0.0;
      for (int i = 0; i < data1.Length; i++)
      {
        sum += data1[i];
        sum2 += data2[i];
      }
      double mean = sum / data1.Length;
      double mean2 = sum2 / data2.Length;

      double prod1 = 0.0;
      for (int i = 0; i < data1.Length; i++)
      {
        prod1 += (data1[i] - mean) * (data2[i] - mean2);
      }
      double prod2 = prod1 / data1.Length;

      sum = 0.0;
      sum2 = 0.0;
      for (int i = 0; i < data1.Length; i++)
      {
        sum += (data1[i] - mean) * (data1[i] - mean);
        sum2 += (data2[i] - mean2) * (data2[i] - mean2);
      }
      double var = Math.Sqrt(sum / data1.Length);
      double var2 = Math.Sqrt(sum2 / data2.Length);
      double prod3 = var * var2;
      if (Math.Abs(prod3) < double.Epsilon)
        throw new InvalidArgumentException(
          "One of the standard deviations is zero.");

      return prod2 / prod3;
    }

    /// <summary>
    /// Computes the correlation between two IDFColumns of possibly different
    /// types.
    /// </summary>
    /// <param name="data1">an IDFColumn</param>
    /// <param name="data2">an IDFColumn</param>
    /// <returns>a double</returns>
    /// <exception cref="MismatchedSizeException">
    /// Thrown if the data vectors have different sizes.
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// Thrown if data lengths are zero, or only one,
    /// or if one of the standard deviations are zero.
    /// </exception>
    public static double Correlation(IDFColumn data1, IDFColumn data2)
    {
      if (data1.Count != data2.Count)
        throw new MismatchedSizeException("Correlation", data1.Count,
          data2.Count);

      if (data1.Count == 0)
        throw new InvalidArgumentException(
          "Data in correlation method has zero length.");

      if (data1.Count == 1)
        throw new InvalidArgumentException(
          "Single data point is insufficient for correlation.");

      // Every row is used, including rows the columns would report as missing. NaNCorrelation is
      // the overload that skips them.
      int length = data1.Count;
      double sum = 0.0;
      double sum2 = 0.0;
      double mean;
      double diffPrd;
      double var;
      double mean2;
      double var2;
      double diff;
      // Dispatch on the concrete column types. Numeric and int columns are read through their
      // typed indexers, and any other column goes through ConvertToDouble for each element. Every
      // branch must leave diffPrd as the unscaled sum of cross products, and sum and sum2 as sums
      // of squared deviations. Scaling by length happens once, after the branches.
      if (data1 is DFNumericColumn)
      {
        DFNumericColumn d1 = (DFNumericColumn)data1;
        if (data2 is DFNumericColumn)
        {
          DFNumericColumn d2 = (DFNumericColumn)data2;
          for (int i = 0; i < length; i++)
          {
            sum += d1[i];
            sum2 += d2[i];
          }
          mean = sum / length;
          mean2 = sum2 / length;
          diffPrd = 0.0;
          for (int i = 0; i < length; i++)
          {
            diffPrd += ((d1[i] - mean) *
              (d2[i] - mean2));
          }
          sum = 0.0;
          sum2 = 0.0;
          for (int i = 0; i < length; i++)
          {
            sum += ((d1[i] - mean) *
              (d1[i] - mean));
            sum2 += ((d2[i] - mean2) *
              (d2[i] - mean2));
          }
        }
        else if (data2 is DFIntColumn)
        {
          DFIntColumn d2 = (DFIntColumn)data2;
          for (int i = 0; i < length; i++)
          {
            sum += d1[i];
            sum2 += d2[i];
          }
          mean = sum / length;
          mean2 = sum2 / length;
          diffPrd = 0.0;
          for (int i = 0; i < length; i++)
          {
            diffPrd += ((d1[i] - mean) *
              (d2[i] - mean2));
          }
          sum = 0.0;
          sum2 = 0.0;
          for (int i = 0; i < length; i++)
          {
            sum += ((d1[i] - mean) *
              (d1[i] - mean));
            sum2 += ((d2[i] - mean2) *
              (d2[i] - mean2));
          }
        }
        else
        {
          // A FormatException from converting any value of the other column is rethrown as
          // ColumnConversionException naming this method, so callers see one exception type for
          // unconvertible data.
          try
          {
            for (int i = 0; i < length; i++)
            {
              sum += d1[i];
              sum2 += ConvertToDouble(data2[i]);
            }
            mean = sum / length;
            mean2 = sum2 / length;
            diffPrd = 0.0;
            for (int i = 0; i < length; i++)
            {
              diffPrd += ((d1[i] - mean) *
                (ConvertToDouble(data2[i]) - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int i = 0; i < length; i++)
            {
              sum += ((d1[i] - mean) *
                (d1[i] - mean));
              sum2 += ((ConvertToDouble(data2[i]) - mean2) *
                (ConvertToDouble(data2[i]) - mean2));
            }
          }
          catch (FormatException e)
          {
            throw new ColumnConversionException("Correlation",
              statsFunctionsType, e);
          }
        }
      }
      else if (data1 is DFIntColumn)
      {
        DFIntColumn d1 = (DFIntColumn)data1;
        if (data2 is DFNumericColumn)
        {
          DFNumericColumn d2 = (DFNumericColumn)data2;
          for (int i = 0; i < length; i++)
          {
            sum += d1[i];
            sum2 += d2[i];
          }
          mean = sum / length;
          mean2 = sum2 / length;
          diffPrd = 0.0;
          for (int i = 0; i < length; i++)
          {
            diffPrd += ((d1[i] - mean) *
              (d2[i] - mean2));
          }
          sum = 0.0;
          sum2 = 0.0;
          for (int i = 0; i < length; i++)
          {
            sum += ((d1[i] - mean) *
              (d1[i] - mean));
            sum2 += ((d2[i] - mean2) *
              (d2[i] - mean2));
          }
        }
        else if (data2 is DFIntColumn)
        {
          DFIntColumn d2 = (DFIntColumn)data2;
          for (int i = 0; i < length; i++)
          {
            sum += d1[i];
            sum2 += d2[i];
          }
          mean = sum / length;
          mean2 = sum2 / length;
          diffPrd = 0.0;
          for (int i = 0; i < length; i++)
          {
            diffPrd += ((d1[i] - mean) *
              (d2[i] - mean2));
          }
          sum = 0.0;
          sum2 = 0.0;
          for (int i = 0; i < length; i++)
          {
            sum += ((d1[i] - mean) *
              (d1[i] - mean));
            sum2 += ((d2[i] - mean2) *
              (d2[i] - mean2));
          }
        }
        else
        {
          try
          {
            for (int i = 0; i < length; i++)
            {
              sum += d1[i];
              sum2 += ConvertToDouble(data2[i]);
            }
            mean = sum / length;
            mean2 = sum2 / length;
            diffPrd = 0.0;
            for (int i = 0; i < length; i++)
            {
              diffPrd += ((d1[i] - mean) *
                (ConvertToDouble(data2[i]) - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int i = 0; i < length; i++)
            {
              sum += ((d1[i] - mean) *
                (d1[i] - mean));
              sum2 += ((ConvertToDouble(data2[i]) - mean2) *
                (ConvertToDouble(data2[i]) - mean2));
            }
          }
          catch (FormatException e)
          {
            throw new ColumnConversionException("Correlation",
              statsFunctionsType, e);
          }
        }
      }
      else
      {
        // The try wraps all three data2 cases because data1 itself needs conversion in each of
        // them.
        try
        {
          if (data2 is DFNumericColumn)
          {
            DFNumericColumn d2 = (DFNumericColumn)data2;
            for (int i = 0; i < length; i++)
            {
              sum += ConvertToDouble(data1[i]);
              sum2 += d2[i];
            }
            mean = sum / length;
            mean2 = sum2 / length;
            diffPrd = 0.0;
            for (int i = 0; i < length; i++)
            {
              diffPrd += ((ConvertToDouble(data1[i]) - mean) *
                (d2[i] - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int i = 0; i < length; i++)
            {
              sum += ((ConvertToDouble(data1[i]) - mean) *
                (ConvertToDouble(data1[i]) - mean));
              sum2 += ((d2[i] - mean2) *
                (d2[i] - mean2));
            }
          }
          else if (data2 is DFIntColumn)
          {
            DFIntColumn d2 = (DFIntColumn)data2;
            for (int i = 0; i < length; i++)
            {
              sum += ConvertToDouble(data1[i]);
              sum2 += d2[i];
            }
            mean = sum / length;
            mean2 = sum2 / length;
            diffPrd = 0.0;
            for (int i = 0; i < length; i++)
            {
              diffPrd += ((ConvertToDouble(data1[i]) - mean) *
                (d2[i] - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int i = 0; i < length; i++)
            {
              sum += ((ConvertToDouble(data1[i]) - mean) *
                (ConvertToDouble(data1[i]) - mean));
              sum2 += ((d2[i] - mean2) *
                (d2[i] - mean2));
            }
          }
          else
          {
            for (int i = 0; i < length; i++)
            {
              sum += ConvertToDouble(data1[i]);
              sum2 += ConvertToDouble(data2[i]);
            }
            mean = sum / length;
            mean2 = sum2 / length;
            diffPrd = 0.0;
            for (int i = 0; i < length; i++)
            {
              diffPrd += ((ConvertToDouble(data1[i]) - mean) *
                (ConvertToDouble(data2[i]) - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int i = 0; i < length; i++)
            {
              sum += ((ConvertToDouble(data1[i]) - mean) *
                (ConvertToDouble(data1[i]) - mean));
              sum2 += ((ConvertToDouble(data2[i]) - mean2) *
                (ConvertToDouble(data2[i]) - mean2));
            }
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("Correlation",
            statsFunctionsType, e);
        }
      }
      // All nine branches end here with unscaled sums. Dividing by length turns them into the
      // covariance and the two population standard deviations.
      diffPrd /= length;
      var = Math.Sqrt(sum / length);
      var2 = Math.Sqrt(sum2 / length);
      diff = var * var2;
      if (Math.Abs(diff) < double.Epsilon)
        throw new InvalidArgumentException(
          "One of the standard deviations is zero.");
      return diffPrd / diff;
    }

    /// <summary>
    /// Computes the correlation between two columns while skipping nan pairs.
    /// </summary>
    /// <param name="data1">a double vector</param>
    /// <param name="data2">a double vector</param>
    /// <returns>a double</returns>
    /// <exception cref="NMathException">
    /// Thrown if there are zero non-nan pairs or only one non-nan pair.
    /// </exception>
    /// <exception cref="NMathException">
    /// Thrown if one of the standard deviations is zero.
    /// </exception>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double", Justification = "NMath consistently uses the C# type names for the NMath class names. Deviation may lead to confusion")]
    public static double NaNCorrelation(DoubleVector data1, DoubleVector data2)
    {
      // Only the first min(length) positions are compared. Trailing elements of the longer vector
      // are ignored rather than raising MismatchedSizeException as Correlation does.
      int length = data1.Length < data2.Length ? data1.Length : data2.Length;
      List<int> indices = new List<int>();
      double sum;
      double sum2;
      double mean;
      double mean2;
      double diffPrd;
      double var;
      double var2;
      int ind;
      // A position is kept only when both values there are non-NaN. The indices list holds the
      // kept positions in ascending order, and every later pass reads only those positions.
      for (ind = 0; ind < length; ind++)
        if (!Double.IsNaN(data1[ind]))
          if (!Double.IsNaN(data2[ind]))
            indices.Add(ind);

      // The checks count kept pairs, not input length. For example, {NaN, 1} with {2, NaN} has no
      // usable pair and throws here even though both inputs hold two values.
      if (indices.Count == 0)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has zero non-NaN pairs.");

      if (indices.Count == 1)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has one non-NaN pair.");

      // Example: data1 = {1, NaN, 3, 4} and data2 = {2, 5, NaN, 8} keep positions 0 and 3. The
      // pairs (1, 2) and (4, 8) give means 2.5 and 5, diffPrd = 9 / 2 = 4.5, and standard
      // deviations 1.5 and 3. The result is 4.5 / 4.5 = 1.
      sum = 0.0;
      sum2 = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        sum += data1[indices[ind]];
        // The post-increment sits in the second index, so both reads use the same position. Moving
        // it into the first read would pair data1[k] with data2[k + 1].
        sum2 += data2[indices[ind++]];
      }

      mean = sum / indices.Count;
      mean2 = sum2 / indices.Count;

      diffPrd = 0.0;
      for (ind = 0; ind < indices.Count; ind++)
      {
        diffPrd += ((data1[indices[ind]] - mean) *
          (data2[indices[ind]] - mean2));
      }

      diffPrd /= indices.Count;

      sum = 0.0;
      sum2 = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        sum += ((data1[indices[ind]] - mean) *
          (data1[indices[ind]] - mean));
        sum2 += ((data2[indices[ind]] - mean2) *
          (data2[indices[ind]] - mean2));
        ind++;
      }

      var = Math.Sqrt(sum / indices.Count);
      var2 = Math.Sqrt(sum2 / indices.Count);

      // This is an exact-zero test. A nonzero but tiny spread passes and is divided by.
      if (var * var2 == 0.0)
        throw new InvalidArgumentException(
          "One of the standard deviations is zero.");

      return diffPrd / (var * var2);
    }

    /// <summary>
    /// Computes the correlation between two double arrays while skipping nan pairs.
    /// </summary>
    /// <param name="data1">a double array</param>
    /// <param name="data2">a double array</param>
    /// <returns>a double</returns>
    /// <exception cref="NMathException">
    /// Thrown if there are zero non-nan pairs or only one non-nan pair.
    /// </exception>
    /// <exception cref="NMathException">
    /// Thrown if one of the standard deviations is zero.
    /// </exception>
    public static double NaNCorrelation(double[] data1, double[] data2)
    {
      int length = data1.Length < data2.Length ? data1.Length : data2.Length;
      // Positions are stored as doubles and cast back with (int). A double holds every int
      // exactly, so each cast returns the original index.
      List<double> indices = new List<double>();
      double sum;
      double sum2;
      double mean;
      double mean2;
      double diffPrd;
      double var;
      double var2;
      int ind;
      for (ind = 0; ind < length; ind++)
        if (!Double.IsNaN(data1[ind]) && !Double.IsNaN(data2[ind]))
          indices.Add(ind);

      if (indices.Count == 0)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has zero non-NaN pairs.");

      if (indices.Count == 1)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has one non-NaN pair.");

      sum = 0.0;
      sum2 = 0.0;
      for (ind = 0; ind < indices.Count; ind++)
      {
        sum += data1[(int)indices[ind]];
        sum2 += data2[(int)indices[ind]];
      }

      mean = sum / indices.Count;
      mean2 = sum2 / indices.Count;

      diffPrd = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        diffPrd += ((data1[(int)indices[ind]] - mean) *
          (data2[(int)indices[ind]] - mean2));
        ind++;
      }

      diffPrd /= indices.Count;

      sum = 0.0;
      sum2 = 0.0;
      for (ind = 0; ind < indices.Count; ind++)
      {
        sum += ((data1[(int)indices[ind]] - mean) *
          (data1[(int)indices[ind]] - mean));
        sum2 += ((data2[(int)indices[ind]] - mean2) *
          (data2[(int)indices[ind]] - mean2));
      }

      var = Math.Sqrt(sum / indices.Count);
      var2 = Math.Sqrt(sum2 / indices.Count);

      if (var * var2 == 0)
        throw new InvalidArgumentException(
          "One of the standard deviations is zero.");

      return diffPrd / (var * var2);
    }

    /// <summary>
    /// Computes the correlation between a double array and an int array 
    /// while skipping nan pairs.
    /// </summary>
    /// <param name="data1">a double array</param>
    /// <param name="data2">an int array</param>
    /// <returns>a double</returns>
    /// <exception cref="NMathException">
    /// Thrown if there are zero non-nan pairs or only one non-nan pair.
    /// </exception>
    /// <exception cref="NMathException">
    /// Thrown if one of the standard deviations is zero.
    /// </exception>
    public static double NaNCorrelation(double[] data1, int[] data2)
    {
      int length = data1.Length < data2.Length ? data1.Length : data2.Length;
      // The ArrayList holds the positions as boxed ints. The (int) casts below unbox them, so only
      // int values may be added here, or the unboxing throws InvalidCastException.
      ArrayList indices = new ArrayList();
      double sum;
      double sum2;
      double mean;
      double mean2;
      double diffPrd;
      double var;
      double var2;
      int ind;
      // Only data1 is tested for NaN. An int cannot be NaN, so every data2 value is usable and the
      // pair depends on data1 alone.
      for (ind = 0; ind < length; ind++)
        if (!Double.IsNaN(data1[ind]))
          indices.Add(ind);

      if (indices.Count == 0)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has zero non-NaN pairs.");

      if (indices.Count == 1)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has one non-NaN pair.");

      sum = 0.0;
      sum2 = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        sum += data1[(int)indices[ind]];
        sum2 += data2[(int)indices[ind]];
        ind++;
      }

      mean = sum / indices.Count;
      mean2 = sum2 / indices.Count;

      diffPrd = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        diffPrd += ((data1[(int)indices[ind]] - mean) *
          (data2[(int)indices[ind]] - mean2));
        ind++;
      }

      diffPrd /= indices.Count;

      sum = 0.0;
      sum2 = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        sum += ((data1[(int)indices[ind]] - mean) *
          (data1[(int)indices[ind]] - mean));
        sum2 += ((data2[(int)indices[ind]] - mean2) *
          (data2[(int)indices[ind]] - mean2));
        ind++;
      }

      var = Math.Sqrt(sum / indices.Count);
      var2 = Math.Sqrt(sum2 / indices.Count);

      if (var * var2 == 0)
        throw new InvalidArgumentException(
          "One of the standard deviations is zero.");

      return diffPrd / (var * var2);
    }

    /// <summary>
    /// Computes the correlation between an int array and a double array while skipping nan pairs.
    /// </summary>
    /// <param name="data1">an int array</param>
    /// <param name="data2">a double array</param>
    /// <returns>a double</returns>
    /// <exception cref="NMathException">
    /// Thrown if there are zero non-nan pairs or only one non-nan pair.
    /// </exception>
    /// <exception cref="NMathException">
    /// Thrown if one of the standard deviations is zero.
    /// </exception>
    public static double NaNCorrelation(int[] data1, double[] data2)
    {
      int length = data1.Length < data2.Length ? data1.Length : data2.Length;
      ArrayList indices = new ArrayList();
      double sum;
      double sum2;
      double mean;
      double mean2;
      double diffPrd;
      double var;
      double var2;
      int ind;
      // Only data2 is tested for NaN. An int cannot be NaN, so every data1 value is usable and the
      // pair depends on data2 alone.
      for (ind = 0; ind < length; ind++)
        if (!Double.IsNaN(data2[ind]))
          indices.Add(ind);

      if (indices.Count == 0)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has zero non-NaN pairs.");

      if (indices.Count == 1)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has one non-NaN pair.");

      sum = 0.0;
      sum2 = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        sum += data1[(int)indices[ind]];
        sum2 += data2[(int)indices[ind]];
        ind++;
      }

      mean = sum / indices.Count;
      mean2 = sum2 / indices.Count;

      diffPrd = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        diffPrd += ((data1[(int)indices[ind]] - mean) *
          (data2[(int)indices[ind]] - mean2));
        ind++;
      }

      diffPrd /= indices.Count;

      sum = 0.0;
      sum2 = 0.0;
      ind = 0;
      while (ind < indices.Count)
      {
        sum += ((data1[(int)indices[ind]] - mean) *
          (data1[(int)indices[ind]] - mean));
        sum2 += ((data2[(int)indices[ind]] - mean2) *
          (data2[(int)indices[ind]] - mean2));
        ind++;
      }

      var = Math.Sqrt(sum / indices.Count);
      var2 = Math.Sqrt(sum2 / indices.Count);

      if (var * var2 == 0)
        throw new InvalidArgumentException(
          "One of the standard deviations is zero.");

      return diffPrd / (var * var2);
    }

    /// <summary>
    /// Computes the correlation between two IDFColumns of possibly different types.
    /// </summary>
    /// <param name="data1">an IDFColumn</param>
    /// <param name="data2">an IDFColumn</param>
    /// <returns>a double</returns>
    /// <exception cref="InvalidArgumentException">
    /// Thrown if there are zero pairs without missing values or only one
    /// pair without missing values.
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// Thrown if one of the standard deviations is zero.
    /// </exception>
    public static double NaNCorrelation(IDFColumn data1, IDFColumn data2)
    {
      double sum = 0.0;
      double sum2 = 0.0;
      double mean;
      double mean2;
      // diffPrd starts at zero here instead of inside each branch. Exactly one branch runs, so it
      // is accumulated only once.
      double diffPrd = 0.0;
      double var;
      double var2;
      // As in the vector overloads, only the shorter column's length is compared, and there is no
      // size-mismatch exception.
      int length = data1.Count < data2.Count ? data1.Count : data2.Count;
      ArrayList indices = new ArrayList();
      // Whether a row is missing is decided by each column's IsMissing rather than by a NaN test.
      // A pair is kept only when neither column reports its row as missing.
      for (int ind = 0; ind < length; ind++)
      {
        if (!data1.IsMissing(ind))
          if (!data2.IsMissing(ind))
            indices.Add(ind);
      }
      int count = indices.Count;
      if (count == 0)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has zero pairs without missing values.");

      if (count == 1)
        throw new InvalidArgumentException(
          "Data in NaNCorrelation has one non-NaN pair.");

      if (data1 is DFNumericColumn)
      {
        DFNumericColumn d1 = (DFNumericColumn)data1;
        if (data2 is DFNumericColumn)
        {
          DFNumericColumn d2 = (DFNumericColumn)data2;
          for (int j = 0; j < count; j++)
          {
            sum += d1[(int)indices[j]];
            sum2 += d2[(int)indices[j]];
          }
          mean = sum / count;
          mean2 = sum2 / count;
          for (int j = 0; j < count; j++)
          {
            diffPrd += ((d1[(int)indices[j]] - mean) *
              (d2[(int)indices[j]] - mean2));
          }
          sum = 0.0;
          sum2 = 0.0;
          for (int j = 0; j < count; j++)
          {
            sum += ((d1[(int)indices[j]] - mean) *
              (d1[(int)indices[j]] - mean));
            sum2 += ((d2[(int)indices[j]] - mean2) *
              (d2[(int)indices[j]] - mean2));
          }
        }
        else if (data2 is DFIntColumn)
        {
          DFIntColumn d2 = (DFIntColumn)data2;
          for (int j = 0; j < count; j++)
          {
            sum += d1[(int)indices[j]];
            sum2 += d2[(int)indices[j]];
          }
          mean = sum / count;
          mean2 = sum2 / count;
          for (int j = 0; j < count; j++)
          {
            diffPrd += ((d1[(int)indices[j]] - mean) *
              (d2[(int)indices[j]] - mean2));
          }
          sum = 0.0;
          sum2 = 0.0;
          for (int j = 0; j < count; j++)
          {
            sum += ((d1[(int)indices[j]] - mean) *
              (d1[(int)indices[j]] - mean));
            sum2 += ((d2[(int)indices[j]] - mean2) *
              (d2[(int)indices[j]] - mean2));
          }
        }
        else
        {
          try
          {
            for (int j = 0; j < count; j++)
            {
              sum += d1[(int)indices[j]];
              sum2 += ConvertToDouble(data2[(int)indices[j]]);
            }
            mean = sum / count;
            mean2 = sum2 / count;
            for (int j = 0; j < count; j++)
            {
              diffPrd += ((d1[(int)indices[j]] - mean) *
                (ConvertToDouble(data2[(int)indices[j]]) - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int j = 0; j < count; j++)
            {
              sum += ((d1[(int)indices[j]] - mean) *
                (d1[(int)indices[j]] - mean));
              sum2 += ((ConvertToDouble(data2[(int)indices[j]]) - mean2) *
                (ConvertToDouble(data2[(int)indices[j]]) - mean2));
            }
          }
          catch (FormatException e)
          {
            throw new ColumnConversionException("NaNCorrelation",
              statsFunctionsType, e);
          }
        }
      }
      else if (data1 is DFIntColumn)
      {
        DFIntColumn d1 = (DFIntColumn)data1;
        if (data2 is DFNumericColumn)
        {
          DFNumericColumn d2 = (DFNumericColumn)data2;
          for (int j = 0; j < count; j++)
          {
            sum += d1[(int)indices[j]];
            sum2 += d2[(int)indices[j]];
          }
          mean = sum / count;
          mean2 = sum2 / count;
          for (int j = 0; j < count; j++)
          {
            diffPrd += ((d1[(int)indices[j]] - mean) *
              (d2[(int)indices[j]] - mean2));
          }
          sum = 0.0;
          sum2 = 0.0;
          for (int j = 0; j < count; j++)
          {
            sum += ((d1[(int)indices[j]] - mean) *
              (d1[(int)indices[j]] - mean));
            sum2 += ((d2[(int)indices[j]] - mean2) *
              (d2[(int)indices[j]] - mean2));
          }
        }
        else if (data2 is DFIntColumn)
        {
          DFIntColumn d2 = (DFIntColumn)data2;
          for (int j = 0; j < count; j++)
          {
            sum += d1[(int)indices[j]];
            sum2 += d2[(int)indices[j]];
          }
          mean = sum / count;
          mean2 = sum2 / count;
          for (int j = 0; j < count; j++)
          {
            diffPrd += ((d1[(int)indices[j]] - mean) *
              (d2[(int)indices[j]] - mean2));
          }
          sum = 0.0;
          sum2 = 0.0;
          for (int j = 0; j < count; j++)
          {
            sum += ((d1[(int)indices[j]] - mean) *
              (d1[(int)indices[j]] - mean));
            sum2 += ((d2[(int)indices[j]] - mean2) *
              (d2[(int)indices[j]] - mean2));
          }
        }
        else
        {
          try
          {
            for (int j = 0; j < count; j++)
            {
              sum += d1[(int)indices[j]];
              sum2 += ConvertToDouble(data2[(int)indices[j]]);
            }
            mean = sum / count;
            mean2 = sum2 / count;
            for (int j = 0; j < count; j++)
            {
              diffPrd += ((d1[(int)indices[j]] - mean) *
                (ConvertToDouble(data2[(int)indices[j]]) - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int j = 0; j < count; j++)
            {
              sum += ((d1[(int)indices[j]] - mean) *
                (d1[(int)indices[j]] - mean));
              sum2 += ((ConvertToDouble(data2[(int)indices[j]]) - mean2) *
                (ConvertToDouble(data2[(int)indices[j]]) - mean2));
            }
          }
          catch (FormatException e)
          {
            throw new ColumnConversionException("NaNCorrelation",
              statsFunctionsType, e);
          }
        }
      }
      else
      {
        // The try covers all three data2 cases because data1 needs conversion in each of them. A
        // FormatException from either column becomes ColumnConversionException.
        try
        {
          if (data2 is DFNumericColumn)
          {
            DFNumericColumn d2 = (DFNumericColumn)data2;
            for (int j = 0; j < count; j++)
            {
              sum += ConvertToDouble(data1[(int)indices[j]]);
              sum2 += d2[(int)indices[j]];
            }
            mean = sum / count;
            mean2 = sum2 / count;
            for (int j = 0; j < count; j++)
            {
              diffPrd += ((ConvertToDouble(data1[(int)indices[j]]) - mean) *
                (d2[(int)indices[j]] - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int j = 0; j < count; j++)
            {
              sum += ((ConvertToDouble(data1[(int)indices[j]]) - mean) *
                (ConvertToDouble(data1[(int)indices[j]]) - mean));
              sum2 += ((d2[(int)indices[j]] - mean2) *
                (d2[(int)indices[j]] - mean2));
            }
          }
          else if (data2 is DFIntColumn)
          {
            DFIntColumn d2 = (DFIntColumn)data2;
            for (int j = 0; j < count; j++)
            {
              sum += ConvertToDouble(data1[(int)indices[j]]);
              sum2 += d2[(int)indices[j]];
            }
            mean = sum / count;
            mean2 = sum2 / count;
            for (int j = 0; j < count; j++)
            {
              diffPrd += ((ConvertToDouble(data1[(int)indices[j]]) - mean) *
                (d2[(int)indices[j]] - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int j = 0; j < count; j++)
            {
              sum += ((ConvertToDouble(data1[(int)indices[j]]) - mean) *
                (ConvertToDouble(data1[(int)indices[j]]) - mean));
              sum2 += ((d2[(int)indices[j]] - mean2) *
                (d2[(int)indices[j]] - mean2));
            }
          }
          else
          {
            for (int j = 0; j < count; j++)
            {
              sum += ConvertToDouble(data1[(int)indices[j]]);
              sum2 += ConvertToDouble(data2[(int)indices[j]]);
            }
            mean = sum / count;
            mean2 = sum2 / count;
            for (int j = 0; j < count; j++)
            {
              diffPrd += ((ConvertToDouble(data1[(int)indices[j]]) - mean) *
                (ConvertToDouble(data2[(int)indices[j]]) - mean2));
            }
            sum = 0.0;
            sum2 = 0.0;
            for (int j = 0; j < count; j++)
            {
              sum += ((ConvertToDouble(data1[(int)indices[j]]) - mean) *
                (ConvertToDouble(data1[(int)indices[j]]) - mean));
              sum2 += ((ConvertToDouble(data2[(int)indices[j]]) - mean2) *
                (ConvertToDouble(data2[(int)indices[j]]) - mean2));
            }
          }
        }
        catch (FormatException e)
        {
          throw new ColumnConversionException("NaNCorrelation",
            statsFunctionsType, e);
        }
      }
      // This is the same shared tail as in Correlation, but it divides by the number of kept pairs
      // rather than by the column length.
      diffPrd /= count;
      var = Math.Sqrt(sum / count);
      var2 = Math.Sqrt(sum2 / count);
      // This is an exact-zero test on the product of the two standard deviations. One constant
      // column among the kept rows is enough to throw.
      if (var * var2 == 0)
        throw new InvalidArgumentException(
        "One of the standard deviations is zero.");
      return diffPrd / (var * var2);
    }

    #endregion

    #region Count

    /// <summary>
    /// Computes the number of elements in the input data.
    /// </summary>
    /// <param name="data">a DoubleVector</param>
    /// <returns>an int</returns>
    public static int Count(DoubleVector data)
    {
      return data.Length;
    }

    /// <summary>
    /// Computes the number of elements in the input data.
    /// </summary>
    /// <param name="data">a double array</param>
    /// <returns>an int</returns>
    public static int Count(double[] data)
    {
      return data.Length;
    }

    /// <summary>
    /// Computes the number of elements in the input data.
    /// </summary>
    /// <param name="data">an int array</param>
    /// <returns>an int</returns>
    public static int Count(int[] data)
    {
      return data.Length;
    }

    /// <summary>
    /// Computes the number of elements in the input IDFColumn.
    /// </summary>
    /// <param name="data">an IDFColumn</param>
    /// <returns>an int</returns>
    public static int Count(IDFColumn data)
    {
      return data.Count;
    }

    /// <summary>
    /// Computes the number of non-missing elements in the input DoubleVector.
    /// </summary>
    /// <param name="data">a DoubleVector</param>
    /// <returns>an int</returns>
    public static int NaNCount(DoubleVector data)
    {
      // NaN marks a missing value in a DoubleVector. An empty vector, or one that is all NaN,
      // gives 0.
      int count = 0;
      int ind = 0;
      while (ind < data.Length)
      {
        if (!Double.IsNaN(data[ind]))
          count++;
        ind++;
      }
      return count;
    }

    /// <summary>
    /// Computes the number of non-missing elements in the input double array.
    /// </summary>
    /// <param name="data">a double array</param>
    /// <returns>an int</returns>
    public static int NaNCount(double[] data)
    {
      int count = 0;

      // NaN marks a missing value in a double array. An empty array gives 0.
      for (int i = 0; i < data.Length; i++)
        if (!Double.IsNaN(data[i]))
          count++;

      return count;
    }

    /// <summary>
    /// Computes the number of non-missing elements in the input IDFColumn.
    /// </summary>
    /// <param name="data">an IDFColumn</param>
    /// <returns>an int</returns>
    public static int NaNCount(IDFColumn data)
    {
      // Missing values are whatever the column's IsMissing reports, so the result depends on the
      // column type. An empty column gives 0.
      int count = 0;
      int ind = 0;
      while (ind < data.Count)
      {
        if (!data.IsMissing(ind))
          count++;
        ind++;
      }
      return count;
    }
    #endregion

    #region Counts
    /// <summary>
    /// Returns a dictionary of counts of the unique values.
    /// </summary>
    /// <param name="data">a DoubleVector</param>
    /// <returns>a dictionary</returns>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double", Justification = "NMath consistently uses the C# type names for the NMath class names. Deviation may lead to confusion")]
    public static IDictionary Counts(DoubleVector data)
    {
      // Keys are the boxed double values and values are boxed int counts. Only ints are ever
      // stored, so the (int) unboxing below holds. NaN elements are not skipped. The Hashtable's
      // enumeration order does not follow input order. Empty input returns an empty table.
      // Example: {2.0, 3.0, 2.0} gives 2.0 -> 2 and 3.0 -> 1.
      IDictionary counts = new Hashtable();
      for (int i = 0; i < data.Length; i++)
      {
        int currentCount = 1;

        // If already in the table, make it the new count
        if (counts.Contains(data[i]))
        {
          // The count is read, incremented and written back. The stored value is a boxed copy, so
          // incrementing the local alone would not update the table.
          currentCount = (int)counts[data[i]];
          currentCount++;
          counts[data[i]] = currentCount;
        }
        // Otherwise, add it to the table
        else
        {
          // Add is used only after Contains returned false, so it never meets a duplicate key.
          counts.Add(data[i], currentCount);
        }
      }
      return counts;
    }

    /// <summary>
    /// Returns a dictionary of counts of the unique values.
    /// </summary>
    /// <param name="data">a double array</param>
    /// <returns>a dictionary</returns>
    public static IDictionary Counts(double[] data)
    {
      // This is the same tally as the DoubleVector overload. Keys are boxed doubles, counts are
      // boxed ints, and empty input returns an empty table.
      IDictionary counts = new Hashtable();
      for (int i = 0; i < data.Length; i++)
      {
        int currentCount = 1;

        // If already in the table, make it the new count
        if (counts.Contains(data[i]))
        {
          // Read, increment and write back, as in the DoubleVector overload, because the table
          // holds boxed copies.
          currentCount = (int)counts[data[i]];
          currentCount++;
          counts[data[i]] = currentCount;
        }
        // Otherwise, add it to the table
        else
        {
          counts.Add(data[i], currentCount);
        }
      }
      return counts;
    }
    #endregion
  }
}
