/*
 * Wraps an expression so that its evaluated terms take a canonical form. Within each element,
 * terms are ordered by index and terms sharing an index are merged by adding their coefficients.
 * When no code atoms are present, zero terms are also dropped. Eval first evaluates the child into
 * ws. If every element already has strictly increasing indices and no zero term, it copies the
 * data to rs unchanged. Otherwise Arg_sort writes a per-element sorting permutation into xs, a
 * counting pass sizes the result, and a second pass fills rs through that permutation.
 */
namespace evnerel.fusion
{
  public sealed class ExprCompress : BaseExpression
  {
    private Expression Expr;


    public ExprCompress(Expression expr) : base(expr.GetShape())
    {
      this.Expr = expr;
    }

    /// <summary>
    /// For each of the nelem elements, whose terms run from ws.I32[ptr+i] to ws.I32[ptr+i+1], this
    /// writes a permutation into xs.I32 at offset perm that orders the terms by their key at
    /// ws.I64[nidxs+j]. Entries hold absolute term positions, so wi32[perm+k] is the term that
    /// belongs at position k. Equal keys keep their input order in every branch. Ranges of length 1
    /// and 2 are handled directly. Ranges whose key span is at most their length use a counting
    /// sort, and the rest use a bottom-up merge sort.
    /// </summary>
    public static void Arg_sort(WorkStack ws, WorkStack xs, int perm, int nelem, int nnz, int ptr, int nidxs)
    {
      int maxnnz = 0;
      int[] ws_i32 = ws.I32;
      // The longest element range sizes the scratch area that the counting sort and the merge sort
      // share.
      for (int i = 0; i < nelem; ++i) { if ((ws_i32[ptr + i + 1] - ws_i32[ptr + i]) > maxnnz) maxnnz = (ws_i32[ptr + i + 1] - ws_i32[ptr + i]); };
      
      // 2*maxnnz slots are needed because the merge sort keeps two buffers of len entries. When
      // maxnnz is 2 or less, no range reaches the branches that use this area, so nothing is
      // allocated and the offset is never read.
      int wi32_store = maxnnz > 2 ? xs.Alloci32(2 * maxnnz) : 99999;
      int[] wi32 = xs.I32;
      ws_i32 = ws.I32;
      long[] ws_i64 = ws.I64;

      for (int i = 0; i < nelem; ++i)
      {
        int from = ws_i32[ptr + i];
        int to = ws_i32[ptr + i + 1];
        int len = to - from;
        if (len == 0)
          continue;
        if (len == 1)
          wi32[perm + from] = from;
        else if (len == 2)
        {
          if (ws_i64[nidxs + from] <= ws_i64[nidxs + from + 1])
          {
            wi32[perm + from + 0] = from + 0;
            wi32[perm + from + 1] = from + 1;
          }
          else
          {
            wi32[perm + from + 0] = from + 1;
            wi32[perm + from + 1] = from + 0;
          }
        }
        else
        {
          {
            // A single pass collects the key range min..max, which decides whether a counting sort
            // fits.
            long min = ws_i64[nidxs + from]; long max = ws_i64[nidxs + from];
            bool isSorted = false;
            for (int j = from + 1; j < to; ++j)
            {
              isSorted = isSorted && ws_i64[nidxs + j - 1] <= ws_i64[nidxs + j];
              if (min > ws_i64[nidxs + j]) min = ws_i64[nidxs + j];
              if (max < ws_i64[nidxs + j]) max = ws_i64[nidxs + j];
            }
            if (isSorted)
              for (int j = from; j < to; ++j)
                wi32[perm + j] = j;
            else if ((max - min + 1 <= len))
            {
              // Counting sort over the key range. Example: keys 5,3,5 give min 3 and n 3. Counts
              // land one slot past each key offset (0,1,0,2), and the prefix sum turns them into
              // start positions 0,1,1,3. Scattering in input order then yields from+1, from,
              // from+2, so equal keys stay in their input order.
              long n = max - min + 1;
              // The n+1 slots fit in the 2*maxnnz area because n is at most len here.
              for (long j = 0; j <= n; ++j)
                wi32[(int)(wi32_store + j)] = 0;
              for (int j = from; j < to; ++j)
                wi32[(int)(wi32_store + ws_i64[nidxs + j] - min + 1)]++;
              for (long j = 0; j < n; ++j)
                wi32[(int)(wi32_store + j + 1)] += wi32[(int)(wi32_store + j)];
              for (int j = from; j < to; ++j)
              {
                // The slot is advanced after each use, so the next term with the same key goes to
                // the following position.
                wi32[perm + from + wi32[(int)(wi32_store + ws_i64[nidxs + j] - min)]] = j;
                wi32[(int)(wi32_store + ws_i64[nidxs + j] - min)]++;
              }
            }
            else
            {
              int n, m;
              int T_1, T_2, T1, T2, T_1base, T_2base;
              // Merge sort on local offsets 0..len-1, using two buffers of len entries that swap
              // roles after every pass. Keys are read at nidxs+from+offset.
              T_1base = wi32_store;
              T_2base = (wi32_store + len);
              for (n = 0; n < len; ++n) wi32[T_1base + n] = n;
              for (m = 1; m < len; m = m * 2)
              {
                // nparts counts the pairs of width-m runs whose second run is non-empty. Example,
                // len 5: m 1 gives 2 pairs and a copied tail at 4. m 2 gives 1 pair and the same
                // tail. m 4 gives one pair that merges 0..3 with 4.
                int nparts = len / (m << 1);
                if (nparts * (m << 1) + m < len) nparts++;
                int T_end = 0;
                for (int k = 0; k < nparts; ++k)
                {
                  T1 = k * (m << 1);
                  T2 = T1 + m;
                  T_1 = T2;
                  T_2 = T1 + (m << 1);
                  if (T_2 > len) T_2 = len;
                  while (T1 < T2 && T_1 < T_2)
                  {
                    if (ws_i64[nidxs + wi32[T_1base + T1] + from] <= ws_i64[nidxs + wi32[T_1base + T_1] + from])
                    {
                      wi32[T_2base + T_end] = wi32[T_1base + T1];
                      ++T_end;
                      ++T1;
                    }
                    else
                    {
                      wi32[T_2base + T_end] = wi32[T_1base + T_1];
                      ++T_end;
                      ++T_1;
                    }
                  }
                  while (T1 < T2)
                  {
                    wi32[T_2base + T_end] = wi32[T_1base + T1];
                    ++T_end;
                    ++T1;
                  }
                  while (T_1 < T_2)
                  {
                    wi32[T_2base + T_end] = wi32[T_1base + T_1];
                    ++T_end;
                    ++T_1;
                  }
                }
                // A trailing run with no partner is copied unchanged, so the destination buffer
                // holds all len offsets.
                if (nparts * (m << 1) < len)
                {
                  int T_pos = nparts * (m << 1);
                  while (T_pos < len)
                  {
                    wi32[T_2base + T_end] = wi32[T_1base + T_pos];
                    ++T_pos;
                    ++T_end;
                  }
                }
                // After the swap, T_1base names the buffer holding the latest pass, which is the
                // one the final copy reads.
                int tmp = T_1base; T_1base = T_2base; T_2base = tmp;
              }
              for (n = 0; n < len; ++n)
                wi32[perm + from + n] = wi32[T_1base + n] + from;
            }
          }
        }
      }
    }

