using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Analysis;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Box-Cox transformation.
  /// </summary>
  /// 
  /// <include file='docs/boxcox.xml' path='docs/class[@name="BoxCox"]/overview/*'/>

  public class BoxCox
  {
    /// <summary>
    /// Default lambda search interval.
    /// </summary>
    public static readonly Interval LAMBDA_INTERVAL = new Interval( -5, 5 );
    /// <summary>
    /// Default lambda epsilon.
    /// </summary>
    public const double LAMBDA_EPSILON = 1.0e-8;

    DoubleVector tData_;
    double lambda_;
    Interval interval_;
    double lambdaEpsilon_ = LAMBDA_EPSILON;

    #region Constructors

    /// <summary>
    /// Constructs a boxCox from some original data.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This function assumes that the data is strictly positive. The best
    /// lambda is searched for in the given interval, using the default
    /// lambda epsilon.
    /// </para>
    /// </remarks>
    /// <param name="data">An array of strictly positive data.</param>
    /// <param name="lambdaInterval">the minimum and maximum values to
    /// search for the best lambda.</param>

    public BoxCox( DoubleVector data, Interval lambdaInterval ) 
      : this ( data, lambdaInterval, LAMBDA_EPSILON )
    {}
    /// <summary>
    /// Constructs a boxCox from some original data.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This function assumes that the data is strictly positive. The
    /// transformation is applied in the interval argmin argmax. The
    /// stepSize specifies the size of the steps for argmin to argmax. 
    /// epsilon specifies the meaning of lambda being zero.
    /// </para>
    /// </remarks>
    /// <param name="data">An array of strictly positive data.</param>
    /// <param name="lambdaInterval">the minimum and maximum values to
    /// search for the best lambda.</param>
    /// <param name="stepSize">the size of the steps to increment lambda.</param>
    /// <param name="epsilon">see above.</param>

    public BoxCox( DoubleVector data, Interval lambdaInterval,
      double stepSize, double epsilon )
    {
      // The epsilon is stored before the search so callers reading LambdaEpsilon see the value the
      // search used.
      lambdaEpsilon_ = epsilon;

      interval_ = lambdaInterval;
      // first calculate the var to boxcox
      lambda_ = bestLambda( data, lambdaInterval, 
        stepSize, epsilon );
      tData_ = Transform( data, lambda_, lambdaEpsilon_ );
    }

    /// <summary>
    /// Constructs a boxCox from some original data.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This function assumes that the data is strictly positive.The
    /// transformation is applied in the interval minLambda maxLambda.
    /// </para>
    /// </remarks>
    /// <param name="data">An array of strictly positive data.</param>
    /// <param name="minLambda">The minimum value to search for the 
    /// best lambda.</param>
    /// <param name="maxLambda">The maximum value to search for the 
    /// best lambda.</param>
    /// <param name="stepSize">The size of the steps to increment lambda.</param>

    public BoxCox( DoubleVector data, double minLambda, double maxLambda, 
      double stepSize )
    {
      interval_ = new Interval( minLambda, maxLambda, Interval.Type.Closed );

      lambda_ = bestLambda( data, interval_, stepSize, lambdaEpsilon_ );
      tData_ = Transform( data, lambda_, lambdaEpsilon_ );
    }

    /// <summary>
    /// Constructs a boxCox from some original strictly positive data.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This function assumes that the data is nonnegative. It performs a
    /// search for lambda between the interval [-5, 5] with a 0.01 step size. 
    /// </para>
    /// </remarks>
    /// <param name="data">An array of nonnegative data.</param>

    public BoxCox( DoubleVector data )
      : this( data, LAMBDA_INTERVAL, LAMBDA_EPSILON )
    {
    }

    /// <summary>
    /// Constructs a boxCox from some original data.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If you wish to specify lambda directly use the constructor that
    /// takes a lambda value. This function performs a search for the best
    /// lambda for the data in the specified lambda interval.
    /// </para>
    /// <para>
    /// This function assumes that the data is strictly positive.The
    /// transformation is applied in the interval argmin argmax. lambdaEpsilon
    /// specifies the meaning of lambda being zero.
    /// </para>
    /// </remarks>
    /// <param name="data">An array of strictly positive data.</param>
    /// <param name="lambdaInterval">The minimum and maximum values to search 
    /// for the best lambda.</param>
    /// <param name="lambdaEpsilon">See above.</param>

    public BoxCox( DoubleVector data, Interval lambdaInterval,
      double lambdaEpsilon )
    {
      lambdaEpsilon_ = lambdaEpsilon;

      // first calculate the var to boxcox
      interval_ = lambdaInterval;

      // Brent minimizes, so the log-likelihood is negated; the minimum of the negated function is
      // the lambda that maximizes the likelihood.
      var loglik = new OneVariableFunction(
        delegate( double x )
        {
          // Captures the field, not the parameter; both hold the same value here because it was
          // assigned just above.
          return -LogLikelihood( data, x, lambdaEpsilon_ );
        } );

      BrentMinimizer minimizer = new BrentMinimizer();

      // The BrentMinimizer may throw an exception here if the solution
      // doesn't converge. I dont want client code having to wrap this
      // in a try catch block, so I'll wrap it here.
      bool exceptionCaught = false;
      // Any exception from the minimizer is swallowed and turned into a fallback to the grid
      // search, so construction does not throw on non-convergence.
      try
      {
        lambda_ = minimizer.Minimize( loglik, lambdaInterval );
      }
      catch (Exception)
      {
        exceptionCaught = true;
      }

      // A result without the tolerance met is treated like a failure, so lambda always comes from
      // either a converged Brent step or the grid search.
      if ( exceptionCaught || !minimizer.ToleranceMet )
      {
        // The BrentMinimizer fails occasionally. When this happens we 
        // determine lambda via brute force search.
        lambda_ = bestLambda( data, interval_, lambdaEpsilon_ );
      }

      tData_ = Transform( data, lambda_, lambdaEpsilon_ );
    }

    #endregion

    #region Properties

    /// <summary>
    /// The (optimal) lambda value.
    /// </summary>

    public double Lambda
    {
      get { return lambda_; }
    }

    /// <summary>
    /// The lambda epsilon value.
    /// </summary>

    public double LambdaEpsilon
    {
      get { return lambdaEpsilon_; }
    }

    /// <summary>
    /// The  boxed cox data that maximizes the log liklihood function.
    /// </summary>

    public DoubleVector TransformedData
    {
      get { return tData_; }
    }

    /// <summary>
    /// Returns the interval searched for optimal lambda
    /// </summary>

    public Interval LambdaInterval
    {
      get { return interval_; }
    }

    #endregion

    #region Methods

    #region Public Static Methods

    /// <summary>
    /// Computes the log-likelihood for a given box-cox transformation.
    /// </summary>
    /// <remarks>
    /// <para>
    /// lambda values with absolute value less than the default lambda epsilon
    /// (1E-8) are treated as zero.
    /// </para>
    /// </remarks>
    /// <param name="data">The data values.</param>
    /// <param name="lambda">lambda > 0</param>
    /// <returns></returns>

    public static double LogLikelihood( DoubleVector data, double lambda )
    {
      return LogLikelihood( data, lambda, LAMBDA_EPSILON );
    }

    /// <summary>
    /// Computes the log-likelihood for a given box-cox transformation.
    /// </summary>
    /// <param name="data">The data values.</param>
    /// <param name="lambda"></param>
    /// <param name="lambdaEpsilon">lambda values with absolute value less 
    /// than the <paramref name="lambdaEpsilon"/> are treated as zero.
    /// </param>
    /// <returns></returns>

    public static double LogLikelihood( DoubleVector data, double lambda,
      double lambdaEpsilon )
    {
      double LogSum = 0;
      // DoubleVector may be a strided view into a larger block, so elements are read from Offset
      // stepping by Stride rather than by index.
      int offset = data.DataBlock.Offset;
      for ( int i = 0; i < data.Length; i++ )
      {
        LogSum += Math.Log( data.DataBlock.Data[offset] );
        offset += data.Stride;
      }

      // A zero value gives log 0 = -infinity and a negative value gives NaN, so this check rejects
      // any non-positive data before the likelihood is formed.
      if ( double.IsNegativeInfinity( LogSum ) || double.IsNaN( LogSum ) )
      {
        throw new InvalidArgumentException(
          "Data values for Box Cox Log Likelihood Function must be positive." );
      }

      DoubleVector tData = Transform( data, lambda, lambdaEpsilon );
      // Profile log-likelihood: -n/2 * ln(variance of transformed data) + (lambda - 1) * sum ln x.
      // The second term is the Jacobian of the transform. For x = {1, e}, lambda = 1: sum ln x =
      // 1, the Jacobian term is 0, and only the variance term remains.
      double res = -(data.Length) / 2.0 * Math.Log( 
        NMathFunctions.Variance( tData ) ) + 
          ( lambda - 1 ) * LogSum;

      return res;
    }

    /// <summary>
    /// Box-Cox Transform.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This static function contructs the transformed data for the the specified
    /// box-cox transformation. It is required that the data be strictly nonnegative.
    /// Lambda values with absolute value less than the lambda epsilon are treated
    /// as zero.
    /// </para>
    /// </remarks>
    /// <param name="data">The data to be transformed.</param>
    /// <param name="lambda">The lambda factor for the transformation.</param>
    /// <param name="epsilon">Lambda epsilon for tranition to the natural log
    /// transformation for lambdas close to zero.</param>
    /// <returns>The transformed data.</returns>

    public static DoubleVector Transform( DoubleVector data, double lambda, double epsilon )
    {
      // A zero value is accepted only when lambda is exactly 0; for lambda within epsilon but not
      // 0 a non-positive value still throws.
      if ( !AreAllPositive( data ) )
      {
        if ( lambda != 0 )
        {
          throw new InvalidArgumentException(
            "Data being transformed must be positive." );
        }
      }

      // Within epsilon of zero (x^lambda - 1)/lambda is replaced by its limit ln x; evaluating it
      // directly would divide by a near-zero lambda.
      if ( Math.Abs( lambda ) < epsilon )
      {
        // natural log is the box-cox transformation in the limit as lambda
        // goes to zero.
        return NMathFunctions.Log( data );
      }

      DoubleVector tdata = new DoubleVector( data.Length );
      int offset = data.DataBlock.Offset;
      for (int i = 0; i < data.Length; i++)
      {
        double value = data.DataBlock.Data[offset];
        offset += data.Stride;

        // Only reached with all-positive data or lambda exactly 0, and the second case returns
        // above unless epsilon is non-positive.
        if ( value < 0 )
        {
          throw new InvalidArgumentException("Data being transformed must be nonnegative.");
        }

        // The result is written to a fresh contiguous vector, so it is indexed by i, unlike the
        // strided source. Example: x = 4, lambda = 0.5 gives (2 - 1) / 0.5 = 2.
        tdata.DataBlock.Data[i] = ( Math.Pow( value, lambda ) - 1 ) / lambda;
      }

      return tdata;
    }

    /// <summary>
    /// Box-Cox Transform
    /// </summary>
    /// <remarks>
    /// <para>
    /// This static function contructs the transformed data for the the specified
    /// box-cox transformation. It is required that the data be strictly nonnegative.
    /// </para>
    /// </remarks>
    /// <param name="data">The data to be transformed.</param>
    /// <param name="lambda">The lambda factor for the transformation.</param>
    /// <returns>The transfomed data.</returns>

    public static DoubleVector Transform( DoubleVector data, double lambda )
    {
      return Transform( data, lambda, LAMBDA_EPSILON );
    }
    #endregion
    #region Private Methods

    static double bestLambda( DoubleVector data, Interval lambdaInterval,
      double lambdaEpsilon )
    {
      // default to a 0,1, .... 999 (divivsions) search for the best lambda.
      double stepSize = Math.Max( 0.01, 
        ( lambdaInterval.Max-lambdaInterval.Min ) / 1000 );

      return bestLambda( data, lambdaInterval, stepSize, lambdaEpsilon ); 
    }

    static double bestLambda( DoubleVector data, Interval lambdaInterval, 
      double stepSize, double epsilon )
    {
      // Repeated addition accumulates rounding, so the last grid point may fall just short of Max
      // and be skipped.
      double lambdaIncrement = lambdaInterval.Min;

      // Starts at the lowest finite double so the first finite likelihood always replaces it.
      double minLogLik = double.MinValue;
      // Stays NaN if no grid point gives a finite likelihood, and that NaN becomes Lambda.
      double minlambda = double.NaN;

      while ( lambdaIncrement <= lambdaInterval.Max )
      {
        double lik = LogLikelihood( data, lambdaIncrement, epsilon );

        // Infinite or NaN likelihoods, for example from a zero variance, are skipped instead of
        // winning the comparison.
        if ( !double.IsInfinity( lik ) && !double.IsNaN( lik ) )
        {
          // Strict comparison keeps the smallest lambda among equal likelihoods.
          if ( lik > minLogLik )
          {
            minLogLik = lik;
            minlambda = lambdaIncrement;
          }
        }

        lambdaIncrement += stepSize;
      }

      return minlambda;
    }

    //
    // true of all elements of vec are positive
    //    
    static bool AreAllPositive( DoubleVector vec )
    {
      // Walks the strided view the same way as LogLikelihood. An empty vector returns true.
      int offset = vec.DataBlock.Offset;
      for ( int i = 0; i < vec.Length; i++ )
      {
        // Zero counts as not positive.
        if ( vec.DataBlock.Data[offset] <= 0 )
        {
          return false;
        }
        offset += vec.Stride;
      }

      return true;
    }

    //
    // true of all elements of vec are nonnegative
    //    
    static bool AreAllNonNegative( DoubleVector vec )
    {
      int offset = vec.DataBlock.Offset;
      for ( int i = 0; i < vec.Length; i++ )
      {
        if ( vec.DataBlock.Data[offset] < 0 )
        {
          return false;
        }
        offset += vec.Stride;
      }

      return true;
    }

    #endregion

    #endregion

  }
}
