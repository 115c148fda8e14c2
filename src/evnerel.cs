using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
namespace evnerel
{
  /// <summary>
/// Bound keys.
/// </summary>
public enum boundkey
{
  /// <summary>
  /// The constraint or variable has a finite lower bound and an infinite upper bound.
  /// </summary>
  lo,
  /// <summary>
  /// The constraint or variable has an infinite lower bound and an finite upper bound.
  /// </summary>
  up,
  /// <summary>
  /// The constraint or variable is a fixed equality.
  /// </summary>
  fx,
  /// <summary>
  /// The constraint or variable is free.
  /// </summary>
  fr,
  /// <summary>
  /// The constraint or variable is ranged.
  /// </summary>
  ra,
};

  /// <summary>
/// Progress call-back codes.
/// </summary>
public enum callbackcode
{
  /// <summary>
  /// Begin starting the backup.
  /// </summary>
  begin_bi,
  /// <summary>
  /// Begin conic reformulation.
  /// </summary>
  begin_conic,
  /// <summary>
  /// Begin dual basis identification.
  /// </summary>
  begin_dual_bi,
  /// <summary>
  /// Begin dual sensitivity analysis.
  /// </summary>
  begin_dual_sensitivity,
  /// <summary>
  /// Begin setup for dual simplex optimizer.
  /// </summary>
  begin_dual_setup_bi,
  /// <summary>
  /// Begin dual simplex optimizer.
  /// </summary>
  begin_dual_simplex,
  /// <summary>
  /// Begin dual simplex clean-up optimizer.
  /// </summary>
  begin_dual_simplex_bi,
  /// <summary>
  /// Begin infeasibility analyzer.
  /// </summary>
  begin_infeas_ana,
  /// <summary>
  /// Begin interior-point optimizer.
  /// </summary>
  begin_intpnt,
  /// <summary>
  /// Begin waiting for license.
  /// </summary>
  begin_license_wait,
  /// <summary>
  /// Begin mixed-integer optimizer.
  /// </summary>
  begin_mio,
  /// <summary>
  /// Begin optimizer.
  /// </summary>
  begin_optimizer,
  /// <summary>
  /// Begin presolve.
  /// </summary>
  begin_presolve,
  /// <summary>
  /// Begin primal basis identification.
  /// </summary>
  begin_primal_bi,
  /// <summary>
  /// Begin primal feasibility repair.
  /// </summary>
  begin_primal_repair,
  /// <summary>
  /// Begin primal sensitivity analysis.
  /// </summary>
  begin_primal_sensitivity,
  /// <summary>
  /// Begin setup for primal simplex optimizer.
  /// </summary>
  begin_primal_setup_bi,
  /// <summary>
  /// Begin primal simplex optimizer.
  /// </summary>
  begin_primal_simplex,
  /// <summary>
  /// Begin primal simplex clean-up optimizer.
  /// </summary>
  begin_primal_simplex_bi,
  /// <summary>
  /// Begin QCQO reformulation.
  /// </summary>
  begin_qcqo_reformulate,
  /// <summary>
  /// Begin reading file.
  /// </summary>
  begin_read,
  /// <summary>
  /// Begin root cutting plane generation.
  /// </summary>
  begin_root_cutgen,
  /// <summary>
  /// Begin simplex optimizer.
  /// </summary>
  begin_simplex,
  /// <summary>
  /// Begin simplex clean-up optimizer.
  /// </summary>
  begin_simplex_bi,
  /// <summary>
  /// Begin solution to root relaxation.
  /// </summary>
  begin_solve_root_relax,
  /// <summary>
  /// Begin conversion of problem.
  /// </summary>
  begin_to_conic,
  /// <summary>
  /// Begin writing file.
  /// </summary>
  begin_write,
  /// <summary>
  /// Called from within the conic optimizer.
  /// </summary>
  conic,
  /// <summary>
  /// Called from within the dual simplex optimizer.
  /// </summary>
  dual_simplex,
  /// <summary>
  /// End starting the backup.
  /// </summary>
  end_bi,
  /// <summary>
  /// End conic reformulation.
  /// </summary>
  end_conic,
  /// <summary>
  /// End dual basis identification.
  /// </summary>
  end_dual_bi,
  /// <summary>
  /// End dual sensitivity analysis.
  /// </summary>
  end_dual_sensitivity,
  /// <summary>
  /// End setup for dual simplex optimizer.
  /// </summary>
  end_dual_setup_bi,
  /// <summary>
  /// End dual simplex optimizer.
  /// </summary>
  end_dual_simplex,
  /// <summary>
  /// End dual simplex clean-up optimizer.
  /// </summary>
  end_dual_simplex_bi,
  /// <summary>
  /// End infeasibility analyzer.
  /// </summary>
  end_infeas_ana,
  /// <summary>
  /// End interior-point optimizer.
  /// </summary>
  end_intpnt,
  /// <summary>
  /// End waiting for license.
  /// </summary>
  end_license_wait,
  /// <summary>
  /// End mixed-integer optimizer.
  /// </summary>
  end_mio,
  /// <summary>
  /// End optimizer.
  /// </summary>
  end_optimizer,
  /// <summary>
  /// End presolve.
  /// </summary>
  end_presolve,
  /// <summary>
  /// End primal basis identification.
  /// </summary>
  end_primal_bi,
  /// <summary>
  /// End primal feasibility repair.
  /// </summary>
  end_primal_repair,
  /// <summary>
  /// End primal sensitivity analysis.
  /// </summary>
  end_primal_sensitivity,
  /// <summary>
  /// End setup for primal simplex optimizer.
  /// </summary>
  end_primal_setup_bi,
  /// <summary>
  /// End primal simplex optimizer.
  /// </summary>
  end_primal_simplex,
  /// <summary>
  /// End primal simplex clean-up optimizer.
  /// </summary>
  end_primal_simplex_bi,
  /// <summary>
  /// End QCQO reformulation.
  /// </summary>
  end_qcqo_reformulate,
  /// <summary>
  /// End reading file.
  /// </summary>
  end_read,
  /// <summary>
  /// End root cutting plane generation.
  /// </summary>
  end_root_cutgen,
  /// <summary>
  /// End simplex optimizer.
  /// </summary>
  end_simplex,
  /// <summary>
  /// End simplex clean-up optimizer.
  /// </summary>
  end_simplex_bi,
  /// <summary>
  /// End solution to root relaxation.
  /// </summary>
  end_solve_root_relax,
  /// <summary>
  /// End conversion of problem.
  /// </summary>
  end_to_conic,
  /// <summary>
  /// End writing file.
  /// </summary>
  end_write,
  /// <summary>
  /// Called in basis identification.
  /// </summary>
  im_bi,
  /// <summary>
  /// Called from within the conic optimizer after the information database has been updated.
  /// </summary>
  im_conic,
  /// <summary>
  /// Called in basis identification, dual.
  /// </summary>
  im_dual_bi,
  /// <summary>
  /// Called within dual phase of sensitivity analysis.
  /// </summary>
  im_dual_sensivity,
  /// <summary>
  /// Called within dual simplex optimizer.
  /// </summary>
  im_dual_simplex,
  /// <summary>
  /// Called from within the interior-point optimizer after the information database has been updated.
  /// </summary>
  im_intpnt,
  /// <summary>
  /// Called while waiting for license.
  /// </summary>
  im_license_wait,
  /// <summary>
  /// Intermediate stage within LU factorization.
  /// </summary>
  im_lu,
  /// <summary>
  /// Called from within the mixed-integer optimizer at an intermediate point.
  /// </summary>
  im_mio,
  /// <summary>
  /// Called from within the mixed-integer optimizer after the dual simplex optimizer has finished the solution of a relaxation.
  /// </summary>
  im_mio_dual_simplex,
  /// <summary>
  /// Called from within the mixed-integer optimizer after the interior-point optimizer has finished the solution of a relaxation.
  /// </summary>
  im_mio_intpnt,
  /// <summary>
  /// Called from within the mixed-integer optimizer after the primal simplex optimizer has finished the solution of a relaxation.
  /// </summary>
  im_mio_primal_simplex,
  /// <summary>
  /// Called within problem ordering.
  /// </summary>
  im_order,
  /// <summary>
  /// Called in intermediate stages within the presolve.
  /// </summary>
  im_presolve,
  /// <summary>
  /// Called in basis identification, primal phase.
  /// </summary>
  im_primal_bi,
  /// <summary>
  /// Called within primal phase of sensitivity analysis.
  /// </summary>
  im_primal_sensivity,
  /// <summary>
  /// Called within primal simplex optimizer.
  /// </summary>
  im_primal_simplex,
  /// <summary>
  /// Called within QO reformulation.
  /// </summary>
  im_qo_reformulate,
  /// <summary>
  /// Called while reading a problem file.
  /// </summary>
  im_read,
  /// <summary>
  /// Called within root cutgen.
  /// </summary>
  im_root_cutgen,
  /// <summary>
  /// Called within simplex optimizer.
  /// </summary>
  im_simplex,
  /// <summary>
  /// Called within simplex clean-up optimizer.
  /// </summary>
  im_simplex_bi,
  /// <summary>
  /// Called from within the interior-point optimizer.
  /// </summary>
  intpnt,
  /// <summary>
  /// Called within the mixed-integer optimizer when the node has been solved but before it is processed.
  /// </summary>
  new_int_mio,
  /// <summary>
  /// Called from within the primal simplex optimizer.
  /// </summary>
  primal_simplex,
  /// <summary>
  /// Called when a OPF file section is read.
  /// </summary>
  read_opf,
  /// <summary>
  /// Called once in each OPF file section.
  /// </summary>
  read_opf_section,
  /// <summary>
  /// Called while solving remote solver.
  /// </summary>
  solving_remote,
  /// <summary>
  /// Called in basis identification, updating dual factorization.
  /// </summary>
  update_dual_bi,
  /// <summary>
  /// Called in dual simplex optimizer,.
  /// </summary>
  update_dual_simplex,
  /// <summary>
  /// Called in basis identification, updating dual factorization.
  /// </summary>
  update_dual_simplex_bi,
  /// <summary>
  /// Called within presolve at an intermediate point.
  /// </summary>
  update_presolve,
  /// <summary>
  /// Called in basis identification, updating primal factorization.
  /// </summary>
  update_primal_bi,
  /// <summary>
  /// Called within primal simplex optimizer,.
  /// </summary>
  update_primal_simplex,
  /// <summary>
  /// Called within simplex clean-up optimizer,.
  /// </summary>
  update_primal_simplex_bi,
  /// <summary>
  /// Called within simplex clean-up optimizer,.
  /// </summary>
  update_simplex,
  /// <summary>
  /// Called when writing OPF file.
  /// </summary>
  write_opf,
};

  /// <summary>
/// Problem analysis items.
/// </summary>
public enum checkconvexitytype
{
  /// <summary>
  /// No check is performed.
  /// </summary>
  none,
  /// <summary>
  /// Convexity of the quadratic terms are checked without verifying the implied sparsity pattern.
  /// </summary>
  simple,
  /// <summary>
  /// Structural convexity check, taking implied sparsity into account.
  /// </summary>
  full,
};

  /// <summary>
/// Data compression format.
/// </summary>
public enum compresstype
{
  /// <summary>
  /// No compression.
  /// </summary>
  none,
  /// <summary>
  /// The type is chosen automatically.
  /// </summary>
  free,
  /// <summary>
  /// The gzip compression.
  /// </summary>
  gzip,
  /// <summary>
  /// The zstd compression.
  /// </summary>
  zstd,
};

  /// <summary>
/// Specifies the different cone types available in Evnerel.
/// </summary>
public enum conetype
{
  /// <summary>
  /// The quadratic cone.
  /// </summary>
  quad,
  /// <summary>
  /// The rotated quadratic cone.
  /// </summary>
  rquad,
  /// <summary>
  /// The primal exponential cone.
  /// </summary>
  pexp,
  /// <summary>
  /// The dual exponential cone.
  /// </summary>
  dexp,
  /// <summary>
  /// The primal power cone.
  /// </summary>
  ppow,
  /// <summary>
  /// The dual power cone.
  /// </summary>
  dpow,
  /// <summary>
  /// The zero cone.
  /// </summary>
  zero,
};

  /// <summary>
/// Data format types.
/// </summary>
public enum dataformat
{
  /// <summary>
  /// Automatically chose the file type (only applicable for reading).
  /// </summary>
  extension,
  /// <summary>
  /// The MPS formatted file.
  /// </summary>
  mps,
  /// <summary>
  /// The LP formatted file.
  /// </summary>
  lp,
  /// <summary>
  /// This format is used for storing EVNEREL solutions and other optimization problem related data.
  /// </summary>
  op,
  /// <summary>
  /// The MPS free formatted file.
  /// </summary>
  free_mps,
  /// <summary>
  /// Generic EVNEREL task file format.
  /// </summary>
  task,
  /// <summary>
  /// (Unsupported) The PTF (Portable Task Format) file.
  /// </summary>
  ptf,
  /// <summary>
  /// (Unsupported) Cbf file format.
  /// </summary>
  cb,
  /// <summary>
  /// JSON-based text file.
  /// </summary>
  json_task,
};

