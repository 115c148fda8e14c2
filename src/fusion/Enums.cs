namespace evnerel.fusion
{
  public enum RelationKey { EqualsTo, LessThan, GreaterThan, IsFree }
  public enum PSDKey { IsSymPSD, IsTrilPSD }
  public enum QConeKey { InQCone, InRotatedQCone, InPExpCone, InDExpCone, InPPowCone, InDPowCone, InPGeoMeanCone, InDGeoMeanCone, InSVecPSDCone }
  public enum ObjectiveSense { Minimize, Maximize }

  public enum SolutionType { Interior, Basic, Integer, Default }
  public enum SolutionStatus { Unknown, Optimal, Feasible, Certificate, IllposedCert, Undefined }
  public enum AccSolutionStatus { Anything, Optimal, Feasible, Certificate }
  public enum ProblemStatus { Unknown, PrimalAndDualFeasible, PrimalFeasible, DualFeasible, PrimalInfeasible, DualInfeasible, PrimalAndDualInfeasible, IllPosed, PrimalInfeasibleOrUnbounded }
  /// <summary>Per model result of a batch solve (BaseModel.Env_solve_batch).</summary>
  public enum SolverStatus { OK = 0, Error = 1, LostRace = 2 }

  /// <summary>Code atoms of parameterized coefficients; the argument of an atom is its cconst.</summary>
  public enum ExprOpCode { NOP = 0, PARAMREF = 1, CONST = 2, ADD = 3, NEG = 4, MUL = 5, INV = 6, SUM = 8 }
  /// <summary>The same atoms under the names ExprOptimizeCode uses; PUSH_E marks a term without code.</summary>
  public enum OpCode { NOP = 0, PUSHV = 1, PUSH = 2, ADD = 3, NEG = 4, MUL = 5, INV = 6, SELECT_1 = 8, PUSH_E = 10 }
}
