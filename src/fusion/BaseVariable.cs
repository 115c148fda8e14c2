/*
 * Represents a multi-dimensional model variable as a shape plus a flat list of native model
 * indexes, one per stored element. An optional ascending list of row-major linear positions (the
 * sparsity) marks which elements are stored, and the rest count as zero. Slicing, picking,
 * reshaping, transposing, diagonals and the triangle pack/unpack operations each compute a new
 * shape, sparsity and native index list and wrap them in a SliceVariable over the same model,
 * leaving model data unchanged. Value access maps the indexes to model calls and scatters sparse
 * results into full row-major arrays. Eval writes the variable into a WorkStack as an expression
 * with one unit-coefficient term per stored element.
 */
using System;

namespace evnerel.fusion
{
  using evnerel.fusion.Utils;

  /// <summary>
  /// Every derived view is a SliceVariable built from three arrays that are stored as given, so
  /// views made by Reshape and by the 1-D Transpose share the arrays of their source.
  /// </summary>
  public abstract class BaseVariable : Variable, Expression
  {
    /// <summary>
    /// Null means dense storage, with every element stored in row-major order. Otherwise it holds
    /// the row-major linear position of each stored element in ascending order, which the binary
    /// searches in Pick, General_diag and Slice depend on; positions not listed have no native
    /// index.
    /// </summary>
    private long[]  Sparsity;

    /// <summary>
    /// Native model index of each stored element, parallel to Sparsity when it is set and to the
    /// row-major element order when it is not; its length is the stored-element count used by Eval,
    /// NumInst and Inst.
    /// </summary>
    private long[]  Basevar_nativeidxs;

    private Model Model;

    /// <summary>
    /// Dimension sizes; the element count is their product (see GetSize), so an empty array is a
    /// scalar of size 1.
    /// </summary>
    private int[] Shape;

    /// <summary>
    /// Rebinds to model m while sharing the shape, sparsity and native index arrays of v by
    /// reference.
    /// </summary>
    protected internal BaseVariable(BaseVariable v, Model m)
    {
      Model                = m;
      Shape                = v.Shape;
      Sparsity             = v.Sparsity;
      Basevar_nativeidxs   = v.Basevar_nativeidxs;
    }

    /// <summary>
    /// Arrays are kept as given; a non-null sparsity must be ascending and the same length as
    /// basevar_nativeidxs.
    /// </summary>
    public  BaseVariable(Model m, int[] shape, long[] sparsity, long[] basevar_nativeidxs)
    {
      Model                = m;
      Shape                = shape;
      Sparsity             = sparsity;
      Basevar_nativeidxs   = basevar_nativeidxs;
    }

    /// <summary>
    /// Produces e.g. Variable((2,3)) for shape (2,3) and Variable(()) for a scalar.
    /// </summary>
    public override string ToString()
    {
      StringBuffer buf = new StringBuffer();

      buf.A("Variable((");
      if (Shape.Length > 0)
      {
        buf.A(Shape[0]);
        for (int j = 1; j < Shape.Length; ++j)
        {
          buf.A(",").A(Shape[j]);
        }
      }
      buf.A("))");

      return buf.ToString();
    }

    /// <summary>
    /// Allocates an expression on rs with one slot per stored element and fills in the shape
    /// header, term pointers, native indexes, optional sparsity and coefficients; ws and xs are not
    /// used here.
    /// </summary>
    public virtual void Eval(WorkStack/*! result &*/rs, 
                             WorkStack /*! reduce&*/ws, 
                             WorkStack/*! xs */ xs)
    {
      int    nelm = Basevar_nativeidxs.Length;
      int    nnz  = nelm;

      // nnz equals nelm because each element contributes exactly one term; the last argument tells
      // the stack whether a sparsity block is needed.
      rs.Alloc_expr(Shape.Length, nnz, nelm, Sparsity != null);

      // The *_base values are offsets into the I32, I64 and F64 arrays of rs where the allocated
      // blocks begin. The pointer block gets entries 0..nelm, so element i owns the single term
      // range [i, i+1).
      int ptrb = rs.Ptr_base;
      int nids = rs.Nidxs_base;
      int spb  = rs.Sp_base;
      int cof  = rs.Cof_base;
      int shp  = rs.Shape_base;

      int[] ri  = rs.I32;
      long[] rl = rs.I64;
      double[] rd  = rs.F64;

      /* Shape header */
      for (int i = 0; i < Shape.Length; ++i)
      {
        ri[shp + i] = Shape[i];
      }

      /* Build ptrb */
      for (int i = 0; i <= nelm; ++i)
        ri[ptrb + i] = i;

      /* Build nativeidx */
      for (int i = 0; i < nelm; ++i)
        rl[nids + i] = Basevar_nativeidxs[i];

      // Positions are copied only when a sparsity block was allocated above.
      if (Sparsity != null)
        for (int i = 0; i < nelm; ++i)
          rl[spb + i] = Sparsity[i];

      // Every term has coefficient 1.0, so the expression equals the variable itself.
      for (int i = 0; i < nelm; ++i)
        rd[cof + i] = 1.0;
    }

    /// <summary>
    /// Always throws here, so this kind of view cannot be removed from the model.
    /// </summary>
    public virtual void Remove()
    {
      throw new DeletionError("Only original variables can be removed");
    }

