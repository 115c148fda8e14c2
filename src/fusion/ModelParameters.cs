using System;

namespace evnerel.fusion
{
    /// <summary>
    /// Parameters: one value per model-level parameter index in param_value. Rows, affine rows and
    /// the objective hold the parameterized terms as code (con_blocks, afe_blocks, obj_blocks), and
    /// their coefficients are written into the task before each solve.
    /// </summary>
    public partial class Model
    {
        public ParameterImpl Parameter(string name) { return Parameter(name, new int[0], null); }
        public ParameterImpl Parameter(string name, int size) { return Parameter(name, new int[] { size }, null); }
        public ParameterImpl Parameter(string name, int[] shape) { return Parameter(name, shape, null); }

        /// <summary>
        /// A parameter of the given shape, dense, or sparse with one row of coordinates per stored
        /// entry. Its entries get consecutive new indexes, with value 0.
        /// </summary>
        public ParameterImpl Parameter(string name, int[] shape, int[,] sparsity)
        {
            Check_name(name);
            long[] sp = Sparsity(sparsity, shape, false, out int[] _);
            int n = sp == null ? (int)Set.Size(shape) : sp.Length;
            int[] nidxs = new int[n];
            for (int i = 0; i < n; ++i) nidxs[i] = param_num + i;
            param_num += n;
            if (param_num > param_value.Length) Array.Resize(ref param_value, Math.Max(param_num, 2 * param_value.Length));
            ParameterImpl p = new ParameterImpl(this, shape, sp, nidxs);
            Add_name(name, p);
            return p;
        }

        public ParameterImpl GetParameter(string name) { object p; return names.TryGetValue(name, out p) ? p as ParameterImpl : null; }

        protected internal double[] GetParameterValue(int[] nidxs)
        {
            double[] r = new double[nidxs.Length];
            for (int i = 0; i < nidxs.Length; ++i) r[i] = param_value[nidxs[i]];
            return r;
        }

        /// <summary>values may be longer than nidxs (ParameterImpl.SetValue(double) on a sparse parameter).</summary>
        protected internal void SetParameterValue(int[] nidxs, double[] values)
        {
            for (int i = 0; i < nidxs.Length; ++i) param_value[nidxs[i]] = values[i];
            Synched = false;
        }

        /// <summary>
        /// The objective's parameterized constant goes to c[0]: column 0 is fixed to 1, and
        /// Objective resets c[0] to 0 when it rewrites the objective.
        /// </summary>
        partial void Flush_parameters()
        {
            int[] subi, subj; double[] val;
            if (Param_triplets(con_blocks, out subi, out subj, out val)) Task_putaijlist(subi, subj, val, subi.Length);
            if (Param_triplets(afe_blocks, out subi, out subj, out val)) Task_putafefijlist(subi, subj, val);
            if (Param_triplets(obj_blocks, out subi, out subj, out val)) Task_putclist(subj, val);
        }

        /// <summary>The current (row, column, value) of every parameterized term of b; false when there are none.</summary>
        private bool Param_triplets(RowBlockManager b, out int[] subi, out int[] subj, out double[] val)
        {
            int n = b.Is_parameterized() ? b.Num_parameterized() : 0;
            subi = new int[n]; subj = new int[n]; val = new double[n];
            if (n > 0) { xs.Clear(); b.Evaluate(xs, param_value, subi, subj, val); }
            return n > 0;
        }
    }
}
