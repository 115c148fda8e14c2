using System;
using System.Collections.Generic;

namespace evnerel.fusion
{
    /// <summary>
    /// Semidefinite variables and constraints. A PSD variable is one task barvar per matrix; a PSD
    /// constraint gets a slack barvar S per matrix and rows E_lk - S_lk = 0 over the lower triangle.
    /// </summary>
    public partial class Model
    {
        /// <summary>Rows, slack elements, domain and picked positions of each PSD constraint, by conid.</summary>
        private Dictionary<int, (int[] rows, long[] slack, PSDDomain dom, long[] pos)> psd_cons = new Dictionary<int, (int[] rows, long[] slack, PSDDomain dom, long[] pos)>();

        public PSDVariable Variable(string name, PSDDomain dom) { return Variable(name, null, dom); }
        public PSDVariable Variable(string name, int n, PSDDomain dom) { return Variable(name, new int[] { n, n }, dom); }

        public PSDVariable Variable(string name, int[] shape, PSDDomain dom0)
        {
            Check_name(name);
            PSDDomain dom = dom0.Finalize_and_validate(shape);
            long[] nidxs = Alloc_barvars(dom.Shape, dom.Conedim1, dom.Conedim2, false, out int first, out long[] _);
            int n = dom.Shape[dom.Conedim1];
            int[] barvars = new int[n == 0 ? 0 : nidxs.Length / (n * (n + 1) / 2)];
            for (int m = 0; m < barvars.Length; ++m) barvars[m] = first + m;
            if (!string.IsNullOrEmpty(name) && barvars.Length > 0)
            {
                string[][] names = Other_axes(dom.Shape, dom.Indexnames, dom.Conedim1, dom.Conedim2, out int[] dims);
                Task_format_barvar_names(barvars, Name_format(name, dims.Length), dims, names);
            }
            PSDVariable v = new PSDVariable(this, name, vars.Count, dom.Shape, dom.Conedim1, dom.Conedim2, barvars, nidxs);
            vars.Add(v);
            var_key.Add(-1);
            Add_name(name, v);
            return v;
        }

        public PSDConstraint Constraint(Expression expr, PSDDomain dom) { return Constraint(null, expr, dom); }

        public PSDConstraint Constraint(string name, Expression expr, PSDDomain dom0)
        {
            Check_name(name);
            int[] shape = expr.GetShape();
            PSDDomain dom = dom0.Finalize_and_validate(shape);
            int c1 = dom.Conedim1, c2 = dom.Conedim2;
            long[] slack = Alloc_barvars(shape, c1, c2, c1 > c2, out int _, out long[] pos);
            int[] rows = Alloc_cons(slack.Length, out int conid);
            Put_psd_rows(rows, slack, dom, pos, expr);
            Task_con_putboundlist_fx(rows, new double[rows.Length]);
            if (!string.IsNullOrEmpty(name) && rows.Length > 0)
                Task_format_con_names(rows, Name_format(name, shape.Length), shape, pos, dom.Indexnames);
            PSDConstraint c = new PSDConstraint(this, name, conid, shape, c1, c2, slack, rows);
            psd_cons[conid] = (rows, slack, dom, pos);
            cons[conid] = c;
            Add_name(name, c);
            return c;
        }

        /// <summary>Writes rows E_lk - S_lk over the picked lower-triangle entries of the expression.</summary>
        private void Put_psd_rows(int[] rows, long[] slack, PSDDomain dom, long[] pos, Expression expr)
        {
            int c1 = dom.Conedim1, c2 = dom.Conedim2;
            Expression e = dom.Key == PSDKey.IsSymPSD ? new ExprSymmetrize(c1, c2, expr) : new ExprDenseTril(c1, c2, expr);
            long[] snidxs = new long[slack.Length];
            for (int i = 0; i < slack.Length; ++i) snidxs[i] = -(slack[i] + 1);
            Put_rows(rows, Expr.Sub(new ExprPick(e, pos), new SliceVariable(this, new int[] { slack.Length }, null, snidxs)));
        }

