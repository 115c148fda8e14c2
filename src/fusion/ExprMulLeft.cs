/*
 * Multiplies a constant sparse matrix M, given as triplets sorted by row and then column, from the
 * left onto a two-dimensional expression, giving a result with Mdim0 rows and as many columns as
 * the operand. The constructors check the triplets and the shapes. Eval evaluates the operand onto
 * ws, sizes the result in a counting pass, allocates it once on rs, and fills it in a second pass
 * that has to reproduce those counts. Each result nonzero is an operand nonzero whose coefficient
 * is scaled by an entry of M; when the operand carries code atoms, it also gets the operand's
 * atoms followed by CONST and MUL. Four cases are handled: the operand is sparse or dense, and M
 * has every entry present or not.
 */
using System;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  /// <summary>
  /// Matrix multiplication operator.
  /// </summary>
  public sealed class ExprMulLeft : BaseExpression
  {
    /// <summary>
    /// The right operand; its first dimension must equal Mdim1.
    /// </summary>
    readonly private Expression Expr;
    /// <summary>
    /// M as triplets: entry k is Mval[k] at row Msubi[k] and column Msubj[k]. Eval relies on them
    /// being sorted by row and then column, with no duplicates, as Validate enforces.
    /// </summary>
    readonly private double[] Mval;
    readonly private int[] Msubj, Msubi;
    /// <summary>
    /// The dimensions of M. When the triplet count reaches Mdim0*Mdim1, Eval treats Mval as the
    /// complete matrix in row-major order.
    /// </summary>
    readonly private int Mdim1, Mdim0;

    /// <summary>
    /// Constructor for the validated operator.
    /// </summary>
    protected internal ExprMulLeft(
      int mdim0, int mdim1,
      int[] msubi, int[] msubj, double[] mval,
      Expression expr, int validated)
      : base(Computeshape(mdim0, mdim1, expr.GetShape()))
    {
      // No checks are made here, and the validated argument is never read, so callers of this
      // constructor must pass triplets that already meet Validate's rules.
      this.Mdim0 = mdim0;
      this.Mdim1 = mdim1;
      this.Msubi = msubi;
      this.Msubj = msubj;
      this.Mval = mval;
      this.Expr = expr;
    }

    /// <summary>
    /// Constructor for the unvalidated operator.
    /// </summary>
    /// <param name="mdim0">Number of rows in the matrix.</param>
    /// <param name="mdim1">Number of columns in the matrix.</param>
    /// <param name="msubi">Zero-based row subscripts in the matrix.</param>
    /// <param name="msubj">Zero-based column subscripts in the matrix.</param>
    /// <param name="mval">Values corresponding to subscripts.</param>
    /// <param name="expr">Operand to the operator.</param>
    public ExprMulLeft(
      int mdim0, int mdim1,
      int[] msubi, int[] msubj, double[] mval,
      Expression expr)
      : this(
        mdim0, mdim1,
        msubi, msubj, mval,
        expr, Validate(
          mdim0, mdim1,
          msubi, msubj, mval,
          expr))
    { }

    /// <summary>
    /// Evaluates the operand and pushes the product of the matrix and the operand onto the result stack.
    /// </summary>
    /// <param name="rs">Work stack for the result.</param>
    /// <param name="ws">Work stack for temporary data.</param>
    /// <param name="xs">Temporary work stack.</param>
    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      // The operand is evaluated onto ws with rs as scratch, so rs is still free for the result
      // allocated further down.
      this.Expr.Eval(ws, rs, xs);
      ws.Pop_expr(); /* We ignore the shape here -- assumed to be correct. */

      // After the pop, these fields give the operand's layout: per-element nonzero ranges at
      // Ptr_base, variable indices at Nidxs_base, coefficients at Cof_base, per-nonzero code-atom
      // ranges at Codeptr_base and, when Hassp is set, each element's flat row-major index at
      // Sp_base.
      int
        nd = ws.Nd, nnz = ws.Nnz, nelem = ws.Nelem, natom = ws.Ncodeatom,
        shapeptr = ws.Shape_base, ptrptr = ws.Ptr_base, spptr = ws.Sp_base, nptr = ws.Nidxs_base, cofptr = ws.Cof_base,
        codeptrptr = ws.Codeptr_base, codeptr = ws.Code_base, cconstptr = ws.Cconst_base;
      bool hassp = ws.Hassp;
      int[] i32space = ws.I32;
      long[] i64space = ws.I64;
      double[] f64space = ws.F64;

      if (nd != 2) throw new DimensionError("Invalid operator shape for multiplication");

      // These get real offsets only in the sparse-operand branch, which is also the only place
      // that reads them.
      int
        iptrptr = 9999, jptrptr = 9999, hptrptr = 9999;

      // The operand's shape; rn1 is its column count and becomes the result's column count.
      int
        rn0 = i32space[shapeptr + 0], rn1 = i32space[shapeptr + 1];

      /* We need to determine the total size of the result,
       * so we can allocate the right amount of memory.
       */
      int
        mnnz = Msubi.Length,
        dense = (mnnz >= (long)Mdim0 * Mdim1) ? 1 : 0;


      // These are filled by the counting pass. NResult is the number of code atoms and stays 0
      // when the operand has none; NResultRows is the number of stored result elements; NResultNNZ
      // is the total number of nonzeros. Since Validate rejects duplicates and out-of-range
      // entries, dense is 1 only when every entry of M is present.
      int
        NResult = 0,
        NResultRows = 0;

      // Kept as a long so a total above Int32.MaxValue can be reported before it is narrowed for
      // the allocation.
      long
        NResultNNZ = 0L;

      if (hassp)
      {
        /* Operand is sparse. Its elements are bucketed by column,
         * so that each column can be traversed on its own.
         */
        iptrptr = xs.Alloci32(nelem);
        jptrptr = xs.Alloci32(nelem);
        // hptrptr holds rn1+1 column boundaries; iptrptr receives the operand's element indices
        // grouped by column.
        hptrptr = xs.Alloci32(rn1 + 1);
        {
          int[] hp_ic = xs.I32;
          /* We need to count the number of items with index j */

          for (int j = 0; j <= rn1; ++j) hp_ic[hptrptr + j] = 0;
          // This is a counting sort by column: element k is counted in slot column+1, so after the
          // prefix sum slot j holds the start of column j. For example, with rn1=2 and columns
          // 0,1,0 the counts [0,2,1] become [0,2,3].
          for (int k = 0; k < nelem; ++k) hp_ic[hptrptr + (int)(i64space[spptr + k] % rn1) + 1]++;

          for (int j = 0; j < rn1; ++j)
            hp_ic[hptrptr + j + 1] += hp_ic[hptrptr + j];

          // The scatter keeps the operand's element order within each column, so a bucket ascends
          // by operand row when the sparsity indices ascend, which the merge below relies on.
          for (int k = 0; k < nelem; ++k)
          {
            long j = i64space[spptr + k] % rn1;
            hp_ic[iptrptr + hp_ic[hptrptr + j]] = k;
            hp_ic[hptrptr + j]++;
          }
          // The scatter moved every start to its end, for example [0,2,3] to [2,3,3]; shifting
          // right by one slot and zeroing slot 0 restores [0,2,3].
          for (int j = 0; j < rn1; ++j)
            hp_ic[hptrptr + rn1 - j] = hp_ic[hptrptr + rn1 - j - 1];
          hp_ic[hptrptr + 0] = 0;

          /*
           * There are two different runs, a dense one and a sparse one.
           */
          if (dense == 0)
          {
            // Sparse M is walked one row at a time; the range [i, inext) holds the entries that
            // share row Msubi[i].
            for (int i = 0; i < mnnz; )
            {
              int rowsub = Msubi[i];
              int inext = i + 1;

              while (inext < mnnz && Msubi[inext] == Msubi[i])
                ++inext;

              for (int j = 0; j < rn1; ++j)
              {
                bool ex = false;
                int i_tmp = inext, i_tmp2 = i;
                int col_encend = hp_ic[hptrptr + j + 1];
                int col_enc = hp_ic[hptrptr + j];

                // Merge of M's row, ascending by column, with column j of the operand, ascending
                // by row. Wherever M's column equals the operand row, the pair is a term of result
                // element (rowsub, j). For example, M columns 0,2 against operand rows 1,2 give a
                // single match at 2.
                while (i_tmp2 < i_tmp && col_enc < col_encend)
                {
                  int
                    qelem = hp_ic[iptrptr + col_enc];
                  if (Msubj[i_tmp2] < i64space[spptr + qelem] / rn1)
                    ++i_tmp2;
                  else if (Msubj[i_tmp2] > i64space[spptr + qelem] / rn1)
                    ++col_enc;
                  else
                  {
                    ex = true;
                    int ptrQ = i32space[ptrptr + qelem];
                    // A matched operand element contributes all of its nonzeros to the result
                    // element.
                    NResultNNZ += i32space[ptrptr + (qelem + 1)] - i32space[ptrptr + qelem];

                    // Each contributing nonzero copies its own code atoms and adds two more, a
                    // CONST and a MUL, which matches what the build pass writes.
                    if (natom > 0)
                      NResult += (i32space[codeptrptr + i32space[ptrptr + (qelem + 1)]] - i32space[codeptrptr + ptrQ]) /* Code atoms in expression */
                        + 2 * (i32space[ptrptr + (qelem + 1)] - i32space[ptrptr + qelem]); /* + non-zero coefficient in the expression  */

                    ++col_enc;
                    ++i_tmp2;
                  }
                }

                // A result element is stored only if at least one term matched, so products with
                // no terms stay implicit.
                if (ex) ++NResultRows;
              }

              i = inext;
            }
          }
          else
          {
            // Every entry of M is present, so every result element is stored and each operand
            // nonzero is reused once per row of M. For example, 5 nonzeros and Mdim0=3 give 15.
            // Code atoms are likewise copied Mdim0 times, plus a CONST and a MUL per nonzero.
            NResultRows = Mdim0 * rn1;
            NResultNNZ = (long)nnz * Mdim0;
            if (natom > 0)
              NResult = (int)(2 * NResultNNZ + natom * Mdim0);
          }
        }
      }
      else
      {
        /* Operand is dense */
        if (dense == 0)
        {
          // Dense operand with sparse M: element (Msubj, j) sits at flat index Msubj*rn1+j, so no
          // bucketing is needed.
          for (int i = 0; i < mnnz; )
          {
            int rowsub = Msubi[i];
            int rowend = i + 1;

            while (rowend < mnnz && Msubi[rowend] == Msubi[i])
              ++rowend;

            for (int j = 0; j < rn1; ++j)
            {
              bool ex = false;
              // With a dense operand every M entry in the row pairs with an element, so each
              // column j of a nonempty row yields a stored result element.
              for (int i2 = i; i2 < rowend; ++i2)
              {
                int msubqsub = Msubj[i2] * rn1 + j;
                {
                  NResultNNZ += i32space[ptrptr + msubqsub + 1] - i32space[ptrptr + msubqsub];

                  if (natom > 0)
                    NResult += (i32space[codeptrptr + i32space[ptrptr + (msubqsub + 1)]] - i32space[codeptrptr + (i32space[ptrptr + msubqsub])]) /* Code atoms in expression */
                      + 2 * (i32space[ptrptr + msubqsub + 1] - i32space[ptrptr + msubqsub]); /* + non-zero coefficient in the expression  */
                }
                ex = true;
              }
              if (ex) ++NResultRows;
            }

            i = rowend;
          }
        }
        else
        {
          // Same counts as in the case of a sparse operand with every entry of M present.
          NResultNNZ = nnz * (long)Mdim0;
          if (natom > 0)
            NResult = (int)(2 * NResultNNZ + natom * Mdim0);
          NResultRows = Mdim0 * rn1;
        }
      }

      // Checked before the count is narrowed to int for the allocation.
      if (NResultNNZ > Int32.MaxValue)
        throw new LengthError("Maximum number of nonzeros exceeded in multiplication");
      // The result is sparse when fewer elements are stored than the full Mdim0*rn1. For example,
      // Mdim0=3 with entries only in rows 0 and 2 stores 2*rn1 of the 3*rn1 elements.
      bool sparseresult = NResultRows < Mdim0 * rn1;


      int rnd = 2; /* The result is always a matrix. */

      rs.Alloc_expr(rnd, NResultRows, (int)NResultNNZ, sparseresult, NResult);
      // For a dense result, a scratch i64 block stands in for the sparsity array, so the build
      // loops can write flat indices without testing sparseresult; the block is popped at the end.
      int
        rptrptr = rs.Ptr_base, rnptr = rs.Nidxs_base,
        rspptr = sparseresult ? rs.Sp_base : rs.Alloci64(NResultRows),
        rcofptr = rs.Cof_base, rshapeptr = rs.Shape_base, rcodeptr = rs.Code_base, rcodeptrptr = rs.Codeptr_base, rcconstptr = rs.Cconst_base;
      long[] rn_ic = rs.I64;
      double[] rf_ic = rs.F64;
      int[] ri_ic = rs.I32, s1i_ic = xs.I32;
      ri_ic[rshapeptr] = Mdim0;
      ri_ic[rshapeptr + 1] = rn1;
      // The element pointers and code pointers are end-offset arrays: slot 0 is zero, and each
      // element or nonzero writes the end of its range into the next slot.
      ri_ic[rptrptr] = 0;
      if (NResult > 0) ri_ic[rcodeptrptr] = 0;

      if (hassp) /* Then iptrptr and jptrptr are defined */
      {
        if (dense < 1)
        {
          int
            rcidx = 0, ptridx = 0, rnididx = 0;


          /* Actual construction of the result
           */
          for (int i = 0; i < mnnz; )
          {
            int rowsub = Msubi[i];
            int rowend = i + 1;

            while (rowend < mnnz && Msubi[rowend] == Msubi[i])
              ++rowend;

            /* Now `rowsub' is the current row, and `rowend' is the end of its entries */

            for (int j = 0; j < rn1; ++j)
            {
              bool ex = false;
              int i_tmp = rowend, i_tmp2 = i;
              int col_encend = s1i_ic[hptrptr + j + 1];
              int col_enc = s1i_ic[hptrptr + j];
              // Same merge as in the counting pass, but now copying data; it has to produce
              // exactly the counted sizes to fill the allocation.
              while (i_tmp2 < i_tmp && col_enc < col_encend)
              {
                int qelem = s1i_ic[iptrptr + col_enc];

                if (Msubj[i_tmp2] < i64space[spptr + qelem] / rn1)
                  ++i_tmp2;
                else if (Msubj[i_tmp2] > i64space[spptr + qelem] / rn1)
                  ++col_enc;
                else
                {
                  /* Main loop */
                  ex = true;
                  // Copies each nonzero of the matched operand element and scales its coefficient
                  // by the M entry; for example, coefficient 2 and M value 3 give 6.
                  for (int qptr = i32space[ptrptr + qelem], qptr1 = i32space[ptrptr + (qelem + 1)]; qptr < qptr1; ++qptr)
                  {
                    rn_ic[rnptr + rnididx] = i64space[nptr+qptr];
                    rf_ic[rcofptr + rnididx] = f64space[cofptr + qptr] * Mval[i_tmp2];
                    if (NResult > 0)
                    {
                      // The operand's code atoms are copied first, then CONST with the M value and
                      // MUL, so this nonzero's code computes the operand's value times that entry.
                      for (int qi = i32space[codeptrptr + qptr], qi1 = i32space[codeptrptr + qptr + 1]; qi < qi1; ++qi)
                      {
                        ri_ic[rcodeptr + rcidx] = i32space[codeptr + qi];
                        rf_ic[rcconstptr + rcidx] = f64space[cconstptr + qi];
                        ++rcidx;
                      }

                      ri_ic[rcodeptr + rcidx] = ExprCode.CONST;
                      rf_ic[rcconstptr + rcidx] = Mval[i_tmp2];
                      ++rcidx;
                      ri_ic[rcodeptr + rcidx] = ExprCode.MUL;
                      ++rcidx;
                      // The end of this nonzero's code range.
                      ri_ic[rcodeptrptr + rnididx + 1] = rcidx;
                    }

                    ++rnididx;
                  }
                  ++i_tmp2; ++col_enc;
                }
              }
              if (ex)
              {
                // The element's end pointer and its flat index rowsub*rn1+j are written in loop
                // order, so the sparsity indices come out ascending.
                ri_ic[rptrptr + ptridx + 1] =
                  rnididx;
                rn_ic[rspptr + ptridx] = rowsub * rn1 + j;
                ++ptridx;
              }
            }

            i = rowend;
          }
        }
        else /* dense */
        {
          int
            rcidx = 0, ptridx = 0, rnididx = 0;


          /* Actual construction of the result
           */

          for (int mrow = 0; mrow < Mdim0; ++mrow)
          {
            // Every (mrow, j) gets a result element even when column j of the operand is empty,
            // which matches NResultRows = Mdim0*rn1; the element's range is then empty.
            for (int j = 0; j < rn1; ++j)
            {

              int col_encend = s1i_ic[hptrptr + j + 1];
              for (int col_enc = s1i_ic[hptrptr + j]; col_enc < col_encend; ++col_enc)
              {
                int qelem = s1i_ic[iptrptr + col_enc];
                // Flat index of entry (mrow, operand row) in the complete row-major matrix. For
                // example, with Mdim1=3, row 1 and column 2 give 5.
                long idxj = mrow * Mdim1 + i64space[spptr + qelem] / rn1;

                /* Main loop */
                for (int qptr = i32space[ptrptr + qelem], qptr1 = i32space[ptrptr + (qelem + 1)]; qptr < qptr1; ++qptr)
                {
                  rn_ic[rnptr + rnididx] = i64space[nptr + qptr];
                  rf_ic[rcofptr + rnididx] = f64space[cofptr + qptr] * Mval[(int)idxj];
                  if (NResult > 0)
                  {
                    for (int qi = i32space[codeptrptr + qptr], qi1 = i32space[codeptrptr + qptr + 1]; qi < qi1; ++qi)
                    {
                      ri_ic[rcodeptr + rcidx] = i32space[codeptr + qi];
                      rf_ic[rcconstptr + rcidx] = f64space[cconstptr + qi];
                      ++rcidx;
                    }

                    ri_ic[rcodeptr + rcidx] = ExprCode.CONST;
                    rf_ic[rcconstptr + rcidx] = Mval[(int)idxj];
                    ++rcidx;
                    ri_ic[rcodeptr + rcidx] = ExprCode.MUL;
                    ++rcidx;
                    ri_ic[rcodeptrptr + rnididx + 1] = rcidx;
                  }

                  ++rnididx;
                }
              }

              // No sparsity index is written, because in this case NResultRows is the full size
              // and the result is dense.
              ri_ic[rptrptr + ptridx + 1] = rnididx;
              ++ptridx;
            }
          }

          // Confirms that the build pass filled exactly what the counting pass sized.
          if (ptridx != NResultRows) throw new UnexpectedError("Internal: Incorrect number of elements");
          if (rnididx != NResultNNZ) throw new UnexpectedError("Internal: Incorrect number of non-zeros");
          if (rcidx != NResult) throw new UnexpectedError("Internal: Incorrect number of code atoms");
        }
      }
      else
      {
        {
          int
            rcidx = 0, ptridx = 0, rnididx = 0;

          /* Actual construction of the result */
          for (int i = 0; i < mnnz; )
          {
            int rowsub = Msubi[i];
            int rowend = i + 1;

            while (rowend < mnnz && Msubi[rowend] == Msubi[i])
              ++rowend;

            /* Now `rowsub' is the current row, and `rowend' is the end of its entries */
            for (int j = 0; j < rn1; ++j)
            {
              bool ex = false;
              for (int i2 = i; i2 < rowend; ++i2)
              {
                // Same flat index as in the counting pass; every nonzero of that operand element
                // is copied, scaled by Mval[i2].
                int msubqsub = Msubj[i2] * rn1 + j;
                for (int qptr = i32space[ptrptr + msubqsub], qptr1 = i32space[ptrptr + msubqsub + 1]; qptr < qptr1; ++qptr)
                {
                  rn_ic[rnptr + rnididx] = i64space[nptr + qptr];
                  rf_ic[rcofptr + rnididx] = f64space[cofptr + qptr] * Mval[i2];
                  if (NResult > 0)
                  {
                    for (int qi = i32space[codeptrptr + qptr], qi1 = i32space[codeptrptr + qptr + 1]; qi < qi1; ++qi)
                    {
                      ri_ic[rcodeptr + rcidx] = i32space[codeptr + qi];
                      rf_ic[rcconstptr + rcidx] = f64space[cconstptr + qi];
                      ++rcidx;
                    }

                    ri_ic[rcodeptr + rcidx] = ExprCode.CONST;
                    rf_ic[rcconstptr + rcidx] = Mval[i2];
                    ++rcidx;
                    ri_ic[rcodeptr + rcidx] = ExprCode.MUL;
                    ++rcidx;
                    ri_ic[rcodeptrptr + rnididx + 1] = rcidx;
                  }

                  ++rnididx;
                }
                ex = true;
              }

              if (ex)
              {
                // This lands in the sparsity array or, for a dense result, in the scratch block.
                rn_ic[rspptr + ptridx] = rowsub * rn1 + j;
                ri_ic[rptrptr + ptridx + 1] = rnididx;
                ++ptridx;
              }
            }
            i = rowend;
          }

          if (ptridx != NResultRows) throw new UnexpectedError("Internal: Incorrect number of elements");
          if (rnididx != NResultNNZ) throw new UnexpectedError("Internal: Incorrect number of non-zeros");
          if (rcidx != NResult) throw new UnexpectedError("Internal: Incorrect number of code atoms");
        }
      }

      // Releases the scratch block from rs; xs.Clear then frees the column buckets.
      if (!sparseresult)
        rs.Popi64(NResultRows);
      xs.Clear();
    }
    #region Helpers

    /// <summary>
    /// Result shape from M's dimensions and the operand's shape. The operand must be
    /// two-dimensional with as many rows as M has columns; for example, M of 4x3 and an operand of
    /// 3x5 give {4,5}.
    /// </summary>
    static int[] Computeshape(int d0, int d1, int[] ds)
    {
      if (ds.Length != 2)
        throw new DimensionError("Mismatching dimensions");

      if (d1 != ds[0])
        throw new DimensionError("Mismatching dimensions");

      return new int[] { d0, ds[1] };
    }

    /// <summary>
    /// Runs as an argument of the chained constructor call, so it throws before Computeshape runs
    /// in the base initializer. It returns 1 so it can be passed as the validated argument.
    /// </summary>
    static int Validate(int mdim0, int mdim1, int[] msubi, int[] msubj, double[] mval,
      Expression expr)
    {
      if (expr.GetND() != 2) throw new DimensionError("Invalid operand dimensions");
      int dim0 = expr.GetDim(0);
      int dim1 = expr.GetDim(0);

      if (mdim0 < 0 || mdim1 < 0)
        throw new DimensionError("Invalid operand dimensions");

      if (mdim1 != dim0) throw new DimensionError("Mismatching operand dimensions");
      if (msubi.Length != msubj.Length || msubi.Length != mval.Length)
        throw new LengthError("Invalid matrix data");

      int nnz = msubi.Length;

      bool invalid = false, unsorted = false;

      // Every triplet must lie inside Mdim0 by Mdim1.
      for (int i = 0, inz = nnz; i < inz; ++i)
        invalid = invalid || msubi[i] < 0 || msubi[i] >= mdim0 || msubj[i] < 0 || msubj[i] >= mdim1;
      // The order is checked only when all triplets are in range: rows must not decrease, and
      // within a row columns must strictly increase, which also rules out duplicates. For example,
      // (0,2) followed by (0,2) is rejected as unsorted.
      if (!invalid)
        for (int i = 0, inz = nnz - 1; i < inz; ++i)
          unsorted = unsorted || msubi[i] > msubi[i + 1] || msubi[i] == msubi[i + 1] && msubj[i] >= msubj[i + 1];

      if (invalid) throw new LengthError("Invalid matrix data");
      if (unsorted) throw new LengthError("Unsorted matrix data");

      return 1;
    }
    #endregion

    /// <summary>
    /// Convert to string.
    /// </summary>
    public override string ToString()
    {
      // M is shown only by its dimensions, not its entries, followed by the operand's own string.
      return new StringBuffer()
          .A("ExprMulLeft(M(").A(Mdim0).A(",").A(Mdim1).A("),").A(Expr
.ToString())
          .A(")")
          .ToString();

    }

  }
}
