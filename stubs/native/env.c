/* Environment half of the stand-in for the native optimizer library (it is not the maker's library):
 * environment and its streams, response codes, version, a licence stand-in that grants nothing, and
 * dense (BLAS/LAPACK, column-major) and sparse (own left-looking Cholesky) linear algebra. */
#include "task.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>

/* Fortran BLAS/LAPACK; the trailing size_t arguments are the hidden lengths of the character arguments */
extern void daxpy_(const int *n, const double *a, const double *x, const int *incx, double *y, const int *incy);
extern double ddot_(const int *n, const double *x, const int *incx, const double *y, const int *incy);
extern void dgemv_(const char *t, const int *m, const int *n, const double *alpha, const double *a, const int *lda,
                   const double *x, const int *incx, const double *beta, double *y, const int *incy, size_t);
extern void dgemm_(const char *ta, const char *tb, const int *m, const int *n, const int *k, const double *alpha,
                   const double *a, const int *lda, const double *b, const int *ldb, const double *beta,
                   double *c, const int *ldc, size_t, size_t);
extern void dsyrk_(const char *uplo, const char *t, const int *n, const int *k, const double *alpha,
                   const double *a, const int *lda, const double *beta, double *c, const int *ldc, size_t, size_t);
extern void dpotrf_(const char *uplo, const int *n, double *a, const int *lda, int *info, size_t);
extern void dsyevd_(const char *jobz, const char *uplo, const int *n, double *a, const int *lda, double *w,
                    double *work, const int *lwork, int *iwork, const int *liwork, int *info, size_t, size_t);

static stub_env defenv;   /* licence and stream record used when env is NULL */
#define ENV(e) ((e) ? (stub_env *)(e) : &defenv)
static const int one = 1;

void env_msg(stub_env *e, int which, const char *fmt, ...)
{
  if (!e || which < 0 || which > 3 || (!e->sfunc[which] && !e->sfile[which])) return;
  char buf[1024], *s = buf;
  va_list ap; va_start(ap, fmt);
  int len = vsnprintf(buf, sizeof buf, fmt, ap);
  va_end(ap);
  if (len >= (int)sizeof buf && (s = malloc(len + 1))) { va_start(ap, fmt); vsnprintf(s, len + 1, fmt, ap); va_end(ap); }
  if (!s) s = buf;
  if (e->sfunc[which]) e->sfunc[which](e->shandle[which], s);
  if (e->sfile[which]) { fputs(s, e->sfile[which]); fflush(e->sfile[which]); }
  if (s != buf) free(s);
}

EXPORT int32_t MSK_XX_makeenv(void **env, const char *dbgfile)
{
  if (!env) return RES_ERR_NULL_POINTER;
  return (*env = calloc(1, sizeof(stub_env))) ? RES_OK : RES_ERR_OUT_OF_MEMORY;
}

EXPORT int32_t MSK_XX_deleteenv(void **env)
{
  if (!env) return RES_ERR_NULL_POINTER;
  stub_env *e = *env;
  if (!e) return RES_OK;
  for (int i = 0; i < 4; i++) if (e->sfile[i]) fclose(e->sfile[i]);
  free(e->licpath); free(e);
  *env = NULL;
  return RES_OK;
}

EXPORT void MSK_XX_freeenv(void *env, void *mem) { free(mem); }

EXPORT int32_t MSK_XX_getresponseclass(int32_t r, int32_t *rc)
{
  if (!rc) return RES_ERR_NULL_POINTER;
  *rc = r == 0 ? 0 : r >= 50 && r <= 999 ? 1 : r >= 10000 && r <= 10999 ? 2 : 3;
  return RES_OK;
}

EXPORT int32_t MSK_XX_linkfunctoenvstream(void *env, int32_t whichstream, void *handle, MSKstreamfunc func)
{
  if (whichstream < 0 || whichstream > 3) return RES_ERR_ARGUMENT;
  ENV(env)->sfunc[whichstream] = func; ENV(env)->shandle[whichstream] = handle;
  return RES_OK;
}

