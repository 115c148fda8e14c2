//
// File:      Domain.cs
//
// Purpose:   Routines for input checking, conversion and domain creation.
//
namespace evnerel.fusion
{
    /// <summary>
    /// Each factory builds the bound arrays and the shape it needs and passes them to a domain
    /// constructor. Most overloads leave the shape and length checks to the domains' finalization.
    /// </summary>
    public class Domain
    {
        /// <summary>
        /// Multiplies all extents in a long so large shapes do not wrap at int range. For example,
        /// {2,3,4} gives 24, and an empty dims array gives 1.
        /// </summary>
        private static long Dimsize(int[] dims) { long size = 1; for (int i = 0; i < dims.Length; ++i) size *= dims[i]; return size; }

        // Takes two matrices, checks if they can be merged to a range domain,
        // merges them and returns a range domain.
        private static RangeDomain MkRangedDomain(Matrix lb, Matrix ub)
        {
            // Both bounds need identical row and column counts before any data is read. A 2x3
            // lower bound with a 3x2 upper bound throws even though both hold six values.
            if (lb.Dimi != ub.Dimi || lb.Dimj != ub.Dimj)
                throw new DimensionError("Mismatching dimensions in domain");

            // The result stays sparse only when both matrices are sparse. If either is dense, both
            // are expanded to full row-major arrays in the else branch.
            if (lb.IsSparse() && ub.IsSparse())
            {
                // Each array is sized to its matrix's nonzero count and receives that matrix's row
                // indexes, column indexes and values from GetDataAsTriplets.
                int[] lbi = new int[lb.NumNonzeros()], lbj = new int[lb.NumNonzeros()];
                int[] ubi = new int[ub.NumNonzeros()], ubj = new int[ub.NumNonzeros()];
                double[] lbv = new double[lb.NumNonzeros()], ubv = new double[ub.NumNonzeros()];

                lb.GetDataAsTriplets(lbi, lbj, lbv);
                ub.GetDataAsTriplets(ubi, ubj, ubv);
                
                // The idea is that we merge again triplet lists
                // For each k-th triplet in the list use the following convention
                //  lb[k] = lbv[lbk] if the triplet is from A
                //  lb[k] = 0        if the triplet is from B
                //  ub[k] = ubv[ubk] if the triplet is from B
                //  ub[k] = 0        if the triplet is from A

                // compute number of triplets in result
                long szm = 0;
                // The two cursors walk both lists in step, which assumes each list is ordered by
                // row and then by column; a position present in both lists is counted once. For
                // example, lb at (0,0),(1,1) and ub at (0,0),(0,2) give szm = 3.
                int lbk = 0, ubk = 0;
                while(lbk < lbi.Length && ubk < ubi.Length)
                {
                    // The lb position comes first in row-major order, so it is taken on its own.
                    if (lbi[lbk] < ubi[ubk] || (lbi[lbk] == ubi[ubk] && lbj[lbk] < ubj[ubk]))
                    {
                        szm += 1;
                        ++lbk;
                    }
                    else if (lbi[lbk] > ubi[ubk] || (lbi[lbk] == ubi[ubk] && lbj[lbk] > ubj[ubk]))
                    {
                        szm += 1;
                        ++ubk;
                    }
                    else
                    {
                        // Same row and column in both lists, so they form one merged entry.
                        szm += 1;
                        ++lbk; ++ubk;
                    }
                }
                // Once either list is used up, the other's remaining entries each add one.
                szm += lbi.Length - lbk;
                szm += ubi.Length - ubk;

                // Each row of subj is a (row, column) pair, matching the two-column pattern that
                // finalization checks against a two-axis shape.
                int[,] subj = new int[szm, 2];
                double[] msklb = new double[szm];
                double[] mskub = new double[szm];

                // This pass repeats the counting pass's comparisons, so k ends at exactly szm. In
                // the example, the result is (0,0) with both stored values, (0,2) with lower 0.0
                // and its ub value, and (1,1) with its lb value and upper 0.0.
                int k = 0;
                lbk = 0; ubk = 0;
                while (lbk < lbi.Length && ubk < ubi.Length)
                {
                    if (lbi[lbk] < ubi[ubk] || (lbi[lbk] == ubi[ubk]  &&  lbj[lbk] < ubj[ubk]))
                    {
                        subj[k, 0] = lbi[lbk]; subj[k, 1] = lbj[lbk];
                        msklb[k] = lbv[lbk];
                        mskub[k] = 0.0;
                        ++k; ++lbk;
                    }
                    else if (lbi[lbk] > ubi[ubk] || (lbi[lbk] == ubi[ubk]  &&  lbj[lbk] > ubj[ubk]))
                    {
                        subj[k, 0] = ubi[ubk]; subj[k, 1] = ubj[ubk];
                        msklb[k] = 0.0;
                        mskub[k] = ubv[ubk];
                        ++k; ++ubk;
                    }
                    else
                    {
                        // At a shared position the row and column are equal in both lists, so
                        // taking them from ub is the same as taking them from lb.
                        subj[k, 0] = ubi[ubk]; subj[k, 1] = ubj[ubk];
                        msklb[k] = lbv[lbk];
                        mskub[k] = ubv[ubk];
                        ++k; ++lbk; ++ubk;
                    }
                }
                while (lbk < lbi.Length)
                {
                    // add values from lbi...
                    subj[k, 0] = lbi[lbk]; subj[k, 1] = lbj[lbk];
                    msklb[k] = lbv[lbk];
                    mskub[k] = 0.0;
                    ++k; ++lbk;
                }
                // Positions left only in ub get lower bound 0.0.
                while (ubk < ubi.Length)
                {
                    subj[k, 0] = ubi[ubk]; subj[k, 1] = ubj[ubk];
                    msklb[k] = 0.0;
                    mskub[k] = ubv[ubk];
                    ++k; ++ubk;
                }

                // The merged bounds and pattern form a fixed domain of shape {Dimi, Dimj}.
                return new RangeDomain(false, msklb, mskub, new int[] { lb.Dimi, lb.Dimj }, subj, 1);
            }
            else
            {
                // size is an int product, so dimi times dimj must fit in int.
                int dimj = lb.Dimj, dimi = lb.Dimi;
                int size = dimi * dimj;

                // Extract dense array from lb
                double[] alb;
                if (lb.IsSparse())
                {
                    // Positions missing from the triplets stay 0.0 in the dense array.
                    alb = new double[size];
                    int[] lbi = new int[lb.NumNonzeros()], lbj = new int[lb.NumNonzeros()];
                    double[] lbv = new double[lb.NumNonzeros()];

                    lb.GetDataAsTriplets(lbi, lbj, lbv);
                    // Values are placed in row-major order: with dimj = 3, triplet (1,2) lands at
                    // index 1*3+2 = 5.
                    for (int k = 0; k < lbi.Length; ++k)
                        alb[lbi[k] * dimj + lbj[k]] = lbv[k];
                }
                else 
                    alb = lb.GetDataAsArray();

                // Extract dense array from ub
                double[] aub;
                if (ub.IsSparse())
                {
                    aub = new double[size];
                    int[] ubi = new int[ub.NumNonzeros()], ubj = new int[ub.NumNonzeros()];
                    double[] ubv = new double[ub.NumNonzeros()];

                    ub.GetDataAsTriplets(ubi, ubj, ubv);
                    for (int k = 0; k < ubi.Length; ++k)
                        aub[ubi[k] * dimj + ubj[k]] = ubv[k];
                }
                else
                    aub = ub.GetDataAsArray();

                // The dense result has no pattern: one lower and one upper bound for each of the
                // dimi*dimj elements.
                return new RangeDomain(false, alb, aub, new int[] { lb.Dimi, lb.Dimj }, null, 1);
            }
        }
        /// <summary>
        /// Flattens two rectangular arrays of equal size into row-major bound arrays for a fixed
        /// dense domain.
        /// </summary>
        private static RangeDomain MkRangedDomain(double[,] lb, double[,] ub)
        {
            if (lb.GetLength(0) != ub.GetLength(0) || lb.GetLength(1) != ub.GetLength(1))
                throw new DimensionError("Mismatching dimensions in domain");

            int dimj = lb.GetLength(1), dimi = lb.GetLength(0);
            int size = dimi * dimj;

            double[] alb = new double[size];
            double[] aub = new double[size];

            int k = 0;
            // Row-major order: in a 2x3 input, element [1,0] is written at k = 3.
            for (int i = 0; i < dimi; ++i)
                for (int j = 0; j < dimj; ++j)
                {
                    alb[k] = lb[i, j];
                    aub[k] = ub[i, j];
                    ++k;
                }

            return new RangeDomain(false, alb, aub, new int[] { dimi, dimj }, null, 1);
        }

