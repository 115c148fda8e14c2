/*
 * Keeps a compact store of parameterized coefficients for rows that LinkedBlocks groups into
 * blocks. Each row owns a run of entries, and each entry pairs a variable index with a small
 * stack-machine program held in the parallel Code and Cconst arrays. Replace_row_code appends new
 * programs at the free end and orphans a row's old ones; Release and Clear_row_code only reset a
 * row's entry range and lower the live counters. Compress repacks storage once appended space
 * exceeds twice the live code. Evaluate runs every live program against parameter values and emits
 * row, variable, value triplets.
 */
namespace evnerel.fusion
{
  using evnerel.fusion.Utils;
  
  public class RowBlockManager
  {
    /// <summary>
    /// Opcodes stored in Code; the operand for param (a parameter index), const (the value) and sum
    /// (the operand count) sits in Cconst at the same position.
    /// </summary>
    private const int Opcode_nop     = 0;
    private const int Opcode_param   = 1;
    private const int Opcode_const   = 2;
    private const int Opcode_add     = 3;
    private const int Opcode_neg     = 4;
    private const int Opcode_mul     = 5;
    private const int Opcode_inv     = 6;
    private const int Opcode_sum     = 8;
    private const int Opcode_trivial = 10;

    /// <summary>
    /// Live counters: Varidx_used counts entries of rows that still own code and Code_used counts
    /// their code items. Clearing or releasing a row lowers them while the arrays keep its stale
    /// data.
    /// </summary>
    public int Varidx_used = 0;
    public int Code_used = 0;

    public double [] Cconst  = null;
    public int [] Code = null;

    /// <summary>
    /// Append position in Code and Cconst; everything from here on is free, while space below may
    /// hold orphaned programs.
    /// </summary>
    public int First_free_codeitem = 0;
    /// <summary>
    /// Per-entry arrays give each entry's program length and variable index; First_free_entry is
    /// their append position.
    /// </summary>
    public int [] Param_code_sizes = null;
    public long [] Param_varidx    = null;
    public int First_free_entry    = 0;

    /// <summary>
    /// Per-row arrays, indexed by native row index. A row's entries are [ptrb, ptre) and its
    /// programs lie back to back from Row_code_ptr in entry order. Equal ptrb and ptre mean the row
    /// is not parameterized.
    /// </summary>
    public int [] Row_code_ptr   = null;
    public int [] Row_param_ptre = null;
    public int [] Row_param_ptrb = null;

    public LinkedBlocks Blocks;

    /// <summary>
    /// Duplicates each array of that through Tools.Arraycopy, keeps null arrays null, and copies
    /// the counters and block layout.
    /// </summary>
    public RowBlockManager(RowBlockManager that)
    {
      Blocks         = new LinkedBlocks(that.Blocks);
      Row_param_ptrb = (that.Row_param_ptrb!=null) ? Tools.Arraycopy(that.Row_param_ptrb) : null;
      Row_param_ptre = (that.Row_param_ptre!=null) ? Tools.Arraycopy(that.Row_param_ptre) : null;
      Row_code_ptr   = (that.Row_code_ptr!=null)   ? Tools.Arraycopy(that.Row_code_ptr)   : null;
      First_free_entry = that.First_free_entry;
      Param_varidx  = (that.Param_varidx!=null)    ? Tools.Arraycopy(that.Param_varidx)  : null;
      Param_code_sizes     = (that.Param_code_sizes!=null)    ? Tools.Arraycopy(that.Param_code_sizes)    : null;
      First_free_codeitem = that.First_free_codeitem;
      Code = (that.Code!=null) ? Tools.Arraycopy(that.Code) : null;
      Cconst = (that.Cconst!=null) ? Tools.Arraycopy(that.Cconst) : null;
      Code_used = that.Code_used;
      Varidx_used = that.Varidx_used;
    }

    public RowBlockManager()
    {
      Blocks = new LinkedBlocks();
      Row_param_ptrb = null;
      Row_param_ptre = null;
      Row_code_ptr   = null;
      First_free_entry = 0;
      Param_varidx = null;
      Param_code_sizes = null;
      First_free_codeitem = 0;
      Code = null;
      Cconst = null;

      Code_used = 0;
      Varidx_used = 0;
    }

