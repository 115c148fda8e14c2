using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    /// <summary>
    /// Represents a variable which is a symmetric positive semidefinite
    /// matrix in a set of symmetric positive semidefinite matrices which
    /// together form a block diagonal matrix.
    /// </summary>
    public class PSDVariable : ModelVariable
    {
        /// <summary>
        /// Symmetric PSD matrix block; its two matrix dimensions are conedim1 and conedim2 within
        /// shape.
        /// </summary>
        Model Model;
        readonly bool Names_flushed;
        readonly int[] Barvaridxs;
        int Conedim2;
        int Conedim1;
        int[] Shape;
        readonly string Name;

        /**
         * Table of native indexes.  All elements of a ragged array is
         * shown in the table; lower diagonal elemnts are given the same
         * index as undeflying variables
         */
        long[] Nativeidxs;

        int Varid;

        PSDVariable(PSDVariable v, Model m)
            : base(v, m)
        {
            this.Varid=v.Varid;
            this.Nativeidxs=v.Nativeidxs;
            this.Name=v.Name;
            this.Shape=v.Shape;
            this.Conedim1=v.Conedim1;
            this.Conedim2=v.Conedim2;
            // Names_flushed is reset rather than copied, so the clone starts unflushed.
            this.Names_flushed = false;
            this.Model=m;
            this.Barvaridxs=v.Barvaridxs;
        }

        protected internal PSDVariable(Model model, string name, int varid,
                                       int[] shape, int conedim1, int conedim2, int[] barvaridxs,
                                       long[]nativeidxs)
            : base(model, name, shape, varid, null, Fullnativeidxs(shape, conedim1, conedim2, nativeidxs))
        {
            this.Varid = varid;
            this.Nativeidxs = nativeidxs;
            this.Name = name;

            this.Shape = shape;
            this.Conedim1 = conedim1;
            this.Conedim2 = conedim2;
            this.Names_flushed = false;
            this.Model = model;

            this.Barvaridxs = barvaridxs;
        }
        protected internal override void FlushNames()
        {
        }
        public override string ToString()
        {
            StringBuffer sb = new StringBuffer();

            sb.A("PSDVariable(");
            if (Name.Length > 0)
                sb.A("'").A(Name).A("',");

            sb.A(Shape[0]);
            for (int i = 1, rank = Shape.Length; i < rank; ++i)
                sb.A(",").A(Shape[i]);
            sb.A(")");
            return sb.ToString();
        }

        /// <summary>
        /// Print an element description of the symmetric matrix.
        /// </summary>
        public virtual StringBuffer ElementDesc(long index, StringBuffer sb)
        {
            ElementName(index, sb);
            sb.A(" : element in positive semidefinite cone");
            return sb;
        }

        protected internal override ModelVariable Clone(Model m)
        {
            return new PSDVariable(this, m);
        }

        /// <summary>
        /// Fills in the remaining elements of the ragged array
        /// of native variable indexes. The operand is assumed to be
        /// an upper triangular array.
        /// </summary>
        static private long[] Fullnativeidxs(int[] shape, int conedim1, int conedim2, long[] nativeidxs)
        {
            // The shape is read as d0 x bsize x d1 x m x d2, where bsize and m are the two matrix
            // axes in ascending position order.
            int rank = shape.Length;

            // The order of conedim1 and conedim2 is normalised so firstmat is always the smaller
            // axis.
            bool transpose = conedim1 < conedim2;
            int firstmat = transpose ? conedim1 : conedim2;
            int secondmat = transpose ? conedim2 : conedim1;

            int d0 = 1;
            for (int i = 0; i < firstmat; ++i) d0 *= shape[i];

            int bsize = shape[firstmat];

            int d1 = 1;
            for (int i = firstmat + 1; i < secondmat; ++i) d1 *= shape[i];

            int m = shape[secondmat];

            int d2 = 1;
            for (int i = secondmat + 1; i < rank; ++i) d2 *= shape[i];

            // Row-major length; for example, shape {2,3,3} with the matrix on axes 1,2 gives
            // 2*3*1*3*1 = 18.
            int len = d0 * bsize * d1 * m * d2;

            long[] ret = new long[len];
            // s0..s3 are the row-major strides of the d2, m, d1 and bsize axes.
            int s0 = d2;
            int s1 = s0 * m;
            int s2 = s1 * d1;

            int s3 = s2 * bsize;

            for (int i = 0, idx = 0; i < d0; ++i)
                for (int kk = 0; kk < m; ++kk)
                    for (int j = 0; j < d1; ++j)
                        for (int l = kk; l < bsize; ++l)
                            for (int t = 0; t < d2; ++t)
                            {
                                // The same entry is written to both (l,kk) and (kk,l), so mirrored
                                // positions share one native index; on the diagonal both writes
                                // hit the same slot.
                                ret[i * s3 + l * s2 + j * s1 + kk * s0 + t] = -(nativeidxs[idx] + 1);
                                ret[i * s3 + kk * s2 + j * s1 + l * s0 + t] = -(nativeidxs[idx] + 1);
                                ++idx;
                            }
            return ret;
        }
    }
}
