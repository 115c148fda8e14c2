/* Task half of the stand-in for the native optimizer library (it is not the maker's library): problem data,
 * names, parameters, information items, solutions, task streams, batch optimization.  The CBF writer is in
 * write.c, the optimizer in solver.c.
 * Invariants the other files rely on: rows of A and F are sorted by column without duplicates or zeros;
 * unused bound sides are stored as -/+HUGE_VAL; barA/barF entries are never moved or removed (nterm == 0
 * means cleared), so the index getbarasparsity hands out stays valid; every defined solution has all its
 * arrays sized for the current problem.  Growing arrays have a capacity of the next power of two of their
 * count (see gr), so the cap fields of stub_task are not used. */
#include "task.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <inttypes.h>
#include <math.h>
#include <time.h>

#define TASK(p) stub_task *t = (p); if (!t) return RES_ERR_NULL_TASK
#define CHK(c, r) do { if (!(c)) return (r); } while (0)
#define CHK0(e) do { int32_t r_ = (e); if (r_) return r_; } while (0)
#define IDX(a, num, n, err) for (int64_t i_ = 0; i_ < (num); i_++) CHK((a)[i_] >= 0 && (a)[i_] < (n), err)

static void *xrealloc(void *p, size_t n) { void *q = realloc(p, n ? n : 1); if (!q) abort(); return q; }
static void *xcalloc(size_t n, size_t sz) { void *q = calloc(n ? n : 1, sz); if (!q) abort(); return q; }
static int64_t p2(int64_t n) { int64_t c = 1; while (c < n) c <<= 1; return c; }
/* makes room for add more items in an array of n items of size sz (capacity: next power of two of n) */
static void *gr(void *p, int64_t n, int64_t add, size_t sz) { return p && p2(n + add) <= p2(n) ? p : xrealloc(p, p2(n + add) * sz); }
/* with fr: frees p; otherwise returns a copy of its n items (capacity as gr keeps it) */
static void *X(void *p, int64_t n, size_t sz, int fr)
{
  if (fr || !p) { free(p); return NULL; }
  return memcpy(xrealloc(NULL, p2(n) * sz), p, n * sz);
}
static char *S(const char *s, int fr) { if (fr || !s) { free((void *)s); return NULL; } char *c = strdup(s); if (!c) abort(); return c; }
static int64_t pk(int32_t d, int32_t k, int32_t l) { return (int64_t)l * d - (int64_t)l * (l - 1) / 2 + (k - l); }

/* ---- helpers declared in task.h ---- */
void tsk_msg(stub_task *t, int which, const char *fmt, ...)
{
  if (!t || which < 0 || which > 3 || (which == STREAM_LOG && t->ipar[IPAR_LOG] == 0)) return;
  char *s; va_list ap; va_start(ap, fmt);
  int len = vasprintf(&s, fmt, ap);
  va_end(ap);
  if (len < 0) return;
  if (t->sfunc[which]) t->sfunc[which](t->shandle[which], s);
  else if (t->env) env_msg(t->env, which, "%s", s);
  free(s);
}

int64_t tsk_accntot(stub_task *t) { int64_t s = 0; for (int64_t k = 0; k < t->numacc; k++) s += t->accs[k].n; return s; }

int64_t tsk_numbarelm(stub_task *t)
{
  int64_t s = 0;
  for (int32_t j = 0; j < t->numbarvar; j++) s += (int64_t)t->bardim[j] * (t->bardim[j] + 1) / 2;
  return s;
}

void tsk_sol_free(solution *s)
{
  free(s->xx); free(s->slx); free(s->sux); free(s->xc); free(s->slc); free(s->suc);
  free(s->barx); free(s->bars); free(s->doty);
  memset(s, 0, sizeof *s);
}

int tsk_sol_alloc(stub_task *t, solution *s)
{
  tsk_sol_free(s);
  int64_t n = t->numvar, m = t->numcon, b = tsk_numbarelm(t), a = tsk_accntot(t);
  s->xx = xcalloc(n, 8); s->slx = xcalloc(n, 8); s->sux = xcalloc(n, 8);
  s->xc = xcalloc(m, 8); s->slc = xcalloc(m, 8); s->suc = xcalloc(m, 8);
  s->barx = xcalloc(b, 8); s->bars = xcalloc(b, 8); s->doty = xcalloc(a, 8);
  s->defined = 1;
  return RES_OK;
}

double tsk_matsum_dot(stub_task *t, const matsum *m, const double *X, int32_t d)
{
  double s = 0;
  for (int64_t q = 0; q < m->nterm; q++) {
    const symmat *M = &t->symmats[m->mat[q]];
    double a = 0;
    for (int64_t z = 0; z < M->nz; z++)
      a += (M->subk[z] == M->subl[z] ? 1 : 2) * M->val[z] * X[pk(d, M->subk[z], M->subl[z])];
    s += m->w[q] * a;
  }
  return s;
}

/* ---- solutions kept in step with the problem sizes ---- */
/* resizes the solution arrays of kind what (0 variables, 1 constraints, 2 barvar elements, 3 ACC members) from n0 to n1 entries, new ones 0 */
static void sol_grow(stub_task *t, int what, int64_t n0, int64_t n1)
{
  for (int k = 0; k < 3; k++) {
    solution *s = &t->sol[k];
    if (!s->defined) continue;
    double **a[4][3] = {{&s->xx, &s->slx, &s->sux}, {&s->xc, &s->slc, &s->suc}, {&s->barx, &s->bars, NULL}, {&s->doty, NULL, NULL}};
    for (int i = 0; i < 3 && a[what][i]; i++) {
      *a[what][i] = xrealloc(*a[what][i], n1 * 8);
      if (n1 > n0) memset(*a[what][i] + n0, 0, (n1 - n0) * 8);
    }
  }
}

static int64_t *baroffs(stub_task *t)
{
  int64_t *o = xcalloc(t->numbarvar + 1, 8);
  for (int32_t j = 0; j < t->numbarvar; j++) o[j + 1] = o[j] + (int64_t)t->bardim[j] * (t->bardim[j] + 1) / 2;
  return o;
}

/* ---- lifecycle ---- */
static const char *ipn =
  "ana_sol_basis ana_sol_print_violated auto_sort_a_before_opt auto_update_sol_info "
  "basis_solve_use_plus_one bi_clean_optimizer bi_ignore_max_iter bi_ignore_num_error "
  "bi_max_iterations cache_license check_convexity compress_statfile infeas_generic_names "
  "infeas_prefer_primal infeas_report_auto infeas_report_level intpnt_basis intpnt_diff_step "
  "intpnt_hotstart intpnt_max_iterations intpnt_max_num_cor intpnt_max_num_refinement_steps "
  "intpnt_off_col_trh intpnt_order_gp_num_seeds intpnt_order_method intpnt_purify "
  "intpnt_regularization_use intpnt_scaling intpnt_solve_form intpnt_starting_point license_debug "
  "license_pause_time license_suppress_expire_wrns license_trh_expiry_wrn license_wait log log_ana_pro "
  "log_bi log_bi_freq log_check_convexity log_cut_second_opt log_expand log_feas_repair log_file "
  "log_include_summary log_infeas_ana log_intpnt log_local_info log_mio log_mio_freq log_order "
  "log_presolve log_response log_sensitivity log_sensitivity_opt log_sim log_sim_freq log_sim_minor "
  "log_storage max_num_warnings mio_branch_dir mio_conic_outer_approximation mio_construct_sol "
  "mio_cut_clique mio_cut_cmir mio_cut_gmi mio_cut_implied_bound mio_cut_knapsack_cover mio_cut_lipro "
  "mio_cut_selection_level mio_data_permutation_method mio_feaspump_level mio_heuristic_level "
  "mio_max_num_branches mio_max_num_relaxs mio_max_num_root_cut_rounds mio_max_num_solutions "
  "mio_memory_emphasis_level mio_mode mio_node_optimizer mio_node_selection "
  "mio_numerical_emphasis_level mio_perspective_reformulate mio_presolve_aggregator_use "
  "mio_probing_level mio_propagate_objective_constraint mio_qcqo_reformulation_method "
  "mio_rins_max_nodes mio_root_optimizer mio_root_repeat_presolve_level mio_seed mio_symmetry_level "
  "mio_vb_detection_level mt_spincount ng num_threads opf_write_header opf_write_hints "
  "opf_write_line_length opf_write_parameters opf_write_problem opf_write_sol_bas opf_write_sol_itg "
  "opf_write_sol_itr opf_write_solutions optimizer param_read_case_name param_read_ign_error "
  "presolve_eliminator_max_fill presolve_eliminator_max_num_tries presolve_level "
  "presolve_lindep_abs_work_trh presolve_lindep_rel_work_trh presolve_lindep_use presolve_max_num_pass "
  "presolve_max_num_reductions presolve_use primal_repair_optimizer ptf_write_parameters "
  "ptf_write_solutions ptf_write_transform read_debug read_keep_free_con read_mps_format "
  "read_mps_width read_task_ignore_param remote_use_compression remove_unused_solutions "
  "sensitivity_all sensitivity_optimizer sensitivity_type sim_basis_factor_use sim_degen "
  "sim_detect_pwl sim_dual_crash sim_dual_phaseone_method sim_dual_restrict_selection "
  "sim_dual_selection sim_exploit_dupvec sim_hotstart sim_hotstart_lu sim_max_iterations "
  "sim_max_num_setbacks sim_non_singular sim_primal_crash sim_primal_phaseone_method "
  "sim_primal_restrict_selection sim_primal_selection sim_refactor_freq sim_reformulation sim_save_lu "
  "sim_scaling sim_scaling_method sim_seed sim_solve_form sim_stability_priority sim_switch_optimizer "
  "sol_filter_keep_basic sol_filter_keep_ranged sol_read_name_width sol_read_width solution_callback "
  "timing_level write_bas_constraints write_bas_head write_bas_variables write_compression "
  "write_data_param write_free_con write_generic_names write_generic_names_io "
  "write_ignore_incompatible_items write_int_constraints write_int_head write_int_variables "
  "write_json_indentation write_lp_full_obj write_lp_line_width write_mps_format write_mps_int "
  "write_sol_barvariables write_sol_constraints write_sol_head write_sol_ignore_invalid_names "
  "write_sol_variables write_task_inc_sol write_xml_mode ";