    /// <summary>
    /// Unpacks dimension dim0, which holds the lower triangle of a d-by-d matrix packed row by row,
    /// into two dimensions of size d. The result is a symmetric view in which (i,j) and (j,i) share
    /// one native index. The packed offset of (i,j) with i &gt;= j is i*(i+1)/2+j; e.g. for d=3 the
    /// packed size is 6 and (2,1) sits at 4.
    /// </summary>
    public virtual Variable FromTril(int dim0, int d)
    {
      if (dim0 < 0 || dim0 >= Shape.Length) throw new DimensionError("Invalid dimension"); 
      // The packed size must be exactly d(d+1)/2, e.g. 6 for d=3.
      if (Shape[dim0] != d*(d+1)/2)         throw new DimensionError("Invalid shape for operation");

      // numleft and numright are the products of the dimensions before and after dim0, so a linear
      // position splits as (left, packed offset, right).
      int numleft = 1; 
      for (int j = 0; j < dim0; ++j) numleft*= Shape[j];

      int dim = Shape[dim0];
      int numright = 1;
      for (int j = dim0+1; j < Shape.Length; ++j) numright*= Shape[j];

      // The new shape has one more dimension, because dim0 is replaced by d, d.
      int[] shp = new int[Shape.Length+1];
      
      for (int j = 0; j < dim0; ++j) shp[j] = Shape[j];
      shp[dim0]   = d;
      shp[dim0+1] = d;
      for (int j = dim0+1; j < Shape.Length; ++j) shp[j+1] = Shape[j];
      

      if (Sparsity == null)
      {
        /* dense storage */
        long [] basevar_nativeidxs_new = new long[numleft*d*d*numright];
        
        // li walks the new row-major order (left, i, j, right). The source offset always uses the
        // larger index as row, so with d=3 both (0,2) and (2,0) read packed offset 2*3/2+0 = 3.
        for (int li = 0, li0 = 0; li0 < numleft; ++li0)
        {
          for (int i = 0; i < d; ++i)
          {
            for (int j = 0; j < d; ++j)
            {
              for (int ri = 0; ri < numright; ++ri)
              {
                if (i >= j)
                {
                  basevar_nativeidxs_new[li] = 
                    Basevar_nativeidxs[ li0*dim*numright + (i*(i+1)/2+j)*numright + ri];
                }
                else
                {
                  basevar_nativeidxs_new[li] =
                    Basevar_nativeidxs[li0*dim*numright + (j*(j+1)/2+i)*numright +  ri];
                }
                ++li;
              }
            }
          }
        }
      
        return new SliceVariable(GetModel(),shp, /*sparsity*/null, basevar_nativeidxs_new);        
      }
      else
      {
        /* sparse storage */

        /* count new non-zeros first */
        int nz = 0;
        // The first pass counts outputs: a diagonal entry gives one, and an off-diagonal entry
        // gives two, one for each mirror position.
        for (int k = 0; k < Sparsity.Length; ++k)
        {
          // Middle component of the linear position, i.e. the packed offset.
          long idx = Sparsity[k] / numright % dim;
          // Row and column of the packed triangle offset idx, e.g. idx = 3 gives (2,0).
          int row = (int)((-1.0 + Tools.Sqrt(1L + 8L*idx)) / 2.0);
          long col = idx - row*(row+1)/2;
          if (row == col)
            ++nz;
          else
            nz += 2;
        }

        long[] spnew = new long[nz];
        long[] bnnew = new long[nz];
        long[] perm  = new long[nz];

        // The second pass decodes each position into left i1, packed i2 and right i3, then writes
        // the unpacked position or positions in the d-by-d layout; a mirrored pair gets the same
        // native index twice.
        int ti = 0;
        for (int k = 0; k < Sparsity.Length; ++k)
        {
          long i1 = Sparsity[k] / (dim*numright);
          long i2 = Sparsity[k] / numright % dim;
          long i3 = Sparsity[k] % numright;
          int row = (int)((-1.0 + Tools.Sqrt(1L + 8L*i2)) / 2.0);
          long col = i2 - row*(row+1)/2;

          if (row == col)
          {
            bnnew[ti] = Basevar_nativeidxs[k];
            spnew[ti] = i1*d*d*numright + (row*d + col)*numright + i3;
            ++ti;
          }
          else
          {
            bnnew[ti]   = Basevar_nativeidxs[k];
            bnnew[ti+1] = Basevar_nativeidxs[k];
            spnew[ti]   = i1*d*d*numright + (row*d + col)*numright + i3;
            spnew[ti+1] = i1*d*d*numright + (col*d + row)*numright + i3;
            ti += 2;
          }
        }
        // Mirror positions are produced out of order, e.g. (2,0) is emitted before its mirror
        // (0,2), which belongs much earlier, so perm is reordered by spnew.
        for (int k = 0; k < nz; ++k) perm[k] = k;
        // Sorted by new position, as sparsity must be.
        CommonTools.ArgQsort(perm, spnew, null, 0, nz);

        // Both arrays are gathered through perm so each native index stays paired with its
        // position.
        long[] spnew1 = new long[nz];
        long[] bnnew1 = new long[nz];
        for (int k = 0; k < nz; ++k)
          bnnew1[k] = bnnew[(int)perm[k]];
        for (int k = 0; k < nz; ++k)
          spnew1[k] = spnew[(int)perm[k]];
        return new SliceVariable(GetModel(),shp, spnew1, bnnew1);
      }
    }

    /// <summary>
    /// Unpacks the first dimension.
    /// </summary>
    public virtual Variable FromTril(int d)
    {
      return FromTril(0, d);
    }

