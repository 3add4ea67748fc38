/*
 * Declares an empty internal class, with no members, in the resources namespace.
 */
using System;

namespace CenterSpace.NMath.Stats.Resources
{
  class Resources
  {
  }
}
