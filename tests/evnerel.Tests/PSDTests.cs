/*
 * Builds small semidefinite models through the fusion API and compares primal levels and duals
 * with closed-form answers after the statically imported Optimal is given each expected objective.
 * Matrix results are listed row by row, and the three-dimensional cases use the flat index 4i + 2j
 * + k. Dense rebuilds a SymmetricMatrix from its private factor fields by reflection so that sums
 * and scalings can be checked entrywise.
 */
using System;
using evnerel.fusion;
using Xunit;
using static evnerel.Tests.Check;

namespace evnerel.Tests
{
    /// <summary>
    /// Semidefinite variables and constraints, each model with a unique primal and dual optimum.
    /// </summary>
    public class PSDTests
    {
        /// <summary>
        /// Lets rational expected matrices be written as integers over a common denominator.
        /// </summary>
        static double[] Scaled(double s, params double[] v) { return Array.ConvertAll(v, x => x * s); }

        [Fact]
        public void SmallestEigenvalueByPSDVariable()
        {
            // min <C,X>, trace X = 1 with C = 3I - aa'/7, a = (1,2,3): X = aa'/14, dual C - I.
            double[,] C = new double[3, 3];
            double[] a = { 1, 2, 3 };
            for (int i = 0; i < 3; ++i)
                for (int j = 0; j < 3; ++j) C[i, j] = (i == j ? 3 : 0) - a[i] * a[j] / 7;
            using (Model M = new Model())
            {
                PSDVariable X = M.Variable("X", 3, Domain.InPSDCone());
                LinearConstraint tr = M.Constraint(Expr.Sum(X.Diag()), Domain.EqualsTo(1.0));
                M.Objective(ObjectiveSense.Minimize, Expr.Dot(X, C));
                Optimal(M, 1.0);
                Near(Scaled(1.0 / 14, 1, 2, 3, 2, 4, 6, 3, 6, 9), X.Level());
                // The dual slack is C - 1*I = (14I - aa')/7: diagonal 14 - 1 = 13, 14 - 4 = 10, 14
                // - 9 = 5, and off-diagonal -a_i*a_j.
                Near(Scaled(1.0 / 7, 13, -2, -3, -2, 10, -6, -3, -6, 5), X.Dual());
                Near(new double[] { 1 }, tr.Dual());
                // The lower triangle comes out row by row: (0,0), (1,0), (1,1), (2,0), (2,1),
                // (2,2).
                Near(Scaled(1.0 / 14, 1, 2, 4, 3, 6, 9), X.Tril().Level());
                Near(Scaled(1.0 / 14, 1, 2, 3, 2, 4, 6, 3, 6, 9), ((BaseVariable)X.Tril()).FromTril(3).Transpose().Level());
                Near(Scaled(1.0 / 14, 2, 4, 3, 6), X.Slice(new int[] { 1, 0 }, new int[] { 3, 2 }).Level());
                Near(Scaled(1.0 / 14, 3, 4, 9), X.Pick(new int[,] { { 0, 2 }, { 1, 1 }, { 2, 2 } }).Level());
            }
        }

        [Fact]
        public void SymmetrizedAffineMatrixInPSDCone()
        {
            // min x0 + x1, [[x0, 0], [2, x1]] symmetrized to [[x0, 1], [1, x1]] PSD: x = (1, 1).
            using (Model M = new Model())
            {
                LinearVariable x = M.Variable("x", 2);
                double[,] A = { { 1, 0 }, { 0, 0 }, { 0, 0 }, { 0, 1 } };
                // A places x0 at flat index 0 and x1 at index 3, so the row-major 2x2 result is
                // [[x0, 0], [2, x1]].
                Expression E = Expr.Reshape(Expr.Add(Expr.Mul(A, x), new double[] { 0, 0, 2, 0 }), 2, 2);
                PSDConstraint c = M.Constraint("c", E, Domain.InPSDCone(2));
                M.Objective(ObjectiveSense.Minimize, Expr.Sum(x));
                Optimal(M, 2.0);
                Near(new double[] { 1, 1 }, x.Level());
                Near(new double[] { 1, 1, 1, 1 }, c.Level());
                // The dual is orthogonal to the all-ones level: 1 - 1 - 1 + 1 = 0.
                Near(new double[] { 1, -1, -1, 1 }, c.Dual());
                // Updated to [[x0, 2], [2, x1]]: x = (2, 2).
                c.Update(Expr.Reshape(Expr.Add(Expr.Mul(A, x), new double[] { 0, 2, 2, 0 }), 2, 2));
                Optimal(M, 4.0);
                Near(new double[] { 2, 2, 2, 2 }, c.Level());
                Assert.Throws<UpdateError>(() => c.Update(Expr.Reshape(Expr.Mul(A, x), 2, 2), x));
            }
        }

