namespace CenterSpace.NMath.Stats {
  using System;
  using System.Linq;
  using CenterSpace.NMath.Core;

  /// <summary>
  /// Class that calculates the capability indices for a vector of data.
  /// </summary>
  /// <remarks>
  /// Note that the class requires a LSL and a USL to be able to calculate the indices.  If you want 
  /// to calculate only one tail, set the undefined limit to equal an extreme value. e.g. if you 
  /// have a measurement of consistency where larger values are always better, you can set the USL to 
  /// <c>System.Double.MaxValue</c>.
  /// </remarks>
  public class ProcessCapability {
    #region Fields

    DoubleVector data;
    int subgroupSize;
    double upperSpecLimit;
    double lowerSpecLimit;
    double target;
    double dataMean;
    double dataStdDev;
    double processSigma;

    // scaling factor for s (where the true standard deviation is...sort
    // of...unbias for normal data)
    protected static double[] C4Values = 
    { 
      0.7978845608, 0.8862269255, 0.9213177319, 
      0.939985603, 0.9515328619, 0.9593687891, 
      0.9650304561, 0.9693106998, 0.9726592741 };
    // scaling factor for range
    protected static double[] D2Values =
    { 1.128, 1.128, 1.693, 2.059, 2.326, 2.534, 2.704, 2.847, 2.97, 3.078,
	    3.173, 3.259, 3.336, 3.407, 3.472, 3.532, 3.588, 3.640, 3.689, 3.735,
	    3.778, 3.819, 3.858, 3.895, 3.931 };
    /// <summary>
    /// Several of these tables are not read anywhere in this class; only D2Values is used, in
    /// calculateSubGroupSigma.
    /// </summary>
    protected static double[,] D2Grid = 
    { { 1.414, 1.912, 2.239, 2.481, 2.673, 2.830, 2.963, 3.078, 3.179, 3.269, 3.350, 3.424, 3.491, 3.553 },
	{ 1.279, 1.805, 2.151, 2.405, 2.604, 2.768, 2.906, 3.025, 3.129, 3.221, 3.305, 3.380, 3.449, 3.513 }, 
	{ 1.231, 1.769, 2.120, 2.379, 2.581, 2.747, 2.886, 3.006, 3.112, 3.205, 3.289, 3.366, 3.435, 3.499 }, 
	{ 1.206, 1.750, 2.105, 2.366, 2.570, 2.736, 2.877, 2.997, 3.103, 3.197, 3.282, 3.358, 3.428, 3.492 }, 
	{ 1.191, 1.739, 2.096, 2.358, 2.563, 2.730, 2.871, 2.992, 3.098, 3.192, 3.277, 3.354, 3.424, 3.488 }, 
	{ 1.181, 1.731, 2.090, 2.353, 2.558, 2.726, 2.867, 2.988, 3.095, 3.189, 3.274, 3.351, 3.421, 3.486 }, 
	{ 1.173, 1.726, 2.085, 2.349, 2.555, 2.723, 2.864, 2.986, 3.092, 3.187, 3.272, 3.349, 3.419, 3.484 }, 
	{ 1.168, 1.721, 2.082, 2.346, 2.552, 2.720, 2.862, 2.984, 3.090, 3.185, 3.270, 3.347, 3.417, 3.482 }, 
	{ 1.164, 1.718, 2.080, 2.344, 2.550, 2.719, 2.860, 2.982, 3.089, 3.184, 3.269, 3.346, 3.416, 3.481 }, 
	{ 1.160, 1.716, 2.077, 2.342, 2.549, 2.717, 2.859, 2.981, 3.088, 3.183, 3.268, 3.345, 3.415, 3.480 }, 
	{ 1.157, 1.714, 2.076, 2.340, 2.547, 2.716, 2.858, 2.980, 3.087, 3.182, 3.267, 3.344, 3.415, 3.479 }, 
	{ 1.155, 1.712, 2.074, 2.3439, 2.546, 2.715, 2.857, 2.979, 3.086, 3.181, 3.266, 3.343, 3.414, 3.479 }, 
	{ 1.153, 1.710, 2.073, 2.338, 2.545, 2.714, 2.856, 2.978, 3.085, 3.180, 3.266, 3.343, 3.413, 3.478 }, 
	{ 1.151, 1.709, 2.072, 2.337, 2.545, 2.714, 2.856, 2.978, 3.085, 3.180, 3.265, 3.342, 3.413, 3.478 }, 
	{ 1.150, 1.708, 2.071, 2.337, 2.544, 2.713, 2.855, 2.977, 3.084, 3.179, 3.265, 3.342, 3.412, 3.477 } };
    #endregion Fields

    #region Construction