    /// <summary>
    /// Packs the lower triangle, diagonal included, of the square pair of dimensions dim1 &lt; dim2
    /// into one dimension at dim1 of size n(n+1)/2, dropping dim2 and keeping the other dimensions
    /// in order. An element with index a on dim1 and b on dim2, a &gt;= b, goes to packed offset
    /// a(a+1)/2+b. For example, a 3x3 variable becomes size 6, listing
    /// (0,0),(1,0),(1,1),(2,0),(2,1),(2,2).
    /// </summary>
    public virtual Variable Tril(int dim1, int dim2)
    {
      // dim1 must come strictly before dim2, so equal dimensions are rejected.
      if (dim1 < 0 || dim1 >= dim2 || dim2 >= Shape.Length)
        throw new DimensionError("Invalid dimension specification");
      if (Shape[dim1] != Shape[dim2])
        throw new DimensionError("Operation only valid for square variables");

      int[] newshape = new int[Shape.Length - 1];
      for (int i = 0; i < dim1; ++i)
        newshape[i] = Shape[i];
      newshape[dim1] = Shape[dim1] * (Shape[dim1] + 1) / 2;
      for (int i = dim1 + 1; i < dim2; ++i)
        newshape[i] = Shape[i];
      for (int i = dim2 + 1; i < Shape.Length; ++i)
        newshape[i-1] = Shape[i];


      if (Sparsity == null)
      {
        /* do dense */
        int numleft = 1;
        for (int i = 0; i < dim1; ++i)
          numleft *= Shape[i];
        // The source is viewed as (numleft, lenleft, numright1, lenright1, numright2), where
        // numright1 covers the dimensions between dim1 and dim2 and numright2 those after dim2.
        int lenleft = Shape[dim1];
        int numright1 = 1;
        for (int i = dim1+1; i < dim2; ++i)
          numright1 *= Shape[i];
        int lenright1 = Shape[dim2];
        int numright2 = 1;
        for (int i = dim2+1; i < Shape.Length; ++i)
          numright2 *= Shape[i];

        // The output has shape (numleft, packed, numright1, numright2) and t0 walks it in
        // row-major order; k1 <= j2 keeps only the lower triangle.
        long[] basevar_nativeidxs_new = new long[numleft * numright1 * numright2 * lenleft*(lenleft+1)/2];
        for (int t0 = 0, j1 = 0; j1 < numleft; ++j1)
          for (int j2 = 0; j2 < lenleft; ++j2)
            for (int k1 = 0; k1 <= j2; ++k1)
              for (int j3 = 0; j3 < numright1; ++j3)
                for (int j4 = 0; j4 < numright2; ++j4)
                {
                  // Source index is the row-major position of (j1, j2, j3, k1, j4) in the
                  // five-block view.
                  basevar_nativeidxs_new[t0] = Basevar_nativeidxs[j4 + numright2 * (k1 + lenright1 * (j3 + numright1 * (j2 + lenleft * j1)))];
                  ++t0;
                }

        return new SliceVariable(GetModel(), newshape, null, basevar_nativeidxs_new);
      }
      else
      {
        /* do sparse */
        int numleft = 1;
        for (int i = 0; i < dim1; ++i)
          numleft *= Shape[i];
        int lenleft = Shape[dim1];
        int numright1 = 1;
        for (int i = dim1+1; i < dim2; ++i)
          numright1 *= Shape[i];
        int lenright1 = Shape[dim2];
        int numright2 = 1;
        for (int i = dim2+1; i < Shape.Length; ++i)
          numright2 *= Shape[i];


        // Row-major strides of the five-block source view: numright2a for dim2, numright1a for the
        // middle block, lenleft1a for dim1 and lenleft2a for the left block.
        int numright2a = 1 * numright2;
        int numright1a = numright2a * lenright1;
        int lenleft1a  = numright1a * numright1;
        int lenleft2a  = lenleft1a * lenleft;
        
        // Counts the entries whose dim1 index is at least their dim2 index; only those survive.
        int nzest = 0;
        for (int i = 0; i < Sparsity.Length; ++i)
          if (Sparsity[i]/lenleft1a%lenleft >= Sparsity[i]/numright2a%lenright1)
            ++nzest;

        // Strides of the packed output (numleft, packed, numright1, numright2): numright2b for the
        // middle block, numright1b for the packed dimension and lenleft2b for the left block.
        int numright2b = 1*numright2;
        int numright1b = numright2b * numright1;
        int lenleft2b  = numright1b * lenleft * (lenleft+1)/2;

        long[] basevar_nativeidxs_new = new long[nzest];
        long[] sparsity_new = new long[nzest];
        long[] perm = new long[nzest];
        int k = 0;
        for (int i = 0; i < Sparsity.Length; ++i)
          if (Sparsity[i] / lenleft1a % lenleft >= Sparsity[i] / numright2a % lenright1)
          {
            // Splits the position into left, dim1, middle, dim2 and right indices using the source
            // strides.
            long lidx1 = Sparsity[i] / lenleft2a;
            long lenidx1 = Sparsity[i] / lenleft1a % lenleft;
            long ridx1a = Sparsity[i] / numright1a % numright1;
            long lenidx1a = Sparsity[i] / numright2a % lenright1;
            long ridx1b = Sparsity[i] % numright2;
            
            basevar_nativeidxs_new[k] = Basevar_nativeidxs[i];
            sparsity_new[k] =
                lenleft2b * lidx1 +
                numright1b * (lenidx1 * (lenidx1 + 1) / 2 + lenidx1a) +
                numright2b * ridx1a +
                ridx1b;
            ++k;
          }
        /* Sort them */

        for (int i = 0; i < nzest; ++i) perm[i] = i;
        // Sorted by new sparsity position.
        CommonTools.ArgQsort(perm, sparsity_new, null, 0, nzest);
        // Reordering is needed because the source runs the middle block before dim2, while the
        // output puts the packed (dim1, dim2) offset before the middle block. With no middle
        // dimensions the order already holds.
        long[] bnew = new long[nzest];
        long[] snew = new long[nzest];
        for (int i = 0; i < nzest; ++i) bnew[i] = basevar_nativeidxs_new[(int)perm[i]];
        for (int i = 0; i < nzest; ++i) snew[i] = sparsity_new[(int)perm[i]];

        return new SliceVariable(GetModel(), newshape, snew, bnew);
      }
    }

    /// <summary>
    /// Packs the lower triangle of the first two dimensions.
    /// </summary>
    public virtual Variable Tril()
    {
      return Tril(0, 1);
    }

    /// <summary>
    /// Convenience overloads that forward to Reshape(int[]).
    /// </summary>
    public virtual Variable Reshape(int dim0, int dim1, int dim2)
    {
      return Reshape(new int[] { dim0, dim1, dim2 });
    }
    public virtual Variable Reshape(int dim0, int dim1)
    {
      return Reshape(new int[] { dim0, dim1 });
    }
    public virtual Variable Reshape(int dim0)
    {
      return Reshape(new int[] { dim0 });
    }

    /// <summary>
    /// Keeps the row-major element order, so the sparsity and native index arrays are reused as
    /// they are and only the shape changes. For example, a (2,3) variable can become (6) or (3,2),
    /// and an empty shape is accepted only for a variable of size 1.
    /// </summary>
    public virtual Variable Reshape(int[] shape)
    {
      // Accumulated as long so the product is compared with GetSize in 64-bit arithmetic.
      long size = 1;

      foreach (int i in shape)
      {
        if (i < 0) throw new DimensionError("Invalid shape");

        size *= i;
      }

      if (size != GetSize()) throw new LengthError("Shape size does not match variable size");

      Model model = GetModel();
      int[] newshape = new int[shape.Length];
      // The caller's array is copied into newshape, so later changes to it do not reach the view.
      for (int j = 0; j < shape.Length; ++j) newshape[j] = shape[j];

      return new SliceVariable(model, newshape, Sparsity, Basevar_nativeidxs);
    }

