/*
 * Forms a weighted sum of several expressions of identical shape. Eval evaluates every operand
 * onto ws and pops them back into per-operand arrays. It then builds a result on rs in which each
 * element holds, unmerged, the nonzeros of all operands at that position, with coefficients
 * multiplied by the operand's weight. If any operand is dense the result is dense and is filled by
 * a counting pass, a prefix sum and a scatter. If all operands are sparse, their sparsity vectors
 * are merged in ascending order so the result holds the union of their indexes. Once any operand
 * carries code, every resulting nonzero gets an atom list.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    sealed public class ExprWSum : BaseExpression
    {
        /// <summary>
        /// W[i] is the weight of Es[i]. The constructor requires the two arrays to have equal
        /// length.
        /// </summary>
        private double[] W;
        private Expression[] Es;

        /// <summary>
        /// The shape is taken from the first expression, and every other expression must match it
        /// exactly in rank and in each length.
        /// </summary>
        public ExprWSum(Expression[] es, double[] w) : base(es[0].GetShape())
        { 
            if (w.Length != es.Length)
                throw new LengthError("Mismatching weights and expressions array lengths");

            this.W = Tools.Arraycopy(w);
            int[] shape0 = es[0].GetShape();
            int nd = shape0.Length;

            for (int i = 1, len = es.Length; i < len; ++i)
            {
                int[] shape_i = es[i].GetShape();
                if (nd != shape_i.Length)
                    throw new DimensionError("Mismatching expression shapes");
                for (int j = 0; j < nd; ++j)
                    if (shape0[j] != shape_i[j])
                        throw new DimensionError("Mismatching expression shapes");
            }
            // Clone copies only the array, so later changes to the caller's array do not alter Es,
            // while the expressions themselves are shared.
            this.Es = (Expression[])es.Clone();
        }
        
        public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
        {
            int n = Es.Length;

            // All operands are pushed onto ws before any is popped, so the pops below yield the
            // last operand first.
            for (int i = 0; i < n; ++i)
                Es[i].Eval(ws, rs, xs);

            int[] 
                nds = new int[n], nelms = new int[n], nnzs = new int[n], naoffs = new int[n],
                ptrbase = new int[n], spbase = new int[n], idxsbase = new int[n], cofbase = new int[n], 
                shapebase = new int[n], codebase = new int[n], ptrcodebase = new int[n], 
                cconstbase = new int[n]; bool[] hassp = new bool[n];

            for (int i = 0; i < n; ++i)
            {
                // Storing at n-1-i undoes the reverse pop order, so index i in these arrays again
                // refers to Es[i] and W[i].
                ws.Pop_expr();
                nds[n-1-i] = ws.Nd; nelms[n-1-i] = ws.Nelem; nnzs[n-1-i] = ws.Nnz; naoffs[n-1-i] = ws.Ncodeatom;
                ptrbase[n-1-i] = ws.Ptr_base; spbase[n-1-i] = ws.Sp_base; idxsbase[n-1-i] = ws.Nidxs_base; 
                cofbase[n-1-i] = ws.Cof_base; shapebase[n-1-i] = ws.Shape_base;  codebase[n-1-i] = ws.Code_base;
                ptrcodebase[n-1-i] = ws.Codeptr_base; cconstbase[n-1-i] = ws.Cconst_base; hassp[n-1-i] = ws.Hassp;
            }

            int[] wI32 = ws.I32;
            long[] wI64 = ws.I64;
            double[] wF64 = ws.F64;

            // The shapes are checked again here, this time on the evaluated results.
            bool eqshape = true;
            for (int i = 1; i < n; ++i)
            {
                eqshape = eqshape && nds[0] == nds[i];
                for (int j = 0; j < nds[0]; ++j)
                    eqshape = eqshape && wI32[shapebase[0] + j] == wI32[shapebase[i] + j];
            }

            if (!eqshape)
                throw new DimensionError("Mismatching operand shapes");

            int[] shape = new int[nds[0]];
            for (int i = 0; i < nds[0]; ++i)
                shape[i] = wI32[shapebase[0] + i];

            // A single dense operand forces a dense result, because its elements cover every
            // position.
            bool anydense = false;
            for (int i = 0; i < n; ++i)
                if (hassp[i] == false) { anydense = true; }

            // If any operand has code, every nonzero of the result needs an atom list, including
            // nonzeros from operands without code.
            bool anycode = false;
            for (int i = 0; i < n; ++i)
                if (naoffs[i] > 0) { anycode = true; }

            int nao = 0;
            int nnz = 0;
            int nelm = 0;
            if (anydense)
            {
                // Since nonzeros are concatenated and never merged, nnz and nao are plain totals
                // over the operands, while nelm covers the whole shape.
                nelm = (int)Set.Size(shape);
                for (int i = 0; i < n; ++i)
                {
                    nnz += nnzs[i];
                    // Per nonzero, an operand with code contributes its own atoms plus two more
                    // (CONST carrying W[i], then MUL). An operand without code contributes a
                    // single CONST with constant 0. For example, 3 nonzeros with 4 atoms give 4 +
                    // 6 = 10.
                    if (anycode)
                        nao += naoffs[i] > 0 ? (naoffs[i] + 2 * nnzs[i]) : nnzs[i];
                }
            }
            else
            {
                bool isdone = false;
                int[] idxs = new int[n];
                for (int i = 0; i < n; ++i)
                {
                    nnz += nnzs[i];
                    if (anycode)
                        nao += naoffs[i] > 0 ? (naoffs[i] + 2 * nnzs[i]) : nnzs[i];
                }

                // Each round takes the smallest pending value over all operands and advances every
                // operand whose current value equals it, so a value shared by several operands
                // counts once. minidx stays -1 only when every operand is exhausted.
                while (!isdone)
                {
                    long minidx = -1;
                    for (int j = 0; j < n; ++j)
                        if (idxs[j] < nelms[j] && (minidx < 0 || wI64[spbase[j] + idxs[j]] < minidx))
                            minidx = wI64[spbase[j] + idxs[j]];

                    if (minidx < 0)
                        // all done
                        isdone = true;
                    else
                    {
                        for (int j = 0; j < n; ++ j)
                            if (idxs[j] < nelms[j] && minidx == wI64[spbase[j]+idxs[j]])
                                ++idxs[j];

                        // For example, sparsity vectors [1,4] and [4,6] give rounds at 1, 4 and 6,
                        // so nelm = 3.
                        ++nelm;
                    }
                }
            }

            //result
            rs.Alloc_expr(nds[0], nelm, nnz, !anydense, nao);
            // Alloc_expr above marks the result sparse only when every operand is sparse. These
            // bases locate its blocks on rs.
            int ptr_base = rs.Ptr_base;
            int idxs_base = rs.Nidxs_base;
            int sp_base = rs.Sp_base;
            int shape_base = rs.Shape_base;
            int cof_base = rs.Cof_base;
            int code_base = rs.Code_base;
            int codeptr_base = rs.Codeptr_base;
            int const_base = rs.Cconst_base;
            int[] rI32 = rs.I32;
            long[] rI64 = rs.I64;
            double[] rF64 = rs.F64;

            for (int i = 0; i < nds[0]; ++i)
                rI32[shape_base + i] = shape[i];

            if (nao > 0)
                rI32[codeptr_base] = 0;

            // ptr is zeroed because the dense path accumulates per-element counts into it before
            // the prefix sum.
            for (int i = 0; i <= nelm; ++i)
                rI32[ptr_base + i] = 0;

            if (anydense)
            {
                // -9999 marks ea_base as unallocated. It is only read when anycode holds, which
                // implies nao > 0.
                int ea_base = -9999;
                // ea_base is the atom counterpart of ptr: first a per-position count, then a start
                // offset, then a write cursor.
                if (nao > 0)
                    ea_base = xs.Alloci32(nelm + 1);
                int[] xI32 = xs.I32;

                if (nao > 0)
                    for (int i = 0; i <= nelm; ++i)
                        xI32[ea_base + i] = 0;

                // In this counting pass each operand adds its nonzeros at position x to slot x+1
                // of ptr, and the atoms it will emit for them to slot x+1 of ea_base. A sparse
                // operand's element k sits at position sp[k], and a dense operand's element k sits
                // at position k.
                for (int i = 0; i < n; ++ i)
                {
                    if (hassp[i])
                    {
                        for (int k = 0; k < nelms[i]; ++k)
                            rI32[ptr_base + 1 + (int)wI64[spbase[i] + k]] += 
                                (wI32[ptrbase[i] + k + 1] - wI32[ptrbase[i] + k]);

                        // An element of an operand with code emits its own atoms, measured by the
                        // codeptr difference over its nonzero range, plus a CONST and a MUL per
                        // nonzero. For example, 2 nonzeros holding 5 atoms give 9.
                        if (naoffs[i] > 0)
                        {
                            for (int k = 0; k < nelms[i]; ++k)
                                xI32[ea_base + (int)wI64[spbase[i] + k] + 1] += 
                                    (wI32[ptrcodebase[i]+wI32[ptrbase[i]+k+1]] - wI32[ptrcodebase[i]+wI32[ptrbase[i]+k]])
                                    +
                                    2*(wI32[ptrbase[i]+k+1] - wI32[ptrbase[i]+k]);
                        }
                        else if (anycode) 
                        {
                            for (int k = 0; k < nelms[i]; ++k)
                                xI32[ea_base + (int)wI64[spbase[i] + k] + 1] += 
                                    (wI32[ptrbase[i] + k + 1] - wI32[ptrbase[i] + k]);
                        }
                    }
                    else
                    {
                        for (int k = 0; k < nelms[i]; ++k)
                            rI32[ptr_base + k + 1] += 
                                (wI32[ptrbase[i] + k + 1] - wI32[ptrbase[i] + k]);

                        if (naoffs[i] > 0)
                        {
                            for (int k = 0; k < nelms[i]; ++k)
                                xI32[ea_base + k + 1] += 
                                    (wI32[ptrcodebase[i]+wI32[ptrbase[i] + k + 1]] - wI32[ptrcodebase[i]+wI32[ptrbase[i] + k]])
                                    +
                                    2*(wI32[ptrbase[i] + k + 1] - wI32[ptrbase[i] + k]);
                        }
                        else if (anycode)
                        {
                            for (int k = 0; k < nelms[i]; ++k)
                                xI32[ea_base + k + 1] += 
                                    (wI32[ptrbase[i] + k + 1] - wI32[ptrbase[i] + k]);
                        }
                    }
                }

                // After the prefix sums, ptr[x] and ea_base[x] are the first slots of position x's
                // nonzeros and atoms. For example, counts 2 and 3 give ptr = [0,2,5].
                for (int i = 0; i < nelm; ++i)
                    rI32[ptr_base + i + 1] += rI32[ptr_base + i];
                
                if (nao > 0)
                {
                    for (int i = 0; i < nelm; ++i)
                        xI32[ea_base + i + 1] += xI32[ea_base + i];
                }

                // In this scatter pass, ptr[x] and ea_base[x] serve as write cursors and advance
                // past what each operand adds. Within each position, contributions therefore
                // appear in operand order Es[0], Es[1], and so on.
                for (int i = 0; i < n; ++ i)
                {
                    if (hassp[i])
                    {
                        for (int k = 0; k < nelms[i]; ++k)
                        {
                            int k0 = wI32[ptrbase[i] + k];
                            int k1 = wI32[ptrbase[i] + k + 1];
                            long xidx = wI64[spbase[i] + k];

                            int bi = rI32[ptr_base + (int)xidx];
                            // -10000 is a placeholder, since codepos is only used when anycode holds.
                            int codepos = anycode ? xI32[ea_base + (int)xidx] : -10000;

                            for (int j = k0; j < k1; ++j)
                            {
                                rI64[idxs_base + bi] = wI64[idxsbase[i] + j];
                                // The weight is folded into the coefficient. When the operand has
                                // code, the same weight is also appended to its atom list as CONST
                                // then MUL.
                                rF64[cof_base + bi] = W[i] * wF64[cofbase[i] + j];

                                if (anycode)
                                {
                                    if (naoffs[i] > 0)
                                    {
                                        for (int jp = wI32[ptrcodebase[i]+j], jp1 = wI32[ptrcodebase[i]+j+1]; jp < jp1; ++jp)
                                        {
                                            rI32[code_base + codepos] = wI32[codebase[i] + jp];
                                            rF64[const_base + codepos] = wF64[cconstbase[i] + jp];
                                            ++codepos;
                                        }

                                        rI32[code_base + codepos] = ExprCode.CONST;
                                        rF64[const_base + codepos] = W[i];
                                        ++codepos;
                                        rI32[code_base + codepos] = ExprCode.MUL;
                                        ++codepos;
                                    }
                                    else
                                    {
                                        rI32[code_base + codepos] = ExprCode.CONST;
                                        rF64[const_base + codepos] = 0;
                                        ++codepos;
                                    }
                                    
                                    // Atoms and nonzeros share the same order inside a position,
                                    // so codeptr entry bi+1 is exactly where nonzero bi's atoms
                                    // end.
                                    rI32[codeptr_base + bi + 1] = codepos;
                                }

                                ++ bi;
                            }

                            if (anycode)
                                xI32[ea_base + (int)xidx] = codepos;

                            // This advances position xidx's nonzero cursor past this operand's
                            // contribution, leaving it at the slot the next operand starts from.
                            rI32[ptr_base + (int)xidx] += k1 - k0;
                        }
                    }
                    else
                    {
                        for (int k = 0; k < nelms[i]; ++k)
                        {
                            int k0 = wI32[ptrbase[i] + k];
                            int k1 = wI32[ptrbase[i] + k+1];
                            int xidx = k;

                            int bi = rI32[ptr_base + xidx];
                            int codepos = anycode ? xI32[ea_base + xidx] : -10000;

                            for (int j = k0; j < k1; ++j)
                            {
                                rI64[idxs_base + bi] = wI64[idxsbase[i] + j];
                                rF64[cof_base + bi] = W[i] * wF64[cofbase[i] + j];

                                if (anycode)
                                {
                                    if (naoffs[i] > 0)
                                    {
                                        for (int jp = wI32[ptrcodebase[i]+j], jp1 = wI32[ptrcodebase[i]+j+1]; jp < jp1; ++jp)
                                        {
                                            rI32[code_base + codepos] = wI32[codebase[i] + jp];
                                            rF64[const_base + codepos] = wF64[cconstbase[i] + jp];
                                            ++codepos;
                                        }

                                        rI32[code_base + codepos] = ExprCode.CONST;
                                        rF64[const_base + codepos] = W[i];
                                        ++codepos;
                                        rI32[code_base + codepos] = ExprCode.MUL;
                                        ++codepos;
                                        
                                        rI32[codeptr_base + bi + 1] = codepos;
                                    }
                                    else
                                    {
                                        rI32[code_base + codepos] = ExprCode.CONST;
                                        rF64[const_base + codepos] = 0;
                                        ++codepos;
                                    }
                                    
                                    rI32[codeptr_base + bi + 1] = codepos;
                                }
                                
                                ++ bi;
                            }

                            if (anycode)
                                xI32[ea_base + xidx] = codepos;

                            rI32[ptr_base + xidx] += k1 - k0;
                        }
                    }
                }

                // After the scatter, each ptr[x] has moved to the end of position x, which is the
                // start of x+1. Shifting right by one and resetting ptr[0] restores the start
                // offsets: with counts 2 and 3, [2,5,5] becomes [0,2,5].
                for (int k = 0; k < nelm; ++k)
                    rI32[ptr_base + nelm - k] = rI32[ptr_base + nelm - k - 1];

                rI32[ptr_base] = 0;
            }
            else
            {
                // For an all-sparse result, this repeats the merge of the counting loop, now
                // copying data. Each round emits one output element at index minidx that holds, in
                // operand order, the nonzeros of every operand currently positioned there.
                bool isdone = false;
                int[] idxs = new int[n];
                int i_nao = 0, i_nnz = 0, ei = 0;

                while (!isdone)
                {
                    long minidx = -1;

                    for (int j = 0; j < n; ++j)
                        if (idxs[j] < nelms[j] && (minidx < 0 || wI64[spbase[j] + idxs[j]] < minidx))
                            minidx = wI64[spbase[j] + idxs[j]];

                    if (minidx < 0)
                        // all done
                        isdone = true;
                    else
                    {
                        for (int j = 0; j < n; ++j)
                        {
                            if (idxs[j] < nelms[j] && minidx == wI64[spbase[j] + idxs[j]])
                            {
                                for (int k = wI32[ptrbase[j] + idxs[j]], k1 = wI32[ptrbase[j] + idxs[j] + 1]; k < k1; ++k)
                                {
                                    rI64[idxs_base + i_nnz] = wI64[idxsbase[j] + k];
                                    rF64[cof_base + i_nnz] = W[j] * wF64[cofbase[j] + k];

                                    if (anycode)
                                    {
                                        if (naoffs[j] > 0)
                                        {
                                            for (int jp = wI32[ptrcodebase[j]+k], jp1 = wI32[ptrcodebase[j]+k+1]; jp < jp1; ++jp)
                                            {
                                                rI32[code_base + i_nao] = wI32[codebase[j] + jp];
                                                rF64[const_base + i_nao] = wF64[cconstbase[j] + jp];
                                                ++i_nao;
                                            }

                                            rI32[code_base + i_nao] = ExprCode.CONST;
                                            rF64[const_base + i_nao] = W[j];
                                            ++i_nao;
                                            rI32[code_base + i_nao] = ExprCode.MUL;
                                            ++i_nao;
                                        }
                                        else
                                        {
                                            rI32[code_base + i_nao] = ExprCode.CONST;
                                            rF64[const_base + i_nao] = 0;
                                             ++i_nao;
                                        }
                                        
                                        rI32[codeptr_base + i_nnz + 1] = i_nao;
                                    }
                                    
                                    ++i_nnz;
                                }
   
                                ++idxs[j];
                            }
                        }

                        // ptr and sp are written once per round, so output elements come out in
                        // ascending index order.
                        rI32[ptr_base + ei + 1] = i_nnz;
                        rI64[sp_base + ei] = minidx;
                    }

                    ++ ei;
                }
            }

            // This releases the code scratch taken from xs in the dense path.
            xs.Clear();
        }

        /// <summary>
        /// Lists the operands in order; the weights are not shown.
        /// </summary>
        public override string ToString()
        {
            Utils.StringBuffer sb = new Utils.StringBuffer().A("ExprWSum([");
            sb.A(Es[0].ToString());
            for (int i = 1; i < Es.Length; ++i)
                sb.A(",").A(Es[i].ToString());
            sb.A("])");
            return sb.ToString();
        }
	}
}
