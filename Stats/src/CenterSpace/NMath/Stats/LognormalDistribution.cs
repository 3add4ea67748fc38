using System;
using System.Runtime.Serialization;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a lognormal distribution.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This distribution is also known as the Cobb-Douglas distribution.
  /// </para>
  /// </remarks>
  [Serializable] 
  public class LognormalDistribution : ProbabilityDistribution,
                                       IRandomVariableMoments
  {
    
    /// <summary>
    /// Constructs a lognormal distribution with given mu and sigma.
    /// </summary>
    /// <param name="mu">Lognormal mu.</param>
    /// <param name="sigma">Lognormal sigma.</param>
    /// <exception cref="T:CenterSpace.NMath.Core.InvalidArgumentException">sigma &lt;= 0.</exception>
    public LognormalDistribution( double mu, double sigma )
    {
      mu_ = mu;
      sigma_ = sigma;
      // utility() rejects sigma <= 0 and precomputes every derived field. It must run after both
      // mu_ and sigma_ are assigned.
      utility();
    }

    /// <summary>
    /// Constructs the std. lognormal distribution with mu = 0, sigma = 1.
    /// </summary>
    public LognormalDistribution()
      : this( 0.0, 1.0 )
    {}

    /// <summary>
    /// The derived fields are rebuilt after deserialization from mu_ and sigma_, so the cached
    /// values always match the parameters.
    /// </summary>
    [OnDeserialized]
    public void OnDeserialized( StreamingContext ctx )
    {
      utility();
    }
    
    /// <summary>
    /// Gets or sets lognormal mu.
    /// </summary>
    public double Mu
    {
      get { return mu_; }
      set 
      { 
        mu_ = value;
        utility();
      }
    }

    /// <summary>
    /// Gets or sets lognormal sigma.
    /// </summary>
    public double Sigma
    {
      get { return sigma_; }
      set 
      { 
        if ( value <= 0.0 )
        {
          throw new InvalidArgumentException(String.Format(
              "Expected sigma > 0 in LognormalDistribution. Found sigma = {0}",
              value));
        }
        sigma_ = value;
        utility();
      }
    }

    /// <summary>
    /// The mean of the lognormal distribution.
    /// </summary>
		public double Mean
		{
			get { return mean_; }
		}

    /// <summary>
    /// The kurtosis of the lognormal distribution.
    /// </summary>
		public double Kurtosis
		{
			get { return kurtosis_; }
		}

    /// <summary>
    /// The skewness of the lognormal distribution.
    /// </summary>
		public double Skewness
		{
			get { return skewness_; }
		}

    /// <summary>
    /// The variance of the lognormal distribution.
    /// </summary>
		public double Variance
		{
			get { return variance_; }
		}

    /// <summary>
    /// Sets mu and sigma and recomputes the derived quantities.
    /// </summary>
    /// <param name="mu">Lognormal mu.</param>
    /// <param name="sigma">Lognormal sigma.</param>
    public void SetParameters( double mu, double sigma )
    {
      // No sigma check happens here before the assignment. utility() throws, but only after sigma_
      // has already been overwritten.
      mu_ = mu;
      sigma_ = sigma;
      utility();
    }

    /// <summary>
    /// The lognormal cumulative distribution function evaluated at x.
    /// </summary>
    /// <param name="x">A value at which to evaluate the CDF.</param>
    /// <returns>
    /// The value of the lognormal cumulative distribution function
    /// evaluated at x.
    /// </returns> 
    public override double CDF( double x )
    {
      // There is no mass at x <= 0, where Log gives NaN or negative infinity.
      if ( x <= 0.0 ) return 0.0;
      double xNew = ( Math.Log( x ) - mu_ ) / sigmaRoot2_;
      return 0.5 + 0.5*errorFunction( xNew );
    }

    /// <summary>
    /// The lognormal inverse cumulative distribution function for given
    /// quantile.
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
      if (p > 1.0 || p < 0.0) {
        return Double.NaN;
      } else if (p == 1.0) {
        return Double.PositiveInfinity;
      } else if (p == 0.0) {
        // The support starts at zero, so the lower quantile bound is 0, not negative infinity.
        return 0.0;
      }
      // Exp of the normal quantile is the lognormal quantile. For example, the median at p = 0.5
      // is e^mu.
      return Math.Exp(associatedNormal_.InverseCDF(p));
    }

    /// <summary>
    /// The lognormal probability density at x.
    /// </summary>
    /// <param name="x">A value at which to evaluate the PDF.</param>
    /// <returns>
    /// The value of the lognormal probability density function at x.
    /// </returns>
    public override double PDF( double x )
    {
      if (x < 0.0) {
        throw new InvalidArgumentException("Expected non-negative value for x in LognormalDistribution PDF");
      } else if ( x == 0.0 ) {
        // The density tends to 0 as x approaches 0, so it is returned directly instead of
        // evaluating Log(0).
        return 0.0;
      }
      double w = Math.Log(x) - mu_;
      double w2 = w*w;
      return (1.0 / (x*sigmaRoot2pi_)) * Math.Exp( -w2/twoSigmaSqr_ );
    }
    
    /// <summary>
    /// Makes a deep copy of this LognormalDistribution.
    /// </summary>
    /// <returns>An identical distribution.</returns>
    public override object Clone()
    {
      return new LognormalDistribution( mu_, sigma_ );
    }

    public override string ToString()
    {
      return string.Format("Lognormal distribution, mu = {0}, sigma = {1}", mu_, sigma_);
    }

    #region Private Utility Functions

    private void utility()
    {
      if ( sigma_ <= 0.0 )
      {
        throw new InvalidArgumentException(String.Format(
          "Expected sigma > 0 in LognormalDistribution. Found sigma = {0}",
          sigma_));
      }
      double a = sigma_*sigma_;
      double b = Math.Exp( a );
      mean_ = Math.Exp( mu_ + a/2.0 );
      variance_ = (b-1.0) * Math.Exp(2.0*mu_ + a );
      // The skewness is (e^a + 2) * sqrt(e^a - 1) with a = sigma^2. With sigma = 1 it is about
      // 6.18.
      skewness_ = (b + 2) * Math.Sqrt( b - 1.0 );
      // This is excess kurtosis, hence the -6. With sigma = 1 it is about 110.9.
      kurtosis_ = Math.Exp( 4.0*a ) + 
        2.0*Math.Exp( 3.0*a ) + 3.0*Math.Exp( 2.0*a ) - 6.0;
      twoSigmaSqr_ = 2.0*a;
      sigmaRoot2pi_ = sigma_ * sqrt2pi;
      sigmaRoot2_ = sigma_ * Math.Sqrt( 2.0 );
      // NormalDistribution receives sigma squared, so its second argument is taken here as a
      // variance.
      associatedNormal_ = new NormalDistribution(mu_, sigma_*sigma_);
    }

    private static double errorFunction( double x )
    {
      if ( x < 0.0 )
      {
        // This gives erf(x) = P(1/2, x^2), the regularized incomplete gamma. The function is odd,
        // so the sign is restored for negative x.
        return -SpecialFunctions.IncompleteGamma( .5, x*x );
      }
        
      return SpecialFunctions.IncompleteGamma( .5, x*x );
    }
    #endregion
    
    #region Data Fields

    double mu_;
    double sigma_;
    double sigmaRoot2pi_;
    double sigmaRoot2_;
    double twoSigmaSqr_;
    double mean_;
    double variance_;
    double skewness_;
    double kurtosis_;
    NormalDistribution associatedNormal_;

    static readonly double sqrt2pi = Math.Sqrt(2.0 * Math.PI);
    #endregion
  }
}
