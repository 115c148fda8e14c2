//
// File:      ExprCode.cs
//

namespace evnerel.fusion
{
    /// <summary>
    /// Expression code is a flat int array of (opcode, argument) pairs that is evaluated on a
    /// stack. Every emitter below writes exactly one pair and returns 2.
    /// </summary>
    public class ExprCode
    {
        /// <summary>Atoms written to scale a coded term by a constant: push the constant (CONST), then MUL.</summary>
        public const int CONST = (int)ExprOpCode.CONST, MUL = (int)ExprOpCode.MUL;

        /// <summary>
        /// Adds const_base to the argument of every CONST pair among the num ints of code starting at from_offset.
        /// The loop steps by 2, so num must be even for the pairs to stay aligned.
        /// </summary>
        public static void Inplace_relocate(int[] code, int from_offset, int num, int const_base)
        {
            for (int p = from_offset, n = from_offset + num; p < n; p += 2)
                if (code[p] == (int)ExprOpCode.CONST)
                    code[p + 1] += const_base;
        }

        /// <summary>
        /// Unknown opcodes are rendered as "?(n)" instead of throwing.
        /// </summary>
        public static string Op2str(int op)
        {
            if (op == (int)ExprOpCode.NOP) return "NOP";
            if (op == (int)ExprOpCode.PARAMREF) return "PARAMREF";
            if (op == (int)ExprOpCode.CONST) return "CONST";
            if (op == (int)ExprOpCode.ADD) return "ADD";
            if (op == (int)ExprOpCode.NEG) return "NEG";
            if (op == (int)ExprOpCode.MUL) return "MUL";
            if (op == (int)ExprOpCode.INV) return "INV";
            if (op == (int)ExprOpCode.SUM) return "SUM";

            return new Utils.StringBuffer().A("?(").A(op).A(")").ToString();
        }

        /// <summary>
        /// Evaluates expression i, stored between code[ptr[i]] and code[ptr[i+1]], and adds its
        /// result to target[offset + i]. ptr has one more entry than the number of expressions.
        /// </summary>
        public static void Eval_add_list(int[] code, int[] ptr, double[] consts, int offset, double[] target, double[] P, WorkStack xs)
        {
            // Stack space is sized by the whole code length, which is an upper bound on the number
            // of values any single expression can push.
            long stack_offset = xs.Allocf64(code.Length);
            int stack_ptr = 0;
            double[] stack = xs.F64;

            // stack_ptr is not reset between expressions. Each expression is expected to leave
            // exactly one value on the stack, and that value is read at the top.
            for (int i = 0, n = ptr.Length - 1; i < n; ++i) // i - for each element
            {
                // evaluate expression i

                for (int p = ptr[i], pend = ptr[i + 1]; p < pend; p += 2) // p - for each op-code-argi-pair
                {
                    switch (code[p])
                    {
                        case (int)ExprOpCode.NOP: // p + 0 --> NOP
                            // noop
                            break;
                        case (int)ExprOpCode.PARAMREF:
                            stack[stack_offset + stack_ptr] = P[code[p + 1]];
                            ++stack_ptr;
                            break;
                        case (int)ExprOpCode.CONST:
                            // The constant is found by the argument in code[p + 1], which holds
                            // the (relocated) index into consts.
                            stack[stack_offset + stack_ptr] = consts[code[p + 1]];
                            ++stack_ptr;
                            break;
                        case (int)ExprOpCode.ADD:   // p + 0 --> ADD
                            // pop 2 and add
                            stack[stack_offset + stack_ptr - 2] = stack[stack_offset + stack_ptr - 1] + stack[stack_offset + stack_ptr - 2];
                            --stack_ptr;
                            break;
                        case (int)ExprOpCode.NEG:  // p + 0 --> NEG
                            // negate top
                            stack[stack_offset + stack_ptr - 1] = -stack[stack_offset + stack_ptr - 1];
                            break;
                        case (int)ExprOpCode.MUL:
                            stack[stack_offset + stack_ptr - 2] = stack[stack_offset + stack_ptr - 1] * stack[stack_offset + stack_ptr - 2];
                            --stack_ptr;
                            break;
                        case (int)ExprOpCode.INV:
                            // A zero on top gives an infinity, following IEEE division; no
                            // exception is raised.
                            stack[stack_offset + stack_ptr - 1] = 1.0 / stack[stack_offset + stack_ptr - 1];
                            break;
                        case (int)ExprOpCode.SUM:  // p + 0 --> SUM   p + 1 --> a = length to sum up
                            double s = 0.0;
                            // SUM pops code[p + 1] values and pushes their sum. With a length of 0
                            // it pushes 0.0.
                            for (int k = 0, l = code[p + 1]; k < l; ++k)
                            {
                                --stack_ptr;
                                s += stack[stack_offset + stack_ptr];
                            }
                            stack[stack_offset + stack_ptr] = s;
                            ++stack_ptr;
                            break;
                        default: break;
                    }

                } // for p in j-th expression sparsity
                // Accumulates the result into target instead of overwriting it, so target must be
                // initialised by the caller.
                target[offset + i] += stack[stack_offset + stack_ptr - 1];
            } // for all expressions

            // don't zero-fill the stack, since we never read from positions we didn't write to
            xs.Clear();
        }
        public static void Eval_add_list(int[] code, int[] ptr, double[] consts, double[] target, double[] P, WorkStack xs)
        { Eval_add_list(code, ptr, consts, 0, target, P, xs); }
        /// <summary>
        /// The argument gives how many stack values SUM pops.
        /// </summary>
        public static int Emit_sum(int[] tgt, int ofs, int num) { tgt[ofs] = (int)ExprOpCode.SUM; tgt[ofs + 1] = num; return 2; }
        public static int Emit_inv(int[] tgt, int ofs) { tgt[ofs] = (int)ExprOpCode.INV; tgt[ofs + 1] = 0; return 2; }
        public static int Emit_mul(int[] tgt, int ofs) { tgt[ofs] = (int)ExprOpCode.MUL; tgt[ofs + 1] = 0; return 2; }
        public static int Emit_neg(int[] tgt, int ofs) { tgt[ofs] = (int)ExprOpCode.NEG; tgt[ofs + 1] = 0; return 2; }
        public static int Emit_add(int[] tgt, int ofs) { tgt[ofs] = (int)ExprOpCode.ADD; tgt[ofs + 1] = 0; return 2; }
        /// <summary>
        /// The index argument is relocated by Inplace_relocate.
        /// </summary>
        public static int Emit_constref(int[] tgt, int ofs, int i) { tgt[ofs] = (int)ExprOpCode.CONST; tgt[ofs + 1] = i; return 2; }
        public static int Emit_paramref(int[] tgt, int ofs, int i) { tgt[ofs] = (int)ExprOpCode.PARAMREF; tgt[ofs + 1] = i; return 2; }
        public static int Emit_nop(int[] tgt, int ofs) { tgt[ofs] = (int)ExprOpCode.NOP; tgt[ofs + 1] = 0; return 2; }
    }

}
