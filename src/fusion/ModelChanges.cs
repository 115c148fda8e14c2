using System;
using System.Collections.Generic;

namespace evnerel.fusion
{
    public partial class Model
    {
        /// <summary>
        /// Copy constructor behind Clone: the task is cloned by the base class; blocks, items and
        /// solutions are copied, and every item is re-attached to the copy.
        /// </summary>
        protected Model(Model that) : base(that)
        {
            name = that.name;
            var_blocks = new LinkedBlocks(that.var_blocks);
            con_blocks = new RowBlockManager(that.con_blocks);
            afe_blocks = new RowBlockManager(that.afe_blocks);
            obj_blocks = new RowBlockManager(that.obj_blocks);
            barelm_j = (int[])that.barelm_j.Clone();
            barelm_l = (int[])that.barelm_l.Clone();
            barelm_kk = (int[])that.barelm_kk.Clone();
            numbarelm = that.numbarelm;
            afe_acc = (int[])that.afe_acc.Clone();
            afe_pos = (int[])that.afe_pos.Clone();
            param_value = (double[])that.param_value.Clone();
            param_num = that.param_num;
            var_key = new List<int>(that.var_key);
            psd_cons = new Dictionary<int, (int[] rows, long[] slack, PSDDomain dom, long[] pos)>(that.psd_cons);
            sol_itr = that.sol_itr == null ? null : that.sol_itr.Clone();
            sol_bas = that.sol_bas == null ? null : that.sol_bas.Clone();
            sol_itg = that.sol_itg == null ? null : that.sol_itg.Clone();
            acceptable_sol = that.acceptable_sol;
            solutionptr = that.solutionptr;
            Synched = that.Synched;

            Dictionary<object, object> map = new Dictionary<object, object>();
            vars = new List<ModelVariable>();
            foreach (ModelVariable v in that.vars)
            {
                ModelVariable nv = v == null ? null : v.Clone(this);
                if (v != null) map[v] = nv;
                vars.Add(nv);
            }
            cons = new Dictionary<int, ModelConstraint>();
            foreach (KeyValuePair<int, ModelConstraint> kv in that.cons)
                map[kv.Value] = cons[kv.Key] = kv.Value.Clone(this);
            acons = new Dictionary<int, ModelConstraint>();
            foreach (KeyValuePair<int, ModelConstraint> kv in that.acons)
                map[kv.Value] = acons[kv.Key] = kv.Value.Clone(this);
            names = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> kv in that.names)
                names[kv.Key] = kv.Value is ParameterImpl ? ((ParameterImpl)kv.Value).Clone(this) : map[kv.Value];
            Clone_parts(that);
        }

        /// <summary>Copies the state of the other parts of the model (conic, semidefinite, parameters).</summary>
        partial void Clone_parts(Model that);

        /// <summary>
        /// A copy of the model that solves on its own; its items are found by name.
        /// </summary>
        public Model Clone() { return new Model(this); }

        public Variable GetVariable(string name) { object v; return names.TryGetValue(name, out v) ? v as Variable : null; }
        public Constraint GetConstraint(string name) { object c; return names.TryGetValue(name, out c) ? c as Constraint : null; }

        /// <summary>
        /// Stores values of variables in the selected solution (defining it when absent); primal
        /// values also go to the task as an initial solution. Index 0 (the constant) is skipped.
        /// </summary>
        protected internal void SetVariableValues(bool primal, long[] nidxs, double[] values)
        {
            SolutionType which = solutionptr;
            if (which == SolutionType.Default)
                which = sol_itg != null || sol_itr == null && sol_bas == null ? SolutionType.Integer : sol_bas != null ? SolutionType.Basic : SolutionType.Interior;
            int numvar = Task_numvar();
            SolutionStruct s = Get_sol(which);
            if (s == null || s.Sol_numvar != numvar || s.Sol_numbarvar != numbarelm)
            {
                s = new SolutionStruct(numvar, Task_numcon(), numbarelm, 0, 0);
                s.Xx[0] = 1.0;
                if (which == SolutionType.Interior) sol_itr = s;
                else if (which == SolutionType.Basic) sol_bas = s;
                else sol_itg = s;
            }
            for (int i = 0; i < nidxs.Length; ++i)
            {
                long j = nidxs[i];
                if (j > 0) (primal ? s.Xx : s.Yx)[j] = values[i];
                else if (j < 0) (primal ? s.Barx : s.Bars)[-j - 1] = values[i];
            }
            if (primal) Task_putxx_slice(which, 0, numvar, s.Xx);
        }

        /// <summary>
        /// Removes a variable block: its columns are emptied, fixed at 0 and handed back for reuse.
        /// </summary>
        protected internal void RemoveVariableBlock(long varid)
        {
            ModelVariable v = vars[(int)varid];
            if (v == null) return;
            int key = var_key[(int)varid];
            if (key >= 0)
            {
                int[] cols = new int[var_blocks.Blocksize(key)];
                var_blocks.Get(key, cols, 0);
                Free_columns(cols);
                var_blocks.Free(key);
            }
            if (v is PSDVariable) Clear_barvars(v);
            Remove_variable_parts((int)varid);
            vars[(int)varid] = null;
            Remove_name(v);
        }

        /// <summary>Removes what the other parts attached to a variable (affine rows, cones).</summary>
        partial void Remove_variable_parts(int varid);