static const char *dpn =
  "ana_sol_infeas_tol basis_rel_tol_s basis_tol_s basis_tol_x check_convexity_rel_tol data_sym_mat_tol "
  "data_sym_mat_tol_huge data_sym_mat_tol_large data_tol_aij_huge data_tol_aij_large "
  "data_tol_bound_inf data_tol_bound_wrn data_tol_c_huge data_tol_cj_large data_tol_qij data_tol_x "
  "intpnt_co_tol_dfeas intpnt_co_tol_infeas intpnt_co_tol_mu_red intpnt_co_tol_near_rel "
  "intpnt_co_tol_pfeas intpnt_co_tol_rel_gap intpnt_qo_tol_dfeas intpnt_qo_tol_infeas "
  "intpnt_qo_tol_mu_red intpnt_qo_tol_near_rel intpnt_qo_tol_pfeas intpnt_qo_tol_rel_gap "
  "intpnt_tol_dfeas intpnt_tol_dsafe intpnt_tol_infeas intpnt_tol_mu_red intpnt_tol_path "
  "intpnt_tol_pfeas intpnt_tol_psafe intpnt_tol_rel_gap intpnt_tol_rel_step intpnt_tol_step_size "
  "lower_obj_cut lower_obj_cut_finite_trh mio_djc_max_bigm mio_max_time mio_rel_gap_const "
  "mio_tol_abs_gap mio_tol_abs_relax_int mio_tol_feas mio_tol_rel_dual_bound_improvement "
  "mio_tol_rel_gap optimizer_max_time presolve_tol_abs_lindep presolve_tol_aij "
  "presolve_tol_primal_infeas_perturbation presolve_tol_rel_lindep presolve_tol_s presolve_tol_x "
  "qcqo_reformulate_rel_drop_tol semidefinite_tol_approx sim_lu_tol_rel_piv simplex_abs_tol_piv "
  "upper_obj_cut upper_obj_cut_finite_trh ";
static const char *spn =
  "bas_sol_file_name data_file_name debug_file_name int_sol_file_name itr_sol_file_name "
  "mio_debug_string param_comment_sign param_read_file_name param_write_file_name read_mps_bou_name "
  "read_mps_obj_name read_mps_ran_name read_mps_rhs_name remote_optserver_host remote_tls_cert "
  "remote_tls_cert_path sensitivity_file_name sensitivity_res_file_name sol_filter_xc_low "
  "sol_filter_xc_upr sol_filter_xx_low sol_filter_xx_upr stat_key stat_name write_lp_gen_var_name ";

/* parameter name -> index; *kind is 0 (MSK_IPAR_), 1 (MSK_DPAR_) or 2 (MSK_SPAR_); -1 if unknown */
static int pname(const char *name, int *kind)
{
  static const char *pre[3] = {"MSK_IPAR_", "MSK_DPAR_", "MSK_SPAR_"};
  const char *tab[3] = {ipn, dpn, spn};
  for (int k = 0; name && k < 3; k++) {
    if (strncmp(name, pre[k], 9)) continue;
    size_t l = strlen(name + 9);
    *kind = k;
    for (int i = 0; *tab[k]; i++) {
      const char *e = strchr(tab[k], ' ');
      if ((size_t)(e - tab[k]) == l && !strncasecmp(tab[k], name + 9, l)) return i;
      tab[k] = e + 1;
    }
  }
  return -1;
}

static void defaults(stub_task *t)
{
  for (int i = 0; i < NUM_DPAR; i++) t->dpar[i] = 1e-8;   /* most double parameters are tolerances */
  t->dpar[DPAR_OPTIMIZER_MAX_TIME] = t->dpar[DPAR_MIO_MAX_TIME] = -1;
  t->dpar[DPAR_MIO_TOL_REL_GAP] = 1e-4; t->dpar[DPAR_MIO_TOL_ABS_GAP] = 0;
  t->dpar[45] = 1e-6; t->dpar[44] = 1e-5;                  /* mio_tol_feas, mio_tol_abs_relax_int */
  t->dpar[38] = -1e30; t->dpar[59] = 1e30;                /* lower_obj_cut, upper_obj_cut */
  t->dpar[39] = -5e29; t->dpar[60] = 5e29;                /* their finite thresholds */
  t->ipar[IPAR_LOG] = 10; t->ipar[IPAR_INTPNT_MAX_ITERATIONS] = 20000;
  t->ipar[IPAR_MIO_MAX_NUM_BRANCHES] = t->ipar[IPAR_MIO_MAX_NUM_RELAXS] = -1;
}

/* walks every pointer the task owns: fr = 0 replaces each by a deep copy (t is a shallow copy of another
 * task), fr = 1 frees it */
#define EACH(p, cnt, body) do { if (!fr) p = X(p, cnt, sizeof *p, 0); \
    for (int64_t i_ = 0; p && i_ < (cnt); i_++) { __typeof__(p) e = p + i_; body; } \
    if (fr) { free(p); p = NULL; } } while (0)
#define ROW(r) ((r)->sub = X((r)->sub, (r)->nnz, 4, fr), (r)->val = X((r)->val, (r)->nnz, 8, fr), (r)->cap = (r)->nnz)
#define MS(m) ((m).mat = X((m).mat, (m).nterm, 8, fr), (m).w = X((m).w, (m).nterm, 8, fr))
static void walk(stub_task *t, int fr)
{
  int64_t n = t->numvar, m = t->numcon, nb = tsk_numbarelm(t), na = tsk_accntot(t);
  for (int k = 0; k < 3; k++) {
    solution *s = &t->sol[k];
    if (!s->defined) continue;
    s->xx = X(s->xx, n, 8, fr); s->slx = X(s->slx, n, 8, fr); s->sux = X(s->sux, n, 8, fr);
    s->xc = X(s->xc, m, 8, fr); s->slc = X(s->slc, m, 8, fr); s->suc = X(s->suc, m, 8, fr);
    s->barx = X(s->barx, nb, 8, fr); s->bars = X(s->bars, nb, 8, fr); s->doty = X(s->doty, na, 8, fr);
  }
  t->taskname = S(t->taskname, fr); t->objname = S(t->objname, fr); t->optserverhost = S(t->optserverhost, fr);
  for (int k = 0; k < NUM_SPAR; k++) t->spar[k] = S(t->spar[k], fr);
  t->vbk = X(t->vbk, n, 4, fr); t->vtype = X(t->vtype, n, 4, fr);
  t->vbl = X(t->vbl, n, 8, fr); t->vbu = X(t->vbu, n, 8, fr); t->c = X(t->c, n, 8, fr);
  EACH(t->varname, n, *e = S(*e, fr));
  t->cbk = X(t->cbk, m, 4, fr); t->cbl = X(t->cbl, m, 8, fr); t->cbu = X(t->cbu, m, 8, fr);
  EACH(t->conname, m, *e = S(*e, fr));
  EACH(t->arows, m, ROW(e));
  t->bardim = X(t->bardim, t->numbarvar, 4, fr);
  EACH(t->barvarname, t->numbarvar, *e = S(*e, fr));
  EACH(t->symmats, t->numsymmat, (e->subk = X(e->subk, e->nz, 4, fr), e->subl = X(e->subl, e->nz, 4, fr), e->val = X(e->val, e->nz, 8, fr)));
  EACH(t->bara, t->numbara, MS(e->m));
  t->barcj = X(t->barcj, t->numbarc, 8, fr);
  EACH(t->barc, t->numbarc, MS(*e));
  EACH(t->frows, t->numafe, ROW(e));
  t->g = X(t->g, t->numafe, 8, fr);
  EACH(t->barf, t->numbarf, MS(e->m));
  EACH(t->doms, t->numdom, e->alpha = X(e->alpha, e->nleft, 8, fr));
  EACH(t->accs, t->numacc, (e->afe = X(e->afe, e->n, 8, fr), e->b = X(e->b, e->n, 8, fr), e->name = S(e->name, fr)));
  EACH(t->djcs, t->numdjc, (e->termsize = X(e->termsize, e->numterms, 8, fr), e->dom = X(e->dom, e->ndom, 8, fr),
                            e->afe = X(e->afe, e->nafe, 8, fr), e->b = X(e->b, e->nafe, 8, fr), e->name = S(e->name, fr)));
}

