/*
 * Selects listed elements of another expression by flat row-major position and returns them as a
 * one-dimensional dense expression, one element per listed position in list order. The
 * constructors check and convert the positions once. Eval evaluates the child into ws, sizes the
 * result from the selected element ranges, and copies their terms and any code atoms into rs. A
 * dense child is addressed directly by position, while a sparse child is searched through its
 * sorted position list.
 */
namespace evnerel.fusion
{
  public class ExprPick : BaseExpression
  {
    private long[] Idxs;
    private Expression Expr;
    
    /// <summary>
    /// Each row of idxs is one multi-index into the child's shape, and the row count becomes the
    /// result length.
    /// </summary>
    public ExprPick(Expression expr, int[,] idxs) : base(new int[] { idxs.GetLength(0) })
    {
      int[] es = expr.GetShape();
      int nd = es.Length;

      this.Expr = expr;

      this.Idxs = new long[idxs.GetLength(0)];
      long[] Idxs = this.Idxs;

      if (!(idxs.GetLength(1) == nd))
        throw new DimensionError("Mismatching shape and index dimensions");

      bool outofbounds = false;

      for (int i = 0; i < idxs.GetLength(0); ++i) for (int j = 0; j < nd; ++j)
        if (idxs[i, j] < 0 || !(idxs[i, j] < es[j]))
          outofbounds = true;

      if (outofbounds)
        throw new IndexError("Pick index out of bounds");

      // build strides
      long[] strides = new long[nd];
      // Row-major strides. Example: shape {2,3} gives strides {3,1}, so multi-index (1,2) maps to
      // 1*3+2*1 = 5.
      strides[nd - 1] = 1;
      for (int i = 1; i < nd; ++i)
        strides[nd - i - 1] = strides[nd - i] * es[nd - i];
      // calculate flat indexes
      for (int i = 0; i < idxs.GetLength(0); ++i)
      {
        long flat_idx = 0;
        for (int j = 0; j < nd; ++j)
          flat_idx += strides[j] * idxs[i, j];
        Idxs[i] = flat_idx;
      }
    }

    /// <summary>
    /// Takes flat positions directly. Each must lie in 0..size-1 of the child's shape.
    /// </summary>
    public ExprPick(Expression expr, long[] idxs) : base(new int[] { idxs.Length })
    {
      this.Expr = expr;

      int[] es = expr.GetShape();
      long numelm = Set.Size(es);

      bool outofbounds = false;

      for (int j = 0; j < idxs.Length; ++j)
        if (idxs[j] < 0 || !(idxs[j] < numelm))
          outofbounds = true;

      if (outofbounds)
        throw new IndexError("Pick index out of bounds");

      this.Idxs = evnerel.fusion.Utils.Tools.Arraycopy(idxs);
    }

    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      Expr.Eval(ws, rs, xs);
      ws.Pop_expr();

      int nd = ws.Nd;
      int shape_base = ws.Shape_base;
      int nelem = ws.Nelem;
      int nnz = ws.Nnz;
      int ncodeatom = ws.Ncodeatom;
      bool hassp = ws.Hassp;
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

      long[] Idxs = this.Idxs;

