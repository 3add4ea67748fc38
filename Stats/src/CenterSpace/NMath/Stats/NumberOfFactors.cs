using System;
using System.Security.Permissions;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  ///<summary>
  /// Delegates to determine number of factors for factor analysis
  ///</summary>
  [Serializable]
  public class NumberOfFactors
  {
    ///<summary>
    /// Number of factors is all factors computed.
    ///</summary>
    /// 
    public static int SelectAll( DoubleVector eigenvalues,
      DoubleMatrix eigenvectors )
    {
      // Keeps every eigenvalue, so the full component matrix is returned.
      return eigenvalues.Length;
    }

    /// <summary>
    /// Number of factors determined as those corresponding to eigenvalues greater than some threshold.
    /// </summary>
    /// 
    /// <param name="minimumEigenvalue">The minimum eigenvalue.</param>
    /// 
    /// <returns> Function to compute the number of factors.</returns>
    /// 
    public static Func<DoubleVector, DoubleMatrix, int> EigenvaluesGreaterThan( double minimumEigenvalue )
    {
      // The bound method holds the threshold. The delegate therefore carries its own state, and
      // the class is serializable along with it.
      return new GreaterThanMin( minimumEigenvalue ).CountAboveMinimum;
    }

    /// <summary>
    /// Number of factors fixed to a specified value.
    /// </summary>
    ///
    /// <param name="n"> The number of factors to extract.</param>
    ///
    /// <returns> Function to compute the number of factors.</returns>
    /// 
    public static Func<DoubleVector, DoubleMatrix, int> FixedNumber( int n )
    {
      return new FixedNumberOfFactors( n ).CountFixed;
    }

    /// <summary>
    /// Number of factors determined as those corresponding to eigenvalues
    /// greater than a factor of the mean of all the eigenvalues.
    /// </summary>
    /// 
    /// <param name="factor"> The factor.</param>
    ///
    /// <returns> Function to compute the number of factors.</returns>
    /// 
    public static Func<DoubleVector, DoubleMatrix, int> EigenvaluesGreaterThanMean( double factor )
    {
      return new GreaterThanFactorTimesMean( factor ).CountAboveMeanFraction;
    }
  }

  #region Delegate Objects

  [Serializable]
  internal class GreaterThanMin : ICloneable
  {
    private double min_;

    public GreaterThanMin( double min )
    {
      min_ = min;
    }

    public int CountAboveMinimum( DoubleVector eigenvalues, DoubleMatrix eigenvectors )
    {
      int num = 0;

      for( int i = 0; i < eigenvalues.Length; ++i )
      {
        // Counting stops at the first eigenvalue below the minimum, so this relies on the
        // eigenvalues arriving in descending order. An eigenvalue equal to the minimum is kept.
        if( eigenvalues[i] < min_ )
        {
          break;
        }

        ++num;
      }

      return num;
    }

    public Object Clone()
    {
      return new GreaterThanMin( min_ );
    }
  }

  [Serializable]
  internal class FixedNumberOfFactors : ICloneable
  {
    private int n_;

    public FixedNumberOfFactors( int n )
    {
      n_ = n;
    }

    public int CountFixed( DoubleVector eigenvalues, DoubleMatrix eigenvectors )
    {
      // The count is returned unchanged and is not checked against the number of eigenvalues.
      return n_;
    }

    public Object Clone()
    {
      return new FixedNumberOfFactors( n_ );
    }
  }

  [Serializable]
  internal class GreaterThanFactorTimesMean : ICloneable
  {
    private double factor_;

    public GreaterThanFactorTimesMean( double factor )
    {
      factor_ = factor;
    }

    public int CountAboveMeanFraction( DoubleVector eigenvalues, DoubleMatrix eigenvectors )
    {
      // Example: eigenvalues [3, 1, 0.5, 0.5] have a mean of 1.25. A factor of 0.7 gives a minimum
      // of 0.875, so 2 factors are kept.
      double mean = NMathFunctions.Mean( eigenvalues );
      double minimum = factor_ * mean;

      int num = 0;

      for( int i = 0; i < eigenvalues.Length; ++i )
      {
        // The stop-at-first-smaller rule needs descending eigenvalues, as produced by
        // PCFactorExtraction.
        if( eigenvalues[i] < minimum )
        {
          break;
        }

        ++num;
      }

      return num;
    }

    public Object Clone()
    {
      return new GreaterThanFactorTimesMean( factor_ );
    }
  }
  #endregion

}
