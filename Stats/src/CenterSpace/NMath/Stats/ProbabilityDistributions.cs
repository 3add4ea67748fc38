using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// The UniformDistribution represents a continuous distribution where all values
  /// within a given upper and lower limit have a uniform probability of occuring.
  /// </summary>
  [Serializable]
  public class UniformDistribution : ProbabilityDistribution,
    IRandomVariableMoments 
  {
    private const string lowerLimitString_ = "LowerLimit";
    private const string upperLimitString_ = "UpperLimit";

    private double lowerLimit_;
    private double upperLimit_;

    /// <summary>
    /// Create a UniformDistribution with the given limits. If the given limits
    /// are not ordered, they are swapped before the distribution is created.
    /// </summary>
    /// <param name="lowerLimit">the lower limit for the distribution</param>
    /// <param name="upperLimit">the upper limit for the distribution</param>
    public UniformDistribution(double lowerLimit, double upperLimit) {
      SetLimits(lowerLimit, upperLimit);
    }

    /// <summary>
    /// Create a UniformDistribution with lower limit of 0 and upper limit of 1.
    /// </summary>
    public UniformDistribution() : this(0.0, 1.0) {
    }

    #region Properties

    /// <summary>
    /// The distributions lower limit.
    /// </summary>
    public double LowerLimit {
      get { return lowerLimit_; }
    }

    /// <summary>
    /// The distributions upper limit.
    /// </summary>
    public double UpperLimit {
      get { return upperLimit_; }
    }

    /// <summary>
    /// The mean of the distribution being represented.
    /// </summary>
    public double Mean {
      // Midpoint of the interval; limits 2 and 8 give 5.
      get { return ( upperLimit_ + lowerLimit_ ) / 2; }
    }

    /// <summary>
    /// The variance of the distribution being represented.
    /// </summary>
    public double Variance {
      get {
        // Width squared over 12; limits 2 and 8 give 36 / 12 = 3.
        double diff = upperLimit_ - lowerLimit_;
        return diff * diff / 12;
      }
    }

    /// <summary>
    /// The kurtosis of the distribution being represented.
    /// </summary>
    public double Kurtosis {
      // This is excess kurtosis, the same for every width, so it does not depend on the limits.
      get { return -1.2; }
    }

    /// <summary>
    /// The skewness of the distribution being represented.
    /// </summary>
    public double Skewness {
      get { return 0.0; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Sets distribution limits. If the given limits are not ordered, they are
    /// swapped before the distribution limits are set.
    /// </summary>
    /// <param name="lowerLimit">the new lower limit</param>
    /// <param name="upperLimit">the new upper limit</param>
    public void SetLimits(double lowerLimit, double upperLimit) {
      // Equal limits would make upper minus lower zero, so CDF, PDF and the inverse would divide
      // by zero or collapse to one point; this check is what keeps that width positive.
      if(lowerLimit == upperLimit) {
        throw new InvalidArgumentException("Expected upper and lower limits to be different in UniformDistribution");
      }
      // After this branch lowerLimit_ is strictly below upperLimit_, and every other member relies
      // on that order.
      if(lowerLimit < upperLimit) {
        lowerLimit_ = lowerLimit;
        upperLimit_ = upperLimit;
      }
      else {
        // handle the fact that they gave us the limits
        // out of order
        lowerLimit_ = upperLimit;
        upperLimit_ = lowerLimit;
      }
    }

    /// <summary>
    /// The cummulative probability function of the uniform distribution:
    /// <pre>
    /// f(x) = 0     for x &lt; lowerLimit
    /// f(x) = 1     for x &gt; upperLimit
    /// f(x) = (x - lowerLimit)/(upperLimit - lowerLimit)   for lowerLimit &lt;= x &lt;= upperLimit
    /// </pre>
    /// </summary>
    /// <param name="x">the quantile at which to evaluate the function</param>
    /// <returns>the probability that this uniform distribution will return a random number with value less than or equal to the given x</returns>
    public override double CDF(double x) {
      // Both ends are inclusive here, so the value is exactly 0 at the lower limit and 1 at the
      // upper one.
      if(x <= lowerLimit_) {
        return 0.0;
      }
      if(x >= upperLimit_) {
        return 1.0;
      }
      // Linear in x; with limits 2 and 8, x = 5 gives 3 / 6 = 0.5.
      return ( x - lowerLimit_ )/( upperLimit_ - lowerLimit_ );
    }

    /// <summary>
    /// The inverse of the cummulative probability function.
    /// </summary>
    /// <param name="p">the probability for which the quantile is desired</param>
    /// <returns>the quantile of the uniform distribution at the given probability</returns>
    public override double InverseCDF(double p) {
      // Probabilities outside [0, 1] have no quantile, so NaN is returned rather than an
      // exception.
      if(p < 0.0 || p > 1.0) {
        return Double.NaN;
      }
      if(p == 0.0) {
        return lowerLimit_;
      }
      if(p == 1.0) {
        return upperLimit_;
      }
      // With limits 2 and 8, p = 0.25 gives 2 + 0.25 * 6 = 3.5.
      return lowerLimit_ + p*( upperLimit_ - lowerLimit_ );
    }

    /// <summary>
    /// The probability density function of the uniform distribution
    /// </summary>
    /// <param name="x">the quantile at which to evaluate the function</param>
    /// <returns>the probability density of the uniform distribution at x</returns>
    public override double PDF(double x) {
      // The density is constant inside the closed interval; limits 2 and 8 give 1/6.
      if(x < lowerLimit_ || x > upperLimit_) {
        return 0.0;
      }
      return 1.0/( upperLimit_ - lowerLimit_ );
    }

    /// <summary>
    /// Creates an uniform distribution equivalent to this one.
    /// </summary>
    /// <returns>a deep copy of this uniform distribution</returns>
    public override object Clone() {
      // Going through the constructor re-runs the limit checks; the stored limits are already
      // ordered and distinct, so they pass unchanged.
      return new UniformDistribution(lowerLimit_, upperLimit_);
    }


    /// <summary>
    /// Returns a <see cref="String" /> that represents this uniform distribution.
    /// </summary>
    /// <returns>a <see cref="String" /> that represents this distribution</returns>
    public override string ToString() {
      return string.Format("Uniform distribution, lower limit = {0}, upper limit = {1}", lowerLimit_, upperLimit_);
    }

    #endregion
  }

  /// <summary>
  /// This class represents a continuous probability distribution used in reliability
  /// models and failure analysis.
  /// </summary>
  [Serializable]
  public class WeibullDistribution : ProbabilityDistribution,
    IRandomVariableMoments {
    #region Fields

    private double scale_;
    private double shape_;
    /// <summary>
    /// The moments are cached, so every change to scale_ or shape_ must be followed by
    /// ComputeWeibullMoments or these fields go stale.
    /// </summary>
    private double mean_;
    private double variance_;
    private double skewness_;
    private double kurtosis_;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructs a Weibull distribution with the given shape and scale parameter.
    /// </summary>
    /// <param name="scale">The spread, or scale, as the scale parameter increases the 
    /// likilihood of seeing larger values increases.</param>
    /// <param name="shape">The shape parameter determines the overall shape, or characteristics,
    /// of the probability distribution.</param>
    /// <exception cref="InvalidArgumentException">
    /// Scale parameter must be positive.
    /// Shape parameter must be positive.
    /// </exception>
    public WeibullDistribution(double scale, double shape) {
      if(scale <= 0.0) {
        throw new InvalidArgumentException("Expected positive scale parameter in Weibull distribution");
      }
      if(shape <= 0.0) {
        throw new InvalidArgumentException("Expected positive shape parameter in Weibull distribution");
      }

      scale_ = scale;
      shape_ = shape;
      // The moments are computed once here and read back by the getters rather than being
      // evaluated on each access.
      ComputeWeibullMoments();
    }

    /// <summary>Recompute the moments on deserialize</summary>
    [System.Runtime.Serialization.OnDeserialized]
    void OnDeserialized( System.Runtime.Serialization.StreamingContext context ) {
      // This recomputes the cached moments from the restored scale and shape, so the getters match
      // the parameters after deserialization.
      ComputeWeibullMoments();
    }

    #endregion

    #region Properties

    /// <summary>
    /// The scale, or spread, parameter for the weibull distribution. As the scale parameter
    /// increases, the likilihood of seeing larger values becomes greater.
    /// </summary>
    /// <exception cref="InvalidArgumentException">
    /// Scale parameter must be positive.
    /// </exception>
    public double Scale {
      get {
        return scale_;
      }
      set {
        if(value <= 0.0) {
          throw new InvalidArgumentException("Expected scale parameter fow WeibullDistribution to be positive. Found <= 0");
        }
        // The value is checked before assignment, so a rejected value leaves both the parameter
        // and the cached moments unchanged.
        scale_ = value;
        ComputeWeibullMoments();
      }
    }

    /// <summary>
    /// The shape parameter for the Weibull distribution.The shape parameter determines
    /// the overall shape, or characteristics, of the probability distribution.
    /// </summary>
    /// <exception cref="InvalidArgumentException">
    /// Shape parameter must be positive.
    /// </exception>
    public double Shape {
      get {
        return shape_;
      }
      set {
        if(value <= 0.0) {
          throw new InvalidArgumentException("Expected shape parameter fow WeibullDistribution to be positive. Found <= 0");
        }
        shape_ = value;
        ComputeWeibullMoments();
      }
    }

    /// <summary>
    /// The mean of the Weibull distribution.
    /// </summary>
    public double Mean {
      get { return mean_; }
    }

    /// <summary>
    /// The variance of the Weibull distribution.
    /// </summary>
    public double Variance {
      get { return variance_; }
    }

    /// <summary>
    /// The kurtosis (4th moment) of the Weibull distribution.
    /// </summary>
    public double Kurtosis {
      get { return kurtosis_; }
    }

    /// <summary>
    /// The skewness (3rd moment) of the Weibull distribution.
    /// </summary>
    public double Skewness {
      get { return skewness_; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// The cumulative density function for the Weibull distribution.
    /// </summary>
    /// <param name="x">The point at which the probability density is evaluated.</param>
    /// <returns>The probability that we will get a value less than x.</returns>
    public override double CDF(double x) {
      if(x <= 0) { return 0.0; }
      double xScale = Math.Pow(x/scale_, shape_);
      return 1.0 - Math.Exp(-xScale);
    }


    /// <summary>
    /// The inverse of the cumulative density function for the Weibull distribution.
    /// </summary>
    /// <param name="p">The area under the lower tail of the distribution that defines the x 
    /// value that we are interested in.</param> 
    /// <returns>The x value such that the area under the pdf from x to Infinity is p.</returns>
    /// <remarks>If p is not between 0 and 1 this function returns NaN. For p = 1 this function
    /// returns Infinity. For p = 0 this function returns 0.</remarks>
    public override double InverseCDF(double p) {
      if(p > 1.0 || p < 0.0) { return Double.NaN; }
      // -log(1 - p) would be infinite at p = 1, so that end is returned directly.
      if(p == 1.0) { return Double.PositiveInfinity; }
      if(p == 0.0) { return 0.0; }

      double power = 1.0/shape_;
      // This uses x = scale * (-ln(1 - p))^(1/shape); with scale 2, shape 1 and p = 1 - e^-1
      // (about 0.632), it gives 2.
      return Math.Abs(scale_*Math.Pow(-Math.Log(1.0 - p), power));
    }


    /// <summary>
    /// The probability density function for the Weibull distribution.
    /// </summary>
    /// <param name="x">The point at which the probability density is evaluated.</param> 
    /// <returns>The relative likelihood that the random variable will take the given value x.</returns>
    public override double PDF(double x) {
      // Support starts at zero, and skipping x <= 0 keeps Pow from being given a non-positive base
      // when shape is below 1.
      if(x <= 0) {
        return 0.0;
      }
      // With shape 1 this reduces to the exponential density (1/scale) * e^(-x/scale).
      return (shape_/scale_)*Math.Pow(x/scale_, shape_ - 1.0)*Math.Exp(-Math.Pow(x/scale_, shape_));
    }

    /// <summary>
    /// Make a deep copy of this.
    /// </summary>
    public override object Clone() {
      return new WeibullDistribution(scale_,shape_);
    }

    /// <summary>
    /// Returns a <see cref="String" /> that represents this distribution.
    /// </summary>
    /// <returns>a <see cref="String" /> that represents this distribution</returns>
    public override string ToString() {
      return string.Format("Weibull distribution, shape = {0}, scale = {1}", shape_, scale_);
    }

    /// <summary>
    /// Sets the scale and shape parameters for the Weibull distribution.
    /// </summary>
    public void SetParameters(double scale, double shape) {
      // Both values are checked before either is stored, so a failing call leaves the distribution
      // unchanged.
      if(scale <= 0.0) { throw new InvalidArgumentException("Expected scale to be positive in WeibullDistribution, found <= 0"); }
      if(shape <= 0.0) { throw new InvalidArgumentException("Expected shape to be positive in WeibullDistribution, found <= 0"); }
      scale_ = scale;
      shape_ = shape;
      ComputeWeibullMoments();
    }

    #endregion

    #region private methods

    void ComputeWeibullMoments() {
      // compute moments
      mean_ = scale_*G(1.0 + 1.0/shape_);
      // Variance is E[X^2] minus mean squared, where E[X^2] = scale^2 * Gamma(1 + 2/shape); shape
      // 1 gives scale^2 * (2 - 1) = scale^2.
      variance_ = scale_*scale_*G(1.0 + 2.0/shape_) - mean_*mean_;
      double stddev = Math.Sqrt(variance_);
      // The third central moment is E[X^3] - 3*mean*variance - mean^3, with E[X^3] = scale^3 *
      // Gamma(1 + 3/shape), divided by stddev cubed.
      skewness_ = (G(1.0 + 3.0/shape_)*Math.Pow(scale_, 3.0) - 3.0*mean_*variance_ - Math.Pow(mean_, 3.0))/(Math.Pow(stddev, 3.0));
      // Kurtosis is built from shape alone, so changing the scale does not alter it.
      kurtosis_ = ComputeWeibullKurtosis();
    }

    static double G(double n) {
      // Gamma is taken as exp of its logarithm; every argument here is above 1 because shape is
      // positive.
      return Math.Exp( SpecialFunctions.GammaLn( n ) );
    }

    static double GSqaured(double n) {
      double gn = G(n);
      return gn*gn;
    }

    double ComputeWeibullKurtosis() {
      double k = shape_;
      // s is the reciprocal of the shape, so each Gamma argument below has the form 1 + j/shape.
      double s = 1.0/k;
      double g1 = 1.0 + s;
      return (-6*Math.Pow(G(g1), 4)
        + 12*GSqaured(g1)*G(1 + 2*s)
        - 3*GSqaured(1 + 2*s)
        - 4*G(g1)*G(1 + 3*s)
        + G(1 + 4*s))/Math.Pow(G(1 + 2*s)- GSqaured(g1), 2);
    }

    #endregion

  }
}