  /// <summary>
/// Double information items.
/// </summary>
public enum dinfitem
{
  /// <summary>
  /// Scaled constraint matrix density.
  /// </summary>
  ana_pro_scalarized_constraint_matrix_density,
  /// <summary>
  /// Time spent within the clean-up phase of the dual simplex optimizer since its invocation.
  /// </summary>
  bi_clean_dual_time,
  /// <summary>
  /// Time spent within the clean-up phase of the primal simplex optimizer since its invocation.
  /// </summary>
  bi_clean_primal_time,
  /// <summary>
  /// Time spent within the clean-up phase of the simplex optimizer since its invocation.
  /// </summary>
  bi_clean_time,
  /// <summary>
  /// Time spent within the dual phase basis identification procedure.
  /// </summary>
  bi_dual_time,
  /// <summary>
  /// Time spent within the primal phase of the basis identification procedure since its invocation.
  /// </summary>
  bi_primal_time,
  /// <summary>
  /// Time spent within the basis identification procedure since its invocation.
  /// </summary>
  bi_time,
  /// <summary>
  /// Dual feasibility measure reported by the interior-point optimizer.
  /// </summary>
  intpnt_dual_feas,
  /// <summary>
  /// Dual objective value reported by the interior-point optimizer.
  /// </summary>
  intpnt_dual_obj,
  /// <summary>
  /// An estimate for the number of flops used in one iteration with the interior-point optimizer.
  /// </summary>
  intpnt_factor_num_flops,
  /// <summary>
  /// Optimization status reported by the interior-point optimizer.
  /// </summary>
  intpnt_opt_status,
  /// <summary>
  /// Order time.
  /// </summary>
  intpnt_order_time,
  /// <summary>
  /// Primal feasibility measure reported by the interior-point optimizer.
  /// </summary>
  intpnt_primal_feas,
  /// <summary>
  /// Primal objective value reported by the interior-point optimizer.
  /// </summary>
  intpnt_primal_obj,
  /// <summary>
  /// Time spent within the interior-point optimizer since its invocation.
  /// </summary>
  intpnt_time,
  /// <summary>
  /// Total time spent with separation of clique cuts.
  /// </summary>
  mio_clique_separation_time,
  /// <summary>
  /// Total time spent with separation of cmir cuts.
  /// </summary>
  mio_cmir_separation_time,
  /// <summary>
  /// Objective value of solution that was installed by the problem construction callback.
  /// </summary>
  mio_construct_solution_obj,
  /// <summary>
  /// Dual objective bound after presolve.
  /// </summary>
  mio_dual_bound_after_presolve,
  /// <summary>
  /// Total time spent with separation of GMI cuts.
  /// </summary>
  mio_gmi_separation_time,
  /// <summary>
  /// Total time spent with separation of implied bound cuts.
  /// </summary>
  mio_implied_bound_time,
  /// <summary>
  /// Objective value of the initial mixed integer solution.
  /// </summary>
  mio_initial_feasible_solution_obj,
  /// <summary>
  /// Total time spent with separation of knapsack cover cuts.
  /// </summary>
  mio_knapsack_cover_separation_time,
  /// <summary>
  /// Total time spent with separation of lift and project cuts.
  /// </summary>
  mio_lipro_separation_time,
  /// <summary>
  /// Absolute optimality gap.
  /// </summary>
  mio_obj_abs_gap,
  /// <summary>
  /// Best known bound on the optimal objective value.
  /// </summary>
  mio_obj_bound,
  /// <summary>
  /// Objective value of the best integer solution.
  /// </summary>
  mio_obj_int,
  /// <summary>
  /// Relative optimality gap.
  /// </summary>
  mio_obj_rel_gap,
  /// <summary>
  /// Total time spent with separation of probing cuts.
  /// </summary>
  mio_probing_time,
  /// <summary>
  /// Total time spent within the cut generation procedure.
  /// </summary>
  mio_root_cutgen_time,
  /// <summary>
  /// Time spent solving the root node.
  /// </summary>
  mio_root_optimizer_time,
  /// <summary>
  /// Time spent presolving the problem at the root node.
  /// </summary>
  mio_root_presolve_time,
  /// <summary>
  /// Total time spent solving and cutting the root node.
  /// </summary>
  mio_root_time,
  /// <summary>
  /// Total time spent solving the problem.
  /// </summary>
  mio_time,
  /// <summary>
  /// Optimal objective value estimate reported by the interior-point optimizer.
  /// </summary>
  mio_user_obj_cut,
  /// <summary>
  /// Time spent in the optimizer since its invocation.
  /// </summary>
  optimizer_time,
  /// <summary>
  /// Total time spent within the eliminator procedure in presolve.
  /// </summary>
  presolve_eli_time,
  /// <summary>
  /// Total time spent within the linear dependency check procedure in presolve.
  /// </summary>
  presolve_lindep_time,
  /// <summary>
  /// Total time (in seconds) spent within the presolve procedure.
  /// </summary>
  presolve_time,
  /// <summary>
  /// Amount of perturbation in all constraints.
  /// </summary>
  presolve_total_primal_perturbation,
  /// <summary>
  /// Objective value of the relaxed problem.
  /// </summary>
  primal_repair_penalty_obj,
  /// <summary>
  /// Maximum matrix perturbation applied to force positive definiteness in the Cholesky factorization.
  /// </summary>
  qcqo_reformulate_max_perturbation,
  /// <summary>
  /// Time spent in the QCQO reformulator to reformulate the problem.
  /// </summary>
  qcqo_reformulate_time,
  /// <summary>
  /// Worst case column scaling of the Cholesky factor.
  /// </summary>
  qcqo_reformulate_worst_cholesky_column_scaling,
  /// <summary>
  /// Worst case diag scaling of Cholesky factor.
  /// </summary>
  qcqo_reformulate_worst_cholesky_diag_scaling,
  /// <summary>
  /// Time spent in the function evnerel.Env.readdata.
  /// </summary>
  read_data_time,
  /// <summary>
  /// Time in seconds spent by the solver which executes remotely, including network round-trip time.
  /// </summary>
  remote_time,
  /// <summary>
  /// Time spent within the dual simplex optimizer since its invocation.
  /// </summary>
  sim_dual_time,
  /// <summary>
  /// Feasibility measure reported by the simplex optimizer.
  /// </summary>
  sim_feas,
  /// <summary>
  /// Objective value reported by the simplex optimizer.
  /// </summary>
  sim_obj,
  /// <summary>
  /// Time spent within the primal simplex optimizer since its invocation.
  /// </summary>
  sim_primal_time,
  /// <summary>
  /// Time spent within the simplex optimizer since its invocation.
  /// </summary>
  sim_time,
  /// <summary>
  /// Dual objective value of the basic solution.
  /// </summary>
  sol_bas_dual_obj,
  /// <summary>
  /// Maximal dual bound violation of the basic solution.
  /// </summary>
  sol_bas_dviolcon,
  /// <summary>
  /// Maximal dual bound violation for xx in the basic solution.
  /// </summary>
  sol_bas_dviolvar,
  /// <summary>
  /// Infinity norm of barx in the basic solution.
  /// </summary>
  sol_bas_nrm_barx,
  /// <summary>
  /// Infinity norm of slc in the basic solution.
  /// </summary>
  sol_bas_nrm_slc,
  /// <summary>
  /// Infinity norm of slx in the basic solution.
  /// </summary>
  sol_bas_nrm_slx,
  /// <summary>
  /// Infinity norm of suc in the basic solution.
  /// </summary>
  sol_bas_nrm_suc,
  /// <summary>
  /// Infinity norm of sux in the basic solution.
  /// </summary>
  sol_bas_nrm_sux,
  /// <summary>
  /// Infinity norm of xc in the basic solution.
  /// </summary>
  sol_bas_nrm_xc,
  /// <summary>
  /// Infinity norm of xx in the basic solution.
  /// </summary>
  sol_bas_nrm_xx,
  /// <summary>
  /// Infinity norm of y in the basic solution.
  /// </summary>
  sol_bas_nrm_y,
  /// <summary>
  /// Primal objective value of the basic solution.
  /// </summary>
  sol_bas_primal_obj,
  /// <summary>
  /// Maximal primal bound violation in the basic solution.
  /// </summary>
  sol_bas_pviolcon,
  /// <summary>
  /// Maximal primal bound violation for xx in the basic solution.
  /// </summary>
  sol_bas_pviolvar,
  /// <summary>
  /// Infinity norm of barx in the integer solution.
  /// </summary>
  sol_itg_nrm_barx,
  /// <summary>
  /// Infinity norm of xc in the integer solution.
  /// </summary>
  sol_itg_nrm_xc,
  /// <summary>
  /// Infinity norm of xx in the integer solution.
  /// </summary>
  sol_itg_nrm_xx,
  /// <summary>
  /// Primal objective value of the integer solution.
  /// </summary>
  sol_itg_primal_obj,
  /// <summary>
  /// Maximal primal bound violation for xx in the integer solution.
  /// </summary>
  sol_itg_pviolacc,
  /// <summary>
  /// Maximal primal bound violation for barx in the integer solution.
  /// </summary>
  sol_itg_pviolbarvar,
  /// <summary>
  /// Maximal primal bound violation for xc in the integer solution.
  /// </summary>
  sol_itg_pviolcon,
  /// <summary>
  /// Maximal primal bound violation for xx in the integer solution.
  /// </summary>
  sol_itg_pviolcones,
  /// <summary>
  /// Maximal primal bound violation for xx in the integer solution.
  /// </summary>
  sol_itg_pvioldjc,
  /// <summary>
  /// Maximal violation in the integer constraints.
  /// </summary>
  sol_itg_pviolitg,
  /// <summary>
  /// Maximal primal bound violation for xx in the integer solution.
  /// </summary>
  sol_itg_pviolvar,
  /// <summary>
  /// Dual objective value of the solution.
  /// </summary>
  sol_itr_dual_obj,
  /// <summary>
  /// Maximal violation in dual bound.
  /// </summary>
  sol_itr_dviolacc,
  /// <summary>
  /// Infinity norm of the dual solution corresponding to the positive semidefinite variables.
  /// </summary>
  sol_itr_dviolbarvar,
  /// <summary>
  /// Maximal violation in dual bound.
  /// </summary>
  sol_itr_dviolcon,
  /// <summary>
  /// Maximal violation in dual bound.
  /// </summary>
  sol_itr_dviolcones,
  /// <summary>
  /// Maximal violation in dual bound.
  /// </summary>
  sol_itr_dviolvar,
  /// <summary>
  /// Infinity norm of bars in the solution.
  /// </summary>
  sol_itr_nrm_bars,
  /// <summary>
  /// Infinity norm of barx in the interior-point solution.
  /// </summary>
  sol_itr_nrm_barx,
  /// <summary>
  /// Infinity norm of slc in the interior-point solution.
  /// </summary>
  sol_itr_nrm_slc,
  /// <summary>
  /// Infinity norm of slx in the interior-point solution.
  /// </summary>
  sol_itr_nrm_slx,
  /// <summary>
  /// Infinity norm of snx.
  /// </summary>
  sol_itr_nrm_snx,
  /// <summary>
  /// Infinity norm of suc in the interior-point solution.
  /// </summary>
  sol_itr_nrm_suc,
  /// <summary>
  /// Infinity norm of sux in the interior-point solution.
  /// </summary>
  sol_itr_nrm_sux,
  /// <summary>
  /// Infinity norm of xc in the interior-point solution.
  /// </summary>
  sol_itr_nrm_xc,
  /// <summary>
  /// Infinity norm of xx in the interior-point solution.
  /// </summary>
  sol_itr_nrm_xx,
  /// <summary>
  /// Infinity norm of y in the interior-point solution.
  /// </summary>
  sol_itr_nrm_y,
  /// <summary>
  /// Primal objective value of the interior-point solution.
  /// </summary>
  sol_itr_primal_obj,
  /// <summary>
  /// Maximal primal bound violation for xx in the interior-point solution.
  /// </summary>
  sol_itr_pviolacc,
  /// <summary>
  /// Maximal primal bound violation for barx in the interior-point solution.
  /// </summary>
  sol_itr_pviolbarvar,
  /// <summary>
  /// Maximal primal bound violation for xc in the interior-point solution.
  /// </summary>
  sol_itr_pviolcon,
  /// <summary>
  /// Maximal primal bound violation in the conic constraints.
  /// </summary>
  sol_itr_pviolcones,
  /// <summary>
  /// Maximal primal bound violation for xx in the interior-point solution.
  /// </summary>
  sol_itr_pviolvar,
  /// <summary>
  /// Time spent within the to_conic procedure.
  /// </summary>
  to_conic_time,
  /// <summary>
  /// Time spent within the evnerel.Env.writedata function.
  /// </summary>
  write_data_time,
};

  /// <summary>
/// Cone domain types.
/// </summary>
public enum domaintype
{
  /// <summary>
  /// The set of reals.
  /// </summary>
  r,
  /// <summary>
  /// The zero vector.
  /// </summary>
  rzero,
  /// <summary>
  /// The positive orthant.
  /// </summary>
  rplus,
  /// <summary>
  /// The negative orthant.
  /// </summary>
  rminus,
  /// <summary>
  /// The quadratic cone.
  /// </summary>
  quadratic_cone,
  /// <summary>
  /// The rotated quadratic cone.
  /// </summary>
  rquadratic_cone,
  /// <summary>
  /// The primal exponential cone.
  /// </summary>
  primal_exp_cone,
  /// <summary>
  /// The dual exponential cone.
  /// </summary>
  dual_exp_cone,
  /// <summary>
  /// The primal power cone.
  /// </summary>
  primal_power_cone,
  /// <summary>
  /// The dual power cone.
  /// </summary>
  dual_power_cone,
  /// <summary>
  /// The primal geometric mean cone.
  /// </summary>
  primal_geo_mean_cone,
  /// <summary>
  /// The dual geometric mean cone.
  /// </summary>
  dual_geo_mean_cone,
  /// <summary>
  /// The vectorized positive semidefinite cone.
  /// </summary>
  svec_psd_cone,
};

