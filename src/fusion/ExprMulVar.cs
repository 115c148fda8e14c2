/*
 * Builds the affine expression for a constant sparse matrix M, held as row-major sorted (row,
 * column, value) triplets, multiplied by a matrix variable X: M·X when Left is set, X·M otherwise.
 * Eval dispatches to one of two evaluators. Each evaluator first counts the result's entries and
 * terms, then allocates the result on rs with Alloc_expr. It then fills the variable indices, the
 * coefficients, the per-entry term pointers and, for a sparse result, each entry's row-major
 * position. Eval_right keeps its scratch on ws and restores its stack tops on exit, while
 * Eval_left keeps its scratch on xs and clears it.
 */
#pragma warning disable 1591
using evnerel.fusion.Utils;

namespace evnerel.fusion {
    public class ExprMulVar : BaseExpression {
        /// <summary>
        /// True for M·X and false for X·M; it selects the evaluator and the result shape.
        /// </summary>
        readonly bool Left;
        readonly Variable X;
        /// <summary>
        /// Triplet n is (Msubi[n], Msubj[n]) with value Mcof[n], ordered by row and then by column.
        /// </summary>
        readonly double[] Mcof;
        readonly int[] Msubj;
        readonly int[] Msubi;
        readonly int Mdimj;
        readonly int Mdimi;
        /// <summary>
        /// Requires X to be a matrix whose inner dimension matches M: for M·X the rows of X must
        /// equal M's columns, and for X·M the columns of X must equal M's rows. It also requires
        /// arrays of equal length and, through Validate, in-range and strictly sorted triplets.
        /// These checks run after the this(...) call.
        /// </summary>
        public ExprMulVar(bool left, int mdimi, int mdimj,
                               int[] msubi, int[] msubj, double[] mcof, Variable x)
            : this(left, mdimi, mdimj, msubi, msubj, mcof, x, 1) {
            int[] xshape = x.GetShape();
            int rank = xshape.Length;
            if (rank != 2)
                throw new DimensionError("Mismatching operand dimensions");
            if (left && xshape[0] != mdimj)
                throw new DimensionError("Mismatching operand dimensions");
            if (!left && xshape[1] != mdimi)
                throw new DimensionError("Mismatching operand dimensions");
            if (msubi.Length != msubj.Length || msubi.Length != mcof.Length)
                throw new LengthError("Mismatching matrix data lengths");
            Validate(mdimi, mdimj, msubi, msubj, mcof);
        }
        /// <summary>
        /// Performs no checks; the result shape comes from Resshape.
        /// </summary>
        protected internal ExprMulVar(bool left, int mdimi, int mdimj,
                                  int[] msubi, int[] msubj, double[] mcof, Variable x,
                                  int unchecked_)
            : base(Resshape(mdimi, mdimj, x.GetShape(), left)) {
            Left = left;
            X = x;
            Mdimi = mdimi;
            Mdimj = mdimj;
            Msubi = Tools.Arraycopy(msubi);
            Msubj = Tools.Arraycopy(msubj);
            Mcof = Tools.Arraycopy(mcof);
        }
        public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs) {
            if (Left) Eval_left(rs, ws, xs);
            else Eval_right(rs, ws, xs);
        }

