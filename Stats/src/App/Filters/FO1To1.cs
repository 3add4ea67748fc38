using System;

namespace App.Filters
{
    /// <summary>
    /// A function of one double that gives a double, with the equation it applies.
    /// </summary>
    [Serializable]
    internal abstract class FO1To1
    {
        internal abstract double Transform( double d );

        /// <summary>
        /// The equation of the function applied to the variable named <paramref name="var"/>.
        /// </summary>
        internal abstract string GetEquation( string var );
    }
}