EXPORT int32_t MSK_XX_maketask(void *env, int32_t maxnumcon, int32_t maxnumvar, void **task)
{
  CHK(task, RES_ERR_NULL_POINTER);
  stub_task *t = xcalloc(1, sizeof *t);
  t->env = env;
  defaults(t);
  *task = t;
  return RES_OK;
}

EXPORT int32_t MSK_XX_clonetask(void *task, void **clonedtask)
{
  TASK(task); CHK(clonedtask, RES_ERR_NULL_POINTER);
  stub_task *c = xcalloc(1, sizeof *c);
  *c = *t;
  memset(c->sfunc, 0, sizeof c->sfunc); memset(c->shandle, 0, sizeof c->shandle);
  c->cbfunc = NULL; c->cbhandle = NULL;
  walk(c, 0);
  *clonedtask = c;
  return RES_OK;
}

EXPORT int32_t MSK_XX_deletetask(void **task)
{
  if (!task || !*task) return RES_OK;
  walk(*task, 1);
  free(*task);
  *task = NULL;
  return RES_OK;
}

/* ---- streams, callback ---- */
EXPORT int32_t MSK_XX_linkfunctotaskstream(void *task, int32_t whichstream, void *handle, MSKstreamfunc func)
{
  TASK(task); CHK(whichstream >= 0 && whichstream < 4, RES_ERR_ARGUMENT);
  t->sfunc[whichstream] = func; t->shandle[whichstream] = handle;
  return RES_OK;
}

EXPORT int32_t MSK_XX_unlinkfuncfromtaskstream(void *task, int32_t whichstream) { return MSK_XX_linkfunctotaskstream(task, whichstream, NULL, NULL); }

EXPORT int32_t MSK_XX_putcallbackfunc(void *task, MSKcallbackfunc func, void *handle)
{
  TASK(task);
  t->cbfunc = func; t->cbhandle = func ? handle : NULL;
  return RES_OK;
}

/* ---- parameters, information items ---- */
EXPORT int32_t MSK_XX_putintparam(void *task, int32_t param, int32_t value)
{
  TASK(task); CHK(param >= 0 && param < NUM_IPAR, RES_ERR_INDEX_PARAM);
  t->ipar[param] = value;
  return RES_OK;
}

/* sets a named int or double parameter; MSK_IPAR_ and MSK_DPAR_ names are accepted by both setters */
static int32_t putna(void *task, const char *name, double value)
{
  TASK(task);
  int kind = 0, i = pname(name, &kind);
  CHK(i >= 0, RES_ERR_PARAM_NAME); CHK(kind < 2, RES_ERR_PARAM_TYPE);
  if (kind) t->dpar[i] = value; else t->ipar[i] = (int32_t)value;
  return RES_OK;
}
EXPORT int32_t MSK_XX_putnaintparam(void *task, const char *name, int32_t value) { return putna(task, name, value); }
EXPORT int32_t MSK_XX_putnadouparam(void *task, const char *name, double value) { return putna(task, name, value); }

EXPORT int32_t MSK_XX_putnastrparam(void *task, const char *name, const char *value)
{
  TASK(task);
  int kind = 0, i = pname(name, &kind);
  CHK(i >= 0, RES_ERR_PARAM_NAME); CHK(kind == 2, RES_ERR_PARAM_TYPE);
  free(t->spar[i]); t->spar[i] = S(value, 0);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putoptserverhost(void *task, const char *host)
{
  TASK(task);
  free(t->optserverhost); t->optserverhost = S(host, 0);
  return MSK_XX_putnastrparam(task, "MSK_SPAR_REMOTE_OPTSERVER_HOST", host);
}

EXPORT int32_t MSK_XX_getdouinf(void *task, int32_t which, double *value)
{
  TASK(task); CHK(which >= 0 && which < NUM_DINF, RES_ERR_INDEX_INF);
  *value = t->dinf[which];
  return RES_OK;
}

EXPORT int32_t MSK_XX_getintinf(void *task, int32_t which, int32_t *value)
{
  TASK(task); CHK(which >= 0 && which < NUM_IINF, RES_ERR_INDEX_INF);
  *value = t->iinf[which];
  return RES_OK;
}

EXPORT int32_t MSK_XX_getlintinf(void *task, int32_t which, int64_t *value)
{
  TASK(task); CHK(which >= 0 && which < NUM_LIINF, RES_ERR_INDEX_INF);
  *value = t->liinf[which];
  return RES_OK;
}

/* ---- names: kind 0 variables, 1 constraints, 2 barvars, 3 ACCs, 4 DJCs ---- */
static const int32_t kind_err[5] = {RES_ERR_INDEX_VAR, RES_ERR_INDEX_CON, RES_ERR_INDEX_BARVAR, RES_ERR_INDEX_ACC, RES_ERR_INDEX_DJC};
static int64_t nitems(stub_task *t, int kind)
{
  int64_t n[5] = {t->numvar, t->numcon, t->numbarvar, t->numacc, t->numdjc};
  return n[kind];
}
static char **slot(stub_task *t, int kind, int64_t i)
{
  switch (kind) {
  case 0: return &t->varname[i];
  case 1: return &t->conname[i];
  case 2: return &t->barvarname[i];
  case 3: return &t->accs[i].name;
  default: return &t->djcs[i].name;
  }
}

static int32_t putname(void *task, int kind, int64_t i, const char *name)
{
  TASK(task); CHK(i >= 0 && i < nitems(t, kind), kind_err[kind]);
  char **s = slot(t, kind, i);
  free(*s); *s = S(name, 0);
  return RES_OK;
}
EXPORT int32_t MSK_XX_puttaskname(void *task, const char *name) { TASK(task); free(t->taskname); t->taskname = S(name, 0); return RES_OK; }
EXPORT int32_t MSK_XX_putobjname(void *task, const char *name) { TASK(task); free(t->objname); t->objname = S(name, 0); return RES_OK; }
EXPORT int32_t MSK_XX_putvarname(void *task, int32_t j, const char *name) { return putname(task, 0, j, name); }
EXPORT int32_t MSK_XX_putconname(void *task, int32_t i, const char *name) { return putname(task, 1, i, name); }
EXPORT int32_t MSK_XX_putbarvarname(void *task, int32_t j, const char *name) { return putname(task, 2, j, name); }
EXPORT int32_t MSK_XX_putaccname(void *task, int64_t accidx, const char *name) { return putname(task, 3, accidx, name); }
EXPORT int32_t MSK_XX_putdjcname(void *task, int64_t djcidx, const char *name) { return putname(task, 4, djcidx, name); }
EXPORT int32_t MSK_XX_putconename(void *task, int32_t k, const char *name) { TASK(task); return RES_ERR_INDEX; }  /* there are no cones */

/* formats one name: "{a}" is the name of index ix[a] when axis a has names (axn[a]), else its decimal value;
 * "{{" and "}}" give braces; any other '{' is an error; everything else is copied.  f == NULL only checks. */
static int32_t fmtname(FILE *f, const char *p, int32_t nd, const int64_t *ix, const char *const *const *axn)
{
  for (; *p; p++) {
    if ((*p == '{' || *p == '}') && p[1] == *p) { if (f) fputc(*p, f); p++; continue; }
    if (*p != '{') { if (f) fputc(*p, f); continue; }
    char *e; long a = strtol(p + 1, &e, 10);
    CHK(isdigit((unsigned char)p[1]) && *e == '}' && a < nd, RES_ERR_ARGUMENT);
    if (f && axn[a]) fputs(axn[a][ix[a]] ? axn[a][ix[a]] : "", f);
    else if (f) fprintf(f, "%" PRId64, ix[a]);
    p = e;
  }
  return RES_OK;
}

/* generate*names: item k (sub32 or sub64) is element sp[k] (or k) of the row-major array of shape dims */
static int32_t genames(void *task, int kind, int64_t num, const int32_t *s32, const int64_t *s64, const char *fmt,
                       int32_t ndims, const int32_t *dims, const int64_t *sp, int32_t nnamed, const int32_t *named,
                       int64_t numnames, const char *const *names)
{
  TASK(task); CHK(fmt, RES_ERR_NULL_POINTER); CHK(ndims >= 0 && num >= 0 && nnamed >= 0, RES_ERR_ARGUMENT);
  const char *const *axn[ndims + 1];
  int64_t ix[ndims + 1], total = 1, off = 0, n = nitems(t, kind);
  for (int32_t a = 0; a < ndims; a++) { CHK(dims[a] >= 0, RES_ERR_DIMENSION); total *= dims[a]; axn[a] = NULL; }
  for (int32_t k = 0; k < nnamed; k++) {
    CHK(named[k] >= 0 && named[k] < ndims, RES_ERR_INDEX);
    axn[named[k]] = names + off;
    off += dims[named[k]];
  }
  CHK(off <= numnames, RES_ERR_DIMENSION);
  for (int64_t k = 0; k < num; k++) {
    int64_t i = s32 ? s32[k] : s64[k], l = sp ? sp[k] : k;
    CHK(i >= 0 && i < n, kind_err[kind]); CHK(l >= 0 && l < total, RES_ERR_INDEX);
  }
  memset(ix, 0, sizeof ix);
  CHK0(fmtname(NULL, fmt, ndims, ix, axn));
  for (int64_t k = 0; k < num; k++) {
    int64_t l = sp ? sp[k] : k;
    for (int32_t a = ndims - 1; a >= 0; a--) { ix[a] = l % dims[a]; l /= dims[a]; }
    char *buf; size_t len;
    FILE *f = open_memstream(&buf, &len);
    fmtname(f, fmt, ndims, ix, axn);
    fclose(f);
    char **s = slot(t, kind, s32 ? s32[k] : s64[k]);
    free(*s); *s = buf;
  }
  return RES_OK;
}
#define GENAMES(name, kind, itype, sub) \
  EXPORT int32_t MSK_XX_generate##name##names(void *task, itype num, const itype *sub, const char *fmt, int32_t ndims, \
      const int32_t *dims, const int64_t *sp, int32_t numnamedaxis, const int32_t *namedaxisidxs, int64_t numnames, \
      const char *const *names) \
  { return genames(task, kind, num, kind < 3 ? (const int32_t *)sub : NULL, kind < 3 ? NULL : (const int64_t *)sub, \
                   fmt, ndims, dims, sp, numnamedaxis, namedaxisidxs, numnames, names); }
