/*
 * Takes the box between First (inclusive) and Last (exclusive) in each dimension of a child
 * expression. MakeShape checks the bounds at construction and gives the result shape Last-First.
 * Eval evaluates the child into ws and decodes each element's row-major position into coordinates.
 * It counts the elements, terms and code atoms inside the box, allocates rs, and copies those
 * elements with positions re-encoded relative to the box. Dense children are walked by element
 * number, sparse ones through their position list.
 */
namespace evnerel.fusion
{
  public sealed class ExprSlice : BaseExpression
  {
    private int[] Last, First;
    private Expression Expr;
    
    public ExprSlice(Expression expr, int[] first, int[] last) : base(MakeShape(expr.GetShape(), first, last))
    {
      this.Expr = expr;
      this.First = first;
      this.Last = last;  
    }

    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      Expr.Eval(ws, rs, xs);
      ws.Pop_expr();

      int nd = ws.Nd;
      int nelem = ws.Nelem;
      int nnz = ws.Nnz;
      int ncodeatom = ws.Ncodeatom;
      bool hassp = ws.Hassp;

      int shape_base = ws.Shape_base;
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

      // Create a "shape slicing" index
      long[] shp_slicemap = new long[nd];
      // Row-major strides of the child's shape, where coordinate d of position p is (p/stride[d])
      // % shape[d]. Example: shape {2,3} gives strides {3,1}, and position 5 gives (1,2).
      shp_slicemap[nd - 1] = 1;
      for (int d = 1; d < nd; ++d)
        shp_slicemap[nd - d - 1] = shp_slicemap[nd - d] * ws_i32[shape_base + nd - d];

      int cur_nnz = 0, cur_nelem = 0, cur_ncodeatom = 0;
      if (hassp)
        for (int i = 0; i < nelem; ++i)
        {
          bool iscont = true;
          for (int d = 0; d < nd; ++d)
          {
            long pidx = (ws_i64[sp_base + i] / shp_slicemap[d]) % ws_i32[shape_base + d];
            iscont = iscont && (pidx >= First[d] && pidx < Last[d]);
          }
          if (iscont)
          {
            cur_nnz += ws_i32[ptr_base + i + 1] - ws_i32[ptr_base + i];
            if (ncodeatom > 0) cur_ncodeatom += ws_i32[codeptr_base + ws_i32[ptr_base + i + 1]] - ws_i32[codeptr_base + ws_i32[ptr_base + i]];
            cur_nelem++;
          }
        }
      else
      {
        // A dense child gives a dense box, so the element count is the product of the extents,
        // including elements with no terms.
        cur_nelem = 1;
        for (int d = 0; d < nd; ++d)
          cur_nelem *= Last[d] - First[d];
        for (int i = 0; i < nelem; ++i)
        {
          bool iscont = true;
          for (int d = 0; d < nd; ++d)
          {
            long pidx = (i / shp_slicemap[d]) % ws_i32[shape_base + d];
            iscont = iscont && (pidx >= First[d] && pidx < Last[d]);
          }
          if (iscont)
          {
            cur_nnz += ws_i32[ptr_base + i + 1] - ws_i32[ptr_base + i];
            if (ncodeatom > 0) cur_ncodeatom += ws_i32[codeptr_base + ws_i32[ptr_base + i + 1]] - ws_i32[codeptr_base + ws_i32[ptr_base + i]];
          }
        }
      }

      int[] shape_slice = new int[nd];
      for (int d = 0; d < nd; ++d)
        shape_slice[d] = Last[d] - First[d];
      // The result is sparse only when fewer elements were found than the box size. A sparse child
      // whose stored elements number as many as the box size gives a dense result.
      bool cursp = cur_nelem < Set.Size(shape_slice);
      rs.Alloc_expr(nd, cur_nelem, cur_nnz, cursp, cur_ncodeatom);
      int rs_shape_base = rs.Shape_base;
      int rs_cof_base = rs.Cof_base;
      int rs_nidxs_base = rs.Nidxs_base;
      // A dense result gets no sparsity list, but the sparse-child loop still writes positions. A
      // temporary int64 area takes those writes and is popped at the end.
      int rs_sp_base = cursp ? rs.Sp_base : rs.Alloci64(cur_nelem);
      int rs_ptr_base = rs.Ptr_base;
      int rs_code_base = rs.Code_base;
      int rs_codeptr_base = rs.Codeptr_base;
      int rs_cconst_base = rs.Cconst_base;

      int[] rs_i32 = rs.I32;
      long[] rs_i64 = rs.I64;
      double[] rs_f64 = rs.F64;

      // initialize output
      for (int i = 0; i < nd; ++i) rs_i32[rs_shape_base + i] = shape_slice[i];
      rs_i32[rs_ptr_base + 0] = 0;
      if (cur_ncodeatom > 0) rs_i32[rs_codeptr_base + 0] = 0;

      // Create a "shape slicing" index
      long[] shp_slicemap2 = new long[nd];
      // Strides of the box shape re-encode coordinates relative to First. Example: First {0,1} and
      // Last {2,3} on shape {2,3} give box shape {2,2} and strides {2,1}, so coordinate (1,2)
      // becomes (1,1), which is position 3.
      shp_slicemap2[nd - 1] = 1;
      for (int d = 1; d < nd; ++d)
        shp_slicemap2[nd - d - 1] = shp_slicemap2[nd - d] * shape_slice[nd - d];