    /// <summary>
    /// Sorts the terms of each element by key with a bottom-up merge sort, using two permutation
    /// areas in wi32 that take turns as source and target. The area at origperm1 is first set to
    /// the identity over all nnz terms. ptr entries are read from wi32 at ptr_base and keys from
    /// wi64 at nidxs_base. Each element's sorted positions end up back in origperm1.
    /// </summary>
    public static void Merge_sort(int origperm1, int origperm2, int nelem, int nnz, int ptr_base, int nidxs_base, int[] wi32, long[] wi64)
    {
      // first cycle perm1 -> perm2
      // then          perm2 -> perm1
      int perm1 = origperm1;
      int perm2 = origperm2;

      for (int i = 0; i < nnz; ++i)
        wi32[perm1 + i] = i;

      for (int islice = 0; islice < nelem; ++islice)
      {
        // Both areas are reset for each element. Only positions from..to are touched, so earlier
        // elements keep their results.
        perm1 = origperm1;
        perm2 = origperm2;
        int to = wi32[ptr_base + islice + 1];
        int from = wi32[ptr_base + islice];

        if (from + 1 < to /* len(interval) > 1 */)
        {
          int len = to - from;
          int nsteps = 0;
          // nsteps is floor(log2(len)), and nsteps+1 passes run, which lets the block width reach
          // len. Example, len 5: nsteps is 2 and the passes use widths 1, 2 and 4, the last
          // merging the run of four with the single leftover term.
          while (len > 1) { ++nsteps; len = len / 2; }

          len = to - from;
          int max_el_in_block = 1;
          for (int istep = 0; istep < nsteps + 1; ++istep)
          {
            // merge blocks of length 'max_el_in_block':
            // A[from+i..from+i+max_el_in_block] is sorted
            // A[from+i+max_el_in_block..from+idx+min(2*max_el_in_block,to)] is sorted
            // then merge these and write back to T.
            int nblks = (len + max_el_in_block - 1) / max_el_in_block;
            int npairs = nblks / 2;

            int pos = from;
            for (int ipair = 0; ipair < npairs; ++ipair)
            {
              int T1_begin = from + ipair * max_el_in_block * 2;
              int T2_end = (from + ipair * max_el_in_block * 2 + 2 * max_el_in_block) < to
                ? (from + ipair * max_el_in_block * 2 + 2 * max_el_in_block)
                : to;
              int T1_end = from + ipair * max_el_in_block * 2 + max_el_in_block;
              int T2_begin = from + ipair * max_el_in_block * 2 + max_el_in_block;
              int T1idx = T1_begin;
              int T2idx = T2_begin;

              // Merge. Stop when any of the sublists is exhausted.
              while (T1idx < T1_end && T2idx < T2_end)
              {
                if (wi64[nidxs_base + wi32[perm1 + T1idx]] <= wi64[nidxs_base + wi32[perm1 + T2idx]])
                {
                  wi32[perm2 + pos] = wi32[perm1 + T1idx];
                  pos++;
                  T1idx++;
                }
                else
                {
                  wi32[perm2 + pos] = wi32[perm1 + T2idx];
                  pos++;
                  T2idx++;
                }
              }
              while (T1idx < T1_end)
              {
                wi32[perm2 + pos] = wi32[perm1 + T1idx];
                pos++;
                T1idx++;
              }
              while (T2idx < T2_end)
              {
                wi32[perm2 + pos] = wi32[perm1 + T2idx];
                pos++;
                T2idx++;
              }
            }
            // copy the remaining unpaired block unchanged
            for (pos = npairs * max_el_in_block * 2 + from; pos < to; ++pos)
              wi32[perm2 + pos] = wi32[perm1 + pos];

            // After the swap, perm1 names the area holding the last pass, and the copy below reads
            // it whether or not that area is origperm1.
            int T = perm1; perm1 = perm2; perm2 = T;
            max_el_in_block *= 2;
          }
        }

        // For a range of 0 or 1 terms no pass runs, and this copies the identity entries onto
        // themselves.
        for (int n = from; n < to; ++n)
          wi32[origperm1 + n] = wi32[perm1 + n];
      }
    }

