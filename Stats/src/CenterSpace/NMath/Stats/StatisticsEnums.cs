using System;

namespace CenterSpace.NMath.Stats {

	/// <summary>
	/// Specifies whether biased or unbiased variances are used in computations.
	/// </summary>
	public enum BiasType {
		/// <summary>
		/// Denote internally that biased variances are used in computations.
		/// </summary>
		Biased = 0,

		/// <summary>
		/// Denote internally that unbiased variances are used in computations.
		/// </summary>
		Unbiased
	}

	/// <summary>
	/// Defines whether the method will test to see whether the data is at the upper or lower end of the control limit.
	/// </summary>
	public enum ControlLimits : byte {
		/// <summary>
		/// Denote two sided control limit.
		/// </summary>
		DoubledEnded = 0,

		/// <summary>
		/// Denote that the hypothesis is the data is at the lower end of the control limit.
		/// </summary>
		LowerOnly,

		/// <summary>
		/// Denote that the hypothesis is the data is at the upper end of the control limit.
		/// </summary>
		UpperOnly
	}


	/// <summary>
	/// Denote the Type of the intended Hypothesis test.
	/// </summary>
	public enum HypothesisType {
		/// <summary>
		/// A Right Tailed hypothesis test
		/// </summary>
		Right = 0,

		/// <summary>
		/// A Left Tailed hypothesis test
		/// </summary>
		Left,

		/// <summary>
		/// A Two Tailed hypothesis test
		/// </summary>
		TwoSided
	}

	/// <summary>
	/// Defines the mode of computation
	/// </summary>
	public enum SparsePLSMode {
		/// <summary>
		/// Denotes that the SparsePLS computation will assume that the 
		/// response matrix holds the response to a series of regression problems and
		/// provides a sparse matrix of parameter acting upon the predictors of the regression.
		/// </summary>
		Regression = 0,

		/// <summary>
		/// Denotes that the SparsePLS computation will assume that the response matrix
		/// is similar to a predictor matrix and provides a sparse matrix of parameters
		/// acting upon both the predictors and responses.
		/// </summary>
		Canonical
	}

	/// <summary>
	/// Defines the way the data will be sorted in.
	/// </summary>
	public enum SortingType {
		/// <summary>
		/// The data will be sorted in Ascending order.
		/// </summary>
		Ascending = 0,

		/// <summary>
		///  The data will be sorted in Descending order.
		/// </summary>
		Descending
	}
}
