/*
 * Computes descriptive statistics as part of the StatsFunctions class. The statistics are plain
 * and missing-value-skipping sums, sums of squared errors, trimmed means, variances and von
 * Neumann ratios, plus k-means starting centers and Van der Waerden normal scores. Column
 * overloads choose a path by runtime type: DFNumericColumn and DFIntColumn are indexed directly,
 * and any other IDFColumn has each entry converted with ConvertToDouble, with a FormatException
 * rethrown as ColumnConversionException. Most mean-based results take two passes, first the sum
 * and count and then the squared deviations from that mean. InitialCenters works with
 * FindClosestPair, ComputeDistancesToCenter and PairIndex, which share a packed cache of squared
 * center-to-center distances and per-center change flags.
 */
using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Static functions for statistics.  These functions are members of the 
  /// namespace <see cref="CenterSpace.NMath.Stats"/>.
  /// </summary>
  public partial class StatsFunctions : NMathFunctions
  {
    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the sum of the non-missing elements in a column.
    /// </summary>
    /// <param name="data">The column.</param>
    /// <returns>
    /// The sum of the non-missing elements.
    /// </returns>
    /// </overloads>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNSum"]/*'/>
    public static double NaNSum( IDFColumn data )
    {
      // Starts at zero, so an empty column or one whose entries are all missing returns 0.
      double sum = 0;

      // Typed columns are indexed directly to get numeric values; only the fallback branch pays
      // for per-entry conversion.
      if ( data is DFNumericColumn )
      {
        DFNumericColumn col = (DFNumericColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          // Missing entries are skipped by position through IsMissing rather than by testing the
          // value, so the column decides what counts as missing.
          if ( !col.IsMissing( i ) ) sum += col[i];
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn col = (DFIntColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) ) sum += col[i];
        }
      }
      else
      {
        // Fallback for any other column type: each non-missing entry is turned into a double, and
        // any entry that cannot be converted stops the whole sum.
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              sum += ConvertToDouble( data[i] );
            }
          }
        }
        catch ( FormatException ex )
        {
          // Wraps the conversion failure so the caller learns which function failed, with the
          // original exception kept as the inner cause.
          throw new ColumnConversionException( "NaNSum", statsFunctionsType, ex );
        }
      }

      return sum;
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the sum of squared errors.
    /// </summary>
    /// <remarks>
    /// This function calculates the sum squared errors of the elements from the mean.
    /// That is, let <m>x_0, ..., x_{n-1}</m> in <paramref name="data"/> [<paramref name="data"/>[0], ..., <paramref name="data"/>[n-1]]
    /// and let <m>\mu</m> be the mean of <paramref name="data"/>,
    /// then SumOfSquaredErrors(<paramref name="data"/>) returns <m>\sum_{i=0}^{i=n-1} (x_i - \mu)^2</m>.
    /// </remarks>
    /// <returns>
    /// The sum of squared errors.
    /// </returns>
    /// </overloads>
    /// <seealso cref="StatsFunctions.NaNSumOfSquaredErrors(IDFColumn)"/>
    /// <seealso cref="StatsFunctions.Mean(NumericColumn)"/>
    public static double SumOfSquaredErrors( DoubleVector data )
    {
      // Passes straight through to NMathFunctions.SumOfSquares, so the result for a DoubleVector
      // is exactly what that method returns.
      return NMathFunctions.SumOfSquares( data );
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="SumOfSquaredErrors0"]/*'/>
    public static double SumOfSquaredErrors( double[] data )
    {
      // First pass: the plain total, which gives the mean. For [1, 2, 3] the mean is 2 and the
      // second pass gives 1 + 0 + 1 = 2.
      double sum = 0;

      for ( int i = 0; i < data.Length; i++ )
      {
        sum += data[i];
      }
      // With an empty array this is 0.0 / 0, which is NaN, but the second loop then adds nothing,
      // so the method returns 0. A NaN element is not skipped and makes the result NaN.
      double mean = sum / data.Length;

      // The accumulator is reused for the squared deviations, so it must be reset after the mean
      // is taken.
      sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += Math.Pow( data[i] - mean, 2.0 );
      }

      return sum;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="SumOfSquaredErrors1"]/*'/>
    public static double SumOfSquaredErrors( int[] data )
    {
      // Integers are added into a double, so the total and the mean are floating-point and no
      // integer division takes place.
      double sum = 0;

      for ( int i = 0; i < data.Length; i++ )
      {
        sum += data[i];
      }
      double mean = sum / data.Length;

      sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += Math.Pow( data[i] - mean, 2.0 );
      }

      return sum;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="SumOfSquaredErrors4"]/*'/>
    public static double SumOfSquaredErrors( IDFColumn data )
    {
      // Unlike NaNSumOfSquaredErrors, every entry is read here, including any marked missing, and
      // the count used for the mean is the full column Count.
      double sum = 0;

      if ( data is DFNumericColumn )
      {
        DFNumericColumn col = (DFNumericColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          sum += col[i];
        }
        // An empty column gives 0.0 / 0, which is NaN, while the second loop adds nothing, so the
        // result is 0.
        double mean = sum / col.Count;

        sum = 0;
        for ( int i = 0; i < col.Count; i++ )
        {
          sum += Math.Pow( col[i] - mean, 2.0 );
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn col = (DFIntColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          sum += col[i];
        }
        double mean = sum / col.Count;

        sum = 0;
        for ( int i = 0; i < col.Count; i++ )
        {
          sum += Math.Pow( col[i] - mean, 2.0 );
        }
      }
      else
      {
        // Each entry is converted twice, once for the mean and once for its deviation. A
        // FormatException from either pass is caught below.
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            sum += ConvertToDouble( data[i] );
          }
          double mean = sum / data.Count;

          sum = 0;
          for ( int i = 0; i < data.Count; i++ )
          {
            sum += Math.Pow( ConvertToDouble( data[i] ) - mean, 2.0 );
          }
        }
        catch ( FormatException ex )
        {
          // Reports the failure under the name of this function and keeps the conversion error as
          // the inner exception.
          throw new ColumnConversionException( "SumOfSquaredErrors", statsFunctionsType, ex );
        }
      }

      return sum;
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the sum of squared errors of the non-missing elements in a column.
    /// </summary>
    /// <remarks>
    /// This function calculates the sum squared errors of the non-missing elements in
    /// <paramref name="data "/> from the mean.
    /// That is, let <m>x_\alpha</m> in <paramref name="data"/>, for <m>\alpha</m> not in <m>N</m>, and let <m>\mu</m>
    /// be the mean of the non-missing elements in <paramref name="data"/> then
    /// NaNSumOfSquaredErrors(<paramref name="data"/>) returns 
    /// <m>\sum_{\alpha \notin N} (x_\alpha - \mu)^2</m>.
    /// </remarks>
    /// <seealso cref="StatsFunctions.SumOfSquaredErrors(IDFColumn)"/>
    /// <seealso cref="StatsFunctions.Mean(NumericColumn)"/>
    /// <seealso cref="StatsFunctions.NaNMean(IDFColumn)"/>
    /// <seealso cref="StatsFunctions.NaNVariance(IDFColumn)"/>
    /// <seealso cref="StatsSettings.CheckMissingValues"/>
    /// <returns>
    /// The sum of squared errors of the non-missing elements.
    /// </returns>
    /// </overloads>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNSumOfSquaredErrors0"]/*'/>
    public static double NaNSumOfSquaredErrors( DoubleVector data )
    {
      // The mean divides by size, the number of non-NaN elements, not by Length, so NaN entries
      // neither add to the total nor dilute the mean.
      double sum = 0;
      int size = 0;

      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          sum += data[i];
          size++;
        }
      }
      // If every element is NaN, size is 0 and the mean is NaN, but the second loop then adds
      // nothing and the result is 0.
      double mean = sum / size;

      sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        // Skips the same NaN entries as the first pass so the deviations match the elements that
        // made the mean. For [1, NaN, 3] the mean is 2 and the result is 1 + 1 = 2.
        if ( !Double.IsNaN( data[i] ) ) sum += Math.Pow( data[i] - mean, 2.0 );
      }

      return sum;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNSumOfSquaredErrors1"]/*'/>
    public static double NaNSumOfSquaredErrors( double[] data )
    {
      double sum = 0;
      int size = 0;

      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          sum += data[i];
          size++;
        }
      }
      double mean = sum / size;

      sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) ) sum += Math.Pow( data[i] - mean, 2.0 );
      }

      return sum;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNSumOfSquaredErrors2"]/*'/>
    public static double NaNSumOfSquaredErrors( IDFColumn data )
    {
      // size counts only the non-missing entries, and the same IsMissing test filters both passes
      // in every branch below.
      double sum = 0;
      int size = 0;

      if ( data is DFNumericColumn )
      {
        DFNumericColumn col = (DFNumericColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) )
          {
            sum += col[i];
            size++;
          }
        }
        // Mean of the non-missing integers, computed in double because sum is a double.
        double mean = sum / size;

        sum = 0;
        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) ) sum += Math.Pow( col[i] - mean, 2.0 );
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn col = (DFIntColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) )
          {
            sum += col[i];
            size++;
          }
        }
        double mean = sum / size;

        sum = 0;
        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) ) sum += Math.Pow( col[i] - mean, 2.0 );
        }
      }
      else
      {
        // Generic path: IsMissing is checked before any conversion, so missing entries never reach
        // ConvertToDouble.
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              sum += ConvertToDouble( data[i] );
              size++;
            }
          }
          // With no non-missing entries this is 0.0 / 0, which is NaN, and the result stays 0
          // because nothing is added afterwards.
          double mean = sum / size;

          sum = 0;
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
              sum += Math.Pow( ConvertToDouble( data[i] ) - mean, 2.0 );
          }
        }
        catch ( FormatException ex )
        {
          throw new ColumnConversionException( "NaNSumOfSquaredErrors", statsFunctionsType, ex );
        }
      }
      return sum;
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns <paramref name="trim"/>-trimmed mean.
    /// </summary>
    /// <remarks>
    /// This function returns the <paramref name="trim"/>-trimmed mean of 
    /// <paramref name="data "/>.  To compute the trimmed mean the data is sorted in
    /// ascending order and then the fraction of values, <paramref name="trim" />/2, are 
    /// discarded from each end of the sorted values.  The mean of the remaining values
    /// is returned.
    /// <para>
    /// Setting <paramref name="trim"/> = 0 returns the ordinary mean, and setting
    /// <paramref name="trim"/> = 1 returns the median (the 2nd and 3rd quantiles).  Setting
    /// <paramref name="trim"/> = .25 computes the mean of the second and third quantiles.
    /// </para>
    /// <para>
    /// <paramref name="trim"/> must be in the range <m>[0,1]</m>.
    /// </para>
    /// </remarks>
    /// <seealso cref="NMathFunctions.Mean(DoubleVector)"/>
    /// <seealso cref="NMathFunctions.Median(DoubleVector)"/>
    /// <returns>
    /// The <paramref name="trim"/>-trimmed mean of <paramref name="data"/>.
    /// </returns>
    /// </overloads>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="TrimmedMean4"]/*'/>
    public static double TrimmedMean( DoubleVector data, double trim )
    {
      // Number of values to drop from each end. Example: Length 10 and trim 0.25 give floor(1.25)
      // = 1, so the 8 middle sorted values are averaged. Trim 0.1 gives floor(0.5) = 0.
      int n = (int)Math.Floor( trim * data.Length / 2 );

      // Nothing would be trimmed, so the ordinary mean of the unsorted data gives the same answer
      // without a sort.
      if ( n == 0 ) return Mean( data );
      // Trimming would leave no values, for example trim 1 on 10 values gives n = 5, so the median
      // is returned instead.
      if ( 2 * n >= data.Length ) return Median( data );

      // Sort returns the ordered values, and the slice taken from them runs from position n to
      // Length - n - 1 with stride 1, leaving out n values at each end.
      DoubleVector vals = Sort( data );
      return Mean( vals[new Range( n, vals.Length - n - 1, 1 )] );
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="TrimmedMean4a"]/*'/>
    public static double TrimmedMean( double[] data, double trim )
    {
      // Same trim count as the vector overload, with floor applied after multiplying by Length /
      // 2.
      int n = (int)Math.Floor( trim * data.Length / 2 );

      if ( n == 0 ) return Mean( data );
      if ( 2 * n >= data.Length ) return Median( data );

      // Sorting first puts the n smallest values at the front and the n largest at the back, where
      // the loop below skips them.
      double[] vals = Sort( data );

      double mean = 0.0;
      int count = 0;
      // Visits positions n through Length - n - 1, so count ends at Length - 2n, which is at least
      // 1 after the Median check.
      for ( int i = n; i < vals.Length - n; i++ )
      {
        mean += vals[i];
        count++;
      }

      // Dividing by count, the number of kept values, gives the mean of the middle of the sorted
      // data.
      return mean / count;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="TrimmedMean4c"]/*'/>
    public static double TrimmedMean( int[] data, double trim )
    {
      int n = (int)Math.Floor( trim * data.Length / 2 );

      if ( n == 0 ) return Mean( data );
      if ( 2 * n >= data.Length ) return Median( data );

      // Sums the sorted integers into a double, so the average is not truncated.
      int[] vals = Sort( data );

      double mean = 0.0;
      int count = 0;
      for ( int i = n; i < vals.Length - n; i++ )
      {
        mean += vals[i];
        count++;
      }

      return mean / count;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="TrimmedMean4b"]/*'/>
    public static double TrimmedMean( IDFColumn data, double trim )
    {
      // Uses the full Count, so entries marked missing still count toward the trim size and are
      // not filtered out.
      int n = (int)Math.Floor( trim * data.Count / 2 );

      // The early returns delegate to the column overloads of Mean and Median, so small trims need
      // no sort or conversion.
      if ( n == 0 ) return Mean( data );
      if ( 2 * n >= data.Count ) return Median( data );

      double mean = 0;
      if ( data is DFNumericColumn )
      {
        // Sort is expected to return the same column type it is given; the cast relies on that.
        DFNumericColumn col = (DFNumericColumn)Sort( data );

        for ( int i = n; i < col.Count - n; i++ )
        {
          mean += col[i];
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn col = (DFIntColumn)Sort( data );

        for ( int i = n; i < col.Count - n; i++ )
        {
          mean += col[i];
        }
      }
      else
      {
        try
        {
          // The generic path copies every entry into a double array first, so the values can be
          // sorted as numbers rather than in the column's own order.
          double[] vals = new double[data.Count];

          for ( int i = 0; i < vals.Length; i++ )
          {
            vals[i] = ConvertToDouble( data[i] );
          }

          // Sorted after conversion, so values are ordered numerically regardless of how the
          // column stores them.
          vals = Sort( vals );

          for ( int i = n; i < vals.Length - n; i++ )
          {
            mean += vals[i];
          }
        }
        catch ( FormatException ex )
        {
          throw new ColumnConversionException( "TrimmedMean", statsFunctionsType, ex );
        }
      }

      // Count - 2n is exactly the number of positions summed in whichever branch ran, from n up to
      // Count - n - 1.
      return mean / ( data.Count - 2 * n );
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the variance of the elements.
    /// </summary>
    /// </overloads>
    /// <seealso cref="NMathFunctions.Mean(NumericColumn)"/>
    /// <seealso cref="StatsFunctions.NaNVariance(IDFColumn)"/>
    /// <seealso cref="StatsSettings.Bias"/>
    /// <returns>
    /// The variance.
    /// </returns>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="Variance0"]/*'/>
    public static double Variance( double[] data )
    {
      // The single-argument Variance and NaNVariance overloads read StatsSettings.Bias on every
      // call, so changing that setting changes their normalization everywhere.
      return Variance( data, StatsSettings.Bias );
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="Variance0a"]/*'/>
    public static double Variance( int[] data )
    {
      return Variance( data, StatsSettings.Bias );
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="Variance0b"]/*'/>
    public static double Variance( IDFColumn data )
    {
      return Variance( data, StatsSettings.Bias );
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the variance of the non-missing elements..
    /// </summary>
    /// </overloads>
    /// <seealso cref="StatsFunctions.Variance(IDFColumn)"/>
    /// <seealso cref="StatsFunctions.NaNMean(IDFColumn)"/>
    /// <seealso cref="StatsSettings.Bias"/>
    /// <seealso cref="StatsSettings.CheckMissingValues"/>
    /// <returns>
    /// The variance.
    /// </returns>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNVariance0"]/*'/>
    public static double NaNVariance( double[] data )
    {
      return NaNVariance( data, StatsSettings.Bias );
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNVariance0a"]/*'/>
    public static double NaNVariance( IDFColumn data )
    {
      return NaNVariance( data, StatsSettings.Bias );
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the variance.
    /// </summary>
    /// </overloads>
    /// <returns>
    /// The variance of <paramref name="data"/>.
    /// </returns>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="Variance2"]/*'/>
    public static float Variance( FloatVector data, BiasType type )
    {
      // Gets a sum of squares from the native kernel, using the vector's length, data block and
      // stride so that non-contiguous views are read correctly.
      float sumOfSquares = NMathKernel.Kernel.SumOfSquares( data.Length, data.DataBlock, data.Stride );
      float variance;
      // Biased divides by n and any other BiasType divides by n - 1. For a kernel sum of 8 over 4
      // elements that gives 2 or 8/3.
      if ( type == BiasType.Biased )
        variance = sumOfSquares / data.Length;
      else
        variance = sumOfSquares / ( data.Length - 1 );

      return variance;
    }

    /// <include file='InlineDocCode.xml' path='docs/method[@name="Variance3"]/*'/>
    public static double Variance( DoubleVector data, BiasType type )
    {
      double sumOfSquares = NMathKernel.Kernel.SumOfSquares( data.Length, data.DataBlock, data.Stride );
      double variance;
      if ( type == BiasType.Biased )
        variance = sumOfSquares / data.Length;
      else
        variance = sumOfSquares / ( data.Length - 1 );

      return variance;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="Variance4"]/*'/>
    public static double Variance( double[] data, BiasType type )
    {
      // The array overload uses the kernel overload that takes the array directly, and then picks
      // the same n or n - 1 divisor.
      double sumOfSquares = NMathKernel.Kernel.SumOfSquares( data );
      double variance;
      if ( type == BiasType.Biased )
        variance = sumOfSquares / data.Length;
      else
        variance = sumOfSquares / ( data.Length - 1 );

      return variance;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="Variance6"]/*'/>
    public static double Variance( int[] data, BiasType type )
    {
      // Two-pass variance. For [1, 2, 3] the mean is 2 and the squared deviations sum to 2, so
      // Biased gives 2/3 and the other setting gives 2/2 = 1.
      double sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += data[i];
      }
      double mean = sum / data.Length;
      sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += Math.Pow( data[i] - mean, 2.0 );
      }

      double variance;
      // Only BiasType.Biased selects division by n; every other value divides by n - 1.
      if ( type == BiasType.Biased )
        variance = sum / data.Length;
      else
        variance = sum / ( data.Length - 1 );

      return variance;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="Variance8"]/*'/>
    public static double Variance( IDFColumn data, BiasType type )
    {
      // Every entry takes part, missing or not; NaNVariance is the overload that filters missing
      // entries.
      double sum = 0;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn col = (DFNumericColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          sum += col[i];
        }
        double mean = sum / col.Count;

        sum = 0;
        for ( int i = 0; i < col.Count; i++ )
        {
          sum += Math.Pow( col[i] - mean, 2.0 );
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn col = (DFIntColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          sum += col[i];
        }
        double mean = sum / col.Count;

        sum = 0;
        for ( int i = 0; i < col.Count; i++ )
        {
          sum += Math.Pow( ( col[i] - mean ), 2.0 );
        }
      }
      else
      {
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            sum += ConvertToDouble( data[i] );
          }
          // The explicit cast makes clear that the division is floating-point.
          double mean = sum / (double)data.Count;
          sum = 0;
          for ( int i = 0; i < data.Count; i++ )
          {
            sum += Math.Pow( ConvertToDouble( data[i] ) - mean, 2.0 );
          }
        }
        catch ( FormatException ex )
        {
          throw new ColumnConversionException( "Variance", statsFunctionsType, ex );
        }
      }

      double variance;

      // The divisor uses data.Count in all three branches, since none of them drops entries.
      if ( type == BiasType.Biased )
        variance = sum / (double)data.Count;
      else
        variance = sum / (double)( data.Count - 1 );

      return variance;
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the variance.
    /// </summary>
    /// </overloads>
    /// <param name="data">A vector.</param>
    /// <param name="type">Indicates normalization to be used in calculation.</param>
    /// <returns>
    /// The variance of the non-missing elements in <paramref name="data"/>.
    /// </returns>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNVariance2"]/*'/>
    public static double NaNVariance( DoubleVector data, BiasType type )
    {
      // Counts non-NaN elements in the first pass so the mean and the later divisor both use the
      // filtered count.
      double sum = 0.0;
      int size = 0;

      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          sum += data[i];
          size++;
        }
      }

      // Stops here when every element is NaN or the vector is empty, before a 0 / 0 mean can
      // arise.
      if ( size == 0 )
        throw new NMathException( "Number of non-NaN values is zero in varaiance calculation." );

      double mean = sum / (double)size;

      sum = 0.0;
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) ) sum += Math.Pow( data[i] - mean, 2.0 );
      }

      double variance;

      // The unbiased divisor is kept at 1 or more, so a single non-NaN value returns 0 rather than
      // dividing by zero.
      if ( type == BiasType.Biased )
        variance = ( sum / (double)size );
      else
        variance = ( sum / Math.Max( 1, (double)( size - 1 ) ) );

      return variance;
    }


    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNVariance3"]/*'/>
    public static double NaNVariance( double[] data, BiasType type )
    {
      // The same filtering as the vector overload, over a plain array of doubles.
      double sum = 0.0;
      int size = 0;

      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          sum += data[i];
          size++;
        }
      }

      // No zero-count check is made here, so an array with no non-NaN elements gives a NaN mean.
      double mean = sum / (double)size;

      sum = 0.0;
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) ) sum += Math.Pow( data[i] - mean, 2.0 );
      }

      double variance;

      // Biased divides by the non-NaN count, and any other BiasType divides by that count minus
      // one.
      if ( type == BiasType.Biased )
        variance = ( sum / (double)size );
      else
        variance = ( sum / (double)( size - 1 ) );

      return variance;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNVariance4"]/*'/>
    public static double NaNVariance( IDFColumn data, BiasType type )
    {
      // sum and size are shared by all three branches so the shared divisor step at the end can
      // use them.
      double sum = 0.0;
      int size = 0;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn col = (DFNumericColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) )
          {
            sum += col[i];
            size++;
          }
        }

        // size is an int and sum is a double, so this is floating-point division.
        double mean = sum / size;

        sum = 0.0;
        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) ) sum += Math.Pow( col[i] - mean, 2.0 );
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn col = (DFIntColumn)data;

        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) )
          {
            sum += col[i];
            size++;
          }
        }

        double mean = sum / size;

        sum = 0.0;
        for ( int i = 0; i < col.Count; i++ )
        {
          if ( !col.IsMissing( i ) ) sum += Math.Pow( col[i] - mean, 2.0 );
        }
      }
      else
      {
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              sum += ConvertToDouble( data[i] );
              size++;
            }
          }
          double mean = sum / size;
          sum = 0;
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
              sum += Math.Pow( ConvertToDouble( data[i] ) - mean, 2.0 );
          }
        }
        catch ( FormatException ex )
        {
          throw new ColumnConversionException( "NaNVariance", statsFunctionsType, ex );
        }
      }

      // Both divisors use size, the count of non-missing entries, not the column Count.
      if ( type == BiasType.Biased )
        return ( sum / size );

      return ( sum / (size - 1) );
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the Von Neumann Ratio.
    /// </summary>
    /// <remarks>
    /// The formula is
    /// <m>
    /// \frac{\sum_{i=1}^{n-1} (x_i - x_{i-1})^2}
    /// {\sum_{i=1}^{n}(x_i - \bar x)^2} \frac{n}{n-1}
    /// </m>
    /// </remarks>
    /// <returns>
    /// Von Neumann ratio.
    /// </returns>
    /// </overloads>
    /// <seealso href="http://en.wikipedia.org/wiki/Von_Neumann_ratio">Wikipedia</seealso>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="VonNeumannRatio0"]/*'/>
    public static double VonNeumannRatio( DoubleVector data )
    {
      // At least two elements are needed for one successive difference and for the n / (n - 1)
      // factor.
      if ( data.Length < 2 )
      {
        throw new InvalidArgumentException( "Data must have at least two elements." );
      } // end if

      double sum = 0.0;
      // Seeding the total with the first element lets one loop from index 1 gather both the
      // successive differences and the rest of the total.
      double tsum = data[0];
      double val;
      double mean;

      for ( int i = 1; i < data.Length; i++ )
      {
        // Difference between neighbors in their stored order, so the ratio depends on element
        // order, unlike the variance.
        val = data[i] - data[i - 1];
        sum += val * val;
        tsum += data[i];
      } // end for

      // The mean is needed before the second pass, which sums squared deviations for the
      // denominator.
      mean = tsum / data.Length;

      double dsum = 0.0;
      for ( int i = 0; i < data.Length; i++ )
      {
        val = data[i] - mean;
        dsum += val * val;
      } // end for

      double nn = data.Length;
      // Example: [1, 2, 3] has successive differences 1 and 1, so sum = 2, mean 2, dsum = 2,
      // giving 2 / 2 * 3/2 = 1.5. Constant data makes both sums 0, and 0.0 / 0.0 is NaN.
      double ratio = sum / dsum * ( nn / ( nn - 1 ) );

      return ratio;
    } // end VonNeumannRatio()


    //--------------------------------------------------------------
    /// <inlcude file='InlineDocCode.xml' path='docs/method[@Name="VonNeumannRatio1"]/*'/>
    public static double VonNeumannRatio( double[] data )
    {
      // The same check and formula as the DoubleVector overload, applied to a plain array.
      if ( data.Length < 2 )
      {
        throw new InvalidArgumentException( "Data must have at least two elements." );
      } // end if

      double sum = 0.0;
      double tsum = data[0];
      double val;
      double mean;

      for ( int i = 1; i < data.Length; i++ )
      {
        val = data[i] - data[i - 1];
        sum += val * val;
        tsum += data[i];
      } // end for

      mean = tsum / data.Length;

      double dsum = 0.0;
      for ( int i = 0; i < data.Length; i++ )
      {
        val = data[i] - mean;
        dsum += val * val;
      } // end for

      double nn = data.Length;
      double ratio = sum / dsum * ( nn / ( nn - 1 ) );

      return ratio;
    } // end VonNeumannRatio()


    //--------------------------------------------------------------
    /// <inlcude file='InlineDocCode.xml' path='docs/method[@Name="VonNeumannRatio2"]/*'/>
    public static double VonNeumannRatio( int[] data )
    {
      // Integer elements; the differences and deviations are stored in doubles before they are
      // squared.
      if ( data.Length < 2 )
      {
        throw new InvalidArgumentException( "Data must have at least two elements." );
      } // end if

      double sum = 0.0;
      double tsum = data[0];
      double val;
      double mean;

      for ( int i = 1; i < data.Length; i++ )
      {
        val = data[i] - data[i - 1];
        sum += val * val;
        tsum += data[i];
      } // end for

      mean = tsum / data.Length;

      double dsum = 0.0;
      for ( int i = 0; i < data.Length; i++ )
      {
        val = data[i] - mean;
        dsum += val * val;
      } // end for

      double nn = data.Length;
      double ratio = sum / dsum * ( nn / ( nn - 1 ) );

      return ratio;
    } // end VonNeumannRatio()


    //--------------------------------------------------------------
    /// <inlcude file='InlineDocCode.xml' path='docs/method[@Name="VonNeumannRatio3"]/*'/>
    public static double VonNeumannRatio( IDFColumn data )
    {
      // Every entry takes part, including missing ones; NaNVonNeumannRatio filters them.
      if ( data.Count < 2 )
      {
        throw new InvalidArgumentException( "Data must have at least two elements." );
      } // end if

      double sum  = 0.0;
      double dsum = 0.0;
      double val;
      double mean;

      if ( data is DFNumericColumn )
      {
        DFNumericColumn col = (DFNumericColumn)data;
        // The running total t starts with the first entry for the same one-pass reason as in the
        // array overloads.
        double t = col[0];

        for ( int i = 1; i < col.Count; i++ )
        {
          val = col[i] - col[i-1];
          sum += val * val;
          t   += col[i];
        } // end for

        mean = t / col.Count;

        for ( int i = 0; i < col.Count; i++ )
        {
          val   = col[i] - mean;
          dsum += val * val;
        } // end for
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn col = (DFIntColumn)data;
        double t = col[0];

        for ( int i = 1; i < col.Count; i++ )
        {
          val = col[i] - col[i-1];
          sum += val * val;
          t   += col[i];
        } // end for

        mean = t / col.Count;

        for ( int i = 0; i < col.Count; i++ )
        {
          val   = col[i] - mean;
          dsum += val * val;
        } // end for
      }
      else
      {
        try
        {
          double d;
          // Each entry after the first is converted twice in the loop, once as d and once as the
          // previous element, before its neighbor difference is taken.
          double t = ConvertToDouble( data[0] );
          
          for ( int i = 1; i < data.Count; i++ )
          {
            d    = ConvertToDouble( data[i] );
            val  = 
              d - ConvertToDouble( data[i-1] );
            sum += val * val;
            t   += d;
          } // end for

          mean = t / data.Count;

          for ( int i = 0; i < data.Count; i++ ) {
            val   = ConvertToDouble( data[i] ) - mean;
            dsum += val * val;
          } // end for
        }
        catch ( FormatException ex )
        {
          throw new ColumnConversionException( "VonNeumannRatio", statsFunctionsType, ex );
        }
      }

      double nn = data.Count;
      // The shared final step: the ratio of the squared-difference sum to the squared-deviation
      // sum, scaled by n / (n - 1).
      double ratio = sum / dsum * ( nn / ( nn - 1 ) );

      return ratio;
    } // end VonNeumannRatio()

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Returns the Von Neumann Ratio of the non-missing elements.
    /// </summary>
    /// <remarks>
    /// The formula is
    /// <m>
    /// \frac{\sum_{i=1}^{n-1} (x_i - x_{i-1})^2}
    /// {\sum_{i=1}^{n}(x_i - \bar x)^2} \frac{n}{n-1}
    /// </m>
    /// </remarks>
    /// <returns>
    /// Von Neumann ratio.
    /// </returns>
    /// </overloads>
    /// <seealso cref="IDFColumn.IsMissing"/>
    /// <seealso cref="CenterSpace.NMath.Stats.StatsSettings.CheckMissingValues"/>
    /// <seealso href="http://en.wikipedia.org/wiki/Von_Neumann_ratio">Wikipedia</seealso>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="NaNVonNeumannRatio0"]/*'/>
    public static double NaNVonNeumannRatio( DoubleVector data )
    {
      // Holds the positions of the non-NaN elements in their original order. The ratio is computed
      // over these positions only.
      ArrayList nanidx = new ArrayList();

      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          nanidx.Add( i );
        } // end if
      } // end for
     
      // Checks the number of usable values, not the vector length, so [1, NaN] is rejected even
      // though it has two elements.
      if ( nanidx.Count < 2 )
      {
        throw new InvalidArgumentException(
          "Data in NaNVonNeumannRatio must have at least two non-NaN values." );
      } // end if

      double sum = 0.0;
      double tsum = data[(Int32)nanidx[0]];
      double val;
      double mean;

      for ( int i = 1; i < nanidx.Count; i++ )
      {
        // Neighbors are the consecutive kept positions, so a NaN gap is bridged: in [1, NaN, 3]
        // the difference taken is 3 - 1 = 2.
        val = data[(Int32)nanidx[i]] - data[(Int32)nanidx[i-1]];
        sum += val * val;
        tsum += data[(Int32)nanidx[i]];
      } // end for

      // The mean is over the kept values only, with nanidx.Count as the divisor.
      mean = tsum / nanidx.Count;

      double m;
      double dsum = 0.0;
      for ( int i = 0; i < nanidx.Count; i++ )
      {
        m = data[(Int32)nanidx[i]];
        val   = m - mean;
        dsum += val * val;
      } // end for

      double nn = nanidx.Count;
      // Example: [1, NaN, 3, 4] keeps 1, 3 and 4, so sum = 4 + 1 = 5, mean = 8/3 and dsum = 42/9.
      // The result is 5 / (42/9) * 3/2 ≈ 1.607.
      double ratio = sum / dsum * ( nn / ( nn - 1 ) );

      return ratio;
    } // end NaNVonNeumannRatio()


    //--------------------------------------------------------------
    /// <inlcude file='InlineDocCode.xml' path='docs/method[@Name="NaNVonNeumannRatio2"]/*'/>
    public static double NaNVonNeumannRatio( double[] data )
    {
      // Filters positions the same way as the DoubleVector overload, by testing each element with
      // Double.IsNaN.
      ArrayList nanidx = new ArrayList();

      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          nanidx.Add( i );
        } // end if
      } // end for
     
      if ( nanidx.Count < 2 )
      {
        throw new InvalidArgumentException(
          "Data in NaNVonNeumannRatio must have at least two non-NaN values." );
      } // end if

      double sum = 0.0;
      double tsum = data[(Int32)nanidx[0]];
      double val;
      double mean;

      for ( int i = 1; i < nanidx.Count; i++ )
      {
        val = data[(Int32)nanidx[i]] - data[(Int32)nanidx[i-1]];
        sum += val * val;
        tsum += data[(Int32)nanidx[i]];
      } // end for

      mean = tsum / nanidx.Count;

      double m;
      double dsum = 0.0;
      for ( int i = 0; i < nanidx.Count; i++ )
      {
        m = data[(Int32)nanidx[i]];
        val   = m - mean;
        dsum += val * val;
      } // end for

      double nn = nanidx.Count;
      double ratio = sum / dsum * ( nn / ( nn - 1 ) );

      return ratio;
    } // end NaNVonNeumannRatio()


    //--------------------------------------------------------------
    /// <inlcude file='InlineDocCode.xml' path='docs/method[@Name="NaNVonNeumannRatio3"]/*'/>
    public static double NaNVonNeumannRatio( IDFColumn data )
    {
      double sum  = 0.0;
      double dsum = 0.0;
      double val;
      double mean;
      ArrayList nanidx = new ArrayList();

      // Positions are chosen with the column's IsMissing test before any branch runs, so every
      // branch visits the same entries.
      for ( int i = 0; i < data.Count; i++ )
      {
        if ( !data.IsMissing( i ) )
        {
          nanidx.Add( i );
        } // end if
      } // end for

      if ( nanidx.Count < 2 )
      {
        throw new InvalidArgumentException( 
          "Data in NaNVonNeumannRatio must have at least two non-NaN values." );
      } // end if

      // The branches differ only in how an entry at a kept position is read, directly or through
      // ConvertToDouble.
      if ( data is DFNumericColumn )
      {
        DFNumericColumn col = (DFNumericColumn)data;
        double t = col[(Int32)nanidx[0]];
        
        for ( int i = 1; i < nanidx.Count; i++ )
        {
          val = col[(Int32)nanidx[i]] - col[(Int32)nanidx[i-1]];
          sum += val * val;
          t   += col[(Int32)nanidx[i]];
        } // end for

        mean = t / nanidx.Count;

        for ( int i = 0; i < nanidx.Count; i++ )
        {
          val   = col[(Int32)nanidx[i]] - mean;
          dsum += val * val;
        } // end for
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn col = (DFIntColumn)data;
        double t = col[(Int32)nanidx[0]];
        
        for ( int i = 1; i < nanidx.Count; i++ )
        {
          val = col[(Int32)nanidx[i]] - col[(Int32)nanidx[i-1]];
          sum += val * val;
          t   += col[(Int32)nanidx[i]];
        } // end for

        mean = t / nanidx.Count;

        for ( int i = 0; i < nanidx.Count; i++ )
        {
          val   = col[(Int32)nanidx[i]] - mean;
          dsum += val * val;
        } // end for
      }
      else
      {
        double d1;
        double d2;
        double t;

        try
        {
          // Only kept positions are converted, so missing entries never go through
          // ConvertToDouble.
          t = ConvertToDouble( data[(Int32)nanidx[0]] );
          for ( int i = 1; i < nanidx.Count; i++ )
          {
            d1   = ConvertToDouble( data[(Int32)nanidx[i]] );
            d2   = ConvertToDouble( data[(Int32)nanidx[i-1]] );
            val  = d1 - d2;
            sum += val * val;
            t   += d1;
          } // end for

          mean = t / nanidx.Count;

          for ( int i = 0; i < nanidx.Count; i++ )
          {
            val   = ConvertToDouble( data[(Int32)nanidx[i]] ) - mean;
            dsum += val * val;
          } // end for
        }
        catch ( FormatException ex )
        {
          throw new ColumnConversionException( "NaNDurbinWatson", statsFunctionsType, ex );
        }
      }

      // n is the count of kept entries, which the check above guarantees is at least 2.
      double nn = nanidx.Count;
      double ratio = sum / dsum * ( nn / ( nn - 1 ) );

      return ratio;
    } // end NaNVonNeumannRatio()

    //--------------------------------------------------------------
    /// <summary>
    /// Choose k initial centers for the K-means method.
    /// </summary>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="KMeansInitialCenters"]/*'/>
    public static int[] InitialCenters( DoubleMatrix data, int k )
    {
      // k must lie in 1..Rows, so there are at least as many rows as the centers wanted.
      if ( k <= 0 || k > data.Rows )
      {
        throw new InvalidArgumentException( 
          "Number of centers must be greater than 0 and less than or equal to the number of objects [" 
          + data.Rows + "]" );
      }

      // Build distance matrix
      double[] d = new double[k*( k-1 )/2];
      // Initialize dv to hold distances between object N and objects j
      double[] dv = new double[k];

      // Minimum distance between any pair of observations
      int d1 = 0;
      // d1 and d2 are slot positions in centerset, not row numbers; they name the current closest
      // pair of centers.
      int d2 = 0;
      double dmin = 0.0;

      // Observation with minimum distance
      int omin = 0;
      // Squared distance from the current observation to its nearest center; omin is that center's
      // slot.
      double dv_min = 0.0;

      // centerset holds row indices of the chosen centers. changed marks slots whose pair
      // distances in d must be recomputed.
      int[] centerset = new int[k];
      bool[] changed = new bool[k];

      // Starts with rows 0..k-1 as centers, all flagged as changed so the first FindClosestPair
      // fills every entry of d.
      for ( int i = 0; i < centerset.Length; i++ )
      {
        // Choose first k obs as initial centers.
        centerset[i] = i;
        changed[i] = true;
      }

      // Each remaining row is offered in turn and may replace one center. Example in one dimension
      // with k = 2 and rows 0, 10, 5, 25: row 5 is 25 from both centers, not more than their 100,
      // so it is rejected. Row 25 is 225 from its nearest center, which exceeds 100, so it
      // replaces 10 and the centers become rows 0 and 3.
      for ( int N = k; N < data.Rows; N++ )
      {
        // Fills dv with the squared distance from row N to every center and finds the nearest slot
        // omin.
        ComputeDistancesToCenter( data, centerset, N, ref dv, ref omin, ref dv_min );
        // Must run before d is read below, because it refreshes the cached pair distances for
        // changed slots and clears their flags.
        FindClosestPair( data, centerset, ref changed, ref d, ref d1, ref d2, ref dmin );

        // Row N lies farther from every center than the two closest centers lie from each other,
        // so taking it widens the spread.
        if ( dv_min > dmin )
        {
          // Of the closest pair, the center nearer to row N is the one replaced, keeping the
          // farther one.
          if ( dv[d1] > dv[d2] )
          {
            centerset[d2] = N;
            changed[d2] = true;
          }
          else
          {
            centerset[d1] = N;
            changed[d1] = true;
          }
        }
        else
        {
          // Otherwise row N may still replace its nearest center if it is farther from that center
          // than the center is from any other. dmin2 finds that center's nearest neighbor
          // distance.
          double dmin2 = Double.MaxValue;
          for ( int m = 0; m < centerset.Length; m++ )
          {
            if ( m != omin )
            {
              // Reads the cache refreshed by FindClosestPair; m differs from omin, so PairIndex
              // always gets two distinct slots.
              double d12 = d[PairIndex( omin, m )];
              if ( d12 < dmin2 ) dmin2 = d12;
            }
          }

          // With k = 1 there is no other center and dmin2 stays at MaxValue, so the only center,
          // row 0, is never replaced.
          if ( dv_min > dmin2 )
          {
            centerset[omin] = N;
            changed[omin] = true;
          }
        }
      }

      // Returns the chosen row indices in ascending order, not in slot order.
      Array.Sort( centerset );
      return centerset;
    }

    //--------------------------------------------------------------
    private static void FindClosestPair(
      DoubleMatrix data,
      int [] centers,
      ref bool [] changedCenters, 
      ref double [] d, 
      ref int i, 
      ref int j, 
      ref double dmin )
    {
      // Starting at MaxValue means any real distance becomes the minimum. With fewer than two
      // centers nothing is compared and dmin stays MaxValue.
      dmin = Double.MaxValue;
      for ( int m = 0; m < centers.Length; m++ )
      {
        for ( int n = m+1; n < centers.Length; n++ )
        {
          int dindex = PairIndex( m, n );
          // Only pairs touching a changed slot are recomputed; the rest keep their cached squared
          // distance from earlier calls.
          if ( changedCenters[m] || changedCenters[n] )
          {
            d[dindex] = 
              ( data.Row( centers[m] ) - data.Row( centers[n] ) ).TwoNormSquared();
          }

          // The strict less-than keeps the first pair in scan order when distances tie.
          if ( d[dindex] < dmin )
          {
            dmin = d[dindex];
            i = m;
            j = n;
          }
        }
        // Clearing the flag after the inner loop is enough: pairs (m', m) with m' < m were handled
        // while m was still flagged, and pairs (m, n) were just handled.
        changedCenters[m] = false;
      }
    }

    //--------------------------------------------------------------
    private static void ComputeDistancesToCenter(  
      DoubleMatrix data, 
      int[] centers, 
      int obs, 
      ref double[] dv,
      ref int omin, 
      ref double dv_min )
    {
      // Squared Euclidean distances are used everywhere, so comparisons with the cached pair
      // distances in d stay consistent.
      dv_min = Double.MaxValue;
      for ( int k = 0; k < centers.Length; k++ )
      {
        double temp = ( data.Row( obs ) - data.Row( centers[k] ) ).TwoNormSquared();
        dv[k] = temp;
        // The strict less-than makes omin the first slot among equally near centers.
        if ( temp < dv_min )
        {
          dv_min = temp;
          omin = k;
        }
      }
    }

    //--------------------------------------------------------------
    private static int PairIndex( int i, int j )
    {
      // Maps an unordered pair of distinct slots to a position in the packed distance array of
      // length k(k-1)/2: (0,1) maps to 0, (0,2) to 1, (1,2) to 2 and (0,3) to 3.
      if ( i <= j )
      {
        // j*(j-1)/2 counts all pairs whose larger slot is below j, and i is added as the offset
        // within row j. The largest index, for (k-2, k-1), is k(k-1)/2 - 1.
        return j*( j-1 )/2 + i;
      }
      // Swaps the arguments so callers may pass the slots in either order.
      return PairIndex( j, i );
    }

    //--------------------------------------------------------------
    /// <overloads>
    /// <summary>
    /// Generates Van der Waerden normal scores.
    /// </summary>
    /// </overloads>
    /// <include file='InlineDocCode.xml' path='docs/method[@name="VanDerWaerdenScores0"]/*'/>
    public static DoubleVector VanDerWaerdenScores( int n, double mean, double variance )
    {
      DoubleVector scores = new DoubleVector( n );

      NormalDistribution dist = new NormalDistribution( mean, variance );
      // Probabilities are i/(n+1) for i = 1..n, so they never reach 0 or 1, where the inverse CDF
      // of a normal would be infinite.
      double div = n + 1;

      for ( int i = 0; i < n; i++ )
      {
        double m = i + 1;
        // Example: n = 3 uses probabilities 0.25, 0.5 and 0.75, so the middle score is the mean
        // and the other two lie symmetrically about it. n = 0 returns an empty vector.
        scores[i] = dist.InverseCDF( m / div );
      }

      return scores;
    }

    //--------------------------------------------------------------
    /// <include file='InlineDocCode.xml' path='docs/method[@name="VanDerWaerdenScores1"]/*'/>
    public static DoubleVector VanDerWaerdenScores( int n )
    {
      // Mean 0 and 1.0 as the second NormalDistribution argument give the standard normal scores.
      return VanDerWaerdenScores( n, 0.0, 1.0 );
    }
  }
}