    /// <summary>
    /// Sets primal values. A dense variable takes one value per element. A sparse one takes a
    /// full-size row-major vector, of which only the stored positions are passed on; e.g. Sparsity
    /// (1,4) sends v[1] and v[4].
    /// </summary>
    public virtual void SetLevel(double[] v)
    {
      if (Sparsity == null)
      {
        if (v.Length != Basevar_nativeidxs.Length)
          throw new LengthError("Invalid length of solution values vector");

        Model.SetVariableValues(true, Basevar_nativeidxs, v);
      }
      else
      {
        if (v.Length != GetSize())
          throw new LengthError("Invalid length of solution values vector");

        double[] vv = new double[Basevar_nativeidxs.Length];

        for (int i = 0; i < Basevar_nativeidxs.Length; ++i)
        {
          vv[i] = v[(int)Sparsity[i]];
        }

        Model.SetVariableValues(true, Basevar_nativeidxs, vv);
      }
    }

    public virtual Model GetModel()
    {
      return Model;
    }
    
    public virtual int GetND()
    {
      return Shape.Length;
    }

    public virtual int GetDim(int d)
    {
      return Shape[d];
    }

    public virtual int[] GetShape()
    {
      return Tools.Arraycopy(Shape); 
    }

    /// <summary>
    /// Product of the dimensions: 1 for a scalar shape and 0 if any dimension is 0.
    /// </summary>
    public virtual long GetSize()
    {
      long prod = 1;
      for (int i = 0; i < Shape.Length; ++i)
        prod *= Shape[i];
      return prod;
    }

    /// <summary>
    /// Reads the dual values of the stored elements. When the variable is sparse, they are
    /// scattered into a full-size row-major array whose unstored positions stay 0.0.
    /// </summary>
    public virtual double[] Dual()
    {
      double[] b = new double[Basevar_nativeidxs.Length];
    
      Model.GetVariableValues(false, Basevar_nativeidxs, b, 0);

      if (Sparsity != null)
      { 
        double[] b2 = new double[GetSize()];

        for (int i = 0; i < Basevar_nativeidxs.Length; ++i)
          b2[(int)Sparsity[i]] = b[i];

        b = b2;
      }
      return b;
    }

    /// <summary>
    /// Same path as Dual, but for primal values.
    /// </summary>
    public virtual double[] Level()
    {
      double[] b = new double[Basevar_nativeidxs.Length];
    
      Model.GetVariableValues(true, Basevar_nativeidxs, b, 0);

      if (Sparsity != null)
      { 
        double[] b2 = new double[GetSize()];

        for (int i = 0; i < Basevar_nativeidxs.Length; ++i)
          b2[(int)Sparsity[i]] = b[i];

        b = b2;
      }
      return b;
    }

    public virtual void MakeContinuous()
    {
      Make_continuous();
    }

    public virtual void MakeInteger()
    {
      Make_integer();
    }
    /// <summary>
    /// A 1-D variable of length n becomes a 1-by-n row sharing the same arrays, since its linear
    /// positions do not change. A 2-D variable swaps its dimensions so that (r,c) moves to (c,r);
    /// any other rank throws.
    /// </summary>
    public virtual Variable Transpose()
    {
      if (Shape.Length == 1)
      {
        return new SliceVariable(GetModel(), new int[] { 1, Shape[0] }, Sparsity, Basevar_nativeidxs);
      }
      else if (Shape.Length == 2)
      {
        long[] basevar_nativeidxs_new = new long[Basevar_nativeidxs.Length];
        long[] sparsity_new = Sparsity == null ? null : new long[Basevar_nativeidxs.Length];

        /* Compute new mapping */
        if (Sparsity == null)
        {
          // k walks the new row-major order: for each original column, all its rows.
          int k = 0;
          for (int col = 0; col < Shape[1]; ++col)
            for (int row = 0; row < Shape[0]; ++row)
            {
              basevar_nativeidxs_new[k] = Basevar_nativeidxs[row * Shape[1] + col];
              ++k;
            }
        }
        else
        {
          // The sparse case is a counting sort by column. count[c+1] counts the entries of column
          // c, and the prefix sums turn count[c] into the first output slot of column c. Entries
          // are placed in input order, which keeps rows ascending within each column, so the new
          // positions come out sorted. E.g. for shape (2,3) with Sparsity (1,3), entry 3 (row 1,
          // col 0) gets slot 0 and new position 1, and entry 1 (row 0, col 1) gets slot 1 and
          // position 2.
          int[] count = new int[Shape[1] + 1];
          int ntarget = Shape[0];
          int ncand = Shape[1];

          for (int i = 0; i < Sparsity.Length; ++i)
            ++count[(int)(Sparsity[i] % ncand + 1)];
          for (int i = 0; i < ncand; ++i)
            count[i + 1] += count[i];
          for (int i = 0; i < Sparsity.Length; ++i)
          {
            long idx = Sparsity[i] % ncand;
            basevar_nativeidxs_new[count[idx]] = Basevar_nativeidxs[i];
            sparsity_new[count[idx]] = Sparsity[i] / ncand + Sparsity[i] % ncand * ntarget;
            ++count[idx];
          }
        }

        return new SliceVariable(GetModel(), new int[] { Shape[1], Shape[0] }, sparsity_new, basevar_nativeidxs_new);
      }
      else throw new DimensionError("Invalid shape for operation");
    }
  
