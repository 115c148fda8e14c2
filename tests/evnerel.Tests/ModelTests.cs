/*
 * Builds small optimization models, solves them, and compares statuses, levels, duals and
 * objective values against results worked out by hand. Each test opens its own Model in a using
 * block, so no state is shared between tests. Most tests follow the same order: create variables
 * and constraints, set the objective, call Solve, then read results. Near compares arrays element
 * by element, and scalar objectives are checked the same way with InRange. A few tests stop before
 * Solve to check refused calls, shapes or row counts.
 */
using evnerel.fusion;
using Xunit;

namespace evnerel.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Fails unless both arrays have the same length and each actual value lies within tol of
        /// the expected value at the same index; tol defaults to 1e-4.
        /// </summary>
        static void Near(double[] expected, double[] actual, double tol = 1e-4)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; ++i) Assert.InRange(actual[i], expected[i] - tol, expected[i] + tol);
        }

        [Fact]
        public void LinearProgramGivesLevelsDualsAndObjective()
        {
            using (Model M = new Model("lp"))
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                // This maximizes x0 + 2x1 under x0 + x1 <= 4 and x0 + 3x1 <= 6. Both rows are
                // tight at x = (3, 1), which gives objective 3 + 2 = 5.
                Constraint c = M.Constraint("c", Expr.Mul(new double[,] { { 1, 1 }, { 1, 3 } }, x), Domain.LessThan(new double[] { 4, 6 }));
                M.Objective("obj", ObjectiveSense.Maximize, Expr.Dot(new double[] { 1, 2 }, x));
                M.Solve();
                Assert.Equal(ProblemStatus.PrimalAndDualFeasible, M.GetProblemStatus());
                Assert.Equal(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
                Assert.Equal(SolutionStatus.Optimal, M.GetDualSolutionStatus());
                Near(new double[] { 3, 1 }, x.Level());
                Near(new double[] { 4, 6 }, c.Level());
                // The duals y solve y0 + y1 = 1 and y0 + 3y1 = 2, so y = (0.5, 0.5). The dual
                // objective 4*0.5 + 6*0.5 = 5 matches the primal objective.
                Near(new double[] { 0.5, 0.5 }, c.Dual());
                Assert.InRange(M.PrimalObjValue(), 5 - 1e-4, 5 + 1e-4);
                Assert.InRange(M.DualObjValue(), 5 - 1e-4, 5 + 1e-4);
            }
        }

        [Fact]
        public void MixedIntegerProgramGivesIntegerOptimum()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0).Integral());
                // The relaxation would reach (3, 1.5) with value 21, so integrality is what moves
                // the answer to (4, 0). There 6*4 = 24 fills the first row and the objective is
                // 5*4 = 20.
                M.Constraint(Expr.Mul(new double[,] { { 6, 4 }, { 1, 2 } }, x), Domain.LessThan(new double[] { 24, 6 }));
                M.Objective(ObjectiveSense.Maximize, Expr.Dot(new double[] { 5, 4 }, x));
                M.Solve();
                Assert.Equal(SolutionStatus.Optimal, M.GetPrimalSolutionStatus());
                Near(new double[] { 4, 0 }, x.Level());
                Assert.InRange(M.PrimalObjValue(), 20 - 1e-4, 20 + 1e-4);
            }
        }

        [Fact]
        public void ShapedDomainFactoriesSpreadTheirBound()
        {
            using (Model M = new Model())
            {
                Variable b = M.Variable("b", Domain.Binary(2));
                Variable r = M.Variable("r", Domain.InRange(-1.0, 2.0, new int[] { 2 }));
                // Together with b - r = 0, which forces b = r, this row caps each b at 1.25.
                // Binary b then takes 1, and the objective sums 1 + 1 + 1 + 1 = 4.
                M.Constraint(Expr.Add(b, r), Domain.LessThan(2.5, 2));
                M.Constraint(Expr.Sub(b, r), Domain.EqualsTo(0.0, 2));
                M.Objective(ObjectiveSense.Maximize, Expr.Sum(Expr.Add(b, r)));
                M.Solve();
                Near(new double[] { 1, 1 }, b.Level());
                Assert.InRange(M.PrimalObjValue(), 4 - 1e-4, 4 + 1e-4);
                // Only shapes are checked from here on. Axis names leave the shape unchanged, and
                // InPSDCone(2, 2) yields two stacked 2x2 blocks.
                Assert.Equal(new int[] { 2, 3 }, M.Variable("w", Domain.Binary().WithShape(2, 3).WithNamesOnAxis(new string[] { "p", "q" }, 0)).GetShape());
                Assert.Equal(new int[] { 2, 3 }, M.Variable("k", Domain.InQCone(2, 3).WithNamesOnAxis(new string[] { "p", "q" }, 0)).GetShape());
                Assert.Equal(new int[] { 2, 2, 2 }, M.Variable("s", Domain.InPSDCone(2, 2).WithNamesOnAxis(new string[] { "p", "q" }, 0)).GetShape());
            }
        }

        [Fact]
        public void SparseConstraintDomainBoundsTheOtherElementsByZero()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", new int[] { 2, 2 }, Domain.Unbounded());
                // Only (0,1) >= 5 and (1,0) >= 6 are given. Minimizing the sum pushes the other
                // two elements down to 0, their implied bound, giving [0, 5, 6, 0] in row-major
                // order.
                M.Constraint(x, Domain.GreaterThan(Matrix.Sparse(2, 2, new int[] { 0, 1 }, new int[] { 1, 0 }, new double[] { 5, 6 })));
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(x));
                M.Solve();
                Near(new double[] { 0, 5, 6, 0 }, x.Level());
            }
        }

        [Fact]
        public void SymmetricVariablesShareMirroredElements()
        {
            using (Model M = new Model())
            {
                LinearVariable X = M.Variable("X", 2, Domain.Symmetric(Domain.GreaterThan(0.0)));
                RangedVariable R = M.Variable("R", 2, Domain.Symmetric(Domain.InRange(1.0, 2.0)));
                // Bounding only X(1,0) also moves X(0,1), because the mirrored pair is one
                // element. Minimizing leaves the diagonal at its lower bound 0.
                M.Constraint(X.Index(1, 0), Domain.GreaterThan(3.0));
                // R's diagonal stays at its range floor 1, while the off-diagonal pair is lifted
                // to 1.5.
                M.Constraint(R.Index(0, 1), Domain.GreaterThan(1.5));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Sum(X), Expr.Sum(R)));
                M.Solve();
                Near(new double[] { 0, 3, 3, 0 }, X.Level());
                Near(new double[] { 1, 1.5, 1.5, 1 }, R.Level());
            }
        }

        /// <summary>A symmetric range domain made integral or sparse is typed as a plain range domain.</summary>
        [Fact]
        public void IntegralOrSparseSymmetricRangeDomainStaysSymmetric()
        {
            using (Model M = new Model())
            {
                // With integrality, bounds [0, 3] and X(0,1) <= 1.5, maximizing leaves the
                // off-diagonal pair at 1 and the diagonal at 3.
                Variable X = M.Variable("X", Domain.Symmetric(Domain.InRange(0.0, 3.0).WithShape(2, 2)).Integral());
                // The pattern lists only (1,0) and (1,1), so Y(0,0) stays 0 and Y(0,1) mirrors
                // Y(1,0) at 1.5.
                Variable Y = M.Variable("Y", Domain.Symmetric(Domain.InRange(0.0, 3.0).WithShape(2, 2)).Sparse(new int[,] { { 1, 0 }, { 1, 1 } }));
                M.Constraint(X.Index(new int[] { 0, 1 }), Domain.LessThan(1.5));
                M.Constraint(Y.Index(new int[] { 0, 1 }), Domain.LessThan(1.5));
                M.Objective(ObjectiveSense.Maximize, Expr.Add(Expr.Sum(X), Expr.Sum(Y)));
                M.Solve();
                Near(new double[] { 3, 1, 1, 3 }, X.Level());
                Near(new double[] { 0, 1.5, 1.5, 3 }, Y.Level());
            }
        }

        [Fact]
        public void SymmetricPatternTakesOneBoundPerEntryOrAFullArray()
        {
            using (Model M = new Model())
            {
                // Two bounds match the two pattern entries: (2,0) takes 1 and (1,1) takes 2. The
                // levels show (2,0) mirrored to (0,2).
                Variable X = M.Variable("X", 3, Domain.Symmetric(Domain.LessThan(new double[] { 1, 2 }, new int[] { 3, 3 })).Sparse(new int[,] { { 2, 0 }, { 1, 1 } }));
                // Four bounds cover the whole 2x2 shape, so the single pattern entry (1,0) takes
                // the value at row-major position 2, which is 3.
                Variable Y = M.Variable("Y", 2, Domain.Symmetric(Domain.LessThan(new double[] { 1, 2, 3, 4 }, new int[] { 2, 2 })).Sparse(new int[,] { { 1, 0 } }));
                M.Objective(ObjectiveSense.Maximize, Expr.Add(Expr.Sum(X), Expr.Sum(Y)));
                M.Solve();
                Near(new double[] { 0, 0, 1, 0, 2, 0, 1, 0, 0 }, X.Level());
                Near(new double[] { 0, 3, 3, 0 }, Y.Level());
            }
        }

        [Fact]
        public void RangedItemsGiveBoundDuals()
        {
            using (Model M = new Model())
            {
                RangedVariable x = M.Variable("x", 2, Domain.InRange(1.0, 3.0));
                // This minimizes x0 + x1 with x0 + 2x1 >= 4. x1 is cheaper per unit of the row, so
                // x0 stays at its floor 1 and x1 = 1.5.
                RangedConstraint c = M.Constraint("c", Expr.Dot(new double[] { 1, 2 }, x), Domain.InRange(4.0, 10.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(x));
                M.Solve();
                Near(new double[] { 1, 1.5 }, x.Level());
                // With a row dual of 0.5, the reduced cost of x0 is 1 - 0.5*1 = 0.5, held by its
                // lower bound. For x1 it is 1 - 0.5*2 = 0.
                Near(new double[] { 0.5, 0 }, x.LowerBoundVar().Dual());
                Near(new double[] { 0, 0 }, x.UpperBoundVar().Dual());
                // Slicing the bound view keeps the dual of the chosen element only.
                Near(new double[] { 0.5 }, x.LowerBoundVar().Slice(0, 1).Dual());
                Near(new double[] { 0.5 }, c.LowerBoundCon().Dual());
                Near(new double[] { 0 }, c.UpperBoundCon().Dual());
            }
        }

        /// <summary>Upper bounds seen as constraints of their own are less-than ones: lower + upper = Dual().</summary>
        [Fact]
        public void UpperBoundDualsAreThoseOfALessThanBound()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.Unbounded());
                RangedConstraint r = M.Constraint("r", x.Index(0), Domain.InRange(-5.0, 3.0));
                Constraint l = M.Constraint("l", x.Index(1), Domain.LessThan(3.0));
                RangedVariable y = M.Variable("y", 1, Domain.InRange(0.0, 1.0));
                // Minimizing -x0 - x1 - 3y pushes every item to its upper bound: x0 = 3, x1 = 3
                // and y = 1.
                M.Objective(ObjectiveSense.Minimize, Expr.Sub(Expr.Neg(Expr.Sum(x)), Expr.Mul(3.0, y)));
                M.Solve();
                // The active upper bound of r carries r's whole dual of -1 and its lower bound
                // carries 0, the same as the plain less-than row l.
                Near(new double[] { -1, -1, 0, -1 }, new double[] { l.Dual()[0], r.Dual()[0], r.LowerBoundCon().Dual()[0], r.UpperBoundCon().Dual()[0] });
                // In the same way, y's dual of -3 splits into 0 on the lower bound and -3 on the
                // upper bound.
                Near(new double[] { -3, 0, -3 }, new double[] { y.Dual()[0], y.LowerBoundVar().Dual()[0], y.UpperBoundVar().Dual()[0] });
            }
        }

        [Fact]
        public void SparseRangedVariableHasNoBoundDualsOffItsPattern()
        {
            using (Model M = new Model())
            {
                // Only element 1 is stored. Elements 0 and 2 are off the pattern and still report
                // an upper-bound dual of 0.
                RangedVariable y = M.Variable("y", Domain.InRange(0.0, 10.0).WithShape(3).Sparse(new int[] { 1 }));
                // y1 + 1 >= 3 gives y1 = 2, well inside [0, 10], so no upper bound is active.
                M.Constraint(Expr.Add(y.Index(1), 1.0), Domain.GreaterThan(3.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(y));
                M.Solve();
                Near(new double[] { 0, 0, 0 }, y.UpperBoundVar().Dual());
            }
        }

        [Fact]
        public void CompositeExpressionRowsFollowTheLevels()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 3, Domain.EqualsTo(new double[] { 1, 2, 3 }));
                Variable y = M.Variable("y", 10, Domain.EqualsTo(new double[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }));
                // A*x = [1 + 6, 6] = [7, 6]. S holds 5 at (0,2) and (1,0), so S*x = [15, 5]. The
                // first stacked block adds the two.
                Matrix A = Matrix.Dense(new double[,] { { 1, 0, 2 }, { 0, 3, 0 } });
                Matrix S = Matrix.Sparse(2, 3, new int[] { 0, 1 }, new int[] { 2, 0 }, 5.0);
                Expression e = Expr.Vstack(new Expression[] {
                    Expr.Add(Expr.Mul(A, x), Expr.Mul(S, x)),                              // [7+15, 6+5]
                    Expr.Reshape(Expr.Sub(Expr.Sum(x.Slice(0, 2)), Expr.ConstTerm(1.0)), 1),       // 2
                    Expr.Flatten(Expr.Transpose(Expr.Reshape(x.Pick(new int[] { 2, 0 }), 2, 1))),  // [3, 1]
                    Expr.Flatten(Expr.Repeat(x.Index(1), 2, 0)),                           // [2, 2]
                    Expr.Reshape(Expr.Add(new Expression[] { y.Index(9), y.Index(1), y.Index(5), y.Index(0) }), 1), // 15
                    Expr.Add(new Expression[] { Expr.ConstTerm(new int[] { 3 }, new int[,] { { 2 }, { 0 } }, new double[] { 5, 7 }),
                                                Expr.ConstTerm(new int[] { 3 }, new int[,] { { 1 } }, new double[] { 4 }) }), // [7, 4, 5]
                    Expr.Flatten(new ExprPermuteDims(new int[] { 1, 0 }, Expr.Reshape(y.Slice(0, 6), 2, 3))),  // [0, 3, 1, 4, 2, 5]
                    new ExprMulVarScalarConst(x, 3.0),                                     // [3, 6, 9]
                    // The sparse operand's (0,0) is stored with no terms: [0, 5].
                    Expr.MulDiag(Matrix.Dense(new double[,] { { 1, 0 }, { 0, 1 } }), Expr.ConstTerm(new int[] { 2, 2 }, new int[,] { { 0, 0 }, { 1, 1 } }, new double[] { 0, 5 })) });
                // The nine blocks stack to 22 rows. The unbounded domain makes c a plain readout
                // of e's values.
                Constraint c = M.Constraint("c", e, Domain.Unbounded());
                // A sparse expression from native indexes: rows 0 and 2 stored, 2*x1 + 1 and 5.
                long[] nat = new long[3];
                // Inst fills nat from position 0, and nat[1] is then used below as the column of
                // x's second element.
                x.Inst(0, nat);
                // Row pointers {0, 1, 1} give the first stored row one term and the second stored
                // row none. With x1 = 2 they read 2*2 + 1 = 5 and 5, and the unstored middle row
                // reads 0.
                Constraint s = M.Constraint("s", new Expr(new long[] { 0, 1, 1 }, new long[] { nat[1] }, new double[] { 2.0 }, new double[] { 1.0, 5.0 }, new int[] { 3 }, new long[] { 0, 2 }), Domain.Unbounded());
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(x));
                M.Solve();
                // The 22 values appear in stacking order: [22, 11], 2, [3, 1], [2, 2], 15, [7, 4,
                // 5], the six permuted y values, [3, 6, 9], and [0, 5].
                Near(new double[] { 22, 11, 2, 3, 1, 2, 2, 15, 7, 4, 5, 0, 3, 1, 4, 2, 5, 3, 6, 9, 0, 5 }, c.Level());
                Near(new double[] { 5, 0, 5 }, s.Level());
            }
        }

        [Fact]
        public void InfeasibleAndUnboundedModelsReportCertificates()
        {
            using (Model M = new Model())
            {
                // x >= 1 and x <= 0 cannot both hold, so a dual certificate stands in for a
                // solution and reading levels throws.
                Variable x = M.Variable("x", 1, Domain.GreaterThan(1.0));
                M.Constraint(x, Domain.LessThan(0.0));
                M.Objective(ObjectiveSense.Minimize, x);
                M.Solve();
                Assert.Equal(ProblemStatus.PrimalInfeasible, M.GetProblemStatus());
                Assert.Equal(SolutionStatus.Certificate, M.GetDualSolutionStatus());
                Assert.Throws<SolutionError>(() => x.Level());
            }
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                // x0 - x1 <= 1 lets both variables grow together, so the maximum is unbounded and
                // the primal side gives the certificate.
                M.Constraint(Expr.Sub(x.Index(0), x.Index(1)), Domain.LessThan(1.0));
                M.Objective(ObjectiveSense.Maximize, Expr.Sum(x));
                M.Solve();
                Assert.Equal(ProblemStatus.DualInfeasible, M.GetProblemStatus());
                Assert.Equal(SolutionStatus.Certificate, M.GetPrimalSolutionStatus());
            }
        }

        [Fact]
        public void LevelBeforeSolveAndDuplicateNamesAreRefused()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                // Levels exist only after Solve. The second item named x is refused even though
                // its size differs.
                Assert.Throws<SolutionError>(() => x.Level());
                Assert.Throws<NameError>(() => M.Variable("x", 1, Domain.Unbounded()));
            }
        }

        [Fact]
        public void SparseTriangleViewsKeepTheirPositions()
        {
            using (Model M = new Model())
            {
                // Four stored elements sit in a packed vector of length 6; positions 1 and 4 are
                // off the pattern and read 0.
                Variable t = M.Variable("t", 6, Domain.Unbounded().Sparse(new int[] { 0, 2, 3, 5 }));
                M.Constraint(t, Domain.EqualsTo(new double[] { 1, 0, 3, 4, 0, 6 }));
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(t));
                M.Solve();
                // FromTril unpacks row by row in the order (0,0), (1,0), (1,1), (2,0), (2,1),
                // (2,2). This gives [[1,0,4],[0,3,0],[4,0,6]], with the upper half mirrored.
                Near(new double[] { 1, 0, 4, 0, 3, 0, 4, 0, 6 }, t.FromTril(3).Level());
                // Tril packs that view back into the original six values.
                Near(new double[] { 1, 0, 3, 4, 0, 6 }, t.FromTril(3).Tril().Level());
            }
        }

        [Fact]
        public void EmptySliceMakesNoRows()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 3, Domain.GreaterThan(0.0));
                // Slice(1, 1) is an empty range with shape [0].
                Assert.Equal(new int[] { 0 }, x.Slice(1, 1).GetShape());
                M.Constraint("c", x.Slice(1, 1), Domain.LessThan(1.0));
                // A constraint over no elements still succeeds but adds no rows to the task.
                Assert.Equal(0, M.GetTask().getnumcon());
            }
        }
    }
}
