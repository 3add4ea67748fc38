using System;
using System.Collections;
using System.Threading.Tasks;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

#region StatsFunctions Class

/// <summary>
/// Static methods of statistical methods and measures.
/// </summary>
/// 
/// <threadsafety static="true"/>
/// 
public partial class StatsFunctions : NMathFunctions
{
  /// <summary>
  /// Counts how often each distinct value occurs. Keys are the boxed values and values are their
  /// int counts. Empty input gives an empty dictionary.
  /// </summary>
  public static IDictionary Counts( System.Int32[] data )
  {
    IDictionary counts = new Hashtable();

    for ( int i = 0; i < data.Length; i++ )
    {
      int instances = 1;

      // The first occurrence is added with a count of 1. Each later occurrence unboxes the stored
      // count, increments it and stores it back.
      if ( counts.Contains( data[i] ) )
      {
        instances = (int)counts[data[i]];
        instances++;
        counts[data[i]] = instances;
      }
      else
      {
        counts.Add( data[i], instances );
      }
    }

    return counts;
  }




  /// <summary>
  /// Counts distinct column entries using each entry's own equality and hash code as the key, and
  /// missing entries are counted as values like any other. For example, entries {a, b, a} give a →
  /// 2 and b → 1.
  /// </summary>
  public static IDictionary Counts( IDFColumn data )
  {
    IDictionary counts = new Hashtable();

    int i = 0;
    while ( i < data.Count )
    {
      int instances = 1;

      if ( counts.Contains( data[i] ) )
      {
        instances = (int)counts[data[i]];
        instances++;
        counts[data[i]] = instances;
      }
      else
      {
        counts.Add( data[i], instances );
      }

      i++;
    }

    return counts;
  }




  #region Covariance