GENAMES(var, 0, int32_t, subj)
GENAMES(con, 1, int32_t, subi)
GENAMES(barvar, 2, int32_t, subj)
GENAMES(acc, 3, int64_t, sub)
GENAMES(djc, 4, int64_t, sub)

/* ---- sizes ---- */
#define GETNUM(name, type, expr) EXPORT int32_t MSK_XX_##name(void *task, type *num) { TASK(task); *num = (expr); return RES_OK; }
GETNUM(getnumvar, int32_t, t->numvar)
GETNUM(getnumcon, int32_t, t->numcon)
GETNUM(getnumcone, int32_t, 0)
GETNUM(getnumbarvar, int32_t, t->numbarvar)
GETNUM(getnumafe, int64_t, t->numafe)
GETNUM(getnumacc, int64_t, t->numacc)
GETNUM(getaccntot, int64_t, tsk_accntot(t))
GETNUM(getnumdjc, int64_t, t->numdjc)

EXPORT int32_t MSK_XX_getnumbaranz(void *task, int64_t *nz)
{
  TASK(task);
  *nz = 0;
  for (int64_t k = 0; k < t->numbara; k++) *nz += t->bara[k].m.nterm > 0;
  return RES_OK;
}

EXPORT int32_t MSK_XX_getdimbarvarj(void *task, int32_t j, int32_t *dim)
{
  TASK(task); CHK(j >= 0 && j < t->numbarvar, RES_ERR_INDEX_BARVAR);
  *dim = t->bardim[j];
  return RES_OK;
}

EXPORT int32_t MSK_XX_getaccn(void *task, int64_t accidx, int64_t *n)
{
  TASK(task); CHK(accidx >= 0 && accidx < t->numacc, RES_ERR_INDEX_ACC);
  *n = t->accs[accidx].n;
  return RES_OK;
}

/* ---- appends and removal ---- */
EXPORT int32_t MSK_XX_appendvars(void *task, int32_t num)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  int32_t n = t->numvar;
  t->vbk = gr(t->vbk, n, num, 4); t->vtype = gr(t->vtype, n, num, 4);
  t->vbl = gr(t->vbl, n, num, 8); t->vbu = gr(t->vbu, n, num, 8); t->c = gr(t->c, n, num, 8);
  t->varname = gr(t->varname, n, num, sizeof(char *));
  for (int32_t j = n; j < n + num; j++) {
    t->vbk[j] = BK_FR; t->vtype[j] = VT_CONT; t->vbl[j] = -HUGE_VAL; t->vbu[j] = HUGE_VAL; t->c[j] = 0; t->varname[j] = NULL;
  }
  t->numvar = n + num;
  sol_grow(t, 0, n, n + num);
  return RES_OK;
}

EXPORT int32_t MSK_XX_appendcons(void *task, int32_t num)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  int32_t m = t->numcon;
  t->cbk = gr(t->cbk, m, num, 4); t->cbl = gr(t->cbl, m, num, 8); t->cbu = gr(t->cbu, m, num, 8);
  t->conname = gr(t->conname, m, num, sizeof(char *)); t->arows = gr(t->arows, m, num, sizeof(sprow));
  for (int32_t i = m; i < m + num; i++) {
    t->cbk[i] = BK_FR; t->cbl[i] = -HUGE_VAL; t->cbu[i] = HUGE_VAL; t->conname[i] = NULL;
    memset(&t->arows[i], 0, sizeof(sprow));
  }
  t->numcon = m + num;
  sol_grow(t, 1, m, m + num);
  return RES_OK;
}

EXPORT int32_t MSK_XX_appendbarvars(void *task, int32_t num, const int32_t *dim)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  for (int32_t k = 0; k < num; k++) CHK(dim[k] >= 1, RES_ERR_DIMENSION);
  int64_t nb = tsk_numbarelm(t);
  int32_t p = t->numbarvar;
  t->bardim = gr(t->bardim, p, num, 4); t->barvarname = gr(t->barvarname, p, num, sizeof(char *));
  for (int32_t k = 0; k < num; k++) { t->bardim[p + k] = dim[k]; t->barvarname[p + k] = NULL; }
  t->numbarvar = p + num;
  sol_grow(t, 2, nb, tsk_numbarelm(t));
  return RES_OK;
}

EXPORT int32_t MSK_XX_appendafes(void *task, int64_t num)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  t->frows = gr(t->frows, t->numafe, num, sizeof(sprow)); t->g = gr(t->g, t->numafe, num, 8);
  memset(t->frows + t->numafe, 0, num * sizeof(sprow)); memset(t->g + t->numafe, 0, num * 8);
  t->numafe += num;
  return RES_OK;
}

EXPORT int32_t MSK_XX_appenddjcs(void *task, int64_t num)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  t->djcs = gr(t->djcs, t->numdjc, num, sizeof(djc));
  memset(t->djcs + t->numdjc, 0, num * sizeof(djc));
  t->numdjc += num;
  return RES_OK;
}

static void row_renum(sprow *r, const int32_t *map)
{
  int32_t q = 0;
  for (int32_t p = 0; p < r->nnz; p++) if (map[r->sub[p]] >= 0) { r->sub[q] = map[r->sub[p]]; r->val[q++] = r->val[p]; }
  r->nnz = q;
}

EXPORT int32_t MSK_XX_removevars(void *task, int32_t num, const int32_t *subset)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(subset, num, t->numvar, RES_ERR_INDEX_VAR);
  int32_t n = t->numvar, k = 0, *map = xcalloc(n, 4);
  for (int32_t i = 0; i < num; i++) map[subset[i]] = 1;
  for (int32_t j = 0; j < n; j++) map[j] = map[j] ? -1 : k++;
  for (int32_t j = 0; j < n; j++) {
    int32_t q = map[j];
    if (q < 0) { free(t->varname[j]); continue; }
    t->vbk[q] = t->vbk[j]; t->vtype[q] = t->vtype[j]; t->vbl[q] = t->vbl[j]; t->vbu[q] = t->vbu[j];
    t->c[q] = t->c[j]; t->varname[q] = t->varname[j];
    for (int s = 0; s < 3; s++) if (t->sol[s].defined) {
      solution *x = &t->sol[s];
      x->xx[q] = x->xx[j]; x->slx[q] = x->slx[j]; x->sux[q] = x->sux[j];
    }
  }
  for (int32_t i = 0; i < t->numcon; i++) row_renum(&t->arows[i], map);
  for (int64_t i = 0; i < t->numafe; i++) row_renum(&t->frows[i], map);
  t->numvar = k;
  free(map);
  return RES_OK;
}

/* ---- linear data ---- */
static int32_t sp_pos(const sprow *r, int32_t j)
{
  int32_t lo = 0, hi = r->nnz;
  while (lo < hi) { int32_t m = (lo + hi) / 2; if (r->sub[m] < j) lo = m + 1; else hi = m; }
  return lo;
}

