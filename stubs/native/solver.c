/* Optimizer of the stand-in library (it is not the maker's library).  The task is brought to the form
 *   minimize q'z  subject to  M z + s = h,  s in K,   z = (x, svec X_0, svec X_1, ...)
 * (svec: lower triangle column by column, off-diagonals times sqrt 2, so <A,X> = svec(A)'svec(X)):
 *   lower bound l <= x_j   : -x_j + s = -l, s >= 0 (s = 0 when l = u);  upper bound x_j <= u : x_j + s = u, s >= 0
 *   rows r = A x + <barA,X> with their bounds lc/uc likewise
 *   ACC  F z + g - b in D  : -F z + s = g - b, s in D (rminus: rows negated, s >= 0; rquad: first two rows
 *                            mapped by T(a,b) = ((a+b)/sqrt 2, (a-b)/sqrt 2) onto a second-order cone; r: no rows)
 *   barvar X_j psd         : -svec X_j + s = 0, s in the PSD cone
 * and q = (c, svec C_j), negated for maximize.  The multipliers y in K* of the rows are the task's duals
 * (slx, sux, slc, suc, doty, bars; equality rows split by sign).  The form is solved by Douglas-Rachford
 * splitting (ADMM) of its homogeneous self-dual embedding with Ruiz equilibration and one dense Cholesky
 * factorization per solve; tau -> 0 yields the infeasibility certificates.  Dual cones are projected onto
 * through Moreau's identity P_K*(v) = v + P_K(-v).  Integer variables: best-bound branch-and-bound. */
#include "task.h"
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* LAPACK (Fortran symbols; the trailing size_t are the hidden lengths of the character arguments) */
void dpotrf_(const char *, const int *, double *, const int *, int *, size_t);
void dpotrs_(const char *, const int *, const int *, const double *, const int *, double *, const int *, int *, size_t);
void dsyevd_(const char *, const char *, const int *, double *, const int *, double *, double *, const int *,
             int *, const int *, int *, size_t, size_t);

#define SQ2 1.4142135623730951
#define INF(v) (fabs(v) >= 1e30)
enum { K_ZERO, K_NN, K_SOC, K_EXP, K_DEXP, K_POW, K_DPOW, K_PSD };   /* cone of s in a block of rows */
enum { ST_OPT, ST_PINF, ST_DINF, ST_MAXIT, ST_TIME, ST_USER };

typedef struct { int type; int64_t off, n, nl; double *beta; } cblk;
typedef struct {
  int64_t N, m, nblk;
  double *M, *h, *q;             /* m x N (row-major), m, N */
  char *zr;                      /* row lies in a zero cone */
  cblk *blk;
  double *Ad, *Fd;               /* dense rows of A and F including their barvar parts (numcon x N, numafe x N) */
  int64_t *barcol, *barrow, *vlo, *vup, *clo, *cup, *accrow;   /* first column/row of each item, or -1 */
  const double *vl, *vu;         /* variable bounds the form was built with */
  double sg, cfix;               /* -1 for maximize; objective constant */
  int lin;                       /* only zero and nonnegative cones */
} sform;

typedef struct { stub_task *t; double t0, tmax; int64_t maxit, iters; int stop; } ctl;

static double now(void) { struct timespec ts; clock_gettime(CLOCK_MONOTONIC, &ts); return ts.tv_sec + 1e-9 * ts.tv_nsec; }
static void *zal(size_t n) { void *p = calloc(n ? n : 1, 1); if (!p) abort(); return p; }
static double dot(const double *a, const double *b, int64_t n) { double s = 0; for (int64_t i = 0; i < n; i++) s += a[i] * b[i]; return s; }
static int cb(stub_task *t, int code) { return t->cbfunc && t->cbfunc(t, t->cbhandle, code, t->dinf, t->iinf, t->liinf); }
static int64_t tri(int64_t d) { return d * (d + 1) / 2; }

/* ---- projections ---- */
static void proj_soc(double *v, int64_t n)
{
  double a = sqrt(dot(v + 1, v + 1, n - 1));
  if (a <= v[0]) return;
  if (a <= -v[0]) { memset(v, 0, n * 8); return; }
  double t = (v[0] + a) / 2;
  v[0] = t;
  for (int64_t i = 1; i < n; i++) v[i] *= t / a;
}

/* exponential cone x0 >= x1 exp(x2/x1): with (t,s,r) = (x0,x1,x2) the projection minimizes |p - v|^2 subject to
 * r <= s log(t/s); for the multiplier mu, r = r0 - mu and (s,t) solve s - s0 + mu (log(s/t) + 1) = 0,
 * t^2 - t0 t - mu s = 0.  The constraint value at that point decreases in mu: bracket and solve for mu. */
