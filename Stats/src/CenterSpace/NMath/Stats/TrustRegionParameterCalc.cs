using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Analysis;
using App.Filters;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Logistic regression parameter calculator using the trust-region optimizer.
  /// </summary>
  /// <remarks>
  /// This calculator uses CenterSpace.NMath.Analysis.TrustRegionMinimizer to
  /// calculate the parameters of a logistic regression model.
  /// </remarks>
  [Serializable]
  public class TrustRegionParameterCalc : ILogisticRegressionCalc, ICloneable
  {
    /// <summary>
    /// Initializes a new instance of TrustRegionParameterCalc given a 
    /// TrustRegionMinimizer.
    /// </summary>
    /// <param name="minimizer">
    /// Trust-region minimizer used to calculate parameters.
    /// </param>
    public TrustRegionParameterCalc( TrustRegionMinimizer minimizer )
    {
      minimizer_ = minimizer;
    }

    /// <summary>
    /// Initializes a new instance of TrustRegionParameterCalc given default 
    /// minimizer.
    /// </summary>
    /// <remarks>
    /// Uses default TrustRegionMinimizer settings for tolerance and 
    /// maximum number of iterations.
    /// </remarks>
    public TrustRegionParameterCalc()
      : this( new TrustRegionMinimizer() )
    { }

    /// <summary>
    /// Initializes a new instance of TrustRegionParameterCalc given custom 
    /// convergence criterion.
    /// </summary>
    /// <param name="tolerance">
    /// Tolerance used to check for convergence.
    /// </param>
    /// <remarks>
    /// Uses default maximum number of iterations.
    /// </remarks>
    public TrustRegionParameterCalc( double tolerance )
      : this( new TrustRegionMinimizer( tolerance ) )
    { }

    /// <summary>
    /// Initializes a new instance of TrustRegionParameterCalc given custom 
    /// maximum number of iterations.
    /// </summary>
    /// <param name="maxIterations">
    /// Maximum number of iterations.
    /// </param>
    /// <remarks>
    /// Uses default tolerance for checking convergence.
    /// </remarks>
    public TrustRegionParameterCalc( int maxIterations )
      : this( new TrustRegionMinimizer( maxIterations ) )
    { }

    /// <summary>
    /// Initializes a new instance of TrustRegionParameterCalc with custom 
    /// maximum number of iterations and custom convergence tolerance.
    /// </summary>
    /// <param name="maxIterations">
    /// Maximum number of iterations.
    /// </param>
    /// <param name="tolerance">
    /// Tolerance used to check for convergence.
    /// </param>
    public TrustRegionParameterCalc( int maxIterations,
      double tolerance )
      : this( new TrustRegionMinimizer( tolerance, maxIterations ) )
    { }

    /// <summary>
    /// Get/set the maximum number of iteration used to solve for the
    /// parameters.
    /// </summary>
    public int MaxIterations
    {
      get { return minimizer_.MaxIterations; }
      set { minimizer_.MaxIterations = value; }
    }

    /// <summary>
    /// Returns iteration count.
    /// </summary>
    public int Iterations
    {
      get { return minimizer_.Iterations; }
    }

    /// <summary>
    /// Returns the underlying minimizer used to solve for the parameters.
    /// </summary>
    public TrustRegionMinimizer Minimizer
    {
      get { return minimizer_; }
    }

    /// <summary>
    /// The information matrix of the calculated parameters.
    /// </summary>
    /// <remarks>
    /// The information matrix of the parameters, is the negative of the the
    /// Hessian of the logistic regression model likelihood function, all 
    /// evaluated at the calculated parameters.
    /// </remarks>
    public DoubleMatrix InformationMatrix
    {
      get
      {
        if( infoMat_ == null )
        {
          // Before any calculation X_ is null and this returns null.
          if( X_ != null )
          {
            // The information matrix is sum over rows of x_ij x_im pi_i (1 - pi_i), computed
            // lazily on first access and cached until the next CalculateParameters call.
            int p = X_.Cols;
            int n = X_.Rows;
            infoMat_ = new DoubleMatrix( p, p );
            for( int j = 0; j < p; j++ )
            {
              for( int m = 0; m < p; m++ )
              {
                for( int i = 0; i < n; i++ )
                {
                  infoMat_[j, m] += ( X_[i, j] * X_[i, m] * pi_[i] * ( 1 - pi_[i] ) );
                }
              }
            }
          }
        }
        return infoMat_;
      }
    }

    /// <summary>
    /// True if minimizer converged on the parameters.
    /// </summary>
    public bool Converged
    {
      get
      {
        // Zero iterations is treated as not converged, as is stopping at the iteration limit.
        return ( minimizer_.Iterations != 0 && !minimizer_.MaxIterationsMet );
      }
    }

    /// <summary>
    /// True if the parameter calculation is valid.
    /// </summary>
    public bool IsGood
    {
      get { return isGood_; }
    }

    /// <summary>
    /// Provides more information on whether the computation was successful.
    /// </summary>
    public string CalculationMessage
    {
      get { return calcMessage_; }
    }

    /// <summary>
    /// Calculates parameters for logistic regression.
    /// </summary>
    /// <param name="X">
    /// The matrix of observed indepedent variables.
    /// </param>
    /// <param name="observations">
    /// Vector of observations.
    /// </param>
    /// <returns>
    /// Vector of parameter estimates.
    /// </returns>
    /// <remarks>
    /// Observations should be in <i>{0,1}</i>, probably in the form of being
    /// created from a binary predictor function.
    /// </remarks>
    public DoubleVector CalculateParameters( DoubleMatrix X, 
      DoubleVector observations )
    {
      X_ = X;
      // The cached information matrix belongs to the previous fit, so it is cleared whenever a new
      // X is supplied.
      infoMat_ = null;

      LogisticLikelihoodFunction nlf =
        new LogisticLikelihoodFunction( X, observations );

      // The starting point is all zeros, one entry per column of X.
      DoubleVector estParams = new DoubleVector( X.Cols );

      // The minimizer is applied to the score vector; a zero score is the likelihood maximum.
      DoubleVector parameters = minimizer_.Minimize( nlf, estParams );

      if( minimizer_.MaxIterationsMet )
      {
        isGood_ = false;
      }
      else
      {
        isGood_ = true;
      }

      // The stop criterion text is recorded whether or not the fit succeeded.
      calcMessage_ = minimizer_.StopCriterion.ToString();
      
      // These are the probabilities from the last evaluation during minimization, which the
      // information matrix uses.
      pi_ = nlf.Probabilities;

      return parameters;
    }

    public object Clone()
    {
      TrustRegionParameterCalc clonedCalc =
        new TrustRegionParameterCalc( (TrustRegionMinimizer) minimizer_.Clone() );

      clonedCalc.isGood_ = this.isGood_;

      clonedCalc.infoMat_ = ( this.infoMat_ == null ) ?
        null : (DoubleMatrix) this.infoMat_.Clone();
      // calcMessage_ starts as an empty string, so it is not null here before any calculation.
      clonedCalc.calcMessage_ = (string) this.calcMessage_.Clone();
      if( this.pi_ != null )
      {
        clonedCalc.pi_ = new double[this.pi_.Length];
        Array.Copy( this.pi_, clonedCalc.pi_, this.pi_.Length );
      }
      if( this.X_ != null )
      {
        clonedCalc.X_ = (DoubleMatrix) this.X_.Clone();
      }
      
      return clonedCalc;
    }

    private bool isGood_;
    private string calcMessage_ = "";
    private double[] pi_;
    private DoubleMatrix infoMat_;
    private DoubleMatrix X_;
    private TrustRegionMinimizer minimizer_;
  }
}

