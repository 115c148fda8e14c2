/*
 * Groups index chains from one LinkedInts pool into numbered blocks. A second LinkedInts hands out
 * block keys, and the parallel arrays Bfirst and Bsize record each block's first index and length.
 * Alloc takes a chain from Ints and a key from Blocks; Free hands both back.
 */
using evnerel.fusion.Utils;

namespace evnerel {
 namespace fusion {
  public class LinkedBlocks {
    /// <summary>
    /// Bfirst[k] is the first index of block k's chain in Ints, or -1 for an empty or freed block;
    /// Bsize[k] is the chain length, set to -1 by Free.
    /// </summary>
    int[]   Bfirst;
    int[]   Bsize;
    LinkedInts Blocks;
    LinkedInts Ints;

    public LinkedBlocks() : this(0) { }
    public LinkedBlocks(int n) {
      // LinkedInts turns a non-positive n into 128, so the default constructor still gets a
      // 128-slot pool.
      Ints   = new LinkedInts(n);
      // The key pool and the two per-block arrays all start at 128; Alloc keeps the array lengths
      // at least Blocks.Capacity().
      Blocks = new LinkedInts(128);
      Bsize  = new int[128];
      Bfirst = new int[128];
    }

    public LinkedBlocks(LinkedBlocks other) {
      Ints   = new LinkedInts(other.Ints);
      Blocks = new LinkedInts(other.Blocks);
      Bsize  = Tools.Arraycopy(other.Bsize);
      Bfirst = Tools.Arraycopy(other.Bfirst);
    }

    public virtual void Free(int bkey) {
      int first = Bfirst[bkey];

      // Zero-size blocks own no ints (first is -1), so only a positive size has a chain to return
      // to Ints.
      if (Bsize[bkey] > 0) Ints.Free(first, Bsize[bkey]);
      Bsize[bkey] = -1;
      Bfirst[bkey] = -1;
      Blocks.Free(bkey, 1);
    }

    public virtual int Alloc(int size) {
      // A non-positive size takes nothing from Ints and records -1 as the first index.
      int first = (size > 0) ? Ints.Alloc(size) : -1;
      int block = Blocks.Alloc();

      // Check if size should be increased
      if (Blocks.Capacity() > Bsize.Length) {
        int[] bsize  = new int[Blocks.Capacity()],
           bfirst = new int[Blocks.Capacity()];
        // Copy data
        Tools.Arraycopy(Bsize  , 0, bsize , 0, Bsize.Length);
        Tools.Arraycopy(Bfirst , 0, bfirst, 0, Bfirst.Length);
        // Reassign
        Bsize  = bsize;
        Bfirst = bfirst;
      } else {
      }
      Bfirst[block] = first;
      Bsize[block]  = size;
      return block;
    }

    public virtual int Maxidx(int bkey) { return Ints.Maxidx(Bfirst[bkey], Bsize[bkey]); }

    public virtual int Numallocated()   { return Ints.Numallocated(); }

    public virtual void Get(int bkey, int[] target, int offset) {
      Ints.Get(Bfirst[bkey], Bsize[bkey], target, offset);
    }
    /// <summary>
    /// Length of the per-block arrays, not the number of live blocks.
    /// </summary>
    public virtual int Numblocks()       { return Bsize.Length; }

    public virtual int Blocksize(int bkey) { return Bsize[bkey]; }

    public virtual int Block_capacity() { return Blocks.Capacity(); }

    public virtual int Capacity()   { return Ints.Capacity(); }

    public virtual bool Validate() {
      return
        Ints.Validate() &&
        Blocks.Validate();

    }
  } // class LinkedBlocks
 } // namespace fusion
} // namespace evnerel
