using System;
using CenterSpace.NMath.Core;


namespace CenterSpace.NMath.Stats
{
  public class MovingWindowFilter
  {
    public enum BoundaryOption 
    { 
      PadWithZeros, 
      DoNotFilterBoundaryPoints 
    }

    /// <summary>
    /// Field initializers set nL=nR=2 before this body runs, so the default filter has five
    /// coefficients of 0.2 each.
    /// </summary>
    public MovingWindowFilter()
    {
      // Make a moving average filter of window size 5
      coefficients_ = MovingAverageCoefficients(numberLeft_, numberRight_);
    }

    public MovingWindowFilter(int numberLeft, int numberRight, 
      DoubleVector coefficients)
    {
      SetFilterParameters(numberLeft, numberRight, coefficients);
    }

    public int NumberLeft
    {
      get { return numberLeft_; }
    }

    public int NumberRight
    {
      get { return numberRight_; }
    }

    public int WindowWidth
    {
      get { return numberLeft_+ numberRight_ + 1; }
    }

    public int NumberOfCoefficients
    {
      get { return coefficients_.Length; }
    }

    public DoubleVector Coefficients
    {
      get { return coefficients_; }
    }

    /// <summary>
    /// The coefficient vector is stored by reference, not copied, so later changes to it by the
    /// caller affect this filter. The correlator is built from these coefficients, so it must be
    /// dropped whenever they change.
    /// </summary>
    public void SetFilterParameters(int numberLeft, int numberRight, 
      DoubleVector coefficients)
    {
      if (numberLeft < 0 || numberRight < 0)
      {
        string str = string.Format(
          "Number left or number right cannot be negative. " +
          "Found nL = {0} and nR = {1}.", numberLeft, numberRight);
        throw new InvalidArgumentException(str);
      }
      if (coefficients.Length != numberLeft + numberRight + 1)
      {
        throw new InvalidArgumentException(
          "Number of coefficients must be equal to window size." + 
          string.Format(
          " Found window size = {0}, number of coefficients = {1}.",
          (numberLeft + numberRight + 1), coefficients.Length));
      }

      numberLeft_ = numberLeft;
      numberRight_ = numberRight;
      coefficients_ = coefficients;

      // force recalculation of the correlation
      correlation_ = null;
    }

    public DoubleVector Filter(DoubleVector x, BoundaryOption boundaryOpt)
    {
      DoubleVector result = null;
      Filter(x, boundaryOpt, ref result);
      return result;
    }
    /// <summary>Filter series using moving window filter.</summary>
    /// <remarks>
    /// <para>
    /// The moving window applies a local smoothing filter to each point
    /// across the time series, using the values of the points contained within 
    /// the filter window. The filter window is determined by the parameters
    /// <see cref="NumberLeft"/> and <see cref="NumberRight"/>, which determine
    /// the window width, and the <see cref="Coefficients"/> which specify how 
    /// each element of data in the window is combined to form the output 
    /// value.
    /// </para>
    /// <para>
    /// The filter's coefficients  define the extent that each data value 
    /// contributes to the combined result. For example, you might use a simple
    /// moving average where the coefficient vector  has length 
    /// <math>n = numberLeft + numberRight + 1</math>, with equal values, 
    /// <math>c = 1/n</math> for each element.
    /// </para>
    /// <para>
    /// The following table lists some commonly used filters.
    /// </para>
    /// <list type="table">
    /// <listheader>
    ///   <term>Filter</term>
    ///   <term>Description</term>
    /// </listheader>
    /// <item>
    ///   <term><see cref="MovingAverageCoefficients"/></term>
    ///   <term>
    ///   Computes the coefficients for a moving average filter with window of 
    ///   specified size. Each coefficient has value 
    ///   <math>c = 1/(\mathrm{numLeft}+\mathrm{numRight}+1)</math>.
    ///   </term>
    /// </item>
    /// <item>
    ///   <term><see cref="SavitzkyGolayCoefficients"/></term>
    ///   <term>
    ///   Computes the coefficients for a Savitzky-Golay filter with windows of
    ///   a specified size and polynomial degree. The filter approximates the
    ///   value at the center of the filter using a least squares polynomial 
    ///   fit over neighboring points within the window.
    ///   </term>
    /// </item>
    /// </list>
    /// <para>
    /// For input vector <math>x</math>, the filtered output, <math>y</math>,
    /// is the result of correlating the coefficient vector with the input 
    /// data, with the boundaries of the filter coefficient vector shifted 
    /// <see cref="NumberLeft"/> elements to the left of the first element
    /// of the input vector and <see cref="NumberRight"/> elements to the
    /// right of the last element of the input vector.
    /// More precisely, the output, <math>y</math>, has <math>m</math> elements where 
    /// <math>m = n_C + n_x - 1</math>, <math>n_C</math> is the length of 
    /// <see cref="Coefficients"/>, and <math>n_x</math> is the length of the input 
    /// <math>x</math>. The result is defined as 
    /// <img src="Correlation_Rxy_M_x_yt_A2c.gif"/>
    /// where <math>c_i = \mathrm{Coefficients}(i)</math>, and 
    /// <math>n_L = \mathrm{numberLeft}</math> and <math>n_R = \mathrm{numberRight}</math>.
    /// </para>
    /// </remarks>
    public void Filter(DoubleVector x, BoundaryOption boundaryOpt, 
      ref DoubleVector filteredData)
    {
      // The length of the result of the correlation is 
      //   x.Length + coefficients.Length - 1
      int tempLength = coefficients_.Length - 1 + x.Length;
      
      // If we need a different size result, make one
      if (work_ == null || work_.Length != tempLength)
      { 
        // The correlator depends on the input length, so it must be rebuilt together with the
        // buffer.
        work_ = new DoubleVector(tempLength);
        correlation_ = null;
      }
      
      // If we need a new correlator, make one
      if (correlation_ == null)
      { 
        correlation_ = new Double1DCorrelation(coefficients_, x.Length);
      }

      // compute result
      correlation_.Correlate(x, ref work_);

      // Apply filter and slice off extra points on ends

      Range range = null;
      if (filteredData == null || filteredData.Length != x.Length) 
      {
        filteredData = new DoubleVector(x.Length);
      }

      switch (boundaryOpt)
      {
        // Result is shifted. Keep all results, padding front and back
        // with zeros.
        case BoundaryOption.PadWithZeros:
          range = new Range(numberRight_, (work_.Length - numberLeft_) - 1);
          filteredData[Slice.All] = work_[range];
          break;

        // Keep boundary points intact
        case BoundaryOption.DoNotFilterBoundaryPoints:
          // The source range starts at nL+nR and holds x.Length-nL-nR values. It lines up with the
          // destination range nL..(x.Length-1-nR). For nL=nR=2 and x.Length=10, correlation
          // indices 4..9 go into output 2..7.
          range = new Range(numberLeft_ + numberRight_, 
            (work_.Length - 1) - numberRight_ - numberLeft_ );

          // The first nL and last nR outputs are copied unchanged from x, because their windows
          // would reach past the ends of the series.
          for (int i = 0; i < numberLeft_; i++)
          {
            filteredData[i] = x[i];
          }
          for (int i = 0; i < numberRight_; i++)
          {
            filteredData[filteredData.Length - 1 - i] = 
              x[x.Length - 1 - i];
          }

          filteredData[new Range(numberLeft_, 
            filteredData.Length-1-numberRight_)] = work_[range];
          break;

        // Any value not in the enum is handled like PadWithZeros.
        default:
          range = new Range(numberRight_, (work_.Length - numberLeft_) - 1);
          filteredData[Slice.All] = work_[range];
          break;
      }
    }

