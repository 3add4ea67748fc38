using System;

namespace App.Filters
{
    /// <summary>
    /// A function of two doubles that gives a double.
    /// </summary>
    [Serializable]
    internal abstract class FO2To1
    {
        internal abstract double Transform( double x, double y );
    }
}