    /// <summary>
    /// The child is evaluated with rs and ws swapped so that its result lands on ws. Pop_expr then
    /// makes the layout fields read below describe that result.
    /// </summary>
    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      Expr.Eval(ws, rs, xs);
      ws.Pop_expr();

      int nd = ws.Nd;
      int shape_base = ws.Shape_base;
      int nelem = ws.Nelem;
      int nnz = ws.Nnz;
      bool hassp = ws.Hassp;
      int ncodeatom = ws.Ncodeatom;
      int ptr_base = ws.Ptr_base;
      int sp_base = ws.Sp_base;
      int nidxs_base = ws.Nidxs_base;
      int cof_base = ws.Cof_base;
      int code_base = ws.Code_base;
      int codeptr_base = ws.Codeptr_base;
      int cconst_base = ws.Cconst_base;

      int[] ws_i32 = ws.I32;
      long[] ws_i64 = ws.I64;
      double[] ws_f64 = ws.F64;
      // Chech if Expr is already compressed in which case Compress is NOP.
      bool iscomp = true;
      {
        // Elements with 0 or 1 terms pass automatically because the inner loop stops at to-1.
        // Equal neighbouring keys make the expression need merging.
        for (int i = 0; i < nelem; ++i)
          for (int k = ws_i32[ptr_base + i], m = ws_i32[ptr_base + i + 1] - 1; k < m; ++k)
            iscomp = iscomp && ws_i64[nidxs_base + k] < ws_i64[nidxs_base + k + 1];
      }