  /// <summary>
/// Double parameter codes.
/// </summary>
public enum dparam
{
  /// <summary>
  /// Controls when the interior-point optimizer declares the primal and dual problems to be infeasible.
  /// </summary>
  ana_sol_infeas_tol,
  /// <summary>
  /// Controls whether a given variable is considered nonbasic during basis identification.
  /// </summary>
  basis_rel_tol_s,
  /// <summary>
  /// Controls when a variable is considered at the bound.
  /// </summary>
  basis_tol_s,
  /// <summary>
  /// Maximum distance to bounds for a variable that is basic in a basic solution to be considered at the bound in an interior-point solution.
  /// </summary>
  basis_tol_x,
  /// <summary>
  /// Controls the tolerance for verifying convexity.
  /// </summary>
  check_convexity_rel_tol,
  /// <summary>
  /// Absolute zero tolerance for symmetric matrices.
  /// </summary>
  data_sym_mat_tol,
  /// <summary>
  /// Huge threshold for symmetric matrices.
  /// </summary>
  data_sym_mat_tol_huge,
  /// <summary>
  /// Large threshold for symmetric matrices.
  /// </summary>
  data_sym_mat_tol_large,
  /// <summary>
  /// Perturbation tolerance for huge constraint matrix entries.
  /// </summary>
  data_tol_aij_huge,
  /// <summary>
  /// Perturbation tolerance for large constraint matrix entries.
  /// </summary>
  data_tol_aij_large,
  /// <summary>
  /// Data tolerance threshold for treating a bound as infinite.
  /// </summary>
  data_tol_bound_inf,
  /// <summary>
  /// Data tolerance threshold for treating a bound as too large.
  /// </summary>
  data_tol_bound_wrn,
  /// <summary>
  /// Perturbation tolerance for huge objective coefficients.
  /// </summary>
  data_tol_c_huge,
  /// <summary>
  /// Perturbation tolerance for large objective coefficients.
  /// </summary>
  data_tol_cj_large,
  /// <summary>
  /// Zero tolerance for quadratic coefficient matrices.
  /// </summary>
  data_tol_qij,
  /// <summary>
  /// Zero tolerance for linear coefficient matrices.
  /// </summary>
  data_tol_x,
  /// <summary>
  /// Relative tolerance to declare dual infeasibility in conic problems.
  /// </summary>
  intpnt_co_tol_dfeas,
  /// <summary>
  /// Nonlinear infeasibility tolerance.
  /// </summary>
  intpnt_co_tol_infeas,
  /// <summary>
  /// Relative complementarity gap tolerance for conic problems.
  /// </summary>
  intpnt_co_tol_mu_red,
  /// <summary>
  /// Tolerance for interior-point optimizer to use when deciding whether the interior-point solution is good enough.
  /// </summary>
  intpnt_co_tol_near_rel,
  /// <summary>
  /// Relative tolerance to declare primal infeasibility in conic problems.
  /// </summary>
  intpnt_co_tol_pfeas,
  /// <summary>
  /// Relative gap termination tolerance for absolute objective gap.
  /// </summary>
  intpnt_co_tol_rel_gap,
  /// <summary>
  /// Relative tolerance to declare dual infeasibility in quadratic problems.
  /// </summary>
  intpnt_qo_tol_dfeas,
  /// <summary>
  /// Nonlinear infeasibility tolerance.
  /// </summary>
  intpnt_qo_tol_infeas,
  /// <summary>
  /// Relative complementarity gap tolerance for quadratic problems.
  /// </summary>
  intpnt_qo_tol_mu_red,
  /// <summary>
  /// Tolerance for interior-point optimizer to use when deciding whether the interior-point solution is good enough.
  /// </summary>
  intpnt_qo_tol_near_rel,
  /// <summary>
  /// Relative tolerance to declare primal infeasibility in quadratic problems.
  /// </summary>
  intpnt_qo_tol_pfeas,
  /// <summary>
  /// Relative gap termination tolerance for absolute objective gap.
  /// </summary>
  intpnt_qo_tol_rel_gap,
  /// <summary>
  /// Relative tolerance to declare dual infeasibility.
  /// </summary>
  intpnt_tol_dfeas,
  /// <summary>
  /// Controls if the dual interior-point problem is regularized.
  /// </summary>
  intpnt_tol_dsafe,
  /// <summary>
  /// Nonlinear infeasibility tolerance.
  /// </summary>
  intpnt_tol_infeas,
  /// <summary>
  /// Relative complementarity gap tolerance for linear problems.
  /// </summary>
  intpnt_tol_mu_red,
  /// <summary>
  /// Controls if the interior-point solution is on the boundary of the nonlinear cones.
  /// </summary>
  intpnt_tol_path,
  /// <summary>
  /// Relative tolerance to declare primal infeasibility.
  /// </summary>
  intpnt_tol_pfeas,
  /// <summary>
  /// Controls if the primal interior-point problem is regularized.
  /// </summary>
  intpnt_tol_psafe,
  /// <summary>
  /// Relative gap termination tolerance for absolute objective gap.
  /// </summary>
  intpnt_tol_rel_gap,
  /// <summary>
  /// Relative step size to the boundary for linear and quadratic optimization problems.
  /// </summary>
  intpnt_tol_rel_step,
  /// <summary>
  /// Minimum step size that can be taken when the conic optimizer has stalled.
  /// </summary>
  intpnt_tol_step_size,
  /// <summary>
  /// A lower bound on the objective value in a maximization problem.
  /// </summary>
  lower_obj_cut,
  /// <summary>
  /// A threshold that is used to determine whether the lower objective cut is applicable.
  /// </summary>
  lower_obj_cut_finite_trh,
  /// <summary>
  /// Maximum bound on terms in eliminated disjunctive constraints.
  /// </summary>
  mio_djc_max_bigm,
  /// <summary>
  /// This parameter limits the maximum time spent by the mixed-integer optimizer.
  /// </summary>
  mio_max_time,
  /// <summary>
  /// Terminate the optimizer when the optimality gap is smaller than value.
  /// </summary>
  mio_rel_gap_const,
  /// <summary>
  /// Absolute optimality tolerance employed by the mixed-integer optimizer.
  /// </summary>
  mio_tol_abs_gap,
  /// <summary>
  /// Tolerance used to decide whether an integer affine expression is constant.
  /// </summary>
  mio_tol_abs_relax_int,
  /// <summary>
  /// Integer feasibility tolerance.
  /// </summary>
  mio_tol_feas,
  /// <summary>
  /// This value determines how much the dual bound must improve to not be considered a zero iteration and absolutely.
  /// </summary>
  mio_tol_rel_dual_bound_improvement,
  /// <summary>
  /// Relative optimality tolerance employed by the mixed-integer optimizer.
  /// </summary>
  mio_tol_rel_gap,
  /// <summary>
  /// This parameter limits the maximum time spent by the optimizer.
  /// </summary>
  optimizer_max_time,
  /// <summary>
  /// Absolute drop tolerance for linear dependencies.
  /// </summary>
  presolve_tol_abs_lindep,
  /// <summary>
  /// Absolute zero tolerance for constraint matrix entries during presolve.
  /// </summary>
  presolve_tol_aij,
  /// <summary>
  /// Controls the maximum relative regularization performed by the presolve.
  /// </summary>
  presolve_tol_primal_infeas_perturbation,
  /// <summary>
  /// Relative drop tolerance for linear dependencies.
  /// </summary>
  presolve_tol_rel_lindep,
  /// <summary>
  /// Zero tolerance for constraint bounds during presolve.
  /// </summary>
  presolve_tol_s,
  /// <summary>
  /// Zero tolerance for variable bounds in presolve.
  /// </summary>
  presolve_tol_x,
  /// <summary>
  /// Support for adapting the tolerance for 1e-9 elements in the Cholesky factor.
  /// </summary>
  qcqo_reformulate_rel_drop_tol,
  /// <summary>
  /// Positive semi-definiteness test tolerance.
  /// </summary>
  semidefinite_tol_approx,
  /// <summary>
  /// Controls pivot tolerance employed when computing the LU factorization inside the simplex optimizer.
  /// </summary>
  sim_lu_tol_rel_piv,
  /// <summary>
  /// Absolute pivot tolerance employed by the simplex optimizers.
  /// </summary>
  simplex_abs_tol_piv,
  /// <summary>
  /// An upper bound on the objective value in a minimization problem.
  /// </summary>
  upper_obj_cut,
  /// <summary>
  /// A threshold that is used to determine whether the upper objective cut is applicable.
  /// </summary>
  upper_obj_cut_finite_trh,
};

  /// <summary>
/// Problem features recognized by PTF writer.
/// </summary>
public enum feature
{
  /// <summary>
  /// Write problem features providing stable portability across EVNEREL instances & versions. MPS data won't be written to PTF file..
  /// </summary>
  pts,
  /// <summary>
  /// Write problem features exclusive to this EVNEREL instance. PTF file won't be fully portable..
  /// </summary>
  pton,
};

  /// <summary>
/// Integer information items.
/// </summary>
public enum iinfitem
{
  /// <summary>
  /// Analyzer problem number of constraints.
  /// </summary>
  ana_pro_num_con,
  /// <summary>
  /// Analyzer problem number of constraints fixed.
  /// </summary>
  ana_pro_num_con_eq,
  /// <summary>
  /// Analyzer problem number of constraints free.
  /// </summary>
  ana_pro_num_con_fr,
  /// <summary>
  /// Analyzer problem number of constraints lower-bounded.
  /// </summary>
  ana_pro_num_con_lo,
  /// <summary>
  /// Analyzer problem number of constraints ranged.
  /// </summary>
  ana_pro_num_con_ra,
  /// <summary>
  /// Analyzer problem number of constraints upper-bounded.
  /// </summary>
  ana_pro_num_con_up,
  /// <summary>
  /// Analyzer problem number of variables.
  /// </summary>
  ana_pro_num_var,
  /// <summary>
  /// Analyzer problem number of variables binary.
  /// </summary>
  ana_pro_num_var_bin,
  /// <summary>
  /// Analyzer problem number of variables continuous.
  /// </summary>
  ana_pro_num_var_cont,
  /// <summary>
  /// Analyzer problem number of variables fixed.
  /// </summary>
  ana_pro_num_var_eq,
  /// <summary>
  /// Analyzer problem number of variables free.
  /// </summary>
  ana_pro_num_var_fr,
  /// <summary>
  /// Analyzer problem number of variables integer.
  /// </summary>
  ana_pro_num_var_int,
  /// <summary>
  /// Analyzer problem number of variables lower-bounded.
  /// </summary>
  ana_pro_num_var_lo,
  /// <summary>
  /// Analyzer problem number of variables ranged.
  /// </summary>
  ana_pro_num_var_ra,
  /// <summary>
  /// Analyzer problem number of variables upper-bounded.
  /// </summary>
  ana_pro_num_var_up,
  /// <summary>
  /// Interior-point factor dim dense.
  /// </summary>
  intpnt_factor_dim_dense,
  /// <summary>
  /// Number of interior-point iterations since the optimizer was invoked.
  /// </summary>
  intpnt_iter,
  /// <summary>
  /// Interior-point number of threads.
  /// </summary>
  intpnt_num_threads,
  /// <summary>
  /// Interior-point solve dual.
  /// </summary>
  intpnt_solve_dual,
  /// <summary>
  /// Mixed-integer optimizer absolute gap satisfied.
  /// </summary>
  mio_absgap_satisfied,
  /// <summary>
  /// Mixed-integer optimizer clique table size.
  /// </summary>
  mio_clique_table_size,
  /// <summary>
  /// Mixed-integer optimizer construct solution.
  /// </summary>
  mio_construct_solution,
  /// <summary>
  /// Mixed-integer optimizer initial feasible solution.
  /// </summary>
  mio_initial_feasible_solution,
  /// <summary>
  /// Mixed-integer optimizer node depth.
  /// </summary>
  mio_node_depth,
  /// <summary>
  /// Mixed-integer optimizer number of active nodes.
  /// </summary>
  mio_num_active_nodes,
  /// <summary>
  /// Number of branches performed by the mixed-integer optimizer.
  /// </summary>
  mio_num_branch,
  /// <summary>
  /// Mixed-integer optimizer number of clique cuts.
  /// </summary>
  mio_num_clique_cuts,
  /// <summary>
  /// Mixed-integer optimizer number of CMIR cuts.
  /// </summary>
  mio_num_cmir_cuts,
  /// <summary>
  /// Mixed-integer optimizer number of gomory cuts.
  /// </summary>
  mio_num_gomory_cuts,
  /// <summary>
  /// Mixed-integer optimizer number of implied bound cuts.
  /// </summary>
  mio_num_implied_bound_cuts,
  /// <summary>
  /// Number of integer feasible solutions found by the mixed-integer optimizer.
  /// </summary>
  mio_num_int_solutions,
  /// <summary>
  /// Mixed-integer optimizer number of knapsack cover cuts.
  /// </summary>
  mio_num_knapsack_cover_cuts,
  /// <summary>
  /// Mixed-integer optimizer number of lift-and-project cuts.
  /// </summary>
  mio_num_lipro_cuts,
  /// <summary>
  /// Number of relaxations solved by the mixed-integer optimizer.
  /// </summary>
  mio_num_relax,
  /// <summary>
  /// Mixed-integer optimizer number of repeated presolve.
  /// </summary>
  mio_num_repeated_presolve,
  /// <summary>
  /// Mixed-integer optimizer number of binary variables.
  /// </summary>
  mio_numbin,
  /// <summary>
  /// Mixed-integer optimizer number of binary cone variables.
  /// </summary>
  mio_numbinconevar,
  /// <summary>
  /// Mixed-integer optimizer number of constraints.
  /// </summary>
  mio_numcon,
  /// <summary>
  /// Mixed-integer optimizer number of cones.
  /// </summary>
  mio_numcone,
  /// <summary>
  /// Mixed-integer optimizer number of cone variables.
  /// </summary>
  mio_numconevar,
  /// <summary>
  /// Mixed-integer optimizer number of continuous variables.
  /// </summary>
  mio_numcont,
  /// <summary>
  /// Mixed-integer optimizer number of continuous cone variables.
  /// </summary>
  mio_numcontconevar,
  /// <summary>
  /// Mixed-integer optimizer number of dual exponential cones.
  /// </summary>
  mio_numdexpcones,
  /// <summary>
  /// Mixed-integer optimizer number of disjunctive constraints.
  /// </summary>
  mio_numdjc,
  /// <summary>
  /// Mixed-integer optimizer number of dual power cones.
  /// </summary>
  mio_numdpowcones,
  /// <summary>
  /// Mixed-integer optimizer number of integer variables.
  /// </summary>
  mio_numint,
  /// <summary>
  /// Mixed-integer optimizer number of integer cone variables.
  /// </summary>
  mio_numintconevar,
  /// <summary>
  /// Mixed-integer optimizer number of primal exponential cones.
  /// </summary>
  mio_numpexpcones,
  /// <summary>
  /// Mixed-integer optimizer number of primal power cones.
  /// </summary>
  mio_numppowcones,
  /// <summary>
  /// Mixed-integer optimizer number of quadratic cones.
  /// </summary>
  mio_numqcones,
  /// <summary>
  /// Mixed-integer optimizer number of rotated quadratic cones.
  /// </summary>
  mio_numrqcones,
  /// <summary>
  /// Mixed-integer optimizer number of variables.
  /// </summary>
  mio_numvar,
  /// <summary>
  /// Mixed-integer optimizer objective bound defined.
  /// </summary>
  mio_obj_bound_defined,
  /// <summary>
  /// Mixed-integer optimizer presolved number of binary variables.
  /// </summary>
  mio_presolved_numbin,
  /// <summary>
  /// Mixed-integer optimizer presolved number of binary cone variables.
  /// </summary>
  mio_presolved_numbinconevar,
  /// <summary>
  /// Mixed-integer optimizer presolved number of constraints.
  /// </summary>
  mio_presolved_numcon,
  /// <summary>
  /// Mixed-integer optimizer presolved number of cones.
  /// </summary>
  mio_presolved_numcone,
  /// <summary>
  /// Mixed-integer optimizer presolved number of cone variables.
  /// </summary>
  mio_presolved_numconevar,
  /// <summary>
  /// Mixed-integer optimizer presolved number of continuous variables.
  /// </summary>
  mio_presolved_numcont,
  /// <summary>
  /// Mixed-integer optimizer presolved number of continuous cone variables.
  /// </summary>
  mio_presolved_numcontconevar,
  /// <summary>
  /// Mixed-integer optimizer presolved number of dual exponential cones.
  /// </summary>
  mio_presolved_numdexpcones,
  /// <summary>
  /// Mixed-integer optimizer presolved number of disjunctive constraints.
  /// </summary>
  mio_presolved_numdjc,
  /// <summary>
  /// Mixed-integer optimizer presolved number of dual power cones.
  /// </summary>
  mio_presolved_numdpowcones,
  /// <summary>
  /// Mixed-integer optimizer presolved number of integer variables.
  /// </summary>
  mio_presolved_numint,
  /// <summary>
  /// Mixed-integer optimizer presolved number of integer cone variables.
  /// </summary>
  mio_presolved_numintconevar,
  /// <summary>
  /// Mixed-integer optimizer presolved number of primal exponential cones.
  /// </summary>
  mio_presolved_numpexpcones,
  /// <summary>
  /// Mixed-integer optimizer presolved number of primal power cones.
  /// </summary>
  mio_presolved_numppowcones,
  /// <summary>
  /// Mixed-integer optimizer presolved number of quadratic cones.
  /// </summary>
  mio_presolved_numqcones,
  /// <summary>
  /// Mixed-integer optimizer presolved number of rotated quadratic cones.
  /// </summary>
  mio_presolved_numrqcones,
  /// <summary>
  /// Mixed-integer optimizer presolved number of variables.
  /// </summary>
  mio_presolved_numvar,
  /// <summary>
  /// Mixed-integer optimizer relative gap satisfied.
  /// </summary>
  mio_relgap_satisfied,
  /// <summary>
  /// Mixed-integer optimizer total number of cuts.
  /// </summary>
  mio_total_num_cuts,
  /// <summary>
  /// Mixed-integer optimizer user objective cut.
  /// </summary>
  mio_user_obj_cut,
  /// <summary>
  /// Number of constraints in the problem solved by the optimizer.
  /// </summary>
  opt_numcon,
  /// <summary>
  /// Number of variables in the problem solved by the optimizer.
  /// </summary>
  opt_numvar,
  /// <summary>
  /// Response code returned by the last optimize call.
  /// </summary>
  optimize_response,
  /// <summary>
  /// Presolve number of primal perturbations.
  /// </summary>
  presolve_num_primal_perturbations,
  /// <summary>
  /// Purification dual success.
  /// </summary>
  purify_dual_success,
  /// <summary>
  /// Purification primal success.
  /// </summary>
  purify_primal_success,
  /// <summary>
  /// Read number of semidefinite variables.
  /// </summary>
  rd_numbarvar,
  /// <summary>
  /// Read number of constraints.
  /// </summary>
  rd_numcon,
  /// <summary>
  /// Read number of cones.
  /// </summary>
  rd_numcone,
  /// <summary>
  /// Read number of integer variables.
  /// </summary>
  rd_numintvar,
  /// <summary>
  /// Read number of quadratic terms.
  /// </summary>
  rd_numq,
  /// <summary>
  /// Read number of variables.
  /// </summary>
  rd_numvar,
  /// <summary>
  /// Read problem type.
  /// </summary>
  rd_protype,
  /// <summary>
  /// Simplex dual degenerate iterations.
  /// </summary>
  sim_dual_deg_iter,
  /// <summary>
  /// Simplex dual hot-start.
  /// </summary>
  sim_dual_hotstart,
  /// <summary>
  /// Simplex dual hot-start LU.
  /// </summary>
  sim_dual_hotstart_lu,
  /// <summary>
  /// Simplex dual infeasible iterations.
  /// </summary>
  sim_dual_inf_iter,
  /// <summary>
  /// Simplex dual iterations.
  /// </summary>
  sim_dual_iter,
  /// <summary>
  /// Simplex number of constraints.
  /// </summary>
  sim_numcon,
  /// <summary>
  /// Simplex number of variables.
  /// </summary>
  sim_numvar,
  /// <summary>
  /// Simplex primal degenerate iterations.
  /// </summary>
  sim_primal_deg_iter,
  /// <summary>
  /// Simplex primal hot-start.
  /// </summary>
  sim_primal_hotstart,
  /// <summary>
  /// Simplex primal hot-start LU.
  /// </summary>
  sim_primal_hotstart_lu,
  /// <summary>
  /// Simplex primal infeasible iterations.
  /// </summary>
  sim_primal_inf_iter,
  /// <summary>
  /// Simplex primal iterations.
  /// </summary>
  sim_primal_iter,
  /// <summary>
  /// Simplex solve dual.
  /// </summary>
  sim_solve_dual,
  /// <summary>
  /// Solution basic problem status.
  /// </summary>
  sol_bas_prosta,
  /// <summary>
  /// Solution basic solution status.
  /// </summary>
  sol_bas_solsta,
  /// <summary>
  /// Solution integer problem status.
  /// </summary>
  sol_itg_prosta,
  /// <summary>
  /// Solution integer solution status.
  /// </summary>
  sol_itg_solsta,
  /// <summary>
  /// Solution interior problem status.
  /// </summary>
  sol_itr_prosta,
  /// <summary>
  /// Solution interior solution status.
  /// </summary>
  sol_itr_solsta,
  /// <summary>
  /// Storage number of A reallocations.
  /// </summary>
  sto_num_a_realloc,
};

