/*
 * Represents a positive semidefinite constraint whose native indexes cover only one triangle of
 * each symmetric matrix slice. Before calling the base class, the constructor expands them through
 * Computenidxs into one native index for each element of the full shape, while its own field keeps
 * the compact array. The copy constructor and Clone rebind an instance to another model and share
 * the array references.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
    /// <summary>
    /// Constraint type representing a positive semidefinite constraint.
    /// </summary>
    public class PSDConstraint : ModelConstraint
    {
        private bool Names_flushed;
        private int Conedim1;
        private int Conedim0;
        private int[] Shape;
        private string Name;
        private long[] Slackidxs;
        private int[] Nativeidxs;
        private int Conid;

        protected internal PSDConstraint(PSDConstraint c, Model m) : base(c, m)
        {
            Conid = c.Conid;
            Name = c.Name;
            Shape = c.Shape;
            Slackidxs = c.Slackidxs;
            Nativeidxs = c.Nativeidxs;
            Names_flushed = c.Names_flushed;
            Conedim0 = c.Conedim0;
            Conedim1 = c.Conedim1;
        }

        protected internal PSDConstraint(Model model, string name, int conid, int[] shape, int conedim0, int conedim1, long[] slackidxs,
            int[] nativeidxs) : base(model, name, shape, Computenidxs(shape, conedim0, conedim1, nativeidxs), conid)
        {
            Conid = conid;
            Nativeidxs = nativeidxs;
            Slackidxs = slackidxs;
            Name = name;
            Shape = shape;
            Conedim0 = conedim0;
            Conedim1 = conedim1;

            Names_flushed = false;
        }

        public override string ToString()
        {
            throw new UnimplementedError("PSDConstraint.toString not implemented");
        }

        protected internal override ModelConstraint Clone(Model m)
        {
            return new PSDConstraint(this, m);
        }

        private static int[] Computenidxs(int[] shape, int d0, int d1, int[] nativeidxs)
        {
            int d = shape.Length;
            // The two cone dimensions pick the matrix axes: k is the smaller and l the larger, and
            // transpose records whether d0 came first, which selects the triangle that is read in
            // order below.
            bool transpose = d0 < d1;
            int k = transpose ? d0 : d1;
            int l = transpose ? d1 : d0;
            // sl5 views the shape as five blocks: the product of the extents before k, shape[k],
            // the product between k and l, shape[l], and the product after l; f5 holds their
            // row-major strides.
            int[] sl5 = { 1, 1, 1, 1, 1 };
            int[] f5 = new int[5];

            int n = 1;
            for (int i = 0; i < shape.Length; ++i) n *= shape[i];
            for (int i = 0; i < k; ++i) sl5[0] *= shape[i];
            sl5[1] = shape[k];
            for (int i = k + 1; i < l; ++i) sl5[2] *= shape[i];
            sl5[3] = shape[l];
            for (int i = l + 1; i < d; ++i) sl5[4] *= shape[i];
            f5[4] = 1;
            // Example: shape {2,2} with d0 0 and d1 1 gives sl5 {1,2,1,2,1} and f5 {4,2,2,1,1}.
            for (int i = 1; i < 5; ++i) f5[5 - i - 1] = f5[5 - i] * sl5[5 - i];
            int[] nidxs = new int[n];
            int nnz = 0;
            // Each native index is written both to an element and to its mirror across the k and l
            // axes, so per slice k(k+1)/2 native indexes fill all k*k entries; the example above
            // gives nidxs {n0, n1, n1, n2}. The i3 loop is bounded by sl5[1], so it relies on
            // shape[k] equal to shape[l].
            if (transpose)
            {
                for (int i0 = 0; i0 < sl5[0]; ++i0)
                    for (int i1 = 0; i1 < sl5[1]; ++i1)
                        for (int i2 = 0; i2 < sl5[2]; ++i2)
                            for (int i3 = i1; i3 < sl5[1]; ++i3)
                                for (int i4 = 0; i4 < sl5[4]; ++i4)
                                {
                                    nidxs[i0 * f5[0] + i1 * f5[1] + i2 * f5[2] + i3 * f5[3] + i4 * f5[4]] = nativeidxs[nnz];
                                    nidxs[i0 * f5[0] + i3 * f5[1] + i2 * f5[2] + i1 * f5[3] + i4 * f5[4]] = nativeidxs[nnz];
                                    ++nnz;
                                }
            }
            else
            {
                // Here i3 runs up to and including i1, which is the other triangle; with d0 1 and
                // d1 0, the same 2-by-2 example again yields {n0, n1, n1, n2}.
                for (int i0 = 0; i0 < sl5[0]; ++i0)
                    for (int i1 = 0; i1 < sl5[1]; ++i1)
                        for (int i2 = 0; i2 < sl5[2]; ++i2)
                            for (int i3 = 0; i3 <= i1; ++i3)
                                for (int i4 = 0; i4 < sl5[4]; ++i4)
                                {
                                    nidxs[i0 * f5[0] + i1 * f5[1] + i2 * f5[2] + i3 * f5[3] + i4 * f5[4]] = nativeidxs[nnz];
                                    nidxs[i0 * f5[0] + i3 * f5[1] + i2 * f5[2] + i1 * f5[3] + i4 * f5[4]] = nativeidxs[nnz];
                                    ++nnz;
                                }
            }
            return nidxs;
        }
    }

}