      int ptr_i = 0;
      int code_new = 0;
      int nnz_new = 0;

      if (hassp)
      {
        int[] pidxsv = new int[nd];
        for (int i = 0; i < nelem; ++i)
        {
          bool iscont = true;
          for (int d = 0; d < nd; ++d)
          {
            pidxsv[d] = (int)((ws_i64[sp_base + i]  / shp_slicemap[d]) % ws_i32[shape_base + d]);
            iscont = iscont && (pidxsv[d] >= First[d] && pidxsv[d] < Last[d]);
          }
          if (iscont)
          {
            int ptr_from = ws_i32[ptr_base + i];
            int ptr_to = ws_i32[ptr_base + i + 1];
            for (; ptr_from < ptr_to; ++ptr_from)
            {
              rs_i64[rs_nidxs_base + nnz_new] = ws_i64[nidxs_base + ptr_from];
              rs_f64[rs_cof_base + nnz_new] = ws_f64[cof_base + ptr_from];
              if (ncodeatom > 0)
              {
                for (int codeptr_i = ws_i32[codeptr_base + ptr_from], codeptr_to = ws_i32[codeptr_base + ptr_from + 1];
                  codeptr_i < codeptr_to;
                  ++codeptr_i)
                {
                  rs_i32[rs_code_base + code_new] = ws_i32[code_base + codeptr_i];
                  rs_f64[rs_cconst_base + code_new] = ws_f64[cconst_base + codeptr_i];
                  ++code_new;
                }
                // codeptr for each copied term is the running atom count, so atoms stay attached
                // to their term.
                rs_i32[rs_codeptr_base + nnz_new + 1] = code_new;
              }
              ++nnz_new;
            }
            long sp_val = 0;
            for (int d = 0; d < nd; ++d) sp_val += shp_slicemap2[d] * (pidxsv[d] - First[d]);
            rs_i64[rs_sp_base + ptr_i] = sp_val;
            rs_i32[rs_ptr_base + ptr_i + 1] = nnz_new;
            ++ptr_i;
          }
        }
      }
      else
        for (int i = 0; i < nelem; ++i)
        {
          // Source elements are visited in row-major order, which is also the box's row-major
          // order. Only terms, ptr and code are written here.
          bool iscont = true;
          for (int d = 0; d < nd; ++d)
          {
            long pidx = (i / shp_slicemap[d]) % ws_i32[shape_base + d];
            iscont = iscont && (pidx >= First[d] && pidx < Last[d]);
          }
          if (iscont)
          {
            int ptr_from = ws_i32[ptr_base + i];
            int ptr_to = ws_i32[ptr_base + i + 1];
            for (; ptr_from < ptr_to; ++ptr_from)
            {
              rs_i64[rs_nidxs_base + nnz_new] = ws_i64[nidxs_base + ptr_from];
              rs_f64[rs_cof_base + nnz_new] = ws_f64[cof_base + ptr_from];
              if (ncodeatom > 0)
              {
                for (int codeptr_i = ws_i32[codeptr_base + ptr_from], codeptr_to = ws_i32[codeptr_base + ptr_from + 1];
                  codeptr_i < codeptr_to;
                  ++codeptr_i)
                {
                  rs_i32[rs_code_base + code_new] = ws_i32[code_base + codeptr_i];
                  rs_f64[rs_cconst_base + code_new] = ws_f64[cconst_base + codeptr_i];
                  ++code_new;
                }
                rs_i32[rs_codeptr_base + nnz_new + 1] = code_new;
              }
              ++nnz_new;
            }
            rs_i32[rs_ptr_base + ptr_i + 1] = nnz_new;
            ++ptr_i;
          }
        }

      // Releases the temporary position area taken when the result is dense.
      if (!cursp)
        rs.Popi64(cur_nelem);
    }


    /// <summary>
    /// Requires matching lengths and 0 &lt;= first &lt;= last &lt;= shape in each dimension. An
    /// empty extent is allowed and gives a dimension of size zero.
    /// </summary>
    private static int[] MakeShape(int[] shape, int[] first, int[] last)
    {
      if (shape.Length != first.Length || shape.Length != last.Length)
        throw new LengthError("Invalid or mismatching index lengths");
      for (int i = 0; i < shape.Length; ++i)
        if (first[i] < 0 || last[i] < first[i] || last[i] > shape[i])
          throw new IndexError("Slice is out of bounds");

      int[] res = new int[shape.Length];
      for (int i = 0; i < shape.Length; ++i)
        res[i] = last[i] - first[i];
      return res;
    }
    
    override public string ToString()
    {
      // Prints one first:last range per dimension, followed by the child's text.
      evnerel.fusion.Utils.StringBuffer sb = new evnerel.fusion.Utils.StringBuffer().A("ExprSlice([").A(First[0]).A(":").A(Last[0]);
      for (int i = 1; i < First.Length; ++i)
        sb.A(",").A(First[i]).A(":").A(Last[i]);
      sb.A("],").A(Expr.ToString()).A(")");
      return sb.ToString();

    }
  }

}