    /// <summary>
    /// Constructs a ProcessCapability from data, subgroup size, LSL, and USL
    /// parameters.
    /// </summary>
    /// <param name="data">Data vector.</param>
    /// <param name="subgroupSize">Subgroup size for calculating within-subgroup sigma.</param>
    /// <param name="LowerSpecLimit">The lower spec limit, LSL.</param>
    /// <param name="UpperSpecLimit">The upper spec limit, USL.</param>
    /// <param name="Target">Target value.</param>
    public ProcessCapability(DoubleVector data, int subgroupSize, 
                                double LowerSpecLimit, double UpperSpecLimit, double Target) {
      // Equal limits are allowed, which makes Cp zero.
      if (UpperSpecLimit < LowerSpecLimit)
        throw new ArgumentException("The upper spec limit must be greater than the lower spec limit.");
      // A subgroup size of 1 is accepted but leaves processSigma at zero, so Cp, Cpk and Cpm then
      // divide by zero and give infinity or NaN.
      if (subgroupSize < 1)
        throw new ArgumentException("The subgroup size must be greater than zero.");
      this.data = data;
      if (this.data.Length < 1)
        throw new ArgumentException("The input data must have a non-zero length.");
      this.subgroupSize = subgroupSize;
      upperSpecLimit = UpperSpecLimit;
      lowerSpecLimit = LowerSpecLimit;
      target = Target;

      dataMean = NMathFunctions.Mean(this.data);
      // With a single data point the unbiased standard deviation divides by n - 1, which is zero,
      // so this value is not finite.
      dataStdDev = StatsFunctions.StandardDeviation(this.data, BiasType.Unbiased);
      // The within-subgroup sigma is estimated from subgroup ranges, which needs at least two
      // points in each subgroup.
      if (subgroupSize > 1)
        calculateSubGroupSigma();
      else
        processSigma = 0.0;
    }

    /// <summary>
    /// Constructs a ProcessCapability from data, subgroup size, LSL, and USL
    /// parameters.
    /// </summary>
    /// <param name="data">Data vector.</param>
    /// <param name="subgroupSize">Subgroup size for calculating within-subgroup sigma.</param>
    /// <param name="LowerSpecLimit">The lower spec limit, LSL.</param>
    /// <param name="UpperSpecLimit">The upper spec limit, USL.</param>
    public ProcessCapability(DoubleVector data, int subgroupSize, 
      double LowerSpecLimit, double UpperSpecLimit) : 
      this(data, subgroupSize, LowerSpecLimit, UpperSpecLimit, (UpperSpecLimit + LowerSpecLimit) / 2.0) {
    }
    #endregion Construction

    #region Methods & Properties

    /// <summary>
    /// Calculates 95% confidence interval for mean of data.
    /// </summary>
    /// <remarks>
    /// This method is based on the Student's t-distribution if the number of sample
    /// points is less than or equal to 30, and the otherwise based on the normal
    /// distribution.  The method only calculates two-sided confidence intervals.
    /// </remarks>
    public Interval CI95 {
      get {
        Interval ci = new Interval();
        if (data.Length <= 30) {
          TDistribution tdist = new TDistribution(data.Length - 1);
          // InverseCDF(0.025) is negative, so it is negated to get the positive two-sided critical
          // value, for example about 1.96 in the normal case.
          double t = (-1.0) * tdist.InverseCDF(0.5 * (1.0 - 0.95));
          ci.SetEndPoints(dataMean - t * (dataStdDev / Math.Sqrt(data.Length)), dataMean + t * (dataStdDev / Math.Sqrt(data.Length)));
        } else {
          NormalDistribution normDist = new NormalDistribution(0, 1);
          double z = (-1.0) * normDist.InverseCDF(0.5 * (1.0 - 0.95));
          ci.SetEndPoints(dataMean - z * (dataStdDev / Math.Sqrt(data.Length)), dataMean + z * (dataStdDev / Math.Sqrt(data.Length)));
        }
        return ci;
      }
    }

    /// <summary>
    /// Potential capability of the process using the within-subgroup sigma estimate.
    /// 
    /// Cp = (USL - LSL) / (6sigma_est)
    /// </summary>
    public double Cp {
      get {
        // Cp uses the within-subgroup sigma, so it is finite only when subgroupSize is greater
        // than 1. Example: USL 10, LSL 4 and sigma 0.5 give 6 / 3 = 2.
        return (upperSpecLimit - lowerSpecLimit) / (6.0 * processSigma);
      }
    }