static double exp_t(double t0, double mu, double s) { double q = sqrt(t0 * t0 + 4 * mu * s); return t0 >= 0 ? (t0 + q) / 2 : 2 * mu * s / (q - t0); }
static double exp_s(double s0, double t0, double mu, double s)
{
  /* F increases in x = log s: Newton in s, else Newton in x, else bisection in x, within the bracket [lo, hi] */
  double lo = -700, hi = 700, x = log(s > 1e-300 ? s : 1e-12);
  for (int k = 0; k < 200; k++) {
    double t = exp_t(t0, mu, s = exp(x)), F = s - s0 + mu * (x - log(t) + 1), d = s + mu * t / (2 * t - t0), xn;
    if (F == 0) break;
    if (F < 0) lo = x; else hi = x;
    xn = s - F * s / d > 0 ? log(s - F * s / d) : lo - 1;
    if (fabs(xn - x) <= 1e-15 * fmax(1, fabs(x))) break;
    if (!(xn > lo && xn < hi)) xn = x - F / d;
    if (!(xn > lo && xn < hi)) xn = (lo + hi) / 2;
    x = xn;
  }
  return exp(x);
}
static double exp_f(const double *v, double mu, double *s, double *t)
{
  *s = exp_s(v[1], v[0], mu, *s); *t = exp_t(v[0], mu, *s);
  return v[2] - mu - (*s > 0 ? *s * log(*t / *s) : 0);
}
static void proj_exp(double *v)
{
  double t0 = v[0], s0 = v[1], r0 = v[2];
  if ((s0 > 0 && s0 * exp(r0 / s0) <= t0) || (s0 == 0 && r0 <= 0 && t0 >= 0)) return;
  if ((r0 > 0 && r0 * exp(s0 / r0) <= -M_E * t0) || (r0 == 0 && s0 <= 0 && t0 <= 0)) { v[0] = v[1] = v[2] = 0; return; }
  if (r0 <= 0 && s0 <= 0) { v[0] = t0 > 0 ? t0 : 0; v[1] = 0; return; }
  /* Illinois regula falsi on [0, |v|] (the multiplier is at most the distance to 0 in K) */
  double nv = sqrt(dot(v, v, 3)), lo = 0, hi = nv, flo = HUGE_VAL, fhi, s = s0 > 1e-12 ? s0 : 1e-12, t, mu = hi, f;
  int side = 0;
  fhi = exp_f(v, hi, &s, &t);
  for (int k = 0; k < 300 && hi - lo > 1e-16 * nv; k++) {
    mu = flo == HUGE_VAL ? (lo + hi) / 2 : (lo * fhi - hi * flo) / (fhi - flo);
    if (!(mu > lo && mu < hi)) mu = (lo + hi) / 2;
    f = exp_f(v, mu, &s, &t);
    if (fabs(f) <= 1e-15 * nv) break;
    if (f > 0) { lo = mu; flo = f; if (side == 1) fhi /= 2; side = 1; }
    else { hi = mu; fhi = f; if (side == -1 && flo != HUGE_VAL) flo /= 2; side = -1; }
  }
  v[0] = t; v[1] = s; v[2] = r0 - mu;
}

/* power cone prod x_i^beta_i >= |z| (sum beta = 1): the projection has z = z0 r/|z0| and
 * x_i = (x0_i + sqrt(x0_i^2 + 4 beta_i r (|z0| - r)))/2 with prod x_i^beta_i = r, found by bisection on r */
static double pow_x(double x0, double c) { double q = sqrt(x0 * x0 + c); return x0 >= 0 ? (x0 + q) / 2 : c / (2 * (q - x0)); }
static double geo(const double *x, int64_t nl, const double *b, int dual)
{
  double s = 0;
  for (int64_t i = 0; i < nl; i++) { if (x[i] <= 0) return 0; s += b[i] * log(dual ? x[i] / b[i] : x[i]); }
  return exp(s);
}
static void proj_pow(double *v, int64_t n, int64_t nl, const double *b)
{
  double nz = sqrt(dot(v + nl, v + nl, n - nl)), w[nl > 0 ? nl : 1];
  int pos = 1, neg = 1;
  for (int64_t i = 0; i < nl; i++) { pos &= v[i] >= 0; neg &= v[i] <= 0; w[i] = -v[i]; }
  if (pos && geo(v, nl, b, 0) >= nz) return;
  if (neg && geo(w, nl, b, 1) >= nz) { memset(v, 0, n * 8); return; }
  double lo = 0, hi = nz, r = nz;
  for (int k = 0; k < 200 && hi - lo > 1e-16 * nz; k++) {
    r = (lo + hi) / 2;
    for (int64_t i = 0; i < nl; i++) w[i] = pow_x(v[i], 4 * b[i] * r * (nz - r));
    if (geo(w, nl, b, 0) > r) lo = r; else hi = r;
  }
  for (int64_t i = 0; i < nl; i++) v[i] = pow_x(v[i], 4 * b[i] * r * (nz - r));
  for (int64_t i = nl; i < n; i++) v[i] *= nz > 0 ? r / nz : 0;
}

static void proj_psd(double *v, int64_t n)
{
  int d = (int)((sqrt(8.0 * n + 1) - 1) / 2 + 0.5), lw = 1 + 6 * d + 2 * d * d, liw = 3 + 5 * d, info, neg = 0;
  if (d == 1) { if (v[0] < 0) v[0] = 0; return; }
  double *A = zal((d * d + d + lw) * 8), *e = A + d * d, *work = e + d;
  int *iw = zal(liw * sizeof(int));
  for (int l = 0, p = 0; l < d; l++) for (int k = l; k < d; k++, p++) A[k + l * d] = v[p] / (k == l ? 1 : SQ2);
  dsyevd_("V", "L", &d, A, &d, e, work, &lw, iw, &liw, &info, 1, 1);
  for (int i = 0; i < d; i++) neg += e[i] < 0;
  if (info == 0 && neg > 0)
    for (int l = 0, p = 0; l < d; l++) for (int k = l; k < d; k++, p++) {
      double s = 0;
      for (int i = 0; i < d; i++) if (e[i] > 0) s += e[i] * A[k + i * d] * A[l + i * d];
      v[p] = s * (k == l ? 1 : SQ2);
    }
  free(A); free(iw);
}

/* projects the multipliers of a block onto the dual of its cone */
static void proj_dual(const cblk *B, double *v)
{
  double w[B->type == K_EXP || B->type == K_POW ? B->n : 1];
  switch (B->type) {
  case K_NN: for (int64_t i = 0; i < B->n; i++) if (v[i] < 0) v[i] = 0; break;
  case K_SOC: proj_soc(v, B->n); break;
  case K_PSD: proj_psd(v, B->n); break;
  case K_DEXP: proj_exp(v); break;
  case K_DPOW: proj_pow(v, B->n, B->nl, B->beta); break;
  case K_EXP: case K_POW:
    for (int64_t i = 0; i < B->n; i++) w[i] = -v[i];
    if (B->type == K_EXP) proj_exp(w); else proj_pow(w, B->n, B->nl, B->beta);
    for (int64_t i = 0; i < B->n; i++) v[i] += w[i];
  }
}

/* ---- the standard form ---- */
static void addsvec(stub_task *t, const matsum *ms, double *dst, int64_t d)
{
  for (int64_t a = 0; a < ms->nterm; a++) {
    const symmat *S = &t->symmats[ms->mat[a]];
    for (int64_t e = 0; e < S->nz; e++) {
      int64_t k = S->subk[e], l = S->subl[e];
      dst[l * d - l * (l - 1) / 2 + k - l] += ms->w[a] * S->val[e] * (k == l ? 1 : SQ2);
    }
  }
}