    /// <summary>
    /// Number of live entries, that is, parameterized nonzeros across all rows.
    /// </summary>
    public virtual int Num_parameterized()
    {
      return Varidx_used;
    }

    /// <summary>
    /// True while any live program remains.
    /// </summary>
    public virtual bool Is_parameterized()
    {
      return Code_used>0;
    }

    public virtual int Blocksize(int id)
    {
      return Blocks.Blocksize(id);
    }

    public virtual int Block_capacity()
    {
      return Blocks.Block_capacity();
    }

    public virtual int Capacity()
    {
      return Blocks.Capacity();
    }

    public virtual void Get(int id, int[] target, int offset)
    {
      Blocks.Get(id,target,offset);
    }

    /// <summary>
    /// Runs each row's programs in entry order and writes one triplet per entry into subi, subj and
    /// val, starting at position 0. The arrays therefore need room for Num_parameterized() items.
    /// </summary>
    public virtual void Evaluate(WorkStack xs, double[] param_value, int[] subi, int[] subj, double[] val)
    {
      // The scratch stack holds Code_used doubles. No instruction pushes more than one value, so
      // its depth never exceeds one program's length.
      int    k      = xs.Allocf64(Code_used);
      int    k_pos  = 0;
      double[] x = xs.F64;

      int nextsubpos = 0;

      // Reads Row_param_ptrb.Length, so the per-row arrays must already exist; Ensure_code_cap
      // creates them during the first Replace_row_code.
      for (int rowidx = 0, numrow = Row_param_ptrb.Length; rowidx < numrow; rowidx++)
      {
        if (Row_param_ptrb[rowidx] < Row_param_ptre[rowidx])
        {
          // Programs of consecutive entries are contiguous, so codeptr keeps advancing across the
          // row's entries without being reset.
          int codeptr = Row_code_ptr[rowidx];
          for (int p = Row_param_ptrb[rowidx], pe = Row_param_ptre[rowidx]; p < pe; p++)
          {
            for (int i = 0, ie = Param_code_sizes[p]; i < ie; ++i)
            {
              switch (Code[codeptr])
              {
                case Opcode_nop:
                  break;
                case Opcode_param:
                  // Example: the program param(0), const(2.0), mul with param_value[0]=3 pushes 3,
                  // then 2, then mul leaves 6 at x[k].
                  x[k + k_pos] = param_value[(int)Cconst[codeptr]];
                  ++k_pos;
                  break;
                case Opcode_const:
                  x[k + k_pos] = Cconst[codeptr];
                  ++k_pos;
                  break;
                case Opcode_add:
                  x[k + k_pos - 2] += x[k + k_pos - 1];
                  --k_pos;
                  break;
                case Opcode_mul:
                  x[k + k_pos - 2] *= x[k + k_pos - 1];
                  --k_pos;
                  break;
                case Opcode_neg:
                  x[k + k_pos - 1] = -x[k + k_pos - 1];
                  break;
                case Opcode_inv:
                  x[k + k_pos - 1] = 1.0 / x[k + k_pos - 1];
                  break;
                // Pops Cconst[codeptr] values and pushes their sum; with stack [2,3,4] and count
                // 3, the result is [9].
                case Opcode_sum:
                {
                  double tmp = 0.0;
                  for (int i2 = 0, e = (int)Cconst[codeptr]; i2 < e; ++i2)
                  {
                    tmp += x[k + k_pos - 1];
                    --k_pos;
                  }
                  x[k + k_pos] = tmp;
                  ++k_pos;
                  break;
                }
                default:
                  break;
              }
              ++codeptr;
            }
            // The entry's result is the bottom stack slot x[k]; the stack is emptied before the
            // next entry starts.
            subi[nextsubpos] = rowidx;
            subj[nextsubpos] = (int)Param_varidx[p];
            val[nextsubpos] = x[k];
            k_pos = 0;
            ++nextsubpos;
          }
        }
      }
      // Releases exactly the Code_used doubles allocated above, so Code_used must not change in
      // between.
      xs.Popf64(Code_used);
    }

