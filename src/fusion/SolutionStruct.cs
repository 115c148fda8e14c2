using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  /// <summary>
  /// Storage for a primal-dual solution to
	/// an optimization problem, with the solution having
	/// the form:
  /// <para>
  /// <c>A;x=c</c>
  /// </para>
  /// <para>
  /// <c>x &lt;= 0</c>
  /// </para>
  /// <para>
  /// <c>x_i &lt;= 0 for i=0,...,numvar-1</c>
  /// </para>
  /// <para>
  /// <c>x_i &lt; K</c>
  /// </para>, where <c>K</c> is a convex
  /// cone. The type of the status fields, which
	/// is where the information is stored,
  /// is defined in <c>SolutionStatus</c>.
  /// </summary>
	public class SolutionStruct
	{
	  public double[] Accy, Accx;
	  public int[] Accptr;
	  public double[] Barx, Bars;
	  public double[] Y,Suc, Slc, Yx;
	  public double[] Xc, Xx, Slx, Sux;
	  public double Dobj, Pobj;
	  public ProblemStatus Probstatus;
	  public SolutionStatus Dstatus, Pstatus;
	  public int Sol_numcon, Sol_numvar, Sol_numbarvar;
	  public int Sol_numacc, Sol_numaccelm;

    /// <summary>
    /// Make an empty solution
    /// <para>
    /// Construct a primal-dual solution with the given number of
		/// variables, constraints, bar variables, and affine conic
		/// expressions.
    /// </para>
    /// </summary>
	  /// <param name="numvar">
    /// Number of variables
    /// </param>
	  /// <param name="numcon">
    /// Number of constraints
    /// </param>
	  /// <param name="numbarvar">
    /// Number of bar variables
    /// </param>
	  /// <param name="numacc">
    /// Number of ACCs
    /// </param>
	  /// <param name="numaccelm">
    /// Storage required for ACCs
    /// </param>
	  public SolutionStruct(int numvar,int numcon,int numbarvar,int numacc,int numaccelm)
	  {
	    this.Pobj = 0;
	    this.Dobj = 0;
	    this.Pstatus = SolutionStatus.Unknown;
	    this.Dstatus = SolutionStatus.Unknown;
	    this.Probstatus = ProblemStatus.Unknown;
	    this.Sol_numvar = numvar;
	    this.Sol_numcon = numcon;
	    this.Sol_numbarvar = numbarvar;
	    this.Sol_numacc = numacc;
	    this.Sol_numaccelm = numaccelm;
	    this.Slx = null;
	    this.Sux = null;
	    this.Xx = null;
	    this.Yx = null;
	    this.Slc = null;
	    this.Suc = null;
	    this.Y = null;
	    this.Xc = null;
	    this.Barx = null;
	    this.Bars = null;
	    this.Accx = null;
	    this.Accy = null;
	    this.Accptr = null;

	    // A zero or negative count leaves the matching arrays null. Resize and the acceptance of
	    // later sizes depend on which arrays exist.
	    if (numvar > 0)
	    {
	      this.Slx = new double[numvar];
	      this.Sux = new double[numvar];
	      this.Xx = new double[numvar];
	      this.Yx = new double[numvar];
	    } // if

	    if (numbarvar > 0)
	    {
	      this.Barx = new double[numbarvar];
	      this.Bars = new double[numbarvar];
	    } // if

	    if (numcon > 0)
	    {
	      this.Slc = new double[numcon];
	      this.Suc = new double[numcon];
	      this.Y = new double[numcon];
	      this.Xc = new double[numcon];
	    }

	    if (numacc > 0)
	    {
	      this.Accx = new double[numaccelm];
	      this.Accy = new double[numaccelm];
	      // Accptr has one entry more than the number of ACCs, because it holds start offsets with
	      // a final end marker.
	      this.Accptr = new int[numacc + 1];
	    } // if
	  } // consturctor


    /// <summary>
    /// Make deep copy of solution
    /// </summary>
	  public SolutionStruct(SolutionStruct that)
	  {
	    this.Sol_numcon = that.Sol_numcon;
	    this.Sol_numvar = that.Sol_numvar;
	    this.Sol_numbarvar = that.Sol_numbarvar;
	    this.Sol_numacc = that.Sol_numacc;
	    this.Sol_numaccelm = that.Sol_numaccelm;
	    this.Pstatus = that.Pstatus;
	    this.Dstatus = that.Dstatus;
	    this.Probstatus = that.Probstatus;
	    this.Pobj = that.Pobj;
	    this.Dobj = that.Dobj;
	    this.Xc = that.Xc != null ? Tools.Arraycopy(that.Xc) : null;
	    this.Xx = that.Xx != null ? Tools.Arraycopy(that.Xx) : null;
	    this.Yx = that.Yx != null ? Tools.Arraycopy(that.Yx) : null;
	    this.Slc = that.Slc != null ? Tools.Arraycopy(that.Slc) : null;
	    this.Suc = that.Suc != null ? Tools.Arraycopy(that.Suc) : null;
	    this.Y = that.Y != null ? Tools.Arraycopy(that.Y) : null;
	    this.Barx = that.Barx != null ? Tools.Arraycopy(that.Barx) : null;
	    this.Bars = that.Bars != null ? Tools.Arraycopy(that.Bars) : null;
	    this.Slx = that.Slx != null ? Tools.Arraycopy(that.Slx) : null;
	    this.Sux = that.Sux != null ? Tools.Arraycopy(that.Sux) : null;
	    this.Accptr = that.Accptr != null ? Tools.Arraycopy(that.Accptr) : null;
	    this.Accx = that.Accx != null ? Tools.Arraycopy(that.Accx) : null;
	    this.Accy = that.Accy != null ? Tools.Arraycopy(that.Accy) : null;
	  }

    /// <summary>
    /// Make deep copy of solution
    /// </summary>
	  public virtual SolutionStruct Clone()
	  {
	    return new SolutionStruct(this);
	  }

    /// <summary>
    /// Resize
    /// <para>
    /// Increase the size of the arrays of the solution. Increases them to max size of previous size * 2 and
		/// input size. If no resizing needed, do nothing
    /// </para>
    /// </summary>
	  /// <param name="numvar">
    /// Number of variables
    /// </param>
	  /// <param name="numcon">
    /// Number of constraints
    /// </param>
	  /// <param name="numbarvar">
    /// Number of barvars
    /// </param>
	  /// <param name="numacc">
    /// Number of accs
    /// </param>
	  /// <param name="numaccelm">
    ///  Number of elements in accs
    /// </param>
	  public virtual void Resize(int numvar,int numcon,int numbarvar,int numacc,int numaccelm)
	  {
	    if (numacc <= 0)
	    {
	      this.Sol_numacc = 0;
	    }
	    else
	    {
	      // Accptr.Length-1 is the current ACC capacity. When growing, the capacity is doubled, or
	      // raised to numacc if that is larger.
	      if (numacc <= (this.Accptr.Length - 1))
	      {
	        this.Sol_numacc = numacc;
	      }
	      else
	      {
	        int sz = (this.Accptr.Length - 1) * 2;
	        if (sz < numacc)
	          sz = numacc;

	        int[] accptr_tmp = new int[sz + 1];
	        Tools.Arraycopy(this.Accptr,0,accptr_tmp,0,this.Accptr.Length);
	        this.Accptr = accptr_tmp;
	        this.Sol_numacc = numacc;
	      } // if
	    } // if

	    if (numaccelm <= 0)
	    {
	      this.Sol_numaccelm = 0;
	    }
	    else
	    {
	      if (numaccelm <= this.Accx.Length)
	      {
	        this.Sol_numaccelm = numaccelm;
	      }
	      else
	      {
	        int sz = this.Accx.Length * 2;
	        if (sz < numaccelm)
	          sz = numaccelm;

	        double[] accx_tmp = new double[sz];
	        double[] accy_tmp = new double[sz];
	        Tools.Arraycopy(this.Accx,0,accx_tmp,0,this.Accx.Length);
	        Tools.Arraycopy(this.Accy,0,accy_tmp,0,this.Accy.Length);
	        this.Accx = accx_tmp;
	        this.Accy = accy_tmp;
	        this.Sol_numaccelm = numaccelm;
	      } // if
	    } // if

	    // Resize if needed
	    if (numbarvar < 0)
	    { // Nothing to do
	    }
	    else if (numbarvar <= this.Sol_numbarvar)
	    { // No increase required
	      // Update number of vars
	      this.Sol_numbarvar = numbarvar;
	    }
	    else if (numbarvar <= this.Barx.Length)
	    {
	      this.Sol_numbarvar = numbarvar;
	    }
	    else
	    {
	      // Bar-variable growth has headroom: the new size is max(2*old count, requested+100).
	      // Example: old count 10 and request 30 give max(20, 130) = 130. Sol_numbarvar is set to
	      // the new array size, not to the requested count.
	      int size = (Sol_numbarvar * 2 > numbarvar + (100)) ? (Sol_numbarvar * 2) : numbarvar + (100);
	      this.Barx = CommonTools.Resize(this.Barx,size);
	      this.Bars = CommonTools.Resize(this.Bars,size);
	      this.Sol_numbarvar = size;
	    }// if/else

    /*----------------------------------------------------------------------*/
	    if (numvar < 0)
	    { // Nothing to do
	    }
	    else if (numvar <= this.Sol_numvar)
	    { // No increase required
	      // Update number of vars
	      this.Sol_numvar = numvar;
	    }
	    else if (numvar <= this.Xx.Length)
	    { // No increase required
	      // Variables that come back into use between the old count and the array capacity are
	      // zeroed, because those slots may still hold stale values.
	      for (int i = Sol_numvar, _end = numvar; i < _end; ++i)
	      {
	        this.Slx[i] = 0; this.Sux[i] = 0; this.Xx[i] = 0; this.Yx[i] = 0;
	      }
	      // Set addition values to 0
	      this.Sol_numvar = numvar;
	    }
	    else
	    { // Increase size
	      // New capacity is max(2*old count, requested+100). Example: old count 50 and request 60
	      // give max(100, 160) = 160. The old arrays are copied into the first part of the new
	      // ones.
	      int size = (Sol_numvar * 2 > numvar + (100)) ? (Sol_numvar * 2) : numvar + (100);
	      double[] Slx_tmp = new double[size];
	      Tools.Arraycopy(this.Slx,0,Slx_tmp,0,this.Slx.Length); this.Slx = Slx_tmp;
	      double[] Sux_tmp = new double[size];
	      Tools.Arraycopy(this.Sux,0,Sux_tmp,0,this.Sux.Length); this.Sux = Sux_tmp;
	      double[] Xx_tmp = new double[size];
	      Tools.Arraycopy(this.Xx,0,Xx_tmp,0,this.Xx.Length); this.Xx = Xx_tmp;
	      double[] Yx_tmp = new double[size];
	      Tools.Arraycopy(this.Yx,0,Yx_tmp,0,this.Yx.Length); this.Yx = Yx_tmp;
	      for (int i = Sol_numvar; i < numvar; ++i)
	      {
	        this.Slx[i] = 0; this.Sux[i] = 0; this.Xx[i] = 0;
	      }
	      this.Sol_numvar = numvar;
	    }

    /*----------------------------------------------------------------------*/
	    if (numcon < 0)
	    { // Nothing to do
	    }
	    else if (numcon <= this.Sol_numcon)
	    { // No increase required
	      this.Sol_numcon = numcon;
	    }
	    else if (numcon <= this.Xc.Length)
	    { // No increase required
	      for (int i = Sol_numcon, _end = numcon; i < _end; ++i)
	      {
	        this.Slc[i] = 0; this.Suc[i] = 0; this.Xc[i] = 0; this.Y[i] = 0;
	      }
	      this.Sol_numcon = numcon;
	    }
	    else
	    { // Increase size
	      // Constraint arrays use the same growth rule: max(2*old count, requested+100).
	      int size = Sol_numcon * 2 > numcon + (100) ? Sol_numcon * 2 : numcon + (100);
	      double[] Slc_tmp = new double[size];
	      Tools.Arraycopy(this.Slc,0,Slc_tmp,0,this.Slc.Length); this.Slc = Slc_tmp;
	      double[] Suc_tmp = new double[size];
	      Tools.Arraycopy(this.Suc,0,Suc_tmp,0,this.Suc.Length); this.Suc = Suc_tmp;
	      double[] Xc_tmp = new double[size];
	      Tools.Arraycopy(this.Xc,0,Xc_tmp,0,this.Xc.Length); this.Xc = Xc_tmp;
	      double[] dpY = new double[size];
	      Tools.Arraycopy(this.Y,0,dpY,0,this.Y.Length); this.Y = dpY;
	      for (int i = this.Sol_numcon; i < numcon; ++i)
	      {
	        this.Slc[i] = 0; this.Suc[i] = 0; this.Xc[i] = 0; this.Y[i] = 0;
	      }
	      this.Sol_numcon = numcon;
	    } // if/else
	  }

    /// <summary>
    /// Check dual feasibility
    /// </summary>
	  /// <param name="acceptable_sol">
    /// Level to test against
    /// </param>
	  /// <return>
    /// Whether the dual solution is better than <c>acceptable_sol</c>
    /// </return>
	  public virtual bool IsDualAcceptable(AccSolutionStatus acceptable_sol)
	  {
	    return IsAcceptable(this.Dstatus,acceptable_sol);
	  } // isDualAcceptable

    /// <summary>
    /// Check primal feasibility
    /// </summary>
	  /// <param name="acceptable_sol">
    /// Level to test against
    /// </param>
	  /// <return>
    /// Whether the primal solution is better than <c>acceptable_sol</c>
    /// </return>
	  public virtual bool IsPrimalAcceptable(AccSolutionStatus acceptable_sol)
	  {
	    return IsAcceptable(this.Pstatus,acceptable_sol);
	  } // isPrimalAcceptable

	  /// <summary>
	  /// actual compare
	  /// </summary>
	  private bool IsAcceptable(SolutionStatus stat,AccSolutionStatus accstat)
	  {
	    // The acceptance levels are nested. Anything accepts every status. Feasible also accepts
	    // Optimal. Certificate accepts only Certificate. Any other level rejects every status.
	    if (accstat == AccSolutionStatus.Anything)
	      return true;
	    else if (accstat == AccSolutionStatus.Optimal)
	    {
	      return stat == SolutionStatus.Optimal;
	    }
	    else
	    {
	      if (accstat == AccSolutionStatus.Feasible)
	      {
	        return stat == SolutionStatus.Optimal
	          || stat == SolutionStatus.Feasible;
	      }
	      else
	      {
	        if (accstat == AccSolutionStatus.Certificate)
	        {
	          return stat == SolutionStatus.Certificate;
	        }
	        else
	        {
	          return false;
	        } // if/else
	      } // if/else
	    } // if/else
	  } // isAcceptable
	} // class SolutionStruct
}
