using System;
using System.Diagnostics.CodeAnalysis;
using CenterSpace.NMath.Core;
using App.Filters;

namespace CenterSpace.NMath.Stats
{
   #region IPLS1Calc

   /// <summary>
   /// Abstract base class for IPLS calculators.
   /// </summary>
   /// <remarks>
   /// <para>
   /// To create a specific IPLS1 scores calculator derive from IPLS1Calcs and
   /// override the methods. Look at the SimplPLS1Calc for an example.
   /// </para>
   /// </remarks>
   [Serializable]
   public abstract class IPLS1Calc : ICloneable
   {
      /// <summary>
      /// Returns true if the IPLS calc was succesfully calculated.
      /// </summary>
      public abstract bool IsGood { get; }

      /// <summary>
      /// Returns an error message describing why the IPLS calc was not 
      /// succesfull.
      /// </summary>
      public abstract string Message { get; }

      /// <summary>
      /// The PLS scores matrix X.
      /// </summary>
      public abstract DoubleMatrix Scores { get; }

      /// <summary>
      /// The PLS loadings matrix X.
      /// </summary>
      public abstract DoubleMatrix Loadings { get; }

      /// <summary>
      /// Computes the IPLS Scores, given a predictor matrix, a response 
      /// vector, and, the algorithms detects, numComponents, principal 
      /// component vectors.
      /// </summary>
      /// <param name="predictorMatrix">Predictor matrix.</param>
      /// <param name="responseVector">Response vector.</param>
      /// <param name="numComponents"> The number of components to compute.</param>
      public abstract void Calculate(
         DoubleMatrix predictorMatrix,
         DoubleVector responseVector,
         int numComponents
         );

      /// <summary>
      /// Predicts the response, given a predictor vector z.
      /// </summary>
      /// <param name="z">A predictor vector.</param>
      /// <returns>The response.</returns>
      public abstract double Predict(DoubleVector z);

      /// <summary>
      /// Predicts the response for each predictor in a matrix.
      /// </summary>
      /// <param name="Z">A predictor matrix.</param>
      /// <returns>A vector of the responses.</returns>
      public abstract DoubleVector Predict(DoubleMatrix Z);

      /// <summary>
      /// Creates a deep copy (clone) of this IPLScalc.
      /// </summary>
      /// <returns>A deep copy.</returns>
      public abstract object Clone();

      /// <summary>
      /// Gets the Q-residuals of the predictor from the IPLS model.
      /// </summary>
      /// <remarks>
      /// The Q-residuals are the (squared) distance of each sample to the
      /// projection into the space of the given number of principal components
      /// computed.
      /// </remarks>
      /// <returns>
      /// A vector containing the Q-residuals for the calibration dataset.
      /// </returns>
      public abstract DoubleVector QResiduals();

      /// <summary>
      /// Computes Hotelling's T$acute;<sup>2</sup>$ for all training samples.
      /// </summary>
      /// <returns>
      /// The vector of Hotelling T$acute;<sup>2</sup>$ values.
      /// </returns>
      public DoubleVector HotellingsT2()
      {
         // Calculate T2
         DoubleMatrix T = Scores;

         // Calculate the normalized score matrix Tscaled
         DoubleVector varT = NMathFunctions.TransposeProduct(T, T).Diagonal();
         // Sample variance of each score column, dividing each column's sum of squares by (rows -
         // 1). A single-row score matrix makes this divisor zero, which gives an infinite factor
         // in double arithmetic rather than an exception.
         DoubleVector lambdaEigenvalue = varT.Scale(1d / (T.Rows - 1));

         // Calculate D, the inverse square roots of the eigenvalues
         DoubleVector D = varT;
         // Each entry becomes 1/sqrt(v). A score column of all zeros gives 1/0, which is positive
         // infinity in double arithmetic.
         D.Transform(r => 1 / Math.Sqrt(r));

         // The scaling works on a clone of the score matrix, so it is not done on the matrix
         // object returned by Scores.
         DoubleMatrix Tscale = (DoubleMatrix) T.Clone();

         // Multiple each column by the eigenvalues
         for (int j = 0; j < varT.Length; j++)
         {
            DoubleVector column = Tscale.Col(j).Scale(varT[j]);
         }

         // Square each element of Tscaled
         DoubleMatrix TscaleCrossProd = Tscale.Transform(val => val*val);

         // Sum the columns to produce the answer
         return NMathFunctions.Sum(Tscale.Transpose());
      }
   }

   #endregion IPLS1Calc

   #region IPLS2Calc

   /// <summary>
   /// Abstract base class for IPLS2 calculators.
   /// </summary>
   /// <remarks>
   /// <para>
   /// To create a specific IPLS2Calculator derive from IPLS2Calc and implement
   /// the Compute methods.  Look at the SimplPLS2Calc for an example.
   /// </para>
   /// </remarks>
   [Serializable]
   public abstract class IPLS2Calc : ICloneable
   {
      /// <summary>
      /// Returns true if the IPLS calc was succesfully calculated.
      /// </summary>
      public abstract bool IsGood { get; }

