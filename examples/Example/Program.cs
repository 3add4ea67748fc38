using System;
using CenterSpace.NMath.Stats;

class Program
{
  static void Main()
  {
    // Indices 0, 2, 4, 6, 8 and 0 to 4; their intersection is 0, 2, 4.
    Subset evens = new Subset( 0, 5, 2 );
    Subset low = new Subset( 0, 5 );
    Console.WriteLine( "evens & low = " + ( evens & low ) );
  }
}