/* sets (add == 0) or adds to entry j of row r; an entry that becomes 0 is removed */
static void sp_set(sprow *r, int32_t j, double v, int add)
{
  int32_t p = sp_pos(r, j);
  if (p < r->nnz && r->sub[p] == j) {
    if (add) v += r->val[p];
    if (v != 0) { r->val[p] = v; return; }
    r->nnz--;
    memmove(r->sub + p, r->sub + p + 1, (r->nnz - p) * 4); memmove(r->val + p, r->val + p + 1, (r->nnz - p) * 8);
    return;
  }
  if (v == 0) return;
  if (r->nnz == r->cap) {
    r->cap = r->cap ? 2 * r->cap : 4;
    r->sub = xrealloc(r->sub, r->cap * 4); r->val = xrealloc(r->val, r->cap * 8);
  }
  memmove(r->sub + p + 1, r->sub + p, (r->nnz - p) * 4); memmove(r->val + p + 1, r->val + p, (r->nnz - p) * 8);
  r->sub[p] = j; r->val[p] = v; r->nnz++;
}

/* row r becomes the entries sub/val[b..e) (duplicates summed) */
static void sp_assign(sprow *r, int64_t b, int64_t e, const int32_t *sub, const double *val)
{
  r->nnz = 0;
  for (int64_t p = b; p < e; p++) sp_set(r, sub[p], val[p], 1);
}

static int32_t chk_range(int64_t b, int64_t e, int64_t lim, const int32_t *sub, int64_t n, int32_t err)
{
  CHK(b >= 0 && b <= e && e <= lim, RES_ERR_ARGUMENT);
  IDX(sub + b, e - b, n, err);
  return RES_OK;
}

static int32_t bounds(int32_t num, const int32_t *sub, int32_t n, int32_t err, const int32_t *bk,
                      const double *bl, const double *bu, int32_t *K, double *L, double *U)
{
  CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(sub, num, n, err);
  for (int32_t i = 0; i < num; i++) CHK(bk[i] >= BK_LO && bk[i] <= BK_RA, RES_ERR_BOUND_KEY);
  for (int32_t i = 0; i < num; i++) {
    int32_t k = sub[i], b = bk[i];
    K[k] = b;
    L[k] = b == BK_UP || b == BK_FR ? -HUGE_VAL : bl[i];
    U[k] = b == BK_LO || b == BK_FR ? HUGE_VAL : b == BK_FX ? bl[i] : bu[i];
  }
  return RES_OK;
}
EXPORT int32_t MSK_XX_putvarboundlist(void *task, int32_t num, const int32_t *sub, const int32_t *bk, const double *bl, const double *bu)
{ TASK(task); return bounds(num, sub, t->numvar, RES_ERR_INDEX_VAR, bk, bl, bu, t->vbk, t->vbl, t->vbu); }
EXPORT int32_t MSK_XX_putconboundlist(void *task, int32_t num, const int32_t *sub, const int32_t *bk, const double *bl, const double *bu)
{ TASK(task); return bounds(num, sub, t->numcon, RES_ERR_INDEX_CON, bk, bl, bu, t->cbk, t->cbl, t->cbu); }

EXPORT int32_t MSK_XX_putvartypelist(void *task, int32_t num, const int32_t *subj, const int32_t *vartype)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(subj, num, t->numvar, RES_ERR_INDEX_VAR);
  for (int32_t k = 0; k < num; k++) CHK(vartype[k] == VT_CONT || vartype[k] == VT_INT, RES_ERR_ARGUMENT);
  for (int32_t k = 0; k < num; k++) t->vtype[subj[k]] = vartype[k];
  return RES_OK;
}

EXPORT int32_t MSK_XX_putclist(void *task, int32_t num, const int32_t *subj, const double *val)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(subj, num, t->numvar, RES_ERR_INDEX_VAR);
  for (int32_t k = 0; k < num; k++) t->c[subj[k]] = val[k];
  return RES_OK;
}

EXPORT int32_t MSK_XX_putcfix(void *task, double cfix) { TASK(task); t->cfix = cfix; return RES_OK; }

EXPORT int32_t MSK_XX_putobjsense(void *task, int32_t sense)
{
  TASK(task); CHK(sense == SENSE_MIN || sense == SENSE_MAX, RES_ERR_ARGUMENT);
  t->sense = sense;
  return RES_OK;
}

EXPORT int32_t MSK_XX_putarowlist(void *task, int32_t num, const int32_t *sub, const int64_t *ptrb, const int64_t *ptre,
                                  const int32_t *asub, const double *aval)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(sub, num, t->numcon, RES_ERR_INDEX_CON);
  for (int32_t i = 0; i < num; i++) CHK0(chk_range(ptrb[i], ptre[i], INT64_MAX, asub, t->numvar, RES_ERR_INDEX_VAR));
  for (int32_t i = 0; i < num; i++) sp_assign(&t->arows[sub[i]], ptrb[i], ptre[i], asub, aval);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putacollist(void *task, int32_t num, const int32_t *sub, const int64_t *ptrb, const int64_t *ptre,
                                  const int32_t *asub, const double *aval)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(sub, num, t->numvar, RES_ERR_INDEX_VAR);
  for (int32_t i = 0; i < num; i++) CHK0(chk_range(ptrb[i], ptre[i], INT64_MAX, asub, t->numcon, RES_ERR_INDEX_CON));
  int32_t *map = xcalloc(t->numvar, 4);
  for (int32_t j = 0; j < t->numvar; j++) map[j] = j;
  for (int32_t i = 0; i < num; i++) map[sub[i]] = -1;
  for (int32_t i = 0; i < t->numcon; i++) row_renum(&t->arows[i], map);
  for (int32_t i = 0; i < num; i++)
    for (int64_t p = ptrb[i]; p < ptre[i]; p++) sp_set(&t->arows[asub[p]], sub[i], aval[p], 1);
  free(map);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putaijlist(void *task, int64_t num, const int32_t *subi, const int32_t *subj, const double *valij)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(subi, num, t->numcon, RES_ERR_INDEX_CON);
  IDX(subj, num, t->numvar, RES_ERR_INDEX_VAR);
  for (int64_t k = 0; k < num; k++) sp_set(&t->arows[subi[k]], subj[k], valij[k], 0);
  return RES_OK;
}

/* ---- semidefinite data ---- */
EXPORT int32_t MSK_XX_appendsparsesymmatlist(void *task, int32_t num, const int32_t *dims, const int64_t *nz,
                                             const int32_t *subk, const int32_t *subl, const double *val, int64_t *idx)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  int64_t o = 0;
  for (int32_t m = 0; m < num; m++) {
    CHK(dims[m] >= 1, RES_ERR_DIMENSION); CHK(nz[m] >= 0, RES_ERR_ARGUMENT);
    for (int64_t z = o; z < o + nz[m]; z++) CHK(subl[z] >= 0 && subl[z] <= subk[z] && subk[z] < dims[m], RES_ERR_SYMMAT_ENTRY);
    o += nz[m];
  }
  t->symmats = gr(t->symmats, t->numsymmat, num, sizeof(symmat));
  o = 0;
  for (int32_t m = 0; m < num; m++) {
    symmat *s = &t->symmats[t->numsymmat];
    s->dim = dims[m]; s->nz = nz[m];
    s->subk = X((void *)(subk + o), nz[m], 4, 0); s->subl = X((void *)(subl + o), nz[m], 4, 0); s->val = X((void *)(val + o), nz[m], 8, 0);
    o += nz[m];
    idx[m] = t->numsymmat++;
  }
  return RES_OK;
}

/* the barA/barF entry (i,j), created (empty) if absent and create is set, else NULL */
static barentry *bar_get(barentry **tab, int64_t *num, int64_t i, int32_t j, int create)
{
  for (int64_t k = *num - 1; k >= 0; k--) if ((*tab)[k].i == i && (*tab)[k].j == j) return &(*tab)[k];
  if (!create) return NULL;
  *tab = gr(*tab, *num, 1, sizeof(barentry));
  barentry *e = &(*tab)[(*num)++];
  memset(e, 0, sizeof *e); e->i = i; e->j = j;
  return e;
}

static void bar_clear(barentry *tab, int64_t num, int64_t i, int32_t j) { barentry *e = bar_get(&tab, &num, i, j, 0); if (e) e->m.nterm = 0; }

static void ms_add(matsum *m, int64_t mat, double w)
{
  m->mat = gr(m->mat, m->nterm, 1, 8); m->w = gr(m->w, m->nterm, 1, 8);
  m->mat[m->nterm] = mat; m->w[m->nterm++] = w;
}

/* adds the terms w[b..e) * M[mat[b..e)] to entry (i,j) */
static void bar_add(barentry **tab, int64_t *num, int64_t i, int32_t j, int64_t b, int64_t e, const int64_t *mat, const double *w)
{
  if (b == e) return;
  matsum *m = &bar_get(tab, num, i, j, 1)->m;
  for (int64_t p = b; p < e; p++) ms_add(m, mat[p], w[p]);
}

