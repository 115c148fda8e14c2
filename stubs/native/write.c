/* Writer of the task stand-in (it is not the maker's library): the conic benchmark format (CBF, version 3,
 * a public text format) is the only format written; others give RES_ERR_UNSUPPORTED_FORMAT, and only the
 * compression types none and free are available.
 * CBF rows, in this order: one row per constraint (ranged: its lower side, L+), one row per member of each
 * ACC in ACC order (empty ACCs give none), the upper sides of ranged constraints (L-) in constraint order,
 * then variable bound rows in variable order (lower before upper).  A variable's own cone is L+, L- or L=
 * when that bound is 0 (F otherwise); each other finite bound becomes a bound row.  Geometric-mean cones
 * are written as power cones with equal alphas.  DJCs cannot be written. */
#include "task.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <inttypes.h>

#define TASK(p) stub_task *t = (p); if (!t) return RES_ERR_NULL_TASK
#define CHK(c, r) do { if (!(c)) return (r); } while (0)

/* a section body collected in memory: n lines (or cone runs); tot members and the open run for cone lists */
typedef struct { FILE *f; char *buf; size_t len; int64_t n, tot, run; char cone[32]; } sec;

static void sopen(sec *s) { memset(s, 0, sizeof *s); s->f = open_memstream(&s->buf, &s->len); }

/* adds cnt members of cone c to a cone list; a linear cone (merge) extends a run of the same cone */
static void cone(sec *s, const char *c, int64_t cnt, int merge)
{
  s->tot += cnt;
  if (merge && s->run && !strcmp(s->cone, c)) { s->run += cnt; return; }
  if (s->run) { fprintf(s->f, "%s %" PRId64 "\n", s->cone, s->run); s->n++; }
  snprintf(s->cone, sizeof s->cone, "%s", c);
  s->run = cnt;
}

/* writes section s as name, its head line and body; head: 0 "n" (left out when empty), 1 "tot n", 2 "n tot" */
static void semit(FILE *out, sec *s, const char *name, int head)
{
  if (head == 1) cone(s, "", 0, 0);   /* closes the open run */
  fclose(s->f);
  if (head == 1) fprintf(out, "%s\n%" PRId64 " %" PRId64 "\n%s\n", name, s->tot, s->n, s->buf);
  else if (head == 2 && s->n) fprintf(out, "%s\n%" PRId64 " %" PRId64 "\n%s\n", name, s->n, s->tot, s->buf);
  else if (s->n) fprintf(out, "%s\n%" PRId64 "\n%s\n", name, s->n, s->buf);
  free(s->buf);
}

static int64_t pk(int32_t d, int32_t k, int32_t l) { return (int64_t)l * d - (int64_t)l * (l - 1) / 2 + (k - l); }

/* writes sum w*M as lines "[i ]j k l v" (lower triangle, no zeros) to s; P is scratch of d(d+1)/2 entries */
static void msout(stub_task *t, sec *s, int64_t i, int32_t j, const matsum *m, double *P)
{
  int32_t d = t->bardim[j];
  memset(P, 0, (size_t)d * (d + 1) / 2 * 8);
  for (int64_t q = 0; q < m->nterm; q++) {
    const symmat *M = &t->symmats[m->mat[q]];
    for (int64_t z = 0; z < M->nz; z++) P[pk(d, M->subk[z], M->subl[z])] += m->w[q] * M->val[z];
  }
  for (int32_t l = 0; l < d; l++)
    for (int32_t k = l; k < d; k++) {
      if (P[pk(d, k, l)] == 0) continue;
      if (i >= 0) fprintf(s->f, "%" PRId64 " ", i);
      fprintf(s->f, "%d %d %d %.17g\n", j, k, l, P[pk(d, k, l)]);
      s->n++;
    }
}

/* orders the live entries of tab by row: those of row r are ix[p[r]..p[r+1]) */
static void csr(const barentry *tab, int64_t ne, int64_t nr, int64_t **p, int64_t **ix)
{
  int64_t *P = calloc(nr + 2, 8), *I = malloc((ne + 1) * 8);
  for (int64_t e = 0; e < ne; e++) if (tab[e].m.nterm) P[tab[e].i + 2]++;
  for (int64_t r = 0; r < nr; r++) P[r + 2] += P[r + 1];
  for (int64_t e = 0; e < ne; e++) if (tab[e].m.nterm) I[P[tab[e].i + 1]++] = e;
  *p = P; *ix = I;
}

typedef struct { stub_task *t; sec con, a, b, f; int64_t row; double *P; } W;

