using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
	/// <summary>
	/// Used by <see cref="PLSR" /> and <see cref="PCR" /> to determine the 
	/// cross validation subsets.
	/// </summary>
	public interface ICrossValidationSubsets : ICloneable {
		#region Methods
		/// <summary>
		/// Get the testing subsets associated with the given predictors and 
		/// responses.
		/// </summary>
		/// <param name="independentData">predictor matrix</param>
		/// <param name="dependentData">response matrix</param>
		Subset[] GetTestingSubsets(DoubleMatrix independentData, DoubleMatrix dependentData);

		/// <summary>
		/// Get the test subsets associated with the given predictors and
		/// responses in the DataFrames.
		/// </summary>
		/// <param name="independentData">Data frame containing the model's predictors</param>
		/// <param name="dependentData">Data frame containing the model's responses</param>
		/// <returns>Subsets to use in cross validation.</returns>
		Subset[] GetTestingSubsets(DataFrame independentData, DataFrame dependentData);
		#endregion Methods
	}
}
