using System;

namespace evnerel.fusion
{
    /// <summary>
    /// Solver control: parameters, information items, log and callbacks, breaking a solve,
    /// batch and remote solves, and writing the problem to a file or a stream.
    /// </summary>
    public partial class Model
    {
        public void SetSolverParam(string name, string value) { Parameters.SetParameter(this, name, value); }
        public void SetSolverParam(string name, int value) { Parameters.SetParameter(this, name, value); }
        public void SetSolverParam(string name, double value) { Parameters.SetParameter(this, name, value); }

        public double GetSolverDoubleInfo(string name) { return Task_get_dinf(name); }
        public int GetSolverIntInfo(string name) { return Task_get_iinf(name); }
        public long GetSolverLIntInfo(string name) { return Task_get_liinf(name); }

        public void SetLogHandler(System.IO.TextWriter h) { Task_setLogHandler(h); }
        public void SetDataCallbackHandler(DataCallback h) { Task_setDataCallbackHandler(h); }
        public void SetCallbackHandler(Progress h) { Task_setCallbackHandler(h); }

        /// <summary>Stops a running solve at its next callback (reached only while no user callback is set).</summary>
        public void BreakSolver() { Task_break_solve(); }

        public void OptserverHost(string addr) { Task_putoptserver_host(addr); }

        /// <summary>Solves on the given server (the stand-in solves in-process).</summary>
        public void Solve(string server, string port) { Solve_(true, server, port); }

        /// <summary>Solves the models together; each then holds its own solution.</summary>
        public static SolverStatus[] SolveBatch(bool race, double timelimit, int numthreads, Model[] models)
        {
            foreach (Model m in models) m.Flush_parameters();
            SolverStatus[] r = Env_solve_batch(race, timelimit, numthreads, models);
            foreach (Model m in models) { m.Task_post_solve(); m.Synched = true; }
            return r;
        }

        public void WriteTask(string filename) { Flush_parameters(); Task_write(filename); }

        /// <summary>Writes the problem in the format ext (e.g. "cbf") to stream, which is flushed but not closed.</summary>
        public void WriteTaskStream(string ext, System.IO.Stream stream)
        {
            Flush_parameters();
            using (var w = new System.IO.BinaryWriter(stream, System.Text.Encoding.UTF8, true))
                Task_write_stream(ext, w);
        }
    }
}