      int[] xs_i32 = xs.I32;
      long[] xs_i64 = xs.I64;
      double[] xs_f64 = xs.F64;

      if (iscomp)
      {
        // Example: a term with coefficient 0.0 whose code is one CONST atom with constant 2.0 sets
        // iscomp to false. The same term with constant 0.0, or with no atoms, leaves it true.
        if (ncodeatom > 0)
        {
          // With code atoms, a zero coefficient still blocks the shortcut unless its code is empty
          // or is anything other than a single CONST with a zero constant.
          for (int i = 0; i < nnz; ++i)
            iscomp = iscomp && (!(ws_f64[cof_base + i] >= 0.0 && 0.0 >= ws_f64[cof_base + i])
              || (ws_i32[codeptr_base + i + 1] - ws_i32[codeptr_base + i] == 0
                || (ws_i32[codeptr_base + i + 1] - ws_i32[codeptr_base + i] != 1
                  || ws_i32[code_base + ws_i32[codeptr_base + i]] != ExprCode.CONST
                  || (ws_f64[cconst_base + ws_i32[codeptr_base + i]] <= 0.0
                  && ws_f64[cconst_base + ws_i32[codeptr_base + i]] >= 0.0))));
        }
        else
          for (int i = 0; i < nnz; ++i)
            iscomp = iscomp && (!(ws_f64[cof_base + i] <= 0.0) || !(0.0 <= ws_f64[cof_base + i]));
      }

