using evnerel.fusion.Utils;
namespace evnerel.fusion
{
  /// <summary>
  /// Matrix product P*E of a two-dimensional Parameter P (m-by-k) and a two-dimensional
  /// expression E (k-by-n); the result is m-by-n.
  /// </summary>
  public sealed class ExprMulParamLeft : BaseExpression
  {
    private Expression E;
    private Parameter P;

    public ExprMulParamLeft(Parameter p, Expression e) : base(new int[] { p.GetDim(0), e.GetDim(1) })
    {
      P = p; E = e;
      if (p.GetND() != 2 || e.GetND() != 2 || p.GetDim(1) != e.GetDim(0))
        throw new DimensionError("Invalid operand dimensions for multiplication");
    }

    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      Eval_product(true, P, E, rs, ws, xs);
    }

    /// <summary>
    /// Pushes P*E (left) or E*P (!left). Element (i,j) of the result holds, for every inner index
    /// k where both P's nonzero and E's element exist, each term of E's element with cof 0 and the
    /// code "2 cof; [E's code; 3]; 1 pidx; 5", i.e. (cof + E's code) * P[.,.], as the neighbouring
    /// parameter products emit it. An element is present when at least one such pair exists; the
    /// result is sparse when some of the m*n elements are missing.
    /// </summary>
    internal static void Eval_product(bool left, Parameter P, Expression E, WorkStack rs, WorkStack ws, WorkStack xs)
    {
      E.Eval(ws, rs, xs); ws.Pop_expr();
      int[] wi = ws.I32; long[] wl = ws.I64; double[] wf = ws.F64;
      int ncodeatom = ws.Ncodeatom, ptrb = ws.Ptr_base, spb = ws.Sp_base, idxb = ws.Nidxs_base,
          cofb = ws.Cof_base, cconstb = ws.Cconst_base, codeptrb = ws.Codeptr_base, codeb = ws.Code_base;
      bool hassp = ws.Hassp;
      // The evaluated shape is checked again; the constructor only saw the declared one.
      if (ws.Nd != 2 || (left ? wi[ws.Shape_base] != P.GetDim(1) : wi[ws.Shape_base + 1] != P.GetDim(0)))
        throw new DimensionError("Invalid operand dimensions for multiplication");
      int erows = wi[ws.Shape_base], ecols = wi[ws.Shape_base + 1], prows = P.GetDim(0), pcols = P.GetDim(1);
      int m = left ? prows : erows, K = left ? pcols : ecols, n = left ? ecols : pcols;

      int numpnz = P.GetNumNonzero(), nelem = ws.Nelem;
      int psp = xs.Alloci64(numpnz), pidx = xs.Alloci32(numpnz), prow = xs.Alloci32(prows + 1),
          erow = xs.Alloci32(erows + 1), cnt = xs.Alloci32(n), cod = xs.Alloci32(n);
      int[] xi = xs.I32; long[] xl = xs.I64;
      P.GetSp(xl, psp); P.GetAllIndexes(xi, pidx);
      // Row pointers of P's nonzeros and E's elements; both are sorted row-major, so each row is
      // one contiguous run.
      for (int r = 0; r <= prows; ++r) xi[prow + r] = 0;
      for (int r = 0; r <= erows; ++r) xi[erow + r] = 0;
      for (int q = 0; q < numpnz; ++q) xi[prow + (int)(xl[psp + q] / pcols) + 1]++;
      for (int e = 0; e < nelem; ++e) xi[erow + (int)((hassp ? wl[spb + e] : e) / ecols) + 1]++;
      for (int r = 0; r < prows; ++r) xi[prow + r + 1] += xi[prow + r];
      for (int r = 0; r < erows; ++r) xi[erow + r + 1] += xi[erow + r];

      int[] ri = null; long[] rl = null; double[] rf = null;
      int rptrb = 0, rspb = 0, ridxb = 0, rcofb = 0, rcconstb = 0, rcodeptrb = 0, rcodeb = 0;
      // Visits the pairs (P nonzero q, E element e) of result row i. Counting sets cnt[j]/cod[j]
      // to the terms/atoms of element j (cnt[j] = -1: absent); writing emits them at the offsets
      // cnt[j]/cod[j] and advances these.
      void Row(int i, bool write)
      {
        if (!write)
          for (int j = 0; j < n; ++j) { xi[cnt + j] = -1; xi[cod + j] = 0; }
        for (int a = xi[(left ? prow : erow) + i], a1 = xi[(left ? prow : erow) + i + 1]; a < a1; ++a)
        {
          int k = (int)((left ? xl[psp + a] : (hassp ? wl[spb + a] : a)) % K);
          for (int b = xi[(left ? erow : prow) + k], b1 = xi[(left ? erow : prow) + k + 1]; b < b1; ++b)
          {
            int q = left ? a : b, e = left ? b : a;
            int j = (int)((left ? (hassp ? wl[spb + b] : b) : xl[psp + b]) % n);
            int t0 = wi[ptrb + e], t1 = wi[ptrb + e + 1];
            if (!write)
            {
              xi[cnt + j] = (xi[cnt + j] < 0 ? 0 : xi[cnt + j]) + t1 - t0;
              xi[cod + j] += ncodeatom > 0 ? wi[codeptrb + t1] - wi[codeptrb + t0] + 4 * (t1 - t0) : 3 * (t1 - t0);
              continue;
            }
            for (int t = t0; t < t1; ++t)
            {
              int o = xi[cnt + j]++, c = xi[cod + j];
              rl[ridxb + o] = wl[idxb + t];
              rf[rcofb + o] = 0.0;
              ri[rcodeb + c] = ExprCode.CONST; rf[rcconstb + c++] = wf[cofb + t];
              if (ncodeatom > 0)
              {
                for (int s = wi[codeptrb + t]; s < wi[codeptrb + t + 1]; ++s)
                { ri[rcodeb + c] = wi[codeb + s]; rf[rcconstb + c++] = wf[cconstb + s]; }
                ri[rcodeb + c++] = (int)ExprOpCode.ADD;
              }
              ri[rcodeb + c] = (int)ExprOpCode.PARAMREF; rf[rcconstb + c++] = xi[pidx + q];
              ri[rcodeb + c++] = ExprCode.MUL;
              ri[rcodeptrb + o + 1] = xi[cod + j] = c;
            }
          }
        }
      }

      int rnel = 0, rnnz = 0, rncode = 0;
      for (int i = 0; i < m; ++i)
      {
        Row(i, false);
        for (int j = 0; j < n; ++j)
          if (xi[cnt + j] >= 0) { ++rnel; rnnz += xi[cnt + j]; rncode += xi[cod + j]; }
      }
      bool rhassp = rnel < (long)m * n;
      rs.Alloc_expr(2, rnel, rnnz, rhassp, rncode);
      ri = rs.I32; rl = rs.I64; rf = rs.F64;
      rptrb = rs.Ptr_base; rspb = rs.Sp_base; ridxb = rs.Nidxs_base; rcofb = rs.Cof_base;
      rcconstb = rs.Cconst_base; rcodeptrb = rs.Codeptr_base; rcodeb = rs.Code_base;
      ri[rs.Shape_base] = m; ri[rs.Shape_base + 1] = n;
      ri[rptrb] = 0;
      if (rncode > 0) ri[rcodeptrb] = 0;

      int nel = 0, nnz = 0, ncode = 0;
      for (int i = 0; i < m; ++i)
      {
        Row(i, false);
        // Turn the counts into start offsets, then fill the row.
        for (int j = 0; j < n; ++j)
          if (xi[cnt + j] >= 0)
          {
            int c = xi[cnt + j], d = xi[cod + j];
            xi[cnt + j] = nnz; xi[cod + j] = ncode;
            nnz += c; ncode += d;
            if (rhassp) rl[rspb + nel] = (long)i * n + j;
            ri[rptrb + ++nel] = nnz;
          }
        Row(i, true);
      }
      xs.Clear();
    }

    public override string ToString()
    {
      return new StringBuffer().A("ExprMulParamLeft(").A(P.ToString()).A(",").A(E.ToString()).A(")").ToString();
    }
  }
}
