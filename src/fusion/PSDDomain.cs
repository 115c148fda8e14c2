/*
 * Describes a positive semidefinite domain by its shape, two cone axes and optional per-axis index
 * names. The two cone axes must have the same extent; together they index a square matrix, and any
 * other axis counts separate matrices. A constructor given a shape checks the cone axes at once.
 * The shapeless constructor leaves AxisIsSet false, so finalization picks the last two axes. Axis
 * can replace the cone axes before or after a shape exists. Finalize_and_validate works on a copy:
 * it merges a requested shape with the stored one, then checks the rank, the cone axes and the
 * index names.
 */
using System;

namespace evnerel.fusion
{
    public sealed class PSDDomain
    {
        protected internal string[][] Indexnames;
        protected internal bool AxisIsSet;
        protected internal int Conedim2;
        protected internal int Conedim1;
        protected internal PSDKey Key;
        protected internal int[] Shape;

        /// <summary>
        /// Every condition is checked in one test after the fields are set. Both axes must lie
        /// inside the shape and differ, and their extents must match. For example, shape {4,3,3}
        /// with axes 1 and 2 passes, while {4,3,5} throws.
        /// </summary>
        protected internal PSDDomain(PSDKey k, int[] shp, int conedim1, int conedim2)
        {
            AxisIsSet = true;
            Shape = shp;
            Key = k;
            Conedim1 = conedim1;
            Conedim2 = conedim2;
            Indexnames = null;

            if (Shape.Length <= conedim1 || Shape.Length <= conedim2 || conedim1 < 0 || conedim2 < 0 || conedim1 == conedim2 || Shape[conedim1] != Shape[conedim2]) { throw new evnerel.fusion.DimensionError("Mismatching shape or cone dimensions"); }
        }
        /// <summary>
        /// The cone axes default to the last two. For shape {4,5,5} they are 1 and 2. A one-element
        /// shape gives axis -1, which the chained constructor rejects.
        /// </summary>
        protected internal PSDDomain(PSDKey k, int[] shp) : this(k, shp, shp.Length - 2, shp.Length - 1)
        {

        }
        /// <summary>
        /// With no shape, the cone axes stay 0 and 0 and AxisIsSet stays false. Finalization then
        /// replaces them with the last two axes of the shape it receives.
        /// </summary>
        protected internal PSDDomain(PSDKey k)
        {
            Key = k;
            Shape = null;
            Conedim1 = 0;
            Conedim2 = 0;
            AxisIsSet = false;
            Indexnames = null;
        }
        /// <summary>
        /// The copy shares the Shape and Indexnames arrays with the original but has its own
        /// fields. Assigning a new Shape during finalization therefore leaves the original
        /// unchanged.
        /// </summary>
        private PSDDomain(PSDDomain other) {
            this.Shape = other.Shape;
            this.Key = other.Key;
            this.Conedim1 = other.Conedim1;
            this.Conedim2 = other.Conedim2;
            this.AxisIsSet = other.AxisIsSet;
            this.Indexnames = other.Indexnames;
        }
        public PSDDomain Axis(int conedim1, int conedim2)
        {
            Conedim1 = conedim1;
            Conedim2 = conedim2;
            AxisIsSet = true;
            // Without a shape, only the sign and the distinctness of the two axes can be checked
            // here. Their range and equal extents wait for finalization.
            if (Shape == null && (conedim1 < 0 || conedim2 < 0 || conedim1 == conedim2)) { throw new evnerel.fusion.DimensionError("Mismatching shape or cone dimensions"); }
            if (Shape != null && (Shape.Length <= conedim1 || Shape.Length <= conedim2 || conedim1 < 0 || conedim2 < 0 || conedim1 == conedim2 || Shape[conedim1] != Shape[conedim2])) { throw new evnerel.fusion.DimensionError("Mismatching shape or cone dimensions"); }
            return this;
        }

        public PSDDomain WithNamesOnAxis(String[] names, int axis)
        {
            if (Indexnames == null)
            {
                Indexnames = new string[axis + 1][];
                Indexnames[axis] = new string[names.Length - 0];
                for(var _i2 = 0; _i2 < names.Length - 0; ++_i2)
                    Indexnames[axis][_i2] = names[_i2];
            }
            else { }
            if (Indexnames.Length < axis + 1)
            {
                String[][] tmp = new String[axis + 1][];
                for(var _i3 = 0; _i3 < Indexnames.Length; ++_i3)
                    tmp[_i3] = Indexnames[_i3];
                Indexnames = tmp;
            }
            else { }

            var _tmp7 = new string[names.Length - 0];
            for(var _i6 = 0; _i6 < names.Length - 0; ++_i6)
                _tmp7[_i6] = names[_i6 + 0];
            Indexnames[axis] = _tmp7;

            return this;

        }

        /// <summary>
        /// A given shp is adopted when no shape is stored; otherwise it must equal the stored shape
        /// entry by entry.
        /// </summary>
        void Finalize_and_validate_inplace(int[] shp)
        {
            if (shp != null)
            {
                if (Shape == null)
                    Shape = shp;
                else
                {
                    if (shp.Length != Shape.Length) { throw new evnerel.fusion.DimensionError("Conflicting shape definitions"); }
                    for(var _i1 = 0; _i1 != shp.Length; ++_i1) { if (shp[_i1] != Shape[_i1]) { throw new evnerel.fusion.DimensionError("Conflicting shape definitions"); } }
                }
            }
            else { }
            // A single axis cannot hold a matrix, so ranks below two are rejected before any cone
            // axis is read.
            if (Shape.Length < 2) { throw new evnerel.fusion.DimensionError("Positive semidefinite domain must have at least two dimensions"); }
            // The default axes are chosen only now, because a shapeless domain learns its rank
            // here. For example, shp {2,3,3} gives axes 1 and 2, which both have extent 3.
            if (!AxisIsSet)
            {
                Conedim1 = Shape.Length - 2;
                Conedim2 = Shape.Length - 1;
            }
            else { }
            if (Conedim1 < 0 || Conedim1 >= Shape.Length || Conedim2 < 0 || Conedim2 >= Shape.Length || Conedim1 == Conedim2) { throw new evnerel.fusion.DimensionError("Invalid cone dimension specification"); }

            // For shape {2,3,4} with default axes, the extents 3 and 4 differ, so this throws.
            if (Shape[Conedim1] != Shape[Conedim2])
                throw new evnerel.fusion.DimensionError("Cone dimensions must have same size");
            if (Indexnames != null)
            {
                // Each non-null name list must have exactly as many names as its axis has
                // positions.
                if (Indexnames.Length > Shape.Length) { throw new evnerel.fusion.DimensionError("Index names do not match the domain shape"); }
                for(var _i2 = 0; _i2 != Indexnames.Length; ++_i2) { if (Indexnames[_i2] != null && Indexnames[_i2].Length != Shape[_i2]) { throw new evnerel.fusion.DimensionError("Index names do not match the domain shape"); } }
            }
            else { }

        }

        protected internal PSDDomain Finalize_and_validate(int[] shp)
        {
            var d = new PSDDomain(this);
            d.Finalize_and_validate_inplace(shp);
            return d;
        }


    }
}