  /// <summary>
/// Internal long integer information items.
/// </summary>
public enum internal_liinf_item
{
  /// <summary>
  /// Interior-point factor graph partitioning order saved nzs.
  /// </summary>
  intpnt_factor_gp_order_saved_nzs,
  /// <summary>
  /// Interior-point factor number of non-zeros after.
  /// </summary>
  intpnt_factor_num_nz_after,
  /// <summary>
  /// Interior-point factor number of non-zeros before.
  /// </summary>
  intpnt_factor_num_nz_before,
  /// <summary>
  /// Interior-point lenbarvar.
  /// </summary>
  intpnt_lenbarvar,
  /// <summary>
  /// Presolve stack size.
  /// </summary>
  presolve_stack_size,
  /// <summary>
  /// Simplex dual iterations.
  /// </summary>
  simplex_dual_iter,
  /// <summary>
  /// Simplex dual number of ill-posed certificates.
  /// </summary>
  simplex_dual_num_illposed_cer,
  /// <summary>
  /// Simplex dual number of ticks.
  /// </summary>
  simplex_dual_num_ticks,
  /// <summary>
  /// Simplex primal iterations.
  /// </summary>
  simplex_primal_iter,
  /// <summary>
  /// Simplex primal number of ticks.
  /// </summary>
  simplex_primal_num_ticks,
};