EXPORT int32_t MSK_XX_unlinkfuncfromenvstream(void *env, int32_t whichstream)
{
  return MSK_XX_linkfunctoenvstream(env, whichstream, NULL, NULL);
}

EXPORT int32_t MSK_XX_linkfiletoenvstream(void *env, int32_t whichstream, const char *filename, int32_t append)
{
  if (whichstream < 0 || whichstream > 3) return RES_ERR_ARGUMENT;
  if (!filename) return RES_ERR_NULL_POINTER;
  FILE *f = fopen(filename, append ? "a" : "w");
  if (!f) return RES_ERR_FILE_OPEN;
  stub_env *e = ENV(env);
  if (e->sfile[whichstream]) fclose(e->sfile[whichstream]);
  e->sfile[whichstream] = f;
  return RES_OK;
}

/* ---- response codes ---- */
static const struct { int32_t code; const char *name, *desc; } codes[] = {
  {RES_OK, "OK", "No error occurred."},
  {RES_ERR_UNKNOWN, "ERR_UNKNOWN", "Unknown error."},
  {RES_ERR_NULL_TASK, "ERR_NULL_TASK", "The task is NULL."},
  {RES_ERR_NULL_POINTER, "ERR_NULL_POINTER", "An argument is a NULL pointer."},
  {RES_ERR_INDEX, "ERR_INDEX", "An index is out of range."},
  {RES_ERR_INDEX_VAR, "ERR_INDEX_VAR", "A variable index is out of range."},
  {RES_ERR_INDEX_CON, "ERR_INDEX_CON", "A constraint index is out of range."},
  {RES_ERR_INDEX_BARVAR, "ERR_INDEX_BARVAR", "A semidefinite variable index is out of range."},
  {RES_ERR_INDEX_AFE, "ERR_INDEX_AFE", "An affine expression index is out of range."},
  {RES_ERR_INDEX_ACC, "ERR_INDEX_ACC", "An affine conic constraint index is out of range."},
  {RES_ERR_INDEX_DJC, "ERR_INDEX_DJC", "A disjunctive constraint index is out of range."},
  {RES_ERR_INDEX_DOMAIN, "ERR_INDEX_DOMAIN", "A domain index is out of range."},
  {RES_ERR_INDEX_SYMMAT, "ERR_INDEX_SYMMAT", "A symmetric matrix index is out of range."},
  {RES_ERR_INDEX_PARAM, "ERR_INDEX_PARAM", "A parameter index is out of range."},
  {RES_ERR_INDEX_INF, "ERR_INDEX_INF", "An information item index is out of range."},
  {RES_ERR_INDEX_SOLTYPE, "ERR_INDEX_SOLTYPE", "The solution type is invalid."},
  {RES_ERR_ARGUMENT, "ERR_ARGUMENT", "An argument is invalid."},
  {RES_ERR_ARRAY_TOO_SMALL, "ERR_ARRAY_TOO_SMALL", "An array is too small."},
  {RES_ERR_DIMENSION, "ERR_DIMENSION", "A dimension is invalid."},
  {RES_ERR_DOMAIN_PARAM, "ERR_DOMAIN_PARAM", "A domain parameter is invalid."},
  {RES_ERR_SYMMAT_ENTRY, "ERR_SYMMAT_ENTRY", "A symmetric matrix entry is not in the lower triangle."},
  {RES_ERR_BOUND_KEY, "ERR_BOUND_KEY", "A bound key is invalid."},
  {RES_ERR_PARAM_NAME, "ERR_PARAM_NAME", "The parameter name is not known."},
  {RES_ERR_PARAM_VALUE, "ERR_PARAM_VALUE", "The parameter value is invalid."},
  {RES_ERR_PARAM_TYPE, "ERR_PARAM_TYPE", "The parameter has another type."},
  {RES_ERR_SOLUTION_UNDEFINED, "ERR_SOLUTION_UNDEFINED", "The solution is not defined."},
  {RES_ERR_FILE_OPEN, "ERR_FILE_OPEN", "A file could not be opened."},
  {RES_ERR_FILE_WRITE, "ERR_FILE_WRITE", "A file could not be written."},
  {RES_ERR_WRITE_CALLBACK, "ERR_WRITE_CALLBACK", "The write callback failed."},
  {RES_ERR_UNSUPPORTED_FORMAT, "ERR_UNSUPPORTED_FORMAT", "The file format is not supported."},
  {RES_ERR_UNSUPPORTED_COMPRESSION, "ERR_UNSUPPORTED_COMPRESSION", "The compression type is not supported."},
  {RES_ERR_REMOTE_UNSUPPORTED, "ERR_REMOTE_UNSUPPORTED", "Remote optimization is not supported."},
  {RES_ERR_LICENSE, "ERR_LICENSE", "No licence is available."},
  {RES_ERR_OUT_OF_MEMORY, "ERR_OUT_OF_MEMORY", "Out of memory."},
  {RES_ERR_NOT_POSDEF, "ERR_NOT_POSDEF", "The matrix is not positive definite."},
  {RES_ERR_NUMERICAL, "ERR_NUMERICAL", "A numerical routine failed."},
  {RES_ERR_INTERNAL, "ERR_INTERNAL", "Internal error."},
  {RES_TRM_MAX_ITERATIONS, "TRM_MAX_ITERATIONS", "The iteration limit was reached."},
  {RES_TRM_MAX_TIME, "TRM_MAX_TIME", "The time limit was reached."},
  {RES_TRM_USER_CALLBACK, "TRM_USER_CALLBACK", "The user callback asked to stop."},
  {RES_TRM_STALL, "TRM_STALL", "The optimizer stalled."},
  {RES_TRM_LOST_RACE, "TRM_LOST_RACE", "Another task finished first."},
  {RES_TRM_NUMERICAL_PROBLEM, "TRM_NUMERICAL_PROBLEM", "The optimizer met numerical problems."},
  {RES_TRM_MIO_NUM_RELAXS, "TRM_MIO_NUM_RELAXS", "The relaxation limit was reached."},
  {RES_TRM_MIO_NUM_BRANCHES, "TRM_MIO_NUM_BRANCHES", "The branch limit was reached."},
};

