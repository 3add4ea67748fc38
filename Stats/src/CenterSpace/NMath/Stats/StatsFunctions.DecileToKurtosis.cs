using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Static class of statistical functions
  /// </summary>
  public partial class StatsFunctions : NMathFunctions
  {
    #region Miscellaneous Functions

    /// <summary>
    /// Returns the value of a given decile for a set of data.  For example,
    /// <c>Decile(data,5)</c> returns the median value.  Uses linear interpolation to
    /// return all values, even those not in the set.
    /// </summary>
    /// <param name="data">the data.</param>
    /// <param name="decile">decile to compute; an integer value from zero to ten
    /// inclusive.</param>
    /// <returns>value at <c>decile</c>.</returns>
    /// <exception cref="InvalidArgumentException">
    /// when <c>decile</c> is less than zero or greater than ten.
    /// </exception>
    public static double Decile( IDFColumn data, int decile )
    {
      if ( decile < 0 || decile > 10 )
      {
        throw new InvalidArgumentException( "Decile must be between zero and ten." );
      }

      // The endpoints are returned as the min and max directly, without sorting. The interpolation
      // below would give the same values.
      if ( decile == 0 ) return MinValue(data);
      if ( decile == 10 ) return MaxValue(data);

      if (data is DFNumericColumn)
      {
          DFNumericColumn ndata = (DFNumericColumn)Sort(data);

          // Interpolation position on the 0-based sorted index. For example, with 11 values and
          // decile 3, cutPoint = 0.3 * 10 = 3.0, so element 3 is returned exactly. With 6 values,
          // cutPoint = 1.5, which gives the value halfway between elements 1 and 2.
          double cutPoint = ((double)decile / 10) * (ndata.Count - 1);
          int floor = (int)Math.Floor( cutPoint );
          int ceiling = (int)Math.Ceiling( cutPoint );

          if ( floor == ceiling ) return ndata[floor];

          return ndata[floor] + ( cutPoint - floor ) * ( ndata[ceiling] - ndata[floor] );

      }
      else if (data is DFIntColumn)
      {
          DFIntColumn idata = (DFIntColumn)Sort(data);

          double cutPoint = ((double)decile / 10) * (idata.Count - 1);
          int floor = (int)Math.Floor(cutPoint);
          int ceiling = (int)Math.Ceiling(cutPoint);

          if (floor == ceiling) return idata[floor];

          return idata[floor] + (cutPoint - floor) * (idata[ceiling] - idata[floor]);
      }
      else
      {
          // Other column types are converted element by element. A FormatException from a value
          // that cannot be converted is rethrown as a ColumnConversionException naming this
          // function.
          double[] dubData = new double[data.Count];
          try
          {
              for (int i = 0; i < dubData.Length; i++)
              {
                  dubData[i] = ConvertToDouble(data[i]);
              }
          }
          catch (FormatException ex)
          {
              throw new ColumnConversionException("Decile", statsFunctionsType, ex);
          }
          return Decile(dubData, decile);
      }
    }

    /// <summary>
    /// Durbin-Watson statistic of a DoubleVector.
    /// </summary>
    /// <param name="data">data vector.</param>
    /// <returns>Durbin-Watson statistic</returns>
    /// <exception cref="InvalidArgumentException">Thrown if data contains fewer than
    /// 2 elements.</exception>
    public static double DurbinWatson( DoubleVector data )
    {
        if (data.Length < 2)
        {
            throw new InvalidArgumentException("Data must have at least two elements.");
        }

        double num = 0.0;
        double sum = data[0];
        double diff;
        for (int i = 1; i < data.Length; i++)
        {
            diff = data[i] - data[i - 1];
            num += diff * diff;
            sum += data[i];
        }

        // A constant series has no successive differences. The early return yields 0 instead of
        // 0/0, since the denominator would also be zero. A series whose differences are all zero
        // is always constant, so returning here is exact.
        if (num == 0.0)
        {
            return 0.0;
        }

        double mean = sum / (double)data.Length;
        double den = 0.0;
        for (int i = 0; i < data.Length; i++)
        {
            diff = data[i] - mean;
            den += diff * diff;
        }

        // For a nonconstant series den is positive, so the division is defined.
        return num / den;
    }

    /// <summary>
    /// Durbin-Watson statistic of a vector of doubles.
    /// </summary>
    /// <param name="data">data vector.</param>
    /// <returns>Durbin-Watson statistic.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if data contains fewer than
    /// 2 elements.</exception>
    public static double DurbinWatson( double[] data )
    {
      if (data.Length < 2)
      {
        throw new InvalidArgumentException("Data must have at least two elements.");
      }
      double num = 0.0; double sum = data[0];
      for (int i = 1; i < data.Length; i++)
      {
        double diff = data[i] - data[i - 1];
        num += diff * diff;
        sum += data[i];
      }

      if (num == 0.0)
      {
        return 0.0;
      }

      double mean = sum / (double)data.Length;
      double den = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        double diff = data[i] - mean;
        den += diff * diff;
      }

      return num / den;
    }

    /// <summary>
    /// Durbin-Watson statistic of a vector of integers.
    /// </summary>
    /// <param name="data">data vector.</param>
    /// <returns>Durbin-Watson statistic.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if data contains fewer than
    /// 2 elements.</exception>
    public static double DurbinWatson(int[] data)
    {
      if (data.Length < 2)
      {
        throw new InvalidArgumentException("Data must have at least two elements.");
      }
      double num = 0.0; double sum = data[0];
      for (int i = 1; i < data.Length; i++)
      {
        double diff = data[i] - data[i-1];
        num += diff * diff;
        sum += data[i];
      }

      if (num == 0.0)
      {
        return 0.0;
      }

      double mean = sum / (double)data.Length;
      double den = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        double diff = data[i] - mean;
        den += diff*diff;
      }

      return num / den;
    }

    /// <summary>
    /// Durbin-Watson statistic of a data column.
    /// </summary>
    /// <param name="data">data vector.</param>
    /// <returns>Durbin-Watson statistic</returns>
    /// <exception cref="InvalidArgumentException">Thrown if data contains fewer than
    /// 2 elements.</exception>
    public static double DurbinWatson(IDFColumn data)
    {
      if (data.Count < 2)
      {
        throw new InvalidArgumentException("Data must have at least two elements.");
      }
      double num = 0.0; double den = 0.0;

      if (data is DFNumericColumn)
      {
        DFNumericColumn ndata = (DFNumericColumn)data;
        double sum = ndata[0];
        for (int i = 1; i < ndata.Count; i++)
        {
          double diff = ndata[i] - ndata[i - 1];
          num += diff * diff;
          sum += ndata[i];
        }

        if (num == 0.0)
        {
          return 0.0;
        }

        double mean = sum / (double)ndata.Count;
        for (int i = 0; i < ndata.Count; i++)
        {
          double diff = ndata[i] - mean;
          den += diff * diff;
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn idata = (DFIntColumn)data;
        double sum = idata[0];
        for (int i = 1; i < idata.Count; i++)
        {
          double diff = idata[i] - idata[i - 1];
          num += diff * diff;
          sum += idata[i];
        }

        if (num == 0.0)
        {
          return 0.0;
        }

        double mean = sum / (double)idata.Count;
        for (int i = 0; i < idata.Count; i++)
        {
          double diff = idata[i] - mean;
          den += diff * diff;
        }
      }
      else
      {
        try
        {
          double val = ConvertToDouble(data[0]);
          double sum = val;
          for (int i = 1; i < data.Count; i++)
          {
            val = ConvertToDouble(data[i]);
            double valM1 = ConvertToDouble(data[i - 1]);
            double diff = val - valM1;
            num += diff * diff;
            sum += val;
          }

          if (num == 0.0)
          {
            return 0.0;
          }

          double mean = sum / (double)data.Count;
          for (int i = 0; i < data.Count; i++)
          {
            val = ConvertToDouble(data[i]);
            double diff = val - mean;
            den += diff * diff;
          }
        }
        catch (FormatException ex)
        {
          throw new ColumnConversionException("DurbinWatson", statsFunctionsType, ex);
        }
      }
      return num / den;
    }

    /// <summary>
    /// Computes the Durbin-Watson statistic of a DoubleVector where its elements are NaN.
    /// </summary>
    /// <param name="data">A double vector containing NaN values</param>
    /// <returns>Durbin-Watson statistic</returns>
    /// <exception cref="InvalidArgumentException">Thrown if data contains fewer than
    /// 2 non-NaN elements.</exception>
    public static double NaNDurbinWatson(DoubleVector data)
    {
      // Positions of the non-NaN values are collected so that differences are taken between
      // consecutive valid values. This skips over gaps: for [1, NaN, 4] the single difference is 4
      // - 1.
      ArrayList indexList = new ArrayList();
      for (int i = 0; i < data.Length; i++)
      {
        if (!Double.IsNaN(data[i]))
          indexList.Add(i);
      }
      if (indexList.Count < 2)
      {
        throw new InvalidArgumentException("Data in NaNDurbinWatson must have at least two non-NaN values.");
      }

      double num = 0.0;
      double sum = data[(int)indexList[0]];
      for (int i = 1; i < indexList.Count; i++)
      {
        double diff = data[(int)indexList[i]] - data[(int)indexList[i - 1]];
        num += diff * diff;
        sum += data[(int)indexList[i]];
      }

      // Unlike DurbinWatson, there is no early return for zero differences. If all valid values
      // are equal, num and den are both 0 and the result is NaN.
      double mean = sum / (double)indexList.Count;
      double den = 0.0;
      for (int i = 0; i < indexList.Count; i++)
      {
        double diff = data[(int)indexList[i]] - mean;
        den += diff * diff;
      }
      return num / den;
    }

    /// <summary>
    /// Computes the Durbin-Watson statistic of a double array where its elements are NaN.
    /// </summary>
    /// <param name="data">A double array containing NaN values</param>
    /// <returns>Durbin-Watson statistic</returns>
    /// <exception cref="InvalidArgumentException">Thrown if data contains fewer than
    /// 2 non-NaN elements.</exception>
    public static double NaNDurbinWatson(double[] data)
    {
      ArrayList indexList = new ArrayList();
      for (int i = 0; i < data.Length; i++)
      {
        if (!Double.IsNaN(data[i]))
          indexList.Add(i);
      }
      if (indexList.Count < 2)
      {
        throw new InvalidArgumentException("Data in NaNDurbinWatson must have at least two non-NaN values.");
      }

      double num = 0.0;
      double sum = data[(int)indexList[0]];
      for (int i = 1; i < indexList.Count; i++)
      {
        double diff = data[(int)indexList[i]] - data[(int)indexList[i - 1]];
        num += diff * diff;
        sum += data[(int)indexList[i]];
      }

      double mean = sum / (double)indexList.Count;
      double den = 0.0;
      for (int i = 0; i < indexList.Count; i++)
      {
        double diff = data[(int)indexList[i]] - mean;
        den += diff * diff;
      }
      return num / den;
    }

    /// <summary>
    /// Computes the Durbin-Watson statistic of a data column that contains a missing value flag.
    /// </summary>
    /// <param name="data">A data column containing missing values</param>
    /// <returns>Durbin-Watson statistic</returns>
    /// <exception cref="InvalidArgumentException">Thrown if data contains fewer than
    /// 2 non-missing elements.</exception>
    public static double NaNDurbinWatson(IDFColumn data)
    {
      // Missing entries are identified with the column's own IsMissing flag, not by testing for
      // NaN. The remaining values are differenced in order, just as NaNDurbinWatson(double[])
      // does.
      double num = 0.0; double den = 0.0;
      ArrayList indexList = new ArrayList();
      for (int i = 0; i < data.Count; i++)
      {
        if (!data.IsMissing(i))
          indexList.Add(i);
      }
      if (indexList.Count < 2)
      {
        throw new InvalidArgumentException("Data in NaNDurbinWatson must have at least two non-NaN values.");
      }
      if (data is DFNumericColumn)
      {
        DFNumericColumn ndata = (DFNumericColumn)data;
        double sum = ndata[(int)indexList[0]];
        for (int i = 1; i < indexList.Count; i++)
        { 
          double diff = ndata[(int)indexList[i]] - ndata[(int)indexList[i - 1]];
          num += diff * diff;
          sum += ndata[(int)indexList[i]];
        }

        double mean = sum / (double)indexList.Count;
        for (int i = 0; i < indexList.Count; i++)
        {
          double diff = ndata[(int)indexList[i]] - mean;
          den += diff * diff;
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn idata = (DFIntColumn)data;
        double sum = idata[(int)indexList[0]];
        for (int i = 1; i < indexList.Count; i++)
        {
          double diff = idata[(int)indexList[i]] - idata[(int)indexList[i - 1]];
          num += diff * diff;
          sum += idata[(int)indexList[i]];
        }

        double mean = sum / (double)indexList.Count;
        for (int i = 0; i < indexList.Count; i++)
        {
          double diff = idata[(int)indexList[i]] - mean;
          den += diff * diff;
        }
      }
      else
      {
        try
        {
          double val = ConvertToDouble(data[(int)indexList[0]]);
          double sum = val;
          for (int i = 1; i < indexList.Count; i++)
          {
            val = ConvertToDouble(data[(int)indexList[i]]);
            double valM1 = ConvertToDouble(data[(int)indexList[i - 1]]);
            double diff = val - valM1;
            num += diff * diff;
            sum += val;
          }

          double mean = sum / (double)indexList.Count;
          for (int i = 0; i < indexList.Count; i++)
          {
            val = ConvertToDouble(data[(int)indexList[i]]);
            double diff = val - mean;
            den += diff * diff;
          }
        }
        catch (FormatException ex)
        {
          throw new ColumnConversionException("NaNDurbinWatson", statsFunctionsType, ex);
        }
      }
      return num / den;
    }

    /// <summary>
    /// Computes the Fisher transformation of an input value
    /// </summary>
    /// <param name="x">Input value in question which satisfies: -1 &lt; x &lt; 1 </param>
    /// <exception cref="InvalidArgumentException">Thrown if <c>x</c> violates: -1 &lt; x &lt; 1</exception>
    /// <returns>Fisher transformation of x</returns>
    public static double Fisher(double x)
    {
      // Both endpoints are excluded because the log argument becomes 0 at x = -1 and its
      // denominator becomes 0 at x = 1. For example, Fisher(0.5) = 0.5 * ln 3 ≈ 0.5493.
      if (x <= -1.0 || x >= 1.0)
      {
        throw new InvalidArgumentException("Fisher transformation value (d) must adhere to: -1 < x < 1");
      }
      return 0.5 * Math.Log((1.0 + x) / (1.0 - x));
    }

    /// <summary>
    /// Computes the inverse Fisher transformation using an input value
    /// </summary>
    /// <param name="y">Input value in question</param>
    /// <returns>Inverse Fisher transformation of y</returns>
    public static double FisherInv(double y)
    {
      // This is tanh(y), the inverse of Fisher. For very large y, Exp overflows to infinity and
      // the ratio becomes NaN.
      double expTerm = Math.Exp(2.0 * y);
      return (expTerm - 1.0) / (expTerm + 1.0);
    }

    /// <summary>
    /// Computes the Fisher's Exact Test for a given 2x2 DataFrame.
    /// Performs a two-tailed Fisher's exact test with a null hypothesis that the log
    /// of the odds ratio is zero.
    /// </summary>
    /// <param name="data">2x2 DataFrame</param>
    /// <returns>Two-tailed Fisher's Exact Test statistic</returns>
    public static double FishersExactTest( DataFrame data )
    {
      // Only the first two columns are checked for type. The 2x2 shape check follows, so any extra
      // columns are rejected there.
      if (!(data[0] is DFIntColumn) ||
          !(data[1] is DFIntColumn))
        throw new InvalidArgumentException("Non-integer column.");

      if (data.Rows != 2 || data.Cols != 2)
        throw new InvalidArgumentException("Only 2x2 contingency tables supported.");

      return FishersExactTest((int)data[0, 0], (int)data[0, 1], (int)data[1, 0], (int)data[1, 1]);
    }

    /// <summary>
    /// Computes the Fisher's Exact Test for a given 2x2 DataFrame
    /// with the null hypothesis that the log of the odds ratio is zero.
    /// </summary>
    /// <param name="data">2x2 DataFrame</param>
    /// <param name="type"><see cref="HypothesisType"/></param>
    /// <returns>Fisher's Exact Test statistic</returns>
    /// <exception cref="InvalidArgumentException">Thrown if <c>data = {a, b, c, d}</c> is 
    /// non-integer, not a 2x2 array, or has negative values.</exception>
    public static double FishersExactTest( DataFrame data, HypothesisType type )
    {
      if (!(data[0] is DFIntColumn) ||
          !(data[1] is DFIntColumn))
        throw new InvalidArgumentException("Non-integer column.");

      if (data.Rows != 2 || data.Cols != 2)
        throw new InvalidArgumentException("Only 2x2 contingency tables supported.");

      return FishersExactTest((int)data[0, 0], (int)data[0, 1], (int)data[1, 0], (int)data[1, 1], type);
    }

    /// <summary>
    /// Computes the Fisher's Exact Test for a given 2x2 int[,] matrix
    /// with the null hypothesis that the log of the odds ratio is zero.
    /// </summary>
    /// <param name="data">2x2 int[,] matrix</param>
    /// <returns>Fisher's Exact Test statistic</returns>
    /// <exception cref="InvalidArgumentException">Thrown if <c>data = {a, b, c, d}</c> is 
    /// not a 2x2 array, or has negative values.</exception>
    public static double FishersExactTest( int[,] data ) 
    {
      if (data.GetLength(0) != 2 || data.GetLength(1) != 2)
        throw new InvalidArgumentException("Only 2x2 contingency tables supported.");

      return FishersExactTest(data[0, 0], data[0, 1], data[1, 0], data[1, 1]);
    }

    /// <summary>
    /// Computes the Fisher's Exact Test for a given 2x2 int[,] matrix
    /// with the null hypothesis that the odds ratio is zero.
    /// </summary>
    /// <param name="data">2x2 int[,] matrix</param>
    /// <param name="type"><see cref="HypothesisType"/></param>
    /// <returns>Fisher's Exact Test statistic</returns>
    /// <exception cref="InvalidArgumentException">Thrown if <c>data = {a, b, c, d}</c> is 
    /// not a 2x2 array, or has negative values.</exception>
    public static double FishersExactTest( int[,] data, HypothesisType type )
    {
      if (data.GetLength(0) != 2 || data.GetLength(1) != 2)
        throw new InvalidArgumentException("Only 2x2 contingency tables supported.");

      return FishersExactTest(data[0, 0], data[0, 1], data[1, 0], data[1, 1], type);
    }

    /// <summary>
    /// Overload: Computes the Fisher's Exact Test for a given four integers <c>a, b, c, d</c>
    /// for a 2x2 contingency table with the null hypothesis that the odds ratio is zero.
    /// Performs a two sided Fisher's exact test.
    /// </summary>
    /// <param name="a">a</param>
    /// <param name="b">b</param>
    /// <param name="c">c</param>
    /// <param name="d">d</param>
    /// <returns>Fisher's exact test statistic</returns>
    public static double FishersExactTest( int a, int b, int c, int d )
    {
      return FishersExactTest(a, b, c, d, HypothesisType.TwoSided);
    }

    /// <summary>
    /// Overload: Computes the Fisher's Exact Test for a given four integers <c>a, b, c, d</c>
    /// for a 2x2 contingency table with the null hypothesis that the odds ratio is zero.
    /// </summary>
    /// <param name="a">a</param>
    /// <param name="b">b</param>
    /// <param name="c">c</param>
    /// <param name="d">d</param>
    /// <param name="type"><see cref="HypothesisType"/></param>
    /// <returns>Fishers exact test statistic</returns>
    public static double FishersExactTest( int a, int b, int c, int d, HypothesisType type )
    {
      if (a < 0 || b < 0 || c < 0 || d < 0)
        throw new InvalidArgumentException("Count data must be non-negative.");

      int n = a + b + c + d;
      // The array has n+1 entries so that cachedLogs[k] = ln(k!) for k from 0 to n. Every index
      // used later is a sum of at most all four counts, so it never exceeds n. The sum a+b+c+d is
      // plain int arithmetic and can overflow for very large counts.
      double[] cachedLogs = new double[n + 1];
      // ln(0!) = 0 is the seed for the running sum. Each later entry adds ln(k) to the one before
      // it.
      cachedLogs[0] = 0;

      for (int k = 1; k <= n; k++)
        cachedLogs[k] = cachedLogs[k - 1] + Math.Log(k);

      // Each term is the hypergeometric probability of a table with the observed margins, formed
      // as exp of the summed log-factorials. The running sum is therefore a p-value, not a sum of
      // logs, despite the helper's name.
      double p = ContingencyLogProbability(a, b, c, d, cachedLogs);
      double tmpSum = p;

      if (type == HypothesisType.Right)
      {
        double upper = Math.Min(c, b);
        for (int k = 0; k < upper; k++)
          tmpSum += ContingencyLogProbability(++a, --b, --c, ++d, cachedLogs);
      }

      else if (type == HypothesisType.Left )
      {
        double upper = Math.Min(a, d);
        for (int k = 0; k < upper; k++)
          tmpSum += ContingencyLogProbability(--a, ++b, ++c, --d, cachedLogs);
      }

      else if (type == HypothesisType.TwoSided)
      {
        // The counters are saved because the first walk below mutates a, b, c and d, and the
        // second walk must start again from the observed table.
        int aTmp = a, bTmp = b, cTmp = c, dTmp = d;
        double upper = Math.Min(c, b);
        for (int k = 0; k < upper; k++)
        {
          double pValue = ContingencyLogProbability(++a, --b, --c, ++d, cachedLogs);
          // The two-sided sum adds only the tables that are no more probable than the observed
          // one. The observed table itself was already counted in tmpSum.
          if (pValue <= p)
            tmpSum += pValue;
        }

        // The original counts are restored here. Without this, the Left walk would start from the
        // end of the Right walk and count the wrong tables.
        a = aTmp; b = bTmp; c = cTmp; d = dTmp;
        upper = Math.Min(a, d);
        for (int k = 0; k < upper; k++)
        {
          double pValue = ContingencyLogProbability(--a, ++b, ++c, --d, cachedLogs);
          if (pValue <= p)
            tmpSum += pValue;
        }
      }
      return tmpSum;
    }

    /// <summary>
    /// This returns a probability, not a log. The logGam table must hold ln(k!) for every k up to
    /// a+b+c+d of the table being evaluated.
    /// </summary>
    private static double ContingencyLogProbability( int a, int b, int c, int d, double[] logGam )
    {
      int n = a + b + c + d;
      return Math.Exp(logGam[a + b] + logGam[c + d] + logGam[a + c] + logGam[b + d] -
                     (logGam[a] + logGam[b] + logGam[c] + logGam[d] + logGam[n]));
    }
    
    /// <summary>
    /// Computes the inter-quartile range of a DoubleVector.
    /// </summary>
    /// <param name="data">data vector.</param>
    /// <returns>Inter-quartile range of <code>data</code></returns>
    public static double InterquartileRange( DoubleVector data )
    {
        DoubleVector sortedData = StatsFunctions.Sort(data);
        // For odd lengths, plain 25% and 75% quantiles are used. For example, with 5 sorted values
        // the cut points are 1.0 and 3.0, which are exact elements.
        if (data.Length % 2 != 0)
          return Quantile(sortedData, 0.75) - Quantile(sortedData, 0.25);

        // For even lengths, the lower quartile position becomes (n/2 - 1)/(n - 1) * 0.5. For
        // example, with n = 4 that is (1/3) * 0.5 ≈ 0.1667, so the cut point is 0.5, midway
        // between elements 0 and 1. The upper quartile uses the mirrored position.
        double n = data.Length;
        double lower = n / 2.0 - 1.0;
        double upper = n - 1.0;
        double percentage = 0.5;
        double interpolation = (lower / upper) * percentage;
        return Quantile(sortedData, 1 - interpolation) - Quantile(sortedData, interpolation);
    }

    private static double Quantile( DoubleVector data, double percent )
    {
        // Data must already be sorted and non-empty. With an empty array, cutPoint is negative and
        // the indexing throws.
        double cutPoint = percent * (data.Length - 1);
        int floor = (int)Math.Floor(cutPoint);
        int ceiling = (int)Math.Ceiling(cutPoint);

        if (floor == ceiling)
            return data[floor];
        else
            return data[floor] + (cutPoint - floor) * (data[ceiling] - data[floor]);
    }

    /// <summary>
    /// Computes the inter quartile range for a vector of doubles.
    /// </summary>
    /// <param name="data">data vector.</param>
    /// <returns>Inter quartile range</returns>
    public static double InterquartileRange(double[] data)
    {
        double[] sortedData = StatsFunctions.Sort(data);
        if (data.Length % 2 != 0)
            return Quantile(sortedData, 0.75) - Quantile(sortedData, 0.25);

        double n = data.Length;
        double lower = n / 2.0 - 1.0;
        double upper = n - 1.0;
        double percentage = 0.5;
        double interpolation = (lower / upper) * percentage;
        return Quantile(sortedData, 1 - interpolation) - Quantile(sortedData, interpolation);
    }

    private static double Quantile(double[] data, double percent)
    {
        double cutPoint = percent * (data.Length - 1);
        int floor = (int)Math.Floor(cutPoint);
        int ceiling = (int)Math.Ceiling(cutPoint);

        if (floor == ceiling)
            return data[floor];
        else
            return data[floor] + (cutPoint - floor) * (data[ceiling] - data[floor]);
    }

    /// <summary>
    /// Computes the inter quartile range for a vector of integers.
    /// </summary>
    /// <param name="data">data vector.</param>
    /// <returns>Inter quartile range</returns>
    public static double InterquartileRange(int[] data)
    {
        int[] sortedData = StatsFunctions.Sort(data);
        if (data.Length % 2 != 0)
            return Quantile(sortedData, 0.75) - Quantile(sortedData, 0.25);

        double n = data.Length;
        double lower = n / 2.0 - 1.0;
        double upper = n - 1.0;
        double percentage = 0.5;
        double interpolation = (lower / upper) * percentage;
        return Quantile(sortedData, 1 - interpolation) - Quantile(sortedData, interpolation);
    }

    private static double Quantile(int[] data, double percent)
    {
        double cutPoint = percent * (data.Length - 1);
        int floor = (int)Math.Floor(cutPoint);
        int ceiling = (int)Math.Ceiling(cutPoint);

        if (floor == ceiling)
            return data[floor];
        else
            return data[floor] + (cutPoint - floor) * ((double)data[ceiling] - (double)data[floor]);
    }

    /// <summary>
    /// Computes the inter quartile range of a data column.
    /// </summary>
    /// <param name="data">data vector.</param>
    /// <returns>Inter quartile range</returns>
    public static double InterquartileRange(IDFColumn data)
    {
        // Numeric and integer columns are sorted as columns. Any other column type is first
        // converted to a DoubleVector and goes through the vector overload.
        if (data is DFNumericColumn || data is DFIntColumn)
        {
            IDFColumn sortedData = Sort(data);
            if (data.Count % 2 != 0)
                return Quantile(sortedData, 0.75) - Quantile(sortedData, 0.25);

            double n = data.Count;
            double lower = n / 2.0 - 1.0;
            double upper = n - 1.0;
            double percentage = 0.5;
            double interpolation = (lower / upper) * percentage;
            return Quantile(sortedData, 1 - interpolation) - Quantile(sortedData, interpolation);
        }
        else
        {
            DoubleVector vec = new DoubleVector(data.Count);
            try
            {
                for (int i = 0; i < data.Count; i++)
                {
                    vec[i] = ConvertToDouble(data[i]);
                }
            }
            catch (FormatException ex)
            {
                throw new ColumnConversionException("InterquartileRange", statsFunctionsType, ex);
            }
            return InterquartileRange(vec);
        }
    }

    private static double Quantile(IDFColumn data, double percent)
    {
        double cutPoint = percent * (data.Count - 1);
        int floor = (int)Math.Floor(cutPoint);
        int ceiling = (int)Math.Ceiling(cutPoint);
        if (data is DFNumericColumn)
        {
            if (floor == ceiling)
                return (double)data[floor];
            else
                return (double)data[floor] + (cutPoint - floor) * ((double)data[ceiling] - (double)data[floor]);
        }
        else
        {
            // Non-numeric columns that reach this point are integer columns, as guaranteed by the
            // type check in the caller. Their values are unboxed as int and then interpolated in
            // double.
            if (floor == ceiling)
                return (int)data[floor];
            else
                return (int)data[floor] + (cutPoint - floor) * ((int)data[ceiling] - (int)data[floor]);
        }
    }

    #endregion Miscellaneous Functions

    #region Kurtosis

    /// <summary><para>
    /// Calculates the kurtosis of a set of data.</para>
    /// <para>
    /// The value returned is the Pearson's measure of kurtosis
    /// <latex>
    /// b_2  = \frac{\displaystyle \frac{1}{N} \sum_{i=1}^N \displaystyle( x_i -
    /// \displaystyle \overline{x} )^4}{ \sigma^4 },
    /// </latex>
    /// where <latex>N</latex> is the sample size, <latex>\sigma</latex>
    /// the standard deviation and <latex>\overline{x}</latex> the mean. <a
    /// href=http://www.itl.nist.gov/div898/software/dataplot/refman2/auxillar/kurtosis.htm>
    /// NIST</a> notes that this measure, aka Pearson's measure, is inherently
    /// biased.</para>
    /// <para>
    /// g<sub>2</sub> values will be biased if <c>type</c> is set to
    /// <see cref="BiasType.Biased"/>. Alternatively, an unbiased g<sub>2</sub> may
    /// be calculated.  From the help for UNIX SAS PROC MEANS <a
    /// href=http://www.id.unizh.ch/software/unix/statmath/sas/sasdoc/stat/chap28/sect15.htm>
    /// see here</a> unbiased sample kurtosis is documented as:
    /// <latex>
    /// G_2  = \frac
    /// {
    /// {n(n + 1)}
    /// }{
    /// {(n - 1)(n - 2)(n - 3)}
    /// } \cdot
    /// b_2 -
    /// \frac{
    /// {3(n - 1)^2}
    /// }{
    /// {(n - 2)(n - 3)}
    /// }
    /// </latex>
    /// where <latex>n</latex> is the number of samples. 
    /// </para>
    /// </summary>
    /// <param name="data">data set whose kurtosis is to be computed</param>
    /// <param name="type">Indicates <see cref="BiasType.Biased"/> or <see
    /// cref="BiasType.Unbiased"/> sample kurtosis. SAS documentation
    /// cites <see cref="BiasType.Unbiased"/> results as matching
    /// "other statistics packages".</param>
    /// <returns>kurtosis of a data set</returns>
    public static double Kurtosis( DoubleVector data, BiasType type )
    {
      // Fewer than four values would make the (n - 3) denominator of the unbiased correction zero.
      // The same minimum is enforced for the biased case too.
      if (data.Length < 4)
      {
        throw new InvalidArgumentException(
          "Kurtosis requires at least four elements.");
      }

      double sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += data[i];
      }
      double mean = sum / data.Length;

      double xprt = 0;
      double xprt2 = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        double diff = data[i] - mean;
        xprt += diff * diff;
        xprt2 += Math.Pow( diff, 4 );
      }

      double qt;
      if ( type == BiasType.Biased )
      {
        // This is the second central moment. The Biased path divides by n and the Unbiased path by
        // n - 1. The later formula uses this moment squared.
        qt = xprt / data.Length;
      }
      else // (type == Unbiased)
      {
        qt = xprt / ( data.Length - 1 );
      }
      // skwValue is the sum of fourth powers divided by the squared variance, which is n times b2
      // in the biased case. If all values are equal, this is 0/0 and the result is NaN.
      double skwValue = xprt2 / ( qt * qt );

      double n = data.Length;
      double skw;
      if ( type == BiasType.Unbiased )
      {
      double numer = n * (n + 1);
      double denom = ( n - 1 ) * ( n - 2 ) * ( n - 3 );
        double factor = 3.0 * ( n - 1 ) * ( n - 1 ) 
                             /
                             ( ( n - 2 ) * ( n - 3 ) );
        // The n - 3 term in the denominator is why at least four elements are required. With n =
        // 4, numer/denom = 20/6 and factor = 27/2.
        skw = ( numer / denom ) * skwValue - factor; 
      }
      else // (type == Biased)
      {
        // Dividing by n gives b2. Subtracting 3 makes the result excess kurtosis, so normal data
        // comes out near 0.
        skw = skwValue / n - 3;
      }

      return skw;
    }

    /// <summary>
    /// Kurtosis of a vector (double).
    /// </summary>
    /// <param name="data">data to examine</param>
    /// <param name="type">BiasType</param>
    /// <returns>Kurtosis</returns>
    public static double Kurtosis( double[] data, BiasType type )
    {
      if (data.Length < 4)
      {
        throw new InvalidArgumentException(
          "Kurtosis requires at least four elements.");
      }

      double sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += data[i];
      }
      double mean = sum / data.Length;

      double xprt = 0;
      double xprt2 = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        double diff = data[i] - mean;
        xprt += diff * diff;
        xprt2 += Math.Pow( diff, 4 );
      }

      double qt;
      if ( type == BiasType.Biased )
      {
        qt = xprt / data.Length;
      }
      else // (type == Unbiased)
      {
        qt = xprt / ( data.Length - 1 );
      }
      double skwValue = xprt2 / ( qt * qt );

      double n = data.Length;
      double skw;
      if ( type == BiasType.Unbiased )
      {
        double numer = n * (n + 1);
        double denom = ( n - 1 ) * ( n - 2 ) * ( n - 3 );
        double factor = 3.0 * ( n - 1 ) * ( n - 1 )
                             /
                             ( ( n - 2 ) * ( n - 3 ) );
        skw = ( numer / denom ) * skwValue - factor;
      }
      else // (type == Biased)
      {
        skw = skwValue / n - 3;
      }

      return skw;
    }

    /// <summary>
    /// Kurtosis of a vector (int).
    /// </summary>
    /// <param name="data">data to examine</param>
    /// <param name="type">BiasType</param>
    /// <returns>Kurtosis</returns>
    public static double Kurtosis( int[] data, BiasType type )
    {
      // Integer data is widened to double and handed to the double[] overload, which applies the
      // same checks and formula.
      double[] temp = new double[data.Length];
      for (int i = 0; i < data.Length; i++)
      {
        temp[i] = (double)data[i];
      }
      return Kurtosis( temp, type );
    }

    /// <summary>
    /// Computes the kurtosis of a column
    /// </summary>
    /// <param name="data">column of interest</param>
    /// <param name="type">BiasType</param>
    /// <returns>Kurtosis</returns>
    public static double Kurtosis( IDFColumn data, BiasType type )
    {
      if (data.Count < 4)
      {
        throw new InvalidArgumentException(
          "Kurtosis requires at least four elements.");
      }

      double sum = 0;
      double xprt = 0;
      double xprt2 = 0;

      if (data is DFNumericColumn)
      {
        DFNumericColumn ndata = (DFNumericColumn)data;

        for (int i = 0; i < ndata.Count; i++)
        {
          sum += ndata[i];
        }
        double mean = sum / ndata.Count;

        for (int i = 0; i < ndata.Count; i++)
        {
          double diff = ndata[i] - mean;
          xprt += diff * diff;
          xprt2 += Math.Pow(diff, 4);
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn idata = (DFIntColumn)data;
        for (int i = 0; i < idata.Count; i++)
        {
          sum += idata[i];
        }
        double mean = sum / idata.Count;

        for (int i = 0; i < idata.Count; i++)
        {
          double diff = idata[i] - mean;
          xprt += diff * diff;
          xprt2 += Math.Pow(diff, 4);
        }
      }
      else
      {
        // Other column types are converted with ConvertToDouble, which is called twice per
        // element. A FormatException in either pass is rethrown as a ColumnConversionException.
        try 
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            sum += ConvertToDouble(data[i]);
          }
          double mean = sum / data.Count;

          for ( int i = 0; i < data.Count; i++ )
          {
            double diff = ConvertToDouble(data[i]) - mean;
            xprt += diff * diff;
            xprt2 += Math.Pow( diff, 4 );
          }
        }
        catch (FormatException ex)
        {
          throw new ColumnConversionException("Kurtosis", statsFunctionsType, ex);
        }
      }

      double qt;
      if ( type == BiasType.Biased )
      {
        qt = xprt / data.Count ;
      }
      else // (type == Unbiased)
      {
        qt = xprt / ( data.Count - 1 );
      }
      double skwValue = xprt2 / ( qt * qt );

      double n = data.Count;
      double skw;
      if ( type == BiasType.Unbiased )
      {
      double numer = n * (n + 1);
      double denom = ( n - 1 ) * ( n - 2 ) * ( n - 3 );
        double factor = 3.0 * ( n - 1 ) * ( n - 1 ) 
                             /
                             ( ( n - 2 ) * ( n - 3 ) );
        skw = ( numer / denom ) * skwValue - factor; 
      }
      else // (type == Biased)
      {
        skw = skwValue / n - 3;
      }

      return skw;
    }

    /// <summary>
    /// Computes kurtosis using a default BiasType which can be controlled in
    /// <see cref="StatsSettings"/>
    /// </summary>
    /// <param name="data">DoubleVector</param>
    /// <returns>Kurtosis</returns>
    public static double Kurtosis( DoubleVector data )
    {
      return Kurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Calculates the kurtosis of a vector of doubles using a default BiasType
    /// which can be controlled in <see cref="StatsSettings"/>
    /// </summary>
    /// <param name="data">A vector of doubles to examine</param>
    /// <returns>Kurtosis</returns>
    public static double Kurtosis( double[] data )
    {
      return Kurtosis( data, StatsSettings.Bias );
    }

   /// <summary>
    /// Calculates the kurtosis of a vector of integers using a default BiasType
    /// which can be controlled in <see cref="StatsSettings"/>
   /// </summary>
   /// <param name="data">A vector of integers to examine</param>
   /// <returns>Kurtosis</returns>
    public static double Kurtosis( int[] data )
    {
      return Kurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Calculates the kurtosis of a column using a default BiasType which can be
    /// controlled in <see cref="StatsSettings"/>
    /// </summary> 
    /// <param name="data">Column of interest</param>
    /// <returns>Kurtosis</returns>
    public static double Kurtosis( IDFColumn data )
    {
      return Kurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the kurtosis of a DoubleVector that contains NaN values using a default BiasType which can be
    /// controlled in <see cref="StatsSettings"/>
    /// </summary>
    /// <param name="data">A double vector containing NaN values</param>
    /// <returns>Kurtosis</returns>
    public static double NaNKurtosis( DoubleVector data )
    {
      return NaNKurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the kurtosis of a double array that contains NaN values using a default BiasType which can be
    /// controlled in <see cref="StatsSettings"/>
    /// </summary>
    /// <param name="data">A double array containing NaN values</param>
    /// <returns>Kurtosis</returns>
    public static double NaNKurtosis( double[] data )
    {
      return NaNKurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the kurtosis of a data column that contains missing value flags using a default BiasType which can be
    /// controlled in <see cref="StatsSettings"/>
    /// </summary>
    /// <param name="data">A data column containing missing value flags</param>
    /// <returns>Kurtosis</returns>
    public static double NaNKurtosis( IDFColumn data )
    {
      return NaNKurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the kurtosis of a DoubleVector that contains NaN values.
    /// </summary>
    /// <param name="data">A double vector containing NaN values</param>
    /// <param name="type">Indicates <see cref="BiasType.Biased"/> or 
    /// <see cref="BiasType.Unbiased"/> sample kurtosis. SAS documentation
    /// cites <see cref="BiasType.Unbiased"/> results as matching "other 
    /// statistics packages".</param>
    /// <returns>Kurtosis</returns>
    /// <exception cref="InvalidArgumentException">Thrown if data contains fewer than
    /// 4 non-NaN elements.</exception>
    public static double NaNKurtosis( DoubleVector data, BiasType type )
    {
      // Only non-NaN entries count. Both the four-element minimum and n in the bias corrections
      // apply to the valid count, not to data.Length.
      ArrayList indexList = new ArrayList();
      for (int i = 0; i < data.Length; i++)
      {
        if (!Double.IsNaN(data[i]))
          indexList.Add(i);
      }
      if (indexList.Count < 4)
      {
        throw new InvalidArgumentException("NaNKurtosis requires at least four non-NaN elements.");
      }

      double sum = 0;
      for (int i = 0; i < indexList.Count; i++)
      {
        sum += data[(int)indexList[i]];
      }
      double mean = sum / (double)indexList.Count;

      double xprt = 0;
      double xprt2 = 0;
      for (int i = 0; i < indexList.Count; i++)
      {
        double diff = data[(int)indexList[i]] - mean;
        xprt += diff * diff;
        xprt2 += Math.Pow( diff, 4 );
      }

      double qt;
      if ( type == BiasType.Biased )
      {
        qt = xprt / (double)indexList.Count;
      }
      else // (type == Unbiased)
      {
        qt = xprt / (double)(indexList.Count - 1);
      }
      double skwValue = xprt2 / (qt * qt);

      double n = (double)indexList.Count;
      double skw;
      if ( type == BiasType.Unbiased )
      {
        double numer = n * (n + 1);
        double denom = (n - 1) * (n - 2) * (n - 3);
        double factor = 3.0 * (n - 1) * (n - 1)
                             /
                             ((n - 2) * (n - 3));
        skw = ( numer / denom ) * skwValue - factor; 
      }
      else // (type == Biased)
      {
        skw = skwValue / n - 3;
      }

      return skw;
    }
    #endregion Kurtosis
  }
}
