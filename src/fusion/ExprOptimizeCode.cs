/*
 * Wraps an expression and, on evaluation, simplifies the per-nonzero code programs of its result.
 * Eval evaluates the wrapped expression onto ws, then passes every nonzero's postfix code through
 * Compress_code. Compress_code folds constant subterms, drops additions of zero and
 * multiplications by one, moves a nonzero coefficient into the code as an added constant, and
 * collapses a fully constant program into the coefficient. A counting pass then sizes the result
 * on rs, and a writing pass with the same tests copies the kept nonzeros, dropping nonzeros that
 * contribute nothing and elements left with no nonzeros. Scratch space for both steps comes from
 * xs.
 */
namespace evnerel.fusion
{
  public sealed class ExprOptimizeCode : BaseExpression
  {
    private Expression Expr;

    /// <summary>
    /// Takes the shape from expr, so the result keeps the same shape even when elements are
    /// dropped.
    /// </summary>
    public ExprOptimizeCode(Expression expr) : base(expr.GetShape())
    {
      this.Expr = expr;
    }

    /// <summary>
    /// Rewrites the postfix code of each of the n nonzeros into xs, at target_code_base and
    /// target_const_base. Nonzero i owns atoms ptr[ptr_base+i] up to ptr[ptr_base+i+1] of code and
    /// code_consts, and its output start and end offsets go to xs.I32 at target_ptr_base (n+1
    /// entries, the first one 0). Each program is first run symbolically into a tree of nodes with
    /// constants folded, then written back in postfix order. fixterm holds one value per nonzero
    /// and is changed in place. A malformed program sets failpos, skips all later entries and makes
    /// the method throw at the end.
    /// </summary>
    private static void Compress_code(WorkStack xs, int n, int[] code, int code_base, int[] ptr, int ptr_base, double[] fixterm, int fixterm_base, double[] code_consts, int code_consts_base, int target_code_base, int target_const_base, int target_ptr_base)
    {
      // Total atom count over all entries; no single entry can create more nodes than this, so it
      // sizes every scratch array.
      int xtop = ptr[ptr_base + n];
      // Simulated evaluation stack that holds node indices instead of values.
      int stackptr = xs.Alloci32(xtop + 2);
      int stacktop = 0;
      // Children of node c are opptr[opargs[c]] up to opptr[opargs[c+1]]; opargs is a running
      // prefix sum, so it needs one slot more than there are nodes.
      int opptr = xs.Alloci32(xtop + 2);
      int opargs = xs.Alloci32(xtop + 3);
      // codef and codei hold the constant and the opcode of each node built for the current entry.
      int codef = xs.Allocf64(xtop + 2);
      int codei = xs.Alloci32(xtop + 2);
      int codeptr = 0;
      // Position of the first malformed program; stays negative while every program is valid.
      int failpos = -1;
      int[] xsi = xs.I32;
      double[] xsf = xs.F64;
      int[] I = xsi;
      double[] F = xsf;
      int[] I3 = xsi;
      // Stack marks put back on xs before the method returns or throws.
      int saved_pi32 = xs.Pi32;
      int saved_pi64 = xs.Pi64;
      int saved_pf64 = xs.Pf64;
      I3[target_ptr_base] = 0;
      // Output offset where the next entry's rewritten code begins.
      int j = 0;
      for (int i = 0, e = n; i < e; ++i)
      {
        int xptre = ptr[ptr_base + i + 1];
        int xptrb = ptr[ptr_base + i];
        if (failpos < 0)
        {
          // Node numbering restarts for every entry, so the scratch arrays are reused and nodes
          // never refer across entries.
          stacktop = 0;
          codeptr = 0;
          xsi[opargs] = 0;
          // Fills this entry's node opcodes with -9999, so a slot that a simplification skips does
          // not keep a stale opcode, such as PUSH, from an earlier entry.
          for (int l = 0, k = xptre - xptrb; l < k; ++l)
          {
            I[codei + l] = -9999;
          }

          for (int k = xptrb, e1 = xptre; k < e1; ++k)
          {
            int co_op = code[code_base + k];
            double co_cons = code_consts[code_consts_base + k];
            // NOP atoms create no node and vanish from the output.
            if (co_op == (int)OpCode.NOP)
            {
            }

            else
            {
              // A constant becomes a leaf node with no children; opargs is carried forward
              // unchanged.
              if (co_op == (int)OpCode.PUSH)
              {
                I[codei + codeptr] = (int)OpCode.PUSH;
                F[codef + codeptr] = co_cons;
                xsi[opargs + codeptr + 1] = xsi[opargs + codeptr];
                xsi[stackptr + stacktop] = codeptr;
                ++stacktop;
                ++codeptr;
              }

              else
              {
                // PUSHV is kept as a leaf with its constant, but none of the folding tests below
                // treat it as a constant.
                if (co_op == (int)OpCode.PUSHV)
                {
                  I[codei + codeptr] = co_op;
                  F[codef + codeptr] = co_cons;
                  xsi[opargs + codeptr + 1] = xsi[opargs + codeptr];
                  xsi[stackptr + stacktop] = codeptr;
                  ++stacktop;
                  ++codeptr;
                }

                else
                {
                  if (co_op == (int)OpCode.ADD)
                  {
                    // ADD needs two operands; with fewer the program is malformed.
                    if (!(stacktop < 2))
                    {
                      // index1b is the right operand (top of stack), index0b the left one.
                      int index1b = xsi[stackptr + stacktop - 1]; --stacktop;
                      int index0b = xsi[stackptr + stacktop - 1]; --stacktop;
                      // Two constants fold into one: PUSH 2 and PUSH 3 become a single PUSH of 5.
                      if (I[codei + index0b] == (int)OpCode.PUSH && I[codei + index1b] == (int)OpCode.PUSH)
                      {
                        I[codei + codeptr] = (int)OpCode.PUSH;
                        F[codef + codeptr] = F[codef + index0b] + F[codef + index1b];
                        xsi[opargs + codeptr + 1] = xsi[opargs + codeptr];
                        xsi[stackptr + stacktop] = codeptr;
                        ++stacktop;
                        ++codeptr;
                      }

                      else
                      {
                        // Left operand is exactly zero (the two comparisons form an equality test,
                        // which NaN fails). The node slot is used up with no children, and the
                        // right operand goes back on the stack, so 0 + x becomes x.
                        if (I[codei + index0b] == (int)OpCode.PUSH && F[codef + index0b] <= 0e0 && F[codef + index0b] >= 0e0)
                        {
                          xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0];
                          F[codef + codeptr] = 0e0;
                          xsi[stackptr + stacktop] = index1b;
                          ++stacktop;
                          ++codeptr;
                        }

                        else
                        {
                          // x + 0 becomes x in the same way, leaving the new slot unreachable.
                          if (I[codei + index1b] == (int)OpCode.PUSH && F[codef + index1b] <= 0e0 && F[codef + index1b] >= 0e0)
                          {
                            xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0];
                            xsi[stackptr + stacktop] = index0b;
                            ++stacktop;
                            ++codeptr;
                          }

                          else
                          {
                            // General case: a new ADD node whose two children, left then right,
                            // are appended to opptr.
                            xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + 2;
                            xsi[opptr + xsi[opargs + codeptr + 0]] = index0b;
                            xsi[opptr + xsi[opargs + codeptr + 0] + 1] = index1b;
                            I[codei + codeptr] = co_op;
                            F[codef + codeptr] = co_cons;
                            xsi[stackptr + stacktop] = codeptr;
                            ++stacktop;
                            ++codeptr;
                          }
                        }
                      }
                    }

                    else
                    {
                      failpos = k;
                    }
                  }

                  else
                  {
                    if (co_op == (int)OpCode.MUL)
                    {
                      if (!(stacktop < 2))
                      {
                        int index1b = xsi[stackptr + stacktop - 1]; --stacktop;
                        int index0b = xsi[stackptr + stacktop - 1]; --stacktop;
                        // Two constants fold into their product.
                        if (I[codei + index0b] == (int)OpCode.PUSH && I[codei + index1b] == (int)OpCode.PUSH)
                        {
                          I[codei + codeptr] = (int)OpCode.PUSH;
                          F[codef + codeptr] = F[codef + index0b] * F[codef + index1b];
                          xsi[opargs + codeptr + 1] = xsi[opargs + codeptr];
                          xsi[stackptr + stacktop] = codeptr;
                          ++stacktop;
                          ++codeptr;
                        }

                        else
                        {
                          // 0 * x becomes the constant 0, and x is left unreachable, so it is
                          // never written out.
                          if (I[codei + index0b] == (int)OpCode.PUSH && F[codef + index0b] <= 0e0 && F[codef + index0b] >= 0e0)
                          {
                            xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0];
                            I[codei + codeptr] = (int)OpCode.PUSH;
                            F[codef + codeptr] = 0e0;
                            xsi[stackptr + stacktop] = codeptr;
                            ++stacktop;
                            ++codeptr;
                          }

                          else
                          {
                            if (I[codei + index1b] == (int)OpCode.PUSH && F[codef + index1b] <= 0e0 && F[codef + index1b] >= 0e0)
                            {
                              xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0];
                              I[codei + codeptr] = (int)OpCode.PUSH;
                              F[codef + codeptr] = 0e0;
                              xsi[stackptr + stacktop] = codeptr;
                              ++stacktop;
                              ++codeptr;
                            }

                            else
                            {
                              // x * 1 becomes x: the slot is used up and x goes back on the stack
                              // unchanged.
                              if (I[codei + index1b] == (int)OpCode.PUSH && F[codef + index1b] <= 1e0 && F[codef + index1b] >= 1e0)
                              {
                                xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + 1;
                                xsi[stackptr + stacktop] = index0b;
                                ++stacktop;
                                ++codeptr;
                              }

                              else
                              {
                                // 1 * x becomes x in the same way.
                                if (I[codei + index0b] == (int)OpCode.PUSH && F[codef + index0b] <= 1e0 && F[codef + index0b] >= 1e0)
                                {
                                  xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + 1;
                                  xsi[stackptr + stacktop] = index1b;
                                  ++stacktop;
                                  ++codeptr;
                                }

                                else
                                {
                                  // General case: a new MUL node with both operands as children.
                                  xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + 2;
                                  xsi[opptr + xsi[opargs + codeptr + 0]] = index0b;
                                  xsi[opptr + xsi[opargs + codeptr + 0] + 1] = index1b;
                                  I[codei + codeptr] = (int)OpCode.MUL;
                                  F[codef + codeptr] = co_cons;
                                  xsi[stackptr + stacktop] = codeptr;
                                  ++stacktop;
                                  ++codeptr;
                                }
                              }
                            }
                          }
                        }
                      }

                      else
                      {
                        failpos = k;
                      }
                    }

                    else
                    {
                      if (co_op == (int)OpCode.NEG)
                      {
                        if (!(stacktop < 1))
                        {
                          int index0b = xsi[stackptr + stacktop - 1]; --stacktop;
                          // A constant operand folds: NEG of PUSH 3 becomes PUSH -3.
                          if (I[codei + index0b] == (int)OpCode.PUSH)
                          {
                            I[codei + codeptr] = (int)OpCode.PUSH;
                            F[codef + codeptr] = -F[codef + index0b];
                            xsi[opargs + codeptr + 1] = xsi[opargs + codeptr];
                            xsi[stackptr + stacktop] = codeptr;
                            ++stacktop;
                            ++codeptr;
                          }

                          else
                          {
                            // Otherwise the original opcode is kept as a node with one child.
                            I[codei + codeptr] = code[code_base + k];
                            xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + 1;
                            xsi[opptr + xsi[opargs + codeptr + 0]] = index0b;
                            xsi[stackptr + stacktop] = codeptr;
                            ++stacktop;
                            ++codeptr;
                          }
                        }

                        else
                        {
                          failpos = k;
                        }
                      }

                      else
                      {
                        if (co_op == (int)OpCode.INV)
                        {
                          if (!(stacktop < 1))
                          {
                            int index0b = xsi[stackptr + stacktop - 1]; --stacktop;
                            if (I[codei + index0b] == (int)OpCode.PUSH)
                            {
                              I[codei + codeptr] = (int)OpCode.PUSH;
                              // A constant operand folds into its reciprocal; under IEEE double
                              // arithmetic 1/0 gives infinity rather than an exception.
                              F[codef + codeptr] = 1e0 / F[codef + index0b];
                              xsi[opargs + codeptr + 1] = xsi[opargs + codeptr];
                              xsi[stackptr + stacktop] = codeptr;
                              ++stacktop;
                              ++codeptr;
                            }

                            else
                            {
                              I[codei + codeptr] = code[code_base + k];
                              xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + 1;
                              xsi[opptr + xsi[opargs + codeptr + 0]] = index0b;
                              xsi[stackptr + stacktop] = codeptr;
                              ++stacktop;
                              ++codeptr;
                            }
                          }

                          else
                          {
                            failpos = k;
                          }
                        }

                        else
                        {
                          if (co_op == (int)OpCode.SELECT_1)
                          {
                            // The atom's constant, truncated to int, is the operand count n1; the
                            // folding below combines constant operands by summing them.
                            int n1 = (int)co_cons;
                            // A negative count, or more operands than the stack holds, is
                            // malformed.
                            if (n1 < 0)
                            {
                              failpos = k;
                            }

                            else
                            {
                              if (n1 > stacktop)
                              {
                                failpos = k;
                              }

                              else
                              {
                                // With no operands the result is the constant 0.
                                if (n1 == 0)
                                {
                                  I[codei + codeptr] = (int)OpCode.PUSH;
                                  F[codef + codeptr] = 0e0;
                                  xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0];
                                  xsi[stackptr + stacktop] = codeptr;
                                  ++stacktop;
                                  ++codeptr;
                                }

                                else
                                {
                                  // With one operand a NOP node with a single child passes it
                                  // through; that NOP is kept in the output.
                                  if (n1 == 1)
                                  {
                                    int index0b = xsi[stackptr + stacktop - 1]; --stacktop;
                                    I[codei + codeptr] = (int)OpCode.NOP;
                                    xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + 1;
                                    xsi[opptr + xsi[opargs + codeptr + 0]] = index0b;
                                    xsi[stackptr + stacktop] = codeptr;
                                    ++stacktop;
                                    ++codeptr;
                                  }

                                  else
                                  {
                                    int[] tmpptr;
                                    int tmpidx0 = 0;
                                    int tmpidx1 = 0;
                                    {
                                      int dv = n1;
                                      int pos = 0;
                                      // Copies the top n1 stack entries, so tmpptr[0] is the top
                                      // of the stack and tmpptr[n1-1] the deepest.
                                      int[] tmpptr_by_value = new int[dv > 0 ? dv : 0];
                                      for (int src = 0, to = dv; src < to; ++pos, ++src)
                                      {
                                        tmpptr_by_value[pos] = xsi[stackptr + stacktop - 1 - src];
                                      }
                                      tmpptr = tmpptr_by_value;
                                    }
                                    stacktop -= n1;
                                    tmpidx1 = n1 - 1;
                                    tmpidx0 = 0;
                                    // Two-pointer partition that moves constant nodes to the front
                                    // of tmpptr; the relative order of the other operands may
                                    // change.
                                    for (; tmpidx0 < tmpidx1; )
                                    {
                                      for (; tmpidx0 < tmpidx1 && I[codei + tmpptr[tmpidx0]] == (int)OpCode.PUSH; ++tmpidx0)
                                      {}

                                      for (; tmpidx0 < tmpidx1 && I[codei + tmpptr[tmpidx1]] != (int)OpCode.PUSH; --tmpidx1)
                                      {}

                                      if (tmpidx0 < tmpidx1)
                                      {
                                        int tmp = tmpptr[tmpidx0];
                                        tmpptr[tmpidx0] = tmpptr[tmpidx1];
                                        tmpptr[tmpidx1] = tmp;
                                        ++tmpidx0;
                                        --tmpidx1;
                                      }

                                      else break;

                                    }

                                    {
                                      double sumnz = 0e0;
                                      int nnzconstr = 0;
                                      // Counts the constants now at the front of tmpptr and sums
                                      // their values.
                                      while (nnzconstr < n1 && I[codei + tmpptr[nnzconstr]] == (int)OpCode.PUSH)
                                      {
                                        sumnz += F[codef + tmpptr[nnzconstr]];
                                        ++nnzconstr;
                                      }

                                      // Example: with n1 = 3 and the stack from bottom to top PUSH
                                      // 2, PUSHV x, PUSH 3, tmpptr is [3, x, 2] and the partition
                                      // makes it [3, 2, x]. Then nnzconstr is 2, sumnz is 5, and
                                      // nnzi is 3 - 2 + 1 = 2 operands: the new constant and x.
                                      int nnzi = nnzconstr > 0 ? n1 - nnzconstr + 1 : n1;
                                      // With at most one constant there is nothing to merge, so a
                                      // SELECT_1 node with all n1 operands is kept.
                                      if (nnzconstr < 2)
                                      {
                                        for (int t = 0, e2 = n1; t < e2; ++t)
                                        {
                                          xsi[opptr + xsi[opargs + codeptr + 0] + t] = tmpptr[t];
                                        }

                                        xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + n1;
                                        I[codei + codeptr] = (int)OpCode.SELECT_1;
                                        F[codef + codeptr] = n1;
                                        xsi[stackptr + stacktop] = codeptr;
                                        ++stacktop;
                                        ++codeptr;
                                      }

                                      else
                                      {
                                        // Otherwise the constants become one PUSH node of their
                                        // sum.
                                        I[codei + codeptr] = (int)OpCode.PUSH;
                                        F[codef + codeptr] = sumnz;
                                        xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0];
                                        ++codeptr;
                                        // All operands were constant, so the sum alone replaces
                                        // the selection.
                                        if (nnzconstr == n1)
                                        {
                                          xsi[stackptr + stacktop] = codeptr - 1;
                                          ++stacktop;
                                        }

                                        else
                                        {
                                          // The new SELECT_1 node's first child is the constant
                                          // node, followed by the non-constant operands.
                                          xsi[opptr + xsi[opargs + codeptr + 0]] = codeptr - 1;
                                          for (int src = nnzconstr, to = n1; src < to; ++src)
                                          {
                                            xsi[opptr + xsi[opargs + codeptr + 0] + src - nnzconstr + 1] = tmpptr[src];
                                          }

                                          xsi[opargs + codeptr + 1] = xsi[opargs + codeptr + 0] + nnzi;
                                          I[codei + codeptr] = (int)OpCode.SELECT_1;
                                          F[codef + codeptr] = nnzi;
                                          xsi[stackptr + stacktop] = codeptr;
                                          ++stacktop;
                                          ++codeptr;
                                        }
                                      }
                                    }

                                  }

                                }

                              }

                            }

                          }

                          else
                          {
                            // Any other opcode is malformed.
                            failpos = k;
                          }

                        }

                      }

                    }

                  }

                }

              }

            }

          }

        }

        else
        {}
        // A valid program leaves exactly one value; an empty code range leaves none and fails
        // here.
        if (failpos < 0 && !(stacktop == 1))
        {
          failpos = codeptr;
        }

        else
        {}
        if (failpos < 0)
        {
          int codeptrb = j;
          int tptr = codeptrb;
          // The whole program folded to a constant: it is added to fixterm[i], and the code
          // shrinks to one PUSH_E atom with constant 0. Example: fixterm 1.5 and code PUSH 2, PUSH
          // 3, MUL give fixterm 7.5.
          if (I[codei + xsi[stackptr + stacktop - 1]] == (int)OpCode.PUSH)
          {
            fixterm[fixterm_base + i] += F[codef + xsi[stackptr + stacktop - 1]];
            I[target_code_base + tptr] = (int)OpCode.PUSH_E;
            F[target_const_base + tptr] = 0e0;
            ++tptr;
          }

          else
          {
            // A nonconstant program with a nonzero fixterm: ADD and PUSH are written first because
            // the buffer is reversed below, so the code ends with PUSH fixterm, ADD, and fixterm
            // becomes 0.
            if (fixterm[fixterm_base + i] < 0e0 || 0e0 < fixterm[fixterm_base + i])
            {
              I[target_code_base + tptr] = (int)OpCode.ADD;
              ++tptr;
              I[target_code_base + tptr] = (int)OpCode.PUSH;
              F[target_const_base + tptr] = fixterm[fixterm_base + i];
              ++tptr;
              fixterm[fixterm_base + i] = 0e0;
            }

            else
            {}
            // Depth-first walk from the root, the only stack entry: each node is written, then its
            // children are pushed, so the last child is written first. Reversing the output then
            // gives postfix code again. Example: ADD with children a, b is written as ADD, b, a,
            // which reverses to a, b, ADD. Slots left unreachable by simplifications are never
            // visited, so they do not appear in the output.
            while (stacktop > 0)
            {
              int op = xsi[stackptr + stacktop - 1]; --stacktop;
              int op_code = I[codei + op];
              double op_cof = F[codef + op];
              I[target_code_base + tptr] = op_code;
              F[target_const_base + tptr] = op_cof;
              ++tptr;
              for (int qptr = xsi[opargs + op], to = xsi[opargs + op + 1]; qptr < to; ++qptr)
              {
                xsi[stackptr + stacktop] = xsi[opptr + qptr];
                ++stacktop;
              }

            }

            // Reverses this entry's output in place, from codeptrb to tptr - 1.
            int d = tptr; --d;
            while (codeptrb < d)
            {
              int t1 = I[target_code_base + codeptrb];
              double t2 = F[target_const_base + codeptrb];
              I[target_code_base + codeptrb] = I[target_code_base + d];
              F[target_const_base + codeptrb] = F[target_const_base + d];
              I[target_code_base + d] = t1;
              F[target_const_base + d] = t2;
              ++codeptrb;
              --d;
            }

          }

          // End offset of entry i, which is also where entry i+1 starts.
          I3[target_ptr_base + i + 1] = tptr;
          j = tptr;
        }

        else
        {}
      }

      xs.Pi32 = saved_pi32;
      xs.Pi64 = saved_pi64;
      xs.Pf64 = saved_pf64;
      // Raised only after every entry is processed and the marks on xs are restored.
      if (!(failpos < 0))
      {
        throw new UnexpectedError("Internal error: Invalid parameterization code list");
      }

    }

    /// <summary>
    /// Evaluates the wrapped expression onto ws, with rs and ws swapping roles for that call, and
    /// then writes the simplified copy onto rs. In the layout read from ws, ptr gives each
    /// element's range of nonzeros and codeptr gives each nonzero's range of code atoms.
    /// </summary>
    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      this.Expr.Eval(ws, rs, xs);
      ws.Peek_expr();
      ws.Pop_expr();
      int nd = ws.Nd;
      int shape_base = ws.Shape_base;
      int nelem = ws.Nelem;
      int nnz = ws.Nnz;
      bool hassp = ws.Hassp;
      int nops = ws.Ncodeatom;
      int ptr_base = ws.Ptr_base;
      int sp_base = ws.Sp_base;
      int nidxs_base = ws.Nidxs_base;
      int cof_base = ws.Cof_base;
      int code_base = ws.Code_base;
      int codeptr_base = ws.Codeptr_base;
      int cconst_base = ws.Cconst_base;
      int[] wsi = ws.I32;
      long[] wsl = ws.I64;
      double[] wsf = ws.F64;
      // Without code atoms there is nothing to simplify, so the expression is copied unchanged
      // onto rs.
      if (nops == 0)
      {
        rs.Alloc_expr(nd, nelem, nnz, hassp, 0);
        int rptr_base = rs.Ptr_base;
        int rsp_base = rs.Sp_base;
        int ridxs_base = rs.Nidxs_base;
        int rcof_base = rs.Cof_base;
        int rshape_base = rs.Shape_base;
        int[] rsi = rs.I32;
        long[] rsl = rs.I64;
        double[] rsf = rs.F64;
        // nelem + 1 pointer entries: the extra one closes the last element's range.
        for (int i = 0, e = nelem + 1; i < e; ++i)
        {
          rsi[rptr_base + i] = wsi[ptr_base + i];
        }

        for (int k = 0, e = nd; k < e; ++k)
        {
          rsi[rshape_base + k] = wsi[shape_base + k];
        }

        for (int i = 0, e = nnz; i < e; ++i)
        {
          rsl[ridxs_base + i] = wsl[nidxs_base + i];
        }

        for (int i = 0, e = nnz; i < e; ++i)
        {
          rsf[rcof_base + i] = wsf[cof_base + i];
        }

        if (hassp)
        {
          for (int i = 0, e = nelem; i < e; ++i)
          {
            rsl[rsp_base + i] = wsl[sp_base + i];
          }
        }

      }

      else
      {
        // Room for each nonzero's code plus two extra atoms, the ADD and PUSH that can carry a
        // nonzero coefficient into the code.
        int work = xs.Alloci32(nops + 2 * (nnz + 0));
        // nnz + 1 start offsets for the rewritten code, written by Compress_code.
        int workptr = xs.Alloci32(nnz + 1);
        int workconst = xs.Allocf64(nops + 2 * (nnz + 0));
        // The coefficient array is passed as fixterm, so wsf coefficients are changed in place.
        // The counting below must run after this call.
        Compress_code(xs, nnz, wsi, code_base, wsi, codeptr_base, wsf, cof_base, wsf, cconst_base, work, workconst, workptr);
        int[] xi = xs.I32;
        double[] xf = xs.F64;
        int nops1 = 0;
        int nnz1 = 0;
        int nelem1 = 0;
        // Counting pass that sizes rs; the writing pass below makes the same decisions, and the
        // checks at its end compare the totals.
        for (int i = 0, e = nelem; i < e; ++i)
        {
          int nzci = 0;
          for (int k = wsi[ptr_base + i], e1 = wsi[ptr_base + i + 1]; k < e1; ++k)
          {
            // A coefficient is still nonzero after compression only where the code folded to a
            // constant, so its code is the single PUSH_E atom and counts as one atom.
            if (wsf[cof_base + k] < 0e0 || 0e0 < wsf[cof_base + k])
            {
              ++nnz1;
              ++nzci;
              ++nops1;
            }

            else
            {
              // Zero coefficient with more than one atom: nonconstant code, which is kept whole.
              if (xi[workptr + k + 1] - xi[workptr + k + 0] > 1)
              {
                ++nnz1;
                ++nzci;
                nops1 += xi[workptr + k + 1] - xi[workptr + k + 0];
              }

              else
              {
                // A single atom other than PUSH_E, such as a lone PUSHV, is kept. A lone PUSH_E
                // with a zero coefficient contributes nothing, so the nonzero is dropped:
                // coefficient -2 with code PUSH 2 folds to coefficient 0 and PUSH_E, and the entry
                // disappears.
                if (!(xi[work+(xi[workptr+k])] == (int)OpCode.PUSH_E))
                {
                  ++nnz1;
                  ++nzci;
                  ++nops1;
                }

                else
                {}
              }

            }

          }

          // Elements whose nonzeros are all dropped are removed from the result.
          if (nzci > 0)
          {
            ++nelem1;
          }

          else
          {}
        }

        bool dosp = false;
        // The product of the dimensions is computed as a long, so large shapes do not overflow
        // int.
        long prod = 1L;
        for (int i = 0, e = nd; i < e; ++i)
        {
          prod *= wsi[shape_base + i];
        }

        // Sparsity indices are needed when fewer elements remain than the shape holds. Example:
        // shape 2 by 3 has 6 positions, so 4 kept elements give dosp true.
        dosp = prod > nelem1;
        rs.Alloc_expr(nd, nelem1, nnz1, dosp, nops1);
        int rptr_base = rs.Ptr_base;
        int rsp_base = rs.Sp_base;
        int rshape_base = rs.Shape_base;
        int ridxs_base = rs.Nidxs_base;
        int rcof_base = rs.Cof_base;
        int rcode_base = rs.Code_base;
        int rcodeptr_base = rs.Codeptr_base;
        int rcconst_base = rs.Cconst_base;
        int[] rsi = rs.I32;
        long[] rsl = rs.I64;
        double[] rsf = rs.F64;
        for (int i = 0, e = nd; i < e; ++i)
        {
          rsi[rshape_base + i] = wsi[shape_base + i];
        }

        {
          int nopi = 0;
          int nnzi = 0;
          int nelemi = 0;
          rsi[rptr_base + 0] = 0;
          // Every kept nonzero has at least one atom, so nops1 is 0 only when no nonzero is kept;
          // no code pointer is written then.
          if (nops1 > 0)
          {
            rsi[rcodeptr_base + 0] = 0;
          }

          for (int i = 0, e = nelem; i < e; ++i)
          {
            int nzci = 0;
            for (int k = wsi[ptr_base + i], e1 = wsi[ptr_base + i + 1]; k < e1; ++k)
            {
              if (wsf[cof_base + k] < 0e0 || 0e0 < wsf[cof_base + k])
              {
                rsl[ridxs_base + nnzi] = wsl[nidxs_base + k];
                rsf[rcof_base + nnzi] = wsf[cof_base + k];
                // Copies that single atom, found at offset workptr[k] in the rewritten code.
                rsi[rcode_base + nopi] = xi[work+(xi[workptr+k])];
                rsf[rcconst_base + nopi] = xf[workconst+(xi[workptr+k])];
                ++nopi;
                rsi[rcodeptr_base + nnzi + 1] = nopi;
                ++nnzi;
                ++nzci;
              }

              else
              {
                // The same test as the counting pass's two branches for a zero coefficient.
                if (xi[workptr + k + 1] - xi[workptr + k + 0] > 1 || !(xi[work+(xi[workptr+k])] == (int)OpCode.PUSH_E))
                {
                  rsl[ridxs_base + nnzi] = wsl[nidxs_base + k];
                  // The coefficient is zero here, because compression moved any nonzero value into
                  // the code.
                  rsf[rcof_base + nnzi] = 0e0;
                  for (int idx = xi[workptr + k], to = xi[workptr + k + 1]; idx < to; ++idx)
                  {
                    rsi[rcode_base + nopi] = xi[work+(idx)];
                    rsf[rcconst_base + nopi] = xf[workconst+(idx)];
                    ++nopi;
                  }

                  rsi[rcodeptr_base + nnzi + 1] = nopi;
                  ++nnzi;
                  ++nzci;
                }

                else
                {}
              }

            }

            if (nzci > 0)
            {
              // Closes element nelemi's range of nonzeros.
              rsi[rptr_base + nelemi + 1] = nnzi;
              if (dosp)
              {
                // Without source sparsity, the element's position i in the dense source is its
                // linear index.
                rsl[rsp_base + nelemi] = hassp ? wsl[sp_base + i] : i;
              }

              ++nelemi;
            }

            else
            {}
          }

          // The writing pass must reach the same totals as the counting pass.
          if (!(nelemi == nelem1))
          {
            throw new UnexpectedError("Internal: Incorrect result nelem");
          }

          if (!(nnzi == nnz1))
          {
            throw new UnexpectedError("Internal: Incorrect result nnz");
          }

          if (!(nopi == nops1))
          {
            throw new UnexpectedError("Internal: Incorrect result num code atoms");
          }

          if (nops1 > 0)
          {
            // The last code pointer must equal the total atom count.
            if (!(rsi[rcodeptr_base + nnz1] == nops1))
            {
              throw new UnexpectedError("Internal: Incorrect codeptr");
            }

          }

        }

      }

    }

    public override System.String ToString()
    {
      // Renders as ExprOptimizeCode( followed by the wrapped expression's text and a closing
      // parenthesis.
      return new evnerel.fusion.Utils.StringBuffer().A("ExprOptimizeCode(").A(this.Expr.ToString()).A(")").ToString();
    }
  }
}