namespace App.Filters
{
  internal class LogisticLikelihoodFunction : DoubleMultiVariableFunction
  {
    DoubleMatrix X;
    DoubleVector observations;
    double[] pi_ = null;

    public LogisticLikelihoodFunction( DoubleMatrix X, DoubleVector observations )
        : base( X.Cols, X.Cols )
    {
      pi_ = new Double[X.Rows];
      this.X = X;
      this.observations = observations;
    }

    public double[] Probabilities
    {
      get { return pi_; }
    }

    public override void Evaluate( DoubleVector beta,
      ref DoubleVector likelihoodPartials )
    {
      for( int i = 0; i < X.Rows; i++ )
      {
        // pi_i is the logistic function of x_i dot beta; e.g. a dot product of 0 gives 0.5. Exp is
        // only taken of non-positive values, so large dot products of either sign do not overflow.
        double tmp = NMathFunctions.Dot( beta, X.Row( i ) );
        double e = Math.Exp( -Math.Abs( tmp ) );
        pi_[i] = ( tmp >= 0.0 ) ? ( 1.0 / ( 1.0 + e ) ) : ( e / ( 1.0 + e ) );
      }
      for( int j = 0; j < likelihoodPartials.Length; j++ )
      {
        likelihoodPartials[j] = 0.0;
        DoubleVector temp = X.Col( j );
        for( int i = 0; i < X.Rows; i++ )
        {
          // Each partial is sum over rows of x_ij (y_i - pi_i), the gradient of the
          // log-likelihood.
          likelihoodPartials[j] += ( temp[i] * ( observations[i] - pi_[i] ) );
        }
      }
    }
  }
}
