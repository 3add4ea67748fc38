using System;

namespace App.Filters
{
    /// <summary>
    /// A function of an array of doubles that gives a double, with its name.
    /// </summary>
    [Serializable]
    internal abstract class FOnTo1
    {
        internal abstract double Transform( double[] arr );

        internal abstract string Name { get; }
    }
}
