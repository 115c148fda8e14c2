/* Stand-in for the native optimizer library that the C# layer calls through [DllImport].
 * It is not the maker's library: it stores the problem data, solves it with its own small
 * conic solver (solver.c) and answers the same entry points.  This header is shared by
 * env.c (environment, streams, licence stand-in, dense/sparse linear algebra), task.c
 * (problem data, names, parameters, solutions, writers) and solver.c (the optimizer). */
#ifndef STUB_TASK_H
#define STUB_TASK_H

#include <stdint.h>
#include <stddef.h>
#include <stdarg.h>

#define EXPORT __attribute__((visibility("default")))

/* response codes (C# evnerel.rescode uses the same values) */
enum {
  RES_OK = 0,
  RES_ERR_UNKNOWN = 1000, RES_ERR_NULL_TASK = 1001, RES_ERR_NULL_POINTER = 1002,
  RES_ERR_INDEX = 1003, RES_ERR_INDEX_VAR = 1010, RES_ERR_INDEX_CON = 1011,
  RES_ERR_INDEX_BARVAR = 1012, RES_ERR_INDEX_AFE = 1013, RES_ERR_INDEX_ACC = 1014,
  RES_ERR_INDEX_DJC = 1015, RES_ERR_INDEX_DOMAIN = 1016, RES_ERR_INDEX_SYMMAT = 1017,
  RES_ERR_INDEX_PARAM = 1018, RES_ERR_INDEX_INF = 1019, RES_ERR_INDEX_SOLTYPE = 1020,
  RES_ERR_ARGUMENT = 1030, RES_ERR_ARRAY_TOO_SMALL = 1031, RES_ERR_DIMENSION = 1032,
  RES_ERR_DOMAIN_PARAM = 1033, RES_ERR_SYMMAT_ENTRY = 1034, RES_ERR_BOUND_KEY = 1035,
  RES_ERR_PARAM_NAME = 1040, RES_ERR_PARAM_VALUE = 1041, RES_ERR_PARAM_TYPE = 1042,
  RES_ERR_SOLUTION_UNDEFINED = 1050,
  RES_ERR_FILE_OPEN = 1060, RES_ERR_FILE_WRITE = 1061, RES_ERR_WRITE_CALLBACK = 1062,
  RES_ERR_UNSUPPORTED_FORMAT = 1063, RES_ERR_UNSUPPORTED_COMPRESSION = 1064,
  RES_ERR_REMOTE_UNSUPPORTED = 1070, RES_ERR_LICENSE = 1080, RES_ERR_OUT_OF_MEMORY = 1090,
  RES_ERR_NOT_POSDEF = 1100, RES_ERR_NUMERICAL = 1101, RES_ERR_INTERNAL = 1999,
  RES_TRM_MAX_ITERATIONS = 10000, RES_TRM_MAX_TIME = 10001, RES_TRM_USER_CALLBACK = 10002,
  RES_TRM_STALL = 10003, RES_TRM_LOST_RACE = 10004, RES_TRM_NUMERICAL_PROBLEM = 10005,
  RES_TRM_MIO_NUM_RELAXS = 10006, RES_TRM_MIO_NUM_BRANCHES = 10007
};

/* enum values shared with C# (see src/evnerel.cs) */
enum { BK_LO = 0, BK_UP = 1, BK_FX = 2, BK_FR = 3, BK_RA = 4 };
enum { VT_CONT = 0, VT_INT = 1 };
enum { SENSE_MIN = 0, SENSE_MAX = 1 };
enum { SOL_ITR = 0, SOL_BAS = 1, SOL_ITG = 2 };
enum { SOLSTA_UNKNOWN = 0, SOLSTA_OPTIMAL = 1, SOLSTA_PRIM_FEAS = 2, SOLSTA_DUAL_FEAS = 3,
       SOLSTA_PRIM_AND_DUAL_FEAS = 4, SOLSTA_PRIM_INFEAS_CER = 5, SOLSTA_DUAL_INFEAS_CER = 6,
       SOLSTA_PRIM_ILLPOSED_CER = 7, SOLSTA_DUAL_ILLPOSED_CER = 8, SOLSTA_INTEGER_OPTIMAL = 9 };