        /// <summary>
        /// Rewrites a whole PSD constraint whose rows are conidxs; false when conidxs hold no row
        /// of a PSD constraint. Part of one, or coefficients only (varidxs), cannot be updated.
        /// </summary>
        private bool Update_psd(int[] conidxs, Expression expr, int[] varidxs)
        {
            foreach (KeyValuePair<int, (int[] rows, long[] slack, PSDDomain dom, long[] pos)> kv in psd_cons)
            {
                if (!cons.ContainsKey(kv.Key) || !Array.Exists(conidxs, r => Array.IndexOf(kv.Value.rows, r) >= 0)) continue;
                if (varidxs != null || !new HashSet<int>(kv.Value.rows).SetEquals(conidxs))
                    throw new UpdateError("A semidefinite constraint can only be updated as a whole");
                Put_psd_rows(kv.Value.rows, kv.Value.slack, kv.Value.dom, kv.Value.pos, expr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends one barvar per matrix along axes a1, a2 of shape and records their elements
        /// (each lower triangle column by column, as Barx is read). Returns the element k of each
        /// lower-triangle entry in the loop order of PSDVariable (rowouter false) or PSDConstraint
        /// (rowouter true: its branch for a1 &gt; a2), and pos, the row-major position of the entry
        /// with the larger index on axis a1.
        /// </summary>
        private long[] Alloc_barvars(int[] shape, int a1, int a2, bool rowouter, out int first, out long[] pos)
        {
            int lo = Math.Min(a1, a2), hi = Math.Max(a1, a2), n = shape[a1], d0 = 1, d1 = 1, d2 = 1;
            for (int i = 0; i < shape.Length; ++i)
                if (i < lo) d0 *= shape[i]; else if (i > hi) d2 *= shape[i]; else if (i > lo && i < hi) d1 *= shape[i];
            int nt = n * (n + 1) / 2, num = n == 0 ? 0 : d0 * d1 * d2, k0 = numbarelm;
            first = num > 0 ? Task_append_barvar(n, num) : Task_numbarvar();
            if (numbarelm + num * nt > barelm_j.Length)
            {
                int cap = Math.Max(numbarelm + num * nt, 2 * barelm_j.Length);
                Array.Resize(ref barelm_j, cap); Array.Resize(ref barelm_l, cap); Array.Resize(ref barelm_kk, cap);
            }
            for (int m = 0; m < num; ++m)
                for (int c = 0; c < n; ++c)
                    for (int r = c; r < n; ++r, ++numbarelm)
                    { barelm_j[numbarelm] = first + m; barelm_l[numbarelm] = r; barelm_kk[numbarelm] = c; }
            long[] k = new long[num * nt];
            pos = new long[num * nt];
            int t = 0;
            for (int i = 0; i < d0; ++i)
                for (int o = 0; o < n; ++o)
                    for (int j = 0; j < d1; ++j)
                        for (int q = rowouter ? 0 : o; q < (rowouter ? o + 1 : n); ++q)
                            for (int s = 0; s < d2; ++s, ++t)
                            {
                                int r = rowouter ? o : q, c = rowouter ? q : o;
                                k[t] = k0 + ((i * d1 + j) * d2 + s) * nt + c * n - c * (c - 1) / 2 + r - c;
                                int ilo = a1 < a2 ? r : c, ihi = a1 < a2 ? c : r;
                                pos[t] = (((long)(i * n + ilo) * d1 + j) * n + ihi) * d2 + s;
                            }
            return k;
        }

        /// <summary>
        /// Clears the terms of a removed PSD variable's barvars in barA, barF and the objective.
        /// The barvars stay in the task (they cannot be deleted), unconstrained and unused.
        /// </summary>
        private void Clear_barvars(ModelVariable v)
        {
            long[] nat = new long[v.NumInst()];
            v.Inst(0, nat);
            HashSet<int> bj = new HashSet<int>();
            foreach (long k in nat) bj.Add(barelm_j[-k - 1]);
            evnerel.Task task = Task_get();
            long nz;
            task.getnumbaranz(out nz);
            long[] idx = new long[nz];
            task.getbarasparsity(out nz, idx);
            for (int t = 0; t < nz; ++t)
            {
                int i, j;
                task.getbaraidxij(idx[t], out i, out j);
                if (bj.Contains(j)) task.putbaraij(i, j, new long[0], new double[0]);
            }
            foreach (int j in bj)
            {
                for (long a = 0, na = task.getnumafe(); a < na; ++a)
                    task.putafebarfentrylist(new long[] { a }, new int[] { j }, new long[] { 0 }, new long[] { 0 }, new long[0], new double[0]);
                Task_putbarc(new int[] { j }, new int[] { 0 }, new int[] { 0 }, new double[] { 0.0 });
            }
        }

        /// <summary>
        /// Makes the rows of PSD constraints report E (Xc + S) as level and the slack's dual
        /// matrix as dual.
        /// </summary>
        private void Report_psd_values(SolutionStruct sol, bool hasprimal, bool hasdual)
        {
            foreach (KeyValuePair<int, (int[] rows, long[] slack, PSDDomain dom, long[] pos)> kv in psd_cons)
            {
                ModelConstraint c;
                if (!cons.TryGetValue(kv.Key, out c) || !(c is PSDConstraint)) continue;
                for (int i = 0; i < kv.Value.rows.Length; ++i)
                {
                    int r = kv.Value.rows[i];
                    long k = kv.Value.slack[i];
                    if (hasprimal) sol.Xc[r] += sol.Barx[k];
                    if (hasdual) sol.Y[r] = sol.Bars[k];
                }
            }
        }
    }
}
