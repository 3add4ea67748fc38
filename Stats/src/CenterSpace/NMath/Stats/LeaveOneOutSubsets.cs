using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
	#region LeaveOneOutSubsets
	
	/// <summary>
	/// A LeaveOneOutSubset encapsulates a cross-validation rule that omits
	/// one data x-row from computing the calibration model at a time.
	/// </summary>
	/// <seealso cref="RandomSubsets"/>
	/// <seealso cref="RowRepetitiveSubsets"/>
	/// <seealso cref="ICrossValidationSubsets"/>
	/// <seealso cref="CrossValidatedPLSResult"/>
  [Serializable]
  public class LeaveOneOutSubsets : ICrossValidationSubsets, ICloneable
  {
		/// <summary>
		/// Constructs a LeaveOneOutSubsets object.
		/// </summary>
		public LeaveOneOutSubsets()
		{}		
		#region ICloneable members

		/// <summary>
		/// Returns a copy of the <see cref="LeaveOneOutSubsets"/> object.
		/// </summary>
		public object Clone()
		{
			// The class holds no state, so a new instance is a full copy.
			return new LeaveOneOutSubsets();
		}
		
		#endregion
		
		#region ICrossValidationSubsets members

		///<summary>
		/// Returns all testing subsets for the corss-validation rule
		/// given the predictor and response matrices of the row
		/// accounted for.
		/// </summary>
		///
		/// <param name="predictorData">
		/// The data matrix describing the predictor x-variables.
		/// </param>
		///
		/// <param name="responseData">
		/// The data matrix describing the response y-variables.
		/// </param>
		///
		/// <returns>
		/// A collection of subsets.
		/// </returns>
		///
		/// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
		/// Thrown if the two matrices do not have the same number of rows.
		/// </exception>
		public Subset[] GetTestingSubsets(DoubleMatrix predictorData,
		                                  DoubleMatrix responseData)
		{
			if(predictorData.Rows != responseData.Rows)
			{
				throw new InvalidArgumentException("Independent data and " +
				                                   "matrix and dependent data " +
				                                   "matrix must have the same " +
				                                   "number of rows"
				                                  );
			}
			return MakeLeaveOneOutSubsets(predictorData.Rows);
		}
		
		///<summary>
		/// Returns all training subsets for the corss-validation rule
		/// given the predictor and response matrices of the row
		/// accounted for.
		/// </summary>
		///
		/// <param name="predictorData">
		/// The data matrix describing the training x-variables.
		/// </param>
		///
		/// <param name="responseData">
		/// The data matrix describing the testing x-variables.
		/// </param>
		///
		/// <returns>
		/// A collection of subsets.
		/// </returns>
		///
		/// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
		/// Thrown if the two matrices do not have the same number of rows.
		/// </exception>
		public Subset[] GetTestingSubsets(DataFrame responseData,
		                                  DataFrame predictorData)
		{
			// In this overload the response frame is the first argument and the predictor frame
			// the second.
			if(predictorData.Rows != responseData.Rows)
			{
				throw new InvalidArgumentException("Training data and " +
				                                   "matrix and testing data " +
				                                   "matrix must have the same " +
				                                   "number of rows"
				                                  );
			}
			return MakeLeaveOneOutSubsets(predictorData.Rows);
		}
		
		/// <summary>
		/// One subset per row, n rows giving n subsets. Zero rows give an empty array.
		/// </summary>
		private Subset[] MakeLeaveOneOutSubsets(int numRows)
		{
			Subset[] retSubsets = new Subset[numRows];
			for(int i = 0; i < numRows; i++)
			{
				// Each testing subset holds exactly one row index, the row left out of that
				// calibration.
				retSubsets[i] = new Subset(1);
				retSubsets[i][0] = i;
			}
			return retSubsets;
		}
		
		#endregion
	}
	
	#endregion LeaveOneOutSubsets
}
