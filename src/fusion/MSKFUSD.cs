/*
 * Defines in-memory matrix and sparse-array value types. SymmetricMatrix keeps a matrix as two
 * sparse factors U and V, each a D0-by-D1 triplet list, plus a Scale; it builds them with RankOne,
 * Diag and AntiDiag and combines them by joining factors or changing Scale. NDSparseArray turns
 * multi-indexes, linear indexes or a Matrix into row-major linear indexes with coefficients; the
 * first two inputs are also sorted and their duplicates summed. DenseMatrix and SparseMatrix
 * implement Matrix, one as a row-major array and one as (row, column, value) triplets, and convert
 * into each other through GetDataAsArray and GetDataAsTriplets.
 */
using System;
using evnerel.fusion.Utils;
using evnerel.fusion;

namespace evnerel.fusion
{
    public class SymmetricMatrix
    {
        private int Nnz;
        /// <summary>
        /// Factor applied to every U value; Mul changes only this, and Add folds it into U values
        /// and resets it to 1.0.
        /// </summary>
        private double Scale;
        /// <summary>
        /// U and V values; constructors may pass the same array for both, and Mul shares them
        /// between instances.
        /// </summary>
        private double[] Vval, Uval;
        private int[] Vsubj, Vsubi;
        private int[] Usubj, Usubi;

        /// <summary>
        /// D0 is the matrix order n; D1 is the number of factor columns, so U and V are each D0 by
        /// D1.
        /// </summary>
        private int D1, D0;


        /// <summary>
        /// Stores the given arrays by reference without checking them, so callers must pass
        /// matching lengths and in-range indexes.
        /// </summary>
        protected internal SymmetricMatrix(int dim0, int dim1,
                                          int[] usubi, int[] usubj, double[] uval,
                                          int[] vsubi, int[] vsubj, double[] vval,
                                          double scale)
        {
            this.D0 = dim0;
            this.D1 = dim1;
            this.Usubi = usubi;
            this.Usubj = usubj;
            this.Uval = uval;
            this.Vsubi = vsubi;
            this.Vsubj = vsubj;
            this.Vval = vval;
            this.Scale = scale;
            this.Nnz = -1;
        }

        /// <summary>
        /// Builds a single-column factor pair with U = V = v scattered at rows sub, so U times V
        /// transposed is the outer product of that vector with itself. Throws LengthError if
        /// lengths differ or any index is outside [0, n).
        /// </summary>
        public static SymmetricMatrix RankOne(int n, int[] sub, double[] v)
        {
            if (sub.Length != v.Length) throw new LengthError("Mismatching array lengths");
            for (int i = 0; i < sub.Length; ++i)
                if (sub[i] < 0 || sub[i] >= n)
                    throw new LengthError("Invalid index in argument 'sub'");

            // Copies the inputs, so later changes to the caller's sub or v arrays do not reach the
            // matrix.
            int[] xsubi = new int[sub.Length];
            for (int k = 0; k < sub.Length; ++k)
            {
                xsubi[k] = sub[k];
            }
            int[] xsubj = new int[sub.Length];
            for (int k = 0; k < sub.Length; ++k)
            {
                xsubj[k] = 0;
            }
            double[] x = new double[v.Length];
            for (int k = 0; k < v.Length; ++k)
            {
                x[k] = v[k];
            }

            // U and V use the same arrays, and every entry has column index 0.
            return new SymmetricMatrix(n, 1, xsubi, xsubj, x, xsubi, xsubj, x, 1.0);
        }

        /// <summary>
        /// Dense form of RankOne: entry i of v goes to row i, column 0, so for v = {a, b} U times V
        /// transposed is {{a·a, a·b}, {b·a, b·b}}.
        /// </summary>
        public static SymmetricMatrix RankOne(double[] v)
        {
            int n = v.Length;
            int[] usubi = new int[n];
            for (int i = 0; i < n; ++i) usubi[i] = i;
            int[] usubj = new int[n];
            for (int i = 0; i < n; ++i) usubj[i] = 0;
            double[] x = (double[])v.Clone();

            return new SymmetricMatrix(n, 1, usubi, usubj, x, usubi, usubj, x, 1.0);
        }

