using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Holds the data, the per-column statistics and the result of
  /// <see cref="StatsFunctions.CorrelationMatrix(DoubleMatrix)"/>; each method works on one
  /// column so the columns can be done in parallel.
  /// </summary>
  internal class CorrelationWorker
  {
    /// <summary>The data, one variable per column.</summary>
    public DoubleMatrix Data;

    /// <summary>The correlation of each pair of columns.</summary>
    public DoubleSymmetricMatrix Correlations;

    /// <summary>The (biased) standard deviation of each column.</summary>
    public DoubleVector StandardDeviations;

    /// <summary>The mean of each column.</summary>
    public DoubleVector Means;

    /// <summary>
    /// Computes the mean and standard deviation of column j.
    /// </summary>
    public void ComputeColumnStats( int j )
    {
      double sum = 0.0;
      for( int i = 0; i < Data.Rows; i++ )
        sum += Data[i, j];
      double mean = sum / Data.Rows;

      double squares = 0.0;
      for( int i = 0; i < Data.Rows; i++ )
        squares += ( Data[i, j] - mean ) * ( Data[i, j] - mean );
      Means[j] = mean;
      StandardDeviations[j] = Math.Sqrt( squares / Data.Rows );
    }

    /// <summary>
    /// Fills the correlations of column j with columns j, j+1, ... ; needs the statistics of all
    /// columns.
    /// </summary>
    public void FillCorrelations( int j )
    {
      for( int k = j; k < Data.Cols; k++ )
      {
        double sum = 0.0;
        for( int i = 0; i < Data.Rows; i++ )
          sum += ( Data[i, j] - Means[j] ) * ( Data[i, k] - Means[k] );
        Correlations[j, k] = sum / Data.Rows / ( StandardDeviations[j] * StandardDeviations[k] );
      }
    }
  }
}