      /// <summary>
      /// Returns an error message describing why the IPLS calc was not 
      /// succesfull.
      /// </summary>
      public abstract string Message { get; }

      /// <summary>
      /// The PLS scores matrix X.
      /// </summary>
      public abstract DoubleMatrix PredictorScores { get; }

      /// <summary>
      /// The PLS loadings matrix X.
      /// </summary>
      public abstract DoubleMatrix PredictorLoadings { get; }

      /// <summary>
      /// The matrix of the coefficient weights.
      /// </summary>
      public abstract DoubleMatrix Coefficients { get; }

      /// <summary>
      /// Calculates the HPLS components.
      /// </summary>
      /// <remarks>
      /// This method calculates the number of components requested.
      /// </remarks>
      /// <param name="X">Predictor matrix.</param>
      /// <param name="Y">Response matrix.</param>
      /// <param name="numComponents">The number of components to calculate.</param>
      public abstract void Calculate(DoubleMatrix X, DoubleMatrix Y, int numComponents);

      /// <summary>
      /// Predicts the responses, given a row vector.
      /// </summary>
      /// <param name="z">A row vector of the independent variables.</param>
      public abstract DoubleVector Predict(DoubleVector z);

      /// <summary>
      /// Predicts the responses, given a matrix of predictor rows.
      /// </summary>
      /// <param name="X">A matrix of the independent variables.</param>
      public abstract DoubleMatrix Predict(DoubleMatrix X);

      /// <summary>
      /// Creates a deep copy (clone) of this IPLScalc.
      /// </summary>
      /// <returns>A deep copy.</returns>
      public abstract object Clone();

      /// <summary>
      /// Gets the Q-residuals of the predictor from the IPLS model.
      /// </summary>
      /// <remarks>
      /// The Q-residuals are the (squared) distance of each sample to the 
      /// projection into the space of the given number of principal components 
      /// computed.
      /// </remarks>
      /// <param name="X">The predictors.</param>
      /// <returns>
      /// A vector containing the Q-residuals for the calibration dataset.
      /// </returns>
      public DoubleVector QResiduals(DoubleMatrix X)
      {
         // Calculate the residual matrix
         DoubleMatrix E = MatrixHelpers.CenterColumns(X) - NMathFunctions.Product(PredictorScores,
                                                     PredictorLoadings,
                                                     ProductTransposeOption.TransposeSecond
            );

         // Calculate the diagonal of ET*E
         DoubleVector res = new DoubleVector(E.Rows);
         // Each entry is the squared Euclidean norm of one residual row. For example, a row (3, 4)
         // gives 9 + 16 = 25.
         for (int i = 0; i < E.Rows; i++)
         {
            // Row i of E lines up with row i of X. X must therefore have the same rows, in the
            // same order, as the data the scores were computed from, or the subtraction above
            // mismatches.
            DoubleVector r = E.Row(i);
            res[i] = NMathFunctions.Dot(r, r);
         }

         // One value per row of X. A zero means the centered sample lies exactly in the span of
         // the computed components.
         return res;
      }

      /// <summary>
      /// Computes Hotelling's T$acute;<sup>2</sup>$ for all training samples.
      /// </summary>
      /// <returns>
      /// The vector of Hotelling T$acute;<sup>2</sup>$ values.
      /// </returns>
      public DoubleVector HotellingsT2()
      {
         // Calculate T2
         DoubleMatrix T = PredictorScores;

         // Calculate the normalized score matrix Tscaled
         DoubleVector varT = NMathFunctions.TransposeProduct(T, T).Diagonal();
         // Sample variance of each score column, dividing by (rows - 1). A single-row score matrix
         // makes this divisor zero.
         DoubleVector lambdaEigenvalue = varT.Scale(1d / (T.Rows - 1));

         // Calculate D, the inverse square roots of the eigenvalues
         DoubleVector D = varT;
         D.Transform(r => 1 / Math.Sqrt(r));

         // The scaling works on a clone of the score matrix, so it is not done on the matrix
         // object returned by PredictorScores.
         DoubleMatrix Tscale = (DoubleMatrix) T.Clone();

         // Multiple each column by the eigenvalues
         for (int j = 0; j < varT.Length; j++)
         {
            DoubleVector column = Tscale.Col(j).Scale(varT[j]);
         }

         // Square each element of Tscaled
         DoubleMatrix TscaleCrossProd = Tscale.Transform(val => val*val);

         // Sum the columns to produce the answer
         return NMathFunctions.Sum(Tscale.Transpose());
      }
   }

   #endregion
}