    public virtual Variable Index(int i0, int i1, int i2)
    {
      return Index(new int[] { i0, i1, i2 });
    }
    public virtual Variable Index(int i0, int i1)
    {
      return Index(new int[] { i0, i1 });
    }
    /// <summary>
    /// Picks the single multi-index as a one-row Pick, then reshapes the length-1 result to a
    /// scalar shape; a wrong-length or out-of-range index throws IndexError in Pick.
    /// </summary>
    public virtual Variable Index(int[] index)
    {
      int[,] ii_array; ii_array = new int[1, index.Length];
      for (int j = 0, js = index.Length; j < js; ++j) ii_array[0, j] = index[j];
      return Pick(ii_array).Reshape(new int[] { });
    }
    /// <summary>
    /// The explicit Expression members forward to the overloads that return Variable.
    /// </summary>
    Expression Expression.Index(int[] indexes)
    {
      return Index(indexes);
    }
    /// <summary>
    /// For a 1-D variable: Pick with one index, then reshape to a scalar.
    /// </summary>
    public virtual Variable Index(int index)
    {
      return Pick(new int[] { index }).Reshape(new int[] { });
    }
    Expression Expression.Index(int i)
    {
      return Index(i);
    }
    /// <summary>
    /// Builds one index row per position from three parallel arrays and requires a 3-D variable.
    /// </summary>
    public virtual Variable Pick(int[] i0, int[] i1, int[] i2)
    {
      if (Shape.Length != 3)
        throw new IndexError("Invalid index");
      if (i0.Length != i1.Length || i0.Length != i2.Length)
        throw new LengthError("Mismatching argument lengths");

      int[,] ii_array; ii_array = new int[i0.Length, 3];
      for (int j = 0, js = i0.Length; j < js; ++j) ii_array[j, 0] = i0[j];

      for (int j = 0, js = i0.Length; j < js; ++j) ii_array[j, 1] = i1[j];

      for (int j = 0, js = i0.Length; j < js; ++j) ii_array[j, 2] = i2[j];

      return Pick(ii_array);
    }
    public virtual Variable Pick(int[] i0, int[] i1)
    {
      if (Shape.Length != 2 || i0.Length != i1.Length)
        throw new IndexError("Invalid index");

      int[,] ii_array; ii_array = new int[i0.Length, 2];
      for (int j = 0, js = i0.Length; j < js; ++j) ii_array[j, 0] = i0[j];

      for (int j = 0, js = i0.Length; j < js; ++j) ii_array[j, 1] = i1[j];

      return Pick(ii_array);
    }
    /// <summary>
    /// Each row of midxs is a full multi-index, and the result is 1-D with one element per row in
    /// row order; rows may repeat. Any index outside its dimension throws IndexError before
    /// anything is built.
    /// </summary>
    public virtual Variable Pick(int[,] midxs)
    {
      if (Shape.Length != midxs.GetLength(1))
        throw new IndexError("Invalid index");

      bool outofrange = false;
      for (int i = 0, ie = midxs.GetLength(0); i < ie; ++i)
        for (int j = 0,js = midxs.GetLength(1); j < js; ++j)
          if (midxs[i, j] < 0 || midxs[i, j] >= Shape[j])
            outofrange = true;

      if (outofrange)
        throw new IndexError("Invalid index");

      int n = Shape.Length;
      long[] stride = new long[n];
      // stride[j] is the row-major stride of dimension j; for shape (2,3,4) the strides are (12,4,1).
      stride[n - 1] = 1;

      for (int j = 1, js = n; j < js; ++j)
        stride[n - j - 1] = stride[n - j] * Shape[n - j];

      int[] shape = new int[] { midxs.GetLength(0) };
      long[] basevar_nativeidxs;
      long[] sp;

      // Dense case: the row-major position acc is directly the slot in Basevar_nativeidxs.
      if (Sparsity == null)
      {
        basevar_nativeidxs = new long[midxs.GetLength(0)];
        for (int i = 0, ie = midxs.GetLength(0); i < ie; ++i)
        {
          long acc = 0;
          for (int j = 0,js = n; j < js; ++j)
            acc = acc + stride[j] * midxs[i, j];
          basevar_nativeidxs[i] = Basevar_nativeidxs[(int)acc];
        }
        sp = null;
      }
      else
      {
        // Sparse case: rows whose position is not stored become unstored zeros of the result.
        // Stored rows get their row number i as output position, so the positions ascend.
        int nz = 0;

        /* Count non-zeros in the new sparsity pattern */
        for (int i = 0, ie = midxs.GetLength(0); i < ie; ++i)
        {
          long acc = 0;
          for (int j = 0,js = n; j < js; ++j)
            acc = acc + stride[j] * midxs[i, j];
          // A non-negative result is the slot of acc in Sparsity.
          if (0 <= CommonTools.BinarySearch(Sparsity, acc))
            ++nz;
        }

        basevar_nativeidxs = new long[nz];
        sp = new long[nz];

        int ti = 0;
        for (int i = 0, ie = midxs.GetLength(0); i < ie; ++i)
        {
          long acc = 0;
          for (int j = 0,js = n; j < js; ++j)
            acc = acc + stride[j] * midxs[i, j];
          int idx = CommonTools.BinarySearch(Sparsity, acc);
          if (idx >= 0)
          {
            basevar_nativeidxs[ti] = Basevar_nativeidxs[idx];
            sp[ti] = i;
            ++ti;
          }
        }
        // If every row hit a stored element, the result is fully stored and is returned dense,
        // without sparsity.
        if (nz == midxs.GetLength(0)) sp = null;
      }

      return new SliceVariable(GetModel(), shape, sp, basevar_nativeidxs);
    }
    Expression Expression.Pick(int[,] indexrows)
    {
      return Pick(indexrows);
    }
    /// <summary>
    /// 1-D form of Pick with the same rules, using each index itself as the linear position.
    /// </summary>
    public virtual Variable Pick(int[] idxs)
    {
      if (Shape.Length != 1)
        throw new IndexError("Invalid index");

      bool outofrange = false;
      for (int i = 0, ie = idxs.Length; i < ie; ++i)
        if (idxs[i] < 0 || idxs[i] >= Shape[0])
          outofrange = true;
      if (outofrange)
        throw new IndexError("Invalid index");

      long[] basevar_nativeidxs;
      long[] sp = null;

      if (Sparsity == null)
      {
        basevar_nativeidxs = new long[idxs.Length];
        for (int i = 0, ie = idxs.Length; i < ie; ++i)
        {
          basevar_nativeidxs[i] = Basevar_nativeidxs[idxs[i]];
        }
      }
      else
      {
        int nz = 0;
        for (int i = 0, ie = idxs.Length; i < ie; ++i)
        {
          if (CommonTools.BinarySearch(Sparsity, idxs[i]) >= 0) ++nz;
        }
          
        basevar_nativeidxs = new long[nz];
        sp = new long[nz];

        for (int k = 0, i = 0, ie = idxs.Length; i < ie; ++i)
        {
          int idx = CommonTools.BinarySearch(Sparsity, idxs[i]);
          if (idx >= 0)
          {
            sp[k] = i;
            basevar_nativeidxs[k] = Basevar_nativeidxs[idx];
            ++k;
          }
        }
        if (nz == idxs.Length)
          sp = null;
      }

      return new SliceVariable(GetModel(), new int[] { idxs.Length }, sp, basevar_nativeidxs);
    }
    Expression Expression.Pick(int[] indexes)
    {
      return Pick(indexes);
    }
    /// <summary>
    /// Anti-diagonals run from top-right toward bottom-left with step (1,-1). index &gt;= 0 starts
    /// in row 0 at column cols-1-index; a negative index starts in the last column at row -index.
    /// On a 3x4 variable, index 1 gives (0,2),(1,1),(2,0) and index -1 gives (1,3),(2,2).
    /// </summary>
    public virtual Variable Antidiag(int index)
    {
      if (Shape.Length != 2)
        throw new DimensionError("antidiag() only works on two-dimensional objects");
      // Offsets that reach past the last column or the last row are rejected.
      if (index >= Shape[1] || -index >= Shape[0])
        throw new IndexError("Diagonal index out of bounds");
      if (index >= 0)
        return General_diag(new int[] { 0, Shape[1] - 1 - index }, new int[] { 1, -1 }, Shape[0] < Shape[1] - index ? Shape[0] : Shape[1] - index);
      else
        return General_diag(new int[] { -index, Shape[1] - 1 }, new int[] { 1, -1 }, Shape[1] < Shape[0] + index ? Shape[1] : Shape[0] + index);
    }
    public virtual Variable Antidiag()
    {
      if (Shape.Length != 2)
        throw new DimensionError("antidiag() only works on two-dimensional objects");
      return General_diag(new int[] { 0, Shape[1] - 1 }, new int[] { 1, -1 }, Shape[0] < Shape[1] ? Shape[0] : Shape[1]);
    }
    /// <summary>
    /// Main and shifted diagonals with step (1,1): index &gt;= 0 starts at (0,index), and a
    /// negative index starts at (-index,0). On a 3x5 variable, Diag(2) gives (0,2),(1,3),(2,4) and
    /// Diag(-1) gives (1,0),(2,1).
    /// </summary>
    public virtual Variable Diag(int index)
    {
      if (Shape.Length != 2)
        throw new DimensionError("diag() only works on two-dimensional objects");
      if (index >= Shape[1] || -index >= Shape[0])
        throw new IndexError("Diagonal index out of bounds");
      if (index >= 0)
        return General_diag(new int[] { 0, index }, new int[] { 1, 1 }, Shape[0] < Shape[1] - index ? Shape[0] : Shape[1] - index);
      else
        return General_diag(new int[] { -index, 0 }, new int[] { 1, 1 }, Shape[1] < Shape[0] + index ? Shape[1] : Shape[0] + index);
    }
    public virtual Variable Diag()
    {
      if (Shape.Length != 2)
        throw new DimensionError("diag() only works on two-dimensional objects");
      return General_diag(new int[] { 0, 0 }, new int[] { 1, 1 }, Shape[0] < Shape[1] ? Shape[0] : Shape[1]);
    }
    /// <summary>
    /// Collects num elements starting at multi-index firstidx and moving by step each time. Both
    /// are turned into linear terms with the row-major strides acc, so element i sits at first +
    /// stt*i. For example, on shape (3,5) the strides are (5,1), so step (1,1) gives stt 6 and step
    /// (1,-1) gives stt 4. Only the start is bounds-checked, so callers choose num to keep the last
    /// element inside.
    /// </summary>
    private Variable General_diag(int[] firstidx, int[] step, int num)
    {
      int n = Shape.Length;
      if (n != firstidx.Length || n != step.Length)
        throw new DimensionError("Invalid start or step definition");
      for (int i = 0, ie = n; i < ie; ++i)
        if (firstidx[i] < 0 || firstidx[i] >= Shape[i])
          throw new LengthError("Start element is out of bounds");

      long[] acc = new long[n];
      acc[n - 1] = 1;
      for (int i = 1, ie = n; i < ie; ++i)
        acc[n - i - 1] = acc[n - i] * Shape[n - i];

      long first = 0;
      for (int i = 0, ie = step.Length; i < ie; ++i)
        first = first + firstidx[i] * acc[i];

      long stt = 0;
      for (int i = 0, ie = step.Length; i < ie; ++i)
        stt += step[i] * acc[i];

      if (Sparsity == null)
      {
        long[] b = new long[num];

        for (int i = 0, ie = num; i < ie; ++i)
          b[i] = Basevar_nativeidxs[(int)(first + stt * i)];

        return new SliceVariable(GetModel(), new int[] { num }, null, b);
      }
      else
      {
        // Sparse case: elements that are not stored are left out, and s holds the output positions
        // i of those found, in ascending order. The result keeps a sparsity array even when every
        // element was found.
        int nz = 0;
        for (int i = 0, ie = num; i < ie; ++i)
        {
          long pos = first + stt * i;
          if (CommonTools.BinarySearch(Sparsity, pos) >= 0)
            ++nz;
        }

        long[] b = new long[nz];
        long[] s = new long[nz];

        int p = 0;
        for (int i = 0, ie = num; i < ie; ++i)
        {
          long pos = first + stt * i;
          int idx = CommonTools.BinarySearch(Sparsity, pos);

          if (idx >= 0)
          {
            s[p] = i;
            b[p] = Basevar_nativeidxs[idx];
            ++p;
          }
        }
        return new SliceVariable(GetModel(), new int[] { num }, s, b);
      }
    }