/* checks the terms mat[b..e) for barvar j */
static int32_t chk_mats(stub_task *t, int64_t b, int64_t e, const int64_t *mat, int32_t j)
{
  CHK(j >= 0 && j < t->numbarvar, RES_ERR_INDEX_BARVAR); CHK(b >= 0 && b <= e, RES_ERR_ARGUMENT);
  for (int64_t p = b; p < e; p++) {
    CHK(mat[p] >= 0 && mat[p] < t->numsymmat, RES_ERR_INDEX_SYMMAT);
    CHK(t->symmats[mat[p]].dim == t->bardim[j], RES_ERR_DIMENSION);
  }
  return RES_OK;
}

EXPORT int32_t MSK_XX_putbaraij(void *task, int32_t i, int32_t j, int64_t num, const int64_t *sub, const double *weights)
{
  TASK(task); CHK(i >= 0 && i < t->numcon, RES_ERR_INDEX_CON);
  CHK0(chk_mats(t, 0, num, sub, j));
  bar_clear(t->bara, t->numbara, i, j);
  bar_add(&t->bara, &t->numbara, i, j, 0, num, sub, weights);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putbaraijlist(void *task, int32_t num, const int32_t *subi, const int32_t *subj,
                                    const int64_t *alphaptrb, const int64_t *alphaptre, const int64_t *matidx, const double *weights)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(subi, num, t->numcon, RES_ERR_INDEX_CON);
  for (int32_t k = 0; k < num; k++) CHK0(chk_mats(t, alphaptrb[k], alphaptre[k], matidx, subj[k]));
  for (int32_t k = 0; k < num; k++) bar_clear(t->bara, t->numbara, subi[k], subj[k]);
  for (int32_t k = 0; k < num; k++) bar_add(&t->bara, &t->numbara, subi[k], subj[k], alphaptrb[k], alphaptre[k], matidx, weights);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putbararowlist(void *task, int32_t num, const int32_t *subi, const int64_t *ptrb, const int64_t *ptre,
                                     const int32_t *subj, const int64_t *nummat, const int64_t *matidx, const double *weights)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(subi, num, t->numcon, RES_ERR_INDEX_CON);
  int64_t K = 0;
  for (int32_t i = 0; i < num; i++) { CHK(ptrb[i] >= 0 && ptrb[i] <= ptre[i], RES_ERR_ARGUMENT); if (ptre[i] > K) K = ptre[i]; }
  int64_t *off = xcalloc(K + 1, 8);   /* the terms of subj[k] start at off[k] */
  int32_t r = RES_OK;
  for (int64_t k = 0; k < K; k++) off[k + 1] = off[k] + (nummat[k] > 0 ? nummat[k] : 0);
  for (int32_t i = 0; i < num && !r; i++)
    for (int64_t k = ptrb[i]; k < ptre[i] && !r; k++) r = nummat[k] < 0 ? RES_ERR_ARGUMENT : chk_mats(t, off[k], off[k + 1], matidx, subj[k]);
  if (!r) {
    for (int32_t i = 0; i < num; i++) for (int64_t e = 0; e < t->numbara; e++) if (t->bara[e].i == subi[i]) t->bara[e].m.nterm = 0;
    for (int32_t i = 0; i < num; i++)
      for (int64_t k = ptrb[i]; k < ptre[i]; k++) bar_add(&t->bara, &t->numbara, subi[i], subj[k], off[k], off[k + 1], matidx, weights);
  }
  free(off);
  return r;
}

EXPORT int32_t MSK_XX_putbarcblocktriplet(void *task, int64_t num, const int32_t *subj, const int32_t *subk,
                                          const int32_t *subl, const double *valjkl)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(subj, num, t->numbarvar, RES_ERR_INDEX_BARVAR);
  for (int64_t z = 0; z < num; z++) CHK(subl[z] >= 0 && subl[z] <= subk[z] && subk[z] < t->bardim[subj[z]], RES_ERR_SYMMAT_ENTRY);
  char *done = xcalloc(t->numbarvar, 1);
  for (int64_t z = 0; z < num; z++) {
    int32_t j = subj[z];
    if (done[j]) continue;
    done[j] = 1;
    t->symmats = gr(t->symmats, t->numsymmat, 1, sizeof(symmat));
    symmat *s = &t->symmats[t->numsymmat];
    memset(s, 0, sizeof *s); s->dim = t->bardim[j];
    for (int64_t y = z; y < num; y++) {
      if (subj[y] != j) continue;
      s->subk = gr(s->subk, s->nz, 1, 4); s->subl = gr(s->subl, s->nz, 1, 4); s->val = gr(s->val, s->nz, 1, 8);
      s->subk[s->nz] = subk[y]; s->subl[s->nz] = subl[y]; s->val[s->nz++] = valjkl[y];
    }
    int64_t q = 0;
    while (q < t->numbarc && t->barcj[q] != j) q++;
    if (q == t->numbarc) {
      t->barcj = gr(t->barcj, q, 1, 8); t->barc = gr(t->barc, q, 1, sizeof(matsum));
      memset(&t->barc[q], 0, sizeof(matsum)); t->barcj[q] = j; t->numbarc++;
    }
    t->barc[q].nterm = 0;
    ms_add(&t->barc[q], t->numsymmat++, 1);
  }
  free(done);
  return RES_OK;
}

EXPORT int32_t MSK_XX_getbarasparsity(void *task, int64_t maxnumnz, int64_t *numnz, int64_t *idxij)
{
  TASK(task);
  int64_t n = 0;
  MSK_XX_getnumbaranz(task, &n);
  CHK(n <= maxnumnz, RES_ERR_ARRAY_TOO_SMALL);
  *numnz = n; n = 0;
  for (int64_t k = 0; k < t->numbara; k++) if (t->bara[k].m.nterm) idxij[n++] = k;
  return RES_OK;
}

EXPORT int32_t MSK_XX_getbaraidxij(void *task, int64_t idx, int32_t *i, int32_t *j)
{
  TASK(task); CHK(idx >= 0 && idx < t->numbara, RES_ERR_INDEX);
  *i = (int32_t)t->bara[idx].i; *j = t->bara[idx].j;
  return RES_OK;
}

/* ---- affine expressions ---- */
EXPORT int32_t MSK_XX_emptyafefrowlist(void *task, int64_t num, const int64_t *afeidx)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(afeidx, num, t->numafe, RES_ERR_INDEX_AFE);
  for (int64_t k = 0; k < num; k++) t->frows[afeidx[k]].nnz = 0;
  return RES_OK;
}

EXPORT int32_t MSK_XX_emptyafebarfrowlist(void *task, int64_t num, const int64_t *afeidx)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(afeidx, num, t->numafe, RES_ERR_INDEX_AFE);
  char *mark = xcalloc(t->numafe, 1);
  for (int64_t k = 0; k < num; k++) mark[afeidx[k]] = 1;
  for (int64_t e = 0; e < t->numbarf; e++) if (mark[t->barf[e].i]) t->barf[e].m.nterm = 0;
  free(mark);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putafeglist(void *task, int64_t num, const int64_t *afeidx, const double *g)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(afeidx, num, t->numafe, RES_ERR_INDEX_AFE);
  for (int64_t k = 0; k < num; k++) t->g[afeidx[k]] = g[k];
  return RES_OK;
}