      if (iscomp)
      {
        // Shortcut path: rs gets the same sizes as the child, and every part, including sparsity
        // and code, is copied as is.
        rs.Alloc_expr(nd, nelem, nnz, hassp, ncodeatom);
        int rs_ptr_base = rs.Ptr_base;
        int rs_nidxs_base = rs.Nidxs_base;
        int rs_sp_base = rs.Sp_base;
        int rs_cof_base = rs.Cof_base;
        int rs_shape_base = rs.Shape_base;
        int rs_code_base = rs.Code_base;
        int rs_codeptr_base = rs.Codeptr_base;
        int rs_cconst_base = rs.Cconst_base;
        int[] rs_i32 = rs.I32;
        long[] rs_i64 = rs.I64;
        double[] rs_f64 = rs.F64;

        for (int i = 0; i < nd; ++i)
          rs_i32[rs_shape_base + i] = ws_i32[shape_base + i];
        for (int i = 0; i < nelem + 1; ++i)
          rs_i32[rs_ptr_base + i] = ws_i32[ptr_base + i];
        for (int i = 0; i < nnz; ++i)
          rs_i64[rs_nidxs_base + i] = ws_i64[nidxs_base + i];
        for (int i = 0; i < nnz; ++i)
          rs_f64[rs_cof_base + i] = ws_f64[cof_base + i];

        if (hassp)
        {
          for (int i = 0; i < nelem; ++i)
            rs_i64[rs_sp_base + i] = ws_i64[sp_base + i];
        }
        if (ncodeatom > 0)
        {
          for (int i = 0; i < ncodeatom; ++i) rs_i32[rs_code_base + i] = ws_i32[code_base + i];
          for (int i = 0; i < ncodeatom; ++i) rs_f64[rs_cconst_base + i] = ws_f64[cconst_base + i];
          for (int i = 0; i < nnz + 1; ++i) rs_i32[rs_codeptr_base + i] = ws_i32[codeptr_base + i];
        }

        if (ncodeatom > 0 && rs_i32[rs_codeptr_base + nnz] != ncodeatom)
          throw new UnexpectedError("Internal: Incorrect codeptr");
      }
      else
      {
        // sort values and compress
        int indperm = xs.Alloci32(nnz);
        Arg_sort(ws, xs, indperm, nelem, nnz, ptr_base, nidxs_base);

        int[] xs_nidxperm = xs.I32;
        // The atom count starts from the child's total because every existing atom is carried
        // over. Only merge atoms are added.
        int cur_ncodeatom = ncodeatom;
        int cur_nnz = 0;
        /* count nnz */
        for (int slice = 0; slice < nelem; ++slice)
        {
          int to = ws_i32[ptr_base + slice + 1];
          int from = ws_i32[ptr_base + slice];
          if (from < to)
          {
            for (int idx = from; idx < to;)
            {
              bool issv_0 = false;
              double sum_w = 0.0;
              long ref_nidx = ws_i64[nidxs_base + xs_nidxperm[indperm + idx]];
              int tmp_idx;
              for (tmp_idx = idx; idx < to && ws_i64[nidxs_base + xs_nidxperm[indperm + idx]] == ref_nidx; ++idx)
              {
                double val = ws_f64[cof_base + xs_nidxperm[indperm + idx]];
                issv_0 = issv_0 || (!(val <= 0.0) || !(val >= 0.0));
                sum_w += val;
              }
              // Without code, a group survives only when some member coefficient is nonzero. With
              // code, every group becomes one term. Example, no code: sorted keys 2,2,7 with
              // coefficients 1.0,-1.0,3.0 form two groups. The first group sums to 0.0 but is kept
              // because a member was nonzero, so cur_nnz is 2.
              if (issv_0 || ncodeatom > 0)
              {
                cur_nnz++;
                // several merged entries need an extra add atom
                if (tmp_idx + 1 < idx && ncodeatom > 0)
                  cur_ncodeatom++;
              }
            }
          }
        }

        // The result keeps the child's shape, element count and sparsity list. Only the numbers of
        // terms and atoms change.
        rs.Alloc_expr(nd, nelem, cur_nnz, hassp, cur_ncodeatom);
        int rs_nidxs_base = rs.Nidxs_base;
        int rs_shape_base = rs.Shape_base;
        int rs_sp_base = rs.Sp_base;
        int rs_cof_base = rs.Cof_base;
        int rs_ptr_base = rs.Ptr_base;
        int rs_code_base = rs.Code_base;
        int rs_codeptr_base = rs.Codeptr_base;
        int rs_cconst_base = rs.Cconst_base;
        int[] rs_i32 = rs.I32;
        long[] rs_i64 = rs.I64;
        double[] rs_f64 = rs.F64;

        for (int i = 0; i < nd; ++i)
          rs_i32[rs_shape_base + i] = ws_i32[shape_base + i];
        if (hassp)
        {
          for (int i = 0; i < nelem; ++i)
            rs_i64[rs_sp_base + i] = ws_i64[sp_base + i];
        }

        int idx_out = 0, atom = 0;
        rs_i32[rs_ptr_base] = 0;
        if (cur_ncodeatom > 0)
          rs_i32[rs_codeptr_base] = 0;

        for (int slice = 0; slice < nelem; ++slice)
        {
          int to = ws_i32[ptr_base + slice + 1];
          int from = ws_i32[ptr_base + slice];
          if (from < to)
          {
            // idx_begin marks the first term of the current group. idx_next ends one past its last
            // term, found by scanning to the first differing key.
            for (int idx = from, idx_begin = idx; idx < to; idx_begin = idx)
            {
              double sum_w = 0.0;
              bool issv_0 = false;
              int idx_next = idx + 1;
              int idx_add = idx;
              long ref_idx = ws_i64[nidxs_base + xs_nidxperm[indperm + idx_add]];
              for (; idx_next < to && ws_i64[nidxs_base + xs_nidxperm[indperm + idx_next]] == ref_idx; ++idx_next) ;
              // With code atoms, the group becomes one term whose code is the members' code
              // concatenated in sorted order and whose coefficient is the sum of their
              // coefficients.
              if (ncodeatom > 0)
              {
                while (idx_add < idx_next)
                {
                  double val = ws_f64[cof_base + xs_nidxperm[indperm + idx_add]];
                  issv_0 = issv_0 || (!(val <= 0.0) || !(val >= 0.0));
                  sum_w += val;
                  // iterate over stored code of the idx_add'th element 
                  for (int i_cit = ws_i32[codeptr_base + xs_nidxperm[indperm + idx_add]], i_cit_end = ws_i32[codeptr_base + xs_nidxperm[indperm + idx_add] + 1]; i_cit < i_cit_end; ++i_cit)
                  {
                    rs_i32[rs_code_base + atom] = ws_i32[code_base + i_cit];
                    rs_f64[rs_cconst_base + atom] = ws_f64[cconst_base + i_cit];
                    atom++;
                  }
                  ++idx_add;
                }

                if (idx_next - idx_begin > 1)
                {
                  // Appends a SUM whose constant is the group size. The counting pass
                  // reserved space for it.
                  rs_i32[rs_code_base + atom] = (int)ExprOpCode.SUM;
                  rs_f64[rs_cconst_base + atom] = (idx_next - idx_begin);
                  atom++;
                }

                // codeptr for the new term is the running atom count, so term idx_out owns atoms
                // codeptr[idx_out]..codeptr[idx_out+1].
                rs_i32[rs_codeptr_base + idx_out + 1] = atom;
                rs_i64[rs_nidxs_base + idx_out] = ref_idx;
                rs_f64[rs_cof_base + idx_out] = sum_w;
                ++idx_out;
              }
              else
              {
                while (idx_add < idx_next)
                {
                  double val = ws_f64[cof_base + xs_nidxperm[indperm + idx_add]];
                  issv_0 = issv_0 || (!(val <= 0.0) || !(val >= 0.0));
                  sum_w += val;
                  ++idx_add;
                }

                // The same rule as in the counting pass applies: a group whose members are all
                // zero is dropped.
                if (issv_0)
                {
                  rs_i64[rs_nidxs_base + idx_out] = ref_idx;
                  rs_f64[rs_cof_base + idx_out] = sum_w;
                  ++idx_out;
                }
              }
              idx = idx_next;
            }
          }
          // ptr is written for every element, so an element with no remaining terms gets an empty
          // range.
          rs_i32[rs_ptr_base + 1 + slice] = idx_out;
        }

        // These checks compare the filling pass against the sizes from the counting pass. Any
        // mismatch throws UnexpectedError.
        if (cur_ncodeatom != atom)
          throw new UnexpectedError("Internal: Invalid ncodeatom");
        if (idx_out != cur_nnz)
          throw new UnexpectedError("Internal: Invalid nnz");
        if (cur_nnz != rs_i32[rs_ptr_base + nelem])
          throw new UnexpectedError("Internal: Invalid ptr");
        if (cur_ncodeatom > 0 && rs_i32[rs_codeptr_base + cur_nnz] != cur_ncodeatom)
          throw new UnexpectedError("Internal: Incorrect codeptr");
      }

      // Clearing xs releases the permutation and the sort scratch after either path completes.
      xs.Clear();
    }


    override public string ToString()
    {
      return new evnerel.fusion.Utils.StringBuffer().A("ExprCompress(").A(Expr.ToString()).A(")").ToString();
    }
  }
}