/* appends k zero rows forming one cone block; returns the first */
static double *rows(sform *f, int64_t k, int type, int64_t nl, double *beta)
{
  cblk *B = &f->blk[f->nblk++];
  B->type = type; B->off = f->m; B->n = k; B->nl = nl; B->beta = beta;
  if (type == K_ZERO) memset(f->zr + f->m, 1, k);
  f->lin &= type <= K_NN;
  f->m += k;
  return f->M + (f->m - k) * f->N;
}

/* one side of a bound on the value of row a (length N): sign -1 for a lower bound l (h = -l), +1 for an upper bound */
static int64_t bndrow(sform *f, const double *a, double sign, double v, int zero)
{
  double *r = rows(f, 1, zero ? K_ZERO : K_NN, 0, NULL);
  for (int64_t j = 0; j < f->N; j++) r[j] = sign * a[j];
  f->h[f->m - 1] = sign * v;
  return f->m - 1;
}

static void build(stub_task *t, sform *f, const double *vl, const double *vu)
{
  int32_t n = t->numvar, mc = t->numcon;
  int64_t N = n, na = t->numafe;
  memset(f, 0, sizeof *f);
  f->barcol = zal((t->numbarvar + 1) * 8); f->barrow = zal((t->numbarvar + 1) * 8);
  for (int32_t j = 0; j < t->numbarvar; j++) { f->barcol[j] = N; N += tri(t->bardim[j]); }
  int64_t mmax = 2 * (int64_t)n + 2 * (int64_t)mc + tsk_accntot(t) + N - n;
  f->N = N; f->lin = 1; f->vl = vl; f->vu = vu; f->cfix = t->cfix; f->sg = t->sense == SENSE_MAX ? -1 : 1;
  f->M = zal(mmax * N * 8); f->h = zal(mmax * 8); f->zr = zal(mmax); f->blk = zal(mmax * sizeof(cblk));
  f->q = zal(N * 8); f->Ad = zal(mc * N * 8); f->Fd = zal(na * N * 8);
  f->vlo = zal(n * 8); f->vup = zal(n * 8); f->clo = zal(mc * 8); f->cup = zal(mc * 8); f->accrow = zal(t->numacc * 8);
  for (int32_t i = 0; i < mc; i++) for (int32_t e = 0; e < t->arows[i].nnz; e++) f->Ad[i * N + t->arows[i].sub[e]] += t->arows[i].val[e];
  for (int64_t i = 0; i < na; i++) for (int32_t e = 0; e < t->frows[i].nnz; e++) f->Fd[i * N + t->frows[i].sub[e]] += t->frows[i].val[e];
  for (int64_t e = 0; e < t->numbara; e++) { barentry *B = &t->bara[e]; addsvec(t, &B->m, f->Ad + B->i * N + f->barcol[B->j], t->bardim[B->j]); }
  for (int64_t e = 0; e < t->numbarf; e++) { barentry *B = &t->barf[e]; addsvec(t, &B->m, f->Fd + B->i * N + f->barcol[B->j], t->bardim[B->j]); }
  memcpy(f->q, t->c, n * 8);
  for (int64_t k = 0; k < t->numbarc; k++) addsvec(t, &t->barc[k], f->q + f->barcol[t->barcj[k]], t->bardim[t->barcj[k]]);
  for (int64_t j = 0; j < N; j++) f->q[j] *= f->sg;
  double *e = zal(N * 8);
  for (int32_t j = 0; j < n; j++) {
    int fx = vl[j] == vu[j];
    e[j] = 1;
    f->vlo[j] = INF(vl[j]) ? -1 : bndrow(f, e, -1, vl[j], fx);
    f->vup[j] = INF(vu[j]) || fx ? -1 : bndrow(f, e, 1, vu[j], 0);
    e[j] = 0;
  }
  free(e);
  for (int32_t i = 0; i < mc; i++) {
    double l = t->cbl[i], u = t->cbu[i];
    f->clo[i] = INF(l) ? -1 : bndrow(f, f->Ad + i * N, -1, l, l == u);
    f->cup[i] = INF(u) || l == u ? -1 : bndrow(f, f->Ad + i * N, 1, u, 0);
  }
  for (int64_t k = 0; k < t->numacc; k++) {
    acc *a = &t->accs[k];
    domain *D = &t->doms[a->dom];
    static const int ty[] = {-1, K_ZERO, K_NN, K_NN, K_SOC, K_SOC, K_EXP, K_DEXP, K_POW, K_DPOW, K_POW, K_DPOW, K_PSD};
    f->accrow[k] = -1;
    if (D->type == DOM_R || a->n == 0) continue;
    int64_t nl = D->type == DOM_PGEO || D->type == DOM_DGEO ? a->n - 1 : D->nleft;
    double *beta = NULL, sa = 0, sign = D->type == DOM_RMINUS ? 1 : -1;
    if (ty[D->type] == K_POW || ty[D->type] == K_DPOW) {
      beta = zal(nl * 8);
      for (int64_t i = 0; i < nl; i++) sa += (beta[i] = D->alpha ? D->alpha[i] : 1);
      for (int64_t i = 0; i < nl; i++) beta[i] /= sa;
    }
    double *r = rows(f, a->n, ty[D->type], nl, beta), *h = f->h + f->m - a->n;
    f->accrow[k] = f->m - a->n;
    for (int64_t i = 0; i < a->n; i++) {
      for (int64_t j = 0; j < N; j++) r[i * N + j] = sign * f->Fd[a->afe[i] * N + j];
      h[i] = -sign * (t->g[a->afe[i]] - a->b[i]);
    }
    if (D->type == DOM_RQUAD)
      for (int64_t j = 0; j <= N; j++) {
        double *p = j < N ? r + j : h, x0 = p[0], x1 = p[j < N ? N : 1];
        p[0] = (x0 + x1) / SQ2; p[j < N ? N : 1] = (x0 - x1) / SQ2;
      }
  }
  for (int32_t j = 0; j < t->numbarvar; j++) {
    int64_t nj = tri(t->bardim[j]);
    double *r = rows(f, nj, K_PSD, 0, NULL);
    f->barrow[j] = f->m - nj;
    for (int64_t p = 0; p < nj; p++) r[p * N + f->barcol[j] + p] = -1;
  }
}

