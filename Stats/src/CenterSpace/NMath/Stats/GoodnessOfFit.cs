using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Analysis;

namespace CenterSpace.NMath.Stats
{
   /// <summary>
   /// Encpsulates a set of goodness of fit criteria from a polynomial
   /// least squares fit.
   /// </summary>
   [Serializable]
   public class GoodnessOfFit : ICloneable
   {
      #region Attributes

      double regressionSumOfSquares_;
      double residualSumOfSquares_;
      int modelDegreesOfFreedom_;
      int errorDegreesOfFreedom_;
      double rSqr_;
      double adjRSqr_;
      double meanSquaredResidual_;
      double meanSquaredRegression_;
      double fStatistic_;
      GoodnessOfFitParameter[] parameters_;

      bool isLinear_;

      #endregion Attributes

      #region Serialization

      private const string cRegressionSumOfSquaresTag = "regressionSumOfSquares";
      private const string cResidualSumOfSquaresTag = "residualSumOfSquares";
      private const string cModelDegreesOfFreedomTag = "modelDegreesOfFreedom";
      private const string cErrorDegreesOfFreedomTag = "errorDegreesOfFreedom";
      private const string cRSqrTag = "rSqr";
      private const string cAdjRSqrTag = "adjRSqr";
      private const string cMeanSquaredResidualTag = "meanSquaredResidual";
      private const string cMeanSquaredRegressionTag = "meanSquaredRegression";
      private const string cFStatisticTag = "fStatistic";
      private const string cParametersTag = "parameters";

      #endregion Serialization

      #region Construction

      /// <summary>
      /// Constructs a GoodnessOfFit object for a polynomial least squares fit.
      /// </summary>
      /// <param name="fit">
      /// A polynomial least squares fit object whose goodness of fit properties
      /// are the object to be constructed.
      /// </param>
      /// <param name="x">
      /// A DoubleVector of the x values used for the polynomial fit.
      /// </param>
      /// <param name="y">
      /// A DoubleVector of the y values used for the polynomial fit.
      /// </param>
      public GoodnessOfFit(PolynomialLeastSquares fit, DoubleVector x, DoubleVector y)
      {
         if (x.Length != y.Length)
         {
            throw new MismatchedSizeException(
               "Data vectors must have equal size.");
         }

         DoubleVector coefficients = fit.Coefficients;
         // A fitted polynomial always carries a constant term, so the model degrees of freedom
         // below are the coefficient count minus one.
         bool hasIntercept = true;
         DoubleVector estimatedY = fit.FittedPolynomial.Evaluate(x);
         DoubleVector residuals = fit.LeastSquaresSolution.Residuals;
         DoubleMatrix designMatrix = fit.DesignMatrix;

         ComputeTestStatistics(coefficients,
                               hasIntercept,
                               y,
                               estimatedY,
                               residuals,
                               designMatrix);
      }

      /// <summary>
      /// Constructs a GoodnessOfFit object for a nonlinear least squares fit.
      /// </summary>
      /// <param name="fitter">
      /// An instance of a 1-d function least squares fitter.
      /// </param>
      /// <param name="x">
      /// A DoubleVector of the x values used for the nonlinear fit.
      /// </param>
      /// <param name="y">
      /// A DoubleVector of the y values used for the nonlinear fit.
      /// </param>
      /// <param name="solution">
      /// A DoubleVector containing the parameter estimate solution.
      /// </param>
      public GoodnessOfFit(OneVariableFunctionFitter<TrustRegionMinimizer> fitter,
                           DoubleVector x,
                           DoubleVector y,
                           DoubleVector solution)
      {
         // Same work as the Levenberg-Marquardt overload. Only the minimizer type of the fitter
         // differs.
         MakeGoodnessOfFit(fitter, x, y, solution);
      }

