namespace CenterSpace.NMath.Stats {
  using System;
  using System.Linq;
  using CenterSpace.NMath.Core;
  
  /// <summary>
  /// Class that calculates the preformance indices for a vector of data.
  /// </summary>
  /// <remarks>
  /// Note that the class requires a LSL and a USL to be able to calculate the indices.  If you want 
  /// to calculate only one tail, set the undefined limit to equal an extreme value. e.g. if you 
  /// have a measurement of consistency where larger values are always better, you can set the USL to 
  /// <c>System.Double.MaxValue</c>.
  /// </remarks>
  public class ProcessPerformance {
    #region Fields

    double upperSpecLimit;
    double lowerSpecLimit;
    double dataMean;
    double dataStdDev;
    ControlLimits direction;
    #endregion Fields

    #region Construction

    /// <summary>
    /// Constructs a ProcessPerformance instance from CenterSpace.NMath.Core.DoubleVector, LSL, and USL.
    /// </summary>
    /// <param name="data">Data vector.</param>
    /// <param name="LowerSpecLimit">The lower spec limit, LSL.</param>
    /// <param name="UpperSpecLimit">The upper spec limit, USL.</param>
    public ProcessPerformance(DoubleVector data, double LowerSpecLimit, double UpperSpecLimit) {
      // Only the two-sided direction is ever set, so the one-sided branches in Ppk are unreachable
      // in the shown code.
      direction = ControlLimits.DoubledEnded;
      if (UpperSpecLimit < LowerSpecLimit)
        throw new ArgumentException("The upper spec limit must be greater than the lower spec limit.");
      if (data.Length < 1)
        throw new ArgumentException("The input data must have a non-zero length.");
      upperSpecLimit = UpperSpecLimit;
      lowerSpecLimit = LowerSpecLimit;
      dataMean = NMathFunctions.Mean(data);
      // Performance indices use the overall sample standard deviation, which is what separates
      // them from the subgroup-based capability indices.
      dataStdDev = StatsFunctions.StandardDeviation(data, BiasType.Unbiased);
    }
    #endregion Construction

    #region Methods & Properties

    /// <summary>
    /// Capability of the process, adjusted for location of the data to the nearest specicification limit.
    /// 
    /// Ppk = min((USL - x)/(3sigma), (x - LSL)/(3sigma))
    /// </summary>
    public double Ppk {
      get {
        // Ppk is not finite when all data values are equal, because the standard deviation is then
        // zero.
        double Ppku = (upperSpecLimit - dataMean) / (3.0 * dataStdDev);
        double Ppkl = (dataMean - lowerSpecLimit) / (3.0 * dataStdDev);
        if (direction == ControlLimits.DoubledEnded)
          return Math.Min(Ppku, Ppkl);
        else {
          if (direction == ControlLimits.UpperOnly)
            return Ppku;
          else
            return Ppkl;
        }
      }
    }

    /// <summary>
    /// Performance of the process, adjusted for location of the data to the nearest specicification limit.
    /// 
    /// Pp = (USL - LSL) / (6*sigma)
    /// </summary>
    public double Pp {
      get {
        // Example: limits 4 to 10 with a standard deviation of 1 give Pp = 6 / 6 = 1.
        return (upperSpecLimit - lowerSpecLimit) / (6.0 * dataStdDev);
      }
    }
    #endregion Methods
  }

}
