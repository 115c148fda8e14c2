using System;
using System.Collections.Generic;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    /// <summary>
    /// An optimization model: variables, constraints and an objective over one task.
    /// Task variable 0 is the constant term, fixed to 1.0, so a constant in an expression is
    /// its coefficient on column 0. A negative variable index -(k+1) is semidefinite element k;
    /// a negative constraint index -1-k is affine (conic) row k.
    /// </summary>
    public partial class Model : BaseModel
    {
        private string name;
        /// <summary>Task columns; the first block is column 0, the constant term.</summary>
        private LinkedBlocks var_blocks;
        /// <summary>Task rows of linear, ranged and semidefinite constraints; block id = conid.</summary>
        private RowBlockManager con_blocks;
        /// <summary>Affine rows of conic constraints and conic variables.</summary>
        private RowBlockManager afe_blocks;
        /// <summary>Parameter code of the objective, one row (0).</summary>
        private RowBlockManager obj_blocks;

        /// <summary>Every variable and constraint block by its id, for removal and cloning.</summary>
        private List<ModelVariable> vars;
        /// <summary>The var_blocks key of each variable, by varid (-1 when it owns no columns).</summary>
        private List<int> var_key = new List<int>();
        private Dictionary<int, ModelConstraint> cons;
        private Dictionary<int, ModelConstraint> acons;
        private Dictionary<string, object> names;

        /// <summary>Semidefinite element k is element (barelm_l[k], barelm_kk[k]) of barvar barelm_j[k].</summary>
        private int[] barelm_j = new int[0], barelm_l = new int[0], barelm_kk = new int[0];
        private int numbarelm = 0;

        /// <summary>Affine row k is element afe_pos[k] of ACC afe_acc[k] (-1 when unused).</summary>
        private int[] afe_acc = new int[0], afe_pos = new int[0];

        private double[] param_value = new double[0];
        private int param_num = 0;

        private SolutionStruct sol_itr, sol_bas, sol_itg;
        private AccSolutionStatus acceptable_sol = AccSolutionStatus.Optimal;
        private SolutionType solutionptr = SolutionType.Default;

        private WorkStack rs = new WorkStack(), ws = new WorkStack(), xs = new WorkStack();

        public Model() : this((string)null) { }

        public Model(string name) : base(name, null)
        {
            this.name = name ?? "";
            var_blocks = new LinkedBlocks();
            con_blocks = new RowBlockManager();
            afe_blocks = new RowBlockManager();
            obj_blocks = new RowBlockManager();
            obj_blocks.Allocate(new int[1]);
            vars = new List<ModelVariable>();
            cons = new Dictionary<int, ModelConstraint>();
            acons = new Dictionary<int, ModelConstraint>();
            names = new Dictionary<string, object>();
            // The constant term: the first block gets column 0, fixed to 1.
            int[] c0 = Alloc_vars(1, out int _);
            Task_var_putboundlist_fx(c0, new double[] { 1.0 });
        }

        public string GetName() { return name; }

        public evnerel.Task GetTask() { return Task_get(); }

        public static void PutLicenseCode(int[] code) { Env_putlicensecode(code); }
        public static void PutLicensePath(string licfile) { Env_putlicensepath(licfile); }
        public static void PutLicenseWait(bool wait) { Env_putlicensewait(wait); }
        public static string GetVersion() { return Env_getversion(); }

        // ------------------------------------------------------------------
        // Variables
        // ------------------------------------------------------------------

        public LinearVariable Variable(string name) { return Variable(name, new int[0], Domain.Unbounded()); }
        public LinearVariable Variable(string name, int size) { return Variable(name, new int[] { size }, Domain.Unbounded()); }
        public LinearVariable Variable(string name, int[] shape) { return Variable(name, shape, Domain.Unbounded()); }
        public LinearVariable Variable(string name, LinearDomain dom) { return Variable(name, null, dom); }
        public LinearVariable Variable(string name, int size, LinearDomain dom) { return Variable(name, new int[] { size }, dom); }
        public RangedVariable Variable(string name, RangeDomain dom) { return Variable(name, null, dom); }
        public RangedVariable Variable(string name, int size, RangeDomain dom) { return Variable(name, new int[] { size }, dom); }

        public LinearVariable Variable(string name, int[] shape, LinearDomain dom0)
        {
            Check_name(name);
            LinearDomain dom = dom0.Finalize_and_validate(shape);
            int[] perm;
            long[] sp = Sparsity(dom.Sparsity, dom.Shape, dom.Empty, out perm);
            int n = sp == null ? (int)dom.Domsize : sp.Length;
            int[] nidxs = Alloc_vars(n, out int key);
            Put_var_bounds(nidxs, dom.Key, Bounds(dom.Bnd, perm, n));
            return (LinearVariable)New_var(name, key, nidxs, dom.Shape, sp, dom.Indexnames, dom.Cardinal_flag,
                           varid => new LinearVariable(this, name, varid, dom.Shape, sp, nidxs));
        }

        private void Put_var_bounds(int[] cols, RelationKey key, double[] bnd)
        {
            switch (key)
            {
                case RelationKey.EqualsTo: Task_var_putboundlist_fx(cols, bnd); break;
                case RelationKey.GreaterThan: Task_var_putboundlist_lo(cols, bnd); break;
                case RelationKey.LessThan: Task_var_putboundlist_up(cols, bnd); break;
                default: Task_var_putboundlist_fr(cols); break;
            }
        }

        // A symmetric n x n variable has one column per lower-triangle element; (i,j) and (j,i) share it.
        public LinearVariable Variable(string name, SymmetricLinearDomain dom) { return Variable(name, dom.Dim, dom); }
        public RangedVariable Variable(string name, SymmetricRangeDomain dom) { return Variable(name, dom.Dim, dom); }

        public LinearVariable Variable(string name, int n, SymmetricLinearDomain sdom)
        {
            Check_name(name);
            // Bounds given per pattern entry are checked against the pattern; a full n x n array as it is.
            bool perentry = sdom.Sparsity != null && (sdom.Dom.Bnd == null || sdom.Dom.Bnd.Length != n * n);
            LinearDomain dom = (perentry ? new LinearDomain(sdom.Dom).Sparse(sdom.Sparsity) : sdom.Dom).Finalize_and_validate(new int[] { n, n });
            int[] cols = Alloc_symmetric(n, sdom.Sparsity, dom.Bnd == null ? 0 : dom.Bnd.Length, out int key, out long[] sp, out int[] nidxs, out int[] bnd_of_col);
            Put_var_bounds(cols, dom.Key, Bounds(dom.Bnd, bnd_of_col, cols.Length));
            return (LinearVariable)New_var(name, key, nidxs, dom.Shape, sp, dom.Indexnames, sdom.Cardinal_flag,
                           varid => new LinearVariable(this, name, varid, dom.Shape, sp, nidxs));
        }

        public RangedVariable Variable(string name, int n, SymmetricRangeDomain sdom)
        {
            Check_name(name);
            RangeDomain dom = sdom.Finalize_and_validate(new int[] { n, n });
            int[] cols = Alloc_symmetric(n, dom.Sparsity, dom.Lb.Length, out int key, out long[] sp, out int[] nidxs, out int[] bnd_of_col);
            Task_var_putboundlist_ra(cols, Bounds(dom.Lb, bnd_of_col, cols.Length), Bounds(dom.Ub, bnd_of_col, cols.Length));
            return (RangedVariable)New_var(name, key, nidxs, dom.Shape, sp, dom.Indexnames, dom.Cardinal_flag,
                           varid => new RangedVariable(this, name, varid, dom.Shape, sp, nidxs));
        }

        /// <summary>
        /// Columns of a symmetric n x n variable, one per lower-triangle element (all, or those of
        /// the pattern and its mirror); sp and nidxs give the stored positions (sp null when dense)
        /// and their columns; bnd_of_col the bound entry of each column (its pattern row when the
        /// bounds follow the pattern, else its position).
        /// </summary>
        private int[] Alloc_symmetric(int n, int[,] pattern, int nbnd, out int key, out long[] sp, out int[] nidxs, out int[] bnd_of_col)
        {
            SortedDictionary<int, int> pairs = new SortedDictionary<int, int>();
            for (int k = 0, rows = pattern == null ? n * n : pattern.GetLength(0); k < rows; ++k)
            {
                int i = pattern == null ? k / n : pattern[k, 0], j = pattern == null ? k % n : pattern[k, 1];
                if (pattern != null || i >= j)
                    pairs[Math.Max(i, j) * n + Math.Min(i, j)] = pattern != null && nbnd == rows ? k : Math.Max(i, j) * n + Math.Min(i, j);
            }
            int[] cols = Alloc_vars(pairs.Count, out key);
            Dictionary<long, int> colof = new Dictionary<long, int>();
            SortedSet<long> pos = new SortedSet<long>();
            bnd_of_col = new int[cols.Length];
            int t = 0;
            foreach (KeyValuePair<int, int> kv in pairs)
            {
                int i = kv.Key / n, j = kv.Key % n;
                colof[kv.Key] = cols[t];
                bnd_of_col[t++] = kv.Value;
                pos.Add(i * n + j);
                pos.Add(j * n + i);
            }
            nidxs = new int[pos.Count];
            t = 0;
            foreach (long p in pos) nidxs[t++] = colof[Math.Max(p / n, p % n) * n + Math.Min(p / n, p % n)];
            sp = pattern == null ? null : new List<long>(pos).ToArray();
            return cols;
        }

        public RangedVariable Variable(string name, int[] shape, RangeDomain dom0)
        {
            Check_name(name);
            // Integral() and Sparse() of a symmetric range domain return it typed as RangeDomain.
            if (dom0 is SymmetricRangeDomain sdom) return Variable(name, shape == null ? sdom.Dim : shape[0], sdom);
            RangeDomain dom = dom0.Finalize_and_validate(shape);
            int[] perm;
            long[] sp = Sparsity(dom.Sparsity, dom.Shape, dom.Empty, out perm);
            int n = sp == null ? (int)dom.Domsize : sp.Length;
            int[] nidxs = Alloc_vars(n, out int key);
            Task_var_putboundlist_ra(nidxs, Bounds(dom.Lb, perm, n), Bounds(dom.Ub, perm, n));
            return (RangedVariable)New_var(name, key, nidxs, dom.Shape, sp, dom.Indexnames, dom.Cardinal_flag,
                           varid => new RangedVariable(this, name, varid, dom.Shape, sp, nidxs));
        }

        /// <summary>
        /// Sets type and names of freshly allocated columns and registers the variable.
        /// </summary>
        private ModelVariable New_var(string name, int key, int[] nidxs, int[] shape, long[] sp, string[][] indexnames, bool integer,
                                      Func<int, ModelVariable> make)
        {
            if (integer) Task_var_putintlist(nidxs);
            else Task_var_putcontlist(nidxs);
            if (!string.IsNullOrEmpty(name) && nidxs.Length > 0)
                Task_format_var_names(nidxs, Name_format(name, shape.Length), shape, sp, indexnames);
            int varid = vars.Count;
            ModelVariable v = make(varid);
            vars.Add(v);
            var_key.Add(key);
            Add_name(name, v);
            return v;
        }

        /// <summary>
        /// Allocates n task columns (growing the task when needed) and returns them.
        /// </summary>
        private int[] Alloc_vars(int n, out int key)
        {
            key = var_blocks.Alloc(n);
            int[] idxs = new int[n];
            if (n > 0)
            {
                var_blocks.Get(key, idxs, 0);
                int num = Task_numvar(), max = var_blocks.Maxidx(key);
                if (max >= num) Task_append_var(max + 1 - num);
            }
            return idxs;
        }

        /// <summary>
        /// Allocates n task rows in con_blocks (growing the task when needed).
        /// </summary>
        private int[] Alloc_cons(int n, out int conid)
        {
            return Alloc_rows(con_blocks, n, out conid, Task_numcon(), k => Task_append_con(k));
        }

        /// <summary>
        /// Allocates n rows of blocks; when the highest one is not below have (the task's count),
        /// append(k) adds the k missing task items.
        /// </summary>
        private static int[] Alloc_rows(RowBlockManager blocks, int n, out int id, int have, Action<int> append)
        {
            int[] rows = new int[n];
            id = blocks.Allocate(rows);
            int max = n > 0 ? blocks.Blocks.Maxidx(id) : -1;
            if (max >= have) append(max + 1 - have);
            return rows;
        }

        /// <summary>
        /// Turns a domain sparsity pattern (one row of coordinates per element) into sorted
        /// row-major positions; perm[i] is the domain element stored at position i. Null when dense.
        /// </summary>
        private static long[] Sparsity(int[,] pattern, int[] shape, bool empty, out int[] perm)
        {
            perm = null;
            if (empty) { perm = new int[0]; return new long[0]; }
            if (pattern == null) return null;
            int n = pattern.GetLength(0), nd = pattern.GetLength(1);
            long[] pos = new long[n];
            perm = new int[n];
            for (int i = 0; i < n; ++i)
            {
                long p = 0;
                for (int d = 0; d < nd; ++d) p = p * shape[d] + pattern[i, d];
                pos[i] = p;
                perm[i] = i;
            }
            Array.Sort((long[])pos.Clone(), perm);
            Array.Sort(pos);
            return pos;
        }

        /// <summary>
        /// Bound values for n elements: a single value is spread over all of them, and a
        /// permutation from Sparsity reorders the values.
        /// </summary>
        private static double[] Bounds(double[] b, int[] perm, int n)
        {
            double[] r = new double[n];
            if (b == null) return r;
            for (int i = 0; i < n; ++i)
                r[i] = b.Length == 1 ? b[0] : b[perm == null ? i : perm[i]];
            return r;
        }

        /// <summary>Bounds of the n rows of a constraint; elements a sparse domain leaves out get 0.</summary>
        private static double[] Row_bounds(double[] b, int[,] pattern, int[] shape, bool empty, int n)
        {
            long[] pos = Sparsity(pattern, shape, empty, out int[] perm);
            if (pos == null) return Bounds(b, null, n);
            double[] r = new double[n], v = Bounds(b, perm, pos.Length);
            for (int i = 0; i < pos.Length; ++i) r[pos[i]] = v[i];
            return r;
        }

        /// <summary>"x[{0},{1}]" for a two-dimensional item named x; the task fills in the indexes.</summary>
        private static string Name_format(string name, int nd)
        {
            var sb = new System.Text.StringBuilder(name.Replace("{", "{{").Replace("}", "}}"));
            if (nd > 0)
            {
                sb.Append("[");
                for (int i = 0; i < nd; ++i) sb.Append(i > 0 ? "," : "").Append("{").Append(i).Append("}");
                sb.Append("]");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The shape and index names left when axes a1 and a2 are taken out: the items that stand
        /// for the elements along those axes (cones, matrices) are named over the other axes.
        /// </summary>
        private static string[][] Other_axes(int[] shape, string[][] indexnames, int a1, int a2, out int[] dims)
        {
            List<int> d = new List<int>();
            List<string[]> n = new List<string[]>();
            for (int i = 0; i < shape.Length; ++i)
                if (i != a1 && i != a2)
                {
                    d.Add(shape[i]);
                    n.Add(indexnames != null && i < indexnames.Length ? indexnames[i] : null);
                }
            dims = d.ToArray();
            return indexnames == null ? null : n.ToArray();
        }

        private void Check_name(string name)
        {
            if (!string.IsNullOrEmpty(name) && names.ContainsKey(name))
                throw new NameError("Duplicate name '" + name + "'");
        }

        private void Add_name(string name, object item)
        {
            if (!string.IsNullOrEmpty(name)) names[name] = item;
        }

        // ------------------------------------------------------------------
        // Constraints
        // ------------------------------------------------------------------

        public LinearConstraint Constraint(Expression expr, LinearDomain dom) { return Constraint(null, expr, dom); }
        public RangedConstraint Constraint(Expression expr, RangeDomain dom) { return Constraint(null, expr, dom); }

        public LinearConstraint Constraint(string name, Expression expr, LinearDomain dom0)
        {
            Check_name(name);
            int[] shape = expr.GetShape();
            LinearDomain dom = dom0.Finalize_and_validate(shape);
            int n = (int)dom.Domsize;
            int[] rows = Alloc_cons(n, out int conid);
            Put_rows(rows, expr);
            double[] bnd = Row_bounds(dom.Bnd, dom.Sparsity, dom.Shape, dom.Empty, n);
            switch (dom.Key)
            {
                case RelationKey.EqualsTo: Task_con_putboundlist_fx(rows, bnd); break;
                case RelationKey.GreaterThan: Task_con_putboundlist_lo(rows, bnd); break;
                case RelationKey.LessThan: Task_con_putboundlist_up(rows, bnd); break;
                default: Task_con_putboundlist_fr(rows); break;
            }
            return (LinearConstraint)New_con(name, conid, rows, shape, dom.Indexnames,
                           new LinearConstraint(this, name, conid, shape, rows, dom.Indexnames));
        }

        public RangedConstraint Constraint(string name, Expression expr, RangeDomain dom0)
        {
            Check_name(name);
            int[] shape = expr.GetShape();
            RangeDomain dom = dom0.Finalize_and_validate(shape);
            int n = (int)dom.Domsize;
            int[] rows = Alloc_cons(n, out int conid);
            Put_rows(rows, expr);
            Task_con_putboundlist_ra(rows, Row_bounds(dom.Lb, dom.Sparsity, dom.Shape, dom.Empty, n), Row_bounds(dom.Ub, dom.Sparsity, dom.Shape, dom.Empty, n));
            return (RangedConstraint)New_con(name, conid, rows, shape, dom.Indexnames,
                           new RangedConstraint(this, name, shape, rows, conid));
        }

        private ModelConstraint New_con(string name, int conid, int[] rows, int[] shape, string[][] indexnames, ModelConstraint c)
        {
            if (!string.IsNullOrEmpty(name) && rows.Length > 0)
                Task_format_con_names(rows, Name_format(name, shape.Length), shape, null, indexnames);
            cons[conid] = c;
            Add_name(name, c);
            return c;
        }

        /// <summary>
        /// Evaluates an expression onto rs, compressed (sorted, merged terms) and with constant
        /// parameter code folded. The header is popped, so rs's *_base fields describe it.
        /// </summary>
        private void Eval(Expression expr)
        {
            rs.Clear(); ws.Clear(); xs.Clear();
            new ExprOptimizeCode(new ExprCompress(expr)).Eval(rs, ws, xs);
            rs.Pop_expr();
        }

        /// <summary>
        /// Row of the evaluated element i: rows[position of element i].
        /// </summary>
        private int[] Element_rows(int[] rows)
        {
            int[] er = new int[rs.Nelem];
            for (int i = 0; i < rs.Nelem; ++i)
                er[i] = rows[rs.Hassp ? (int)rs.I64[rs.Sp_base + i] : i];
            return er;
        }

        /// <summary>
        /// Writes the expression into the task rows (rows[i] gets element i of the full shape;
        /// rows of missing elements are emptied): linear terms into A, semidefinite terms into
        /// barA, parameter code into con_blocks.
        /// </summary>
        private void Put_rows(int[] rows, Expression expr)
        {
            if (Own_rows(rows, expr, Put_rows)) return;
            int[] elm_of_pos = Linear_terms(rows.Length, expr, out int[] ptr, out int[] subj, out double[] cof);
            Task_putarowlist(rows, Array.ConvertAll(ptr, p => (long)p), subj, cof);
            if (Task_numbarvar() > 0)
            {
                Bar_terms(elm_of_pos, out int[] bptr, out int[] barsubj, out long[] matidx);
                Task_putbararowlist(rows, Array.ConvertAll(bptr, p => (long)p), barsubj, matidx);
            }
            con_blocks.Clear_row_code(rows);
            if (rs.Ncodeatom > 0)
                con_blocks.Replace_row_code(rs, Element_rows(rows), rs.Ptr_base, rs.Nidxs_base, rs.Codeptr_base, rs.Code_base, rs.Cconst_base);
        }

        /// <summary>
        /// For the rows of a stack of constraints: negative entries belong to the other kind
        /// (affine rows of conic constraints, or rows of linear ones), and a row given more than
        /// once (a constraint stacked twice) takes its last position. Unless every entry is a
        /// distinct row of this kind, put is called on just those rows with the picked elements
        /// (parameter code is kept per element), and true is returned: nothing is left to write.
        /// </summary>
        private static bool Own_rows(int[] rows, Expression expr, Action<int[], Expression> put)
        {
            List<int> pos = new List<int>();
            HashSet<int> seen = new HashSet<int>();
            for (int p = rows.Length - 1; p >= 0; --p) if (rows[p] >= 0 && seen.Add(rows[p])) pos.Insert(0, p);
            if (pos.Count == rows.Length && pos.Count > 0) return false;
            if (pos.Count > 0) put(pos.ConvertAll(p => rows[p]).ToArray(), new ExprPick(expr, pos.ConvertAll(p => (long)p).ToArray()));
            return true;
        }

        /// <summary>
        /// Evaluates expr (n positions) and gathers its linear terms position by position, in CSR
        /// form (ptr, subj, cof; column 0 is the constant). Returns the element at each position.
        /// </summary>
        private int[] Linear_terms(int n, Expression expr, out int[] ptr, out int[] subj, out double[] cof)
        {
            Eval(expr);
            ptr = new int[n + 1];
            List<int> sub = new List<int>();
            List<double> val = new List<double>();
            int[] elm_of_pos = Element_of_position(n);
            for (int p = 0; p < n; ++p)
            {
                int i = elm_of_pos[p];
                if (i >= 0)
                    for (int j = rs.I32[rs.Ptr_base + i]; j < rs.I32[rs.Ptr_base + i + 1]; ++j)
                    {
                        long nidx = rs.I64[rs.Nidxs_base + j];
                        if (nidx >= 0) { sub.Add((int)nidx); val.Add(rs.F64[rs.Cof_base + j]); }
                    }
                ptr[p + 1] = sub.Count;
            }
            subj = sub.ToArray();
            cof = val.ToArray();
            return elm_of_pos;
        }

        /// <summary>
        /// For each position of the evaluated expression (n in all), the element stored there, or -1.
        /// </summary>
        private int[] Element_of_position(int n)
        {
            int[] r = new int[n];
            for (int p = 0; p < n; ++p) r[p] = rs.Hassp ? -1 : (p < rs.Nelem ? p : -1);
            if (rs.Hassp)
                for (int i = 0; i < rs.Nelem; ++i) r[(int)rs.I64[rs.Sp_base + i]] = i;
            return r;
        }

        /// <summary>
        /// Collects the semidefinite terms of the evaluated expression on rs, position by position,
        /// into one symmetric matrix per (position, barvar): a coefficient c on the off-diagonal
        /// element (l,k) becomes c/2 at (l,k), since X_lk and X_kl are the same element. Appends the
        /// matrices to the task and returns, per position, the range [ptr[p],ptr[p+1]) of
        /// (barvar, matrix index) pairs.
        /// </summary>
        private void Bar_terms(int[] elm_of_pos, out int[] ptr, out int[] barsubj, out long[] matidx)
        {
            int n = elm_of_pos.Length;
            ptr = new int[n + 1];
            List<int> bsub = new List<int>(), dims = new List<int>(), subk = new List<int>(), subl = new List<int>();
            List<long> nz = new List<long>();
            List<double> val = new List<double>();
            for (int p = 0; p < n; ++p)
            {
                int i = elm_of_pos[p];
                if (i >= 0)
                {
                    // Terms are sorted by index, so the elements of one barvar are consecutive
                    // (their element numbers are consecutive per barvar).
                    int prevj = -1;
                    for (int j = rs.I32[rs.Ptr_base + i]; j < rs.I32[rs.Ptr_base + i + 1]; ++j)
                    {
                        long nidx = rs.I64[rs.Nidxs_base + j];
                        if (nidx >= 0) continue;
                        int k = (int)(-nidx - 1);
                        int bj = barelm_j[k], l = barelm_l[k], kk = barelm_kk[k];
                        double c = rs.F64[rs.Cof_base + j];
                        if (bj != prevj)
                        {
                            bsub.Add(bj); dims.Add(Task_barvardim(bj)); nz.Add(0);
                            prevj = bj;
                        }
                        subk.Add(l); subl.Add(kk); val.Add(l == kk ? c : 0.5 * c);
                        nz[nz.Count - 1]++;
                    }
                }
                ptr[p + 1] = bsub.Count;
            }
            barsubj = bsub.ToArray();
            matidx = bsub.Count > 0 ? Task_appendsymmatlist(dims.ToArray(), nz.ToArray(), subk.ToArray(), subl.ToArray(), val.ToArray()) : new long[0];
        }

        // ------------------------------------------------------------------
        // Objective
        // ------------------------------------------------------------------

        public void Objective(ObjectiveSense sense, Expression expr) { Objective(null, sense, expr); }
        public void Objective(string name, ObjectiveSense sense, double c) { Objective(name, sense, Expr.ConstTerm(c)); }

        public void Objective(string name, ObjectiveSense sense, Expression expr)
        {
            Eval(expr);
            if (rs.Nelem > 1) throw new DimensionError("Objective expression must be a scalar");
            List<int> subj = new List<int>();
            List<double> cof = new List<double>();
            double cfix = 0.0;
            if (rs.Nelem == 1)
                for (int j = rs.I32[rs.Ptr_base]; j < rs.I32[rs.Ptr_base + 1]; ++j)
                {
                    long nidx = rs.I64[rs.Nidxs_base + j];
                    if (nidx == 0) cfix += rs.F64[rs.Cof_base + j];
                    else if (nidx > 0) { subj.Add((int)nidx); cof.Add(rs.F64[rs.Cof_base + j]); }
                }
            Task_putobjectivename(name);
            Task_putobjective(sense == ObjectiveSense.Maximize, subj.ToArray(), cof.ToArray(), cfix);
            if (Task_numbarvar() > 0)
            {
                // C_j is replaced for every barvar; barvars without terms get an empty matrix.
                List<int> bj = new List<int>(), bk = new List<int>(), bl = new List<int>();
                List<double> bv = new List<double>();
                if (rs.Nelem == 1)
                    for (int j = rs.I32[rs.Ptr_base]; j < rs.I32[rs.Ptr_base + 1]; ++j)
                    {
                        long nidx = rs.I64[rs.Nidxs_base + j];
                        if (nidx >= 0) continue;
                        int k = (int)(-nidx - 1);
                        double c = rs.F64[rs.Cof_base + j];
                        bj.Add(barelm_j[k]); bk.Add(barelm_l[k]); bl.Add(barelm_kk[k]);
                        bv.Add(barelm_l[k] == barelm_kk[k] ? c : 0.5 * c);
                    }
                for (int j = 0, nb = Task_numbarvar(); j < nb; ++j)
                    if (!bj.Contains(j)) { bj.Add(j); bk.Add(0); bl.Add(0); bv.Add(0.0); }
                Task_putbarc(bj.ToArray(), bk.ToArray(), bl.ToArray(), bv.ToArray());
            }
            if (rs.Ncodeatom > 0 && rs.Nelem == 1)
                obj_blocks.Replace_row_code(rs, new int[] { 0 }, rs.Ptr_base, rs.Nidxs_base, rs.Codeptr_base, rs.Code_base, rs.Cconst_base);
            else
                obj_blocks.Clear_row_code(new int[] { 0 });
        }

        // ------------------------------------------------------------------
        // Solve and solutions
        // ------------------------------------------------------------------

        /// <summary>Writes the current parameter values into the task (see the parameter part).</summary>
        partial void Flush_parameters();

        /// <summary>Adds the cone duals of conic variables to their column duals (see the conic part).</summary>
        partial void Report_variable_duals(SolutionStruct sol);

        public void Solve() { Solve_(false, null, null); }

        private void Solve_(bool remote, string server, string port)
        {
            Flush_parameters();
            Task_solve(remote, server, port);
            Task_post_solve();
            Synched = true;
        }

        protected internal override void Clear_solutions()
        {
            sol_itr = null;
            sol_bas = null;
            sol_itg = null;
        }

        protected internal override void Report_solution(SolutionType soltype, ProblemStatus prosta, SolutionStatus psolsta, SolutionStatus dsolsta,
                                                         double pobj, double dobj, int numvar, int numcon, int numbarelm, int numacc, int numaccelm,
                                                         bool hasprimal, bool hasdual)
        {
            SolutionStruct sol = new SolutionStruct(numvar, numcon, numbarelm, numacc, numaccelm);
            sol.Probstatus = prosta;
            sol.Pstatus = psolsta;
            sol.Dstatus = dsolsta;
            sol.Pobj = pobj;
            sol.Dobj = dobj;
            if (hasprimal)
            {
                if (numvar > 0) Report_solution_get_xx(sol.Xx);
                if (numcon > 0) Report_solution_get_xc(sol.Xc);
                if (numbarelm > 0) Report_solution_get_barx(sol.Barx);
                if (numacc > 0) Report_solution_get_accx(sol.Accx);
            }
            if (hasdual)
            {
                if (numvar > 0)
                {
                    Report_solution_get_slx(sol.Slx);
                    Report_solution_get_sux(sol.Sux);
                    for (int i = 0; i < numvar; ++i) sol.Yx[i] = sol.Slx[i] - sol.Sux[i];
                }
                if (numcon > 0)
                {
                    Report_solution_get_slc(sol.Slc);
                    Report_solution_get_suc(sol.Suc);
                    for (int i = 0; i < numcon; ++i) sol.Y[i] = sol.Slc[i] - sol.Suc[i];
                }
                if (numbarelm > 0) Report_solution_get_bars(sol.Bars);
                if (numacc > 0) Report_solution_get_accy(sol.Accy);
            }
            if (numacc > 0)
            {
                Report_solution_get_accptr(sol.Accptr);
                sol.Accptr[numacc] = numaccelm;
            }
            if (hasdual) Report_variable_duals(sol);
            Report_psd_values(sol, hasprimal, hasdual);
            switch (soltype)
            {
                case SolutionType.Interior: sol_itr = sol; break;
                case SolutionType.Basic: sol_bas = sol; break;
                case SolutionType.Integer: sol_itg = sol; break;
            }
        }

        private SolutionStruct Get_sol(SolutionType which)
        {
            switch (which)
            {
                case SolutionType.Interior: return sol_itr;
                case SolutionType.Basic: return sol_bas;
                case SolutionType.Integer: return sol_itg;
                default: return sol_itg ?? sol_bas ?? sol_itr;
            }
        }

        private SolutionStruct Primal_sol()
        {
            SolutionStruct s = Get_sol(solutionptr);
            if (s == null || !s.IsPrimalAcceptable(acceptable_sol)) throw new SolutionError();
            return s;
        }

        private SolutionStruct Dual_sol()
        {
            SolutionStruct s = Get_sol(solutionptr);
            if (s == null || !s.IsDualAcceptable(acceptable_sol)) throw new SolutionError();
            return s;
        }

        public void SelectedSolution(SolutionType which) { solutionptr = which; }
        public void AcceptedSolutionStatus(AccSolutionStatus what) { acceptable_sol = what; }
        public AccSolutionStatus GetAcceptedSolutionStatus() { return acceptable_sol; }

        public SolutionStatus GetPrimalSolutionStatus()
        {
            SolutionStruct s = Get_sol(solutionptr);
            return s == null ? SolutionStatus.Undefined : s.Pstatus;
        }

        public SolutionStatus GetDualSolutionStatus()
        {
            SolutionStruct s = Get_sol(solutionptr);
            return s == null ? SolutionStatus.Undefined : s.Dstatus;
        }

        public ProblemStatus GetProblemStatus()
        {
            SolutionStruct s = Get_sol(solutionptr);
            return s == null ? ProblemStatus.Unknown : s.Probstatus;
        }

        public double PrimalObjValue() { return Primal_sol().Pobj; }
        public double DualObjValue() { return Dual_sol().Dobj; }

        protected internal void GetVariableValues(bool primal, long[] nidxs, double[] target, int offset)
        {
            SolutionStruct s = primal ? Primal_sol() : Dual_sol();
            for (int i = 0; i < nidxs.Length; ++i)
            {
                long j = nidxs[i];
                // Index 0 (the constant term) stands for the unstored elements of a sparse variable.
                target[offset + i] = j > 0 ? (primal ? s.Xx : s.Yx)[j] : j == 0 ? 0.0 : (primal ? s.Barx : s.Bars)[-j - 1];
            }
        }

        protected internal void GetVariableDuals(bool lower, long[] nidxs, double[] target, int offset)
        {
            SolutionStruct s = Dual_sol();
            for (int i = 0; i < nidxs.Length; ++i)
                target[offset + i] = nidxs[i] > 0 ? (lower ? s.Slx[nidxs[i]] : -s.Sux[nidxs[i]]) : 0.0;
        }

        protected internal void GetConstraintValues(bool primal, int[] nidxs, double[] target, int offset)
        {
            SolutionStruct s = primal ? Primal_sol() : Dual_sol();
            for (int i = 0; i < nidxs.Length; ++i)
            {
                int r = nidxs[i];
                if (r >= 0)
                    target[offset + i] = (primal ? s.Xc : s.Y)[r];
                else
                {
                    int k = -1 - r;
                    target[offset + i] = (primal ? s.Accx : s.Accy)[s.Accptr[afe_acc[k]] + afe_pos[k]];
                }
            }
        }

        protected internal void GetConstraintDuals(bool lower, int[] nidxs, double[] target, int offset)
        {
            SolutionStruct s = Dual_sol();
            for (int i = 0; i < nidxs.Length; ++i)
                target[offset + i] = nidxs[i] >= 0 ? (lower ? s.Slc[nidxs[i]] : -s.Suc[nidxs[i]]) : 0.0;
        }

        // ------------------------------------------------------------------
        // Integrality
        // ------------------------------------------------------------------

        protected internal void Make_integer(long[] nidxs) { Task_var_putintlist(Columns(nidxs)); }
        protected internal void Make_continuous(long[] nidxs) { Task_var_putcontlist(Columns(nidxs)); }

        /// <summary>The linear columns among nidxs; semidefinite elements cannot be integer.</summary>
        private static int[] Columns(long[] nidxs)
        {
            List<int> r = new List<int>();
            foreach (long j in nidxs)
            {
                if (j < 0) throw new UnimplementedError("Cannot make PSDVariable elements integer");
                if (j > 0) r.Add((int)j);
            }
            return r.ToArray();
        }
    }
}