      /// <summary>
      /// Constructs a GoodnessOfFit object for a nonlinear least squares fit.
      /// </summary>
      /// <param name="fitter">
      /// An instance of a 1-d function least squares fitter.
      /// </param>
      /// <param name="x">
      /// A DoubleVector of the x values used for the nonlinear fit.
      /// </param>
      /// <param name="y">
      /// A DoubleVector of the y values used for the nonlinear fit.
      /// </param>
      /// <param name="solution">
      /// A DoubleVector containing the parameter estimate solution.
      /// </param>
      public GoodnessOfFit(OneVariableFunctionFitter<LevenbergMarquardtMinimizer> fitter,
                           DoubleVector x,
                           DoubleVector y,
                           DoubleVector solution)
      {
         MakeGoodnessOfFit(fitter, x, y, solution);
      }

      /// <summary>
      /// Constructs a GoodnessOfFit object for a linear regression.
      /// </summary>
      /// <param name="lr">
      /// A LinearRegression object whose goodness of fit properties
      /// are the object to be constructed.
      /// </param>
      public GoodnessOfFit(LinearRegression lr)
      {
         // Must be set before ComputeTestStatistics, which reads it to choose the degrees of
         // freedom and the regression sum of squares.
         isLinear_ = true;

         ComputeTestStatistics(lr.Parameters,
                               lr.HasInterceptParameter,
                               lr.Observations,
                               lr.PredictedObservations(lr.PredictorMatrix),
                               lr.Residuals,
                               lr.RegressionMatrix);
      }

      private GoodnessOfFit()
      {
         // Private constructor to ensure use of factory methods.
      }

      /// <summary>
      /// Factory method to create a GoodnessOfFit from a one variable
      /// function least squares fitter.
      /// </summary>
      /// <param name="fitter">
      /// An instance of a 1-d function fitter.
      /// </param>
      /// <param name="x">
      /// A DoubleVector of the x values used for the fit.
      /// </param>
      /// <param name="y">
      /// A DoubleVector of the y values used for the fit.
      /// </param>
      /// <param name="solution">
      /// A DoubleVector containing the parameter estimate solution.
      /// </param>
      /// <returns>
      /// A GoodnessOfFit object pertaining to the given function fitter and data.
      /// </returns>
      public static GoodnessOfFit GetGoodnessOfFit<M>(
         OneVariableFunctionFitter<M> fitter,
         DoubleVector x,
         DoubleVector y,
         DoubleVector solution)
         where M : INonlinearLeastSqMinimizer, new()
      {
         // The private constructor leaves isLinear_ false, so nonlinear fits are scored as if
         // centered about the mean.
         GoodnessOfFit gof = new GoodnessOfFit();
         gof.MakeGoodnessOfFit(fitter, x, y, solution);
         return gof;
      }
      #endregion Construction

      #region Properties

      /// <summary>
      /// Gets the model regression sum of squares.
      /// </summary>
      /// <value>
      /// The model regression sum of squares.
      /// </value>
      public double RegressionSumOfSquares
      {
         get { return regressionSumOfSquares_; }
      }

      /// <summary>
      /// Gets the model residual sum of squares.
      /// </summary>
      /// <value>
      /// The model residual sum of squares.
      /// </value>
      public double ResidualSumOfSquares
      {
         get { return residualSumOfSquares_; }
      }

      /// <summary>
      /// Gets the model degrees of freedom.
      /// </summary>
      /// <value>
      /// The model degrees of freedom.
      /// </value>
      public int ModelDegreesOfFreedom
      {
         get { return modelDegreesOfFreedom_; }
      }

      /// <summary>
      /// Gets the error degrees of freedom.
      /// </summary>
      /// <value>
      /// The error degrees of freedom.
      /// </value>
      public int ErrorDegreesOfFreedom
      {
         get { return errorDegreesOfFreedom_; }
      }

      /// <summary>
      /// Gets the R-squared statistic.
      /// </summary>
      /// <value>
      /// The R-squared statistic.
      /// </value>
      public double RSquared
      {
         get { return rSqr_; }
      }

      /// <summary>
      /// Gets the Adjusted R-squared statistic.
      /// </summary>
      /// <value>
      /// The Adjusted R-squared statistic.
      /// </value>
      public double AdjustedRsquared
      {
         get { return adjRSqr_; }
      }