  #region Covariance with respect to BiasType.StatsSettings
  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <returns>Covariance computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static System.Single Covariance( FloatVector data1,
    FloatVector data2 )
  {
    return Covariance( data1, data2, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <returns>Covariance computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static System.Double Covariance( DoubleVector data1,
    DoubleVector data2 )
  {
    return Covariance( data1, data2, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <returns>Covariance computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static System.Double Covariance( System.Double[] data1,
    System.Double[] data2 )
  {
    return Covariance( data1, data2, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <returns>Covariance computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static System.Double Covariance( System.Int32[] data1,
    System.Int32[] data2 )
  {
    return Covariance( data1, data2, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <returns>Covariance computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static System.Double Covariance( IDFColumn data1, IDFColumn data2 )
  {
    return Covariance( data1, data2, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance of two populations or samples containing
  /// positions with non-double.NaN entries.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <returns> Covariance computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/> over values of
  /// data1 and data2 for each position where neither entry is NaN.
  /// </returns> 
  public static Double NaNCovariance( DoubleVector data1, DoubleVector data2 )
  {
    return NaNCovariance( data1, data2, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance of two populations or samples containing
  /// missing values.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <returns> Covariance computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/> over values of
  /// data1 and data2 for each position where neither entry is NaN.
  /// </returns> 
  public static System.Double NaNCovariance( System.Double[] data1,
    System.Double[] data2 )
  {
    return NaNCovariance( data1, data2, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance of two populations or samples containing
  /// missing values.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <returns> Covariance computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/> over values of
  /// data1 and data2 for each position where neither entry is NaN.
  /// </returns> 
  public static System.Double NaNCovariance( IDFColumn data1, IDFColumn data2 )
  {
    return NaNCovariance( data1, data2, StatsSettings.Bias );
  }
  #endregion


  #region Covariance with respect to given BiasType
  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <param name="type">Use <see cref="CenterSpace.NMath.Stats.BiasType.N"/>
  /// if the two arrays are populations; <see
  /// cref="CenterSpace.NMath.Stats.BiasType.N_1"/> if they are
  /// samples.</param>
  /// <returns>Covariance computed according to the bias parameter.</returns>
  public static System.Single Covariance( FloatVector data1,
    FloatVector data2, BiasType type )
  {
    // The lengths must match and be non-zero. With length 1 and BiasType.N_1 the divisor below is
    // zero, which is not checked.
    if ( data1.Length != data2.Length )
    {
      throw new MismatchedSizeException( "Covariance", data1.Length, 
        data2.Length );
    }
    if ( data1.Length == 0 )
    {
      throw new InvalidArgumentException(
        "Data in covariance method has zero length."
      );
    }

    // Two passes are used: the means first, then the sum of products of deviations. This avoids
    // the cancellation that the single-pass formula sum(xy) − n·x̄·ȳ suffers with large means.
    System.Single sum1 = 0;
    System.Single sum2 = 0;
    for ( int i = 0; i < data1.Length; i++ )
    {
      sum1 += data1[i];
      sum2 += data2[i];
    }

    // Because the lengths are equal, data2.Length and data1.Length are interchangeable here.
    System.Single mean1 = sum1 / data1.Length;
    System.Single mean2 = sum2 / data2.Length;

    System.Single sumOfCrossProducts = 0;
    for ( int i = 0; i < data1.Length; i++ )
    {
      sumOfCrossProducts += ( data1[i] - mean1 ) * ( data2[i] - mean2 );
    }

    System.Single normedCov;
    if ( type == BiasType.Biased )
    {
      normedCov = sumOfCrossProducts / data1.Length;
    }
    else  // BiasType.N_1
    {
      normedCov = sumOfCrossProducts / ( data1.Length - 1 );
    }

    return normedCov;
  }




  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <param name="type">Use <see cref="CenterSpace.NMath.Stats.BiasType.N"/>
  /// if the two arrays are populations; <see
  /// cref="CenterSpace.NMath.Stats.BiasType.N_1"/> if they are
  /// samples.</param>
  /// <returns>Covariance computed according to the bias parameter.</returns>
  public static System.Double Covariance( DoubleVector data1,
    DoubleVector data2, BiasType type )
  {
    if ( data1.Length != data2.Length )
    {
      throw new MismatchedSizeException( "Covariance", data1.Length, 
        data2.Length );
    }
    if ( data1.Length == 0 )
    {
      throw new InvalidArgumentException(
        "Data in covariance method has zero length."
      );
    }

    System.Double sum1 = 0;
    System.Double sum2 = 0;
    for ( int i = 0; i < data1.Length; i++ )
    {
      sum1 += data1[i];
      sum2 += data2[i];
    }

    System.Double mean1 = sum1 / data1.Length;
    System.Double mean2 = sum2 / data2.Length;

    System.Double sumOfCrossProducts = 0;
    for ( int i = 0; i < data1.Length; i++ )
    {
      sumOfCrossProducts += ( data1[i] - mean1 ) * ( data2[i] - mean2 );
    }

    System.Double normedCov;
    if ( type == BiasType.Biased )
    {
      normedCov = sumOfCrossProducts / data1.Length;
    }
    else  // BiasType.N_1
    {
      normedCov = sumOfCrossProducts / ( data1.Length - 1 );
    }

    return normedCov;
  }




  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <param name="type">Use <see cref="CenterSpace.NMath.Stats.BiasType.N"/>
  /// if the two arrays are populations; <see
  /// cref="CenterSpace.NMath.Stats.BiasType.N_1"/> if they are
  /// samples.</param>
  /// <returns>Covariance computed according to the bias parameter.</returns>
  public static System.Double Covariance( System.Double[] data1,
    System.Double[] data2, BiasType type )
  {
    if ( data1.Length != data2.Length )
    {
      throw new MismatchedSizeException( "Covariance", data1.Length,
        data2.Length );
    }
    if ( data1.Length == 0 )
    {
      throw new InvalidArgumentException(
        "Data in covariance method has zero length."
      );
    }

    System.Double sum1 = 0;
    System.Double sum2 = 0;
    for ( int i = 0; i < data1.Length; i++ )
    {
      sum1 += data1[i];
      sum2 += data2[i];
    }

    System.Double mean1 = sum1 / data1.Length;
    System.Double mean2 = sum2 / data2.Length;

    System.Double sumOfCrossProducts = 0;
    for ( int i = 0; i < data1.Length; i++ )
    {
      sumOfCrossProducts += ( data1[i] - mean1 ) * ( data2[i] - mean2 );
    }

    System.Double normedCov;
    if ( type == BiasType.Biased )
    {
      normedCov = sumOfCrossProducts / data1.Length;
    }
    else  // BiasType.N_1
    {
      normedCov = sumOfCrossProducts / ( data1.Length - 1 );
    }

    return normedCov;
  }




  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <param name="type">Use <see cref="CenterSpace.NMath.Stats.BiasType.N"/>
  /// if the two arrays are populations; <see
  /// cref="CenterSpace.NMath.Stats.BiasType.N_1"/> if they are
  /// samples.</param>
  /// <returns>Covariance computed according to the bias parameter.</returns>
  public static System.Double Covariance( System.Int32[] data1,
    System.Int32[] data2, BiasType type )
  {
    if ( data1.Length != data2.Length )
    {
      throw new MismatchedSizeException( "Covariance", data1.Length,
        data2.Length );
    }
    if ( data1.Length == 0 )
    {
      throw new InvalidArgumentException(
        "Data in covariance method has zero length.");
    }

    // Integer inputs are accumulated in double, so adding many large ints cannot overflow Int32.
    System.Double sum1 = 0;
    System.Double sum2 = 0;
    for ( int i = 0; i < data1.Length; i++ )
    {
      sum1 += data1[i];
      sum2 += data2[i];
    }

    System.Double mean1 = sum1 / data1.Length;
    System.Double mean2 = sum2 / data2.Length;

    System.Double sumOfCrossProducts = 0;
    for ( int i = 0; i < data1.Length; i++ )
    {
      sumOfCrossProducts += ( data1[i] - mean1 ) * ( data2[i] - mean2 );
    }

    System.Double normedCov;
    if ( type == BiasType.Biased )
    {
      normedCov = sumOfCrossProducts / data1.Length;
    }
    else  // BiasType.N_1
    {
      normedCov = sumOfCrossProducts / ( data1.Length - 1 );
    }

    return normedCov;
  }




  /// <summary>
  /// Computes the covariance of two populations or samples.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <param name="type">Use <see cref="CenterSpace.NMath.Stats.BiasType.N"/>
  /// if the two arrays are populations; <see
  /// cref="CenterSpace.NMath.Stats.BiasType.N_1"/> if they are
  /// samples.</param>
  /// <returns>Covariance computed according to the bias parameter.</returns>
  public static System.Double Covariance( IDFColumn data1, IDFColumn data2,
    BiasType type )
  {
    if ( data1.Count != data2.Count )
    {
      throw new MismatchedSizeException( "Covariance", data1.Count,
        data2.Count );
    }
    if ( data1.Count == 0 )
    {
      throw new InvalidArgumentException(
        "Data in Covariance method has zero length."
      );
    }

    // The lengths are checked equal above, so one size serves both columns.
    int size = data1.Count;
    double sum1 = 0;
    double sum2 = 0;
    double mean1, mean2;
    double sumOfCrossProducts = 0;


    // Six typed paths cover the numeric and int column pairings, so the common cases avoid
    // per-element conversion. Only paths that convert through ConvertToDouble catch
    // FormatException.
    if ( data1 is DFNumericColumn )
    {
      DFNumericColumn dataNumeric1 = (DFNumericColumn)data1;

      if ( data2 is DFNumericColumn )
      {
        DFNumericColumn dataNumeric2 = (DFNumericColumn)data2;

        for ( int i = 0; i < size; i++ )
        {
          sum1 += dataNumeric1[i];
          sum2 += dataNumeric2[i];
        }
        mean1 = sum1 / size;
        mean2 = sum2 / size;

        for ( int i = 0; i < size; i++ )
        {
          sumOfCrossProducts += ( dataNumeric1[i] - mean1 ) *
            ( dataNumeric2[i] - mean2 );
        }
      }
      else if ( data2 is DFIntColumn )
      {
        DFIntColumn dataInt2 = (DFIntColumn)data2;

        for ( int i = 0; i < size; i++ )
        {
          sum1 += dataNumeric1[i];
          sum2 += dataInt2[i];
        }
        mean1 = sum1 / size;
        mean2 = sum2 / size;

        for ( int i = 0; i < size; i++ )
        {
          sumOfCrossProducts += ( dataNumeric1[i] - mean1 ) *
            ( dataInt2[i] - mean2 );
        }
      }
      else
      {
        // A FormatException from ConvertToDouble is wrapped so the caller sees which statistic
        // failed.
        try
        {
          for ( int i = 0; i < size; i++ )
          {
            sum1 += dataNumeric1[i];
            sum2 += ConvertToDouble( data2[i] );
          }
          mean1 = sum1 / size;
          mean2 = sum2 / size;

          for ( int i = 0; i < size; i++ )
          {
            sumOfCrossProducts += ( dataNumeric1[i] - mean1 ) *
              ( ConvertToDouble( data2[i] ) - mean2 );
          }
        }
        catch ( FormatException e )
        {
          throw new ColumnConversionException( "Covariance", statsFunctionsType, e );
        }
      }
    }
    else if ( data1 is DFIntColumn )
    {
      DFIntColumn dataInt1 = (DFIntColumn)data1;

      if ( data2 is DFNumericColumn )
      {
        DFNumericColumn dataNumeric2 = (DFNumericColumn)data2;

        for ( int i = 0; i < size; i++ )
        {
          sum1 += dataInt1[i];
          sum2 += dataNumeric2[i];
        }
        mean1 = sum1 / size;
        mean2 = sum2 / size;

        for ( int i = 0; i < size; i++ )
        {
          sumOfCrossProducts += ( dataInt1[i] - mean1 ) *
            ( dataNumeric2[i] - mean2 );
        }
      }
      else if ( data2 is DFIntColumn )
      {
        DFIntColumn dataInt2 = (DFIntColumn)data2;

        for ( int i = 0; i < size; i++ )
        {
          sum1 += dataInt1[i];
          sum2 += dataInt2[i];
        }
        mean1 = sum1 / size;
        mean2 = sum2 / size;

        for ( int i = 0; i < size; i++ )
        {
          sumOfCrossProducts += ( dataInt1[i] - mean1 ) *
            ( dataInt2[i] - mean2 );
        }
      }
      else
      {
        try
        {
          for ( int i = 0; i < size; i++ )
          {
            sum1 += dataInt1[i];
            sum2 += ConvertToDouble( data2[i] );
          }
          mean1 = sum1 / size;
          mean2 = sum2 / size;

          for ( int i = 0; i < size; i++ )
          {
            sumOfCrossProducts += ( dataInt1[i] - mean1 ) *
              ( ConvertToDouble( data2[i] ) - mean2 );
          }
        }
        catch ( FormatException e )
        {
          throw new ColumnConversionException( "Covariance", statsFunctionsType, e );
        }
      }
    }
    else
    {
      // Here data1 is neither numeric nor int, so it is converted per element. The whole block
      // sits in one try because both columns may need conversion.
      try
      {
        if ( data2 is DFNumericColumn )
        {
          DFNumericColumn dataNumeric2 = (DFNumericColumn)data2;

          for ( int i = 0; i < size; i++ )
          {
            sum1 += ConvertToDouble( data1[i] );
            sum2 += dataNumeric2[i];
          }
          mean1 = sum1 / size;
          mean2 = sum2 / size;

          for ( int i = 0; i < size; i++ )
          {
            sumOfCrossProducts += ( ConvertToDouble( data1[i] ) - mean1 ) *
              ( dataNumeric2[i] - mean2 );
          }
        }
        else if ( data2 is DFIntColumn )
        {
          DFIntColumn dataInt2 = (DFIntColumn)data2;

          for ( int i = 0; i < size; i++ )
          {
            sum1 += ConvertToDouble( data1[i] );
            sum2 += dataInt2[i];
          }
          mean1 = sum1 / size;
          mean2 = sum2 / size;

          for ( int i = 0; i < size; i++ )
          {
            sumOfCrossProducts += ( ConvertToDouble( data1[i] ) - mean1 ) *
              ( dataInt2[i] - mean2 );
          }
        }
        else
        {
          for ( int i = 0; i < size; i++ )
          {
            sum1 += ConvertToDouble( data1[i] );
            sum2 += ConvertToDouble( data2[i] );
          }
          mean1 = sum1 / size;
          mean2 = sum2 / size;

          for ( int i = 0; i < size; i++ )
          {
            sumOfCrossProducts += ( ConvertToDouble( data1[i] ) - mean1 ) *
              ( ConvertToDouble( data2[i] ) - mean2 );
          }
        }
      }
      catch ( FormatException e )
      {
        throw new ColumnConversionException( "Covariance", statsFunctionsType, e );
      }
    }

    double normedCov;
    // The divisor is n for BiasType.Biased; any other type uses n − 1.
    if ( type == BiasType.Biased )
    {
      normedCov = sumOfCrossProducts / size;
    }
    else  // BiasType.N_1
    {
      normedCov = sumOfCrossProducts / ( size - 1 );
    }

    return normedCov;
  }




  /// <summary>
  /// Computes the covariance of two populations or samples containing
  /// positions with non-double.NaN entries.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <param name="type">Use <see cref="CenterSpace.NMath.Stats.BiasType.N"/>
  /// if the two arrays are populations; <see
  /// cref="CenterSpace.NMath.Stats.BiasType.N_1"/> if they are
  /// samples.</param>
  /// <returns> Covariance computed according to <paramref
  /// name="type"/> parameter over values of data1 and data2 for each
  /// position where neither entry is NaN.
  /// </returns> 
  public static Double NaNCovariance( DoubleVector data1, DoubleVector data2,
    BiasType type )
  {
    // A length mismatch does not throw here. Only the first min(length1, length2) positions are
    // paired, and the longer tail is ignored.
    int size = data1.Length < data2.Length ? data1.Length : data2.Length;

    ArrayList goodData = new ArrayList();
    for ( int i = 0; i < size; i++ )
    {
      // A position is used only if both entries are non-NaN, so the two means are taken over the
      // same paired positions.
      if ( !Double.IsNaN( data1[i] ) && !Double.IsNaN( data2[i] ) )
      {
        goodData.Add( i );
      }
    }

    // If every pair contains a NaN nothing is left to average. Exactly one good pair passes this
    // check, and with BiasType.N_1 that single pair divides by zero below.
    if ( goodData.Count == 0 )
    {
      throw new InvalidArgumentException(
        "Data in NaNCovariance has zero non-NaN pairs." );
    }

    double sum1 = 0;
    double sum2 = 0;
    for ( int i = 0; i < goodData.Count; i++ )
    {
      // goodData holds boxed ints and must be unboxed to index the vectors.
      sum1 += data1[(int)goodData[i]];
      sum2 += data2[(int)goodData[i]];
    }
    double mean1 = sum1 / goodData.Count;
    double mean2 = sum2 / goodData.Count;

    double sumOfCrossProducts = 0;
    for ( int i = 0; i < goodData.Count; i++ )
    {
      sumOfCrossProducts +=
        ( data1[(int)goodData[i]] - mean1 ) *
        ( data2[(int)goodData[i]] - mean2 );
    }

    double normedCov;
    // The divisor is the count of good pairs, not the input length. Example: 10 positions with 3
    // NaN pairs use 7 or 6.
    if ( type == BiasType.Biased )
      normedCov = sumOfCrossProducts / goodData.Count;
    else  // BiasType.N_1
      normedCov = sumOfCrossProducts / ( goodData.Count - 1 );

    return normedCov;
  }




  /// <summary>
  /// Computes the covariance of two populations or samples containing
  /// missing values.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <param name="type">Use <see cref="CenterSpace.NMath.Stats.BiasType.N"/>
  /// if the two arrays are populations; <see
  /// cref="CenterSpace.NMath.Stats.BiasType.N_1"/> if they are
  /// samples.</param>
  /// <returns> Covariance computed according to <paramref
  /// name="type"/> parameter over values of data1 and data2 for each
  /// position where neither entry is NaN.
  /// </returns> 
  public static System.Double NaNCovariance( System.Double[] data1,
    System.Double[] data2, BiasType type )
  {
    // Only the shorter length is scanned, so differing lengths are tolerated rather than rejected.
    int size = data1.Length < data2.Length ? data1.Length : data2.Length;

    ArrayList goodData = new ArrayList();
    for ( int i = 0; i < size; i++ )
    {
      if ( !Double.IsNaN( data1[i] ) )
      {
        if ( !Double.IsNaN( data2[i] ) )
        {
          goodData.Add( i );
        }
      }
    }

    if ( goodData.Count == 0 )
    {
      throw new InvalidArgumentException(
        "Data in NaNCovariance has zero non-NaN pairs." );
    }

    double sum1 = 0;
    double sum2 = 0;
    for ( int i = 0; i < goodData.Count; i++ )
    {
      sum1 += data1[(int)goodData[i]];
      sum2 += data2[(int)goodData[i]];
    }
    double mean1 = sum1 / goodData.Count;
    double mean2 = sum2 / goodData.Count;

    double sumOfCrossProducts = 0;
    for ( int i = 0; i < goodData.Count; i++ )
    {
      sumOfCrossProducts += ( data1[(int)goodData[i]] - mean1 ) *
        ( data2[(int)goodData[i]] - mean2 );
    }

    double normedCov;
    if ( type == BiasType.Biased )
      normedCov = sumOfCrossProducts / goodData.Count;
    else  // BiasType.N_1
      normedCov = sumOfCrossProducts / ( goodData.Count - 1 );

    return normedCov;
  }




  /// <summary>
  /// Computes the covariance of two populations or samples containing
  /// missing values.
  /// </summary>
  /// <param name="data1">Possibly one of two populations.</param>
  /// <param name="data2">Possibly one of two populations.</param>
  /// <param name="type">Use <see cref="CenterSpace.NMath.Stats.BiasType.N"/>
  /// if the two arrays are populations; <see
  /// cref="CenterSpace.NMath.Stats.BiasType.N_1"/> if they are
  /// samples.</param>
  /// <returns> Covariance computed according to <paramref
  /// name="type"/> parameter over values of data1 and data2 for each
  /// position where neither entry is NaN.
  /// </returns> 
  public static System.Double NaNCovariance( IDFColumn data1,
    IDFColumn data2, BiasType type )
  {
    // Only positions present in both columns are considered. Any tail of the longer column is
    // ignored.
    int size = ( data1.Count < data2.Count ) ? data1.Count : data2.Count;
    int nonMissingCount;
    double sum1 = 0;
    double sum2 = 0;
    double mean1, mean2;
    double sumOfCrossProducts = 0;

    ArrayList goodIndices = new ArrayList();
    for ( int i = 0; i < size; i++ )
    {
      // Missing values are detected per column through IsMissing and not by testing for NaN, so
      // each column type can decide what counts as missing.
      if ( !data1.IsMissing( i ) && !data2.IsMissing( i ) )
        goodIndices.Add( i );
    }

    nonMissingCount = goodIndices.Count;

    if ( nonMissingCount == 0 )
      throw new InvalidArgumentException(
        "Data in NaNCovariance has has zero pairs without missing values."
      );

    // The column types are checked so numeric and int columns are read through typed indexers. Any
    // other type goes through ConvertToDouble, which may throw FormatException.
    if ( data1 is DFNumericColumn )
    {
      DFNumericColumn dataNumeric1 = (DFNumericColumn)data1;

      if ( data2 is DFNumericColumn )
      {
        DFNumericColumn dataNumeric2 = (DFNumericColumn)data2;

        for ( int i = 0; i < nonMissingCount; i++ )
        {
          sum1 += dataNumeric1[(int)goodIndices[i]];
          sum2 += dataNumeric2[(int)goodIndices[i]];
        }
        mean1 = sum1 / nonMissingCount;
        mean2 = sum2 / nonMissingCount;

        for ( int i = 0; i < nonMissingCount; i++ )
        {
          sumOfCrossProducts +=
            ( dataNumeric1[(int)goodIndices[i]] - mean1 ) *
            ( dataNumeric2[(int)goodIndices[i]] - mean2 );
        }
      }
      else if ( data2 is DFIntColumn )
      {
        DFIntColumn dataInt2 = (DFIntColumn)data2;

        for ( int i = 0; i < nonMissingCount; i++ )
        {
          sum1 += dataNumeric1[(int)goodIndices[i]];
          sum2 += dataInt2[(int)goodIndices[i]];
        }
        mean1 = sum1 / nonMissingCount;
        mean2 = sum2 / nonMissingCount;

        for ( int i = 0; i < nonMissingCount; i++ )
        {
          sumOfCrossProducts +=
            ( dataNumeric1[(int)goodIndices[i]] - mean1 ) *
            ( dataInt2[(int)goodIndices[i]] - mean2 );
        }
      }
      else
      {
        try
        {
          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sum1 += dataNumeric1[(int)goodIndices[i]];
            sum2 += ConvertToDouble( data2[(int)goodIndices[i]] );
          }
          mean1 = sum1 / nonMissingCount;
          mean2 = sum2 / nonMissingCount;

          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sumOfCrossProducts +=
              ( dataNumeric1[(int)goodIndices[i]] - mean1 ) *
              ( ConvertToDouble( data2[(int)goodIndices[i]] ) - mean2 );
          }
        }
        catch ( FormatException e )
        {
          // A conversion failure is rethrown as ColumnConversionException, and the original
          // FormatException is kept as the inner exception.
          throw new ColumnConversionException(
            "NaNCovariance", statsFunctionsType, e );
        }
      }
    }
    else if ( data1 is DFIntColumn )
    {
      DFIntColumn dataInt1 = (DFIntColumn)data1;

      if ( data2 is DFNumericColumn )
      {
        DFNumericColumn dataNumeric2 = (DFNumericColumn)data2;

        for ( int i = 0; i < nonMissingCount; i++ )
        {
          sum1 += dataInt1[(int)goodIndices[i]];
          sum2 += dataNumeric2[(int)goodIndices[i]];
        }
        mean1 = sum1 / nonMissingCount;
        mean2 = sum2 / nonMissingCount;

        for ( int i = 0; i < nonMissingCount; i++ )
        {
          sumOfCrossProducts +=
            ( dataInt1[(int)goodIndices[i]] - mean1 ) *
            ( dataNumeric2[(int)goodIndices[i]] - mean2 );
        }
      }
      else if ( data2 is DFIntColumn )
      {
        DFIntColumn dataInt2 = ( DFIntColumn )data2;

        for ( int i = 0; i < nonMissingCount; i++ )
        {
          sum1 += dataInt1[(int)goodIndices[i]];
          sum2 += dataInt2[(int)goodIndices[i]];
        }
        mean1 = sum1 / nonMissingCount;
        mean2 = sum2 / nonMissingCount;

        for ( int i = 0; i < nonMissingCount; i++ )
        {
          sumOfCrossProducts +=
            ( dataInt1[(int)goodIndices[i]] - mean1 ) *
            ( dataInt2[(int)goodIndices[i]] - mean2 );
        }
      }
      else
      {
        try
        {
          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sum1 += dataInt1[(int)goodIndices[i]];
            sum2 += ConvertToDouble( data2[(int)goodIndices[i]] );
          }
          mean1 = sum1 / nonMissingCount;
          mean2 = sum2 / nonMissingCount;

          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sumOfCrossProducts +=
              ( dataInt1[(int)goodIndices[i]] - mean1 ) *
              ( ConvertToDouble( data2[(int)goodIndices[i]]) - mean2 );
          }
        }
        catch ( FormatException e )
        {
          throw new ColumnConversionException( "NaNCovariance", statsFunctionsType, e );
        }
      }
    }
    else
    {
      try
      {
        if ( data2 is DFNumericColumn )
        {
          DFNumericColumn dataNumeric2 = (DFNumericColumn)data2;

          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sum1 += ConvertToDouble( data1[(int)goodIndices[i]] );
            sum2 += dataNumeric2[(int)goodIndices[i]];
          }
          mean1 = sum1 / nonMissingCount;
          mean2 = sum2 / nonMissingCount;

          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sumOfCrossProducts +=
              ( ConvertToDouble( data1[(int)goodIndices[i]] ) - mean1 ) *
              ( dataNumeric2[(int)goodIndices[i]] - mean2 );
          }
        }
        else if ( data2 is DFIntColumn )
        {
          DFIntColumn dataInt2 = (DFIntColumn)data2;

          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sum1 += ConvertToDouble( data1[(int)goodIndices[i]] );
            sum2 += dataInt2[(int)goodIndices[i]];
          }
          mean1 = sum1 / nonMissingCount;
          mean2 = sum2 / nonMissingCount;

          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sumOfCrossProducts +=
              ( ConvertToDouble( data1[(int)goodIndices[i]] ) - mean1 ) *
              ( dataInt2[(int)goodIndices[i]] - mean2 );
          }
        }
        else
        {
          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sum1 += ConvertToDouble( data1[(int)goodIndices[i]] );
            sum2 += ConvertToDouble( data2[(int)goodIndices[i]] );
          }
          mean1 = sum1 / nonMissingCount;
          mean2 = sum2 / nonMissingCount;

          for ( int i = 0; i < nonMissingCount; i++ )
          {
            sumOfCrossProducts +=
              ( ConvertToDouble( data1[(int)goodIndices[i]] ) - mean1 ) *
              ( ConvertToDouble( data2[(int)goodIndices[i]] ) - mean2 );
          }
        }
      }
      catch ( FormatException e )
      {
        throw new ColumnConversionException( "NaNCovariance", statsFunctionsType, e );
      }
    }

    double normedCov;
    if ( type == BiasType.Biased )
    {
      // The divisor counts only complete pairs. With a single complete pair, BiasType.N_1 divides
      // by zero.
      normedCov = sumOfCrossProducts / goodIndices.Count;
    }
    else  // BiasType.N_1
    {
      normedCov = sumOfCrossProducts / ( goodIndices.Count - 1 );
    }

    return normedCov;
  }
  #endregion
  #endregion




  #region Covariance Matrices
  #region Covariance matrix with respect to StatsSettings.Bias
  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <returns>Covariance matrix computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static CenterSpace.NMath.Core.FloatMatrix CovarianceMatrix(
    CenterSpace.NMath.Core.FloatMatrix data )
  { return CovarianceMatrix( data, StatsSettings.Bias ); }




  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <param name="memoized">Memoize result to improve speed.</param>
  /// <returns>Covariance matrix computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static CenterSpace.NMath.Core.FloatMatrix CovarianceMatrix(
    CenterSpace.NMath.Core.FloatMatrix data, bool memoized )
  {
    // The memoized variant builds the deviation matrix once and reuses it for every pair. The
    // direct variant recomputes both means for every pair.
    if ( memoized )
      return CovarianceMatrixMemoized( data, StatsSettings.Bias );
    else
      return CovarianceMatrix( data, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <param name="type">Bias type to use when computing covariances.</param>
  /// <param name="memoized">Memoize result to improve speed.</param>
  /// <returns>Covariance matrix computed according to <paramref
  /// name="type"/>.</returns>
  public static CenterSpace.NMath.Core.FloatMatrix CovarianceMatrix(
    CenterSpace.NMath.Core.FloatMatrix data, BiasType type,
    bool memoized )
  {
    if ( memoized )
      return CovarianceMatrixMemoized( data, type );
    else
      return CovarianceMatrix( data, type );
  }




  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <param name="type">Bias type to use when computing covariances.</param>
  /// <returns>Covariance matrix.</returns>
  public static CenterSpace.NMath.Core.FloatMatrix CovarianceMatrix(
    CenterSpace.NMath.Core.FloatMatrix data, BiasType type )
  {
    // A single observation is rejected because the N − 1 divisor would be zero. Zero rows are not
    // checked here.
    if ( data.Rows == 1 )
    {
      throw new InvalidArgumentException( "Data has one observation." );
    }

    // The result is square in the number of variables (columns), not observations.
    FloatMatrix cov = new FloatMatrix( data.Cols, data.Cols );

    // Each pair of columns is computed once and mirrored across the
    // diagonal.

    Parallel.For( 0, data.Cols, j1 =>
      {
        // Only the lower triangle, including the diagonal, is computed, and each result is written
        // to both cells. Task j1 touches only pairs whose larger index is j1, so every cell has
        // exactly one writer.
        for ( int j2 = 0; j2 <= j1; j2++ )
        {
          cov[j1, j2] = cov[j2, j1] =
            Covariance( data.Col( j1 ), data.Col( j2 ), type );
        }
      }
    );

    return cov;
  }




  public static CenterSpace.NMath.Core.FloatMatrix CovarianceMatrixMemoized(
    CenterSpace.NMath.Core.FloatMatrix data, BiasType type )
  {
    // A single observation is rejected because the N − 1 divisor would be zero. The memoized path
    // shares this rule with the direct one.
    if ( data.Rows == 1 )
    {
      throw new InvalidArgumentException( "Data has one observation." );
    }

    FloatMatrix cov = new FloatMatrix( data.Cols, data.Cols );

    // Slice.All selects every row, so dev[s, j] below is the entire j-th column of deviations.
    Slice s = Slice.All;

    // Column means vector.  Parallel each column average is independent.

    FloatVector colMeans = new FloatVector( data.Cols );

    Parallel.For( 0, data.Cols, j =>
      {
        colMeans[j] = StatsFunctions.Sum( data.Col( j ) );
      }
    );

    // The column sums become means in a single vector division after all parallel sums are done.
    // The division must follow the parallel loop and not run inside it.
    colMeans /= (float)data.Rows;

    // Compute deviations from the mean matrix.  Again the heavy work is split
    // over columns so there are no contention issues between task.

    FloatMatrix dev = new FloatMatrix( data.Rows, data.Cols );

    Parallel.For( 0, data.Cols, j =>
      {
        for ( int i = 0; i < data.Rows; i++ )
        {
          // Each task writes only column j of dev, so no two tasks write the same cell.
          dev[i, j] = data[i, j] - colMeans[j];
        }
      }
    );

    // This is the expensive part of the computation and can also be parallelized.

    Parallel.For( 0, data.Cols, j1 =>
      {
        FloatVector d1 = dev[s, j1];

        for ( int j2 = 0; j2 <= j1; j2++ )
        {
          FloatVector d2 = dev[s, j2];

          // The elementwise product of the two deviation columns, summed, is the sum of
          // cross-products for this pair of columns.
          FloatVector d1times21 = d1 * d2;

          // Each entry is the sum of products of deviations divided by n for BiasType.Biased, and by n
          // − 1 otherwise. Example: with 5 rows and Unbiased the divisor is 4.
          cov[j1, j2] = cov[j2, j1] = Sum( d1times21 ) /
            ( ( type == BiasType.Biased ) ? data.Rows : data.Rows - 1 );
        }
      }
    );

    return cov;
  }




  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <returns>Covariance matrix computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static CenterSpace.NMath.Core.DoubleMatrix CovarianceMatrix(
    CenterSpace.NMath.Core.DoubleMatrix data )
  { return CovarianceMatrix( data, StatsSettings.Bias ); }




  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <param name="memoized">Memoize result to improve speed.</param>
  /// <returns>Covariance matrix computed according to <see
  /// cref="CenterSpace.NMath.Stats.StatsSettings.Bias"/>.</returns>
  public static CenterSpace.NMath.Core.DoubleMatrix CovarianceMatrix(
    CenterSpace.NMath.Core.DoubleMatrix data, bool memoized )
  {
    if ( memoized )
      return CovarianceMatrixMemoized( data, StatsSettings.Bias );
    else
      return CovarianceMatrix( data, StatsSettings.Bias );
  }




  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <param name="type">Bias type to use when computing covariances.</param>
  /// <param name="memoized">Memoize result to improve speed.</param>
  /// <returns>Covariance matrix computed according to <paramref
  /// name="type"/>.</returns>
  public static CenterSpace.NMath.Core.DoubleMatrix CovarianceMatrix(
    CenterSpace.NMath.Core.DoubleMatrix data, BiasType type,
    bool memoized )
  {
    if ( memoized )
      return CovarianceMatrixMemoized( data, type );
    else
      return CovarianceMatrix( data, type );
  }




  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <param name="type">Bias type to use when computing covariances.</param>
  /// <returns>Covariance matrix.</returns>
  public static CenterSpace.NMath.Core.DoubleMatrix CovarianceMatrix(
    CenterSpace.NMath.Core.DoubleMatrix data, BiasType type )
  {
    if ( data.Rows == 1 )
    {
      throw new InvalidArgumentException( "Data has one observation." );
    }

    DoubleMatrix cov = new DoubleMatrix( data.Cols, data.Cols );

    // Each pair of columns is computed once and mirrored across the
    // diagonal.

    Parallel.For( 0, data.Cols, j1 =>
      {
        for ( int j2 = 0; j2 <= j1; j2++ )
        {
          cov[j1, j2] = cov[j2, j1] =
            Covariance( data.Col( j1 ), data.Col( j2 ), type );
        }
      }
    );

    return cov;
  }




  /// <summary>
  /// Computes the covariance matrix of a multivariate data set.
  /// </summary>
  /// <param name="data">Rows are observations, columns are variables.</param>
  /// <param name="type">Bias type to use when computing covariances.</param>
  /// <returns>Covariance matrix.</returns>
  public static CenterSpace.NMath.Core.DoubleMatrix CovarianceMatrixMemoized(
    CenterSpace.NMath.Core.DoubleMatrix data, BiasType type )
  {
    if ( data.Rows == 1 )
    {
      throw new InvalidArgumentException( "Data has one observation." );
    }

    DoubleMatrix cov = new DoubleMatrix( data.Cols, data.Cols );

    Slice s = Slice.All;

    // Column means vector.  Parallel each column average is independent.

    DoubleVector colMeans = new DoubleVector( data.Cols );

    Parallel.For( 0, data.Cols, j =>
      {
        colMeans[j] = StatsFunctions.Sum( data.Col( j ) );
      }
    );

    colMeans /= (double)data.Rows;

    // Compute deviations from the mean matrix.  Again the heavy work is split
    // over columns so there are no contention issues between task.

    DoubleMatrix dev = new DoubleMatrix( data.Rows, data.Cols );

    Parallel.For( 0, data.Cols, j =>
      {
        for ( int i = 0; i < data.Rows; i++ )
        {
          dev[i, j] = data[i, j] - colMeans[j];
        }
      }
    );

    // This is the expensive part of the computation and can also be parallelized.

    Parallel.For( 0, data.Cols, j1 =>
      {
        // The d1 column is taken once per outer index and reused for every inner j2.
        DoubleVector d1 = dev[s, j1];

        for ( int j2 = 0; j2 <= j1; j2++ )
        {
          DoubleVector d2 = dev[s, j2];

          DoubleVector d1times21 = d1 * d2;

          // For BiasType.N_1 this divides by data.Rows − 1, which is why one-row data is rejected
          // above.
          cov[j1, j2] = cov[j2, j1] = Sum( d1times21 ) /
            ( ( type == BiasType.Biased ) ? data.Rows : data.Rows - 1 );
        }
      }
    );

    return cov;
  }
  #endregion
  #endregion




  #region Cronbach's Alpha

  /// <summary>
  /// Returns Cronbach's alpha, an estimate of the reliability of a test.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Cronbach's alpha estimates the reliability of a test from the
  /// individual scores on all the test items.
  /// </para>
  /// <para>
  /// Mathematically, Cronbach's alpha can be expressed as
  /// </para>
  /// <para>
  /// <nmath expression="
  /// \alpha = \frac{ K }{ K - 1 } 
  /// \left [
  /// \frac{ s_{X}^{2} - s_{Y}^{2} }
  /// { s_{X}^{2} }
  /// \right ]
  /// "/>
  /// </para>
  /// <para>
  /// where <nmath expression="K"/> is the number of test items,
  /// <nmath expression="s_{X}^{2}"/> is the total score variance, and
  /// <nmath expression="s_{Y}^{2}"/> is the sum of the individual test item
  /// variances.
  /// </para>
  /// </remarks>
  /// <param name="M">Data: <nmath expression="N \times K"/> matrix where
  /// <nmath expression="N"/> is the sample size (number of test subjects), 
  /// <nmath expression="K"/> is the test length -- the number of items
  /// (questions) on the test, and <nmath expression="m_{ij}"/> is the score
  /// given to subject <nmath expression="i"/> for item <nmath expression="j"/>.
  /// </param>
  /// <returns>Cronbach's alpha.</returns>
  public static System.Single Cronbach( FloatMatrix M )
  {
    // Summing the transpose gives each subject's total score across all items, and the variance of
    // those totals is the total-score variance s_X² in the formula above.
    Single scoreVariance = NMathFunctions.Variance( NMathFunctions.Sum( M.Transpose() ) );
    Single testLength = M.Cols;
    // Example: K = 4, s_X² = 10 and item variances summing to 6 give (4/3) × (10 − 6)/10 ≈ 0.533.
    // A single item (K = 1) divides by zero, and a zero total-score variance also divides by zero.
    return ( testLength / ( testLength - 1 ) ) *
      ( scoreVariance - NMathFunctions.Sum( NMathFunctions.Variance( M ) ) ) / scoreVariance;
  }




  /// <summary>
  /// Returns Cronbach's alpha, an estimate of the reliability of a test.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Cronbach's alpha estimates the reliability of a test from the
  /// individual scores on all the test items.
  /// </para> 
  /// <para>
  /// Mathematically, Cronbach's alpha can be expressed as
  /// </para>
  /// <para>
  /// <nmath expression="
  /// \alpha = \frac{ K }{ K - 1 } 
  /// \left [
  /// \frac{ s_{X}^{2} - s_{Y}^{2} }
  /// { s_{X}^{2} }
  /// \right ]
  /// "/>
  /// </para>
  /// <para>
  /// where <nmath expression="K"/> is the number of test items,
  /// <nmath expression="s_{X}^{2}"/> is the total score variance, and
  /// <nmath expression="s_{Y}^{2}"/> is the sum of the individual test item
  /// variances.
  /// </para>
  /// </remarks>
  /// <param name="M">Data: <nmath expression="N \times K"/> matrix where
  /// <nmath expression="N"/> is the sample size (number of test subjects), 
  /// <nmath expression="K"/> is the test length -- the number of items
  /// (questions) on the test, and <nmath expression="m_{ij}"/> is the score
  /// given to subject <nmath expression="i"/> for item <nmath expression="j"/>.
  /// </param>
  /// <returns>Cronbach's alpha.</returns>
  public static System.Double Cronbach( DoubleMatrix M )
  {
    // Each row of M is a subject and each column an item. Variance(M) is summed below as the
    // per-item variances s_Y², so it must give one variance per column.
    Double scoreVariance = NMathFunctions.Variance( NMathFunctions.Sum( M.Transpose() ) );
    Double testLength = M.Cols;
    return ( testLength / ( testLength - 1 ) ) *
      ( scoreVariance - NMathFunctions.Sum( NMathFunctions.Variance( M ) ) ) / scoreVariance;
  }
  #endregion




  #region Decile

  /// <summary>
  /// Computes <paramref name="decile"/>'th decile of a sample, population, or
  /// distribution.
  /// </summary>
  /// <param name="data">Population or sample data.</param>
  /// <param name="decile">Decile to compute.</param>
  /// <returns><paramref name="decile"/>'th decile of data.</returns>
  public static System.Double Decile( DoubleVector data, int decile )
  {
    // Only the eleven whole deciles from 0 through 10 are accepted. Any other value would produce
    // a rank outside the sorted data.
    if ( decile < 0 || decile > 10 )
      throw new InvalidArgumentException( "Decile must be between zero and ten." );

    // Deciles 0 and 10 are answered from the minimum and maximum without sorting. This gives the
    // same values the interpolation would give at ranks 0 and n − 1.
    if ( decile == 0 )
      return NMathFunctions.MinValue( data );

    if ( decile == 10 )
      return NMathFunctions.MaxValue( data );

    DoubleVector sortedData = NMathFunctions.Sort( data );

    // Linear interpolation between order statistics at rank decile/10 × (n − 1). Example: n = 11
    // and decile 3 give rank 3.0, an exact element; n = 10 and decile 3 give rank 2.7, so the
    // result is sorted[2] + 0.7 × (sorted[3] − sorted[2]).
    double percentile = (double)decile / 10 * ( sortedData.Length - 1 );
    int minNeighbor = (int)Math.Floor( percentile );
    int maxNeighbor = (int)Math.Ceiling( percentile );

    // When the rank is a whole number Floor and Ceiling agree, so the element is returned directly
    // instead of interpolating with a zero weight.
    if ( minNeighbor == maxNeighbor )
      return sortedData[minNeighbor];
    else
      return sortedData[minNeighbor] +
        ( percentile - minNeighbor ) *
        ( sortedData[maxNeighbor] - sortedData[minNeighbor] );
  }




  /// <summary>
  /// Computes <paramref name="decile"/>'th decile of a sample, population, or
  /// distribution.
  /// </summary>
  /// <param name="data">Population or sample data.</param>
  /// <param name="decile">Decile to compute.</param>
  /// <returns><paramref name="decile"/>'th decile of sample, population, or distribution.</returns>
  public static System.Double Decile( System.Double[] data, int decile )
  {
    if ( decile < 0 || decile > 10 )
      throw new InvalidArgumentException( "Decile must be between zero and ten." );

    if ( decile == 0 )
      return MinValue( data );

    if ( decile == 10 )
      return MaxValue( data );

    double[] sortedData = Sort( data );

    // Rank decile/10 × (n − 1) maps decile 0 to the first sorted element and decile 10 to the
    // last. Example: five values and decile 5 give rank 2.0, the middle element.
    double percentile = (double)decile / 10 * ( sortedData.Length - 1 );
    int minNeighbor = (int)Math.Floor( percentile );
    int maxNeighbor = (int)Math.Ceiling( percentile );

    if ( minNeighbor == maxNeighbor )
      return sortedData[minNeighbor];
    else
      return sortedData[minNeighbor] +
        ( percentile - minNeighbor ) *
        ( sortedData[maxNeighbor] - sortedData[minNeighbor] );
  }




  /// <summary>
  /// Computes <paramref name="decile"/>'th decile of a sample, population, or
  /// distribution.
  /// </summary>
  /// <param name="data">Population or sample data.</param>
  /// <param name="decile">Decile to compute.</param>
  /// <returns><paramref name="decile"/>'th decile of sample, population, or distribution.</returns>
  public static System.Double Decile( System.Int32[] data, int decile )
  {
    if ( decile < 0 || decile > 10 )
      throw new InvalidArgumentException( "Decile must be between zero and ten." );

    if ( decile == 0 )
      return MinValue( data );

    if ( decile == 10 )
      return MaxValue( data );

    int[] sortedData = Sort( data );

    // The rank is computed in double so the interpolation weight is kept, and the interpolated
    // result below is a double even though the data are integers.
    double percentile = (double)decile / 10 * ( sortedData.Length - 1 );
    int minNeighbor = (int)Math.Floor( percentile );
    int maxNeighbor = (int)Math.Ceiling( percentile );

    if ( minNeighbor == maxNeighbor )
      return sortedData[minNeighbor];
    else
      return sortedData[minNeighbor] +
        ( percentile - minNeighbor ) *
        ( sortedData[maxNeighbor] - sortedData[minNeighbor] );
  }
  #endregion
}
#endregion

} // namespace CenterSpace.NMath.Stats
