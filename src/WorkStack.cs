/*
 * Keeps a stack of expressions in three growable arrays of int, long and double values, each with
 * its own fill pointer. Alloc_expr reserves one expression's blocks on all three arrays and pushes
 * a header of sizes onto the int array, with nd on top. Pop_expr reads that header back in reverse
 * order to recover every block's base offset into the public fields and to release the space.
 * Peek_expr and Move_expr are both built on Pop_expr, and the Peek_ accessors and Ensure_sparsity
 * index the header directly from the top of the int array.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using evnerel.fusion.Utils;
 

namespace evnerel
{
    namespace fusion
    {

        /// <summary>
        /// Stack of integer and floating point work arrays used to build expressions.
        /// </summary>
         
        public class WorkStack {
            /// <summary>
            /// Each array starts with 256 slots and grows on demand through the Ensure methods. The
            /// base fields stay 0 until an expression is allocated, popped or peeked.
            /// </summary>
            public WorkStack() {
                I32=new int[256];
                I64=new long[256];
                F64=new double[256];
                Pi32=0; Pi64=0; Pf64=0;
                Nd  =
                Nnz = Nelem = 0;
                Hassp = false;
                Ncodeatom = 0;
                Ptr_base = Shape_base
                    = Sp_base = Nidxs_base
                    = Cof_base = Cconst_base = Code_base = Codeptr_base
                    = 0;
            }

            /// <summary>
            /// Prints the expression described by the current fields, so Alloc_expr, Pop_expr or
            /// Peek_expr must have run and its blocks must still hold data.
            /// </summary>
            public virtual string FormatCurrent()
            {
                StringBuffer b  = new StringBuffer();
                 
                b.A("  nelem     = ")
                 .A(Nelem).A("\n")
                 .A("").A(Nnz).A("\n")
                 .A("  hassp     = ")
                 .A(Hassp).A(" / ")
                 .A(Hassp).A("\n")
                 .A("  shape     = ")
                 .A(new List<int>(this.I32).GetRange(Shape_base,Nd).ToArray()).A("\n")
                 .A("").A(new List<int>(this.I32).GetRange(Ptr_base,Nelem+1).ToArray()).A("\n")
                 ;
                if (Ncodeatom > 0)
                {
                    b.A("  codeptr   = ")
                     .A(new List<int>(this.I32).GetRange(Codeptr_base, Nnz + 1).ToArray())
                     .A("\n");
                }
                if (Hassp)
                {
                    b.A("").A(new List<long>(this.I64).GetRange(Sp_base,Nelem).ToArray()).A("\n");
                }

                // Row i owns entries I32[Ptr_base+i] up to but not including I32[Ptr_base+i+1],
                // which index both the nidxs block and the cof block. For example, a ptr block of
                // {0,2,5} gives row 1 entries 2, 3 and 4.
                for(int i = 0; i < Nelem; ++i)
                {
                    b.A("  row[").A(i).A("]").A("\n")
                     .A("    nidx : ").A(new List<long>(this.I64).GetRange(Nidxs_base+I32[Ptr_base+i],I32[Ptr_base+i+1]-I32[Ptr_base+i]).ToArray()).A("\n")
                     .A("    cof  : ").A(new List<double>(this.F64).GetRange(Cof_base+I32[Ptr_base+i],I32[Ptr_base+i+1]-I32[Ptr_base+i]).ToArray()).A("\n");
                    if (Ncodeatom > 0)
                    {
                        // When code is present, entry j's code atoms run from I32[Codeptr_base+j]
                        // to I32[Codeptr_base+j+1] and index the code and cconst blocks alike.
                        for (int j = I32[Ptr_base + i]; j < I32[Ptr_base + i + 1]; ++j)
                        {
                            b.A("      code[").A(I64[Nidxs_base + j]).A("] ")
                             .A(new List<int>(this.I32).GetRange(Code_base + I32[Codeptr_base + j], I32[Codeptr_base + j + 1] - I32[Codeptr_base + j]).ToArray())
                             .A(new List<double>(this.F64).GetRange(Cconst_base + I32[Codeptr_base + j], I32[Codeptr_base + j + 1] - I32[Codeptr_base + j]).ToArray())
                             .A("\n");
                        }
                    }
                }

                return b.ToString();
            }

            /// <summary>
            /// Header layout from the top of I32: nd, then nd shape values, then nelem, nnz, hassp
            /// and ncodeatom. With nd=2, nelem sits at Peeki32(3), nnz at Peeki32(4) and hassp at
            /// Peeki32(5).
            /// </summary>
            public virtual bool Peek_hassp() { return Peeki32(3+Peek_nd())!=0; }
            public virtual int Peek_nnz()    { return Peeki32(2+Peek_nd()); }
            public virtual int Peek_nelem()  { return Peeki32(1+Peek_nd()); }
            /// <summary>
            /// Dimension i is stored at Shape_base+i. Counting from the top, that slot is
            /// Peeki32(nd-i), so i must be in 0..nd-1.
            /// </summary>
            public virtual int Peek_dim(int i) { return Peeki32(Peek_nd()-i); }
            public virtual int Peek_nd()     { return Peeki32(); }

            public virtual void Alloc_expr(int nd, int nelem,int nnz, bool hassp) 
            { Alloc_expr(nd,nelem,nnz,hassp,0); }
            
            /// <summary>
            /// The allocation order here is the exact reverse of the pop order in Pop_expr.
            /// Changing either order breaks every base offset that Pop_expr recovers.
            /// </summary>
            public virtual void Alloc_expr(int nd, int nelem,int nnz, bool hassp,
                                           int ncodeatom)
            {
                Cof_base    = Allocf64(nnz);
                Cconst_base = Allocf64(ncodeatom);
                Nidxs_base  = Alloci64(nnz);
                // When a block is absent its base is set to -9999 and no space is reserved, so
                // Pop_expr must skip it under the same condition.
                Sp_base     = hassp ? Alloci64(nelem) : (-9999);
                Code_base   = Alloci32(ncodeatom);
                Codeptr_base = ncodeatom > 0 ? Alloci32(nnz+1) : (-9999);
                Ptr_base    = Alloci32(nelem+1);
                // Pushed below the shape so that nd always ends up on top, where Peek_nd and
                // Pop_expr expect it.
                Pushi32(ncodeatom);
                Pushi32(hassp ? 1 : 0);
                Pushi32(nnz);
                Pushi32(nelem);
                // Alloci32 returns 0 and reserves nothing when nd is 0, so Shape_base is only
                // meaningful for nd>0.
                Shape_base  = Alloci32(nd);
                Pushi32(nd);
                Ncodeatom = ncodeatom;
                Nd        = nd;
                Nelem     = nelem;
                Nnz       = nnz;
                Hassp     = hassp;
            }

            /// <summary>
            /// Removes the top expression on the stack. The
            /// memory is not reclaimed.
            /// </summary>
            public virtual void Pop_expr() {
                // Nd is read first because the size of the shape block depends on it. Each later
                // Pop call both releases a block and yields its base offset.
                Nd         = Popi32();
                Shape_base = Popi32(Nd);
                Nelem      = Popi32();
                Nnz        = Popi32();
                Hassp      = Popi32()!=0;
                Ncodeatom  = Popi32();
                // Codeptr and sp are popped only under the same conditions that made Alloc_expr
                // reserve them.
                Ptr_base   = Popi32(Nelem+1);
                Codeptr_base = Ncodeatom > 0 ? Popi32(Nnz+1) : (-9999);
                Code_base   = Popi32(Ncodeatom);
                Sp_base    = Hassp  ? Popi64(Nelem) : (-9999);
                Nidxs_base = Popi64(Nnz);
                Cconst_base= Popf64(Ncodeatom);
                Cof_base   = Popf64(Nnz);
            }

            /// <summary>
            /// Used to move expressions between different stacks:
            /// the top expression on this stack is copied to the
            /// top of the 'to' stack, and this stack reverts to the state prior to the top expression (reclaims memory).
            /// </summary>
            public virtual void Move_expr(WorkStack to) {
                // The pointers are saved before Pop_expr. The gap between the saved and the
                // restored pointers is then exactly the size of the top expression on each array.
                int pi32 = Pi32, pi64 = Pi64, pf64 = Pf64;
                Pop_expr();
                // Blocks of the same size are reserved on the target and copied whole, header
                // included, so the relative layout is kept. The target's base fields are not
                // updated here.
                int   pi32n = to.Alloci32(pi32-Pi32);
                int   pi64n = to.Alloci64(pi64-Pi64);
                int   pf64n = to.Allocf64(pf64-Pf64);

                Tools.Arraycopy(I32, Pi32, to.I32, pi32n, pi32-Pi32); 
                Tools.Arraycopy(I64, Pi64, to.I64, pi64n, pi64-Pi64); 
                Tools.Arraycopy(F64, Pf64, to.F64, pf64n, pf64-Pf64); 
            }
            
            /// <summary>
            /// Inspect the top expression (without removing it).
            /// </summary>
            public virtual void Peek_expr() {
                // Pop_expr fills the fields, and restoring the three pointers afterwards leaves
                // the data on the stack, so the bases keep pointing at live data.
                int pi32 = Pi32, pi64 = Pi64, pf64 = Pf64;
                Pop_expr();
                Pi32 = pi32; Pi64 = pi64; Pf64 = pf64;
            }

            /// <summary>
            /// Applied to the top expression on the stack.
            /// If it denotes a dense expression, add an explicit sparsity pattern.
            /// </summary>
            public virtual void Ensure_sparsity() {
                // The header is read straight from the top of I32: I32[Pi32-nd-4] is hassp and
                // I32[Pi32-nd-2] is nelem.
                int nd = I32[Pi32-1];
                // The new sp block goes on top of I64, right after nidxs, which matches where
                // Alloc_expr would have put it and where Pop_expr will look for it.
                if (I32[Pi32-nd-4] == 0) { int swp
                    = Alloci64(I32[Pi32-nd-2]);
                    // The identity pattern 0..nelem-1 marks every element as present, which turns
                    // the dense expression into an explicit sparse one.
                    for(int i = 0, _n = I32[Pi32-nd-2]; i < _n; ++i) I64[swp++] = i;
                    I32[Pi32-nd-4] = 1;
                }
            }

            /// <summary>
            /// Removes everything from the stack.
            /// </summary>
            public virtual void Clear() {
                // Only the pointers are reset. The arrays keep their size and contents, and the
                // base fields are left as they were.
                Pi32=0; Pi64=0; Pf64=0;
            }


            /// <summary>
            /// Returns the base index of n fresh slots. A zero-length request still returns the
            /// current pointer.
            /// </summary>
            public virtual int Allocf64(int n) { 
                Ensuref64(n);
                int p  = Pf64;
                // Fresh slots are overwritten with a fixed value so that they never hold stale
                // data from popped expressions.
                for(int i = Pf64, _n = Pf64+n; i < _n; ++i) F64[i] = 99997.0; 
                Pf64+=n;
                return p;
            }
            public virtual int Alloci64(int n) { 
                Ensurei64(n);
                int p  = Pi64;
                for(int i = Pi64, _n = Pi64+n; i < _n; ++i) I64[i] = 99998; 
                Pi64+=n;
                return p;
            }
            public virtual int Alloci32(int n) { 
                // Unlike the 64-bit allocators, a count of zero or less returns 0 instead of the
                // current pointer.
                if (n>0) {
                    Ensurei32(n);
                    int p  = Pi32;
                    for(int i = Pi32, _n = Pi32+n; i < _n; ++i) I32[i] = 99999; 
                    Pi32+=n;
                    return p;
                } else { return 0; }
             }
   
            public virtual void Pushf64(double v) 
            {
                Ensuref64(1);
                F64[Pf64] = v;
                ++Pf64;
            }
            public virtual void Pushi64(long v)   
            {
                Ensurei64(1);
                I64[Pi64] = v;
                ++Pi64;
           }
            public virtual void Pushi32(int v)    
            {
                Ensurei32(1);
                I32[Pi32] = v;
                ++Pi32;
            }
            /// <summary>
            /// Grows only when n more slots would not fit. Only the used prefix, up to the pointer,
            /// is copied into the new array.
            /// </summary>
            public virtual void Ensuref64(int n) 
            { 
                if (Pf64+n > F64.Length)   { 
                    // Doubles when n is smaller than the current length, which is then always
                    // enough because the pointer never exceeds the length. Otherwise it grows by
                    // exactly n: at length 256, n=10 gives 512 and n=300 gives 556.
                    double[] z = new double[
                        n < F64.Length && F64.Length < (Int32.MaxValue/2) ? 
                                              F64.Length*2 :
                                              F64.Length+n];
                    Tools.Arraycopy(F64,0,z,0,Pf64); F64 = z;
                }
            }
            public virtual void Ensurei64(int n) 
            { 
                if (Pi64+n > I64.Length)   { 
                    // Same growth rule as Ensuref64, written as length plus either length or n.
                    long[] z = new long[I64.Length+(
                        n < I64.Length && I64.Length < (Int32.MaxValue/2) ? 
                                              I64.Length :
                                               n)];
                    Tools.Arraycopy(I64,0,z,0,Pi64); I64 = z;
                }
            }
            public virtual void Ensurei32(int n) 
            { 
                if (Pi32+n > I32.Length)   { 
                    int[] z = new int[
                        n < I32.Length && I32.Length < (Int32.MaxValue/2) ? 
                                              I32.Length*2 :
                                              I32.Length+n];
                    Tools.Arraycopy(I32,0,z,0,Pi32); I32 = z;
                }
            }


            /// <summary>
            /// Returns the new pointer, which is also the base index of the block that was just
            /// released.
            /// </summary>
            public virtual int Popf64(int n)  { 
                Pf64-=n;
                if (Pf64<0) throw new UnexpectedError("Internal: stack underflow");
                return Pf64;
            }
            public virtual int Popi64(int n)  { 
                Pi64-=n;
                if (Pi64<0) throw new UnexpectedError("Internal: stack underflow");
                return Pi64;
            }
            public virtual int Popi32(int n)  { 
                Pi32-=n;
                if (Pi32<0) throw new UnexpectedError("Internal: stack underflow");
                return Pi32;
            }
            /// <summary>
            /// These overloads release n slots and copy them into r starting at ofs.
            /// </summary>
            public virtual void Popf64(int n, double[] r, int ofs)  { 
                Pf64-=n;
                if (Pf64<0) throw new UnexpectedError("Internal: stack underflow");
                Tools.Arraycopy(F64,Pf64,r,ofs,n);
            }
            public virtual void Popi64(int n, long[] r, int ofs)    { 
                Pi64-=n;
                if (Pi64<0) throw new UnexpectedError("Internal: stack underflow");
                Tools.Arraycopy(I64,Pi64,r,ofs,n);
            }
            public virtual void Popi32(int n, int[] r, int ofs)    { 
                Pi32-=n;
                if (Pi32<0) throw new UnexpectedError("Internal: stack underflow");
                Tools.Arraycopy(I32,Pi32,r,ofs,n);
            }
            public virtual double Popf64() { 
                --Pf64;
                if (Pf64<0) throw new UnexpectedError("Internal: stack underflow");
                return F64[Pf64];
            }
            public virtual long   Popi64() {
                --Pi64;
                if (Pi64<0) throw new UnexpectedError("Internal: stack underflow");
                return I64[Pi64];
            }
            public virtual int    Popi32() { 
                --Pi32;
                if (Pi32<0) throw new UnexpectedError("Internal: stack underflow");
                return I32[Pi32];
            }

            public virtual double Peekf64()                       { return F64[Pf64-1];  }
            public virtual long   Peeki64()                       { return I64[Pi64-1];  }
            public virtual int    Peeki32()                       { return I32[Pi32-1];  }
            /// <summary>
            /// i counts from the top, so i=0 is the same as the parameterless Peek.
            /// </summary>
            public virtual double Peekf64(int i)                  { return F64[Pf64-i-1];}
            public virtual long   Peeki64(int i)                  { return I64[Pi64-i-1];}
            public virtual int    Peeki32(int i)                  { return I32[Pi32-i-1];}

            /// <summary>
            /// Backing storage, which is public so that other stacks and callers can index it by
            /// the base offsets. Growth replaces these arrays, so any reference held outside this
            /// class goes stale.
            /// </summary>
            public double[] F64;
            public long[]    I64;
            public int[]     I32;

            /// <summary>
            /// Fill pointers, each giving the number of used slots and the next free index of its
            /// array.
            /// </summary>
            public int Pf64, Pi64, Pi32;

            /// <summary>
            /// Base offsets of the blocks of the expression last allocated, popped or peeked, or
            /// -9999 for absent code pointer and sparsity blocks.
            /// </summary>
            public int Code_base, Cconst_base;
            public int Codeptr_base;
            public int Cof_base;
            public int Nidxs_base;
            public int Sp_base;
            public int Shape_base;
            public int Ptr_base;
            public bool Hassp;

            /// <summary>
            /// Sizes of that same expression, as read from or written to its header.
            /// </summary>
            public int Ncodeatom;
            public int Nelem;
            public int Nnz;
            public int Nd;
        }
    
    }
}
