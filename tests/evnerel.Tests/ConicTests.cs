/*
 * Each test fixes all but the head of some cones, minimizes the heads, and checks the objective,
 * levels and duals against values worked out by hand. For each cone the expected level and dual
 * satisfy ⟨level, dual⟩ = 0, and the comments below work this out. Levels of a variable with more
 * than one dimension are listed in row-major order.
 */
using System;
using evnerel.fusion;
using Xunit;
using static evnerel.Tests.Check;

namespace evnerel.Tests
{
    /// <summary>
    /// Each model minimizes the head of some cones with the other members fixed, so the optimum
    /// lies on the cone's boundary and the dual is the (unique) complementary point of the dual
    /// cone whose head is 1: ⟨level, dual⟩ = 0.
    /// </summary>
    public class ConicTests
    {
        static readonly double S2 = Math.Sqrt(2), E = Math.E;

        [Fact]
        public void QuadraticAndRotatedQuadraticCones()
        {
            using (Model M = new Model())
            {
                // With x0 + x1 = 2, the smallest t >= ‖x‖ is at x = (1, 1) with t = √2. The dual
                // check is √2 − 1/√2 − 1/√2 = 0.
                LinearVariable t = M.Variable("t", 1), x = M.Variable("x", 2);
                ConicConstraint q = M.Constraint("q", Expr.Vstack(t, x), Domain.InQCone());
                M.Constraint(Expr.Sum(x), Domain.EqualsTo(2.0));
                // 2 r0 r1 >= r2^2 with r1 = 1, r2 = 2
                ConicVariable r = M.Variable("r", Domain.InRotatedQCone(3));
                // Fixing r1 = 1 and r2 = 2 leaves 2 r0 >= 4, so r0 = 2. The dual check is 2 + 2 −
                // 4 = 0.
                M.Constraint(r.Pick(new int[] { 1, 2 }), Domain.EqualsTo(new double[] { 1, 2 }));
                // Two cones along axis 0: (y00, y10, y20) and (y01, y11, y21)
                ConicVariable y = M.Variable("y", new int[] { 3, 2 }, Domain.InQCone().Axis(0));
                // Rows 1 and 2 are fixed, so the two heads are ‖(3, 4)‖ = 5 and ‖(5, 12)‖ = 13.
                // The objective is √2 + 2 + 5 + 13.
                M.Constraint(y.Slice(new int[] { 1, 0 }, new int[] { 3, 2 }), Domain.EqualsTo(new double[,] { { 3, 5 }, { 4, 12 } }));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Add(Expr.Sum(t), r.Index(0)), Expr.Sum(y.Slice(new int[] { 0, 0 }, new int[] { 1, 2 }))));
                Optimal(M, S2 + 2 + 18);
                Near(new double[] { S2, 1, 1 }, q.Level());
                Near(new double[] { 1, -1 / S2, -1 / S2 }, q.Dual());
                Near(new double[] { 2, 1, 2 }, r.Level());
                Near(new double[] { 1, 2, -2 }, r.Dual());
                Near(new double[] { 5, 13, 3, 5, 4, 12 }, y.Level());
                Near(new double[] { 1, 1, -0.6, -5.0 / 13, -0.8, -12.0 / 13 }, y.Dual());
            }
        }

        [Fact]
        public void PrimalAndDualExponentialCones()
        {
            using (Model M = new Model())
            {
                // t >= 1*exp(1/1)
                LinearVariable t = M.Variable("t", 1);
                ConicConstraint e = M.Constraint("e", Expr.Vstack(t, 1.0, 1.0), Domain.InPExpCone());
                // v0 >= -v2 exp(v1/v2)/e with v1 = 0, v2 = -1
                ConicVariable v = M.Variable("v", 3, Domain.InDExpCone());
                // With v1 = 0 and v2 = −1 the bound becomes v0 >= 1/e. The dual checks are e + 0 −
                // e = 0 for e and 1/e + 0 − 1/e = 0 for v.
                M.Constraint(v.Pick(new int[] { 1, 2 }), Domain.EqualsTo(new double[] { 0, -1 }));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Sum(t), v.Index(0)));
                Optimal(M, E + 1 / E);
                Near(new double[] { E, 1, 1 }, e.Level());
                Near(new double[] { 1, 0, -E }, e.Dual());
                Near(new double[] { 1 / E, 0, -1 }, v.Level());
                Near(new double[] { 1, 1 / E, 1 / E }, v.Dual());
            }
        }

        [Fact]
        public void PrimalAndDualPowerCones()
        {
            using (Model M = new Model())
            {
                // t^0.25 * 1^0.75 >= 2
                LinearVariable t = M.Variable("t", 1), g = M.Variable("g", 1);
                // t^0.25 >= 2 gives t = 2^4 = 16. The dual check is 16 + 48 − 64 = 0.
                ConicConstraint p = M.Constraint("p", Expr.Vstack(t, 1.0, 2.0), Domain.InPPowerCone(0.25));
                // (w0/0.25)^0.25 * (1/0.75)^0.75 >= 2
                ConicVariable w = M.Variable("w", 3, Domain.InDPowerCone(0.25));
                // (w0/0.25)^0.25 = 2/(4/3)^0.75 gives w0/0.25 = 16·27/64 = 6.75, so w0 = 27/16.
                // The dual check is 27/16 + 5.0625 − 6.75 = 0.
                M.Constraint(w.Pick(new int[] { 1, 2 }), Domain.EqualsTo(new double[] { 1, 2 }));
                // Weights {1,1,2} give one cone of 4 members: g^0.25 g^0.25 4^0.5 >= 2
                M.Constraint(Expr.Reshape(Expr.Vstack(new Expression[] { g, g, Expr.ConstTerm(new double[] { 4, 2 }) }), 1, 4),
                             Domain.InPPowerCone(new double[] { 1, 1, 2 }, 1));
                // g^0.25·g^0.25·4^0.5 = 2·g^0.5 >= 2 gives g = 1, so the objective is 16 + 27/16 +
                // 1.
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Add(Expr.Sum(t), w.Index(0)), Expr.Sum(g)));
                Optimal(M, 16 + 27.0 / 16 + 1);
                Near(new double[] { 16, 1, 2 }, p.Level());
                Near(new double[] { 1, 48, -32 }, p.Dual());
                Near(new double[] { 27.0 / 16, 1, 2 }, w.Level());
                Near(new double[] { 1, 5.0625, -3.375 }, w.Dual());
                Near(new double[] { 1 }, g.Level());
            }
        }

        [Fact]
        public void PrimalAndDualGeometricMeanCones()
        {
            using (Model M = new Model())
            {
                // sqrt(t*4) >= 2
                LinearVariable t = M.Variable("t", 1);
                // The cones give t = 1 and h0 = 0.25, for an objective of 1.25. The dual checks
                // are 1 + 1 − 2 = 0 and 0.25 + 0.25 − 0.5 = 0.
                ConicConstraint c = M.Constraint("g", Expr.Vstack(t, 4.0, 2.0), Domain.InPGeoMeanCone());
                // 2*sqrt(h0*4) >= 2
                ConicVariable h = M.Variable("h", Domain.InDGeoMeanCone(3));
                M.Constraint(h.Pick(new int[] { 1, 2 }), Domain.EqualsTo(new double[] { 4, 2 }));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Sum(t), h.Index(0)));
                Optimal(M, 1.25);
                Near(new double[] { 1, 4, 2 }, c.Level());
                Near(new double[] { 1, 0.25, -1 }, c.Dual());
                Near(new double[] { 0.25, 4, 2 }, h.Level());
                Near(new double[] { 1, 1.0 / 16, -0.25 }, h.Dual());
            }
        }

        [Fact]
        public void SVecPSDConeIsLowerTriangleByColumns()
        {
            using (Model M = new Model())
            {
                // s = (X00, √2 X10, √2 X20, X11, √2 X21, X22): minimize the trace with X10 = X21 = 1.
                // X = v v' with v = (a, 1/a, a), a^2 = 1/√2, trace 2√2; dual I - (X10, X21 parts)/√2.
                ConicVariable s = M.Variable("s", Domain.InSVecPSDCone(6));
                M.Constraint(s.Pick(new int[] { 1, 4 }), Domain.EqualsTo(new double[] { S2, S2 }));
                // The weights pick s0, s3 and s5, the diagonal entries, which are not scaled by
                // √2. In the level, s2 = √2·a² = 1 and s3 = 1/a² = √2. The dual check is 1/√2 − √2
                // + 0 + √2 − √2 + 1/√2 = 0.
                M.Objective(ObjectiveSense.Minimize, Expr.Dot(new double[] { 1, 0, 0, 1, 0, 1 }, s));
                Optimal(M, 2 * S2);
                Near(new double[] { 1 / S2, S2, 1, S2, S2, 1 / S2 }, s.Level());
                Near(new double[] { 1, -1, 0, 1, -1, 1 }, s.Dual());
            }
        }

        [Fact]
        public void IntegralConeVariableHasIntegerMembers()
        {
            using (Model M = new Model())
            {
                // Continuous optimum 2.5/√2 at (1.25, 1.25); with integers v0 >= √5 forces v0 = 3.
                ConicVariable v = M.Variable("v", 3, Domain.InQCone().Integral());
                M.Constraint(Expr.Add(v.Index(1), v.Index(2)), Domain.GreaterThan(2.5));
                M.Objective(ObjectiveSense.Minimize, v.Index(0));
                // Integers need v1 + v2 >= 3, and (1, 2) gives the smallest norm, √5.
                Optimal(M, 3);
            }
        }

        [Fact]
        public void ConeOverParameterAndSemidefiniteTerms()
        {
            using (Model M = new Model())
            {
                // t >= ‖(p*3, 4)‖, and s >= ‖(X00, X11)‖ with X ⪰ 0, X10 = 1
                LinearVariable t = M.Variable("t", 1), x = M.Variable("x", 1, Domain.EqualsTo(3.0)), s = M.Variable("s", 1);
                ParameterImpl p = M.Parameter("p");
                p.SetValue(1.0);
                // With p = 1 the first cone reads t >= ‖(3, 4)‖ = 5. The second needs X00·X11 >=
                // 1, which is smallest at X00 = X11 = 1 with s = √2.
                M.Constraint(Expr.Vstack(t, Expr.Mul(p, x), Expr.ConstTerm(1, 4.0)), Domain.InQCone());
                PSDVariable X = M.Variable("X", 2, Domain.InPSDCone());
                M.Constraint(X.Index(new int[] { 1, 0 }), Domain.EqualsTo(1.0));
                ConicConstraint c = M.Constraint(Expr.Vstack(s, X.Index(new int[] { 0, 0 }), X.Index(new int[] { 1, 1 })), Domain.InQCone());
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Sum(t), Expr.Sum(s)));
                Optimal(M, 5 + S2);
                Near(new double[] { S2, 1, 1 }, c.Level());
                // The new value reaches the task at the next solve, where t becomes ‖(6, 4)‖ =
                // √52.
                p.SetValue(2.0);
                Optimal(M, Math.Sqrt(52) + S2);
            }
        }

        [Fact]
        public void ConicItemsAreClonedUpdatedAndRemoved()
        {
            using (Model M = new Model())
            {
                // min t + v0 with ‖(3,4)‖ <= t and |2| <= v0
                LinearVariable t = M.Variable("t", 1, Domain.GreaterThan(0.0));
                ConicConstraint q = M.Constraint("q", Expr.Vstack(t, 3.0, 4.0), Domain.InQCone());
                ConicVariable v = M.Variable("v", Domain.InQCone(2));
                M.Constraint(v.Index(1), Domain.EqualsTo(2.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Sum(t), v.Index(0)));
                // The clone is taken before the update, so it keeps t >= 5 and an optimum of 5 + 2
                // = 7. M now needs t >= 10 and gives 12. The clone's v = (2, 2) has dual (1, −1),
                // and 2 − 2 = 0.
                using (Model C = M.Clone())
                {
                    q.Update(Expr.Vstack(t, 6.0, 8.0));
                    Optimal(M, 12);
                    Optimal(C, 7);
                    Near(new double[] { 1, -1 }, ((ConicVariable)C.GetVariable("v")).Dual());
                }
                // Without q, t only needs t >= 0, which leaves v0 = 2.
                q.Remove();
                Optimal(M, 2);
            }
        }

        [Fact]
        public void ConeOfWrongSizeIsRejected()
        {
            using (Model M = new Model())
            {
                LinearVariable x = M.Variable("x", 4);
                // The exponential domain has 3 members; the task refuses an ACC list of 4.
                Assert.Equal(rescode.err_dimension, Assert.Throws<evnerel.Error>(() => M.Constraint(x, Domain.InPExpCone())).Code);
            }
        }
    }
}