        /// <summary>
        /// U puts vals[i] at (i, n-1-i) and V is the identity, so U times V transposed has vals[i]
        /// at (i, n-1-i). For n = 3, vals[0] sits at (0,2), vals[1] at (1,1) and vals[2] at (2,0).
        /// </summary>
        public static SymmetricMatrix AntiDiag(double[] vals)
        {
            int n = vals.Length;

            int[] subi = new int[n];
            for (int i = 0; i < n; ++i) subi[i] = i;
            int[] subj = new int[n];
            for (int i = 0; i < n; ++i) subj[i] = n - 1 - i;
            double[] cof = (double[])vals.Clone();
            double[] onevec = new double[n];
            for (int i = 0; i < n; ++i) onevec[i] = 1.0;

            // U and V share the row array subi; V also uses it as its column array, which places
            // its ones on the diagonal.
            return new SymmetricMatrix(n, n, subi, subj, cof, subi, subi, onevec, 1.0);

        }

        /// <summary>
        /// U is diag(vals) and V the n-by-n identity, so U times V transposed is diag(vals). An
        /// empty vals gives a 0-by-0 matrix.
        /// </summary>
        public static SymmetricMatrix Diag(double[] vals)
        {
            int n = vals.Length;

            int[] subi = new int[n];
            for (int i = 0; i < n; ++i)
                subi[i] = i;
            double[] cof = new double[n];
            for (int i = 0; i < n; ++i)
                cof[i] = vals[i];
            double[] one = new double[n];
            for (int i = 0; i < n; ++i)
                one[i] = 1.0;

            // The same index array serves as row and column indexes of both factors.
            return new SymmetricMatrix(n, n, subi, subi, cof, subi, subi, one, 1.0);
        }

        /// <summary>
        /// Joins the factors of both operands column-wise rather than adding entries, so the result
        /// has D1 + m.D1 factor columns. Example: two RankOne matrices (D1 = 1 each) give D1 = 2,
        /// with m's entries moved to column 1. Throws DimensionError unless both have the same
        /// order.
        /// </summary>
        public virtual SymmetricMatrix Add(SymmetricMatrix m)
        {
            int n = Getdim();
            if (m.Getdim() != n) throw new DimensionError("Mismatching dimensions");

            int nu1 = this.Usubi.Length;
            int nu2 = m.Usubi.Length;
            int Unnz = nu1 + nu2;

            int nv1 = this.Vsubi.Length;
            int nv2 = m.Vsubi.Length;
            int Vnnz = nv1 + nv2;

            double[] vval = new double[Vnnz];
            int[] vsubi = new int[Vnnz];
            int[] vsubj = new int[Vnnz];

            double[] uval = new double[Unnz];
            int[] usubi = new int[Unnz];
            int[] usubj = new int[Unnz];

            Tools.Arraycopy(Usubi, 0, usubi, 0, nu1);
            Tools.Arraycopy(m.Usubi, 0, usubi, nu1, nu2);

            Tools.Arraycopy(Usubj, 0, usubj, 0, nu1);
            // The second matrix's factor columns are shifted by this.D1, so the two factors sit
            // side by side. The result has D1 + m.D1 columns and Scale 1.0, so each operand's
            // Scale goes into its U values only and V is copied as it is.
            for (int i = 0; i < nu2; ++i) usubj[i + nu1] = m.Usubj[i] + this.D1;
            // True when Scale is exactly 1.0, so the values are copied without multiplying.
            if (!(this.Scale > 1.0 || this.Scale < 1.0))
            {
                Tools.Arraycopy(Uval, 0, uval, 0, nu1);
            }
            else
            {
                for (int i = 0; i < nu1; ++i) uval[i] = this.Scale * Uval[i];
            }
            if (!(m.Scale > 1.0 || m.Scale < 1.0))
            {
                Tools.Arraycopy(m.Uval, 0, uval, nu1, nu2);
            }
            else
            {
                for (int i = 0; i < nu2; ++i) uval[i + nu1] = m.Scale * m.Uval[i];
            }

            Tools.Arraycopy(Vsubi, 0, vsubi, 0, nv1);
            Tools.Arraycopy(m.Vsubi, 0, vsubi, nv1, nv2);
            Tools.Arraycopy(Vsubj, 0, vsubj, 0, nv1);
            for (int i = 0; i < nv2; ++i) vsubj[i + nv1] = m.Vsubj[i] + this.D1;
            Tools.Arraycopy(Vval, 0, vval, 0, nv1);
            Tools.Arraycopy(m.Vval, 0, vval, nv1, nv2);

            return new SymmetricMatrix(D0, D1 + m.D1,
                                      usubi, usubj, uval,
                                      vsubi, vsubj, vval,
                                      1.0);
        }