    /// <summary>
    /// Takes the box first[j] &lt;= index &lt; last[j] in every dimension, so the result's shape is
    /// last-first; a box of zero size gives a NilVariable.
    /// </summary>
    public virtual Variable Slice(int[] first, int[] last)
    { 
      if (first.Length != last.Length)  throw new SliceError("Invalid slice");
      if (first.Length != Shape.Length) throw new DimensionError("Variable shape and slice do not match");
 
      for (int j = 0, js = Shape.Length; j < js; ++j)
      { 
        if (first[j] < 0 || last[j] > Shape[j]) throw new IndexError("Slice is out of bounds");
        if (first[j] > last[j])                 throw new SliceError("Invalid slice");
      }

      int[] resized = new int[Shape.Length];
      
      for (int j = 0; j < Shape.Length; ++j) 
        resized[j] = last[j] - first[j];
      
      int cnt = 1;
      foreach (int d in resized) cnt *= d;
      if (cnt == 0)
        return new NilVariable(resized);
      else
      {
        if (Sparsity != null)
        {
          /* sparse storage */

          int totalcnt = 0; // number of non zeros

          // Sparse case: each stored position is decoded into multi-index w by repeated division,
          // starting from the last dimension. It is kept if it lies inside the box and is then
          // re-encoded row-major relative to the box. The first pass counts and the second fills.
          // The mapping keeps row-major order, so the new positions stay ascending.
          int[] w = new int[Shape.Length];
          /* Count number of remaining non-zeros */
          for (int i = 0; i < Sparsity.Length; ++i)
          {
            long k = Sparsity[i];
            for (int j = 1, js = Shape.Length; j < js; ++j)
            {
              w[Shape.Length - j] = (int)(k % Shape[Shape.Length - j]);
              k /= Shape[Shape.Length - j];
            }
            w[0] = (int)k;
            int j2 = 0;
            while (j2 < Shape.Length && w[j2] >= first[j2] && w[j2] < last[j2])
              ++j2;
            if (j2 == Shape.Length) ++totalcnt;
          }

          int lk = 0;
          long[] newsparsity = new long[totalcnt];
          long[] newnidxs = new long[totalcnt];

          for (int i = 0; i < Sparsity.Length; ++i)
          {
            long k = Sparsity[i];
            for (int j = 1, js = Shape.Length; j < js; ++j)
            {
              w[Shape.Length - j] = (int)(k % Shape[Shape.Length - j]);
              k /= Shape[Shape.Length - j];
            }
            w[0] = (int)k;
            int j2 = 0;
            while (j2 < Shape.Length && w[j2] >= first[j2] && w[j2] < last[j2])
              ++j2;
            if (j2 == Shape.Length)
            {
              newnidxs[lk] = Basevar_nativeidxs[i];
              long xind = 0;
              for (int j = 0, js = Shape.Length; j < js; ++j)
                xind = xind * resized[j] + (w[j] - first[j]);
              newsparsity[lk] = xind;
              ++lk;
            }
          }
          return new SliceVariable(GetModel(), resized, newsparsity, newnidxs);
        }
        else
        {
          /* dense storage */

          long[] newnativeidxs = new long[cnt];
          // Dense case, an odometer walk: acc holds row-major strides, ctr the current multi-index
          // and xacc[k] the linear position reached at level k. The innermost level advances by
          // its stride, and on overflow the counter carries outward while the inner xacc entries
          // restart from the outer one. For example, shape (3,4) with first (1,1) and last (3,3)
          // has strides (4,1) and start 5, and visits 5, 6, 9, 10.
          int[] acc = new int[Shape.Length];
          acc[Shape.Length - 1] = 1;
          for (int j = 1, js = Shape.Length; j < js; ++j)
            acc[Shape.Length - j - 1] = acc[Shape.Length - j] * Shape[Shape.Length - j];

          int newidx = 0;
          for (int j = 0, js = Shape.Length; j < js; ++j)
            newidx += first[j] * acc[j];

          int[] ctr = new int[first.Length];
          for (int j = 0, js = first.Length; j < js; ++j) ctr[j] = first[j];
           
          int[] xacc = new int[Shape.Length];
          for (int j = 0, js = Shape.Length; j < js; ++j) xacc[j] = newidx;

          for (int j = 0,js = cnt; j < js; ++j)
          {
            newnativeidxs[j] = Basevar_nativeidxs[xacc[(Shape.Length - 1)]];

            ++ctr[(Shape.Length - 1)];
            xacc[(Shape.Length - 1)] += acc[(Shape.Length - 1)];

            // The carry stops at k = 0, so the outermost counter is only pushed past its end after
            // the last element, when the loop is already finishing.
            if (ctr[(Shape.Length - 1)] >= last[(Shape.Length - 1)])
            {
              int k = Shape.Length - 1;
              while (k > 0 && ctr[k] >= last[k])
              {
                ctr[k] = first[k];
                ++ctr[k - 1];
                xacc[k - 1] += acc[k - 1];
                --k;
              }
              for (int h = k + 1,hs = Shape.Length; h < hs; ++h)
                xacc[h] = xacc[k];
            }
          }
          return new SliceVariable(GetModel(), resized, null, newnativeidxs);
        }
      }
    }
    Expression Expression.Slice(int[] firsta, int[] lasta)
    {
      return Slice(firsta, lasta);
    }