  /// <summary>
/// Integer parameters.
/// </summary>
public enum iparam
{
  /// <summary>
  /// Controls the analyzer solution basis setting.
  /// </summary>
  ana_sol_basis,
  /// <summary>
  /// Controls the analyzer solution print violated setting.
  /// </summary>
  ana_sol_print_violated,
  /// <summary>
  /// Controls the auto sort A before optimizer setting.
  /// </summary>
  auto_sort_a_before_opt,
  /// <summary>
  /// Controls the auto update solution info setting.
  /// </summary>
  auto_update_sol_info,
  /// <summary>
  /// Controls the basis solve use plus one setting.
  /// </summary>
  basis_solve_use_plus_one,
  /// <summary>
  /// Controls the basis identification clean optimizer setting.
  /// </summary>
  bi_clean_optimizer,
  /// <summary>
  /// Controls the basis identification ignore maximum iterations setting.
  /// </summary>
  bi_ignore_max_iter,
  /// <summary>
  /// Controls whether basis identification ignores numerical errors.
  /// </summary>
  bi_ignore_num_error,
  /// <summary>
  /// Controls the basis identification maximum iterations setting.
  /// </summary>
  bi_max_iterations,
  /// <summary>
  /// Controls the cache license setting.
  /// </summary>
  cache_license,
  /// <summary>
  /// Controls the check convexity setting.
  /// </summary>
  check_convexity,
  /// <summary>
  /// Controls the compress statfile setting.
  /// </summary>
  compress_statfile,
  /// <summary>
  /// Controls the infeasibility generic names setting.
  /// </summary>
  infeas_generic_names,
  /// <summary>
  /// Controls the infeasibility prefer primal setting.
  /// </summary>
  infeas_prefer_primal,
  /// <summary>
  /// Controls the infeasibility report auto setting.
  /// </summary>
  infeas_report_auto,
  /// <summary>
  /// Controls the infeasibility report level setting.
  /// </summary>
  infeas_report_level,
  /// <summary>
  /// Controls the interior-point basis setting.
  /// </summary>
  intpnt_basis,
  /// <summary>
  /// Controls the interior-point different step setting.
  /// </summary>
  intpnt_diff_step,
  /// <summary>
  /// Controls the interior-point hot-start setting.
  /// </summary>
  intpnt_hotstart,
  /// <summary>
  /// Maximum number of iterations of the interior-point optimizer.
  /// </summary>
  intpnt_max_iterations,
  /// <summary>
  /// Controls the interior-point maximum number of correctors setting.
  /// </summary>
  intpnt_max_num_cor,
  /// <summary>
  /// Controls the interior-point maximum number of refinement steps setting.
  /// </summary>
  intpnt_max_num_refinement_steps,
  /// <summary>
  /// Controls the interior-point off col threshold setting.
  /// </summary>
  intpnt_off_col_trh,
  /// <summary>
  /// Controls the interior-point order graph partitioning number of seeds setting.
  /// </summary>
  intpnt_order_gp_num_seeds,
  /// <summary>
  /// Controls the interior-point order method setting.
  /// </summary>
  intpnt_order_method,
  /// <summary>
  /// Controls the interior-point purification setting.
  /// </summary>
  intpnt_purify,
  /// <summary>
  /// Controls the interior-point regularization use setting.
  /// </summary>
  intpnt_regularization_use,
  /// <summary>
  /// Controls the interior-point scaling setting.
  /// </summary>
  intpnt_scaling,
  /// <summary>
  /// Controls the interior-point solve form setting.
  /// </summary>
  intpnt_solve_form,
  /// <summary>
  /// Controls the interior-point starting point setting.
  /// </summary>
  intpnt_starting_point,
  /// <summary>
  /// Controls the license debug setting.
  /// </summary>
  license_debug,
  /// <summary>
  /// Controls the license pause time setting.
  /// </summary>
  license_pause_time,
  /// <summary>
  /// Controls the license suppress expire wrns setting.
  /// </summary>
  license_suppress_expire_wrns,
  /// <summary>
  /// Controls the license threshold expiry warning setting.
  /// </summary>
  license_trh_expiry_wrn,
  /// <summary>
  /// Controls the license wait setting.
  /// </summary>
  license_wait,
  /// <summary>
  /// Controls the amount of log output; 0 turns the log off.
  /// </summary>
  log,
  /// <summary>
  /// Controls the log analyzer problem setting.
  /// </summary>
  log_ana_pro,
  /// <summary>
  /// Controls the log basis identification setting.
  /// </summary>
  log_bi,
  /// <summary>
  /// Controls the log basis identification frequency setting.
  /// </summary>
  log_bi_freq,
  /// <summary>
  /// Controls the log check convexity setting.
  /// </summary>
  log_check_convexity,
  /// <summary>
  /// Controls the log cut second optimizer setting.
  /// </summary>
  log_cut_second_opt,
  /// <summary>
  /// Controls how much the log is expanded.
  /// </summary>
  log_expand,
  /// <summary>
  /// Controls the log feasibility repair setting.
  /// </summary>
  log_feas_repair,
  /// <summary>
  /// Controls the log file setting.
  /// </summary>
  log_file,
  /// <summary>
  /// Controls the log include summary setting.
  /// </summary>
  log_include_summary,
  /// <summary>
  /// Controls the log infeasibility analyzer setting.
  /// </summary>
  log_infeas_ana,
  /// <summary>
  /// Controls the log interior-point setting.
  /// </summary>
  log_intpnt,
  /// <summary>
  /// Controls the log local info setting.
  /// </summary>
  log_local_info,
  /// <summary>
  /// Controls the log mixed-integer optimizer setting.
  /// </summary>
  log_mio,
  /// <summary>
  /// Controls the log mixed-integer optimizer frequency setting.
  /// </summary>
  log_mio_freq,
  /// <summary>
  /// Controls the log order setting.
  /// </summary>
  log_order,
  /// <summary>
  /// Controls the log presolve setting.
  /// </summary>
  log_presolve,
  /// <summary>
  /// Controls the log response setting.
  /// </summary>
  log_response,
  /// <summary>
  /// Controls the log sensitivity setting.
  /// </summary>
  log_sensitivity,
  /// <summary>
  /// Controls the log sensitivity optimizer setting.
  /// </summary>
  log_sensitivity_opt,
  /// <summary>
  /// Controls the log simplex setting.
  /// </summary>
  log_sim,
  /// <summary>
  /// Controls the log simplex frequency setting.
  /// </summary>
  log_sim_freq,
  /// <summary>
  /// Controls the log simplex minor setting.
  /// </summary>
  log_sim_minor,
  /// <summary>
  /// Controls the log storage setting.
  /// </summary>
  log_storage,
  /// <summary>
  /// Controls the maximum number of warnings setting.
  /// </summary>
  max_num_warnings,
  /// <summary>
  /// Controls the mixed-integer optimizer branch direction setting.
  /// </summary>
  mio_branch_dir,
  /// <summary>
  /// Controls the mixed-integer optimizer conic outer approximation setting.
  /// </summary>
  mio_conic_outer_approximation,
  /// <summary>
  /// Controls the mixed-integer optimizer construct solution setting.
  /// </summary>
  mio_construct_sol,
  /// <summary>
  /// Controls the mixed-integer optimizer cut clique setting.
  /// </summary>
  mio_cut_clique,
  /// <summary>
  /// Controls the mixed-integer optimizer cut CMIR setting.
  /// </summary>
  mio_cut_cmir,
  /// <summary>
  /// Controls the mixed-integer optimizer cut GMI setting.
  /// </summary>
  mio_cut_gmi,
  /// <summary>
  /// Controls the mixed-integer optimizer cut implied bound setting.
  /// </summary>
  mio_cut_implied_bound,
  /// <summary>
  /// Controls the mixed-integer optimizer cut knapsack cover setting.
  /// </summary>
  mio_cut_knapsack_cover,
  /// <summary>
  /// Controls the mixed-integer optimizer cut lift-and-project setting.
  /// </summary>
  mio_cut_lipro,
  /// <summary>
  /// Controls the mixed-integer optimizer cut selection level setting.
  /// </summary>
  mio_cut_selection_level,
  /// <summary>
  /// Controls the mixed-integer optimizer data permutation method setting.
  /// </summary>
  mio_data_permutation_method,
  /// <summary>
  /// Controls the mixed-integer optimizer feasibility pump level setting.
  /// </summary>
  mio_feaspump_level,
  /// <summary>
  /// Controls the mixed-integer optimizer heuristic level setting.
  /// </summary>
  mio_heuristic_level,
  /// <summary>
  /// Maximum number of branches of the mixed-integer optimizer.
  /// </summary>
  mio_max_num_branches,
  /// <summary>
  /// Maximum number of relaxations solved by the mixed-integer optimizer.
  /// </summary>
  mio_max_num_relaxs,
  /// <summary>
  /// Controls the mixed-integer optimizer maximum number of root cut rounds setting.
  /// </summary>
  mio_max_num_root_cut_rounds,
  /// <summary>
  /// Controls the mixed-integer optimizer maximum number of solutions setting.
  /// </summary>
  mio_max_num_solutions,
  /// <summary>
  /// Controls the mixed-integer optimizer memory emphasis level setting.
  /// </summary>
  mio_memory_emphasis_level,
  /// <summary>
  /// Controls the mixed-integer optimizer mode setting.
  /// </summary>
  mio_mode,
  /// <summary>
  /// Controls the mixed-integer optimizer node optimizer setting.
  /// </summary>
  mio_node_optimizer,
  /// <summary>
  /// Controls the mixed-integer optimizer node selection setting.
  /// </summary>
  mio_node_selection,
  /// <summary>
  /// Controls the mixed-integer optimizer numerical emphasis level setting.
  /// </summary>
  mio_numerical_emphasis_level,
  /// <summary>
  /// Controls the mixed-integer optimizer perspective reformulate setting.
  /// </summary>
  mio_perspective_reformulate,
  /// <summary>
  /// Controls the mixed-integer optimizer presolve aggregator use setting.
  /// </summary>
  mio_presolve_aggregator_use,
  /// <summary>
  /// Controls the mixed-integer optimizer probing level setting.
  /// </summary>
  mio_probing_level,
  /// <summary>
  /// Controls the mixed-integer optimizer propagate objective constraint setting.
  /// </summary>
  mio_propagate_objective_constraint,
  /// <summary>
  /// Controls the mixed-integer optimizer QCQO reformulation method setting.
  /// </summary>
  mio_qcqo_reformulation_method,
  /// <summary>
  /// Controls the mixed-integer optimizer RINS maximum nodes setting.
  /// </summary>
  mio_rins_max_nodes,
  /// <summary>
  /// Controls the mixed-integer optimizer root optimizer setting.
  /// </summary>
  mio_root_optimizer,
  /// <summary>
  /// Controls the mixed-integer optimizer root repeat presolve level setting.
  /// </summary>
  mio_root_repeat_presolve_level,
  /// <summary>
  /// Controls the mixed-integer optimizer seed setting.
  /// </summary>
  mio_seed,
  /// <summary>
  /// Controls the mixed-integer optimizer symmetry level setting.
  /// </summary>
  mio_symmetry_level,
  /// <summary>
  /// Controls the mixed-integer optimizer variable bound detection level setting.
  /// </summary>
  mio_vb_detection_level,
  /// <summary>
  /// Controls the multi-thread spincount setting.
  /// </summary>
  mt_spincount,
  /// <summary>
  /// Controls the NG setting.
  /// </summary>
  ng,
  /// <summary>
  /// Maximum number of threads the optimizer may use.
  /// </summary>
  num_threads,
  /// <summary>
  /// Controls the OPF write header setting.
  /// </summary>
  opf_write_header,
  /// <summary>
  /// Controls the OPF write hints setting.
  /// </summary>
  opf_write_hints,
  /// <summary>
  /// Controls the OPF write line length setting.
  /// </summary>
  opf_write_line_length,
  /// <summary>
  /// Controls the OPF write parameters setting.
  /// </summary>
  opf_write_parameters,
  /// <summary>
  /// Controls the OPF write problem setting.
  /// </summary>
  opf_write_problem,
  /// <summary>
  /// Controls the OPF write solution basic setting.
  /// </summary>
  opf_write_sol_bas,
  /// <summary>
  /// Controls the OPF write solution integer setting.
  /// </summary>
  opf_write_sol_itg,
  /// <summary>
  /// Controls the OPF write solution interior setting.
  /// </summary>
  opf_write_sol_itr,
  /// <summary>
  /// Includes the solutions when a task is written to a file.
  /// </summary>
  opf_write_solutions,
  /// <summary>
  /// Selects the optimizer.
  /// </summary>
  optimizer,
  /// <summary>
  /// Controls the param read case name setting.
  /// </summary>
  param_read_case_name,
  /// <summary>
  /// Controls the param read ignore error setting.
  /// </summary>
  param_read_ign_error,
  /// <summary>
  /// Controls the presolve eliminator maximum fill setting.
  /// </summary>
  presolve_eliminator_max_fill,
  /// <summary>
  /// Controls the presolve eliminator maximum number of tries setting.
  /// </summary>
  presolve_eliminator_max_num_tries,
  /// <summary>
  /// Controls the presolve level setting.
  /// </summary>
  presolve_level,
  /// <summary>
  /// Controls the presolve linear dependency abs work threshold setting.
  /// </summary>
  presolve_lindep_abs_work_trh,
  /// <summary>
  /// Controls the presolve linear dependency rel work threshold setting.
  /// </summary>
  presolve_lindep_rel_work_trh,
  /// <summary>
  /// Controls the presolve linear dependency use setting.
  /// </summary>
  presolve_lindep_use,
  /// <summary>
  /// Controls the presolve maximum number of pass setting.
  /// </summary>
  presolve_max_num_pass,
  /// <summary>
  /// Controls the presolve maximum number of reductions setting.
  /// </summary>
  presolve_max_num_reductions,
  /// <summary>
  /// Controls the presolve use setting.
  /// </summary>
  presolve_use,
  /// <summary>
  /// Controls the primal repair optimizer setting.
  /// </summary>
  primal_repair_optimizer,
  /// <summary>
  /// Controls the PTF write parameters setting.
  /// </summary>
  ptf_write_parameters,
  /// <summary>
  /// Controls the PTF write solutions setting.
  /// </summary>
  ptf_write_solutions,
  /// <summary>
  /// Controls the PTF write transform setting.
  /// </summary>
  ptf_write_transform,
  /// <summary>
  /// Controls the read debug setting.
  /// </summary>
  read_debug,
  /// <summary>
  /// Controls the read keep free constraints setting.
  /// </summary>
  read_keep_free_con,
  /// <summary>
  /// Controls the read MPS format setting.
  /// </summary>
  read_mps_format,
  /// <summary>
  /// Controls the read MPS width setting.
  /// </summary>
  read_mps_width,
  /// <summary>
  /// Controls the read task ignore param setting.
  /// </summary>
  read_task_ignore_param,
  /// <summary>
  /// Controls the remote use compression setting.
  /// </summary>
  remote_use_compression,
  /// <summary>
  /// Removes the solutions the optimizer did not ask for when set to 1.
  /// </summary>
  remove_unused_solutions,
  /// <summary>
  /// Controls the sensitivity all setting.
  /// </summary>
  sensitivity_all,
  /// <summary>
  /// Controls the sensitivity optimizer setting.
  /// </summary>
  sensitivity_optimizer,
  /// <summary>
  /// Controls the sensitivity type setting.
  /// </summary>
  sensitivity_type,
  /// <summary>
  /// Controls the simplex basis factor use setting.
  /// </summary>
  sim_basis_factor_use,
  /// <summary>
  /// Controls the simplex degen setting.
  /// </summary>
  sim_degen,
  /// <summary>
  /// Controls the simplex detect piecewise-linear setting.
  /// </summary>
  sim_detect_pwl,
  /// <summary>
  /// Controls the simplex dual crash setting.
  /// </summary>
  sim_dual_crash,
  /// <summary>
  /// Controls the simplex dual phaseone method setting.
  /// </summary>
  sim_dual_phaseone_method,
  /// <summary>
  /// Controls the simplex dual restrict selection setting.
  /// </summary>
  sim_dual_restrict_selection,
  /// <summary>
  /// Controls the simplex dual selection setting.
  /// </summary>
  sim_dual_selection,
  /// <summary>
  /// Controls the simplex exploit duplicate vectors setting.
  /// </summary>
  sim_exploit_dupvec,
  /// <summary>
  /// Controls the simplex hot-start setting.
  /// </summary>
  sim_hotstart,
  /// <summary>
  /// Controls the simplex hot-start LU setting.
  /// </summary>
  sim_hotstart_lu,
  /// <summary>
  /// Controls the simplex maximum iterations setting.
  /// </summary>
  sim_max_iterations,
  /// <summary>
  /// Controls the simplex maximum number of setbacks setting.
  /// </summary>
  sim_max_num_setbacks,
  /// <summary>
  /// Controls the simplex non singular setting.
  /// </summary>
  sim_non_singular,
  /// <summary>
  /// Controls the simplex primal crash setting.
  /// </summary>
  sim_primal_crash,
  /// <summary>
  /// Controls the simplex primal phaseone method setting.
  /// </summary>
  sim_primal_phaseone_method,
  /// <summary>
  /// Controls the simplex primal restrict selection setting.
  /// </summary>
  sim_primal_restrict_selection,
  /// <summary>
  /// Controls the simplex primal selection setting.
  /// </summary>
  sim_primal_selection,
  /// <summary>
  /// Controls the simplex refactor frequency setting.
  /// </summary>
  sim_refactor_freq,
  /// <summary>
  /// Controls the simplex reformulation setting.
  /// </summary>
  sim_reformulation,
  /// <summary>
  /// Controls the simplex save LU setting.
  /// </summary>
  sim_save_lu,
  /// <summary>
  /// Controls the simplex scaling setting.
  /// </summary>
  sim_scaling,
  /// <summary>
  /// Controls the simplex scaling method setting.
  /// </summary>
  sim_scaling_method,
  /// <summary>
  /// Controls the simplex seed setting.
  /// </summary>
  sim_seed,
  /// <summary>
  /// Controls the simplex solve form setting.
  /// </summary>
  sim_solve_form,
  /// <summary>
  /// Controls the simplex stability priority setting.
  /// </summary>
  sim_stability_priority,
  /// <summary>
  /// Controls the simplex switch optimizer setting.
  /// </summary>
  sim_switch_optimizer,
  /// <summary>
  /// Controls the solution filter keep basic setting.
  /// </summary>
  sol_filter_keep_basic,
  /// <summary>
  /// Controls the solution filter keep ranged setting.
  /// </summary>
  sol_filter_keep_ranged,
  /// <summary>
  /// Controls the solution read name width setting.
  /// </summary>
  sol_read_name_width,
  /// <summary>
  /// Controls the solution read width setting.
  /// </summary>
  sol_read_width,
  /// <summary>
  /// Controls the solution callback setting.
  /// </summary>
  solution_callback,
  /// <summary>
  /// Controls the timing level setting.
  /// </summary>
  timing_level,
  /// <summary>
  /// Controls the write basic constraints setting.
  /// </summary>
  write_bas_constraints,
  /// <summary>
  /// Controls the write basic header setting.
  /// </summary>
  write_bas_head,
  /// <summary>
  /// Controls the write basic variables setting.
  /// </summary>
  write_bas_variables,
  /// <summary>
  /// Controls the write compression setting.
  /// </summary>
  write_compression,
  /// <summary>
  /// Controls the write data param setting.
  /// </summary>
  write_data_param,
  /// <summary>
  /// Controls the write free constraints setting.
  /// </summary>
  write_free_con,
  /// <summary>
  /// Controls the write generic names setting.
  /// </summary>
  write_generic_names,
  /// <summary>
  /// Controls the write generic names I/O setting.
  /// </summary>
  write_generic_names_io,
  /// <summary>
  /// Controls the write ignore incompatible items setting.
  /// </summary>
  write_ignore_incompatible_items,
  /// <summary>
  /// Controls the write integer constraints setting.
  /// </summary>
  write_int_constraints,
  /// <summary>
  /// Controls the write integer header setting.
  /// </summary>
  write_int_head,
  /// <summary>
  /// Controls the write integer variables setting.
  /// </summary>
  write_int_variables,
  /// <summary>
  /// Controls the write JSON indentation setting.
  /// </summary>
  write_json_indentation,
  /// <summary>
  /// Controls the write LP full objective setting.
  /// </summary>
  write_lp_full_obj,
  /// <summary>
  /// Controls the write LP line width setting.
  /// </summary>
  write_lp_line_width,
  /// <summary>
  /// Controls the write MPS format setting.
  /// </summary>
  write_mps_format,
  /// <summary>
  /// Controls the write MPS integer setting.
  /// </summary>
  write_mps_int,
  /// <summary>
  /// Controls the write solution barvariables setting.
  /// </summary>
  write_sol_barvariables,
  /// <summary>
  /// Controls the write solution constraints setting.
  /// </summary>
  write_sol_constraints,
  /// <summary>
  /// Controls the write solution header setting.
  /// </summary>
  write_sol_head,
  /// <summary>
  /// Controls the write solution ignore invalid names setting.
  /// </summary>
  write_sol_ignore_invalid_names,
  /// <summary>
  /// Controls the write solution variables setting.
  /// </summary>
  write_sol_variables,
  /// <summary>
  /// Controls the write task include solution setting.
  /// </summary>
  write_task_inc_sol,
  /// <summary>
  /// Controls the write XML mode setting.
  /// </summary>
  write_xml_mode,
};