        /// <summary>
        /// Builds a relation domain of kind k whose right-hand side is the matrix's values, kept
        /// sparse when the matrix is sparse.
        /// </summary>
        private static LinearDomain MkLinearDomain(RelationKey k, Matrix mx)
        {
            if (mx.IsSparse())
            {
                int[] msx = new int[mx.NumNonzeros()];
                int[] msy = new int[mx.NumNonzeros()];
                double[] mx_values = new double[mx.NumNonzeros()];

                mx.GetDataAsTriplets(msx, msy, mx_values);

                // Nonzero positions become a two-column pattern, and mx_values keeps the same
                // order, so value i belongs to row i of subs.
                int[,] subs = new int[msx.Length, 2];
                for (int i = 0; i < msx.Length; ++i)
                {
                    subs[i, 0] = msx[i];
                    subs[i, 1] = msy[i];
                }

                return new LinearDomain(k, false, mx_values, new int[] { mx.Dimi, mx.Dimj }, subs, 1);
            }
            else
                return new LinearDomain(k, false, mx.GetDataAsArray(), new int[] { mx.Dimi, mx.Dimj }, null, 1);
        }

        /// <summary>
        /// Gives the same product as Dimsize; Filled and one GreaterThan overload use it to size
        /// their arrays.
        /// </summary>
        private static long Prod(int[] dim)
        {
            long p = 1;
            for (int i = 0, l = dim.Length; i < l; ++i)
                p *= dim[i];
            return p;
        }