      /// <summary>
      /// Gets the mean squared residual.
      /// </summary>
      /// <value>
      /// The mean squared residual.
      /// </value>
      public double MeanSquaredResidual
      {
         get { return meanSquaredResidual_; }
      }

      /// <summary>
      /// Gets the mean squared regression.
      /// </summary>
      /// <value>
      /// The mean squared regression.
      /// </value>
      public double MeanSquaredRegression
      {
         get { return meanSquaredRegression_; }
      }

      /// <summary>
      /// Gets the residual standard error.
      /// </summary>
      /// <value>
      /// The residual standard error.
      /// </value>
      public double ResidualStandardError
      {
         get { return Math.Sqrt(meanSquaredResidual_); }
      }

      /// <summary>
      /// Gets the F-statistic.
      /// </summary>
      /// <value>
      /// The F-statistic.
      /// </value>
      public double FStatistic
      {
         get { return fStatistic_; }
      }

      /// <summary>
      /// Gets the F-statistic P-value.
      /// </summary>
      /// <value>
      /// The F-statistic P-value.
      /// </value>
      public double FStatisticPValue
      {
         get
         {
            // With either degrees of freedom at zero no F distribution can be built, so NaN is
            // returned instead of a p-value.
            if (modelDegreesOfFreedom_ == 0 || errorDegreesOfFreedom_ == 0)
            {
               return Double.NaN;
            }

            FDistribution f = new FDistribution(modelDegreesOfFreedom_,
                                                errorDegreesOfFreedom_);
            // Upper tail. For example, a CDF of 0.98 at the statistic gives a p-value of 0.02.
            return 1 - f.CDF(fStatistic_);
         }
      }

      /// <summary>
      /// Gets a reference to the array of parameter goodness of fit parameters.
      /// </summary>
      /// <value>
      /// A reference to the array of parameter goodness of fit parameters.
      /// </value>
      public GoodnessOfFitParameter[] Parameters
      {
         get { return parameters_; }
      }

      #endregion Properties

      #region Public Methods

      /// <summary>
      /// Computes the critical value of the F statistic for the given confidence
      /// level alpha.
      /// </summary>
      ///
      /// <param name="alpha">
      /// The confidence level.
      /// </param>
      ///
      /// <returns>
      /// The critical value of the F statistic.
      /// </returns>
      public double FStatisticCriticalValue(double alpha)
      {
         FDistribution fDist = new FDistribution(modelDegreesOfFreedom_,
                                                 errorDegreesOfFreedom_);
         // Upper-tail critical value. For alpha 0.05 this is the 95% quantile of F(model DF, error
         // DF).
         return fDist.InverseCDF(1 - alpha);
      }

      /// <summary>
      /// Creates a deep copy (clone) of this GoodnessOfFit object.
      /// </summary>
      /// <returns>A deep copy.</returns>
      public object Clone()
      {
         GoodnessOfFit retObj = new GoodnessOfFit();
         retObj.regressionSumOfSquares_ = regressionSumOfSquares_;
         retObj.residualSumOfSquares_ = residualSumOfSquares_;
         retObj.modelDegreesOfFreedom_ = modelDegreesOfFreedom_;
         retObj.errorDegreesOfFreedom_ = errorDegreesOfFreedom_;
         retObj.rSqr_ = rSqr_;
         retObj.adjRSqr_ = adjRSqr_;
         retObj.meanSquaredResidual_ = meanSquaredResidual_;
         retObj.meanSquaredRegression_ = meanSquaredRegression_;
         retObj.fStatistic_ = fStatistic_;
         retObj.parameters_ = parameters_;
         return (retObj);
      }

