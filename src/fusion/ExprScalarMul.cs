/*
 * Multiplies a scalar expression by a constant sparse matrix M, given as sorted triplets, and
 * yields an Mdim0×Mdim1 expression whose stored elements are exactly M's triplet positions. The
 * public constructor runs Validate first. Eval evaluates the scalar onto ws, pops it, and writes a
 * sparse result on rs in which each element holds every scalar term with its coefficient scaled by
 * the matching M value. When the scalar carries nonlinear code, each copied term gets that code
 * followed by CONST and MUL.
 */
using System;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    /// <summary>
    /// <para>
    /// Expression representing multiplication by a scalar which is semantically,
    /// equivalent to multiplying by a (sparse) matrix of specific type.
    /// Consequently we get shape <c>m</c>×<c>n</c>.
    /// </para>
    /// </summary>
    public sealed class ExprScalarMul:BaseExpression
    {
      
        private Expression Expr = null;
        /// <summary>
        /// M in triplet form, where Mval[t] sits at row Msubi[t] and column Msubj[t]; the triplets
        /// are sorted by row, then column, once validated.
        /// </summary>
        private double[] Mval = null;
        private int[] Msubj = null;
        private int[] Msubi = null;
        private int Mdim1;
        private int Mdim0;
    

        /// <summary>
        /// Stores the arguments unchecked; the shape is M's shape, independent of the scalar
        /// operand.
        /// </summary>
        protected internal ExprScalarMul(int mdim0, int mdim1, int[] msubi, int[] msubj, double[] mval, Expression expr, int validated) : base(new int[]{mdim0,mdim1})
        {
            Mdim0 = mdim0; Mdim1 = mdim1; Msubi = msubi; Msubj = msubj; Mval = mval; Expr = expr;
        }

        public ExprScalarMul(int mdim0, int mdim1, int[] msubi, int[] msubj, double[] mval, Expression expr) 
        : this(mdim0,mdim1,msubi,msubj,mval,expr,Validate(mdim0,mdim1,msubi,msubj,mval,expr)) 
       { }




        override public void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
        {
            // The scalar is evaluated onto ws with rs as scratch, and after Pop_expr the ws fields
            // still describe it.
            Expr.Eval(ws, rs, xs); ws.Pop_expr();
            int nd = ws.Nd, nelem = ws.Nelem, nnz = ws.Nnz;
            bool hassp = ws.Hassp;
            int ncodeatom = ws.Ncodeatom;
            int ptrb = ws.Ptr_base, spb = ws.Sp_base, nidxsb = ws.Nidxs_base, cofb = ws.Cof_base, codeb = ws.Code_base, codeptrb = ws.Codeptr_base, cconstb = ws.Cconst_base;
            int[] I32 = ws.I32; long[] I64 = ws.I64; double[] F64 = ws.F64;
            int nmval = Mval.Length;

            if (nd != 0) throw new DimensionError("Invalid expression shape");

            // A scalar with no stored element is zero, so the result is an empty sparse expression
            // that still carries the Mdim0×Mdim1 shape.
            if (nelem == 0)
            {
                rs.Alloc_expr(2, 0, 0, true);
                rs.I32[rs.Shape_base] = Mdim0; rs.I32[rs.Shape_base + 1] = Mdim1;
            }
            else
            {
                // Each of the nmval elements copies all nnz terms, and code needs ncodeatom atoms
                // per element plus two per copied term. For example, nmval = 3, nnz = 2 and
                // ncodeatom = 4 give 3*(4+4) = 24.
                int alloc_ncodeatom = nmval * (ncodeatom + (ncodeatom > 0 ? 2 * nnz : 0));
                rs.Alloc_expr(2, nmval, nmval * nnz, true, alloc_ncodeatom);
                int rptrb = rs.Ptr_base, ridxsb = rs.Nidxs_base, rspb = rs.Sp_base, rcofb = rs.Cof_base, rsb = rs.Shape_base, rcodeb = rs.Code_base, rcodeptrb = rs.Codeptr_base, rcconstb = rs.Cconst_base;
                int[] rI32 = rs.I32; long[] rI64 = rs.I64; double[] rF64 = rs.F64;

                rI32[rsb + 0] = Mdim0; rI32[rsb + 1] = Mdim1;
                int rcodepos = 0, rptrpos = 0;
                rI32[rptrb + 0] = 0;
                if (ncodeatom > 0)
                {
                    rI32[rcodeptrb] = 0;

                    for (int i = 0; i < Mval.Length; ++i)
                    {
                        // Terms are read from index 0 of the operand's term arrays, because its
                        // single element owns all nnz terms.
                        for (int j = 0; j < nnz; ++j)
                        {
                            rI64[ridxsb + rptrpos] = I64[nidxsb + j];
                            rF64[rcofb + rptrpos] = F64[cofb + j] * Mval[i];

                            // Copies the code of term j, then appends CONST with constant
                            // Mval[i] and then MUL. This mirrors the coefficient scaling on
                            // the line above for nonlinear code.
                            for (int p = I32[codeptrb + j], pe = I32[codeptrb + j + 1]; p < pe; ++p)
                            {
                                rI32[rcodeb + rcodepos] = I32[codeb + p];
                                rF64[rcconstb + rcodepos] = F64[cconstb + p];
                                ++rcodepos;
                            }
                            rI32[rcodeb + rcodepos] = ExprCode.CONST;
                            rF64[rcconstb + rcodepos] = Mval[i]; ++rcodepos;
                            rI32[rcodeb + rcodepos] = ExprCode.MUL; ++rcodepos;

                            rI32[rcodeptrb + rptrpos + 1] = rcodepos;
                            ++rptrpos;
                        }

                        // Linear index Msubi*Mdim1 + Msubj is computed in long, and the validated
                        // order keeps these strictly increasing; for example, Mdim1 = 4 and
                        // position (2,3) give 11.
                        rI64[rspb + i] = (long)Msubi[i] * Mdim1 + Msubj[i];
                        rI32[rptrb + i + 1] = rptrpos;
                    }
                }
                else
                {

                    // With no code atoms, only indices and scaled coefficients are copied per
                    // element.
                    for (int i = 0; i < Mval.Length; ++i)
                    {

                        for (int j = 0; j < nnz; ++j)
                        {
                            rI64[ridxsb + rptrpos] = I64[nidxsb + j];
                            rF64[rcofb + rptrpos] = F64[cofb + j] * Mval[i];
                            ++rptrpos;
                        }


                        rI64[rspb + i] = (long)Msubi[i] * Mdim1 + Msubj[i];
                        rI32[rptrb + i + 1] = rptrpos;
                    }
                }
            }
        }

        private static int Validate(int mdim0, int mdim1, int[] msubi, int[] msubj, double[] mval, Expression expr)
        {
            int nd = expr.GetND();
            // The operand must be a scalar and both dimensions of M non-negative.
            if (nd != 0) throw new DimensionError("Invalid operand dimensions");
            if (mdim0 < 0 || mdim1 < 0) throw new DimensionError("Invalid operand dimensions");
            if (msubi.Length != msubj.Length || msubi.Length != mval.Length) throw new LengthError("Invalid matrix data");


           

            var num = msubi.Length;
            Boolean invalid = false, unsorted = false;
            // Every triplet must lie within M's bounds and be strictly increasing in (row, column)
            // order, which rejects duplicates.
            for (int i = 0, e = num; i < e; ++i) invalid = invalid || (msubi[i] < 0 || msubi[i] >= mdim0 || msubj[i] < 0 || msubj[i] >= mdim1);
            for (int i = 0, e = num - 1; i < e; ++i) unsorted = unsorted || (msubi[i] > msubi[i + 1] || (msubi[i] == msubi[i + 1] && msubj[i] >= msubj[i + 1]));

            if (invalid) throw new LengthError("Invalid matrix data");
            if (unsorted) throw new LengthError("Unsorted matrix data");

            // The return value only feeds the protected constructor's parameter.
            return 1;

        }


        override public String ToString()
        {
            // M appears as the literal M, not as its entries.
            return new Utils.StringBuffer().A("ExprScalarMul(M,").A(Expr.ToString()).A(")").ToString();
           
        }

    } // ExprScalarMul
} // end namespace evnerel.fusion
