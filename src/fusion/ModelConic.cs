using System;
using System.Collections.Generic;

namespace evnerel.fusion
{
    /// <summary>
    /// Conic variables and constraints: affine rows (AFEs) grouped into affine conic constraints
    /// (ACCs), one task domain per model item, one ACC per cone along the domain's axis.
    /// </summary>
    public partial class Model
    {
        /// <summary>The afe_blocks block id of each conic variable's identity rows, by varid.</summary>
        private Dictionary<int, int> var_afe = new Dictionary<int, int>();

        public ConicVariable Variable(string name, ConeDomain dom) { return Variable(name, null, dom); }
        public ConicVariable Variable(string name, int size, ConeDomain dom) { return Variable(name, new int[] { size }, dom); }

        public ConicVariable Variable(string name, int[] shape, ConeDomain dom0)
        {
            Check_name(name);
            ConeDomain dom = dom0.Finalize_and_validate(shape);
            int n = (int)dom.Domsize;
            int[] nidxs = Alloc_vars(n, out int key);
            Task_var_putboundlist_fr(nidxs);
            int[] afes = Alloc_afes(n, out int afeid);
            int[] ptr = new int[n + 1];
            double[] ones = new double[n];
            for (int i = 0; i < n; ++i) { ptr[i + 1] = i + 1; ones[i] = 1.0; }
            Task_putafeflist(Array.ConvertAll(afes, a => (long)a), ptr, nidxs, ones, new double[n]);
            afe_blocks.Clear_row_code(afes);
            Append_accs(dom, afes);
            ConicVariable v = (ConicVariable)New_var(name, key, nidxs, dom.Shape, null, dom.Indexnames, dom.Int_flag,
                           varid => new ConicVariable(this, name, varid, dom.Shape, nidxs));
            var_afe[vars.Count - 1] = afeid;
            return v;
        }

        public ConicConstraint Constraint(Expression expr, ConeDomain dom) { return Constraint(null, expr, dom); }

        public ConicConstraint Constraint(string name, Expression expr, ConeDomain dom0)
        {
            Check_name(name);
            int[] shape = expr.GetShape();
            ConeDomain dom = dom0.Finalize_and_validate(shape);
            int[] afes = Alloc_afes((int)dom.Domsize, out int conid);
            Put_afe_rows(afes, expr);
            int acc0 = Append_accs(dom, afes);
            if (!string.IsNullOrEmpty(name) && afes.Length > 0)
            {
                string[][] names = Other_axes(dom.Shape, dom.Indexnames, dom.Axisidx, -1, out int[] dims);
                long[] sub = new long[Task_numacc() - acc0];
                for (int i = 0; i < sub.Length; ++i) sub[i] = acc0 + i;
                Task_format_acc_names(sub, Name_format(name, dims.Length), dims, names);
            }
            ConicConstraint c = new ConicConstraint(this, name, dom, shape, conid, afes, dom.Indexnames);
            acons[conid] = c;
            Add_name(name, c);
            return c;
        }

        /// <summary>
        /// Allocates n affine rows in afe_blocks (growing the task and the afe_acc/afe_pos tables).
        /// </summary>
        private int[] Alloc_afes(int n, out int id)
        {
            int[] afes = Alloc_rows(afe_blocks, n, out id, Task_numafe(), k => Task_append_afes(k));
            if (n > 0)
            {
                int max = afe_blocks.Blocks.Maxidx(id), old = afe_acc.Length;
                if (max >= old)
                {
                    Array.Resize(ref afe_acc, max + 1);
                    Array.Resize(ref afe_pos, max + 1);
                    for (int k = old; k <= max; ++k) afe_acc[k] = afe_pos[k] = -1;
                }
            }
            return afes;
        }

        /// <summary>
        /// Writes the expression into the affine rows (afes[i] gets element i of the full shape;
        /// negative entries, rows of stacked linear constraints, are skipped): linear terms into F
        /// (the constant on column 0), semidefinite terms into barF, parameter code into afe_blocks.
        /// </summary>
        private void Put_afe_rows(int[] afes, Expression expr)
        {
            if (Own_rows(afes, expr, Put_afe_rows)) return;
            int[] elm_of_pos = Linear_terms(afes.Length, expr, out int[] ptr, out int[] subj, out double[] cof);
            Task_putafeflist(Array.ConvertAll(afes, a => (long)a), ptr, subj, cof, new double[afes.Length]);
            if (Task_numbarvar() > 0)
            {
                Bar_terms(elm_of_pos, out int[] bptr, out int[] barsubj, out long[] matidx);
                Task_putafebarfrowlist(afes, bptr, barsubj, matidx);
            }
            afe_blocks.Clear_row_code(afes);
            if (rs.Ncodeatom > 0)
                afe_blocks.Replace_row_code(rs, Element_rows(afes), rs.Ptr_base, rs.Nidxs_base, rs.Codeptr_base, rs.Code_base, rs.Cconst_base);
        }

