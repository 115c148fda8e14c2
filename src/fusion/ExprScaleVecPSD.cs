/*
 * Multiplies by the square root of 2 every coefficient of an expression whose indexes along two
 * chosen dimensions of equal length differ, and leaves the entries where those indexes coincide
 * unchanged. Eval evaluates the wrapped expression onto ws, pops it, and writes onto rs a copy
 * with the same shape, sparsity pattern and nonzero layout. It then scales the copied coefficients
 * in place, walking elements either densely by coordinates or through the sparsity vector. When
 * the operand carries code atoms, each nonzero's atom list is copied and extended with a
 * multiplication by the same factor, or by 1.0 where the indexes coincide.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    public class ExprScaleVecPSD : BaseExpression
    {
        /// <summary>
        /// Dim0 and Dim1 are the two compared dimensions. Their order does not matter, because Eval
        /// only uses the smaller and larger of them and tests the two indexes for equality.
        /// </summary>
        private int Dim1;
        private int Dim0;
        private Expression Expr;

        /// <summary>
        /// Only the sign and distinctness of the dimensions can be checked here. Whether they lie
        /// within the operand's rank and have equal lengths is checked in Eval against the
        /// evaluated shape.
        /// </summary>
        public ExprScaleVecPSD(int dim0, int dim1, BaseExpression expr) : base(expr.GetShape())
        {
            this.Expr = expr;
            this.Dim0 = dim0;
            this.Dim1 = dim1;

            if (dim0 < 0 || dim1 < 0 || dim0 == dim1)
                throw new DimensionError("Invalid symmetry dimensions");
        }

        public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
        {
            // The operand is evaluated with ws and rs swapped, so its result lands on ws and rs
            // stays free for this node's result. After Pop_expr the ws fields read below describe
            // that operand.
            Expr.Eval(ws, rs, xs);
            ws.Pop_expr();

            int nd = ws.Nd, nnz = ws.Nnz, nelm = ws.Nelem, naoffs = ws.Ncodeatom;
            bool hassp = ws.Hassp;
            int shape_base = ws.Shape_base, ptr_base = ws.Ptr_base, code_base = ws.Code_base, 
                codeptr_base = ws.Codeptr_base, const_base = ws.Cconst_base,
                idxs_base = ws.Nidxs_base, sp_base = ws.Sp_base, cof_base = ws.Cof_base;
            int[] wI32 = ws.I32;
            long[] wI64 = ws.I64;
            double[] wF64 = ws.F64;

            if (Dim0 >= nd || Dim1 >= nd)
                throw new DimensionError("Invalid symmetry dimensions");

            // The two dimensions must have the same length so their indexes can be paired. For
            // example, shape (2,3,4) with dims 1 and 2 throws here.
            if (wI32[shape_base + Dim0] != wI32[shape_base + Dim1])
                throw new DimensionError("Not symmetric in given dimensions");

            // In row-major order the shape is split into five blocks. b4 is the product of the
            // dimensions before the smaller chosen one, b3 is its length, b2 is the product
            // between the two, b1 is the larger one's length, and b0 is the product after it.
            // Shape (2,3,3) with dims 1 and 2 gives b4=2, b3=3, b2=1, b1=3, b0=1.
            long b0 = 1L, b1 = 1L, b2 = 1L, b3 = 1L, b4 = 1L;
            int mindim = Dim0 < Dim1 ? Dim0 : Dim1, maxdim = Dim0 < Dim1 ? Dim1 : Dim0;
            for (int i = 0; i < mindim; ++i) b4 *= wI32[shape_base + i];
            for (int i = mindim + 1; i < maxdim; ++i) b2 *= wI32[shape_base + i];
            for (int i = maxdim + 1; i < nd; ++i) b0 *= wI32[shape_base + i];
            // b1 takes b3's value because the two lengths were just checked to be equal.
            b3 = wI32[shape_base + Dim0]; b1 = b3;

            // With code atoms, every nonzero gets two extra entries (CONST with its factor, then
            // MUL), diagonal ones included with factor 1.0, so this count is exact.
            if (naoffs == 0)
                rs.Alloc_expr(nd, nelm, nnz, hassp, 0 /* 0 atom offsets */);
            else
                rs.Alloc_expr(nd, nelm, nnz, hassp, naoffs + 2 * nnz /* ac nnzs + some offsets */);

            int new_ptr_base = rs.Ptr_base, new_shape_base = rs.Shape_base, new_idxs_base = rs.Nidxs_base, new_sp_base = rs.Sp_base,
                new_cof_base = rs.Cof_base, new_code_base = rs.Code_base, new_codeptr_base = rs.Codeptr_base,
                new_const_base = rs.Cconst_base;
            int[] zI32 = rs.I32;
            long[] zI64 = rs.I64;
            double[] zF64 = rs.F64;
            
            // copy all data
            Tools.Arraycopy(wI32, ptr_base, zI32, new_ptr_base, nelm + 1);
            // Shape, variable indexes, coefficients and sparsity pattern carry over unchanged, so
            // the copied ptr offsets index the copied coefficients directly, and nelm and nnz
            // equal the operand's.
            Tools.Arraycopy(wI32, shape_base, zI32, new_shape_base, nd);
            Tools.Arraycopy(wI64, idxs_base, zI64, new_idxs_base, nnz);
            Tools.Arraycopy(wF64, cof_base, zF64, new_cof_base, nnz);
            if (hassp)
                Tools.Arraycopy(wI64, sp_base, zI64, new_sp_base, nelm);

            double SQRT_2 = Tools.Sqrt(2.0);

            /* Scale as if it was dense */
            if (!hassp) 
            {
                // i is the linear element index. The loops visit elements in row-major order, so
                // b3_ is the index along the smaller chosen dimension and b1_ the index along the
                // larger. With shape (2,3,3) and dims 1 and 2, element 5 is (0,1,2): b3_=1 and
                // b1_=2 differ, so its coefficients are scaled.
                int i = 0;
                for (long b4_ = 0; b4_ < b4; ++b4_)
                    for (long b3_ = 0; b3_ < b3; ++b3_)
                        for (long b2_ = 0; b2_ < b2; ++b2_)
                            for (long b1_ = 0; b1_ < b1; ++b1_)
                                for (long b0_ = 0; b0_ < b0; ++b0_)
                                {
                                    if (b1_ != b3_)
                                        for (int jk = zI32[new_ptr_base + i], jk1 = zI32[new_ptr_base + i + 1];
                                                  jk < jk1; 
                                                  ++jk)
                                            zF64[new_cof_base + jk] *= SQRT_2;
                                    ++i;
                                }
            }
            else 
            {
                // stride[3] is the row-major step of the larger chosen dimension and stride[1]
                // that of the smaller. Dividing a linear index by the step and reducing modulo the
                // length recovers that coordinate.
                long[] stride = new long[5];
                stride[4] = 1;
                stride[3] = b0 * stride[4];
                stride[2] = b1 * stride[3];
                stride[1] = b2 * stride[2];
                stride[0] = b3 * stride[1];

                for (int k = 0; k < nelm; ++k)
                {
                    long idx = wI64[sp_base + k];

                    // For shape (2,3,3) with dims 1 and 2 the strides are 9,3,3,1,1. Sparse index
                    // 5 gives i0 = 5/1%3 = 2 and i2 = 5/3%3 = 1, so the element is off-diagonal
                    // and scaled.
                    long i0 = (idx / stride[3] % b1);
                    long i2 = (idx / stride[1] % b3);
                    if (i2 != i0)
                        for (int jk = zI32[new_ptr_base + k], jk1 = zI32[new_ptr_base + k + 1];
                            jk < jk1; 
                            ++jk)
                            zF64[new_cof_base + jk] *= SQRT_2;
                }
            }

            // This pass reads ptr and codeptr from the operand on ws and writes to rs. i counts
            // output nonzeros and i_code counts written atoms.
            if (naoffs != 0)
            {
                int i = 0;
                int i_code = 0;

                // codeptr has one more entry than there are nonzeros. Entry i+1 is where nonzero
                // i's atoms end, so entry 0 must be 0.
                zI32[new_codeptr_base] = 0;
                if (!hassp)
                {
                    int idx = 0;
                    for (long b4_ = 0 ; b4_ < b4; ++b4_)
                        for (long b3_ = 0; b3_ < b3; ++b3_)
                            for (long b2_ = 0; b2_ < b2; ++b2_)
                                for (long b1_ = 0; b1_ < b1; ++b1_)
                                        for (long b0_ = 0; b0_ < b0; ++b0_)
                                        {
                                            // fac uses the same coordinate test as the coefficient
                                            // pass above.
                                            double fac = b1_ != b3_ ? SQRT_2 : 1.0;
                                            for (int jk = wI32[ptr_base + idx], jk1 = wI32[ptr_base + idx + 1];
                                                      jk < jk1; 
                                                      ++jk)
                                            {
                                                // add the existing code
                                                for (int jk_aop = wI32[codeptr_base + jk], jk_aop1 = wI32[codeptr_base + jk + 1];
                                                      jk_aop < jk_aop1;
                                                      ++jk_aop)
                                                {
                                                    zI32[new_code_base + i_code] = wI32[code_base + jk_aop];
                                                    zF64[new_const_base + i_code] = wF64[const_base + jk_aop];
                                                    ++i_code;
                                                }
                                                // add the additional scaling
                                                zI32[new_code_base + i_code] = ExprCode.CONST;
                                                zF64[new_const_base + i_code] = fac;
                                                // add the atom end code
                                                ++i_code;
                                                zI32[new_code_base + i_code] = ExprCode.MUL;

                                                // update
                                                ++i_code;
                                                // This records where nonzero i's atoms end, after
                                                // its copied atoms and the two appended ones.
                                                zI32[new_codeptr_base + i + 1] = i_code;
                                                ++i;
                                            }

                                            ++idx;
                                        }
                }
                else 
                {
                    long[] stride = new long[5];
                    stride[4] = 1;
                    stride[3] = b0*stride[4];
                    stride[2] = b1*stride[3];
                    stride[1] = b2*stride[2];
                    stride[0] = b3*stride[1];

                    for (int k = 0; k < nelm; ++k)
                    {
                        long idx = wI64[sp_base + k];

                        long i0 = (idx / stride[3] % b1);
                        long i2 = (idx / stride[1] % b3);
                        // The coordinates are recovered exactly as in the sparse coefficient pass.
                        double fac = i2 != i0 ? SQRT_2 : 1.0;

                        for (int jk = wI32[ptr_base + k], jk1 = wI32[ptr_base + k + 1];
                                  jk < jk1; 
                                  ++jk)
                        {
                            for (int jk_aop = wI32[codeptr_base + jk], jk_aop1 = wI32[codeptr_base + jk + 1];
                                      jk_aop < jk_aop1;
                                      ++jk_aop)
                            {
                                zI32[new_code_base + i_code] = wI32[code_base + jk_aop];
                                zF64[new_const_base + i_code] = wF64[const_base + jk_aop];
                                ++i_code;
                            }
                            // add the additional scaling
                            zI32[new_code_base + i_code] = ExprCode.CONST;
                            zF64[new_const_base + i_code] = fac;
                            // add the atom end
                            ++i_code;
                            zI32[new_code_base + i_code] = ExprCode.MUL;
                            
                            // update
                            ++i_code;
                            zI32[new_codeptr_base + i + 1] = i_code;
                            ++i;
                        }
                    }
                }
            }
        }
    }
}