static void sform_free(sform *f)
{
  for (int64_t b = 0; b < f->nblk; b++) free(f->blk[b].beta);
  free(f->M); free(f->h); free(f->q); free(f->zr); free(f->blk); free(f->Ad); free(f->Fd); free(f->barcol); free(f->barrow);
  free(f->vlo); free(f->vup); free(f->clo); free(f->cup); free(f->accrow);
}

/* ---- ADMM on the homogeneous self-dual embedding ----
 * u = (z, y, tau), Q = [0 M' q; -M 0 h; -q' -h' 0], R = diag(rx, ry, 1):
 *   ut = (R + Q)^-1 R w,  u = P_C(2 ut - w) with C = R^N x K* x R+,  w += alpha (u - ut),
 * and (s, kappa) = R (u + w - 2 ut) lies in K x R+.  Data are equilibrated (M -> D M E, h -> sh D h,
 * q -> sq E q); ry is adapted to balance the primal and dual residuals, the map w -> w + alpha (u - ut)
 * is Anderson-accelerated in the R-norm, in which it is nonexpansive. */
typedef struct { int64_t N, m; double *M, *ry, *G, rx; } kkt;

/* G = rx I + M' diag(1/ry) M and its Cholesky factor */
static void kfactor(kkt *k)
{
  int n = (int)k->N, info;
  memset(k->G, 0, k->N * k->N * 8);
  for (int64_t r = 0; r < k->m; r++) {
    double *a = k->M + r * k->N;
    for (int64_t i = 0; i < k->N; i++) if (a[i] != 0) for (int64_t j = i; j < k->N; j++) k->G[i * k->N + j] += a[i] * a[j] / k->ry[r];
  }
  for (int64_t j = 0; j < k->N; j++) k->G[j * k->N + j] += k->rx;
  if (n) dpotrf_("L", &n, k->G, &n, &info, 1);
}

/* solves [rx I, M'; -M, diag(ry)] (x, y) = (a, b) in place: v = (a, b) -> (x, y) */
static void ksolve(kkt *k, double *v)
{
  int n = (int)k->N, one = 1, info;
  int64_t N = k->N;
  for (int64_t r = 0; r < k->m; r++) for (int64_t j = 0; j < N; j++) v[j] -= k->M[r * N + j] * v[N + r] / k->ry[r];
  if (n) dpotrs_("L", &n, &one, k->G, &n, v, &n, &info, 1);
  for (int64_t r = 0; r < k->m; r++) v[N + r] = (v[N + r] + dot(k->M + r * N, v, N)) / k->ry[r];
}