        /// <summary>
        /// Computes X·M, where entry (r, j) is the sum over c of X[r,c]·M[c,j], and stores an entry
        /// only when some instance X[r,c] meets a stored M[c,j]. It handles three cases: a fully
        /// stored M, a fully instantiated X, and a general merge of X's rows against M's columns.
        /// </summary>
        public virtual void Eval_right(WorkStack rs, WorkStack ws, WorkStack xs)
        {
            // stack level save in case of locals
            int pi32_top0 = ws.Pi32;
            int pi64_top0 = ws.Pi64;

            int nvar_in = X.NumInst();
            // The Inst call below fills inst_in with the linear positions of X's instances and
            // nidxs with their variable indices.
            int inst_in = ws.Alloci64(nvar_in);
            int nidxs = ws.Alloci64(nvar_in);
            int xrow = ws.Alloci32(nvar_in);
            int xcol = ws.Alloci32(nvar_in);

            int[] xshape = X.GetShape();
            int xrank = xshape.Length;
            long xsz = xshape[0] * xshape[1];
            int n1 = xshape[1];
            int n2 = xshape[0];
            // Row pointers over X's instances: the instances of row r occupy x_row_ptr[r] to
            // x_row_ptr[r+1]-1.
            int x_row_ptr = ws.Alloci32(n2 + 1);
            // refs to M structures
            int mnnz = Msubi.Length;
            int[] msubi = Msubi;
            int[] msubj = Msubj;
            double[] mcof = Mcof;
            int mdimi = Mdimi;
            int mdimj = Mdimj;
            // This uses integer division; for triplets that passed Validate, mnnz ≤ mdimi·mdimj,
            // so the test holds only when M stores every entry.
            bool mdense = mnnz / mdimi == mdimj;
            // For the cases that are not dense, rows_sorted will list M's entry numbers ordered by
            // column, and p will hold the column start pointers.
            int rows_sorted = ws.Alloci32(mnnz);
            int p = ws.Alloci32(Mdimj + 1);
            // refs to ws WorkStack
            int[] wsi = ws.I32;
            long[] wsl = ws.I64;
            int res_nnz = 0;
            int res_nidxs = 0;
            // invoke basis
            X.Inst(inst_in, wsl, nidxs, wsl);
            if (mdense)
            {
                int rs_cnt = 0;
                // rs_cnt counts the distinct rows of X among the instances by finding where
                // position / n1 increases. For example, positions 0, 2, 4 with n1 = 3 lie in rows
                // 0, 0, 1, which gives 2. With n1 = 1 each increase is a new row, and with n2 ≤ 1
                // there is one row.
                if (nvar_in > 0)
                {
                    rs_cnt = 1;
                    if (n2 > 1)
                    {
                        if (n1 == 1)
                        {
                            for (int i = 1, _b = nvar_in; i < _b; ++i)
                                if (wsl[inst_in + i] > wsl[inst_in + i - 1])
                                    ++rs_cnt;
                        }
                        else
                        {
                            for (int i = 1, _b = nvar_in; i < _b; ++i)
                                if ((int)(wsl[inst_in + i] / n1) > (int)(wsl[inst_in + i - 1] / n1))
                                    ++rs_cnt;
                        }
                    }
                }

                res_nidxs = rs_cnt * mdimj;
                res_nnz = nvar_in * mdimj;
                // The result is sparse exactly when some row of X has no instance.
                bool spr = rs_cnt < n2;
                rs.Alloc_expr(2, res_nidxs, res_nnz, spr);
                // setup expr pointers
                int rs_ptr = rs.Ptr_base;
                int rs_pshape = rs.Shape_base;
                int rs_pidxs = rs.Nidxs_base;
                // For a dense result, the positions go to temporary i64 space from rs.Alloci64,
                // which the Popi64 below releases, so the fill loop writes them in every case.
                int rs_psp = spr ? rs.Sp_base : rs.Alloci64(res_nidxs);
                int rs_pcof = rs.Cof_base;
                // refs to workstack
                int[] ersi = rs.I32;
                long[] ersl = rs.I64;
                double[] ersd = rs.F64;
                ersi[rs_pshape + 0] = n2;
                ersi[rs_pshape + 1] = mdimj;
                int rs_count = 0, ptr_count = 0;
                ersi[rs_ptr + 0] = 0;
                // Each pass takes the run k0..k-1 of instances in one row of X. For each column j
                // it then emits one entry whose terms pair X[row,c] with M[c,j], found at
                // mcof[c·mdimj + j] because a fully stored M is row-major. For example, positions
                // 0, 2, 4 of a 2×3 X with mdimj = 2 give row 0 two entries of two terms each and
                // row 1 two entries of one term each.
                for (int k = 0; k < nvar_in; )
                {
                    int k0 = k;
                    ++k;
                    while (k < nvar_in && (int)(wsl[inst_in + k] / n1) == (int)(wsl[inst_in + k0] / n1))
                        ++k;
                    long rowsrc = wsl[inst_in + k0] / n1;
                    for (int j = 0; j < mdimj; ++j)
                    {
                        for (int t = k0; t < k; ++t)
                        {
                            long colsrc = wsl[inst_in + t] % n1;
                            ersl[rs_pidxs + rs_count] = wsl[nidxs + t];
                            ersd[rs_pcof + rs_count] = mcof[colsrc * mdimj + j];
                            ++rs_count;
                        }
                        ersi[rs_ptr + ptr_count + 1] = rs_count;
                        ersl[rs_psp + ptr_count] = rowsrc * mdimj + j;
                        ++ptr_count;
                    }
                }
                if (!spr)
                    rs.Popi64(res_nidxs);
            }
            else
            {
                // If mdimj == 1
                if (mdimj == 1)
                {
                    // With a single column, the entries are already in column order, so the
                    // permutation is the identity.
                    for (int i = 0; i < mnnz; ++i)
                        wsi[rows_sorted + i] = i;
                    wsi[p + 0] = 0;
                    wsi[p + 1] = mnnz;
                }
                else
                {
                    // sorting rows and cols
                    wsi[p + 0] = 0;
                    // Sorts M's entries by column with a counting sort: it counts per column into
                    // p[c+1], turns the counts into start offsets and scatters each entry number
                    // to its column's next slot. Scanning in input order keeps each column's rows
                    // ascending, which the merges below need. For example, columns 1, 0, 1 give
                    // rows_sorted = 1, 0, 2.
                    for (int i = 0; i < mdimj + 1; ++i)
                        wsi[p + i] = 0;
                    for (int i = 0; i < mnnz; ++i)
                        ++wsi[p + msubj[i] + 1];
                    for (int i = 0; i < mdimj; ++i)
                        wsi[p + i + 1] += wsi[p + i];
                    for (int i = 0; i < mnnz; ++i)
                    {
                        wsi[rows_sorted + wsi[p + msubj[i]]] = i;
                        ++wsi[p + msubj[i]];
                    }
                    // The scatter leaves p[c] at the start of column c+1, so shifting right by one
                    // and setting p[0] = 0 restores the start pointers; in the example, p ends as
                    // 0, 1, 3.
                    for (int i = 0; i < mdimj; ++i)
                        wsi[p + mdimj - i] = wsi[p + mdimj - i - 1];
                    wsi[p + 0] = 0;
                }
                // diag sparsity evaluation
                int diag_cnt = 0;
                // True only when X is fully dense (nvar_in == n2*n1), so any X entry can be looked
                // up directly through nidxs + rowi*n1 + coli.
                if (nvar_in / n2 == n1)
                {
                    // diag_cnt counts the distinct columns of M that hold an entry, by counting
                    // runs of equal column in rows_sorted.
                    int k = 0;
                    while (k < mnnz)
                    {
                        ++k;
                        while (k < mnnz && msubj[wsi[rows_sorted + k - 1]] == msubj[wsi[rows_sorted + k]])
                            ++k;
                        ++diag_cnt;
                    }
                    res_nidxs = diag_cnt * n2;
                    res_nnz = mnnz * n2;
                    // The result is sparse only when some column of M is empty; each row of X
                    // contributes diag_cnt entries holding mnnz terms in total.
                    bool spr = diag_cnt < mdimj;
                    rs.Alloc_expr(2, res_nidxs, res_nnz, spr);
                    int rs_ptr = rs.Ptr_base;
                    int rs_pshape = rs.Shape_base;
                    int rs_pidxs = rs.Nidxs_base;
                    int rs_psp = spr ? rs.Sp_base : rs.Alloci64(res_nidxs);
                    int rs_pcof = rs.Cof_base;
                    // setup shape
                    rs.I32[rs_pshape + 0] = n2;
                    rs.I32[rs_pshape + 1] = mdimj;
                    // refs to workstack
                    int[] ersi = rs.I32;
                    long[] ersl = rs.I64;
                    double[] ersd = rs.F64;
                    // fill result
                    ersi[rs_ptr + 0] = 0;
                    int counter = 0, nz = 0;
                    // For each row of X and each non-empty column colp of M, entry (rowi, colp)
                    // gathers X[rowi,coli]·M[coli,colp] over that column's entries, and its
                    // position is rowi·mdimj + colp.
                    for (int rowi = 0; rowi < n2; ++rowi)
                    {
                        int nexti = 0;
                        while (nexti < mnnz)
                        {
                            int ptri = nexti++;
                            while (nexti < mnnz && msubj[wsi[rows_sorted + ptri]] == msubj[wsi[rows_sorted + nexti]])
                                ++nexti;
                            int colp = msubj[wsi[rows_sorted + ptri]];
                            for (int t = ptri; t < nexti; ++t)
                            {
                                int coli = msubi[wsi[rows_sorted + t]];
                                ersl[rs_pidxs + nz] = wsl[nidxs + rowi * n1 + coli];
                                ersd[rs_pcof + nz++] = mcof[wsi[rows_sorted + t]];
                            }
                            ersl[rs_psp + counter] = rowi * mdimj + colp;
                            ersi[rs_ptr + counter + 1] = nz;
                            ++counter;
                        }
                    }
                    if (!spr)
                        rs.Popi64(res_nidxs);
                }
                else
                {
                    // gather/scatter expression construction -> sparsity of reduction
                    for (int i = 0; i < n2 + 1; ++i)
                        wsi[x_row_ptr + i] = 0;

                    // A rank-1 X is treated as a single row whose columns are the positions
                    // themselves.
                    if (xrank == 1)
                    {
                        for (int i = 0; i < nvar_in; ++i)
                            wsi[xrow + i] = 0;
                        for (int i = 0; i < nvar_in; ++i)
                            wsi[xcol + i] = (int)wsl[inst_in + i];
                        wsi[x_row_ptr + 0] = 0;
                        wsi[x_row_ptr + 1] = nvar_in;
                    }
                    else
                    {
                        // Splits each linear index into (row, column) of X; xrow holds the row
                        // and xcol the column.
                        for (int i = 0; i < nvar_in; ++i)
                            wsi[xrow + i] = (int)(wsl[inst_in + i] / xshape[1]);
                        for (int i = 0; i < nvar_in; ++i)
                            wsi[xcol + i] = (int)(wsl[inst_in + i] % xshape[1]);
                        wsi[x_row_ptr + 0] = 0;
                        // Counts instances per row and prefix-sums the counts into x_row_ptr.
                        // Nothing is reordered, so this relies on instances sorted by position,
                        // which keeps each row contiguous with its columns ascending.
                        for (int i = 0; i < nvar_in; ++i)
                            ++wsi[x_row_ptr + wsi[xrow + i] + 1];
                        for (int i = 0; i < n2; ++i)
                            wsi[x_row_ptr + i + 1] += wsi[x_row_ptr + i];
                    }
                    // Updating number of nonzeros in the gather matrix
                    for (int rowi = 0; rowi < n2; ++rowi)
                    {
                        for (int i = 0; i < mdimj; ++i)
                        {
                            int nz = 0;
                            int j1 = wsi[x_row_ptr + rowi + 1];
                            int k1 = wsi[p + i + 1];
                            int j = wsi[x_row_ptr + rowi];
                            int k = wsi[p + i];
                            while (k < k1 && j < j1)
                            {
                                if (msubi[wsi[rows_sorted + k]] < wsi[xcol + j])
                                    ++k;
                                else if (msubi[wsi[rows_sorted + k]] > wsi[xcol + j])
                                    ++j;
                                else
                                {
                                    ++nz;
                                    ++k;
                                    ++j;
                                }
                            }
                            if (nz > 0)
                            {
                                res_nnz += nz;
                                ++res_nidxs;
                            }
                        }
                    }
                    bool spr = res_nidxs < n2 * mdimj;
                    rs.Alloc_expr(2, res_nidxs, res_nnz, spr);
                    // setup expr pointers
                    int rs_ptr = rs.Ptr_base;
                    int rs_pshape = rs.Shape_base;
                    int rs_pidxs = rs.Nidxs_base;
                    int rs_psp = spr ? rs.Sp_base : rs.Alloci64(res_nidxs);
                    int rs_pcof = rs.Cof_base;
                    // setup shape
                    rs.I32[rs_pshape + 0] = n2;
                    rs.I32[rs_pshape + 1] = mdimj;
                    // refs to workstack
                    int[] ersi = rs.I32;
                    long[] ersl = rs.I64;
                    double[] ersd = rs.F64;
                    int rs_count = 0;
                    int rs_ptr_count = 0;
                    ersi[rs_ptr + 0] = 0;
                    // Update indices and coef
                    int colp = 0;
                    // Second pass: repeats the same merge and writes, for each match, the variable
                    // index of X's instance j and M's value for entry rows_sorted[k].
                    for (int rowi = 0; rowi < n2; ++rowi)
                    {
                        for (int i = 0; i < mdimj; ++i)
                        {
                            int nz = 0;
                            int j1 = wsi[x_row_ptr + rowi + 1];
                            int k1 = wsi[p + i + 1];
                            int j = wsi[x_row_ptr + rowi];
                            int k = wsi[p + i];
                            while (k < k1 && j < j1)
                            {
                                if (msubi[wsi[rows_sorted + k]] < wsi[xcol + j])
                                {
                                    ++k;
                                }
                                else if (msubi[wsi[rows_sorted + k]] > wsi[xcol + j])
                                {
                                    ++j;
                                }
                                else
                                {
                                    ersl[rs_pidxs + rs_count] = wsl[nidxs + j];
                                    ersd[rs_pcof + rs_count] = mcof[wsi[rows_sorted + k]];
                                    ++nz;
                                    ++rs_count;
                                    ++k;
                                    ++j;
                                }
                            }
                            if (nz > 0)
                            {
                                ersi[rs_ptr + rs_ptr_count + 1] = rs_count;
                                ersl[rs_psp + rs_ptr_count] = colp;
                                ++rs_ptr_count;
                            }
                            ++colp;
                        }
                    }
                    if (!spr)
                        rs.Popi64(res_nidxs);
                }
            }

            // Restoring both stack tops frees every ws allocation made above.
            ws.Pi32 = pi32_top0;
            ws.Pi64 = pi64_top0;
        } /*end of eval_right*/

