using System;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// A one-sample t test.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <see cref="OneSampleTTest"/> tests if population mean has a certain value,
	/// given a sample.
	/// </para>
	/// <para>
	/// For further details, including the definition of the t distribution,
	/// see the <a href="../userguide/statistics_hypothesis_tests.html#onesampletttests">User Guide</a>.
	/// </para>
	/// </remarks>
	[Serializable]
	public class OneSampleTTest : ICloneable
	{
		#region Statics

		static double defaultXbar_ = 0;
		/// <summary>
		/// The default size must be at least two, because init rejects smaller samples. It also
		/// gives one degree of freedom.
		/// </summary>
		static int defaultN_ = 2;
		/// <summary>
		/// A nonzero default deviation keeps the default standard error at 1/sqrt(2), not zero. A
		/// zero value would make init throw.
		/// </summary>
		static double defaultS_ = 1;
		static double defaultMu0_ = 0;
		static double defaultAlpha = 0.01;
		static HypothesisType defaultType = HypothesisType.TwoSided;

		/// <summary>
		/// Gets or sets the default <see cref="Alpha"/>.
		/// </summary>
		/// <value>The default Alpha. </value>
		public static double DefaultAlpha
		{
			get { return defaultAlpha; }
			// Constructors copy the default when they run. Changing it affects only objects
			// created afterwards, not existing ones.
			set { defaultAlpha = value; }
		}

		/// <summary>
		/// Gets or sets the default hypothesis type.
		/// </summary>
		/// <value>The default hypothesis type. </value>
		public static HypothesisType DefaultType
		{
			get { return defaultType; }
			set { defaultType = value; }
		}

		#endregion

		#region Fields

		private double alpha_;
		private HypothesisType type_;
		private double xbar_;
		private int n_;
		private double s_;
		private double mu0_;
		private double statistic_;
		private double sem_;
		private double leftcv_;
		private double rightcv_;
		private double pstat_;

		#endregion

		#region Construction

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.  This default constructor
		/// sets the sate of the object to the default state.
		/// </summary>
		public OneSampleTTest()
		: this( defaultXbar_, defaultS_, defaultN_, defaultMu0_ )
		{ }

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.  This constructor
		/// sets the sate of the object to the default state, but updates <see cref="Xbar"/>,
		/// <see cref="S"/>, <see cref="N"/>, and <see cref="Mu0"/>.
		/// </summary>
		/// <param name="xbar">Mean of sample.</param>
		/// <param name="s">Standard deviation in sample.</param>
		/// <param name="n">Number of samples.</param>
		/// <param name="mu0">Mean of underlying population.</param>

		public OneSampleTTest( double xbar, double s, int n, double mu0 ) 
			: this( xbar, s, n, mu0, defaultAlpha, defaultType ) { }

		/// <summary>
		/// The field initializer runs before any constructor body, so the distribution already
		/// exists when init sets its degrees of freedom. Being readonly, it is never replaced. Each
		/// call to init only changes its DegreesOfFreedom.
		/// </summary>
		private readonly TDistribution distribution_ = new TDistribution();
		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="xbar">Mean of sample.</param>
		/// <param name="s">Standard deviation in sample.</param>
		/// <param name="n">Number of samples.</param>
		/// <param name="mu0">Mean of underlying population.</param>
		/// <param name="alpha">See <see cref="OneSampleTTest.Alpha"/>.</param>
		/// <param name="type">See <see cref="OneSampleTTest.Type"/>.</param>
		public OneSampleTTest( double xbar, double s, int n, double mu0, 
			double alpha, HypothesisType type )
		{
			xbar_ = xbar;
			s_ = s;
			n_ = n;
			mu0_ = mu0;
			alpha_ = alpha;
			type_ = type;
			init();
		}

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t
		/// statistic and critical values.</param>
		/// <param name="mu0">Mean of underlying population.</param>
		public OneSampleTTest( DoubleVector data, double mu0 )
			: this( NMathFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
			StatsFunctions.NaNCount( data ), mu0, defaultAlpha, defaultType )
		{ }

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t 
		/// statistic and critical values. </param>
		/// <param name="mu0">Mean of underlying population.</param>
		/// <param name="alpha">See <see cref="OneSampleTTest.Alpha"/>.</param>
		/// <param name="type">See <see cref="OneSampleTTest.Type"/>.</param>
		public OneSampleTTest( DoubleVector data, double mu0, double alpha,
			HypothesisType type )
			: this( NMathFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
			StatsFunctions.NaNCount( data ), mu0, alpha, type )
		{ }

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t
		/// statistic and critical values.</param>
		/// <param name="mu0">Mean of underlying population.</param>
		public OneSampleTTest( double[] data, double mu0 )
			: this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
			StatsFunctions.NaNCount( data ), mu0, defaultAlpha, defaultType )
		{ }

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t 
		/// statistic and critical values. </param>
		/// <param name="mu0">Mean of underlying population.</param>
		/// <param name="alpha">See <see cref="OneSampleTTest.Alpha"/>.</param>
		/// <param name="type">See <see cref="OneSampleTTest.Type"/>.</param>
		public OneSampleTTest( double[] data, double mu0, double alpha,
			HypothesisType type )
			: this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
			StatsFunctions.NaNCount( data ), mu0, alpha, type )
		{ }

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="data">The sample data.  The length of the <see langword="int"/> array
		/// dteremines the count.</param>
		/// <param name="mu0">Mean of underlying population.</param>
		public OneSampleTTest( int[] data, double mu0 )
			: this( StatsFunctions.Mean( data ), StatsFunctions.StandardDeviation( data, BiasType.Unbiased ),
			data.Length, mu0, defaultAlpha, defaultType )
		{ }

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="data">The sample data. The length of the <see langword="int"/> array
		/// determines, the count.  </param>
		/// <param name="mu0">Mean of underlying population.</param>
		/// <param name="alpha">See <see cref="OneSampleTTest.Alpha"/>.</param>
		/// <param name="type">See <see cref="OneSampleTTest.Type"/>.</param>
		public OneSampleTTest( int[] data, double mu0, double alpha,
			HypothesisType type )
			: this( StatsFunctions.Mean( data ), StatsFunctions.StandardDeviation( data, BiasType.Unbiased ),
			data.Length, mu0, alpha, type )
		{ }

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t
		/// statistic and critical values.</param>
		/// <param name="mu0">Mean of underlying population.</param>
		public OneSampleTTest( IDFColumn data, double mu0 )
			: this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
			StatsFunctions.NaNCount( data ), mu0, defaultAlpha, defaultType )
		{ }

		/// <summary>
		/// Constructs an <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t 
		/// statistic and critical values. </param>
		/// <param name="mu0">Mean of underlying population.</param>
		/// <param name="alpha">See <see cref="OneSampleTTest.Alpha"/>.</param>
		/// <param name="type">See <see cref="OneSampleTTest.Type"/>.</param>
		public OneSampleTTest( IDFColumn data, double mu0, double alpha,
			HypothesisType type )
			: this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
			StatsFunctions.NaNCount( data ), mu0, alpha, type )
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// Gets the Student's-t distribution corresponding to the one sample t-test.
		/// </summary>
		/// <value>A <c>TDistribution</c> object.</value>
		public TDistribution Distribution
		{ get { return distribution_; } }

		/// <summary>
		/// Gets the degrees of freedom, which is <c>N</c> - 1.
		/// </summary>
		public int DegreesOfFreedom
		{ get { return (int) distribution_.DegreesOfFreedom; } }

		/// <summary>
		/// Gets or sets a value indicating the test significance level.  A hypothesis 
		/// test is typically conducted by comparing <see cref="P"/> with <c>alpha_</c>.
		/// See <see cref="Reject"/>.
		/// </summary>
		/// <value>The alpha value, between 0.0 and 1.0.</value>
		public double Alpha
		{
			get
			{
				return alpha_;
			}

			set
			{
				// The field is written before init so that init reads the new level. If init
				// throws, the new value stays stored.
				alpha_ = value;
				init();
			}
		}

		/// <summary>
		/// Gets or sets the hypothesis type being tested.  Determines how
		/// the <see cref="P"/>-value is computed.
		/// </summary>
		/// <value>Enumeration having values <see cref="HypothesisType.Left"/>,
		/// <see cref="HypothesisType.Right"/> and <see cref="HypothesisType.TwoSided"/>.
		/// </value>
		public HypothesisType Type
		{
			get
			{
				return type_;
			}

			set
			{
				// As with Alpha, the new type is stored first, and init then recomputes the
				// critical values for it.
				type_ = value;
				init();
			}
		}

		/// <summary>
		/// Gets a value representing the mean of the sample.
		/// </summary>
		public double Xbar
		{ get { return xbar_; } }

		/// <summary>
		/// Gets the standard deviation of the sample.
		/// </summary>
		public double S
		{ get { return s_; } }

		/// <summary>
		/// Gets the sample size.
		/// </summary>
		public int N
		{ get { return n_; } }

		/// <summary>
		/// Gets the mean of the population.
		/// </summary>
		public double Mu0
		{ get { return mu0_; } }

		/// <summary>
		/// Gets a value representing the computed t statistic.
		/// </summary>
		public double Statistic
		{ get { return statistic_; } }

		/// <summary>
		/// Gets the computed standard error of the mean.
		/// </summary>
		public double SEM
		{ get { return sem_; } }

		/// <summary>
		/// Gets the lower critical value.
		/// </summary>
		public double LeftCriticalValue
		{ get { return leftcv_; } }

		/// <summary>
		/// Gets the upper critical value.
		/// </summary>
		public double RightCriticalValue
		{ get { return rightcv_; } }

		/// <summary>
		/// Gets the lower confidence limit.
		/// </summary>
		/// <remarks>
		/// If the <see cref="Type"/> is <see cref="HypothesisType.Left"/>, <see cref="LowerConfidenceLimit"/>
		/// equals negative infinity.
		/// </remarks>
		public double LowerConfidenceLimit
		{
			get
			{
				if ( type_ == HypothesisType.Left )
					{ return Double.NegativeInfinity; }
				// For two-sided and right-sided tests, rightcv_ is the upper quantile, so
				// subtracting it gives the lower bound. Example: xbar = 10.5, sem = 0.5, df = 15,
				// alpha = 0.05 two-sided gives rightcv_ ≈ 2.131 and a lower limit ≈ 9.43.
				return xbar_ - rightcv_ * sem_;
			}
		}

		/// <summary>
		/// Gets the upper confidence limit.
		/// </summary>
		/// <remarks>
		/// If the <see cref="Type"/> is <see cref="HypothesisType.Right"/>, <see cref="UpperConfidenceLimit"/>
		/// equals positive infinity.
		/// </remarks>
		public double UpperConfidenceLimit
		{
			get
			{
				if ( type_ == HypothesisType.Right )
					{ return Double.PositiveInfinity; }
				// For a left-sided test rightcv_ is the 1 - alpha quantile, which makes this a
				// one-sided upper bound. For two-sided tests it is the mirror of the lower limit,
				// ≈ 11.57 in the same example.
				return xbar_ + rightcv_ * sem_;
			}
		}

		/// <summary>
		/// Gets the probability of the t statistic in the left tail.
		/// </summary>
		public double LeftProbability
		{ get { return pstat_; } }

		/// <summary>
		/// Gets the probability of the t statistic in the right tail.
		/// </summary>
		public double RightProbability
		{ get { return 1 - pstat_; } }

		/// <summary>
		/// Gets the "observed significance level" or <i>p</i>-value of the hypothesis test.
		/// </summary>
		/// <remarks>
		/// The <i>p</i>-value is the probability of observing a test statistic as large 
		/// as or larger (more extreme) than that observed in the direction predicted (or not 
		/// predicted for a two-tailed test).  
		/// Small <i>p</i>-values indicate that the null hypothesis is false, where smallness is 
		/// determined by tolerance to type I error.
		/// </remarks>
		public double P
		{
			get
			{
				switch ( type_ )
				{
				case HypothesisType.Left:
					return LeftProbability;

				case HypothesisType.Right:
					return RightProbability;

				case HypothesisType.TwoSided:
					// Doubles the smaller tail. Example: t = 1.0 with df = 15 gives a left tail of
					// ≈ 0.833 and a right tail of ≈ 0.167, so P ≈ 0.333.
					return 2.0 * ( LeftProbability < RightProbability? LeftProbability: RightProbability);

				default:
					throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the test rejects the null hypothesis.  Not rejecting
		/// the null hypothesis should not be seen as confirmation of the null hypothesis, but
		/// rather as an absense of evidence to reject it.
		/// </summary>
		/// <remarks>
		/// <alert term="note">This property is typically consulted for the <see cref="P"/>-value
		/// indicating a rejection rule but not the cause for the null hypothesis being rejected.
		/// Other indicators such as the confidence interval should also be considered.
		/// </alert>.
		/// </remarks>
		/// <value>Returns <see langword="true"/> if the <see cref="P"/>-value of the test is 
		/// less than the <see cref="Alpha"/> field; otherwise <see langword="false"/>.</value>
		public bool Reject
		{
			get
			{
				// The comparison is strict, so a P exactly equal to alpha retains the null
				// hypothesis.
				return P < alpha_;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, and
		/// <see cref="N"/>.
		/// </summary>
		/// <param name="xbar">Mean of sample.</param>
		/// <param name="s">Standard deviation in sample.</param>
		/// <param name="n">Number of samples.</param>
		public void Update( double xbar, double s, int n )
		{
			xbar_ = xbar;
			s_ = s;
			n_ = n;
			init();
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Mu0"/>.
		/// </summary>
		/// <param name="mu0">Mean of underlying population.</param>
		public void Update( double mu0 )
		{
			mu0_ = mu0;
			init();
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, <see cref="N"/>,
		/// and <see cref="Mu0"/>.
		/// </summary>
		/// <param name="xbar">Mean of sample.</param>
		/// <param name="s">Standard deviation in sample.</param>
		/// <param name="n">Number of samples.</param>
		/// <param name="mu0">Mean of underlying population.</param>
		public void Update( double xbar, double s, int n, double mu0 )
		{
			// mu0_ is set without calling init, so the overload below recomputes once with all
			// four new values.
			mu0_ = mu0;
			Update( xbar, s, n );
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, and
		/// <see cref="N"/>.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t
		/// statistic and critical values.</param>
		public void Update( double[] data )
		{
			xbar_ = StatsFunctions.NaNMean( data );
			s_ = StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased );
			// The count covers only non-NaN values, matching the mean and deviation above. Those
			// values alone decide whether init accepts the sample.
			n_ = StatsFunctions.NaNCount( data );
			init();
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, <see cref="N"/>,
		/// and <see cref="Mu0"/>.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t 
		/// statistic and critical values.</param>
		/// <param name="mu0">Mean of underlying population.</param>
		public void Update( double[] data, double mu0 )
		{
			// mu0_ is assigned first so that the single init inside Update(data) uses it.
			mu0_ = mu0;
			Update( data );
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, and
		/// <see cref="N"/>.
		/// </summary>
		/// <param name="data">The sample data.  The length of the <see langword="int"/> array
		/// dteremines the count.</param>
		public void Update( int[] data )
		{
			xbar_ = StatsFunctions.Mean( data );
			s_ =  StatsFunctions.StandardDeviation( data, BiasType.Unbiased );
			// An int array cannot hold NaN, so every element counts and the length is the sample
			// size.
			n_ = data.Length;
			init();
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, <see cref="N"/>,
		/// and <see cref="Mu0"/>.
		/// </summary>
		/// <param name="data">The sample data. The length of the <see langword="int"/> array
		/// determines, the count.  </param>
		/// <param name="mu0">Mean of underlying population.</param>
		public void Update( int[] data, double mu0 )
		{
			mu0_ = mu0;
			Update( data );
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, and
		/// <see cref="N"/>.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t 
		/// statistic and critical values. </param>
		public void Update( DoubleVector data )
		{
			xbar_ = NMathFunctions.NaNMean( data );
			s_ = StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased );
			n_ = StatsFunctions.NaNCount( data );
			init();
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, <see cref="N"/>,
		/// and <see cref="Mu0"/>.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t 
		/// statistic and critical values. </param>
		/// <param name="mu0">Mean of underlying population.</param>
		public void Update( DoubleVector data, double mu0 )
		{
			mu0_ = mu0;
			Update( data );
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, and
		/// <see cref="N"/>.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t 
		/// statistic and critical values.</param>
		public void Update( IDFColumn data )
		{
			xbar_ = StatsFunctions.NaNMean( data );
			s_ = StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased );
			n_ = StatsFunctions.NaNCount( data );
			init();
		}

		/// <summary>
		/// Updates <see cref="OneSampleTTest"/> object.  This method sets the state of the object
		/// to the default state, but updates <see cref="Xbar"/>, <see cref="S"/>, <see cref="N"/>
		/// and <see cref="Mu0"/>.
		/// </summary>
		/// <param name="data">The sample data. <see cref="StatsFunctions.NaNCount"/> determines
		/// the count.  The <see cref="Double.NaN"/> values are excluded from computation of t
		/// statistic and critical values.</param>
		/// <param name="mu0">Mean of underlying population.</param>
		public void Update( IDFColumn data, double mu0 )
		{
			mu0_ = mu0;
			Update( data );
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns a deep copy of the object.
		/// </summary>
		/// <returns>A deep copy of the object as a <see cref="System.Object"/>.</returns>
		public object Clone()
		{
			// Starting from the default constructor runs init once on the default sample, which is
			// valid. Writing the fields directly instead of through the Alpha and Type setters
			// avoids running init on a half-copied state. The clone gets its own distribution_
			// instance, because that field is created per object.
			OneSampleTTest ztest =
				new OneSampleTTest()
				{
					alpha_ = this.alpha_,
					type_ = this.type_,
					xbar_ = this.xbar_,
					n_ = this.n_,
					s_ = this.s_,
					mu0_ = this.mu0_
				};
			// The object initializer above writes the private fields directly and never calls
			// init, so the new object still holds the statistic, standard error, critical values
			// and degrees of freedom that the default constructor computed. This call recomputes
			// them from the copied inputs.
			ztest.init();
			return ztest;
		}
		#endregion

		#region Diagnostics

		/// <summary>
		/// Returns a string that represents this <see cref="OneSampleTTest"/> object.
		/// </summary>
		/// <returns>A string that represents this <see cref="OneSampleTTest"/> object.</returns>
		public override string ToString()
		{
			string newline = Environment.NewLine;

			StringBuilder sb = new StringBuilder();

			sb.Append( newline );
			sb.Append( "One Sample t Test" + newline );
			sb.Append( "-----------------" + newline );
			sb.Append( newline );

			sb.Append( "Sample mean = " + xbar_ + newline );
			sb.Append( "Sample standard deviation = " + s_ + newline );
			sb.Append( "Sample size = " + n_ + newline );
			sb.Append( "Population mean = " + mu0_ + newline );
			sb.Append( "Computed t statistic: " + statistic_ + ", df = " + DegreesOfFreedom + newline );
			sb.Append( newline );

			switch ( type_ )
			{
			case HypothesisType.Left:
				sb.Append( "Hypothesis type: one-sided to the left" + newline );
				sb.Append( "Null hypothesis: sample mean = population mean" + newline );
				sb.Append( "Alt hypothesis: sample mean < population mean" + newline );
				break;

			case HypothesisType.Right:
				sb.Append( "Hypothesis type: one-sided to the right" + newline );
				sb.Append( "Null hypothesis: sample mean = population mean" + newline );
				sb.Append( "Alt hypothesis: sample mean > population mean" + newline );
				break;

			case HypothesisType.TwoSided:
				sb.Append( "Hypothesis type: two-sided" + newline );
				sb.Append( "Null hypothesis: sample mean = population mean" + newline );
				sb.Append( "Alt hypothesis: sample mean != population mean" + newline );
				break;

			default:
				throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
			}

			sb.Append( "P-value: " + P + newline );

			sb.Append( (Reject? "REJECT " : "RETAIN " ) + "the null hypothesis for alpha = " +
				alpha_ +  newline );
			// This prints the confidence level as 1 - alpha, for example 0.99 for the default
			// alpha of 0.01. For one-sided types, one of the two printed limits is infinite.
			sb.Append( ( 1- alpha_ ) + " confidence interval: " + LowerConfidenceLimit + " " +
				UpperConfidenceLimit +  newline );

			return sb.ToString();
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Recomputes every derived value from xbar_, s_, n_, mu0_, alpha_ and type_. Every
		/// constructor, setter and Update ends here, so the cached results always match the inputs
		/// after a successful call. The checks come before any field is written. A throw therefore
		/// leaves the derived fields as they were, but any inputs already assigned by the caller
		/// stay assigned.
		/// </summary>
		private void init()
		{
			// A t distribution needs n - 1 >= 1 degrees of freedom, and the unbiased deviation
			// needs two values. For data with NaN entries the count covers only the non-NaN
			// values. So { 3, NaN } gives n = 1 and throws.
			if ( n_ < 2 )
			{
				throw new InvalidArgumentException( "Sample size cannot be less than two." );
			}
			sem_ = s_ / Math.Sqrt( n_ );
			// A zero deviation, as when every value is equal, would make the statistic infinite or
			// NaN.
			if ( sem_ == 0 )
			{
				throw new InvalidArgumentException( "Faulty data. Standard error of the mean " +
				"equals zero, causing division by zero." );
			}
			// Example: xbar = 10.5, mu0 = 10, s = 2, n = 16 gives sem = 2 / 4 = 0.5, t = 1.0 and
			// df = 15.
			statistic_ = ( xbar_ - mu0_ ) / sem_;
			// The t distribution's degrees of freedom, n - 1, are set here. The DegreesOfFreedom
			// property reads them back.
			distribution_.DegreesOfFreedom = n_ - 1;
			// pstat_ is the left-tail probability. RightProbability and P are both derived from
			// it, so the degrees of freedom must be set first.
			pstat_ = distribution_.CDF( statistic_ );
			switch ( type_ )
			{
			// Both one-sided types store the same pair: the alpha quantile on the left and the 1 -
			// alpha quantile on the right. Only the confidence limit that gets an infinite end
			// differs.
			case HypothesisType.Left:
			{
				leftcv_ = distribution_.InverseCDF( alpha_ );
				rightcv_ = distribution_.InverseCDF( 1.0 - alpha_ );
				break;
			}

			case HypothesisType.Right:
			{
				leftcv_ = distribution_.InverseCDF( alpha_ );
				rightcv_ = distribution_.InverseCDF( 1.0 - alpha_ );
				break;
			}

			case HypothesisType.TwoSided:
			{
				// The alpha is split between the two tails. Because the t distribution is
				// symmetric, leftcv_ equals -rightcv_.
				leftcv_ = distribution_.InverseCDF( alpha_ / 2 );
				rightcv_ = distribution_.InverseCDF( 1.0 - alpha_ / 2 );
				break;
			}

			default:
				throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
			}
		}
		#endregion
	}
}
