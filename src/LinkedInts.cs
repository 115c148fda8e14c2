using evnerel.fusion.Utils;
using System;

namespace evnerel {
namespace fusion {
/// <summary>
/// Class LinkedInts provides a GC-less memory management method.
/// The class allocates and maintains a block of int's representing
/// indices, kept in a linked list of used indices and a linked list of
/// free indices. Indices can be allocated one at a time by calls to
/// Alloc() or as a block by Alloc(int n), and released using
/// Free(int index, int num).
/// </summary>
public class LinkedInts {
  /// <summary>
  /// Every index is on exactly one of two doubly linked lists, used or free. Next and Prev hold the
  /// links, with -1 as the end marker. An allocated block is a chain of num nodes linked by Next,
  /// and it need not be contiguous.
  /// </summary>
  int Nfree;
  int Last_free;
  int First_free;
  int First_used;

  int[] Prev;
  int[] Next;

  // - Init
  public LinkedInts(int cap_) {
    // A non-positive capacity falls back to 128, so the arrays are never empty.
    int cap = (cap_ > 0) ? cap_ : 128;
    Next = new int[cap];
    Prev = new int[cap];

    First_used = -1;
    First_free = 0;
    Last_free = cap - 1;
    for (int j = 1, n = cap; j < n; ++j) {
      Prev[j] = j - 1;
      Next[j - 1] = j;
    }
    Prev[0] = -1;
    Next[cap - 1] = -1;
    Nfree = cap;
  }

  public LinkedInts() : this(128) { }

  public LinkedInts(LinkedInts other) {
    Next = Tools.Arraycopy(other.Next);
    Prev = Tools.Arraycopy(other.Prev);
    First_used = other.First_used;
    First_free = other.First_free;
    Last_free = other.Last_free;
    Nfree = other.Nfree;
  }

  /// <summary>
  /// The num-node chain starting at i is unlinked from the used list and pushed onto the front of
  /// the free list. Its end is located by following Next. When the free list was empty, the end
  /// of the chain becomes Last_free.
  /// </summary>
  public virtual void Free(int i, int num) {
    int start = i,
       end = i;
    for (int j = 0, n = num - 1; j < n; ++j)
      end = Next[end];
    int before = Prev[start],
       after = Next[end];

    // Non-corner stripe
    if (before >= 0)
      Next[before] = after;
    else
      First_used = after;// if free'ing first used idx.

    if (after >= 0)
      Prev[after] = before; // Not last used idx
    else {
    }
    Prev[start] = -1;
    Next[end] = First_free;
    if (First_free >= 0)
      Prev[First_free] = end;
    else
      Last_free = end;
    First_free = start;
    Nfree += num;
  }

  public virtual int Alloc() { return Allocblock(1); }

  public virtual int Alloc(int n) { return Allocblock(n); }

  public virtual void Alloc(int num, int[] target, int offset) {

    int idx = Allocblock(num);
    for (int i = 0, n = num; i < n; ++i) {
      target[i + offset] = idx;
      idx = Next[idx];
    }
  }

  public virtual void Get(int i, int num, int[] target, int offset) {
    int idx = i;
    for (int j = 0, n = num; j < n; ++j) {
      target[j + offset] = idx;
      idx = Next[idx];
    }
  }

  public virtual int Numallocated() { return Next.Length - Nfree; }

  /// <summary>
  /// Walks the whole chain, because indices in a block are not guaranteed to be increasing.
  /// </summary>
  public virtual int Maxidx(int i, int num) {
    int m = i;
    int next = i;
    for (int j = 1, n = num; j < n; ++j) {
      next = Next[next];
      if (m < next)
        m = next;
    }
    return m;
  }

  /// <summary>
  /// Takes the first num nodes from the free list and pushes them, as one chain, onto the front of
  /// the used list. Growth at least doubles the capacity: with capacity 128, 10 free and num 20,
  /// the capacity becomes 256.
  /// </summary>
  private int Allocblock(int num) {
    int cap = Next.Length;
    // free nodes.
    // enlargen if necessary
    if (Nfree < num) {
      int cap_add = num - Nfree;
      if (cap_add < cap) cap_add = cap;
      Recap(cap_add + cap);
    }
    int b = First_free,
       e = b;
    for (int i = 0, n = num - 1; i < n; ++i)
      e = Next[e];
    First_free = Next[e];
    if (First_free < 0)
      Last_free = -1;
    else
      Prev[First_free] = -1;
    Next[e] = First_used;
    if (First_used >= 0)
      Prev[First_used] = e;
    First_used = b;
    Nfree -= num;
    return b;
  }

  /// <summary>
  /// New indices are appended after Last_free, so existing links and previously handed-out indices
  /// stay valid.
  /// </summary>
  private void Recap(int ncap) {
    int cap = Next.Length;
    if (ncap > cap) {
      Next = CommonTools.Resize(Next, ncap);
      Prev = CommonTools.Resize(Prev, ncap);
      for (int i = cap, n = ncap - 1; i < n; ++i) {
        Next[i] = i + 1;
        Prev[i + 1] = i;
      }
      Next[ncap - 1] = -1;
      Prev[cap] = Last_free;
      if (Last_free < 0) // No free nodes
        First_free = cap;
      else
        Next[Last_free] = cap;
      Last_free = ncap - 1;
      Nfree += ncap - cap;
    }
  }

  public virtual int Capacity() { return Next.Length; }

  /// <summary>
  /// Checks that the used and free lists are acyclic and together cover every index, and that both
  /// the forward and backward walks of the free list count Nfree nodes. It throws instead of
  /// returning false.
  /// </summary>
  public virtual bool Validate() {

    bool[] seen = new bool[Next.Length];

    // from used to free
    int uidx = First_used;
    while (uidx >= 0) {
      seen[uidx] = true;
      uidx = Next[uidx];
      if (uidx >= 0 && seen[uidx])
        throw new UnexpectedError(
          "used list/next is inconsistent");

    }
    //from free to used
    int numsofarf = 0;
    int fidx = First_free;
    while (fidx >= 0) {
      ++numsofarf;
      seen[fidx] = true;
      fidx = Next[fidx];
      if (fidx >= 0 && seen[fidx])
        throw new UnexpectedError("free list/next is inconsistent");
    }
    if (numsofarf != Nfree)
      throw new UnexpectedError("free next list did not contain nfree elements");

    for (int i = 0, n = seen.Length; i < n; ++i)
      if (!seen[i])
        throw new UnexpectedError("elements missing from used+free list");

    for (int i = 0, n = seen.Length;
      i < n; ++i)
      seen[i] = false;

    fidx = Last_free;
    int numsofarg = 0;
    while (fidx >= 0) {
      ++numsofarg;
      seen[fidx] = true;
      fidx = Prev[fidx];
      if (fidx >= 0 && seen[fidx])
        throw new UnexpectedError("prev list is inconsistent");
    }
    if (numsofarg != Nfree)
      throw new UnexpectedError("free prev list did not contain nfree elements");
    return true;
  }
} // class LinkedInts
 } // namespace fusion
} // namespace evnerel
