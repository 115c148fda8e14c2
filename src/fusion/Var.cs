/*
 * Static helpers build new Variable views over existing variables: empty, reshaped, axis-permuted,
 * repeated and stacked. Reshaping goes through Variable.Reshape. Permuting, repeating and stacking
 * read each input's instantiated entries with Inst, compute where each entry lands in the new
 * shape, and wrap the result in a SliceVariable. That result pairs row-major positions (aidx) with
 * native indexes (linnz), or uses a null position array when every element is present, so that
 * linnz is indexed by position directly.
 */
using System.Collections.Generic;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    /// <summary>
    /// Util class for manipulating variables.
    /// </summary>
    public class Var
    {
        /// <summary>
        /// Creates an n-dimensional empty variable.
        /// </summary>
        /// <param name="shape">The dimensions of the new variable.</param>
        /// <returns>The new variable.</returns>
        public static Variable Empty(int[] shape)
        {
            // Only negative extents are rejected; zero is allowed, so {0,3} yields an empty
            // variable of that shape.
            foreach (int s in shape) if (s < 0) throw new DimensionError("Invalid shape");
            return new NilVariable(shape);
        }
        /// <summary>
        /// Removes any dimension of size 1.  The number of elements and the their order is retained.
        /// </summary>
        /// <param name="v">A variable to compress.</param>
        /// <returns>The compressed variable.</returns>
        public static Variable Compress(Variable v)
        {
            // Counts and then copies every extent other than 1, so {3,1,4,1} becomes {3,4}; a
            // shape made only of ones yields a zero-length shape.
            int[] vshape = v.GetShape();
            int vnd = vshape.Length;
            int m = 0;
            for (int i = 0; i < vnd; ++i)
                if (vshape[i] != 1)
                    ++m;
            int[] newshape = new int[m];
            for (int i = 0, k = 0; i < vnd; ++i)
                if (vshape[i] != 1)
                {
                    newshape[k] = vshape[i];
                    ++k;
                }
            return Var.Reshape(v, newshape);
        }
        /// <summary>
        /// Create a variable with the same elements, reshaped.
        /// </summary>
        /// <param name="v">The variable to reshape.</param>
        /// <param name="d1">The new first dimension.</param>
        /// <returns>The reshaped variable.</returns>
        public static Variable Reshape(Variable v, int d1)
        {
            return Var.Reshape(v, new int[] { d1 });
        }
        /// <summary>
        /// Create a variable with the same elements, reshaped.
        /// </summary>
        /// <param name="v">The variable to reshape.</param>
        /// <param name="d1">The new first dimension.</param>
        /// <param name="d2">The new second dimension.</param>
        /// <returns>The reshaped variable.</returns>
        public static Variable Reshape(Variable v, int d1, int d2)
        {
            return Var.Reshape(v, new int[] { d1, d2 });
        }
        /// <summary>
        /// Flattens the expression in row-wise manner.
        /// </summary>
        /// <param name="v">Flattens the expression in row-wise manner.</param>
        /// <returns>The flattened variable.</returns>
        public static Variable Flatten(Variable v)
        {
            // The element count is cast to int, so shape {2,3} becomes {6}.
            return Var.Reshape(v, new int[] { (int)Set.Size(v.GetShape()) });
        }
        /// <summary>
        /// Create a variable with the same elements, reshaped.
        /// </summary>
        /// <param name="v">The variable to reshape.</param>
        /// <param name="shape">The new variable dimensions.</param>
        /// <returns>The reshaped variable.</returns>
        public static Variable Reshape(Variable v, int[] shape)
        {
            return v.Reshape(shape);
        }

        /// <summary>
        /// New axis i is old axis perm[i], so shape {2,3} with perm {1,0} becomes {3,2}. Each
        /// instantiated element keeps its native index and moves to the position given by its
        /// permuted coordinates.
        /// </summary>
        protected internal static Variable Index_permute_(Variable v, int[] perm)
        {
            long[] aidx; long[] linnz;
            int[] sh = v.GetShape();
            int n = sh.Length;
            int s = 1;
            for (int i = 0; i < n; ++i)
                s *= sh[i];
            int nz = v.NumInst();
            // cf holds the row-major strides of the permuted shape; for shape {2,3} and perm {1,0}
            // it is {2,1}.
            long[] cf = new long[n];
            cf[n - 1] = 1;
            for (int i = 1; i < n; ++i) cf[n - i - 1] = cf[n - i] * sh[perm[n - i]];
            // Fewer instances than positions means the variable is sparse, and Inst then also
            // reports positions; otherwise only the native indexes are read, one per position.
            if (nz < s)
            {
                aidx = new long[nz];
                linnz = new long[nz];
                v.Inst(0, aidx, 0, linnz);
            }
            else
            {
                aidx = null;
                linnz = new long[nz];
                v.Inst(0, linnz);
            }
            if (aidx == null)
            {
                // Dense case: the result stays dense, so each native index is scattered straight
                // to its new position. In the {2,3} example, old position 1 has coordinates (0,1)
                // and lands at 1*2 + 0 = 2, while old position 3 (1,0) lands at 1.
                long[] naidx = new long[nz];
                int[] ch = new int[n];
                for (int i = 0; i < nz; ++i)
                {
                    int ic = i;
                    for (int j = 0; j < n; ++j)
                    {
                        ch[n - j - 1] = ic % sh[n - j - 1];
                        ic /= sh[n - j - 1];
                    }
                    int nidx = 0;
                    for (int j = 0; j < n; ++j) nidx += (int)(ch[perm[j]] * cf[j]);
                    naidx[nidx] = linnz[i];
                }
                linnz = naidx;
            }
            else
            {
                // Sparse case: the new position of each entry is computed first, and the entries
                // are reordered by these positions afterwards.
                long[] naidx = new long[nz];
                int[] ch = new int[n];
                for (int i = 0; i < nz; ++i)
                {
                    long ic = aidx[i];
                    for (int j = 0; j < n; ++j)
                    {
                        ch[n - j - 1] = (int)(ic % sh[n - j - 1]);
                        ic /= sh[n - j - 1];
                    }
                    int nidx = 0;
                    for (int j = 0; j < n; ++j) nidx += (int)(ch[perm[j]] * cf[j]);
                    naidx[i] = nidx;
                }
                long[] order = new long[nz];
                for (int i = 0; i < nz; ++i) order[i] = i;
                // order goes to ArgQsort with naidx as the keys over 0..nz; positions and native
                // indexes are then both gathered through order, so they stay paired.
                CommonTools.ArgQsort(order, naidx, null, 0L, nz);

                long[] saidx = new long[nz];
                long[] slinnz = new long[nz];
                for (int i = 0; i < nz; ++i)
                {
                    saidx[i] = naidx[(int)order[i]];
                    slinnz[i] = linnz[(int)order[i]];
                }
                aidx = saidx;
                linnz = slinnz;
            }
            Model m = v.GetModel();
            // nsh applies the same permutation to the extents, matching the strides used for cf.
            int[] nsh = new int[n];
            for (int i = 0; i < n; ++i)
                nsh[i] = sh[perm[i]];

            return new SliceVariable(m, nsh, aidx, linnz);
        }


        /// <summary>
        /// Horizontal repeat horizontally n times.
        /// </summary>
        /// <param name="v">Expression to repeat.</param>
        /// <param name="n">Number of repetitions.</param>
        /// <returns>The repeated variable.</returns>
        public static Variable Hrepeat(Variable v, int n)
        {
            // Dimension 1 places the copies side by side; Vrepeat and Repeat(v, n) use dimension
            // 0.
            return Var.Drepeat(v, 1, n);
        }
        /// <summary>
        /// Horizontal repeat vertically n times.
        /// </summary>
        /// <param name="v">Expression to repeat.</param>
        /// <param name="n">Number of repetitions.</param>
        /// <returns>The repeated variable.</returns>
        public static Variable Vrepeat(Variable v, int n)
        {
            return Var.Drepeat(v, 0, n);
        }
        /// <summary>
        /// Same as vrepeat.
        /// </summary>
        /// <param name="v">Expression to repeat.</param>
        /// <param name="n">Number of repetitions.</param>
        /// <returns>The repeated variable.</returns>
        public static Variable Repeat(Variable v, int n)
        {
            return Var.Drepeat(v, 0, n);
        }
        /// <summary>
        /// Repeat variable along an existing or new dimension (put last for new dimension).
        /// </summary>
        /// <param name="v">Expression to repeat.</param>
        /// <param name="dim">Dimension along which to repeat. Must be a valid dimension for the expression (put  variables.GetND() for new dimension).</param>
        /// <param name="n">Number of repetitions.</param>
        /// <returns>The repeated variable.</returns>
        public static Variable Repeat(Variable v, int dim, int n)
        {
            return Var.Drepeat(v, dim, n);
        }
        /// <summary>
        /// Repeat variable along an existing or new dimension (put last for new dimension).
        /// </summary>
        /// <param name="v">Expression to repeat.</param>
        /// <param name="dim">Dimension along which to repeat. Must be a valid dimension for the expression (put  variables.GetND() for new dimension).</param>
        /// <param name="n">Number of repetitions.</param>
        /// <returns>The repeated variable.</returns>
        private static Variable Drepeat(Variable v, int dim, int n)
        {
            // n 0 returns a shapeless NilVariable and n 1 returns v itself; both exit before dim
            // is validated.
            if (n < 0)
                throw new LengthError("Cannot repeat less than 0 times");
            if (n == 0)
                return new NilVariable();
            if (n == 1)
                return v;

            Model m = v.GetModel();
            int[] vshape = v.GetShape();
            int vnd = vshape.Length;
            // dim may equal the number of dimensions, which appends a new trailing axis of length
            // n.
            if (dim < 0 || dim > vnd)
                throw new DimensionError("Invalid stacking dimension");

            long vsize = Set.Size(vshape);
            int vnnz = v.NumInst();
            int newnnz = vnnz * n;
            // d_0 is the product of the extents before dim, d_1 is the extent along dim times n,
            // and d_2 is the product of the extents after dim. For shape {2,3}, dim 1 and n 2 this
            // gives d_0 2, d_1 6, d_2 1 and newshape {2,6}; with dim 2, newshape is {2,3,2}.
            int d_0 = 1, d_1, d_2 = 1;
            for (int i = 0; i < dim; ++i) d_0 *= vshape[i];
            d_1 = (dim < vnd) ? vshape[dim] : 1;
            d_1 = d_1 * n;
            for (int i = dim + 1; i < vnd; ++i) d_2 *= vshape[i];

            int nvnd = (dim < vnd) ? vnd : dim + 1;
            int[] newshape = new int[nvnd];

            for (int i = 0; i < vnd; ++i)
                newshape[i] = vshape[i];

            for (int i = vnd; i < nvnd; ++i)
                newshape[i] = 1;
            newshape[dim] = d_1;

            if (vnnz < vsize)
            {
                long[] aidx = new long[vnnz];
                long[] linnz = new long[vnnz];
                long[] nlinnz = new long[newnnz];
                long[] naidx = new long[newnnz];
                v.Inst(0, aidx, 0, linnz);

                // These are the strides of one step in the leading dimensions before and after the
                // repeat; d_1 / n recovers the original extent along dim.
                int new_row_block_size = d_2 * d_1;
                int row_block_size = d_2 * (d_1 / n);

                int col_block_size = d_2;

                // Repeating along dimension 0 appends whole copies, with copy k shifted by k times
                // the original size; with vsize 6 and n 3, an entry at 4 appears at 4, 10 and 16.
                if (dim == 0)// add rows
                {
                    int j = 0;
                    for (int k = 0; k < n; ++k)
                    {
                        for (int i = 0; i < vnnz; ++i)
                        {
                            naidx[j] = aidx[i] + k * vsize;
                            nlinnz[j] = linnz[i];
                            ++j;
                        }
                    }
                    return new SliceVariable(m,
                        newshape, naidx, nlinnz);
                }
                else if (dim >= vnd) // add dimension
                {
                    // A new trailing axis interleaves the copies, so position a becomes a*n+k;
                    // with n 3, an entry at 4 yields 12, 13 and 14.
                    int j = 0;
                    for (int i = 0; i < vnnz; ++i)
                    {
                        for (int k = 0; k < n; ++k)
                        {
                            naidx[j] = aidx[i] * n + k;
                            nlinnz[j] = linnz[i];
                            ++j;
                        }
                    }
                    return new SliceVariable(m,
                        newshape, naidx, nlinnz);

                }
                else
                {
                    // we need to reorder, so we first construct the "large" 
                    // sparse vector and then permute it:

                    // Expand index

                    for (int i = 0, j = 0; i < vnnz; ++i)
                    {
                        // Splits a position into its leading block, its coordinate along dim and
                        // its trailing offset; copy k is placed k original extents further along
                        // dim. For {2,3} repeated twice along dim 1, position 4 (row 1, column 1)
                        // maps to 7 and 10 of {2,6}.
                        long _d0 = aidx[i] / (row_block_size);
                        long _d1 = (aidx[i] / col_block_size) % (d_1 / n);
                        long _d2 = aidx[i] % d_2;

                        for (int k = 0; k < n; ++k)
                        {
                            naidx[j] = _d0 * new_row_block_size +
                                       (_d1 + (d_1 / n) * k) * d_2 +
                                       _d2;
                            nlinnz[j] = linnz[i];
                            ++j;
                        }
                    }


                    // Sort
                    int maxval = 1;
                    // maxval is the largest extent, and it sizes the counting array pc with one
                    // extra slot for the prefix sums.
                    for (int i = 0; i < nvnd; ++i)
                        if (maxval < newshape[i])
                            maxval = newshape[i];
                    int[] perm = new int[newnnz];
                    int[] pnew = new int[newnnz];
                    int[] pc = new int[maxval + 1];
                    long[] cf = new long[nvnd];
                    cf[nvnd - 1] = 1;
                    for (int i = 1; i < nvnd; ++i) cf[nvnd - i - 1] = cf[nvnd - i] * newshape[nvnd - i];

                    for (int k = 0; k < newnnz; ++k) perm[k] = k;

                    // A least-significant-digit radix sort makes one stable counting pass per
                    // axis, last axis first, so after the pass on axis 0, perm lists the entries
                    // in ascending position order.
                    for (int k = 0; k < nvnd; ++k)
                    {
                        int d = nvnd - k - 1;
                        for (int i = 0; i <= newshape[d]; ++i) pc[i] = 0;
                        for (int i = 0; i < newnnz; ++i)
                            ++pc[(int)(((naidx[i] / cf[d]) % newshape[d]) + 1)];
                        for (int i = 0; i < newshape[d]; ++i) pc[i + 1] += pc[i];
                        // Walking perm in its current order and appending to each bucket keeps the
                        // pass stable, which the result of the earlier passes depends on.
                        for (int i = 0; i < newnnz; ++i)
                        {
                            int j = perm[i];
                            long dim_ind = (naidx[j] / cf[d]) % newshape[d];
                            pnew[pc[(int)dim_ind]] = j;
                            ++pc[(int)dim_ind];
                        }

                        int[] tp = perm; perm = pnew; pnew = tp;
                    }
                    // Positions and native indexes are gathered through the same permutation, so
                    // they stay paired.
                    long[] tnaidx = new long[newnnz];
                    for (int i = 0; i < newnnz; ++i) tnaidx[i] = naidx[perm[i]];

                    long[] tnlinnz = new long[newnnz];

                    for (int i = 0; i < newnnz; ++i) tnlinnz[i] = nlinnz[perm[i]];

                    return new SliceVariable(m,
                        newshape, tnaidx, tnlinnz);
                }
            }
            else
            {
                // Dense input: every position is present, so the output is built directly as a
                // dense array of vnnz*n native indexes, with no position array.
                long[] linnz = new long[vnnz];
                long[] nlinnz = new long[vnnz * n];
                v.Inst(0, linnz);

                int row_block_size = d_2 * d_1;
                int col_block_size = d_2;

                // j walks the input in row-major order, and each element is written to its n
                // copies, placed one original extent apart along dim. For {2,3} repeated twice
                // along dim 1, element (1,2) goes to positions 8 and 11 of the {2,6} result.
                for (int idx1 = 0, j = 0; idx1 < d_0; ++idx1)
                    for (int idx2 = 0; idx2 < d_1 / n; ++idx2)
                        for (int idx3 = 0; idx3 < d_2; ++idx3)
                        {
                            for (int k = 0; k < n; ++k)
                                nlinnz[idx1 * row_block_size +
                                       (idx2 + k * (d_1 / n)) * d_2 +
                                       idx3] = linnz[j];
                            ++j;
                        }
                return new SliceVariable(m,
                    newshape, null, nlinnz);
            }
        }
        /// <summary>
        /// Treats vlist as rows of blocks: each row is stacked along dimension 1, and then the rows
        /// are stacked along dimension 0, so Dstack's shape checks apply at both levels.
        /// </summary>
        public static Variable Stack(Variable[][] vlist)
        {
            int k = 0;
            Variable[] rows = new Variable[vlist.Length - 0];
            for (int i = 0; i < vlist.Length; ++i, ++k)
            {
                rows[k] = Var.Dstack(vlist[i], 1);
            }
            Variable[] vl = rows;
            return Var.Dstack(vl, 0);
        }
        /// <summary>
        /// The Vstack overloads stack along dimension 0 and the Hstack overloads along 1, while the
        /// Stack overloads pass dim through; all of them end in Dstack.
        /// </summary>
        public static Variable Vstack(Variable v1, Variable v2, Variable v3) { return Var.Dstack(new Variable[] { v1, v2, v3 }, 0); }

        public static Variable Vstack(Variable v1, Variable v2) { return Var.Dstack(new Variable[] { v1, v2 }, 0); }

        public static Variable Vstack(Variable[] v) { return Var.Dstack(v, 0); }

        public static Variable Hstack(Variable v1, Variable v2, Variable v3) { return Var.Dstack(new Variable[] { v1, v2, v3 }, 1); }

        public static Variable Hstack(Variable v1, Variable v2) { return Var.Dstack(new Variable[] { v1, v2 }, 1); }

        public static Variable Hstack(Variable[] v) { return Var.Dstack(v, 1); }

        public static Variable Stack(Variable[] v, int dim) { return Var.Stack(dim, v); }

        public static Variable Stack(Variable v1, Variable v2, Variable v3, int dim) { return Var.Stack(dim, new Variable[] { v1, v2, v3 }); }

        public static Variable Stack(Variable v1, Variable v2, int dim) { return Var.Stack(dim, new Variable[] { v1, v2 }); }


        /// <summary>
        /// Stacking in dimension dim.  Left to right for dim = 1, top to bottom if dim = 0, and general for other dims.
        /// </summary>
        /// <param name="dim">The dimension where stacking will take place.</param>
        /// <param name="v">An array of variables to be stacked.</param>
        /// <returns>The stacked variables.</returns>
        public static Variable Stack(int dim, Variable[] v)
        {
            int maxdim = dim;
            for (int i = 0; i < v.Length; ++i) if (maxdim < v[i].GetND()) maxdim = v[i].GetND();
            return Var.Dstack(v, dim);
        }

        public static Variable Stack(int dim, Variable v1, Variable v2, Variable v3) { return Var.Dstack(new Variable[] { v1, v2, v3 }, dim); }

        public static Variable Stack(int dim, Variable v1, Variable v2) { return Var.Dstack(new Variable[] { v1, v2 }, dim); }

        /// <summary>
        /// Pads the shape with trailing 1s up to nd, so {3} with nd 3 becomes {3,1,1}; if v already
        /// has nd or more dimensions, it is returned unchanged.
        /// </summary>
        public static Variable Promote(Variable v, int nd)
        {

            if (nd > v.GetND())
            {
                int[] vshape = v.GetShape();
                int[] newshape = new int[nd];
                for (int i = 0; i < vshape.Length; ++i) newshape[i] = vshape[i];
                for (int i = vshape.Length; i < nd; ++i) newshape[i] = 1;
                return v.Reshape(newshape);
            }
            else return v;
        }

        /// <summary>
        /// Concatenates the inputs along dim, which may equal or exceed an input's number of
        /// dimensions; an input without that axis counts as extent 1 there.
        /// </summary>
        protected internal static Variable Dstack(Variable[] v, int dim)
        {
            if (dim < 0)
                throw new DimensionError("Invalid stacking dimension");

            // M is the first non-null model found, and variables without a model are skipped in
            // the comparison; a different model raises ModelError naming both models, with ? for
            // an empty name. This check runs before the zero- and one-input shortcuts.
            Model M = null;
            for (int i = 0; i < v.Length; ++i)
            {
                if (M == null)
                    M = v[i].GetModel();
                else if (v[i].GetModel() != null && v[i].GetModel() != M)
                {
                    Utils.StringBuffer buf = new Utils.StringBuffer();
                    string m1name = (M.GetName().Length > 0) ? M.GetName() : "?";
                    string m2name = (v[i].GetModel().GetName().Length > 0) ? v[i].GetModel().GetName() : "?";

                    buf.A("Variables belong to different models: '")
                        .A(m1name)
                        .A("' and '")
                        .A(m2name)
                        .A("'");
                    throw new ModelError(buf.ToString());
                }
            }
            // An empty array gives a shapeless NilVariable, and a single input is returned as it
            // is, without shape checks.
            if (v.Length == 0)
                return new NilVariable();

            if (v.Length == 1)
                return v[0];

            int n = v.Length;

            // Handle these cases:
            // Scalar + scalar
            // 1-D vector + 1-D vector               
            // n-D tensor + m-D tensor | n,m >=1


            int[] nnzs = new int[n];
            int[][] shapes = new int[n][];
            int[] nds = new int[n];

            for (int i = 0; i < n; ++i) nnzs[i] = v[i].NumInst();
            for (int i = 0; i < n; ++i) shapes[i] = v[i].GetShape();
            for (int i = 0; i < n; ++i) nds[i] = shapes[i].Length;

            int[] shaperef = shapes[0];
            int ndref = nds[0];
            int newnnz = 0;
            int newdim;
            int[] newshape;

            for (int i = 0; i < n; ++i) newnnz += nnzs[i];

            // The result has max(dim+1, largest input rank) axes. It starts from the first input's
            // shape padded with 1s, and its extent along dim is the sum of the inputs' extents
            // there. {2,3} and {2,4} stacked along dim 1 give {2,7}; two {3} vectors stacked along
            // dim 1 give {3,2}.
            newdim = dim + 1;
            for (int i = 0; i < n; ++i) if (newdim < nds[i]) newdim = nds[i];
            newshape = new int[newdim];

            for (int i = 0; i < ndref; ++i) newshape[i] = shaperef[i];
            for (int i = ndref; i < newdim; ++i) newshape[i] = 1;
            newshape[dim] = 0;

            for (int i = 0; i < n; ++i)
                newshape[dim] += (shapes[i].Length > dim) ? shapes[i][dim] : 1;

            // Every axis other than dim must match the first input's padded shape, and any axis an
            // input lacks must be 1 in the result.
            for (int i = 0; i < n; ++i)
            {
                for (int j = 0; j < shapes[i].Length; ++j)
                {
                    if (j != dim && shapes[i][j] != newshape[j])
                        throw new DimensionError("Variable dimensions do not match");
                }
                for (int j = shapes[i].Length; j < newdim; ++j)
                {
                    if (j != dim && 1 != newshape[j])
                        throw new DimensionError("Variable dimensions do not match");
                }
            }


            long[] naidx = new long[newnnz];
            long[] nlinnz = new long[newnnz];
            int[] mylen = new int[n];
            for (int i = 0, j = 0; i < n; ++i, ++j)
                mylen[i] = (dim < shapes[j].Length) ? shapes[j][dim] : 1;

            // lower_, me_ and upper_ are the product of the extents before dim, the total extent
            // along dim and the product of the extents after dim, so lower_*me_*upper_ is the full
            // size of the result.
            int lower_ = 1;
            for (int i = 0; i < dim; ++i) lower_ *= (i < shaperef.Length) ? shaperef[i] : 1;
            int me_ = 0;
            for (int i = 0; i < n; ++i) me_ += mylen[i];
            int upper_ = 1;
            for (int i = dim + 1, j = shaperef.Length; i < j; ++i) upper_ *= shaperef[i];
            // With nothing before dim, concatenating along it equals concatenating the flat
            // arrays: each input's positions are shifted by the total size of the inputs before
            // it, so stacking {2} and {3} along 0 shifts the second input's positions by 2.
            if (lower_ == 1)
            {
                int p = 0;
                long off = 0;
                for (int i = 0; i < n; ++i)
                {
                    v[i].Inst(p, naidx, p, nlinnz);
                    for (int j = 0; j < nnzs[i]; ++j)
                    {
                        naidx[p] += off; ++p;
                    }
                    off += Set.Size(shapes[i]);
                }
                // Positions are dropped when every element of the result is instantiated.
                return new SliceVariable(M,
                    newshape, ((naidx.Length < (lower_ * me_ * upper_)) ? naidx : null), nlinnz);
            }
            else
            {

                // Otherwise all entries are first collected back to back, and their positions are
                // then remapped and sorted.
                int p = 0;
                for (int i = 0; i < n; ++i)
                    p += v[i].Inst(p, naidx, p, nlinnz); // larger vector

                int[] perm = new int[naidx.Length];
                int[] pnew = new int[naidx.Length];
                int[] cnnzs = new int[n];
                int kk = 0;
                int kke = n - 1;
                while (kk < kke)
                {
                    // cnnzs[i] is where input i starts along dim: the sum of mylen over the inputs
                    // before it.
                    cnnzs[kk + 1] = cnnzs[kk] + mylen[kk];
                    ++kk;
                }

                for (int i = 0; i < naidx.Length; ++i) perm[i] = i;

                // Expand indices
                for (int i = 0, j = 0; i < n; ++i)
                    for (int k = 0; k < nnzs[i]; ++k)
                    {
                        // Splits a position of input i into its leading block, its coordinate
                        // along dim and its trailing offset, then rebuilds it with the coordinate
                        // shifted by cnnzs[i]. Stacking {2,3} and {2,4} along 1, position 5 of the
                        // second input gives blk 1, off 1 and ind 0, and becomes (7+1+3)*1 = 11,
                        // which is row 1, column 4 of {2,7}.
                        long blk = naidx[j] / (mylen[i] * upper_);
                        long off = (naidx[j] / upper_) % mylen[i];
                        long ind = naidx[j] % upper_;
                        naidx[j] = (blk * me_ + off + cnnzs[i]) * upper_ + ind;
                        ++j;
                    }

                // bucket sort
                int maxval = 1;
                for (int i = 0; i < newdim; ++i)
                {
                    if (maxval < newshape[i]) maxval = newshape[i];
                }

                int ld = newdim;
                int[] pc = new int[maxval + 1];
                long[] cf = new long[ld];
                cf[ld - 1] = 1;
                for (int i = 1; i < ld; ++i) cf[ld - i - 1] = cf[ld - i] * newshape[ld - i];
                // This is the same stable radix sort as in Drepeat, leaving perm in ascending
                // position order.
                for (int k = 0; k < ld; ++k)
                {
                    int d = ld - k - 1;
                    for (int i = 0; i <= newshape[d]; ++i) pc[i] = 0;
                    for (int i = 0; i < naidx.Length; ++i) ++pc[(int)(((naidx[i] / cf[d]) % newshape[d]) + 1)];
                    for (int i = 0; i < newshape[d]; ++i) pc[i + 1] += pc[i];
                    for (int i = 0; i < perm.Length; ++i)
                    {
                        int j = perm[i];
                        long dim_ind = (naidx[j] / cf[d]) % newshape[d];
                        pnew[pc[(int)dim_ind]] = j; ++pc[(int)dim_ind];
                    }

                    int[] tp = perm; perm = pnew; pnew = tp;
                }
                // tnaidx stays null when the result is full, which gives the dense form.
                long[] tnaidx = null;
                // permutation is unneccessary if the vector is full
                if (naidx.Length < (lower_ * me_ * upper_))
                {
                    tnaidx = new long[naidx.Length];
                    for (int i = 0; i < perm.Length; ++i) tnaidx[i] = naidx[perm[i]];
                }

                // The native indexes are reordered by the same permutation whether or not
                // positions are kept.
                long[] tnlinnz = new long[naidx.Length];
                for (int i = 0; i < perm.Length; ++i) tnlinnz[i] = nlinnz[perm[i]];

                return new SliceVariable(M,
                    newshape, tnaidx, tnlinnz);
            }
        }

    }
}