        /// <summary>
        /// Appends one task domain for the cone kind and one ACC per cone. The members of a cone are
        /// the elements along the domain's axis with all other indexes fixed; cones are numbered
        /// row-major over the other indexes, and the AFE list is ordered cone by cone. Returns the
        /// index of the first new ACC.
        /// </summary>
        private int Append_accs(ConeDomain dom, int[] afes)
        {
            int a = dom.Axisidx, n = a < 0 ? 1 : dom.Shape[a], inner = 1;
            for (int d = a + 1; d < dom.Shape.Length; ++d) inner *= dom.Shape[d];
            long domidx;
            switch (dom.Key)
            {
                case QConeKey.InQCone: domidx = Task_append_domain_quad(n); break;
                case QConeKey.InRotatedQCone: domidx = Task_append_domain_rquad(n); break;
                case QConeKey.InPExpCone: domidx = Task_append_domain_pexp(); break;
                case QConeKey.InDExpCone: domidx = Task_append_domain_dexp(); break;
                case QConeKey.InPPowCone: domidx = Task_append_domain_ppow(n, dom.Alpha); break;
                case QConeKey.InDPowCone: domidx = Task_append_domain_dpow(n, dom.Alpha); break;
                case QConeKey.InPGeoMeanCone: domidx = Task_append_domain_pgeomean(n); break;
                case QConeKey.InDGeoMeanCone: domidx = Task_append_domain_dgeomean(n); break;
                default: domidx = Task_append_domain_svec_psd(n); break;
            }
            int acc0 = Task_numacc();
            long[] list = new long[afes.Length];
            for (int p = 0; p < afes.Length; ++p)
            {
                int k = p / inner % n, c = p / (inner * n) * inner + p % inner;
                list[c * n + k] = afes[p];
                afe_acc[afes[p]] = acc0 + c;
                afe_pos[afes[p]] = k;
            }
            Task_append_accs(domidx, n == 0 ? 0 : afes.Length / n, list, new double[afes.Length]);
            return acc0;
        }

        partial void Clone_parts(Model that) { var_afe = new Dictionary<int, int>(that.var_afe); }

        partial void Remove_variable_parts(int varid)
        {
            if (var_afe.TryGetValue(varid, out int id)) { Release_afes(id); var_afe.Remove(varid); }
        }

        partial void Remove_conic_constraint(int conid)
        {
            if (!acons.TryGetValue(conid, out ModelConstraint c)) return;
            Release_afes(conid);
            acons.Remove(conid);
            Remove_name(c);
        }

        /// <summary>The affine rows (-1-k) among the rows of a constraint get the new expression.</summary>
        partial void Update_afes(int[] rows, Expression expr) { Put_afe_rows(Array.ConvertAll(rows, r => -1 - r), expr); }

        /// <summary>
        /// Frees an afe_blocks block: its rows are emptied, and the ACCs over them get the empty
        /// domain and no rows (the task cannot delete ACCs, and other ACC indexes stay valid).
        /// </summary>
        private void Release_afes(int id)
        {
            int[] afes = new int[afe_blocks.Blocksize(id)];
            afe_blocks.Release(id, afes);
            if (afes.Length == 0) return;
            long[] lafes = Array.ConvertAll(afes, a => (long)a);
            Task_clearafelist(lafes);
            List<long> accs = new List<long>();
            foreach (int k in afes)
            {
                if (afe_acc[k] >= 0 && !accs.Contains(afe_acc[k])) accs.Add(afe_acc[k]);
                afe_acc[k] = afe_pos[k] = -1;
            }
            long dom = Task_append_domain_empty();
            Task_putacclist(accs.ToArray(), accs.ConvertAll(a => dom).ToArray(), new long[0], null);
        }

        /// <summary>
        /// A conic variable's dual is the dual of its own cone: each column gets the doty of its
        /// identity row added to slx - sux.
        /// </summary>
        partial void Report_variable_duals(SolutionStruct sol)
        {
            foreach (KeyValuePair<int, int> e in var_afe)
            {
                int[] cols = new int[var_blocks.Blocksize(var_key[e.Key])], afes = new int[cols.Length];
                var_blocks.Get(var_key[e.Key], cols, 0);
                afe_blocks.Get(e.Value, afes, 0);
                for (int i = 0; i < cols.Length; ++i)
                    sol.Yx[cols[i]] += sol.Accy[sol.Accptr[afe_acc[afes[i]]] + afe_pos[afes[i]]];
            }
        }
    }
}