static int admm(sform *f, ctl *c, double *z, double *y, double *s)
{
  enum { AAM = 10, AAF = 100 };
  stub_task *t = c->t;
  int64_t N = f->N, m = f->m, L = N + m + 1, it = 0;
  int st = -1, na = 0, pos = 0, have = 0, pend = 0, rej = 0, nrej = 0, code = f->lin ? 78 : 27, nscale = 0;
  const double alpha = 1.5, eps = 1e-8, epsi = 1e-8;
  double *D = zal(m * 8), *E = zal(N * 8), *hh = zal(m * 8), *qh = zal(N * 8), *g = zal((N + m) * 8);
  double *w = zal(L * 8), *ut = zal(L * 8), *u = zal(L * 8), *sv = zal(m * 8), *Mx = zal(m * 8), *Mty = zal(N * 8);
  double *rs = zal(m * 8), *cs = zal(N * 8), *dF = zal(AAM * L * 8), *dG = zal(AAM * L * 8), *f0 = zal(L * 8), *g0 = zal(L * 8);
  double *fc = zal(L * 8), *gc = zal(L * 8), *rw = zal(L * 8), H[AAM * AAM], ga[AAM], gnb = 0, sc = 1, rpa = 0, rda = 0;
  kkt K = {N, m, zal(m * N * 8), zal(m * 8), zal(N * N * 8), 1e-6};
  memcpy(K.M, f->M, m * N * 8);
  for (int64_t r = 0; r < m; r++) D[r] = 1;
  for (int64_t j = 0; j < N; j++) E[j] = 1;
  for (int pass = 0; pass < 25; pass++) {   /* Ruiz equilibration; rows of a non-separable cone share a factor */
    memset(rs, 0, m * 8); memset(cs, 0, N * 8);
    for (int64_t r = 0; r < m; r++) for (int64_t j = 0; j < N; j++) {
      double a = fabs(K.M[r * N + j]);
      rs[r] = fmax(rs[r], a); cs[j] = fmax(cs[j], a);
    }
    for (int64_t b = 0; b < f->nblk; b++) {
      cblk *B = &f->blk[b];
      double a = 0;
      for (int64_t r = B->off; r < B->off + B->n && B->type > K_NN; r++) a = fmax(a, rs[r]);
      for (int64_t r = B->off; r < B->off + B->n && B->type > K_NN; r++) rs[r] = a;
    }
    for (int64_t r = 0; r < m; r++) { rs[r] = rs[r] > 0 ? 1 / sqrt(rs[r]) : 1; D[r] *= rs[r]; }
    for (int64_t j = 0; j < N; j++) { cs[j] = cs[j] > 0 ? 1 / sqrt(cs[j]) : 1; E[j] *= cs[j]; }
    for (int64_t r = 0; r < m; r++) for (int64_t j = 0; j < N; j++) K.M[r * N + j] *= rs[r] * cs[j];
  }
  double nh = 0, nq = 0, nh0 = 0, nq0 = 0, sh, sq;
  for (int64_t r = 0; r < m; r++) { hh[r] = D[r] * f->h[r]; nh = fmax(nh, fabs(hh[r])); nh0 = fmax(nh0, fabs(f->h[r])); }
  for (int64_t j = 0; j < N; j++) { qh[j] = E[j] * f->q[j]; nq = fmax(nq, fabs(qh[j])); nq0 = fmax(nq0, fabs(f->q[j])); }
  sh = 1 / fmax(nh, 1e-4); sq = 1 / fmax(nq, 1e-4);
  for (int64_t r = 0; r < m; r++) hh[r] *= sh;
  for (int64_t j = 0; j < N; j++) qh[j] *= sq;
  double den = 0, tau = 1, kap = 0, qz = 0, hy = 0, pres = 0, dres = 0, pobj = 0, dobj = 0;
  w[L - 1] = 1;
  tsk_msg(t, STREAM_LOG, "ITE   PRIMAL OBJ       DUAL OBJ         PFEAS     DFEAS     TAU       KAPPA\n");
  while (st < 0) {
    if (it % 100 == 0 && !rej) {   /* (re)scale ry when the relative residuals drift apart, keeping u and v: w = u + R^-1 v */
      double r = it ? rpa / rda : 1;
      if (it == 0 || ((r > 9 || r < 1. / 9) && nscale < 40)) {
        sc = fmin(fmax(sc / pow(r, 0.125), 1e-6), 1e6); nscale++;
        for (int64_t i = 0; i < m; i++) {
          K.ry[i] = (f->zr[i] ? 1e-3 : 1) * sc;
          if (it) w[N + i] = u[N + i] + sv[i] / K.ry[i];
          rw[N + i] = sqrt(K.ry[i]);
        }
        for (int64_t j = 0; j < N; j++) rw[j] = sqrt(K.rx);
        rw[L - 1] = 1;
        if (it) { memcpy(w, u, N * 8); w[L - 1] = u[L - 1] + kap; }
        kfactor(&K);
        memcpy(g, qh, N * 8); memcpy(g + N, hh, m * 8);
        ksolve(&K, g);
        den = 1 + dot(qh, g, N) + dot(hh, g + N, m);
        na = have = pend = pos = 0;
      }
      rpa = rda = 0;
    }
    it++;
    for (int64_t j = 0; j < N; j++) ut[j] = K.rx * w[j];
    for (int64_t r = 0; r < m; r++) ut[N + r] = K.ry[r] * w[N + r];
    ksolve(&K, ut);
    tau = (w[L - 1] + dot(qh, ut, N) + dot(hh, ut + N, m)) / den;
    for (int64_t i = 0; i < N + m; i++) ut[i] -= tau * g[i];
    ut[L - 1] = tau;
    for (int64_t i = 0; i < L; i++) u[i] = 2 * ut[i] - w[i];
    for (int64_t b = 0; b < f->nblk; b++) proj_dual(&f->blk[b], u + N + f->blk[b].off);
    if (u[L - 1] < 0) u[L - 1] = 0;
    for (int64_t r = 0; r < m; r++) sv[r] = K.ry[r] * (u[N + r] + w[N + r] - 2 * ut[N + r]);
    kap = u[L - 1] + w[L - 1] - 2 * ut[L - 1];
    /* w <- f = w + alpha (u - ut), Anderson-accelerated (type II) in the R-norm (g = R^1/2 (f - w)); an
     * accelerated point whose residual |g| exceeds that of the point before is dropped for the plain step
     * from that point.  The embedding is homogeneous and each multiple of a solution, 0 and points with
     * tau = kappa = 0 included, is a fixed point that the acceleration may run into: steps that halve |w|
     * are not taken, and when tau and kappa vanish or after AAF drops the solve restarts from w = (0, 0, 1)
     * without acceleration (plain ADMM keeps away from such points). */
    double gn = 0, wn = 0, fn = 0;
    for (int64_t i = 0; i < L; i++) {
      fc[i] = w[i] + alpha * (u[i] - ut[i]); gc[i] = rw[i] * (fc[i] - w[i]);
      gn += gc[i] * gc[i]; wn += w[i] * w[i] * rw[i] * rw[i]; fn += fc[i] * fc[i] * rw[i] * rw[i];
    }
    rej = pend && gn > gnb;
    if (nrej < AAF && (u[L - 1] + kap < 1e-9 * sqrt(wn) || (rej && nrej == AAF - 1))) {
      memset(w, 0, L * 8); w[L - 1] = 1; nrej = AAF; rej = 1;
    } else if (rej) { memcpy(w, f0, L * 8); nrej++; }
    if (rej) na = have = pend = pos = 0;
    else {
      if (have) {
        for (int64_t i = 0; i < L; i++) { dF[pos * L + i] = fc[i] - f0[i]; dG[pos * L + i] = gc[i] - g0[i]; }
        pos = (pos + 1) % AAM; na += na < AAM;
      }
      memcpy(f0, fc, L * 8); memcpy(g0, gc, L * 8); memcpy(w, fc, L * 8);
      have = 1; gnb = gn; pend = 0;
      if (na > 0 && nrej < AAF) {   /* min |g - dG gamma|, w = f - dF gamma */
        int k = na, one = 1, info;
        double mx = 0;
        for (int a = 0; a < na; a++) {
          ga[a] = dot(dG + a * L, gc, L);
          for (int b = 0; b <= a; b++) H[a * na + b] = H[b * na + a] = dot(dG + a * L, dG + b * L, L);
          mx = fmax(mx, H[a * na + a]);
        }
        for (int a = 0; a < na; a++) H[a * na + a] += 1e-10 * mx + 1e-300;
        dpotrf_("L", &k, H, &k, &info, 1);
        if (!info) dpotrs_("L", &k, &one, H, &k, ga, &k, &info, 1);
        for (int a = 0; a < na; a++) info |= !isfinite(ga[a]);
        if (!info) {
          double an = 0;
          for (int a = 0; a < na; a++) for (int64_t i = 0; i < L; i++) w[i] -= ga[a] * dF[a * L + i];
          for (int64_t i = 0; i < L; i++) an += w[i] * w[i] * rw[i] * rw[i];
          if (4 * an < fn) memcpy(w, fc, L * 8); else pend = 1;
        }
      }
    }
    /* residuals of the unscaled problem */
    double nmx = 0, ns = 0, nmy = 0, nr = 0, nd = 0, nrh = 0;
    memset(Mty, 0, N * 8);
    for (int64_t r = 0; r < m; r++) {
      double a = 1 / (D[r] * sh);
      Mx[r] = dot(K.M + r * N, u, N);
      for (int64_t j = 0; j < N; j++) Mty[j] += K.M[r * N + j] * u[N + r];
      nmx = fmax(nmx, fabs(Mx[r]) * a); ns = fmax(ns, fabs(sv[r]) * a);
      nr = fmax(nr, fabs(Mx[r] + sv[r] - hh[r] * u[L - 1]) * a); nrh = fmax(nrh, fabs(Mx[r] + sv[r]) * a);
    }
    for (int64_t j = 0; j < N; j++) { double a = 1 / (E[j] * sq); nmy = fmax(nmy, fabs(Mty[j]) * a); nd = fmax(nd, fabs(Mty[j] + qh[j] * u[L - 1]) * a); }
    tau = u[L - 1];
    qz = dot(qh, u, N) / (sh * sq); hy = dot(hh, u + N, m) / (sh * sq);
    double tt = tau > 1e-300 ? tau : 1, rp, rd;
    pres = nr / tt; dres = nd / tt; pobj = qz / tt; dobj = -hy / tt;
    rp = pres / (1 + fmax(nh0, fmax(nmx, ns) / tt)); rd = dres / (1 + fmax(nq0, nmy / tt));
    rpa += rp; rda += rd;
    if (tau > 1e-300 && rp <= eps && rd <= eps && fabs(pobj - dobj) <= eps * (1 + fmax(fabs(pobj), fabs(dobj)))) st = ST_OPT;
    else if (hy < 0 && nmy <= -epsi * hy) st = ST_PINF;
    else if (qz < 0 && nrh <= -epsi * qz) st = ST_DINF;
    else if (it >= c->maxit) st = ST_MAXIT;
    else if (c->tmax > 0 && now() - c->t0 >= c->tmax) st = ST_TIME;
    t->iinf[16] = (int32_t)it;
    t->dinf[13] = f->sg * pobj + f->cfix; t->dinf[8] = f->sg * dobj + f->cfix;
    t->dinf[12] = pres; t->dinf[7] = dres; t->dinf[14] = t->dinf[35] = now() - c->t0;
    if (c->stop || cb(t, code) || cb(t, code == 78 ? 61 : 57)) { c->stop = 1; if (st < 0 || st >= ST_MAXIT) st = ST_USER; }
    if (it % 200 == 1 || st >= 0)
      tsk_msg(t, STREAM_LOG, "%-5lld %-+16.9e %-+16.9e %-9.2e %-9.2e %-9.2e %-9.2e\n", (long long)it, t->dinf[13], t->dinf[8], pres, dres, tau, kap);
  }
  c->iters += it;
  double zs = st == ST_DINF ? -qz : st == ST_PINF ? 0 : tau > 1e-300 ? tau : 1, ys = st == ST_PINF ? -hy : st == ST_DINF ? 0 : zs;
  for (int64_t j = 0; j < N; j++) z[j] = zs ? E[j] * u[j] / (sh * zs) : 0;
  for (int64_t r = 0; r < m; r++) { s[r] = zs ? sv[r] / (D[r] * sh * zs) : 0; y[r] = ys ? D[r] * u[N + r] / (sq * ys) : 0; }
  free(D); free(E); free(hh); free(qh); free(g); free(w); free(ut); free(u); free(sv); free(Mx); free(Mty); free(rs); free(cs);
  free(dF); free(dG); free(f0); free(g0); free(fc); free(gc); free(rw); free(K.M); free(K.ry); free(K.G);
  return st;
}