        /// <summary>
        /// Negation is done through Mul(-1.0); Add then folds that -1 into m's U values.
        /// </summary>
        public virtual SymmetricMatrix Sub(SymmetricMatrix m)
        {
            return Add(m.Mul(-1.0));
        }

        /// <summary>
        /// The new instance shares all six arrays with this one; only Scale differs, so changing
        /// one instance's arrays would show in both.
        /// </summary>
        public virtual SymmetricMatrix Mul(double v)
        {
            return new SymmetricMatrix(D0, D1,
                                      Usubi, Usubj, Uval,
                                      Vsubi, Vsubj, Vval,
                                      Scale * v);
        }

        /// <summary>
        /// Returns the order n of the square matrix, which is the row count of both factors.
        /// </summary>
        public virtual int Getdim()
        {
            return this.D0;
        }
    }

    /// <summary>
    /// Multi-dimensional sparse array kept as row-major linear indexes with coefficients.
    /// </summary>
    public class NDSparseArray
    {
        /// <summary>
        /// Coefficient for each linear index in Inst, same length and order.
        /// </summary>
        protected internal double[] Cof;
        /// <summary>
        /// Row-major linear indexes; ascending with no duplicates when built from sub or inst
        /// arrays, and in the Matrix's triplet order when built from a Matrix.
        /// </summary>
        protected internal long[] Inst;
        protected internal int[] Dims;
        /// <summary>
        /// Product of all Dims, the total number of cells; a linear index must lie in [0, Size).
        /// </summary>
        protected internal long Size;
        /// <summary>
        /// Checks every multi-index against Dims, converts each to a linear index, then stores them
        /// sorted with duplicate indexes merged by adding their coefficients. Throws LengthError if
        /// sub rows and cof differ in count and IndexError on a wrong key width or an out-of-bounds
        /// index.
        /// </summary>
        private NDSparseArray(int[] dims_, int[,] sub, double[] cof_)
        {
            long[] inst = new long[sub.GetLength(0)];
            this.Size = 1;
            for (int i = 0; i < dims_.Length; ++i)
                this.Size *= dims_[i];
            int d = dims_.Length;
            if (sub.GetLength(0) != cof_.Length)
                throw new LengthError("Mismatching data array length");
            if (sub.GetLength(1) != d)
                throw new IndexError("An index key in sub has wrong length");
            bool bad = false;
            for (int i = 0; i < sub.GetLength(0); ++i)
            {
                for (int j = 0; j < sub.GetLength(1); ++j)
                {
                    if (sub[i, j] < 0 || sub[i, j] >= dims_[j])
                        bad = true;
                }
            }
            if (bad) throw new IndexError("An index in sub is out of bounds");
            // Row-major encoding by Horner's rule: for dims {2,3} and key (1,2), t = 0·2 + 1 = 1,
            // then 1·3 + 2 = 5.
            for (int i = 0; i < sub.GetLength(0); ++i)
            {
                long t = 0;
                for (int j = 0; j < sub.GetLength(1); ++j)
                    t = t * dims_[j] + sub[i, j];
                inst[i] = t;
            }
            this.Dims = (int[])dims_.Clone();
            // A single pass detects input already in nondecreasing order, which lets the sort be
            // skipped.
            bool issorted = true;
            for (int i = 1; i < inst.Length; ++i) issorted = issorted && inst[i] >= inst[i - 1];
            if (issorted)
            {
                // nn counts distinct indexes; when it equals the length there are no duplicates
                // and plain copies are stored.
                int nn = 1;
                for (int i = 1; i < inst.Length; ++i)
                {
                    if (inst[i - 1] < inst[i]) nn++; else continue;
                }
                if (nn == inst.Length)
                {
                    this.Inst = (long[])inst.Clone();
                    this.Cof = (double[])cof_.Clone();
                }
                else
                {
                    // Walks the sorted input, starting a new slot on each larger index and adding
                    // the coefficient into the current slot on a repeat. Example: inst {2,2,5},
                    // cof {1,3,4} gives Inst {2,5}, Cof {4,4}.
                    this.Inst = new long[nn];
                    this.Inst[0] = inst[0];
                    this.Cof = new double[nn];
                    this.Cof[0] = cof_[0];
                    int number = 0;
                    for (int i = 1; i < inst.Length; ++i)
                    {
                        if (inst[i] > inst[i - 1])
                        {
                            number++;
                            Inst[number] = inst[i];
                            Cof[number] = cof_[i];
                        }
                        else
                        {
                            Cof[number] = Cof[number] + cof_[i];
                        }
                    }
                }
            }
            else
            {
                // work starts as the identity permutation; the merge below reads inst through it
                // and relies on ArgQsort having ordered it so that inst[work[k]] ascends, which
                // leaves inst and cof themselves untouched.
                long[] work = Tools.Range((long)inst.Length);
                CommonTools.ArgQsort(work, inst, null, 0L, inst.Length);
                int nn = 1;
                for (int i = 1; i < inst.Length; ++i)
                {
                    if (inst[(int)work[i - 1]] < inst[(int)work[i]]) nn++; else continue;
                }
                // Same counting and merging as the sorted branch, but each position is read
                // through the permutation work.
                this.Inst = new long[nn];
                this.Inst[0] = inst[(int)work[0]];
                this.Cof = new double[nn];
                this.Cof[0] = cof_[(int)work[0]];
                for (int i = 0, number = 1; number < inst.Length; ++number)
                {
                    if (inst[(int)work[number]] > inst[(int)work[number - 1]])
                    {
                        i++;
                        this.Inst[i] = inst[(int)work[number]];
                        this.Cof[i] = cof_[(int)work[number]];
                    }
                    else
                    {
                        this.Cof[i] = Cof[i] + cof_[(int)work[number]];
                    }
                }
            }
        }