EXPORT int32_t MSK_XX_getcodedesc(int32_t code, char *symname, char *str)
{
  for (size_t i = 0; i < sizeof codes / sizeof codes[0]; i++)
    if (codes[i].code == code) {
      if (symname) snprintf(symname, 1024, "MSK_RES_%s", codes[i].name);
      if (str) snprintf(str, 1024, "%s", codes[i].desc);
      return RES_OK;
    }
  return RES_ERR_INDEX;
}

EXPORT int32_t MSK_XX_getversion(int32_t *major, int32_t *minor, int32_t *revision)
{
  if (!major || !minor || !revision) return RES_ERR_NULL_POINTER;
  *major = 10; *minor = 0; *revision = 0;
  return RES_OK;
}

EXPORT int32_t MSK_XX_getbuildinfo(char *buildstate, char *builddate)
{
  if (buildstate) snprintf(buildstate, 1024, "stand-in");
  if (builddate) snprintf(builddate, 1024, "%s %s", __DATE__, __TIME__);
  return RES_OK;
}

EXPORT int32_t MSK_XX_echointro(void *env, int32_t longver)
{
  env_msg(env, STREAM_LOG, "Stand-in optimizer library version 10.0.0 (not the original native library)\n");
  if (longver) env_msg(env, STREAM_LOG, "Build: stand-in, %s %s; own conic solver, dense algebra by BLAS/LAPACK\n", __DATE__, __TIME__);
  return RES_OK;
}

/* ---- licence stand-in: no licence server, a checkout is always refused ---- */
EXPORT int32_t MSK_XX_checkoutlicense(void *env, int32_t feature) { return RES_ERR_LICENSE; }
EXPORT int32_t MSK_XX_expirylicenses(void *env, int64_t *expiry) { return RES_ERR_LICENSE; }
EXPORT int32_t MSK_XX_checkinlicense(void *env, int32_t feature) { return RES_OK; }
EXPORT int32_t MSK_XX_checkinall(void *env) { return RES_OK; }
EXPORT int32_t MSK_XX_resetexpirylicenses(void *env) { return RES_OK; }
EXPORT int32_t MSK_XX_licensecleanup(void) { return RES_OK; }
EXPORT int32_t MSK_XX_putlicensedebug(void *env, int32_t licdebug) { ENV(env)->licdebug = licdebug; return RES_OK; }
EXPORT int32_t MSK_XX_putlicensewait(void *env, int32_t licwait) { ENV(env)->licwait = licwait; return RES_OK; }

