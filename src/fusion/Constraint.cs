/*
 * Represents a block of constraints as an n-dimensional shape over a flat array of native
 * constraint indexes in row-major order. Queries, updates and slicing all work by mapping shape
 * coordinates to positions in that array. Dual and level values are read from the owning model
 * through those indexes. Updates pass the indexes to the model together with the affected variable
 * indexes. Stacking, indexing and slicing never call the model: they compute a new index array and
 * shape and wrap them in a SliceConstraint bound to the same model.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  public abstract class Constraint
  {
    /// <summary>
    /// One native index per block element in row-major order of Shape; Index and Slice address it
    /// with strides built from Shape.
    /// </summary>
    private int[] Con_nativeidxs;
    private int[] Shape;
    private Model Model;

    /// <summary>
    /// Rebinds to model m but assigns c's shape and index arrays by reference, so both objects
    /// share them.
    /// </summary>
    public Constraint(Constraint c, Model m)
    {
      Model = m;
      Shape = c.Shape;
      Con_nativeidxs = c.Con_nativeidxs;
    }
        
    public Constraint(Model model, int[] shape, int[] con_nativeidxs)
    {
      Model = model;
      Shape = shape;
      Con_nativeidxs = con_nativeidxs;
    }
        
    public override string ToString()
    {
      throw new UnimplementedError("Constraint.toString");
    }
        
    protected internal virtual void ToStringArray(long[] subi, long dstidx, string[] result)
    {
    }
        
    /// <summary>
    /// Fills target from offset with one dual value per constraint in the block; islower is passed
    /// through to the model unchanged.
    /// </summary>
    protected internal virtual void Dual_lu(int offset, double[] target, bool islower)
    {
      Model.GetConstraintDuals(islower, Con_nativeidxs, target, offset);
    }
        
    public virtual double[] Dual()
    {
      // Returns a fresh array with one entry per native index in block order, filled with primal
      // set to false; Level does the same with primal set to true.
      double[] target = new double[Con_nativeidxs.Length];
      Values(false, 0, target);
      return target;
    }
        
    public virtual double[] Level()
    {
      double[] target = new double[Con_nativeidxs.Length];
      Values(true, 0, target);
      return target;
    }
        
    private void Values(bool primal, int offset, double[] target)
    {
      Model.GetConstraintValues(primal, Con_nativeidxs, target, offset);
    }
        
    /// <summary>
    /// Removes a constraint from the model. Notice that deletion of
    /// constraints changes the constraint numbering so any constraint
    /// index obtained should be considered dirty after a delete operation
    /// and should be considered dirty.
    /// </summary>
    public virtual void Remove()
    {
      // Blocks built here, such as stacks and slices, cannot be deleted; ModelConstraint overrides
      // this.
      throw new DeletionError("Only original constraints can be removed");
    }

    public virtual void Update(double[] bfix)
    {
      // Turns the constant array into an expression of this block's shape and routes it through
      // the three-argument overload with bfixupdate set and a NilVariable as x.
      Update(Expr.Reshape(Expr.ConstTerm(bfix), GetShape()), new NilVariable(), true);
    }
        
    public virtual void Update(Expression expr)
    {
      // The expression shape must equal a prefix of the constraint shape, and every remaining
      // constraint axis must have extent 1: for a [3,1] constraint, shapes [3] and [3,1] pass,
      // while [3,2] and [2] raise DimensionError.
      int[] exprShape = expr.GetShape();
      if (Shape.Length < exprShape.Length)
      {
        throw new DimensionError("Expression shape does not match constraint");
      }
      for (int d = 0, _g1 = exprShape.Length; d < _g1; ++d)
      {
        if (!(exprShape[d] == Shape[d]))
        {
          throw new DimensionError("Expression shape does not match constraint");
        }
      }
      for (int d = exprShape.Length, _g1 = Shape.Length; d < _g1; ++d)
      {
        if (!(Shape[d] == 1))
        {
          throw new DimensionError("Expression shape does not match constraint");
        }
      }
      Model.Update(Con_nativeidxs, expr);
    }
        
    public virtual void Update(Expression expr, Variable x, bool bfixupdate)
    {
      // Same shape rule as the single-argument overload, with the rank taken from GetND.
      int xnd = GetND();
      int[] exprshape = expr.GetShape();
      if (xnd < exprshape.Length)
      {
        throw new DimensionError("Expression shape does not match constraint");
      }
      for (int d = 0, _g1 = exprshape.Length; d < _g1; ++d)
      {
        if (!(exprshape[d] == Shape[d]))
        {
          throw new DimensionError("Expression shape does not match constraint");
        }
      }
      for (int d = exprshape.Length, _g1 = Shape.Length; d < _g1; ++d)
      {
        if (!(Shape[d] == 1))
        {
          throw new DimensionError("Expression shape does not match constraint");
        }
      }
      // Collects the native indexes of x's entries; a negative index marks a semidefinite term,
      // and this path rejects it.
      int n = x.NumInst();
      long[] numericvarIdxs;
      // When x has fewer instantiated entries than its size, the overload with a sparsity buffer is
      // used; only the indexes are kept.
      if (n < x.GetSize())
      {
        long[] wrksparsity = new long[n];
        x.Inst(0, wrksparsity, 0, numericvarIdxs = new long[n]);
      }
      else
      {
        x.Inst(0, numericvarIdxs = new long[n]);
      }
      for (int i = 0; i < n; ++i)
      {
        if (numericvarIdxs[i] < 0L)
        {
          throw new UpdateError("Semidefinite terms cannot be updated");
        }
      }
      // With n of 0 or 1 the loop never runs and the list counts as in order, so the sorting
      // branch always sees at least two entries.
      bool inorder = true;
      for (int i = 0, ii_1 = n - 1; i < ii_1; ++i)
      {
        inorder = inorder && numericvarIdxs[i] < numericvarIdxs[i + 1];
      }
      int[] x_nativeidxs_1;
      // A strictly increasing list is copied as it is; with bfixupdate a leading 0 goes before the
      // variable indexes, as in the sorted branch.
      if (inorder)
      {
        if (!bfixupdate)
        {
          int _g = 0;
          int _g1 = 0;
          int _g2 = n;
          int _g3 = _g2 > _g1 ? _g2 - _g1 : 0;
          x_nativeidxs_1 = new int[_g3];
          while (_g1 < _g2)
          {
            x_nativeidxs_1[_g++] = (int) numericvarIdxs[_g1++];
          }
        }
        else
        {
          x_nativeidxs_1 = new int[n + 1];
          x_nativeidxs_1[0] = 0;
          for (int i = 0, _g1 = n; i < _g1; ++i)
          {
            x_nativeidxs_1[1 + i] = (int) numericvarIdxs[i];
          }
        }
      }
      else
      {
        int _g = 0;
        int _g1 = 0;
        int _g2 = n;
        int _g3 = _g2 > _g1 ? _g2 - _g1 : 0;
        // sortidx starts as the identity permutation; the passes below read numericvarIdxs through
        // it and expect neighbours in ascending order.
        long[] sortidx = new long[_g3];
        while (_g1 < _g2)
        {
          sortidx[_g++] = _g1++;
        }
        CommonTools.ArgQsort(sortidx, numericvarIdxs, null, 0L, n);
        // Counts distinct indexes as one plus the number of strict increases between neighbours,
        // and adds a slot for the leading 0 under bfixupdate. Example: [5,2,5,3] sorts to 2,3,5,5,
        // which gives 3 distinct values and the list [2,3,5], or [0,2,3,5] with bfixupdate.
        int updatelen = 1;
        for (int i = 1; i < n; ++i)
        {
          if (numericvarIdxs[(int) sortidx[i - 1]] < numericvarIdxs[(int) sortidx[i]])
          {
            ++updatelen;
          }
        }
        if (bfixupdate)
        {
          ++updatelen;
        }
        x_nativeidxs_1 = new int[updatelen];
        int j = 0;
        if (bfixupdate)
        {
          x_nativeidxs_1[0] = 0;
          ++j;
        }
        // Writes the smallest index, then appends each later one only when it exceeds its
        // predecessor, dropping duplicates.
        x_nativeidxs_1[j] = (int) numericvarIdxs[(int) sortidx[0]];
        for (int i = 1; i < n; ++i)
        {
          if (numericvarIdxs[(int) sortidx[i - 1]] < numericvarIdxs[(int) sortidx[i]])
          {
            ++j;
            x_nativeidxs_1[j] = (int) numericvarIdxs[(int) sortidx[i]];
          }
        }
      }
      Model.Update(Con_nativeidxs, expr, x_nativeidxs_1);
    }
        
    public virtual void Update(Expression expr, Variable x)
    {
      Update(expr, x, false);
    }
    
    public virtual Model Get_model()
    {
      return Model;
    }
    public virtual int Get_nd()
    {
      return Shape.Length;
    }
        
    /// <summary>
    /// Retrieves the total number of constraints in the block: $ \prod_{k}{shape[k]} $
    /// </summary>
    /// <returns>Number of constraints.</returns>
    public virtual long Size()
    {
      // Accumulates in a long; an empty shape gives 1 and any zero extent gives 0.
      long s = 1L;
      for (int i = 0, _g = Shape.Length; i < _g; ++i)
      {
        s *= Shape[i];
      }
      return s;
    }
    
    public static Constraint Stack(Constraint[] clist, int dim)
    {
      return Dstack(clist, dim);
    }
        
    public static Constraint Stack(Constraint v1, Constraint v2, Constraint v3, int dim)
    {
      return Dstack(new Constraint[]{v1, v2, v3}, dim);
    }
       
    public static Constraint Stack(Constraint v1, Constraint v2, int dim)
    {
      return Dstack(new Constraint[]{v1, v2}, dim);
    }
       
    /// <summary>
    /// Hstack joins along axis 1 and Vstack along axis 0; every Stack overload goes through Dstack.
    /// </summary>
    public static Constraint Hstack(Constraint[] clist)
    {
      return Dstack(clist, 1);
    }
        
    public static Constraint Vstack(Constraint[] clist)
    {
      return Dstack(clist, 0);
    }
        
    public static Constraint Hstack(Constraint v1, Constraint v2, Constraint v3)
    {
      return Dstack(new Constraint[]{v1, v2, v3}, 1);
    }
        
    public static Constraint Vstack(Constraint v1, Constraint v2, Constraint v3)
    {
      return Dstack(new Constraint[]{v1, v2, v3}, 0);
    }
       
    public static Constraint Hstack(Constraint v1, Constraint v2)
    {
      return Dstack(new Constraint[]{v1, v2}, 1);
    }
       
    public static Constraint Vstack(Constraint v1, Constraint v2)
    {
      return Dstack(new Constraint[]{v1, v2}, 0);
    }
    
    /// <summary>
    /// Joins the blocks along axis dim into one SliceConstraint. Operands must agree on every other
    /// axis once each is padded with trailing extents of 1 to a common rank.
    /// </summary>
    protected internal static Constraint Dstack(Constraint[] c, int dim)
    {
      // Identify model
      Model M = null;
      // M becomes the first non-null model found; a later operand with a different non-null model
      // raises ModelError, with '?' shown for an unnamed model.
      for (int i = 0, _g = c.Length; i < _g; ++i)
      {
        if (M == null)
        {
          M = c[i].GetModel();
        }
        else
        {
          if (c[i].Model != null && !object.ReferenceEquals(c[i].Model, M))
          {
            StringBuffer sb = new StringBuffer();
            string xname = M.GetName().Length > 0 ? M.GetName() : "?";
            string yname = c[i].GetModel().GetName().Length > 0 ? c[i].GetModel().GetName() : "?";
            sb.A("Constraints belong to different models: '").A(xname).A("' and '").A(yname).A("'");
            throw new ModelError(sb.ToString());
          }
        }
      }
      
      // Remaining code is for the case c.size()>0
      if (c.Length == 0)
      {
        // An empty list yields a block of shape [0] with no model and no indexes.
        return new SliceConstraint(null, new int[1], new int[0]);
      }
      else if (c.Length == 1)
      {
        // A single operand is returned itself, not a copy.
        return c[0];
      }
      
      // Compute maximum dimension
      int maxdim = 1;
      // The common rank is at least 1, and a dim equal to it appends a new axis: two shape [3]
      // blocks stacked with dim 1 get rank 2 and are each treated as [3,1].
      for (int k = 0, _g = c.Length; k < _g; ++k)
      {
        maxdim = c[k].GetND() > maxdim ? c[k].GetND() : maxdim;
      }
      if (dim == maxdim)
      {
        ++maxdim;
      }
      int numoper = c.Length;
      int[,] dims = new int[numoper, maxdim];
      // Axes an operand lacks default to extent 1, which lets lower-rank operands stack with
      // higher-rank ones.
      for (int i = 0, _g = numoper; i < _g; ++i)
      {
        for (int j = 0; j < maxdim; ++j)
        {
          dims[i, j] = 1;
        }
      }
      
      int ii = 0, jj = 0, tmp1 = numoper;
      int[] tmp2 = new int[tmp1 > jj ? tmp1 - jj : 0];
      for (; jj < tmp1; ++ii, ++jj)
      {
        tmp2[ii] = c[jj].GetSize();
      }
      int[] cattnum = tmp2;
      int totalcat = 0;
      for (int i = 0, _g = numoper; i < _g; ++i)
      {
        totalcat += cattnum[i];
      }
      for (int i = 0, _g = numoper; i < _g; ++i)
      {
        int[] cshape = c[i].GetShape();
        for (int j = 0, _g1 = cshape.Length; j < _g1; ++j)
        {
          dims[i, j] = cshape[j];
        }
      }
      
      // Any dim larger than the highest operand rank raises DimensionError here.
      if (dim < 0 || dim > maxdim)
      {
        throw new DimensionError("Invalid stacking dimension");
      }
      // Every axis except dim must have the same extent in all operands.
      for (int j = 0; j < dim; ++j)
      {
        for (int k = 1, _g1 = numoper; k < _g1; ++k)
        {
          if (!(dims[0, j] == dims[k, j]))
          {
            throw new DimensionError("Constraint dimensions do not match");
          }
        }
      }
      for (int j = dim + 1, _g = maxdim; j < _g; ++j)
      {
        for (int k = 1, _g1 = numoper; k < _g1; ++k)
        {
          if (!(dims[0, j] == dims[k, j]))
          {
            throw new DimensionError("Constraint dimensions do not match");
          }
        }
      }
      
      // Construct combined nativeindexes and shape
      int[] xprnativeidxs = new int[totalcat];
      // The result shape copies the first operand's extents, then sums the extents along dim.
      int i_1 = 0, _g1_1 = 0, _g2_1 = maxdim;
      int[] sz = new int[_g2_1 > _g1_1 ? _g2_1 - _g1_1 : 0];
      for (; _g1_1 < _g2_1; ++i_1, ++_g1_1)
      {
        sz[i_1] = dims[0, _g1_1];
      }
      
      for (int i = 1; i < numoper; ++i)
      {
        sz[dim] += dims[i, dim];
      }

      // Concatenating along an existing dimension
      if (dim == 0)
      {
        // Along axis 0 each operand is one contiguous run in row-major order, so the index arrays
        // are appended in operand order: [2,3] and [4,3] give shape [6,3], with the first 6
        // entries from the first operand.
        int xprnativeidxss = 0;
        for (int i = 0, _g = c.Length; i < _g; ++i)
        {
          int _g1_2 = c[i].Con_nativeidxs.Length;
          Utils.Tools.Arraycopy(c[i].Con_nativeidxs, 0, xprnativeidxs, xprnativeidxss, _g1_2);
          xprnativeidxss += _g1_2;
        }
      }
      else
      {
        int ii_2 = 0, jj_1 = 0, tmp1_1 = numoper;
        int[][] tmp2_1 = new int[tmp1_1 > jj_1 ? tmp1_1 - jj_1 : 0][];
        for (; jj_1 < tmp1_1; ++ii_2, ++jj_1)
        {
          tmp2_1[ii_2] = c[jj_1].Con_nativeidxs;
        }
        int[][] xprconidxs = tmp2_1;
        if (dim < maxdim)
        {
          // span counts the combinations of axes before dim, and concatstride counts the elements
          // in one step along dim.
          int span = 1, concatstride = 1;
          for (int i = 0; i < dim; ++i)
          {
            span *= sz[i];
          }
          
          for (int i = dim + 1; i < maxdim; ++i)
          {
            concatstride *= sz[i];
          }
          
          // Copy data
          for (int dstpos = 0, prefix = 0, _g3 = span; prefix < _g3; ++prefix)
          {
            for (int objidx = 0, _g = numoper; objidx < _g; ++objidx)
            {
              // For each prefix, each operand contributes its extent along dim times concatstride
              // contiguous entries. Example: Hstack of [2,3] and [2,1] has span 2 and concatstride
              // 1, so the result takes op0[0..2], op1[0], op0[3..5], op1[1] in shape [2,4]. Two
              // [3] blocks along a new axis 1 interleave as a0,b0,a1,b1,a2,b2.
              int tstpos = 0;
              int oppartspan = dims[objidx, dim];
              for (int partidx = 0, _g1 = oppartspan; partidx < _g1; ++partidx)
              {
                for (int j = 0, _g2 = concatstride; j < _g2; ++j)
                {
                  // prefix*concatstride*oppartspan is where this operand's run for the current
                  // prefix starts; tstpos walks through that run.
                  xprnativeidxs[dstpos] = xprconidxs[objidx][prefix * concatstride * oppartspan + tstpos];
                  ++dstpos;
                  ++tstpos;
                }
              }
            }
          }
        }
        else
        {
          // 'dim' is exactly one after the last and we append the operands in index order
          
          int totalspan = 1;
          for (int i = 0, _g = maxdim; i < _g; ++i)
          {
            totalspan *= sz[i];
          }
          
          // Copy data
          for (int dstpos = 0, elemidx = 0, _g = totalspan; elemidx < _g; ++elemidx)
          {
            for (int objno = 0, _g1 = numoper; objno < _g1; ++objno)
            {
              xprnativeidxs[dstpos] = xprconidxs[objno][elemidx];
              ++dstpos;
            }
          }
        }
      }
      
      // The combined block is bound to the model found above.
      return new SliceConstraint(M, sz, xprnativeidxs);
    }
    
    /// <summary>
    /// Extract element of a $n$-dimensional block.
    /// </summary>
    /// <param name="idxa">Indexes to reference the element.</param>
    /// <returns>Element of the block.</returns>
    public virtual Constraint Index(int[] idxa)
    {
      // The key needs one coordinate per axis, each within 0 and that axis's extent minus one.
      if (!(idxa.Length == Shape.Length))
      {
        throw new DimensionError("variable shape and slice do not match");
      }
      for (int k = 0, _g = Shape.Length; k < _g; ++k)
      {
        if (idxa[k] < 0 || idxa[k] >= Shape[k])
        {
          throw new IndexError("index is out of bounds");
        }
      }
      
      // Converts the key to a row-major offset: for shape [2,3] the strides are [3,1], so key
      // [1,2] selects entry 5. The result is a 0-dimensional block over that one native index.
      int nd = Shape.Length;
      long[] stride = new long[nd];
      stride[nd - 1] = 1L;
      for (int k = 1, _g = nd; k < _g; ++k)
      {
        stride[nd - k - 1] = stride[nd - k] * Shape[nd - k];
      }
      
      int idxaval = 0;
      for (int i = 0, _g = nd; i < _g; ++i)
      {
        idxaval += (int) (stride[i] * idxa[i]);
      }
      return new SliceConstraint(Model, new int[0], new int[]{Con_nativeidxs[idxaval]});
    }
        
    /// <summary>
    /// A shorthand to extract an element of a monodimensional block or
    /// the entire block of dimension 1.
    /// 
    /// <code>idx = <a href="../../javadoc/_index.html">index</a>  ---&gt; x.index(new int[]{idx})</code>
    /// </summary>
    /// <param name="idx">Index of the parameter to extract.</param>
    /// <returns>The parameter at the specified location.</returns>
    public virtual Constraint Index(int idx)
    {
      // A 0-dimensional block indexed at 0 is returned itself; otherwise the block must be
      // 1-dimensional.
      if (Shape.Length == 0 && idx == 0)
      {
        return this;
      }
      else
      {
        if (!(Shape.Length == 1))
        {
          throw new DimensionError("Variable shape and slice do not match");
        }
        if (idx < 0 || idx >= Shape[0])
        {
          throw new IndexError("Index is out of bounds");
        }
        return new SliceConstraint(Model, new int[0], new int[]{Con_nativeidxs[idx]});
      }
    }
        
    /// <summary>
    /// Extract $n$-d slices of $n$-d blocks
    /// </summary>
    /// <param name="firsta">Starting index of each dimension.</param>
    /// <param name="lasta">Ending index (exclusive) of each dimension.</param>
    /// <returns>The specified slice of a block.</returns>
    public virtual Constraint Slice(int[] firsta, int[] lasta)
    {
      // Both bound arrays need one entry per axis with 0 <= first <= last <= extent; equal bounds
      // on any axis make the slice empty.
      if (!(firsta.Length == lasta.Length))
      {
        throw new SliceError("invalid slice");
      }
      if (!(firsta.Length == Shape.Length))
      {
        throw new DimensionError("variable shape and slice do not match");
      }
      for (int k = 0, _g = Shape.Length; k < _g; ++k)
      {
        if (firsta[k] < 0 || lasta[k] > Shape[k])
        {
          throw new IndexError("slice is out of bounds");
        }
        if (firsta[k] > lasta[k])
        {
          throw new SliceError("invalid slice");
        }
      }
      
      int L = Shape.Length;

      {
        int ii = 0, jj = 0, tmp1 = L;
        int[] tmp2 = new int[tmp1 > jj ? tmp1 - jj : 0];
        for (; jj < tmp1; ++ii, ++jj)
        {
          tmp2[ii] = lasta[jj] - firsta[jj];
        }
        int[] dims = tmp2;
        long length = 1;
        for (int i = 0, _g = L; i < _g; ++i)
        {
          length *= lasta[i] - firsta[i];
        }
        
        // An empty region returns its shape with no indexes and skips the walk below.
        if (length == 0)
        {
          return new SliceConstraint(Model, dims, new int[0]);
        }
        
        // Example: shape [3,4], firsta [1,1], lasta [3,3] give strides [4,1] and a start offset of
        // 5. The walk reads 5 and 6, carries to 9, then reads 9 and 10, giving a [2,2] slice.
        int[] inds = new int[length];
        int[] strides = new int[L];
        strides[L - 1] = 1;
        for (int k = 1, _g = L; k < _g; ++k)
        {
          strides[L - k - 1] = strides[L - k] * Shape[L - k];
        }
        
        // Compute offsets within this coneresponding to block hyperplane
        int offset = 0;
        for (int i = 0, _g = L; i < _g; ++i)
        {
          offset += firsta[i] * strides[i];
        }
        
        // offsets[k] holds the linear position where the current run at axis k starts, and pos
        // holds the current key; both start at the slice's first corner.
        int[] offsets;
        {
          int ii_1 = 0, jj_2 = 0, tmp1_1 = L;
          int[] tmp2_1 = new int[tmp1_1 > jj_2 ? tmp1_1 - jj_2 : 0];
          for (; jj_2 < tmp1_1; ++ii_1, ++jj_2)
          {
            tmp2_1[ii_1] = offset;
          }
          offsets = tmp2_1;
        }

        // Corresponding position in  hyperplane
        int[] pos;
        {
          int ii_2 = 0, jj_3 = 0, tmp1_2 = L;
          int[] tmp2_2 = new int[tmp1_2 > jj_3 ? tmp1_2 - jj_3 : 0];
          for (; jj_3 < tmp1_2; ++ii_2, ++jj_3)
          {
            tmp2_2[ii_2] = firsta[jj_3];
          }
          pos = tmp2_2;
        }
        // Main loop filling indexes
        for (int i = 0; i < length; ++i)
        {
          // Reads the current element, then steps one place along the last axis.
          inds[i] = Con_nativeidxs[offsets[L - 1]];
          ++pos[L - 1];
          offsets[L - 1] += strides[L - 1];
          
          // Carry
          if (!(pos[L - 1] < lasta[L - 1]))
          {
            // The carry resets each exhausted axis to its first index and advances the next outer
            // axis by its stride. It stops at axis 0, which overflows only after the last element
            // has been read.
            int j = L - 1;
            while (j > 0 && !(pos[j] < lasta[j]))
            {
              pos[j] = firsta[j];
              ++pos[j - 1];
              offsets[j - 1] += strides[j - 1];
              --j;
            }
            
            // Copy the (partial) carry down to the 'less significant' indexes
            for (int k = j + 1; k < L; ++k)
            {
              // Inner axes restart from the new start position of the outer axis.
              offsets[k] = offsets[j];
            }
          }
          else
          {
          }
        }
        
        return new SliceConstraint(GetModel(), dims, inds);
      }
    }
        
    /// <summary>
    /// Retrieve an interval from a 1-d block.
    /// 
    /// <code>
    ///   (first, last) ---&gt; x.Slice(new int[]{first}, new int[]{last})
    /// </code>
    /// </summary>
    /// <param name="first">Index of the first element in the interval.</param>
    /// <param name="last">Index of the last element of the interval (exclusive).</param>
    /// <returns>A variable coneresponding to a slice from x.</returns>
    public virtual Constraint Slice(int first, int last)
    {
      if (!(Shape.Length == 1))
      {
        throw new DimensionError("Variable shape and slice do not match");
      }
      // Only 1-dimensional blocks are accepted; the full range returns this block itself before
      // the bounds checks.
      if (first == 0 && last == Shape[0])
      {
        return this;
      }
      else
      {
        if (first < 0 || last > Shape[0])
        {
          throw new IndexError("Slice is out of bounds");
        }
        if (first > last)
        {
          throw new SliceError("Invalid slice");
        }
        // Copies native indexes first through last-1 into a new block of shape [last-first].
        int[] tmp2_3 = new int[]{last - first};
        int i = 0, _g1 = first, _g2 = last;
        int[] tmp2 = new int[_g2 > _g1 ? _g2 - _g1 : 0];
        for (; _g1 < _g2; ++i, ++_g1)
        {
          tmp2[i] = Con_nativeidxs[_g1];
        }
        int[] conidxs = tmp2;
        return new SliceConstraint(Model, tmp2_3, conidxs);
      }
    }
    
    /// <summary>
    /// Retrieves the number of dimensions (i.e. the length of the shape array).
    /// </summary>
    /// <returns>The number of dimensions.</returns>
    public virtual int GetND()
    {
      return Shape.Length;
    }
        
    /// <summary>
    /// Retrieves the total number of elements in the block: $ \prod_{k}{shape[k]} $.
    /// </summary>
    /// <returns>Number of elements in the block.</returns>
    public virtual int GetSize()
    {
      // Same product as Size, but accumulated in an int.
      int s = 1;
      for (int i = 0, _g = Shape.Length; i < _g; ++i)
      {
        s *= Shape[i];
      }
      return s;
    }
        
    /// <summary>
    /// Retrieves the reference to the model.
    /// </summary>
    /// <returns>Blocks model.</returns>
    public virtual Model GetModel()
    {
      return Model;
    }
        
    /// <summary>
    /// Retrieves the block shape (i.e. sizes of the block
    /// along every dimension).
    /// </summary>
    /// <returns>Block shape.</returns>
    public virtual int[] GetShape()
    {
      // Returns a copy, so changing it does not alter the block's shape.
      int _g = 0;
      int _g1 = 0;
      int _g2 = Shape.Length;
      int[] tmp2 = new int[_g2 > _g1 ? _g2 - _g1 : 0];
      while (_g1 < _g2)
      {
        tmp2[_g++] = Shape[_g1++];
      }
      return tmp2;
    }
        
    protected internal virtual int[] GetNativeidxs()
    {
      // Returns the internal array itself; callers share it with this block.
      return Con_nativeidxs;
    }
  }
}
