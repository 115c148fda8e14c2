/*
 * Computes the product of a two-dimensional expression E of shape d0×d1 with a constant sparse
 * matrix M of shape Mdim0×Mdim1, given as sorted triplets, and yields a d0×Mdim1 expression. The
 * public constructor runs Validate before the base receives the shape from Computeshape. Eval
 * evaluates the operand onto ws and pops it, writes the product onto rs, and uses xs for scratch
 * index arrays that it clears at the end. Eval takes one of four paths, chosen by whether M stores
 * every entry and whether the operand is sparse. Each output term is an operand term whose
 * coefficient is scaled by an entry of M; when nonlinear code is present, the term's code is
 * copied and CONST and MUL are appended.
 */
using System;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
   
    /// <summary>
    /// <para>
    /// Expression representing multiplication of an expression of form <c>m</c>×<c>k</c> with a
    /// sparse matrix of shape <c>k</c>×<c>n</c>.  The number of non-zeros in the sparse matrix is
    /// the maximum overall number of non-zeros in the result.
    /// </para>
    /// </summary>
    public sealed class ExprMulRight:BaseExpression
    {
        private Expression Expr = null;
        /// <summary>
        /// M in triplet form: entry t is M[Msubi[t], Msubj[t]] = Mval[t]. Once validated, the
        /// triplets are strictly increasing by row, then by column.
        /// </summary>
        private double[] Mval = null;
        private int[] Msubj = null;
        private int[] Msubi = null;
        /// <summary>
        /// Mdim0 must equal the operand's column count, and Mdim1 becomes the result's column
        /// count.
        /// </summary>
        private int Mdim1;
        private int Mdim0;
 

        /// <summary>
        /// Stores the arguments without checking them. The int parameter only carries Validate's
        /// result, which lets the public constructor run the checks first.
        /// </summary>
        protected internal ExprMulRight(int mdim0, int mdim1, int[] msubi, int[] msubj, double[] mval, Expression expr, int validated) : base(Computeshape(mdim1,expr.GetShape()))
        {
            Mdim0 = mdim0; Mdim1 = mdim1; Msubi = msubi; Msubj = msubj; Mval = mval; Expr = expr;
        }

        /// <summary>
        /// Validate is evaluated as an argument to the chained call, so bad input throws before any
        /// field or base shape is set.
        /// </summary>
        public ExprMulRight(int mdim0, int mdim1, int[] msubi, int[] msubj, double[] mval, Expression expr) 
        : this(mdim0,mdim1,msubi,msubj,mval,expr,Validate(mdim0,mdim1,msubi,msubj,mval,expr)) 
       { }



       override public void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
       {
            // The operand is evaluated with ws as its result stack and rs as scratch. After
            // Pop_expr, the ws fields read below still describe the popped operand, which the rest
            // of Eval uses as input.
            Expr.Eval(ws, rs, xs); ws.Pop_expr();
           
            int[] I32 = ws.I32;
            long[] I64 = ws.I64;
            double[] F64 = ws.F64;

            // Only a two-dimensional operand is accepted; d0 and d1 read below are its rows and
            // columns.
            int nd = ws.Nd; if (! (nd == 2)) throw new DimensionError("Invalid operator shape for multiplication");
            {
                int nelem = ws.Nelem;
                int nnz = ws.Nnz;
                int ncodeatom = ws.Ncodeatom;
                bool hassp = ws.Hassp;
                // Bases into the operand's arrays: ptr gives each element's term range, sp the
                // linear index of each stored element when hassp is set, nidxs and cof each term's
                // index and coefficient, and codeptr, code and cconst each term's code atoms and
                // constants.
                int ptrb = ws.Ptr_base, shapeb = ws.Shape_base, spb = ws.Sp_base, nidxsb = ws.Nidxs_base, cofb = ws.Cof_base, codeptrb = ws.Codeptr_base, codeb = ws.Code_base, cconstb = ws.Cconst_base;

                int d0 = I32[shapeb + 0], d1 = I32[shapeb + 1];
               

                int nval = Mval.Length;
                // Validation forbids duplicate and out-of-range triplets, so nval is at most
                // Mdim0*Mdim1. Equality means M stores every entry and Mval is its row-major dense
                // array, which the dense loop indexes directly. The product is taken in long so it
                // cannot overflow int.
                bool use_sparse_loop = nval < (long)Mdim0 * Mdim1;

                if (use_sparse_loop)
                {
                    /* Column-wise index of M: the entries of column j are
                       idxjj[xidxjj[j]] ... idxjj[xidxjj[j+1]-1] */

                    int helper_xidxjj = xs.Alloci32(Mdim1 + 1);
                    int helper_idxjj = xs.Alloci32(nval);
                    int helper_outnz_row = xs.Alloci32(d0 + 1);

                    int[] I32_buf = xs.I32;
                    // Counting sort of the triplets by column. Each column's entries are counted
                    // at offset column+1, and the prefix sum then makes xidxjj[j] the start of
                    // column j.
                    for (int i = 0; i < Mdim1 + 1; ++i) I32_buf[helper_xidxjj + i] = 0;
                    for (int i = 0; i < nval; ++i) ++I32_buf[helper_xidxjj + Msubj[i] + 1];
                    for (int i = 0; i < Mdim1; ++i) I32_buf[helper_xidxjj + i + 1] += I32_buf[helper_xidxjj + i];
                    // Each triplet is scattered into its column's slot and that column's cursor
                    // advances. Because triplets arrive sorted by row, each column's entries stay
                    // in ascending row order, which the merge join below relies on.
                    for (int i = 0; i < nval; ++i) { I32_buf[helper_idxjj + I32_buf[helper_xidxjj + Msubj[i]]] = i; ++I32_buf[helper_xidxjj + Msubj[i]]; };
                    // After scattering, each cursor sits at the next column's start, so shifting
                    // up by one and zeroing slot 0 restores the starts. Example: entries
                    // (0,1),(1,0),(1,1) with Mdim1 = 2 give starts [0,1,3] and idxjj [1,0,2].
                    for (int i = 0; i < Mdim1; ++i) I32_buf[helper_xidxjj + Mdim1 - i] = I32_buf[helper_xidxjj + Mdim1 - i - 1];
                    I32_buf[helper_xidxjj + 0] = 0;
                    for (int i = 0; i < d0 + 1; ++i) I32_buf[helper_outnz_row + i] = 0;

                    // Sparse operand. Two passes run the same loops: the first counts output
                    // elements, terms and code atoms, and the second writes them, so every rs
                    // allocation is sized exactly.
                    if (hassp)
                    {
                        int maxnacodeatom = 0;
                        /* Inspection pass - determine number of output elements */
                        long maxnnz = 0;
                        int nelemnz0 = 0;
                        int elt = 0;

                        while (elt < nelem)
                        {
                            // Row of the stored element from its linear index; for example, with
                            // d1 = 3, index 7 is row 2, column 1. Consecutive elements with the
                            // same row are grouped, which assumes stored elements are ordered by
                            // linear index.
                            long ei = I64[spb + elt] / d1;
                            int eltnew = elt; ++eltnew;
                            while (eltnew < nelem && I64[spb + eltnew] / d1 == ei) ++eltnew;
                            /* row elt:eltnew is a part of row */

                            /* for each (ei, ej, ek) pair */
                            int ej = 0;
                            // Only columns of M that hold at least one triplet are visited, and in
                            // ascending column order, so a row's output elements come out by
                            // increasing column.
                            while (ej < nval)
                            {
                                int existnz = 0;
                                int ek = Msubj[I32_buf[helper_idxjj + ej]];
                                int nextej = ej; ++nextej;
                                while (nextej < nval && Msubj[I32_buf[helper_idxjj + nextej]] == ek) ++nextej;
                                /* vector j:nextej corresponds to column k = Msubj[helper_idxjj[j]] of M */
                                int ptrj = ej;
                                int ptrelt = elt;

                                // Merge join of the row's operand columns (sp % d1) with the rows
                                // of M's column ek, both ascending. A match at position c
                                // contributes E[ei,c]*M[c,ek], and each side advances past the
                                // smaller value.
                                while (ptrelt < eltnew && ptrj < nextej)
                                {
                                    int kk = I32_buf[helper_idxjj + ptrj];
                                    if (I64[spb + ptrelt] % d1 < Msubi[kk]) ++ptrelt;
                                    else if (I64[spb + ptrelt] % d1 > Msubi[kk]) ++ptrj;
                                    else
                                    {
                                        // Explicit zeros stored in Mval add no terms and, on their
                                        // own, create no output element.
                                        if (Mval[kk] < 0.0 || 0.0 < Mval[kk])
                                        {
                                            maxnnz += I32[ptrb + 1 + ptrelt] - I32[ptrb + 0 + ptrelt];
                                            // Each contributing term needs its own code atoms plus
                                            // two more, for CONST with the M entry and for MUL.
                                            if (ncodeatom > 0) maxnacodeatom += (I32[codeptrb + I32[ptrb + 1 + ptrelt]] - I32[codeptrb + I32[ptrb + 0 + ptrelt]])
                                                                + 2 * (I32[ptrb + 1 + ptrelt] - I32[ptrb + 0 + ptrelt]);
                                            existnz = 1;
                                        }
                                        ++ptrelt; ++ptrj;
                                    }
                                }

                                /* done for row elt:eltnew with j:nextej (column k)*/
                                nelemnz0 += existnz;
                                ej = nextej;
                            }

                            elt = eltnew;
                        }

                        // The output is sparse unless every one of the d0*Mdim1 positions received
                        // a term.
                        bool maxissparse = nelemnz0 < d0 * Mdim1;
                        rs.Alloc_expr(nd, nelemnz0, (int)maxnnz, maxissparse, maxnacodeatom);

                       
                        int rptrb = rs.Ptr_base, rshapeb = rs.Shape_base;
                        // A dense result has no sparsity array, so the linear indices go into a
                        // temporary i64 block on rs, which is popped once writing is done.
                        int rspb = maxissparse ? rs.Sp_base : rs.Alloci64(nelemnz0);
                        int rcofb = rs.Cof_base, rnidxsb = rs.Nidxs_base, rcodeptrb = rs.Codeptr_base, rcodeb = rs.Code_base, rcconstb = rs.Cconst_base;
                        int[] rI32 = rs.I32;
                        long[] rI64 = rs.I64;
                        double[] rF64 = rs.F64;

                        rI32[rshapeb + 0] = d0; rI32[rshapeb + 1] = Mdim1;
                        rI32[rptrb + 0] = 0;
                        if (maxnacodeatom > 0) rI32[rcodeptrb + 0] = 0;

                        // Write cursors for code atoms, output elements and output terms, in that
                        // order.
                        int nacodepos = 0, nzrow = 0, rptrpos = 0;

                        elt = 0;
                        while (elt < nelem)
                        {


                            long ei = I64[spb + elt] / d1;
                            int eltnew = elt; ++eltnew;
                            while (eltnew < nelem && I64[spb + eltnew] / d1 == ei) ++eltnew;
                            /* row elt:eltnew is a part of a row */

                            /* for each (ei, ej, ek) pair */
                            int ej = 0;
                            while (ej < nval)
                            {
                                int existnz = 0;

                                int ek = Msubj[I32_buf[helper_idxjj + ej]];


                                int nextej = ej; ++nextej;
                                while (nextej < nval && Msubj[I32_buf[helper_idxjj + nextej]] == ek) ++nextej;

                                // vector j:nextej corresponds to column k = Msubj[helper_idxjj[j]] of M

                                int ptrj = ej;
                                int ptrelt = elt;

                                while (ptrelt < eltnew && ptrj < nextej)
                                {
                                    int kk = I32_buf[helper_idxjj + ptrj];
                                    if (I64[spb + ptrelt] % d1 < Msubi[kk]) ++ptrelt;
                                    else if (I64[spb + ptrelt] % d1 > Msubi[kk]) ++ptrj;
                                    else
                                    {
                                        if (Mval[kk] < 0.0 || 0.0 < Mval[kk])
                                        {
                                            // Every term of the matched operand element is copied
                                            // with its coefficient scaled by the M entry.
                                            for (int q = I32[ptrb + ptrelt], qe = I32[ptrb + ptrelt + 1]; q < qe; ++q)
                                            {
                                                rI64[rnidxsb + rptrpos] = I64[nidxsb + q];
                                                rF64[rcofb + rptrpos] = F64[cofb + q] * Mval[kk];

                                                if (ncodeatom > 0)
                                                {
                                                    for (int p = I32[codeptrb + q]; p < I32[codeptrb + q + 1]; ++p)
                                                    {
                                                        rI32[rcodeb + nacodepos] = I32[codeb + p];
                                                        rF64[rcconstb + nacodepos] = F64[cconstb + p];
                                                        ++nacodepos;
                                                    }

                                                    // Appending CONST Mval[kk] and then MUL after the
                                                    // copied code scales the nonlinear code the same way
                                                    // the coefficient is scaled.
                                                    rI32[rcodeb + nacodepos] = ExprCode.CONST;
                                                    rF64[rcconstb + nacodepos] = Mval[kk]; ++nacodepos;
                                                    rI32[rcodeb + nacodepos] = ExprCode.MUL; ++nacodepos;

                                                    rI32[rcodeptrb + rptrpos + 1] = nacodepos;
                                                }

                                                ++rptrpos;
                                            }

                                            existnz = 1;
                                        }


                                        ++ptrelt; ++ptrj;
                                    }
                                }

                                // An output element is closed only if some term was written; its
                                // ptr end and linear index ei*Mdim1 + ek are then recorded once
                                // for this row and column.
                                if (existnz > 0)
                                {
                                    rI32[rptrb + nzrow + 1] = rptrpos;
                                    rI64[rspb + nzrow] = ei * Mdim1 + ek;
                                    ++nzrow;
                                }

                                /* done for row elt:eltnew with j:nextej (column k)*/
                                ej = nextej;
                            }

                            elt = eltnew;
                        }


                        // Both passes visit the same pairs with the same zero test, so the written
                        // counts must match the first pass exactly, or an UnexpectedError is
                        // raised.
                        if (rptrpos != maxnnz) throw new UnexpectedError("Internal: invalid nnz");
                        if (nzrow != nelemnz0) throw new UnexpectedError("Internal: invalid nnz");
                        if (rI32[rptrb + nelemnz0] != maxnnz) throw new UnexpectedError("Internal: invalid nnz");

                        if (!maxissparse) rs.Popi64(nelemnz0);
                    }
                    else
                    {
                        /* Dense input */

                        /* Declare the output expression */
                        int nzrow = d0 * Mdim1;
                        // Dense operand. Every output position (elt, j) becomes an element, and a
                        // column of M with no triplets yields an element with no terms.
                        int nzero = 0;

                        int maxnacodeatom = 0;
                        /* Inspection pass - determine number of output nonzeros */

                        int elt = 0;
                        int eend = d0;
                        for (; elt < eend; ++elt)
                        {
                            for (int ej = 0; ej < Mdim1; ++ej)
                            {
                                for (int ptrj = I32_buf[helper_xidxjj + ej], ptrje = I32_buf[helper_xidxjj + ej + 1]; ptrj < ptrje; ++ptrj)
                                {
                                    int kk = I32_buf[helper_idxjj + ptrj];
                                    // Dense operand element at row elt and column Msubi[kk]; for
                                    // example, d1 = 4, elt = 2 and Msubi = 1 give element 9.
                                    int i__ = elt * d1 + Msubi[kk];
                                    nzero += I32[ptrb + i__ + 1] - I32[ptrb + i__ + 0];

                                    if(ncodeatom>0) maxnacodeatom += (I32[codeptrb + I32[ptrb + i__ + 1]] - I32[codeptrb + I32[ptrb + i__ + 0]])
                                    + 2 * (I32[ptrb + i__ + 1] - I32[ptrb + i__ + 0]);
                                }
                            }

                        }

                        bool sparse = nzrow < d0 * Mdim1;

                        if (nzero > Int32.MaxValue) throw new LengthError("Maximum number of nonzeros exceeded in multiplication");
                        rs.Alloc_expr(2, nzrow, nzero, sparse, maxnacodeatom);

                        int rshapeb = rs.Shape_base;
                        int rptrb = rs.Ptr_base;
                        int ridxsb = rs.Nidxs_base;
                        // nzrow equals d0*Mdim1, so sparse is false here and the indices go to a
                        // temporary block that is popped at the end.
                        int rspb = sparse ? rs.Sp_base : rs.Alloci64(nzrow);
                        int rcofb = rs.Cof_base;
                        int rcodeb = rs.Code_base, rcodeptrb = rs.Codeptr_base, rcconstb = rs.Cconst_base;

                        int[] rI32 = rs.I32;
                        long[] rI64 = rs.I64;
                        double[] rF64 = rs.F64;

                        rI32[rshapeb + 0] = d0;
                        rI32[rshapeb + 1] = Mdim1;

                        int nacodepos = 0;
                        int eltj = 0;
                        int nzj = 0;

                        rI32[rptrb + 0] = 0;
                        if (maxnacodeatom > 0) rI32[rcodeptrb + 0] = 0;

                        elt = 0;
                        eend = d0;
                        for (; elt < eend; ++elt)
                        {
                            for (int j = 0; j < Mdim1; ++j)
                            {
                                for (int ptrj = I32_buf[helper_xidxjj + j], ptrje = I32_buf[helper_xidxjj + j + 1]; ptrj < ptrje; ++ptrj)
                                {

                                    int kk = I32_buf[helper_idxjj + ptrj];
                                    int i__ = elt * d1 + Msubi[kk];

                                    // With no code atoms, only indices and scaled coefficients are
                                    // copied.
                                    if (maxnacodeatom == 0)
                                    {
                                        for (int p = I32[ptrb + i__ + 0], pe = I32[ptrb + i__ + 1]; p < pe; ++p)
                                        {
                                            rI64[ridxsb + nzj] = I64[nidxsb + p];
                                            rF64[rcofb + nzj] = F64[cofb + p] * Mval[kk];
                                            ++nzj;
                                        }
                                    }
                                    else
                                    {
                                        for (int p = I32[ptrb + i__ + 0], pe = I32[ptrb + i__ + 1]; p < pe; ++p)
                                        {
                                            rI64[ridxsb + nzj] = I64[nidxsb + p];
                                            rF64[rcofb + nzj] = F64[cofb + p] * Mval[kk];

                                            // The term's code atoms are copied first, then CONST
                                            // with the M value and MUL are appended, and the
                                            // codeptr end is recorded after each term.
                                            for (int q = I32[codeptrb + p]; q < I32[codeptrb + p + 1]; ++q)
                                            {
                                                rI32[rcodeb + nacodepos] = I32[codeb + q];
                                                rF64[rcconstb + nacodepos] = F64[cconstb + q];
                                                ++nacodepos;
                                            }

                                            rI32[rcodeb + nacodepos] = ExprCode.CONST;
                                            rF64[rcconstb + nacodepos] = Mval[kk]; ++nacodepos;
                                            rI32[rcodeb + nacodepos] = ExprCode.MUL; ++nacodepos;

                                            rI32[rcodeptrb + nzj + 1] = nacodepos;

                                            ++nzj;
                                        }
                                    }
                                }

                                // The element boundary and linear index are written for every row
                                // and column pair, including pairs with no terms.
                                rI32[rptrb + eltj + 1] = nzj;
                                rI64[rspb + eltj] = elt * Mdim1 + j;
                                ++eltj;
                            }
                        }
                        if (!sparse) rs.Popi64(nzrow);
                    }
                }
                else
                {
                    
                    /* Dense loop */
                    int helper_outnz_row = xs.Alloci32(d0 + 1);
                    int[] I32_buf = xs.I32;
                    for (int i = 0; i < d0 + 1; ++i) I32_buf[helper_outnz_row + i] = 0;

                    // Each operand term is repeated once per output column, giving nnz*Mdim1
                    // terms. With code present, each copy needs its atoms plus CONST and MUL,
                    // giving ncodeatom*Mdim1 + 2*maxnnz atoms.
                    long maxnnz = (long)nnz * Mdim1;
                    int ntok = d0 * Mdim1;
                    
                    int eltj = 0;
                    int nzj = 0;
                    bool sparse = false;
                    int maxnacodeatom = ncodeatom * Mdim1 + (ncodeatom > 0 ? 2 * (int)maxnnz : 0);

                    // maxnnz is a long, so totals above int range are rejected before the cast.
                    if (maxnnz > Int32.MaxValue) throw new LengthError("Maximum number of nonzeros exceeded in multiplication");
                    rs.Alloc_expr(2, ntok, (int)maxnnz, sparse, maxnacodeatom);

                    int rptrb = rs.Ptr_base, rshapeb = rs.Shape_base;
                    int ridxsb = rs.Nidxs_base;
                    int rspb = rs.Sp_base;
                    int rcofb = rs.Cof_base;
                    int rcodeb = rs.Code_base, rcodeptrb = rs.Codeptr_base, rcconstb = rs.Cconst_base;
                    int[] rI32 = rs.I32; long[] rI64 = rs.I64; double[] rF64 = rs.F64;

                    rI32[rshapeb + 0] = d0; rI32[rshapeb + 1] = Mdim1;

                    int nacodepos = 0;
                    eltj = 0;
                    nzj = 0;


                    rI32[rptrb + 0] = 0;
                    if (maxnacodeatom > 0) rI32[rcodeptrb + 0] = 0;

                    if (hassp)
                    {
                        /* Sparse input case, count the input elements of each row */
                        for (int elt = 0; elt < nelem; ++elt)
                        {
                            // Stored elements are counted per row at offset row+1. The prefix sum
                            // then gives each row's first element position, which assumes elements
                            // are ordered by row.
                            I32_buf[(int)(helper_outnz_row + I64[spb + elt] / d1 + 1)] += 1;
                        }

                        for (int i = 0; i < d0; ++i) I32_buf[helper_outnz_row + i + 1] += I32_buf[helper_outnz_row + i];

                        for (int i = 0; i < d0; ++i)
                            for (int j = 0; j < Mdim1; ++j)
                            {
                                for (int p = I32_buf[helper_outnz_row + i], pe = I32_buf[helper_outnz_row + i + 1]; p < pe; ++p)
                                {

                                    // The stored element's column picks the row of M; for example,
                                    // Mdim1 = 3, j = 2 and column 1 read Mval[5].
                                    long mval_pos = j + (I64[spb + p] % d1) * Mdim1;
                                    // actual position in sparse matrix

                                    for (int q = I32[ptrb + p]; q < I32[ptrb + p + 1]; ++q)
                                    {
                                        rI64[ridxsb + nzj] = I64[nidxsb + q];
                                        rF64[rcofb + nzj] = F64[cofb + q] * Mval[mval_pos];

                                        if (ncodeatom > 0)
                                        {
                                            for (int r = I32[codeptrb + q], re = I32[codeptrb + q + 1]; r < re; ++r)
                                            {
                                                rI32[rcodeb + nacodepos] = I32[codeb + r];
                                                rF64[rcconstb + nacodepos] = F64[cconstb + r];
                                                ++nacodepos;
                                            }

                                            rI32[rcodeb + nacodepos] = ExprCode.CONST;
                                            rF64[rcconstb + nacodepos] = Mval[mval_pos]; ++nacodepos;
                                            rI32[rcodeb + nacodepos] = ExprCode.MUL; ++nacodepos;

                                            rI32[rcodeptrb + nzj + 1] = nacodepos;
                                        }

                                        ++nzj;
                                    }
                                }

                                rI32[rptrb + eltj + 1] = nzj;
                                ++eltj;
                            }

                        // Every input term must be copied once per output column, every output
                        // position written, and every counted code atom placed.
                        if (nzj != maxnnz) throw new UnexpectedError("Internal: Invalid num nonzeros");
                        if (eltj != ntok) throw new UnexpectedError("Internal: Invalid num elements");
                        if (nacodepos != maxnacodeatom) throw new UnexpectedError("Internal: Invalid num code atoms");


                    }
                    else
                    {
                        /* Dense input */
                        eltj = 0; nzj = 0;
                        for (int i = 0; i < d0; ++i)
                            for (int j = 0; j < Mdim1; ++j)
                            {
                                // Sums over row i of the operand, pairing element i*d1 + k with
                                // M[k,j]. For example, d1 = 2, Mdim1 = 3, i = 1, j = 2 and k = 1
                                // read element 3 and Mval[5].
                                for (int k = 0; k < d1; ++k)
                                {
                                    int ei = i * d1 + k;
                                    int mval_pos = j + k * Mdim1;

                                    {
                                        for (int p = I32[ptrb + ei]; p < I32[ptrb + ei + 1]; ++p)
                                        {
                                            rI64[ridxsb + nzj] = I64[nidxsb + p];
                                            rF64[rcofb + nzj] = F64[cofb + p] * Mval[mval_pos];

                                            if (ncodeatom > 0)
                                            {
                                                for (int q = I32[codeptrb + p]; q < I32[codeptrb + p + 1]; ++q)
                                                {
                                                    rI32[rcodeb + nacodepos] = I32[codeb + q];
                                                    rF64[rcconstb + nacodepos] = F64[cconstb + q];
                                                    ++nacodepos;
                                                }

                                                rI32[rcodeb + nacodepos] = ExprCode.CONST;
                                                rF64[rcconstb + nacodepos] = Mval[mval_pos]; ++nacodepos;
                                                rI32[rcodeb + nacodepos] = ExprCode.MUL; ++nacodepos;

                                                rI32[rcodeptrb + nzj + 1] = nacodepos;

                                            }
                                            ++nzj;
                                        }
                                    }
                                }

                                rI32[rptrb + eltj + 1] = nzj;
                                ++eltj;
                            }
                    } // handle dense input
                } // dense loop

                // Releases the column index and row counters allocated on xs.
                xs.Clear();
            }
        }

        /// <summary>
        /// The result keeps the operand's row count and takes the d0 argument (Mdim1 at the call
        /// site) as its column count; a one-dimensional operand shape counts as a single row.
        /// </summary>
        private static int[] Computeshape(int d0, int[] ds)
        {
           
            if (ds.Length == 1) return new int[]{1, d0};
            else return new int[]{ds[0], d0};
        }


        /* ---  Helper functions --- */

        private static int Validate(int mdim0, int mdim1, int[] msubi, int[] msubj, double[] mval, Expression expr)
        {
            int[] shape = expr.GetShape();

            // The operand must be two-dimensional with shape n×m, and Mdim0 must equal m, its
            // column count.
            if(shape.Length!=2) throw new DimensionError("Invalid operand dimensions");

            int n = shape[0], m = shape[1];

            if (mdim0 < 0 || mdim1 < 0 || n < 0 || m < 0) throw new DimensionError("Invalid operand dimensions");
            if (mdim0 != m) throw new DimensionError("Mismatching operand dimensions");
            // The three triplet arrays must have the same length.
            if (msubi.Length != msubj.Length || msubi.Length != mval.Length) throw new LengthError("Invalid matrix data");

            var nnz = msubi.Length;

            {
                Boolean invalid = false, unsorted = false;
                // Every index must lie within M's bounds. The order check requires strictly
                // increasing (row, column) pairs, which also rejects duplicate positions.
                for (int i = 0, e = nnz; i < e; ++i) invalid = invalid || (msubi[i] < 0 || msubi[i] >= mdim0 || msubj[i] < 0 || msubj[i] >= mdim1);
                for (int i = 0, e = nnz - 1; i < e; ++i) unsorted = unsorted || (msubi[i] > msubi[i + 1] || (msubi[i] == msubi[i + 1] && msubj[i] >= msubj[i + 1]));

                if (invalid) throw new LengthError("Invalid matrix data");
                if (unsorted) throw new LengthError("Unsorted matrix data");

            }
            // The return value only feeds the protected constructor's parameter.
            return 1;
        }

        override public String ToString()
        {
           // M appears as the literal M, not as its entries.
           return new Utils.StringBuffer().A("ExprMulRight(M,").A(Expr.ToString()).A(")").ToString();
        }
    } // class ExprMulRight
} // namespace evnerel.fusion
