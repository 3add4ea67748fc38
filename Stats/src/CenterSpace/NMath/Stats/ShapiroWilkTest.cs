using System;
using System.Linq;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// The Shapiro-Wilk test assesses the null hypothesis that a random
    /// sample of observations came from a normally distributed
    /// population.  It computes a statistic and compares this to the
    /// tabulated critical statistic for the test set at a given
    /// significance level.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The test is particularly sensitive to relative departures from
    /// normality at the tails of the distribution, e.g., such tests
    /// are sensitive to the presence of outliers.
    /// </para>
    /// <para>
    /// The test requires at least three observations.  If there are
    /// fewer than three observations the algorithm will throw an
    /// exception.  The test becomes innaccurate with larger sample size
    /// (n > 5000).
    /// </para>
    /// </remarks>
    [Serializable]
    public class ShapiroWilkTest : ICloneable 
    {
        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of reals observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three non-NaN elements then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( DoubleVector data )
          : this( data, DefaultType, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of reals observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three non-NaN elements then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( DoubleVector data, double alpha )
          : this( data, DefaultType, alpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of reals observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="type">Hypothesis type.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three non-NaN elements then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( DoubleVector data, HypothesisType type )
          : this( data, type, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of reals observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="type">Hypothesis type.</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three non-NaN elements then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( DoubleVector data, HypothesisType type, double alpha )
        {
            // Type and Alpha are not used while the statistic is computed; P and Reject read them
            // on every access, so changing them later needs no recomputation.
            Type = type;
            Alpha = alpha;
            // Throws here if fewer than three or more than 5000 non-NaN values remain, so a failed
            // construction never yields a half-built object.
            Update( data );
        }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of reals observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three non-NaN elements then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( double[] data )
          : this( data, DefaultType, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of reals observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three non-NaN elements then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( double[] data, double alpha )
          : this( data, DefaultType, alpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of reals observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="type">Hypothesis type.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three non-NaN elements then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( double[] data, HypothesisType type )
          : this( data, type, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of reals observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="type">Hypothesis type.</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three non-NaN elements then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( double[] data, HypothesisType type, double alpha )
        {
            Type = type;
            Alpha = alpha;
            Update( data );
        }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of ints for observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( int[] data )
          : this( data, DefaultType, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of ints for observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( int[] data, double alpha )
          : this( data, DefaultType, alpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of ints for observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="type">Hypothesis type.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( int[] data, HypothesisType type )
          : this( data, type, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">Set of ints for observations.  Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="type">Hypothesis type.</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( int[] data, HypothesisType type, double alpha )
        {
            Type = type;
            Alpha = alpha;
            Update( data );
        }
        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">An <see cref="IDFColumn"/> whose values will serve 
        /// as observations. Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( IDFColumn data )
          : this( data, DefaultType, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">An <see cref="IDFColumn"/> whose values will serve 
        /// as observations. Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( IDFColumn data, double alpha )
          : this( data, DefaultType, alpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">An <see cref="IDFColumn"/> whose values will serve 
        /// as observations. Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="type">Hypothesis type.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( IDFColumn data, HypothesisType type )
          : this( data, type, DefaultAlpha ) { }

        /// <summary>
        /// Construct a <c>ShapiroWilkTest</c> object for a given set of sample
        /// observations.  
        /// </summary>
        /// <param name="data">An <see cref="IDFColumn"/> whose values will serve 
        /// as observations. Must have at least three elements, otherwise
        /// the algorithm will throw an exception.</param>
        /// <param name="type">Hypothesis type.</param>
        /// <param name="alpha">Significance level used to determine hypotheses.</param>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public ShapiroWilkTest( IDFColumn data, HypothesisType type, double alpha )
        {
            Type = type;
            Alpha = alpha;
            Update( data );
        }
        /// <summary>
        /// Creates a deep copy of the ShapiroWilkTest object.
        /// </summary>
        /// <returns>A deep copy of the ShapiroWilkTest object.</returns>
        public object Clone()
        {
            // Data is already NaN-free and sorted, so rebuilding from it reproduces the same N, S,
            // Xbar and statistic; the cloned vector keeps the copy independent of this instance.
            return new ShapiroWilkTest( (DoubleVector) Data.Clone(), Type, Alpha );
        }

        #region Useful statistical distributions

        /// <summary>
        /// One shared standard normal is enough because it is only read: InverseCDF gives the
        /// expected order statistics and CDF turns the transformed statistic into a p-value.
        /// </summary>
        private static NormalDistribution _standardNormDist 
          = new NormalDistribution();

        #endregion

        #region Statistical parameters

        HypothesisType _type;
        DoubleVector _data;
        private double _alpha;

        /// <summary>
        /// Indicates whether test is left or right tailed or both.
        /// </summary>
        public HypothesisType Type 
        {
            get { return _type; } 
            set { _type = value; }
        }

        /// <summary>
        /// Observations being tested.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The test statistic and the corresponding probability are re-calculated
        /// when this data is changed. NaN's are removed.
        /// </para>
        /// </remarks>
        public DoubleVector Data
        {
            get { return _data; }
            set 
            { 
                // NaNs are removed before counting, so N is the number of usable values; for
                // example five inputs with two NaNs give N = 3.
                _data = StatsFunctions.NaNRemove( value );
                // The coefficient vector a is paired index by index with the data, so the values
                // must be in ascending order; the statistic depends on this sort.
                _data = NMathFunctions.Sort( _data );
                // N must be set before the range checks and before CalculateSWStatistic, which
                // sizes every vector from N.
                N = Data.Length;
                if ( N < 3 )
                {
                    throw new InvalidArgumentException( String.Format(
                      "Invalid number of valid observations ({0}).  The test requires that there be at least three observations.", N ) );
                }
                // The polynomial approximations below are only applied up to 5000 values, so
                // larger samples are refused rather than extrapolated.
                if ( N > 5000 )
                {
                    throw new InvalidArgumentException( String.Format(
                      "Invalid number of valid observations ({0}).  The test becomes innaccurate with large sample size.", N ) );
                }
                // S and Xbar are kept for the summary only; the statistic recomputes the centred
                // sum of squares itself.
                S = StatsFunctions.StandardDeviation( Data );
                Xbar = NMathFunctions.Mean( Data );
                // Runs last because it reads Data and N set above; every assignment of Data
                // recomputes the statistic at once.
                CalculateSWStatistic();
            }
        }

        private DoubleVector MTilde { get; set; }

        /// <summary>
        /// Significance level used to determine hypotheses.
        /// </summary>
        public double Alpha 
        {
            get { return _alpha; } 
            set { _alpha = value; }
        }

        /// <summary>
        /// The number of (valid) observations used to compute the SW statistic.
        /// </summary>
        public int N { get; internal set; }

        /// <summary>
        /// The Shapiro-Wilk normally distributed transform statistic.
        /// </summary>
        private double NormalSWStatistic { get; set; }

        /// <summary>
        /// The Shapiro-Wilk statistic.
        /// </summary>
        private double SWStatistic { get; set; }

        /// <summary>
        /// The Shapiro-Wilk W statistic.
        /// </summary>
        public double Statistic { get; internal set; }

        /// <summary>
        /// Computed probability based upon data.
        /// </summary>
        public double P
        {
            get
            {
                // Test is based on a definition not requiring that data come from
                // a standard normal distribution.  For the transformed data,
                // however, H0 is defined to be data from a standard normal.
                double p = 1 - _standardNormDist.CDF( NormalSWStatistic );
                // For exactly three values an exact formula replaces the normal approximation,
                // whose transform is set to zero in that case. The constants are 6/pi and pi/3, so
                // W = 0.75 gives 1.909859 * (asin(0.866) - 1.047198), which is about 0.
                if ( N == 3 )
                {
                    p = 1.909859 * 
                      ( NMathFunctions.Asin( NMathFunctions.Sqrt( Statistic ) ) - 1.047198 );
                }
                // Up to here p is the right-tail probability of the transformed statistic.
                // Two-sided doubles the smaller tail, so p = 0.03 gives 0.06, and Left takes the
                // other tail.
                if ( Type == HypothesisType.TwoSided )
                {
                    p = 2 * Math.Min( p, 1 - p );
                }
                else if ( Type == HypothesisType.Left )
                {
                    p = 1 - p;
                }
                return p;
            }
        }
        /// <summary>
        /// Indicates whether or not the null hypothesis should be rejected based
        /// on comparison of probabiltiy with significance level.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If probability is less than significance level then null hypothesis is
        /// rejected, otherwise, null hypothesis is retained.
        /// </para>
        /// </remarks>
        public bool Reject
        {
            // This is a strict comparison, so a p-value exactly equal to Alpha retains the null
            // hypothesis.
            get { return P < Alpha; }
        }


        /// <summary>
        /// The sample mean of the observations.
        /// </summary>
        public double Xbar { get; internal set; }

        /// <summary>
        /// The sample standard deviation of the observations.
        /// </summary>
        public double S { get; internal set; }

        #endregion

        #region Defaults

        /// <summary>
        /// Default significance level used by all ShapiroWilkTest instances.
        /// </summary>
        public static double DefaultAlpha { get; set; } = 0.01;

        /// <summary>
        /// Default hypothesis type used by all ShapiroWilkTest instances.
        /// </summary>
        public static HypothesisType DefaultType { get; set; } 
          = HypothesisType.Right;
        #endregion

        #region Update methods

        /// <summary>
        /// Updates the test statistic, P-value, and other state object state variables.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Causes the internal computations for the test statistic and P-value to be 
        /// recomputed.
        /// </para>
        /// </remarks>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public void Update( double[] data )
        {
            Data = new DoubleVector( data );
        }

        /// <summary>
        /// Updates the test statistic, P-value, and other state object state variables.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Causes the internal computations for the test statistic and P-value to be 
        /// recomputed.
        /// </para>
        /// </remarks>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public void Update( int[] data )
        {
            // Each int is copied into a new double vector, so the caller's array is never changed
            // and int values cannot hold NaN.
            DoubleVector temp = new DoubleVector( data.Length );
            for ( int i = 0; i < data.Length; i++ )
            {
                temp[i] = data[i];
            }
            Data = temp;
        }

        /// <summary>
        /// Updates the test statistic, P-value, and other state object state variables.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Causes the internal computations for the test statistic and P-value to be 
        /// recomputed.
        /// </para>
        /// </remarks>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public void Update( DoubleVector data )
        {
            Data = data;
        }

        /// <summary>
        /// Updates the test statistic, P-value, and other state object state variables.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Causes the internal computations for the test statistic and P-value to be 
        /// recomputed.
        /// </para>
        /// </remarks>
        /// <exception cref="InvalidArgumentException">If <paramref name="data" />
        /// has less than three values then a InvalidArgumentException will be thrown.
        /// </exception>
        public void Update( IDFColumn data )
        {
            // The column is converted to doubles, and its NaN entries are then removed by the Data
            // setter.
            Data = data.ToDoubleVector();
        }

        #endregion Update methods

        /// <summary>
        /// Summarizes Shapiro Wilk test results: sample mean, std dev, size, 
        /// test statistic, probability, and whether to reject null or not.
        /// </summary>
        /// <returns>Summary string.</returns>
        public override string ToString()
        {
            string NewLine = System.Environment.NewLine;
            StringBuilder sb = new StringBuilder();
            sb.Append( NewLine );
            sb.Append( "Shapiro Wilk test" + NewLine );
            sb.Append( "-----------------" + NewLine );
            sb.Append( NewLine );
            sb.Append( "Sample mean = " + Xbar + NewLine );
            sb.Append( "Sample standard deviation = " + S + NewLine );
            sb.Append( "Sample size = " + N + NewLine );
            sb.Append( "Computed Shapiro Wilk statistic: " + Statistic + NewLine );
            sb.Append( NewLine );
            sb.Append( "P-value: " + P + NewLine );
            sb.Append( ( Reject ? "REJECT " : "RETAIN " )
              + "the null hypothesis for alpha = " + Alpha + NewLine );
            return sb.ToString();
        }

        /// <summary>
        /// Computes the Shapiro-Wilk statistic.
        /// </summary>
        public void CalculateSWStatistic()
        {
            // Calculate coefficent vector A  m = M-Tilde <- (M * invers(M) * invers(M) * M)^0.5 
            MTilde = new DoubleVector( N, 1, 1 );
            // This maps the rank i (1 to N) to the expected normal order statistic m_i =
            // InverseCDF((i - 3/8) / (N + 1/4)). For N = 3 and i = 1 the argument is 0.625 / 3.25,
            // about 0.192, which gives about -0.87; the values are symmetric around zero.
            Func<double, double> asd = ( m ) =>
            {
                // M-Tilde <- qnorm( (1:n - 3/8) / (n + 0.25))
                m = ( m - .375 ) / ( N + 0.25 );
                m = _standardNormDist.InverseCDF( m );
                return m;
            };

            // MTilde starts as 1, 2, ..., N, so Apply turns the ranks into the m_i in ascending
            // order, matching the sorted data.
            MTilde = MTilde.Apply( asd );
            DoubleVector a = new DoubleVector( N );
            Func<double, double, double> tmpaf = ( m, magnitude )
              => 1 / magnitude * m;
            double tmpMag = NMathFunctions.Sqrt(
              NMathFunctions.Dot( MTilde, MTilde ) );
            // tmpA is m scaled to unit length; only its last two entries are used, as the constant
            // terms of the tail-coefficient polynomials.
            DoubleVector tmpA = MTilde.Apply( tmpaf, tmpMag );
            // u = 1/sqrt(N) is the variable of the tail polynomials; for N = 25, u = 0.2.
            double u = 1 / NMathFunctions.Sqrt( N );
            DoubleVector PHat1Coeffs = new DoubleVector( new double[]
      {
        -2.706056, 4.434685, -2.07119, -.147981, .221157, 0
      } );
            // The listed coefficients run from the highest power down to a zero constant term.
            // That constant is replaced with the largest normalized m_i before the order is
            // reversed to put the constant first.
            PHat1Coeffs[PHat1Coeffs.Length - 1] = tmpA[tmpA.Length - 1];
            PHat1Coeffs = PHat1Coeffs.Reverse();
            DoubleVector PHat2Coeffs = new DoubleVector( new double[]
      {
        -3.582633, 5.682633, -1.752461, -.293762, .042981, 0
      } );
            // The same pattern as above, but the constant is the second-largest normalized m_i,
            // for the second coefficient from each end.
            PHat2Coeffs[PHat2Coeffs.Length - 1] = tmpA[tmpA.Length - 2];
            PHat2Coeffs = PHat2Coeffs.Reverse();
            // These are polynomials in N, used for the mean and log-scale of the transformed
            // statistic when N is 4 to 11. They are reversed so the constant term comes first,
            // like the others.
            DoubleVector PHat1CoeffsSm = new DoubleVector( new double[]
      {
        -.0006714, .025054, -.39978, .544
      } ).Reverse();
            DoubleVector PHat2CoeffsSm = new DoubleVector( new double[]
      {
        -.0020322, .062767, -.77857, 1.3822
      } ).Reverse();
            // These are polynomials in log N, used for the mean and log-scale when N is 12 or
            // more.
            DoubleVector PHat1CoeffsMd = new DoubleVector( new double[]
      {
        .0038915, -.083751, -.31082, -1.5861
      } ).Reverse();
            DoubleVector PHat2CoeffsMd = new DoubleVector( new double[]
      {
        .0030302, -.082676, -0.4803
      } ).Reverse();

            // This gives the gamma term for the small-sample transform. It is evaluated at N and
            // reversed so that 0.459 is the coefficient of N and -2.273 the constant term.
            DoubleVector PHat3CoeffsMd = new DoubleVector( new double[]
      {
        0.459, -2.273
      } ).Reverse();

            Polynomial _r1 = new Polynomial( PHat1Coeffs );
            Polynomial _r2 = new Polynomial( PHat2Coeffs );
            Polynomial _r3 = new Polynomial( PHat1CoeffsSm );
            Polynomial _r4 = new Polynomial( PHat2CoeffsSm );
            Polynomial _r5 = new Polynomial( PHat1CoeffsMd );
            Polynomial _r6 = new Polynomial( PHat2CoeffsMd );
            Polynomial _r7 = new Polynomial( PHat3CoeffsMd );

            // Now, define the coefficent vector a

            a[N - 1] = _r1.Evaluate( u );
            // The coefficients are antisymmetric: the entry at the smallest value is the negative
            // of the entry at the largest value.
            a[0] = -a[N - 1];
            // if n = 3 then define
            if ( N == 3 )
            {
                // For three values the tail coefficients are fixed at plus and minus 1/sqrt(2),
                // replacing the polynomial value; the middle coefficient is then filled by the
                // loop below.
                a[0] = .707106781;
                a[N - 1] = -a[0];
            }
            int ii;
            double phi;
            // From six values up, the two outermost pairs come from polynomials and ii = 3 leaves
            // only the inner entries to the loop. Below six, only the outer pair does, with ii =
            // 2.
            if ( N >= 6 )
            {
                a[N - 2] = _r2.Evaluate( u );
                a[1] = -a[N - 2];
                ii = 3;
                // Calculate phi
                phi = ( NMathFunctions.Dot( MTilde, MTilde )
                  - 2 * Math.Pow( MTilde[N - 1], 2 )
                  - 2 * Math.Pow( MTilde[N - 2], 2 ) )
                  / ( 1
                  - 2 * Math.Pow( a[N - 1], 2 )
                  - 2 * Math.Pow( a[N - 2], 2 ) );

            }
            else
            {
                ii = 2;
                double dot = NMathFunctions.Dot( MTilde, MTilde );
                double carry = -2 * Math.Pow( MTilde[N - 1], 2 );
                double numer = dot + carry;
                double carry2 = 1 - 2 * Math.Pow( a[N - 1], 2 );
                phi = numer / carry2;
            }

            // This fills the zero-based indices ii-1 through N-ii, which are exactly the entries
            // not set from the tails. For N = 10 that is indices 2 to 7, and for N = 4 it is
            // indices 1 and 2.
            for ( int i = ii - 1; i <= N - ii; i++ )
            {
                // When phi is zero the inner entries keep their initial value of zero instead of
                // being divided by zero.
                if ( phi != 0 )
                {
                    a[i] = MTilde[i] / NMathFunctions.Sqrt( phi );
                }
            }

            // Calculate a%*%C
            double aDC = Math.Pow( NMathFunctions.Dot( a, Data ), 2 );
            // This is the centred sum of squares, (N - 1) times the sample variance, and it is the
            // denominator of W.
            double sampSD = NMathFunctions.Dot(
              DoubleVector.Subtract( Data, NMathFunctions.Mean( Data ) ),
              DoubleVector.Subtract( Data, NMathFunctions.Mean( Data ) ) );
            // W = (a·x)^2 / sum((x - mean)^2). Because a has unit length, W lies in (0, 1], and
            // values near 1 agree with normality. A sample whose values are all equal makes the
            // denominator zero.
            Statistic = aDC / sampSD;

            // Calculate the normal transform of W
            double fourE = NMathFunctions.Log( N );
            double y;
            double scale;
            double s;
            // Each branch chooses a transform of W with its own mean y and scale, so that
            // (SWStatistic - y) / scale is roughly standard normal under the null hypothesis.
            if ( 4 <= N && N <= 11 )
            {
                y = _r3.Evaluate( N );
                scale = NMathFunctions.Exp( _r4.Evaluate( N ) );
                s = _r7.Evaluate( N );
                // W python code: -numpy.log(g - numpy.log(1-W))
                SWStatistic = -NMathFunctions.Log( s
                  - NMathFunctions.Log( 1 - Statistic ) );
            }
            else if ( 12 <= N )
            {
                y = _r5.Evaluate( fourE );
                scale = NMathFunctions.Exp( _r6.Evaluate( fourE ) );
                // W python code: numpy.log(1-W)
                SWStatistic = NMathFunctions.Log( 1 - Statistic );
            }
            else if ( N == 3 )
            {
                // For three values the normal transform is set to zero; P then uses its exact
                // three-value formula instead.
                y = 0;
                scale = 1;
                SWStatistic = 0;
            }
            else
            {
                // The Data setter only lets N from 3 to 5000 through, so this branch is reached
                // only if N is changed by some other path.
                throw new NMathException();
            }

            // This result feeds P through the upper tail of the standard normal distribution.
            NormalSWStatistic = ( SWStatistic - y ) / scale;
        }

    }
}
