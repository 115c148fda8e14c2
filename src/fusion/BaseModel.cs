/*
 * Wraps one evnerel Task per model and gives derived model classes protected internal helpers to
 * build rows, columns, affine expressions, domains and conic or disjunctive constraints, and to
 * set bounds, the objective and names. Every model's Task is created on a single lazily built Env,
 * which is shared through globalEnv. Many mutators clear Synched, and many turn EvnerelException
 * into UnexpectedError. A solve runs Task_solve and then Task_post_solve, which calls
 * Clear_solutions and then Report_task_solution once per defined solution. The
 * Report_solution_get_* readers pull data from whichever solution cursol last named. Dispose
 * releases the Task but not the shared Env.
 */
using System;
using evnerel;


namespace evnerel.fusion
{
    /// <summary>
    /// Abstract owner of one Task. Derived classes implement Clear_solutions and Report_solution
    /// and call the Task_* helpers below. Disposing a model disposes its Task.
    /// </summary>
    public abstract class BaseModel : IDisposable
    {
        /// <summary>
        /// Created on the first globalEnv call, then shared by every model and by the static Env_*
        /// helpers. Nothing in this class disposes it.
        /// </summary>
        private static Env _global_env = null;
        /// <summary>
        /// Goes up on each globalEnv call and down once per model in Dispose.
        /// </summary>
        private static int env_counter = 0;
        /// <summary>
        /// Builds the Env with (null, true) on first use and returns that same instance afterwards.
        /// The counter also rises when static helpers such as Env_putlicensecode or Env_solve_batch
        /// call this, not only when constructors do. An EvnerelException from creating the Env is
        /// rethrown as UnexpectedError.
        /// </summary>
        protected internal static Env globalEnv()
        {
            try
            {
                if (_global_env == null)
                {
                    _global_env = new Env(null, true);
                }
                ++env_counter;
                return _global_env;
            }
            catch (evnerel.EvnerelException e)
            {
                throw new evnerel.fusion.UnexpectedError(e.ToString());
            }
        }

        
        /// <summary>
        /// License settings go to the shared Env, so they affect every model. The Env is created
        /// here if no model exists yet.
        /// </summary>
        protected internal static void Env_putlicensecode(int[] code)
            { globalEnv().putlicensecode(code); }
        protected internal static void Env_putlicensepath(String licfile)
            { globalEnv().putlicensepath(licfile); }
        /// <summary>
        /// The Env takes an integer flag, so true is passed as 1 and false as 0.
        /// </summary>
        protected internal static void Env_putlicensewait(bool wait)
            { globalEnv().putlicensewait(wait ? 1 : 0); }
        /// <summary>
        /// Env.getversion is static, so no Env has to exist. For example, 10, 1 and 2 are formatted
        /// as "10.1.2".
        /// </summary>
        protected internal static String Env_getversion()
        {
            int maj, min, rev;
            Env.getversion(out maj, out min, out rev);
            return String.Format("{0}.{1}.{2}", maj, min, rev);
        }



        /// <summary>
        /// The single backing Task. It is set to null by Dispose or when the constructor's setup
        /// fails. The helpers below use it directly.
        /// </summary>
        private Task          task;
        private string        modelname;
        /// <summary>
        /// A per-model BreakCallback installed as the task's ProgressCB. Task_break_solve raises
        /// its flag, and Task_solve clears the flag before each optimize.
        /// </summary>
        private BreakCallback  breaksolve = new BreakCallback();

        /// <summary>
        /// Keep the last handlers passed to Task_setDataCallbackHandler and
        /// Task_setCallbackHandler.
        /// </summary>
        private DataCallback user_callback = null;
        private evnerel.Progress user_progress = null;
        private long cumtime = 0L;

        /// <summary>
        /// Receives text only through WriteStream. While it is null, log text is dropped and
        /// Task_solve skips the solution summary.
        /// </summary>
        private System.IO.TextWriter   logwriter;

        protected internal bool Synched = false; // task is synched with the last optimizer results

        /// <summary>
        /// Creates an empty Task (0, 0) on the shared Env and sets log_expand to 0 and
        /// remove_unused_solutions to 1. It names the task when name is not null, routes the log
        /// stream to a LogWr bound to this model, and installs breaksolve. licpath is not read
        /// here.
        /// </summary>
        protected internal BaseModel(string name, string licpath)
        {

            modelname = name;
            task = new Task(globalEnv(),0,0);
            // succ is set only after every setup call returns. If any of them throws, the finally
            // block disposes the half-built Task and nulls the field before the exception leaves
            // the constructor.
            bool succ = false;
            try
            {
                task.putintparam(evnerel.iparam.log_expand, 0);
                task.putintparam(evnerel.iparam.remove_unused_solutions,1);
                if (name != null)
                    task.puttaskname(name);
                logwriter = null;
                task.set_Stream(evnerel.streamtype.log, new LogWr(this));
                task.ProgressCB = breaksolve;
                succ = true;
            }
            finally
            {
                if (!succ)
                {
                    task.Dispose();
                    task = null;
                }
            }
        }

        /// <summary>
        /// Copy constructor. It builds a new Task from that.task and reapplies the two parameters,
        /// a LogWr bound to the new model and this model's own breaksolve, so the copy does not log
        /// into or break the source model. The task name is not set again here, and logwriter
        /// starts at null instead of being copied.
        /// </summary>
        protected internal BaseModel(BaseModel that)
        {

            modelname = that.modelname;
            task = new Task(that.task);
            bool succ = false;
            try
            {
                task.putintparam(evnerel.iparam.log_expand, 0);
                task.putintparam(evnerel.iparam.remove_unused_solutions, 1);
                logwriter = null;
                task.set_Stream(evnerel.streamtype.log, new LogWr(this));
                task.ProgressCB = breaksolve;
                succ = true;
            }
            finally
            {
                if (!succ)
                {
                    task.Dispose();
                    task = null;
                }
            }
        }

        /// <summary>
        /// The text name is resolved through SolverInfo first; an unknown name throws NameError
        /// without touching the task. The integer and long-integer readers below follow the same
        /// pattern.
        /// </summary>
        protected internal double Task_get_dinf(string name)
        {
            dinfitem which;
            if (!SolverInfo.getdouinf(name, out which))
                throw new NameError("Invalid double info name");
            return task.getdouinf(which);
        }
        protected internal int Task_get_iinf(string name)
        {
            iinfitem which;
            if (!SolverInfo.getintinf(name, out which))
                throw new NameError("Invalid integer info name");
            return task.getintinf(which);
        }
        protected internal long Task_get_liinf(string name)
        {
            liinfitem which;
            if (!SolverInfo.getlintinf(name, out which))
                throw new NameError("Invalid long integer info name");
            return task.getlintinf(which);
        }

