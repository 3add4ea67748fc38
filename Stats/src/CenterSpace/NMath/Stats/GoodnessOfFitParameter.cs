using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
   /// <summary>
   /// Encapsulates a set of goodness of fit criteria for a function fit
   /// parameter.
   /// </summary>
   [Serializable]
   public class GoodnessOfFitParameter : ICloneable
   {
      #region Attributes

      int index_;
      double value_;
      int degreesOfFreedom_;
      double standardError_;

      /// for serialization
      #pragma warning disable 169 // disable unused field warning
      #endregion Attributes

      #region Serialization

      private const string cIndexTag = "index";
      private const string cValueTag = "value";
      private const string cDegreesOfFreedomTag = "degreesOfFreedom";
      private const string cStandardErrorTag = "standardError";

      #endregion Serialization
      #pragma warning restore 169 // restore unused field warning

      #region Construction

      /// <summary>
      /// Constructs a GoodnessOfFitParameter object.
      /// </summary>
      protected GoodnessOfFitParameter()
      {
      }

      /// <summary>
      /// Constructs a GoodnessOfFitParameter given its index within the sequence
      /// of fitted parameters, its fitted value, its degrees of freedom, and
      /// its standard error.
      /// </summary>
      ///
      /// <param name="index">
      /// The index within the sequence of fitted parameters.
      /// </param>
      ///
      /// <param name="value">
      /// The value of the fitted parameter.
      /// </param>
      ///
      /// <param name="degreesOfFreedom">
      /// The parameter's degrees of freedom.
      /// </param>
      ///
      /// <param name="standardError">
      /// The standard error of the fitted parameter.
      /// </param>
      public GoodnessOfFitParameter(int index, double value,
                                    int degreesOfFreedom,
                                    double standardError)
      {
         index_ = index;
         value_ = value;
         degreesOfFreedom_ = degreesOfFreedom;
         standardError_ = standardError;
      }
      #endregion Construction

      #region Properties

      /// <summary>
      /// Gets the index within the sequence of fitted parameters.
      /// </summary>
      /// <value>
      /// The index within the sequence of fitted parameters.
      /// </value>
      public int Index
      {
         get { return index_; }
      }

      /// <summary>
      /// Gets the fitted parameter value.
      /// </summary>
      /// <value>
      /// The fitted parameter value.
      /// </value>
      public double Value
      {
         get { return value_; }
      }

      /// <summary>
      /// Gets the standard error of the fitted parameter value.
      /// </summary>
      /// <value>
      /// The standard error of the fitted parameter value.
      /// </value>
      public double StandardError
      {
         get { return standardError_; }
      }

      /// <summary>
      /// Gets the degrees of freedom of the fitted parameter estimate..
      /// </summary>
      /// <value>
      /// The degrees of freedom of the fitted parameter estimate..
      /// </value>
      /// <see cref="TStatistic"/>
      public double DegreesOfFreedom
      {
         get { return degreesOfFreedom_; }
      }
      #endregion Properties

      #region Public Methods

      /// <summary>
      /// Computes a confidence interval for the fit parameter.
      /// </summary>
      ///
      /// <param name="alpha">
      /// The confidence level, expressed as a fraction. For instance, for 99%
      /// confidence use 0.01.
      /// </param>
      ///
      /// <returns>
      /// An Interval representing the confidence interval for the parameter.
      /// </returns>
      ///
      /// <exception cref="CenterSpace.NMath.Core.InvalidOptionException">
      /// Thrown if alpha is not in the interval (0,1).
      /// </exception>
      public Interval ConfidenceInterval(double alpha)
      {
         TDistribution tDistribution = new TDistribution(DegreesOfFreedom);
         // For alpha below 1 this lower-tail quantile is negative. For example, alpha 0.05 with
         // many degrees of freedom gives about -1.96.
         double t = tDistribution.InverseCDF(alpha/2);
         double tTimeStdError = standardError_*t;
         return new Interval(value_ + tTimeStdError,
                             value_ - tTimeStdError, Interval.Type.Inclusive);
      }

      /// <summary>
      /// Computes the t-statistic associated with the given null hypothesis value 
      /// of the fit parameter.
      /// </summary>
      /// <param name="b">
      /// The null hypothesis value.
      /// </param>
      /// <returns>
      /// The t statistic.
      /// </returns>
      public double TStatistic(double b)
      {
         // A zero standard error makes this infinite, or NaN when the value equals b.
         return (value_ - b)/standardError_;
      }

      /// <summary>
      /// Computes the p-value of the given t-statistic from a two-sided t-test with 
      /// the given number of degrees of freedom.
      /// </summary>
      /// <remarks>
      /// Equivalent to <c>2*TDistribution.CDF(-Math.Abs(t))</c>.
      /// </remarks>
      /// <param name="b">
      /// The null hypothesis value.
      /// </param>
      /// <returns>
      /// The p-value.
      /// </returns>
      public double TStatisticPValue(double b)
      {
         TDistribution tDist = new TDistribution(DegreesOfFreedom);

         double t = TStatistic(b);
         double cdfVal = tDist.CDF(t);
         double onem = 1 - cdfVal;
         // Two-sided p-value: twice the smaller tail. For example, a CDF of 0.97 gives 2 * 0.03 =
         // 0.06.
         double minVal = Math.Min(cdfVal, onem);
         return 2*minVal;
      }

      /// <summary>
      /// Computes the critical value of the T statistic for the given confidence
      /// level alpha.
      /// </summary>
      ///
      /// <param name="alpha">
      /// The confidence level.
      /// </param>
      ///
      /// <returns>
      /// The critical value of the T statistic.
      /// </returns>
      public double TStatisticCriticalValue(double alpha)
      {
         TDistribution tDist = new TDistribution(DegreesOfFreedom);

         // The absolute value is taken because the alpha/2 quantile lies in the lower tail and is
         // negative.
         return Math.Abs(tDist.InverseCDF(alpha/2));
      }

      /// <summary>
      /// Creates a deep copy (clone) of this GoodnessOfFitParameter object.
      /// </summary>
      /// <returns>A deep copy.</returns>
      public object Clone()
      {
         GoodnessOfFitParameter retObj = new GoodnessOfFitParameter();
         retObj.index_ = index_;
         retObj.value_ = value_;
         retObj.degreesOfFreedom_ = degreesOfFreedom_;
         retObj.standardError_ = standardError_;
         return (retObj);
      }

      /// <summary>
      /// Returns a string representation of this GoodnessOfFitParameter object.
      /// </summary>
      /// <returns>
      /// A string representation of this GoodnessOfFitParameter.
      /// </returns>
      public override string ToString()
      {
         string nl = Environment.NewLine;
         StringBuilder str = new StringBuilder();
         
         str.Append(string.Format("Value                        : {0}", Value));
         str.Append(nl);
         
         str.Append(string.Format("Standard Error               : {0}", StandardError));
         str.Append(nl);
         
         str.Append(string.Format("t-Statistic for parameter = 0: {0}", TStatistic(0)));
         str.Append(nl);
         
         str.Append(string.Format("p-value for t-Statistic      : {0}", TStatisticPValue(0)));
         str.Append(nl);
         
         // Uses alpha 0.05, which is a 95% interval.
         str.Append(string.Format("0.05 confidence interval     : {0}", ConfidenceInterval(0.05)));
   
         return str.ToString();
      }

      #endregion Public Methods
   }
}