        /// <summary>
        /// Same as the multi-index constructor, except that the indexes are already linear and are
        /// only checked against [0, Size).
        /// </summary>
        private NDSparseArray(int[] dims_, long[] inst_, double[] cof_)
        {
            this.Size = 1;
            for (int i = 0; i < dims_.Length; ++i) this.Size *= dims_[i];
            int nelm = inst_.Length;
            if (nelm != cof_.Length) throw new LengthError("Mismatching data array length");
            bool bad = false;
            // Any index outside [0, Size) sets bad, and the IndexError is raised after the whole
            // scan.
            for (int i = 0; i < inst_.Length; ++i)
                bad = bad || (inst_[i] < 0 || inst_[i] >= Size);
            if (bad) throw new IndexError("An index in inst is out of bounds");
            this.Dims = (int[])dims_.Clone();
            bool issorted = true;
            for (int i = 1; i < inst_.Length; ++i) issorted = issorted && (inst_[i] >= inst_[i - 1]);
            if (issorted)
            {
                int nn = 1;
                for (int i = 1; i < inst_.Length; ++i)
                {
                    if (inst_[i - 1] < inst_[i]) nn++; else continue;
                }
                if (nn == inst_.Length)
                {
                    this.Inst = (long[])inst_.Clone();
                    this.Cof = (double[])cof_.Clone();
                }
                else
                {
                    this.Inst = new long[nn];
                    this.Inst[0] = inst_[0];
                    this.Cof = new double[nn];
                    this.Cof[0] = cof_[0];
                    int number = 0;
                    for (int i = 1; i < inst_.Length; ++i)
                    {
                        if (inst_[i] > inst_[i - 1])
                        {
                            number++;
                            this.Inst[number] = inst_[i];
                            this.Cof[number] = cof_[i];
                        }
                        else
                        {
                            this.Cof[number] = Cof[number] + cof_[i];
                        }
                    }
                }
            }
            else
            {
                long[] work = Tools.Range((long)inst_.Length);
                CommonTools.ArgQsort(work, inst_, null, 0L, inst_.Length);
                int nn = 1;
                for (int i = 1; i < inst_.Length; ++i)
                {
                    if (inst_[(int)work[i - 1]] < inst_[(int)work[i]]) nn++; else continue;
                }
                this.Inst = new long[nn];
                this.Inst[0] = inst_[(int)work[0]];
                this.Cof = new double[nn];
                this.Cof[0] = cof_[(int)work[0]];
                for (int i = 0, number = 1; number < inst_.Length; ++number)
                {
                    if (inst_[(int)work[number]] > inst_[(int)work[number - 1]])
                    {
                        i++;
                        this.Inst[i] = inst_[(int)work[number]];
                        this.Cof[i] = cof_[(int)work[number]];
                    }
                    else
                    {
                        this.Cof[i] = this.Cof[i] + cof_[(int)work[number]];
                    }
                }
            }
        }

