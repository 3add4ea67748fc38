using System;
using System.Xml.Serialization;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/overview/*'/>
  [Serializable]
  public class TwoSampleKSTest : ICloneable
  {
    #region Constructors
    
    #region DoubleVector
    /// <overloads>
    /// <summary>
    /// Constructs a two-sample Kolomogorov-Smirnov test.
    /// </summary>   
    /// </overloads>
    /// <summary>
    /// Constructs a two-sample Kolomogorov-Smirnov test.
    /// </summary> 
    /// <remarks>
    /// <para>
    /// Since this constructor does not specify an alpha level, this 
    /// instance's <see cref="Alpha"/> property will remain at the 
    /// default confidence level of .01 until changed explicitly.
    /// </para>
    /// </remarks>
    public TwoSampleKSTest()
    {
    }

    /// <summary>
    /// Constructs a two-sample Kolomogorov-Smirnov test.
    /// </summary> 
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    /// <remarks>
    /// <para>
    /// Since this constructor does not specify an alpha level, this 
    /// instance's <see cref="Alpha"/> property will remain at the 
    /// default confidence level of .01 until changed explicitly.
    /// </para>
    /// </remarks>
    public TwoSampleKSTest( DoubleVector data1, DoubleVector data2 )
      : this( data1, data2, alpha_default_ ) { }

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/Constructor2/*'/>
    public TwoSampleKSTest( DoubleVector data1, DoubleVector data2, double alpha )
    {
      // Alpha is stored before Update, although Update does not read it. Reject and CriticalValue
      // read alpha_ later.
      this.alpha_ = alpha;
      Update( data1, data2 );
    }
    #endregion

    #region Int32s
    /// <summary>
    /// Constructs a two-sample Kolomogorov-Smirnov test from two <see cref="Int32"/> arrays.
    /// </summary>
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    /// <remarks>
    /// <para>
    /// Since this constructor does not specify an alpha level, this 
    /// instance's <see cref="Alpha"/> property will remain at the 
    /// default confidence level of .01 until changed explicitly.
    /// </para>
    /// </remarks>
    public TwoSampleKSTest( int[] data1, int[] data2 ) 
      : this( data1, data2, alpha_default_ ) { }
    
    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/Constructor4/*'/>
    public TwoSampleKSTest( int[] data1, int[] data2, double alpha) 
    {
      this.alpha_ = alpha;
      Update( data1, data2 );
    }
    #endregion
    
    #region Doubles
    /// <summary>
    /// Constructs a two-sample Kolomogorov-Smirnov test from two <see cref="Double"/> arrays.
    /// </summary>
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    /// <remarks>
    /// <para>
    /// Since this constructor does not specify an alpha level, this 
    /// instance's <see cref="Alpha"/> property will remain at the 
    /// default confidence level of .01 until changed explicitly.
    /// </para>
    /// </remarks> 
    public TwoSampleKSTest( double[] data1, double[] data2 ) 
    : this(data1, data2, alpha_default_) { }
    
    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/Constructor6/*'/>
    public TwoSampleKSTest( double[] data1, double[] data2, double alpha) 
    {
      this.alpha_ = alpha;
      Update( data1, data2 );
    }
    #endregion

    #region IDFColumn
    /// <summary>
    /// Constructs a two-sample Kolomogorov-Smirnov test.
    /// </summary> 
    /// <param name="data1">first sample data set</param>
    /// <param name="data2">second sample data set</param>
    /// <remarks>
    /// <para>
    /// Since this constructor does not specify an alpha level, this 
    /// instance's <see cref="Alpha"/> property will remain at the 
    /// default confidence level of .01 until changed explicitly.
    /// </para>
    /// </remarks>
    public TwoSampleKSTest( IDFColumn data1, IDFColumn data2 )
      : this( data1, data2, alpha_default_ ) { }

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/Constructor8/*'/>
    public TwoSampleKSTest( IDFColumn data1, IDFColumn data2, double alpha )
    {
      this.alpha_ = alpha;
      Update( data1, data2 );
    }
    #endregion
    
    #endregion

    #region Instance Properties

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/Statistic/*'/>
    public double Statistic {
      get{ return this.statistic_; }
    }

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/P/*'/>
    public double P {
      get{ return this.p_;}
    }

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/N1/*'/>
    public int N1 {
      get { return N1_; }
    }

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/N2/*'/>
    public int N2 {
      get { return N2_; }
    }

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/Alpha/*'/>
    public double Alpha {
      get{ return alpha_; }
      set {
        // No recomputation is needed, because only Reject and CriticalValue depend on alpha and
        // both evaluate it on each read.
        alpha_ = value;
      }
    }

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/Reject/*'/>
    public bool Reject {
      get{ return this.P < this.alpha_; }
    }

    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/CriticalValue/*'/>
    public double CriticalValue {
      // Computed on every read by a root search, so it is not cached and costs more than a field
      // access.
      get{ return CriticalValuePrivate( alpha_ ); }
    }

    #endregion

    #region Class Properties
    /// <include file='doc/TwoSampleKSTest.xml' path='docs/class[@name="TwoSampleKSTest"]/DefaultAlpha/*'/>
    public static double DefaultAlpha {
      get { return alpha_default_; }
      // Static and shared by all instances. The field initializer for alpha_ reads it only at
      // construction time.
      set { alpha_default_ = value; }
    }
    #endregion

    #region Instance Methods
    // These methods simply call the common private methods.
    
    #region DoubleVector
    /// <summary>
    /// Update new sample data and recompute all statistics.
    /// </summary>
    /// <param name="data1">new first sample data set</param>
    /// <param name="data2">new second sample data set</param>
    public void Update( DoubleVector data1, DoubleVector data2 ) {
      // Updating means recomputing from scratch.
      UpdatePrivate( NMathFunctions.Sort( StatsFunctions.NaNRemove( data1 ) ),
        NMathFunctions.Sort( StatsFunctions.NaNRemove( data2 ) ) );
    }
    #endregion
    #region Int32s
    /// <summary>
    /// Update new sample data and recompute all statistics.
    /// </summary>
    /// <param name="data1">new first sample data set</param>
    /// <param name="data2">new second sample data set</param>
    public void Update(int[] data1, int[] data2)
    {
      // Updating means recomputing from scratch.
      UpdatePrivate(StatsFunctions.Sort(data1),
        StatsFunctions.Sort(data2));
    }
    #endregion
    #region Doubles
    /// <summary>
    /// Update new sample data and recompute all statistics.
    /// </summary>
    /// <param name="data1">new first sample data set</param>
    /// <param name="data2">new second sample data set</param>
    public void Update(double[] data1, double[] data2)
    {
      // Updating means recomputing from scratch.
      UpdatePrivate(StatsFunctions.Sort(StatsFunctions.NaNRemove(data1)),
        StatsFunctions.Sort(StatsFunctions.NaNRemove(data2)));
    }
    #endregion
    #region IDFColumn
    /// <summary>
    /// Update new sample data and recompute all statistics.
    /// </summary>
    /// <param name="data1">new first sample data set</param>
    /// <param name="data2">new second sample data set</param>
    public void Update( IDFColumn data1, IDFColumn data2 ) {
      // Each column is copied into a DFNumericColumn so NaN removal and sorting work on the copy
      // and the caller's column is left unchanged. The result of Sort is cast back because
      // UpdatePrivate takes a DFNumericColumn.
      UpdatePrivate((DFNumericColumn)StatsFunctions.Sort(StatsFunctions.NaNRemove(new DFNumericColumn(data1.Name, data1))),
        (DFNumericColumn)StatsFunctions.Sort(StatsFunctions.NaNRemove(new DFNumericColumn(data2.Name, data2))));
    }
    #endregion
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Construct a deep copy of this <see cref="TwoSampleKSTest"/>.
    /// </summary>
    /// <returns>a deep copy of this <see cref="TwoSampleKSTest"/></returns>
    /// <remarks>
    /// <para>
    /// Since this property is type <see cref="System.Object"/>, it must
    /// be cast to the appropriate type, usually a 
    /// <see cref="TwoSampleKSTest"/>, for normal usage.
    /// </para>
    /// <para>
    /// Use this method to generate a deep copy of this 
    /// <see cref="TwoSampleKSTest"/>.
    /// </para>
    /// </remarks>
    public object Clone() {
      // Every derived field is copied directly and nothing is recomputed, since this class keeps
      // no sample data to recompute from.
      TwoSampleKSTest newobj = new TwoSampleKSTest()
      {
        N1_ = N1_,
        N2_ = N2_,
        ksConst_ = ksConst_,
        p_ = p_,
        statistic_ = statistic_,
        alpha_ = alpha_
      };

      return newobj;
    }

    #endregion

    #region Private methods

    #region Private data
    /// <summary>
    /// Both the parameterless constructor and any instance that sets no alpha use this default.
    /// </summary>
    static private double alpha_default_ = 0.01; // 99% confidence interval by default
    private int N1_;
    private int N2_;
    private double ksConst_;
    private double p_;
    private double statistic_;
    // Names of serializable fields.
    const string N1Name_ = "N1";
    const string N2Name_ = "N2";
    const string ksConstName_ = "ksConst";
    const string pName_ = "p";
    const string statisticName_ = "statistic";
    const string alphaName_ = "alpha";
    private double alpha_ = alpha_default_;
    #endregion

    #region Utility Methods
    double CriticalValuePrivate( double alpha ) {
      // Solves 1 - PFunction(ksConst_ * x) = 1 - alpha for x in [0, 1.05]. The upper bound covers
      // the full range of the statistic, which is at most 1.
      double lambda = ProbabilityDistribution.FindOneZero(
        new Func<double, double>( ComplementPFunction ), 1 - alpha, 0.0, 1.05 );
      return Math.Abs( lambda );
    }

    #region DoubleVector
    private void UpdatePrivate( DoubleVector d1, DoubleVector d2)
    {
      N1_ = d1.Length;
      N2_ = d2.Length;
      statistic_ = MaxDifference( d1, d2 );
      // The effective sample size is N1·N2/(N1+N2). For example, 9 and 11 give sqrt(99/20) ≈
      // 2.225.
      double sqrtterm = Math.Sqrt( (double)N1_ * N2_ / (double)( N1_ + N2_ ) );
      // This is the small-sample correction sqrt(Ne) + 0.12 + 0.11/sqrt(Ne). With sqrt(Ne) ≈ 2.225
      // the result is ≈ 2.394, which scales the statistic before the tail sum.
      ksConst_ = sqrtterm + 0.12 + 0.11/sqrtterm;
      p_ = PFunction(ksConst_ * statistic_);
    }

    private double MaxDifference( DoubleVector d1, DoubleVector d2)
    {
      int i1 = 0;
      int i2 = 0;
      double x1 = 0.0;
      double x2 = 0.0;
      double delta;
      double p1 = 0.0;
      double p2 = 0.0;
      double max_delta = 0.0;
      bool done1 = false;
      bool done2 = false;
      int i = 0;
      int j = 0;

      // This check runs after N1_ and N2_ are assigned, so an empty input still leaves those
      // counts updated when it throws.
      if (d1.Length == 0 || d2.Length == 0)
      {
        throw new InvalidArgumentException(
          "Both data sets must contain one or more valid values in TwoSampleKSTest.");
      }

      // Merges the two sorted samples while walking both empirical CDFs. The inputs must be sorted
      // ascending or the maximum gap is wrong.
      do
      {
        if (!done1)
          x1 = d1[i];
        if (!done2)
          x2 = d2[j];

        // Advances sample one when its current value is the smaller one or the two are equal, or
        // when sample two is exhausted.
        // Both steps are decided before either runs, so a sample that ends in this pass does not
        // also step the other one past the gap to be measured.
        bool step1 = done2 || (x1 <= x2 && !done1);
        bool step2 = done1 || (x2 <= x1 && !done2);
        double x = step1 ? x1 : x2;
        while (step1)
        {
          i1++;
          p1 = (double)i1 / (double)N1_;
          if (i < d1.Length - 1)
            i++;
          else
            done1 = true;
          step1 = !done1 && d1[i] == x;
        }

        // Both loops step past every copy of the smallest value x in their sample, so a value
        // tied within or across the samples is counted in full before the gap is measured.
        while (step2)
        {
          i2++;
          p2 = (double)i2 / (double)N2_;
          if (j < d2.Length - 1)
            j++;
          else
            done2 = true;
          step2 = !done2 && d2[j] == x;
        }

        // The gap is taken after each step. The largest gap is the KS statistic, which always lies
        // in [0, 1].
        delta = Math.Abs(p2 - p1);
        if (delta > max_delta)
          max_delta = delta;
      } while (done1 == false || done2 == false);
      return max_delta;
    }
    #endregion

    #region Int32s
    private void UpdatePrivate(int[] d1, int[] d2)
    {
      N1_ = d1.Length;
      N2_ = d2.Length;
      statistic_ = MaxDifference(d1, d2);
      double sqrtterm = Math.Sqrt((double)N1_ * N2_ / (double)(N1_ + N2_));
      ksConst_ = sqrtterm + 0.12 + 0.11 / sqrtterm;
      p_ = PFunction(ksConst_ * statistic_);
    }

    private double MaxDifference(int[] d1, int[] d2)
    {
      int i1 = 0;
      int i2 = 0;
      double x1 = 0.0;
      double x2 = 0.0;
      double delta;
      double p1 = 0.0;
      double p2 = 0.0;
      double max_delta = 0.0;
      bool done1 = false;
      bool done2 = false;
      int i = 0;
      int j = 0;

      if (d1.Length == 0 || d2.Length == 0)
      {
        throw new InvalidArgumentException(
          "Both data sets must contain one or more valid values in TwoSampleKSTest.");
      }

      do
      {
        if (!done1)
          x1 = (double)d1[i];
        if (!done2)
          x2 = (double)d2[j];

        // Same tie handling as the DoubleVector version. Every copy of the smallest value, in
        // both samples, is stepped past in one pass.
        bool step1 = done2 || (x1 <= x2 && !done1);
        bool step2 = done1 || (x2 <= x1 && !done2);
        double x = step1 ? x1 : x2;
        while (step1)
        {
          i1++;
          p1 = (double)i1 / (double)N1_;
          if (i < d1.Length - 1)
            i++;
          else
            done1 = true;
          step1 = !done1 && d1[i] == x;
        }

        while (step2)
        {
          i2++;
          p2 = (double)i2 / (double)N2_;
          if (j < d2.Length - 1)
            j++;
          else
            done2 = true;
          step2 = !done2 && d2[j] == x;
        }

        delta = Math.Abs(p2 - p1);
        if (delta > max_delta)
          max_delta = delta;
      } while (done1 == false || done2 == false);
      return max_delta;
    }
    #endregion

    #region Doubles
    private void UpdatePrivate(double[] d1, double[] d2)
    {
      N1_ = d1.Length;
      N2_ = d2.Length;
      statistic_ = MaxDifference(d1, d2);
      double sqrtterm = Math.Sqrt((double)N1_ * N2_ / (double)(N1_ + N2_));
      ksConst_ = sqrtterm + 0.12 + 0.11 / sqrtterm;
      p_ = PFunction(ksConst_ * statistic_);
    }

    private double MaxDifference(double[] d1, double[] d2)
    {
      int count1 = 0;
      int count2 = 0;
      double x1 = 0.0;
      double x2 = 0.0;
      double delta;
      double cdf1 = 0.0;
      double cdf2 = 0.0;
      double max_delta = 0.0;
      bool done1 = false;
      bool done2 = false;
      int index1 = 0;
      int index2 = 0;

      if (d1.Length == 0 || d2.Length == 0)
      {
        throw new InvalidArgumentException(
          "Both data sets must contain one or more valid values in TwoSampleKSTest.");
      }

      do
      {
        if (!done1)
          x1 = d1[index1];
        if (!done2)
          x2 = d2[index2];

        // Same merge as the other overloads, which must stay identical so every input type gives
        // the same statistic.
        bool step1 = done2 || (x1 <= x2 && !done1);
        bool step2 = done1 || (x2 <= x1 && !done2);
        double x = step1 ? x1 : x2;
        while (step1)
        {
          count1++;
          cdf1 = (double)count1 / (double)N1_;
          if (index1 < d1.Length - 1)
            index1++;
          else
            done1 = true;
          step1 = !done1 && d1[index1] == x;
        }

        while (step2)
        {
          count2++;
          cdf2 = (double)count2 / (double)N2_;
          if (index2 < d2.Length - 1)
            index2++;
          else
            done2 = true;
          step2 = !done2 && d2[index2] == x;
        }

        // Both CDFs reach 1 at the end, so the final gap is 0 and the maximum comes from an
        // earlier step.
        delta = Math.Abs(cdf2 - cdf1);
        if (delta > max_delta)
          max_delta = delta;
      } while (!(done1 && done2));
      return max_delta;
    }
    #endregion

    #region IDFColumns
    private void UpdatePrivate(DFNumericColumn d1, DFNumericColumn d2)
    {
      N1_ = d1.Count;
      N2_ = d2.Count;
      statistic_ = MaxDifference(d1, d2);
      double sqrtterm = Math.Sqrt((double)N1_ * N2_ / (double)(N1_ + N2_));
      ksConst_ = sqrtterm + 0.12 + 0.11 / sqrtterm;
      p_ = PFunction(ksConst_ * statistic_);
    }

    private double MaxDifference(DFNumericColumn d1, DFNumericColumn d2)
    {
      int i1 = 0;
      int i2 = 0;
      double x1 = 0.0;
      double x2 = 0.0;
      double delta;
      double p1 = 0.0;
      double p2 = 0.0;
      double max_delta = 0.0;
      bool done1 = false;
      bool done2 = false;
      int i = 0;
      int j = 0;

      if (d1.Count == 0 || d2.Count == 0)
      {
        throw new InvalidArgumentException(
          "Both data sets must contain one or more valid values in TwoSampleKSTest.");
      }

      do
      {
        if (!done1)
          x1 = (double)d1[i];
        if (!done2)
          x2 = (double)d2[j];

        // d1[i] is cast to double. NaN values were removed by the public Update before the
        // comparison here.
        bool step1 = done2 || (x1 <= x2 && !done1);
        bool step2 = done1 || (x2 <= x1 && !done2);
        double x = step1 ? x1 : x2;
        while (step1)
        {
          i1++;
          p1 = (double)i1 / (double)N1_;
          if (i < d1.Count - 1)
            i++;
          else
            done1 = true;
          step1 = !done1 && d1[i] == x;
        }

        while (step2)
        {
          i2++;
          p2 = (double)i2 / (double)N2_;
          if (j < d2.Count - 1)
            j++;
          else
            done2 = true;
          step2 = !done2 && d2[j] == x;
        }

        delta = Math.Abs(p2 - p1);
        if (delta > max_delta)
          max_delta = delta;
      } while (done1 == false || done2 == false);
      return max_delta;
    }
    #endregion

    private static double PFunction(double lambda)
    {
      // Follows Press, Teukolsky, Vetterling, Flannery, NR; eq 14.3.3.
      // Note that their summation limit is '100' and not'infinity'.  
      // We follow suit.
      double sign = 2.0;
      double sum = 0.0;
      const int j_max = 100;
      const double eps1 = 0.001, eps2 = 1.0e-8;
      // This is -2λ², so each term is 2(-1)^(j-1)·exp(-2j²λ²), the Kolmogorov tail series.
      double lambda_squared = -2.0 * lambda * lambda;
      double oldterm = 0.0;
      double term;
      for (int j = 1; j <= j_max; j++)
      {
        term = sign * Math.Exp(lambda_squared * j * j);
        sum += term;
        // The sum stops once a term becomes negligible, either relative to the previous term or to
        // the running sum.
        if (Math.Abs(term) <= eps1 * oldterm ||
            Math.Abs(term) <= eps2 * sum)
          return sum;
        sign *= -1.0;
        oldterm = Math.Abs(term);
      }
      // If 100 terms pass without convergence, which happens for λ near 0, the result is returned
      // as p = 1, meaning no evidence of a difference.
      return 1.0;
    }

    private double ComplementPFunction(double xx)
    {
      // The root search uses this complement to match 1 - alpha against the CDF scale.
      return 1.0 - PFunction(ksConst_ * xx);
    }

    #endregion
    #endregion
  }
}
