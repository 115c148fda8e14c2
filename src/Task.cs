/*
 * Wraps one native optimization task for managed callers. Most public members convert strings to
 * UTF-8 byte arrays, check array arguments with chk or chkptr, call one imported entry point, and
 * pass its response code to Env.handle_res. native_task holds the task pointer from construction
 * until Dispose sets it to zero. Every call uses that pointer. Managed objects that native code
 * calls back into travel as GCHandles cast to IntPtr. Streams use weak handles backed by strmCB,
 * the progress or data callback uses a normal handle in cbHandle, and a BinaryWriter uses a handle
 * held only for one writedatastream call. Three static trampolines turn a handle back into its
 * object and stop exceptions from reaching native code.
 */
namespace evnerel
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// One optimization problem held by the native library. Every member is a thin wrapper: it checks
  /// its array arguments, passes counts derived from the array lengths, and turns a non-ok response
  /// code into an exception the way Env does.
  /// </summary>
  public sealed class Task : IDisposable
  {
    /* the native task object */
    private IntPtr native_task = 0;
    /// <summary>
    /// Kept so that the environment the task was made in stays alive as long as the task.
    /// </summary>
    private Env env;

    /// <summary>
    /// These are the shapes of the three managed entry points native code calls. A stream message
    /// arrives as a byte pointer that Utils.UTF8_to_String decodes. A progress call gets pointers
    /// to the double, int and long info arrays. A write gets count bytes and returns how many it
    /// took.
    /// </summary>
    unsafe private delegate void StreamCBType(IntPtr handle, byte* msg);
    unsafe private delegate int CallbackType(IntPtr nativetask, IntPtr handle, callbackcode caller, double* dinf, int* iinf, long* liinf);
    unsafe private delegate long WriteFuncType(IntPtr handle, byte* src, long count);
    /// <summary>
    /// Native code holds only function pointers to these delegates; the static fields keep them
    /// reachable for the life of the process.
    /// </summary>
    unsafe private static readonly StreamCBType strmFunc = new StreamCBType(_streamCB);
    unsafe private static readonly CallbackType cbFunc = new CallbackType(_progressCB);
    unsafe private static readonly WriteFuncType writeFunc = new WriteFuncType(_writeCB);

    /// <summary>
    /// Indexed by (int)streamtype, with weak handles in parallel, as in Env.
    /// </summary>
    private Stream[] strmCB = new Stream[4];
    /// <summary>
    /// set_Stream frees strmHandle[i] exactly when strmCB[i] is non-null, so these two slots must
    /// always change together.
    /// </summary>
    private GCHandle[] strmHandle = new GCHandle[4];
    /// <summary>
    /// The one callback slot: a Progress or a DataCallback, and a normal handle to it that native
    /// code passes back.
    /// </summary>
    private Callback cbObj = null;
    /// <summary>
    /// This holds the default value until the first setcb. setcb tests IsAllocated on the previous
    /// value, so an unset or cleared slot is not freed.
    /// </summary>
    private GCHandle cbHandle;

    /// <summary>
    /// Each count is the number of members of an info enum. _progressCB uses these counts both to
    /// size the managed copies and as the number of entries read from each native pointer.
    /// </summary>
    private static readonly int numdinf = Enum.GetValues(typeof(dinfitem)).Length;
    private static readonly int numiinf = Enum.GetValues(typeof(iinfitem)).Length;
    private static readonly int numliinf = Enum.GetValues(typeof(liinfitem)).Length;

    /// <summary>
    /// Strings reach these entry points as byte[] built by utf8 or Utils.String_to_UTF8, so the
    /// CharSet setting does not change how they are marshalled. Every returned rescode is meant for
    /// Env.handle_res.
    /// </summary>
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_maketask", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_maketask(IntPtr env, int maxnumcon, int maxnumvar, out IntPtr task);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_clonetask", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_clonetask(IntPtr task, out IntPtr clonedtask);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_deletetask", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_deletetask(ref IntPtr task);
    /// <summary>
    /// The handle given here is what _streamCB receives back as its first argument. set_Stream
    /// passes the IntPtr form of a weak GCHandle.
    /// </summary>
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_linkfunctotaskstream", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_linkfunctotaskstream(IntPtr task, streamtype whichstream, IntPtr handle, StreamCBType func);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_unlinkfuncfromtaskstream", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_unlinkfuncfromtaskstream(IntPtr task, streamtype whichstream);
    /// <summary>
    /// setcb passes a null func together with a zero handle to remove the callback.
    /// </summary>
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putcallbackfunc", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putcallbackfunc(IntPtr task, CallbackType func, IntPtr handle);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putintparam", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putintparam(IntPtr task, iparam param, int value);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putnaintparam", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putnaintparam(IntPtr task, byte[] name, int value);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putnadouparam", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putnadouparam(IntPtr task, byte[] name, double value);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putnastrparam", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putnastrparam(IntPtr task, byte[] name, byte[] value);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_puttaskname", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_puttaskname(IntPtr task, byte[] name);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putobjname", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putobjname(IntPtr task, byte[] name);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putoptserverhost", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putoptserverhost(IntPtr task, byte[] host);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getdouinf", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getdouinf(IntPtr task, dinfitem which, out double value);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getintinf", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getintinf(IntPtr task, iinfitem which, out int value);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getlintinf", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getlintinf(IntPtr task, liinfitem which, out long value);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putvarname", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putvarname(IntPtr task, int j, byte[] name);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putconname", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putconname(IntPtr task, int i, byte[] name);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putbarvarname", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putbarvarname(IntPtr task, int j, byte[] name);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putconename", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putconename(IntPtr task, int k, byte[] name);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putaccname", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putaccname(IntPtr task, long accidx, byte[] name);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putdjcname", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putdjcname(IntPtr task, long djcidx, byte[] name);
    /// <summary>
    /// names is the array of native UTF-8 pointers prepared by withnames. numnames and numnamedaxis
    /// are passed separately, taken from the managed array lengths.
    /// </summary>
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_generatevarnames", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_generatevarnames(IntPtr task, int num, int[] subj, byte[] fmt, int ndims, int[] dims, long[] sp, int numnamedaxis, int[] namedaxisidxs, long numnames, IntPtr[] names);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_generateconnames", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_generateconnames(IntPtr task, int num, int[] subi, byte[] fmt, int ndims, int[] dims, long[] sp, int numnamedaxis, int[] namedaxisidxs, long numnames, IntPtr[] names);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_generatebarvarnames", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_generatebarvarnames(IntPtr task, int num, int[] subj, byte[] fmt, int ndims, int[] dims, long[] sp, int numnamedaxis, int[] namedaxisidxs, long numnames, IntPtr[] names);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_generateaccnames", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_generateaccnames(IntPtr task, long num, long[] sub, byte[] fmt, int ndims, int[] dims, long[] sp, int numnamedaxis, int[] namedaxisidxs, long numnames, IntPtr[] names);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_generatedjcnames", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_generatedjcnames(IntPtr task, long num, long[] sub, byte[] fmt, int ndims, int[] dims, long[] sp, int numnamedaxis, int[] namedaxisidxs, long numnames, IntPtr[] names);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getnumvar", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getnumvar(IntPtr task, out int num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getnumcon", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getnumcon(IntPtr task, out int num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getnumcone", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getnumcone(IntPtr task, out int num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getnumbarvar", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getnumbarvar(IntPtr task, out int num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getdimbarvarj", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getdimbarvarj(IntPtr task, int j, out int dim);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getnumafe", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getnumafe(IntPtr task, out long num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getnumacc", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getnumacc(IntPtr task, out long num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getaccn", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getaccn(IntPtr task, long accidx, out long n);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getaccntot", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getaccntot(IntPtr task, out long n);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getnumdjc", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getnumdjc(IntPtr task, out long num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getnumbaranz", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getnumbaranz(IntPtr task, out long nz);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendvars", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendvars(IntPtr task, int num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendcons", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendcons(IntPtr task, int num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendbarvars", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendbarvars(IntPtr task, int num, int[] dim);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendafes", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendafes(IntPtr task, long num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appenddjcs", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appenddjcs(IntPtr task, long num);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_removevars", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_removevars(IntPtr task, int num, int[] subset);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putvarboundlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putvarboundlist(IntPtr task, int num, int[] sub, boundkey[] bk, double[] bl, double[] bu);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putconboundlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putconboundlist(IntPtr task, int num, int[] sub, boundkey[] bk, double[] bl, double[] bu);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putvartypelist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putvartypelist(IntPtr task, int num, int[] subj, variabletype[] vartype);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putclist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putclist(IntPtr task, int num, int[] subj, double[] val);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putcfix", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putcfix(IntPtr task, double cfix);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putobjsense", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putobjsense(IntPtr task, objsense sense);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putarowlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putarowlist(IntPtr task, int num, int[] sub, long[] ptrb, long[] ptre, int[] asub, double[] aval);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putacollist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putacollist(IntPtr task, int num, int[] sub, long[] ptrb, long[] ptre, int[] asub, double[] aval);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putaijlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putaijlist(IntPtr task, long num, int[] subi, int[] subj, double[] valij);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendsparsesymmatlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendsparsesymmatlist(IntPtr task, int num, int[] dims, long[] nz, int[] subk, int[] subl, double[] val, long[] idx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putbaraij", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putbaraij(IntPtr task, int i, int j, long num, long[] sub, double[] weights);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putbaraijlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putbaraijlist(IntPtr task, int num, int[] subi, int[] subj, long[] alphaptrb, long[] alphaptre, long[] matidx, double[] weights);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putbararowlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putbararowlist(IntPtr task, int num, int[] subi, long[] ptrb, long[] ptre, int[] subj, long[] nummat, long[] matidx, double[] weights);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putbarcblocktriplet", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putbarcblocktriplet(IntPtr task, long num, int[] subj, int[] subk, int[] subl, double[] valjkl);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getbarasparsity", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getbarasparsity(IntPtr task, long maxnumnz, out long numnz, long[] idxij);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getbaraidxij", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getbaraidxij(IntPtr task, long idx, out int i, out int j);

    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_emptyafefrowlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_emptyafefrowlist(IntPtr task, long num, long[] afeidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_emptyafebarfrowlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_emptyafebarfrowlist(IntPtr task, long num, long[] afeidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putafeglist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putafeglist(IntPtr task, long num, long[] afeidx, double[] g);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putafefrowlist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putafefrowlist(IntPtr task, long num, long[] afeidx, int[] numnzrow, long[] ptrrow, long lenidxval, int[] varidx, double[] val);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putafefentry", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putafefentry(IntPtr task, long afeidx, int varidx, double value);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putafebarfentrylist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putafebarfentrylist(IntPtr task, long num, long[] afeidx, int[] barvaridx, long[] numterm, long[] ptrterm, long lenterm, long[] termidx, double[] termweight);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendrdomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendrdomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendrzerodomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendrzerodomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendrplusdomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendrplusdomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendrminusdomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendrminusdomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendquadraticconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendquadraticconedomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendrquadraticconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendrquadraticconedomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendprimalexpconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendprimalexpconedomain(IntPtr task, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appenddualexpconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appenddualexpconedomain(IntPtr task, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendprimalpowerconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendprimalpowerconedomain(IntPtr task, long n, long nleft, double[] alpha, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appenddualpowerconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appenddualpowerconedomain(IntPtr task, long n, long nleft, double[] alpha, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendprimalgeomeanconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendprimalgeomeanconedomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appenddualgeomeanconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appenddualgeomeanconedomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendsvecpsdconedomain", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendsvecpsdconedomain(IntPtr task, long n, out long domidx);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_appendaccs", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_appendaccs(IntPtr task, long numaccs, long[] domidxs, long numafeidx, long[] afeidxlist, double[] b);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putacclist", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putacclist(IntPtr task, long numaccs, long[] accidxs, long[] domidxs, long numafeidx, long[] afeidxlist, double[] b);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putdjcslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putdjcslice(IntPtr task, long idxfirst, long idxlast, long numdomidx, long[] domidxlist, long numafeidx, long[] afeidxlist, double[] b, long numterms, long[] termsizelist, long[] numtermslist);

    /// <summary>
    /// trmcode is an out value kept apart from the returned response code. optimize returns trmcode
    /// instead of passing it to handle_res.
    /// </summary>
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_optimizetrm", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_optimizetrm(IntPtr task, out rescode trmcode);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_optimizermt", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_optimizermt(IntPtr task, byte[] server, byte[] port, out rescode trmcode);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_solutionsummary", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_solutionsummary(IntPtr task, streamtype whichstream);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_solutiondef", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_solutiondef(IntPtr task, soltype whichsol, out int isdef);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getsolsta", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getsolsta(IntPtr task, soltype whichsol, out solsta solutionsta);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getprosta", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getprosta(IntPtr task, soltype whichsol, out prosta problemsta);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getprimalobj", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getprimalobj(IntPtr task, soltype whichsol, out double primalobj);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getdualobj", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getdualobj(IntPtr task, soltype whichsol, out double dualobj);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getxxslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getxxslice(IntPtr task, soltype whichsol, int first, int last, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getxcslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getxcslice(IntPtr task, soltype whichsol, int first, int last, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getslxslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getslxslice(IntPtr task, soltype whichsol, int first, int last, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getsuxslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getsuxslice(IntPtr task, soltype whichsol, int first, int last, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getslcslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getslcslice(IntPtr task, soltype whichsol, int first, int last, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getsucslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getsucslice(IntPtr task, soltype whichsol, int first, int last, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_putxxslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_putxxslice(IntPtr task, soltype whichsol, int first, int last, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getbarxslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getbarxslice(IntPtr task, soltype whichsol, int first, int last, long slicesize, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getbarsslice", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getbarsslice(IntPtr task, soltype whichsol, int first, int last, long slicesize, double[] v);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_evaluateaccs", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_evaluateaccs(IntPtr task, soltype whichsol, double[] activity);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_getaccdoty", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_getaccdoty(IntPtr task, soltype whichsol, long accidx, double[] doty);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_writedata", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_writedata(IntPtr task, byte[] filename);
    [DllImport("mosekxx10_0", EntryPoint = "MSK_XX_writedatahandle", CharSet = CharSet.Unicode)]
    private static extern rescode MSK_XX_writedatahandle(IntPtr task, WriteFuncType func, IntPtr handle, dataformat format, compresstype compress);

    /// <summary>
    /// This is the raw task pointer for callers that make their own native calls. It is zero after
    /// Dispose.
    /// </summary>
    public IntPtr Native
    {
      get { return native_task; }
    }

    /// <summary>
    /// The task starts empty; maxnumcon and maxnumvar are only capacity hints. env.Native may be
    /// zero (the global environment).
    /// </summary>
    public Task (Env env, int maxnumcon, int maxnumvar)
    {
      this.env = env;
      // The new task arrives through the out parameter. A non-ok response throws here, so a caller
      // never receives a Task whose construction failed.
      Env.handle_res(MSK_XX_maketask(env.Native, maxnumcon, maxnumvar, out native_task));
    }

    /// <summary>
    /// Copies the problem data, parameters, names and solutions of other; streams and the
    /// callback are not copied and must be set again on the copy.
    /// </summary>
    public Task (Task other)
    {
      // The copy shares env with other, so the environment stays referenced while either task is
      // alive.
      this.env = other.env;
      // other must not be disposed yet, because Dispose sets its native_task to zero.
      Env.handle_res(MSK_XX_clonetask(other.native_task, out native_task));
    }

    /// <summary>
    /// Detaches the streams and the callback before deleting the native task, so native code can
    /// no longer call back with a released handle. A second call does nothing.
    /// </summary>
    public void Dispose()
    {
      // A zero native_task is the only marker of the disposed state. Both this test and the
      // zeroing below depend on it.
      if (this.native_task != IntPtr.Zero)
      {
        // All four stream types are cleared because set_Stream unlinks each function and frees
        // each weak handle. A stream left linked would keep its GCHandle allocated.
        set_Stream (streamtype.log, null);
        set_Stream (streamtype.err, null);
        set_Stream (streamtype.msg, null);
        set_Stream (streamtype.wrn, null);
        // The cast selects one set_Progress overload. setcb(null) then removes the native callback
        // and frees cbHandle, whichever kind of callback was installed.
        set_Progress ((Progress)null);
        // deletetask takes the pointer by reference, and the next line zeroes the field in either
        // case.
        MSK_XX_deletetask(ref this.native_task);
        this.native_task = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Throws ArrayLengthException(fn, arg) when a is null or holds fewer than n entries.
    /// </summary>
    private static void chk (string fn, string arg, System.Array a, long n)
    {
      // LongLength keeps the comparison in long, so required sizes built from sums of long counts
      // compare directly. An n of 0 turns the check into a plain null test. A negative n lets any
      // non-null array pass.
      if (a == null || a.LongLength < n) throw new ArrayLengthException(fn, arg);
    }

    /// <summary>
    /// A required string as NUL-terminated UTF-8; null is rejected like a missing array.
    /// </summary>
    private static byte[] utf8 (string fn, string arg, string s)
    {
      if (s == null) throw new ArrayLengthException(fn, arg);
      return Utils.String_to_UTF8(s);
    }

    /// <summary>
    /// Throws unless every range [ptrb[i],ptre[i]) ends inside both arrays.
    /// </summary>
    private static void chkptr (string fn, long num, long[] ptre, string aname, System.Array a, string bname, System.Array b)
    {
      // When num is 0 nothing is checked, so a and b may then be null. For example, ptre = {2, 5}
      // requires both arrays to hold at least 5 entries.
      for (long i = 0; i < num; ++i)
      {
        chk(fn, aname, a, ptre[i]);
        chk(fn, bname, b, ptre[i]);
      }
    }

    /// <summary>
    /// Called from native code for every stream message; exceptions are swallowed so that none
    /// cross the native frame.
    /// </summary>
    unsafe private static void _streamCB (IntPtr handle, byte* msg)
    {
      try
      {
        // handle is the IntPtr form of the weak GCHandle made in set_Stream. Converting it back
        // gives that handle, whose Target is the Stream while strmCB still refers to it.
        Stream sw = (Stream)((GCHandle)handle).Target;
        // A weak handle's Target is null once its object has been collected, and the message is
        // then dropped.
        if (sw != null)
          sw.streamCB (Utils.UTF8_to_String (msg));
      }
      catch (System.Exception)
      {
        /* Ignoring the exception. */
      }
    }

    /// <summary>
    /// Called from native code during optimize. A nonzero return asks the optimizer to stop; an
    /// exception in user code counts as 0 (continue). A DataCallback gets copies of the info arrays.
    /// </summary>
    unsafe private static int _progressCB (IntPtr nativetask, IntPtr handle, callbackcode caller, double* dinf, int* iinf, long* liinf)
    {
      try
      {
        // handle is the IntPtr form of cbHandle from setcb. The slot may hold either kind of
        // callback, so the type is tested rather than cast.
        object cb = ((GCHandle)handle).Target;
        // A Progress receives only the caller code, so the info arrays are not copied for it.
        if (cb is Progress)
          return ((Progress)cb).progressCB(caller);
        DataCallback dc = cb as DataCallback;
        // If the object is neither kind of callback, the method returns 0 and the optimizer
        // continues.
        if (dc == null)
          return 0;
        // New arrays are made on every call, so a DataCallback that keeps them does not see them
        // overwritten by a later call.
        double[] d = new double[numdinf];
        int[] i = new int[numiinf];
        long[] l = new long[numliinf];
        // A null native pointer leaves the matching managed array at zeros instead of failing the
        // callback.
        if (dinf != null) Marshal.Copy((IntPtr)dinf, d, 0, numdinf);
        if (iinf != null) Marshal.Copy((IntPtr)iinf, i, 0, numiinf);
        if (liinf != null) Marshal.Copy((IntPtr)liinf, l, 0, numliinf);
        return dc.callback(caller, d, i, l);
      }
      catch (System.Exception)
      {
        return 0;
      }
    }

    /// <summary>
    /// Hands count bytes to the BinaryWriter behind handle. Returns 0 on failure, which the native
    /// side reports as a write error. The writer is neither flushed nor closed.
    /// </summary>
    unsafe private static long _writeCB (IntPtr handle, byte* src, long count)
    {
      try
      {
        // The native bytes are copied into a managed buffer because BinaryWriter.Write takes a
        // byte[].
        byte[] buf = new byte[count];
        Marshal.Copy((IntPtr)src, buf, 0, (int)count);
        ((System.IO.BinaryWriter)((GCHandle)handle).Target).Write(buf);
        // Returning count reports that every byte was taken.
        return count;
      }
      catch (System.Exception)
      {
        return 0;
      }
    }

    /// <summary>
    /// Returns the Stream set for which, or null if none is linked. The enum's numeric value
    /// indexes the four-slot arrays.
    /// </summary>
    public Stream get_Stream (streamtype which)
    {
      return strmCB[(int)which];
    }

    /// <summary>
    /// Replaces the Stream for one stream type; null only detaches the current one.
    /// </summary>
    public void set_Stream (streamtype which, Stream s)
    {
      int i = (int)which;
      if (this.strmCB[i] != null)
      {
        // The function is unlinked before the handle is freed, so native code is told to drop the
        // handle before it is released.
        MSK_XX_unlinkfuncfromtaskstream (this.native_task, which);
        this.strmCB[i] = null;
        this.strmHandle[i].Free ();
      }
      if (s != null)
      {
        this.strmCB[i] = s;
        // A weak handle is enough because strmCB[i] holds a strong reference for as long as the
        // stream is linked.
        this.strmHandle[i] = GCHandle.Alloc (s, GCHandleType.Weak);
        // _streamCB receives the handle's IntPtr back. strmFunc is the static delegate field, so
        // the function pointer outlives this call.
        Env.handle_res(MSK_XX_linkfunctotaskstream (this.native_task, which, (IntPtr)this.strmHandle[i], strmFunc));
      }
    }

    /// <summary>
    /// The task has one callback slot; a Progress and a DataCallback replace each other, and null
    /// uninstalls. The old handle is freed only after native code holds the new one.
    /// </summary>
    private void setcb (Callback cb)
    {
      // The previous handle is kept aside so the finally block can free it after the native call
      // has returned.
      GCHandle old = this.cbHandle;
      // A normal handle is used, not a weak one. For a null callback the slot gets a default
      // handle whose IsAllocated is false.
      this.cbHandle = cb == null ? default(GCHandle) : GCHandle.Alloc(cb);
      // ProgressCB reads this field back.
      this.cbObj = cb;
      try
      {
        // A null callback sends a null function and IntPtr.Zero, which removes the callback. Any
        // other callback installs the shared cbFunc trampoline with the new handle.
        Env.handle_res(MSK_XX_putcallbackfunc(this.native_task, cb == null ? null : cbFunc, cb == null ? IntPtr.Zero : (IntPtr)this.cbHandle));
      }
      finally
      {
        if (old.IsAllocated) old.Free();
      }
    }

    /// <summary>
    /// There are two overloads so that a typed null, as in Dispose, can select one. Both go through
    /// setcb and share the single slot.
    /// </summary>
    public void set_Progress (Progress cb) { setcb(cb); }
    public void set_Progress (DataCallback cb) { setcb(cb); }

    public Progress ProgressCB
    {
      // Returns null when the slot holds a DataCallback, because the as-cast does not match it.
      get { return cbObj as Progress; }
      // Assigning null uninstalls whatever is installed, a DataCallback included.
      set { setcb(value); }
    }

    /// <summary>
    /// As with every setter here, the result goes to Env.handle_res, so a rejected parameter or
    /// value becomes an exception rather than a return value.
    /// </summary>
    public void putintparam (iparam param, int value)
    {
      Env.handle_res(MSK_XX_putintparam(native_task, param, value));
    }

    /// <summary>
    /// If paramname is null, utf8 throws ArrayLengthException naming paramname before any native
    /// call.
    /// </summary>
    public void putnaintparam (string paramname, int value)
    {
      Env.handle_res(MSK_XX_putnaintparam(native_task, utf8("putnaintparam", "paramname", paramname), value));
    }

    /// <summary>
    /// Accepts integer parameter names too; their value is truncated to int by the native side.
    /// </summary>
    public void putnadouparam (string paramname, double value)
    {
      Env.handle_res(MSK_XX_putnadouparam(native_task, utf8("putnadouparam", "paramname", paramname), value));
    }

    /// <summary>
    /// Both strings are converted before the call. A null value throws under the argument name
    /// value.
    /// </summary>
    public void putnastrparam (string paramname, string value)
    {
      Env.handle_res(MSK_XX_putnastrparam(native_task, utf8("putnastrparam", "paramname", paramname), utf8("putnastrparam", "value", value)));
    }

    /// <summary>
    /// A null name throws before the native call is made.
    /// </summary>
    public void puttaskname (string taskname)
    {
      Env.handle_res(MSK_XX_puttaskname(native_task, utf8("puttaskname", "taskname", taskname)));
    }

    public void putobjname (string objname)
    {
      Env.handle_res(MSK_XX_putobjname(native_task, utf8("putobjname", "objname", objname)));
    }

    /// <summary>
    /// A null host is passed as a null pointer.
    /// </summary>
    public void putoptserverhost (string serverhost)
    {
      Env.handle_res(MSK_XX_putoptserverhost(native_task, serverhost == null ? null : Utils.String_to_UTF8(serverhost)));
    }

    /// <summary>
    /// The native result comes back through out v. v is returned only after handle_res has accepted
    /// the response code.
    /// </summary>
    public double getdouinf (dinfitem whichdinf)
    {
      double v;
      Env.handle_res(MSK_XX_getdouinf(native_task, whichdinf, out v));
      return v;
    }

    /// <summary>
    /// Follows the same pattern as getdouinf, with an int result.
    /// </summary>
    public int getintinf (iinfitem whichiinf)
    {
      int v;
      Env.handle_res(MSK_XX_getintinf(native_task, whichiinf, out v));
      return v;
    }

    /// <summary>
    /// Follows the same pattern as getdouinf, with a long result.
    /// </summary>
    public long getlintinf (liinfitem whichliinf)
    {
      long v;
      Env.handle_res(MSK_XX_getlintinf(native_task, whichliinf, out v));
      return v;
    }

    /// <summary>
    /// The index is passed through unchecked; only the name is validated here.
    /// </summary>
    public void putvarname (int j, string name)
    {
      Env.handle_res(MSK_XX_putvarname(native_task, j, utf8("putvarname", "name", name)));
    }

    public void putconname (int i, string name)
    {
      Env.handle_res(MSK_XX_putconname(native_task, i, utf8("putconname", "name", name)));
    }

    public void putbarvarname (int j, string name)
    {
      Env.handle_res(MSK_XX_putbarvarname(native_task, j, utf8("putbarvarname", "name", name)));
    }

    public void putconename (int j, string name)
    {
      Env.handle_res(MSK_XX_putconename(native_task, j, utf8("putconename", "name", name)));
    }

    /// <summary>
    /// ACC and DJC indices are long, unlike the int indices used for variables, constraints,
    /// barvars and cones.
    /// </summary>
    public void putaccname (long accidx, string name)
    {
      Env.handle_res(MSK_XX_putaccname(native_task, accidx, utf8("putaccname", "name", name)));
    }

    public void putdjcname (long djcidx, string name)
    {
      Env.handle_res(MSK_XX_putdjcname(native_task, djcidx, utf8("putdjcname", "name", name)));
    }

    /// <summary>
    /// Checks shared by the generate*names members. sp may be null (element k is at position k);
    /// namedaxisidxs and names are null together or given together.
    /// </summary>
    private static void chknames (string fn, long num, string fmt, int[] dims, long[] sp, int[] namedaxisidxs, string[] names)
    {
      // fmt is checked here, but each caller converts it to UTF-8 inside its lambda.
      if (fmt == null) throw new ArrayLengthException(fn, "fmt");
      // dims must be non-null because its length becomes ndims.
      chk(fn, "dims", dims, 0);
      // When sp is given it needs one entry per element of the subset. For example, 3 indices need
      // at least 3 sp entries.
      if (sp != null) chk(fn, "sp", sp, num);
      if (namedaxisidxs == null && names != null) throw new ArrayLengthException(fn, "namedaxisidxs");
      if (names == null && namedaxisidxs != null) throw new ArrayLengthException(fn, "names");
    }

    /// <summary>
    /// Hands names to call as NUL-terminated UTF-8 strings (null stays null) and frees them after
    /// the call.
    /// </summary>
    private static void withnames (string[] names, Func<IntPtr[], rescode> call)
    {
      // p stays null when names is null, so the native call receives a null pointer array; the
      // caller passes a count of 0 with it.
      IntPtr[] p = (names == null ? null : new IntPtr[names.Length]);
      try
      {
        // Strings are allocated one at a time inside the try. If this fails partway, later slots
        // are still IntPtr.Zero, which FreeCoTaskMem ignores.
        for (int i = 0; p != null && i < p.Length; ++i) p[i] = Marshal.StringToCoTaskMemUTF8(names[i]);
        // handle_res runs inside the try, so the strings are freed even when the native call
        // reports an error.
        Env.handle_res(call(p));
      }
      finally
      {
        for (int i = 0; p != null && i < p.Length; ++i) Marshal.FreeCoTaskMem(p[i]);
      }
    }

    /// <summary>
    /// chk throws on a null subj before chknames reads subj.Length. The element count, ndims,
    /// numnamedaxis and numnames all come from array lengths.
    /// </summary>
    public void generatevarnames (int[] subj, string fmt, int[] dims, long[] sp, int[] namedaxisidxs, string[] names)
    {
      chk("generatevarnames", "subj", subj, 0);
      chknames("generatevarnames", subj.Length, fmt, dims, sp, namedaxisidxs, names);
      // The lambda builds the fmt bytes and passes p, the pointer array prepared by withnames.
      withnames(names, p => MSK_XX_generatevarnames(native_task, subj.Length, subj, Utils.String_to_UTF8(fmt), dims.Length, dims, sp, namedaxisidxs == null ? 0 : namedaxisidxs.Length, namedaxisidxs, names == null ? 0 : names.Length, p));
    }

    /// <summary>
    /// Follows the same sequence as generatevarnames, applied to constraints.
    /// </summary>
    public void generateconnames (int[] subi, string fmt, int[] dims, long[] sp, int[] namedaxisidxs, string[] names)
    {
      chk("generateconnames", "subi", subi, 0);
      chknames("generateconnames", subi.Length, fmt, dims, sp, namedaxisidxs, names);
      withnames(names, p => MSK_XX_generateconnames(native_task, subi.Length, subi, Utils.String_to_UTF8(fmt), dims.Length, dims, sp, namedaxisidxs == null ? 0 : namedaxisidxs.Length, namedaxisidxs, names == null ? 0 : names.Length, p));
    }

    public void generatebarvarnames (int[] subj, string fmt, int[] dims, long[] sp, int[] namedaxisidxs, string[] names)
    {
      chk("generatebarvarnames", "subj", subj, 0);
      chknames("generatebarvarnames", subj.Length, fmt, dims, sp, namedaxisidxs, names);
      withnames(names, p => MSK_XX_generatebarvarnames(native_task, subj.Length, subj, Utils.String_to_UTF8(fmt), dims.Length, dims, sp, namedaxisidxs == null ? 0 : namedaxisidxs.Length, namedaxisidxs, names == null ? 0 : names.Length, p));
    }

    /// <summary>
    /// ACC subsets use long indices, so sub.Length is widened to the long count parameter.
    /// </summary>
    public void generateaccnames (long[] sub, string fmt, int[] dims, long[] sp, int[] namedaxisidxs, string[] names)
    {
      chk("generateaccnames", "sub", sub, 0);
      chknames("generateaccnames", sub.Length, fmt, dims, sp, namedaxisidxs, names);
      withnames(names, p => MSK_XX_generateaccnames(native_task, sub.Length, sub, Utils.String_to_UTF8(fmt), dims.Length, dims, sp, namedaxisidxs == null ? 0 : namedaxisidxs.Length, namedaxisidxs, names == null ? 0 : names.Length, p));
    }

    public void generatedjcnames (long[] sub, string fmt, int[] dims, long[] sp, int[] namedaxisidxs, string[] names)
    {
      chk("generatedjcnames", "sub", sub, 0);
      chknames("generatedjcnames", sub.Length, fmt, dims, sp, namedaxisidxs, names);
      withnames(names, p => MSK_XX_generatedjcnames(native_task, sub.Length, sub, Utils.String_to_UTF8(fmt), dims.Length, dims, sp, namedaxisidxs == null ? 0 : namedaxisidxs.Length, namedaxisidxs, names == null ? 0 : names.Length, p));
    }

    /// <summary>
    /// Count getters return their value only after handle_res accepts the call.
    /// </summary>
    public int getnumvar ()
    {
      int num;
      Env.handle_res(MSK_XX_getnumvar(native_task, out num));
      return num;
    }

    public int getnumcon ()
    {
      int num;
      Env.handle_res(MSK_XX_getnumcon(native_task, out num));
      return num;
    }

    public int getnumcone ()
    {
      int num;
      Env.handle_res(MSK_XX_getnumcone(native_task, out num));
      return num;
    }

    public int getnumbarvar ()
    {
      int num;
      Env.handle_res(MSK_XX_getnumbarvar(native_task, out num));
      return num;
    }

    public int getdimbarvarj (int j)
    {
      int dim;
      Env.handle_res(MSK_XX_getdimbarvarj(native_task, j, out dim));
      return dim;
    }

    public long getnumafe ()
    {
      long num;
      Env.handle_res(MSK_XX_getnumafe(native_task, out num));
      return num;
    }

    public long getnumacc ()
    {
      long num;
      Env.handle_res(MSK_XX_getnumacc(native_task, out num));
      return num;
    }

    /// <summary>
    /// This is the entry count of one ACC. getaccdoty uses it to size its buffer.
    /// </summary>
    public long getaccn (long accidx)
    {
      long n;
      Env.handle_res(MSK_XX_getaccn(native_task, accidx, out n));
      return n;
    }

    /// <summary>
    /// evaluateaccs uses this total as the required length of its activity buffer.
    /// </summary>
    public long getaccntot ()
    {
      long n;
      Env.handle_res(MSK_XX_getaccntot(native_task, out n));
      return n;
    }

    public long getnumdjc ()
    {
      long num;
      Env.handle_res(MSK_XX_getnumdjc(native_task, out num));
      return num;
    }

    /// <summary>
    /// Unlike the other count getters, this one returns its value through an out parameter.
    /// </summary>
    public void getnumbaranz (out long nz)
    {
      Env.handle_res(MSK_XX_getnumbaranz(native_task, out nz));
    }

    /// <summary>
    /// num is passed unchecked.
    /// </summary>
    public void appendvars (int num)
    {
      Env.handle_res(MSK_XX_appendvars(native_task, num));
    }

    public void appendcons (int num)
    {
      Env.handle_res(MSK_XX_appendcons(native_task, num));
    }

    /// <summary>
    /// Each entry of dim describes one new barvar, so dim.Length is the count. An empty array
    /// passes a count of 0.
    /// </summary>
    public void appendbarvars (int[] dim)
    {
      chk("appendbarvars", "dim", dim, 0);
      Env.handle_res(MSK_XX_appendbarvars(native_task, dim.Length, dim));
    }

    public void appendafes (long num)
    {
      Env.handle_res(MSK_XX_appendafes(native_task, num));
    }

    public void appenddjcs (long num)
    {
      Env.handle_res(MSK_XX_appenddjcs(native_task, num));
    }

    /// <summary>
    /// subset must be non-null, and its length is the count.
    /// </summary>
    public void removevars (int[] subset)
    {
      chk("removevars", "subset", subset, 0);
      Env.handle_res(MSK_XX_removevars(native_task, subset.Length, subset));
    }

    /// <summary>
    /// The count comes from sub, and each other array must hold at least that many entries. A null
    /// sub gives a count of 0 but still throws in the first chk, which rejects null. For example,
    /// sub = {0, 2} requires bkx, blx and bux to hold 2 entries each.
    /// </summary>
    public void putvarboundlist (int[] sub, boundkey[] bkx, double[] blx, double[] bux)
    {
      int num = (sub == null ? 0 : sub.Length);
      chk("putvarboundlist", "sub", sub, num);
      chk("putvarboundlist", "bkx", bkx, num);
      chk("putvarboundlist", "blx", blx, num);
      chk("putvarboundlist", "bux", bux, num);
      Env.handle_res(MSK_XX_putvarboundlist(native_task, num, sub, bkx, blx, bux));
    }

    /// <summary>
    /// Applies the same checks as putvarboundlist, to constraint bounds.
    /// </summary>
    public void putconboundlist (int[] sub, boundkey[] bkc, double[] blc, double[] buc)
    {
      int num = (sub == null ? 0 : sub.Length);
      chk("putconboundlist", "sub", sub, num);
      chk("putconboundlist", "bkc", bkc, num);
      chk("putconboundlist", "blc", blc, num);
      chk("putconboundlist", "buc", buc, num);
      Env.handle_res(MSK_XX_putconboundlist(native_task, num, sub, bkc, blc, buc));
    }

    /// <summary>
    /// vartype[k] pairs with subj[k], and the count comes from subj.
    /// </summary>
    public void putvartypelist (int[] subj, variabletype[] vartype)
    {
      int num = (subj == null ? 0 : subj.Length);
      chk("putvartypelist", "subj", subj, num);
      chk("putvartypelist", "vartype", vartype, num);
      Env.handle_res(MSK_XX_putvartypelist(native_task, num, subj, vartype));
    }

    /// <summary>
    /// val[k] pairs with subj[k]. Any entries of val past subj.Length are ignored, because num
    /// comes from subj.
    /// </summary>
    public void putclist (int[] subj, double[] val)
    {
      int num = (subj == null ? 0 : subj.Length);
      chk("putclist", "subj", subj, num);
      chk("putclist", "val", val, num);
      Env.handle_res(MSK_XX_putclist(native_task, num, subj, val));
    }

    public void putcfix (double cfix)
    {
      Env.handle_res(MSK_XX_putcfix(native_task, cfix));
    }

    public void putobjsense (objsense sense)
    {
      Env.handle_res(MSK_XX_putobjsense(native_task, sense));
    }

    /// <summary>
    /// Row sub[i] is replaced by the entries asub/aval[ptrb[i]..ptre[i]); empty ranges clear rows.
    /// </summary>
    public void putarowlist (int[] sub, long[] ptrb, long[] ptre, int[] asub, double[] aval)
    {
      // Example: sub = {4, 1}, ptrb = {0, 2}, ptre = {2, 3}. Row 4 gets entries 0 and 1, and row 1
      // gets entry 2. chkptr then requires asub and aval to hold at least 3 entries.
      int num = (sub == null ? 0 : sub.Length);
      chk("putarowlist", "sub", sub, num);
      chk("putarowlist", "ptrb", ptrb, num);
      chk("putarowlist", "ptre", ptre, num);
      chkptr("putarowlist", num, ptre, "asub", asub, "aval", aval);
      Env.handle_res(MSK_XX_putarowlist(native_task, num, sub, ptrb, ptre, asub, aval));
    }

    /// <summary>
    /// This is the column form of putarowlist, with the same pointer layout and checks.
    /// </summary>
    public void putacollist (int[] sub, long[] ptrb, long[] ptre, int[] asub, double[] aval)
    {
      int num = (sub == null ? 0 : sub.Length);
      chk("putacollist", "sub", sub, num);
      chk("putacollist", "ptrb", ptrb, num);
      chk("putacollist", "ptre", ptre, num);
      chkptr("putacollist", num, ptre, "asub", asub, "aval", aval);
      Env.handle_res(MSK_XX_putacollist(native_task, num, sub, ptrb, ptre, asub, aval));
    }

    /// <summary>
    /// This is the triplet form, where index k pairs subi[k], subj[k] and valij[k]. The count is
    /// long because it comes from LongLength.
    /// </summary>
    public void putaijlist (int[] subi, int[] subj, double[] valij)
    {
      long num = (subi == null ? 0 : subi.LongLength);
      chk("putaijlist", "subi", subi, num);
      chk("putaijlist", "subj", subj, num);
      chk("putaijlist", "valij", valij, num);
      Env.handle_res(MSK_XX_putaijlist(native_task, num, subi, subj, valij));
    }

    /// <summary>
    /// Matrix m has order dims[m] and takes the next nz[m] triplets of subk/subl/val; its store
    /// index is written to idx[m].
    /// </summary>
    public void appendsparsesymmatlist (int[] dims, long[] nz, int[] subk, int[] subl, double[] val, long[] idx)
    {
      int num = (dims == null ? 0 : dims.Length);
      chk("appendsparsesymmatlist", "dims", dims, num);
      chk("appendsparsesymmatlist", "nz", nz, num);
      long total = 0;
      // total is the sum of the per-matrix triplet counts. For nz = {3, 1} it is 4, so subk, subl
      // and val need 4 entries each while idx needs 2.
      for (int i = 0; i < num; ++i) total += nz[i];
      chk("appendsparsesymmatlist", "subk", subk, total);
      chk("appendsparsesymmatlist", "subl", subl, total);
      chk("appendsparsesymmatlist", "val", val, total);
      chk("appendsparsesymmatlist", "idx", idx, num);
      Env.handle_res(MSK_XX_appendsparsesymmatlist(native_task, num, dims, nz, subk, subl, val, idx));
    }

    /// <summary>
    /// sub[k] pairs with weights[k], and the count comes from sub.
    /// </summary>
    public void putbaraij (int i, int j, long[] sub, double[] weights)
    {
      long num = (sub == null ? 0 : sub.LongLength);
      chk("putbaraij", "sub", sub, num);
      chk("putbaraij", "weights", weights, num);
      Env.handle_res(MSK_XX_putbaraij(native_task, i, j, num, sub, weights));
    }

    /// <summary>
    /// Entry k uses matidx and weights over [alphaptrb[k], alphaptre[k]). chkptr checks each end
    /// against both arrays.
    /// </summary>
    public void putbaraijlist (int[] subi, int[] subj, long[] alphaptrb, long[] alphaptre, long[] matidx, double[] weights)
    {
      int num = (subi == null ? 0 : subi.Length);
      chk("putbaraijlist", "subi", subi, num);
      chk("putbaraijlist", "subj", subj, num);
      chk("putbaraijlist", "alphaptrb", alphaptrb, num);
      chk("putbaraijlist", "alphaptre", alphaptre, num);
      chkptr("putbaraijlist", num, alphaptre, "matidx", matidx, "weights", weights);
      Env.handle_res(MSK_XX_putbaraijlist(native_task, num, subi, subj, alphaptrb, alphaptre, matidx, weights));
    }

    /// <summary>
    /// Entry k of row subi[i] (k in [ptrb[i],ptre[i])) is barvar subj[k] with nummat[k] terms taken
    /// consecutively from matidx/weights.
    /// </summary>
    public void putbararowlist (int[] subi, long[] ptrb, long[] ptre, int[] subj, long[] nummat, long[] matidx, double[] weights)
    {
      int num = (subi == null ? 0 : subi.Length);
      chk("putbararowlist", "subi", subi, num);
      chk("putbararowlist", "ptrb", ptrb, num);
      chk("putbararowlist", "ptre", ptre, num);
      // subj and nummat are both checked against each row end, because ptre indexes both.
      chkptr("putbararowlist", num, ptre, "subj", subj, "nummat", nummat);
      long total = 0;
      // This sums every entry of nummat. With nummat = {2, 1}, matidx and weights need at least 3
      // entries.
      for (int k = 0; k < nummat.Length; ++k) total += nummat[k];
      chk("putbararowlist", "matidx", matidx, total);
      chk("putbararowlist", "weights", weights, total);
      Env.handle_res(MSK_XX_putbararowlist(native_task, num, subi, ptrb, ptre, subj, nummat, matidx, weights));
    }

    /// <summary>
    /// There is one quadruple per index k, and the count comes from subj.
    /// </summary>
    public void putbarcblocktriplet (int[] subj, int[] subk, int[] subl, double[] valjkl)
    {
      long num = (subj == null ? 0 : subj.LongLength);
      chk("putbarcblocktriplet", "subj", subj, num);
      chk("putbarcblocktriplet", "subk", subk, num);
      chk("putbarcblocktriplet", "subl", subl, num);
      chk("putbarcblocktriplet", "valjkl", valjkl, num);
      Env.handle_res(MSK_XX_putbarcblocktriplet(native_task, num, subj, subk, subl, valjkl));
    }

    /// <summary>
    /// Writes at most idxij.Length entry indices; they stay valid while other entries are cleared.
    /// </summary>
    public void getbarasparsity (out long numnz, long[] idxij)
    {
      // idxij must be non-null. Its LongLength is passed as the maximum number of indices to
      // write, and the native side returns its count in numnz.
      chk("getbarasparsity", "idxij", idxij, 0);
      Env.handle_res(MSK_XX_getbarasparsity(native_task, idxij.LongLength, out numnz, idxij));
    }

    /// <summary>
    /// Turns one index from getbarasparsity into its row i and column j.
    /// </summary>
    public void getbaraidxij (long idx, out int i, out int j)
    {
      Env.handle_res(MSK_XX_getbaraidxij(native_task, idx, out i, out j));
    }

    /// <summary>
    /// afeidx must be non-null, and its length is the count.
    /// </summary>
    public void emptyafefrowlist (long[] afeidx)
    {
      chk("emptyafefrowlist", "afeidx", afeidx, 0);
      Env.handle_res(MSK_XX_emptyafefrowlist(native_task, afeidx.LongLength, afeidx));
    }

    /// <summary>
    /// Applies the same check as emptyafefrowlist, for the barF rows.
    /// </summary>
    public void emptyafebarfrowlist (long[] afeidx)
    {
      chk("emptyafebarfrowlist", "afeidx", afeidx, 0);
      Env.handle_res(MSK_XX_emptyafebarfrowlist(native_task, afeidx.LongLength, afeidx));
    }

    /// <summary>
    /// g[k] pairs with afeidx[k], and the count comes from afeidx.
    /// </summary>
    public void putafeglist (long[] afeidx, double[] g)
    {
      long num = (afeidx == null ? 0 : afeidx.LongLength);
      chk("putafeglist", "afeidx", afeidx, num);
      chk("putafeglist", "g", g, num);
      Env.handle_res(MSK_XX_putafeglist(native_task, num, afeidx, g));
    }

    /// <summary>
    /// Row afeidx[i] is replaced by varidx/val[ptrrow[i] .. ptrrow[i]+numnzrow[i]).
    /// </summary>
    public void putafefrowlist (long[] afeidx, int[] numnzrow, long[] ptrrow, int[] varidx, double[] val)
    {
      long num = (afeidx == null ? 0 : afeidx.LongLength);
      chk("putafefrowlist", "afeidx", afeidx, num);
      chk("putafefrowlist", "numnzrow", numnzrow, num);
      chk("putafefrowlist", "ptrrow", ptrrow, num);
      chk("putafefrowlist", "varidx", varidx, 0);
      // val is checked against the whole of varidx, and that full length is passed as lenidxval.
      chk("putafefrowlist", "val", val, varidx.LongLength);
      // Example: afeidx = {5, 7}, numnzrow = {2, 1}, ptrrow = {0, 2}. Row 5 takes varidx and val
      // entries 0 and 1, row 7 takes entry 2, and this loop requires varidx to hold at least 3
      // entries.
      for (long i = 0; i < num; ++i)
        chk("putafefrowlist", "varidx", varidx, ptrrow[i] + numnzrow[i]);
      Env.handle_res(MSK_XX_putafefrowlist(native_task, num, afeidx, numnzrow, ptrrow, varidx.LongLength, varidx, val));
    }

    public void putafefentry (long afeidx, int varidx, double value)
    {
      Env.handle_res(MSK_XX_putafefentry(native_task, afeidx, varidx, value));
    }

    /// <summary>
    /// Entry z sets barF(afeidx[z], barvaridx[z]) to the numterm[z] terms of termidx/termweight
    /// starting at ptrterm[z].
    /// </summary>
    public void putafebarfentrylist (long[] afeidx, int[] barvaridx, long[] numterm, long[] ptrterm, long[] termidx, double[] termweight)
    {
      long num = (afeidx == null ? 0 : afeidx.LongLength);
      chk("putafebarfentrylist", "afeidx", afeidx, num);
      chk("putafebarfentrylist", "barvaridx", barvaridx, num);
      chk("putafebarfentrylist", "numterm", numterm, num);
      chk("putafebarfentrylist", "ptrterm", ptrterm, num);
      chk("putafebarfentrylist", "termidx", termidx, 0);
      chk("putafebarfentrylist", "termweight", termweight, termidx.LongLength);
      for (long z = 0; z < num; ++z)
        chk("putafebarfentrylist", "termidx", termidx, ptrterm[z] + numterm[z]);
      // termidx.LongLength is passed as lenterm.
      Env.handle_res(MSK_XX_putafebarfentrylist(native_task, num, afeidx, barvaridx, numterm, ptrterm, termidx.LongLength, termidx, termweight));
    }

    /// <summary>
    /// Each domain append returns the new domain's index through out domidx. appendaccs, putacclist
    /// and putdjcslice then refer to domains by that index.
    /// </summary>
    public long appendrdomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appendrdomain(native_task, n, out domidx));
      return domidx;
    }

    public long appendrzerodomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appendrzerodomain(native_task, n, out domidx));
      return domidx;
    }

    public long appendrplusdomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appendrplusdomain(native_task, n, out domidx));
      return domidx;
    }

    public long appendrminusdomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appendrminusdomain(native_task, n, out domidx));
      return domidx;
    }

    public long appendquadraticconedomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appendquadraticconedomain(native_task, n, out domidx));
      return domidx;
    }

    public long appendrquadraticconedomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appendrquadraticconedomain(native_task, n, out domidx));
      return domidx;
    }

    /// <summary>
    /// The exponential cone domains take no size argument.
    /// </summary>
    public long appendprimalexpconedomain ()
    {
      long domidx;
      Env.handle_res(MSK_XX_appendprimalexpconedomain(native_task, out domidx));
      return domidx;
    }

    public long appenddualexpconedomain ()
    {
      long domidx;
      Env.handle_res(MSK_XX_appenddualexpconedomain(native_task, out domidx));
      return domidx;
    }

    /// <summary>
    /// alpha holds one weight per leading ("left") member of the cone.
    /// </summary>
    public long appendprimalpowerconedomain (long n, double[] alpha)
    {
      long domidx;
      // At least one alpha is required, and nleft is alpha.Length. For example, n = 3 with alpha =
      // {1, 2} passes nleft = 2.
      chk("appendprimalpowerconedomain", "alpha", alpha, 1);
      Env.handle_res(MSK_XX_appendprimalpowerconedomain(native_task, n, alpha.LongLength, alpha, out domidx));
      return domidx;
    }

    public long appenddualpowerconedomain (long n, double[] alpha)
    {
      long domidx;
      // As in the primal form, nleft comes from alpha.Length.
      chk("appenddualpowerconedomain", "alpha", alpha, 1);
      Env.handle_res(MSK_XX_appenddualpowerconedomain(native_task, n, alpha.LongLength, alpha, out domidx));
      return domidx;
    }

    public long appendprimalgeomeanconedomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appendprimalgeomeanconedomain(native_task, n, out domidx));
      return domidx;
    }

    public long appenddualgeomeanconedomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appenddualgeomeanconedomain(native_task, n, out domidx));
      return domidx;
    }

    public long appendsvecpsdconedomain (long n)
    {
      long domidx;
      Env.handle_res(MSK_XX_appendsvecpsdconedomain(native_task, n, out domidx));
      return domidx;
    }

    /// <summary>
    /// ACC k uses domain domidxs[k] and the next n(domain) entries of afeidxlist and b; a null b
    /// means zeros.
    /// </summary>
    public void appendaccs (long[] domidxs, long[] afeidxlist, double[] b)
    {
      // The ACC count is domidxs.Length and the AFE count is afeidxlist.Length. How many AFEs each
      // ACC takes is left to its domain's size.
      chk("appendaccs", "domidxs", domidxs, 0);
      chk("appendaccs", "afeidxlist", afeidxlist, 0);
      // A non-null b must cover every AFE entry. For example, 6 afeidxlist entries need at least 6
      // b values.
      if (b != null) chk("appendaccs", "b", b, afeidxlist.LongLength);
      Env.handle_res(MSK_XX_appendaccs(native_task, domidxs.LongLength, domidxs, afeidxlist.LongLength, afeidxlist, b));
    }

    public void putacclist (long[] accidxs, long[] domidxs, long[] afeidxlist, double[] b)
    {
      // accidxs chooses which ACCs are set, and domidxs needs one entry per accidxs entry.
      long num = (accidxs == null ? 0 : accidxs.LongLength);
      chk("putacclist", "accidxs", accidxs, num);
      chk("putacclist", "domidxs", domidxs, num);
      chk("putacclist", "afeidxlist", afeidxlist, 0);
      if (b != null) chk("putacclist", "b", b, afeidxlist.LongLength);
      Env.handle_res(MSK_XX_putacclist(native_task, num, accidxs, domidxs, afeidxlist.LongLength, afeidxlist, b));
    }

    /// <summary>
    /// DJCs idxfirst..idxlast-1: numterms[d] terms each, termsizelist[t] domains per term, one
    /// domidxlist entry per domain and n(domain) entries of afeidxlist and b per domain (b may be
    /// null).
    /// </summary>
    public void putdjcslice (long idxfirst, long idxlast, long[] domidxlist, long[] afeidxlist, double[] b, long[] termsizelist, long[] numterms)
    {
      chk("putdjcslice", "domidxlist", domidxlist, 0);
      chk("putdjcslice", "afeidxlist", afeidxlist, 0);
      if (b != null) chk("putdjcslice", "b", b, afeidxlist.LongLength);
      chk("putdjcslice", "termsizelist", termsizelist, 0);
      // numterms needs one entry per DJC in the slice. For example, idxfirst 2 and idxlast 5 need
      // 3 entries.
      chk("putdjcslice", "numterms", numterms, idxlast - idxfirst);
      // Every list count passed here is the full length of its array.
      Env.handle_res(MSK_XX_putdjcslice(native_task, idxfirst, idxlast, domidxlist.LongLength, domidxlist, afeidxlist.LongLength, afeidxlist, b, termsizelist.LongLength, termsizelist, numterms));
    }

    /// <summary>
    /// Returns the termination code; only the call's own response code goes through handle_res.
    /// </summary>
    public rescode optimize ()
    {
      rescode trmcode;
      Env.handle_res(MSK_XX_optimizetrm(native_task, out trmcode));
      return trmcode;
    }

    /// <summary>
    /// server and port are both required strings. The termination code comes back through trmcode
    /// and is not passed to handle_res.
    /// </summary>
    public void optimizermt (string server, string port, out rescode trmcode)
    {
      Env.handle_res(MSK_XX_optimizermt(native_task, utf8("optimizermt", "server", server), utf8("optimizermt", "port", port), out trmcode));
    }

    public void solutionsummary (streamtype whichstream)
    {
      Env.handle_res(MSK_XX_solutionsummary(native_task, whichstream));
    }

    /// <summary>
    /// isdef is an int flag, and any nonzero value counts as defined.
    /// </summary>
    public bool solutiondef (soltype whichsol)
    {
      int isdef;
      Env.handle_res(MSK_XX_solutiondef(native_task, whichsol, out isdef));
      return isdef != 0;
    }

    /// <summary>
    /// The status comes back through the out parameter once handle_res accepts the call.
    /// </summary>
    public void getsolsta (soltype whichsol, out solsta solutionsta)
    {
      Env.handle_res(MSK_XX_getsolsta(native_task, whichsol, out solutionsta));
    }

    public void getprosta (soltype whichsol, out prosta problemsta)
    {
      Env.handle_res(MSK_XX_getprosta(native_task, whichsol, out problemsta));
    }

    public void getprimalobj (soltype whichsol, out double primalobj)
    {
      Env.handle_res(MSK_XX_getprimalobj(native_task, whichsol, out primalobj));
    }

    public void getdualobj (soltype whichsol, out double dualobj)
    {
      Env.handle_res(MSK_XX_getdualobj(native_task, whichsol, out dualobj));
    }

    /* Each slice member reads entries first..last-1 into v, which must hold last-first values. */
    public void getxxslice (soltype whichsol, int first, int last, double[] xx)
    {
      // For example, first 2 and last 5 need 3 entries. If last is below first, the difference is
      // negative and any non-null array passes.
      chk("getxxslice", "xx", xx, last - first);
      Env.handle_res(MSK_XX_getxxslice(native_task, whichsol, first, last, xx));
    }

    public void getxcslice (soltype whichsol, int first, int last, double[] xc)
    {
      chk("getxcslice", "xc", xc, last - first);
      Env.handle_res(MSK_XX_getxcslice(native_task, whichsol, first, last, xc));
    }

    public void getslxslice (soltype whichsol, int first, int last, double[] slx)
    {
      chk("getslxslice", "slx", slx, last - first);
      Env.handle_res(MSK_XX_getslxslice(native_task, whichsol, first, last, slx));
    }

    public void getsuxslice (soltype whichsol, int first, int last, double[] sux)
    {
      chk("getsuxslice", "sux", sux, last - first);
      Env.handle_res(MSK_XX_getsuxslice(native_task, whichsol, first, last, sux));
    }

    public void getslcslice (soltype whichsol, int first, int last, double[] slc)
    {
      chk("getslcslice", "slc", slc, last - first);
      Env.handle_res(MSK_XX_getslcslice(native_task, whichsol, first, last, slc));
    }

    public void getsucslice (soltype whichsol, int first, int last, double[] suc)
    {
      chk("getsucslice", "suc", suc, last - first);
      Env.handle_res(MSK_XX_getsucslice(native_task, whichsol, first, last, suc));
    }

    /// <summary>
    /// This is the put counterpart of getxxslice: xx supplies last - first values for whichsol.
    /// </summary>
    public void putxxslice (soltype whichsol, int first, int last, double[] xx)
    {
      chk("putxxslice", "xx", xx, last - first);
      Env.handle_res(MSK_XX_putxxslice(native_task, whichsol, first, last, xx));
    }

    /// <summary>
    /// Writes the packed lower triangles of barvars first..last-1 back to back; slicesize is the
    /// capacity of barxslice and may exceed what is needed.
    /// </summary>
    public void getbarxslice (soltype whichsol, int first, int last, long slicesize, double[] barxslice)
    {
      // barxslice must hold slicesize entries. The space the barvars in the slice actually need is
      // not computed here.
      chk("getbarxslice", "barxslice", barxslice, slicesize);
      Env.handle_res(MSK_XX_getbarxslice(native_task, whichsol, first, last, slicesize, barxslice));
    }

    public void getbarsslice (soltype whichsol, int first, int last, long slicesize, double[] barsslice)
    {
      chk("getbarsslice", "barsslice", barsslice, slicesize);
      Env.handle_res(MSK_XX_getbarsslice(native_task, whichsol, first, last, slicesize, barsslice));
    }

    /// <summary>
    /// activity receives getaccntot() values, the ACC activities in ACC order.
    /// </summary>
    public void evaluateaccs (soltype whichsol, double[] activity)
    {
      // getaccntot() is a separate native call made first, so if it fails it throws before any
      // evaluation.
      chk("evaluateaccs", "activity", activity, getaccntot());
      Env.handle_res(MSK_XX_evaluateaccs(native_task, whichsol, activity));
    }

    public void getaccdoty (soltype whichsol, long accidx, double[] doty)
    {
      // getaccn(accidx) sizes doty, and it throws first if that call fails.
      chk("getaccdoty", "doty", doty, getaccn(accidx));
      Env.handle_res(MSK_XX_getaccdoty(native_task, whichsol, accidx, doty));
    }

    /// <summary>
    /// The format follows the file name's extension.
    /// </summary>
    public void writedata (string filename)
    {
      // A null filename throws before the native call is made.
      Env.handle_res(MSK_XX_writedata(native_task, utf8("writedata", "filename", filename)));
    }

    /// <summary>
    /// The bytes are handed back through a write callback and written to stream, which is neither
    /// flushed nor closed.
    /// </summary>
    public void writedatastream (dataformat format, compresstype compress, System.IO.BinaryWriter stream)
    {
      // The null check reuses ArrayLengthException, as utf8 does.
      if (stream == null) throw new ArrayLengthException("writedatastream", "stream");
      // A normal handle keeps the writer reachable while native code holds its IntPtr. _writeCB
      // turns the IntPtr back into the BinaryWriter.
      GCHandle h = GCHandle.Alloc(stream);
      try
      {
        Env.handle_res(MSK_XX_writedatahandle(native_task, writeFunc, (IntPtr)h, format, compress));
      }
      finally
      {
        // The handle is freed once the native write has returned, so it is valid only during this
        // call. The static writeFunc delegate outlives the call.
        h.Free();
      }
    }
  }
}