        /// <summary>
        /// Parameters are set by name. The overload picked by the value's static type decides
        /// whether the string, double or integer setter runs, so passing 1 sets an integer
        /// parameter and 1.0 a double one.
        /// </summary>
        protected internal void Task_put_param(string name, string value)
        {
            task.putnastrparam(name, value);
        }

        protected internal void Task_put_param(string name, double value)
        {
            task.putnadouparam(name, value);
        }

        protected internal void Task_put_param(string name, int value)
        {
            task.putnaintparam(name, value);
        }



        protected internal void Task_setLogHandler(System.IO.TextWriter h)
        {
            logwriter = h;
        }



        /// <summary>
        /// Both callback setters call task.set_Progress, so the task holds whichever handler was
        /// set last. The field belonging to the other setter keeps its old value.
        /// </summary>
        protected void Task_setDataCallbackHandler(DataCallback callback)
        {
            user_callback = callback;
            task.set_Progress(callback);
        }

        protected void Task_setCallbackHandler(Progress callback)
        {
            user_progress = callback;
            task.set_Progress(callback);
        }

        /// <summary>
        /// Task A-Row list
        /// </summary>
        protected internal void Task_putarowlist(int[] idxs, long[] ptr, int[] subj, double[] cof)
        {
            Synched = false;
            try
            {
                // ptr is a compressed row pointer with idxs.Length + 1 entries, split here into
                // begin and end arrays. With idxs {4, 7} and ptr {0, 2, 5}, row 4 takes subj/cof
                // positions 0 and 1, and row 7 takes positions 2 to 4.
                int nref = idxs.Length;
                long[] ptrb = new long[nref];
                long[] ptre = new long[nref];
                for (int i = 0; i < nref; i++)
                {
                    ptrb[i] = ptr[i];
                    ptre[i] = ptr[i + 1];
                }

                task.putarowlist(idxs, ptrb, ptre, subj, cof);
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Empties each row in sub by writing it with begin = end = 0 over empty arrays. The same
        /// zero array serves as both the begin and the end pointers.
        /// </summary>
        protected internal void Task_cleararowlist(int[] sub)
        {
            Synched = false;
            try
            {
                int num = sub.Length;
                int[] tmpsub = new int[0];
                double[] tmpval = new double[0];
                long[] ptr = new long[num];
                for (int i = 0; i < num; ++i) ptr[i] = 0;
                task.putarowlist(sub, ptr, ptr, tmpsub, tmpval);

                // Handle the Barvar case
                long nzbar;
                // Rows can also hold bar entries. When any exist, every bar entry is listed and
                // mapped back to its (row, barvar) pair, and it is replaced by an empty entry if
                // its row is in sub.
                task.getnumbaranz(out nzbar);
                if (nzbar > 0)
                {
                    int num2 = (int)nzbar;
                    System.Collections.Generic.Dictionary<int, bool> map = new System.Collections.Generic.Dictionary<int, bool>();
                    // map serves only as a membership set for sub. A duplicate index in sub makes
                    // Dictionary.Add throw ArgumentException, which the EvnerelException handler
                    // does not catch.
                    for (int i = 0; i < num; ++i) map.Add(sub[i], true);
                    long[] bhst = new long[num2];
                    // This out argument overwrites nzbar. bhst receives one sparsity index per bar
                    // entry and was sized from the count read just before.
                    task.getbarasparsity(out nzbar, bhst);
                    long[] tmpnul = new long[0];
                    for (int i = 0; i < num2; ++i)
                    {
                        long lidx = bhst[i];
                        int ci, cj;
                        task.getbaraidxij(lidx, out ci, out cj);
                        if (map.ContainsKey(ci)) task.putbaraij(ci, cj, tmpnul, tmpval);
                    }
                }
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Column counterpart of Task_cleararowlist: each column in sub is written with no entries.
        /// Only the scalar part is cleared; bar entries are not visited here.
        /// </summary>
        protected internal void Task_clearacollist(int[] sub)
        {
            Synched = false;
            try
            {
                int num = sub.Length;
                int[] tmpsub = new int[0];
                double[] tmpval = new double[0];
                long[] ptr = new long[num];
                for (int i = 0; i < num; ++i) ptr[i] = 0;
                task.putacollist(sub, ptr, ptr, tmpsub, tmpval);
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// num is the number of valid triplets. Because putaijlist takes the whole array, arrays
        /// longer than num are copied down to their first num items. For example, buffers of length
        /// 8 with num 5 become three 5-element copies, while a buffer already of length num is
        /// passed as is. An array shorter than num makes Array.Copy throw ArgumentException,
        /// outside the try.
        /// </summary>
        protected internal void Task_putaijlist(
            int[] subi_, int[] subj_, double[] cof_, long num)
        {
            Synched = false;
            int[] subi;
            if (subi_.Length != num)
            {
                subi = new int[num];
                Array.Copy(subi_, 0, subi, 0, (int)num);
            }
            else subi = subi_;
            int[] subj;
            if (subj_.Length != num)
            {
                subj = new int[num];
                Array.Copy(subj_, 0, subj, 0, (int)num);
            }
            else subj = subj_;
            double[] cof;
            if (cof_.Length != num)
            {
                cof = new double[num];
                Array.Copy(cof_, 0, cof, 0, (int)num);
            }
            else cof = cof_;
            try
            {
                task.putaijlist(subi, subj, cof);
            }
            catch (EvnerelException e)
            {
                throw new evnerel.fusion.UnexpectedError(e.ToString());
            }
        }

        /// <summary>
        /// Task SYMMATIDX list
        /// </summary>
        protected internal long[] Task_appendsymmatlist(int[] dim, long[] nz, int[] subk, int[] subl, double[] val)
        {
            // One result slot per matrix. dim[i] is the size of matrix i, nz[i] is how many of the
            // concatenated subk/subl/val triplets belong to it, and res[i] receives the index the
            // task returns for it. No wrapping happens here, so an EvnerelException passes through
            // unchanged.
            long[] res = new long[dim.Length];
            task.appendsparsesymmatlist(dim, nz, subk, subl, val, res);
            return res;
        }

        /// <summary>
        /// Each (subi[i], subj[i]) pair gets exactly one term, because begin i and end i+1 select
        /// matidx[i], with weight 1. So subi, subj and matidx must have the same length; three
        /// pairs use matidx[0], [1] and [2] in order. Synched is left unchanged here.
        /// </summary>
        protected internal void Task_putbaraijlist(int[] subi, int[] subj, long[] matidx)
        {
            long[] ptrb = new long[subi.Length];
            long[] ptre = new long[subi.Length];
            double[] cof;
            for (int i = 0; i < subi.Length; i++)
            {
                ptrb[i] = i;
                ptre[i] = i + 1;
            }
            cof = new double[subi.Length]; for (int i = 0; i < subi.Length; i++) cof[i] = 1;
            task.putbaraijlist(subi, subj, ptrb, ptre, matidx, cof);
        }

        /// <summary>
        /// ptr is a row pointer with subi.Length + 1 entries, turned into begin and end arrays as
        /// in Task_putarowlist. Every entry in subj is then given 1 in mi and a weight of 1. With
        /// subi {2} and ptr {0, 2}, row 2 receives two entries, and matidx is read in entry order.
        /// </summary>
        protected internal void Task_putbararowlist(int[] subi, long[] ptr, int[] subj, long[] matidx)
        {
            long[] ptrb = new long[subi.Length];
            long[] ptre = new long[subi.Length];
            for (int i = 0; i < subi.Length; i++)
            {
                ptrb[i] = ptr[i];
                ptre[i] = ptr[i + 1];
            }
            long[] mi = new long[subj.Length];
            double[] cof = new double[subj.Length];
            for (int i = 0; i < subj.Length; ++i)
            {
                mi[i] = 1;
                cof[i] = 1;
            }
            task.putbararowlist(subi, ptrb, ptre, subj, mi, matidx, cof);
        }

        /// <summary>
        /// Sets objective bar terms as block triplets: barvar subj[i], position (subk[i], subl[i]),
        /// value val[i].
        /// </summary>
        protected internal void Task_putbarc(int[] subj, int[] subk, int[] subl, double[] val)
        {
            task.putbarcblocktriplet(subj, subk, subl, val);
        }

        /// <summary>
        /// A null name is stored as an empty objective name.
        /// </summary>
        protected internal void Task_putobjectivename(string name)
        {
            try
            {
                if (name != null) task.putobjname(name);
                else task.putobjname("");
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Writes the whole linear objective, not only the listed entries. A zero vector of length
        /// getnumvar is filled with cof summed per index and sent with putclist for every variable.
        /// For example, 4 variables with subj {1, 1, 3} and cof {2, 5, -1} give c = {0, 7, 0, -1}.
        /// An index at or above getnumvar throws IndexOutOfRangeException, which is not wrapped.
        /// </summary>
        protected internal void Task_putobjective(
            bool maximize, int[] subj, double[] cof, double cfix)
        {
            Synched = false;
            try
            {
                int n = task.getnumvar();
                double[] full_cof = new double[n];
                int[] full_sub = evnerel.fusion.Utils.Tools.Range(full_cof.Length);

                for (int i = 0; i < subj.Length; i++)
                {
                    full_cof[subj[i]] += cof[i];
                }
                task.putclist(full_sub, full_cof);
                task.putcfix(cfix);
                // The sense is set last: true selects maximize, false minimize.
                task.putobjsense(maximize ? evnerel.objsense.maximize
                : evnerel.objsense.minimize);
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Unlike Task_putobjective and Task_putc, this changes only the listed coefficients. Other
        /// variables keep theirs, and cfix and the sense are untouched.
        /// </summary>
        protected void Task_putclist(int[] subj, double[] cof)
        {
            Synched = false;
            try
            {
                task.putclist(subj, cof);
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Only ever shrinks the task. When it holds more than num variables, the indices from
        /// Tools.Range(num, nvartask) go to removevars; with num or fewer variables nothing
        /// changes. Synched is not cleared here.
        /// </summary>
        protected void Task_setnumvar(int num)
        {
            try
            {
                int nvartask = task.getnumvar();
                if (nvartask > num)
                {
                    int[] todelete = evnerel.fusion.Utils.Tools.Range(num, nvartask);
                    task.removevars(todelete);
                }
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }


        /// <summary>
        /// opf_write_solutions is set to 1 before writing and stays set on the task afterwards.
        /// writedata takes only the file name.
        /// </summary>
        protected internal void Task_write(String filename)
        {
            try
            {
                task.putintparam(evnerel.iparam.opf_write_solutions, 1);
                task.writedata(filename);
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// ext is read as format[.compression], so "ptf.gz" selects ptf with gzip and "task"
        /// selects task with no compression. An unrecognised format keeps mps, and any third dotted
        /// part is ignored. An empty ext therefore writes uncompressed mps.
        /// </summary>
        protected internal void Task_write_stream(String ext, System.IO.BinaryWriter stream)
        {
            try
            {
                dataformat format = dataformat.mps;
                compresstype compression = compresstype.none;
                {
                    String[] parts = ext.Split('.');
                    string format_str = parts[0];
                    string compression_str = "";
                    if (parts.Length > 1)
                        compression_str = parts[1];

                    if (format_str.Equals("cbf")) format = dataformat.cb;
                    else if (format_str.Equals("ptf")) format = dataformat.ptf;
                    else if (format_str.Equals("opf")) format = dataformat.op;
                    else if (format_str.Equals("lp")) format = dataformat.lp;
                    else if (format_str.Equals("mps")) format = dataformat.mps;
                    else if (format_str.Equals("jtask")) format = dataformat.json_task;
                    else if (format_str.Equals("task")) format = dataformat.task;
                    
                    // compression_str stays empty when ext has no dot, which falls through to
                    // none, as does any unrecognised suffix.
                    if (compression_str.Equals("gz")) compression = compresstype.gzip;
                    else if (compression_str.Equals("zst")) compression = compresstype.zstd;
                    else compression = compresstype.none;
                }
                task.putintparam(evnerel.iparam.opf_write_solutions, 1);
                task.writedatastream(format,compression, stream);
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }


        /// <summary>
        /// Get the task.
        /// </summary>
        protected internal evnerel.Task Task_get()
        {
            // Returns the live Task reference, which is null after Dispose.
            return task;
        }

        /// <summary>
        /// Only sets the flag on breaksolve, which reaches the solver as the task's ProgressCB.
        /// Task_solve resets the flag when it starts, so a break requested before a solve begins is
        /// discarded.
        /// </summary>
        protected internal void Task_break_solve()
        {
            breaksolve.BreakFlag(true);
        }



        protected internal void Task_putoptserver_host(string addr)
        {
            task.putoptserverhost(addr);
        }

        /// <summary>
        /// Names the solution that the Report_solution_get_* readers read. Report_task_solution
        /// sets it just before calling Report_solution, so the readers follow the solution being
        /// reported.
        /// </summary>
        private evnerel.soltype cursol;
        /// <summary>
        /// Called before new solutions are reported, and after a solve that throws or ends in a
        /// Warning.
        /// </summary>
        protected internal abstract void Clear_solutions();
        /// <summary>
        /// Called once per defined solution with its statuses, objective values and problem sizes.
        /// hasprimal and hasdual tell whether pobj and dobj were read from the task or left at 0.0.
        /// </summary>
        protected internal abstract void Report_solution(
            fusion.SolutionType soltype,
            fusion.ProblemStatus prosta,
            fusion.SolutionStatus psolsta,
            fusion.SolutionStatus dsolsta,
            double pobj, double dobj,

            int numvar,
            int numcon,
            int numbarelm,
            int numacc,
            int numaccelm,
            bool hasprimal, bool hasdual
        );


        /// <summary>
        /// Each message is written and flushed so log text appears at once; without a handler the
        /// message is dropped.
        /// </summary>
        protected internal void WriteStream(String msg)
        {
            if (logwriter != null)
            {
                logwriter.Write(msg);
                logwriter.Flush();
            }
        }

        /// <summary>
        /// Each scalar reader fills v from index 0 and takes v.Length as the count, so the caller
        /// sizes v to the number of entries to read.
        /// </summary>
        protected internal void Report_solution_get_xx(double[] v)
        {
            task.getxxslice(cursol, 0, v.Length, v);
        }
        protected internal void Report_solution_get_slx(double[] v)
        {
            task.getslxslice(cursol, 0, v.Length, v);
        }
        protected internal void Report_solution_get_sux(double[] v)
        {
            task.getsuxslice(cursol, 0, v.Length, v);
        }

        protected internal void Report_solution_get_xc(double[] v)
        {
            task.getxcslice(cursol, 0, v.Length, v);
        }
        protected internal void Report_solution_get_slc(double[] v)
        {
            task.getslcslice(cursol, 0, v.Length, v);
        }
        protected internal void Report_solution_get_suc(double[] v)
        {
            task.getsucslice(cursol, 0, v.Length, v);
        }

        /// <summary>
        /// The bar readers cover every barvar from 0 to getnumbarvar, with v.LongLength as the
        /// size. v has to hold all packed barvar elements, the count Task_post_solve reports as
        /// numbarelm.
        /// </summary>
        protected internal void Report_solution_get_barx(double[] v)
        {
            task.getbarxslice(cursol, 0, task.getnumbarvar(), v.LongLength, v);
        }
        protected internal void Report_solution_get_bars(double[] v)
        {
            task.getbarsslice(cursol, 0, task.getnumbarvar(), v.LongLength, v);
        }

        /// <summary>
        /// evaluateaccs fills v with the evaluated ACC values for cursol.
        /// </summary>
        protected internal void Report_solution_get_accx(double[] v)
        {
            task.evaluateaccs(cursol,v);
        }
        /// <summary>
        /// Concatenates each ACC's doty vector into v in ACC order, using getaccn for each length.
        /// With two ACCs of sizes 3 and 2, v[0..2] gets the first and v[3..4] the second, so v
        /// needs getaccntot entries.
        /// </summary>
        protected internal void Report_solution_get_accy(double[] v)
        {
            long vptr = 0;
            long numacc = task.getnumacc();
            for (int i = 0; i < numacc; ++i) {
                long num = task.getaccn(i);
                double[] doty = new double[num];
                task.getaccdoty(cursol,i,doty);
                for (int j = 0; j < num; ++j) v[vptr + j] = doty[j];
                vptr += num;
            }
        }
        /// <summary>
        /// Writes each ACC's start offset in the concatenated layout that Report_solution_get_accy
        /// fills. Sizes 3 and 2 give v = {0, 3}. v needs one slot per ACC, and no closing total is
        /// written.
        /// </summary>
        protected internal void Report_solution_get_accptr(int[] v)
        {
            long vptr = 0;
            long numacc = task.getnumacc();
            for (int i = 0; i < numacc; ++i) {
                v[i] = (int)vptr;
                vptr += task.getaccn(i);
            }
        }

        /// <summary>
        /// Translates one solution's statuses into fusion types and reads objective values only for
        /// the sides that are sampled. It then sets cursol and hands everything to Report_solution.
        /// </summary>
        private void Report_task_solution(soltype st, int numvar, int numcon, int numbarelm, long numacc, long numaccelm)
        {
            evnerel.solsta msk_solsta; task.getsolsta(st, out msk_solsta);
            evnerel.prosta msk_prosta; task.getprosta(st, out msk_prosta);

            fusion.SolutionStatus psolsta, dsolsta;
            bool sample_primal = false;
            bool sample_dual = false;

            // Each status decides the fusion status of the primal and dual sides and whether each
            // side is sampled. For instance, prim_infeas_cer gives an undefined primal and a dual
            // Certificate, and only the dual is sampled.
            switch (msk_solsta)
            {
                case solsta.optimal:
                    psolsta = fusion.SolutionStatus.Optimal;
                    dsolsta = fusion.SolutionStatus.Optimal;
                    sample_primal = true;
                    sample_dual = true;
                    break;
                case solsta.integer_optimal:
                    psolsta = fusion.SolutionStatus.Optimal;
                    dsolsta = fusion.SolutionStatus.Undefined;
                    sample_primal = true;
                    break;
                case solsta.prim_and_dual_feas:
                    psolsta = fusion.SolutionStatus.Feasible;
                    dsolsta = fusion.SolutionStatus.Feasible;
                    sample_primal = true;
                    sample_dual = true;
                    break;
                case solsta.prim_feas:
                    psolsta = fusion.SolutionStatus.Feasible;
                    dsolsta = fusion.SolutionStatus.Undefined;
                    sample_primal = true;
                    break;
                case solsta.dual_feas:
                    psolsta = fusion.SolutionStatus.Undefined;
                    dsolsta = fusion.SolutionStatus.Feasible;
                    sample_dual = true;
                    break;
                case solsta.prim_infeas_cer:
                    psolsta = fusion.SolutionStatus.Undefined;
                    dsolsta = fusion.SolutionStatus.Certificate;
                    sample_dual = true;
                    break;
                case solsta.dual_infeas_cer:
                    psolsta = fusion.SolutionStatus.Certificate;
                    dsolsta = fusion.SolutionStatus.Undefined;
                    sample_primal = true;
                    break;
                case solsta.prim_illposed_cer:
                    psolsta = fusion.SolutionStatus.Undefined;
                    dsolsta = fusion.SolutionStatus.IllposedCert;
                    sample_dual = true;
                    break;
                case solsta.dual_illposed_cer:
                    psolsta = fusion.SolutionStatus.IllposedCert;
                    dsolsta = fusion.SolutionStatus.Undefined;
                    sample_primal = true;
                    break;
                // Any other status, unknown included, marks both sides Unknown but still samples
                // both.
                default:
                    psolsta = fusion.SolutionStatus.Unknown;
                    dsolsta = fusion.SolutionStatus.Unknown;
                    sample_primal = true;
                    sample_dual = true;
                    break;
            }
            // An integer solution is never given a dual side, whatever the switch chose. If the
            // problem is also primal infeasible, the primal side is dropped too and neither
            // objective is read.
            if (st == evnerel.soltype.itg)
            {
                dsolsta = fusion.SolutionStatus.Undefined;
                sample_dual = false;
                if (msk_prosta == evnerel.prosta.prim_infeas)
                {
                    psolsta = fusion.SolutionStatus.Undefined;
                    sample_primal = false;
                }
            }

            // A side that is not sampled keeps an objective of 0.0.
            double pobj = 0.0;
            if (sample_primal)
            {
                task.getprimalobj(st, out pobj);
            }
            double dobj = 0.0;
            if (sample_dual)
            {
                task.getdualobj(st, out dobj);
            }

            // Problem statuses not listed below become Unknown.
            fusion.ProblemStatus prosta;
            switch (msk_prosta)
            {
                case evnerel.prosta.unknown:
                    prosta = fusion.ProblemStatus.Unknown;
                    break;
                case evnerel.prosta.prim_and_dual_feas:
                    prosta = fusion.ProblemStatus.PrimalAndDualFeasible;
                    break;
                case evnerel.prosta.prim_feas:
                    prosta = fusion.ProblemStatus.PrimalFeasible;
                    break;
                case evnerel.prosta.dual_feas:
                    prosta = fusion.ProblemStatus.DualFeasible;
                    break;
                case evnerel.prosta.prim_infeas:
                    prosta = fusion.ProblemStatus.PrimalInfeasible;
                    break;
                case evnerel.prosta.dual_infeas:
                    prosta = fusion.ProblemStatus.DualInfeasible;
                    break;
                case evnerel.prosta.prim_and_dual_infeas:
                    prosta = fusion.ProblemStatus.PrimalAndDualInfeasible;
                    break;
                case evnerel.prosta.ill_posed:
                    prosta = fusion.ProblemStatus.IllPosed;
                    break;
                case evnerel.prosta.prim_infeas_or_unbounded:
                    prosta = fusion.ProblemStatus.PrimalInfeasibleOrUnbounded;
                    break;
                default:
                    prosta = fusion.ProblemStatus.Unknown;
                    break;
            }

            // Any solution type other than bas, itr and itg is reported as Interior.
            fusion.SolutionType soltype;
            switch (st)
            {
                case evnerel.soltype.bas: soltype = fusion.SolutionType.Basic;
                    break;
                case evnerel.soltype.itr: soltype = fusion.SolutionType.Interior;
                    break;
                case evnerel.soltype.itg: soltype = fusion.SolutionType.Integer;
                    break;
                default: soltype = fusion.SolutionType.Interior;
                    break;
            }

            // cursol is set before Report_solution runs so the get_* readers read this solution.
            // numacc and numaccelm are narrowed to int here.
            cursol = st;
            Report_solution(soltype, prosta, psolsta, dsolsta, pobj, dobj,
                            numvar, numcon, numbarelm, (int)numacc, (int)numaccelm,
                            sample_primal, sample_dual);
        }

        /// <summary>
        /// Optimizes every model's task together on the shared Env, passing israce, timelimit and
        /// numthreads straight to optimizebatch. It returns one SolverStatus per model, in input
        /// order.
        /// </summary>
        protected internal static SolverStatus[] Env_solve_batch(bool israce, double timelimit, int numthreads, fusion.Model[] models)
        {
            int nmodels = models.Length;
            SolverStatus[] ret = new SolverStatus[nmodels];
            Task[] tasks = new Task[nmodels];
            rescode[] trc = new rescode[nmodels];
            rescode[] res = new rescode[nmodels];
            bool succ = false;
            for (int i = 0; i < nmodels; ++i)
            {
                tasks[i] = models[i].GetTask();
                // Both code arrays start at err_unknown, so a slot the batch call leaves unfilled
                // reads as a failed task.
                trc[i] = rescode.err_unknown;
                res[i] = rescode.err_unknown;
            }
            try
            {
                // succ becomes true only if optimizebatch returns normally. An Error is rethrown
                // as OptimizeError after the finally block has cleared every model's solutions. A
                // Warning is swallowed, but succ stays false, so solutions are still cleared and
                // statuses are still built from trc and res.
                globalEnv().optimizebatch(israce, timelimit, numthreads, tasks, res, trc);
                succ = true;
            }
            catch (Error e)
            {
                throw new OptimizeError(e.ToString());
            }
            catch (Warning) { }
            finally
            {
                if (!succ)
                {
                    for (int i = 0; i < nmodels; ++i) models[i].Clear_solutions();
                }
            }
            // Status per model: Error if the task's own result code is not ok, else LostRace if the
            // batch result is trm_lost_race, else OK. The task code is checked first, so a failing
            // task is reported as Error even when it also lost the race.
            for (int i = 0; i < nmodels; ++i) ret[i] = (trc[i] != rescode.ok) ? SolverStatus.Error : ((res[i] == rescode.trm_lost_race) ? SolverStatus.LostRace : SolverStatus.OK);
            return ret;
        }

        /// <summary>
        /// Runs one optimization: remotely through optimizermt on server and port when remote is
        /// true, otherwise locally with optimize. Results are collected afterwards by
        /// Task_post_solve.
        /// </summary>
        protected internal void Task_solve(bool remote, String server, String port)
        {
            // succ becomes true only when the optimize call and the summary both return. On an
            // Error (rethrown as OptimizeError) or a Warning (swallowed), the finally block calls
            // Clear_solutions.
            bool succ = false;
            Synched = false;
            try
            {
                rescode r = rescode.ok;
                try
                {
                    // The break flag is cleared first so that a Task_break_solve from an earlier
                    // run does not stop this one.
                    breaksolve.BreakFlag(false);
                    if (remote)
                    {
                        
                        task.optimizermt(server, port, out r);
                    }
                    else
                    {
                        r = task.optimize();
                    }
                    // A solution summary goes to the log stream only while a log handler is set.
                    if (logwriter != null)
                        task.solutionsummary(evnerel.streamtype.log);

                    succ = true;
                }
                catch (evnerel.Error e)
                {
                    throw new evnerel.fusion.OptimizeError(e.ToString());
                }
                catch (Warning) { }

            }
            finally
            {
                if (!succ)
                {
                    Clear_solutions();
                }
            }
        }


        /// <summary>
        /// After a successful call to solve0() we pull the results from the task
        /// and pack them into 'solution' objects. 
        /// </summary>
        protected internal void Task_post_solve()
        {
            int numcon = task.getnumcon();
            int numvar = task.getnumvar();
            int numcone = task.getnumcone();
            int numbarvar = task.getnumbarvar();

            // numbarelm counts the lower-triangle elements of all barvars. A barvar of dimension d
            // has d(d+1)/2 of them, so dimensions 2 and 3 give 3 + 6 = 9.
            int numbarelm = 0;
            for (int i = 0; i < numbarvar; i++)
            {
                int dimj = task.getdimbarvarj(i);
                numbarelm += dimj * (1 + dimj) / 2;
            }

            long numacc = task.getnumacc();
            long numaccelm = task.getaccntot();

            // Which solutions exist is read before Clear_solutions runs. Each defined one is then
            // reported in the order interior, basic, integer, so cursol ends on the last one
            // reported.
            bool has_bas = task.solutiondef(evnerel.soltype.bas);
            bool has_itr = task.solutiondef(evnerel.soltype.itr);
            bool has_itg = task.solutiondef(evnerel.soltype.itg);

            Clear_solutions();
            if (has_itr)
                Report_task_solution(evnerel.soltype.itr, numvar, numcon, numbarelm, numacc, numaccelm);
            if (has_bas)
                Report_task_solution(evnerel.soltype.bas, numvar, numcon, numbarelm, numacc, numaccelm);
            if (has_itg)
                Report_task_solution(evnerel.soltype.itg, numvar, numcon, numbarelm, numacc, numaccelm);
        }


        /// <summary>
        /// No exception wrapping happens here, unlike in the counters below.
        /// </summary>
        protected internal int Task_barvardim(int index)
        {
            return task.getdimbarvarj(index);
        }


        /// <summary>
        ///  Returns number of semidefinite variables in the task.
        /// </summary>
        protected internal int Task_numbarvar()
        {
            try
            {
                return task.getnumbarvar();
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        ///   Returns number of constraints in the task.
        /// </summary>
        protected internal int Task_numcon()
        {
            try
            {
                return task.getnumcon();
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Returns number of variables in the task
        /// </summary>
        protected internal int Task_numvar()
        {
            try
            {
                return task.getnumvar();
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// ACC, DJC and AFE counts come from the task as long and are narrowed to int.
        /// </summary>
        protected internal int Task_numacc()
        {
            return (int)task.getnumacc();
        }

        protected internal int Task_numdjc()
        {
            return (int)task.getnumdjc();
        }

        protected internal int Task_numafe() {
            return (int)task.getnumafe();
        }

        /// <summary>
        /// Flattens a jagged name table, skipping null rows. newnames holds all names in order, and
        /// newmap holds the original index of each non-null row. For example, {null, {"a","b"},
        /// {"c"}} gives newnames {"a","b","c"} and newmap {1, 2}. A null table gives (null, null).
        /// </summary>
        private static System.ValueTuple<int[], string[]> convert_names(string[][] names)
        {
            int nnames = 0;
            int ni = 0;
            int[] newmap = null;
            string[] newnames = null;
            if (names != null)
            {
                /* count names */
                for (int i = 0; i < names.Length; ++i)
                    if (names[i] != null)
                        nnames += names[i].Length;
                newnames = new string[nnames];
                for (int i = 0, j = 0; i < names.Length; ++i)
                    if (names[i] != null)
                    {
                        ++ni;
                        for (int k = 0; k < names[i].Length; ++k, ++j)
                            newnames[j] = names[i][k];
                    }
                newmap = new int[ni];
                for (int i = 0, j = 0; i < names.Length; ++i)
                    if (names[i] != null)
                    {
                        newmap[j] = i;
                        ++j;
                    }
            }
            return (newmap, newnames);
        }

        /// <summary>
        /// Each formatter flattens names with convert_names and lets the task generate names from
        /// format and dims. The djc, acc and barvar forms pass null where the var and con forms
        /// pass sp.
        /// </summary>
        protected internal void Task_format_djc_names(long[] sub, string format, int[] dims, string[][] names)
        {
            (int[] newmap, string[] newnames) = convert_names(names);
            try
            {
                task.generatedjcnames(sub, format, dims, null, newmap, newnames);
            }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_format_acc_names(long[] sub, string format, int[] dims, string[][] names)
        {
            (int[] newmap, string[] newnames) = convert_names(names);
            try
            {
                task.generateaccnames(sub, format, dims, null, newmap, newnames);
            }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_format_var_names(int[] subj, string format, int[] dims, long[] sp, string[][] names)
        {
            (int[] newmap, string[] newnames) = convert_names(names);
            try
            {
                task.generatevarnames(subj, format, dims, sp, newmap, newnames);
            }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_format_barvar_names(int[] subj, string format, int[] dims, string[][] names)
        {
            (int[] newmap, string[] newnames) = convert_names(names);
            try
            { task.generatebarvarnames(subj, format, dims, null, newmap, newnames); }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_format_con_names(int[] subj, string format, int[] dims, long[] sp, string[][] names)
        {
            (int[] newmap, string[] newnames) = convert_names(names);
            try
            {
                task.generateconnames(subj, format, dims, sp, newmap, newnames);
            }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }


        /// <summary>
        /// The single-name setters wrap each put*name call so that an EvnerelException surfaces as
        /// UnexpectedError.
        /// </summary>
        protected internal void Task_con_name(int idx, string name)
        {
            try
            { task.putconname(idx, name); }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_var_name(int idx, string name)
        {
            try
            { task.putvarname(idx, name); }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_barvar_name(int idx, string name)
        {
            try
            { task.putbarvarname(idx, name); }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_cone_name(int idx, string name)
        {
            try
            { task.putconename(idx, name); }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_acc_name(long idx, string name) {
            try
            { task.putaccname(idx, name); }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        protected internal void Task_djc_name(long idx, string name)
        {
            try
            { task.putdjcname(idx, name); }
            catch (EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Writes c for every variable, and unlisted ones become 0. Unlike Task_putobjective, which
        /// sums repeated indices, a repeated index here keeps its last cof: 3 variables with sub
        /// {2, 2} and cof {4, 6} give c = {0, 0, 6}. cfix is set, and the sense is left as it was.
        /// </summary>
        protected internal void Task_putc(int[] sub, double[] cof, double cfix)
        {
            Synched = false;
            try
            {
                int numv = task.getnumvar();
                int[] allsub = new int[numv];
                double[] allcof = new double[numv];
                for (int i = 0; i < numv; i++)
                {
                    allsub[i] = i;
                }
                for (int i = 0; i < sub.Length; i++)
                {
                    allcof[sub[i]] = cof[i];
                }

                task.putclist(allsub, allcof);
                task.putcfix(cfix);

            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Free bounds carry no values, so null is passed and task_putvarboundlist substitutes zero
        /// arrays.
        /// </summary>
        protected internal void Task_var_putboundlist_fr(int[] idxs)
        {
            task_putvarboundlist(idxs, null, null, evnerel.boundkey.fr);
        }

        /// <summary>
        /// The fixed, lower and upper forms pass the same rhs array as both the lower and upper
        /// value; only the range forms take separate lb and ub.
        /// </summary>
        protected internal void Task_var_putboundlist_fx(int[] idxs, double[] rhs)
        {
            task_putvarboundlist(idxs, rhs, rhs, evnerel.boundkey.fx);
        }

        protected internal void Task_var_putboundlist_lo(int[] idxs, double[] rhs)
        {
            task_putvarboundlist(idxs, rhs, rhs, evnerel.boundkey.lo);
        }

        protected internal void Task_var_putboundlist_up(int[] idxs, double[] rhs)
        {
            task_putvarboundlist(idxs, rhs, rhs, evnerel.boundkey.up);
        }

        protected internal void Task_var_putboundlist_ra(int[] idxs, double[] lb, double[] ub)
        {
            task_putvarboundlist(idxs, lb, ub, evnerel.boundkey.ra);
        }

        /// <summary>
        /// Constraint counterparts of the variable bound setters, routed through
        /// task_putconboundlist.
        /// </summary>
        protected internal void Task_con_putboundlist_fr(int[] idxs)
        {
            task_putconboundlist(idxs, null, null, evnerel.boundkey.fr);
        }

        protected internal void Task_con_putboundlist_fx(int[] idxs, double[] rhs)
        {
            task_putconboundlist(idxs, rhs, rhs, evnerel.boundkey.fx);
        }

        protected internal void Task_con_putboundlist_lo(int[] idxs, double[] rhs)
        {
            task_putconboundlist(idxs, rhs, rhs, evnerel.boundkey.lo);
        }

        protected internal void Task_con_putboundlist_up(int[] idxs, double[] rhs)
        {
            task_putconboundlist(idxs, rhs, rhs, evnerel.boundkey.up);
        }

        protected internal void Task_con_putboundlist_ra(int[] idxs, double[] lb, double[] ub)
        {
            task_putconboundlist(idxs, lb, ub, evnerel.boundkey.ra);
        }

        /// <summary>
        /// Builds a key array that repeats bk for all N indices, and replaces any null bound array
        /// with N zeros. Clears Synched before writing.
        /// </summary>
        private void task_putvarboundlist(int[] idxs, double[] bl, double[] bu, evnerel.boundkey bk)
        {
            Synched = false;
            int N = idxs.Length;
            if (bl != null)
            {
                /* OK */
            }
            else
            {
                bl = new double[N];
            }
            if (bu != null)
            {
                /* OK */
            }
            else
            {
                bu = new double[N];
            }
            evnerel.boundkey[] keys = new evnerel.boundkey[N];
            for (int i = 0; i < N; ++i)
            {
                keys[i] = bk;
            }
            try
            {
                task.putvarboundlist(idxs, keys, bl, bu);
            }
            catch (evnerel.EvnerelException e)
            {
                throw new evnerel.fusion.UnexpectedError(e.ToString());
            }

        }

        /// <summary>
        /// Same steps as task_putvarboundlist, applied to constraints.
        /// </summary>
        private void task_putconboundlist(int[] idxs, double[] bl, double[] bu, evnerel.boundkey bk)
        {
            Synched = false;
            int N = idxs.Length;
            if (bl != null)
            {
                /* OK */
            }
            else
            {
                bl = new double[N];
            }
            if (bu != null)
            {
                /* OK */
            }
            else
            {
                bu = new double[N];
            }
            evnerel.boundkey[] keys = new evnerel.boundkey[N];
            for (int i = 0; i < N; ++i)
            {
                keys[i] = bk;
            }
            try
            {
                task.putconboundlist(idxs, keys, bl, bu);
            }
            catch (evnerel.EvnerelException e)
            {
                throw new evnerel.fusion.UnexpectedError(e.ToString());
            }
        }

        /// <summary>
        /// Returns the index of the first new variable, which is the count before appending. A task
        /// with 10 variables given num 3 returns 10 and gains variables 10 to 12. The barvar and
        /// constraint appends follow the same rule.
        /// </summary>
        protected internal int Task_append_var(int num)
        {
            try
            {
                int ret = task.getnumvar();
                task.appendvars(num);
                return ret;
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Appends num barvars, each of dimension size.
        /// </summary>
        protected internal int Task_append_barvar(int size, int num)
        {
            try
            {
                int ret = task.getnumbarvar();
                int[] dims = new int[num]; for (int i = 0; i < num; ++i) dims[i] = size;
                task.appendbarvars(dims);
                return ret;
            }
            catch (evnerel.EvnerelException e)
            {
                throw new evnerel.fusion.UnexpectedError(e.ToString());
            }
        }
        protected internal int Task_append_con(int num)
        {
            try
            {
                int ret = task.getnumcon();
                task.appendcons(num);
                return ret;
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <summary>
        /// Marks every listed variable as integer; Task_var_putcontlist marks them continuous in
        /// the same way.
        /// </summary>
        protected internal void Task_var_putintlist(int[] idxs)
        {
            try
            {
                evnerel.variabletype[] ktsb = new evnerel.variabletype[idxs.Length];
                for (int r = 0; r < idxs.Length; ++r) ktsb[r] = evnerel.variabletype.type_int;
                task.putvartypelist(idxs, ktsb);
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }
        protected internal void Task_var_putcontlist(int[] idxs)
        {
            try
            {
                evnerel.variabletype[] ktsb = new evnerel.variabletype[idxs.Length];
                for (int r = 0; r < idxs.Length; ++r) ktsb[r] = evnerel.variabletype.type_cont;
                task.putvartypelist(idxs, ktsb);
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        /// <param name="which">Which solution is to be inserted</param>
        protected internal void Task_putxx_slice(fusion.SolutionType which, int first, int last, double[] xx)
        {
            // Writes xx into the chosen solution over first..last. Any SolutionType value other
            // than the three handled writes nothing.
            switch (which)
            {
                case fusion.SolutionType.Interior:
                    task.putxxslice(soltype.itr, first, last, xx);
                    break;
                case fusion.SolutionType.Integer:
                    task.putxxslice(soltype.itg, first, last, xx);
                    break;
                case fusion.SolutionType.Basic:
                    task.putxxslice(soltype.bas, first, last, xx);
                    break;
            }
        }

        /// <summary>
        /// Same first-new-index rule as Task_append_var: returns the AFE count before appending
        /// num.
        /// </summary>
        protected internal long Task_append_afes(long num) {
            try {
                long ret = task.getnumafe();
                task.appendafes(num);
                return ret;
            }
            catch (evnerel.EvnerelException e) {
                throw new evnerel.fusion.UnexpectedError(e.ToString());
            }
        }

        /// <summary>
        /// Clears each listed AFE row: its F row and barF row are emptied, and its g is set to 0
        /// through a zero-filled array.
        /// </summary>
        protected internal void Task_clearafelist(long[] idxs) {
            task.emptyafefrowlist(idxs);
            task.emptyafebarfrowlist(idxs);
            task.putafeglist(idxs, new double[idxs.Length]);
        }
        /// <summary>
        /// ptr has one more entry than idxs and becomes start positions and per-row counts. With
        /// ptr {0, 3, 4}, ptrb is {0, 3} and rownumcol is {3, 1}, so the first AFE takes three
        /// subj/cof entries and the second takes one. g is then written for the same rows, one
        /// value per index.
        /// </summary>
        protected internal void Task_putafeflist(long[] idxs, int[] ptr, int[] subj, double[] cof, double[] g) {
            long[] ptrb = new long[ptr.Length-1];
            for (int i = 0; i < ptrb.Length; ++i) ptrb[i] = ptr[i];
            int[] rownumcol = new int[ptr.Length-1];
            for (int i = 0; i < rownumcol.Length; ++i) rownumcol[i] = ptr[i+1]-ptr[i];

            task.putafefrowlist(idxs, rownumcol, ptrb, subj, cof);
            task.putafeglist(idxs, g);
        }

        /// <summary>
        /// Expands the per-row layout into one AFE index per entry, so idxs {7, 9} with ptr {0, 2,
        /// 3} give afeidxl {7, 7, 9}. nzmtot comes from barsubj.Length, so the last ptr value must
        /// equal it. Each entry then gets 1 in mi, its own position in mj and a coefficient of 1.
        /// </summary>
        protected internal void Task_putafebarfrowlist(int[] idxs, int[] ptr, int[] barsubj, long[] symmatidx) {
            int nzmtot = barsubj.Length;
            long[] afeidxl = new long[nzmtot];
            for (int i = 0, z=0; i < idxs.Length; ++i) for (int j = ptr[i]; j < ptr[i+1]; ++j,++z) afeidxl[z] = idxs[i];
            long[] mi = new long[nzmtot];
            for (int i = 0; i < nzmtot; ++i) mi[i] = 1;
            long[] mj = new long[nzmtot];
            for (int i = 0; i < nzmtot; ++i) mj[i] = i;
            double[] cof = new double[nzmtot];
            for (int i = 0; i < nzmtot; ++i) cof[i] = 1.0;
            task.putafebarfentrylist(afeidxl,barsubj, mi, mj, symmatidx, cof);
        }

        /// <summary>
        /// Writes one F entry per call, reading idxs, subj and cof in step, so the three must be
        /// equally long.
        /// </summary>
        protected internal void Task_putafefijlist(int[] idxs, int[] subj, double[] cof) {
            for (int i = 0; i < idxs.Length; ++i) task.putafefentry(idxs[i],subj[i],cof[i]);
        }
        protected internal void Task_putafefglist(long[] idxs, double[] g) {
            task.putafeglist(idxs, g);
        }

        /// <summary>
        /// Appends numcone ACCs that all use the same domain. afeidxs and g are passed as
        /// concatenated lists for all of them.
        /// </summary>
        protected internal void Task_append_accs(long domidx, int numcone, long[] afeidxs, double[] g) {
            long[] domidxs = new long[numcone];
            for (int i = 0; i < numcone; i++)
                domidxs[i] = domidx;
            task.appendaccs(domidxs, afeidxs, g);
        }

        protected internal void Task_putacclist(long[] accidxs, long[] domidxs, long[] afeidxs, double[] g) {
            task.putacclist(accidxs, domidxs, afeidxs, g);
        }


        /// <summary>
        /// Each domain append returns the index of the new domain from the task.
        /// </summary>
        protected internal long Task_append_domain_quad(int conesize)
        {
            return task.appendquadraticconedomain(conesize);
        }
        protected internal long Task_append_domain_rquad(int conesize)
        {
            return task.appendrquadraticconedomain(conesize);
        }
        protected internal long Task_append_domain_pexp()
        {
            return task.appendprimalexpconedomain();
        }
        protected internal long Task_append_domain_dexp()
        {
            return task.appenddualexpconedomain();
        }
        protected internal long Task_append_domain_ppow(int conesize, double[] alpha)
        {
            return task.appendprimalpowerconedomain(conesize, alpha);
        }
        protected internal long Task_append_domain_dpow(int conesize, double[] alpha)
        {
            return task.appenddualpowerconedomain(conesize, alpha);
        }
        protected internal long Task_append_domain_pgeomean(int conesize)
        {
            return task.appendprimalgeomeanconedomain(conesize);
        }
        protected internal long Task_append_domain_dgeomean(int conesize)
        {
            return task.appenddualgeomeanconedomain(conesize);
        }
        protected internal long Task_append_domain_rpos(int conesize)
        {
            return task.appendrplusdomain(conesize);
        }
        protected internal long Task_append_domain_rneg(int conesize)
        {
            return task.appendrminusdomain(conesize);
        }
        protected internal long Task_append_domain_r(int conesize)
        {
            return task.appendrdomain(conesize);
        }
        protected internal long Task_append_domain_rzero(int conesize)
        {
            return task.appendrzerodomain(conesize);
        }
        protected internal long Task_append_domain_svec_psd(int conesize)
        {
            return task.appendsvecpsdconedomain(conesize);
        }

        /// <summary>
        /// An empty domain is an R domain of dimension 0.
        /// </summary>
        protected internal long Task_append_domain_empty()
        {
            return task.appendrdomain(0);
        }

        /// <summary>
        /// Same first-new-index rule: returns the DJC count before appending num.
        /// </summary>
        protected internal long Task_append_djc(long num)
        {
            try {
                long ret = task.getnumdjc();
                task.appenddjcs(num);
                return ret;
            }
            catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }

        }

        /// <summary>
        /// This wrapper takes numterm and termsizes first, but the task call takes them last, after
        /// domidxlist, afeidxlist and b. Callers follow this method's order.
        /// </summary>
        protected internal void Task_putdjcslice(long first, long last, long[] numterm, long[] termsizes, long[] domidxlist, long[] afeidxlist, double[] b) {
            try {
                task.putdjcslice(first, last, domidxlist, afeidxlist, b, termsizes, numterm);
            }
          catch (evnerel.EvnerelException e)
            { throw new evnerel.fusion.UnexpectedError(e.ToString()); }
        }

        ///---------------------- Disposing ----------------------------
        public virtual void Dispose()
        {
            // task is nulled before its Dispose runs, so a second Dispose does nothing and
            // env_counter drops only once per model. The shared Env stays alive.
            if (task != null)
            {
                Task tmptask = task;
                task = null;
                --env_counter;
                tmptask.Dispose();
            }
        }

    }
}
