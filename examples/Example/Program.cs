/*
 * Prints the mean, median and biased variance of an eight-value sample and the intersection of two
 * index subsets. It also prints the standard normal CDF at 1.96, which NormalDistribution.CDF
 * computes as 0.5 erfc(-1.96/sqrt 2), about 0.975.
 */
using System;
using CenterSpace.NMath.Stats;

class Program
{
  static void Main()
  {
    double[] data = { 2, 4, 4, 4, 5, 5, 7, 9 };
    Console.WriteLine( "mean     = " + StatsFunctions.Mean( data ) );
    Console.WriteLine( "median   = " + StatsFunctions.Median( data ) );
    Console.WriteLine( "variance = " + StatsFunctions.Variance( data, BiasType.Biased ) );

    // Indices 0, 2, 4, 6, 8 and 0 to 4; their intersection is 0, 2, 4.
    Subset evens = new Subset( 0, 5, 2 );
    Subset low = new Subset( 0, 5 );
    Console.WriteLine( "evens & low = " + ( evens & low ) );

    NormalDistribution normal = new NormalDistribution();
    Console.WriteLine( "P(Z <= 1.96) = " + normal.CDF( 1.96 ) );
  }
}
