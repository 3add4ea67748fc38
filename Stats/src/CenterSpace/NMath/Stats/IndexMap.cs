using System;
using System.Collections.Generic;
using System.Text;

namespace CenterSpace.NMath.Stats {

  // An IndexMap is an indirect indexer. Given an index into
  // a permuted object, it maps into an index of the object before 
  // the permutation.

  internal class IndexMap {
    
    private IndexMap indexMap_;
    private Int32[] map_;

    internal IndexMap(int length) {
      map_ = new Int32[length];
      for (int i = 0; i < length; i++) map_[i] = i;
    }

    public IndexMap(IndexMap map, Int32[] order) {
      indexMap_ = map;
      map_ = order;
    }

    public int this[int i] {
      get {
        // A map without a parent translates through its own order; chained maps translate
        // through order and then the parent.
        if (indexMap_ == null) return map_[i];
        // With order {2,0,1} over a root of length 3, index 0 maps to 2.
        return indexMap_[map_[i]];
      }
    }
    
    // Dumps a string for the map interaction.

    public string Debug() {
      StringBuilder buf = new StringBuilder();

      for (int i = 0; i < map_.Length; i++) {
        buf.Append(map_[i]);
        buf.Append(",");
      }

      // This drops the trailing comma; an empty map leaves an empty string.
      if (buf.Length > 0) buf.Remove(buf.Length - 1, 1);

      if (indexMap_ != null) {
        buf.Append(" ==> ");
        buf.Append(indexMap_.Debug());
      }

      return buf.ToString();
    }
  }
}
