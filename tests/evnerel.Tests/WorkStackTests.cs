/*
 * Checks that the top expression header of a WorkStack reads back through the peek methods, and
 * that Ensure_sparsity gives a dense expression an identity index.
 */
using evnerel.fusion;
using Xunit;

namespace evnerel.Tests
{
    public class WorkStackTests
    {
        [Fact]
        public void PeekAndEnsureSparsityReadTheTopHeader()
        {
            WorkStack ws = new WorkStack();
            ws.Alloc_expr(2, 6, 7, false);
            ws.I32[ws.Shape_base] = 2; ws.I32[ws.Shape_base + 1] = 3;
            Assert.Equal(new int[] { 2, 3 }, new int[] { ws.Peek_dim(0), ws.Peek_dim(1) });
            // The six elements get indexes 0 to 5, and the term count of 7 is kept.
            ws.Ensure_sparsity();
            Assert.True(ws.Peek_hassp());
            Assert.Equal(7, ws.Peek_nnz());
            ws.Pop_expr();
            Assert.Equal(new long[] { 0, 1, 2, 3, 4, 5 }, ws.I64[ws.Sp_base..(ws.Sp_base + 6)]);
        }
    }
}
