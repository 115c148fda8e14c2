/*
 * Holds range and linear domains as shape, bounds, optional sparsity pattern, integrality flag and
 * per-axis names. Builder methods such as Sparse, Integral, WithShape and WithNamesOnAxis change
 * the object they are called on and return it for chaining. Constructors store arrays without
 * checking them. Finalize_and_validate copies the domain and resolves its shape against a
 * requested one. It then sets Domsize to the product of the extents and Nelements to the pattern's
 * row count, or to Domsize when there is no pattern, and checks names, pattern entries and bound
 * lengths. The symmetric wrappers accept only a null or square two-axis shape.
 */
using System;

namespace evnerel.fusion
{
    public class SymmetricRangeDomain : RangeDomain
    {
        protected internal int Dim;
        /// <summary>
        /// After the base copy, the shape must be null or square with two axes. Shape {3,3} gives
        /// Dim 3, {3,4} or {3} throws, and a null shape gives Dim 0.
        /// </summary>
        protected internal SymmetricRangeDomain(RangeDomain other) : base(other)
        {
            if (Shape != null && (Shape.Length != 2 || Shape[0] != Shape[1])) { throw new evnerel.fusion.DimensionError("Only square domains can be symmetric"); }
            Dim = (Shape==null) ? 0 : Shape[0];
        }
    }

    public class RangeDomain
    {
        /// <summary>
        /// Becomes true through Integral, and the copy constructor carries it over; Binary relies
        /// on this flag for its 0..1 integer domains.
        /// </summary>
        protected internal bool Cardinal_flag;
        /// <summary>
        /// Product of the shape's extents, set during finalization; it stays 0 until then.
        /// </summary>
        protected internal long Domsize;
        protected internal bool Scalable;
        /// <summary>
        /// Number of stored elements: the pattern's row count when sparse, otherwise Domsize, and
        /// also 0 before finalization.
        /// </summary>
        protected internal long Nelements;
        /// <summary>
        /// One name array per axis; an axis without names holds null.
        /// </summary>
        protected internal string[][] Indexnames;
        protected internal double[] Ub;
        protected internal double[] Lb;
        /// <summary>
        /// One row per stored element and one column per axis, each entry an index along that axis.
        /// </summary>
        protected internal int[,] Sparsity;
        protected internal bool Empty;
        protected internal int[] Shape;

        public virtual SymmetricRangeDomain Symmetric()
        {
            return new SymmetricRangeDomain(this);
        }

        protected internal RangeDomain(bool scalable, double[] lb, double[] ub, int[] dims) : this(scalable, lb, ub, dims, null, 1) { }
        protected internal RangeDomain(bool scalable, double[] lb, double[] ub, int[] dims, int[,] sp) : this(scalable, lb, ub, dims, sp, 1) { }
        /// <summary>
        /// All arrays are kept by reference and nothing is checked here; shape, bound and pattern
        /// consistency is enforced only by finalization.
        /// </summary>
        protected internal RangeDomain(bool scalable, double[] lb, double[] ub, int[] dims, int[,] sp, int steal)
        {
            Cardinal_flag = false;
            Shape = (dims);
            Sparsity = null;
            Scalable = (scalable);
            Ub = (ub);
            Lb = (lb);
            Sparsity = (sp);
            Empty = false;
            Indexnames = null;
            Domsize = 0; Nelements = 0;
        }

        /// <summary>
        /// Bound, shape and pattern arrays are shared with other, but the outer Indexnames array is
        /// new. Setting a name list on an axis of the copy therefore does not reach the original.
        /// </summary>
        protected internal RangeDomain(RangeDomain other)
        {
            Cardinal_flag = other.Cardinal_flag;
            Sparsity = other.Sparsity;
            Scalable = other.Scalable;
            Shape = other.Shape;
            Ub = other.Ub;
            Lb = other.Lb;
            Domsize = other.Domsize;
            Nelements = other.Nelements;
            Empty = other.Empty;
            Indexnames = (other.Indexnames != null) ? new String[(other.Indexnames).Length - 0][] : null;
            if ((other.Indexnames != null))
                for (var _i1 = 0; _i1 < (other.Indexnames).Length - 0; ++_i1)
                  Indexnames[_i1] = other.Indexnames[_i1 + 0];
            
        }

