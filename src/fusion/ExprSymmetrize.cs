/*
 * Builds the symmetric part of an expression over two equal-length dimensions: the result at each
 * position is half the entry there plus half the entry with those two coordinates swapped, while
 * diagonal positions, where both coordinates match, keep their entry once at full weight. Eval
 * evaluates the inner expression into ws and keeps scratch arrays in xs. It counts the result size
 * in one pass, then allocates on rs and fills in a second pass, with separate routes for sparse
 * and dense input. Halving scales coefficients and, where code exists, appends a multiply by 0.5
 * to each copied nonzero's code.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  public class ExprSymmetrize : BaseExpression
    {
      /// <summary>
      /// After construction Dim0 &lt;= Dim1, which the five-block split in Eval relies on.
      /// </summary>
      int Dim1;
      int Dim0;
      Expression Expr;
      /// <summary>
      /// Only orders the two dimensions; nothing is checked and the last argument is not read.
      /// </summary>
      public ExprSymmetrize(int dim0, int dim1, Expression expr, int unchecked_)
        : base(expr.GetShape())
      {
        Expr = expr;
        if (dim0 < dim1)
        {
          Dim0 = dim0;
          Dim1 = dim1;
        }
        else
        {
          Dim0 = dim1;
          Dim1 = dim0;
        }
      }
      /// <summary>
      /// Checks run after ordering, so (2,0) on shape (3,4,3) becomes Dim0=0, Dim1=2 and passes
      /// because both sizes are 3; negative, equal or out-of-range dimensions, or unequal sizes,
      /// throw DimensionError.
      /// </summary>
      public ExprSymmetrize(int dim0_, int dim1_, Expression expr)
        : this(dim0_, dim1_, expr, 1)
      {
        int[] shape = expr.GetShape();
        if (Dim0 < 0 || Dim0 == Dim1 || Dim1 >= shape.Length || shape[Dim0] != shape[Dim1])
          throw new DimensionError("Invalid dimension definitions");
      }
      public override void    Eval(WorkStack rs, WorkStack ws, WorkStack xs)
      {
        // The inner result is built with ws as its result stack, so the symmetrized result can be
        // allocated on rs while the inner data is still read from ws.
        Expr.Eval(ws, rs, xs);
        ws.Pop_expr();

        int   maxdim    = 0;
        int   nd        = ws.Nd;
        int   nnz       = ws.Nnz;
        int   nelem     = ws.Nelem;
        int   ncodeatom = ws.Ncodeatom;
        bool  hassp     = ws.Hassp;
        int   wshape    = ws.Shape_base;
        int   wptr      = ws.Ptr_base;
        int   wcode     = ws.Code_base;
        int   wcodeptr  = ws.Codeptr_base;
        int   wcconst   = ws.Cconst_base;
        int   wnidxs    = ws.Nidxs_base;
        int   wsp       = ws.Sp_base;
        int   wcof      = ws.Cof_base;
        int[]    wi = ws.I32;
        long[]   wl = ws.I64;
        double[] wf = ws.F64;

        for (int i = 0; i < nd; ++i)
          if (wi[wshape + i] > maxdim)
            maxdim = wi[wshape + i];

        // perm and perm2 alternate as radix-sort buffers, counts needs maxdim+1 slots since no
        // block digit exceeds maxdim, and tsp holds each element's transposed index.
        int perm   = xs.Alloci32(nelem);
        int perm2  = xs.Alloci32(nelem);
        int counts = xs.Alloci32(maxdim + 1);
        int tsp    = xs.Alloci64(nelem);
        int[]  xi = xs.I32;
        long[] xl = xs.I64;

        int rnelem = 0;
        int rnnz   = 0;
        int rncode = 0;

        // The shape is viewed as (pre, dim0, mid, dim1, post)
        int[]  dims    = new int[5] { 1, 1, 1, 1, 1 };
        // Row-major strides over the five blocks; e.g. shape (2,3,3) with dims 1 and 2 gives dims
        // [2,3,1,3,1] and strides [9,3,3,1,1].
        long[] strides = new long[5];
        for (int i = 0; i < Dim0; ++i) dims[0] *= wi[wshape + i];
        dims[1] = wi[wshape + Dim0];
        for (int i = Dim0 + 1; i < Dim1; ++i) dims[2] *= wi[wshape + i];
        dims[3] = wi[wshape + Dim1];
        for (int i = Dim1 + 1; i < nd; ++i) dims[4] *= wi[wshape + i];
        strides[4] = 1;
        for (int i = 1; i < 5; ++i)
          strides[4 - i] = strides[5 - i] * dims[5 - i];

        if (hassp)
        {
          // Radix sort the elements by their transposed index
          int cur = perm;
          for (int i = 0; i < nelem; ++i)
            xi[cur + i] = i;
          int other = perm2;
          int[] order = new int[] { 1, 2, 3, 0 };
          // Stable passes on digits i1, i2, i3, i0 sort by (i0,i3,i2,i1), the transposed index
          // minus its last block; starting from ascending sp order, ties keep ascending last-block
          // digits, so cur ends in ascending transposed order. A length-1 block has only digit 0,
          // so its pass is skipped.
          for (int pass = 0; pass < 4; ++pass)
          {
            long stride = strides[order[pass]];
            int  n      = dims[order[pass]];
            if (n > 1)
            {
              for (int i = 0; i < n + 1; ++i)
                xi[counts + i] = 0;
              // counts[v+1] tallies digit v, the prefix sum makes counts[v] the first slot for
              // digit v, and the scatter advances it so equal digits keep their order.
              for (int i = 0; i < nelem; ++i)
                xi[(int)(counts + wl[wsp + xi[cur + i]] / stride % n + 1)]++;
              for (int i = 0; i < n; ++i)
                xi[counts + i + 1] += xi[counts + i];
              for (int i = 0; i < nelem; ++i)
              {
                int  k = xi[cur + i];
                long v = wl[wsp + k] / stride % n;
                xi[other + xi[(int)(counts + v)]] = k;
                xi[(int)(counts + v)]++;
              }
              int tmp = cur;
              cur = other;
              other = tmp;
            }
          }

          for (int i = 0; i < nelem; ++i)
          {
            long idx = wl[wsp + i];
            // Swaps the digits of the two symmetric blocks: with the example strides, index 15,
            // i.e. (1,2,0), becomes 9+2*1+0*3 = 11, i.e. (1,0,2).
            xl[tsp + i] =
              idx / strides[0] % dims[0] * strides[0] +
              idx / strides[1] % dims[1] * strides[3] +
              idx / strides[2] % dims[2] * strides[2] +
              idx / strides[3] % dims[3] * strides[1] +
              idx / strides[4] % dims[4] * strides[4];
          }

          // Count the size of the result by merging the original and the transposed sparsity
          int oi = 0;
          int ti = 0;
          // Merges the ascending original and transposed index lists: an index on one side only
          // gives one halved row, a match between different rows gives both rows halved, and a row
          // matching itself is diagonal and kept once at full weight.
          while (oi < nelem || ti < nelem)
          {
            int tk = xi[cur + ti];
            if (oi < nelem && (ti == nelem || wl[wsp + oi] < xl[tsp + tk]))
            {
              rnnz += wi[wptr + oi + 1] - wi[wptr + oi];
              // A halved nonzero costs its own code plus two atoms for the appended CONST 0.5 and
              // MUL; a diagonal nonzero costs only its own code.
              if (ncodeatom > 0)
                rncode += wi[wcodeptr + wi[wptr + oi + 1]] - wi[wcodeptr + wi[wptr + oi]] + 2 * (wi[wptr + oi + 1] - wi[wptr + oi]);
              ++rnelem;
              ++oi;
            }
            else if (ti < nelem && (oi == nelem || wl[wsp + oi] > xl[tsp + tk]))
            {
              rnnz += wi[wptr + tk + 1] - wi[wptr + tk];
              if (ncodeatom > 0)
                rncode += wi[wcodeptr + wi[wptr + tk + 1]] - wi[wcodeptr + wi[wptr + tk]] + 2 * (wi[wptr + tk + 1] - wi[wptr + tk]);
              ++rnelem;
              ++ti;
            }
            else if (oi != tk)
            {
              rnnz += wi[wptr + oi + 1] - wi[wptr + oi];
              rnnz += wi[wptr + tk + 1] - wi[wptr + tk];
              if (ncodeatom > 0)
              {
                rncode += wi[wcodeptr + wi[wptr + oi + 1]] - wi[wcodeptr + wi[wptr + oi]] + 2 * (wi[wptr + oi + 1] - wi[wptr + oi]);
                rncode += wi[wcodeptr + wi[wptr + tk + 1]] - wi[wcodeptr + wi[wptr + tk]] + 2 * (wi[wptr + tk + 1] - wi[wptr + tk]);
              }
              ++rnelem;
              ++ti;
              ++oi;
            }
            else
            {
              rnnz += wi[wptr + oi + 1] - wi[wptr + oi];
              if (ncodeatom > 0)
                rncode += wi[wcodeptr + wi[wptr + oi + 1]] - wi[wcodeptr + wi[wptr + oi]];
              ++rnelem;
              ++ti;
              ++oi;
            }
          }

          // The fill loop must repeat the count loop's choices exactly; the nzi check afterwards
          // confirms the sizes agree.
          rs.Alloc_expr(nd, rnelem, rnnz, true, rncode);
          int rptr     = rs.Ptr_base;
          int rnidxs   = rs.Nidxs_base;
          int rshape   = rs.Shape_base;
          int rsp      = rs.Sp_base;
          int rcof     = rs.Cof_base;
          int rcode    = rs.Code_base;
          int rcodeptr = rs.Codeptr_base;
          int rcconst  = rs.Cconst_base;
          int[]    ri = rs.I32;
          long[]   rl = rs.I64;
          double[] rf = rs.F64;

          for (int i = 0; i < nd; ++i)
            ri[rshape + i] = wi[wshape + i];
          ri[rptr] = 0;
          if (rncode > 0)
            ri[rcodeptr] = 0;

          int nzi   = 0;
          int codei = 0;
          int elmi  = 0;
          oi = 0;
          ti = 0;
          while (oi < nelem || ti < nelem)
          {
            int  tk   = xi[cur + ti];
            int  row0 = -1;
            int  row1 = -1;
            bool half = true;
            long idx;
            if (oi < nelem && (ti == nelem || wl[wsp + oi] < xl[tsp + tk]))
            {
              row0 = oi;
              idx  = wl[wsp + oi];
              ++oi;
            }
            else if (ti < nelem && (oi == nelem || wl[wsp + oi] > xl[tsp + tk]))
            {
              row0 = tk;
              idx  = xl[tsp + tk];
              ++ti;
            }
            else if (oi != tk)
            {
              row0 = oi;
              row1 = tk;
              idx  = wl[wsp + oi];
              ++ti;
              ++oi;
            }
            else
            {
              row0 = oi;
              half = false;
              idx  = wl[wsp + oi];
              ++ti;
              ++oi;
            }

            for (int r = 0; r < 2; ++r)
            {
              int srow = r == 0 ? row0 : row1;
              if (srow < 0) continue;
              for (int k = wi[wptr + srow], ke = wi[wptr + srow + 1]; k < ke; ++k)
              {
                rl[rnidxs + nzi] = wl[wnidxs + k];
                // Halving goes into the coefficient and, when code exists, into the code as a
                // trailing multiply by 0.5.
                rf[rcof + nzi]   = half ? wf[wcof + k] * 0.5 : wf[wcof + k];
                if (rncode > 0)
                {
                  for (int c = wi[wcodeptr + k], ce = wi[wcodeptr + k + 1]; c < ce; ++c)
                  {
                    ri[rcode + codei]   = wi[wcode + c];
                    rf[rcconst + codei] = wf[wcconst + c];
                    ++codei;
                  }
                  if (half)
                  {
                    ri[rcode + codei]   = ExprCode.CONST;
                    rf[rcconst + codei] = 0.5;
                    ++codei;
                    ri[rcode + codei]   = ExprCode.MUL;
                    ++codei;
                  }
                  ri[rcodeptr + nzi + 1] = codei;
                }
                ++nzi;
              }
            }
            rl[rsp + elmi] = idx;
            ri[rptr + elmi + 1] = nzi;
            ++elmi;
          }
          if (nzi != rnnz)
            throw new UnexpectedError("Internal: Invalid nzi");
        }
        else
        {
          // Dense input stores every position, so nelem is unchanged; counting every row twice, at
          // its own and its mirror position, each time with two extra code atoms, gives 2*nnz
          // nonzeros and 2*ncodeatom+4*nnz atoms before the diagonal correction.
          rnelem = nelem;
          rnnz   = nnz * 2;
          rncode = ncodeatom > 0 ? 2 * ncodeatom + 4 * nnz : 0;
          // Diagonal entries are taken once only
          for (int i0 = 0; i0 < dims[0]; ++i0)
            for (int i2 = 0; i2 < dims[2]; ++i2)
              for (int i4 = 0; i4 < dims[4]; ++i4)
                for (int i1 = 0; i1 < dims[1]; ++i1)
                {
                  // Diagonal position with i3 = i1: its row appears only once and without extra
                  // code, so one copy and 4 atoms per nonzero are taken back off.
                  long k = strides[0] * i0 + strides[1] * i1 + strides[2] * i2 + strides[3] * i1 + strides[4] * i4;
                  int  rownnz = wi[(int)(wptr + k + 1)] - wi[(int)(wptr + k)];
                  rnnz -= rownnz;
                  if (ncodeatom > 0)
                    rncode -= wi[wcodeptr + wi[(int)(wptr + k + 1)]] - wi[wcodeptr + wi[(int)(wptr + k)]] + 4 * rownnz;
                }

          rs.Alloc_expr(nd, rnelem, rnnz, false, rncode);
          int rptr     = rs.Ptr_base;
          int rshape   = rs.Shape_base;
          int rcode    = rs.Code_base;
          int rcodeptr = rs.Codeptr_base;
          int rnidxs   = rs.Nidxs_base;
          int rsp      = rs.Sp_base;
          int rcof     = rs.Cof_base;
          int rcconst  = rs.Cconst_base;
          int[]    ri = rs.I32;
          long[]   rl = rs.I64;
          double[] rf = rs.F64;

          int nzi   = 0;
          int elmi  = 0;
          int codei = 0;
          for (int i = 0; i < nd; ++i)
            ri[rshape + i] = wi[wshape + i];
          ri[rptr] = 0;
          if (rncode > 0)
            ri[rcodeptr] = 0;

          int src = 0;
          for (int i0 = 0; i0 < dims[0]; ++i0)
            for (int i1 = 0; i1 < dims[1]; ++i1)
              for (int i2 = 0; i2 < dims[2]; ++i2)
                for (int i3 = 0; i3 < dims[3]; ++i3)
                  for (int i4 = 0; i4 < dims[4]; ++i4)
                  {
                    int  row0 = src;
                    int  row1 = -1;
                    // The mirror swaps i1 and i3, and i4 is added directly since its stride is 1;
                    // e.g. shape (2,2) over dims 0 and 1 has strides [4,2,2,1,1], so position
                    // (0,1), src 1, pairs with row 2, i.e. (1,0).
                    bool half = i1 != i3;
                    if (half)
                      row1 = (int)(i0 * strides[0] + i3 * strides[1] + i2 * strides[2] + i1 * strides[3] + i4);

                    for (int r = 0; r < 2; ++r)
                    {
                      int srow = r == 0 ? row0 : row1;
                      if (srow < 0) continue;
                      for (int k = wi[wptr + srow], ke = wi[wptr + srow + 1]; k < ke; ++k)
                      {
                        rl[rnidxs + nzi] = wl[wnidxs + k];
                        rf[rcof + nzi]   = half ? wf[wcof + k] * 0.5 : wf[wcof + k];
                        if (rncode > 0)
                        {
                          for (int c = wi[wcodeptr + k], ce = wi[wcodeptr + k + 1]; c < ce; ++c)
                          {
                            ri[rcode + codei]   = wi[wcode + c];
                            rf[rcconst + codei] = wf[wcconst + c];
                            ++codei;
                          }
                          if (half)
                          {
                            ri[rcode + codei]   = ExprCode.CONST;
                            rf[rcconst + codei] = 0.5;
                            ++codei;
                            ri[rcode + codei]   = ExprCode.MUL;
                            ++codei;
                          }
                          ri[rcodeptr + nzi + 1] = codei;
                        }
                        ++nzi;
                      }
                    }
                    ri[rptr + elmi + 1] = nzi;
                    ++src;
                    ++elmi;
                  }
          if (nzi != rnnz)
            throw new UnexpectedError("Internal: Invalid nnz");
          if (elmi != rnelem)
            throw new UnexpectedError("Internal: Invalid nelem");
        }
        // Frees the scratch space, re-reads the result header and checks that ptr starts at 0 and
        // ends at nnz.
        xs.Clear();
        rs.Peek_expr();
        if (rs.Nnz != rs.I32[rs.Ptr_base + rs.Nelem])
          throw new UnexpectedError("Internal: Invalid ptr");
        if (rs.I32[rs.Ptr_base] != 0)
          throw new UnexpectedError("Internal: Invalid ptr");
      }
      public override string ToString()
      {
        return (new StringBuffer()).A("ExprSymmetrize(symdim=(").A(Dim0).A(",").A(Dim1).A("),").A(Expr.ToString()).A(")").ToString();
      }
    }
}