        private void Free_columns(int[] cols)
        {
            if (cols.Length == 0) return;
            Task_clearacollist(cols);
            int numafe = Task_numafe();
            int[] afei = new int[numafe * cols.Length], afej = new int[afei.Length];
            for (int i = 0, t = 0; i < numafe; ++i)
                foreach (int j in cols) { afei[t] = i; afej[t++] = j; }
            Task_putafefijlist(afei, afej, new double[afei.Length]);
            Task_putclist(cols, new double[cols.Length]);
            Task_var_putboundlist_fx(cols, new double[cols.Length]);
            Task_var_putcontlist(cols);
            HashSet<int> set = new HashSet<int>(cols);
            foreach (RowBlockManager b in new RowBlockManager[] { con_blocks, afe_blocks, obj_blocks }) Drop_param_terms(b, set);
        }

        /// <summary>
        /// Drops the parameterized terms on the given columns from every row of b, so that parameter
        /// values are not written onto the columns when a new variable reuses them.
        /// </summary>
        private static void Drop_param_terms(RowBlockManager b, HashSet<int> cols)
        {
            for (int r = 0; b.Row_param_ptrb != null && r < b.Row_param_ptrb.Length; ++r)
            {
                int e = b.Row_param_ptrb[r], c = b.Row_code_ptr[r], ce = c;
                for (int p = e, pe = b.Row_param_ptre[r]; p < pe; ce += b.Param_code_sizes[p++])
                {
                    int sz = b.Param_code_sizes[p];
                    if (cols.Contains((int)b.Param_varidx[p])) { b.Code_used -= sz; b.Varidx_used--; continue; }
                    Array.Copy(b.Code, ce, b.Code, c, sz);
                    Array.Copy(b.Cconst, ce, b.Cconst, c, sz);
                    b.Param_varidx[e] = b.Param_varidx[p];
                    b.Param_code_sizes[e++] = sz;
                    c += sz;
                }
                b.Row_param_ptre[r] = e;
            }
        }

        /// <summary>
        /// Removes a constraint block: rows (conid >= 0) are emptied, freed and handed back for
        /// reuse; conic blocks arrive as -1-conid.
        /// </summary>
        protected internal void RemoveConstraintBlock(int conid)
        {
            if (conid >= 0)
            {
                ModelConstraint c;
                if (!cons.TryGetValue(conid, out c)) return;
                int[] rows = new int[con_blocks.Blocksize(conid)];
                con_blocks.Release(conid, rows);
                if (rows.Length > 0)
                {
                    Task_cleararowlist(rows);
                    Task_con_putboundlist_fr(rows);
                }
                cons.Remove(conid);
                psd_cons.Remove(conid);
                Remove_name(c);
            }
            else
                Remove_conic_constraint(-1 - conid);
        }

        /// <summary>Removes a conic constraint block (see the conic part).</summary>
        partial void Remove_conic_constraint(int conid);

        private void Remove_name(object item)
        {
            foreach (KeyValuePair<string, object> kv in names)
                if (kv.Value == item) { names.Remove(kv.Key); break; }
        }

        /// <summary>
        /// Replaces the rows (>= 0) and affine rows (-1-k) of a constraint by a new expression.
        /// </summary>
        protected internal void Update(int[] conidxs, Expression expr)
        {
            if (Update_psd(conidxs, expr, null)) return;
            Put_rows(conidxs, expr);
            Update_afes(conidxs, expr);
        }

        /// <summary>Rewrites the affine rows -1-k among rows with expr (see the conic part).</summary>
        partial void Update_afes(int[] rows, Expression expr);

        /// <summary>
        /// Replaces only the coefficients of columns varidxs (sorted; 0 is the constant term) in
        /// the rows of a constraint.
        /// </summary>
        protected internal void Update(int[] conidxs, Expression expr, int[] varidxs)
        {
            Update_psd(conidxs, expr, varidxs);
            Eval(expr);
            int[] elm = Element_of_position(conidxs.Length);
            List<int> subi = new List<int>(), subj = new List<int>(), afei = new List<int>(), afej = new List<int>();
            List<double> val = new List<double>(), afev = new List<double>();
            for (int p = 0; p < conidxs.Length; ++p)
            {
                int r = conidxs[p];
                if (r >= 0 ? con_blocks.Row_is_parameterized(r) : afe_blocks.Row_is_parameterized(-1 - r))
                    throw new UpdateError();
                int i = elm[p], t = i < 0 ? 0 : rs.I32[rs.Ptr_base + i], te = i < 0 ? 0 : rs.I32[rs.Ptr_base + i + 1];
                foreach (int j in varidxs)
                {
                    double v = 0.0;
                    for (; t < te && rs.I64[rs.Nidxs_base + t] < j; ++t) { }
                    for (; t < te && rs.I64[rs.Nidxs_base + t] == j; ++t) v += rs.F64[rs.Cof_base + t];
                    if (r >= 0) { subi.Add(r); subj.Add(j); val.Add(v); }
                    else { afei.Add(-1 - r); afej.Add(j); afev.Add(v); }
                }
            }
            Task_putaijlist(subi.ToArray(), subj.ToArray(), val.ToArray(), subi.Count);
            Task_putafefijlist(afei.ToArray(), afej.ToArray(), afev.ToArray());
        }
    }
}