/* one CBF row: linear part r (or variable j alone when r is NULL), the bar entries tab[ix[p0..p1)], constant b */
static void row(W *w, const sprow *r, int32_t j, const barentry *tab, const int64_t *ix, int64_t p0, int64_t p1, double b)
{
  int64_t i = w->row++;
  for (int32_t z = 0; r && z < r->nnz; z++, w->a.n++) fprintf(w->a.f, "%" PRId64 " %d %.17g\n", i, r->sub[z], r->val[z]);
  if (!r) { fprintf(w->a.f, "%" PRId64 " %d 1\n", i, j); w->a.n++; }
  if (b != 0) { fprintf(w->b.f, "%" PRId64 " %.17g\n", i, b); w->b.n++; }
  for (int64_t p = p0; p < p1; p++) msout(w->t, &w->f, i, tab[ix[p]].j, &tab[ix[p]].m, w->P);
}

static const char *vcone(const stub_task *t, int32_t j)
{
  int32_t k = t->vbk[j];
  if (k == BK_FX && t->vbl[j] == 0) return "L=";
  if ((k == BK_LO || k == BK_RA) && t->vbl[j] == 0) return "L+";
  if ((k == BK_UP || k == BK_RA) && t->vbu[j] == 0) return "L-";
  return "F";
}

static int32_t cbf(stub_task *t, char **buf, size_t *len)
{
  CHK(t->numdjc == 0, RES_ERR_UNSUPPORTED_FORMAT);
  FILE *out = open_memstream(buf, len);
  W w = {.t = t};
  sec var, in, pv, pw[2], oa, of;
  int64_t maxd = 1, *ap, *ai, *fp, *fi, *pix = calloc(t->numdom + 1, 8);
  for (int32_t j = 0; j < t->numbarvar; j++) if (t->bardim[j] > maxd) maxd = t->bardim[j];
  w.P = malloc(maxd * (maxd + 1) / 2 * 8);
  csr(t->bara, t->numbara, t->numcon, &ap, &ai);
  csr(t->barf, t->numbarf, t->numafe, &fp, &fi);
  sopen(&w.con); sopen(&w.a); sopen(&w.b); sopen(&w.f); sopen(&var); sopen(&in); sopen(&pv); sopen(&pw[0]); sopen(&pw[1]); sopen(&oa); sopen(&of);
  fprintf(out, "VER\n3\n\nOBJSENSE\n%s\n\n", t->sense == SENSE_MAX ? "MAX" : "MIN");
  for (int64_t d = 0; d < t->numdom; d++) {   /* power and geometric-mean cones are listed by domain */
    domain *D = &t->doms[d];
    if (D->type < DOM_PPOW || D->type > DOM_DGEO) continue;
    sec *s = &pw[D->type == DOM_DPOW || D->type == DOM_DGEO];
    int64_t nl = D->alpha ? D->nleft : D->n - 1;
    pix[d] = s->n++; s->tot += nl;
    fprintf(s->f, "%" PRId64 "\n", nl);
    for (int64_t i = 0; i < nl; i++) fprintf(s->f, "%.17g\n", D->alpha ? D->alpha[i] : 1.0);
  }
  for (int32_t j = 0; j < t->numbarvar; j++, pv.n++) fprintf(pv.f, "%d\n", t->bardim[j]);
  for (int32_t j = 0; j < t->numvar; j++) {
    cone(&var, vcone(t, j), 1, 1);
    if (t->vtype[j] == VT_INT) { fprintf(in.f, "%d\n", j); in.n++; }
    if (t->c[j] != 0) { fprintf(oa.f, "%d %.17g\n", j, t->c[j]); oa.n++; }
  }
  for (int64_t q = 0; q < t->numbarc; q++) msout(t, &of, -1, (int32_t)t->barcj[q], &t->barc[q], w.P);
  static const char *ccone[5] = {"L+", "L-", "L=", "F", "L+"}, *lin[4] = {"F", "L=", "L+", "L-"};
  for (int32_t i = 0; i < t->numcon; i++) {
    int32_t k = t->cbk[i];
    cone(&w.con, ccone[k], 1, 1);
    row(&w, &t->arows[i], 0, t->bara, ai, ap[i], ap[i + 1], k == BK_FR ? 0 : k == BK_UP ? -t->cbu[i] : -t->cbl[i]);
  }
  for (int64_t k = 0; k < t->numacc; k++) {
    acc *A = &t->accs[k];
    domain *D = &t->doms[A->dom];
    char c[32];
    if (!A->n) continue;
    if (D->type <= DOM_RMINUS) snprintf(c, sizeof c, "%s", lin[D->type]);
    else if (D->type >= DOM_PPOW && D->type <= DOM_DGEO)
      snprintf(c, sizeof c, "@%" PRId64 ":%s", pix[A->dom], D->type == DOM_DPOW || D->type == DOM_DGEO ? "POW*" : "POW");
    else snprintf(c, sizeof c, "%s", D->type == DOM_QUAD ? "Q" : D->type == DOM_RQUAD ? "QR" : D->type == DOM_PEXP ? "EXP"
                                     : D->type == DOM_DEXP ? "EXP*" : "SVECPSD");
    cone(&w.con, c, A->n, D->type <= DOM_RMINUS);
    for (int64_t r = 0; r < A->n; r++) {
      int64_t a = A->afe[r];
      row(&w, &t->frows[a], 0, t->barf, fi, fp[a], fp[a + 1], t->g[a] - A->b[r]);
    }
  }
  for (int32_t i = 0; i < t->numcon; i++)
    if (t->cbk[i] == BK_RA) { cone(&w.con, "L-", 1, 1); row(&w, &t->arows[i], 0, t->bara, ai, ap[i], ap[i + 1], -t->cbu[i]); }
  for (int32_t j = 0; j < t->numvar; j++) {
    int32_t k = t->vbk[j];
    const char *vc = vcone(t, j);
    if (k == BK_FX && *vc == 'F') { cone(&w.con, "L=", 1, 1); row(&w, NULL, j, NULL, NULL, 0, 0, -t->vbl[j]); }
    if ((k == BK_LO || k == BK_RA) && strcmp(vc, "L+")) { cone(&w.con, "L+", 1, 1); row(&w, NULL, j, NULL, NULL, 0, 0, -t->vbl[j]); }
    if ((k == BK_UP || k == BK_RA) && strcmp(vc, "L-")) { cone(&w.con, "L-", 1, 1); row(&w, NULL, j, NULL, NULL, 0, 0, -t->vbu[j]); }
  }
  semit(out, &pw[0], "POWCONES", 2); semit(out, &pw[1], "POW*CONES", 2);
  semit(out, &pv, "PSDVAR", 0);
  semit(out, &var, "VAR", 1);
  semit(out, &in, "INT", 0);
  if (w.con.tot) semit(out, &w.con, "CON", 1); else semit(out, &w.con, "CON", 0);
  semit(out, &of, "OBJFCOORD", 0);
  semit(out, &oa, "OBJACOORD", 0);
  if (t->cfix != 0) fprintf(out, "OBJBCOORD\n%.17g\n\n", t->cfix);
  semit(out, &w.f, "FCOORD", 0); semit(out, &w.a, "ACOORD", 0); semit(out, &w.b, "BCOORD", 0);
  fclose(out);
  free(w.P); free(ap); free(ai); free(fp); free(fi); free(pix);
  return RES_OK;
}

