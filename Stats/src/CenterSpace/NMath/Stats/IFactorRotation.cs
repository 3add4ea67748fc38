using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {

	/// <summary>
	/// Specifies the interface for factor rotation methods used in factor analysis.
	/// </summary>
	public interface IFactorRotation : ICloneable {
		#region Methods
		/// <summary>
		/// Factor Rotation Method
		/// </summary>
		/// <param name="factors">Unrotated factor matrix (dims m by f).</param>
		/// <returns>Rotated factor matrix (dims m by f)</returns>
		DoubleMatrix Rotate(DoubleMatrix factors);
		#endregion Methods
	}
}