        /// <summary>
        /// Converts a two-dimensional Matrix: dims are {rows, columns} and each triplet (i, j)
        /// becomes i·columns + j. The indexes keep the order GetDataAsTriplets gives and are not
        /// sorted or merged here.
        /// </summary>
        private NDSparseArray(Matrix m)
        {
            long nelm = m.NumNonzeros();
            int numcols = m.NumColumns();
            int numrows = m.NumRows();
            double[] cof = new double[nelm];
            int[] subj = new int[nelm];
            int[] subi = new int[nelm];
            m.GetDataAsTriplets(subi, subj, cof);
            // Multiplies as long so large dimensions do not overflow int arithmetic.
            this.Size = (long)m.NumRows() * m.NumColumns();
            this.Dims = new int[2] { numrows, numcols };

            this.Inst = new long[nelm];
            // Row-major index in long: for 3 columns, entry (2,1) gives 2·3 + 1 = 7.
            for (long k = 0; k < nelm; ++k)
                this.Inst[k] = (long)subi[k] * numcols + subj[k];
            this.Cof = cof;
        }
        /// <summary>
        /// Factory methods that select among the private constructors by argument type.
        /// </summary>
        public static NDSparseArray Make(Matrix m)
        {
            return new NDSparseArray(m);
        }
        public static NDSparseArray Make(int[] dims, long[] inst, double[] cof)
        {
            return new NDSparseArray(dims, inst, cof);
        }
        public static NDSparseArray Make(int[] dims, int[,] sub, double[] cof)

        {
            return new NDSparseArray(dims, sub, cof);
        }
    }

    /// <summary>
    /// Matrix stored as one row-major array, entry (i, j) at i·Dimj + j.
    /// </summary>
    public class DenseMatrix : Matrix
    {
        /// <summary>
        /// Always Dimi·Dimj, since every cell is counted, zeros included.
        /// </summary>
        protected internal long Nnz;
        protected internal double[] Data;

        /// <summary>
        /// Copies the first dimi·dimj values of cof in row-major order; cof must hold at least that
        /// many.
        /// </summary>
        protected internal DenseMatrix(int dimi_, int dimj_, double[] cof)
            : base(dimi_, dimj_)
        {

            Nnz = dimi_ * dimj_;
            Data = new double[dimi_ * dimj_];
            Tools.Arraycopy(cof, 0, Data, 0, dimi_ * dimj_);
        }

        /// <summary>
        /// Copies a DenseMatrix's array, or scatters a SparseMatrix's triplets into a zero-filled
        /// array; other Matrix types raise MatrixError.
        /// </summary>
        protected internal DenseMatrix(Matrix m_)
            : base(m_.Dimi, m_.Dimj)
        {
            Matrix m = m_;

            if (m is DenseMatrix)
            {
                DenseMatrix d = (DenseMatrix)m;
                this.Data = (double[])d.Data.Clone();
            }
            else if (m is SparseMatrix)
            {
                SparseMatrix s = (SparseMatrix)m;
                Data = new double[s.Dimi * s.Dimj];
                for (int i = 0; i < s.Nnz; ++i)
                {
                    // Cells absent from the triplets stay 0.0; if one cell appears more than once,
                    // the last triplet written wins.
                    Data[s.Subi[i] * Dimj + s.Subj[i]] = s.Val[i];
                }
            }
            else
            {
                throw new MatrixError("Unknown matrix type.");
            }
            this.Nnz = Dimi * Dimj;
        }