enum { PROSTA_UNKNOWN = 0, PROSTA_PRIM_AND_DUAL_FEAS = 1, PROSTA_PRIM_FEAS = 2, PROSTA_DUAL_FEAS = 3,
       PROSTA_PRIM_INFEAS = 4, PROSTA_DUAL_INFEAS = 5, PROSTA_PRIM_AND_DUAL_INFEAS = 6,
       PROSTA_ILL_POSED = 7, PROSTA_PRIM_INFEAS_OR_UNBOUNDED = 8 };
enum { STREAM_LOG = 0, STREAM_MSG = 1, STREAM_ERR = 2, STREAM_WRN = 3 };
/* domaintype */
enum { DOM_R = 0, DOM_RZERO = 1, DOM_RPLUS = 2, DOM_RMINUS = 3, DOM_QUAD = 4, DOM_RQUAD = 5,
       DOM_PEXP = 6, DOM_DEXP = 7, DOM_PPOW = 8, DOM_DPOW = 9, DOM_PGEO = 10, DOM_DGEO = 11,
       DOM_SVECPSD = 12 };
/* dataformat / compresstype */
enum { FMT_EXTENSION = 0, FMT_MPS = 1, FMT_LP = 2, FMT_OP = 3, FMT_FREE_MPS = 4, FMT_TASK = 5,
       FMT_PTF = 6, FMT_CB = 7, FMT_JSON_TASK = 8 };
enum { COMPRESS_NONE = 0, COMPRESS_FREE = 1, COMPRESS_GZIP = 2, COMPRESS_ZSTD = 3 };

#define NUM_IPAR 187
#define NUM_DPAR 61
#define NUM_SPAR 25
#define NUM_DINF 101
#define NUM_IINF 106
#define NUM_LIINF 21

/* parameter indexes the stand-in honours (iparam / dparam values) */
#define IPAR_INTPNT_MAX_ITERATIONS 19
#define IPAR_LOG 35
#define IPAR_MIO_MAX_NUM_BRANCHES 73
#define IPAR_MIO_MAX_NUM_RELAXS 74
#define IPAR_NUM_THREADS 95
#define IPAR_REMOVE_UNUSED_SOLUTIONS 127
#define DPAR_INTPNT_CO_TOL_DFEAS 16
#define DPAR_INTPNT_CO_TOL_PFEAS 20
#define DPAR_INTPNT_CO_TOL_REL_GAP 21
#define DPAR_MIO_MAX_TIME 41
#define DPAR_MIO_TOL_ABS_GAP 43
#define DPAR_MIO_TOL_REL_GAP 47
#define DPAR_OPTIMIZER_MAX_TIME 48

typedef void (*MSKstreamfunc)(void *handle, const char *str);
typedef int32_t (*MSKcallbackfunc)(void *task, void *handle, int32_t caller,
                                   const double *douinf, const int32_t *intinf, const int64_t *lintinf);
typedef int64_t (*MSKhwritefunc)(void *handle, const void *src, int64_t count);

/* one sparse row (A row or F row): nnz entries, column index and value */
typedef struct { int32_t nnz, cap; int32_t *sub; double *val; } sprow;

/* a weighted sum of stored symmetric matrices: sum_t w[t] * M[mat[t]] */
typedef struct { int64_t nterm; int64_t *mat; double *w; } matsum;

/* stored symmetric matrix, lower-triangle triplets (k >= l) */
typedef struct { int32_t dim; int64_t nz; int32_t *subk, *subl; double *val; } symmat;

/* entry of barA (row i, barvar j) or barF (afe i, barvar j); nterm == 0 means cleared.
 * The position in the table is the stable index handed out by getbarasparsity. */
typedef struct { int64_t i; int32_t j; matsum m; } barentry;