  /// <summary>
/// Long integer information items.
/// </summary>
public enum liinfitem
{
  /// <summary>
  /// Analyzer problem scalarized constraint matrix number of columns.
  /// </summary>
  ana_pro_scalarized_constraint_matrix_num_columns,
  /// <summary>
  /// Analyzer problem scalarized constraint matrix number of non-zeros.
  /// </summary>
  ana_pro_scalarized_constraint_matrix_num_nz,
  /// <summary>
  /// Analyzer problem scalarized constraint matrix number of rows.
  /// </summary>
  ana_pro_scalarized_constraint_matrix_num_rows,
  /// <summary>
  /// Basis identification clean dual degenerate iterations.
  /// </summary>
  bi_clean_dual_deg_iter,
  /// <summary>
  /// Basis identification clean dual iterations.
  /// </summary>
  bi_clean_dual_iter,
  /// <summary>
  /// Basis identification clean primal degenerate iterations.
  /// </summary>
  bi_clean_primal_deg_iter,
  /// <summary>
  /// Basis identification clean primal iterations.
  /// </summary>
  bi_clean_primal_iter,
  /// <summary>
  /// Basis identification dual iterations.
  /// </summary>
  bi_dual_iter,
  /// <summary>
  /// Basis identification primal iterations.
  /// </summary>
  bi_primal_iter,
  /// <summary>
  /// Interior-point factor number of non-zeros.
  /// </summary>
  intpnt_factor_num_nz,
  /// <summary>
  /// Mixed-integer optimizer A non-zeros.
  /// </summary>
  mio_anz,
  /// <summary>
  /// Mixed-integer optimizer interior-point iterations.
  /// </summary>
  mio_intpnt_iter,
  /// <summary>
  /// Mixed-integer optimizer number of dual ill-posed certificates.
  /// </summary>
  mio_num_dual_illposed_cer,
  /// <summary>
  /// Mixed-integer optimizer number of prim ill-posed certificates.
  /// </summary>
  mio_num_prim_illposed_cer,
  /// <summary>
  /// Mixed-integer optimizer presolved A non-zeros.
  /// </summary>
  mio_presolved_anz,
  /// <summary>
  /// Mixed-integer optimizer simplex iterations.
  /// </summary>
  mio_simplex_iter,
  /// <summary>
  /// Read number of affine conic constraints.
  /// </summary>
  rd_numacc,
  /// <summary>
  /// Read number of A non-zeros.
  /// </summary>
  rd_numanz,
  /// <summary>
  /// Read number of disjunctive constraints.
  /// </summary>
  rd_numdjc,
  /// <summary>
  /// Read number of quadratic non-zeros.
  /// </summary>
  rd_numqnz,
  /// <summary>
  /// Simplex iterations.
  /// </summary>
  simplex_iter,
};

  /// <summary>
/// Objective sense types.
/// </summary>
public enum objsense
{
  /// <summary>
  /// The objective is minimized.
  /// </summary>
  minimize,
  /// <summary>
  /// The objective is maximized.
  /// </summary>
  maximize,
};

  /// <summary>
/// Problem status keys.
/// </summary>
public enum prosta
{
  /// <summary>
  /// Unknown problem status.
  /// </summary>
  unknown,
  /// <summary>
  /// The problem is primal and dual feasible.
  /// </summary>
  prim_and_dual_feas,
  /// <summary>
  /// The problem is primal feasible.
  /// </summary>
  prim_feas,
  /// <summary>
  /// The problem is dual feasible.
  /// </summary>
  dual_feas,
  /// <summary>
  /// The problem is primal infeasible.
  /// </summary>
  prim_infeas,
  /// <summary>
  /// The problem is dual infeasible.
  /// </summary>
  dual_infeas,
  /// <summary>
  /// The problem is primal and dual infeasible.
  /// </summary>
  prim_and_dual_infeas,
  /// <summary>
  /// The problem is ill-posed.
  /// </summary>
  ill_posed,
  /// <summary>
  /// The problem is either primal infeasible or unbounded.
  /// </summary>
  prim_infeas_or_unbounded,
};

  /// <summary>
/// Response codes.
/// </summary>
public enum rescode
{
  /// <summary>
  /// No error occurred.
  /// </summary>
  ok = 0,
  /// <summary>
  /// Unknown error.
  /// </summary>
  err_unknown = 1000,
  /// <summary>
  /// The task is a null pointer.
  /// </summary>
  err_null_task = 1001,
  /// <summary>
  /// An argument is a null pointer.
  /// </summary>
  err_null_pointer = 1002,
  /// <summary>
  /// An index is out of range.
  /// </summary>
  err_index = 1003,
  /// <summary>
  /// A variable index is out of range.
  /// </summary>
  err_index_var = 1010,
  /// <summary>
  /// A constraint index is out of range.
  /// </summary>
  err_index_con = 1011,
  /// <summary>
  /// A semidefinite variable index is out of range.
  /// </summary>
  err_index_barvar = 1012,
  /// <summary>
  /// An affine expression index is out of range.
  /// </summary>
  err_index_afe = 1013,
  /// <summary>
  /// An affine conic constraint index is out of range.
  /// </summary>
  err_index_acc = 1014,
  /// <summary>
  /// A disjunctive constraint index is out of range.
  /// </summary>
  err_index_djc = 1015,
  /// <summary>
  /// A domain index is out of range.
  /// </summary>
  err_index_domain = 1016,
  /// <summary>
  /// A symmetric matrix index is out of range.
  /// </summary>
  err_index_symmat = 1017,
  /// <summary>
  /// A parameter index is out of range.
  /// </summary>
  err_index_param = 1018,
  /// <summary>
  /// An information item index is out of range.
  /// </summary>
  err_index_inf = 1019,
  /// <summary>
  /// The solution type is invalid.
  /// </summary>
  err_index_soltype = 1020,
  /// <summary>
  /// An argument is invalid.
  /// </summary>
  err_argument = 1030,
  /// <summary>
  /// An array is too small.
  /// </summary>
  err_array_too_small = 1031,
  /// <summary>
  /// A dimension is invalid.
  /// </summary>
  err_dimension = 1032,
  /// <summary>
  /// A domain parameter is invalid.
  /// </summary>
  err_domain_param = 1033,
  /// <summary>
  /// A symmetric matrix entry is invalid.
  /// </summary>
  err_symmat_entry = 1034,
  /// <summary>
  /// A bound key is invalid.
  /// </summary>
  err_bound_key = 1035,
  /// <summary>
  /// The parameter name is not recognized.
  /// </summary>
  err_param_name = 1040,
  /// <summary>
  /// The parameter value is invalid.
  /// </summary>
  err_param_value = 1041,
  /// <summary>
  /// The parameter has another type.
  /// </summary>
  err_param_type = 1042,
  /// <summary>
  /// The solution is not defined.
  /// </summary>
  err_solution_undefined = 1050,
  /// <summary>
  /// A file could not be opened.
  /// </summary>
  err_file_open = 1060,
  /// <summary>
  /// A file could not be written.
  /// </summary>
  err_file_write = 1061,
  /// <summary>
  /// The write callback failed.
  /// </summary>
  err_write_callback = 1062,
  /// <summary>
  /// The data format is not supported.
  /// </summary>
  err_unsupported_format = 1063,
  /// <summary>
  /// The compression type is not supported.
  /// </summary>
  err_unsupported_compression = 1064,
  /// <summary>
  /// Remote optimization is not supported.
  /// </summary>
  err_remote_unsupported = 1070,
  /// <summary>
  /// A license could not be checked out.
  /// </summary>
  err_license = 1080,
  /// <summary>
  /// Out of memory.
  /// </summary>
  err_out_of_memory = 1090,
  /// <summary>
  /// The matrix is not positive definite.
  /// </summary>
  err_not_posdef = 1100,
  /// <summary>
  /// A numerical problem occurred.
  /// </summary>
  err_numerical = 1101,
  /// <summary>
  /// An internal error occurred.
  /// </summary>
  err_internal = 1999,
  /// <summary>
  /// The optimizer terminated at the maximum number of iterations.
  /// </summary>
  trm_max_iterations = 10000,
  /// <summary>
  /// The optimizer terminated at the time limit.
  /// </summary>
  trm_max_time = 10001,
  /// <summary>
  /// The optimizer terminated because the callback asked it to stop.
  /// </summary>
  trm_user_callback = 10002,
  /// <summary>
  /// The optimizer terminated because it made no progress.
  /// </summary>
  trm_stall = 10003,
  /// <summary>
  /// Another optimizer in a race finished first.
  /// </summary>
  trm_lost_race = 10004,
  /// <summary>
  /// The optimizer terminated after a numerical problem.
  /// </summary>
  trm_numerical_problem = 10005,
  /// <summary>
  /// The mixed-integer optimizer terminated at the maximum number of relaxations.
  /// </summary>
  trm_mio_num_relaxs = 10006,
  /// <summary>
  /// The mixed-integer optimizer terminated at the maximum number of branches.
  /// </summary>
  trm_mio_num_branches = 10007,
};

  /// <summary>
/// Response code type.
/// </summary>
public enum rescodetype
{
  /// <summary>
  /// The response code is OK.
  /// </summary>
  ok,
  /// <summary>
  /// The response code is a warning.
  /// </summary>
  wrn,
  /// <summary>
  /// The response code is an optimizer termination status.
  /// </summary>
  trm,
  /// <summary>
  /// The response code is an error.
  /// </summary>
  err,
};

  /// <summary>
/// Solution status keys.
/// </summary>
public enum solsta
{
  /// <summary>
  /// Status of the solution is unknown.
  /// </summary>
  unknown,
  /// <summary>
  /// The solution is optimal.
  /// </summary>
  optimal,
  /// <summary>
  /// The solution is primal feasible.
  /// </summary>
  prim_feas,
  /// <summary>
  /// The solution is dual feasible.
  /// </summary>
  dual_feas,
  /// <summary>
  /// The solution is both primal and dual feasible.
  /// </summary>
  prim_and_dual_feas,
  /// <summary>
  /// The solution is a certificate of primal infeasibility.
  /// </summary>
  prim_infeas_cer,
  /// <summary>
  /// The solution is a certificate of dual infeasibility.
  /// </summary>
  dual_infeas_cer,
  /// <summary>
  /// The solution is a certificate that the primal problem is ill-posed.
  /// </summary>
  prim_illposed_cer,
  /// <summary>
  /// The solution is a certificate that the dual problem is ill-posed.
  /// </summary>
  dual_illposed_cer,
  /// <summary>
  /// The primal solution is integer optimal.
  /// </summary>
  integer_optimal,
};

  /// <summary>
/// Solution types.
/// </summary>
public enum soltype
{
  /// <summary>
  /// The interior solution.
  /// </summary>
  itr,
  /// <summary>
  /// The basic solution.
  /// </summary>
  bas,
  /// <summary>
  /// The integer solution.
  /// </summary>
  itg,
};

  /// <summary>
/// Stream types.
/// </summary>
public enum streamtype
{
  /// <summary>
  /// Log stream.
  /// </summary>
  log,
  /// <summary>
  /// Message stream.
  /// </summary>
  msg,
  /// <summary>
  /// Error stream.
  /// </summary>
  err,
  /// <summary>
  /// Warning stream.
  /// </summary>
  wrn,
};

  /// <summary>
/// Transposed matrix.
/// </summary>
public enum transpose
{
  /// <summary>
  /// No transpose is applied.
  /// </summary>
  no,
  /// <summary>
  /// A transpose is applied.
  /// </summary>
  yes,
};

  /// <summary>
/// Triangular part of a symmetric matrix.
/// </summary>
public enum uplo
{
  /// <summary>
  /// Lower part.
  /// </summary>
  lo,
  /// <summary>
  /// Upper part.
  /// </summary>
  up,
};

  /// <summary>
/// Variable types.
/// </summary>
public enum variabletype
{
  /// <summary>
  /// Is a continuous variable.
  /// </summary>
  type_cont,
  /// <summary>
  /// Is an integer variable.
  /// </summary>
  type_int,
};

}
namespace evnerel.fusion.Utils{
public class Tools {
  /// <summary>
  /// A reference-equal pair, including two nulls, is equal. A null a with a non-null b is not
  /// equal. Otherwise ordinal string equality decides.
  /// </summary>
  public   static bool Equals(String a, String b) { 
    return a==b || (a!=null && a.Equals(b)); 
  }
  /// <summary>
  /// Copies size elements into tgt in place and returns the same tgt array so calls can be chained.
  /// No new array is allocated.
  /// </summary>
  public   static int[] Arraycopy(int[] src,int srcoffset,int[] tgt,int tgtoffset,int size) { 
    Array.Copy(src,srcoffset,tgt,tgtoffset,size); 
    return tgt; 
  }
  public   static long[] Arraycopy(long[] src,int srcoffset,long[] tgt,int tgtoffset,int size) { 
    Array.Copy(src,srcoffset,tgt,tgtoffset,size); 
    return tgt; 
  }
  public   static double[] Arraycopy(double[] src,int srcoffset,double[] tgt,int tgtoffset,int size) { 
    Array.Copy(src,srcoffset,tgt,tgtoffset,size); 
    return tgt; 
  }
  /// <summary>
  /// The long offsets and size are narrowed to int before the copy, so values above int.MaxValue
  /// wrap around rather than being rejected.
  /// </summary>
  public   static int[] Arraycopy(int[] src,long srcoffset,int[] tgt,long tgtoffset,long size) { 
    Array.Copy(src,(int)srcoffset,tgt,(int)tgtoffset,(int)size); 
    return tgt; 
  }
  public   static long[] Arraycopy(long[] src,long srcoffset,long[] tgt,long tgtoffset,long size) { 
    Array.Copy(src,(int)srcoffset,tgt,(int)tgtoffset,(int)size); 
    return tgt; 
  }
  public   static double[] Arraycopy(double[] src,long srcoffset,double[] tgt,long tgtoffset,long size) { 
    Array.Copy(src,(int)srcoffset,tgt,(int)tgtoffset,(int)size); 
    return tgt; 
  }
  /// <summary>
  /// Returns a new array of the same length, which is a shallow copy of a. A null a throws.
  /// </summary>
  public   static double[] Arraycopy(double[] a) { 
  double [] b = new double [a.Length];
  Array.Copy(a,b,a.Length);
  return b;
  }
  public   static int[] Arraycopy(int[] a) { 
  int [] b = new int [a.Length];
  Array.Copy(a,b,a.Length);
  return b;
  }
  public   static long[] Arraycopy(long[] a) { 
  long [] b = new long [a.Length];
  Array.Copy(a,b,a.Length);
  return b;
  }

