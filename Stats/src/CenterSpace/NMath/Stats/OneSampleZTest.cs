using System;
using System.Text;
using System.Runtime.Serialization;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
	/// <summary>A Z test for testing whether the mean of a population with a known variance equals
	/// a specified value.</summary> 
	/// 
	/// <include file='nmath_data/OneSampleZTest.xml' path='OneSampleZTest/class/*'/>
	///
	/// <para><b>Serialization.</b> NMath Stats classes support .NET serialization.</para>
	///
	/// <para><b>Data Frame Support.</b> 
	/// <see cref="T:CenterSpace.NMath.Data">Data Frame</see> columns support methods that 
	/// return an associated <see cref="OneSampleZTest"/> object.</para>
	/// 
	/// <para><b>NMathStatsTutorial</b></para>
	/// <list type="bullet">
	/// <item><term>
	/// <see cref="!:../../NMathStatsTutorial/html/fded32bc-b8c3-45b4-b6c4-915d68bf0920.htm#SingleSampleTests">Single Sample Tests</see>
	/// </term></item>
	/// </list>
	/// <seealso cref="CenterSpace.NMath.Stats"/>
	/// <seealso cref="TTest"/>
	/// <seealso cref="OneSampleZTest"/>
	/// <seealso cref="TwoSampleZTest"/>

	[Serializable]
	public class OneSampleZTest : ICloneable
	{


		private double alpha_;
		private HypothesisType type_;
		private double xbar_;
		private int n_;
		private double mu0_;
		private double sigma_;
		private double statistic_;
		private double sem_;
		private double leftcv_;
		private double rightcv_;
		private double pstat_;
		/// <summary> 
		/// Returns an instance of an OneSampleZTest object with 
		/// default parameters (normal distribution with mean 0 and standard
		/// deviation 1, sample mean 0, sample size 1). 
		/// </summary>
		/// 
		/// <remarks>
		/// The parameters can be set on a newly created <see cref="OneSampleZTest"/> object
		/// using the <see cref="OneSampleZTest.Update()"/> methods.
		/// </remarks>
		/// 
		/// <include file='examples/OneSampleZTestEx.cs' path='NMath/Stats/OneSampleZTest/DefaultConstructorEx/class/*' />
		///
		public OneSampleZTest() : this( xbar_0_, n_0_, mu0_0_, sigma_0_ ) { }

		/// <summary> 
		/// Constructs an instance of a OneSampleZTest object, given the mean
		/// and size of a sample and a population normal distribution.
		/// </summary>
		/// 
		/// <include file='examples/OneSampleZTestEx.cs' path='NMath/Stats/OneSampleZTest/Constructor2Ex/class/*' />
		/// 
		/// <param name="xbar">Sample mean.</param>
		/// <param name="n">Sample size.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public OneSampleZTest( double xbar, int n, double mu0, double sigma )
			: this( xbar, n, mu0, sigma, DefaultAlpha, DefaultType ) { }

		/// <summary>
		/// The normal distribution from which the data is drawn.
		/// </summary>
		public NormalDistribution Distribution
		{
			get { return distribution_; }
		}

		/// <summary>
		/// This is always the standard normal, and no member of this class replaces it. All
		/// critical values and probabilities are therefore in Z units, not in the units of the
		/// data.
		/// </summary>
		private NormalDistribution distribution_ = new NormalDistribution( 0.0, 1.0 );



		/// <summary> 
		/// Constructs an instance of a OneSampleZTest object, given the mean
		/// and size of a sample, a population normal distribution, the significance level,
		/// and the test type.
		/// </summary>
		/// 
		/// <param name="xbar">Sample mean.</param>
		/// <param name="n">Sample size.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		/// <param name="alpha">Significance level.</param>
		/// <param name="type">Type of hypothesis being tested.</param>
		public OneSampleZTest( double xbar, int n, double mu0, double sigma,
			double alpha, HypothesisType type )
		{
			// All six inputs must be stored before DoTest, because DoTest reads them rather than
			// taking arguments.
			alpha_ = alpha;
			type_ = type;
			xbar_ = xbar;
			n_ = n;
			mu0_ = mu0;
			sigma_ = sigma;
			DoTest();
		}

		/// <summary> 
		/// Constructs an instance of a OneSampleZTest object, given 
		/// sample data and the parameters of the normal distribution from which 
		/// the data was drawn.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public OneSampleZTest( DoubleVector data, double mu0, double sigma )
			:this( NMathFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma ) {}

		/// <summary> 
		/// Constructs an instance of a OneSampleZTest object, given 
		/// sample data and the parameters of the normal distribution from which 
		/// the data was drawn, the significance level, and the test type.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		/// <param name="alpha">Significance level.</param>
		/// <param name="type">Type of hypothesis being tested.</param>
		public OneSampleZTest( DoubleVector data, double mu0, double sigma,
			double alpha, HypothesisType type ) 
			:this( NMathFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma, alpha, type ) {}

		/// <summary>
		/// Constructs an instance of a OneSampleZTest object, given 
		/// sample data and the parameters of the normal distribution from which 
		/// the data was drawn.
		/// </summary> 
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public OneSampleZTest( double[] data, double mu0, double sigma )
			:this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma ) {}

		/// <summary> 
		/// Constructs an instance of a OneSampleZTest object, given 
		/// sample data and the parameters of the normal distribution from which 
		/// the data was drawn, the significance level, and the test type.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		/// <param name="alpha">Significance level.</param>
		/// <param name="type">Type of hypothesis being tested.</param>
		public OneSampleZTest( double[] data, double mu0, double sigma, 
			double alpha, HypothesisType type) 
			:this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma, alpha, type ) {}

		/// <summary>
		/// Constructs an instance of a OneSampleZTest object, given 
		/// integer data and the normal parameters from which 
		/// the data was drawn.
		/// </summary> 
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public OneSampleZTest( int[] data, double mu0, double sigma )
			:this( StatsFunctions.Mean( data ), data.Length, mu0, sigma ) {}

		/// <summary> 
		/// Constructs an instance of a OneSampleZTest object, given 
		/// integer data and the normal parameters from which 
		/// the data was drawn, the significance level, and the test type.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		/// <param name="alpha">Significance level.</param>
		/// <param name="type">Type of hypothesis being tested.</param>
		public OneSampleZTest( int[] data, double mu0, double sigma, 
			double alpha, HypothesisType type ) 
		: this( StatsFunctions.Mean( data ), data.Length, mu0, sigma, alpha, type ) {}

		/// <summary>
		/// Constructs an instance of a OneSampleZTest object using a Data Frame
		/// IDFColumn as the data sample.
		/// </summary> 
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public OneSampleZTest( IDFColumn data, double mu0, double sigma )
			:this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma ) {}

		/// <summary> 
		/// Constructs an instance of a OneSampleZTest object using a Data Frame
		/// IDFColumn as the data sample, the significance level, and the test type.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		/// <param name="alpha">Significance level.</param>
		/// <param name="type">Type of hypothesis being tested.</param>
		public OneSampleZTest( IDFColumn data, double mu0, double sigma, 
			double alpha, HypothesisType type ) 
			:this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma, alpha, type ) {}


		// Default values for parameters
		static private double xbar_0_ = 0.0;
		/// <summary>
		/// A default size of one keeps the parameterless constructor clear of the size check in
		/// DoTest.
		/// </summary>
		static private int n_0_ = 1;
		static private double mu0_0_ = 0.0;
		/// <summary>
		/// A nonzero default sigma keeps the default SEM nonzero.
		/// </summary>
		static private double sigma_0_ = 1.0;
		/// <summary>
		/// Static, so shared by every instance. It is read only when a constructor is called
		/// without an explicit alpha.
		/// </summary>
		static private double alpha_0_ = 0.01;
		static private HypothesisType type_0_ = HypothesisType.TwoSided;


		
		/// <summary>
		/// Recomputes the derived results from the restored inputs. Restored inputs that DoTest
		/// rejects make deserialization throw.
		/// </summary>
		[OnDeserialized]
		public void OnDeserialized( StreamingContext ctx )
		{
			DoTest();
		}

		/// <summary>
		/// The alpha value used for the test.
		/// </summary>
		public double Alpha
		{
			get { return alpha_; }
			set 
			{ 
				// Rerunning the test keeps the critical values and p-value consistent with the new
				// alpha.
				alpha_ = value;
				DoTest();
			}
		}

		/// <summary>
		/// The hypothesis type.
		/// </summary>
		public HypothesisType Type
		{
			get { return type_; }
			set 
			{ 
				// The critical values depend on the type, so they are recomputed here. The
				// p-value, limits and Reject are computed on read from type_.
				type_ = value;
				DoTest();
			}
		}

		/// <summary>
		/// The sample mean.
		/// </summary>
		public double Xbar
		{
			get { return xbar_; }
		}


		/// <summary>
		/// The sample size.
		/// </summary>
		public int N
		{
			get { return n_; }
		}

		/// <summary>
		/// The population mean.
		/// </summary>
		public double Mu0
		{
			get { return mu0_; }
		}

		/// <summary>
		/// The population standard deviation.
		/// </summary>
		public double Sigma
		{
			get { return sigma_; }
		}

		/// <summary>
		/// The computed test statistic.
		/// </summary>
		public double Statistic
		{
			get { return statistic_; }
		}

		/// <summary>
		/// The standard error of the mean.
		/// </summary>
		public double SEM
		{
			get { return sem_; }
		}

		/// <summary>
		/// The left critical value for the test.
		/// </summary>
		public double LeftCriticalValue
		{
			get { return leftcv_; }
		}

		/// <summary>
		/// The right critical value for the test.
		/// </summary>
		public double RightCriticalValue
		{
			get { return rightcv_; }
		}

		/// <summary>
		/// The lower bound of the 1 - alpha confidence interval for the mean.
		/// </summary>
		public double LowerConfidenceLimit
		{
			get 
			{ 
				// Only the right critical value is used here. Because the standard normal is
				// symmetric, the left bound mirrors it. A left-sided test has no lower bound, so
				// the interval is open below. Example: two-sided, alpha = 0.05, xbar = 10.5, SEM =
				// 0.5 gives 10.5 - 1.96 * 0.5 = 9.52.
				return (type_ == HypothesisType.Left) ?
					double.NegativeInfinity : xbar_ - RightCriticalValue*sem_ ;
			}
		}

		/// <summary>
		/// The upper bound of the 1 - alpha confidence interval for the mean.
		/// </summary>
		public double UpperConfidenceLimit
		{
			get 
			{ 
				// A right-sided test has no upper bound. In the same example the upper limit is
				// 10.5 + 0.98 = 11.48.
				return (type_ == HypothesisType.Right) ?
					double.PositiveInfinity : xbar_ + RightCriticalValue*sem_ ;
			}
		} 

		/// <summary>
		/// The probability that the test statistic is less than the left critical value.
		/// </summary>
		public double LeftProbability
		{
			// The lower tail P(Z <= z), read directly from the stored CDF value.
			get { return pstat_; }
		}

		/// <summary>
		/// The probability that the test statistic is greater than the right critical value.
		/// </summary>
		public double RightProbability
		{
			// This is the complement of the CDF value, i.e. the upper tail P(Z > z).
			get { return 1.0 - pstat_; }
		}

		/// <summary>
		/// The p-value for the test.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Get the probablity, assuming that the null hypothesis is true, of obtaining an 
		/// estimate at least as extreme as the actual one that was obtained.
		/// </para>
		/// </remarks>
		public double PValue
		{
			get
			{
				switch (type_)
				{
					case HypothesisType.Left  : return LeftProbability;
					case HypothesisType.Right : return RightProbability;
					case HypothesisType.TwoSided :
						// Doubles the smaller tail. For z = 1.0 that is 2 * 0.1587, about 0.3174.
						return 2 * ((LeftProbability < RightProbability) ?
							LeftProbability : RightProbability );
					// An enum variable can hold an undefined integer value, which lands in this
					// branch.
					default : throw new InvalidArgumentException( 
								  "Unknown HypothesisType enumerated value." );
				}
			}
		}

		/// <summary>
		/// Whether to reject or retain the null hypothesis.
		/// </summary>
		/// 
		/// <returns>
		/// True to reject the null-hypothesis; False, to retain it.
		/// </returns>
		public bool Reject
		{
			// The comparison is strict, so a p-value exactly equal to alpha retains the null
			// hypothesis.
			get { return PValue < alpha_; }
		}

		/// <summary>
		/// Global default value for alpha.  Default value is 0.01.
		/// </summary>
		static public double DefaultAlpha
		{
			// Changing this affects only objects constructed afterwards without an explicit alpha,
			// including those created by Clone before its fields are overwritten. Existing objects
			// keep their own alpha.
			get { return alpha_0_; }
			set { alpha_0_ = value; }
		}

		/// <summary>
		/// Global default value for hypothesis type. Default value is <see cref="HypothesisType.TwoSided"/>.
		/// </summary>
		static public HypothesisType DefaultType
		{
			// Same rule as DefaultAlpha: existing objects keep their own type.
			get { return type_0_; }
			set { type_0_ = value; }
		}

		/// <summary> 
		/// Compute the results of the test given the sample mean and size. The alpha
		/// and hypothesis type parameters are left the same as before.
		/// </summary>
		/// 
		/// <param name="xbar">Sample mean.</param>
		/// <param name="n">Sample size.</param>
		public void Update( double xbar, int n )
		{
			// Alpha, type, mu0 and sigma are kept. Only the sample summary changes before the test
			// reruns.
			xbar_ = xbar;
			n_ = n;
			DoTest();
		}

		/// <summary> 
		/// Compute the results of the test on a given DoubleVector where the
		/// sample mean and size are computed from the specified sample under
		/// the given significance level and hypothesis type. The parameters
		/// for the normal distribution are left unchanged.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		public void Update( DoubleVector data )
		{
			// Mean and count come from NaN-named helpers, while the int overloads use Length. If
			// the count is zero, DoTest throws.
			Update( NMathFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ) );
		}

		/// <summary> 
		/// Compute the results of the test on a given array of doubles where the
		/// sample mean and size are computed from the specified sample under
		/// the given significance level and hypothesis type. The parameters
		/// for the normal distribution are left unchanged.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		public void Update( double[] data )
		{
			Update( StatsFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ));
		}

		/// <summary> 
		/// Compute the results of the test on a given array of ints where the
		/// sample mean and size are computed from the specified sample under
		/// the given significance level and hypothesis type. The parameters
		/// for the normal distribution are left unchanged.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		public void Update( int[] data )
		{
			// An int cannot hold NaN, so the sample size is the full array length. An empty array
			// gives n = 0, which DoTest rejects.
			Update( StatsFunctions.Mean( data ), data.Length );
		}

		/// <summary> 
		/// Compute the results of the test on a given IDFColumn where the
		/// sample mean and size are computed from the specified sample under
		/// the given significance level and hypothesis type. The parameters
		/// for the normal distribution are left unchanged.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		public void Update( IDFColumn data )
		{
			Update( StatsFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ) );
		}

		/// <summary> 
		/// Compute the results of the test given the parameters of the normal distribution.
		/// The sample mean, sample size, alpha value and hypothesis type 
		/// parameters are left the same as before.
		/// </summary>
		/// 
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public void Update( double mu0, double sigma )
		{
			// Only the population parameters change; xbar, n, alpha and type are kept.
			mu0_ = mu0;
			sigma_ = sigma;
			DoTest();
		}

		/// <summary> 
		/// Compute the results of the test given a sample 
		/// and a population normal distribution.
		/// The alpha value and hypothesis type parameters are left the same as before.
		/// </summary>
		/// 
		/// <param name="xbar">Sample mean.</param>
		/// <param name="n">Sample size.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public void Update( double xbar, int n, double mu0, double sigma )
		{ 
			// Both sample and population inputs are replaced before a single recomputation.
			xbar_ = xbar;
			n_ = n;
			mu0_ = mu0;
			sigma_ = sigma;
			DoTest();
		}

		/// <summary> 
		/// Compute the results of the test on a given DoubleVector where the
		/// parameters of the normal distribution 
		/// from which the sample is drawn are given. The alpha value
		/// and hypothesis type parameters are left the same as before.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public void Update( DoubleVector data, double mu0, double sigma )
		{
			Update( NMathFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma );
		}

		/// <summary> 
		/// Compute the results of the test on a given array of doubles where the
		/// parameters of the normal distribution 
		/// from which the sample is drawn are given. The alpha value
		/// and hypothesis type parameters are left the same as before.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public void Update( double[] data, double mu0, double sigma )
		{
			Update( StatsFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma );
		}

		/// <summary> 
		/// Compute the results of the test on a given array of ints where the
		/// parameters of the normal distribution 
		/// from which the sample is drawn are given. The alpha value
		/// and hypothesis type parameters are left the same as before.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public void Update( int[] data, double mu0, double sigma )
		{
			// As with the other int overloads, the size is the array length. An empty array fails
			// in DoTest.
			Update( StatsFunctions.Mean( data ), data.Length, mu0, sigma );
		}

		/// <summary> 
		/// Compute the results of the test on a given IDFColumn where the
		/// parameters of the normal distribution 
		/// from which the sample is drawn are given. The alpha value
		/// and hypothesis type parameters are left the same as before.
		/// </summary>
		/// 
		/// <param name="data">The sample data.</param>
		/// <param name="mu0">Population mean.</param>
		/// <param name="sigma">Population standard deviation.</param>
		public void Update( IDFColumn data, double mu0, double sigma )
		{
			Update( StatsFunctions.NaNMean( data ), StatsFunctions.NaNCount( data ), mu0, sigma );
		}

		/// <summary> 
		/// Returns a copy of this OneSampleZTest object. 
		/// </summary>
		public object Clone()
		{
			// The parameterless constructor first runs DoTest with the static defaults. The copied
			// inputs then need a second DoTest so the copy's results match this object's results.
			OneSampleZTest copy = new OneSampleZTest();
			copy.alpha_ = alpha_;
			copy.type_ = type_;
			copy.xbar_ = xbar_;
			copy.n_ = n_;
			copy.sigma_ = sigma_;
			copy.mu0_ = mu0_;
			copy.DoTest();
			return copy;
		}

		/// <summary> 
		/// Returns a string representation of the results. 
		/// </summary>
		public override string ToString()
		{
			string sep = Environment.NewLine;
			StringBuilder sb = new StringBuilder();
			sb.Append( sep );
			sb.Append( "One Sample Z Test" + sep );
			sb.Append( "-----------------" + sep );
			sb.Append( sep );
			sb.Append( "Sample mean = " + xbar_ + sep );
			sb.Append( "Sample size = " + n_ + sep );
			sb.Append( "Population mean = " + mu0_ + sep );
			sb.Append( "Population standard deviation = " + sigma_ + sep );
			sb.Append( "Computed Z statistic: " + statistic_ + sep );
			sb.Append( sep );
			// This throws for an undefined type before anything is returned, so a partial summary
			// is never produced.
			switch (type_)
			{
				case HypothesisType.Left :
					sb.Append( "Hypothesis type: one-sided to the left" + sep );
					sb.Append( "Null hypothesis: sample mean = population mean" + sep );
					sb.Append( "Alt hypothesis: sample mean < population mean" + sep ); break;
				case HypothesisType.Right :
					sb.Append( "Hypothesis type: one-sided to the right" + sep );
					sb.Append( "Null hypothesis: sample mean = population mean" + sep );
					sb.Append( "Alt hypothesis: sample mean > population mean" + sep ); break;
				case HypothesisType.TwoSided :
					sb.Append( "Hypothesis type: two-sided" + sep );
					sb.Append( "Null hypothesis: sample mean = population mean" + sep );
					sb.Append( "Alt hypothesis: sample mean != population mean" + sep ); break;
				default : throw new InvalidArgumentException( 
					          "Unknown HypothesisType enumerated value." );
			}
			// PValue, Reject and the confidence limits are evaluated at this point from the
			// current fields, not cached.
			sb.Append( "P-value: " + PValue + sep );
			sb.Append( (Reject ? "REJECT " : "RETAIN ") + "the null hypothesis for alpha = "
				+ alpha_ + sep );
			// For alpha = 0.05 this prints a 0.95 interval. One-sided tests print an infinity on
			// the open side.
			sb.Append( (1.0 - alpha_) + " confidence interval: "
				+ LowerConfidenceLimit + " " + UpperConfidenceLimit + sep );
			return sb.ToString();
		}

		/// <summary>
		/// Recomputes every derived field (SEM, Z statistic, left-tail probability, critical
		/// values) from the six stored inputs. Every constructor, setter, Update overload, Clone
		/// and deserialization ends here, so derived values never lag the inputs. It throws when n
		/// is below one, when the SEM is exactly zero, or when the type is not a defined
		/// HypothesisType. Callers store the new inputs first, so after a throw the object holds
		/// the new inputs alongside the previous results.
		/// </summary>
		private void DoTest()
		{
			// Checked before the square root, so a zero size never reaches the division by the
			// SEM.
			if (n_ < 1)
			{
				throw new InvalidArgumentException(
					"Sample size cannot be less than one.");
			}
			// Example: sigma = 2, n = 16 gives SEM = 2 / 4 = 0.5.
			sem_ = sigma_ / Math.Sqrt( n_ );
			// n is at least one here, so an exact zero comes only from sigma being zero. The
			// statistic below would then divide by zero.
			if (sem_ == 0.0)
			{
				throw new InvalidArgumentException(
					"Faulty data. Standard error of the mean equals zero, causing division by zero.");
			}
			// Example: xbar = 10.5, mu0 = 10, SEM = 0.5 gives Z = 1.0.
			statistic_ = ( xbar_ - mu0_ ) / sem_;
			// distribution_ is the standard normal, so this is P(Z <= z). For z = 1.0 it is about
			// 0.8413. LeftProbability returns this value and RightProbability returns its
			// complement.
			pstat_ = distribution_.CDF( statistic_ );

			// Left and Right compute the same pair of one-sided quantiles; only TwoSided splits
			// alpha across both tails. With alpha = 0.05, one-sided gives about -1.645 / 1.645 and
			// two-sided gives about -1.96 / 1.96.
			switch (type_)
			{
				case HypothesisType.Left:
					// For alpha below 0.5, leftcv is negative and rightcv positive. For example,
					// alpha = 0.01 gives about -2.326 / 2.326.
					leftcv_ = distribution_.InverseCDF( alpha_ );
					rightcv_ = distribution_.InverseCDF( 1.0 - alpha_ );
					break;
				case HypothesisType.Right:
					leftcv_ = distribution_.InverseCDF( alpha_ );
					rightcv_ = distribution_.InverseCDF( 1.0 - alpha_ );
					break;
				case HypothesisType.TwoSided:
					// Half of alpha in each tail. For example, alpha = 0.01 gives about -2.576 /
					// 2.576.
					leftcv_ = distribution_.InverseCDF( alpha_ / 2 );
					rightcv_ = distribution_.InverseCDF( 1.0 - alpha_ / 2 );
					break;
				default : throw new InvalidArgumentException(
					          "Unknown HypothesisType enumerated value." );
			}
		}

	} // end of class OneSampleZTest
}
