/*
 * Checks that a solved model can be changed and solved again: removing variables and constraints,
 * rewriting constraint rows with Update, switching integrality, setting levels, cloning, and
 * refusing to remove part of an item. Each test builds a small model, solves it, changes it, and
 * compares the new optimum with a value worked out by hand.
 */
using evnerel.fusion;
using Xunit;

namespace evnerel.Tests
{
    public class ChangeTests
    {
        /// <summary>
        /// The tolerance is an absolute 1e-4, unlike the one in Check, which grows with the
        /// expected value.
        /// </summary>
        static void Near(double expected, double actual) { Assert.InRange(actual, expected - 1e-4, expected + 1e-4); }

        [Fact]
        public void RemovedItemsFreeTheirIndexesForNewOnes()
        {
            using (Model M = new Model())
            {
                // Minimizing x0 + x1 + 2y with x0 + x1 >= 2 and y >= 1 gives an optimum of 2 + 2*1
                // = 4.
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                Variable y = M.Variable("y", 1, Domain.GreaterThan(0.0));
                M.Constraint("c1", Expr.Sum(x), Domain.GreaterThan(2.0));
                Constraint c2 = M.Constraint("c2", y, Domain.GreaterThan(1.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Sum(x), Expr.Mul(2.0, y)));
                M.Solve();
                Near(4.0, M.PrimalObjValue());
                // The task sizes are read here so that the end of the test can check that
                // replacing y and c2 added no columns or rows.
                int numvar = M.GetTask().getnumvar(), numcon = M.GetTask().getnumcon();

                c2.Remove();
                y.Remove();
                // The names "y" and "c2" are used again after removal. The new optimum is 2 from x
                // plus z = 3, which gives 5.
                Variable z = M.Variable("y", 1, Domain.GreaterThan(0.0));
                M.Constraint("c2", z, Domain.GreaterThan(3.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Sum(x), z));
                M.Solve();
                Near(5.0, M.PrimalObjValue());
                Near(3.0, z.Level()[0]);
                Assert.Equal(numvar, M.GetTask().getnumvar());
                Assert.Equal(numcon, M.GetTask().getnumcon());
            }
        }

        [Fact]
        public void RemovedSemidefiniteVariableLeavesRowsAndObjective()
        {
            using (Model M = new Model())
            {
                // With X00 + y >= 1 and costs 2 on X00 and 3 on y, the optimum is X00 = 1, y = 0
                // with objective 2. After X is removed, the row and the objective still hold y, so
                // y = 1 and the objective is 3.
                Variable X = M.Variable("X", 2, Domain.InPSDCone());
                Variable y = M.Variable("y", 1, Domain.GreaterThan(0.0));
                M.Constraint(Expr.Add(X.Index(new int[] { 0, 0 }), y), Domain.GreaterThan(1.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Mul(2.0, X.Index(new int[] { 0, 0 })), Expr.Mul(3.0, y)));
                M.Solve();
                Near(2.0, M.PrimalObjValue());
                X.Remove();
                M.Solve();
                Near(3.0, M.PrimalObjValue());
            }
        }

        [Fact]
        public void GrowingAfterRemovingAFullPoolKeepsTheFreedIndexes()
        {
            using (Model M = new Model())
            {
                // The constant column and x fill the first 128 indexes exactly.
                Variable x = M.Variable("x", 127, Domain.GreaterThan(0.0));
                // At this point 1 + 127 = 128 indexes exist and 127 of them are freed. The
                // expected 201 columns hold only if the 200 new entries reuse those 127 and append
                // 73 more, since 128 + 73 = 201.
                x.Remove();
                Variable y = M.Variable("y", 200, Domain.GreaterThan(1.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(y));
                M.Solve();
                // Each y entry is at least 1, so the sum of 200 entries is 200.
                Near(200.0, M.PrimalObjValue());
                Assert.Equal(201, M.GetTask().getnumvar());
            }
        }

        [Fact]
        public void UpdatedConstraintsChangeTheOptimum()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                // The row x0 + x1 >= 2 first gives an optimum of 2. After it becomes x0 + 2 x1 >=
                // 2, all weight goes to x1 = 1 and the optimum drops to 1.
                Constraint c = M.Constraint("c", Expr.Sum(x), Domain.GreaterThan(2.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(x));
                M.Solve();
                Near(2.0, M.PrimalObjValue());
                c.Update(Expr.Add(x.Index(0), Expr.Mul(2.0, x.Index(1))));
                M.Solve();
                Near(1.0, M.PrimalObjValue());
                c.Update(new double[] { 1.0 });
                M.Solve();
                Near(0.5, M.PrimalObjValue());
                c.Update(Expr.Mul(4.0, x.Index(1)), x.Index(1));
                M.Solve();
                Near(0.25, M.PrimalObjValue());
                // The same constraint stacked twice is one row.
                Constraint.Vstack(new Constraint[] { c, c }).Update(Expr.Vstack(Expr.Sum(x), Expr.Sum(x)));
                // Updating the stack with x0 + x1 in both places brings the optimum back to 2, the
                // value of the first row.
                M.Solve();
                Near(2.0, M.PrimalObjValue());
            }
        }

