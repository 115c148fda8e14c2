/*
 * Keeps one triangle of an expression over two equally sized dimensions: an element survives when
 * its index along Dim0 is at least its index along Dim1. The result is sparse, but it lists every
 * kept position, empty or not. Eval runs the child onto ws and groups the shape into five blocks
 * around the two dimensions. A first pass counts surviving terms and code atoms so rs can be
 * allocated exactly. A second pass writes the kept positions in ascending linear order and copies
 * their terms, merging against a sparse child or indexing a dense one directly.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    public class ExprDenseTril : BaseExpression
    {
        /// <summary>
        /// These are the two axes of the triangle; the public constructor checks that they differ,
        /// are in range and have equal extents.
        /// </summary>
        private int Dim1;
        private int Dim0;
        private Expression Expr;

        /// <summary>
        /// Only stores the arguments; the trailing int gives it a signature distinct from the
        /// public constructor, which chains here and then validates against the child's static
        /// shape.
        /// </summary>
        private ExprDenseTril(int dim0, int dim1, Expression expr, int unchecked_)
          : base(expr.GetShape())
        {
            this.Expr = expr;
            this.Dim0 = dim0;
            this.Dim1 = dim1;
        }

        public ExprDenseTril(int dim0_, int dim1_, Expression expr)
          : this(dim0_, dim1_, expr, 1)
        {
            int[] shape = expr.GetShape();
            if (this.Dim0 == this.Dim1 || this.Dim0 < 0 || (this.Dim0 >= shape.Length || this.Dim1 < 0) || this.Dim1 >= shape.Length || shape[this.Dim0] != shape[this.Dim1])
                throw new DimensionError("Invalid dimension definitions");
        }

        public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
        {
            // The stacks are swapped so the child's result lands on ws, leaving rs for this node's
            // result.
            this.Expr.Eval(ws, rs, xs);
            ws.Pop_expr();
            int nd = ws.Nd;
            int nnz = ws.Nnz;
            int nelem = ws.Nelem;
            int ncodeatom = ws.Ncodeatom;
            bool hassp = ws.Hassp;
            int shapeBase = ws.Shape_base;
            int ptrBase = ws.Ptr_base;
            int codeBase = ws.Code_base;
            int codeptrBase = ws.Codeptr_base;
            int cconstBase = ws.Cconst_base;
            int nidxsBase = ws.Nidxs_base;
            int spBase = ws.Sp_base;
            int cofBase = ws.Cof_base;
            int[] i32 = ws.I32;
            long[] i64 = ws.I64;
            double[] f64 = ws.F64;
            // lo and hi order the two axes, and lowerFirst records whether Dim0 is lo, which
            // decides the loop bounds and comparisons used below.
            int lo = (this.Dim0 < this.Dim1 ? this.Dim0 : this.Dim1);
            int hi = (this.Dim0 > this.Dim1 ? this.Dim0 : this.Dim1);
            bool lowerFirst = this.Dim0 < this.Dim1;
            // Checked again against the shape the child actually produced at evaluation time.
            if (this.Dim0 == this.Dim1 || this.Dim0 < 0 || (this.Dim0 >= nd || this.Dim1 < 0) || this.Dim1 >= nd)
                throw new DimensionError("Invalid symmetry dimensions");
            if (i32[shapeBase + this.Dim0] != i32[shapeBase + this.Dim1])
                throw new DimensionError("Not symmetric in given dimensions");
            // dims groups the shape into five blocks: the axes before lo, lo itself, the axes
            // between, hi itself and the axes after; empty blocks stay 1. strides are their
            // row-major strides. Example: shape (2,3,3) with Dim0=1 and Dim1=2 gives dims
            // [2,3,1,3,1] and strides [9,3,3,1,1].
            int[] dims = new int[5];
            for (int k = 0; k < 5; ++k)
                dims[k] = 1;
            int k0 = 0;
            for (int end0 = lo; k0 < end0; ++k0)
                dims[0] *= i32[shapeBase + k0];
            dims[1] = i32[shapeBase + this.Dim0];
            int k2 = lo + 1;
            for (int end2 = hi; k2 < end2; ++k2)
                dims[2] *= i32[shapeBase + k2];
            dims[3] = i32[shapeBase + this.Dim1];
            int k4 = hi + 1;
            for (int end4 = nd; k4 < end4; ++k4)
                dims[4] *= i32[shapeBase + k4];
            int[] strides = new int[5];
            strides[4] = 1;
            for (int k = 1; k < 5; ++k)
                strides[5 - k - 1] = strides[5 - k] * dims[5 - k];
            int resultNnz = 0;
            // Each triangle has n(n+1)/2 kept positions, multiplied by the other blocks; the
            // example gives 2*1*1*6 = 12.
            int resultNelem = dims[0] * dims[2] * dims[4] * (dims[1] * (dims[1] + 1) / 2);
            int resultNcodeatom = 0;
            // The first pass sums the terms and code atoms of kept elements so Alloc_expr gets
            // exact sizes. An element's code atoms span codeptr from its first term to its
            // past-last term.
            if (hassp)
            {
                int symSize = dims[1];
                if (lowerFirst)
                {
                    for (int el = 0; el < nelem; ++el)
                    {
                        // Recovers the indices along lo and hi from the linear sparsity index;
                        // here lo is Dim0, so the test first >= second keeps the element.
                        long first = i64[spBase + el] / strides[1] % symSize;
                        long second = i64[spBase + el] / strides[3] % symSize;
                        if (first >= second)
                        {
                            resultNnz += i32[ptrBase + el + 1] - i32[ptrBase + el];
                            if (ncodeatom > 0)
                                resultNcodeatom += i32[codeptrBase + i32[ptrBase + el + 1]] - i32[codeptrBase + i32[ptrBase + el]];
                        }
                    }
                }
                else
                {
                    for (int el = 0; el < nelem; ++el)
                    {
                        // Here lo is Dim1, so first <= second keeps the same triangle.
                        long first = i64[spBase + el] / strides[1] % dims[1];
                        long second = i64[spBase + el] / strides[3] % dims[3];
                        if (first <= second)
                        {
                            resultNnz += i32[ptrBase + el + 1] - i32[ptrBase + el];
                            if (ncodeatom > 0)
                                resultNcodeatom += i32[codeptrBase + i32[ptrBase + el + 1]] - i32[codeptrBase + i32[ptrBase + el]];
                        }
                    }
                }
            }
            else if (lowerFirst)
            {
                // For a dense child, only kept positions are walked, and the child's ptr is
                // indexed by linear position. Because i3 stops at i1, the index along hi never
                // exceeds the index along lo.
                for (int i0 = 0; i0 < dims[0]; ++i0)
                {
                    for (int i1 = 0; i1 < dims[1]; ++i1)
                    {
                        for (int i2 = 0; i2 < dims[2]; ++i2)
                        {
                            for (int i3 = 0; i3 < i1 + 1; ++i3)
                            {
                                for (int i4 = 0; i4 < dims[4]; ++i4)
                                {
                                    int pos = i0 * strides[0] + i1 * strides[1] + i2 * strides[2] + i3 * strides[3] + i4 * strides[4];
                                    resultNnz += i32[ptrBase + pos + 1] - i32[ptrBase + pos];
                                    if (ncodeatom > 0)
                                        resultNcodeatom += i32[codeptrBase + i32[ptrBase + pos + 1]] - i32[codeptrBase + i32[ptrBase + pos]];
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i0 = 0; i0 < dims[0]; ++i0)
                {
                    for (int i1 = 0; i1 < dims[1]; ++i1)
                    {
                        for (int i2 = 0; i2 < dims[2]; ++i2)
                        {
                            // i3 starts at i1 because Dim0 is hi here, so its index stays at or
                            // above the index along Dim1.
                            for (int i3 = i1; i3 < dims[3]; ++i3)
                            {
                                for (int i4 = 0; i4 < dims[4]; ++i4)
                                {
                                    int pos = i0 * strides[0] + i1 * strides[1] + i2 * strides[2] + i3 * strides[3] + i4 * strides[4];
                                    resultNnz += i32[ptrBase + pos + 1] - i32[ptrBase + pos];
                                    if (ncodeatom > 0)
                                        resultNcodeatom += i32[codeptrBase + i32[ptrBase + pos + 1]] - i32[codeptrBase + i32[ptrBase + pos]];
                                }
                            }
                        }
                    }
                }
            }
            // Same count as resultNelem; it bounds the merge and copy loops below.
            int totalElem = dims[0] * dims[2] * dims[4] * dims[1] * (dims[1] + 1) / 2;
            // true marks the result as sparse; its sp lists all resultNelem kept positions.
            rs.Alloc_expr(nd, resultNelem, resultNnz, true, resultNcodeatom);
            int rPtrBase = rs.Ptr_base;
            int rShapeBase = rs.Shape_base;
            int rNidxsBase = rs.Nidxs_base;
            int rSpBase = rs.Sp_base;
            int rCofBase = rs.Cof_base;
            int rCodeBase = rs.Code_base;
            int rCodeptrBase = rs.Codeptr_base;
            int rCconstBase = rs.Cconst_base;
            int[] rI32 = rs.I32;
            long[] rI64 = rs.I64;
            double[] rF64 = rs.F64;
            rI32[rPtrBase] = 0;
            if (resultNcodeatom > 0)
                rI32[rCodeptrBase] = 0;
            int sk = 0;
            for (int send = nd; sk < send; ++sk)
                rI32[rShapeBase + sk] = i32[shapeBase + sk];
            // The loop nest runs in the same order as the strides, so sp comes out strictly
            // increasing, which the merge below relies on; count must match resultNelem.
            if (lowerFirst)
            {
                int count = 0;
                for (int i0 = 0; i0 < dims[0]; ++i0)
                {
                    for (int i1 = 0; i1 < dims[1]; ++i1)
                    {
                        for (int i2 = 0; i2 < dims[2]; ++i2)
                        {
                            for (int i3 = 0; i3 < i1 + 1; ++i3)
                            {
                                for (int i4 = 0; i4 < dims[4]; ++i4)
                                {
                                    rI64[rSpBase + count] = (i0 * strides[0] + i1 * strides[1] + i2 * strides[2] + i3 * strides[3] + i4 * strides[4]);
                                    ++count;
                                }
                            }
                        }
                    }
                }
                if (count != resultNelem)
                    throw new UnexpectedError("Internal: Invalid nelem");
            }
            else
            {
                int count = 0;
                for (int i0 = 0; i0 < dims[0]; ++i0)
                {
                    for (int i1 = 0; i1 < dims[1]; ++i1)
                    {
                        for (int i2 = 0; i2 < dims[2]; ++i2)
                        {
                            for (int i3 = i1; i3 < dims[3]; ++i3)
                            {
                                for (int i4 = 0; i4 < dims[4]; ++i4)
                                {
                                    rI64[rSpBase + count] = (i0 * strides[0] + i1 * strides[1] + i2 * strides[2] + i3 * strides[3] + i4 * strides[4]);
                                    ++count;
                                }
                            }
                        }
                    }
                }
                if (count != resultNelem)
                    throw new UnexpectedError("Internal: Invalid nelem");
            }
            int nzPos = 0;
            int codePos = 0;
            // Merges two increasing index lists. An input element below the current output slot
            // lies outside the triangle and is skipped. An output slot below the input has no
            // terms and gets an empty range. Equal entries copy the element's terms and their code
            // atoms.
            if (hassp)
            {
                int outPos = 0;
                int inPos = 0;
                while (inPos < nelem && outPos < totalElem)
                {
                    if (i64[spBase + inPos] < rI64[rSpBase + outPos])
                    {
                        ++inPos;
                    }
                    else
                    {
                        if (i64[spBase + inPos] > rI64[rSpBase + outPos])
                        {
                            rI32[rPtrBase + outPos + 1] = nzPos;
                            ++outPos;
                        }
                        else
                        {
                            for (int nz = i32[ptrBase + inPos]; nz < i32[ptrBase + inPos + 1]; ++nz)
                            {
                                rI64[rNidxsBase + nzPos] = i64[nidxsBase + nz];
                                rF64[rCofBase + nzPos] = f64[cofBase + nz];
                                if (resultNcodeatom > 0)
                                {
                                    for (int atom = i32[codeptrBase + nz]; atom < i32[codeptrBase + nz + 1]; ++atom)
                                    {
                                        rI32[rCodeBase + codePos] = i32[codeBase + atom];
                                        rF64[rCconstBase + codePos] = f64[cconstBase + atom];
                                        ++codePos;
                                    }
                                    // After each copied term, codeptr holds the running atom
                                    // offset, continuing from the 0 set above.
                                    rI32[rCodeptrBase + nzPos + 1] = codePos;
                                }
                                ++nzPos;
                            }
                            rI32[rPtrBase + outPos + 1] = nzPos;
                            ++inPos;
                            ++outPos;
                        }
                    }
                }
                // Once the input runs out, the remaining kept slots are closed as empty ranges.
                while (outPos < totalElem)
                {
                    rI32[rPtrBase + outPos + 1] = nzPos;
                    ++outPos;
                }
            }
            else
            {
                // For a dense child, each kept slot's sp value is its linear position in the
                // input, which indexes the child's ptr directly.
                for (int el = 0; el < totalElem; ++el)
                {
                    long src = rI64[rSpBase + el];
                    for (int nz = i32[ptrBase + (int) src]; nz < i32[ptrBase + (int) src + 1]; ++nz)
                    {
                        rI64[rNidxsBase + nzPos] = i64[nidxsBase + nz];
                        rF64[rCofBase + nzPos] = f64[cofBase + nz];
                        if (resultNcodeatom > 0)
                        {
                            for (int atom = i32[codeptrBase + nz]; atom < i32[codeptrBase + nz + 1]; ++atom)
                            {
                                rI32[rCodeBase + codePos] = i32[codeBase + atom];
                                rF64[rCconstBase + codePos] = f64[cconstBase + atom];
                                ++codePos;
                            }
                            rI32[rCodeptrBase + nzPos + 1] = codePos;
                        }
                        ++nzPos;
                    }
                    rI32[rPtrBase + el + 1] = nzPos;
                }
            }
            // Both passes must agree on the number of copied terms.
            if (nzPos != resultNnz)
                throw new UnexpectedError("Internal: Invalid nnz");
        }

        public override string ToString()
        {
            return new StringBuffer().A("ExprDenseTril(symdim=(").A(this.Dim0).A(",").A(this.Dim1).A("),")
                .A(this.Expr.ToString()).A(")").ToString();
        }
    }
}
