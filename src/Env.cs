/*
 * Wraps a native optimization environment handle in a disposable managed object and exposes the
 * native library's functions on it through P/Invoke declarations. Most public wrapper methods
 * check their array arguments and turn strings into UTF-8 byte arrays where needed. They then call
 * the matching native entry point and pass the returned code to handle_res, which turns error,
 * termination and warning classes into exceptions. Log and message output reaches managed Stream
 * objects through one shared callback delegate and one weak GCHandle per stream slot.
 * Linear-algebra routines either work in place on caller arrays or copy native result buffers into
 * new arrays and then free those buffers.
 */
namespace evnerel
{
  using System;
  using System.Runtime.InteropServices;
  using MSK_XX_CString = System.String;
  using MSK_XX_TLong = System.Int64;
  using MSK_XX_TIntValue = System.Int32;
  using MSK_XX_TLongValue = System.Int64;
  using MSK_XX_TDouble = System.Double;
  using MSK_XX_TFileString = System.Byte;


  /// <summary>
  /// Owns the native environment and the GCHandles used for stream callbacks, so Dispose must run
  /// to unlink streams and release those handles.
  /// </summary>
  public sealed class Env : IDisposable
  {
    /* the native environment object */
    private IntPtr native_env = 0;



    /// <summary>
    /// Native signature of the stream callback: the first argument is the GCHandle given at link
    /// time, and the second is a byte pointer that _streamCB decodes as UTF-8.
    /// </summary>
    unsafe private delegate void StreamCBType(IntPtr handle, byte* msg);
    /// <summary>
    /// Four slots, indexed by casting a streamtype value to int. Dispose clears the log, err, msg
    /// and wrn slots. Holding the Stream here keeps it reachable while its weak handle is
    /// registered.
    /// </summary>
    private Stream[] strmCB = new Stream[4];
    /// <summary>
    /// Weak handles matching strmCB slot for slot. A handle is passed to the native side as an
    /// IntPtr, and _streamCB turns it back into the Stream.
    /// </summary>
    private System.Runtime.InteropServices.GCHandle[] strmHandle = new System.Runtime.InteropServices.GCHandle[4];

    /// <summary>
    /// Keeps the one callback delegate alive for as long as native code may hold its function
    /// pointer. A marshalled delegate that gets collected would leave the native side calling freed
    /// code.
    /// </summary>
    private System.Runtime.InteropServices.GCHandle strmFuncHandle;

