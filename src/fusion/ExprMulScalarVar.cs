/*
 * Represents a constant sparse matrix M, given as sorted (row, column, value) triplets, multiplied
 * by one scalar variable x, as a two-dimensional expression. The public constructor validates the
 * triplets, and Eval writes one result entry per stored entry of M, each holding the single term
 * M[i,j]·x.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion {
    public class ExprMulScalarVar : BaseExpression {
        readonly Variable X;
        readonly double[] Mcof;
        readonly int[] Msubj;
        readonly int[] Msubi;
        readonly int Mdimj;
        readonly int Mdimi;
        /// <summary>
        /// C# runs the this(...) call first, so the triplets are stored before the checks below
        /// run, and a failed check throws afterwards. Indices must lie in range, and the triplets
        /// must be strictly increasing in row-major order, so a repeated position is rejected.
        /// </summary>
        public ExprMulScalarVar(int mdimi, int mdimj,
                                int[] msubi, int[] msubj, double[] mcof, Variable x)
                 : this(mdimi, mdimj, Tools.Arraycopy(msubi), Tools.Arraycopy(msubj), Tools.Arraycopy(mcof), x,1) {
            if (x.GetND() != 0)
                throw new DimensionError("Invalid Variable size");

            if (mdimi<0 || mdimj<0 || msubi.Length != msubj.Length || msubi.Length != mcof.Length)
                throw new LengthError("Invalid Matrix data");
            
            bool anyErrIdx = false;
            for (int n = 0,_b= msubi.Length; n < _b; ++n) {
                if (msubi[n] < 0 || msubi[n] >= mdimi
                    || msubj[n] < 0 || msubj[n] >= mdimj) {
                    anyErrIdx = true;
                }
            }
            if (anyErrIdx) {
                throw new IndexError("Invalid Matrix data");
            }
            
            bool anyErrSorted = false;
            for (int n = 1,_b= msubi.Length; n < _b; ++n) {
                if (msubi[n] < msubi[n-1] || (msubi[n] == msubi[n-1]  && msubj[n] <= msubj[n-1]))
                    anyErrSorted = true;
            }
            if (anyErrSorted) throw new IndexError("Matrix data not correctly sorted");
            
        }
        /// <summary>
        /// Stores the arrays as given and checks nothing, so a caller must already pass triplets
        /// that meet the public constructor's rules.
        /// </summary>
        protected internal ExprMulScalarVar(int mdimi, int mdimj,
                                int[] msubi, int[] msubj, double[] mcof, Variable x,int unchecked_)
            :base(new int[]{mdimi,mdimj}) {
            Mdimi=mdimi;
            Mdimj=mdimj;
            Msubi=msubi;
            Msubj=msubj;
            Mcof=mcof;

            X=x;
        }
        public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs) {
            // With no instantiated element of x, the result gets zero entries and zero terms, and
            // only its shape is written.
            if (X.NumInst() == 0) {
                rs.Alloc_expr(2, 0, 0, false);
                rs.I32[rs.Shape_base] = Mdimi;
                rs.I32[rs.Shape_base + 1] = Mdimj;
            }
            else {
                long[] memsrc = new long[1];
                // Inst writes the linear variable index of x's one element into memsrc[0], and
                // every result term refers to it.
                X.Inst(0, memsrc);
                long xraveled = memsrc[0];

                int mnnz = Msubi.Length;
                int res_nnz = mnnz;
                int res_nidxs = mnnz;

                // condition for sparsity of result expresion
                bool spr = mnnz < (long)Mdimi * Mdimj;
                rs.Alloc_expr(2, res_nidxs, res_nnz, spr);
                // setup expr pointers
                int rs_ptr = rs.Ptr_base;
                rs.I32[rs.Shape_base] = Mdimi;
                rs.I32[rs.Shape_base + 1] = Mdimj;
                int rs_pidxs = rs.Nidxs_base;
                int rs_psp = rs.Sp_base;
                int rs_pcof = rs.Cof_base;
                // refs to rs WorkStack
                int[] rsi = rs.I32;
                long[] rsl = rs.I64;
                double[] rsd = rs.F64;

                for (int i = 0,_b=res_nidxs; i < _b; ++i) rsd[rs_pcof + i] = Mcof[i];
                for (int i = 0,_b= res_nidxs; i < _b; ++i) rsl[rs_pidxs + i] = xraveled;
                // assume sorted
                if (spr) {
                    // Each sparse entry records its row-major position; for example, entry (1,2)
                    // of a 2×3 M gives 1·3+2 = 5.
                    for (int i = 0,_b= mnnz; i < _b; ++i) rsl[rs_psp + i] = (long)Msubi[i] * Mdimj + Msubj[i];
                }
                // Each result entry holds exactly one term, so the pointers run 0, 1, ..., mnnz.
                for (int i = 0,_b= mnnz + 1; i < _b; ++i) rsi[rs_ptr + i] = i;
            }
        }
        public override string ToString() {
            return new StringBuffer().A("ExprMulScalarVar(M(").A(Mdimi)
                                      .A(","  ).A(Mdimj)
                                      .A("), ").A(X.ToString())
                                      .A(")").ToString();
        }
    }
}