    /// <summary>
    /// Reads row-major input from the work stack. i32[ptr+i..ptr+i+1] gives the nonzero range of
    /// nativeidxs[i], i32[codeptr+j..codeptr+j+1] gives nonzero j's code range within i32[code_p..]
    /// and f64[cconst_p..], and i64[nidxs+j] is its variable index. The counting pass, pointer pass
    /// and copy pass must apply the same skip rule.
    /// </summary>
    public virtual void Replace_row_code(WorkStack rs, int[] nativeidxs, int ptr, int nidxs, int codeptr, int code_p, int cconst_p)
    {
      int numidxs                       = nativeidxs.Length;
      int[] i32                         = rs.I32;
      long[] i64                        = rs.I64;
      double[] f64                      = rs.F64;
      bool noneg                        = true;

      int nextcodeidx = 0;
      int nextentryidx = 0;
      for (int i = 0; i < numidxs; ++i)
      {
        for (int j = i32[ptr + i], j1 = i32[ptr + i + 1]; j < j1; ++j)
        {
          // A nonzero whose program is a single trivial or const instruction is not parameterized
          // and gets no entry.
          if (i32[codeptr + j + 1] - i32[codeptr + j] == 1 &&
             (i32[code_p + i32[codeptr + j]] == Opcode_trivial || i32[code_p + i32[codeptr + j]] == Opcode_const))
            continue;
          ++nextentryidx;
          nextcodeidx += i32[codeptr + j + 1] - i32[codeptr + j];
        }
      }

      // Orphans the rows' old code before the counters are raised, so Code_used and Varidx_used
      // count only live items.
      Clear_row_code(nativeidxs);

      Ensure_code_cap(nextentryidx, nextcodeidx);
      Code_used += nextcodeidx;
      Varidx_used += nextentryidx;
      // Example: with Code_used 100 and First_free_codeitem 250, repacking runs. The rows being
      // replaced now have empty ranges, so their old code is dropped.
      if (First_free_codeitem > 2 * Code_used)
        Compress();
      // fill Row_param and Row_code pointers
      for (int i = 0; i < numidxs; ++i)
      {
        int rowi = nativeidxs[i];
        int rownz = 0;
        int paramnz = 0;
        for (int j = i32[ptr + i], j1 = i32[ptr + i + 1]; j < j1; ++j)
        {
          if (i32[codeptr + j + 1] - i32[codeptr + j] == 1 &&
             (i32[code_p + i32[codeptr + j]] == Opcode_trivial || i32[code_p + i32[codeptr + j]] == Opcode_const))
            continue;
          ++rownz;
          paramnz += i32[codeptr + j + 1] - i32[codeptr + j];
        }
        // Rows without parameterized nonzeros keep the empty range set by Clear_row_code.
        if (rownz>0)
        {
          Row_param_ptrb[rowi] = First_free_entry;
          Row_param_ptre[rowi] = First_free_entry + rownz;
          Row_code_ptr[rowi] = First_free_codeitem;
          First_free_entry += rownz;
          First_free_codeitem += paramnz;
        }
      }
      // inlcude code
      for (int i = 0; i < numidxs; ++i)
      {
        int  pos   = nativeidxs[i];
        int  itr   = Row_code_ptr[pos];
        int  entry = Row_param_ptrb[pos];
        for (int j = i32[ptr + i], j1 = i32[ptr + i + 1]; j < j1; ++j)
        {
          if (i32[codeptr + j + 1] - i32[codeptr + j] == 1 &&
             (i32[code_p + i32[codeptr + j]] == Opcode_trivial || i32[code_p + i32[codeptr + j]] == Opcode_const))
            continue;
          for (int q = i32[codeptr + j], q1 = i32[codeptr + j + 1]; q < q1; ++q)
          {
            Code[itr] = i32[code_p + q];
            Cconst[itr] = f64[cconst_p + q];
            ++itr;
          }
          Param_code_sizes[entry] = i32[codeptr + j + 1] - i32[codeptr + j];
          Param_varidx[entry] = i64[nidxs + j];
          // A negative variable index is only reported after every row has been written, so the
          // new code stays stored when the exception is thrown.
          noneg = noneg && !(i64[nidxs + j] < 0);
          ++entry;
        }
      }
      if (!noneg)
        throw new ParameterError("Expression contains parameterized SDP non-zero");
    }