    /// <summary>
    /// Capability of the process, adjusted for location of the data to the nearest specicification limit.
    /// 
    /// Cpk = min((USL - x)/(3sigma_est), (x - LSL)/(3sigma_est))
    /// </summary>
    public double Cpk {
      get {
        // Cpk is the smaller of the two one-sided indices, so it is penalized when the mean drifts
        // toward either limit. Example: a mean of 8 with the values above gives min(1.33, 2.67) =
        // 1.33.
        double Cpku = (upperSpecLimit - dataMean) / (3.0 * processSigma);
        double Cpkl = (dataMean - lowerSpecLimit) / (3.0 * processSigma);
        return Math.Min(Cpku, Cpkl);
      }
    }


    /// <summary>
    /// Takuchi capability index.
    /// 
    /// Cpm = Cp / sqrt(1 + ((mean - Target)/sigma_est)^2)
    /// </summary>
    public double Cpm {
      get {
        // Cpm equals Cp when the mean is exactly on target and shrinks as the offset grows
        // relative to sigma. Example: an offset equal to one sigma divides Cp by the square root
        // of 2.
        return Cp / Math.Sqrt(1 + Math.Pow((dataMean - target) / processSigma, 2));
      }
    }

    /// <summary>
    /// Sigma esimate internally calculated from the data, taking related ranges.
    /// </summary>
    public double ProcessSigma {
      get {
        return processSigma;
      }
    }

    /// <summary>
    /// Interquartile range calculation.
    /// Q3 (75% quantile) and Q1(25% quantile) calculation
    /// Data must be sorted
    /// n is data size, i is integer value of position = (n+1)*(p/100), 
    /// ip is decimal part of position,
    /// Q value = [(ip-i) * (Xi+1 - Xi) ] + Xi
    /// </summary>
    public double IQR {
      get {
        // The sorted copy is used for the quartile positions, and the data field itself stays
        // unsorted.
        DoubleVector s = NMathFunctions.Sort(data);
        double n = (double)data.Length;
        double Q1;
        // The quartile position is (n+1)/4, 1-based. Example: n = 7 gives position 2, which is
        // index 1 with no interpolation.
        if ((n + 1) % 4 == 0)
          Q1 = s[(int)((n + 1) / 4) - 1];
        else {
          // The position is clamped to 0 because for n < 3 the truncated position would be -1.
          int pos1 = (int)Math.Truncate((n + 1) / 4) - 1;
          if (pos1 < 0)
            pos1 = 0;
          double val11 = s[pos1];
          // The index is stepped back once so that pos1 + 1 stays within the array; for n = 1 pos1
          // becomes -1, so s[0] is read as the upper neighbour but s[-1]... only when data has a
          // single value.
          if (pos1 >= (data.Length - 1))
            pos1--;
          double val12 = s[pos1 + 1];
          // (n+1) % 4 gives the fractional part in quarters. Example: n = 8 gives position 2.25,
          // so Q1 = s[1] + 0.25 × (s[2] - s[1]).
          Q1 = val11 + (val12 - val11) * (0.25) * ((n + 1) % 4);
        }
        double Q3;
        // Q3 uses position 3(n+1)/4. Example: n = 8 gives 6.75, so s[5] is interpolated 0.75 of
        // the way toward s[6].
        if ((3 * (n + 1)) % 4 == 0)
          Q3 = s[(int)((3 * (n + 1)) / 4) - 1];
        else {
          int pos3 = (int)Math.Truncate(3 * (n + 1) / 4) - 1;
          if (pos3 < 0)
            pos3 = 0;
          double val31 = s[pos3];
          if (pos3 >= (data.Length - 1))
            pos3--;
          double val32 = s[pos3 + 1];
          Q3 = val31 + (val32 - val31) * (0.25) * ((3 * (n + 1)) % 4);
        }
        return Q3 - Q1;
      }
    }
    
    // calculate the within subgroup sigma
    private void calculateSubGroupSigma() {
      int subSize = subgroupSize;
      // Integer division drops trailing points that do not fill a whole subgroup. Example: 23
      // points with a subgroup size of 5 use 4 subgroups and ignore the last 3 points.
      int numSubGroups = data.Length / subSize;

      DoubleVector ranges = new DoubleVector(numSubGroups);
      for (int i = 0; i < numSubGroups; i++) {
        double min = NMathFunctions.MinValue(data[new Slice(i * subSize, subSize)]);
        double max = NMathFunctions.MaxValue(data[new Slice(i * subSize, subSize)]);
        ranges[i] = max - min;
      }
      double averageRange = NMathFunctions.Mean(ranges);

      // Subgroup sizes beyond the table are clamped, so every larger subgroup uses the same d2
      // divisor.
      if (subSize > D2Values.Length)
        subSize = D2Values.Length;

      // d2 is indexed by subgroup size minus 1. Example: size 2 reads index 1, which is 1.128, so
      // an average range of 2.256 gives a sigma of 2.
      processSigma = averageRange / D2Values[subSize - 1];
    }
    #endregion Methods
  }

}