        /// <summary>
        /// Flattens a two-dimensional array row by row into Data.
        /// </summary>
        protected internal DenseMatrix(double[,] d) : base(d.GetLength(0), d.GetLength(1))
        {
            int data_actsize = 0;
            double[] data_tmp = new double[1024];
            for (int i = 0; i < Dimi; ++i)
                for (int j = 0; j < Dimj; ++j)
                {
                    // The buffer starts at 1024 values and doubles whenever it is full; the trim
                    // below cuts it to exactly Dimi·Dimj values.
                    if (data_actsize >= data_tmp.Length)
                    {
                        double[] data_xtmp = new double[data_tmp.Length * 2];
                        System.Array.Copy(data_tmp, 0, data_xtmp, 0, data_tmp.Length);
                        data_tmp = data_xtmp;
                    }
                    data_tmp[data_actsize] = d[i, j];
                    ++data_actsize;
                }
            if (data_tmp.Length > data_actsize)
            {
                double[] data_trimmed = new double[data_actsize];
                System.Array.Copy(data_tmp, 0, data_trimmed, 0, data_actsize);
                data_tmp = data_trimmed;
            }
            this.Data = data_tmp;

            this.Nnz = Dimi * Dimj;
        }

        /// <summary>
        /// Builds a dimi-by-dimj matrix with every entry equal to value_, through the same
        /// grow-then-trim buffer as the array constructor.
        /// </summary>
        protected internal DenseMatrix(int dimi_, int dimj_, double value_)
            : base(dimi_, dimj_)
        {
            int data_actsize = 0;
            double[] data_tmp = new double[1024];
            for (int i = 0; i < dimi_; ++i)
                for (int j = 0; j < dimj_; ++j)
                {
                    if (data_actsize >= data_tmp.Length)
                    {
                        double[] data_xtmp = new double[data_tmp.Length * 2];
                        System.Array.Copy(data_tmp, 0, data_xtmp, 0, data_tmp.Length);
                        data_tmp = data_xtmp;
                    }
                    data_tmp[data_actsize] = value_;
                    ++data_actsize;
                }
            if (data_tmp.Length > data_actsize)
            {
                double[] data_trimmed = new double[data_actsize];
                System.Array.Copy(data_tmp, 0, data_trimmed, 0, data_actsize);
                data_tmp = data_trimmed;
            }
            this.Data = data_tmp;
            this.Nnz = dimi_ * dimj_;
        }
        /// <summary>
        /// Prints rows as bracketed lists after the shape, e.g. a 2-by-2 matrix appears as
        /// DenseMatrix(2,2: [ a,b ],[ c,d ]).
        /// </summary>
        public override String ToString()
        {
            StringBuffer bf = new StringBuffer();
            bf.A("DenseMatrix(");
            bf.A(Dimi); bf.A(","); bf.A(Dimj); bf.A(": ");
            int k = 0;
            for (int i = 0; i < Dimi; ++i)
            {
                if (i > 0) bf.A(",");
                bf.A("[ ");
                bf.A(Data[k]);
                k++;
                for (int j = 1; j < Dimj; ++j)
                {
                    bf.A(",");
                    bf.A(Data[k]);
                    k++;
                }
                bf.A(" ]");
            }
            bf.A(")");
            return bf.ToString();
        }

        /// <summary>
        /// Reads Data in row-major order and writes each entry (i, j) to j·Dimi + i of the new
        /// array. For a 2-by-3 matrix, entry (0,1) moves from position 1 to position 2, and entry
        /// (1,2) stays at position 5.
        /// </summary>
        public override Matrix Transpose()
        {
            double[] vals = new double[Dimi * Dimj];
            int t = 0;

            // k starts at column i of the transposed layout and steps by off = Dimi, the row
            // length of the transpose.
            for (int i = 0, off = Dimi; i < Dimi; ++i)
            {
                int k = i;
                for (int j = 0; j < Dimj; ++j)
                {
                    vals[k] = Data[t];
                    k += off;
                    t++;
                }
            }
            return new DenseMatrix(Dimj, Dimi, vals);
        }

        public override Boolean IsSparse()
        {
            return false;
        }

        public override double[] GetDataAsArray()
        {
            return (double[])Data.Clone();
        }