    /// <summary>
    /// Lowers the counters by each listed row's entries and code, then empties its range.
    /// Row_code_ptr and the stored code are left as they are until Compress.
    /// </summary>
    public virtual void Clear_row_code(int[] nativeidxs)
    {
      if (Row_param_ptrb!=null)
      {
        for (int j = 0, numidx = nativeidxs.Length; j < numidx; ++j)
        {
          for (int i = Row_param_ptrb[nativeidxs[j]], ie = Row_param_ptre[nativeidxs[j]]; i < ie; ++i)
            Code_used -= Param_code_sizes[i];
          Varidx_used -= Row_param_ptre[nativeidxs[j]] - Row_param_ptrb[nativeidxs[j]];
          Row_param_ptrb[nativeidxs[j]] = 0;
          Row_param_ptre[nativeidxs[j]] = 0;
        }
      }
    }

    /// <summary>
    /// Copies each row's live entries and code, in row index order, into tightly packed temporaries
    /// and rewrites the row pointers. Cleared rows contribute nothing because their range is empty.
    /// </summary>
    private void Compress()
    {
      int[]  target_Code = new int[Code_used];
      double[] target_Cconst  = new double[Code_used];
      long[] target_Param_varidx = new long[First_free_entry];
      int[] target_Param_code_sizes = new int[First_free_entry];

      int  newCodeItem   = 0;
      int  newEntry      = 0;
      for (int rowi = 0, rownum = Row_param_ptrb.Length; rowi < rownum; ++rowi)
      {
        int codesize = 0; // total code stored for row
        int paramnz = Row_param_ptre[rowi] - Row_param_ptrb[rowi];
        Tools.Arraycopy(Param_varidx, Row_param_ptrb[rowi], target_Param_varidx, newEntry, paramnz);
        Tools.Arraycopy(Param_code_sizes, Row_param_ptrb[rowi], target_Param_code_sizes, newEntry, paramnz);
        for (int p = Row_param_ptrb[rowi], pe = Row_param_ptre[rowi]; p < pe; p++)
          codesize += Param_code_sizes[p];
        Tools.Arraycopy(Code, Row_code_ptr[rowi], target_Code, newCodeItem, codesize);
        Tools.Arraycopy(Cconst, Row_code_ptr[rowi], target_Cconst, newCodeItem, codesize);

        Row_param_ptrb[rowi] = newEntry;
        Row_param_ptre[rowi] = newEntry + paramnz;
        Row_code_ptr[rowi] = newCodeItem;

        newCodeItem += codesize;
        newEntry += paramnz;
      }
      // Copies the packed data back into the existing arrays, which are large enough since live
      // sizes never exceed the appended sizes.
      Tools.Arraycopy(target_Param_varidx, 0, Param_varidx, 0, newEntry);
      Tools.Arraycopy(target_Param_code_sizes, 0, Param_code_sizes, 0, newEntry);
      Tools.Arraycopy(target_Code, 0, Code, 0, newCodeItem);
      Tools.Arraycopy(target_Cconst, 0, Cconst, 0, newCodeItem);

      First_free_codeitem = newCodeItem;
      First_free_entry = newEntry;
    }