/* ---- solutions ---- */
/* fills S from the standard-form point: prim -> xx, xc, barx, pobj; dual -> slx..suc, doty, bars, dobj;
 * hom: a certificate (no objective constant, duals not negated for maximize) */
static void putsol(stub_task *t, sform *f, solution *S, double *z, const double *y, const double *s, int prim, int dual, int hom)
{
  int64_t N = f->N, o = 0;
  for (int32_t j = 0; j < t->numbarvar; j++) {   /* X from its (exactly psd) cone slack */
    int64_t d = t->bardim[j];
    for (int64_t l = 0, p = 0; l < d; l++) for (int64_t k = l; k < d; k++, p++, o++) {
      if (prim) { z[f->barcol[j] + p] = s[f->barrow[j] + p]; S->barx[o] = s[f->barrow[j] + p] / (k == l ? 1 : SQ2); }
      if (dual) S->bars[o] = (hom || f->sg > 0 ? 1 : -1) * y[f->barrow[j] + p] / (k == l ? 1 : SQ2);
    }
  }
  if (prim) {
    memcpy(S->xx, z, t->numvar * 8);
    for (int32_t i = 0; i < t->numcon; i++) S->xc[i] = dot(f->Ad + i * N, z, N);
    S->pobj = f->sg * dot(f->q, z, N) + (hom ? 0 : f->cfix);
  }
  if (!dual) return;
  double sg = hom ? 1 : f->sg, d = hom ? 0 : f->cfix;
  for (int pass = 0; pass < 2; pass++) {   /* variables, then constraints */
    int32_t n = pass ? t->numcon : t->numvar;
    int64_t *lo = pass ? f->clo : f->vlo, *up = pass ? f->cup : f->vup;
    double *sl = pass ? S->slc : S->slx, *su = pass ? S->suc : S->sux;
    const double *bl = pass ? t->cbl : f->vl, *bu = pass ? t->cbu : f->vu;
    for (int32_t j = 0; j < n; j++) {
      double a = lo[j] >= 0 ? y[lo[j]] : 0;
      sl[j] = lo[j] >= 0 && f->zr[lo[j]] && a < 0 ? 0 : sg * a;
      su[j] = up[j] >= 0 ? sg * y[up[j]] : lo[j] >= 0 && f->zr[lo[j]] && a < 0 ? -sg * a : 0;
      if (!INF(bl[j])) d += bl[j] * sl[j];
      if (!INF(bu[j])) d -= bu[j] * su[j];
    }
  }
  o = 0;
  for (int64_t k = 0; k < t->numacc; o += t->accs[k++].n) {
    acc *a = &t->accs[k];
    int type = t->doms[a->dom].type;
    double *v = S->doty + o;
    if (f->accrow[k] < 0) { memset(v, 0, a->n * 8); continue; }
    for (int64_t i = 0; i < a->n; i++) v[i] = (type == DOM_RMINUS ? -sg : sg) * y[f->accrow[k] + i];
    if (type == DOM_RQUAD) { double v0 = v[0]; v[0] = (v0 + v[1]) / SQ2; v[1] = (v0 - v[1]) / SQ2; }
    for (int64_t i = 0; i < a->n; i++) d -= v[i] * (t->g[a->afe[i]] - a->b[i]);
  }
  S->dobj = d;
}

