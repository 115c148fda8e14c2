/*
 * Covers solver outcomes on small linear and mixed-integer models: a continuous knapsack whose
 * optimum is computed independently by the greedy ratio rule, an integer program with no integer
 * point, and a binary knapsack re-solved under node limits. Knapsack returns a new model that the
 * caller disposes.
 */
using System;
using System.Linq;
using evnerel.fusion;
using Xunit;

namespace evnerel.Tests
{
    /// <summary>Branch-and-bound and convergence outcomes of the stand-in optimizer that the other tests do not reach.</summary>
    public class SolverTests
    {
        static Model Knapsack()
        {
            Model M = new Model();
            Variable x = M.Variable("x", 6, Domain.Binary());
            M.Constraint(Expr.Dot(new double[] { 3.1, 4.2, 2.3, 2.9, 3.3, 3.7 }, x), Domain.LessThan(10.0));
            // The best binary choice is items 0, 1 and 2: weight 3.1 + 4.2 + 2.3 = 9.6 <= 10 and
            // value 10 + 13 + 7 = 30.
            M.Objective(ObjectiveSense.Maximize, Expr.Dot(new double[] { 10, 13, 7, 8, 9, 11 }, x));
            return M;
        }

        [Fact]
        public void ContinuousKnapsackReachesItsGreedyOptimum()
        {
            Random r = new Random(49);
            // The fixed seed makes weights and values, each in [10, 20), repeat on every run.
            double[] w = Enumerable.Range(0, 42).Select(i => 10 + 10 * r.NextDouble()).ToArray(), c = Enumerable.Range(0, 42).Select(i => 10 + 10 * r.NextDouble()).ToArray();
            double cap = w.Sum() / 3, best = 0;
            // Items are taken in falling value-to-weight order; the first that does not fit is
            // taken fractionally, and once cap reaches 0 every later f is 0.
            foreach (int i in Enumerable.Range(0, 42).OrderByDescending(i => c[i] / w[i])) { double f = Math.Min(1, cap / w[i]); best += f * c[i]; cap -= f * w[i]; }
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 42, Domain.InRange(0.0, 1.0));
                M.Constraint(Expr.Dot(w, x), Domain.LessThan(w.Sum() / 3));
                M.Objective(ObjectiveSense.Maximize, Expr.Dot(c, x));
                M.Solve();
                Assert.Equal(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
                Assert.InRange(M.PrimalObjValue(), best * (1 - 1e-4), best * (1 + 1e-4));
            }
        }

        [Fact]
        public void IntegerProgramWithoutIntegerPointIsPrimalInfeasible()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 1, Domain.InRange(-5.0, 5.0).Integral());
                // 2x = 1 needs x = 0.5, which no integer in [-5, 5] satisfies.
                M.Constraint(Expr.Mul(2.0, x), Domain.EqualsTo(1.0));
                M.Solve();
                Assert.Equal(ProblemStatus.PrimalInfeasible, M.GetProblemStatus());
            }
        }

        [Fact]
        public void NodeLimitsStopBranchAndBoundBeforeTheOptimum()
        {
            using (Model M = Knapsack())
            {
                M.Solve();
                Assert.Equal(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
                Assert.InRange(M.PrimalObjValue(), 30 - 1e-4, 30 + 1e-4);
                M.SetSolverParam("mioMaxNumRelaxs", 1);
                M.Solve();
                Assert.Equal(SolutionStatus.Unknown, M.GetPrimalSolutionStatus());
                // The relaxation limit is set back to -1 before the branch limit is set, so the
                // final Unknown is tested with mioMaxNumBranches at 0.
                M.SetSolverParam("mioMaxNumRelaxs", -1);
                M.SetSolverParam("mioMaxNumBranches", 0);
                M.Solve();
                Assert.Equal(SolutionStatus.Unknown, M.GetPrimalSolutionStatus());
            }
        }
    }
}