        /// <summary>
        /// The pattern is copied element by element, so later changes to the caller's array do not
        /// reach the domain. Its entries are checked against the shape only at finalization.
        /// </summary>
        public virtual RangeDomain Sparse(int[,] sparsity)
        {
            Sparsity = new int[sparsity.GetLength(0),sparsity.GetLength(1)];
            for (var _i2 = 0; _i2 < sparsity.GetLength(0); ++_i2)
                for (var _i3 = 0; _i3 < sparsity.GetLength(1); ++_i3)
                    Sparsity[_i2, _i3] = sparsity[_i2, _i3];
            
            return this;
        }


        /// <summary>
        /// Each index becomes a one-column row; for example, {0,4} gives rows (0) and (4).
        /// Finalization requires the column count to equal the rank, so this form fits one-axis
        /// shapes.
        /// </summary>
        public virtual RangeDomain Sparse(int[] sparsity)
        {
            Sparsity = new int[sparsity.Length,1];
            for (var _i4 = 0; _i4 < sparsity.Length; ++_i4)
                Sparsity[_i4, 0] = sparsity[_i4];
            
            return this;
        }


        /// <summary>
        /// Marks the domain empty and drops any pattern set before.
        /// </summary>
        public virtual RangeDomain Sparse()
        {
            Empty = true;
            Sparsity = null;
            return this;
        }


        public virtual RangeDomain Integral()
        {
            Cardinal_flag = true;
            return this;
        }


        /// <summary>
        /// Replaces the shape without comparing it with the bound lengths; a mismatch throws later
        /// during finalization.
        /// </summary>
        public virtual RangeDomain WithShape(int dim0, int dim1, int dim2)
        {
            Shape = new int[]{dim0, dim1, dim2};
            return (this);
        }


        public virtual RangeDomain WithShape(int dim0, int dim1)
        {
            Shape = new int[]{dim0, dim1};
            return (this);
        }


        public virtual RangeDomain WithShape(int dim0)
        {
            Shape = new int[]{dim0};
            return (this);
        }


        /// <summary>
        /// The given array itself is stored, so later changes the caller makes to it show in Shape.
        /// </summary>
        public virtual RangeDomain WithShape(int[] shp)
        {
            Shape = (shp);
            return (this);
        }

        /// <summary>
        /// The outer array is created or grown to at least axis + 1 entries, keeping existing axes,
        /// and then a fresh copy of names is stored at axis. For example, with names on axis 0
        /// only, a call for axis 2 gives three entries: axis 0 kept, axis 1 null, axis 2 new.
        /// </summary>
        public virtual RangeDomain WithNamesOnAxis(String[] names, int axis)
        {
            if (Indexnames == null)
            {
                Indexnames = new string[axis + 1][];
                Indexnames[axis] = new string[names.Length - 0];
                for(var _i5 = 0; _i5 < names.Length - 0; ++_i5)
                    Indexnames[axis][_i5] = names[_i5];
            }
            else { }
            if (Indexnames.Length < axis + 1)
            {
                String[][] tmp = new String[axis + 1][];
                for(var _i6 = 0; _i6 < Indexnames.Length; ++_i6)
                    tmp[_i6] = Indexnames[_i6];
                Indexnames = tmp;
            }
            else { }

            var _tmp21 = new string[names.Length - 0];
            for(var _i9 = 0; _i9 < names.Length - 0; ++_i9)
                _tmp21[_i9] = names[_i9 + 0];
            Indexnames[axis] = _tmp21;

            return this;

        }

