/*
 * Index-sort routines: each reorders an array of positions (idx or perm) so that the values those
 * positions point at come out ascending, and the value arrays themselves are left as they are. The
 * Argsort overloads without a check flag pass false, so they always go to Tools.Argsort. With
 * check set and at least 16 entries, Issorted first skips a range that is already ordered.
 * Getminmax then measures the key spread, sending a dense range to the bucket sort and a wide one
 * to Tools.Argsort. ArgTransposeSort is a separate counting sort on a key derived from each value.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion {
  /// <summary>
  /// Various sorting routings, mostly copied from SPAR
  /// </summary>
  public class Sort {

    /// <summary>
    /// Treats each value as a flat index i*(n*p)+j*p+k over an m by n by p grid and sorts perm by
    /// the key i*p+k, dropping j. For example, with n=3 and p=2 the value 7 gives 7/6*2 + 7%2 = 3.
    /// ptrb needs at least m*p+1 slots, and on return ptrb[key] holds the end of that key's bucket.
    /// Only the first val.Length entries of perm are read.
    /// </summary>
    public static void ArgTransposeSort(long[] perm, long[] ptrb, int m, int n, int p, long[] val) {
      for (int i = 0; i <= m * p; i++) ptrb[i] = 0;
      // Counts go to slot key+1, so after the prefix sum ptrb[key] is the first output position of
      // that key.
      for (int i = 0; i < val.Length; i++) ptrb[(int)((val[(int)perm[i]]) / (n * p) * p + (val[(int)perm[i]]) % p + 1)]++;
      for (int i = 0; i < m * p; ++i) ptrb[i + 1] += ptrb[i];
  
      // perm is copied because it is both the source order and the output; entries are placed in
      // their current order, so equal keys keep their relative order.
      long[] idx = new long[perm.Length];
      for (int x = 0; x < perm.Length; ++x) idx[x] = perm[x];
      for (long j = 0; j < val.Length; j++) {
        long ii = (val[(int)idx[j]]) / (n * p) * p + (val[(int)idx[j]]) % p;
        perm[(int)ptrb[(int)ii]] = idx[j];
        // Advancing the bucket start makes the next entry with the same key land right after this
        // one.
        ptrb[(int)ii]++;
      }
    }

    /// <summary>
    /// These overloads pass false for the check flag, which always takes the Tools.Argsort path
    /// over the whole array or the given [first,last) range.
    /// </summary>
    public static void Argsort(long[] idx,long[] vals1) {
      Argsort(idx,vals1,0,idx.Length,false);
    }

    public static void Argsort(long[] idx,int[] vals1) {
      Argsort(idx,vals1,0,idx.Length,false);
    }

    public static void Argsort(long[] idx,long[] vals1,long[] vals2) {
      Argsort(idx,vals1,vals2,0,idx.Length,false);
    }

    public static void Argsort(long[] idx,int[] vals1,int[] vals2) {
      Argsort(idx,vals1,vals2,0,idx.Length,false);
    }

    public static void Argsort(long[] idx,long[] vals1, long first, long last) {
      Argsort(idx,vals1,first,last,false);
    }

    public static void Argsort(long[] idx,int[] vals1, long first, long last) {
      Argsort(idx,vals1,first,last,false);
    }

    public static void Argsort(long[] idx,long[] vals1,long[] vals2, long first, long last) {
      Argsort(idx,vals1,vals2,first,last,false);
    }

    public static void Argsort(long[] idx,int[] vals1,int[] vals2, long first, long last) {
      Argsort(idx,vals1,vals2,first,last,false);
    }

    /// <summary>
    /// With check true, a range that is already sorted is left as it is. Otherwise a bucket sort is
    /// used when the key spread is under twice the range length: 20 entries with keys 5..30 give 25
    /// &lt; 40, while keys 0..100 would go to Tools.Argsort.
    /// </summary>
    public static void Argsort(long[] idx,long[] vals1,long first,long last,bool check) {
      // Ranges of fewer than 16 entries skip the sortedness and spread checks, as does check
      // false.
      if (check == false || (last - first) < 16) {
        Tools.Argsort(idx,vals1,first,last);
        return;
      }

      if (!Issorted(idx,vals1,first,last,check)) {
        // Only slots 0 and 1 are filled, since vals2 is passed as null.
        long[] minmax = new long[4];
        const long c = 2;

        Getminmax(idx,vals1,null,first,last,minmax);
        if ((minmax[1] - minmax[0] < c * (last - first))) {
          Argbucketsort(idx,vals1,first,last,minmax[0],minmax[1]);
        }
        else {
          Tools.Argsort(idx,vals1,first,last);
        }
      }

    }

    public static void Argsort(long[] idx,int[] vals1,long first,long last,bool check) {
      if (check == false || (last - first) < 16) {
        Tools.Argsort(idx,vals1,first,last);
        return;
      }

      if (!Issorted(idx,vals1,first,last,check)) {
        int[] minmax = new int[4];
        const long c = 2;

        Getminmax(idx,vals1,null,first,last,minmax);
        if ((minmax[1] - minmax[0] < c * (last - first))) {
          Argbucketsort(idx,vals1,first,last,minmax[0],minmax[1]);
        }
        else {
          Tools.Argsort(idx,vals1,first,last);
        }
      }

    }

    public static void Argsort(long[] idx,long[] vals1,long[] vals2,long first,long last,bool check) {
      if (check == false || (last - first) < 16) {
        Tools.Argsort(idx,vals1,vals2,first,last);
        return;
      }

      if (!Issorted(idx,vals1,vals2,first,last,check)) {
        long[] minmax = new long[4];
        const long c = 2;

        Getminmax(idx,vals1,vals2,first,last,minmax);
        // Both key spreads must be small. The vals2 pass runs first and the vals1 pass last, so
        // vals1 sets the final order; vals2 orders entries with equal vals1 only if the bucket
        // sort keeps the order of ties.
        if ((minmax[1] - minmax[0] < c * (last - first)) && (minmax[3] - minmax[2] < c * (last - first))) {
          Argbucketsort(idx,vals2,first,last,minmax[2],minmax[3]);
          Argbucketsort(idx,vals1,first,last,minmax[0],minmax[1]);
        }
        else {
          Tools.Argsort(idx,vals1,vals2,first,last);
        }
      }

    }


    public static void Argsort(long[] idx,int[] vals1,int[] vals2,long first,long last,bool check) {
      if (!check || (last - first) < 16) {
        Tools.Argsort(idx,vals1,vals2,first,last);
        return;
      }

      if (!Issorted(idx,vals1,vals2,first,last,check)) {
        int[] minmax = new int[4];
        const long c = 2;

        Getminmax(idx,vals1,vals2,first,last,minmax);
        if ((minmax[1] - minmax[0] < c * (last - first)) && (minmax[3] - minmax[2] < c * (last - first))) {
          Argbucketsort(idx,vals2,first,last,minmax[2],minmax[3]);
          Argbucketsort(idx,vals1,first,last,minmax[0],minmax[1]);
        }
        else {
          Tools.Argsort(idx,vals1,vals2,first,last);
        }
      }
    }


    /// <summary>
    /// Forwards to Tools.Bucketsort with the value range [minv,maxv] found by Getminmax; that call
    /// takes first and last before vals.
    /// </summary>
    public static void Argbucketsort(long[] idx,long[] vals,long first,long last,long minv,long maxv) {
      Tools.Bucketsort(idx,first,last,vals,minv,maxv);
    }

    public static void Argbucketsort(long[] idx,int[] vals,long first,long last,int minv,int maxv) {
      Tools.Bucketsort(idx,first,last,vals,minv,maxv);
    }

    /// <summary>
    /// Fills res[0] and res[1] with the minimum and maximum of vals1 over idx[first..last), and
    /// res[2] and res[3] likewise for vals2 when it is given. The range must be non-empty, because
    /// idx[first] seeds the result.
    /// </summary>
    public static void Getminmax(long[] idx,long[] vals1,long[] vals2,long first,long last,long[] res) {
      res[0] = vals1[(int)idx[(int)first]];
      // Min bar
      res[1] = vals1[(int)idx[(int)first]]; // Max bar
      for (long i = first + 1, end = last; i < end; ++i) {
        if (res[0] > vals1[(int)idx[(int)i]]) res[0] = vals1[(int)idx[(int)i]];
        if (res[1] < vals1[(int)idx[(int)i]]) res[1] = vals1[(int)idx[(int)i]];
      }

      if (vals2 != null) {
        res[2] = vals2[(int)idx[(int)first]];
        // Min bar
        res[3] = vals2[(int)idx[(int)first]]; // Max bar
        for (long i = first + 1, end = last; i < end; ++i) {
          if (res[2] > vals2[(int)idx[(int)i]]) res[2] = vals2[(int)idx[(int)i]];
          if (res[3] < vals2[(int)idx[(int)i]]) res[3] = vals2[(int)idx[(int)i]];
        }
      }
    }



    public static void Getminmax(long[] idx,int[] vals1,int[] vals2,long first,long last,int[] res) {
      res[0] = vals1[(int)idx[(int)first]];
      // Min bar
      res[1] = vals1[(int)idx[(int)first]]; // Max bar
      for (long i = first + 1, end = last; i < end; ++i) {
        if (res[0] > vals1[(int)idx[(int)i]]) res[0] = vals1[(int)idx[(int)i]];
        if (res[1] < vals1[(int)idx[(int)i]]) res[1] = vals1[(int)idx[(int)i]];
      }

      if (vals2 != null) {
        res[2] = vals2[(int)idx[(int)first]];
        // Min bar
        res[3] = vals2[(int)idx[(int)first]]; // Max bar
        for (long i = first + 1, end = last; i < end; ++i) {
          if (res[2] > vals2[(int)idx[(int)i]]) res[2] = vals2[(int)idx[(int)i]];
          if (res[3] < vals2[(int)idx[(int)i]]) res[3] = vals2[(int)idx[(int)i]];
        }
      }
    }

    /// <summary>
    /// Returns false at the first adjacent pair that goes down; a range of zero or one entry
    /// returns true.
    /// </summary>
    public static bool Issorted(long[] idx,long[] vals1,long first,long last,bool check) {
      for (long i = first, end = last - 1; i < end; ++i) {
        if (vals1[(int)idx[(int)i]] > vals1[(int)idx[(int)(i + 1)]]) return false;
      }

      return true;
    }

    public static bool Issorted(long[] idx,int[] vals1,long first,long last,bool check) {
      for (long i = first, end = last - 1; i < end; ++i) {
        if (vals1[(int)idx[(int)i]] > vals1[(int)idx[(int)(i + 1)]]) return false;
      }

      return true;
    }

    /// <summary>
    /// Pairs compare lexicographically: a pair fails if vals1 drops, or if vals1 ties and vals2
    /// drops.
    /// </summary>
    public static bool Issorted(long[] idx,long[] vals1,long[] vals2,long first,long last,bool check) {
      for (long i = first, end = last - 1; i < end; ++i) {
        if (vals1[(int)idx[(int)i]] > vals1[(int)idx[(int)(i + 1)]] ||
            (vals1[(int)idx[(int)(i + 1)]] == vals1[(int)idx[(int)i]] && vals2[(int)idx[(int)i]] > vals2[(int)idx[(int)(i + 1)]])) return false;
      }

      return true;
    }

    public static bool Issorted(long[] idx,int[] vals1,int[] vals2,long first,long last,bool check) {
      for (long i = first, end = last - 1; i < end; ++i) {
        if (vals1[(int)idx[(int)i]] > vals1[(int)idx[(int)(i + 1)]] ||
            (vals1[(int)idx[(int)i]] == vals1[(int)idx[(int)(i + 1)]] && vals2[(int)idx[(int)i]] > vals2[(int)idx[(int)(i + 1)]])) return false;
      }

      return true;
    } //Issorted

  } //class Sort
}