    /// <summary>
    /// The native side stores the handle and the function pointer and passes the handle back on
    /// every message.
    /// </summary>
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_linkfunctoenvstream", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_linkfunctoenvstream(IntPtr env, streamtype whichstream, IntPtr handle, StreamCBType func);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_unlinkfuncfromenvstream", CharSet = CharSet.Unicode)]
    private static extern int MSK_XX_unlinkfuncfromenvstream(IntPtr env, streamtype whichstream);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_makeenv", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_makeenv(out IntPtr env, [MarshalAs(UnmanagedType.LPStr)] string usrmemlog);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_freeenv", CharSet = CharSet.Unicode)]
    unsafe private static extern void MSK_XX_freeenv(IntPtr env, void* mem);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getresponseclass", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getresponseclass(rescode r, out rescodetype rc);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_deleteenv", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_deleteenv(ref IntPtr env);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_optimizebatch", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_optimizebatch(IntPtr env, int israce, double maxtime, int numthreads, long numtask, IntPtr[] task, rescode[] trmcode, rescode[] rcode);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_checkoutlicense", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_checkoutlicense(IntPtr env, feature feature);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_checkinlicense", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_checkinlicense(IntPtr env, feature feature);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_checkinall", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_checkinall(IntPtr env);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_expirylicenses", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_expirylicenses(IntPtr env, out long expiry);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_resetexpirylicenses", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_resetexpirylicenses(IntPtr env);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getbuildinfo", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getbuildinfo(byte[] buildstate, byte[] builddate);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_echointro", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_echointro(IntPtr env, int longver);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getcodedesc", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getcodedesc(rescode code, byte[] symname, byte[] str);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getversion", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getversion(out int major, out int minor, out int revision);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_linkfiletoenvstream", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_linkfiletoenvstream(IntPtr env, streamtype whichstream, byte[] filename, int append);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putlicensedebug", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putlicensedebug(IntPtr env, int licdebug);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putlicensecode", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putlicensecode(IntPtr env, int[] code);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putlicensewait", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putlicensewait(IntPtr env, int licwait);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putlicensepath", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putlicensepath(IntPtr env, byte[] licensepath);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_axpy", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_axpy(IntPtr env, int n, double alpha, double[] x, double[] y);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_dot", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_dot(IntPtr env, int n, double[] x, double[] y, out double xty);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_gemv", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_gemv(IntPtr env, transpose transa, int m, int n, double alpha, double[] a, double[] x, double beta, double[] y);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_gemm", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_gemm(IntPtr env, transpose transa, transpose transb, int m, int n, int k, double alpha, double[] a, double[] b, double beta, double[] c);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_syrk", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_syrk(IntPtr env, uplo uplo, transpose trans, int n, int k, double alpha, double[] a, double beta, double[] c);

    /// <summary>
    /// The out pointers receive buffers allocated on the native side. Callers copy them into
    /// managed arrays and release each one with MSK_XX_freeenv.
    /// </summary>
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_computesparsecholesky", CharSet = CharSet.Unicode)]
    unsafe private static extern rescode MSK_XX_computesparsecholesky(IntPtr env, int numthreads, int ordermethod, double tolsingular, int n, int[] anzc, long[] aptrc, int[] asubc, double[] avalc, out int* perm, out double* diag, out int* lnzc, out long* lptrc, out long lensubnval, out int* lsubc, out double* lvalc);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_sparsetriangularsolvedense", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_sparsetriangularsolvedense(IntPtr env, transpose transposed, int n, int[] lnzc, long[] lptrc, long lensubnval, int[] lsubc, double[] lvalc, double[] b);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_potrf", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_potrf(IntPtr env, uplo uplo, int n, double[] a);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_syeig", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_syeig(IntPtr env, uplo uplo, int n, double[] a, double[] w);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_syevd", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_syevd(IntPtr env, uplo uplo, int n, double[] a, double[] w);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_licensecleanup", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_licensecleanup();

    /// <summary>
    /// Raw handle for other wrappers that take an environment. It is zero for an object constructed
    /// with globalenv true.
    /// </summary>
    public IntPtr Native
    {
      get { return native_env; }
    }

    /// <summary>
    /// Runs on whatever thread the native library writes from. It catches every exception, because
    /// an exception must not unwind back into native code.
    /// </summary>
    unsafe private static void _streamCB (IntPtr handle, byte* msg)
    {
      try
      {
        // The target can be null if the weak handle's Stream has been collected, so the null check
        // below guards the call.
        Stream sw = (Stream)((System.Runtime.InteropServices.GCHandle)handle).Target;
        if (sw != null)
          sw.streamCB (Utils.UTF8_to_String (msg));
      }
      catch (System.Exception)
      {
        /* Ignoring the exception. */
      }
    }

    /// <summary>
    /// Returns null for a slot that has never been set or has been cleared.
    /// </summary>
    public Stream get_Stream (streamtype which)
    {
      return strmCB[(int)which];
    }

    /// <summary>
    /// Replaces the Stream bound to a slot. It first unlinks and frees any old handle, then
    /// registers the new Stream. Passing null only clears the slot.
    /// </summary>
    unsafe public void set_Stream (streamtype which, Stream s)
    {
      int i = (int)which;
      // The native side is unlinked before the handle is freed, so the old handle is not used
      // after Free.
      if (this.strmCB[i] != null)
        {
        Env.MSK_XX_unlinkfuncfromenvstream (this.native_env, which);
        this.strmCB[i] = null;
        this.strmHandle[i].Free ();
      }
      if (s != null)
      {
        this.strmCB[i] = s;
        // The handle is weak, so only the strmCB entry keeps the Stream alive. The handle alone
        // does not.
        this.strmHandle[i] = System.Runtime.InteropServices.GCHandle.Alloc (s,System.Runtime.InteropServices.GCHandleType.Weak);
        // With no native environment, the Stream is only stored. Nothing is linked, and the
        // callback never fires.
        if (this.native_env != IntPtr.Zero)
        {
          // Reads strmFuncHandle.Target, so strmFuncHandle must already be allocated. The
          // constructor allocates it before its first set_Stream.
          Env.MSK_XX_linkfunctoenvstream (this.native_env, which, (IntPtr)this.strmHandle[i], (StreamCBType)this.strmFuncHandle.Target);
        }
      }
    }
    /* Invokes response handler */
    static internal void handle_res (rescode res)
    {
      // Only a non-ok code is classified. For example, a code whose class is err throws Error, and
      // a trm or wrn class throws Warning. Any other class returns without an exception.
      rescodetype rc = rescodetype.ok;

      if (res != rescode.ok)
      {
        Env.MSK_XX_getresponseclass (res, out rc);

        switch (rc)
        {
          case rescodetype.err: 
            throw new evnerel.Error (res,null);
          case rescodetype.trm:
            throw new evnerel.Warning (res,null);
          case rescodetype.wrn:
            throw new evnerel.Warning (res,null);
        }
      }
    }

    /// <summary>
    /// These three constructors forward to the two-argument constructor: no debug file, and a
    /// private environment unless globalenv is true.
    /// </summary>
    public Env () : this (null, false) {}
    public Env (String dbgfile) : this (dbgfile, false) {}
    public Env (bool globalenv) : this (null, globalenv) {}

    /// <summary>
    /// When globalenv is false it creates a native environment, and a failing result code throws
    /// through handle_res. The dbgfile string is marshalled as an ANSI string and may be null.
    /// </summary>
    unsafe public Env (String dbgfile, bool globalenv)
    {
      native_env = 0;
      if (!globalenv)
      {
        handle_res (MSK_XX_makeenv (out native_env, dbgfile));
      }

      // Must come before set_Stream, which reads this handle's target when linking.
      strmFuncHandle = System.Runtime.InteropServices.GCHandle.Alloc(new StreamCBType(_streamCB));

      // Every new Env gets a StreamPrinter on the log stream by default. It is linked only when a
      // native environment exists.
      set_Stream (streamtype.log, new StreamPrinter(false));
    }

    /// <summary>
    /// Unlinks all four stream slots and frees the callback handle, but only when a native
    /// environment exists. MSK_XX_deleteenv is called in every case.
    /// </summary>
    unsafe public void Dispose()
    {
      if (this.native_env != IntPtr.Zero)
      {
        // Clearing the slots unlinks each callback from the native side and frees its weak handle
        // before the environment is deleted.
        set_Stream (streamtype.log, null);
        set_Stream (streamtype.err, null);
        set_Stream (streamtype.msg, null);
        set_Stream (streamtype.wrn, null);

        // Freed only after every stream is unlinked, so no native stream still refers to the
        // delegate.
        this.strmFuncHandle.Free();
      }
      
      // Passed by ref, so the native call can update the stored handle.
      Env.MSK_XX_deleteenv(ref this.native_env);
    }

    /// <summary>
    /// Runs every task in one native call. Per-task termination and result codes are written into
    /// the caller's trmcode and rcode arrays, which must each hold at least task.Length entries.
    /// </summary>
    public void optimizebatch(bool israce,
        double maxtime, int numthreads,
        Task []  task , rescode []  trmcode, rescode []  rcode)
    {
      // A null task array gives zero here, but it is then rejected by the next line.
      MSK_XX_TLong numtask =  (task == null ?  0: task.Length);

      if (task == null) throw new ArrayLengthException("optimizebatch","task");
      if (task != null &&  task.Length < (numtask)) throw new ArrayLengthException ("optimizebatch","task");
      // The native call takes raw task handles, so each Task is replaced by its Native pointer.
      // Order is kept, so entry i of trmcode and rcode belongs to task[i].
      System.IntPtr [] task_ = new System.IntPtr[task.Length];
      if (task != null)
      {
        for (int i = 0; i < task.Length; ++i)
          task_[i] = task[i].Native;
      }
      if (trmcode == null) throw new ArrayLengthException("optimizebatch","trmcode");
      if (trmcode != null && trmcode.Length < (numtask)) throw new ArrayLengthException ("optimizebatch","trmcode");
      if (rcode == null) throw new ArrayLengthException("optimizebatch","rcode");
      if (rcode != null &&  rcode.Length < (numtask)) throw new ArrayLengthException ("optimizebatch","rcode");
      // israce is sent as 1 or 0. A failing overall result throws through handle_res after the
      // per-task arrays have been filled as far as the native call wrote them.
      handle_res(MSK_XX_optimizebatch(this.native_env, israce ? 1 : 0, maxtime, numthreads, numtask, task_, trmcode, rcode));
    }



    /// <summary>
    /// Same as the overload above, but allocates the result arrays itself. Both have length
    /// task.Length and are returned as (trmcode, rcode).
    /// </summary>
    public (rescode [] ,rescode []  ) optimizebatch(bool israce,
        double maxtime, int numthreads,
        Task []  task )
    {
      MSK_XX_TLong numtask =  (task == null ?  0: task.Length);

      if (task == null) throw new ArrayLengthException("optimizebatch","task");
      if (task != null &&  task.Length < (numtask)) throw new ArrayLengthException ("optimizebatch","task");
      System.IntPtr [] task_ = new System.IntPtr[task.Length];
      if (task != null)
      {
        for (int i = 0; i < task.Length; ++i)
          task_[i] = task[i].Native;
      }
      rescode[] trmcode = new  rescode[numtask];
      rescode[] rcode = new  rescode[numtask];
      handle_res(MSK_XX_optimizebatch(this.native_env, israce ? 1 : 0, maxtime, numthreads, numtask, task_, trmcode, rcode));
      return (trmcode,rcode);
        
    }






    /// <summary>
    /// Each license call takes the environment handle, and any non-ok result is raised through
    /// handle_res.
    /// </summary>
    public void checkoutlicense(feature feature)
    {
      handle_res(MSK_XX_checkoutlicense(this.native_env, feature));
    }

    public void checkinlicense(feature feature)
    {
      handle_res(MSK_XX_checkinlicense(this.native_env, feature));
    }

    public void checkinall()
    {
      handle_res(MSK_XX_checkinall(this.native_env));
    }

    /// <summary>
    /// The expiry count comes straight from the native call. The overload below returns it instead
    /// of using an out parameter.
    /// </summary>
    public void expirylicenses(out long expiry)
    {
      handle_res(MSK_XX_expirylicenses(this.native_env, out expiry));
    }

    public long expirylicenses()
    {
      MSK_XX_TLongValue expiry ;
      handle_res(MSK_XX_expirylicenses(this.native_env, out expiry));
      return expiry;
        
    }

    public void resetexpirylicenses()
    {
      handle_res(MSK_XX_resetexpirylicenses(this.native_env));
    }

    /// <summary>
    /// Static, so it needs no environment. Each native output goes into a 1024-byte buffer that is
    /// decoded as UTF-8. Each StringBuilder is cleared before the text is appended, so earlier
    /// contents are replaced.
    /// </summary>
    static public void getbuildinfo(System.Text.StringBuilder buildstate, System.Text.StringBuilder builddate)
    {
      var buildstate_ = new MSK_XX_TFileString[1024];
      var builddate_ = new MSK_XX_TFileString[1024];

      handle_res(MSK_XX_getbuildinfo(buildstate_, builddate_));

      // This runs only after handle_res returns, so on a failing result the caller's builders stay
      // untouched.
      buildstate.Length = 0;
      buildstate.Append(Utils.UTF8_to_String(buildstate_));
      builddate.Length = 0;
      builddate.Append(Utils.UTF8_to_String(builddate_));
      return;
    }

    /// <summary>
    /// Tuple form of the call above: (buildstate, builddate), decoded from the same 1024-byte
    /// buffers.
    /// </summary>
    static public (string ,string ) getbuildinfo()
    {
      var buildstate = new MSK_XX_TFileString[1024];
      var builddate = new MSK_XX_TFileString[1024];

      handle_res(MSK_XX_getbuildinfo(buildstate, builddate));

      return (Utils.UTF8_to_String(buildstate),Utils.UTF8_to_String(builddate));
        
    }

    /// <summary>
    /// longver is passed through as an int without checks.
    /// </summary>
    public void echointro(int longver)
    {
      handle_res(MSK_XX_echointro(this.native_env, longver));
    }

    /// <summary>
    /// Looks up the symbolic name and the description text for a result code. It uses the same
    /// 1024-byte buffer and clear-then-append pattern as getbuildinfo.
    /// </summary>
    static public void getcodedesc(rescode code, System.Text.StringBuilder symname, System.Text.StringBuilder str)
    {
      var symname_ = new MSK_XX_TFileString[1024];
      var str_ = new MSK_XX_TFileString[1024];

      handle_res(MSK_XX_getcodedesc(code, symname_, str_));

      symname.Length = 0;
      symname.Append(Utils.UTF8_to_String(symname_));
      str.Length = 0;
      str.Append(Utils.UTF8_to_String(str_));
      return;
    }

    /// <summary>
    /// Returns (symname, str) for the given code. It is static, so it works without an Env.
    /// </summary>
    static public (string ,string ) getcodedesc(rescode code)
    {
      var symname = new MSK_XX_TFileString[1024];
      var str = new MSK_XX_TFileString[1024];

      handle_res(MSK_XX_getcodedesc(code, symname, str));

      return (Utils.UTF8_to_String(symname),Utils.UTF8_to_String(str));
        
    }

    /// <summary>
    /// Static version query. The tuple overload below returns (major, minor, revision).
    /// </summary>
    static public void getversion(out int major, out int minor, out int revision)
    {
      handle_res(MSK_XX_getversion(out major, out minor, out revision));
    }

    static public (int ,int ,int ) getversion()
    {
      MSK_XX_TIntValue major ;
      MSK_XX_TIntValue minor ;
      MSK_XX_TIntValue revision ;
      handle_res(MSK_XX_getversion(out major, out minor, out revision));
      return (major,minor,revision);
        
    }

    /// <summary>
    /// Sends one environment stream to a file named by a UTF-8 encoded path. append is passed as an
    /// int.
    /// </summary>
    public void linkfiletostream(streamtype whichstream, String filename, int append)
    {
      byte [] filename_ = null;
      // A null filename is reported with ArrayLengthException, the same exception type used for
      // array checks.
      if (filename == null) throw new ArrayLengthException("linkfiletostream","filename");
      if (filename != null) filename_ = Utils.String_to_UTF8(filename);
      handle_res(MSK_XX_linkfiletoenvstream(this.native_env, whichstream, filename_, append));
    }

    public void putlicensedebug(int licdebug)
    {
      handle_res(MSK_XX_putlicensedebug(this.native_env, licdebug));
    }

    /// <summary>
    /// A null code is passed to the native side as a null array. A non-null array must have at
    /// least 21 entries.
    /// </summary>
    public void putlicensecode(int []  code)
    {
      if (code != null &&  code.Length < (21)) throw new ArrayLengthException ("putlicensecode","code");
      handle_res(MSK_XX_putlicensecode(this.native_env, code));
    }

    public void putlicensewait(int licwait)
    {
      handle_res(MSK_XX_putlicensewait(this.native_env, licwait));
    }

    /// <summary>
    /// Unlike linkfiletostream, a null path is allowed and reaches the native call as a null array.
    /// </summary>
    public void putlicensepath(String licensepath)
    {
      byte [] licensepath_ = null;
      if (licensepath != null) licensepath_ = Utils.String_to_UTF8(licensepath);
      handle_res(MSK_XX_putlicensepath(this.native_env, licensepath_));
    }

    /// <summary>
    /// Only the first n entries of x and y are checked for. Longer arrays are accepted. The result
    /// is written into y in place.
    /// </summary>
    public void axpy(int n,
        double alpha, double []  x, double []  y)
    {
      if (x == null) throw new ArrayLengthException("axpy","x");
      if (x != null &&  x.Length < (n)) throw new ArrayLengthException ("axpy","x");
      if (y == null) throw new ArrayLengthException("axpy","y");
      if (y != null &&  y.Length < (n)) throw new ArrayLengthException ("axpy","y");
      handle_res(MSK_XX_axpy(this.native_env, n, alpha, x, y));
    }

    /// <summary>
    /// Same length rules as axpy: x and y need at least n entries. The overload below returns xty
    /// directly.
    /// </summary>
    public void dot(int n,
        double []  x, double []  y, out double xty)
    {
      if (x == null) throw new ArrayLengthException("dot","x");
      if (x != null &&  x.Length < (n)) throw new ArrayLengthException ("dot","x");
      if (y == null) throw new ArrayLengthException("dot","y");
      if (y != null &&  y.Length < (n)) throw new ArrayLengthException ("dot","y");
      handle_res(MSK_XX_dot(this.native_env, n, x, y, out xty));
    }

    public double dot(int n,
        double []  x, double []  y)
    {
      if (x == null) throw new ArrayLengthException("dot","x");
      if (x != null &&  x.Length < (n)) throw new ArrayLengthException ("dot","x");
      if (y == null) throw new ArrayLengthException("dot","y");
      if (y != null &&  y.Length < (n)) throw new ArrayLengthException ("dot","y");
      MSK_XX_TDouble xty ;
      handle_res(MSK_XX_dot(this.native_env, n, x, y, out xty));
      return xty;
        
    }

    /// <summary>
    /// Array a must hold at least n*m entries. For the x and y sizes, see the comment inside. The
    /// result is written into y.
    /// </summary>
    public void gemv(transpose transa, int m, int n,
        double alpha, double []  a, double []  x, double beta, double []  y)
    {
      if (a == null) throw new ArrayLengthException("gemv","a");
      if (a != null &&  a.Length < (n*m)) throw new ArrayLengthException ("gemv","a");
      if (x == null) throw new ArrayLengthException("gemv","x");
      // transpose.no means no transpose: x needs n entries and y needs m. For m = 2 and n =
      // 3, a needs 6 entries, x 3 and y 2; when transposed, x needs 2 and y 3.
      if (x != null &&  x.Length < ((transa == transpose.no ?  n: m))) throw new ArrayLengthException ("gemv","x");
      if (y == null) throw new ArrayLengthException("gemv","y");
      if (y != null &&  y.Length < ((transa == transpose.no ?  m: n))) throw new ArrayLengthException ("gemv","y");
      handle_res(MSK_XX_gemv(this.native_env, transa, m, n, alpha, a, x, beta, y));
    }

    /// <summary>
    /// The sizes are checked as m*k for a, k*n for b and m*n for c, whatever transa and transb say.
    /// For m=2, n=3, k=4 that means 8, 12 and 6 entries. The result goes into c.
    /// </summary>
    public void gemm(transpose transa, transpose transb, int m,
        int n, int k, double alpha, double []  a, double []  b,
        double beta, double []  c)
    {
      if (a == null) throw new ArrayLengthException("gemm","a");
      if (a != null &&  a.Length < (m*k)) throw new ArrayLengthException ("gemm","a");
      if (b == null) throw new ArrayLengthException("gemm","b");
      if (b != null &&  b.Length < (k*n)) throw new ArrayLengthException ("gemm","b");
      if (c == null) throw new ArrayLengthException("gemm","c");
      if (c != null &&  c.Length < (m*n)) throw new ArrayLengthException ("gemm","c");
      handle_res(MSK_XX_gemm(this.native_env, transa, transb, m, n, k, alpha, a, b, beta, c));
    }

    /// <summary>
    /// Array a needs n*k entries and c needs n*n, whatever trans says. For n=3, k=2 that means 6
    /// and 9 entries. c is updated in place.
    /// </summary>
    public void syrk(uplo uplo, transpose trans,
        int n, int k, double alpha, double []  a,
        double beta, double []  c)
    {
      if (a == null) throw new ArrayLengthException("syrk","a");
      if (a != null &&  a.Length < (n*k)) throw new ArrayLengthException ("syrk","a");
      if (c == null) throw new ArrayLengthException("syrk","c");
      if (c != null &&  c.Length < (n*n)) throw new ArrayLengthException ("syrk","c");
      handle_res(MSK_XX_syrk(this.native_env, uplo, trans, n, k, alpha, a, beta, c));
    }


    /// <summary>
    /// The matrix order is not passed in. It is taken as the shorter of anzc and aptrc. The factor
    /// comes back in seven out arrays copied from native buffers.
    /// </summary>
    public void computesparsecholesky (int numthreads, int ordermethod,
        double tolsingular, int []  anzc, long []  aptrc, int []  asubc, double []  avalc, out int []  perm,
        out double []  diag, out int []  lnzc, out long []  lptrc, out long   lensubnval, out int []  lsubc, out double []  lvalc)
    {
      // This is computed before the null checks, so a null array counts as zero length here. It is
      // then rejected below. For example, anzc of length 3 and aptrc of length 4 give n = 3.
      int num = System.Math.Min (anzc == null ?  0: anzc.Length, aptrc == null ?  0: aptrc.Length);
      if (anzc == null) throw new ArrayLengthException("computesparsecholesky","anzc");
      if (aptrc == null) throw new ArrayLengthException("computesparsecholesky","aptrc");
      if (asubc == null) throw new ArrayLengthException("computesparsecholesky","asubc");
      if (avalc == null) throw new ArrayLengthException("computesparsecholesky","avalc");
      unsafe
      {
        int * perm_buff;
        double * diag_buff;
        int * lnzc_buff;
        long * lptrc_buff;
        int * lsubc_buff;
        double * lvalc_buff;

        // A failing result throws here, before any buffer is read or freed. All out parameters are
        // then left unassigned for the caller.
        handle_res(MSK_XX_computesparsecholesky(this.native_env, numthreads, ordermethod, tolsingular, num, anzc, aptrc, asubc, avalc, out perm_buff, out diag_buff, out lnzc_buff, out lptrc_buff, out lensubnval, out lsubc_buff, out lvalc_buff));

        // Each per-column buffer holds num entries. It is copied into a new managed array and then
        // freed at once with MSK_XX_freeenv.
        perm = new int[num];
        for (int i = 0; i < num ; i++) perm[i] = perm_buff[i];
        MSK_XX_freeenv(native_env,perm_buff);
        diag = new double[num];
        for (int i = 0; i < num ; i++) diag[i] = diag_buff[i];
        MSK_XX_freeenv(native_env,diag_buff);
        lnzc = new int[num];
        for (int i = 0; i < num ; i++) lnzc[i] = lnzc_buff[i];
        MSK_XX_freeenv(native_env,lnzc_buff);
        lptrc = new long[num];
        for (int i = 0; i < num ; i++) lptrc[i] = lptrc_buff[i];
        MSK_XX_freeenv(native_env,lptrc_buff);
        // The row-index and value buffers are sized by lensubnval from the native call, not by
        // num. For example, lensubnval = 7 gives arrays of 7 entries.
        lsubc = new int[lensubnval];
        for (int i = 0; i < lensubnval ; i++) lsubc[i] = lsubc_buff[i];
        MSK_XX_freeenv(native_env,lsubc_buff);
        lvalc = new double[lensubnval];
        for (int i = 0; i < lensubnval ; i++) lvalc[i] = lvalc_buff[i];
        MSK_XX_freeenv(native_env,lvalc_buff);
        
        
      }
    }

    /// <summary>
    /// Tuple form of the factorization. It returns (perm, diag, lnzc, lptrc, lensubnval, lsubc,
    /// lvalc), sized and copied the same way as the out-parameter overload.
    /// </summary>
    public (int [] ,double [] ,int [] ,long [] ,long ,int [] ,double [] ) computesparsecholesky (int numthreads, int ordermethod,
        double tolsingular, int []  anzc, long []  aptrc, int []  asubc, double []  avalc)
    {
      int num = System.Math.Min (anzc == null ?  0: anzc.Length, aptrc == null ?  0: aptrc.Length);
      if (anzc == null) throw new ArrayLengthException("computesparsecholesky","anzc");
      if (aptrc == null) throw new ArrayLengthException("computesparsecholesky","aptrc");
      if (asubc == null) throw new ArrayLengthException("computesparsecholesky","asubc");
      if (avalc == null) throw new ArrayLengthException("computesparsecholesky","avalc");
      unsafe
      {
        int * perm_buff;
        double * diag_buff;
        int * lnzc_buff;
        long * lptrc_buff;
        int * lsubc_buff;
        double * lvalc_buff;
        int []  perm_tmp;
        double []  diag_tmp;
        int []  lnzc_tmp;
        long []  lptrc_tmp;
        long   lensubnval_tmp;
        int []  lsubc_tmp;
        double []  lvalc_tmp;

        // The number of nonzeros is captured in lensubnval_tmp. It both sizes the last two arrays
        // and is returned in the tuple.
        handle_res(MSK_XX_computesparsecholesky(this.native_env, numthreads, ordermethod, tolsingular, num, anzc, aptrc, asubc, avalc,out perm_buff, out diag_buff, out lnzc_buff, out lptrc_buff, out lensubnval_tmp, out lsubc_buff, out lvalc_buff));

        perm_tmp = new int[num];
        for (int i = 0; i < num ; i++) perm_tmp[i] = perm_buff[i];
        MSK_XX_freeenv(native_env,perm_buff);
        diag_tmp = new double[num];
        for (int i = 0; i < num ; i++) diag_tmp[i] = diag_buff[i];
        MSK_XX_freeenv(native_env,diag_buff);
        lnzc_tmp = new int[num];
        for (int i = 0; i < num ; i++) lnzc_tmp[i] = lnzc_buff[i];
        MSK_XX_freeenv(native_env,lnzc_buff);
        lptrc_tmp = new long[num];
        for (int i = 0; i < num ; i++) lptrc_tmp[i] = lptrc_buff[i];
        MSK_XX_freeenv(native_env,lptrc_buff);
        lsubc_tmp = new int[lensubnval_tmp];
        for (int i = 0; i < lensubnval_tmp ; i++) lsubc_tmp[i] = lsubc_buff[i];
        MSK_XX_freeenv(native_env,lsubc_buff);
        lvalc_tmp = new double[lensubnval_tmp];
        for (int i = 0; i < lensubnval_tmp ; i++) lvalc_tmp[i] = lvalc_buff[i];
        MSK_XX_freeenv(native_env,lvalc_buff);

        return (perm_tmp,diag_tmp,lnzc_tmp,lptrc_tmp,lensubnval_tmp,lsubc_tmp,lvalc_tmp);
      }
    }




    /// <summary>
    /// Solves with a triangular factor in the column format produced by computesparsecholesky. The
    /// solution is written into b in place.
    /// </summary>
    public void sparsetriangularsolvedense(transpose transposed, int []  lnzc, long []  lptrc, int []  lsubc, double []  lvalc, double []  b)
    {
      // The dimension is the shortest of b, lnzc and lptrc, with null counted as zero. For lengths
      // 5, 5 and 6 it is 5.
      int num = System.Math.Min(System.Math.Min(b == null ?  0: b.Length, lnzc == null ?  0: lnzc.Length),lptrc == null ?  0: lptrc.Length);
      // The nonzero count is the shorter of lsubc and lvalc. Extra entries in the longer array are
      // ignored.
      long lensubnval = System.Math.Min(lsubc == null ?  0: lsubc.Length, lvalc == null ?  0: lvalc.Length);
      if (lnzc == null) throw new ArrayLengthException("sparsetriangularsolvedense","lnzc");
      if (lnzc != null &&  lnzc.Length < (num)) throw new ArrayLengthException ("sparsetriangularsolvedense","lnzc");
      if (lptrc == null) throw new ArrayLengthException("sparsetriangularsolvedense","lptrc");
      if (lptrc != null &&  lptrc.Length < (num)) throw new ArrayLengthException ("sparsetriangularsolvedense","lptrc");
      if (lsubc == null) throw new ArrayLengthException("sparsetriangularsolvedense","lsubc");
      if (lsubc != null &&  lsubc.Length < (lensubnval)) throw new ArrayLengthException ("sparsetriangularsolvedense","lsubc");
      if (lvalc == null) throw new ArrayLengthException("sparsetriangularsolvedense","lvalc");
      if (lvalc != null &&  lvalc.Length < (lensubnval)) throw new ArrayLengthException ("sparsetriangularsolvedense","lvalc");
      if (b == null) throw new ArrayLengthException("sparsetriangularsolvedense","b");
      if (b != null &&  b.Length < (num)) throw new ArrayLengthException ("sparsetriangularsolvedense","b");
      // transposed is forwarded unchanged, so the same factor can be used for both the plain and
      // the transposed solve.
      handle_res(MSK_XX_sparsetriangularsolvedense(this.native_env, transposed, num, lnzc, lptrc, lensubnval, lsubc, lvalc, b));
    }


    /// <summary>
    /// Needs an n-by-n matrix in a, so at least n*n entries. For n=4 that is 16. The factor is
    /// written back into a.
    /// </summary>
    public void potrf(uplo uplo, int n, double []  a)
    {
      if (a == null) throw new ArrayLengthException("potrf","a");
      if (a != null &&  a.Length < (n*n)) throw new ArrayLengthException ("potrf","a");
      handle_res(
        MSK_XX_potrf (
      this.native_env,uplo,n,a));
    }


    /// <summary>
    /// Requires n*n entries in a and n in w. The eigenvalues are written into w.
    /// </summary>
    public void syeig(uplo uplo,int n,double [] a,double [] w)
    {
      if (a == null) throw new ArrayLengthException("syeig","a");
      if (a != null &&  a.Length < (n*n)) throw new ArrayLengthException ("syeig","a");
      if (w == null) throw new ArrayLengthException("syeig","w");
      if (w != null &&  w.Length < (n)) throw new ArrayLengthException ("syeig","w");
      handle_res (
        MSK_XX_syeig(this.native_env,uplo,n,a,w));

    }

    /// <summary>
    /// Allocates w with exactly n entries, so the caller does not supply one.
    /// </summary>
    public double [] syeig(uplo uplo, int n, double [] a)
    {
      if (a == null) throw new ArrayLengthException("syeig","a");
      if (a != null &&  a.Length < (n*n)) throw new ArrayLengthException ("syeig","a");
      var w = new double [n];
      handle_res(
      MSK_XX_syeig(this.native_env,uplo,n,a,w)
      );
      return w;
    }

    /// <summary>
    /// Same size rules as syeig: a needs n*n entries and w needs n. Results are written into the
    /// caller's arrays.
    /// </summary>
    public void syevd(uplo uplo,int n,double [] a , double [] w)
    {
      if (a == null) throw new ArrayLengthException("syevd","a");
      if (a != null &&  a.Length < (n*n)) throw new ArrayLengthException ("syevd","a");
      if (w == null) throw new ArrayLengthException("syevd","w");
      if (w != null &&  w.Length < (n)) throw new ArrayLengthException ("syevd","w");
      handle_res(
      MSK_XX_syevd(this.native_env,uplo,n,a,w)
      );
    } 

    /// <summary>
    /// Allocates an n-entry w for the eigenvalues and returns it after the native call succeeds.
    /// </summary>
    public double [] syevd(uplo uplo, int n, double [] a)
    {
      if (a == null) throw new ArrayLengthException("syevd","a");
      if (a != null &&  a.Length < (n*n)) throw new ArrayLengthException ("syevd","a");
      double [] w = new double[n];
      handle_res (
      MSK_XX_syevd(this.native_env,uplo,n,a,w));
      return w;
    }


    /// <summary>
    /// Static, so it needs no environment. A non-ok result still throws through handle_res.
    /// </summary>
    public static void licensecleanup()
    {
      handle_res(MSK_XX_licensecleanup());
    }
  }
}
