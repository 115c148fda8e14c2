namespace evnerel.fusion
{
  /// <summary>
  /// A cone domain built up by chained setters that change this instance; Finalize_and_validate
  /// returns a checked copy.
  /// </summary>
  public sealed class ConeDomain
  {
    protected internal string[][] Indexnames;
    protected internal long Domsize;
    protected internal double[] Domofs;
    protected internal double[] Alpha;
    
    /* Definition of domain.
    
      () Domain size is $d_0\times d_1\times\cdots\times d_n$
      () Exists a nonempty array $\sigma\subseteq\{1,2,\cdots,n\}$ such that
    
      A domain value at index $(i_0,i_1,\cdots,i_n)$ applies to
      the cone $(x_k:k\in\sigma)$ where for $k\not\in\sigma$ $i_k$
      is fixed and for $k\in\sigma$ $i_k$ varies over
      the index range of that dimension.
    
      In other words, a cone is $(x_{i_0      ,i_1      ,\cdots,i_{a- 1},k,i_{a+ 1},\cdots,i_n}: k=0,\cdots,d_a-1)$
      and there are $d_0d_1\cdots d_{a-1}d_{d+1}\cdots d_n$ of them. A cone
      usually reprenting a slice along one axis at a time
    */
    protected internal int[] Shape;
    protected internal bool Int_flag;
    protected internal bool Axisset;
    protected internal int Axisidx;
    protected internal QConeKey Key;
        
    protected internal ConeDomain(QConeKey k, double[] alpha, int[] d)
    {
      // A null d leaves the shape open, to be supplied when the domain is finalized.
      Shape = d != null ? Utils.Tools.Arraycopy(d) : null;
      Domsize = 0L;
      Alpha = alpha;
      Key = k;
      Axisidx = 0;
      Axisset = false;
      Int_flag = false;
      Domofs = null;
      Indexnames = null;
    }
        
    protected internal ConeDomain(QConeKey k, int[] d) : this(k, null, d)
    {
    }
        
    /// <summary>
    /// A shallow copy: the arrays are shared with other.
    /// </summary>
    private ConeDomain(ConeDomain other)
    {
      Key = other.Key;
      Axisidx = other.Axisidx;
      Axisset = other.Axisset;
      Int_flag = other.Int_flag;
      Shape = other.Shape;
      Alpha = other.Alpha;
      Domofs = other.Domofs;
      Domsize = other.Domsize;
      Indexnames = other.Indexnames;
    }
        
    protected internal bool Match_shape(int[] shp)
    {
      // An unset shape matches any shape.
      return Shape == null || Set.Match(shp, Shape);
    }
        
    public ConeDomain Integral()
    {
      Int_flag = true;
      return this;
    }
        
    public bool AxisIsSet()
    {
      return Axisset;
    }
        
    public int GetAxis()
    {
      return Axisidx;
    }
        
    /// <summary>
    /// Semdefinite cones are symmetric, that is, in $sd(n,d)$
    /// n&gt;=d without loss of generality, and accessing an
    /// element with indices $(i_0,i_1,\cdots)$ is equivalent
    /// to accessing $(i_n,i_1,\cdots)$ since the matrix is
    /// symmetric.
    /// 
    /// However, it is possible to treat the cone as having
    /// only the latter axis ranging over $0,1,\cdots,d-1$
    /// (instead of $0,1,\cdots,n-1$) which produces different
    /// results for upper and lower triangular parts. In
    /// other words, using the '-1' axis is the equvivalent to
    /// using the transpose along the -1 axis.
    /// </summary>
    /// <param name="a">Axis to use (changes the selection of values
    /// compared to default).</param>
    /// <returns>The possibly modified cone domain.</returns>
    public ConeDomain Axis(int a)
    {
      // The axis is not checked here; validation happens in Finalize_and_validate.
      Axisidx = a;
      Axisset = true;
      return this;
    }
    
    /// <summary>
    /// Set the shape associated by the cone domain.
    /// </summary>
    /// <param name="dim0">Size of 1-st dimension</param>
    /// <param name="dim1">Size of 2-nd dimension</param>
    /// <param name="dim2">Size of 3-rd dimension</param>
    /// <returns>The modified cone domain.</returns>
    public ConeDomain WithShape(int dim0, int dim1, int dim2)
    {
      return WithShape_(new int[]{dim0, dim1, dim2});
    }
        
    /// <summary>
    /// Set the shape associated by the cone domain.
    /// </summary>
    /// <param name="dim0">Size of 1-st dimension</param>
    /// <param name="dim1">Size of 2-nd dimension</param>
    /// <returns>The modified cone domain.</returns>
    public ConeDomain WithShape(int dim0, int dim1)
    {
      return WithShape_(new int[]{dim0, dim1});
    }
 
    /// <summary>
    /// Set the shape associated by the cone domain.
    /// </summary>
    /// <param name="dim0">Size of 1-st dimension</param>
    /// <returns>The modified cone domain.</returns>
    public ConeDomain WithShape(int dim0)
    {
      return WithShape_(new int[]{dim0});
    }
        
    /// <summary>
    /// Set the shape associated by the cone domain.
    /// </summary>
    /// <param name="shp">Anarray describing the shape of the domain.</param>
    /// <returns>The modified cone domain.</returns>
    public ConeDomain WithShape(int[] shp)
    {
      return WithShape_(Utils.Tools.Arraycopy(shp));
    }
        
    private ConeDomain WithShape_(int[] shp)
    {
      Shape = shp;
      return this;
    }
        
    public ConeDomain WithNamesOnAxis(string[] names, int axis)
    {
      if (Indexnames == null)
      {
        // On first use the array is sized just up to axis; it grows later when a higher axis is
        // named.
        Indexnames = new string[axis + 1][];
        int _g1 = 0, _g2 = 0, _g3 = names.Length;
        string[] tmp2 = new string[_g3 > _g2 ? _g3 - _g2 : 0];
        for (; _g2 < _g3; ++_g1, ++_g2)
        {
          tmp2[_g1] = names[_g2];
        }
        Indexnames[axis] = tmp2;
      }
      else
      {
      }
      
      if (Indexnames.Length < axis + 1)
      {
        string[][] newinames = new string[axis + 1][];
        for (int i = 0, _g = Indexnames.Length; i < _g; ++i)
        {
          newinames[i] = Indexnames[i];
        }
        Indexnames = newinames;
      }
      else
      {
      }

      int _g1_1 = 0, _g2_1 = 0, _g3_1 = names.Length;
      string[] tmp2_1 = new string[_g3_1 > _g2_1 ? _g3_1 - _g2_1 : 0];
      for (; _g2_1 < _g3_1; ++_g1_1, ++_g2_1)
      {
        tmp2_1[_g1_1] = names[_g2_1];
      }
      Indexnames[axis] = tmp2_1;
      
      return this;
    }
    
    /// <summary>
    /// Fixes the shape and computes Domsize; for example, shape (2,3) gives Domsize 6. It then
    /// checks that the names, the axis and the offsets agree with the shape.
    /// </summary>
    private void Finalize_and_validate_inplace(int[] shp)
    {
      Domsize = 1L;
      
      // A shape given to the domain must agree exactly with the shape supplied; if neither is
      // given, the domain is rejected.
      if (Shape == null)
      {
        if (shp != null)
        {
          Shape = shp;
        }
        else
        {
          throw new DimensionError("Missing domain shape");
        }
      }
      else
      {
        if (shp != null)
        {
          if (!(shp.Length == Shape.Length))
          {
            throw new DimensionError("Conflicting shape definitions");
          }
          for (int d = 0, _g = shp.Length; d < _g; ++d)
          {
            if (!(shp[d] == Shape[d]))
            {
              throw new DimensionError("Conflicting shape definitions");
            }
          }
        }
        else
        {
        }
      }

      for (int d = 0, _g = Shape.Length; d < _g; ++d)
      {
        Domsize *= Shape[d];
      }
      
      // Names may not go past the last axis, and any non-null names on an axis must number
      // exactly that axis's extent.
      if (Indexnames != null)
      {
        if (Indexnames.Length > Shape.Length)
        {
          throw new DimensionError("Index names do not match shape");
        }
        for (int d = 0, _g = Indexnames.Length; d < _g; ++d)
        {
          if (Indexnames[d] != null && !(Indexnames[d].Length == Shape[d]))
          {
            throw new DimensionError("Index names do not match shape");
          }
        }
      }
      else
      {
      }
      
      // With no axis set, the cone runs along the last dimension; a scalar shape gives axis -1
      // here.
      if (!Axisset)
      {
        Axisset = true;
        Axisidx = Shape.Length - 1;
      }
      else
      {
        if (Axisidx < 0 || !(Axisidx < Shape.Length))
        {
          throw new DimensionError("Cone axis is invalid");
        }
      }
      
      if (Domofs != null && !(Domofs.Length == Domsize))
      {
        throw new DimensionError("Domain offset does not match shape");
      }
    }
        
    /// <summary>
    /// Validates a copy, so this builder stays reusable with other shapes.
    /// </summary>
    protected internal ConeDomain Finalize_and_validate(int[] shp)
    {
      ConeDomain x = new ConeDomain(this);
      x.Finalize_and_validate_inplace(shp);
      return x;
    }
  }
}