        /// <summary>
        /// Writes every cell, zeros included, as a triplet in row-major order, so each output array
        /// needs at least Dimi·Dimj slots or LengthError is thrown.
        /// </summary>
        public override void GetDataAsTriplets(int[] subi, int[] subj, double[] cof)
        {
            if (subi.Length < Nnz || subj.Length < Nnz || cof.Length < Nnz)
                throw new LengthError("Output arrays are not long enough.");
            for (int i = 0; i < Data.Length; ++i) cof[i] = Data[i];
            int k = 0;
            for (int i = 0; i < Dimi; ++i)
                for (int j = 0; j < Dimj; ++j)
                {
                    subi[k] = i; subj[k] = j;
                    k++;
                }
        }

        /// <summary>
        /// Reads the row-major slot with no bounds check of its own.
        /// </summary>
        public override double Get(int i, int j)
        {
            return this.Data[i * Dimj + j];
        }

        /// <summary>
        /// Reports all cells, not just those holding nonzero values.
        /// </summary>
        public override long NumNonzeros()
        {
            return Dimi * Dimj;
        }
    }

    /// <summary>
    /// Matrix stored as parallel (Subi, Subj, Val) triplet arrays; Get and FormPtrb rely on the
    /// triplets being ordered by row and then by column.
    /// </summary>
    public class SparseMatrix : Matrix
    {
        protected internal long Nnz;
        protected internal double[] Val;
        protected internal int[] Subj, Subi;
        /// <summary>
        /// Validates the first nelm triplets and stores the sorted arrays that
        /// CommonTools.TripletSort returns through one-element jagged arrays used as output slots.
        /// Throws SparseFormatError if any array is shorter than nelm or any index is out of range;
        /// nelm of zero or less gives an empty matrix.
        /// </summary>
        protected internal SparseMatrix(int dimi_, int dimj_, int[] subi_, int[] subj_, double[] val_, long nelm) : base(dimi_, dimj_)
        {
            if (nelm > 0)
            {
                if (subi_.Length < nelm || subj_.Length < nelm || val_.Length < nelm)
                    throw new SparseFormatError("Mismatching arrays in sparse data.");
                bool invalid = false;
                for (long i = 0; i < nelm; ++i)
                {
                    if ((subi_[i] < 0 || subi_[i] >= Dimi) ||
                        (subj_[i] < 0 || subj_[i] >= Dimj))
                        invalid = true;
                }
                if (invalid) throw new SparseFormatError("Subscript out of bounds.");

                int[][] subi = new int[1][];
                int[][] subj = new int[1][];
                double[][] val = new double[1][];
                CommonTools.TripletSort(subi_, subj_, val_, subi, subj, val, nelm, Dimi, Dimj);
                this.Subi = subi[0];
                this.Subj = subj[0];
                this.Val = val[0];

                // Nnz is taken from the length of the returned arrays, not from nelm.
                this.Nnz = Val.Length;
            }
            else
            {
                this.Subi = new int[0];
                this.Subj = new int[0];
                this.Val = new double[0];
                this.Nnz = 0;
            }
        }

        /// <summary>
        /// Removes exact zero values when at least one value is nonzero and at least one is zero.
        /// Otherwise, including when every value is zero, it keeps the caller's arrays by
        /// reference. This constructor does not sort the triplets.
        /// </summary>
        protected internal SparseMatrix(int dimi_, int dimj_, int[] subi_, int[] subj_, double[] val_)
            : base(dimi_, dimj_)
        {
            int nzcount = 0;
            // A value counts as nonzero if it is strictly positive or strictly negative, so 0.0
            // and -0.0 are dropped.
            for (int i = 0; i < val_.Length; ++i) if (val_[i] > 0 || val_[i] < 0) nzcount++;
            if (nzcount > 0 && nzcount < subi_.Length)
            {
                Subi = new int[nzcount]; Subj = new int[nzcount]; Val = new double[nzcount];
                this.Nnz = nzcount;
                int nz = 0;
                for (int i = 0; i < val_.Length; ++i) if (val_[i] < 0 || val_[i] > 0)
                    {
                        Val[nz] = val_[i]; Subj[nz] = subj_[i]; Subi[nz] = subi_[i]; nz++;
                    }
                    else continue;
            }
            else
            {
                // A null subi_ gives Nnz = 0; otherwise Nnz is the length of the given arrays.
                Subi = subi_; Subj = subj_; Val = val_;
                if (subi_ == null) Nnz = 0;
                else Nnz = Subi.Length;
            }
        }