EXPORT int32_t MSK_XX_putafefrowlist(void *task, int64_t num, const int64_t *afeidx, const int32_t *numnzrow,
                                     const int64_t *ptrrow, int64_t lenidxval, const int32_t *varidx, const double *val)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(afeidx, num, t->numafe, RES_ERR_INDEX_AFE);
  for (int64_t i = 0; i < num; i++) CHK0(chk_range(ptrrow[i], ptrrow[i] + numnzrow[i], lenidxval, varidx, t->numvar, RES_ERR_INDEX_VAR));
  for (int64_t i = 0; i < num; i++) sp_assign(&t->frows[afeidx[i]], ptrrow[i], ptrrow[i] + numnzrow[i], varidx, val);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putafefentry(void *task, int64_t afeidx, int32_t varidx, double value)
{
  TASK(task); CHK(afeidx >= 0 && afeidx < t->numafe, RES_ERR_INDEX_AFE); CHK(varidx >= 0 && varidx < t->numvar, RES_ERR_INDEX_VAR);
  sp_set(&t->frows[afeidx], varidx, value, 0);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putafebarfentrylist(void *task, int64_t num, const int64_t *afeidx, const int32_t *barvaridx,
                                          const int64_t *numterm, const int64_t *ptrterm, int64_t lenterm,
                                          const int64_t *termidx, const double *termweight)
{
  TASK(task); CHK(num >= 0, RES_ERR_ARGUMENT);
  IDX(afeidx, num, t->numafe, RES_ERR_INDEX_AFE);
  for (int64_t z = 0; z < num; z++) {
    CHK(numterm[z] >= 0 && ptrterm[z] + numterm[z] <= lenterm, RES_ERR_ARGUMENT);
    CHK0(chk_mats(t, ptrterm[z], ptrterm[z] + numterm[z], termidx, barvaridx[z]));
  }
  for (int64_t z = 0; z < num; z++) bar_clear(t->barf, t->numbarf, afeidx[z], barvaridx[z]);
  for (int64_t z = 0; z < num; z++)
    bar_add(&t->barf, &t->numbarf, afeidx[z], barvaridx[z], ptrterm[z], ptrterm[z] + numterm[z], termidx, termweight);
  return RES_OK;
}

/* ---- domains ---- */
static int32_t adddom(void *task, int32_t type, int64_t n, int64_t nleft, const double *alpha, int64_t *domidx)
{
  TASK(task);
  int64_t d = (int64_t)((sqrt(8.0 * n + 1) - 1) / 2 + 0.5);
  int ok = type == DOM_QUAD ? n >= 1 : type == DOM_RQUAD ? n >= 2 : type == DOM_PGEO || type == DOM_DGEO ? n >= 2
         : type == DOM_PPOW || type == DOM_DPOW ? nleft >= 1 && n >= nleft : type == DOM_SVECPSD ? n >= 1 && d * (d + 1) / 2 == n : n >= 0;
  CHK(ok, RES_ERR_DIMENSION);
  for (int64_t i = 0; i < nleft; i++) CHK(alpha[i] > 0, RES_ERR_DOMAIN_PARAM);
  t->doms = gr(t->doms, t->numdom, 1, sizeof(domain));
  domain *D = &t->doms[t->numdom];
  D->type = type; D->n = n; D->nleft = nleft; D->alpha = X((void *)alpha, nleft, 8, 0);
  *domidx = t->numdom++;
  return RES_OK;
}
EXPORT int32_t MSK_XX_appendrdomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_R, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendrzerodomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_RZERO, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendrplusdomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_RPLUS, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendrminusdomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_RMINUS, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendquadraticconedomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_QUAD, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendrquadraticconedomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_RQUAD, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendprimalexpconedomain(void *task, int64_t *domidx) { return adddom(task, DOM_PEXP, 3, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appenddualexpconedomain(void *task, int64_t *domidx) { return adddom(task, DOM_DEXP, 3, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendprimalgeomeanconedomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_PGEO, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appenddualgeomeanconedomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_DGEO, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendsvecpsdconedomain(void *task, int64_t n, int64_t *domidx) { return adddom(task, DOM_SVECPSD, n, 0, NULL, domidx); }
EXPORT int32_t MSK_XX_appendprimalpowerconedomain(void *task, int64_t n, int64_t nleft, const double *alpha, int64_t *domidx)
{ return adddom(task, DOM_PPOW, n, nleft, alpha, domidx); }
EXPORT int32_t MSK_XX_appenddualpowerconedomain(void *task, int64_t n, int64_t nleft, const double *alpha, int64_t *domidx)
{ return adddom(task, DOM_DPOW, n, nleft, alpha, domidx); }

/* ---- ACCs and DJCs ---- */
/* checks num domains and the AFE list (exactly as long as the domains together) */
static int32_t chk_doms(stub_task *t, int64_t num, const int64_t *dom, int64_t nafe, const int64_t *afe)
{
  CHK(num >= 0, RES_ERR_ARGUMENT);
  int64_t tot = 0;
  for (int64_t k = 0; k < num; k++) { CHK(dom[k] >= 0 && dom[k] < t->numdom, RES_ERR_INDEX_DOMAIN); tot += t->doms[dom[k]].n; }
  CHK(tot == nafe, RES_ERR_DIMENSION);
  IDX(afe, nafe, t->numafe, RES_ERR_INDEX_AFE);
  return RES_OK;
}

static void acc_set(stub_task *t, acc *a, int64_t dom, const int64_t *afe, const double *b)
{
  int64_t n = t->doms[dom].n;
  free(a->afe); free(a->b);
  a->dom = dom; a->n = n;
  a->afe = X((void *)afe, n, 8, 0);
  a->b = b ? X((void *)b, n, 8, 0) : xcalloc(n, 8);
}

EXPORT int32_t MSK_XX_appendaccs(void *task, int64_t numaccs, const int64_t *domidxs, int64_t numafeidx,
                                 const int64_t *afeidxlist, const double *b)
{
  TASK(task);
  CHK0(chk_doms(t, numaccs, domidxs, numafeidx, afeidxlist));
  int64_t n0 = tsk_accntot(t), o = 0;
  t->accs = gr(t->accs, t->numacc, numaccs, sizeof(acc));
  memset(t->accs + t->numacc, 0, numaccs * sizeof(acc));
  for (int64_t k = 0; k < numaccs; k++) {
    acc_set(t, &t->accs[t->numacc + k], domidxs[k], afeidxlist + o, b ? b + o : NULL);
    o += t->doms[domidxs[k]].n;
  }
  t->numacc += numaccs;
  sol_grow(t, 3, n0, n0 + o);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putacclist(void *task, int64_t numaccs, const int64_t *accidxs, const int64_t *domidxs,
                                 int64_t numafeidx, const int64_t *afeidxlist, const double *b)
{
  TASK(task);
  CHK0(chk_doms(t, numaccs, domidxs, numafeidx, afeidxlist));
  IDX(accidxs, numaccs, t->numacc, RES_ERR_INDEX_ACC);
  int64_t *on = xcalloc(t->numacc, 8), o = 0;
  for (int64_t k = 0; k < t->numacc; k++) on[k] = t->accs[k].n;
  for (int64_t k = 0; k < numaccs; k++) {
    acc_set(t, &t->accs[accidxs[k]], domidxs[k], afeidxlist + o, b ? b + o : NULL);
    o += t->doms[domidxs[k]].n;
  }
  for (int k = 0; k < 3; k++) {   /* doty: keep the values of ACCs whose size did not change */
    solution *s = &t->sol[k];
    if (!s->defined) continue;
    double *y = xcalloc(tsk_accntot(t), 8);
    for (int64_t a = 0, p = 0, q = 0; a < t->numacc; p += on[a], q += t->accs[a].n, a++)
      if (on[a] == t->accs[a].n) memcpy(y + q, s->doty + p, on[a] * 8);
    free(s->doty); s->doty = y;
  }
  free(on);
  return RES_OK;
}

EXPORT int32_t MSK_XX_putdjcslice(void *task, int64_t idxfirst, int64_t idxlast, int64_t numdomidx, const int64_t *domidxlist,
                                  int64_t numafeidx, const int64_t *afeidxlist, const double *b, int64_t numterms,
                                  const int64_t *termsizelist, const int64_t *numtermslist)
{
  TASK(task); CHK(idxfirst >= 0 && idxfirst <= idxlast && idxlast <= t->numdjc, RES_ERR_INDEX_DJC);
  int64_t nt = 0, nd = 0;
  for (int64_t d = 0; d < idxlast - idxfirst; d++) { CHK(numtermslist[d] >= 0, RES_ERR_ARGUMENT); nt += numtermslist[d]; }
  CHK(nt == numterms, RES_ERR_DIMENSION);
  for (int64_t k = 0; k < numterms; k++) { CHK(termsizelist[k] >= 0, RES_ERR_ARGUMENT); nd += termsizelist[k]; }
  CHK(nd == numdomidx, RES_ERR_DIMENSION);
  CHK0(chk_doms(t, numdomidx, domidxlist, numafeidx, afeidxlist));
  int64_t ot = 0, od = 0, oa = 0;
  for (int64_t d = idxfirst; d < idxlast; d++) {
    djc *D = &t->djcs[d];
    int64_t ndom = 0, nafe = 0;
    for (int64_t k = ot; k < ot + numtermslist[d - idxfirst]; k++) ndom += termsizelist[k];
    for (int64_t k = od; k < od + ndom; k++) nafe += t->doms[domidxlist[k]].n;
    free(D->termsize); free(D->dom); free(D->afe); free(D->b);
    D->numterms = numtermslist[d - idxfirst]; D->ndom = ndom; D->nafe = nafe;
    D->termsize = X((void *)(termsizelist + ot), D->numterms, 8, 0);
    D->dom = X((void *)(domidxlist + od), ndom, 8, 0);
    D->afe = X((void *)(afeidxlist + oa), nafe, 8, 0);
    D->b = b ? X((void *)(b + oa), nafe, 8, 0) : xcalloc(nafe, 8);
    ot += D->numterms; od += ndom; oa += nafe;
  }
  return RES_OK;
}

/* ---- solve and solutions ---- */
static double now(void) { struct timespec ts; clock_gettime(CLOCK_MONOTONIC, &ts); return ts.tv_sec + 1e-9 * ts.tv_nsec; }

/* runs the tasks one after another; in a race the first to finish wins and the rest lose; maxtime <= 0: no limit */
EXPORT int32_t MSK_XX_optimizebatch(void *env, int32_t israce, double maxtime, int32_t numthreads,
                                    int64_t numtask, void **task, int32_t *trmcode, int32_t *rcode)
{
  CHK(numtask >= 0, RES_ERR_ARGUMENT);
  for (int64_t i = 0; i < numtask; i++) CHK(task[i], RES_ERR_NULL_TASK);
  double t0 = now();
  int done = 0;
  for (int64_t i = 0; i < numtask; i++) {
    stub_task *t = task[i];
    double left = maxtime - (now() - t0), keep = t->dpar[DPAR_OPTIMIZER_MAX_TIME];
    rcode[i] = RES_OK;
    for (int k = 0; k < 3; k++) tsk_sol_free(&t->sol[k]);   /* a task not run keeps no earlier solution */
    if (israce && done) trmcode[i] = RES_TRM_LOST_RACE;
    else if (maxtime > 0 && left <= 0) trmcode[i] = RES_TRM_MAX_TIME;
    else {
      if (maxtime > 0 && (keep <= 0 || keep > left)) t->dpar[DPAR_OPTIMIZER_MAX_TIME] = left;
      rcode[i] = stub_optimize(t, &trmcode[i]);
      t->dpar[DPAR_OPTIMIZER_MAX_TIME] = keep;
      done = 1;
    }
  }
  return RES_OK;
}

static const char *solsta_s[] = {"UNKNOWN", "OPTIMAL", "PRIMAL_FEASIBLE", "DUAL_FEASIBLE", "PRIMAL_AND_DUAL_FEASIBLE",
  "PRIMAL_INFEASIBLE_CER", "DUAL_INFEASIBLE_CER", "PRIMAL_ILLPOSED_CER", "DUAL_ILLPOSED_CER", "INTEGER_OPTIMAL"};
static const char *prosta_s[] = {"UNKNOWN", "PRIMAL_AND_DUAL_FEASIBLE", "PRIMAL_FEASIBLE", "DUAL_FEASIBLE", "PRIMAL_INFEASIBLE",
  "DUAL_INFEASIBLE", "PRIMAL_AND_DUAL_INFEASIBLE", "ILL_POSED", "PRIMAL_INFEASIBLE_OR_UNBOUNDED"};

EXPORT int32_t MSK_XX_solutionsummary(void *task, int32_t whichstream)
{
  TASK(task); CHK(whichstream >= 0 && whichstream < 4, RES_ERR_ARGUMENT);
  static const char *sn[3] = {"Interior", "Basic", "Integer"};
  int32_t ni = 0;
  for (int32_t j = 0; j < t->numvar; j++) ni += t->vtype[j] == VT_INT;
  tsk_msg(t, whichstream, "Problem\n  Name                   : %s\n  Objective sense        : %s\n"
          "  Constraints            : %d\n  Affine conic cons.     : %" PRId64 "\n  Disjunctive cons.      : %" PRId64 "\n"
          "  Scalar variables       : %d\n  Matrix variables       : %d\n  Integer variables      : %d\n",
          t->taskname ? t->taskname : "", t->sense == SENSE_MAX ? "maximize" : "minimize", t->numcon, t->numacc,
          t->numdjc, t->numvar, t->numbarvar, ni);
  for (int k = 0; k < 3; k++) {
    solution *s = &t->sol[k];
    if (!s->defined) continue;
    tsk_msg(t, whichstream, "\n%s solution summary\n  Problem status  : %s\n  Solution status : %s\n"
            "  Primal.  obj: %.10e\n  Dual.    obj: %.10e\n", sn[k], prosta_s[s->prosta], solsta_s[s->solsta], s->pobj, s->dobj);
  }
  return RES_OK;
}

static int32_t getsol(stub_task *t, int32_t which, solution **s)
{
  CHK(which >= 0 && which < 3, RES_ERR_INDEX_SOLTYPE);
  *s = &t->sol[which];
  CHK((*s)->defined, RES_ERR_SOLUTION_UNDEFINED);
  return RES_OK;
}
#define SOL(w) TASK(task); solution *s; CHK0(getsol(t, w, &s))

EXPORT int32_t MSK_XX_solutiondef(void *task, int32_t whichsol, int32_t *isdef)
{
  TASK(task); CHK(whichsol >= 0 && whichsol < 3, RES_ERR_INDEX_SOLTYPE);
  *isdef = t->sol[whichsol].defined;
  return RES_OK;
}
EXPORT int32_t MSK_XX_getsolsta(void *task, int32_t whichsol, int32_t *solsta) { SOL(whichsol); *solsta = s->solsta; return RES_OK; }
EXPORT int32_t MSK_XX_getprosta(void *task, int32_t whichsol, int32_t *prosta) { SOL(whichsol); *prosta = s->prosta; return RES_OK; }
EXPORT int32_t MSK_XX_getprimalobj(void *task, int32_t whichsol, double *pobj) { SOL(whichsol); *pobj = s->pobj; return RES_OK; }
EXPORT int32_t MSK_XX_getdualobj(void *task, int32_t whichsol, double *dobj) { SOL(whichsol); *dobj = s->dobj; return RES_OK; }

/* gets or puts entries first..last-1 of the solution array at offset off (per variable or, con, per constraint) */
static int32_t slice(void *task, int32_t w, int32_t first, int32_t last, double *v, size_t off, int con, int put)
{
  TASK(task); CHK(w >= 0 && w < 3, RES_ERR_INDEX_SOLTYPE);
  CHK(first >= 0 && first <= last && last <= (con ? t->numcon : t->numvar), con ? RES_ERR_INDEX_CON : RES_ERR_INDEX_VAR);
  solution *s = &t->sol[w];
  if (put && !s->defined) tsk_sol_alloc(t, s);
  CHK(s->defined, RES_ERR_SOLUTION_UNDEFINED);
  double *a = *(double **)((char *)s + off) + first;
  if (put) memcpy(a, v, (size_t)(last - first) * 8); else memcpy(v, a, (size_t)(last - first) * 8);
  return RES_OK;
}
#define GETSLICE(f, con) EXPORT int32_t MSK_XX_get##f##slice(void *task, int32_t whichsol, int32_t first, int32_t last, double *v) \
  { return slice(task, whichsol, first, last, v, offsetof(solution, f), con, 0); }
GETSLICE(xx, 0) GETSLICE(slx, 0) GETSLICE(sux, 0) GETSLICE(xc, 1) GETSLICE(slc, 1) GETSLICE(suc, 1)
EXPORT int32_t MSK_XX_putxxslice(void *task, int32_t whichsol, int32_t first, int32_t last, const double *v)
{ return slice(task, whichsol, first, last, (double *)v, offsetof(solution, xx), 0, 1); }

static int32_t barslice(void *task, int32_t w, int32_t first, int32_t last, int64_t slicesize, double *v, int bars)
{
  SOL(w); CHK(first >= 0 && first <= last && last <= t->numbarvar, RES_ERR_INDEX_BARVAR);
  int64_t *o = baroffs(t), b = o[first], e = o[last];
  free(o);
  CHK(slicesize >= e - b, RES_ERR_ARRAY_TOO_SMALL);
  memcpy(v, (bars ? s->bars : s->barx) + b, (e - b) * 8);
  return RES_OK;
}
EXPORT int32_t MSK_XX_getbarxslice(void *task, int32_t whichsol, int32_t first, int32_t last, int64_t slicesize, double *v)
{ return barslice(task, whichsol, first, last, slicesize, v, 0); }
EXPORT int32_t MSK_XX_getbarsslice(void *task, int32_t whichsol, int32_t first, int32_t last, int64_t slicesize, double *v)
{ return barslice(task, whichsol, first, last, slicesize, v, 1); }

EXPORT int32_t MSK_XX_evaluateaccs(void *task, int32_t whichsol, double *activity)
{
  SOL(whichsol);
  double *v = xcalloc(t->numafe, 8);
  int64_t *o = baroffs(t), q = 0;
  for (int64_t a = 0; a < t->numafe; a++) {
    v[a] = t->g[a];
    for (int32_t p = 0; p < t->frows[a].nnz; p++) v[a] += t->frows[a].val[p] * s->xx[t->frows[a].sub[p]];
  }
  for (int64_t e = 0; e < t->numbarf; e++) {
    barentry *E = &t->barf[e];
    if (E->m.nterm) v[E->i] += tsk_matsum_dot(t, &E->m, s->barx + o[E->j], t->bardim[E->j]);
  }
  for (int64_t k = 0; k < t->numacc; k++)
    for (int64_t r = 0; r < t->accs[k].n; r++) activity[q++] = v[t->accs[k].afe[r]] - t->accs[k].b[r];
  free(v); free(o);
  return RES_OK;
}

EXPORT int32_t MSK_XX_getaccdoty(void *task, int32_t whichsol, int64_t accidx, double *doty)
{
  SOL(whichsol); CHK(accidx >= 0 && accidx < t->numacc, RES_ERR_INDEX_ACC);
  int64_t o = 0;
  for (int64_t k = 0; k < accidx; k++) o += t->accs[k].n;
  memcpy(doty, s->doty + o, t->accs[accidx].n * 8);
  return RES_OK;
}
