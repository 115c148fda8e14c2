/*
 * Sums an expression over one dimension, producing an expression whose shape drops that dimension.
 * Summing is done by gathering. Each output element receives, without merging, all nonzeros and
 * code atoms of the input elements that share its coordinates outside the summed dimension, so nnz
 * and the atom count stay those of the input. Dense input is walked directly by coordinates and
 * yields a dense result. Sparse input is first ordered by a radix sort on its sparsity indexes, so
 * that equal outer coordinates become adjacent, and is then split into runs. That result is dense
 * only when every output position is reached.
 */
namespace evnerel.fusion
{
	sealed public class ExprSumReduce : BaseExpression
	{
		/// <summary>
		/// Dim indexes the input shape and names the dimension removed in the result.
		/// </summary>
		private int Dim;
		private Expression Expr;

		/// <summary>
		/// The base shape comes from ComputeShape. The check in the body only rejects a Dim at or
		/// beyond the operand's rank.
		/// </summary>
		public ExprSumReduce(int dim, Expression expr) : base( ComputeShape(dim, expr.GetShape()) )
		{
            this.Expr = expr;
            this.Dim = dim;

            int[] shape = expr.GetShape();
            if (shape.Length <= dim)
                throw new DimensionError("Invalid summing dimension");
		}

		public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
		{
			// The operand is evaluated onto ws with rs as its work stack. Pop_expr then makes the
			// ws fields read below describe it.
			this.Expr.Eval(ws, rs, xs);
			ws.Pop_expr();

			int nd = ws.Nd;
			int shape_base = ws.Shape_base;
			int nelm = ws.Nelem ;
			int nnz = ws.Nnz;
			int naoffs = ws.Ncodeatom;
			bool hassp = ws.Hassp;
			int ptr_base = ws.Ptr_base;
			int sp_base = ws.Sp_base;
			int idxs_base = ws.Nidxs_base;
			int cof_base = ws.Cof_base;
			int code_base = ws.Code_base; 
			int codeptr_base = ws.Codeptr_base; 
			int const_base = ws.Cconst_base;
			
			int[] wI32 = ws.I32;
            long[] wI64 = ws.I64;
            double[] wF64 = ws.F64;
		
			// These are placeholders for scratch offsets that only the sparse branch allocates and
			// reads.
			int ea_base = 99999;
			int si_base = 99999;
			int sj_base = 99999;
			
			if (hassp)
			{
				// ea_base needs room for the longest dimension plus one, because each radix pass
				// uses it as a count array of len+1 entries. si_base and sj_base are two
				// permutation buffers of nelm entries each.
				int max = 0; 
				for (int i = 0; i < nd; ++i)
					if (max < wI32[shape_base + i])
						max = wI32[shape_base + i];
				ea_base = xs.Alloci32(max + 1);
				si_base = xs.Alloci32(nelm);
				sj_base = xs.Alloci32(nelm);
			}

            int[] xI32 = xs.I32;
				
			if (hassp)
			{
                // Sparse case
                int vi_base = sj_base;
                int v2_base = si_base;
                for (int i = 0; i < nelm; ++i)
                    xI32[vi_base + i] = i;

                /* Lets sort things */
                int[] irange = new int[nd - 1];
                // When Dim is the last dimension no pass runs. The elements then stay in input
                // order, and the grouping below relies on that order already keeping equal leading
                // coordinates together.
                if (Dim < nd - 1)
                {
                    // strides[i] is the row-major step of dimension i; for example, shape (2,3,4)
                    // gives 12, 4, 1.
                    long[] strides = new long[nd];
                    strides[nd - 1] = 1;
                    for (int i = 1; i < nd; ++i)
                        strides[nd - i - 1] = strides[nd - i] * wI32[shape_base + nd - i];

                    // Order dimensions from the least significant to the most significant
                    // and skip the summing dim.
                    for (int i = 0; i < Dim; ++i)
                        irange[nd - i - 2] = i;

                    // Dimensions after Dim fill irange from the front in reverse order, and those
                    // before Dim follow. For nd=4 and Dim=1 the pass order is 3, 2, 0.
                    for (int i = Dim + 1; i < nd; ++i)
                        irange[nd - i - 1] = i;

                    // Each pass is a stable counting sort on one coordinate: count occurrences,
                    // prefix-sum them into start positions, then scatter in the current order.
                    // Because the least significant coordinate comes first, after the last pass
                    // elements are ordered lexicographically by every coordinate except Dim.
                    for (int pass = 0; pass < nd - 1; ++pass)
                    {
                        int i = irange[pass];

                        int len = wI32[shape_base + i];
                        for (int j = 0; j <= len; ++j)
                            xI32[ea_base + j] = 0;

                        for (int j = 0; j < nelm; ++j)
                            ++xI32[ea_base + 1 + (int)(wI64[sp_base + j] / strides[i] % len)];

                        for (int j = 0; j < len; ++j)
                            xI32[ea_base + j + 1] += xI32[ea_base + j];

                        for (int j = 0; j < nelm; ++j)
                        {
                            int l = xI32[vi_base + j];
                            long idx = (wI64[sp_base + l] / strides[i] % len);
                            xI32[v2_base + xI32[ea_base + (int)idx]] = l;
                            ++xI32[ea_base + (int)idx];
                        }

                        // swap buffers
                        int t = v2_base;
                        v2_base = vi_base;
                        vi_base = t;
                    }
                }

                // numelem_fixed is the number of positions before Dim, n2 is Dim's length, and
                // numelem_permdim is the number after Dim. toti_strd is therefore the step of the
                // coordinate just before Dim.
                int numelem_fixed = 1;
                for (int i = 0; i < Dim; ++i)
                    numelem_fixed *= wI32[shape_base + i];

                int n2 = wI32[shape_base + Dim];

                int numelem_permdim = 1;
                for (int i = Dim + 1; i < nd; ++i)
                    numelem_permdim *= wI32[shape_base + i];

                int toti_strd = numelem_permdim * n2;
                int stride = numelem_permdim;


                // cur_ri counts runs of equal (idxi, idxi2) in sorted order, which is the number
                // of output elements.
                int cur_ri = 0;
                long lastidxi = -1, lastidxi2 = -1;

                for (int i = 0; i < nelm; ++ i)
                {
                    int idx = xI32[vi_base + i];

                    // idxi packs the coordinates before Dim and idxi2 those after it. For shape
                    // (2,3,4) and Dim=1, index 23 = (1,2,3) gives idxi = 23/12%2 = 1 and idxi2 =
                    // 23%4 = 3.
                    long idxi = (wI64[sp_base + idx] / toti_strd % numelem_fixed);
                    long idxi2 = (wI64[sp_base + idx] % stride);

                    if (lastidxi == idxi && lastidxi2 == idxi2)
                    {
                        continue;
                    }
                    else
                    {
                        lastidxi = idxi;
                        lastidxi2 = idxi2;
                        ++cur_ri;
                    }
                }

                int A_nd = nd - 1;
                // If all numelem_fixed*numelem_permdim output positions occur, the result is
                // stored dense without a sparsity vector.
                bool A_hassp = cur_ri < numelem_fixed * numelem_permdim;
                int A_nnz = nnz;
                int A_naffs = naoffs;

                rs.Alloc_expr(A_nd, cur_ri, A_nnz, A_hassp, A_naffs);

                int A_ptrbase = rs.Ptr_base;
                int A_idxsbase = rs.Nidxs_base;
                // The copy loop writes sparsity values in every case. For a dense result, a
                // scratch block of cur_ri longs is pushed on rs to take those writes and is popped
                // once the loop ends.
                int A_spbase = A_hassp ? rs.Sp_base : rs.Alloci64(cur_ri);
                int A_cofbase = rs.Cof_base;
                int A_shapebase = rs.Shape_base;
                int A_codebase = rs.Code_base;
                int A_codeptrbase = rs.Codeptr_base;
                int A_constbase = rs.Cconst_base;

                int[] zI32 = rs.I32;
                long[] zI64 = rs.I64;
                double[] zF64 = rs.F64;

                for (int i = 0; i < Dim; ++i)
                    zI32[A_shapebase + i] = wI32[shape_base + i];

                for (int i = Dim + 1; i < nd; ++i)
                    zI32[A_shapebase + i - 1] = wI32[shape_base + i];

                // ptr and codeptr are prefix arrays starting at 0. Each later entry is written as
                // a running total once an element or nonzero is complete.
                zI32[A_ptrbase] = 0;
                if (naoffs > 0)
                    zI32[A_codeptrbase] = 0;

                int ncode_out = 0, nelem_out = 0, nnz_out = 0;
                int k;

                // Each iteration takes one run of sorted elements with equal outer coordinates and
                // concatenates their nonzeros, in sorted order, into one output element.
                for (k = 0; k < nelm; )
                {
                    int kstart = k;
                    long idxi = (wI64[sp_base + xI32[vi_base + k]] / toti_strd % numelem_fixed);
                    long idxi2 = (wI64[sp_base + xI32[vi_base + k]] % stride);
                    ++k;

                    while (k < nelm && idxi == (wI64[sp_base + xI32[vi_base + k]] / toti_strd % numelem_fixed) && idxi2 == (wI64[sp_base + xI32[vi_base + k]] % stride))
                    {
                        ++k;
                    }

                    for (int j = kstart; j < k; ++ j)
                    {
                        int Ri = xI32[vi_base + j];
                        for (int jk = wI32[ptr_base + Ri], jk1 = wI32[ptr_base + Ri + 1]; jk < jk1; ++jk)
                        {
                            zI64[A_idxsbase + nnz_out] = wI64[idxs_base + jk];
                            zF64[A_cofbase + nnz_out] = wF64[cof_base + jk];
                            
                            if (naoffs > 0)
                            {
                                for (int jk_aop = wI32[codeptr_base + jk], jk_aop1 = wI32[codeptr_base + jk + 1];
                                    jk_aop < jk_aop1;
                                    ++jk_aop)
                                {
                                    zI32[A_codebase + ncode_out] = wI32[code_base + jk_aop];
                                    zF64[A_constbase + ncode_out] = wF64[const_base + jk_aop];
                                    ++ncode_out;
                                }

                                zI32[A_codeptrbase + nnz_out+1] = ncode_out;
                            }
                            
                            ++nnz_out;
                        }
                    }
                    
                    // The output sparsity index is the row-major index in the reduced shape. For
                    // the example above, 1*4+3 = 7, which is (1,3) in shape (2,4).
                    zI64[A_spbase + nelem_out] = idxi*stride + idxi2;
                    zI32[A_ptrbase + nelem_out + 1] = nnz_out;
                    ++nelem_out;
                }

                // This removes the scratch sparsity block pushed for a dense result.
                if (!A_hassp)
                    rs.Popi64(cur_ri);
			}
			else
			{
                // For dense input, output element ai = k*hi_len + j gathers the input elements
                // k*strd_mid + i*strd_lo + j for i from 0 to mid-1. For shape (2,3,4) and Dim=1,
                // output 7 = (1,3) gathers inputs 15, 19 and 23.
                int mid = wI32[shape_base + Dim];
                int lo_len = 1;
                for (int i = 0; i < Dim; ++i)
                    lo_len *= wI32[shape_base + i];

                int hi_len = 1;
                for (int i = Dim + 1; i < nd; ++i)
                    hi_len *= wI32[shape_base + i];

                int strd_mid = hi_len * mid;
                int strd_lo = hi_len;

                int A_nd = nd - 1;
                int A_nelm = lo_len * hi_len;
                int A_nnz = nnz;
                int A_naffs = naoffs;

                rs.Alloc_expr(
                    A_nd, A_nelm, A_nnz, false, A_naffs // false means that we want a size (focus on performance)
                    );

                int A_ptrbase = rs.Ptr_base;
                int A_idxsbase = rs.Nidxs_base;
                int A_cofbase = rs.Cof_base;
                int A_shapebase = rs.Shape_base;
                int A_codebase = rs.Code_base;
                int A_codeptrbase = rs.Codeptr_base;
                int A_constbase = rs.Cconst_base;

                int[] zI32 = rs.I32;
                long[] zI64 = rs.I64;
                double[] zF64 = rs.F64;

                for (int i = 0; i < Dim; ++i)
                    zI32[A_shapebase + i] = wI32[shape_base + i];

                for (int i = Dim + 1; i < nd; ++i)
                    zI32[A_shapebase + i - 1] = wI32[shape_base + i];

                int ai_nnz = 0, ai = 0, ai_nao = 0;

                zI32[A_ptrbase] = 0;
                if (naoffs > 0)
                    zI32[A_codeptrbase] = 0;

                // With k outermost and j inside it, ai advances by one per output element in
                // row-major order, so ptr is filled sequentially.
                for (int k = 0; k < lo_len; ++k)
                {
                    for (int j = 0; j < hi_len; ++j)
                    {
                        for (int i = 0; i < mid; ++i)
                        {
                            int ij = k*strd_mid + i*strd_lo + j;

                            for (int jk = wI32[ptr_base + ij], jk1 = wI32[ptr_base + ij + 1]; jk < jk1; ++jk)
                            {
                                zI64[A_idxsbase + ai_nnz] = wI64[idxs_base + jk];
                                zF64[A_cofbase + ai_nnz] = wF64[cof_base + jk];

                                if (naoffs > 0)
                                {
                                    for (int jk_aop = wI32[codeptr_base + jk], jk_aop1 = wI32[codeptr_base + jk + 1];
                                        jk_aop < jk_aop1;
                                        ++jk_aop)
                                    {
                                        zI32[A_codebase + ai_nao] = wI32[code_base + jk_aop];
                                        zF64[A_constbase + ai_nao] = wF64[const_base + jk_aop];
                                        ++ai_nao;
                                    }

                                    // codeptr entry ai_nnz+1 marks where the atoms of the nonzero
                                    // just copied end.
                                    zI32[A_codeptrbase + ai_nnz + 1] = ai_nao;
                                }

                                ++ai_nnz;
                            }
                        }

                        zI32[A_ptrbase + ai + 1] = ai_nnz;
                        ++ai;
                    }
                }

			}
				
			// This releases the scratch taken from xs. The dense branch allocated nothing there.
			xs.Clear();
		}

        /// <summary>
        /// Copies the shape without entry dim; for example, (2,3,4) with dim 1 gives (2,4).
        /// </summary>
        private static int[] ComputeShape(int dim, int[] shape)
        {
            int[] ret = new int[shape.Length - 1];
            for (int i = 0; i < dim; ++i) ret[i] = shape[i];
            for (int i = dim + 1; i < shape.Length; ++i) ret[i - 1] = shape[i];
            return ret;
        }
        
        public override string ToString()
        {
            return new Utils.StringBuffer().A("ExprSumReduce(").A(Dim).A(",").A(Expr.ToString()).A(")").ToString();
        }
	}
}