        /// <summary>
        /// Computes M·X, where entry (i, p) is the sum over c of M[i,c]·X[c,p]. A partly
        /// instantiated X is handled by merging M's rows against X's columns, while a fully
        /// instantiated X uses direct row-major lookups.
        /// </summary>
        virtual public void Eval_left(WorkStack rs, WorkStack ws, WorkStack xs) {
            int nvar_in = X.NumInst();
            int[] xshape = X.GetShape();
            int xrank = xshape.Length;
            int inst_in = xs.Alloci64(nvar_in);
            int rowidx = xs.Alloci64(nvar_in);
            int rowwptr = xs.Alloci32(nvar_in);
            int colidx = xs.Alloci32(nvar_in);
            int colidx2 = xs.Alloci32(nvar_in);
            int wptr = xs.Alloci32(Mdimi + 1);
            int[] shp = X.GetShape();
            int rk = shp.Length;
            // n is X's column count, taken as 1 for a rank-1 X, and it is also the result's second
            // dimension.
            int n = (rk == 1) ? 1 : shp[1];
            int m = shp[0];
            int ptr = xs.Alloci32(n + 1);
            int[] subi = Msubi;
            int[] subj = Msubj;
            double[] cof = Mcof;
            int di = Mdimi;
            int dj = Mdimj;
            int nz = 0;
            int nr = 0;
            int[] xsi = xs.I32;
            long[] xsl = xs.I64;
            int l = cof.Length;
            // invoke base
            X.Inst(inst_in, xsl, rowidx, xsl);
            
            if (X.NumInst() < X.GetSize()) {
                // Builds M's row pointers by counting subi and prefix-summing; since the triplets
                // are sorted row-major, row i's entries run from wptr[i] to wptr[i+1]-1 with
                // ascending columns.
                for (int i = 0; i < di + 1; ++i) xsi[wptr + i] = 0;
                for (int i = 0; i < subi.Length; ++i) xsi[wptr + subi[i] + 1]++;
                for (int i = 0; i < di; ++i) xsi[wptr + i + 1] += xsi[wptr + i];
                // For a rank-1 X every instance lies in column 0 and colidx gets its position.
                // Otherwise colidx gets position / n, the row in X, and rowwptr gets position % n,
                // the column.
                if (rk == 1) {
                    for (int ii = 0, _b = nvar_in; ii < _b; ++ii) xsi[colidx + ii] = (int)xsl[inst_in + ii];
                    for (int ii = 0, _b = nvar_in; ii < _b; ++ii) xsi[rowwptr + ii] = 0;
                }
                else {
                    for (int ii = 0, _b = nvar_in; ii < _b; ++ii) xsi[colidx + ii] = (int)(xsl[inst_in + ii] / n);
                    for (int ii = 0, _b = nvar_in; ii < _b; ++ii) xsi[rowwptr + ii] = (int)(xsl[inst_in + ii] % n);
                }
                if (rk > 1) {
                    // Counting sort of the instances by X column, as in Eval_right: colidx2 lists
                    // instance numbers column by column with rows ascending, and after the shift
                    // ptr holds the column start pointers.
                    for (int i = 0; i < n + 1; ++i) xsi[ptr + i] = 0;
                    for (int i = 0; i < nvar_in; ++i) xsi[ptr + xsi[rowwptr + i] + 1]++;
                    for (int i = 0; i < n; ++i) xsi[ptr + i + 1] += xsi[ptr + i];
                    for (int i = 0; i < nvar_in; ++i) {
                        xsi[colidx2 + xsi[ptr + xsi[rowwptr + i]]] = i;
                        xsi[ptr + xsi[rowwptr + i]]++;
                    }
                    for (int i = 0; i < n; ++i) xsi[ptr + n - i] = xsi[ptr + n - i - 1];
                    xsi[ptr + 0] = 0;
                }
                else {
                    xsi[ptr + 0] = 0;
                    xsi[ptr + 1] = nvar_in;
                    for (int i = 0; i < nvar_in; ++i) xsi[colidx2 + i] = i;
                }
                // Counting pass: for each M row i and X column p, it merges M's column indices
                // with that X column's row indices. Each equal pair is one term, and an (i, p)
                // pair with any term is one entry.
                for (int i = 0; i < di; ++i) {
                    for (int p = 0; p < n; ++p) {
                        int cnt = 0;
                        int j1 = xsi[ptr + p + 1];
                        int k1 = xsi[wptr + i + 1];
                        int j = xsi[ptr + p];
                        int k2 = xsi[wptr + i];
                        while (k2 < k1 && j < j1) {
                            if (subj[k2] < xsi[colidx + xsi[colidx2 + j]]) {
                                ++k2; continue;
                            }
                            else if (subj[k2] > xsi[colidx + xsi[colidx2 + j]]) {
                                ++j; continue;
                            }
                            else {
                                ++cnt;
                                ++k2;
                                ++j;
                            }
                        }
                        if (cnt > 0) {
                            nz += cnt;
                            ++nr;
                        }
                    }
                }
            }
            else {
                // For a fully instantiated X, every stored M entry pairs with every column of X,
                // so nz = l·n, and nr is the number of runs of equal row in subi times n. For
                // example, M entries (0,0), (0,1), (1,1) with n = 2 give nz = 6 and nr = 4.
                nz = l * n;
                for (int ii = 0; ii < l; ) {
                    int jj = ii;
                    ++ii;
                    while (ii < l && subi[jj] == subi[ii]) ++ii;
                    nr++;
                }
                nr *= n;
            }
            // The result is sparse when some (M row, X column) pair received no terms. The result
            // rank follows X's, so a rank-1 X yields a vector of length di.
            bool spr = nr < n * di;
            rs.Alloc_expr(rk, nr, nz, spr);
            int rs_ptr = rs.Ptr_base;
            int rs_pshape = rs.Shape_base;
            int rs_pidxs = rs.Nidxs_base;
            // For a dense result, the positions go to temporary rs space that the Popi64 at the
            // end releases.
            int rs_psp = spr ? rs.Sp_base : rs.Alloci64(nr);
            int rs_pcof = rs.Cof_base;
            int[] rsi = rs.I32;
            long[] rsl = rs.I64;
            double[] rsd = rs.F64;
            rsi[rs_pshape + 0] = di;
            if (rk > 1) rsi[rs_pshape + 1] = n;

            // generate expression pieces
            if (X.NumInst() < X.GetSize()) { // sparse variable
                int c = 0;
                int pos = 0;
                // pos counts every (k, p) pair, so it equals k·n + p, the position written for
                // each non-empty entry.
                int row_count = 0;
                rsi[rs_ptr + 0] = 0;
                for (int k = 0; k < di; ++k) {
                    for (int p = 0; p < n; ++p) {
                        int q1 = 0;
                        int j1 = xsi[ptr + p + 1];
                        // compare indices
                        int k1 = xsi[wptr + k + 1];
                        int j = xsi[ptr + p];
                        int k2 = xsi[wptr + k];
                        while (k2 < k1 && j < j1) {
                            if (subj[k2] < xsi[colidx + xsi[colidx2 + j]]) {
                                ++k2; continue;
                            }
                            else if (subj[k2] > xsi[colidx + xsi[colidx2 + j]]) {
                                ++j; continue;
                            }
                            else {
                                // colidx2 maps the merge position back to the original instance,
                                // whose variable index is in rowidx.
                                rsl[rs_pidxs + c] = xsl[rowidx + xsi[colidx2 + j]];
                                rsd[rs_pcof + c++] = cof[k2];
                                ++q1;
                                ++k2;
                                ++j;
                            }
                        }
                        if (q1 > 0) {
                            rsi[rs_ptr + row_count + 1] = c;
                            rsl[rs_psp + row_count] = pos;
                            ++row_count;
                        }
                        ++pos;
                    }
                }
            } else {
                int c = 0;
                int row_count = 0;
                rsi[rs_ptr + 0] = 0;
                // Each outer step takes the run of M entries in row subi[k]. For each X column p,
                // the entry (subi[k], p) sums cof[q]·X[subj[q],p], whose variable index lies at
                // row-major offset subj[q]·n + p.
                for (int k = 0, kend = 0; k < l; k = kend) {
                    kend = k + 1;
                    while (kend < l && subi[k] == subi[kend]) ++kend;
                    for (int p = 0; p < n; ++p) {
                        for (int q = k; q < kend; ++q) {
                            rsl[rs_pidxs + c] = xsl[rowidx + subj[q] * n + p];
                            rsd[rs_pcof + c] = cof[q];
                            ++c;
                        }
                        rsi[rs_ptr + row_count + 1] = c;
                        rsl[rs_psp + row_count] = (long)subi[k] * n + p;
                        ++row_count;
                    }
                }
            }
            if (!spr) rs.Popi64(nr);
            // Clearing xs releases every allocation made on it above.
            xs.Clear();
        }

