/*
 * Writes a small mixed-integer conic model and checks the output text against an expected conic
 * benchmark format listing, through both a file and a stream. Formats other than cbf must throw
 * UnexpectedError and leave no file behind.
 */
using System;
using System.IO;
using System.Text;
using evnerel.fusion;
using Xunit;

namespace evnerel.Tests
{
    public class WriteTests
    {
        /// <summary>
        /// Minimize t with (t, x) in a quadratic cone, x integer, x >= 0 and x0 + x1 >= 1.5.
        /// Columns: 0 the constant (fixed to 1), 1 t, 2-3 x. CBF rows: 0 the linear constraint,
        /// 1-3 the cone, 4 the bound of column 0.
        /// </summary>
        static Model Micp()
        {
            Model M = new Model("w");
            Variable t = M.Variable("t", 1);
            Variable x = M.Variable("x", 2, Domain.Integral(Domain.GreaterThan(0.0)));
            M.Constraint("s", Expr.Sum(x), Domain.GreaterThan(1.5));
            M.Constraint("q", Expr.Vstack(t, x), Domain.InQCone());
            M.Objective(ObjectiveSense.Minimize, Expr.Sum(t));
            return M;
        }

        /// <summary>
        /// VAR puts columns 0 and 1 in a free cone and the integer columns 2 and 3 in L+, so x
        /// &gt;= 0 needs no row; BCOORD shifts row 0 by -1.5 and row 4, column 0 alone, by -1 to
        /// fix it to 1.
        /// </summary>
        const string Cbf =
            "VER\n3\n\nOBJSENSE\nMIN\n\n" +
            "VAR\n4 2\nF 2\nL+ 2\n\n" +
            "INT\n2\n2\n3\n\n" +
            "CON\n5 3\nL+ 1\nQ 3\nL= 1\n\n" +
            "OBJACOORD\n1\n1 1\n\n" +
            "ACOORD\n6\n0 2 1\n0 3 1\n1 1 1\n2 2 1\n3 3 1\n4 0 1\n\n" +
            "BCOORD\n2\n0 -1.5\n4 -1\n\n";

        [Fact]
        public void WritesConicBenchmarkFormatToFileAndStream()
        {
            using (Model M = Micp())
            {
                // A unique name keeps parallel runs from sharing the file, and finally deletes it
                // even when the comparison fails.
                string file = Path.Combine(Path.GetTempPath(), "h10-" + Guid.NewGuid() + ".cbf");
                try
                {
                    M.WriteTask(file);
                    Assert.Equal(Cbf, File.ReadAllText(file));
                }
                finally { File.Delete(file); }
                MemoryStream ms = new MemoryStream();
                M.WriteTaskStream("cbf", ms);
                // The stream must still be writable after writing, so the writer leaves it open.
                Assert.True(ms.CanWrite);
                Assert.Equal(Cbf, Encoding.UTF8.GetString(ms.ToArray()));
            }
        }

        [Fact]
        public void UnwrittenFormatsRaiseUnexpectedError()
        {
            using (Model M = Micp())
            {
                string file = Path.Combine(Path.GetTempPath(), "h10-" + Guid.NewGuid() + ".mps");
                Assert.Throws<UnexpectedError>(() => M.WriteTask(file));
                // A failed write must not leave a partial file.
                Assert.False(File.Exists(file));
                Assert.Throws<UnexpectedError>(() => M.WriteTaskStream("mps", new MemoryStream()));
            }
        }
    }
}
