/*
 * Checks Env's dense and sparse linear-algebra routines, licence calls and static queries on small
 * matrices whose results can be worked out by hand. Every matrix is stored column-major, so entry
 * (i, j) of an m-row matrix sits at index i + j*m, and each expected array follows that layout.
 * Each test using instance routines owns its Env through a using declaration, while the version
 * and code queries are static.
 */
namespace evnerel.Tests
{
  using System;
  using Xunit;

  public class EnvTests
  {
    // A = [1 2 3; 4 5 6] column-major
    static readonly double[] A = { 1, 4, 2, 5, 3, 6 };
    /// <summary>
    /// An absolute tolerance of 1e-12, passed as the element comparer wherever a square root or an
    /// eigen step keeps results from being exact.
    /// </summary>
    static readonly Func<double, double, bool> Near = (x, y) => Math.Abs(x - y) < 1e-12;

    [Fact]
    public void BlasProducts()
    {
      using var env = new Env();
      // B = [1 0; 0 1; 1 1]; A*B = [4 5; 10 11]; the same with A given transposed (3x2 storage)
      double[] b = { 1, 0, 1, 0, 1, 1 }, c = new double[4];
      env.gemm(transpose.no, transpose.no, 2, 2, 3, 1.0, A, b, 0.0, c);
      Assert.Equal(new double[] { 4, 10, 5, 11 }, c);
      // Storage {1..6} read as a 3x2 column-major matrix is [1 4; 2 5; 3 6], whose transpose is A,
      // and beta 1.0 adds the product to the previous c, doubling each entry.
      env.gemm(transpose.yes, transpose.no, 2, 2, 3, 1.0, new double[] { 1, 2, 3, 4, 5, 6 }, b, 1.0, c);
      Assert.Equal(new double[] { 8, 20, 10, 22 }, c);

      double[] y = { 1, 1 }, yt = new double[3];
      // y = 2*A*(1,1,1) + y = 2*(6, 15) + (1, 1) = (13, 31); the next call has beta 0, so yt's
      // earlier contents do not matter.
      env.gemv(transpose.no, 2, 3, 2.0, A, new double[] { 1, 1, 1 }, 1.0, y);
      Assert.Equal(new double[] { 13, 31 }, y);
      env.gemv(transpose.yes, 2, 3, 1.0, A, new double[] { 1, 1 }, 0.0, yt);
      Assert.Equal(new double[] { 5, 7, 9 }, yt);

      // A*A' = [14 32; 32 77]; only the lower triangle is written
      double[] s = { -1, -1, -1, -1 };
      env.syrk(uplo.lo, transpose.no, 2, 3, 1.0, A, 0.0, s);
      Assert.Equal(new double[] { 14, 32, -1, 77 }, s);

      env.axpy(2, 2.0, new double[] { 1, 2 }, y);
      Assert.Equal(new double[] { 15, 35 }, y);
      // Only the first 3 entries of each array are used: 1*1 + 4*0 + 2*1 = 3.
      Assert.Equal(3.0, env.dot(3, A, b));
    }

    [Fact]
    public void CholeskyAndNotPositiveDefinite()
    {
      using var env = new Env();
      // [4 2; 2 3] = L L' with L = [2 0; 1 sqrt 2]; the upper entry (99) is left alone
      double[] a = { 4, 2, 99, 3 };
      env.potrf(uplo.lo, 2, a);
      Assert.Equal(new double[] { 2, 1, 99, Math.Sqrt(2) }, a, Near);
      // [1 2; 2 1] fails at the second pivot, since 1 - 2*2 = -3 < 0, so potrf throws instead of
      // returning a factor.
      var e = Assert.Throws<Error>(() => env.potrf(uplo.lo, 2, new double[] { 1, 2, 2, 1 }));
      Assert.Equal(rescode.err_not_posdef, e.Code);
    }

    [Fact]
    public void Eigenvalues()
    {
      using var env = new Env();
      // [2 1; 1 2] has eigenvalues 1 and 3; syeig reads only the lower triangle and keeps a
      double[] a = { 2, 1, 99, 2 };
      Assert.Equal(new double[] { 1, 3 }, env.syeig(uplo.lo, 2, a), Near);
      Assert.Equal(new double[] { 2, 1, 99, 2 }, a);
      // syevd reads the upper triangle and returns the eigenvectors: column 1 is (1,1)/sqrt 2 for 3
      double[] u = { 2, -7, 1, 2 };
      Assert.Equal(new double[] { 1, 3 }, env.syevd(uplo.up, 2, u), Near);
      // The eigenvector for 3 is column 1, held in u[2] and u[3]; their product is 1/2 whichever
      // sign is returned, so the check does not depend on sign.
      Assert.Equal(0.5, u[2] * u[3], 1e-12);
    }

    [Fact]
    public void SparseCholeskySolve()
    {
      using var env = new Env();
      // lower triangle of [4 2 0; 2 5 1; 0 1 3] by columns; A*(1,2,3) = (8,15,11)
      var (perm, diag, lnzc, lptrc, _, lsubc, lvalc) = env.computesparsecholesky(0, 0, 1e-10,
        new[] { 2, 2, 1 }, new long[] { 0, 2, 4 }, new[] { 0, 1, 1, 2, 2 }, new double[] { 4, 2, 5, 1, 3 });
      Assert.Equal(new[] { 0, 1, 2 }, perm);
      Assert.Equal(new double[3], diag);
      double[] x = { 8, 15, 11 };
      env.sparsetriangularsolvedense(transpose.no, lnzc, lptrc, lsubc, lvalc, x);
      env.sparsetriangularsolvedense(transpose.yes, lnzc, lptrc, lsubc, lvalc, x);
      Assert.Equal(new double[] { 1, 2, 3 }, x, Near);

      // [1 1; 1 1] is singular: the second pivot is raised to tolsingular and diag reports it
      var r = env.computesparsecholesky(0, 0, 1e-8, new[] { 2, 1 }, new long[] { 0, 2 }, new[] { 0, 1, 1 }, new double[] { 1, 1, 1 });
      // After the first pivot 1, the second is 1 - 1*1 = 0, below the 1e-8 threshold, so Item2,
      // the diag output, reports 1e-8 at that position.
      Assert.Equal(new double[] { 0, 1e-8 }, r.Item2, Near);
    }

    [Fact]
    public void LicenceCheckoutRefused()
    {
      using var env = new Env();
      Assert.Equal(rescode.err_license, Assert.Throws<Error>(() => env.checkoutlicense(feature.pts)).Code);
      Assert.Equal(rescode.err_license, Assert.Throws<Error>(() => env.expirylicenses()).Code);
    }

    [Fact]
    public void VersionBuildInfoAndCodeDescription()
    {
      var (major, minor, _) = Env.getversion();
      Assert.Equal((10, 0), (major, minor));
      Assert.NotEqual("", Env.getbuildinfo().Item1);
      var (sym, desc) = Env.getcodedesc(rescode.err_license);
      Assert.Equal("MSK_RES_ERR_LICENSE", sym);
      Assert.NotEqual("", desc);
      Assert.Equal(rescode.err_index, Assert.Throws<Error>(() => Env.getcodedesc((rescode)77)).Code);
    }

    [Fact]
    public void ShortArrayRejected()
    {
      using var env = new Env();
      // With m = n = 2 and k = 3, c needs m*n = 4 values; b's 6 values suffice, so the 3-element c
      // is what triggers the exception.
      Assert.Throws<ArrayLengthException>(() => env.gemm(transpose.no, transpose.no, 2, 2, 3, 1.0, A, new double[6], 0.0, new double[3]));
    }
  }
}