        /// <summary>
        /// Builds row start offsets for triplets sorted by row: ptrb[i] is the first triplet of row
        /// i and ptrb[Dimi] = Nnz. Example: Subi {0,0,2} with Dimi = 3 gives {0,2,2,3}, where the
        /// empty row 1 starts and ends at 2.
        /// </summary>
        protected internal virtual long[] FormPtrb()
        {
            long[] ptrb = new long[Dimi + 1];
            long ptre = 0;
            for (int i = 0; i < Dimi; ++i)
            {
                ptrb[i] = ptre;
                while (ptre < Nnz && Subi[ptre] == i)
                    ptre++;
            }
            ptrb[Dimi] = ptre;
            return ptrb;
        }
        /// <summary>
        /// Prints each triplet as (i,j,value), e.g. SparseMatrix(2,2, [(0,1,v),(1,0,w) ]).
        /// </summary>
        public override String ToString()
        {
            StringBuffer bf = new StringBuffer();
            bf.A("SparseMatrix(").A(Dimi).A(",").A(Dimj).A(", [");
            if (Subi != null && Subi.Length > 0)
            {
                bf.A("(").A(Subi[0]).A(",").A(Subj[0]).A(",")
                    .A(Val[0]).A(")");
                for (int i = 1; i < Subi.Length; ++i)
                    bf.A(",(").A(Subi[i]).A(",").A(Subj[i]).A(",")
                    .A(Val[i]).A(")");
            }
            bf.A(" ])");
            return bf.ToString();
        }

        public override long NumNonzeros()
        {
            return Nnz;
        }

        /// <summary>
        /// Swaps the row and column index arrays and passes them with the same values to
        /// Matrix.Sparse.
        /// </summary>
        public override Matrix Transpose()
        {
            return Matrix.Sparse(Dimj, Dimi, Subj, Subi, Val);
        }

        public override Boolean IsSparse()
        {
            return true;
        }

        /// <summary>
        /// Scatters the triplets into a zero-filled row-major array of Dimi·Dimj values.
        /// </summary>
        public override double[] GetDataAsArray()
        {
            double[] res = new double[Dimi * Dimj];
            for (int i = 0; i < Subi.Length; ++i)
            {
                res[Subi[i] * Dimj + Subj[i]] = Val[i];
            }
            return res;
        }

        /// <summary>
        /// Copies the first Nnz triplets in stored order; nothing is written when the matrix is
        /// empty. Throws LengthError if any output array is shorter than Nnz.
        /// </summary>
        public override void GetDataAsTriplets(int[] subi_, int[] subj_, double[] cof_)
        {
            if (subi_.Length < Nnz || subj_.Length < Nnz || cof_.Length < Nnz)
                throw new LengthError("Output arrays are not long enough.");
            if (Subi != null && Subi.Length > 0)
            {
                Tools.Arraycopy(Subi, 0L, subi_, 0L, Nnz);
                Tools.Arraycopy(Subj, 0L, subj_, 0L, Nnz);
                Tools.Arraycopy(Val, 0L, cof_, 0L, Nnz);
            }
        }

        /// <summary>
        /// Binary search over triplets in (row, column) order; a missing entry returns 0.0 and an
        /// index outside the shape throws IndexError.
        /// </summary>
        public override double Get(int i, int j)
        {
            if (i < 0 || i >= Dimi || j < 0 || j >= Dimj)
                throw new IndexError("Index out if bounds");
            // The search keeps l below or at the target position and n above it. Example with
            // (0,1),(1,0),(2,2) and Get(2,1): m = 1 is smaller, so l = 1; m = 2 is larger, so n =
            // 2; the loop stops and the check below finds no match.
            int l = 0, n = Subi.Length;
            while (n - l > 1)
            {
                int m = (l + n) / 2;
                if (Subi[m] < i || (Subi[m] == i && Subj[m] < j))
                    l = m;
                else if (Subi[m] > i || (Subi[m] == i && Subj[m] > j))
                    n = m;
                else return Val[m];
            }
            // The loop exits once n - l is 1 without testing position l, so it is tested here;
            // this also covers position 0, which the loop never probes.
            if (Subi.Length > 0 && Subi[l] == i && Subj[l] == j) return Val[l];
            else return 0.0;
        }
    }
}
