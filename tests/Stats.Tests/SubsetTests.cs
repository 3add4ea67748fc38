/*
 * Checks how Subset builds index lists, combines them, splits them and draws seeded samples,
 * comparing each Indices array with a hand-built list. Intersection and difference keep the left
 * operand's order and repeats; union and ToUnique sort and drop duplicates.
 */
using System;
using System.Linq;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class SubsetTests
  {
    [Fact]
    public void BuildsFromRangesArraysAndMasks()
    {
      // start 2, length 3, step 2 gives 2, 4, 6
      Assert.Equal( new[] { 2, 4, 6 }, new Subset( 2, 3, 2 ).Indices );
      Assert.Equal( new[] { 0, 1, 2, 3 }, new Subset( 4 ).Indices );
      // the mask keeps the positions of its true elements
      Assert.Equal( new[] { 1, 3 }, new Subset( new[] { false, true, false, true } ).Indices );
      Assert.Equal( new[] { 5, 1, 5 }, new Subset( new[] { 5, 1, 5 } ).Indices );
      // concatenation keeps order and duplicates
      Assert.Equal( new[] { 1, 2, 2 }, new Subset( new[] { new Subset( 1, 2 ), new Subset( 2, 1 ) } ).Indices );
    }

    [Fact]
    public void SetOperationsFollowTheFirstOperandsOrder()
    {
      Subset x = new Subset( new[] { 4, 1, 3, 1 } );
      Subset y = new Subset( new[] { 1, 5, 3 } );
      // Intersection keeps every element of x that is found in y, so both 1s stay.
      Assert.Equal( new[] { 1, 3, 1 }, ( x & y ).Indices );
      Assert.Equal( new[] { 4 }, ( x - y ).Indices );
      // union is the sorted distinct elements of both
      Assert.Equal( new[] { 1, 3, 4, 5 }, ( x | y ).Indices );
      Assert.Equal( new[] { 1, 3, 4 }, x.ToUnique().Indices );
      // Adding 2 shifts every index, duplicates included.
      Assert.Equal( new[] { 6, 3, 5, 3 }, ( x + 2 ).Indices );
    }

    [Fact]
    public void SplitsIntoEqualGroupsOrByBin()
    {
      // The six indices 10..15 split into three equal parts: 10,11 / 12,13 / 14,15.
      Subset[] parts = new Subset( 10, 6 ).Split( 3 );
      Assert.Equal( new[] { 10, 11 }, parts[0].Indices );
      Assert.Equal( new[] { 14, 15 }, parts[2].Indices );

      // The second subset gives a bin for each position: position 1 goes to bin 0, and positions
      // 0, 2 and 3 go to bin 1.
      Subset[] bins = new Subset( 4 ).Split( 2, new Subset( new[] { 1, 0, 1, 1 } ) );
      Assert.Equal( new[] { 1 }, bins[0].Indices );
      Assert.Equal( new[] { 0, 2, 3 }, bins[1].Indices );

      // Five indices do not split into two equal parts, and bin 2 is outside two bins.
      Assert.ThrowsAny<Exception>( () => new Subset( 5 ).Split( 2 ) );
      Assert.ThrowsAny<Exception>( () => new Subset( 2 ).Split( 2, new Subset( new[] { 0, 2 } ) ) );
    }

    [Fact]
    public void SampleWithASeedIsARepeatablePermutation()
    {
      // Seed 7 gives a shuffle of 0..19 that repeats exactly, while seed 8 gives another order.
      Subset a = Subset.Sample( 20, 7 );
      Assert.Equal( Enumerable.Range( 0, 20 ), a.Indices.OrderBy( i => i ) );
      Assert.Equal( a.Indices, Subset.Sample( 20, 7 ).Indices );
      Assert.NotEqual( a.Indices, Subset.Sample( 20, 8 ).Indices );
    }

    [Fact]
    public void IndexOutsideTheSubsetIsRefused()
    {
      Subset s = new Subset( 3 );
      // Both reading and writing outside positions 0..2 throw.
      Assert.Throws<CenterSpace.NMath.Core.IndexOutOfRangeException>( () => s[3] );
      Assert.Throws<CenterSpace.NMath.Core.IndexOutOfRangeException>( () => s[-1] = 0 );
    }
  }
}