EXPORT int32_t MSK_XX_putlicensecode(void *env, const int32_t *code)
{
  stub_env *e = ENV(env);
  if ((e->hasliccode = code != NULL)) memcpy(e->liccode, code, sizeof e->liccode);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putlicensepath(void *env, const char *licensepath)
{
  stub_env *e = ENV(env);
  free(e->licpath);
  e->licpath = licensepath ? strdup(licensepath) : NULL;
  return RES_OK;
}

/* ---- dense linear algebra, column-major; transpose: no=0, yes=1; uplo: lo=0, up=1 ---- */
EXPORT int32_t MSK_XX_axpy(void *env, int32_t n, double alpha, const double *x, double *y)
{
  if (n < 0) return RES_ERR_ARGUMENT;
  if (!x || !y) return RES_ERR_NULL_POINTER;
  daxpy_(&n, &alpha, x, &one, y, &one);
  return RES_OK;
}

EXPORT int32_t MSK_XX_dot(void *env, int32_t n, const double *x, const double *y, double *xty)
{
  if (n < 0) return RES_ERR_ARGUMENT;
  if (!x || !y || !xty) return RES_ERR_NULL_POINTER;
  *xty = n ? ddot_(&n, x, &one, y, &one) : 0.0;
  return RES_OK;
}

#define LD(v) ((v) > 1 ? (v) : 1)

EXPORT int32_t MSK_XX_gemv(void *env, int32_t transa, int32_t m, int32_t n, double alpha, const double *a,
                           const double *x, double beta, double *y)
{
  if (m < 0 || n < 0) return RES_ERR_ARGUMENT;
  if (!a || !x || !y) return RES_ERR_NULL_POINTER;
  int lda = LD(m);
  dgemv_(transa ? "T" : "N", &m, &n, &alpha, a, &lda, x, &one, &beta, y, &one, 1);
  return RES_OK;
}

EXPORT int32_t MSK_XX_gemm(void *env, int32_t transa, int32_t transb, int32_t m, int32_t n, int32_t k,
                           double alpha, const double *a, const double *b, double beta, double *c)
{
  if (m < 0 || n < 0 || k < 0) return RES_ERR_ARGUMENT;
  if (!a || !b || !c) return RES_ERR_NULL_POINTER;
  int lda = LD(transa ? k : m), ldb = LD(transb ? n : k), ldc = LD(m);
  dgemm_(transa ? "T" : "N", transb ? "T" : "N", &m, &n, &k, &alpha, a, &lda, b, &ldb, &beta, c, &ldc, 1, 1);
  return RES_OK;
}

EXPORT int32_t MSK_XX_syrk(void *env, int32_t uplo, int32_t trans, int32_t n, int32_t k, double alpha,
                           const double *a, double beta, double *c)
{
  if (n < 0 || k < 0) return RES_ERR_ARGUMENT;
  if (!a || !c) return RES_ERR_NULL_POINTER;
  int lda = LD(trans ? k : n), ldc = LD(n);
  dsyrk_(uplo ? "U" : "L", trans ? "T" : "N", &n, &k, &alpha, a, &lda, &beta, c, &ldc, 1, 1);
  return RES_OK;
}

EXPORT int32_t MSK_XX_potrf(void *env, int32_t uplo, int32_t n, double *a)
{
  if (n < 0) return RES_ERR_ARGUMENT;
  if (!a) return RES_ERR_NULL_POINTER;
  int lda = LD(n), info = 0;
  dpotrf_(uplo ? "U" : "L", &n, a, &lda, &info, 1);
  return info > 0 ? RES_ERR_NOT_POSDEF : info < 0 ? RES_ERR_ARGUMENT : RES_OK;
}

/* eigenvalues (ascending) of the symmetric matrix in the uplo triangle of a; a gets the eigenvectors if vec */
static int32_t eig(int32_t uplo, int32_t n, double *a, double *w, int vec)
{
  if (n < 0) return RES_ERR_ARGUMENT;
  if (!a || !w) return RES_ERR_NULL_POINTER;
  if (n == 0) return RES_OK;
  int lda = n, info = 0, lwork = -1, liwork = -1, iw;
  double wq;
  const char *jobz = vec ? "V" : "N", *ul = uplo ? "U" : "L";
  dsyevd_(jobz, ul, &n, a, &lda, w, &wq, &lwork, &iw, &liwork, &info, 1, 1);
  lwork = (int)wq; liwork = iw;
  double *work = malloc(sizeof(double) * lwork); int *iwork = malloc(sizeof(int) * liwork);
  if (!work || !iwork) info = -1000;
  else dsyevd_(jobz, ul, &n, a, &lda, w, work, &lwork, iwork, &liwork, &info, 1, 1);
  free(work); free(iwork);
  return info == -1000 ? RES_ERR_OUT_OF_MEMORY : info ? RES_ERR_NUMERICAL : RES_OK;
}

EXPORT int32_t MSK_XX_syeig(void *env, int32_t uplo, int32_t n, const double *a, double *w)
{
  if (n < 0) return RES_ERR_ARGUMENT;
  if (!a) return RES_ERR_NULL_POINTER;
  double *c = malloc(sizeof(double) * n * n + 1);
  if (!c) return RES_ERR_OUT_OF_MEMORY;
  memcpy(c, a, sizeof(double) * n * n);
  int32_t r = eig(uplo, n, c, w, 0);
  free(c);
  return r;
}

EXPORT int32_t MSK_XX_syevd(void *env, int32_t uplo, int32_t n, double *a, double *w) { return eig(uplo, n, a, w, 1); }

/* ---- sparse Cholesky, left-looking, identity order: L*L' = A + diag(delta) ----
 * A is given by columns, lower triangle (entries above the diagonal are ignored, duplicates summed).
 * A pivot below tolsingular is raised to tolsingular and the amount added is reported in diag. */
EXPORT int32_t MSK_XX_computesparsecholesky(void *env, int32_t numthreads, int32_t ordermethod, double tolsingular,
        int32_t n, const int32_t *anzc, const int64_t *aptrc, const int32_t *asubc, const double *avalc,
        int32_t **perm, double **diag, int32_t **lnzc, int64_t **lptrc, int64_t *lensubnval,
        int32_t **lsubc, double **lvalc)
{
  if (n < 0) return RES_ERR_ARGUMENT;
  if (!perm || !diag || !lnzc || !lptrc || !lensubnval || !lsubc || !lvalc || (n && (!anzc || !aptrc))) return RES_ERR_NULL_POINTER;
  for (int32_t j = 0; j < n; j++) {
    if (anzc[j] < 0 || aptrc[j] < 0 || (anzc[j] && (!asubc || !avalc))) return RES_ERR_ARGUMENT;
    for (int64_t p = aptrc[j]; p < aptrc[j] + anzc[j]; p++) if (asubc[p] < 0 || asubc[p] >= n) return RES_ERR_INDEX;
  }
  size_t nn = n ? n : 1;
  int64_t cap = 2 * (int64_t)nn, nz = 0;
  int32_t *pm = malloc(sizeof(int32_t) * nn), *cnt = malloc(sizeof(int32_t) * nn), *sub = malloc(sizeof(int32_t) * cap);
  int32_t *head = malloc(sizeof(int32_t) * nn), *link = malloc(sizeof(int32_t) * nn);
  int64_t *ptr = malloc(sizeof(int64_t) * nn), *pos = malloc(sizeof(int64_t) * nn);
  double *dg = malloc(sizeof(double) * nn), *val = malloc(sizeof(double) * cap), *x = calloc(nn, sizeof(double));
  int32_t r = pm && cnt && sub && head && link && ptr && pos && dg && val && x ? RES_OK : RES_ERR_OUT_OF_MEMORY;
  for (int32_t j = 0; j < n; j++) head[j] = -1;
  for (int32_t j = 0; j < n && r == RES_OK; j++) {
    for (int64_t p = aptrc[j]; p < aptrc[j] + anzc[j]; p++) if (asubc[p] >= j) x[asubc[p]] += avalc[p];
    /* subtract L(j:n,k)*L(j,k) for every earlier column k with L(j,k) != 0 */
    for (int32_t k = head[j], next; k >= 0; k = next) {
      next = link[k];
      double ljk = val[pos[k]];
      for (int64_t p = pos[k]; p < ptr[k] + cnt[k]; p++) x[sub[p]] -= ljk * val[p];
      if (++pos[k] < ptr[k] + cnt[k]) { int32_t i = sub[pos[k]]; link[k] = head[i]; head[i] = k; }
    }
    double d = x[j]; x[j] = 0; dg[j] = 0; pm[j] = j;
    if (d < tolsingular) { dg[j] = tolsingular - d; d = tolsingular; }
    if (!(d > 0)) { r = RES_ERR_NOT_POSDEF; break; }
    if (nz + n - j > cap) {
      cap = 2 * cap + n - j;
      int32_t *s2 = realloc(sub, sizeof(int32_t) * cap); if (s2) sub = s2;
      double *v2 = realloc(val, sizeof(double) * cap); if (v2) val = v2;
      if (!s2 || !v2) { r = RES_ERR_OUT_OF_MEMORY; break; }
    }
    double ljj = sqrt(d);
    ptr[j] = nz; sub[nz] = j; val[nz++] = ljj;
    for (int32_t i = j + 1; i < n; i++) if (x[i] != 0) { sub[nz] = i; val[nz++] = x[i] / ljj; x[i] = 0; }
    cnt[j] = (int32_t)(nz - ptr[j]);
    pos[j] = ptr[j] + 1;
    if (cnt[j] > 1) { int32_t i = sub[pos[j]]; link[j] = head[i]; head[i] = j; }
  }
  free(head); free(link); free(pos); free(x);
  if (r != RES_OK) { free(pm); free(dg); free(cnt); free(ptr); free(sub); free(val); return r; }
  *perm = pm; *diag = dg; *lnzc = cnt; *lptrc = ptr; *lensubnval = nz; *lsubc = sub; *lvalc = val;
  return RES_OK;
}

/* solves L*x = b (transposed = 0) or L'*x = b in place; L by columns with the diagonal first */
EXPORT int32_t MSK_XX_sparsetriangularsolvedense(void *env, int32_t transposed, int32_t n, const int32_t *lnzc,
        const int64_t *lptrc, int64_t lensubnval, const int32_t *lsubc, const double *lvalc, double *b)
{
  if (n < 0) return RES_ERR_ARGUMENT;
  if (n && (!lnzc || !lptrc || !lsubc || !lvalc || !b)) return RES_ERR_NULL_POINTER;
  for (int32_t j = 0; j < n; j++) {
    if (lnzc[j] < 1 || lptrc[j] < 0 || lptrc[j] + lnzc[j] > lensubnval || lsubc[lptrc[j]] != j || lvalc[lptrc[j]] == 0)
      return RES_ERR_ARGUMENT;
    for (int64_t p = lptrc[j] + 1; p < lptrc[j] + lnzc[j]; p++) if (lsubc[p] <= j || lsubc[p] >= n) return RES_ERR_INDEX;
  }
  if (!transposed)
    for (int32_t j = 0; j < n; j++) {
      b[j] /= lvalc[lptrc[j]];
      for (int64_t p = lptrc[j] + 1; p < lptrc[j] + lnzc[j]; p++) b[lsubc[p]] -= lvalc[p] * b[j];
    }
  else
    for (int32_t j = n - 1; j >= 0; j--) {
      for (int64_t p = lptrc[j] + 1; p < lptrc[j] + lnzc[j]; p++) b[j] -= lvalc[p] * b[lsubc[p]];
      b[j] /= lvalc[lptrc[j]];
    }
  return RES_OK;
}
