/*
 * Builds the weighted sum M1·E1 + M2·E2 of two expressions that have the same shape. The
 * constructor checks that the shapes match. Eval evaluates both operands onto the work stack, pops
 * their row-compressed term data and writes one combined expression onto the result stack. Each
 * output element lists its E1 terms scaled by M1 together with its E2 terms scaled by M2, and no
 * two terms are ever combined, so the output nnz is always the sum of both operands' nnz. Eval
 * picks one of three layouts: both operands dense, exactly one sparse, or both sparse, where the
 * last merges two sorted sparsity lists.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  /// <summary>
  /// The operands and factors are assigned only in the constructor; Eval and ToString only read
  /// them.
  /// </summary>
  public sealed class ExprAdd : BaseExpression
  {
    /// <summary>
    /// Factor applied to every coefficient of E2; when code is stored, it also follows each of E2's
    /// terms as a CONST atom.
    /// </summary>
    private double M2;
    /// <summary>
    /// Factor applied to every coefficient of E1; when code is stored, it also follows each of E1's
    /// terms as a CONST atom.
    /// </summary>
    private double M1;

    /// <summary>
    /// E1 is evaluated first, so in Eval its result is the second one popped and lands in the r*
    /// variables.
    /// </summary>
    private Expression E2;
    private Expression E1;

    /// <summary>
    /// The base shape is taken from e1, and e2 must match it in rank and in every dimension, or
    /// DimensionError is thrown. For example, shapes [3,2] and [2,3] have the same rank but fail on
    /// dimension 0.
    /// </summary>
    public ExprAdd(Expression e1, Expression e2, double m1, double m2) : base (e1.GetShape())
    {
      this.E1 = e1; this.E2 = e2;
      this.M1 = m1; this.M2 = m2;

      if (e1.GetND() != e2.GetND()) throw new DimensionError("Mismatching operand shapes");
      for (int i = 0, n = e1.GetND(); i < n; ++i)
        if (e1.GetDim(i) != e2.GetDim(i)) throw new DimensionError("Mismatching operand shapes");
    }

    /// <summary>
    /// The children get ws as their result stack, while this node's result goes to rs and xs is
    /// passed through unchanged. Because E1 is pushed before E2, the first Pop_expr yields E2 (the
    /// l* locals) and the second yields E1 (the r* locals).
    /// </summary>
    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      E1.Eval(ws, rs, xs);
      E2.Eval(ws, rs, xs);

      // Each pop exposes the popped expression through ws's properties, so every field is copied
      // into locals before the second pop replaces them. The popped data is still read from ws's
      // arrays below.
      ws.Pop_expr();
      int lnd = ws.Nd,
          lshp = ws.Shape_base,
          lnelem = ws.Nelem,
          lnnz = ws.Nnz,
          lcodei = ws.Ncodeatom;
      bool lhassp = ws.Hassp;
      int lptr = ws.Ptr_base,
          lsp = ws.Sp_base,
          lidxs = ws.Nidxs_base,
          lcof = ws.Cof_base,
          lcodeatom = ws.Code_base,
          lcodeptr = ws.Codeptr_base,
          lcconst = ws.Cconst_base;
      ws.Pop_expr();
      int rnd = ws.Nd,
          rshp = ws.Shape_base,
          rnelem = ws.Nelem,
          rnnz = ws.Nnz,
          rcodei = ws.Ncodeatom;
      bool rhassp = ws.Hassp;
      int rptr = ws.Ptr_base,
          rsp = ws.Sp_base,
          ridxs = ws.Nidxs_base,
          rcof = ws.Cof_base,
          rcodeatom = ws.Code_base,
          rcodeptr = ws.Codeptr_base,
          rcconst = ws.Cconst_base;

      // Both operands live in these same arrays; every r* and l* offset indexes into them.
      int[] I32 = ws.I32;
      long[] I64 = ws.I64;
      double[] F64 = ws.F64;

      // If either operand has code, every output term gets code, including the terms of an operand
      // that has none.
      bool storecode = rcodei > 0 || lcodei > 0;

      // The copy below indexes by the evaluated shapes, so they are compared here as well as in
      // the constructor.
      if (rnd != lnd) throw new DimensionError("Mismatching operand shapes");
      for (int i = 0; i < rnd; ++i)
        if (I32[rshp + i] != I32[lshp + i])
          throw new DimensionError("Mismatching operand shapes");

      // Both dense: the two operands have the same elements in the same order, so output row i is
      // row i of E1 followed by row i of E2.
      if (!rhassp && !lhassp)
      {
        int nelem = rnelem;
        int nnz = rnnz + lnnz;
        int codei = 0;

        // For an operand with code, each term copies its own atoms and adds two more (CONST with
        // the factor, then MUL). For an operand without code, each term gets one CONST with
        // constant 0. For example, E1 with 3 terms and 4 atoms plus E2 with 2 terms and no code
        // gives 4+2*3 + 2 = 12.
        if (storecode)
        {
          codei += rcodei > 0
            ? rcodei + 2 * rnnz
            : rnnz;
          codei += lcodei > 0
            ? lcodei + 2 * lnnz
            : lnnz;
        }

        int nd = rnd;

        // The result is dense, holds every term of both operands, and gets code space only when
        // codei is positive.
        rs.Alloc_expr(nd, nelem, nnz, false, codei);

        int rshp_, rptr_, rsp_, ridxs_, rcof_, rcodeatom_, rcodeptr_, rcconst_;
        rshp_ = rs.Shape_base;
        rptr_ = rs.Ptr_base;
        rsp_ = rs.Sp_base;
        ridxs_ = rs.Nidxs_base;
        rcof_ = rs.Cof_base;
        rcodeatom_ = rs.Code_base;
        rcodeptr_ = rs.Codeptr_base;
        rcconst_ = rs.Cconst_base;
        int[] I32_ = rs.I32;
        long[] I64_ = rs.I64;
        double[] F64_ = rs.F64;

        for (int i = 0; i < nd; ++i)
          I32_[rshp_ + i] = I32[rshp + i];

        int code_ = 0;
        int nnz_ = 0;

        // Code pointers use the same prefix layout as row pointers: entry k+1 is the end of term
        // k's atoms, so entry 0 must be zero.
        if (codei > 0)
          I32_[rcodeptr_] = 0;

        // Row pointers are a running total: entry row+1 receives nnz_ after that row. For example,
        // rows with 2 and 1 terms give 0, 2, 3.
        I32_[rptr_] = 0;

        for (int row = 0; row < nelem; ++row)
        {
          for (int ri = I32[rptr + row], riE = I32[rptr + row + 1]; ri < riE; ++ri)
          {
            /* right term in row */
            I64_[ridxs_ + nnz_] = I64[ridxs + ri];
            // Only the coefficient is scaled; the variable index is copied unchanged.
            F64_[rcof_ + nnz_] = F64[rcof + ri] * M1;

            if (rcodei > 0)
            {
              // The source codeptr gives this term's atom range [start, end), which is copied as a
              // block.
              for (int j = I32[rcodeptr + ri], jE = I32[rcodeptr + ri + 1]; j < jE; ++j)
              {
                I32_[rcodeatom_ + code_] = I32[rcodeatom + j];
                F64_[rcconst_ + code_] = F64[rcconst + j];
                ++code_;
              }
              // The term's stored code is followed by CONST carrying the factor, then MUL.
              // This keeps the code consistent with the scaled coefficient written above.
              I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = M1;
              I32_[rcodeatom_ + code_++] = ExprCode.MUL;
              I32_[rcodeptr_ + nnz_ + 1] = code_;
            }
            else if (codei > 0)
            {
              // A term from an operand without code gets a single CONST atom with constant 0. This
              // is the one atom per term counted in codei.
              I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
              I32_[rcodeptr_ + nnz_ + 1] = code_;
            }

            ++nnz_;
          }

          // Within each output row, E2's terms follow E1's.
          for (int li = I32[lptr + row], liE = I32[lptr + row + 1]; li < liE; ++li)
          {
            /* left term in row */
            I64_[ridxs_ + nnz_] = I64[lidxs + li];
            F64_[rcof_ + nnz_] = F64[lcof + li] * M2;

            if (lcodei > 0)
            {
              for (int i = I32[lcodeptr + li], iE = I32[lcodeptr + li + 1]; i < iE; ++i)
              {
                I32_[rcodeatom_ + code_] = I32[lcodeatom + i];
                F64_[rcconst_ + code_] = F64[lcconst + i];
                ++code_;
              }
              I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = M2;
              I32_[rcodeatom_ + code_++] = ExprCode.MUL;
              I32_[rcodeptr_ + nnz_ + 1] = code_;
            }
            else if (codei > 0)
            {
              I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
              I32_[rcodeptr_ + nnz_ + 1] = code_;
            }

            ++nnz_;
          }

          I32_[rptr_ + row + 1] = nnz_;
        }
      }
      else if (!rhassp || !lhassp)
      {
        /* make the left operand the sparse one */
        if (!lhassp)
        {
          // Exactly one operand is sparse here. If it is E1, this swap points the l* locals at the
          // sparse E1 and the r* locals at the dense E2. Shape and rank are not swapped because
          // the two shapes are equal.
          int tnelem = lnelem, tnnz = lnnz, tptr = lptr, tsp = lsp, tidxs = lidxs,
              tcodei = lcodei, tcodeptr = lcodeptr, tcodeatom = lcodeatom, tcconst = lcconst, tcof = lcof;
          lnelem = rnelem; lnnz = rnnz; lptr = rptr; lsp = rsp; lidxs = ridxs;
          lcodei = rcodei; lcodeptr = rcodeptr; lcodeatom = rcodeatom; lcconst = rcconst; lcof = rcof;
          rnelem = tnelem; rnnz = tnnz; rptr = tptr; rsp = tsp; ridxs = tidxs;
          rcodei = tcodei; rcodeptr = tcodeptr; rcodeatom = tcodeatom; rcconst = tcconst; rcof = tcof;
        }

        // rhassp still holds the flag from before the swap. So if E1 was sparse and moved to the
        // l* side, r_m becomes M2 and l_m becomes M1, and each factor stays with its own operand.
        double r_m = !rhassp ? M1 : M2;
        double l_m = !rhassp ? M2 : M1;

        int nelem = rnelem;
        int nnz = rnnz + lnnz;
        int nd = rnd;
        // When an operand has no code its atom count is 0, so this total equals the both-dense
        // formula, and it stays 0 when neither operand has code.
        int codei = rcodei + lcodei;

        if (storecode)
        {
          codei += rcodei > 0 ? 2 * rnnz : rnnz;
          codei += lcodei > 0 ? 2 * lnnz : lnnz;
        }

        // The result is dense and has the dense operand's element count, because that operand
        // already covers every position.
        rs.Alloc_expr(nd, nelem, nnz, false, codei);

        int rshp_, rptr_, rsp_, ridxs_, rcof_, rcodeatom_, rcodeptr_, rcconst_;
        rshp_ = rs.Shape_base;
        rptr_ = rs.Ptr_base;
        rsp_ = rs.Sp_base;
        ridxs_ = rs.Nidxs_base;
        rcof_ = rs.Cof_base;
        rcodeatom_ = rs.Code_base;
        rcodeptr_ = rs.Codeptr_base;
        rcconst_ = rs.Cconst_base;
        int[] I32_ = rs.I32;
        long[] I64_ = rs.I64;
        double[] F64_ = rs.F64;

        int code_ = 0;
        int row = 0;
        int nnz_ = 0;

        for (int i = 0; i < nd; ++i) I32_[rshp_ + i] = I32[rshp + i];

        I32_[rptr_] = 0;
        if (codei > 0) I32_[rcodeptr_] = 0;

        // rcur is both a row and a position of the dense operand, while lcur indexes the sparse
        // operand's sorted position list. Each pass emits one output row.
        int lcur = 0;
        int rcur = 0;
        while (rcur < rnelem || lcur < lnelem)
        {
          // A dense row gets no sparse terms when it lies before the next sparse position or the
          // sparse list is used up. For example, with sparse positions {1,3}, rows 0 and 2 take
          // this branch.
          if (rcur < rnelem && (lcur >= lnelem || rcur < I64[lsp + lcur]))
          {
            /* right term only */
            for (int ri = I32[rptr + rcur], riE = I32[rptr + rcur + 1]; ri < riE; ++ri)
            {
              I64_[ridxs_ + nnz_] = I64[ridxs + ri];
              F64_[rcof_ + nnz_] = F64[rcof + ri] * r_m;

              if (rcodei > 0)
              {
                for (int i = I32[rcodeptr + ri], iE = I32[rcodeptr + ri + 1]; i < iE; ++i)
                {
                  I32_[rcodeatom_ + code_] = I32[rcodeatom + i];
                  F64_[rcconst_ + code_] = F64[rcconst + i];
                  ++code_;
                }
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = r_m;
                I32_[rcodeatom_ + code_++] = ExprCode.MUL;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              else if (codei > 0)
              {
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              ++nnz_;
            }
            I32_[rptr_ + row + 1] = nnz_;
            ++rcur;
          }
          else if (lcur < lnelem && (rcur >= rnelem || rcur > I64[lsp + lcur]))
          {
            /* left term only */
            for (int li = I32[lptr + lcur], liE = I32[lptr + lcur + 1]; li < liE; ++li)
            {
              I64_[ridxs_ + nnz_] = I64[lidxs + li];
              F64_[rcof_ + nnz_] = F64[lcof + li] * l_m;

              if (lcodei > 0)
              {
                for (int i = I32[lcodeptr + li], iE = I32[lcodeptr + li + 1]; i < iE; ++i)
                {
                  I32_[rcodeatom_ + code_] = I32[lcodeatom + i];
                  F64_[rcconst_ + code_] = F64[lcconst + i];
                  ++code_;
                }
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = l_m;
                I32_[rcodeatom_ + code_++] = ExprCode.MUL;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              else if (codei > 0)
              {
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              ++nnz_;
            }
            I32_[rptr_ + row + 1] = nnz_;
            ++lcur;
          }
          else
          {
            /* both terms in row */
            for (int ri = I32[rptr + rcur], riE = I32[rptr + rcur + 1]; ri < riE; ++ri)
            {
              I64_[ridxs_ + nnz_] = I64[ridxs + ri];
              F64_[rcof_ + nnz_] = F64[rcof + ri] * r_m;

              if (rcodei > 0)
              {
                for (int i = I32[rcodeptr + ri], iE = I32[rcodeptr + ri + 1]; i < iE; ++i)
                {
                  I32_[rcodeatom_ + code_] = I32[rcodeatom + i];
                  F64_[rcconst_ + code_] = F64[rcconst + i];
                  ++code_;
                }
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = r_m;
                I32_[rcodeatom_ + code_++] = ExprCode.MUL;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              else if (codei > 0)
              {
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              ++nnz_;
            }
            // In a shared row the sparse operand's terms come after the dense operand's. The order
            // within a row therefore depends on which operand was sparse, not on whether it came
            // from E1 or E2.
            for (int li = I32[lptr + lcur], liE = I32[lptr + lcur + 1]; li < liE; ++li)
            {
              I64_[ridxs_ + nnz_] = I64[lidxs + li];
              F64_[rcof_ + nnz_] = F64[lcof + li] * l_m;

              if (lcodei > 0)
              {
                for (int i = I32[lcodeptr + li], iE = I32[lcodeptr + li + 1]; i < iE; ++i)
                {
                  I32_[rcodeatom_ + code_] = I32[lcodeatom + i];
                  F64_[rcconst_ + code_] = F64[lcconst + i];
                  ++code_;
                }
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = l_m;
                I32_[rcodeatom_ + code_++] = ExprCode.MUL;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              else if (codei > 0)
              {
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              ++nnz_;
            }
            I32_[rptr_ + row + 1] = nnz_;
            ++rcur;
            ++lcur;
          }
          // The output row advances once per pass, whichever branch ran.
          ++row;
        }

        // The walk must produce exactly the term and atom counts that were given to Alloc_expr;
        // any difference raises UnexpectedError.
        if (nnz_ != nnz)
        {
          throw new UnexpectedError("Internal: invalid nnz");
        }
        if (code_ != codei)
        {
          throw new UnexpectedError("Internal: invalid codei");
        }
      }
      else
      {
        // Both sparse: the result's positions are the union of the two sorted lists, so the
        // element count has to be found before allocating.
        int nnz = rnnz + lnnz;
        int nelem = 0;
        int nd = rnd;
        int codei = rcodei + lcodei;

        if (storecode)
        {
          codei += rcodei > 0 ? 2 * rnnz : rnnz;
          codei += lcodei > 0 ? 2 * lnnz : lnnz;
        }

        // size is the full element count, the product of the dimensions. It is held in a long so
        // the product cannot overflow an int; for example, shape [1000,1000,10] gives 10,000,000.
        long size = 1;

        for (int i = 0; i < nd; ++i)
          size *= I32[rshp + i];

        /* Count the elements of the merged sparsity */
        int lcnt = 0;
        int rcnt = 0;
        // A position present in both lists counts once. For example, {0,2,5} and {2,3} step
        // through 0, then 2 (shared), then 3, leaving 5 over, so nelem is 4.
        while (rcnt < rnelem && lcnt < lnelem)
        {
          if (I64[rsp + rcnt] < I64[lsp + lcnt])
          {
            ++nelem;
            ++rcnt;
          }
          else if (I64[rsp + rcnt] > I64[lsp + lcnt])
          {
            ++nelem;
            ++lcnt;
          }
          else
          {
            ++nelem;
            ++rcnt; ++lcnt;
          }
        }
        // Whichever list is not yet exhausted adds all of its remaining positions.
        nelem += (rnelem - rcnt) + (lnelem - lcnt);

        // If the union covers every position, the result is stored dense. With shape [2,2], lists
        // {0,2} and {1,3} give nelem 4 = size, so hassp is false.
        bool hassp = nelem < size;

        rs.Alloc_expr(nd, nelem, nnz, hassp, codei);

        int rshp_, rptr_, rsp_, ridxs_, rcof_, rcodeatom_, rcodeptr_, rcconst_;
        rshp_ = rs.Shape_base;
        rptr_ = rs.Ptr_base;
        // A dense result has no sparsity array, but the merge below still writes positions through
        // rsp_. For that case a scratch block of nelem longs is taken from rs.
        rsp_ = hassp ? rs.Sp_base : rs.Alloci64(nelem);
        ridxs_ = rs.Nidxs_base;
        rcof_ = rs.Cof_base;
        rcodeatom_ = rs.Code_base;
        rcodeptr_ = rs.Codeptr_base;
        rcconst_ = rs.Cconst_base;
        int[] I32_ = rs.I32;
        long[] I64_ = rs.I64;
        double[] F64_ = rs.F64;

        for (int i = 0; i < nd; ++i) I32_[rshp_ + i] = I32[rshp + i];

        I32_[rptr_] = 0;
        if (codei > 0) I32_[rcodeptr_] = 0;

        int code_ = 0;
        int row = 0;
        int nnz_ = 0;
        int lcur = 0;
        int rcur = 0;

        // Merges by ascending position, which relies on both lists being sorted. Each distinct
        // position becomes one output row, and the position is recorded in rsp_.
        while (rcur < rnelem && lcur < lnelem)
        {
          if (I64[rsp + rcur] < I64[lsp + lcur])
          {
            /* right term only */
            for (int ri = I32[rptr + rcur], riE = I32[rptr + rcur + 1]; ri < riE; ++ri)
            {
              I64_[ridxs_ + nnz_] = I64[ridxs + ri];
              // No swap happens in this branch, so M1 always goes with the r* side (E1) and M2
              // with the l* side (E2).
              F64_[rcof_ + nnz_] = M1 * F64[rcof + ri];

              if (rcodei > 0)
              {
                for (int i = I32[rcodeptr + ri], iE = I32[rcodeptr + ri + 1]; i < iE; ++i)
                {
                  I32_[rcodeatom_ + code_] = I32[rcodeatom + i];
                  F64_[rcconst_ + code_] = F64[rcconst + i];
                  ++code_;
                }
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = M1;
                I32_[rcodeatom_ + code_++] = ExprCode.MUL;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              else if (codei > 0)
              {
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              ++nnz_;
            }
            // The row's position is written after its terms, and ptr is then closed at the new
            // nnz_.
            I64_[rsp_ + row] = I64[rsp + rcur];
            I32_[rptr_ + row + 1] = nnz_;
            ++row;
            ++rcur;
          }
          else if (I64[lsp + lcur] < I64[rsp + rcur])
          {
            /* left term only */
            for (int li = I32[lptr + lcur], liE = I32[lptr + lcur + 1]; li < liE; ++li)
            {
              I64_[ridxs_ + nnz_] = I64[lidxs + li];
              F64_[rcof_ + nnz_] = M2 * F64[lcof + li];

              if (lcodei > 0)
              {
                for (int i = I32[lcodeptr + li], iE = I32[lcodeptr + li + 1]; i < iE; ++i)
                {
                  I32_[rcodeatom_ + code_] = I32[lcodeatom + i];
                  F64_[rcconst_ + code_] = F64[lcconst + i];
                  ++code_;
                }
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = M2;
                I32_[rcodeatom_ + code_++] = ExprCode.MUL;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              else if (codei > 0)
              {
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              ++nnz_;
            }
            I64_[rsp_ + row] = I64[lsp + lcur];
            I32_[rptr_ + row + 1] = nnz_;
            ++row;
            ++lcur;
          }
          else
          {
            /* both terms in row */
            for (int ri = I32[rptr + rcur], riE = I32[rptr + rcur + 1]; ri < riE; ++ri)
            {
              I64_[ridxs_ + nnz_] = I64[ridxs + ri];
              F64_[rcof_ + nnz_] = M1 * F64[rcof + ri];

              if (rcodei > 0)
              {
                for (int i = I32[rcodeptr + ri], iE = I32[rcodeptr + ri + 1]; i < iE; ++i)
                {
                  I32_[rcodeatom_ + code_] = I32[rcodeatom + i];
                  F64_[rcconst_ + code_] = F64[rcconst + i];
                  ++code_;
                }
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = M1;
                I32_[rcodeatom_ + code_++] = ExprCode.MUL;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              else if (codei > 0)
              {
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              ++nnz_;
            }
            for (int li = I32[lptr + lcur], liE = I32[lptr + lcur + 1]; li < liE; ++li)
            {
              I64_[ridxs_ + nnz_] = I64[lidxs + li];
              F64_[rcof_ + nnz_] = M2 * F64[lcof + li];

              if (lcodei > 0)
              {
                for (int i = I32[lcodeptr + li], iE = I32[lcodeptr + li + 1]; i < iE; ++i)
                {
                  I32_[rcodeatom_ + code_] = I32[lcodeatom + i];
                  F64_[rcconst_ + code_] = F64[lcconst + i];
                  ++code_;
                }
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = M2;
                I32_[rcodeatom_ + code_++] = ExprCode.MUL;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              else if (codei > 0)
              {
                I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
                I32_[rcodeptr_ + nnz_ + 1] = code_;
              }
              ++nnz_;
            }
            // Both operands have the same position here, so either one can be recorded.
            I64_[rsp_ + row] = I64[rsp + rcur];
            I32_[rptr_ + row + 1] = nnz_;
            ++row;
            ++rcur;
            ++lcur;
          }
        }

        /* Remaining right elements */
        while (rcur < rnelem)
        {
          // This loop runs only if the merge stopped because E2's list ran out. E1's leftover rows
          // are then copied in order with factor M1.
          for (int ri = I32[rptr + rcur], riE = I32[rptr + rcur + 1]; ri < riE; ++ri)
          {
            I64_[ridxs_ + nnz_] = I64[ridxs + ri];
            F64_[rcof_ + nnz_] = M1 * F64[rcof + ri];

            if (rcodei > 0)
            {
              for (int i = I32[rcodeptr + ri], iE = I32[rcodeptr + ri + 1]; i < iE; ++i)
              {
                I32_[rcodeatom_ + code_] = I32[rcodeatom + i];
                F64_[rcconst_ + code_] = F64[rcconst + i];
                ++code_;
              }
              I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = M1;
              I32_[rcodeatom_ + code_++] = ExprCode.MUL;
              I32_[rcodeptr_ + nnz_ + 1] = code_;
            }
            else if (codei > 0)
            {
              I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
              I32_[rcodeptr_ + nnz_ + 1] = code_;
            }
            ++nnz_;
          }
          I64_[rsp_ + row] = I64[rsp + rcur];
          I32_[rptr_ + row + 1] = nnz_;
          ++row;
          ++rcur;
        }

        /* Remaining left elements */
        while (lcur < lnelem)
        {
          // This tail runs only if E1's list ran out first. At most one of the two tail loops
          // copies anything.
          for (int li = I32[lptr + lcur], liE = I32[lptr + lcur + 1]; li < liE; ++li)
          {
            I64_[ridxs_ + nnz_] = I64[lidxs + li];
            F64_[rcof_ + nnz_] = M2 * F64[lcof + li];

            if (lcodei > 0)
            {
              for (int i = I32[lcodeptr + li], iE = I32[lcodeptr + li + 1]; i < iE; ++i)
              {
                I32_[rcodeatom_ + code_] = I32[lcodeatom + i];
                F64_[rcconst_ + code_] = F64[lcconst + i];
                ++code_;
              }
              I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = M2;
              I32_[rcodeatom_ + code_++] = ExprCode.MUL;
              I32_[rcodeptr_ + nnz_ + 1] = code_;
            }
            else if (codei > 0)
            {
              I32_[rcodeatom_ + code_] = ExprCode.CONST; F64_[rcconst_ + code_++] = 0;
              I32_[rcodeptr_ + nnz_ + 1] = code_;
            }
            ++nnz_;
          }
          I64_[rsp_ + row] = I64[lsp + lcur];
          I32_[rptr_ + row + 1] = nnz_;
          ++row;
          ++lcur;
        }

        // Frees the scratch block that held the positions of a dense result. No other allocation
        // on rs follows that block, so popping nelem longs releases exactly it.
        if (!hassp)
        {
          rs.Popi64(nelem);
        }
      }
    }

    /// <summary>
    /// Produces ExprAdd(&lt;E1&gt;,&lt;E2&gt;; &lt;M1&gt;,&lt;M2&gt;), using the operands' own
    /// string forms.
    /// </summary>
    public override string ToString()
    {
      return new StringBuffer().
        A("ExprAdd(").A(E1.ToString()).A(",").A(E2.ToString()).A("; ").A(M1).A(",").A(M2).A(")").
        ToString();
    }
  }
}