      /// <summary>
      /// Returns a string representation of this GoodnessOfFit object.
      /// </summary>
      /// <returns>
      /// A string representation of this GoodnessOfFit.
      /// </returns>
      public override string ToString()
      {
         string nl = Environment.NewLine;
         StringBuilder str = new StringBuilder();

         str.Append(string.Format("Residual standard error: {0} on {1} DF",
                                  ResidualStandardError, errorDegreesOfFreedom_));
         str.Append(nl);
         str.Append(string.Format("R2: {0}", rSqr_));
         str.Append(nl);
         str.Append(string.Format("Adjusted R2: {0}", adjRSqr_));
         str.Append(nl);
         str.Append(string.
                       Format("F-statistic: {0} on {1} and {2} DF,  p-value: {3}",
                              fStatistic_,
                              modelDegreesOfFreedom_,
                              errorDegreesOfFreedom_,
                              FStatisticPValue));

         str.Append(nl + nl);

         str.Append("Parameters:" + nl + nl);
         str.Append("\tValue\t\t\tStd. Error\t\tt value\t\tPr(>|t|)" + nl);
         for (int i = 0; i < parameters_.Length; i++)
         {
            str.Append(string.
                          Format("{0}\t{1}\t{2}\t{3}\t{4}",
                                 i,
                                 parameters_[i].Value,
                                 parameters_[i].StandardError,
                                 parameters_[i].TStatistic(0),
                                 parameters_[i].TStatisticPValue(0)));
            str.Append(nl);
         }

         return str.ToString();
      }

      #endregion Public Methods

      #region Private Methods

      // Least Squares fitter.
      private void MakeGoodnessOfFit<M>(OneVariableFunctionFitter<M> fitter,
                                        DoubleVector x,
                                        DoubleVector y,
                                        DoubleVector solution)
         where M : INonlinearLeastSqMinimizer, new()
      {
         if (x.Length != y.Length)
         {
            throw new MismatchedSizeException(
               "Data vectors must have equal size.");
         }

         // No intercept.
         bool hasIntercept = false;

         DoubleVector estimatedY = new DoubleVector(x.Length);
         for (int i = 0; i < x.Length; ++i)
         {
            // Fitted values come from the model function evaluated at the supplied solution, not
            // at any state kept inside the fitter.
            estimatedY[i] = fitter.Function.Evaluate(solution, x[i]);
         }

         DoubleVector residuals = fitter.ResidualVector(x, y, solution);

         // The Jacobian of the residual function with respect to the parameters is used below as
         // the design matrix. It has one row per x value and one column per parameter.
         OneVariableFunctionFitter<M>.CurveFitResidualFunction curveFitResidualFunction =
            new OneVariableFunctionFitter<M>.CurveFitResidualFunction(fitter.Function, x, y, solution.Length);

         DoubleMatrix designMatrix = new DoubleMatrix(x.Length,
                                                      solution.Length);

         curveFitResidualFunction.Jacobian(solution, ref designMatrix);

         ComputeTestStatistics(solution,
                               hasIntercept,
                               y,
                               estimatedY,
                               residuals,
                               designMatrix);
      }

