// A small mixed-integer model: pick whole units of two products within two resource limits.
using System;
using evnerel.fusion;

class Program
{
    static void Main()
    {
        using (Model M = new Model("example"))
        {
            // x holds two integral variables, one per product, each with a lower limit of 0.
            Variable x = M.Variable("x", 2, Domain.GreaterThan(0.0).Integral());
            // Each row pairs its coefficients with the two products. The point x = [3, 4] uses
            // 2*3+4 = 10 labour and 3+3*4 = 15 material, meeting both limits exactly.
            M.Constraint("labour", Expr.Dot(new double[] { 2, 1 }, x), Domain.LessThan(10.0));
            M.Constraint("material", Expr.Dot(new double[] { 1, 3 }, x), Domain.LessThan(15.0));
            // At x = [3, 4] the profit is 3*3+4*4 = 25.
            M.Objective("profit", ObjectiveSense.Maximize, Expr.Dot(new double[] { 3, 4 }, x));
            M.Solve();
            Console.WriteLine("problem status: {0}", M.GetProblemStatus());
            Console.WriteLine("primal status:  {0}", M.GetPrimalSolutionStatus());
            Console.WriteLine("objective:      {0:F4}", M.PrimalObjValue());
            double[] lv = x.Level();
            Console.WriteLine("x = [{0:F4}, {1:F4}]", lv[0], lv[1]);
        }
    }
}