    /// <summary>
    /// 1-D slice [first,last). The full range returns this variable itself, and an empty range
    /// returns a NilVariable of shape (0).
    /// </summary>
    public virtual Variable Slice(int first, int last)
    {
      if (Shape.Length != 1)
        throw new DimensionError("Variable shape and slice do not match");
      if (first == 0 && last == Shape[0]) return this;

      if (first < 0 || last > Shape[0]) throw new IndexError("Slice is out of bounds");
      if (first > last) throw new SliceError("Invalid slice");
      if (first == last) return new NilVariable(new int[] { 0 });

      if (Sparsity != null)
      {
        int newlen = last - first;

        // i and j delimit the run of stored entries taken; their positions are shifted down by
        // first so they index the new range.
        int i = CommonTools.BinarySearchL(Sparsity, first);
        int j = CommonTools.BinarySearchL(Sparsity, last);
        Model m = GetModel();
        int[] shape = new int[] { newlen };
        long[] spnew = new long[j - i];
        for (int k = 0, ks = i; ks < j; ++k, ++ks)
          spnew[k] = Sparsity[ks] - first;

        long[] bnnew = new long[j - i];
        for (int k = 0, ks = i; ks < j; ++k, ++ks)
          bnnew[k] = Basevar_nativeidxs[ks];

        return new SliceVariable(m, shape, spnew, bnnew);
      }
      else
      {
        int ln = last - first;

        long[] newnidxs = new long[ln];
        // Dense case: a contiguous run of ln native indexes starting at offset first.
        Tools.Arraycopy(Basevar_nativeidxs, first, newnidxs, 0, ln);

        return new SliceVariable(GetModel(), new int[] { ln }, null, newnidxs);
      }
    }
    Expression Expression.Slice(int first, int last)
    {
      return Slice(first, last);
    }
    public virtual Expression AsExpr()
    {
      return new ExprFromVar(this);
    }