        /// <summary>
        /// Collects range and order errors and then throws a single IndexError. Each triplet must
        /// lie inside mdimi×mdimj and come strictly after the previous one in row-major order, so a
        /// repeated position fails.
        /// </summary>
        void Validate(int mdimi, int mdimj,
                      int[] msubi, int[] msubj, double[] mcof) {
            bool anyErrIdx = false;

            for (int n = 0, _b = msubi.Length; n < _b; ++n) {
                if (msubi[n] < 0 || msubi[n] >= mdimi
                    || msubj[n] < 0 || msubj[n] >= mdimj) {
                    anyErrIdx = true;
                }
            }
            for (int n = 1, _b = msubi.Length; n < _b; ++n) {
                if (msubi[n - 1] > msubi[n] ||
                    (msubi[n - 1] == msubi[n] && msubj[n - 1] >= msubj[n])) {
                    anyErrIdx = true;
                }
            }
            if (anyErrIdx) throw new IndexError("Invalid matrix data");

        }
        /// <summary>
        /// M·X has M's rows and X's columns, while X·M has X's rows and M's columns.
        /// </summary>
        static int[] Resshape(int mdimi, int mdimj, int[] xshape, bool left) {
            if (left)
                return new int[] { mdimi, xshape[1] };
            else
                return new int[] { xshape[0], mdimj };
        }
        public override string ToString() {
            if (Left == true)
                return new StringBuffer().A("ExprMulVar(M,").A(X.ToString()).A(")").ToString();
            else
                return new StringBuffer().A("ExprMulVar(").A(X.ToString()).A(",M)").ToString();
        }
    } /*end of ExprMulVar*/
} /*end of namespace evnerel.fusion*/
