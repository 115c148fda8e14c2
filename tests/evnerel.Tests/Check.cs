/*
 * Near compares entry by entry within 1e-4·(1 + |expected|), so an expected 0 allows ±1e-4 and an
 * expected 20 allows ±0.0021. Optimal solves the model, requires an optimal primal status, then
 * compares the objective the same way.
 */
using System;
using evnerel.fusion;
using Xunit;

namespace evnerel.Tests
{
    /// <summary>Checks shared by the conic, semidefinite and parameter tests (relative tolerance 1e-4).</summary>
    internal static class Check
    {
        internal static void Near(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; ++i)
                Assert.InRange(actual[i], expected[i] - 1e-4 * (1 + Math.Abs(expected[i])), expected[i] + 1e-4 * (1 + Math.Abs(expected[i])));
        }

        internal static void Optimal(Model M, double obj)
        {
            M.Solve();
            Assert.Equal(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
            Near(new double[] { obj }, new double[] { M.PrimalObjValue() });
        }
    }
}