        [Fact]
        public void StackedLinearAndConicRowsKeepTheirParameters()
        {
            using (Model M = new Model())
            {
                // Updated as one stack to x >= p*(3,4) and p*t >= ‖x‖.
                Variable t = M.Variable("t", 1), x = M.Variable("x", 2);
                ParameterImpl p = M.Parameter("p");
                Constraint l = M.Constraint(x, Domain.GreaterThan(0.0));
                Constraint q = M.Constraint(Expr.Vstack(t, x), Domain.InQCone());
                M.Objective(ObjectiveSense.Minimize, t);
                // With p = 2 the rows read x >= (6, 8) and 2t >= ‖x‖ = 10, so t = 5. The parameter
                // is set after Update, and its value is still used by the next solve.
                Constraint.Vstack(l, q).Update(Expr.Vstack(Expr.Sub(x, Expr.Mul(p, new double[] { 3, 4 })), Expr.Vstack(Expr.Mul(p, t), x)));
                p.SetValue(2.0);
                M.Solve();
                Near(5.0, M.PrimalObjValue());
            }
        }

        [Fact]
        public void ConstraintReusingARemovedSemidefiniteOneCanBeUpdated()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2);
                // A 2x2 semidefinite constraint over [[x0, 1], [1, x1]] is created and removed at
                // once, so c is added after a removal. Updating c to 2x >= 1 gives x = (0.5, 0.5)
                // and an objective of 1.
                M.Constraint(Expr.Reshape(Expr.Add(Expr.Mul(new double[,] { { 1, 0 }, { 0, 0 }, { 0, 0 }, { 0, 1 } }, x), new double[] { 0, 1, 1, 0 }), 2, 2), Domain.InPSDCone(2)).Remove();
                Constraint c = M.Constraint(x, Domain.GreaterThan(1.0));
                c.Update(Expr.Mul(2.0, x));
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(x));
                M.Solve();
                Near(1.0, M.PrimalObjValue());
            }
        }

        [Fact]
        public void IntegralityCanBeSwitchedAndLevelsSet()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 1, Domain.GreaterThan(0.0));
                // Maximizing x with 2x <= 3 gives 1 when x is integer and 1.5 when it is
                // continuous.
                M.Constraint(Expr.Mul(2.0, x), Domain.LessThan(3.0));
                M.Objective(ObjectiveSense.Maximize, x);
                x.MakeInteger();
                M.Solve();
                Near(1.0, x.Level()[0]);
                x.MakeContinuous();
                M.Solve();
                Near(1.5, x.Level()[0]);
                // The level set here is read back by Level without a new solve.
                x.SetLevel(new double[] { 0.5 });
                Near(0.5, x.Level()[0]);
            }
        }

        [Fact]
        public void CloneSolvesOnItsOwn()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 1, Domain.GreaterThan(1.0));
                M.Objective(ObjectiveSense.Minimize, x);
                using (Model C = M.Clone())
                {
                    // The constraint goes into the clone only, where x is found by name. M keeps x
                    // >= 1 and an optimum of 1, while C reaches 2.
                    C.Constraint("c", C.GetVariable("x"), Domain.GreaterThan(2.0));
                    M.Solve();
                    C.Solve();
                    Near(1.0, M.PrimalObjValue());
                    Near(2.0, C.PrimalObjValue());
                    Near(2.0, C.GetVariable("x").Level()[0]);
                }
            }
        }

        [Fact]
        public void OnlyWholeItemsCanBeRemoved()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 3, Domain.GreaterThan(0.0));
                // Removing a slice of a variable or a constraint throws DeletionError. Removing a
                // whole variable does not throw, even one with no entries.
                Assert.Throws<DeletionError>(() => x.Slice(0, 2).Remove());
                M.Variable("empty", 0, Domain.GreaterThan(0.0)).Remove();
                Assert.Throws<DeletionError>(() => M.Constraint("c", x, Domain.LessThan(1.0)).Slice(0, 1).Remove());
            }
        }
    }
}