      // A dense child stores one element per position, so Idxs[i] is itself the element row. A
      // repeated position is counted and copied once per occurrence.
      if (!hassp)
      {
        int cur_nelem = Idxs.Length;
        int cur_nd    = 1;
        int cur_nnz   = 0;
        int cur_ncodeatom = 0;

        for (int ptre = 0; ptre < Idxs.Length; ++ptre) {
          // A row's terms are contiguous and so is their code, so its atom count is the difference
          // of codeptr at the two ends of its term range.
          cur_nnz += ws_i32[ptr_base + Idxs[ptre] + 1] - ws_i32[ptr_base + Idxs[ptre]]; 
          if (ncodeatom > 0) cur_ncodeatom += ws_i32[codeptr_base + ws_i32[ptr_base + Idxs[ptre] + 1]] - ws_i32[codeptr_base + ws_i32[ptr_base + Idxs[ptre]]];
        }

        rs.Alloc_expr(cur_nd, cur_nelem, cur_nnz, false, cur_ncodeatom);
        int rs_cof_base = rs.Cof_base;
        int rs_nidxs_base = rs.Nidxs_base;
        int rs_ptr_base = rs.Ptr_base;
        int rs_shape_base = rs.Shape_base;
        int rs_code_base = rs.Code_base;
        int rs_codeptr_base = rs.Codeptr_base;
        int rs_cconst_base = rs.Cconst_base;
        int[] rs_i32 = rs.I32;
        long[] rs_i64 = rs.I64;
        double[] rs_f64 = rs.F64;

        // The result has one dimension, one element per pick and no sparsity list.
        rs_i32[rs_shape_base] = Idxs.Length;

        int codeptr = 0;
        int ptr = 0;
        rs_i32[rs_ptr_base] = 0;
        if (cur_ncodeatom > 0) rs_i32[rs_codeptr_base] = 0;

        for (int i = 0; i < Idxs.Length; ++i)
        {
          for (int j = ws_i32[ptr_base + Idxs[i]], j_end = ws_i32[ptr_base + Idxs[i] + 1]; j < j_end; ++j)
          {
            rs_i64[rs_nidxs_base + ptr] = ws_i64[nidxs_base + j];
            rs_f64[rs_cof_base + ptr] = ws_f64[cof_base + j];

            if (ncodeatom > 0)
            {
              // copy the code as well
              for (int k = ws_i32[codeptr_base + j], k_end = ws_i32[codeptr_base + j + 1]; k < k_end; ++k)
              {
                rs_i32[rs_code_base + codeptr] = ws_i32[code_base + k];
                rs_f64[rs_cconst_base + codeptr] = ws_f64[cconst_base + k];
                ++codeptr;
              }
              // Each copied term gets a codeptr equal to the running atom count, which keeps its
              // atoms attached to it.
              rs_i32[rs_codeptr_base + ptr + 1] = codeptr;
            }
             ++ptr;
          }

          rs_i32[rs_ptr_base + i + 1] = ptr;
        }

      }
      else
      {
        int cur_nelem = Idxs.Length;
        int cur_nd = 1;
        int cur_nnz = 0;
        int cur_ncodeatom = 0;

        // idxperm in xs holds, for each pick, the matching element row of the child, or -1.
        int idxperm = xs.Alloci32(Idxs.Length);
        int[] xs_i32 = xs.I32;

        for (int i = 0; i < Idxs.Length; ++i)
        {
          // bsearch in ws_i64[shape_base + nelem];
          int l = 0, r = nelem;
          // Lower-bound search: l ends at the first element whose position is not below Idxs[i]. A
          // match exists only when that position equals Idxs[i].
          while (l < r)
          {
            int m = (r + l) / 2;
            if (ws_i64[sp_base + m] >= Idxs[i])
              r = m;
            else
              l = m + 1;
          }

          // A position the sparse child does not store is marked -1 and yields an empty result
          // element.
          if (l < nelem && ws_i64[sp_base + l] == Idxs[i])
          {
            xs_i32[idxperm + i] = l;
            cur_nnz += ws_i32[ptr_base + l + 1] - ws_i32[ptr_base + l];
            if (ncodeatom > 0) cur_ncodeatom += ws_i32[codeptr_base + ws_i32[ptr_base + l + 1]] - ws_i32[codeptr_base + ws_i32[ptr_base + l]];
          }
          else
            xs_i32[idxperm + i] = -1;
        }


        rs.Alloc_expr(cur_nd, cur_nelem, cur_nnz, false, cur_ncodeatom);

        int rs_cof_base = rs.Cof_base;
        int rs_nidxs_base = rs.Nidxs_base;
        int rs_ptr_base = rs.Ptr_base;
        int rs_shape_base = rs.Shape_base;
        int rs_code_base = rs.Code_base;
        int rs_codeptr_base = rs.Codeptr_base;
        int rs_cconst_base = rs.Cconst_base;
        int[] rs_i32 = rs.I32;
        long[] rs_i64 = rs.I64;
        double[] rs_f64 = rs.F64;

        // idxperm contains the elements we need
        rs_i32[rs_shape_base] = Idxs.Length;
        rs_i32[rs_ptr_base] = 0;
        if (cur_ncodeatom > 0) rs_i32[rs_codeptr_base] = 0;
        int codeptr = 0, nnz_idx = 0;

          // ptr is also set for missing picks, so every result element has a valid, possibly empty
          // range.
          for (int i = 0; i < Idxs.Length; ++i)
            if (xs_i32[idxperm + i] >= 0)
            {
              int row = xs_i32[idxperm + i];
              for (int j = ws_i32[ptr_base + row], j_end = ws_i32[ptr_base + row + 1]; j < j_end; ++j)
              {
                rs_i64[rs_nidxs_base + nnz_idx] = ws_i64[nidxs_base + j];
                rs_f64[rs_cof_base + nnz_idx] = ws_f64[cof_base + j];

                if (ncodeatom > 0)
                {
                  // copy the code as well
                  for (int k = ws_i32[codeptr_base + j], k_end = ws_i32[codeptr_base + j + 1]; k < k_end; ++k)
                  {
                    rs_i32[rs_code_base + codeptr] = ws_i32[code_base + k];
                    rs_f64[rs_cconst_base + codeptr] = ws_f64[cconst_base + k];
                    ++codeptr;
                  }
                  rs_i32[rs_codeptr_base + nnz_idx + 1] = codeptr;
                }
                ++nnz_idx;
              }
              rs_i32[rs_ptr_base + i + 1] = nnz_idx;
            }
            else
              rs_i32[rs_ptr_base + i + 1] = nnz_idx;
      }

    }

    
    public override string ToString()
    {
      return "ExprPick()";
    }
  }
}