        /// <summary>
        /// A scalable domain matches any shape; a fixed one needs the same rank and the same extent
        /// on every axis.
        /// </summary>
        protected internal virtual bool Match_shape(int[] shp)
        {
            if (Scalable) return true;
            if (Shape.Length != shp.Length) return false;
            for(var _i7 = 0; _i7 != Shape.Length; ++_i7) if (Shape[_i7] != shp[_i7]) { return false; }
            return true;
        }

        /// <summary>
        /// Resolves the shape first, because Domsize, the name checks and the pattern checks all
        /// read the resolved Shape.
        /// </summary>
        void Finalize_and_validate_inplace(int[] shp)
        {
            Domsize = 1;
            if (Scalable)
            {
                // For a scalable domain the given shape replaces any stored one; with neither it
                // becomes a scalar with Domsize 1.
                if (shp != null)
                    Shape = shp;
                else if (Shape == null)
                    Shape = new int[0];
                // An empty shape leaves Domsize at 1, which is a single scalar element.
                for(var _i8 = 0; _i8 != Shape.Length; ++_i8) Domsize *= Shape[_i8];

                
            }
            else
            {
                // A fixed domain keeps its own shape, and a given shp must match it.
                if (shp != null)
                {
                    // A fixed shape must be repeated exactly. For example, {2,3} against a stored
                    // {3,2} throws even though both hold six elements.
                    if (shp.Length != Shape.Length) { throw new evnerel.fusion.DimensionError("Conflicting shape definitions"); }
                    for(var _i9 = 0; _i9 != shp.Length; ++_i9) { if (shp[_i9] != Shape[_i9]) { throw new evnerel.fusion.DimensionError("Conflicting shape definitions"); } }
                    for(var _i10 = 0; _i10 != Shape.Length; ++_i10) Domsize *= Shape[_i10];
                }
                else { for(var _i10 = 0; _i10 != Shape.Length; ++_i10) Domsize *= Shape[_i10]; }


            }
            // There may be fewer name lists than axes, but each list that is present must name
            // every position on its axis.
            if (Indexnames != null)
            {
                if (Indexnames.Length > Shape.Length) { throw new evnerel.fusion.DimensionError("Index names do not match shape"); }
                for(var _i11 = 0; _i11 != Indexnames.Length; ++_i11) { if (Indexnames[_i11] != null && Indexnames[_i11].Length != Shape[_i11]) { throw new evnerel.fusion.DimensionError("Index names do not match shape"); } }

            }
            else { }
            if (Sparsity != null)
            {
                Nelements = Sparsity.GetLength(0);
                if (Shape.Length != Sparsity.GetLength(1)) { throw new evnerel.fusion.DimensionError("Mismatching shape and sparsity pattern"); }
                // Every pattern entry must be a valid index on its axis; with shape {2,3}, a row
                // (1,3) throws because 3 is not below 3.
                for(var _i12 = 0; _i12 != Nelements; ++_i12) { for(var _i13 = 0; _i13 != Sparsity.GetLength(1); ++_i13) { if (Sparsity[_i12, _i13] < 0 || Sparsity[_i12, _i13] >= Shape[_i13]) { throw new evnerel.fusion.DimensionError("Sparsity pattern entry is out of bounds"); } } }
                // Fixed sparse domains need one bound value per pattern row; scalable ones keep
                // their single broadcast value.
                if (!Scalable && Lb != null && Lb.LongLength != Nelements) { throw new evnerel.fusion.DimensionError("Sparsity pattern does not match bound"); }
                if (!Scalable && Ub != null && Ub.LongLength != Nelements) { throw new evnerel.fusion.DimensionError("Sparsity pattern does not match bound"); }

            }
            else
            {
                // Without a pattern every element is stored, so a fixed shape {2,3} needs bound
                // arrays of length 6.
                Nelements = Domsize;
                if (Lb != null && !Scalable)
                {
                    if (Lb.Length != Nelements) { throw new evnerel.fusion.DimensionError("Domain bound does not match shape"); }
                }
                else { }
                if (Ub != null && !Scalable)
                {
                    if (Ub.Length != Nelements) { throw new evnerel.fusion.DimensionError("Domain bound does not match shape"); }
                }
                else { }


            }

        }

