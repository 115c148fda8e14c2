using System;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    /// <summary>
    /// This is an implementation class. It is a <c>N</c>-dimensional algebraic expression used in <see cref="Model"/> objects.
    /// Normally an expression is built up using a combination of primitive operations and overloaded operators. Please consult
    /// the assessor documentation of <see cref="Model.Constraint(string,Expression,IDomain)"/> for details of the expression construction capabilities.
    /// </summary>
    public sealed class Expr : BaseExpression
    {
        long[] Inst;
        double[] Cof_v;
        long[] Subj;
        long[] Ptrb;
        double[] Bfix;
        int[] Shape;

        #region Constructors

        /// <summary>
        /// Implementation method. This better not be called by the user.
        /// </summary>
        /// 
        /// <param name="ptrb">[internal use only]</param>
        /// <param name="subj">[internal use only]</param>
        /// <param name="cof">[internal use only]</param>
        /// <param name="bfix">[internal use only]</param>
        /// <param name="shape">[internal use only]</param>
        /// <param name="inst"> [internal use only]</param>
        public Expr(long[] ptrb, long[] subj, double[] cof, double[] bfix, int[] shape, long[] inst) : this(Utils.Tools.Arraycopy(ptrb), Utils.Tools.Arraycopy(subj), Utils.Tools.Arraycopy(cof), Utils.Tools.Arraycopy(bfix), shape != null ? Utils.Tools.Arraycopy(shape) : new int[]{ptrb.Length - 1}, inst != null ? Utils.Tools.Arraycopy(inst) : null, 1)
        {

            // Validate data
            int rows = ptrb.Length - 1;

            // Retrieve the size of the expression
            if (rows < 0){
                throw new ExpressionError("Invalid ptrb");
            }

            // The last ptrb entry is the total number of terms, so it must equal the lengths of
            // both cof and subj.
            long nnz = ptrb[ptrb.Length - 1];

            // A negative total, or a total that disagrees with subj or cof, means the row pointers
            // cannot address the term arrays.
            if (nnz < 0 || nnz != cof.Length || nnz != subj.Length) {
                throw new ExpressionError("Invalid ptrb construction");
            }
            bool localCheck, validShape, validInst;

            localCheck = true;
            validShape = true;
            validInst = true;

            // This reads the Shape field, which the chained constructor has already set from the
            // copied shape, or from the row count when shape was null.
            int[] shp = Shape;
            
            // flatsize is the number of entries the shape spans, the product of its dimensions.
            // Sparse indices must fall below it.
            long flatsize = Set.Size(shp);
            
            for (int i = 0,n = shp.Length; i < n; ++i)
            {
                // Dimensions may be zero but not negative.
                validShape = validShape && !(shp[i] < 0);
            }

            for (int i = 0,n = rows; i < n; ++i)
            {
                // Row pointers must never decrease. Otherwise a row would have negative length.
                localCheck = localCheck && !(ptrb[i] > ptrb[i+1]);
            }

            if (inst != null && inst.Length > 0)
            {
                // Sparse indices are flat positions within the shape. The first must be at least
                // zero and the last below flatsize.
                validInst = (inst[0] >= 0 && inst[rows - 1] < flatsize);

                for (int i = 0,n = rows - 1; i < n; ++i)
                {
                    // Strictly increasing indices forbid duplicate entries and fix their order, so
                    // a row's index alone locates it.
                    validInst = validInst && inst[i] < inst[i + 1];
                }
            }
            else
            {
                // All rows are filled
            }

            // The shape check is reported before the pointer and index checks, so a bad shape wins
            // when several inputs are wrong.
            if (!validShape)
            {
                throw new ExpressionError("Invalid shape");
            }
            if (!localCheck)
            {
                throw new ExpressionError("Invalid ptrb");
            }
            if (!validInst)
            {
                throw new ExpressionError("Invalid sparsity pattern");
            }
        }

        /// <summary>
        /// The trailing int only selects this overload, which skips the checks made by the public
        /// constructor.
        /// </summary>
        protected internal Expr(long[] ptrb, long[] subj, double[] cof, double[] bfix, int[] shp, long[] inst, int unchecked_)
            : base(shp)
        {

            // The arrays are kept by reference without copying or validation. Callers of this
            // constructor must pass arrays they no longer change and that already form a
            // consistent expression.
            Shape = shp;

            Ptrb = ptrb;
            Subj = subj;
            Cof_v = cof;
            Bfix = bfix;
            Inst = inst;

            // Shape may be empty for a scalar expression but never null. Eval and the rank queries
            // rely on it.
            if (Shape == null)
            {
                throw new UnexpectedError("Internal: NULL shape");
            }
        }

        protected internal Expr(Expression e) : base(e.GetShape())
        {

            // An existing Expr shares its arrays with the new object rather than copying them. A
            // change to one would show in the other.
            if (e is Expr)
            {
                Expr e2 = (Expr)e;
                Shape = e2.Shape;
                Ptrb = e2.Ptrb;
                Subj = e2.Subj;
                Cof_v = e2.Cof_v;
                Bfix = e2.Bfix;
                Inst = e2.Inst;

            }
            else
            {
                // Any other expression is evaluated into fresh, private stacks, so nothing outside
                // this constructor sees the intermediate state.
                // Three stacks are needed because Eval takes a result stack, a work stack and an
                // auxiliary stack. Only rs is read afterwards.
                WorkStack rs = new WorkStack();
                WorkStack ws = new WorkStack();
                WorkStack xs = new WorkStack();
                e.Eval(rs, ws, xs);

                // The pops must follow the exact layout the subexpression's Eval leaves on the
                // result stack. The shape length comes first, then the shape, the row count, the
                // term count and the index flag. Reordering them would read the wrong fields.
                int shap = rs.Popi32();
                int shpidx = rs.Popi32(shap);
                int nrows = rs.Popi32();
                int nnz = rs.Popi32();
                // A nonzero flag means the expression is sparse and carries an index array. When
                // it is zero the index block is absent, and nothing is popped for it.
                bool idxpresent = rs.Popi32() != 0;
                // Row pointers take nrows + 1 int32 entries, one more than the row count, so that
                // the end of the last row is also recorded.
                int ptr = rs.Popi32(nrows + 1);
                int instpos = idxpresent ? rs.Popi64(nrows) : 0;
                int subjpos = rs.Popi64(nnz);
                // This pops nrows doubles. The copy below reads nrows entries from that position.
                int bfix = rs.Popf64(nrows);
                int cof = rs.Popf64(nnz);

                // The pop calls return only offsets, and the data is read from these backing
                // arrays. The arrays must therefore be read before anything else is pushed onto
                // rs.
                int[] _Ri32 = rs.I32;
                long[] _Ri64 = rs.I64;
                double[] _Rf64 = rs.F64;


                Shape = new int[shap];
                for (int i = 0; i < shap; ++i)
                {
                    Shape[i] = _Ri32[shpidx + i];
                }

                Ptrb = new long[nrows + 1];
                for (int i = 0; i < nrows + 1; ++i)
                {
                    // Row pointers live as int32 on the stack and are widened to long to fit the
                    // Ptrb field type.
                    Ptrb[i] = _Ri32[ptr + i];
                }

                Subj = new long[nnz];
                for (int i = 0; i < nnz; ++i)
                {
                    Subj[i] = _Ri64[subjpos + i];
                }

                Cof_v = new double[nnz];
                for (int i = 0; i < nnz; ++i)
                {
                    Cof_v[i] = _Rf64[cof + i];
                }

                Bfix = new double[nrows];
                for (int i = 0; i < nrows; ++i)
                {
                    Bfix[i] = _Rf64[bfix + i];
                }

                if (idxpresent)
                {
                    Inst = new long[nrows];
                    for (int i = 0; i < nrows; ++i)
                    {
                        Inst[i] = _Ri64[instpos + i];
                    }
                }
                else
                {
                    Inst = null;
                }
            }

            // Every path above must leave Shape set. This guards against an evaluation that
            // produced no shape.
            if (Shape == null)
            {
                throw new UnexpectedError("Internal: NULL shape");
            }
        }
        #endregion

        #region Static helpers
        /// <summary>
        /// Multiplies the dimensions in int arithmetic. An empty array gives 1.
        /// </summary>
        long Prod(int[] vals)
        {
            int p = 1;
            for (int i = 0,n = vals.Length; i < n; ++i)
            {
                p *= vals[i];

            }
            return p;
        }

        /// <summary>
        /// Concatenates all inner arrays in order into one array. The buffer grows by doubling from
        /// 1024 and is trimmed to the exact count.
        /// </summary>
        static Variable[] Varstack(Variable[][] vs)
        {
            int p = 0;
            Variable[] tmp = new Variable[1024];

            for (int i = 0; i < vs.Length; ++i)
            {
                for (int j = 0; j < vs[i].Length; ++j)
                {
                    if (p >= tmp.Length)
                    {
                        Variable[] tmp2 = new Variable[2*tmp.Length];
                        System.Array.Copy(tmp, 0, tmp2, 0, tmp.Length);
                        tmp = tmp2;
                    }
                    tmp[p] = vs[i][j];
                    ++p;

                }
            }

            // The result is trimmed to the exact number of variables, so an empty input gives an
            // empty array.
            if (tmp.Length > p)
            {
                Variable[] tmp2 = new Variable[p];
                System.Array.Copy(tmp, 0, tmp2, 0, p);
                tmp = tmp2;
            }
            return tmp;
        }

        /// <summary>
        /// A null operand yields the other operand itself, so the result may be one of the inputs
        /// rather than a new array.
        /// </summary>
        static Variable[] Varstack(Variable[] v1, Variable[] v2)
        {
            if (v1 == null)
            {
                return v2;
            }
            if (v2 == null)
            {
                return v1;
            }

            Variable[] res = new Variable[v1.Length + v2.Length];
            for (int i = 0, n = v1.Length; i < n; ++i)
            {
                res[i] = v1[i];
            }
            for (int i = 0, n = v2.Length; i < n; ++i)
            {
                // The second array is placed after the first, at offset v1.Length.
                res[i + v1.Length] = v2[i];
            }

            return res;
        }
        #endregion

        #region Factory methods

        /// <summary>
        /// Condenses an expression. That is, force condensing of expression to make it smaller in size.
        /// This can hint the optimizer which may help in case <see cref="Model.Constraint(string, Expression, IDomain)"/> on very large expressions.
        /// </summary>
        /// <param name="e">Expression to condense</param>
        /// <returns>The expression marked for earlier evaluation</returns>
        public static Expression Condense(Expression e)
        {
            // The result only wraps e. What condensing does happens when the wrapper is evaluated.
            return new ExprCondense(e);
        }

        /// <summary>
        /// Create an expression by stacking all entries of an expression into a single column vector.
        /// </summary>
        /// <param name="e">Expression to flatten</param>
        /// <returns> A reshaped expression</returns>
        public static Expression Flatten(Expression e)
        {

            if (e == null)
            {
                throw new ArgumentNullException("Arguments for flatten may not be null");
            }


            // The flattened vector has as many entries as the expression has in total. For
            // example, a 3x4 expression becomes length 12.
            long nsz = e.GetSize();

            // Reshape takes an int size, so a flat size beyond the int range cannot be expressed
            // and is rejected here.
            if (nsz > Int32.MaxValue)
            {
                throw new LengthError("Maximum dimension size exceeded");
            }
            return Reshape(e, (int)nsz);

        }

        /// <summary>
        /// Create an expression by reshape an existing expression to a new `m` by `n` two-dimensional matrix.
        /// </summary>
        /// <param name="e">An expression to reshape</param>
        /// <param name="dimi">The number of rows in the reshaped expression.</param>
        /// <param name="dimj">The number of columns in the reshaped expression.</param>
        /// <returns>A reshaped expression</returns>
        public static Expression Reshape(Expression e, int dimi, int dimj)
        {
            if (e == null)
            {
                throw new ArgumentNullException("Arguments for reshape may not be null");
            }
            // Two-dimensional reshapes go through the general shape overload, so all checks live
            // in one place.
            return Reshape(e, Set.Make(dimi, dimj));
        }

        /// <summary>
        /// Create a <see cref="Expression"/> by reshaping an existing <see cref="Expression"/> to a new one dimensional vector.
        /// </summary>
        /// <param name="e">An expression to reshape</param>
        /// <param name="size">The length <c>n</c> of thw new vector.</param>
        /// <returns>A reshaped expression</returns>
        public static Expression Reshape(Expression e, int size)
        {
            if (e == null)
            {
                throw new ArgumentNullException("Arguments for reshape may not be null");
            }
            return Reshape(e, Set.Make(size));
        }

        /// <summary>
        /// Create a <see cref="Expression"/> by reshape an existing <see cref="Expression"/> to a new shape.
        /// </summary>
        /// <param name="e">An expression to reshape.</param>
        /// <param name="newshape">The new shape.</param>
        /// <returns>A reshaped expression.</returns>
        public static Expression Reshape(Expression e, int[] newshape)
        {
            // The new shape is passed straight to the reshape expression, which is left to check
            // that the sizes agree.
            return new ExprReshape(newshape, e);
        }

        /// <summary>
        /// Creat a <see cref="Expression"/> over a <see cref="Set"/> containing all zeros.
        /// </summary>
        /// <param name="shp">Shape of the <see cref="Set"/> used for expression.</param>
        /// <returns>An expression object where all entires are 0.</returns>
        public static Expression Zeros(int[] shp)
        {
            // A shape-based zero is a constant filled with 0.0, so all of its entries are present
            // even though they are zero.
            return ConstTerm(shp, 0.0);
        }

        /// <summary>
        /// Creat an <see cref="Expression"/> over a vector (<c>Rn</c>) containing all zeros.
        /// </summary>
        /// <param name="size">The size <c>n</c> of the vector.</param>
        /// <returns>Expression object where all entries are 0.</returns>
        public static Expression Zeros(int size)
        {
            return ConstTerm(size, 0.0);
        }

        /// <summary>
        /// Create a scalar expression equal to one.
        /// </summary>
        /// <returns>A constant scalar expression with the value one.</returns>
        public static Expression Ones()
        {
            return ConstTerm(1.0);
        }

        /// <summary>
        /// Create an expression that has ones in every entry of a given sparsity pattern.
        /// </summary>
        /// <param name="shp">The shape of the result expression.</param>
        /// <param name="sparsity">A sparsity pattern consisting of points in the index set of the defined set. Duplicate entries are not allowed.</param>
        /// <returns>A matrix expression of the specified shape and sparsity pattern in which all entries are one.</returns>
        public static Expression Ones(int[] shp, int[,] sparsity)
        {
            // Every listed point gets the value one, and duplicate points are not allowed.
            return ConstTerm(shp, sparsity, 1.0);
        }

        /// <summary>
        /// Create an expression consisting of all ones and with a given shape.
        /// </summary>
        /// <param name="shp">The shape of the result expression</param>
        /// <returns>An expression object with the specified shape where all entries are one.</returns>
        public static Expression Ones(int[] shp)
        {
            return ConstTerm(shp, 1.0);
        }

        /// <summary>
        /// Create an expression consisting of all ones with given dimension.
        /// </summary>
        /// <param name="size">The dimension of the vector expression.</param>
        /// <returns>A vector expression of the specified dimension where all entries are one.</returns>
        public static Expression Ones(int size)
        {
            return ConstTerm(size, 1.0);
        }

        /// <summary>
        /// Create a constant <see cref="Expression"/> from an <see cref="NDSparseArray"/> with the same shape and
        /// sparsity structure.
        /// </summary>
        /// <param name="nda">The <see cref="NDSparseArray"/> to convert to constant.</param>
        /// <returns>a constant <see cref="Expression"/>.</returns>
        public static Expression ConstTerm(NDSparseArray nda)
        {
            // The sparse array's dimensions, indices and values carry over unchanged.
            return new ExprConst(nda.Dims, nda.Inst, nda.Cof);
        }

        /// <summary>
        /// Create a constant <see cref="Expression"/> from a <see cref="Matrix"/>.
        /// </summary>
        /// <param name="m"><see cref="Matrix"/> to convert to constant.</param>
        /// <returns>A constant <see cref="Expression"/> with the same shape and entries as <paramref name="m"/>.</returns>
        public static Expression ConstTerm(Matrix m)
        {
            int dimi = m.NumRows();
            int dimj = m.NumColumns();


            int[] shp = Set.Make(dimi, dimj);

            // A sparse matrix gives an indexed constant, while a dense matrix gives all of its
            // entries in order, with no index.
            if (m.IsSparse())
            {
                double[] cof = new double[m.NumNonzeros()];
                int[] subi = new int[m.NumNonzeros()];
                int[] subj = new int[m.NumNonzeros()];
                m.GetDataAsTriplets(subj, subi, cof);

                long[] subk = new long[subi.Length];
                for (int i = 0; i < subi.Length; ++i)
                {
                    subk[i] = (long)subj[i] * dimj + subi[i];
                }

                return new ExprConst(shp, subk, cof);
            }
            else
            { // dense
                return new ExprConst(shp, null, m.GetDataAsArray());
            }

        }

        /// <summary>
        /// Create a constant <see cref="Expression"/> from a scalar.
        /// </summary>
        /// <param name="val">The scalar double that should be represented by the constant <see cref="Expression"/>.</param>
        /// <returns>A constant <see cref="Expression"/> of order 0.</returns>
        public static Expression ConstTerm(double val)
        {
            // A scalar has an empty shape and a single value.
            return new ExprConst(new int[0], null, val);
        }

        /// <summary>
        /// Create a constant sparse expression with a specified shape and sparsity
        /// pattern in which all entries equal a given value.
        /// </summary>
        /// <param name="shp">Shape of the result expression</param>
        /// <param name="sparsity">
        /// A vector of indexes of the entries in the expression to be assigned a specific value 
        /// given as a matrix of dimension <c>nnz</c> by <c>|shape|</c>. Any entry not explicitly
        /// listed in the sparsity pattern will have the value zero. Duplicate entries are not
        /// allowed.
        /// </param>
        /// <param name="val"> The value of any non-zero entry of the expression. </param>
        /// <returns> An expression object of the specified shape and of order <c>|sp|</c>.</returns>
        public static Expression ConstTerm(int[] shp, int[,] sparsity, double val)
        {
            // Each sparsity row is one entry and each column one coordinate, so the column count
            // is taken to be shp.Length.
            int nnz = sparsity.GetLength(0);
            int ds = shp.Length;
            long[] sparsitylin = new long[nnz];
            long[] coli = new long[ds];

            // The strides are row-major, with the last dimension varying fastest. For shp =
            // {2,3,4} they are {12,4,1}, so the point (1,2,3) becomes 12 + 8 + 3 = 23.
            coli[ds - 1] = 1;
            for (int i = 1,n=ds; i < n; ++i)
            {
                // Each stride is the next stride times the size of the next dimension, filled from
                // the back.
                coli[ds - i - 1] = coli[ds - i] * shp[ds - i];
            }

            for (int i = 0,n = nnz; i < n; ++i)
            {
                for (int j = 0, m = ds; j < m; ++j)
                {
                    // Each sparsity row is one point. Its coordinates dotted with the strides give
                    // the flat position used by the constant expression.
                    sparsitylin[i] += coli[j] * sparsity[i, j];
                }
            }
            return new ExprConst(shp, sparsitylin, val);
        }

        /// <summary>
        /// Create a <c>n</c>-dimensional constant sparse expression with a given sparsity pattern.
        /// </summary>
        /// <param name="shp">Shape of the result expression.</param>
        /// <param name="sparsity">
        /// A vector of indexes of the entries in the expression to be assigned a specific value 
        /// given as a matrix of dimension <c>nnz</c> by <c>|shape|</c>. Any entry not explicitly listed
        /// in the sparsity pattern will have the value zero. Duplicate entries are not allowed.
        /// </param>
        /// <param name="vals1"> The list of non-zero entries of expression.</param>
        /// <returns>An expression object of the specified shape and of order <c>|sp|</c></returns>
        public static Expression ConstTerm(int[] shp, int[,] sparsity, double[] vals1)
        {
            int nnz = sparsity.GetLength(0);
            int ds = shp.Length;
            long[] sparsitylin = new long[nnz];
            long[] coli = new long[ds];

            // The strides are row-major, as in the single-value overload above. For shp = {2,3}
            // they are {3,1}, so the point (1,2) becomes 5.
            coli[ds - 1] = 1;

            for (int i = 1,n = ds; i < n; ++i)
            {
                coli[ds - i - 1] = coli[ds - i] * shp[ds - i];
            }


            for (int i = 0, n= nnz; i < n; ++i)
            {
                for (int j = 0, m = ds; j < m; ++j)
                {
                    // Each entry of vals1 pairs with the same row of sparsity, so the two must
                    // have equal lengths.
                    sparsitylin[i] += coli[j] * sparsity[i, j];
                }
            }

            return new ExprConst(shp, sparsitylin, vals1);
        }

        /// <summary>
        /// Create a constant expression with a given shape in which all entries equal a specified value.
        /// </summary>
        /// <param name="shp">Shape of the result expression.</param>
        /// <param name="val"> The value assigned to all entries of the expression.</param>
        /// <returns>An expression object of the specified shape with constant value.</returns>
        public static Expression ConstTerm(int[] shp, double val)
        {
            return new ExprConst(shp, null, val);
        }
        /// <summary>
        /// Create an expression with a given number of rows in which all entries equal a specified value.
        /// </summary>
        /// <param name="size">Number of rows in the expression.</param>
        /// <param name="val">The value assigned to all entries of the expression.</param>
        /// <returns>An expression object of the specified dimension with constant value.</returns>
        public static Expression ConstTerm(int size, double val)
        {
            int[] shp = new int[]{size};

            // A negative size yields no values, while the shape keeps the value as given.
            double[] vals = new double[size > 0 ? size : 0];
            for (int i = 0; i < vals.Length; ++i)
            {
                vals[i] = val;
            }

            return new ExprConst(shp, null, vals);
        }

        /// <summary>
        /// Create a constant two-dimensional expression object.
        /// </summary>
        /// <param name="vals2">The expression values.</param>
        /// <returns>A two dimensional expression containing the specified values.</returns>
        public static Expression ConstTerm(double[,] vals2)
        {
            int[] shp = new int[]{vals2.GetLength(0), vals2.GetLength(1)};

            int p = 0;
            // Values are copied in row-major order into a buffer that grows by doubling and is
            // trimmed to rows times columns.
            double[] tmp = new double[1024];

            for (int i = 0, n = vals2.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = vals2.GetLength(1); j < m; ++j)
                {
                    if (p >= tmp.Length)
                    {
                        double[] tmp2 = new double[2 * tmp.Length];
                        System.Array.Copy(tmp, 0, tmp2, 0, tmp.Length);
                        tmp = tmp2;
                    }
                    tmp[p] = vals2[i, j];
                    p++;
                }
            }

            if (tmp.Length > p)
            {
                double[] tmp2 = new double[p];
                System.Array.Copy(tmp, 0, tmp2, 0, p);
                tmp = tmp2;
            }

            return new ExprConst(shp, null, tmp);
        }

        /// <summary>
        /// Create a constant one-dimensional expression object.
        /// </summary>
        /// <param name="vals1">The vector providing the expression values</param>
        /// <returns>A one dimensional expression containing the specified values.</returns>
        public static Expression ConstTerm(double[] vals1)
        {
            // The array is used directly as the values of a dense vector of its length.
            return new ExprConst(new int[] { vals1.Length }, null, vals1);
        }

        /// <summary>
        /// Create an expression representing reduction along a dimension
        /// </summary>
        /// <param name="expr">Input expression.</param>
        /// <param name="dim">Dimension along which to sum.</param>
        /// <returns>The expression summed along <paramref name="dim"/>.</returns>
        public static Expression Sum(Expression expr, int dim)
        {
            // dim names the axis that is summed away.
            return new ExprSumReduce(dim, expr);
        }

        /// <summary>
        /// Create an expression representing a sum by entries.
        /// </summary>
        /// <param name="expr">Input expression.</param>
        /// <returns>Sum of all entries into a scalar.</returns>
        public static Expression Sum(Expression expr)
        {
            // A sum over all entries flattens first and then reduces along the only dimension,
            // which leaves a scalar.
            return new ExprSumReduce(0, Flatten(expr));
        }

        /// <summary>
        /// Negate an expression.
        /// </summary>
        /// <param name="e">The expression to negate.</param>
        /// <returns>The negated expression.</returns>
        public static Expression Neg(Expression e)
        {
            // Negation is scaling by -1, so it needs no expression type of its own.
            return new ExprMulScalarConst(-1.0, e);
        }

        static Expression MulDiag(bool left, Matrix mx, Expression expr)
        {
            long nnz = mx.NumNonzeros();
            int dimi = mx.NumRows();
            int dimj = mx.NumColumns();

            double[] cval = new double[nnz];
            int[] csubi = new int[nnz];
            int[] csubj = new int[nnz];
            // The matrix is read as triplets in the order column, row, value, as the argument
            // positions of this call show.
            mx.GetDataAsTriplets(csubj, csubi, cval);
            // Left and right diagonal products share the triplet extraction and differ only in the
            // expression type they build.
            if (left)
            {
                return new ExprMulDiagLeft(dimi, dimj, csubj, csubi, cval, expr);
            }
            else
            {
                return new ExprMulDiagRight(dimi, dimj, csubj, csubi, cval, expr);
            }
        }

        /// <summary>
        /// Multiplies a variable by a parameter along the diagonal. The <see cref="Variable"/> and the <see cref="Parameter"/> must be of the same dimension.
        /// </summary>
        /// <param name="v"><see cref="Variable"/> to multiply by the <see cref="Parameter"/>.</param>
        /// <param name="p"><see cref="Parameter"/> to premultiply the <see cref="Variable"/> with.</param>
        /// <returns>An expression in the same shape in the <see cref="Variable"/> and <see cref="Parameter"/>.</returns>
        public static Expression MulDiag(Variable v, Parameter p)
        {
            // A variable is first turned into an expression, so the parameter variants reuse the
            // expression overloads.
            return new ExprMulParamDiagRight(v.AsExpr(), p);
        }

        /// <summary>
        /// Multiplies a <see cref="Parameter"/> by a <see cref="Variable"/> along the diagonal. The <see cref="Parameter"/> and the <see cref="Variable"/> must be of the same dimension.
        /// </summary>
        /// <param name="p"><see cref="Parameter"/> to postmultiply the <see cref="Variable"/> with.</param>
        /// <param name="v"><see cref="Variable"/> to multiply by the <see cref="Parameter"/>.</param>
        /// <returns>An expression in the same shape in the <see cref="Variable"/> and <see cref="Parameter"/>.</returns>
        public static Expression MulDiag(Parameter p, Variable v)
        {
            return new ExprMulParamDiagLeft(p, v.AsExpr());
        }

        /// <summary>
        /// Multiplies an expression by a parameter along the diagonal. The <see cref="Expression"/> and the <see cref="Parameter"/> must be of the same dimension.
        /// </summary>
        /// <param name="expr"><see cref="Expression"/> to premultiply.</param>
        /// <param name="p"><see cref="Parameter"/> to multiply by the <see cref="Expression"/>.</param>
        /// <returns>An expression in the same shape in the <see cref="Expression"/> and <see cref="Parameter"/>.</returns>
        public static Expression MulDiag(Expression expr, Parameter p)
        {
            return new ExprMulParamDiagRight(expr, p);
        }

        /// <summary>
        /// Multiply a <see cref="Parameter"/> by an <see cref="Expression"/> along the diagonal. The <see cref="Expression"/> and the <see cref="Parameter"/> must be of the same dimension.
        /// </summary>
        /// <param name="p"><see cref="Parameter"/> to postmultiply the <see cref="Expression"/> with.</param>
        /// <param name="expr"><see cref="Expression"/> to multiply by the <see cref="Parameter"/>.</param>
        /// <returns>An expression in the same shape in the <see cref="Expression"/> and <see cref="Parameter"/>.</returns>
        public static Expression MulDiag(Parameter p, Expression expr)
        {
            return new ExprMulParamDiagLeft(p, expr);
        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input variable by a matrix from the right along its diagonal.
        /// </summary>
        /// <param name="v">The variable to multiply by <paramref name="mx"/>. </param>
        /// <param name="mx">Constant matrix to multiply.</param>
        /// <returns>An expression.</returns>
        public static Expression MulDiag(Variable v, Matrix mx)
        {
            return MulDiag(false, mx, v.AsExpr());
        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input variable by a matrix from the left along its diagonal.
        /// </summary>
        /// <param name="v">The variable to multiply by <paramref name="mx"/></param>
        /// <param name="mx">Constant matrix to multiply.</param>
        /// <returns>An expression.</returns>
        public static Expression MulDiag(Matrix mx, Variable v)
        {
            return MulDiag(true, mx, v.AsExpr());
        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input expression by a matrix from the right along its diagonal.
        /// </summary>
        /// <param name="expr">Expression to multiply by <paramref name="mx"/>.</param>
        /// <param name="mx">Constant matrix to multiply.</param>
        /// <returns>An expression.</returns>
        public static Expression MulDiag(Expression expr, Matrix mx)
        {
            return MulDiag(false, mx, expr);
        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input expression by a matrix from the left along its diagonal.
        /// </summary>
        /// <param name="expr">Expression to multiply by <paramref name="mx"/>.</param>
        /// <param name="mx">Constant matrix to multiply.</param>
        /// <returns>An expression.</returns>
        public static Expression MulDiag(Matrix mx, Expression expr)
        {
            return MulDiag(true, mx, expr);
        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input variable by a matrix from the right along its diagonal.
        /// </summary>
        /// <param name="v">The variable to multiply by <paramref name="a"/></param>
        /// <param name="a">Constant matrix to multiply.</param>
        /// <returns>An expression.</returns>
        public static Expression MulDiag(Variable v, double[,] a)
        {
            int dimi = a.GetLength(0);
            int dimj = a.GetLength(1);

            int p = 0;
            // All three buffers start at 1024 entries, double when full and are trimmed to the
            // exact count afterwards.
            int[] subi = new int[1024];

            int[] subj = new int[1024];

            int q = 0;
            double[] mat = new double[1024];

            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (p >= subi.Length)
                    {
                        int[] ti = new int[2 * subi.Length];
                        System.Array.Copy(subi, 0, ti, 0, subi.Length);
                        subi = ti;
                    }
                    // The dense array is expanded into row-major triplets, with zeros kept. For a
                    // 2 x 3 array, subi = {0,0,0,1,1,1} and subj = {0,1,2,0,1,2}.
                    subi[p] = i;
                    p++;
                }

            }
            // Trunc array
            if (subi.Length > p)
            {
                int[] ti = new int[p];
                System.Array.Copy(subi, 0, ti, 0, p);
                subi = ti;
            }

            for (int i = 0,n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (q >= subj.Length)
                    {
                        int[] tj = new int[2 * subj.Length];
                        System.Array.Copy(subj, 0, tj, 0, subj.Length);
                        subj = tj;
                    }
                    subj[q] = j;
                    q++;
                }
            }
            // Trunc array
            if (subj.Length > q)
            {
                int[] tj = new int[q];
                System.Array.Copy(subj, 0, tj, 0, q);
                subj = tj;
            }

            int t = 0;
            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (t >= mat.Length)
                    {
                        double[] tt = new double[2 * mat.Length];
                        System.Array.Copy(mat, 0, tt, 0, mat.Length);
                        mat = tt;
                    }
                    mat[t] = a[i, j];
                    t++;
                }
            }
            // Trunc array
            if (mat.Length > t)
            {
                double[] tt = new double[t];
                System.Array.Copy(mat, 0, tt, 0, t);
                mat = tt;
            }

            // The triplets describe the whole dense array, in the layout the right-side diagonal
            // product expects.
            return new ExprMulDiagRight(dimi, dimj, subi, subj, mat, v.AsExpr());

        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input expression by a matrix from the right along its diagonal.
        /// </summary>
        /// <param name="expr">Expression to multiply by <paramref name="a"/></param>
        /// <param name="a">Constant matrix to multiply.</param>
        /// <returns>An expression.</returns>
        public static Expression MulDiag(Expression expr, double[,] a)
        {
            int dimi = a.GetLength(0);
            int dimj = a.GetLength(1);

            int p = 0;
            int[] subi = new int[1024];

            int[] subj = new int[1024];

            int q = 0;
            double[] mat = new double[1024];

            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (p >= subi.Length)
                    {
                        int[] ti = new int[2 * subi.Length];
                        System.Array.Copy(subi, 0, ti, 0, subi.Length);
                        subi = ti;
                    }
                    subi[p] = i;
                    p++;
                }

            }
            // Trunc array
            if (subi.Length > p)
            {
                int[] ti = new int[p];
                System.Array.Copy(subi, 0, ti, 0, p);
                subi = ti;
            }

            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (q >= subj.Length)
                    {
                        int[] tj = new int[2 * subj.Length];
                        System.Array.Copy(subj, 0, tj, 0, subj.Length);
                        subj = tj;
                    }
                    subj[q] = j;
                    q++;
                }

            }
            // Trunc array
            if (subj.Length > q)
            {
                int[] tj = new int[q];
                System.Array.Copy(subj, 0, tj, 0, q);
                subj = tj;
            }

            int t = 0;
            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (t >= mat.Length)
                    {
                        double[] tt = new double[2 * mat.Length];
                        System.Array.Copy(mat, 0, tt, 0, mat.Length);
                        mat = tt;
                    }
                    mat[t] = a[i, j];
                    t++;
                }
            }
            // Trunc array
            if (mat.Length > t)
            {
                double[] tt = new double[t];
                System.Array.Copy(mat, 0, tt, 0, t);
                mat = tt;
            }

            // This builds the same triplets as the variable version but multiplies the given
            // expression from the right.
            return new ExprMulDiagRight(dimi, dimj, subi, subj, mat, expr);

        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input variable by a matrix from the left along its diagonal.
        /// </summary>
        /// <param name="v">The variable to multiply by <paramref name="a"/></param>
        /// <param name="a">Constant matrix to multiply.</param>
        /// <returns>An expression.</returns>
        public static Expression MulDiag(double[,] a, Variable v)
        {
            int dimi = a.GetLength(0);
            int dimj = a.GetLength(1);

            int p = 0;
            int[] subi = new int[1024];

            int[] subj = new int[1024];

            int q = 0;
            double[] mat = new double[1024];

            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (p >= subi.Length)
                    {
                        int[] ti = new int[2 * subi.Length];
                        System.Array.Copy(subi, 0, ti, 0, subi.Length);
                        subi = ti;
                    }
                    subi[p] = i;
                    p++;
                }

            }
            // Trunc array
            if (subi.Length > p)
            {
                int[] ti = new int[p];
                System.Array.Copy(subi, 0, ti, 0, p);
                subi = ti;
            }

            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (q >= subj.Length)
                    {
                        int[] tj = new int[2 * subj.Length];
                        System.Array.Copy(subj, 0, tj, 0, subj.Length);
                        subj = tj;
                    }
                    subj[q] = j;
                    q++;
                }

            }
            // Trunc array
            if (subj.Length > q)
            {
                int[] tj = new int[q];
                System.Array.Copy(subj, 0, tj, 0, q);
                subj = tj;
            }

            int t = 0;
            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (t >= mat.Length)
                    {
                        double[] tt = new double[2 * mat.Length];
                        System.Array.Copy(mat, 0, tt, 0, mat.Length);
                        mat = tt;
                    }
                    mat[t] = a[i, j];
                    t++;
                }
            }
            // Trunc array
            if (mat.Length > t)
            {
                double[] tt = new double[t];
                System.Array.Copy(mat, 0, tt, 0, t);
                mat = tt;
            }

            // The left-side variant builds the same triplets and multiplies the variable from the
            // left.
            return new ExprMulDiagLeft(dimi, dimj, subi, subj, mat, v.AsExpr());

        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input expression by a matrix from the left along its diagonal.
        /// </summary>
        /// <param name="expr">Expression to multiply by <paramref name="a"/></param>
        /// <param name="a">Constant matrix to multiply.</param>
        /// <returns>An expression.</returns>
        public static Expression MulDiag(double[,] a, Expression expr)
        {
            int dimi = a.GetLength(0);
            int dimj = a.GetLength(1);

            int p = 0;
            int[] subi = new int[1024];

            int[] subj = new int[1024];

            int q = 0;
            double[] mat = new double[1024];

            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (p >= subi.Length)
                    {
                        int[] ti = new int[2 * subi.Length];
                        System.Array.Copy(subi, 0, ti, 0, subi.Length);
                        subi = ti;
                    }
                    subi[p] = i;
                    p++;
                }
            }
            // Trunc subi
            if (subi.Length > p)
            {
                int[] ti = new int[p];
                System.Array.Copy(subi, 0, ti, 0, p);
                subi = ti;
            }

            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (q >= subj.Length)
                    {
                        int[] tj = new int[2 * subj.Length];
                        System.Array.Copy(subj, 0, tj, 0, subj.Length);
                        subj = tj;
                    }
                    subj[q] = j;
                    q++;
                }
            }
            // Trunc subj
            if (subj.Length > q)
            {
                int[] tj = new int[q];
                System.Array.Copy(subj, 0, tj, 0, q);
                subj = tj;
            }

            int t = 0;
            for (int i = 0, n = a.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = a.GetLength(1); j < m; ++j)
                {
                    if (t >= mat.Length)
                    {
                        double[] tt = new double[2 * mat.Length];
                        System.Array.Copy(mat, 0, tt, 0, mat.Length);
                        mat = tt;
                    }
                    mat[t] = a[i, j];
                    t++;
                }
            }
            // Trunc mat
            if (mat.Length > t)
            {
                double[] tt = new double[t];
                System.Array.Copy(mat, 0, tt, 0, t);
                mat = tt;
            }

            // This builds the same triplets as the other dense variants and multiplies the
            // expression from the left.
            return new ExprMulDiagLeft(dimi, dimj, subi, subj, mat, expr);

        }

        static Expression MulElm_(Matrix m, Expression e)
        {
            int[] shape = e.GetShape();
            Expression e_ = e;
            // A one-dimensional expression is treated as an n x 1 column, so it can match a matrix
            // with one column.
            if (shape.Length == 1)
            {
                shape = new int[]{shape[0], 1};
                e_ = new ExprReshape(shape, e);
            }

            // After that promotion the expression must be exactly two-dimensional and match the
            // matrix in both dimensions.
            if (shape.Length != 2 || m.NumRows() != shape[0] || m.NumColumns() != shape[1])
            {
                throw new DimensionError("Dimensions of operands do not match");
            }

            int inc = m.NumColumns();
            long nnz = m.NumNonzeros();

            int[] subi = new int[nnz];
            int[] subj = new int[nnz];
            double[] cof = new double[nnz];
            m.GetDataAsTriplets(subi, subj, cof);

            long[] sub = new long[nnz];
            for (long i = 0; i < nnz; ++i)
            {
                // Each nonzero becomes its row-major flat position, row times column count plus
                // column. For a matrix with 3 columns, (1,2) becomes 5.
                sub[i] = (long)subi[(int)i] * inc + subj[(int)i];
            }

            // The expression passed is the reshaped e_, so the flat positions refer to the
            // two-dimensional layout.
            return new ExprMulElement(cof, sub, e_, 1);
        }

        static Expression MulElm_(double[] a, Expression expr)
        {
            if (a == null || expr == null)
            {
                throw new ArgumentNullException("Arguments for mulElm may not be null");
            }

            // A scalar expression with a one-element array is plain scalar scaling. Every other
            // case needs a vector of the array's length.
            if (expr.GetND() != 0 || a.Length != 1)
            {
                if (expr.GetND() != 1 || !(expr.GetDim(0) == a.Length))
                {
                    throw new DimensionError("Dimensions of operands do not match");
                }

                long[] sub = new long[a.Length];
                for (int i = 0; i < a.Length; ++i)
                {
                    // The array is dense, so entry i multiplies position i.
                    sub[i] = i;
                }

                return new ExprMulElement(a, sub, expr);
            }
            else
            {
                return new ExprMulScalarConst(a[0], expr);
            }
        }

        static Expression MulElm_(NDSparseArray spm, Expression expr)
        {
            if (spm == null || expr == null)
            {
                throw new ArgumentNullException("Arguments for mulElm may not be null");
            }

            int[] shap = expr.GetShape();

            // The rank must match first, and then each dimension, so the sparse array's flat
            // indices mean the same positions in both operands.
            if (shap.Length != spm.Dims.Length)
            {
                throw new LengthError("Dimension mismatch");
            }

            for (int i = 0,n = spm.Dims.Length; i < n; ++i)
            {
                if (spm.Dims[i] != shap[i])
                {
                    throw new DimensionError("Dimensions of operands do not match");
                }

            }

            return new ExprMulElement(spm.Cof, spm.Inst, expr);
        }

        /// <summary>
        /// Create an expression representing the expression given by the left hand side multiplied by a scalar value from the right.
        /// </summary>
        /// <param name="expr">An expression to multiply.</param>
        /// <param name="c">A scalar constant to multiply with.</param>
        /// <returns>An expression object representing <paramref name="expr"/> times <paramref name="c"/>.</returns>
        public static Expression Mul(Expression expr, double c)
        {
            return new ExprMulScalarConst(c, expr);
        }

        /// <summary>
        /// Create an expression representing an expression given by the right hand side multiplied by a scalar value.
        /// </summary>
        /// <param name="c">A scalar constant to multiply with.</param>
        /// <param name="expr">An expression to multiply.</param>
        /// <returns>An expression object representing <paramref name="c"/> times <paramref name="expr"/>.</returns>
        public static Expression Mul(double c, Expression expr)
        {
            return new ExprMulScalarConst(c, expr);
        }

        /// <summary>
        /// Create an expression that represents the pre-multiplication of an expression by a constant vector.
        /// </summary>
        /// <param name="expr">An expression to multiply.</param>
        /// <param name="a">A constant vector to multiply by.</param>
        /// <returns>An expression object representing <paramref name="expr"/> times <paramref name="a"/>, where <paramref name="a"/> is first converted to a constant expression object.</returns>
        public static Expression Mul(Expression expr, double[] a)
        {
            return Mul(false, a, expr);
        }

        /// <summary>
        /// Create an expression that represents the post-multiplication of an expression by a constant vector.
        /// </summary>
        /// <param name="expr">An expression to multiply.</param>
        /// <param name="a">A constant vector to multiply with.</param>
        /// <returns>An expression object representing <paramref name="a"/> times <paramref name="expr"/>, where <paramref name="a"/> is first converted to a constant expression object.</returns>
        public static Expression Mul(double[] a, Expression expr)
        {
            return Mul(true, a, expr);
        }

        /// <summary>
        /// Create an expression that represents the pre-multiplication of an expression by a constant two-dimensional array.
        /// </summary>
        /// <param name="expr">An expression to multiply.</param>
        /// <param name="a">A two-dimensional constant array to multiply by.</param>
        /// <returns>An expression object representing <paramref name="expr"/> times <paramref name="a"/>, where <paramref name="a"/> is first converted to a constant expression object.</returns>
        public static Expression Mul(Expression expr, double[,] a)
        {
            return Mul(false, a, expr);
        }

        /// <summary>
        /// Create an expression that represents the post-multiplication of an expression by a constant two-dimensional array.
        /// </summary>
        /// <param name="expr">An expression to multiply.</param>
        /// <param name="a">A two-dimensional constant array to multiply with.</param>
        /// <returns>An expression object representing <paramref name="a"/> times <paramref name="expr"/>, where <paramref name="a"/> is first converted to a constant expression object.</returns>
        public static Expression Mul(double[,] a, Expression expr)
        {
            return Mul(true, a, expr);
        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input expression by a matrix from the right.
        /// </summary>
        /// <param name="expr">An expression to multiply.</param>
        /// <param name="mx">Constant matrix to multiply by.</param>
        /// <returns>An expression.</returns>
        public static Expression Mul(Expression expr, Matrix mx)
        {
            return Mul(false, mx, expr);
        }

        /// <summary>
        /// Create an expression that represents a multiplication of the input expression by a matrix from the left.
        /// </summary>
        /// <param name="expr">Expression to multiply.</param>
        /// <param name="mx">Constant matrix to multiply by.</param>
        /// <returns>An expression.</returns>
        public static Expression Mul(Matrix mx, Expression expr)
        {
            return Mul(true, mx, expr);
        }

        static Expression Mul(bool left, double[] mx, Expression e)
        {
            int dimi = mx.Length;

            double[] mxc = Tools.Arraycopy(mx);

            int ed = e.GetND();

            // A scalar expression times a vector gives a vector of the same length. The scalar's
            // subject index 0 is repeated for each entry.
            if (ed == 0)
            {
                int[] tmp = new int[] { dimi };

                // Entry i of the result takes row index i from the vector, while the column index
                // stays 0.
                int[] csub = new int[dimi];
                for (int i = 0; i < dimi; ++i)
                {
                    csub[i] = i;
                }

                int[] ssub = new int[dimi];

                return new ExprReshape(tmp, new ExprScalarMul(dimi, 1, csub, ssub, mxc, e, 1));

            }
            else if (ed == 2)
            {

                // On the left, a vector whose length equals the expression's row count is used as
                // a 1 x n row. The 1 x m product is flattened to length m.
                if (left && e.GetDim(0) == mx.Length)
                {
                    int[] tmp = new int[] { e.GetDim(1) };
                    int[] csub = new int[dimi];

                    int[] ssub = new int[dimi];
                    for (int i = 0; i < dimi; ++i)
                    {
                        ssub[i] = i;
                    }

                    return new ExprReshape(tmp, new ExprMulLeft(1, dimi, csub, ssub, mxc, e));
                }
                else if (left && e.GetDim(0) == 1)
                {
                    int[] csub = new int[dimi];
                    for (int i = 0; i < dimi; ++i)
                    {
                        csub[i] = i;
                    }

                    int[] ssub = new int[dimi];

                    return new ExprMulLeft(dimi, 1, csub, ssub, mxc, e, 1);
                }
                else
                {
                    // On the right, a vector whose length equals the column count is used as an n
                    // x 1 column. The m x 1 product is flattened to length m.
                    if (!left && e.GetDim(1) == dimi)
                    {
                        int[] tmp = new int[]{e.GetDim(0)};

                        int[] csub = new int[dimi];
                        for (int i = 0; i < dimi; ++i)
                        {
                            csub[i] = i;
                        }

                        int[] ssub = new int[dimi];

                        return new ExprReshape(tmp, new ExprMulRight(dimi, 1, csub, ssub, mxc, e));
                    }
                    else if (!left && e.GetDim(1) == 1)
                    {
                        int[] csub = new int[dimi];

                        int[] ssub = new int[dimi];
                        for (int i = 0; i < dimi; ++i)
                        {
                            ssub[i] = i;
                        }

                        return new ExprMulRight(1, dimi, csub, ssub, mxc, e, 1);
                    }
                    else
                    {
                        throw new DimensionError("Mismatching operand shapes");
                    }
                }
            }
            else
            {
                throw new DimensionError("Invalid operand dimensions");
            }
        }

        static Expression Mul(bool left, double[,] mx, Expression e)
        {
            int dimi = mx.GetLength(0);
            int dimj = mx.GetLength(1);

            int p = 0;
            // Buffers start at 1024 entries, double when full and are trimmed to the exact count
            // at the end.
            int[] subi = new int[1024];

            // The dense array is expanded into triplets in row-major order. For a 2 x 2 array,
            // subi = {0,0,1,1}, subj = {0,1,0,1}, and data holds the values in the same order.
            // Zeros are kept as explicit entries.
            for (int i = 0, n = dimi; i < n; ++i)
            {
                for (int j = 0, m = dimj; j < m; ++j)
                {
                    if (p >= subi.Length)
                    {
                        int[] ti = new int[2 * subi.Length];
                        System.Array.Copy(subi, 0, ti, 0, subi.Length);
                        subi = ti;
                    }
                    subi[p] = i;
                    p++;
                }
            }
            if (subi.Length > p)
            {
                int[] ti = new int[p];
                System.Array.Copy(subi, 0, ti, 0, p);
                subi = ti;

            }

            int q = 0;
            int[] subj = new int[1024];
            for (int i = 0,n = dimi; i < n; ++i)
            {
                for (int j = 0, m = dimj; j < m; ++j)
                {
                    if (q >= subj.Length)
                    {
                        int[] tmp2 = new int[2 * subj.Length];
                        System.Array.Copy(subj, 0, tmp2, 0, subj.Length);
                        subj = tmp2;
                    }
                    subj[q] = j;
                    q++;

                }
            }
            if (subj.Length > q)
            {
                int[] tmp2 = new int[q];
                System.Array.Copy(subj, 0, tmp2, 0, q);
                subj = tmp2;

            }

            int t = 0;
            double[] data = new double[1024];
            for (int i = 0,n = dimi; i < n; ++i)
            {
                for (int j = 0, m = dimj; j < m; ++j)
                {
                    if (t >= data.Length)
                    {
                        double[] tmp2 = new double[2 * data.Length];
                        System.Array.Copy(data, 0, tmp2, 0, data.Length);
                        data = tmp2;
                    }
                    data[t] = mx[i, j];
                    t++;
                }
            }
            if (data.Length > t)
            {
                double[] tmp2 = new double[t];
                System.Array.Copy(data, 0, tmp2, 0, t);
                data = tmp2;
            }

            int[] eshp = e.GetShape();

            // A scalar expression scales every entry of the array, giving an expression with the
            // array's shape.
            if (eshp.Length == 0)
            {
                return new ExprScalarMul(dimi, dimj, subi, subj, data, e, 1);
            }
            else if (left)
            {
                if (eshp.Length == 1)
                {
                    // When multiplying from the left, a vector operand is taken as an n x 1
                    // column. The product is flattened to a vector with one entry per matrix row.
                    return new ExprReshape(new int[]{mx.GetLength(0)}, new ExprMulLeft(dimi, dimj, subi, subj, data, new ExprReshape(new int[]{eshp[0], 1}, e)));
                }
                else if (eshp.Length == 2)
                {

                    return new ExprMulLeft(dimi, dimj, subi, subj, data, e);

                }
                else
                {
                    throw new DimensionError("Mismatching operand shapes");
                }
            }
            else if (eshp.Length == 1)
            {
                // When multiplying from the right, a vector operand is taken as a 1 x n row. The
                // result has one entry per matrix column.
                return new ExprReshape(new int[]{mx.GetLength(1)}, new ExprMulRight(dimi, dimj, subi, subj, data, new ExprReshape(new int[]{1, eshp[0]}, e)));
            }
            else if (eshp.Length == 2)
            {
                return new ExprMulRight(dimi, dimj, subi, subj, data, e);
            }
            else
            {
                throw new DimensionError("Mismatching operand shapes");
            }
        }

        static Expression Mul(bool left, Matrix mx, Expression e)
        {
            long nnz = mx.NumNonzeros();

            int[] subi = new int[nnz];

            int[] subj = new int[nnz];

            double[] data = new double[nnz];

            int dimi = mx.NumRows();
            int dimj = mx.NumColumns();

            // Triplets fill row indices, column indices and values in the same order, so entry k
            // of each array describes one nonzero.
            mx.GetDataAsTriplets(subi, subj, data);


            int ed = e.GetND();
            if (ed == 0)
            {
                return new ExprScalarMul(dimi, dimj, subi, subj, data, e);
            }
            else if (ed == 1)
            {
                int[] eshp = e.GetShape();
                if (left)
                {
                    // As with dense arrays, a vector multiplied on the left becomes a column and
                    // the result has dimi entries.
                    return new ExprReshape(new int[]{dimi}, new ExprMulLeft(dimi, dimj, subi, subj, data, new ExprReshape(new int[]{eshp[0], 1}, e)));
                }
                else
                {
                    // A vector multiplied on the right becomes a row and the result has dimj
                    // entries.
                    return new ExprReshape(new int[]{dimj}, new ExprMulRight(dimi, dimj, subi, subj, data, new ExprReshape(new int[]{1, eshp[0]}, e)));
                }
            }
            else if (ed == 2)
            {
                if (left)
                {
                    return new ExprMulLeft(dimi, dimj, subi, subj, data, e);
                }
                else
                {
                    return new ExprMulRight(dimi, dimj, subi, subj, data, e);
                }

            }
            else
            {
                throw new DimensionError("Mismatching dimensions for multiplication");
            }
        }

        /// <summary>
        /// Create an expression which is the postmultiplication of a variable by a constant matrix.
        /// </summary>
        /// <param name="v">A <see cref="Variable"/> to multiply.</param>
        /// <param name="mx">A <see cref="Matrix"/> to multiply by.</param>
        /// <returns>An expression representing <paramref name="v"/> times <paramref name="mx"/></returns>
        public static Expression Mul(Variable v, Matrix mx)
        {
            int dimi = mx.NumRows();
            int dimj = mx.NumColumns();

            double[] data = new double[mx.NumNonzeros()];
            int[] subj = new int[mx.NumNonzeros()];
            int[] subi = new int[mx.NumNonzeros()];

            mx.GetDataAsTriplets(subi, subj, data);

            return Mul(false, dimi, dimj, subi, subj, data, v);
        }

        /// <summary>
        /// Create an expression which is the premultiplication of a variable by a constant matrix.
        /// </summary>
        /// <param name="v">A <see cref="Variable"/> to multiply.</param>
        /// <param name="mx">A <see cref="Matrix"/> to multiply with.</param>
        /// <returns>An expression representing <paramref name="mx"/> times <paramref name="v"/>.</returns>
        public static Expression Mul(Matrix mx, Variable v)
        {
            int dimi = mx.NumRows();
            int dimj = mx.NumColumns();

            double[] data = new double[mx.NumNonzeros()];
            int[] subj = new int[mx.NumNonzeros()];
            int[] subi = new int[mx.NumNonzeros()];

            mx.GetDataAsTriplets(subi, subj, data);

            return Mul(true, dimi, dimj, subi, subj, data, v);
        }

        static Expression Mul(bool left, int mdimi, int mdimj, int[] msubi, int[] msubj, double[] mcof, Variable v)
        {
            int ed = v.GetND();

            if (ed == 0)
            {
                return new ExprMulScalarVar(mdimi, mdimj, msubi, msubj, mcof, v);
            }
            else if (ed == 1)
            {
                int[] eshp = v.GetShape();
                // A one-dimensional variable is reshaped to a column when multiplied on the left
                // and to a row when multiplied on the right. The result is flattened to dimi or
                // dimj entries accordingly.
                return new ExprReshape(new int[] { (left) ? mdimi : mdimj }, new ExprMulVar(left, mdimi, mdimj, msubi, msubj, mcof, Var.Reshape(v, left ? new int[] { eshp[0], 1 } : new int[] { 1, eshp[0] })));
            }
            else
            {
                return new ExprMulVar(left, mdimi, mdimj, msubi, msubj, mcof, v);
            }
        }

        /// <summary>
        /// Create an expression which postmultiplies an <see cref="Expression"/> by a <see cref="Parameter"/>.
        /// </summary>
        /// <param name="expr">An <see cref="Expression"/> to multiply.</param>
        /// <param name="p">A <see cref="Parameter"/> to multiply by.</param>
        /// <returns>An expression representing <paramref name="expr"/> times <paramref name="p"/>.</returns>
        public static Expression Mul(Expression expr, Parameter p)
        {
            // The checks run in this order. When both operands are scalar, the scalar-parameter
            // branch is taken before the scalar-expression branch.
            if (p.GetND() == 2 && expr.GetND() == 2)
            {
                return new ExprMulParamRight(expr, p);
            }
            else if (p.GetND() == 1 && expr.GetND() == 2)
            {
                // A vector parameter on the right acts as a column, so an m x n expression times
                // it gives a vector of length m.
                return new ExprReshape(new int[] { expr.GetDim(0) }, new ExprMulParamRight(expr, p.Reshape(new int[] { p.GetDim(0), 1 })));
            }
            else if (p.GetND() == 2 && expr.GetND() == 1)
            {
                // A vector expression on the left acts as a 1 x n row, so the result has one entry
                // per column of the parameter.
                return new ExprReshape(new int[]{p.GetDim(1)}, new ExprMulParamRight(new ExprReshape(new int[] { 1, expr.GetDim(0) }, expr), p));
            }
            else if (p.GetND() == 0)
            {
                return new ExprMulParamScalar(p, expr);
            }
            else if (expr.GetND() == 0)
            {
                return new ExprMulParamScalarExpr(p, expr);
            }
            else
            {
                throw new DimensionError("Invalid operand dimensions for multiplication");
            }
        }

        /// <summary>
        /// Create an expression which premultiplies an <see cref="Expression"/> by a <see cref="Parameter"/>.
        /// </summary>
        /// <param name="p">A <see cref="Parameter"/> to multiply with.</param>
        /// <param name="expr">An <see cref="Expression"/> to multiply.</param>
        /// <returns>An expression representing <paramref name="p"/> times <paramref name="expr"/>.</returns>
        public static Expression Mul(Parameter p, Expression expr)
        {
            if (p.GetND() == 2 && expr.GetND() == 2)
            {
                return new ExprMulParamLeft(p, expr);
            }
            else if (p.GetND() == 1 && expr.GetND() == 2)
            {
                // A vector parameter on the left acts as a 1 x n row, and the result has one entry
                // per column of the expression.
                return new ExprReshape(new int[]{expr.GetDim(1)}, new ExprMulParamLeft(p.Reshape(new int[] { 1, p.GetDim(0) }), expr));
            }
            else if (p.GetND() == 2 && expr.GetND() == 1)
            {
                // A vector expression on the right acts as a column, and the result has one entry
                // per row of the parameter.
                return new ExprReshape(new int[]{p.GetDim(0)}, new ExprMulParamLeft(p, new ExprReshape(new int[] { expr.GetDim(0), 1 }, expr)));
            }
            else if (p.GetND() == 0)
            {
                return new ExprMulParamScalar(p, expr);
            }
            else if (expr.GetND() == 0)
            {
                return new ExprMulParamScalarExpr(p, expr);
            }
            else
            {
                throw new DimensionError("Invalid operand dimensions for multiplication");
            }
        }

        /// <summary>
        /// Take a dot product between an expression and a constant matrix. Both arguments are flattened and transformed into vectors of equal sizes.
        /// </summary>
        /// <param name="e">Expression to dot multiply.</param>
        /// <param name="m">Constant matrix to dot multiply.</param>
        /// <returns>A scalar expression.</returns>
        public static Expression Dot(Expression e, Matrix m)
        {
            long nnz = m.NumNonzeros();

            if (!m.IsSparse())
            {
                // A dense matrix stores every entry, so its values line up with flat positions 0,
                // 1, 2 and so on.
                long[] inst = new long[nnz];
                for (long i = 0; i < nnz; ++i)
                {
                    inst[i] = i;
                }

                return new ExprInner(e, inst, m.GetDataAsArray());

            }
            else
            {
                int[] subi = new int[nnz];
                int[] subj = new int[nnz];
                double[] mval = new double[nnz];
                int dimj = m.NumColumns();

                m.GetDataAsTriplets(subi, subj, mval);

                long[] inst = new long[subi.Length];
                for (int i = 0; i < subi.Length; ++i)
                {
                    // A sparse matrix's nonzeros are placed at their row-major flat positions, row
                    // times column count plus column.
                    inst[i] = (long)subi[i] * dimj + subj[i];
                }

                return new ExprInner(e, inst, mval);
            }
        }

        /// <summary>
        /// Take a product between an expression and a constant two dimensional array. Both arguments are flattened and transformed into vectors of equal sizes.
        /// </summary>
        /// <param name="e">Expression to flatten and multiply.</param>
        /// <param name="c2">Constant double to flatten and multiply.</param>
        /// <returns>A scalar expression.</returns>
        public static Expression Dot(Expression e, double[,] c2)
        {
            // The flat positions cover every entry of the array in row-major order, so a
            // zero-sized array gives no positions.
            int ninst = c2.GetLength(0) * c2.GetLength(1);
            long[] inst = new long[ninst > 0 ? ninst : 0];
            for (int i = 0; i < ninst; ++i)
            {
                inst[i] = i;
            }

            int q = 0;
            double[] tmp = new double[1024];

            for (int i = 0, n = c2.GetLength(0); i < n; ++i)
            {
                for (int j = 0, m = c2.GetLength(1); j < m; ++j)
                {
                    if (q >= tmp.Length)
                    {
                        double[] tmp2 = new double[2 * tmp.Length];
                        System.Array.Copy(tmp, 0, tmp2, 0, tmp.Length);
                        tmp = tmp2;
                    }
                    tmp[q] = c2[i, j];
                    q++;
                }
            }

            if (tmp.Length > q)
            {
                double[] tmp2 = new double[q];
                System.Array.Copy(tmp, 0, tmp2, 0, q);
                tmp = tmp2;
            }

            return new ExprInner(e, inst, tmp);

        }

        public static Expression Dot(Expression e, NDSparseArray nda)
        {
            return new ExprInner(e, nda.Inst, nda.Cof);
        }

        public static Expression Dot(Expression e, double[] c1)
        {
            int[] shp = e.GetShape();
            // When the sizes match, a multi-dimensional expression is accepted only if at most one
            // dimension exceeds one. For example, shape {1,5} is flattened to length 5, while
            // {2,3} is rejected.
            if (e.GetSize() == c1.Length && shp.Length > 1)
            {
                int n = 0;
                for (int i = 0,l = shp.Length; i < l; ++i)
                {
                    if (shp[i] > 1)
                    {
                        ++n;
                    }
                    else
                    {
                    }
                }
                if (n > 1)
                {
                    throw new DimensionError("Mismatching operand shapes");
                }
                return new ExprInner(new ExprReshape(new int[]{(int)e.GetSize()}, e), c1);
            }
            else
            {
                // Otherwise the expression is passed as it is and the inner product itself checks
                // the sizes.
                return new ExprInner(e, c1);
            }
        }

        public static Expression Dot(Matrix m, Expression e)
        {
            return Dot(e, m);
        }

        public static Expression Dot(NDSparseArray nda, Expression e)
        {
            return Dot(e, nda);
        }

        public static Expression Dot(double[,] c2, Expression e)
        {
            return Dot(e, c2);
        }

        public static Expression Dot(double[] c1, Expression e)
        {
            return Dot(e, c1);
        }

        /// <summary>
        /// Take a inner product of a <see cref="Expression"/> and a <see cref="Parameter"/>.
        /// </summary>
        /// <param name="e">Expression to dot multiply.</param>
        /// <param name="p">Parameter to dot multiply.</param>
        /// <returns>A scalar expression.</returns>
        public static Expression Dot(Expression e, Parameter p)
        {
            return new ExprDotParam(p, e);
        }

        public static Expression Dot(Parameter p, Expression e)
        {
            return new ExprDotParam(p, e);
        }

        public static Expression Outer(Parameter p, Expression e)
        {
            int[] shp = e.GetShape();
            // The expression must be a vector or an n x 1 column, and the parameter likewise.
            if (shp.Length != 1 && (shp.Length != 2 || shp[1] != 1))
            {
                throw new DimensionError("Expression argument must be one-dimensional");
            }
            int[] pshp = p.GetShape();
            if (p.GetND() != 1 && (p.GetND() != 2 || pshp[1] != 1))
            {
                throw new DimensionError("Parameter argument must be one-dimensional");
            }
            // A column times a row gives the outer product. Vectors of lengths m and n produce an
            // m x n expression.
            return Mul(p.Reshape(new int[]{pshp[0], 1}), Reshape(e, 1, shp[0]));
        }

        public static Expression Outer(Expression e, Parameter p)
        {
            int[] shp = e.GetShape();
            if (e.GetND() != 1 && (e.GetND() != 2 || shp[1] != 1))
            {
                throw new DimensionError("Expression argument must be one-dimensional");
            }
            int[] pshp = p.GetShape();
            if (p.GetND() != 1 && (p.GetND() != 2 || pshp[1] != 1))
            {
                throw new DimensionError("Parameter argument must be one-dimensional");
            }
            return Mul(Reshape(e, shp[0], 1), p.Reshape(new int[]{1, pshp[0]}));
        }

        public static Expression Outer(Matrix m, Expression e)
        {
            int[] shp = e.GetShape();
            if (shp.Length != 1 && (shp.Length != 2 || shp[1] != 1))
            {
                throw new DimensionError("Expression argument must be one-dimensional");
            }
            // The matrix must be a single column, so that it can serve as the left factor of the
            // outer product.
            if (m.Dimj != 1)
            {
                throw new DimensionError("Constant matrix must be a column-vector");
            }
            return Mul(m, Reshape(e, 1, shp[0]));
        }

        public static Expression Outer(Expression e, Matrix m)
        {
            int[] shp = e.GetShape();
            if (e.GetND() != 1 && (e.GetND() != 2 || shp[1] != 1))
            {
                throw new DimensionError("Expression argument must be one-dimensional");
            }
            if (m.Dimj != 1)
            {
                throw new DimensionError("Constant matrix must be a column-vector");
            }
            // On the right, the column matrix is transposed into a row, so an n-vector and an
            // m-column give an n x m result.
            return Mul(Reshape(e, shp[0], 1), m.Transpose());
        }

        public static Expression Outer(double[] a, Expression e)
        {
            int[] shp = e.GetShape();
            if (e.GetND() != 1 && (e.GetND() != 2 || shp[1] != 1))
            {
                throw new DimensionError("Expression argument must be one-dimensional");
            }
            // The array becomes an a.Length x 1 dense column and the expression a 1 x n row.
            return Mul(Matrix.Dense(a.Length, 1, a), Reshape(e, 1, shp[0]));
        }

        public static Expression Outer(Expression e, double[] a)
        {
            int[] shp = e.GetShape();
            if (e.GetND() != 1 && (e.GetND() != 2 || shp[1] != 1))
            {
                throw new DimensionError("Expression argument must be one-dimensional");
            }
            // Here the expression is the column and the array the 1 x a.Length row.
            return Mul(Reshape(e, shp[0], 1), Matrix.Dense(1, a.Length, a));
        }

        static Expression Outer_(int edim, long[] eptrb, long[] esubj, double[] ecof, double[] ebfix, long[] einst, double[] a, int[] sub, int dim, bool transpose)
        {
            int[] shp = (!transpose) ? Set.Make(edim, dim) : Set.Make(dim, edim);
            int nval = a.Length * einst.Length;
            int nnz = a.Length * esubj.Length;

            long[] ninst = new long[nval];
            double[] nbfix = (ebfix != null) ? new double[nval] : null;

            double[] ncof = new double[nnz];
            long[] nsubj = new long[nnz];
            long[] nptrb = new long[nval + 1];

            int nnnz = (int)eptrb[eptrb.Length - 1];

            if (!transpose)
            {
                long k = 0;
                long m = 0;
                for (int i = 0,nk = einst.Length; i < nk; ++i)
                {
                    long erowlen = eptrb[i + 1] - eptrb[i];
                    for (int j = 0,nj = a.Length; j < nj; ++j)
                    {
                        ninst[(int)k] = einst[i] * dim + sub[j];
                        nptrb[(int)(k + 1)] = nptrb[(int)k] + erowlen;
                        k++;

                        for (long ek = eptrb[i],n = eptrb[i+1]; ek < n; ++ek)
                        {
                            nsubj[(int)m] = esubj[(int)ek];
                            ncof[(int)m] = ecof[(int)ek] * a[j];
                            m++;
                        }
                    }
                }

                if (nbfix != null)
                {
                    int p = 0;

                    for (int i = 0,nk = einst.Length; i < nk; ++i)
                    {
                        for (int j = 0,nj = a.Length; j < nj; ++j)
                        {
                            nbfix[p] = a[j] * ebfix[i];
                            p++;
                        }
                    }
                }
                else
                {
                }
            }
            else
            {
                long k = 0;
                long m = 0;
                for (int i = 0,n = a.Length; i < n; ++i)
                {
                    Tools.Arraycopy(esubj, 0, nsubj, m, nnnz);

                    for (int j = 0; j < nnnz; ++j)
                    {
                        ncof[(int)(m + j)] = ecof[j] * a[i];
                    }
                    for (int j = 0,nk = einst.Length; j < nk; ++j)
                    {
                        long erowlen = eptrb[j + 1] - eptrb[j];
                        ninst[(int)k] = sub[i] * edim + einst[j];
                        nptrb[(int)(k + 1)] = nptrb[(int)k] + erowlen;
                        k++;
                    }
                    m += nnnz;
                }

                if (nbfix != null)
                {
                    int p = 0;

                    for (int i = 0,nk = a.Length; i < nk; ++i)
                    {
                        double constval = a[i];
                        for (int j = 0,nj = einst.Length; j < nj; ++j)
                        {
                            nbfix[p] = ebfix[j] * constval;
                            p++;
                        }
                    }
                }
                else
                {
                }
            }

            return new Expr(nptrb, nsubj, ncof, nbfix, shp, ninst);
        }

        static Expression Outer_(Variable v, int vdim, double[] a, int[] sub, int dim, bool transpose)
        {
            int[] shp = (!transpose) ? Set.Make(vdim, dim) : Set.Make(dim, vdim);
            // When dim equals a.Length every position is filled and no index array is needed.
            // Otherwise each entry's flat position is recorded.
            long[] inst = dim == a.Length ? null : new long[a.Length * vdim];
            // The constant part is all zeros, one per entry.
            double[] bfix = new double[a.Length * vdim];
            double[] cof = new double[a.Length * vdim];
            long[] subj = new long[a.Length * vdim];
            long[] ptrb = new long[a.Length * vdim + 1];

            if (dim == a.Length)
            {
                long k = 0;
                if (!transpose)
                {
                    for (int i = 0,n = vdim; i < n; ++i)
                    {
                        for (int j = 0,m = dim; j < m; ++j)
                        {
                            // Each entry holds a single term, so every row pointer advances by
                            // exactly one.
                            ptrb[(int)(k + 1)] = (k + 1);
                            // Entry (i,j) refers to variable element i with coefficient a[j].
                            subj[(int)k] = i;
                            cof[(int)k] = a[j];
                            k++;
                        }
                    }
                }
                else
                {
                    for (int i = 0,n = dim; i < n; ++i)
                    {
                        for (int j = 0,m = vdim; j < m; ++j)
                        {
                            ptrb[(int)(k + 1)] = (k + 1);
                            subj[(int)k] = j;
                            cof[(int)k] = a[i];
                            k++;
                        }
                    }
                }
            }
            else
            {
                long k = 0;
                if (!transpose)
                {
                    for (int i = 0,n = vdim; i < n; ++i)
                    {
                        for (int j = 0,m = a.Length; j < m; ++j)
                        {
                            ptrb[(int)(k + 1)] = (k + 1);
                            subj[(int)k] = i;
                            cof[(int)k] = a[j];
                            // Positions are row-major in a vdim x dim shape, so element i goes to
                            // i*dim + sub[j].
                            inst[(int)k] = i * dim + sub[j];
                            k++;
                        }
                    }
                }
                else
                {
                    for (int i = 0,n = a.Length; i < n; ++i)
                    {
                        for (int j = 0,m = vdim; j < m; ++j)
                        {
                            ptrb[(int)(k + 1)] = (k + 1);
                            subj[(int)k] = j;
                            cof[(int)k] = a[i];
                            // In the transposed layout the shape is dim x vdim, so the position is
                            // sub[i]*vdim + j.
                            inst[(int)k] = sub[i] * vdim + j;
                            k++;
                        }
                    }
                }
            }
            return new Expr(ptrb, subj, cof, bfix, shp, inst);
        }

        #region stack
        /// <summary>
        /// Create an expression by stacking other expressions in a grid.
        /// </summary>
        /// <param name="exprs">Nested arrays of expressions. All nested arrays must have equal length, and subexpression must have the same leading dimensions</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(Expression[][] exprs)
        {
            if (exprs == null)
            {
                throw new ArgumentNullException("Argument exprs may not be null");
            }

            for (int i = 0,n = exprs.Length; i < n; ++i)
            {
                Expression[] mexpr = exprs[i];

                if (mexpr == null)
                {
                    throw new ArgumentNullException("Arguments for stack may not be null");
                }

                for (int j = 0,m = mexpr.Length; j < m; ++j)
                {
                    if (mexpr[j] == null)
                    {
                        throw new ArgumentNullException("Arguments for stack may not be null");
                    }
                }
            }

            Expression[] tmp = new Expression[exprs.Length];
            for (int i = 0; i < exprs.Length; ++i)
            {
                // Each row of the grid is stacked along dimension 1 first, and the rows are then
                // stacked along dimension 0. Expressions in one grid row must therefore share
                // their leading dimension.
                tmp[i] = Stack_(exprs[i], 1);
            }

            return Stack_(tmp, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(double a1, double a2, double a3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), ConstTerm(a2), ConstTerm(a3)}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(double a1, double a2, Expression e3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), ConstTerm(a2), e3}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(double a1, Expression e2, double a3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2, ConstTerm(a3)}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(double a1, Expression e2, Expression e3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2, e3}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(Expression e1, double a2, double a3)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2), ConstTerm(a3)}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(Expression e1, double a2, Expression e3)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2), e3}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(Expression e1, Expression e2, double a3)
        {
            return Stack_(new Expression[]{e1, e2, ConstTerm(a3)}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(Expression e1, Expression e2, Expression e3)
        {
            return Stack_(new Expression[]{e1, e2, e3}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(double a1, Expression e2)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(Expression e1, double a2)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2)}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(Expression e1, Expression e2)
        {
            return Stack_(new Expression[]{e1, e2}, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions vertically.
        /// </summary>
        /// <param name="exprs">Array of expressions to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Vstack(Expression[] exprs)
        {
            if (exprs == null)
            {
                throw new ArgumentNullException("Argument exprs may not be null");
            }

            for (int i = 0,n = exprs.Length; i < n; ++i)
            {
                if (exprs[i] == null)
                {
                    throw new ArgumentNullException("Arguments for vstack may not be null");
                }
            }
            return Stack_(exprs, 0);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(Expression e1, Expression e2, Expression e3)
        {
            if (e1 == null || e2 == null || e3 == null)
            {
                throw new ArgumentNullException("Arguments e1, e2 and e3 may not be null");

            }
            return Stack_(new Expression[]{e1, e2, e3}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(Expression e1, Expression e2, double a3)
        {
            return Stack_(new Expression[]{e1, e2, ConstTerm(a3)}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(Expression e1, double a2, Expression e3)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2), e3}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(Expression e1, double a2, double a3)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2), ConstTerm(a3)}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(double a1, Expression e2, Expression e3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2, e3}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(double a1, Expression e2, double a3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2, ConstTerm(a3)}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(double a1, double a2, Expression e3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), ConstTerm(a2), e3}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(double a1, Expression e2)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(Expression e1, double a2)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2)}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(Expression e1, Expression e2)
        {
            return Stack_(new Expression[]{e1, e2}, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions horisontally.
        /// </summary>
        /// <param name="exprs">Array of expressions to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Hstack(Expression[] exprs)
        {
            if (exprs == null)
            {
                throw new ArgumentNullException("Argument exprs may not be null");
            }

            for (int i = 0, n = exprs.Length; i < n; ++i)
            {
                if (exprs[i] == null)
                {
                    throw new ArgumentNullException("Arguments for hstack may not be null");
                }
            }
            return Stack_(exprs, 1);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, Expression e1, Expression e2, Expression e3)
        {
            return Stack_(new Expression[]{e1, e2, e3}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, Expression e1, Expression e2, double a3)
        {
            return Stack_(new Expression[]{e1, e2, ConstTerm(a3)}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, Expression e1, double a2, Expression e3)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2), e3}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, Expression e1, double a2, double a3)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2), ConstTerm(a3)}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="e3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, double a1, Expression e2, Expression e3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2, e3}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <param name="a3">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, double a1, Expression e2, double a3)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2, ConstTerm(a3)}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <param name="e1">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, double a1, double a2, Expression e1)
        {
            return Stack_(new Expression[]{ConstTerm(a1), ConstTerm(a2), e1}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="a1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, double a1, Expression e2)
        {
            return Stack_(new Expression[]{ConstTerm(a1), e2}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="a2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, Expression e1, double a2)
        {
            return Stack_(new Expression[]{e1, ConstTerm(a2)}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="e1">Expression to stack.</param>
        /// <param name="e2">Expression to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, Expression e1, Expression e2)
        {
            return Stack_(new Expression[]{e1, e2}, dim);
        }

        /// <summary>
        /// Create an expression by stacking expressions along a specified dimension.
        /// </summary>
        /// <param name="dim">Dimension on which to stack.</param>
        /// <param name="exprs"> An array of expressions to stack.</param>
        /// <returns>A stacked expression</returns>
        public static Expression Stack(int dim, Expression[] exprs)
        {
            return Stack_(exprs, dim);
        }

        static Expression Stack_(Expression[] exprs, int dim)
        {
            // A single expression is returned as it is, with no wrapper and without checking dim.
            if (exprs.Length == 1)
            {
                return exprs[0];
            }
            else
            {
                return new ExprStack(Promote(exprs, dim), dim);
            }
        }

        static Expression[] Promote(Expression[] exprs, int dim)
        {
            int n = exprs.Length;
            int[] dims = new int[n];
            for (int i = 0; i < n; ++i)
            {
                dims[i] = exprs[i].GetND();
            }

            // The smallest and largest ranks are found so that lower-rank operands can be padded
            // to a common rank.
            int maxdim = dims[0];
            int mindim = dims[0];
            for (int i = 1; i < n; ++i)
            {
                if (dims[i] < mindim)
                {
                    mindim = dims[i];
                }
                else
                {
                }
                if (dims[i] > maxdim)
                {
                    maxdim = dims[i];
                }
                else
                {
                }
            }
            // Stacking along dimension dim requires rank at least dim; ExprStack adds a new axis
            // when dim equals the rank. For example, two vectors stacked on dimension 1 stay vectors.
            if (maxdim < dim)
            {
                maxdim = dim;
            }
            else
            {
            }

            if (mindim < maxdim)
            {
                Expression[] tmp = new Expression[n];
                int[] tshape = new int[maxdim];
                for (int i = 0; i < n; ++i)
                {
                    if (exprs[i].GetND() == maxdim)
                    {
                        tmp[i] = exprs[i];
                    }
                    else
                    {
                        int[] mshape = exprs[i].GetShape();
                        for (int j = 0,m = mshape.Length; j < m; ++j)
                        {
                            tshape[j] = mshape[j];
                        }
                        // Missing trailing dimensions are filled with one. For example, {3}
                        // becomes {3,1} when the target rank is 2.
                        for (int j = mshape.Length,m = maxdim; j < m; ++j)
                        {
                            tshape[j] = 1;
                        }
                        tmp[i] = new ExprReshape(tshape, exprs[i]);
                    }
                }
                return tmp;
            }
            else
            {
                return exprs;
            }
        }

        /// <summary>
        /// Create an expression by repeating an expression a given number of times.
        /// </summary>
        /// <param name="x">Expression to repeat.</param>
        /// <param name="n">Number of times to repeat.</param>
        /// <param name="d">Dimension on which to repeat.</param>
        /// <returns>An expression consisting of <paramref name="n">n</paramref> copies of  <paramref name="x"/>, stacked along dimension <paramref name="d"/>.</returns>
        public static Expression Repeat(Variable x, int n, int d)
        {
            return Repeat(x.AsExpr(), n, d);
        }

        /// <summary>
        /// Create an expression by repeating an expression a given number of times.
        /// </summary>
        /// <param name="e">Expression to repeat.</param>
        /// <param name="n">Number of times to repeat the expression.</param>
        /// <param name="d">Dimension to repeat along.</param>
        /// <returns>An expression consisting of <paramref name="n"/> copies of <paramref name="e"/>, stacked along dimension <paramref name="d"/>.</returns>
        public static Expression Repeat(Expression e, int n, int d)
        {
            // The repeat count must be positive and the dimension may be at most the rank, where
            // the rank itself means a new trailing axis.
            if (!(n > 0))
            {
                throw new DimensionError("Cannot repeat Expression 0 or less times");
            }
            if (d < 0 || d > e.GetND())
            {
                throw new DimensionError("Invalid stacking dimension");
            }
            if (d == e.GetND())
            {
                // Repeating along a new trailing axis first adds a dimension of size one. For
                // example, shape {3} repeated twice on d = 1 gives {3,2}.
                int[] shp = new int[d + 1];
                for (int i = 0,m = d; i < m; ++i)
                {
                    shp[i] = e.GetDim(i);
                }

                shp[d] = 1;
                return new ExprRepeat(Reshape(e, shp), d, n);
            }
            else
            {
                return new ExprRepeat(e, d, n);
            }
        }
        #endregion

        #region Add
        /// <summary>
        /// Create an expression which represents the sum of a list of expressions.
        /// </summary>
        /// <param name="exps">Expressions to add.</param>
        /// <returns>An expression representing the sum of <paramref name="exps"/>.</returns>
        public static Expression Add(Expression[] exps)
        {
            // A plain sum is a weighted sum in which every weight is one.
            double[] weights = new double[exps.Length];
            for (int i = 0; i < exps.Length; ++i)
            {
                weights[i] = 1.0;
            }

            return new ExprWSum(exps, weights);
        }

        /// <summary>
        /// Create an expression which represents a summation of all given variables by elements.
        /// </summary>
        /// <param name="vs">Variables to add.</param>
        /// <returns>A <see cref="Expression"/> representing the sum of <paramref name="vs"/>.</returns>
        public static Expression Add(Variable[] vs)
        {

            if (vs == null)
            {
                throw new ArgumentNullException("Argument vs may not be null");
            }

            if (vs.Length == 0)
            {
                // An empty list yields a zero-length vector with no terms and a single zero row
                // pointer.
                return new Expr(new long[1], new long[0], new double[0], null, Set.Make(0), new long[0], 1);
            }

            // Only the first element is checked for null here. The loops below call methods on
            // every element.
            if (vs.Length != 0 && vs[0] == null)
            {
                throw new ArgumentNullException("Argument vs may contain null");
            }

            int maxdim = vs[0].GetND();

            // Determine max dimension
            for (int i = 1,n = vs.Length; i < n; ++i)
            {
                if (maxdim < vs[i].GetND())
                {
                    maxdim = vs[i].GetND();
                }
                else
                {
                }
            }

            // Check if shapes are equal 

            int[,] shps = new int[vs.Length, maxdim];
            for (int i = 0,n = vs.Length; i < n; ++i)
            {
                int[] mshp = vs[i].GetShape();
                for (int j = 0,m = mshp.Length; j < m; ++j)
                {
                    shps[i, j] = mshp[j];
                }
                for (int j = mshp.Length,m=maxdim; j < m; ++j)
                {
                    shps[i, j] = 1;
                }
            }

            for (int i = 1,n = vs.Length; i < n; ++i)
            {
                for (int j = 0,m=maxdim; j < m; ++j)
                {
                    // All variables must agree on every padded dimension. Otherwise there is no
                    // common shape to add over.
                    if (shps[0, j] != shps[i, j])
                    {
                        throw new DimensionError("Mismatching operand dimensions");
                    }

                }
            }

            int[] dim = new int[maxdim];
            for (int i = 0; i < maxdim; ++i)
            {
                dim[i] = shps[0, i];
            }

            // shsz is the flat size of the common shape and the number of rows in the result. Each
            // row's position is its flat index.
            int shsz = 1;
            for (int i = 0,n = maxdim; i < n; ++i)
            {
                shsz *= dim[i];
            }

            int nnztmp = 0;
            int maxninst = 0;
            for (int i = 0,n = vs.Length; i < n; ++i)
            {
                int nnztmpi = vs[i].NumInst();
                nnztmp += nnztmpi;
                if (maxninst < nnztmpi)
                {
                    maxninst = nnztmpi;
                }
                else
                {
                }
            }

            long[] ptrb = new long[shsz + 1];
            long[] subj = new long[nnztmp];
            double[] cof = new double[nnztmp];
            // Every term has coefficient one, because the result is a plain sum of the variables.
            for (int i = 0; i < nnztmp; ++i)
            {
                cof[i] = 1.0;
            }

            // Both buffers are sized to the largest instance count of any single variable, so one
            // Inst call always fits.
            long[] tmp = new long[maxninst];
            long[] tmpj = new long[maxninst];

            for (int j = 0,n = vs.Length; j < n; ++j)
            {
                // The first pass only counts. Each instance adds one to the slot after its row, at
                // flat index tmp[i] + 1, so the prefix sum below turns the counts into row starts.
                int len = vs[j].Inst(0, tmp, 0, tmpj);
                for (int i = 0; i < len; ++i)
                {
                    // Variables that share an index all land in the same row. That is how the sum
                    // of variables becomes several terms in one row.
                    ptrb[(int)(tmp[i] + 1)]++;
                }
            }

            // Prefix sum ptrb
            for (int i = 0; i < shsz; ++i)
            {
                // The prefix sum converts the counts into start offsets. For example, counts
                // {_,2,1} become {0,2,3} for two rows.
                ptrb[i + 1] += ptrb[i];
            }

            for (int j = 0,n = vs.Length; j < n; ++j)
            {
                // The second pass scatters each variable's subject index into its row and advances
                // that row's pointer. When it finishes, ptrb[r] holds the end of row r rather than
                // its start.
                int len = vs[j].Inst(0, tmp, 0, tmpj);
                for (int i = 0,m = len; i < m; ++i)
                {
                    subj[(int)ptrb[(int)tmp[i]]] = tmpj[i];
                    ptrb[(int)tmp[i]]++;
                }
            }

            // Shifting every entry one place right restores the starts. Continuing the example,
            // {2,3,3} becomes {0,2,3} once ptrb[0] is reset to zero.
            for (int i = 0,n=shsz; i < n; ++i)
            {
                ptrb[shsz - i] = ptrb[shsz - i - 1];
            }

            // Slot 0 is not written by the shift and must be reset to zero by hand.
            ptrb[0] = 0;

            // The sum has no constant part, so there is one zero per row. A zero or negative size
            // gives an empty array.
            double[] bfix = new double[shsz > 0 ? shsz : 0];

            // The unchecked constructor is used because the row pointers and terms were built here
            // to be consistent. Passing null for inst makes the result dense over the whole shape.
            return new Expr(ptrb, subj, cof, bfix, dim, null, 1);
        }
        static Expression Add_(Expression e1, double m1, Expression e2, double m2)
        {
            int sd1 = e1.GetND();
            int sd2 = e2.GetND();

            // Operands of equal rank are added directly, and the shapes are checked by the
            // addition itself.
            if (sd1 == sd2)
            {
                // m1 and m2 scale the two operands. Subtraction passes -1 for the second.
                return new ExprAdd(e1, e2, m1, m2);
            }

            // Case d1 > d2 then reshape e2 else d2 > d1 and reshape e1  
            int maxd = (sd1 > sd2) ? sd1 : sd2;

            // Reshape with maxd zeros
            int[] tmp = new int[maxd];

            // The lower-rank operand is padded with trailing ones, so a vector {3} added to a
            // {3,1} column is reshaped to {3,1}.
            if (sd1 < sd2)
            {
                int[] shap = e1.GetShape();
                for (int i = 0; i < sd1; ++i)
                {
                    tmp[i] = shap[i];
                }
                for (int i = sd1; i < maxd; ++i)
                {
                    tmp[i] = 1;
                }

                return new ExprAdd(new ExprReshape(tmp, e1), e2, m1, m2);
            }
            else
            {
                int[] shap = e2.GetShape();
                for (int i = 0; i < sd2; ++i)
                {
                    tmp[i] = shap[i];
                }
                for (int i = sd2; i < maxd; ++i)
                {
                    tmp[i] = 1;
                }

                return new ExprAdd(e1, new ExprReshape(tmp, e2), m1, m2);
            }
        }
        #endregion

        /// <summary>
        /// Create an expression by transposing a two-dimensional expression. If a one-dimensional expression
        /// is given as an argument, it is assumed as a row-vector, and an expression representing a column
        /// vector is returned.
        /// </summary>
        /// <param name="e">Expression to transpose.</param>
        /// <returns>The transposed expression</returns>
        public static Expression Transpose(Expression e)
        {
            int d = e.GetND();
            if (d == 0)
            {
                return e;
            }
            else if (d == 1)
            {
                // A vector is turned into a 1 x n row. Scalars are returned unchanged and ranks
                // above two are rejected.
                return new ExprReshape(new int[] { 1, e.GetDim(0) }, e);
            }
            else if (d == 2)
            {

                return new ExprTranspose(e);
            }
            else
            {
                throw new DimensionError("Incorrect number of dimensions for transpose");
            }
        }

        #endregion

        #region Elementwise operations

        /// <summary>
        /// Create expression from an element-wise multiplication of the expression argument by a constant matrix argument.
        /// </summary>
        /// <param name="m">Matrix to multiply elementwise.</param>
        /// <param name="expr">Expression to multiply elementwise.</param>
        /// <returns>Expression defined as elementwise multiplication <paramref name="m"/>*<paramref name="expr"/></returns>
        public static Expression MulElm(Matrix m, Expression expr)
        {
            return MulElm_(m, expr);
        }

        /// <summary>
        /// Create expression from an element-wise multiplication of the expression argument by a constant N-dimensional array argument.
        /// </summary>
        /// <param name="spm">Matrix to multiply elementwise.</param>
        /// <param name="expr">Expression to multiply elementwise.</param>
        /// <returns>Expression defined as elementwise multiplication expr*<paramref name="spm"/></returns>
        public static Expression MulElm(NDSparseArray spm, Expression expr)
        {
            return MulElm_(spm, expr);
        }

        /// <summary>
        /// Create expression from an element-wise multiplication of the expression argument by a constant two-dimensional array argument.
        /// </summary>
        /// <param name="a2">Two-dimensional array to multiply elementwise.</param>
        /// <param name="expr">Expression to multiply elementwise.</param>
        /// <returns>Expression defined as elementwise multiplication <paramref name="a2"/>*<paramref name="expr"/></returns>
        public static Expression MulElm(double[,] a2, Expression expr)
        {
            return MulElm_(Matrix.Dense(a2), expr);
        }

        /// <summary>
        /// Create expression from an element-wise multiplication of the expression argument by a constant one-dimensional array argument.
        /// </summary>
        /// <param name="a1">One-dimensional array to multiply elementwise</param>
        /// <param name="expr">Expression to multiply elementwise.</param>
        /// <returns>Expression defined as elementwise multiplication <paramref name="a1"/>*<paramref name="expr"/></returns>
        public static Expression MulElm(double[] a1, Expression expr)
        {
            return MulElm_(a1, expr);
        }

        /// <summary>
        /// Create expression from an element-wise multiplication of the expression argument by a constant matrix argument.
        /// </summary>
        /// <param name="m">Matrix to multiply elementwise.</param>
        /// <param name="expr">Expression to multiply elementwise.</param>
        /// <returns>Expression defined as elementwise multiplication <paramref name="m"/>*<paramref name="expr"/></returns>
        public static Expression MulElm(Expression expr, Matrix m)
        {
            return MulElm_(m, expr);
        }

        /// <summary>
        /// Create expression from an element-wise multiplication of the expression argument and a constant two-dimensional argument.
        /// </summary>
        /// <param name="expr">Expression to multiply elementwise.</param>
        /// <param name="a2">Two-dimensional array to multiply elementwise.</param>
        /// <returns>Expression defined as elementwise multiplication <paramref name="a2"/>*<paramref name="expr"/></returns>
        public static Expression MulElm(Expression expr, double[,] a2)
        {
            return MulElm_(Matrix.Dense(a2), expr);
        }

        /// <summary>
        /// Create expression from an element-wise multiplication of the expression argument and a constant one-dimensional array argument.
        /// </summary>
        /// <param name="expr">Expression to multiply elementwise.</param>
        /// <param name="a1">One-dimensional array to multiply elementwise.</param>
        /// <returns>Expression defined as elementwise multiplication <paramref name="a1"/>*<paramref name="expr"/></returns>
        public static Expression MulElm(Expression expr, double[] a1)
        {
            return MulElm_(a1, expr);
        }

        /// <summary>
        /// Create expression from an element-wise multiplication of the given expression and constant d-dimensional sparse array.
        /// </summary>
        /// <param name="expr">Expression to multiply elementwise.</param>
        /// <param name="spm">Sparse array to multiply elementwise.</param>
        /// <returns>Expression defined as <paramref name="spm"/>*<paramref name="expr"/> elementwise multiplication.</returns>
        public static Expression MulElm(Expression expr, NDSparseArray spm)
        {
            return MulElm_(spm, expr);
        }

        /// <summary>
        /// Multiplies a <see cref="Expression"/> by a <see cref="Parameter"/> elementwise.
        /// </summary>
        /// <param name="p">Expression to postmultiply with the <see cref="Expression"/>.</param>
        /// <param name="expr"><see cref="Expression"/> to multiply.</param>
        /// <returns>An <see cref="Expression"/> representing the result.</returns>
        public static Expression MulElm(Parameter p, Expression expr)
        {
            // The parameter and the expression are multiplied entry by entry, in the same order
            // for both argument orders.
            return new ExprMulParamElem(p, expr);
        }


        /// <summary>
        /// Multiplies a <see cref="Expression"/> by a <see cref="Parameter"/> elementwise.
        /// </summary>
        /// <param name="expr"><see cref="Expression"/> to multiply.</param>
        /// <param name="p"><see cref="Parameter"/> to premultiply with the <see cref="Expression"/>.</param>
        /// <returns>An <see cref="Expression"/> representing the result.</returns>
        public static Expression MulElm(Expression expr, Parameter p)
        {
            return new ExprMulParamElem(p, expr);
        }

        /// <summary>
        /// Create an expression representing a constant d-dimensional sparse array minus an expression.
        /// </summary>
        /// <param name="n">Constant d-dimensional sparse array to subtract from.</param>
        /// <param name="e2">Expression to subtract.</param>
        /// <returns>Expression defined as <paramref name="n"/> - <paramref name="e2"/>.</returns>
        public static Expression Sub(NDSparseArray n, Expression e2)
        {
            return Add_(ConstTerm(n), 1.0, e2, -1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument subtracted by a constant d-dimensional sparse array as argument.
        /// </summary>
        /// <param name="e1">Expression to subtract from.</param>
        /// <param name="n">Constant d-dimensional sparse array to subtract.</param>
        /// <returns>Expression defined as <paramref name="e1"/> - <paramref name="n"/>.</returns>
        public static Expression Sub(Expression e1, NDSparseArray n)
        {
            return Add_(e1, 1.0, ConstTerm(n), -1.0);
        }

        /// <summary>
        /// Create an expression representing a matrix minus an expression.
        /// </summary>
        /// <param name="m">Matrix to subtract from.</param>
        /// <param name="e2">Expression to subtract.</param>
        /// <returns>Expression defined as <paramref name="m"/> - <paramref name="e2"/>.</returns>
        public static Expression Sub(Matrix m, Expression e2)
        {
            return Add_(ConstTerm(m), 1.0, e2, -1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument subtracted by a sparse matrix as argument.
        /// </summary>
        /// <param name="e1">Expression to subtract from.</param>
        /// <param name="m">Matrix to subtract.</param>
        /// <returns>Expression defined as <paramref name="e1"/> - <paramref name="m"/>.</returns>
        public static Expression Sub(Expression e1, Matrix m)
        {
            return Add_(e1, 1.0, ConstTerm(m), -1.0);
        }

        /// <summary>
        /// Create an expression representing a constant value minus an expression.
        /// </summary>
        /// <param name="c">Constant value to subtract <paramref name="e2"/> from.</param>
        /// <param name="e2">Expression to subtract.</param>
        /// <returns>Expression defined as <paramref name="c"/> - <paramref name="e2"/>.</returns>
        public static Expression Sub(double c, Expression e2)
        {
            // The constant is expanded to the shape of e2 before subtraction, so every entry has c
            // subtracted from it.
            return Add_(ConstTerm(e2.GetShape(), c), 1.0, e2, -1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument subtracted by a constant value as argument.
        /// </summary>
        /// <param name="e1">Expression to subtract from.</param>
        /// <param name="c">Constant value to subtract from <paramref name="e1"/></param>
        /// <returns>Expression defined as <c><paramref name="e1"/> - <paramref name="c"/></c>.</returns>
        public static Expression Sub(Expression e1, double c)
        {
            return Add_(e1, 1.0, ConstTerm(e1.GetShape(), c), -1.0);
        }

        /// <summary>
        /// Create an expression representing a constant two-dimensional array minus an expression.
        /// </summary>
        /// <param name="a2">Two-dimensional constant value to subtract from.</param>
        /// <param name="e2">Expression to subtract.</param>
        /// <returns>Expression defined as <c><paramref name="a2"/> - <paramref name="e2"/></c>.</returns>
        public static Expression Sub(double[,] a2, Expression e2)
        {
            return Add_(ConstTerm(a2), 1.0, e2, -1.0);
        }

        /// <summary>
        /// Create an expression representing a constant one-dimensional array minus an expression.
        /// </summary>
        /// <param name="a1">One-dimensional constant value to subtract from.</param>
        /// <param name="e2">Expression to subtract.</param>
        /// <returns>Expression defined as <c><paramref name="a1"/> - <paramref name="e2"/></c>.</returns>
        public static Expression Sub(double[] a1, Expression e2)
        {
            return Add_(ConstTerm(a1), 1.0, e2, -1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument subtracted by a constant value as argument.
        /// </summary>
        /// <param name="e1">Expression to subtract from.</param>
        /// <param name="a2">Two-dimensional constant to subtract from <paramref name="e1"/>.</param>
        /// <returns>Expression defined as <c><paramref name="e1"/> - <paramref name="a2"/></c>.</returns>
        public static Expression Sub(Expression e1, double[,] a2)
        {
            return Add_(e1, 1.0, ConstTerm(a2), -1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument subtracted by a constant value as argument.
        /// </summary>
        /// <param name="e1">Expression to subtract from.</param>
        /// <param name="a1">One-dimensional constant to subtract from <paramref name="e1"/>.</param>
        /// <returns>Expression defined as <c><paramref name="e1"/> - <paramref name="a1"/></c>.</returns>
        public static Expression Sub(Expression e1, double[] a1)
        {
            return Add_(e1, 1.0, ConstTerm(a1), -1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument subtracted by an expression as argument.
        /// </summary>
        /// <param name="e1">Expression to subtract from.</param>
        /// <param name="e2">Expression to subtract.</param>
        /// <returns>Expression defined as <c><paramref name="e1"/> - <paramref name="e2"/></c>.</returns>
        public static Expression Sub(Expression e1, Expression e2)
        {
            return Add_(e1, 1.0, e2, -1.0);
        }

        /// <summary>
        /// Create an expression representing a constant d-dimensional sparse array added to an expression.
        /// </summary>
        /// <param name="n">Constant d-dimensional sparse array to add.</param>
        /// <param name="e2">Expression to add to.</param>
        /// <returns>Expression defined as <c><paramref name="n"/> + <paramref name="e2"/></c>.</returns>
        public static Expression Add(NDSparseArray n, Expression e2)
        {
            // The expression goes first and the constant second, and since addition commutes the
            // result is the same.
            return Add_(e2, 1.0, ConstTerm(n), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a constant d-dimensional sparse array as argument.
        /// </summary>
        /// <param name="e1">Expression to add to.</param>
        /// <param name="n">Constant d-dimensional sparse array to add.</param>
        /// <returns>Expression defined as <paramref name="e1"/> + <paramref name="n"/></returns>
        public static Expression Add(Expression e1, NDSparseArray n)
        {
            return Add_(e1, 1.0, ConstTerm(n), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a matrix as argument.
        /// </summary>
        /// <param name="m">Constant matrix to add.</param>
        /// <param name="e2">Expression to add.</param>
        /// <returns>Expression defined as <paramref name="m"/> + <paramref name="e2"/>.</returns>
        public static Expression Add(Matrix m, Expression e2)
        {
            return Add_(e2, 1.0, ConstTerm(m), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a sparse matrix as argument.
        /// </summary>
        /// <param name="e1">Expression to add.</param>
        /// <param name="m">Constant matrix to add to.</param>
        /// <returns>Expression defined as <paramref name="e1"/> + <paramref name="m"/></returns>
        public static Expression Add(Expression e1, Matrix m)
        {
            return Add_(e1, 1.0, ConstTerm(m), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a constant value as argument.
        /// </summary>
        /// <param name="c">Constant value to add.</param>
        /// <param name="e2">Expression to add to.</param>
        /// <returns>Expression defined as <paramref name="c"/> + <paramref name="e2"/>.</returns>
        public static Expression Add(double c, Expression e2)
        {
            // The constant is built with the shape of the expression, so c is added to every
            // entry.
            return Add_(e2, 1.0, ConstTerm(e2.GetShape(), c), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a constant value as argument.
        /// </summary>
        /// <param name="e1">Expression to add.</param>
        /// <param name="c">Constant value to add to.</param>
        /// <returns>Expression defined as <paramref name="e1"/> + <paramref name="c"/>.</returns>
        public static Expression Add(Expression e1, double c)
        {
            return Add_(e1, 1.0, ConstTerm(e1.GetShape(), c), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a constant value as argument.
        /// </summary>
        /// <param name="a2">Two-dimensional constant value to add.</param>
        /// <param name="e2">Expression to add to.</param>
        /// <returns>Expression defined as <paramref name="a2"/> + <paramref name="e2"/>.</returns>
        public static Expression Add(double[,] a2, Expression e2)
        {
            return Add_(e2, 1.0, ConstTerm(a2), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a constant value as argument.
        /// </summary>
        /// <param name="a1">One-dimensional constant value to add.</param>
        /// <param name="e2">Expression to add to.</param>
        /// <returns>Expression defined as <paramref name="a1"/> + <paramref name="e2"/>.</returns>
        public static Expression Add(double[] a1, Expression e2)
        {
            return Add_(e2, 1.0, ConstTerm(a1), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a constant value as argument.
        /// </summary>
        /// <param name="e1">Expression to add.</param>
        /// <param name="a2">Two-dimensional constant value to add to <paramref name="e1"/>.</param>
        /// <returns>Expression defined as <c><paramref name="e1"/> + <paramref name="a2"/></c>.</returns>
        public static Expression Add(Expression e1, double[,] a2)
        {
            return Add_(e1, 1.0, ConstTerm(a2), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to a constant value as argument.
        /// </summary>
        /// <param name="e1">Expression to add.</param>
        /// <param name="a1">One-dimensional constant value to add to <paramref name="e1"/>.</param>
        /// <returns>Expression defined as <c><paramref name="e1"/> + <paramref name="a1"/></c>.</returns>
        public static Expression Add(Expression e1, double[] a1)
        {
            return Add_(e1, 1.0, ConstTerm(a1), 1.0);
        }

        /// <summary>
        /// Create an expression representing the expression argument added to an expression as argument.
        /// </summary>
        /// <param name="e1">Expression to add.</param>
        /// <param name="e2">Expression to add to.</param>
        /// <returns>Expression defined as <c><paramref name="e1"/> + <paramref name="e2"/></c>.</returns>
        public static Expression Add(Expression e1, Expression e2)
        {
            return Add_(e1, 1.0, e2, 1.0);
        }

        /// <summary>
        /// Evaluate this expression in a <see cref="WorkStack"/> context.
        /// </summary>
        /// <param name="rs">Result stack.</param>
        /// <param name="ws">Work stack.</param>
        /// <param name="xs">Auxiliary stack.</param>
        public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
        {
            // Each row is written with its own terms plus one extra slot for its constant. So the
            // stack needs the total term count plus one entry per row. For example, Ptrb = {0,2,3}
            // gives nrows = 2 and nnz = 3 + 2 = 5.
            int nrows = Ptrb.Length - 1;
            // Ptrb[nrows] is the total number of stored terms, because Ptrb holds one more entry
            // than there are rows.
            int nnz = (int)Ptrb[nrows] + nrows;
            int maxdim = Shape.Length;

            // Passing Inst != null tells the stack to reserve an index array. Without Inst every
            // entry of the shape is treated as present.
            rs.Alloc_expr(maxdim, nrows, nnz, Inst != null);
            if (Inst != null)
                for (int k = 0; k < nrows; ++k) rs.I64[rs.Sp_base + k] = Inst[k];

            // These base offsets are valid only after Alloc_expr and point into the arrays that
            // Alloc_expr sized.
            int ptr = rs.Ptr_base;
            int nnz_ptr = rs.Nidxs_base;
            int cof = rs.Cof_base;
            int shp = rs.Shape_base;

            int[] ri32 = rs.I32;
            long[] ri64 = rs.I64;
            double[] rf64 = rs.F64;


            // The shape goes first into the int32 area, so code reading the stack can recover the
            // dimensions.
            for (int i = 0,n = maxdim; i < n; ++i)
            {
                ri32[shp + i] = Shape[i];
            }


            // The row pointers on the stack start at zero, and each later entry marks where a row
            // ends in the term arrays.
            ri32[ptr] = 0;
            for (int i = 0, k = 0, n = nrows; k < n; ++k)
            {
                // A row's terms occupy Subj and Cof_v from Ptrb[k] up to, but not including,
                // Ptrb[k+1]. Copying them in this order keeps each row's terms together on the
                // stack.
                for (long j = Ptrb[k], nj = Ptrb[k + 1]; j < nj; ++j)
                {
                    ri64[nnz_ptr + i] = Subj[(int)j];
                    rf64[cof + i] = Cof_v[(int)j];
                    ++i;
                }

                // After a row's variable terms comes one slot holding its constant, Bfix[k], under
                // subject index 0. That is why nnz above adds one per row.
                ri64[nnz_ptr + i] = 0;
                rf64[cof + i] = Bfix[k];
                ++i;

                // The running count i already includes the constant slot, so ptr + k + 1 marks the
                // end of row k, including its constant.
                ri32[ptr + k + 1] = i;
            }
        }
        #endregion

        #region Static helpers

        /// <summary>
        /// Checks that the pointer, term, constant and index arrays describe one consistent
        /// expression, and throws on the first mismatch.
        /// </summary>
        static void ValidateData(long[] ptrb, long[] subj, double[] cof, double[] bfix, int[] shape, long[] inst)
        {
            if (shape == null)
            {
                throw new ExpressionError("Array 'shape' in expression is null");
            }

            int nrows = ptrb.Length - 1;

            long nnz = ptrb[ptrb.Length - 1];

            int maxdim = shape.Length;
            long nidxs = 1;

            // nidxs is the flat size of the shape, the product of its dimensions. An empty shape
            // gives 1.
            for (int i = 0,n = maxdim; i < n; ++i)
            {
                nidxs *= shape[i];
            }

            if (ptrb.Length < 1)
            {
                throw new ExpressionError("Array 'ptrb' in expression has wrong size");
            }
            if (nnz != subj.Length)
            {
                throw new ExpressionError("Array 'subj' in expression has wrong size");
            }
            if (nnz != cof.Length)
            {
                throw new ExpressionError("Array 'cof' in expression has wrong size");
            }
            // There must be exactly one constant per row.
            if (bfix == null || nrows != bfix.Length)
            {
                throw new ExpressionError("Array 'bfix' in expression has wrong length");
            }

            // An index array shorter than the full size marks a sparse expression. It then needs
            // one strictly increasing, in-range index per row.
            if (inst != null && inst.Length < nidxs)
            {
                if (inst.Length != ptrb.Length - 1)
                {
                    throw new ExpressionError("Array 'inst' in expression has wrong length");
                }

                if (inst.Length > 0)
                {

                    // The first index is checked on its own, because the loop compares each later
                    // index with the one before it.
                    if (inst[0] < 0 || !(inst[0] < nidxs))
                    {
                        throw new ExpressionError("Array 'inst' contains an invalid index");
                    }

                    bool instok = true;
                    for (int i = 1,n = inst.Length; i < n; ++i)
                    {
                        instok = instok
                            && inst[i] >= 0
                            && inst[i] < nidxs
                            && inst[i] > inst[i - 1];
                    }

                    if (!instok)
                    {
                        throw new ExpressionError("Invalid array 'inst'");
                    }
                }
                else
                {
                    // OK: NULL index term
                }
            }
            else
            {
                // A dense expression, or one whose index array covers the whole size, must have
                // one row for every entry of the shape.
                if (nidxs != ptrb.Length - 1)
                {
                    throw new ExpressionError("Array 'ptrb' in expression has wrong length");
                }
            }


            bool ascending;

            // Row pointers must start at zero and never decrease.
            if (ptrb[0] != 0)
            {
                throw new ExpressionError("Invalid 'ptrb' argument in expression");
            }

            ascending = true;

            for (int i = 0,n = nrows; i < n; ++i)
            {
                ascending = ascending && !(ptrb[i] > ptrb[i + 1]);
            }

            if (!ascending)
            {
                throw new ExpressionError("Invalid 'ptrb' argument in expression");
            }
        }

        static Model ExtractModel(Variable[] v)
        {
            // A null or empty array yields no model. Otherwise the first variable's model is
            // taken.
            return (v == null || v.Length == 0) ? null : v[0].GetModel();
        }

        #endregion
    }
}