static void setsta(solution *S, int32_t solsta, int32_t prosta) { S->solsta = solsta; S->prosta = prosta; }

static int32_t cont(stub_task *t, ctl *c)
{
  sform f;
  build(t, &f, t->vbl, t->vbu);
  tsk_msg(t, STREAM_LOG, "Problem: %d variables, %d constraints, %d barvars, %lld ACCs -> standard form %lld x %lld\n",
          t->numvar, t->numcon, t->numbarvar, (long long)t->numacc, (long long)f.m, (long long)f.N);
  double *z = zal(f.N * 8), *y = zal(f.m * 8), *s = zal(f.m * 8);
  int st = admm(&f, c, z, y, s);
  solution *S = &t->sol[SOL_ITR];
  tsk_sol_alloc(t, S);
  putsol(t, &f, S, z, y, s, st != ST_PINF, st != ST_DINF, st == ST_PINF || st == ST_DINF);
  if (st == ST_OPT) setsta(S, SOLSTA_OPTIMAL, PROSTA_PRIM_AND_DUAL_FEAS);
  else if (st == ST_PINF) setsta(S, SOLSTA_PRIM_INFEAS_CER, PROSTA_PRIM_INFEAS);
  else if (st == ST_DINF) setsta(S, SOLSTA_DUAL_INFEAS_CER, PROSTA_DUAL_INFEAS);
  else setsta(S, SOLSTA_UNKNOWN, PROSTA_UNKNOWN);
  t->dinf[93] = S->pobj; t->dinf[77] = S->dobj; t->iinf[103] = S->prosta; t->iinf[104] = S->solsta;
  free(z); free(y); free(s); sform_free(&f);
  return st == ST_MAXIT ? RES_TRM_MAX_ITERATIONS : st == ST_TIME ? RES_TRM_MAX_TIME : st == ST_USER ? RES_TRM_USER_CALLBACK : RES_OK;
}

/* ---- branch-and-bound ---- */
typedef struct { double *lo, *up, bound; } node;

static node mknode(const double *lo, const double *up, int32_t n, double bound)
{
  node P = {zal(n * 8), zal(n * 8), bound};
  memcpy(P.lo, lo, n * 8); memcpy(P.up, up, n * 8);
  return P;
}