    /// <summary>
    /// Writes the stored entries into caller arrays: positions go into sparsity from spoffset
    /// (0..n-1 when dense), and native indexes go into basevar_nativeidxs from nioffset. Returns
    /// the number written, which NumInst also gives, so callers can size the arrays beforehand.
    /// </summary>
    public virtual int Inst(int spoffset, long[] sparsity, int nioffset, long[] basevar_nativeidxs)
    {
      long[] nidx = this.Basevar_nativeidxs;
      long[] sp = this.Sparsity;

      if (sp == null)
      {
        for (int i = 0, ie = nidx.Length; i < ie; ++i)
        {
          sparsity[i + spoffset] = i;
          basevar_nativeidxs[i + nioffset] = nidx[i];
        }
      }
      else
      {
        for (int i = 0, ie = Sparsity.Length; i < ie; ++i)
        {
          sparsity[spoffset + i] = sp[i];
          basevar_nativeidxs[i + nioffset] = nidx[i];
        }
      }
      return Basevar_nativeidxs.Length;
    }

    public virtual int NumInst()
    {
      return this.Basevar_nativeidxs.Length;
    }

    /// <summary>
    /// Writes one native index per element in row-major order from offset, covering the full size
    /// of the variable; unstored positions of a sparse variable get 0.
    /// </summary>
    public virtual void Inst(int offset, long[] nindex)
    {
      if (Sparsity == null)
      {
        for (int i = 0, ie = Basevar_nativeidxs.Length; i < ie; ++i)
          nindex[offset + i] = Basevar_nativeidxs[i];
      }
      else
      {
        int[] shp = GetShape();
        int _p = 1;
        for (int i = 0, ie = shp.Length; i < ie; ++i)
          _p *= shp[i];

        for (int i = 0, ie = _p; i < ie; ++i)
          nindex[offset + i] = 0;
        for (int i = 0, ie = Sparsity.Length; i < ie; ++i)
          nindex[offset + Sparsity[i]] = Basevar_nativeidxs[i];
      }
    }

    /// <summary>
    ///  Set the primal or dual solution value for this 
    ///  variable.
    /// </summary>
    public virtual void Set_values(double[] values, bool primal)
    {

      // A dense variable passes values straight through. A sparse one is expanded to a full-size
      // native index array with index 0 at unstored positions, so values lines up with the full
      // row-major shape.
      if (Sparsity == null)
      {
        Model.SetVariableValues(primal, Basevar_nativeidxs, values);
      }
      else
      {
        int sz = 1;
        for (int j = 0,js = Shape.Length; j < js; ++j)
          sz = sz * Shape[j];

        long[] nidxs_new = new long[sz];

        for (int i = 0, ie = Basevar_nativeidxs.Length; i < ie; ++i)
          nidxs_new[(int)Sparsity[i]] = Basevar_nativeidxs[i];

        Model.SetVariableValues(primal, nidxs_new, values);
      }
    }

    /// <summary>
    /// Fills target from offset with the duals selected by lower. The sparse case uses the same
    /// full-size index expansion as Values, with index 0 at unstored positions.
    /// </summary>
    protected internal virtual void Dual_lu(int offset, double[] target, bool lower)
    {
      if (Sparsity == null)
      {
        /* Case without mappings. Simple read */
        Model.GetVariableDuals(lower, Basevar_nativeidxs, target, offset);
      }
      else
      {
        long[] Basevar_nativeidxsnew = new long[GetSize()];

        for (int i = 0, ie = Sparsity.Length; i < ie; ++i)
          Basevar_nativeidxsnew[(int)Sparsity[i]] = Basevar_nativeidxs[i];

        Model.GetVariableDuals(lower, Basevar_nativeidxsnew, target, offset);
      }
    }

    /// <summary>
    /// Writes values for every element into target from offset in row-major order; primal true is
    /// the path Level uses and false the path Dual uses.
    /// </summary>
    public virtual void Values(int offset, double[] target, bool primal)
    {
      if (Sparsity == null)
      {
        /* Case without mappings. Simple read */
        Model.GetVariableValues(primal,
                                Basevar_nativeidxs, target, offset);
      }
      else
      {
        // Positions not stored read native index 0, the constant term, for which the model gives 0.0.
        long[] b = new long[GetSize()];

        for (int i = 0, ie = Sparsity.Length; i < ie; ++i)
          b[(int)Sparsity[i]] = Basevar_nativeidxs[i];

        Model.GetVariableValues(primal,
                                      b, target, offset);
      }
    }

    /// <summary>
    ///  Set this variable to continuous, if it is integer.
    /// </summary>
    public virtual void Make_continuous()
    {
      GetModel().Make_continuous(Basevar_nativeidxs);
    }

    /// <summary>
    /// Applies to every native index of this variable; unstored positions of a sparse variable have
    /// no index and are not touched.
    /// </summary>
    public virtual void Make_integer()
    {
      GetModel().Make_integer(Basevar_nativeidxs);
    }

  }
}
