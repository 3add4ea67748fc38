namespace CenterSpace.NMath.Stats {
  using System;
  using CenterSpace.NMath.Core;

  /// <summary>
  /// Class that calculates upper and lower Z bench scores for the assumption of
  /// normal data.
  /// </summary>
  /// <remarks>
  /// This class is equivalent to the cumulative normal distribution function.
  /// </remarks>
  public class ZBenchNormal {
    DoubleVector data;
    double dataStdDev;
    double dataMean;
    /// <summary>
    /// side is never assigned, so it keeps its default enum value, and ZBench always follows the
    /// branch that default selects.
    /// </summary>
    ControlLimits side;
    double upperSpecLimit;
    double lowerSpecLimit;

    /// <summary>
    /// Constructer for an instance of a ZBenchNormal using an upper and lower spec limit (LSL, USL).
    /// </summary>
    /// <param name="data">Data vector.</param>
    /// <param name="LowerSpecLimit">LSL.</param>
    /// <param name="UpperSpecLimit">USL.</param>
    public ZBenchNormal(DoubleVector data, double LowerSpecLimit, double UpperSpecLimit) {
      if (UpperSpecLimit < LowerSpecLimit)
        throw new ArgumentException("The upper spec limit must be greater than the lower spec limit.");
      this.data = data;
      if (this.data.Length < 1)
        throw new ArgumentException("The input data must have a non-zero length.");
      upperSpecLimit = UpperSpecLimit;
      lowerSpecLimit = LowerSpecLimit;
      dataMean = NMathFunctions.Mean(this.data);
      dataStdDev = StatsFunctions.StandardDeviation(this.data, BiasType.Unbiased);
    }

    /// <summary>
    /// Constructor for an instance of ZBenchNormal.
    /// </summary>
    /// <param name="data">Data vector.</param>
    /// <param name="limitSide">Use upper or lower limit?</param>
    /// <param name="specLimit">LSL or USL limit.</param>
    public ZBenchNormal(DoubleVector data, ControlLimits limitSide, double specLimit) {
      this.data = data;
      if (this.data.Length < 1)
        throw new ArgumentException("The input data must have a non-zero length.");
      if (limitSide == ControlLimits.UpperOnly) {
        upperSpecLimit = specLimit;
        // A one-sided limit is represented by pushing the other limit to the extreme of double, so
        // its tail probability comes out as effectively zero.
        lowerSpecLimit = double.MinValue;
      } else {
        upperSpecLimit = double.MaxValue;
        lowerSpecLimit = specLimit;
      }
      dataMean = NMathFunctions.Mean(this.data);
      dataStdDev = StatsFunctions.StandardDeviation(this.data, BiasType.Unbiased);
    }

    /// <summary>
    /// The percentage of the cumulative normal distribution that the data represents.
    /// </summary>
    public double PercentDefective {
      get {
        NormalDistribution normDist = new NormalDistribution(0, 1); // unit normal
        // This is the upper-tail probability beyond ZBench, as a percentage. Example: a ZBench of
        // 3 gives about 0.135%.
        return (1.0 - normDist.CDF(this.ZBench)) * 100.0;
      }
    }

    /// <summary>
    /// The PPM's (Parts per million) defective. This value is ten-thousand-fold the PercentDefective.
    /// </summary>
    public double PPMDefective {
      get {
        // Converting a percentage to parts per million multiplies by 10,000, so 0.135% becomes
        // 1350 PPM.
        return 10000.0 * this.PercentDefective;
      }
    }

    /// <summary>
    /// The Z Bench score.
    /// </summary>
    public double ZBench {
      get {
        // zl and zu are the distances from the mean to each limit in standard deviations; they are
        // positive when the mean lies inside the limits.
        double zl = (dataMean - lowerSpecLimit) / dataStdDev;
        double zu = (upperSpecLimit - dataMean) / dataStdDev;
        if (side == ControlLimits.DoubledEnded) {
          NormalDistribution normDist = new NormalDistribution();
          double Pl = 1.0 - normDist.CDF(zl);
          double Pu = 1.0 - normDist.CDF(zu);
          // The two tail probabilities are summed and turned back into a single z score. Example:
          // two tails of 0.00135 each give a total of 0.0027, which is a z score of about 2.78.
          double Ztotal = normDist.InverseCDF(1.0 - (Pl + Pu));
          return Ztotal;
        } else {
          if (side == ControlLimits.LowerOnly)
            return zl;
          else
            return zu;
        }
      }
    }
  }
}