/* the file text for format/compress, between the begin_write and end_write callbacks */
static int32_t build(stub_task *t, int32_t format, int32_t compress, char **buf, size_t *len)
{
  CHK(format == FMT_CB, RES_ERR_UNSUPPORTED_FORMAT);
  CHK(compress == COMPRESS_NONE || compress == COMPRESS_FREE, RES_ERR_UNSUPPORTED_COMPRESSION);
  if (t->cbfunc) t->cbfunc(t, t->cbhandle, 26, t->dinf, t->iinf, t->liinf);
  int32_t r = cbf(t, buf, len);
  if (t->cbfunc) t->cbfunc(t, t->cbhandle, 55, t->dinf, t->iinf, t->liinf);
  return r;
}

/* the format comes from the extension (".cbf", optionally followed by ".gz" or ".zst") */
EXPORT int32_t MSK_XX_writedata(void *task, const char *filename)
{
  TASK(task); CHK(filename, RES_ERR_NULL_POINTER);
  size_t l = strlen(filename);
  int32_t comp = COMPRESS_NONE;
  if (l > 3 && !strcasecmp(filename + l - 3, ".gz")) comp = COMPRESS_GZIP, l -= 3;
  else if (l > 4 && !strcasecmp(filename + l - 4, ".zst")) comp = COMPRESS_ZSTD, l -= 4;
  char *buf; size_t len;
  int32_t r = build(t, l > 4 && !strncasecmp(filename + l - 4, ".cbf", 4) ? FMT_CB : FMT_MPS, comp, &buf, &len);
  if (r) return r;
  FILE *f = fopen(filename, "wb");
  if (!f) r = RES_ERR_FILE_OPEN;
  else if (fwrite(buf, 1, len, f) != len) r = RES_ERR_FILE_WRITE;
  if (f && fclose(f)) r = RES_ERR_FILE_WRITE;
  free(buf);
  return r;
}

EXPORT int32_t MSK_XX_writedatahandle(void *task, MSKhwritefunc func, void *handle, int32_t format, int32_t compress)
{
  TASK(task); CHK(func, RES_ERR_NULL_POINTER);
  char *buf; size_t len;
  int32_t r = build(t, format, compress, &buf, &len);
  for (size_t o = 0; !r && o < len; o += 65536) {
    int64_t k = len - o < 65536 ? (int64_t)(len - o) : 65536;
    if (func(handle, buf + o, k) < k) r = RES_ERR_WRITE_CALLBACK;
  }
  if (!r || r == RES_ERR_WRITE_CALLBACK) free(buf);
  return r;
}