  /// <summary>
  /// Only the references are copied, so both arrays share the same string objects.
  /// </summary>
  public   static String[] Arraycopy(String[] a) { 
  String [] b = new String [a.Length];
  Array.Copy(a,b,a.Length);
  return b;
  }

  /// <summary>
  /// The width is taken from the first row only, so the matrix is assumed to be rectangular. An
  /// empty outer array throws.
  /// </summary>
  public   static int Matrixwidth(double[][] m) { 
    return m[0].Length; 
  }

  public   static int Matrixheight(double[][] m) { 
    return m.Length; 
  }

  /// <summary>
  /// Same rule as the double overload: the width is read from row 0.
  /// </summary>
  public   static int Matrixwidth(Matrix[][] m) { 
    return m[0].Length; 
  }

  public   static int Matrixheight(Matrix[][] m) { 
    return m.Length; 
  }

  /// <summary>
  /// Returns {0,1,...,last-1}. A last of zero gives an empty array, and a negative last throws from
  /// the array allocation.
  /// </summary>
  public   static int[] Range(int last) { 
    var res = new int [last];
    for(int i=0;i<last;++i)
      res[i]=i;
    return res;
  }

  /// <summary>
  /// The end is exclusive in both directions. Range(2,5) gives {2,3,4}, and Range(5,2) counts down
  /// to give {5,4,3}.
  /// </summary>
  public   static int[] Range(int from,int to) { 
    if(from <= to) {
      var res = new int[to-from];
      for(int i=from,j=0;i<to;++j,++i)
        res[j]=i;
      return res;
    }
    else {
      var res = new int[from-to];
      for(int i=from,j=0;i>to;++j,--i)
        res[j]=i;
      return res;
    }
  }

  /// <summary>
  /// The count is ceil((to-from)/step). Example: Range(0,10,3) gives (9/3)+1=4 elements: 0,3,6,9.
  /// The end value is always excluded.
  /// </summary>
  public   static int[] Range(int from,int to,int step) { 
    if(from < to && step > 0) {
      var res = new int [((to-from-1)/step) + 1];
      for(int i=from,j=0;i<to;++j,i+=step)
        res[j]=i;
      return res;
    }
    else if(from > to && step < 0) {
      // The descending case mirrors this. Example: Range(10,0,-3) gives (9/3)+1=4 elements:
      // 10,7,4,1.
      var res = new int [((from-to-1)/(-step)) + 1];
      for(int i=from,j=0;i>to;++j,i+=step)
        res[j]=i;
      return res;
    }
    else if (from == to) return new int[]{};
    else throw new UnexpectedError("invalid integer range specified");
  }

  /// <summary>
  /// The loop counter is an int, so it is compared against the long last. The array length itself
  /// comes from last.
  /// </summary>
  public   static long[] Range(long last) { 
    var res = new long [last];
    for(int i=0;i<last;++i)
      res[i]=i;
    return res;
  }

  /// <summary>
  /// Long version of the two-ended range. The end is exclusive and the range counts down when from
  /// &gt; to.
  /// </summary>
  public   static long[] Range(long from,long to) { 
    if(from <= to) {
      var res = new long[to-from];
      for(long i=from,j=0;i<to;++j,++i)
        res[j]=i;
      return res;
    }
    else {
      var res = new long[from-to];
      for(long i=from,j=0;i>to;++j,--i)
        res[j]=i;
      return res;
    }
  }

  /// <summary>
  /// Long version of the stepped range, with the same count formula, the same empty case and the
  /// same exception.
  /// </summary>
  public   static long[] Range(long from,long to,long step) { 
    if(from < to && step > 0) {
      var res = new long [((to-from-1)/step) + 1];
      for(long i=from,j=0;i<to;++j,i+=step)
        res[j]=i;
      return res;
    }
    else if(from > to && step < 0) {
      var res = new long [((from-to-1)/(-step)) + 1];
      for(long i=from,j=0;i>to;++j,i+=step)
        res[j]=i;
      return res;
    }
    else if (from == to) return new long[]{};
    else throw new UnexpectedError("invalid integer range specified");
  }

  public   static double[]  Zeros(int num) { 
    return new double[num]; 
  }
  public   static double[][] Zeros(int dimi,int dimj){
    return null;
  }
  public   static double[]   Ones(int num) { 
    // The same as Makevector(1.0, num).
    return Tools.Makevector(1.0,num); 
  }
  public   static double[] Makevector(double val,int num) { 
    var res = new double[num];
    for(int i=0;i<num;++i)
      res[i]=val;
    return res;
  }
  public   static int[] Makevector(int val,int num) { 
    var res = new int[num];
    for(int i=0;i<num;++i)
      res[i]=val;
    return res;
  }
  public   static long[] Makevector(long val,int num) { 
    var res = new long[num];
    for(int i=0;i<num;++i)
      res[i]=val;
    return res;
  }

  /// <summary>
  /// Repeats first..last-1 num times. Example: Repeatrange(2,5,2) gives {2,3,4,2,3,4}.
  /// </summary>
  public   static int[] Repeatrange(int first,int last,int num) { 
    int size  = last-first;
    var res = new int[size*num];
    for (int i=0,k=0;i<num;++i)
      for (int j=0;j<size;++j,++k)
        res[k]=j+first;
    return res;
  }

  /// <summary>
  /// Long version of Repeatrange. The output length is (last-first)*num.
  /// </summary>
  public   static long[] Repeatrange(long first,long last,long num) { 
    long size  = last-first;
    var res = new long[size*num];
    for (long i=0,k=0;i<num;++i)
      for (long j=0;j<size;++j,++k)
        res[k]=j+first;
    return res;
  }

  /// <summary>
  /// The result length comes from lhs. rhs must be at least as long, and any extra elements in rhs
  /// are ignored.
  /// </summary>
  public   static double[] Vectoradd (double[] lhs,double[] rhs) { 
    var res = new double[lhs.Length];
    for(int i=0;i<lhs.Length;++i)
      res[i]=lhs[i]+rhs[i];
    return res;
  }

  /// <summary>
  /// The element-wise difference lhs-rhs, with the same length rule as Vectoradd.
  /// </summary>
  public   static double[] Vectorsub (double[] lhs,double[] rhs) { 
    var res = new double[lhs.Length];
    for(int i=0;i<lhs.Length;++i)
      res[i]=lhs[i]-rhs[i];
    return res;
  }

  public   static double[] Vectorneg (double[] rhs) { 
    var res = new double[rhs.Length];
    for(int i=0;i<rhs.Length;++i)
      res[i]=-rhs[i];
    return res;
  }

  /// <summary>
  /// Sums the products over the length of lhs. Two empty arrays give 0.
  /// </summary>
  public   static double Dot(double[] lhs,double[] rhs){ 
    double res=0;
    for(int i=0;i<lhs.Length;++i)
      res+=lhs[i]*rhs[i];
    return res;
  }

  /// <summary>
  /// An empty array gives 0.
  /// </summary>
  public   static double Sum(double[] rhs)  { 
    double res=0;
    for(int i=0;i<rhs.Length;++i)
      res+=rhs[i];
    return res;
  }

  public   static String Stringvalue(int val) { 
    return val.ToString();
  }
  public   static String Stringvalue(long val) {
    return val.ToString();
  }
  /// <summary>
  /// vals must hold at least one element, because the first element is appended without a leading
  /// comma. Example: {1,2,3} gives "1,2,3".
  /// </summary>
  public   static String Joinvals(int[] vals) 
  { 
    var sb = new StringBuilder();
    sb.Append(vals[0]);
    for (int i=1;i<vals.Length;++i)
    {
      sb.Append(','); sb.Append(vals[i]);
    }
    return sb.ToString();
  }
  /// <summary>
  /// The same format as the int overload. A null element appends nothing, leaving an empty field
  /// between commas.
  /// </summary>
  public   static String Joinvals(String[] vals) 
  { 
    var sb = new StringBuilder();
    sb.Append(vals[0]);
    for (int i=1;i<vals.Length;++i)
    {
      sb.Append(','); sb.Append(vals[i]);
    }
    return sb.ToString();
  }

  /// <summary>
  /// Compares two indices by the int values they select in a, so that an index array can be sorted
  /// by key. Equal keys compare as 0.
  /// </summary>
  class cmpints1 : IComparer<long> {
    int [] a;
    public cmpints1(int[] a_) 
    { a = a_; } 
    public int Compare(long i, long j) 
    {return a[i] < a[j] ? -1 
                         : a[i] > a[j] ? 1 : 0;}
  }
  /// <summary>
  /// Compares two indices by a, and breaks ties by b. When the a values differ the result is -1 or
  /// 1 and b is not read.
  /// </summary>
  class cmpints2 : IComparer<long> {
    int [] a, b;
    public cmpints2(int[] a_,int[] b_) 
    { a = a_; b = b_;} 
    public int Compare(long i, long j) 
    {return a[i] == a[j] 
           ? (b[i] < b[j] ? -1 
                          : b[i] > b[j] ? 1 : 0) 
           : a[i] < a[j] ? -1 : 1;}
  }
  /// <summary>
  /// The long counterpart of cmpints1. It compares indices by the values they select in a.
  /// </summary>
  class cmplongs1 : IComparer<long> {
    long [] a;
    public cmplongs1(long[] a_) 
    { a = a_; } 
    public int Compare(long i, long j) 
    {return a[i] < a[j] ? -1 
                         : a[i] > a[j] ? 1 : 0;}
  }
  /// <summary>
  /// The long counterpart of cmpints2. It orders by a first, then by b.
  /// </summary>
  class cmplongs2 : IComparer<long> {
    long [] a, b;
    public cmplongs2(long[] a_,long[] b_) 
    { a = a_; b = b_;} 
    public int Compare(long i, long j) 
    {return a[i] == a[j] 
           ? (b[i] < b[j] ? -1 
                          : b[i] > b[j] ? 1 : 0) 
           : a[i] < a[j] ? -1 : 1;}
  }

  /// <summary>
  /// Lexicographic comparison of the pairs (v1_0, v1_1) and (v2_0, v2_1). It returns -1, 0 or 1.
  /// </summary>
  static int qsortCmp(int v1_0,int v1_1, int v2_0,int v2_1) {
    if (v1_0 < v2_0) return -1;
    if (v1_0 > v2_0) return 1;
    if (v1_1 < v2_1) return -1;
    if (v1_1 > v2_1) return 1;
    return 0;
  }
  static void qsortSwap(long[] idx, int i, int j) {
    long tmp = idx[i];
    idx[i] = idx[j];
    idx[j] = tmp;
  }
  /// <summary>
  /// Partitions idx[first..last) around the entry at pivotIndex. Entries are compared by vals1
  /// first, then vals2. Only idx is permuted; vals1 and vals2 are read through it. Returns the
  /// final position of the pivot.
  /// </summary>
  static int qsortPartition(long[] idx, int[] vals1, int[] vals2,int first, int last,int pivotIndex) {
    int pivvalue1 = vals1[idx[pivotIndex]];
    int pivvalue2 = vals2[idx[pivotIndex]];

    // move pivot to end
    qsortSwap(idx,pivotIndex,last-1);
    // i marks the end of the prefix whose entries compare less than or equal to the pivot.
    int i = first;
    for(int j=first;j<last-1;++j)
      if(qsortCmp(vals1[idx[j]],vals2[idx[j]],pivvalue1,pivvalue2) <= 0) {
        qsortSwap(idx,j,i); ++i;
      }

    // move pivot back to the middle
    qsortSwap(idx,i,last-1);
    // Everything before i compares less than or equal to the pivot, and everything after it
    // compares greater.
    return i;
  }

  /// <summary>
  /// Argsort of idx by the pair (vals1, vals2) over a half-open interval. The arrays of values are
  /// never reordered.
  /// </summary>
  private   static void arg_qsort(long[] idx, int[] vals1, int[] vals2,int first, int last) {
    // sort the interval [first ... last-1)
    if(last > first) {
      // Takes the middle element as the pivot, which avoids the worst case on input that is
      // already sorted.
      int pivotIndex = first+(last-first)/2;
      int posOfPivot = qsortPartition(idx,vals1,vals2,first,last,pivotIndex);
      arg_qsort(idx,vals1,vals2,first,posOfPivot);
      arg_qsort(idx,vals1,vals2,posOfPivot+1,last);
    }
  }

  /// <summary>
  /// Hoare-style partition that uses idx[first] as the pivot. The inner scans stop at entries equal
  /// to the pivot, so they cannot run past the interval. Intervals of fewer than two elements
  /// return at once.
  /// </summary>
  private   static void arg_qsort2(long[] idx, int[] vals1, int[] vals2,int first, int last) {
    if(last > first+1) {
      long pidx  = idx[first];
      int pval1  = vals1[pidx];
      int pval2  = vals2[pidx];

      int i=first, j=last-1;
      // Afterwards, entries up to j are not greater than the pivot and entries after j are not
      // less, in (vals1, vals2) order.
      while(i < j) {
        while(vals1[idx[j]] > pval1 ||
              vals1[idx[j]] == pval1 && vals2[idx[j]] > pval2)  
          --j;
        while(vals1[idx[i]] < pval1 ||
              vals1[idx[i]] == pval1 && vals2[idx[i]] < pval2)  
          ++i;
        if(i<j) {
          long t=idx[i];
          idx[i]=idx[j];
          idx[j]=t;
        }            
      }
      // Each side is then finished by arg_qsort, using the split point j+1.
      arg_qsort(idx,vals1,vals2,first,j+1);
      arg_qsort(idx,vals1,vals2,j+1,last);
    }
  }

