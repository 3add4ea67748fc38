/*
 * Declares eight internal direction values, numbered zero to seven by declaration order.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CenterSpace.NMath.Stats {
  internal enum DirectionType {
    Top, Bottom, Left, Right, MiddleRow, MiddleColumn, Front, Back
  }

}