        /// <summary>
        /// Works on a copy, so Shape, Domsize and Nelements are assigned there and the same domain
        /// can be finalized against different shapes.
        /// </summary>
        protected internal virtual RangeDomain Finalize_and_validate(int[] shp)
        {
            var d = new RangeDomain(this);
            d.Finalize_and_validate_inplace(shp);
            return d;
        }

    }

    /// <summary>
    /// Wraps a LinearDomain, kept in Dom, and copies its shape, key, integrality flag and pattern
    /// into its own fields.
    /// </summary>
    public class SymmetricLinearDomain
    {
        protected internal bool Cardinal_flag;
        protected internal int[,] Sparsity;
        protected internal RelationKey Key;
        protected internal int[] Shape;
        protected internal LinearDomain Dom;
        protected internal int Dim;
        /// <summary>
        /// Follows the same square-shape rule as SymmetricRangeDomain: a null shape gives Dim 0,
        /// and any shape that is not n by n throws.
        /// </summary>
        protected internal SymmetricLinearDomain(LinearDomain other)
        {
            Dom = other;
            Shape = other.Shape;
            Key = other.Key;
            Cardinal_flag = other.Cardinal_flag;
            Sparsity = other.Sparsity;
            if (Shape != null && (Shape.Length != 2 || Shape[0] != Shape[1])) { throw new evnerel.fusion.DimensionError("Only square domains can be symmetric"); }
            Dim = (Shape==null) ? 0 : Shape[0];
        }

        /// <summary>
        /// Changes only this wrapper's Sparsity; the pattern of the wrapped Dom stays as it was.
        /// </summary>
        public virtual SymmetricLinearDomain Sparse(int[,] sparsity)
        {
            Sparsity = new int[sparsity.GetLength(0),sparsity.GetLength(1)];
            for (var _i2 = 0; _i2 < sparsity.GetLength(0); ++_i2)
                for (var _i3 = 0; _i3 < sparsity.GetLength(1); ++_i3)
                    Sparsity[_i2, _i3] = sparsity[_i2, _i3];
            
            return this;
        }


        public virtual SymmetricLinearDomain Sparse(int[] sparsity)
        {
            Sparsity = new int[sparsity.Length,1];
            for (var _i4 = 0; _i4 < sparsity.Length; ++_i4)
                Sparsity[_i4, 0] = sparsity[_i4];
            
            return this;
        }


        public virtual SymmetricLinearDomain Integral()
        {
            Cardinal_flag = true;
            return this;
        }


        /// <summary>
        /// Compares each entry of shp with the entry at the same position in Shape.
        /// </summary>
        protected internal virtual bool Match_shape(int[] shp)
        {
            for(var _i5 = 0; _i5 != shp.Length; ++_i5) if (shp[_i5] != Shape[_i5]) { return false; }
            return true;
        }
    }

    public class LinearDomain
    {
        protected internal long Nelements;
        protected internal long Domsize;
        protected internal string[][] Indexnames;
        protected internal bool Empty;
        protected internal bool Scalable;
        protected internal int[,] Sparsity;
        protected internal bool Cardinal_flag;
        protected internal RelationKey Key;
        /// <summary>
        /// Right-hand side of the relation in Key: one value per stored element, a single value
        /// when scalable, or null for free domains.
        /// </summary>
        protected internal double[] Bnd;
        protected internal int[] Shape;

        protected internal LinearDomain(RelationKey k, bool scalable, double[] rhs, int[] dims) : this(k, scalable, rhs, dims, null, 1) { }
        /// <summary>
        /// Stores the arguments by reference without checks; Domsize and Nelements stay 0 until
        /// finalization.
        /// </summary>
        protected internal LinearDomain(RelationKey k, bool scalable, double[] rhs, int[] dims, int[,] sp, int steal)
        {
            Scalable = scalable;
            Shape = (dims);
            Key = (k);
            Bnd = (rhs);
            Sparsity = (sp);
            Cardinal_flag = false;
            Empty = false;
            Indexnames = null;
            Domsize = 0; Nelements = 0;
        }