    /// <summary>
    /// Guarantees room for nentry more entries and codesize more code items past the append
    /// positions. The first call also creates the per-row arrays, sized to the block capacity.
    /// </summary>
    private void Ensure_code_cap(int nentry, int codesize)
    {
      if (Row_code_ptr == null)
      {
        // Starts at 1024 and doubles; for example nentry 3000 gives 4096.
        int cap = 1024;
        while (cap < nentry)
          cap *= 2;
        int codecap = 1024;
        while (codecap < codesize)
          codecap *= 2;
        Row_param_ptrb = new int[Blocks.Capacity()];
        Row_param_ptre = new int[Blocks.Capacity()];
        Row_code_ptr = new int[Blocks.Capacity()];
        Param_varidx = new long[cap];
        Param_code_sizes = new int[cap];
        Code = new int[codecap];
        Cconst = new double[codecap];
      }
      else
      {
        if (nentry > Param_varidx.Length - First_free_entry)
        {
          int newcap = Param_varidx.Length;
          // Doubles until the free tail fits; length 1024, First_free_entry 1000 and nentry 100
          // give 2048. Only the used prefix is copied.
          while (newcap - First_free_entry < nentry)
            newcap *= 2;
          long[] new_Param_varidx =  new long[newcap];
          int[] new_Param_code_sizes = new int[newcap];
          Tools.Arraycopy(Param_varidx, 0, new_Param_varidx, 0, First_free_entry);
          Tools.Arraycopy(Param_code_sizes, 0, new_Param_code_sizes, 0, First_free_entry);
          Param_varidx = new_Param_varidx;
          Param_code_sizes = new_Param_code_sizes;
        }
        if (codesize > Code.Length - First_free_codeitem)
        {
          int newcap = Code.Length;
          while (codesize > newcap - First_free_codeitem)
            newcap *= 2;
          int[] new_code = new int[newcap];
          Tools.Arraycopy(Code, 0, new_code, 0, First_free_codeitem);
          double[] new_Cconst = new double[newcap];
          Tools.Arraycopy(Cconst, 0, new_Cconst, 0, First_free_codeitem);
          Code = new_code;
          Cconst = new_Cconst;
        }
      }
    }

    /// <summary>
    /// Writes the block's native row indices into nativeidxs, frees the block, then subtracts those
    /// rows' live entries and code and empties their ranges. nativeidxs must hold at least
    /// Blocksize(id) items.
    /// </summary>
    public virtual void Release(int id, int[] nativeidxs)
    {
      int blocksize = Blocks.Blocksize(id);
      Blocks.Get(id, nativeidxs, 0);
      Blocks.Free(id);
      if (Row_code_ptr != null)
      {
        for (int i = 0; i < blocksize; ++i)
        {
          int pos_i = nativeidxs[i];
          for (int p = Row_param_ptrb[pos_i], pe = Row_param_ptre[pos_i]; p < pe; ++p)
            Code_used -= Param_code_sizes[p];
          Varidx_used -= Row_param_ptre[pos_i] - Row_param_ptrb[pos_i];
          Row_param_ptre[pos_i] = 0;
          Row_param_ptrb[pos_i] = 0;
        }
      }
    }

    /// <summary>
    /// Allocates a block for nativeidxs.Length rows, writes the assigned native indices into
    /// nativeidxs and returns the block id.
    /// </summary>
    public virtual int Allocate(int[] nativeidxs)
    {
      int pos = Blocks.Alloc(nativeidxs.Length);
      Blocks.Get(pos, nativeidxs, 0);
      // When the block capacity has grown, the per-row arrays are widened; the new slots are zero,
      // so the new rows start unparameterized.
      if (Row_code_ptr != null && Blocks.Capacity() > Row_param_ptrb.Length)
      {
        int[] new_param_entry_ptrb = new int[Blocks.Capacity()];
        Tools.Arraycopy(Row_param_ptrb, 0, new_param_entry_ptrb, 0, Row_param_ptrb.Length);
        int[] new_param_entry_ptre = new int[Blocks.Capacity()];
        Tools.Arraycopy(Row_param_ptre, 0, new_param_entry_ptre, 0, Row_param_ptre.Length);
        int[] new_code_ptr = new int[Blocks.Capacity()];
        Tools.Arraycopy(Row_code_ptr, 0, new_code_ptr, 0, Row_code_ptr.Length);
        Row_param_ptrb = new_param_entry_ptrb;
        Row_param_ptre = new_param_entry_ptre;
        Row_code_ptr = new_code_ptr;
      }
      return pos;
    }

    /// <summary>
    /// False before any code has been stored, and for rows whose entry range is empty.
    /// </summary>
    public virtual bool Row_is_parameterized(int i)
    {
      return (Row_param_ptrb!=null) && Row_param_ptrb[i]<Row_param_ptre[i];
    }
  }
}
