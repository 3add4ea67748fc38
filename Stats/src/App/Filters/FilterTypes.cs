/*
 * Declares three internal enums with explicit integer values, and a non-generic enumerator
 * interface that also reports its position and the kind of its current item.
 */
using System.Collections;

namespace App.Filters {

  internal enum StepKind {
    Level0 = 0,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5,
    Level6 = 6,
    Level7 = 7
  }

  internal interface IStatefulEnumerator : IEnumerator {
    int Position { get; }

    ItemKind CurrentKind { get; }
  }

  internal enum ChoiceKind {
    Option0 = 0,
    Option1 = 1,
    Option2 = 2
  }

  internal enum Quadrant {
    Slot0 = 0,
    Slot1 = 1,
    Slot2 = 2,
    Slot3 = 3
  }
}
