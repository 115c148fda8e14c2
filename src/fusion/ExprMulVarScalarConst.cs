/*
 * Multiplies every element of a variable X by the constant C and keeps X's shape: each
 * instantiated element of X becomes one result entry with the single term C·x.
 */
namespace evnerel.fusion {
    public sealed class ExprMulVarScalarConst : BaseExpression {
        readonly double C;
        readonly Variable X;

        public ExprMulVarScalarConst(Variable x, double c)
                     : base(x.GetShape()) {
            X = x; C = c;
        }

        public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs) {
            int numinst = this.X.NumInst();
            int nelem = numinst;
            var shp = this.X.GetShape();
            int n_d = shp.Length;
            // The result is sparse when X instantiates fewer elements than its shape holds. In
            // that case Inst writes both the linear positions and the variable indices; otherwise
            // it writes only the indices, in element order.
            bool spr = Set.Size(shp) > nelem;

            rs.Alloc_expr(n_d, nelem, numinst, spr);

            var rs_ptr = rs.Ptr_base;
            var rs_nidxs = rs.Nidxs_base;
            var rs_sp = rs.Sp_base;
            var rs_cof = rs.Cof_base;
            var rs_shp = rs.Shape_base;

            if (spr)
                this.X.Inst(rs_sp, rs.I64, rs_nidxs, rs.I64);
            else
                this.X.Inst(rs_nidxs, rs.I64);

            var rsi = rs.I32;
            var rsl = rs.I64;
            var rsd = rs.F64;


            for (int i = 0; i < n_d; ++i) rsi[rs_shp + i] = shp[i];
            // Each entry has one term, so the term pointers run 0, 1, …, nelem.
            for (int i = 0; i < nelem + 1; ++i) rsi[rs_ptr + i] = i;
            // Every coefficient is written as C.
            for (int i = 0; i < numinst; ++i) rsd[rs_cof + i] = C;
        }
        public override string ToString() { return "ExprMulVarScalarConst()"; }
    } /*end of class ExprMulVarScalarConst*/
} /*end of namespace evnerel.fusion*/
