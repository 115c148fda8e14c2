/*
 * Converts the child's result into a form with no sparsity pattern, so every position of its shape
 * gets a slot in the pointer array. Eval runs the child onto ws and pops it, then allocates the
 * result on rs. Shape, terms and code data are copied in order. The pointer array is copied as is
 * for a dense child, or rebuilt from per-element term counts when the child was sparse.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    public class ExprDense : BaseExpression
    {
        private Expression Expr;

        public ExprDense(Expression expr)
          : base(expr.GetShape())
        {
            this.Expr = expr;
        }

        public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
        {
            // The stacks are passed swapped so the child's result lands on ws while rs serves as
            // its scratch space, leaving rs free to receive this node's result.
            this.Expr.Eval(ws, rs, xs);
            ws.Pop_expr();
            int nd = ws.Nd;
            int nnz = ws.Nnz;
            int nelem = ws.Nelem;
            int ncodeatom = ws.Ncodeatom;
            bool hassp = ws.Hassp;
            int shapeBase = ws.Shape_base;
            int ptrBase = ws.Ptr_base;
            int nidxsBase = ws.Nidxs_base;
            int cofBase = ws.Cof_base;
            int spBase = ws.Sp_base;
            int codeptrBase = ws.Codeptr_base;
            int codeBase = ws.Code_base;
            int cconstBase = ws.Cconst_base;
            int[] i32 = ws.I32;
            long[] i64 = ws.I64;
            double[] f64 = ws.F64;
            // For a sparse child the dense size is the product of the shape, and the division test
            // catches int overflow while skipping zero extents. For example, shape (3,4) gives 12.
            int size = 1;
            if (hassp)
            {
                bool fits = true;
                for (int k = 0; k < nd; ++k)
                {
                    int prod = size * i32[shapeBase + k];
                    fits = fits && (i32[shapeBase + k] == 0 || prod / i32[shapeBase + k] == size);
                    size = prod;
                }
                if (!fits)
                    throw new LengthError("The domain is too large");
            }
            else
                size = nelem;
            // false marks the result as having no sparsity pattern.
            rs.Alloc_expr(nd, size, nnz, false, ncodeatom);
            int rShapeBase = rs.Shape_base;
            int rPtrBase = rs.Ptr_base;
            int rNidxsBase = rs.Nidxs_base;
            int rCofBase = rs.Cof_base;
            int rCodeptrBase = rs.Codeptr_base;
            int rCodeBase = rs.Code_base;
            int rCconstBase = rs.Cconst_base;
            int[] rI32 = rs.I32;
            long[] rI64 = rs.I64;
            double[] rF64 = rs.F64;
            int sk = 0;
            for (int send = nd; sk < send; ++sk)
                rI32[rShapeBase + sk] = i32[shapeBase + sk];
            int nk = 0;
            for (int nend = nnz; nk < nend; ++nk)
                rI64[rNidxsBase + nk] = i64[nidxsBase + nk];
            int ck = 0;
            for (int cend = nnz; ck < cend; ++ck)
                rF64[rCofBase + ck] = f64[cofBase + ck];
            // Terms keep their order, so code data is copied verbatim; codeptr holds nnz+1
            // offsets.
            if (ncodeatom > 0)
            {
                for (int k = 0; k < nnz + 1; ++k)
                    rI32[rCodeptrBase + k] = i32[codeptrBase + k];
                for (int k = 0; k < ncodeatom; ++k)
                    rI32[rCodeBase + k] = i32[codeBase + k];
                for (int k = 0; k < ncodeatom; ++k)
                    rF64[rCconstBase + k] = f64[cconstBase + k];
            }
            if (!hassp)
            {
                for (int k = 0; k < size + 1; ++k)
                    rI32[rPtrBase + k] = i32[ptrBase + k];
            }
            else
            {
                // Each element's term count is scattered to slot sp+1 and then prefix-summed into
                // offsets. Example: size 6 and sp={1,5} with 2 and 1 terms gives [0,0,2,0,0,0,1],
                // then [0,0,2,2,2,2,3]. The terms copied above line up with these offsets only
                // when sp is increasing.
                for (int k = 0; k < size + 1; ++k)
                    rI32[rPtrBase + k] = 0;
                for (int k = 0; k < nelem; ++k)
                    rI32[(int) (rPtrBase + i64[spBase + k] + 1L)] = i32[ptrBase + k + 1] - i32[ptrBase + k];
                for (int k = 0; k < size; ++k)
                    rI32[rPtrBase + k + 1] += rI32[rPtrBase + k];
            }
        }

        public override string ToString()
        {
            return new StringBuffer().A("ExprDense(")
                .A(this.Expr.ToString()).A(")").ToString();
        }
    }
}
