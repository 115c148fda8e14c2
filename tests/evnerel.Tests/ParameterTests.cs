/*
 * Checks that parameter values reach constraints, objectives, cones and products, including sparse
 * parameters whose unstored entries ignore new values. Most tests set values, solve, set new
 * values and solve the same Model again, comparing each result with levels worked out by hand.
 * Near and Optimal come from the shared Check helpers. Two tests work below the model: one runs
 * the code optimizer on a hand-built work stack, and one checks that SetValue refuses arrays of
 * the wrong length.
 */
using System;
using evnerel.fusion;
using Xunit;
using static evnerel.Tests.Check;

namespace evnerel.Tests
{
    /// <summary>
    /// Each model is solved, a parameter value is changed and the model is solved again without
    /// rebuilding it.
    /// </summary>
    public class ParameterTests
    {
        [Fact]
        public void ConstraintFollowsNewParameterValues()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                ParameterImpl a = M.Parameter("a", 2), b = M.Parameter("b");
                a.SetValue(new double[] { 1, 2 });
                b.SetValue(4.0);
                // With a = [1, 2] and b = 4 the row is x0 + 2x1 <= 4, so maximizing x0 + x1 puts
                // everything on x0, giving (4, 0).
                M.Constraint(Expr.Sub(Expr.Dot(a, x), b), Domain.LessThan(0.0));
                M.Objective(ObjectiveSense.Maximize, Expr.Sum(x));
                M.Solve();
                Near(new double[] { 4, 0 }, x.Level());
                // The new values give 2x0 + x1 <= 6, where x1 is now the cheaper variable, giving
                // (0, 6).
                a.SetValue(new double[] { 2, 1 });
                b.SetValue(6.0);
                M.Solve();
                Near(new double[] { 0, 6 }, x.Level());
            }
        }

        [Fact]
        public void ObjectiveFollowsNewParameterValues()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                ParameterImpl c = M.Parameter("c", 2), d = M.Parameter("d");
                c.SetValue(new double[] { 1, 2 });
                d.SetValue(3.0);
                M.Constraint(Expr.Sum(x), Domain.LessThan(1.0));
                // d adds a constant to the objective: x1 = 1 gives 2 + 3 = 5, reported by both the
                // primal and the dual objective values.
                M.Objective(ObjectiveSense.Maximize, Expr.Add(Expr.Dot(c, x), d));
                M.Solve();
                Near(new double[] { 0, 1 }, x.Level());
                Near(new double[] { 5, 5 }, new double[] { M.PrimalObjValue(), M.DualObjValue() });
                // Now x0 is worth more, and the objective becomes 3*1 - 1 = 2.
                c.SetValue(new double[] { 3, 1 });
                d.SetValue(-1.0);
                M.Solve();
                Near(new double[] { 1, 0 }, x.Level());
                Near(new double[] { 2, 2 }, new double[] { M.PrimalObjValue(), M.DualObjValue() });
            }
        }

        [Fact]
        public void SparseParameterMatrixTimesVariable()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                // Only (0,0), (1,1) and (0,1) are stored, so (1,0) never enters the product.
                ParameterImpl P = M.Parameter("P", new int[] { 2, 2 }, new int[,] { { 0, 0 }, { 1, 1 }, { 0, 1 } });
                // The rows read x0 + x1 <= 4 and 3x1 <= 6. With weights q[1..2] = [1, 2], the
                // optimum is x1 = 2 and x0 = 2.
                P.SetValue(new double[,] { { 1, 1 }, { 0, 3 } });
                ParameterImpl q = M.Parameter("q", 3);
                q.SetValue(new double[] { 5, 1, 2 });
                M.Constraint(Expr.Mul(P, x), Domain.LessThan(new double[] { 4, 6 }));
                M.Objective(ObjectiveSense.Maximize, Expr.Dot(x, q.Slice(1, 3)));
                M.Solve();
                Near(new double[] { 2, 2 }, x.Level());
                // (1,0) is not stored, so its 9 is ignored.
                P.SetValue(new double[,] { { 1, 0 }, { 9, 1 } });
                // The stored entries now give x0 <= 4 and x1 <= 6, with (0,1) at 0, so both
                // variables reach their bounds.
                M.Solve();
                Near(new double[] { 4, 6 }, x.Level());
            }
        }

        [Fact]
        public void ConicConstraintFollowsNewParameterValue()
        {
            using (Model M = new Model())
            {
                Variable t = M.Variable("t", 1);
                Variable x = M.Variable("x", 2, Domain.EqualsTo(1.0));
                ParameterImpl p = M.Parameter("p", 2);
                p.SetValue(new double[] { 3, 4 });
                // t bounds the norm of (p0*x0, p1*x1) with x fixed at 1. That gives sqrt(9 + 16) =
                // 5, and sqrt(36 + 64) = 10 after the update.
                M.Constraint(Expr.Vstack(t, Expr.MulElm(p, x)), Domain.InQCone());
                M.Objective(ObjectiveSense.Minimize, t);
                M.Solve();
                Near(new double[] { 5 }, t.Level());
                p.SetValue(new double[] { 6, 8 });
                M.Solve();
                Near(new double[] { 10 }, t.Level());
            }
        }

        /// <summary>
        /// Scalar parameter products whose elements vanish (times 0) or are missing (sparse
        /// operand), and an update that drops the parameterized term of a row.
        /// </summary>
        [Fact]
        public void ProductsWithVanishingOrMissingElements()
        {
            using (Model M = new Model())
            {
                ParameterImpl p = M.Parameter("p");
                p.SetValue(2.0);
                Variable x = M.Variable("x", 2, Domain.InRange(0.0, 10.0));
                Variable y = M.Variable("y", 3, Domain.GreaterThan(0.0).Sparse(new int[] { 0, 2 }));
                // With p = 2 this row reads 2x <= 4, but the Update below replaces its expression.
                Constraint c = M.Constraint(Expr.Mul(p, x), Domain.LessThan(4.0));
                // y1 is off the pattern, so only y0 and y2 are bounded, by 2y0 <= 4 and 2y2 <= 8.
                M.Constraint(Expr.Mul(p, y), Domain.LessThan(new double[] { 4, 1, 8 }));
                // Every coefficient is 0*p, so the row reads 0 <= 1 and binds nothing.
                M.Constraint(Expr.Mul(0.0, Expr.Mul(p, x)), Domain.LessThan(1.0));
                // The weights [1, 0] drop p*x1 from row 1, leaving that row with no parameterized
                // term. Only x0 stays bounded, and x1 runs to its range top of 10.
                c.Update(Expr.MulElm(new double[] { 1, 0 }, Expr.Mul(p, x)));
                M.Objective(ObjectiveSense.Maximize, Expr.Add(Expr.Sum(x), Expr.Sum(y)));
                M.Solve();
                Near(new double[] { 2, 10 }, x.Level());
                Near(new double[] { 2, 0, 4 }, y.Level());
                // Solving again with p = 4 halves the bounded levels: x0 = 1, y0 = 1 and y2 = 2.
                p.SetValue(4.0);
                M.Solve();
                Near(new double[] { 1, 10 }, x.Level());
                Near(new double[] { 1, 0, 2 }, y.Level());
            }
        }

        [Fact]
        public void PickedParameterizedElements()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2);
                ParameterImpl p = M.Parameter("p");
                p.SetValue(2.0);
                // Picking [1, 0] swaps the rows, giving 2x1 <= 2 and 2x0 <= 4, so x = (2, 1).
                M.Constraint(Expr.Mul(p, x).Pick(new int[] { 1, 0 }), Domain.LessThan(new double[] { 2, 4 }));
                M.Objective(ObjectiveSense.Maximize, Expr.Sum(x));
                M.Solve();
                Near(new double[] { 2, 1 }, x.Level());
            }
        }

        /// <summary>A slice of parameterized terms where the box holds no term, or some.</summary>
        [Fact]
        public void SliceOfParameterizedTermsWithAnEmptyBox()
        {
            using (Model M = new Model())
            {
                // Only (0,1) = 2 and (2,3) = 12 are stored; every other element is off the pattern
                // and reads 0.
                Variable x = M.Variable("x", new int[] { 3, 4 }, Domain.EqualsTo(new double[] { 2, 12 }, new int[] { 3, 4 }).Sparse(new int[,] { { 0, 1 }, { 2, 3 } }));
                ParameterImpl p = M.Parameter("p", new int[] { 3, 4 });
                // The values are in row-major order, so p(0,1) = 2 and p(2,3) = 12.
                p.SetValue(new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 });
                // Row 1 holds no stored term, so the slice box is empty and all four levels read
                // 0.
                Constraint a = M.Constraint(Expr.MulElm(p, x).Slice(new int[] { 1, 0 }, new int[] { 2, 4 }), Domain.Unbounded());
                // Row 2 keeps only (2,3), so the last column reads 12*12 = 144.
                Constraint b = M.Constraint(Expr.MulElm(p, x).Slice(new int[] { 2, 0 }, new int[] { 3, 4 }), Domain.Unbounded());
                M.Solve();
                Near(new double[] { 0, 0, 0, 0 }, a.Level());
                Near(new double[] { 0, 0, 0, 144 }, b.Level());
            }
        }

        /// <summary>A dot product with sparse coefficients selects some parameterized terms only.</summary>
        [Fact]
        public void DotOfParameterizedTermsWithSparseCoefficients()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", new int[] { 2, 3 }, Domain.EqualsTo(new double[,] { { 1.1, 2.3, 3.7 }, { 4.1, 5.9, 6.2 } }));
                ParameterImpl p = M.Parameter("p", new int[] { 2, 3 });
                p.SetValue(new double[] { 0.5, 1.5, 2.5, -1.0, 0.25, 3.0 });
                // Only (1,2) and (0,0) carry coefficients: 3.0*6.2*3.7 + 0.5*1.1*(-1.9) = 68.82 -
                // 1.045 = 67.775.
                Constraint c = M.Constraint(Expr.Dot(Expr.MulElm(p, x), Matrix.Sparse(2, 3, new int[] { 1, 0 }, new int[] { 2, 0 }, new double[] { 3.7, -1.9 })), Domain.Unbounded());
                M.Solve();
                Near(new double[] { 67.775 }, c.Level());
            }
        }

        [Fact]
        public void RemovedVariableTakesItsParameterizedTermsAlong()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 1, Domain.GreaterThan(0.0)), y = M.Variable("y", 1, Domain.GreaterThan(0.0));
                ParameterImpl p = M.Parameter("p");
                p.SetValue(1.0);
                M.Constraint(Expr.Add(x, Expr.Mul(p, y)), Domain.LessThan(4.0));
                // Removing y must also drop the p*y term that y had in the row.
                y.Remove();
                // z takes y's column and must not inherit p*y.
                Variable z = M.Variable("z", 1, Domain.InRange(0.0, 1.0));
                M.Objective(ObjectiveSense.Maximize, Expr.Add(x, z));
                M.Solve();
                // If z had inherited p*y, the row would read x + z <= 4 and x would stop at 3.
                Near(new double[] { 4, 1 }, new double[] { x.Level()[0], z.Level()[0] });
            }
        }

        [Fact]
        public void DiagonalProductsWithNoMatchingTermsAreEmpty()
        {
            using (Model M = new Model())
            {
                Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0));
                ParameterImpl p = M.Parameter("p", new int[] { 2, 2 }, new int[,] { { 0, 1 } });
                p.SetValue(new double[,] { { 0, 2 }, { 0, 0 } });
                // F's (0,1) meets p's (1,0) on either side, and that is not stored.
                Expression F = Expr.ConstTerm(new int[] { 2, 2 }, new int[,] { { 0, 1 } }, new double[] { 3 });
                // Both diagonal products are empty, so this row reduces to x <= 4.
                M.Constraint(Expr.Add(Expr.Add(x, Expr.MulDiag(F, p)), Expr.MulDiag(p, F)), Domain.LessThan(4.0));
                // The matrix meets only the operand's (0,0), which has no terms while its other row has code.
                Expression E = Expr.Vstack(Expr.ConstTerm(new double[,] { { 0, 0 } }), Expr.Reshape(Expr.Mul(p, x), 1, 2));
                // E's only stored value at (0,0) is the constant 0, so the diagonal adds 0 and
                // this row is also x <= 4.
                M.Constraint(Expr.Add(x, Expr.MulDiag(Matrix.Sparse(2, 2, new int[] { 0 }, new int[] { 0 }, 1.0), E)), Domain.LessThan(4.0));
                M.Objective(ObjectiveSense.Maximize, Expr.Sum(x));
                // Each element is bounded by 4, so the maximum of the sum is 4 + 4 = 8, the value
                // passed here.
                Optimal(M, 8);
            }
        }

        /// <summary>A one-term parameter program whose SUM takes a single operand.</summary>
        sealed class SumOfOne : BaseExpression
        {
            /// <summary>
            /// A one-dimensional expression of shape [1].
            /// </summary>
            public SumOfOne() : base(new int[] { 1 }) { }
            public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
            {
                // Reserves one dimension, one element, one term, no sparsity index and two code
                // atoms; every slot is then written by hand.
                rs.Alloc_expr(1, 1, 1, false, 2);
                rs.I32[rs.Shape_base] = 1;
                // Element 0 owns the terms in [0, 1).
                rs.I32[rs.Ptr_base] = 0; rs.I32[rs.Ptr_base + 1] = 1;
                rs.I64[rs.Nidxs_base] = 1; rs.F64[rs.Cof_base] = 0.0;
                // That term owns the code atoms in [0, 2): a PARAMREF with constant 0, then a SUM
                // whose constant 1 is its operand count.
                rs.I32[rs.Codeptr_base] = 0; rs.I32[rs.Codeptr_base + 1] = 2;
                rs.I32[rs.Code_base] = (int)ExprOpCode.PARAMREF; rs.F64[rs.Cconst_base] = 0;
                rs.I32[rs.Code_base + 1] = (int)ExprOpCode.SUM; rs.F64[rs.Cconst_base + 1] = 1;
            }
        }

        [Fact]
        public void SumOfOneOperandPassesItThrough()
        {
            WorkStack rs = new WorkStack();
            // The optimizer rewrites the code and replaces the one-operand SUM with NOP, leaving
            // the PARAMREF in place.
            new ExprOptimizeCode(new SumOfOne()).Eval(rs, new WorkStack(), new WorkStack());
            rs.Pop_expr();
            Assert.Equal(new int[] { (int)ExprOpCode.PARAMREF, (int)ExprOpCode.NOP }, rs.I32[rs.Code_base..(rs.Code_base + rs.Ncodeatom)]);
        }

        [Fact]
        public void SetValueChecksTheNumberOfValues()
        {
            using (Model M = new Model())
            {
                ParameterImpl a = M.Parameter("a", 2);
                ParameterImpl P = M.Parameter("P", new int[] { 2, 2 }, new int[,] { { 0, 1 } });
                // Three values for a two-element parameter are refused.
                Assert.Throws<LengthError>(() => a.SetValue(new double[3]));
                // A single flat value is refused for P even though P stores exactly one entry.
                Assert.Throws<LengthError>(() => P.SetValue(new double[1]));
            }
        }
    }
}