        [Fact]
        public void SeveralMatricesAlongChosenAxes()
        {
            // Matrix j of X and of E is [:, j, :]. X_j PSD with X_j[0,1] = j+1, min trace: X_j = (j+1)*ones.
            // E_j = [[x_j, j+1], [100, y_j]] as lower triangle in axis order (2,0): the 100 is ignored.
            using (Model M = new Model())
            {
                PSDVariable X = M.Variable("X", new int[] { 2, 2, 2 }, Domain.InPSDCone().Axis(0, 2));
                // This slice picks X[0, j, 1] for j = 0, 1, the off-diagonal of each matrix, fixed
                // to 1 and 2.
                M.Constraint(X.Slice(new int[] { 0, 0, 1 }, new int[] { 1, 2, 2 }).Reshape(new int[] { 2 }), Domain.EqualsTo(new double[] { 1, 2 }));
                LinearVariable v = M.Variable("v", 4);
                double[,] A = new double[8, 4];
                A[0, 0] = A[5, 1] = A[2, 2] = A[7, 3] = 1;
                // Flat entries are [v0, 1, v2, 2, 100, v1, 100, v3]; reading matrix j with rows
                // along axis 2 and columns along axis 0 gives [[v0, 100], [1, v1]] and [[v2, 100],
                // [2, v3]], so the lower triangles force v0*v1 >= 1 and v2*v3 >= 4.
                Expression E = Expr.Reshape(Expr.Add(Expr.Mul(A, v), new double[] { 0, 1, 0, 2, 100, 0, 100, 0 }), new int[] { 2, 2, 2 });
                PSDConstraint c = M.Constraint(E, Domain.IsTrilPSD().Axis(2, 0));
                M.Objective(ObjectiveSense.Minimize, Expr.Add(Expr.Sum(v),
                    Expr.Add(Expr.Sum(X.Slice(new int[] { 0, 0, 0 }, new int[] { 1, 2, 1 })), Expr.Sum(X.Slice(new int[] { 1, 0, 1 }, new int[] { 2, 2, 2 })))));
                Optimal(M, 12.0);
                double[] level = { 1, 1, 2, 2, 1, 1, 2, 2 }, dual = { 1, -1, 1, -1, -1, 1, -1, 1 };
                Near(level, X.Level());
                Near(dual, X.Dual());
                Near(new double[] { 1, 1, 2, 2 }, v.Level());
                // The constraint level shows 1 and 2 where E holds 100, because only the lower
                // triangle defines the matrix.
                Near(level, c.Level());
                Near(dual, c.Dual());
            }
        }

        /// <summary>Scale * U * V' of a symmetric matrix, read from its private factors.</summary>
        static double[] Dense(SymmetricMatrix m)
        {
            // Reads a private instance field of m by name; the values from D0 and D1 size U and V
            // as n by w.
            Func<string, object> f = name => typeof(SymmetricMatrix).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(m);
            int n = (int)f("D0"), w = (int)f("D1");
            double scale = (double)f("Scale");
            double[,] U = new double[n, w], V = new double[n, w];
            int[] ui = (int[])f("Usubi"), uj = (int[])f("Usubj"), vi = (int[])f("Vsubi"), vj = (int[])f("Vsubj");
            double[] uv = (double[])f("Uval"), vv = (double[])f("Vval");
            // Triplets are accumulated with +=, so repeated (i, j) pairs add up.
            for (int k = 0; k < ui.Length; ++k) U[ui[k], uj[k]] += uv[k];
            for (int k = 0; k < vi.Length; ++k) V[vi[k], vj[k]] += vv[k];
            double[] r = new double[n * n];
            for (int i = 0; i < n; ++i)
                for (int j = 0; j < n; ++j)
                    for (int k = 0; k < w; ++k) r[i * n + j] += scale * U[i, k] * V[j, k];
            return r;
        }

        [Fact]
        public void SymmetricMatrixSumsTakeEachScaleOnce()
        {
            SymmetricMatrix A = SymmetricMatrix.RankOne(new double[] { 1, -2, 3 }), B = SymmetricMatrix.Diag(new double[] { 2, 5, -1 });
            Near(new double[9], Dense(A.Sub(A)));
            // 2*aa' + diag(2, 5, -1) has diagonal 2 + 2 = 4, 8 + 5 = 13 and 18 - 1 = 17, so the
            // factor 2 reaches A's term but not B's.
            Near(new double[] { 4, -4, 6, -4, 13, -12, 6, -12, 17 }, Dense(A.Mul(2).Add(B)));
        }

        [Fact]
        public void NonSquareDomainIsDimensionError()
        {
            using (Model M = new Model())
            {
                Assert.Throws<DimensionError>(() => M.Variable("X", new int[] { 2, 3 }, Domain.InPSDCone()));
                Assert.Throws<DimensionError>(() => M.Constraint(M.Variable("y", new int[] { 2, 3 }), Domain.InPSDCone()));
                // The axis pair is rejected when the domain is built, before any model uses it.
                Assert.Throws<DimensionError>(() => Domain.InPSDCone(3).Axis(0, 5));
            }
        }
    }
}