        /// <summary>
        /// One copy of v for each element of the shape.
        /// </summary>
        private static double[] Filled(double v, int[] dims)
        {
            // The array length is the long element count; for example, dims {2,3} give six copies.
            double[] r = new double[Prod(dims)];
            for (long i = 0; i < r.LongLength; ++i) r[i] = v;
            return r;
        }

        /// <summary>
        /// Checks, in order, the bound lengths, the pattern row count, each element's order and the
        /// shape's element count, then builds the domain and gives it a copy of sp through Sparse.
        /// </summary>
        private static RangeDomain InRange(bool scalable, double[] lb, double[] ub, int[,] sp, int[] dims)
        {
            // Scalable domains skip the length comparison.
            if (!scalable && lb.Length != ub.Length)
                throw new LengthError("Mismatching lengths of upper and lower bounds.");
            // The pattern needs one row for each bound value.
            if (sp != null && sp.GetLength(0) != lb.Length)
                throw new LengthError("Mismatching lengths of upper/lower bounds and sparsity.");
            // Equal bounds are allowed; lb {0,2} with ub {1,1} throws at i = 1.
            for (int i = 0; i < ub.Length; ++i)
                if (lb[i] > ub[i])
                    throw new DomainError("Invalid range specified");
            // Given dims must hold exactly as many elements as there are bounds; {2,3} needs 6.
            if (dims != null && Dimsize(dims) != lb.Length)
                throw new LengthError("Mismatching dimensions.");
            return new RangeDomain(scalable, lb, ub, dims).Sparse(sp);
        }

        /// <summary>
        /// The RangeDomain and LinearDomain Sparse and Integral wrappers change the argument itself
        /// and return that same object.
        /// </summary>
        public static SymmetricRangeDomain Symmetric(RangeDomain rd) { return rd.Symmetric(); }
        public static SymmetricLinearDomain Symmetric(LinearDomain ld) { return ld.Symmetric(); }
        public static RangeDomain Sparse(RangeDomain rd, int[,] sparsity) { return rd.Sparse(sparsity); }
        public static RangeDomain Sparse(RangeDomain rd, int[] sparsity) { return rd.Sparse(sparsity); }
        public static LinearDomain Sparse(LinearDomain ld, int[,] sparsity) { return ld.Sparse(sparsity); }
        public static LinearDomain Sparse(LinearDomain ld, int[] sparsity) { return ld.Sparse(sparsity); }
        public static RangeDomain Integral(RangeDomain rd) { return rd.Integral(); }
        public static LinearDomain Integral(LinearDomain ld) { return ld.Integral(); }
        public static ConeDomain Integral(ConeDomain c) { return c.Integral(); }
        public static ConeDomain Axis(ConeDomain c, int a) { return c.Axis(a); }

        // ------ Cone domains ------
        public static ConeDomain InDPowerCone(double[] alphas, int[] dims)
        {
            // The shape is copied so later changes to the caller's dims do not alter the domain; a
            // null dims throws when its length is read.
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InDPowCone, alphas, _dims);
        }
        /// <summary>
        /// The shape is m by alphas.Length + 1: m separate cones, each one member longer than alphas.
        /// </summary>
        public static ConeDomain InDPowerCone(double[] alphas, int m)
        { return new ConeDomain(QConeKey.InDPowCone, alphas, new int[] { m, alphas.Length + 1 }); }
        public static ConeDomain InDPowerCone(double[] alphas)
        { return new ConeDomain(QConeKey.InDPowCone, alphas, null); }