        /// <summary>
        /// Shares every array with other, including the outer Indexnames array.
        /// </summary>
        protected internal LinearDomain(LinearDomain other)
        {
            Scalable = other.Scalable;
            Nelements = other.Nelements;
            Domsize = other.Domsize;
            Shape = other.Shape;
            Key = other.Key;
            Bnd = other.Bnd;
            Sparsity = other.Sparsity;
            Cardinal_flag = other.Cardinal_flag;
            Empty = other.Empty;
            Indexnames = other.Indexnames;
        }

        public virtual SymmetricLinearDomain Symmetric()
        {
            return new SymmetricLinearDomain(this);
        }

        /// <summary>
        /// Clearing Empty cancels an earlier Sparse() call, so the new pattern takes effect.
        /// </summary>
        public virtual LinearDomain Sparse(int[,] sparsity)
        {
            Sparsity = new int[sparsity.GetLength(0),sparsity.GetLength(1)];
            Empty = false;
            for (var _i6 = 0; _i6 < sparsity.GetLength(0); ++_i6)
                for (var _i7 = 0; _i7 < sparsity.GetLength(1); ++_i7)
                    Sparsity[_i6, _i7] = sparsity[_i6, _i7];
            
            return this;
        }


        public virtual LinearDomain Sparse(int[] sparsity)
        {
            Sparsity = new int[sparsity.Length,1];
            Empty = false;
            for (var _i8 = 0; _i8 < sparsity.Length; ++_i8)
                Sparsity[_i8, 0] = sparsity[_i8];
            
            return this;
        }


        /// <summary>
        /// Marks the domain empty and drops any pattern set before.
        /// </summary>
        public virtual LinearDomain Sparse()
        {
            Empty = true;
            Sparsity = null;
            return this;
        }


        public virtual LinearDomain Integral()
        {
            Cardinal_flag = true;
            return this;
        }


        public virtual LinearDomain WithShape(int dim0, int dim1, int dim2)
        {
            Shape = new int[]{dim0, dim1, dim2};
            return (this);
        }


        public virtual LinearDomain WithShape(int dim0, int dim1)
        {
            Shape = new int[]{dim0, dim1};
            return (this);
        }


        public virtual LinearDomain WithShape(int dim0)
        {
            Shape = new int[]{dim0};
            return (this);
        }


        public virtual LinearDomain WithShape(int[] shp)
        {
            Shape = (shp);
            return (this);
        }

        /// <summary>
        /// Creates or grows the outer name array to at least axis + 1 entries, keeping existing
        /// axes, then stores a fresh copy of names at axis.
        /// </summary>
        public virtual LinearDomain WithNamesOnAxis(String[] names, int axis)
        {
            if (Indexnames == null)
            {
                Indexnames = new string[axis + 1][];
                Indexnames[axis] = new string[names.Length - 0];
                for(var _i9 = 0; _i9 < names.Length - 0; ++_i9)
                    Indexnames[axis][_i9] = names[_i9];
            }
            else { }
            if (Indexnames.Length < axis + 1)
            {
                String[][] tmp = new String[axis + 1][];
                for(var _i10 = 0; _i10 < Indexnames.Length; ++_i10)
                    tmp[_i10] = Indexnames[_i10];
                Indexnames = tmp;
            }
            else { }

            var _tmp35 = new string[names.Length - 0];
            for(var _i13 = 0; _i13 < names.Length - 0; ++_i13)
                _tmp35[_i13] = names[_i13 + 0];
            Indexnames[axis] = _tmp35;

            return this;

        }

        /// <summary>
        /// A scalable domain matches any shape; for a fixed one, each entry of shp must equal the
        /// stored extent at the same position.
        /// </summary>
        protected internal virtual bool Match_shape(int[] shp)
        {
            if (!Scalable)
                for(var _i11 = 0; _i11 != shp.Length; ++_i11) { if (shp[_i11] != Shape[_i11]) { return false; } }
            else { }
            return true;
        }