static int32_t bnb(stub_task *t, ctl *c)
{
  int32_t n = t->numvar, trm = RES_OK, unb = 0, best = 0;
  int64_t nn = 1, nrel = 0, nbr = 0, nsol = 0, cap = 16;
  double inc = HUGE_VAL, gb = -HUGE_VAL, itol = t->dpar[44] > 0 ? t->dpar[44] : 1e-5, mt = t->dpar[DPAR_MIO_MAX_TIME];
  double sg = t->sense == SENSE_MAX ? -1 : 1;
  node *Q = zal(cap * sizeof(node));
  solution *S = &t->sol[SOL_ITG];
  tsk_sol_alloc(t, S);
  Q[0] = mknode(t->vbl, t->vbu, n, -HUGE_VAL);
  for (int32_t j = 0; j < n; j++) if (t->vtype[j] == VT_INT) {
    if (!INF(Q[0].lo[j])) Q[0].lo[j] = ceil(Q[0].lo[j] - 1e-9);
    if (!INF(Q[0].up[j])) Q[0].up[j] = floor(Q[0].up[j] + 1e-9);
  }
  tsk_msg(t, STREAM_LOG, "Branch-and-bound: %d variables (integer ones branched on), %d constraints\n", n, t->numcon);
  if (cb(t, 10)) c->stop = 1;
  while (nn > 0) {
    int64_t k = 0;   /* best bound first, newest among equals */
    for (int64_t i = 1; i < nn; i++) if (Q[i].bound <= Q[k].bound) k = i;
    double tol = fmax(t->dpar[DPAR_MIO_TOL_ABS_GAP], t->dpar[DPAR_MIO_TOL_REL_GAP] * fmax(fabs(inc), 1e-10)), el = now() - c->t0;
    if (best && inc - Q[k].bound <= tol) break;
    if (c->stop) { trm = RES_TRM_USER_CALLBACK; break; }
    if ((mt > 0 && el >= mt) || (c->tmax > 0 && el >= c->tmax)) { trm = RES_TRM_MAX_TIME; break; }
    if (t->ipar[IPAR_MIO_MAX_NUM_RELAXS] >= 0 && nrel >= t->ipar[IPAR_MIO_MAX_NUM_RELAXS]) { trm = RES_TRM_MIO_NUM_RELAXS; break; }
    node P = Q[k];
    Q[k] = Q[--nn];
    int st = ST_PINF;
    for (int32_t j = 0; j < n; j++) if (P.lo[j] > P.up[j]) st = -1;
    if (st == ST_PINF) {
      sform f;
      build(t, &f, P.lo, P.up);
      double *z = zal(f.N * 8), *y = zal(f.m * 8), *s = zal(f.m * 8), obj;
      st = admm(&f, c, z, y, s);
      nrel++;
      obj = st == ST_MAXIT ? P.bound : dot(f.q, z, f.N) + sg * f.cfix;
      if ((st == ST_OPT && !(best && obj >= inc - tol)) || st == ST_MAXIT) {   /* a node left unsolved is split all the same, under its bound */
        int32_t jb = -1;
        double fb = st == ST_OPT ? itol : -1;
        for (int32_t j = 0; j < n; j++)
          if (t->vtype[j] == VT_INT && (st == ST_OPT || (P.lo[j] < P.up[j] && !INF(P.up[j] - P.lo[j]))) && fabs(z[j] - round(z[j])) > fb) { fb = fabs(z[j] - round(z[j])); jb = j; }
        if (jb < 0 && st == ST_MAXIT) ;   /* no bounded integer left to split on: it stays unsolved */
        else if (jb < 0) {   /* integer feasible: the new incumbent */
          for (int32_t j = 0; j < n; j++) if (t->vtype[j] == VT_INT) z[j] = round(z[j]);
          putsol(t, &f, S, z, y, s, 1, 0, 0);
          inc = dot(f.q, z, f.N) + sg * f.cfix; best = 1; nsol++;
          t->dinf[26] = S->pobj; t->iinf[30] = (int32_t)nsol;
          tsk_msg(t, STREAM_LOG, "New integer solution %d: objective %+.9e after %lld relaxations\n", (int)nsol, S->pobj, (long long)nrel);
          if (cb(t, 79)) c->stop = 1;
        } else if (t->ipar[IPAR_MIO_MAX_NUM_BRANCHES] >= 0 && nbr >= t->ipar[IPAR_MIO_MAX_NUM_BRANCHES]) {
          P.bound = obj; st = ST_MAXIT; trm = RES_TRM_MIO_NUM_BRANCHES;
        } else {   /* branch, the nearer side last so that it is taken first */
          if (nn + 2 > cap) Q = realloc(Q, (cap *= 2) * sizeof(node));
          int up = z[jb] - floor(z[jb]) >= 0.5;
          double v = fmin(fmax(floor(z[jb]), P.lo[jb]), P.up[jb] - 1);
          for (int side = 0; side < 2; side++) {
            node C = mknode(P.lo, P.up, n, obj);
            if ((side == 0) == up) C.up[jb] = v; else C.lo[jb] = v + 1;
            Q[nn++] = C;
          }
          nbr++; st = -1;
        }
      }
      free(z); free(y); free(s); sform_free(&f);
    }
    if (st >= ST_MAXIT) { Q[nn++] = P; if (!trm) trm = st == ST_MAXIT ? RES_TRM_MAX_ITERATIONS : st == ST_TIME ? RES_TRM_MAX_TIME : RES_TRM_USER_CALLBACK; }
    else { free(P.lo); free(P.up); }
    t->iinf[33] = (int32_t)nrel; t->iinf[25] = (int32_t)nbr;
    if (st == ST_DINF) unb = 1;
    if (trm || unb) break;
    if (cb(t, 64)) c->stop = 1;
  }
  gb = best ? inc : HUGE_VAL;
  for (int64_t i = 0; i < nn; i++) { if (Q[i].bound < gb) gb = Q[i].bound; free(Q[i].lo); free(Q[i].up); }
  free(Q);
  if (unb) setsta(S, SOLSTA_UNKNOWN, PROSTA_PRIM_INFEAS_OR_UNBOUNDED);
  else if (!trm) setsta(S, best ? SOLSTA_INTEGER_OPTIMAL : SOLSTA_UNKNOWN, best ? PROSTA_PRIM_FEAS : PROSTA_PRIM_INFEAS);
  else setsta(S, best ? SOLSTA_PRIM_FEAS : SOLSTA_UNKNOWN, best ? PROSTA_PRIM_FEAS : PROSTA_UNKNOWN);
  if (best) {
    t->dinf[25] = sg * gb; t->dinf[24] = fabs(inc - gb); t->dinf[27] = fabs(inc - gb) / fmax(fabs(inc), 1e-10);
  }
  t->dinf[33] = now() - c->t0; t->dinf[69] = S->pobj; t->liinf[11] = c->iters; t->iinf[101] = S->prosta; t->iinf[102] = S->solsta;
  cb(t, 39);
  tsk_msg(t, STREAM_LOG, "Branch-and-bound: %lld relaxations, %lld branches, %lld integer solutions\n",
          (long long)nrel, (long long)nbr, (long long)nsol);
  return trm;
}

int32_t stub_optimize(stub_task *t, int32_t *trmcode)
{
  memset(t->dinf, 0, sizeof t->dinf); memset(t->iinf, 0, sizeof t->iinf); memset(t->liinf, 0, sizeof t->liinf);
  t->iinf[73] = t->numcon; t->iinf[74] = t->numvar; t->liinf[16] = t->numacc; t->liinf[18] = t->numdjc;
  for (int k = 0; k < 3; k++) tsk_sol_free(&t->sol[k]);
  *trmcode = RES_OK;
  if (t->numdjc > 0) { tsk_msg(t, STREAM_ERR, "Disjunctive constraints are not supported by the stand-in optimizer.\n"); return RES_ERR_UNKNOWN; }
  ctl c = {t, now(), t->dpar[DPAR_OPTIMIZER_MAX_TIME], t->ipar[IPAR_INTPNT_MAX_ITERATIONS], 0, 0};
  int hasint = 0;
  for (int32_t j = 0; j < t->numvar; j++) hasint |= t->vtype[j] == VT_INT;
  if (cb(t, 11)) c.stop = 1;
  int32_t trm = hasint ? bnb(t, &c) : cont(t, &c);
  t->dinf[35] = now() - c.t0; t->iinf[75] = trm;
  solution *S = &t->sol[hasint ? SOL_ITG : SOL_ITR];
  tsk_msg(t, STREAM_LOG, "Optimizer terminated (code %d) after %.3f s: solution status %d, problem status %d, primal objective %.9e\n",
          (int)trm, t->dinf[35], (int)S->solsta, (int)S->prosta, S->pobj);
  cb(t, 40);
  *trmcode = trm;
  return RES_OK;
}

EXPORT int32_t MSK_XX_optimizetrm(void *task, int32_t *trmcode)
{
  if (!task) return RES_ERR_NULL_TASK;
  int32_t trm, r = stub_optimize(task, &trm);
  if (trmcode) *trmcode = trm;
  return r;
}

EXPORT int32_t MSK_XX_optimizermt(void *task, const char *server, const char *port, int32_t *trmcode)
{
  return MSK_XX_optimizetrm(task, trmcode);
}