  /// <summary>
  /// Sorts vals[first..last) in place. last is exclusive.
  /// </summary>
  public   static void Sort(int[] vals,int first,int last) { 
    Array.Sort(vals,first,last-first);
  }
  public   static void Sort(long[] vals,int first,int last) { 
    Array.Sort(vals,first,last-first);
  }

  /// <summary>
  /// A new generator with a constant seed is built on each call, so the same max always yields the
  /// same number. The result lies in [0, max). A negative max throws.
  /// </summary>
  public   static int RandInt(int max) { 
    System.Random rnd = new System.Random(12);
    return rnd.Next(0, max);
  }

  /// <summary>
  /// Parses with the current culture. Bad input throws FormatException, and values out of range
  /// throw OverflowException.
  /// </summary>
  public   static int ToInt(string v) { return int.Parse(v); }
  /// <summary>
  /// The current culture decides the decimal separator.
  /// </summary>
  public   static double ToDouble(string v) { return double.Parse(v); }
  public   static double Sqrt(double v) {return Math.Sqrt(v);}
  /// Perform argsort on `v` and store result in `perm[first:last]`
  public   static void Argsort<T>(long[] perm, T[] v, long first, long last)
  {
    // A window of zero or one element is already sorted and is left untouched.
    if (last-first>1)
    {
      // LINQ OrderBy is a stable sort, so entries of perm with equal keys keep their order. Skip
      // and Take take int counts, so first and last-first must fit in an int.
      long[] iperm = Enumerable.ToArray(Enumerable.OrderBy(Enumerable.Take(Enumerable.Skip(perm, (int)first), (int)(last-first)), i => v[i]));
      // The sorted slice is written back over perm[first..last); entries outside that window are
      // left as they were.
      for(int j=0; j<iperm.Length; ++j) perm[j+first] = iperm[j];
    }
  }

  /// Perform argsort on `v` and store result in `perm[first:last]`
  public   static void Argsort<T>(long[] perm, T[] v0, T[] v1, long first, long last)
  {
    if (last-first>1)
    {
      // Orders by v0 and breaks ties by v1. Both orderings are stable, so entries equal on both
      // keys keep their order in perm. Each index is cast to int before it is used on v0 and v1.
      long[] iperm = Enumerable.ToArray(Enumerable.ThenBy(Enumerable.OrderBy(Enumerable.Take(Enumerable.Skip(perm, (int)first), (int)(last-first)), i => v0[(int)i]), i => v1[(int)i]));
      for(int j=0; j<iperm.Length; ++j) perm[j+first] = iperm[j];
    }
  }
  
  /// Stable bucket sort perm[first:last] based on value map in v[first:last]
  public   static void Bucketsort(long[] perm, long first, long last, 
                               int[] v, int minval, int maxval)
  {
    // Counting sort over the values minval..maxval. Every v[perm[k]] in the window must lie in
    // that range, or the bucket index leaves indices. Note that v is looked up by the entries of
    // perm, not by their position.
    int num  = maxval-minval+1;
    long size = last-first;
    // There is one slot more than there are buckets. The count for value minval+k goes in slot
    // k+1, so after the prefix sums slot k holds the first output position of bucket k.
    int[] indices = new int[num+1];
    long[] tmp    = new long[last-first];
    
    // Example: perm entries whose values are {2,0,2,1}, with minval 0 and maxval 2. Then num is 3
    // and the counts become indices=[0,1,1,2].
    for (int i=0;i<size;++i)
      indices[v[perm[i+first]]-minval+1]++;

    // Slot 0 stays zero, and slot 1 plus zero is unchanged, so the sum starts at 2. For the
    // example this gives [0,1,2,2]: value 0 starts at 0, value 1 at 1 and value 2 at 2.
    for (int i=2;i<num;++i)
      indices[i]+=indices[i-1];

    // The window is scanned in its current order and each entry goes to the next free place in its
    // bucket. This keeps equal values in their original order, which makes the sort stable.
    for (int i=0; i<size; ++i)
      tmp[indices[v[perm[i+first]]-minval]++] = perm[i+first];

    // The result goes back into perm[first..last) only. The buffer tmp is exactly the size of the
    // window.
    Array.Copy(tmp,0,perm,(int)first,(int)(last-first));
  }

  /// Stable bucket sort perm[first:last] based on value map in v[first:last]
  public   static void Bucketsort (long[] perm, long first, long last, 
                                long[] v, long minval, long maxval)
  {
    // Same counting scheme as the int overload. The bucket count is still used as an int array
    // length, so maxval-minval+1 must fit in an int.
    long num  = maxval-minval+1;
    long size = last-first;
    int[] indices = new int[num+1];
    long[] tmp    = new long[last-first];
    for (int i=0;i<size;++i)
      indices[(int)(v[perm[i+first]]-minval+1)]++;

    for (int i=2;i<num;++i)
      indices[i]+=indices[i-1];

    for (int i=0; i<size; ++i)
      tmp[indices[(int)(v[perm[i+first]]-minval)]++] = perm[i+first];

    Array.Copy(tmp,0,perm,(int)first,(int)(last-first));
  }
};

} // namespace evnerel.fusion.Utils{
namespace evnerel.fusion.Utils{
/// <summary>
/// Carries only a message. ToString defers to the base exception, which includes the stack trace.
/// </summary>
public class FusionException : System.Exception {
    public FusionException(string msg) : base(msg) { }
    public override string ToString() { return base.ToString(); }

}
} // namespace evnerel.fusion.Utils{
namespace evnerel.fusion.Utils{
/// <summary>
/// A chainable text builder. Every A overload appends and returns this.
/// </summary>
public class  StringBuffer  {
    StringBuilder sb;

    public StringBuffer()
    { sb = new System.Text.StringBuilder(); }

    public StringBuffer Clear() { 
    sb.Length=0; 
    return this;  
  }
    public StringBuffer A(uint value) { 
    sb.Append(value); 
    return this;  
  }
    public StringBuffer A(int value) { 
    sb.Append(value); 
    return this;  
  }

    /// <summary>
    /// The double is formatted with the current culture, so the decimal separator can vary between
    /// machines.
    /// </summary>
    public StringBuffer A(double value) { 
    sb.Append(value); 
    return this;  
  }

    public StringBuffer A(String value) { 
    sb.Append(value); 
    return this;  
  }

    public StringBuffer A(bool value) { 
    sb.Append(value); 
    return this;  
  }


    /// <summary>
    /// null prints as "&lt;null&gt;", an empty array as "[]", and {a,b} as "[a,b]". Elements are
    /// comma-separated with no spaces.
    /// </summary>
    public StringBuffer A(String[] value) { 
    if (value==null)
      sb.Append("<null>");
    else if (value.Length > 0)
    { 
      sb.Append('[');
      sb.Append(value[0]);
      for(int i=1; i<value.Length; ++i)
      {
        sb.Append(',');
        sb.Append(value[i]);
      }
      sb.Append(']');
    }
    else sb.Append("[]");
    return this;  
  }

    /// <summary>
    /// Same format as the string-array overload.
    /// </summary>
    public StringBuffer A(int[] value) { 
    if (value==null)
      sb.Append("<null>");
    else if (value.Length > 0)
    { 
      sb.Append('[');
      sb.Append(value[0]);
      for(int i=1; i<value.Length; ++i)
      {
        sb.Append(',');
        sb.Append(value[i]);
      }
      sb.Append(']');
    }
    else sb.Append("[]");
    return this;  
  }

    /// <summary>
    /// Same format as the string-array overload.
    /// </summary>
    public StringBuffer A(long[] value) { 
    if (value==null)
      sb.Append("<null>");
    else if (value.Length > 0)
    { 
      sb.Append('[');
      sb.Append(value[0]);
      for(int i=1; i<value.Length; ++i)
      {
        sb.Append(',');
        sb.Append(value[i]);
      }
      sb.Append(']');
    }
    else sb.Append("[]");
    return this;  
  }

    /// <summary>
    /// Same format as the string-array overload. Each element is formatted with the current
    /// culture.
    /// </summary>
    public StringBuffer A(double[] value) { 
    if (value==null)
      sb.Append("<null>");
    else if (value.Length > 0)
    { 
      sb.Append('[');
      sb.Append(value[0]);
      for(int i=1; i<value.Length; ++i)
      {
        sb.Append(',');
        sb.Append(value[i]);
      }
      sb.Append(']');
    }
    else sb.Append("[]");
    return this;  
  }

    public StringBuffer Lf()  { 
    sb.Append("\n"); 
    return this;  
  }

    public override string  ToString() { 
    return sb.ToString(); 
  }
    /// <summary>
    /// Prints the buffered text with a trailing newline, then empties the buffer so the next
    /// message starts fresh.
    /// </summary>
    public StringBuffer ConsolePrint() {
      Console.WriteLine(sb.ToString());
      Clear();
      return this;

    }

} 
} // namespace evnerel.fusion.Utils{
namespace evnerel.fusion.Utils{
/// <summary>
/// A map from long to int. Looking up a missing key with GetItem throws KeyNotFoundException; call
/// HasItem first.
/// </summary>
public class  IntMap   {
    Dictionary<long,int> map;
    /// <summary>
    /// The given dictionary is wrapped and not copied, so later changes through either one are seen
    /// by both.
    /// </summary>
    public IntMap(Dictionary<long,int> d)
    { map = d; }

    public IntMap()
    { map = new Dictionary<long,int>(); }

    public bool HasItem(long key)
    { return map.ContainsKey(key); }

    public int GetItem(long key)
    { return map[key]; }

    public void SetItem(long key,int val)
    { map[key]=val; }

    /// <summary>
    /// The order is the dictionary's enumeration order. It matches Keys() as long as the map is not
    /// changed between the two calls.
    /// </summary>
    public int[]  Values() { 
    var res = new int[map.Count];
    int p=0;
    foreach(var val in map.Values)
      res[p++]=val;

    return res; 
  }
    public long[]  Keys() { 
    var res = new long[map.Count];
    int p=0;
    foreach(var key in map.Keys)
      res[p++]=key;

    return res; 
  }

    /// <summary>
    /// The new map is independent of this one. The keys and values are plain values, so they cannot
    /// be shared.
    /// </summary>
    public IntMap Clone() {
    Dictionary<long,int> tmp = new Dictionary<long,int>();
    foreach(var it in map)
      tmp[it.Key] = it.Value; 
    return new IntMap(tmp);
  }

} 
} // namespace evnerel.fusion.Utils{
namespace evnerel.fusion.Utils{
/// <summary>
/// A map from string to int with the same rules as IntMap. The keys are compared with ordinal
/// equality, and a null key throws.
/// </summary>
public class  StringIntMap                             
 {
    Dictionary<string,int> map;
    /// <summary>
    /// The given dictionary is shared, not copied.
    /// </summary>
    public StringIntMap(Dictionary<string,int> d)
    { map = d; }

    public StringIntMap()
    { map = new Dictionary<string,int>(); }

    public bool HasItem(string key)
    { return map.ContainsKey(key); }

    public int GetItem(string key)
    { return map[key]; }

    public void SetItem(string key,int val)
    { map[key]=val; }

    public int[] Values() { 
    var res = new int[map.Count];
    int p=0;
    foreach(var val in map.Values)
      res[p++]=val;

    return res; 
  }
    public string[] Keys() { 
    var res = new string[map.Count];
    int p=0;
    foreach(var key in map.Keys)
      res[p++]=key;

    return res; 
  }

    /// <summary>
    /// Returns an independent copy with the same entries.
    /// </summary>
    public StringIntMap Clone() {
    Dictionary<string,int> tmp = new Dictionary<string,int>();
    foreach(var it in map)
      tmp[it.Key] = it.Value; 
    return new StringIntMap(tmp);
  }

} 
} // namespace evnerel.fusion.Utils{
namespace evnerel.fusion.Utils{
/// <summary>
/// Writes little-endian binary values through BinaryWriter. The stream buffers data until close.
/// </summary>
public class BinaryOutputStream
{
  System.IO.BinaryWriter sw;
  
  public BinaryOutputStream(string filename)
  { 
    // FileMode.Create replaces any existing file of the same name and truncates it.
    sw = new System.IO.BinaryWriter(new FileStream(filename, FileMode.Create));
  }

  /// <summary>
  /// A string is written as a four-byte length that counts bytes, not characters, followed by its
  /// UTF-8 bytes with no terminator. A null string throws.
  /// </summary>
  public BinaryOutputStream Write(string v) 
  { 
    UTF8Encoding encoding = new UTF8Encoding();
    byte[] bytes = encoding.GetBytes(v);
    sw.Write(bytes.Length);
    sw.Write(bytes);
    return this;
  }

  public BinaryOutputStream Write(bool v) 
  { 
    sw.Write(v);
    return this;
  }

  public BinaryOutputStream Write(int v) 
  { 
    sw.Write(v);
    return this;
  }
  public BinaryOutputStream Write(long v) 
  { 
    sw.Write(v);
    return this;
  }
  public BinaryOutputStream Write(double v) 
  { 
    sw.Write(v);
    return this;
  }

  /// <summary>
  /// Arrays are written with no length prefix, so a reader must already know the element count.
  /// Each bool takes one byte.
  /// </summary>
  public BinaryOutputStream Write(bool[] v) 
  { 
    for (int i=0;i<v.Length;++i)
    {
      sw.Write(v[i]);
    }
    return this;
  }
  /// <summary>
  /// Each element is written as 4 bytes.
  /// </summary>
  public BinaryOutputStream Write(int[] v) 
  { 
    for (int i=0;i<v.Length;++i)
    {
      sw.Write(v[i]);
    }
    return this;
  }
  /// <summary>
  /// Each element is written as 8 bytes.
  /// </summary>
  public BinaryOutputStream Write(long[] v) 
  { 
    for (int i=0;i<v.Length;++i)
    {
      sw.Write(v[i]);
    }
    return this;
  }
  /// <summary>
  /// Each element is written as an 8-byte IEEE double.
  /// </summary>
  public BinaryOutputStream Write(double[] v) 
  { 
    for (int i=0;i<v.Length;++i)
    {
      sw.Write(v[i]);
    }
    return this;
  }

  /// <summary>
  /// Flushes buffered data and closes the file. Data still buffered when the object is dropped
  /// without this call may never reach the file.
  /// </summary>
  public void close()
  { sw.Close(); }
}

} // namespace evnerel.fusion.Utils{