    #region Supporting Methods

    /// <summary>
    /// Return the moving average filter coefficients for a window of
    /// length <c>numberRight + numberLeft + 1</c>.
    /// </summary>
    public static DoubleVector MovingAverageCoefficients(int numberLeft, 
      int numberRight) 
    {
      int numberOfCoefficients = numberRight + numberLeft + 1;
      return new DoubleVector(numberOfCoefficients, 
        1.0/numberOfCoefficients);
    }


    /// <summary>Compute the convolution coefficients for a 
    /// Savitzky-Golay filter (SGF).
    /// </summary>
    /// <param name="numberLeft">Number of points on left side of filter 
    /// window.</param>
    /// <param name="numberRight">Number of points on right side of filter 
    /// window.</param>
    /// <param name="polynomialDegree">Polynomial degree of the SGF.</param>
    /// <remarks>
    /// <para>
    /// A Savitzky-Golay filter (SGF) is a least squares polynomial filter. 
    /// The filter performs a series of local least squares polynomial 
    /// regressions around the points in a series where a polynomial of a
    /// specified order is fit using a specified number of neighboring points 
    /// to the raw data.
    /// </para>
    /// <para>
    /// This static method finds the coefficient vector for a Savitkzy-
    /// Golay filter(SGF) of polynomial degree <c>polynomialDegree</c> using
    /// <c>numberLeft + numberRight + 1</c> data points.  You can use this
    /// method to compute the coefficients for a <see cref="MovingWindowFilter"/>.
    /// </para>
    /// </remarks>
    public static DoubleVector SavitzkyGolayCoefficients(int numberLeft, 
      int numberRight, int polynomialDegree) 
    {
      int maximumDegree = numberLeft + numberRight + 1;
      DoubleMatrix matrixZ = new DoubleMatrix(maximumDegree, 
        polynomialDegree+1);
      
      int value = -numberLeft;
      // Construct design matrix Z.
      for(int row = 0; row < matrixZ.Rows; row++) 
      {
        for(int col = 0; col < matrixZ.Cols; col++ )
        {
          if (col == 0) 
          {
            matrixZ[row,col] = 1.0;
          } 
          else if (col == 1) 
          {
            matrixZ[row,col] = value;
          } 
          else 
          {
            // Each higher power is built from the column to its left: value^col = value *
            // value^(col-1).
            matrixZ[row,col] = value*matrixZ[row, col-1];
          }
        }

        value = value + 1;
      }

      DoubleVector v = new DoubleVector(maximumDegree);  
      
      // Find inverse(trans(Z) X Z)
      DoubleMatrix tempMatrix = NMathFunctions.TransposeProduct(matrixZ, 
        matrixZ); 
      DoubleMatrix matrixA = NMathFunctions.Inverse(tempMatrix); 

      DoubleMatrix matrixB = matrixZ.Transpose().DeepenThisCopy();

      // For each column of trans(Z), save the first element of the product in v.
      for (int i=0; i < maximumDegree; i++) 
      {
        // Only element 0 of the product is kept, because that is the constant term, which is the
        // fitted value at offset 0.
        v[i] = NMathFunctions.Product(matrixA, matrixB.Col(i))[0];
      }
      
      return v;
    }
    #endregion

    #region Class Data
    /// <summary>
    /// These defaults are used by the parameterless constructor.
    /// </summary>
    private int numberLeft_ = 2;
    private int numberRight_ = 2;

    private Double1DCorrelation correlation_;
    private DoubleVector coefficients_;
    private DoubleVector work_;
    #endregion
  }
}