typedef struct { int32_t type; int64_t n; int64_t nleft; double *alpha; } domain;
typedef struct { int64_t dom; int64_t n; int64_t *afe; double *b; char *name; } acc;
typedef struct { int64_t numterms; int64_t *termsize; int64_t ndom; int64_t *dom;
                 int64_t nafe; int64_t *afe; double *b; char *name; } djc;

typedef struct {
  int defined;
  int32_t solsta, prosta;
  double pobj, dobj;
  double *xx, *slx, *sux;       /* numvar */
  double *xc, *slc, *suc;       /* numcon */
  double *barx, *bars;          /* sum over barvars of d(d+1)/2, packed lower triangle, column by column */
  double *doty;                 /* accntot, in ACC order */
} solution;

typedef struct stub_env {
  MSKstreamfunc sfunc[4]; void *shandle[4];
  void *sfile[4];               /* FILE* linked with linkfiletoenvstream, or NULL */
  int licwait, licdebug; char *licpath; int32_t liccode[21]; int hasliccode;
} stub_env;

typedef struct stub_task {
  stub_env *env;                /* may be NULL */
  char *taskname, *objname, *optserverhost;
  /* variables */
  int32_t numvar, capvar;
  int32_t *vbk, *vtype; double *vbl, *vbu, *c; char **varname;
  double cfix; int32_t sense;
  /* constraints */
  int32_t numcon, capcon;
  int32_t *cbk; double *cbl, *cbu; char **conname;
  sprow *arows;                 /* numcon rows of A */
  /* semidefinite */
  int32_t numbarvar; int32_t *bardim; char **barvarname;
  int64_t numsymmat; symmat *symmats;
  int64_t numbara; barentry *bara;   /* barA entries, never compacted */
  int64_t numbarc; int64_t *barcj; matsum *barc;  /* C_j for barvar barcj[t] (one entry per j) */
  /* affine expressions */
  int64_t numafe, capafe;
  sprow *frows; double *g;
  int64_t numbarf; barentry *barf;   /* barF entries (i = afe), never compacted */
  /* domains, ACCs, DJCs */
  int64_t numdom; domain *doms;
  int64_t numacc; acc *accs;
  int64_t numdjc; djc *djcs;
  /* parameters and information items (indexed by enum value) */
  int32_t ipar[NUM_IPAR]; double dpar[NUM_DPAR]; char *spar[NUM_SPAR];
  double dinf[NUM_DINF]; int32_t iinf[NUM_IINF]; int64_t liinf[NUM_LIINF];
  /* streams and callback */
  MSKstreamfunc sfunc[4]; void *shandle[4];
  MSKcallbackfunc cbfunc; void *cbhandle;
  /* solutions indexed by soltype */
  solution sol[3];
} stub_task;

/* ---- helpers shared between the files ---- */
/* printf-style message to a task stream (falls back to the env stream); honours MSK_IPAR_LOG = 0 for the log */
void tsk_msg(stub_task *t, int which, const char *fmt, ...);
/* printf-style message to an env stream */
void env_msg(stub_env *e, int which, const char *fmt, ...);
/* sum over ACCs of their sizes */
int64_t tsk_accntot(stub_task *t);
/* number of packed barvar elements, sum d(d+1)/2 */
int64_t tsk_numbarelm(stub_task *t);
/* frees the arrays of one solution and marks it undefined */
void tsk_sol_free(solution *s);
/* allocates (zeroed) all arrays of solution s for the task's current sizes and marks it defined */
int tsk_sol_alloc(stub_task *t, solution *s);
/* evaluates the value of stored matrix-sum m against packed matrix X (dimension d) : <sum w M, X> */
double tsk_matsum_dot(stub_task *t, const matsum *m, const double *Xpacked, int32_t d);

/* the optimizer (solver.c): solves the task and fills t->sol[], info items, calls callbacks.
 * Returns RES_OK (or an error code for invalid data) and writes the termination code. */
int32_t stub_optimize(stub_task *t, int32_t *trmcode);

#endif