      private void
         ComputeTestStatistics(DoubleVector coefficients,
                               bool hasIntercept,
                               DoubleVector observations,
                               DoubleVector estimatedY,
                               DoubleVector residuals,
                               DoubleMatrix designMatrix)
      {
         // Only a linear regression without an intercept counts every coefficient as a model
         // degree of freedom. Every other path subtracts one for the mean. For example, 10
         // observations and 3 coefficients give model DF 2, error DF 7 and total DF 9.
         if (!hasIntercept && isLinear_)
         {
            modelDegreesOfFreedom_ = coefficients.Length;
         }
         else
         {
            modelDegreesOfFreedom_ = coefficients.Length - 1;
         }

         // Zero when there are as many coefficients as observations. The divisions below then
         // yield infinity or NaN, because double division does not throw.
         errorDegreesOfFreedom_ = observations.Length - coefficients.Length;

         int totalDegreesOfFreedom = modelDegreesOfFreedom_ +
                                     errorDegreesOfFreedom_;

         // A regression through the origin uses uncentered sums of squares, so the fitted values
         // are squared directly rather than about the mean.
         if (!hasIntercept && isLinear_)
         {
            regressionSumOfSquares_ = NMathFunctions.
                                         Sum(estimatedY*estimatedY);
         }
         else
         {
            regressionSumOfSquares_ = NMathFunctions.
                                         SumOfSquares(estimatedY -
                                                      NMathFunctions.
                                                         Mean(observations));
         }

         residualSumOfSquares_ = residuals.TwoNormSquared();

         // The total is taken as regression plus residual, not recomputed from the observations.
         // For example, 80 + 20 gives 100, so R2 is 0.8.
         double totalSquares = regressionSumOfSquares_ + residualSumOfSquares_;

         rSqr_ = regressionSumOfSquares_/totalSquares;

         // Computed as 1 - RSS*(n-1)/(TSS*(n-p)) when an intercept is counted. With RSS 20, TSS
         // 100, total DF 9 and error DF 7, the result is 1 - 180/700, about 0.743.
         adjRSqr_ = 1 - ((residualSumOfSquares_*totalDegreesOfFreedom)/
                         (totalSquares*errorDegreesOfFreedom_));

         meanSquaredResidual_ = residualSumOfSquares_/errorDegreesOfFreedom_;

         meanSquaredRegression_ = regressionSumOfSquares_/
                                  modelDegreesOfFreedom_;

         fStatistic_ = meanSquaredRegression_/meanSquaredResidual_;

         // Standard errors are sqrt(diag((J'J)^-1) * MSE). The LU inverse requires J'J to be
         // nonsingular, so parameters with linearly dependent columns cannot be scored.
         DoubleVector standardErrors = NMathFunctions.Sqrt(new DoubleLUFact(
            NMathFunctions.
               TransposeProduct(designMatrix, designMatrix))
                                                              .Inverse().
                                                              Diagonal()*
                                                           meanSquaredResidual_);
         // Set parameter estimates.
         parameters_ = new GoodnessOfFitParameter[coefficients.Length];
         // Every parameter shares the error degrees of freedom of the whole fit for its t-tests.
         for (int i = 0; i < parameters_.Length; ++i)
         {
            parameters_[i] =
               new GoodnessOfFitParameter(i, coefficients[i],
                                          errorDegreesOfFreedom_,
                                          standardErrors[i]);
         }
      }

      #endregion Private Methods

      #region Nested Types

      // Residuals y - f(parameters, x) of a one variable function fit.
      private class FitResidualFunction : DoubleMultiVariableFunction
      {
         private Func<DoubleVector, double, double> function_;
         private Func<DoubleVector, double, double>[] partials_;
         private DoubleVector x_;
         private DoubleVector y_;

         public FitResidualFunction(Func<DoubleVector, double, double> function,
                                    Func<DoubleVector, double, double>[] partials,
                                    DoubleVector x,
                                    DoubleVector y,
                                    int numParameters)
            : base(numParameters, x.Length)
         {
            function_ = function;
            partials_ = partials;
            x_ = x;
            y_ = y;
         }

         public FitResidualFunction(Func<DoubleVector, double, double> function,
                                    DoubleVector x,
                                    DoubleVector y,
                                    int numParameters)
            : this(function, null, x, y, numParameters)
         {
         }

         public DoubleVector ComputeResiduals(DoubleVector parameters)
         {
            DoubleVector residuals = new DoubleVector(x_.Length);
            Evaluate(parameters, ref residuals);
            return residuals;
         }

         public override void Evaluate(DoubleVector parameters, ref DoubleVector residuals)
         {
            for (int i = 0; i < residuals.Length; ++i)
            {
               residuals[i] = y_[i] - function_(parameters, x_[i]);
            }
         }

         public DoubleMatrix ComputeJacobian(DoubleVector parameters)
         {
            DoubleMatrix jac = new DoubleMatrix(x_.Length, parameters.Length);
            Jacobian(parameters, ref jac);
            return jac;
         }

         public override void Jacobian(DoubleVector parameters, ref DoubleMatrix jac)
         {
            // Without analytic partials the base class Jacobian is used instead.
            if (partials_ == null)
            {
               base.Jacobian(parameters, ref jac);
               return;
            }

            for (int j = 0; j < jac.Cols; ++j)
            {
               for (int i = 0; i < jac.Rows; ++i)
               {
                  // The residual is y - f, so its derivative with respect to each parameter is the
                  // negated partial of f.
                  jac[i, j] = -partials_[j](parameters, x_[i]);
               }
            }
         }
      }

      #endregion Nested Types
   }
}