        /// <summary>
        /// Unlike RangeDomain, a scalable linear domain keeps any shape it already has and ignores
        /// shp. Index names are also padded to the full rank here.
        /// </summary>
        void Finalize_and_validate_inplace(int[] shp)
        {

            if (Scalable)
            {
                if (Shape == null)
                {
                    // A scalable domain with a pattern has no shape to check the pattern against,
                    // so shp must supply one.
                    if (Sparsity != null && shp == null) { throw new evnerel.fusion.DimensionError("Sparse domain requires a fixed shape"); }
                    if (shp != null)
                        Shape = shp;
                    else
                        Shape = new int[0];
                }
                else { }
            }
            else
            {
                if (shp != null)
                {
                    // A fixed shape must be repeated exactly, axis by axis.
                    if (shp.Length != Shape.Length) { throw new evnerel.fusion.DimensionError("Conflicting shape definitions"); }
                    for(var _i12 = 0; _i12 != shp.Length; ++_i12) { if (shp[_i12] != Shape[_i12]) { throw new evnerel.fusion.DimensionError("Conflicting shape definitions"); } }
                }
                else { }
            }
            if (Indexnames != null)
            {
                if (Indexnames.Length > Shape.Length) { throw new evnerel.fusion.DimensionError("Index names do not match shape"); }
                for(var _i13 = 0; _i13 != Indexnames.Length; ++_i13) { if (Indexnames[_i13] != null && Indexnames[_i13].Length != Shape[_i13]) { throw new evnerel.fusion.DimensionError("Index names do not match shape"); } }
                    
                // Missing trailing axes are filled with null. For example, one name list on a
                // rank-3 shape becomes three entries, the last two null.
                if (Indexnames.Length < Shape.Length)
                {
                    String[][] tmp = new String[Shape.Length][];
                    for(var _i14 = 0; _i14 != Indexnames.Length; ++_i14) { tmp[_i14] = Indexnames[_i14]; }
                    Indexnames = tmp;

                }
                else { }


            }
            else { }
            Domsize = 1;
            // An empty shape leaves Domsize at 1.
            for(var _i15 = 0; _i15 != Shape.Length; ++_i15) Domsize *= Shape[_i15];

            if (Sparsity != null)
            {
                Nelements = Sparsity.GetLength(0);
                if (Shape.Length != Sparsity.GetLength(1)) { throw new evnerel.fusion.DimensionError("Mismatching shape and sparsity pattern"); }
                    
                // Each pattern entry must be a valid index on its axis; with shape {4}, the row
                // (4) throws.
                for(var _i16 = 0; _i16 != Nelements; ++_i16) { for(var _i17 = 0; _i17 != Sparsity.GetLength(1); ++_i17) { if (Sparsity[_i16, _i17] < 0 || Sparsity[_i16, _i17] >= Shape[_i17]) { throw new evnerel.fusion.DimensionError("Sparsity pattern entry is out of bounds"); } } }

                // Fixed sparse domains need one bound per pattern row; a null Bnd, as for free
                // domains, skips the check.
                if (!Scalable && Bnd != null && Bnd.LongLength != Nelements) { throw new evnerel.fusion.DimensionError("Sparsity pattern does not match bound"); }
            }
            else
            {
                Nelements = Domsize;
                // Without a pattern every element is stored, so a fixed bound array must have
                // length Domsize; scalable and free domains skip the check.
                if (Bnd != null && !Scalable)
                {
                    if (Bnd.Length != Nelements) { throw new evnerel.fusion.DimensionError("Domain bound does not match shape"); }
                }
                else { }

            }

        }

        /// <summary>
        /// Finalizes a copy, so the shape and sizes it resolves do not change this domain.
        /// </summary>
        protected internal virtual LinearDomain Finalize_and_validate(int[] shp)
        {
            var d = new LinearDomain(this); d.Finalize_and_validate_inplace(shp); return d;
        }
    }
}
