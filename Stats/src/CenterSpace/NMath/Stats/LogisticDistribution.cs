using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Represents a logistic distribution.
  /// </summary>
  /// <remarks>
  /// The Logistic distribution is a continuous distribution defined by
  /// <p><latex>P(x) = \frac{e^{(x-u)/s}}{s(1 + e^{(x-u)/s})^2}</latex>,</p>
  /// <p><latex>D(x) = \frac{1}{1 + e^{(x-u)/s}}</latex>,</p>
  /// <p>Where u is the location parameter and s is the scale parameter.</p>
  /// </remarks>
  [Serializable]
  public class LogisticDistribution : ProbabilityDistribution,
                                      IRandomVariableMoments
  {
    // Constructors

    /// <summary>
    /// Constructs a logistic distribution with the given location and scale.
    /// </summary>
    /// <param name="location">Location of distribution.</param>
    /// <param name="scale">Scale of distribution.</param>
    /// <exception cref="T:CenterSpace.NMath.Core.InvalidArgumentException">Scale &lt;= 0.</exception>
    public LogisticDistribution( double location, double scale )
    {
      // The scale divides every exponent below, so zero or a negative value is rejected here and
      // in the Scale setter.
      if ( scale <= 0.0 )
      {
        throw new InvalidArgumentException(String.Format(
          "Expected scale > 0 in LogisticDistribution. Found variance = {0}",
          scale));
      }
      loc_ = location;
      scale_ = scale;
    }
  
    /// <summary>
    /// Constructs the standard logistic distribution with 0 location and
    /// scale 1.
    /// </summary>
    public LogisticDistribution()
      : this( 0.0, 1.0 )
    {}

    /// <summary>
		/// Gets or sets the location of the logistic.
		/// </summary>
    public double Location
    {
      get { return loc_; }
      set { loc_ = value; }
    }

    /// <summary>
		/// Gets or sets the scale of the logistic.
		/// </summary>
    public double Scale
    {
      get { return scale_; }
      set 
      { 
        if ( value <= 0.0 )
        {
          throw new InvalidArgumentException(String.Format(
            "Expected scale > 0 in LogisticDistribution. Found scale = {0}",
            value));
        }
        scale_ = value;
      }
    }

		/// <summary>
		///  The mean of the logistic distribution.
		/// </summary>
		public double Mean
		{
			get { return loc_; }
		}

		/// <summary>
		/// The variance of the logistic distribution.
		/// </summary>
    public double Variance
		{
      get 
      { 
        // The variance is pi^2 s^2 / 3. With s = 1 this is about 3.29.
        return (Math.PI * Math.PI * scale_ * scale_) / 3.0;
      }
		}

		/// <summary>
		/// The skewness of the logistic distribution.
		/// </summary>
		public double Skewness
		{
			get { return 0.0; }
		}

		/// <summary>
		/// The kurtosis of the logistic distribution.
		/// </summary>
		public double Kurtosis
		{
      // 1.2 is the excess kurtosis and does not depend on location or scale.
      get { return 1.2; }
		}

		/// <summary>
    /// The logistic probability density at x.
    /// </summary>
    /// <param name="x">A value at which to evaluate the PDF.</param>
    /// <returns>
    /// The value of the logistic probability density function at x.
    /// </returns>
    public override double PDF( double x )
    {
      // The density is symmetric in x-u, so the exponent is kept <= 0 and Exp cannot overflow.
      double pdfPart = Math.Exp( -Math.Abs( x-loc_ )/scale_ );
      return pdfPart / (scale_*Math.Pow((1+pdfPart),2) );
    }

    /// <summary>
    /// The logistic cumulative distribution function evaluated at x.
    /// </summary>
    /// <param name="x">A value at which to evaluate the CDF.</param>
    /// <returns>
    /// The value of the logistic cumulative distribution function
    /// evaluated at x.
    /// </returns>
    public override double CDF( double x )
    {
      // Writing the exponent as (u - x) makes the CDF increase with x. Large negative x gives
      // 1/(1+inf) = 0, not NaN.
      return 1.0/(1+Math.Exp((loc_-x)/scale_));
    }

    /// <summary>
    /// The logistic inverse cumulative distribution function for given quantile.
    /// </summary>
    /// <param name="p">
    /// The quantile at which to evaluate the inverse CDF.
    /// </param>
    /// <exception cref = "NMathStatsException">
    /// When unable to adequately bracket the zero.
    /// </exception>
    /// <returns>
    /// The value, x, at which the CDF(x) equals u.
    /// </returns>
    public override double InverseCDF( double p )
    {
      // Values outside [0, 1] give NaN instead of an exception. The endpoints map to the infinite
      // support bounds before the bracketing search, which would never finish for them.
      if (p > 1.0 || p < 0.0) {
        return Double.NaN;
      } else if (p == 1.0) {
        return Double.PositiveInfinity;
      } else if (p == 0.0) {
        return Double.NegativeInfinity;
      }
      double xLow = loc_;
      // The step is 1.2 standard deviations, about 2.18 when s = 1. The search walks outward from
      // the location until the CDF crosses p.
      double xStep = 1.2*Math.Sqrt(this.Variance);
      double pLow = CDF(xLow);
      double xHigh;
      if( pLow > p ) {
        while( pLow > p ) {
          xLow -= xStep;
          pLow = CDF( xLow );
        }
        // On leaving the loop CDF(xLow) <= p, and the previous point one step up was above p, so
        // the two bracket the root.
        xHigh = xLow + xStep;
      } else {
        while( pLow < p ) {
          xLow += xStep;
          pLow = CDF( xLow );
        }
        xHigh = xLow;
        // The loop stops at the first point with CDF >= p, so one step back is still below p.
        xLow -= xStep;
      }
      return InverseCdfUsingBracket( p, xLow, xHigh );
    }
    
    public override object Clone()
    {
      return new LogisticDistribution( loc_, scale_ );
    }

    public override string ToString()
    {
      return String.Format("Logistic distribution, location = {0}, scale = {1}", loc_, scale_);
    }

    // data fields

    double loc_;
    double scale_;
  }
}
