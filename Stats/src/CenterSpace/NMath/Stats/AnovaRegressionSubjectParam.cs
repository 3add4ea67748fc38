using System;

namespace CenterSpace.NMath.Stats {
	/// <summary>
	/// AnovaRegressionSubjectParam is a sub-class of AnovaRegressionFactorParam used
	/// with the AnovaRM (Anova with repeated measures) class to store subject parameters.
	/// </summary>
	[Serializable]
	public class AnovaRegressionSubjectParam : AnovaRegressionFactorParam	{
		private int subjectNumber_;

		#region Constructors

		// Private constructor used for cloning.
		private AnovaRegressionSubjectParam(){}

		/// <summary>
		/// The last argument is the encoding of the factor level, handed to the base constructor.
		/// </summary>
		internal AnovaRegressionSubjectParam(LinearRegression regression, 
			int paramIndex,
			double parameterValue, 
			int subjectNumber,
			string factorName,
			object factorLevel,
			double degreesOfFreedom) :
						base(regression, paramIndex, parameterValue, factorName, 
								factorLevel, (double)degreesOfFreedom) {
			subjectNumber_ = subjectNumber;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the subject number.
		/// </summary>
		/// <value>The subject number.</value>
		public int SubjectNumber {
			get {
				return subjectNumber_;
			}
		}
		#endregion

		#region IEquatable interface

		/// <summary>
		/// Indicates whether this instance and an object are equal. 
		/// </summary>
		/// <param name="other">The object to compare with this instance.</param>
		/// <returns><c>true</c> if <paramref name="other" /> and this instance
		///  are the same;<c>false</c> otherwise.</returns>
		/// <remarks>
		/// Two subject parameters are considered equal if their subject numbers,
		/// factor names and factor levels are equal.
		/// </remarks>
		public override bool Equals(Object other) {
			var parameter = other as AnovaRegressionSubjectParam;
			if (parameter == null) return false;

			// Equality looks only at subject number, factor name and factor level; parameter
			// value, variance and index play no part.
			if (subjectNumber_ != parameter.SubjectNumber) return false;
			if (factorName_ != parameter.factorName_) return false;
			// Factor level is an object, so == compares references; boxed values that are equal
			// but separately boxed compare unequal.
			return ( factorLevel_ == parameter.factorLevel_);
		}

		/// <summary> 
		/// Returns a hash code for this <c>AnovaRegressionSubjectParam</c>. 
		/// </summary>
		/// <remarks>
		/// <para> 
		/// For a description of the properties of hash codes, see 
		/// <a href="ms-help://MS.NETFrameworkSDK/cpref/html/frlrfSystemDoubleClassGetHashCodeTopic.htm">Object.GetHashCode</a> 
		/// </para>
		/// </remarks>
		public override int GetHashCode() { 
			// The hash adds the subject number to the base hash, so two parameters that differ
			// only in subject number hash differently.
			return base.GetHashCode() + subjectNumber_;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a new object that is a copy of the current instance
		/// </summary>
		/// <returns>object</returns>
		public new object Clone() {
			// The factor level is copied by reference, so the copy is Equals to this instance.
			var ret = new AnovaRegressionSubjectParam() {
				paramIndex_ = paramIndex_,
				parameterValue_ = parameterValue_,
				degreesOfFreedom_ = degreesOfFreedom_,
				modelVariance_ = modelVariance_,
				parameterVariance_ = parameterVariance_,
				beta_ = beta_,
				sumOfSquares_ = sumOfSquares_,
				factorName_ = factorName_,
				factorLevel_ = factorLevel_,
				encoding_ = encoding_,
				subjectNumber_ = subjectNumber_
			};

			return ret;
		}
		#endregion

		#region Protected Methods
		/// <summary> 
		/// Returns a <see cref="System.String">string</see>
		/// that represents the current AnovaRegressionSubjectParam.
		/// </summary>
		/// <returns><see cref="System.String">string</see> that 
		/// represents the current AnovaRegressionSubjectParam.</returns>
		public override string ToString() {
			string p = Environment.NewLine;
			// The subject line is printed ahead of the base description, separated by the platform
			// newline.
			string info = "Subject Number: " + subjectNumber_ + p + base.ToString();
			return info;
		}
		#endregion
	}
}