        /// <summary>
        /// One alpha becomes the two weights {alpha, 1 - alpha}; alpha 0.3 gives {0.3, 0.7}.
        /// </summary>
        public static ConeDomain InDPowerCone(double alpha, int[] dims)
        {
            double[] a = new double[] { alpha, 1.0 - alpha };
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InDPowCone, a, _dims);
        }
        /// <summary>
        /// Three columns per row match the two weights plus one, the same rule the array overload
        /// applies.
        /// </summary>
        public static ConeDomain InDPowerCone(double alpha, int m)
        { return new ConeDomain(QConeKey.InDPowCone, new double[] { alpha, 1.0 - alpha }, new int[] { m, 3 }); }
        public static ConeDomain InDPowerCone(double alpha)
        { return new ConeDomain(QConeKey.InDPowCone, new double[] { alpha, 1.0 - alpha }, null); }

        /// <summary>
        /// The primal power cone is built exactly as the InDPowerCone overloads above, only with
        /// the InPPowCone key.
        /// </summary>
        public static ConeDomain InPPowerCone(double[] alphas, int[] dims)
        {
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InPPowCone, alphas, _dims);
        }
        public static ConeDomain InPPowerCone(double[] alphas, int m)
        { return new ConeDomain(QConeKey.InPPowCone, alphas, new int[] { m, alphas.Length + 1 }); }
        public static ConeDomain InPPowerCone(double[] alphas)
        { return new ConeDomain(QConeKey.InPPowCone, alphas, null); }

        public static ConeDomain InPPowerCone(double alpha, int[] dims)
        {
            double[] a = new double[] { alpha, 1.0 - alpha };
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InPPowCone, a, _dims);
        }
        public static ConeDomain InPPowerCone(double alpha, int m)
        { return new ConeDomain(QConeKey.InPPowCone, new double[] { alpha, 1.0 - alpha }, new int[] { m, 3 }); }
        public static ConeDomain InPPowerCone(double alpha)
        { return new ConeDomain(QConeKey.InPPowCone, new double[] { alpha, 1.0 - alpha }, null); }

        /// <summary>
        /// The shape is copied for the same reason as in the power-cone overloads.
        /// </summary>
        public static ConeDomain InDExpCone(int[] dims)
        {
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InDExpCone, _dims);
        }
        /// <summary>
        /// Each of the m rows holds three members.
        /// </summary>
        public static ConeDomain InDExpCone(int m)
        { return new ConeDomain(QConeKey.InDExpCone, new int[] { m, 3 }); }
        public static ConeDomain InDExpCone()
        { return new ConeDomain(QConeKey.InDExpCone, null); }

        public static ConeDomain InPExpCone(int[] dims)
        {
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InPExpCone, _dims);
        }
        public static ConeDomain InPExpCone(int m)
        { return new ConeDomain(QConeKey.InPExpCone, new int[] { m, 3 }); }
        public static ConeDomain InPExpCone()
        { return new ConeDomain(QConeKey.InPExpCone, null); }

        public static ConeDomain InDGeoMeanCone(int[] dims)
        {
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InDGeoMeanCone, _dims);
        }
        /// <summary>
        /// m rows of n members; the one-argument form gives the one-axis shape {n}.
        /// </summary>
        public static ConeDomain InDGeoMeanCone(int m, int n)
        { return new ConeDomain(QConeKey.InDGeoMeanCone, new int[] { m, n }); }
        public static ConeDomain InDGeoMeanCone(int n)
        { return new ConeDomain(QConeKey.InDGeoMeanCone, new int[] { n }); }
        public static ConeDomain InDGeoMeanCone()
        { return new ConeDomain(QConeKey.InDGeoMeanCone, null); }

        public static ConeDomain InPGeoMeanCone(int[] dims)
        {
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InPGeoMeanCone, _dims);
        }
        public static ConeDomain InPGeoMeanCone(int m, int n)
        { return new ConeDomain(QConeKey.InPGeoMeanCone, new int[] { m, n }); }
        public static ConeDomain InPGeoMeanCone(int n)
        { return new ConeDomain(QConeKey.InPGeoMeanCone, new int[] { n }); }
        public static ConeDomain InPGeoMeanCone()
        { return new ConeDomain(QConeKey.InPGeoMeanCone, null); }

        /// <summary>
        /// Copies the shape like the other cone factories.
        /// </summary>
        public static ConeDomain InRotatedQCone(int[] dims)
        {
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InRotatedQCone, _dims);
        }
        /// <summary>
        /// Create a rotated m x n quadratic cone domain
        /// </summary>
        /// <param name="m">Number of cones</param>
        /// <param name="n">Number of elements of each cone</param>
        /// <returns>Domain object</returns>
        public static ConeDomain InRotatedQCone(int m, int n)
        { return new ConeDomain(QConeKey.InRotatedQCone, new int[] { m, n }); }

        /// <summary>
        /// Create a rotated 1 x n quadratic cone domain
        /// </summary>
        /// <param name="n">Number of elements in a quadratic cone</param>
        /// <returns>Domain object</returns>
        public static ConeDomain InRotatedQCone(int n)
        { return new ConeDomain(QConeKey.InRotatedQCone, new int[] { n }); }
        /// <summary>
        /// Create a scalable rotated quadratic cone domain
        /// </summary>
        /// <returns>An object representing the unbounded set</returns>
        public static ConeDomain InRotatedQCone()
        { return new ConeDomain(QConeKey.InRotatedQCone, null); }


        /// <summary>
        /// Copies the shape like the other cone factories.
        /// </summary>
        public static ConeDomain InQCone(int[] dims)
        {
            int[] _dims = new int[dims.Length];
            for (int i = 0; i < _dims.Length; ++i)
                _dims[i] = dims[i];
            return new ConeDomain(QConeKey.InQCone, _dims);
        }
        /// <summary>
        /// Create an m x n quadratic cone domain
        /// </summary>
        /// <param name="m">Number of cones</param>
        /// <param name="n">Number of elements of each cone</param>
        /// <returns>Domain object</returns>
        public static ConeDomain InQCone(int m, int n)
        { return new ConeDomain(QConeKey.InQCone, new int[] { m, n }); }
        /// <summary>
        /// Create a 1 x n quadratic cone domain
        /// </summary>
        /// <param name="n">Number of elements of a quadratic cone</param>
        /// <returns>Domain object</returns>
        public static ConeDomain InQCone(int n)
        { return new ConeDomain(QConeKey.InQCone, new int[] { n }); }
        /// <summary>
        /// Create scalable quadratic cone domain
        /// </summary>
        /// <returns>An object representing the unbounded set</returns>
        public static ConeDomain InQCone()
        { return new ConeDomain(QConeKey.InQCone, null); }


        public static ConeDomain InSVecPSDCone(int[] dims)
        { return new ConeDomain(QConeKey.InSVecPSDCone, dims); }
        /// <summary>
        /// Create a domain of d1 x d2 packed symmetric positive semidefinite matrices
        /// </summary>
        /// <param name="d1">Number of cones</param>
        /// <param name="d2">Number of elements of each cone</param>
        /// <returns>Domain object</returns>
        public static ConeDomain InSVecPSDCone(int d1, int d2)
        { return new ConeDomain(QConeKey.InSVecPSDCone, new int[] { d1, d2 }); }
        /// <summary>
        /// Create a 1 x n domain of packed symmetric positive semidefinite matrices
        /// </summary>
        /// <param name="n">Number of elements of a PSD cone</param>
        /// <returns>Domain object</returns>
        public static ConeDomain InSVecPSDCone(int n)
        { return new ConeDomain(QConeKey.InSVecPSDCone, new int[] { n }); }
        /// <summary>
        /// Create a scalable domain of packed symmetric positive semidefinite matrices
        /// </summary>
        /// <returns>Domain object</returns>
        public static ConeDomain InSVecPSDCone()
        { return new ConeDomain(QConeKey.InSVecPSDCone, null); }


        /// <summary>
        /// Arguments come as n then m, but the shape is {m,n,n} with cone axes 1 and 2. For
        /// example, IsTrilPSD(3,4) gives shape {4,3,3}, four 3 by 3 matrices.
        /// </summary>
        public static PSDDomain IsTrilPSD(int n, int m)
        { return new PSDDomain(PSDKey.IsTrilPSD, new int[] { m, n, n }, 1, 2); }
        /// <summary>
        /// Create an n x n positive semidefinite, column-lower triangular matrix domain
        /// </summary>
        /// <param name="n">Matrix dimension</param>
        /// <returns>Domain object</returns>
        public static PSDDomain IsTrilPSD(int n)
        { return new PSDDomain(PSDKey.IsTrilPSD, new int[] { n, n }, 0, 1); }
        /// <summary>
        /// Create a scalable positive semidefinite, column-lower triangular matrix domain.
        /// </summary>
        /// <returns>Domain object</returns>
        public static PSDDomain IsTrilPSD()
        { return new PSDDomain(PSDKey.IsTrilPSD); }


        /// <summary>
        /// Default cone axes for shape {m,n,n} are the last two, 1 and 2, giving the IsTrilPSD(n,m)
        /// layout under the IsSymPSD key.
        /// </summary>
        public static PSDDomain InPSDCone(int n, int m)
        { return new PSDDomain(PSDKey.IsSymPSD, new int[] { m, n, n }); }
        /// <summary>
        /// Create a domain of n x n symmetric, positive semidefinite matrices
        /// </summary>
        /// <param name="n">Matrix dimension</param>
        /// <returns>Domain object</returns>
        public static PSDDomain InPSDCone(int n)
        { return new PSDDomain(PSDKey.IsSymPSD, new int[] { n, n }); }
        /// <summary>
        /// Create a scalable domain of symmetric, positive semidefinite matrices.
        /// </summary>
        /// <returns>Domain object</returns>
        public static PSDDomain InPSDCone()
        { return new PSDDomain(PSDKey.IsSymPSD); }


        // ---------- Binary domains ------
        /// <summary>
        /// Create a scalable domain of binary elements.
        /// </summary>
        /// <returns>Domain object</returns>
        public static RangeDomain Binary()
        { return new RangeDomain(true, new double[] { 0.0 }, new double[] { 1.0 }, null).Integral(); }
        /// <summary>
        /// Create a domain of binary integer elements with the given shape.
        /// </summary>
        /// <param name="dims">Dimensions of the domain.</param>
        /// <returns>Domain object</returns>
        public static RangeDomain Binary(int[] dims)
        { return new RangeDomain(false, Filled(0.0, dims), Filled(1.0, dims), dims).Integral(); }
        /// <summary>
        /// Create a domain of m x n binary integer matrices
        /// </summary>
        /// <returns>Domain object</returns>
        public static RangeDomain Binary(int m, int n)
        { return Binary(new int[] { m, n }); }
        /// <summary>
        /// Create a domain of n binary integer elements
        /// </summary>
        /// <returns>Domain object</returns>
        public static RangeDomain Binary(int n)
        { return Binary(new int[] { n }); }

        public static RangeDomain InRange(Matrix lbm, Matrix ubm)
        { return MkRangedDomain(lbm, ubm); }
        public static RangeDomain InRange(double[,] lba, double[,] uba)
        { return MkRangedDomain(lba, uba); }
        /// <summary>
        /// The arrays are used as given and not checked here; finalization compares their lengths
        /// with dims.
        /// </summary>
        public static RangeDomain InRange(double[] lba, double[] uba, int[] dims)
        { return new RangeDomain(false, lba, uba, dims); }
        /// <summary>
        /// The scalar upper bound is repeated once for each lower bound.
        /// </summary>
        public static RangeDomain InRange(double[] lba, double ub, int[] dims)
        {
            double[] tmp = new double[lba.Length]; for (int i = 0; i < tmp.Length; ++i) tmp[i] = ub;
            return new RangeDomain(false, lba, tmp, dims);
        }
        /// <summary>
        /// The scalar lower bound is repeated once for each upper bound.
        /// </summary>
        public static RangeDomain InRange(double lb, double[] uba, int[] dims)
        {
            double[] tmp = new double[uba.Length]; for (int i = 0; i < tmp.Length; ++i) tmp[i] = lb;
            return new RangeDomain(false, tmp, uba, dims);
        }
        public static RangeDomain InRange(double lb, double ub, int[] dims)
        { return new RangeDomain(false, Filled(lb, dims), Filled(ub, dims), dims); }

        /// <summary>
        /// The shape is one axis as long as the lower bound array.
        /// </summary>
        public static RangeDomain InRange(double[] lba, double[] uba)
        { return new RangeDomain(false, lba, uba, new int[] { lba.Length }); }
        public static RangeDomain InRange(double[] lba, double ub)
        {
            double[] tmp = new double[lba.Length];
            for (int i = 0; i < tmp.Length; ++i) tmp[i] = ub;
            return new RangeDomain(false, lba, tmp, new int[] { lba.Length });
        }
        public static RangeDomain InRange(double lb, double[] uba)
        {
            double[] tmp = new double[uba.Length];
            for (int i = 0; i < tmp.Length; ++i) tmp[i] = lb;
            return new RangeDomain(false, tmp, uba, new int[] { uba.Length });
        }
        /// <summary>
        /// A scalable domain keeps one value each for lb and ub, broadcast to whatever shape it
        /// later takes.
        /// </summary>
        public static RangeDomain InRange(double lb, double ub)
        { return new RangeDomain(true, new double[] { lb }, new double[] { ub }, null); }


        /// <summary>
        /// A sparse matrix gives a sparse domain of its nonzeros.
        /// </summary>
        public static LinearDomain GreaterThan(Matrix mx)
        { return MkLinearDomain(RelationKey.GreaterThan, mx); }
        public static LinearDomain GreaterThan(double[] a1, int[] dims)
        { return new LinearDomain(RelationKey.GreaterThan, false,Utils.Tools.Arraycopy(a1), dims); }
        /// <summary>
        /// Elements are gathered in row-major order into a buffer that starts at 1024 and doubles
        /// when full. For a 3x500 array, the buffer grows to 2048 at k = 1024.
        /// </summary>
        public static LinearDomain GreaterThan(double[,] a2)
        {
            int k = 0;
            double[] acopy = new double[1024];
            for (int i = 0, n = a2.GetLength(0); i < n; ++i)
                for (int j = 0, m = a2.GetLength(1); j < m; ++j)
                {
                    if (k == acopy.Length)
                        { double[] tmp = new double[acopy.Length*2]; System.Array.Copy(acopy, 0, tmp, 0, acopy.Length); acopy = tmp; }
                    acopy[k] = a2[i, j]; ++k;
                }
            // The buffer is trimmed to exactly k values: 1500 in the example, and 0 for an array
            // with no elements.
            if (acopy.Length > k) { double[] tmp = new double[k];  System.Array.Copy(acopy, 0, tmp, 0, k);  acopy = tmp; }
            return new LinearDomain(RelationKey.GreaterThan, false, acopy, new int[] {a2.GetLength(0),a2.GetLength(1)} );
        }
        public static LinearDomain GreaterThan(double[] a1)
        { return new LinearDomain(RelationKey.GreaterThan, false,Utils.Tools.Arraycopy(a1), new int[] { a1.Length }); }
        /// <summary>
        /// The scalar is repeated once for each element of the shape, Prod(dims) times.
        /// </summary>
        public static LinearDomain GreaterThan(double b, int[] dims)
        {
            long size = Prod(dims);
            double[] tmp = new double[size]; for (long i = 0; i < size; ++i) tmp[i] = b;
            return new LinearDomain(RelationKey.GreaterThan, false, tmp, dims);
        }
        public static LinearDomain GreaterThan(double b, int m, int n)
        { return GreaterThan(b, new int[] { m, n }); }
        public static LinearDomain GreaterThan(double b, int n)
        {
            // Also expanded to n copies.
            double[] tmp = new double[n]; for (long i = 0; i < n; ++i) tmp[i] = b;
            return new LinearDomain(RelationKey.GreaterThan, false, tmp, new int[] { n });
        }
        /// <summary>
        /// A scalable domain stores the single bound.
        /// </summary>
        public static LinearDomain GreaterThan(double b)
        { return new LinearDomain(RelationKey.GreaterThan, true, new double[] { b }, null); }


        public static LinearDomain LessThan(Matrix mx)
        { return MkLinearDomain(RelationKey.LessThan, mx); }
        public static LinearDomain LessThan(double[] a1, int[] dims)
        { return new LinearDomain(RelationKey.LessThan, false,Utils.Tools.Arraycopy(a1), dims); }
        /// <summary>
        /// Uses the same growing-buffer flattening as GreaterThan over a two-dimensional array.
        /// </summary>
        public static LinearDomain LessThan(double[,] a2)
        {
            int k = 0;
            double[] acopy = new double[1024];
            for (int i = 0, n = a2.GetLength(0); i < n; ++i)
                for (int j = 0, m = a2.GetLength(1); j < m; ++j)
                {
                    if (k == acopy.Length)
                    { double[] tmp = new double[acopy.Length * 2]; System.Array.Copy(acopy, 0, tmp, 0, acopy.Length); acopy = tmp; }
                    acopy[k] = a2[i, j]; ++k;
                }
            if (acopy.Length > k) { double[] tmp = new double[k]; System.Array.Copy(acopy, 0, tmp, 0, k); acopy = tmp; }
            return new LinearDomain(RelationKey.LessThan, false, acopy, new int[] { a2.GetLength(0), a2.GetLength(1) });
        }
        public static LinearDomain LessThan(double[] a1)
        { return new LinearDomain(RelationKey.LessThan, false,Utils.Tools.Arraycopy(a1), new int[] { a1.Length }); }
        /// <summary>
        /// Filled repeats b once per element of dims.
        /// </summary>
        public static LinearDomain LessThan(double b, int[] dims)
        { return new LinearDomain(RelationKey.LessThan, false, Filled(b, dims), dims); }
        public static LinearDomain LessThan(double b, int m, int n)
        { return LessThan(b, new int[] { m, n }); }
        public static LinearDomain LessThan(double b, int n)
        { return LessThan(b, new int[] { n }); }
        public static LinearDomain LessThan(double b)
        { return new LinearDomain(RelationKey.LessThan, true, new double[] { b }, null); }


        public static LinearDomain EqualsTo(Matrix mx)
        { return MkLinearDomain(RelationKey.EqualsTo, mx); }
        public static LinearDomain EqualsTo(double[] a1, int[] dims)
        { return new LinearDomain(RelationKey.EqualsTo, false,Utils.Tools.Arraycopy(a1), dims); }
        /// <summary>
        /// Uses the same growing-buffer flattening as GreaterThan over a two-dimensional array.
        /// </summary>
        public static LinearDomain EqualsTo(double[,] a2)
        {
            int k = 0;
            double[] acopy = new double[1024];
            for (int i = 0, n = a2.GetLength(0); i < n; ++i)
                for (int j = 0, m = a2.GetLength(1); j < m; ++j)
                {
                    if (k == acopy.Length)
                    { double[] tmp = new double[acopy.Length * 2]; System.Array.Copy(acopy, 0, tmp, 0, acopy.Length); acopy = tmp; }
                    acopy[k] = a2[i, j]; ++k;
                }
            if (acopy.Length > k) { double[] tmp = new double[k]; System.Array.Copy(acopy, 0, tmp, 0, k); acopy = tmp; }
            return new LinearDomain(RelationKey.EqualsTo, false, acopy, new int[] { a2.GetLength(0), a2.GetLength(1) });
        }
        public static LinearDomain EqualsTo(double[] a1)
        { return new LinearDomain(RelationKey.EqualsTo, false,Utils.Tools.Arraycopy(a1), new int[] { a1.Length }); }
        public static LinearDomain EqualsTo(double b, int[] dims)
        { return new LinearDomain(RelationKey.EqualsTo, false, Filled(b, dims), dims); }
        public static LinearDomain EqualsTo(double b, int m, int n)
        { return EqualsTo(b, new int[] { m, n }); }
        public static LinearDomain EqualsTo(double b, int n)
        { return EqualsTo(b, new int[] { n }); }
        public static LinearDomain EqualsTo(double b)
        { return new LinearDomain(RelationKey.EqualsTo, true, new double[] { b }, null); }



        /// <summary>
        /// Free elements carry no bound array, so finalization skips bound-length checks; dims is
        /// copied into a new array.
        /// </summary>
        public static LinearDomain Unbounded(int[] dims)
        {
            int[] _dims = new int[dims.Length];
            for (int i = 0, k = dims.Length; i < k; ++i)
                _dims[i] = dims[i];
            return new LinearDomain(RelationKey.IsFree, false, null, _dims);

        }
        /// <summary>
        /// Create a (m x n) domain of unrestricted elements
        /// </summary>
        /// <param name="m">Number of rows</param>
        /// <param name="n">Number of columns</param>
        /// <returns>Domain object</returns>
        public static LinearDomain Unbounded(int m, int n)
        { return new LinearDomain(RelationKey.IsFree, false, null, new int[] { m, n }); }
        /// <summary>
        /// Create a (1 x n) domain of unrestricted elements
        /// </summary>
        /// <param name="n">Size of a vector</param>
        /// <returns>Domain object</returns>
        public static LinearDomain Unbounded(int n)
        { return new LinearDomain(RelationKey.IsFree, false, null, new int[] { n }); }
        /// <summary>
        /// Create a scalable domain of unrestricted elements
        /// </summary>
        /// <returns>Domain object</returns>
        public static LinearDomain Unbounded()
        { return new LinearDomain(RelationKey.IsFree, true, null, null); }
    }
}
