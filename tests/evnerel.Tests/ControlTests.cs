/*
 * Exercises solver control on one small LP and on a parameterized model. It covers setting solver
 * parameters through each overload, reading information items, log handlers, progress and data
 * callbacks, BreakSolver, and batch, raced and remote solves. Where a solve is cut short, the
 * tests check the status instead of exact values.
 */
using System;
using System.IO;
using evnerel.fusion;
using Xunit;

namespace evnerel.Tests
{
    public class ControlTests
    {
        /// <summary>Maximize x0 + 2 x1 with x0 + x1 <= 4, x0 + 3 x1 <= 6, x >= 0: optimum 5 at (3, 1).</summary>
        static Model Lp()
        {
            // The caller owns the returned model and disposes of it with using.
            Model M = new Model();
            Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
            M.Constraint(Expr.Mul(new double[,] { { 1, 1 }, { 1, 3 } }, x), Domain.LessThan(new double[] { 4, 6 }));
            M.Objective(ObjectiveSense.Maximize, Expr.Dot(new double[] { 1, 2 }, x));
            return M;
        }

        static void Near(double expected, double actual) { Assert.InRange(actual, expected - 1e-4, expected + 1e-4); }

        /// <summary>
        /// The test expects a return value of 1 from the progress callback to stop the solve.
        /// </summary>
        class Stop : Progress { public override int progressCB(callbackcode caller) { return 1; } }

        class DataStop : DataCallback
        {
            public int Iter = -1;
            public override int callback(callbackcode caller, double[] dinf, int[] iinf, long[] liinf)
            {
                // Reads the interior-point iteration count from the integer info array and asks to
                // stop once it reaches 2. The test then expects 2 as the last recorded value.
                Iter = iinf[(int)iinfitem.intpnt_iter];
                return Iter >= 2 ? 1 : 0;
            }
        }

        /// <summary>A log handler that breaks the solve at the first message.</summary>
        class BreakingLog : StringWriter
        {
            readonly Model m;
            public BreakingLog(Model m) { this.m = m; }
            /// <summary>
            /// BreakSolver is called from inside the solve at the first log message, so the solve
            /// ends before an optimal status.
            /// </summary>
            public override void Write(string s) { base.Write(s); m.BreakSolver(); }
        }

        [Fact]
        public void IterationLimitGivesUnknownSolutionThroughEachOverload()
        {
            using (Model M = Lp())
            {
                // One interior-point iteration is too few for this LP, so the status is Unknown.
                // The same limit is set through the int, string and double overloads.
                M.SetSolverParam("intpntMaxIterations", 1);
                M.Solve();
                Assert.Equal(SolutionStatus.Unknown, M.GetPrimalSolutionStatus());
                M.SetSolverParam("intpntMaxIterations", "100000");
                M.Solve();
                Assert.Equal(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
                M.SetSolverParam("intpntMaxIterations", 1.0);
                M.Solve();
                Assert.Equal(SolutionStatus.Unknown, M.GetPrimalSolutionStatus());
            }
        }

        [Fact]
        public void InformationItemsAfterSolve()
        {
            using (Model M = Lp())
            {
                M.Solve();
                // Info items are looked up by name. The interior-point count must be positive
                // after this solve, while the mixed-integer count only needs to be non-negative.
                Assert.True(M.GetSolverDoubleInfo("optimizerTime") >= 0);
                Assert.True(M.GetSolverIntInfo("intpntIter") > 0);
                Assert.True(M.GetSolverLIntInfo("mioIntpntIter") >= 0);
            }
        }

        [Fact]
        public void UnknownParameterAndInfoNamesAreRejected()
        {
            using (Model M = Lp())
            {
                Assert.Throws<ParameterError>(() => M.SetSolverParam("noSuchParam", 1));
                Assert.Throws<ParameterError>(() => M.SetSolverParam("noSuchParam", 1.0));
                Assert.Throws<ParameterError>(() => M.SetSolverParam("noSuchParam", "1"));
                // A known name with an out-of-range value also throws ParameterError. Unknown info
                // names throw NameError instead.
                Assert.Throws<ParameterError>(() => M.SetSolverParam("intpntMaxIterations", -1));
                Assert.Throws<NameError>(() => M.GetSolverDoubleInfo("noSuchInfo"));
                Assert.Throws<NameError>(() => M.GetSolverIntInfo("noSuchInfo"));
                Assert.Throws<NameError>(() => M.GetSolverLIntInfo("noSuchInfo"));
            }
        }

        [Fact]
        public void LogHandlerReceivesTheLogUntilRemoved()
        {
            using (Model M = Lp())
            {
                StringWriter log = new StringWriter();
                M.SetLogHandler(log);
                M.Solve();
                int n = log.ToString().Length;
                Assert.True(n > 0);
                // After the handler is removed, a second solve adds nothing to the writer.
                M.SetLogHandler(null);
                M.Solve();
                Assert.Equal(n, log.ToString().Length);
            }
        }

        [Fact]
        public void CallbacksAndBreakSolverStopTheSolve()
        {
            using (Model M = Lp())
            {
                M.SetLogHandler(new BreakingLog(M));
                M.Solve();
                Assert.NotEqual(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
                // The break flag is reset by the next solve.
                M.SetLogHandler(null);
                M.Solve();
                Assert.Equal(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
                M.SetCallbackHandler(new Stop());
                M.Solve();
                Assert.NotEqual(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
                DataStop d = new DataStop();
                M.SetDataCallbackHandler(d);
                M.Solve();
                Assert.Equal(2, d.Iter);
                Assert.NotEqual(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
            }
        }

        [Fact]
        public void BatchAndRemoteSolvesReadTheirSolutions()
        {
            using (Model M1 = Lp())
            using (Model M2 = new Model())
            {
                // M2 needs its parameter value written before the batch solves it: 2 x >= 1.
                Variable x = M2.Variable("x", 1);
                ParameterImpl p = (ParameterImpl)M2.Parameter("p");
                p.SetValue(2.0);
                M2.Constraint(Expr.Mul(p, x), Domain.GreaterThan(1.0));
                M2.Objective(ObjectiveSense.Minimize, Expr.Sum(x));
                // M1 gives 5 at (3, 1). M2 needs 2x >= 1, so x = 0.5. The first argument is false
                // here and true in the race below.
                SolverStatus[] st = Model.SolveBatch(false, 100.0, 2, new Model[] { M1, M2 });
                Assert.Equal(new SolverStatus[] { SolverStatus.OK, SolverStatus.OK }, st);
                Near(5, M1.PrimalObjValue());
                Near(0.5, x.Level()[0]);
                M2.OptserverHost("http://localhost:30080");
                // The new value 4 gives 4x >= 1, so x = 0.25 after the remote solve.
                p.SetValue(4.0);
                M2.Solve("localhost", "30080");
                Near(0.25, x.Level()[0]);
                // In a race the loser is not solved and keeps no earlier solution.
                st = Model.SolveBatch(true, 100.0, 2, new Model[] { M1, M2 });
                Assert.Equal(new SolverStatus[] { SolverStatus.OK, SolverStatus.LostRace }, st);
                Assert.Equal(SolutionStatus.Undefined, M2.GetPrimalSolutionStatus());
            }
        }
    }
}
