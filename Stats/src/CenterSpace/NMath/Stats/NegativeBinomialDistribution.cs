using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A model of a Negative Binomial probability distribution.
  /// </summary>
  [Serializable]
  public class NegativeBinomialDistribution : ProbabilityDistribution,
    IRandomVariableMoments
  {
    #region Constructors

    public NegativeBinomialDistribution() : this( 2, 0.5 ) {}

    public NegativeBinomialDistribution( int n, double p )
    {
      if( n < 0 )
      {
        throw new InvalidArgumentException( 
          "Number of sucesses must be >=0 in NegativeBinomialDistribution." );
      }
      if( p < 0 || p > 1 )
      {
        throw new InvalidArgumentException( "Probability of success in " +
          "NegativeBinomialDistribution must be >= 0 and <= 1" );
      }
      n_ = n;
      p_ = p;
    }

    #endregion // Constructors

    #region Properties

    public int NumberOfSuccesses
    {
      get { return n_; }
      set 
      {
        if( value < 0 )
        {
          throw new InvalidArgumentException(
            "Number of successes must be >=0 in NegativeBinomialDistribution." );
        }
        n_ = value;
      }
    }

    public double ProbabilityOfSuccess
    {
      get { return p_; }
      set 
      {
        if( value < 0 || value > 1 )
        {
          throw new InvalidArgumentException( 
            "Probability of success in NegativeBinomialDistribution must be " +
            ">= 0 and <= 1" );
        }
        p_ = value; 
      }
    }

    #endregion // Properties    

    #region Mean and Variance

    public double Mean
    {
      // With n = 2 and p = 0.5 the mean is 4. When p = 0 this divides by zero, giving Infinity, or
      // NaN when n = 0.
      get { return n_ / p_; }
    }

    public double Variance
    {
      // With n = 2 and p = 0.5 the variance is 2 * 0.5 / 0.25 = 4.
      get { return (n_ * (1-p_) ) / (p_ * p_); }
    }

    public double Skewness
    {
      get { return (2 - p_) / Math.Sqrt(n_ * (1-p_) ); }
    }

    public double Kurtosis
    {
      get { return (6 * (1-p_) + p_ * p_)/ (n_ * (1-p_) ); }
    }
    #endregion // Mean and Variance

    #region Methods

    /// <summary>
    /// Returns the probability density function at x.
    /// </summary>
    /// <param name="x">The location on the domain.</param>
    /// <returns>The probability density function at x.</returns>
    public override double PDF( double x )
    {
      if( x < 0 )
      {
        throw new InvalidArgumentException( 
          "Bad x in negative binomial PDF function. x must be >= 0." );
      }
      int iX = (int)Math.Floor(x);
      // Only whole numbers carry mass, so 2.5 gives 0 while 2.0 is evaluated.
      if( iX != x )
      {
        return 0;
      }
      // With p = 1 the factor (1-p)^(iX-n) is Math.Pow(0, negative), which is Infinity, so this
      // case returns 0 before that power is computed.
      if( p_ == 1 && n_ > iX)
      {
        return 0;
      }
      return StatsFunctions.Binomial(iX-1,n_-1) * 
        Math.Pow(p_,n_) * Math.Pow(1-p_,iX-n_);
    }

    /// <summary>
    /// The cumulative distribution function of the negative binomial distribution 
    /// at the given point x.
    /// </summary>
    /// <param name="x">The location on the domain.</param>
    /// <returns>The cumulative distribution function at x.</returns>
	  public override double CDF( double x )
	  {
      if( x < 0 )
      {
        throw new InvalidArgumentException( 
          "Bad x in negative binomial CDF function. x must be >= 0." );
      }
      int iX = (int)Math.Floor(x);
	    double sum = 0.0;
		  
      // This sums PDF at every integer from 0 to floor(x), so the cost grows linearly with x. For
      // example, x = 3.7 adds PDF(0) through PDF(3).
      for( int i = 0; i <= iX; i++ )
      {
        sum += PDF( i );
      }
      return sum;
	  }

    /// <summary>
    /// The inverse cumulative distribution function of the negative binomial distribution, i.e.,
    /// the value <c>x</c> such that <c>P(X &lt;= x) = p</c>.
    /// </summary>
    /// <param name="p">The probability of a random variable being less than or
    /// equal to <c>x</c>.</param>
    /// <returns>The value <c>x</c> such that <c>P(X &lt;= x) = p</c>.</returns>
    public override double InverseCDF( double p )
    {
      if( p < 0 || p > 1 )
      {
        throw new InvalidArgumentException(
           "Bad p in negative binomial InverseCDF function. p must be >= 0 and" +
           " <= 1." );
      }

      // check some of the extreme points

      // for a discrete distribution, inverseCDF is defined as:
      // inverseCDF(0) = 0 (since x must be an integer in the range >= 0)
      // inverseCDF(1) = Infinity
      if( p == 0 )
      {
        return 0;
      }
      if( p == 1 )
      {
        return Double.PositiveInfinity;
      }

      double xmin, xmax, xmid, ymid;

      // The mean will provide as good a first guess as any.
      xmax = Mean;
      // But check to verify p is in range [CDF(xmid),1)
      ymid = CDF( xmax );

      // bump up x if necessary
      while( ymid < p )
      {
        // Ideally we could shift by 1 less the current probability mass
        // function evaluated at the mean. But to be conservative, shift
        // by just 1.
        xmax += 1;
        ymid = CDF( xmax );
      }
      xmid = xmax;

      xmin = InverseCdfUsingBracket(p, 0, xmid );
      int intPart = (int)Math.Floor( xmin );
      // The bracket search returns a real value, but the distribution is discrete. A result within
      // MACHINE_EPSILON above an integer is taken as that integer, and anything else rounds up.
      // For example, 3.0000000000000001 gives 3 and 3.2 gives 4.
      if( xmin - intPart < MACHINE_EPSILON )
      {
        return intPart;
      }
      return Math.Ceiling( xmin );
    }

    public override Object Clone()
    {
      // The fields are copied directly, skipping the setters, because the source values already
      // passed validation.
      return new NegativeBinomialDistribution() { n_ = this.n_, p_ = this.p_ };
    }

    public override string ToString()
    {
      return String.Format( "Negative binomial distribution, n = {0}, p = {1}", n_, p_ );
    }

    #endregion // Methods

    #region Fields

    private int n_;
    private double p_;
    #endregion
  }
}
