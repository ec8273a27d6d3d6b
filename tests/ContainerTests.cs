/*
 * Builds native container, stream-buffer, regex and vector layouts by hand from raw heap blocks,
 * calls the Module1 routines on them, then reads fields back at fixed byte offsets. The small
 * helpers below allocate through Module1's own allocator, read 32-bit fields, forge list iterators
 * from node addresses and view a 68-byte string buffer. Pointers are stored and compared as int
 * values, so every layout assumes 4-byte pointers. Freed-or-not checks go through
 * Module1.IsAllocated, which is why blocks must come from New and not from managed memory.
 */
using System;
using Xunit;
using M = Module1;

public unsafe class ContainerTests
{
    /// <summary>
    /// Allocates from the module's heap so the code under test can free the block and IsAllocated
    /// can report it.
    /// </summary>
    static byte* New(int n) => (byte*)M.@new((uint)n);
    /// <summary>
    /// Reads the 32-bit field at a byte offset; used for link pointers as well as counts.
    /// </summary>
    static int At(void* p, int offset) => *(int*)((byte*)p + offset);
    /// <summary>
    /// Forges an iterator whose first 4 bytes hold the node address, the same value the traversal
    /// loop later reads back through *(int*)&amp;it.
    /// </summary>
    static std.PtrListIterator It(void* node) { var i = default(std.PtrListIterator); *(int*)&i = (int)node; return i; }
    /// <summary>
    /// Sizes the block for the characters plus one extra char, then copies the UTF-16 text into it.
    /// </summary>
    static char* W(string s) { char* p = (char*)New(s.Length * 2 + 2); s.AsSpan().CopyTo(new Span<char>(p, s.Length)); return p; }
    static std.StreamBufferBase* B(std.StringBuffer* b) => (std.StreamBufferBase*)b;
    /// <summary>
    /// 68 bytes cover the stream-buffer base fields, the pointer field at offset 60 and the state
    /// word at offset 64.
    /// </summary>
    static std.StringBuffer* Buf() => (std.StringBuffer*)New(68);
    static int* State(void* b) => (int*)((byte*)b + 64);

    [Fact]
    public void InitListValMakesAnEmptyList()
    {
        var list = (std.PtrListVal*)New(16);
        M.InitListVal(list, null);
        // An empty list owns one sentinel head node whose next link (offset 0) and previous link
        // (offset 4) both point back at itself, and end() is that head.
        byte* head = (byte*)At(list, 0);
        std.PtrListIterator end;
        Assert.Equal((int)head, At(M.GetEnd((std.PtrList*)list, &end), 0));
        Assert.True(At(head, 0) == (int)head && At(head, 4) == (int)head);
        Assert.Equal(0u, M.GetSize((std.PtrList*)list));
        // Only the sentinel is released here; the 16-byte list object is left to the test.
        M.FreeHead(list);
        Assert.False(M.IsAllocated(head));
    }

    [Fact]
    public void InsertRangeAddsReferencesAndDestroyReleases()
    {
        var list = (std.PtrList*)New(16);
        M.InitListVal((std.PtrListVal*)list, null);
        var items = new IUnknown*[3];
        var src = new byte*[4];
        // Nodes are built last to first so each node's offset-0 link can point at the next,
        // already allocated one; src[3] is a bare terminator, and items sit at offset 8.
        for (int i = 3; i >= 0; i--)
        {
            src[i] = New(12);
            if (i < 3) { items[i] = M.CreateComObject(); *(int*)src[i] = (int)src[i + 1]; *(int*)(src[i] + 8) = (int)items[i]; }
        }
        std.PtrListIterator end, it;
        M.GetEnd(list, &end);
        byte* head = (byte*)At(list, 0);
        // The first insert puts src[2] alone before end; the second inserts src[0] and src[1]
        // before that node, so the list ends up as item0, item1, item2.
        M.InsertRange(list, end, It(src[2]), It(src[3]));
        M.InsertRange(list, It((void*)At(head, 0)), It(src[0]), It(src[2]));
        Assert.Equal(3u, M.GetSize(list));
        var nodes = new byte*[4];
        nodes[0] = head;
        int n = 0;
        // Walks the next links from the head, checking that each node's back link at offset 4
        // names its predecessor and that its value is the matching item.
        for (it = It((void*)At(head, 0)); M.IteratorNotEquals(&it, &end); it = It((void*)At(nodes[n], 0)))
        {
            nodes[++n] = (byte*)*(int*)&it;
            Assert.Equal((int)nodes[n - 1], At(nodes[n], 4));
            Assert.Equal((int)items[n - 1], *(int*)M.DereferenceIterator(&it));
            // The object's first int counts references: 2 means the list took one beyond the
            // creator's, which drops back to 1 after destruction.
            Assert.Equal(2, *(int*)items[n - 1]);
        }
        Assert.Equal(3, n);
        // The head's back link closes the ring at the last node.
        Assert.Equal((int)nodes[3], At(head, 4));
        M.DestroyFlaggedList((FlaggedPtrList*)list);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(1, *(int*)items[i]);
            Assert.False(M.IsAllocated(nodes[i + 1]));
        }
        Assert.False(M.IsAllocated(head));
    }

    [Fact]
    public void GetStateFromModeMapsEachModeBit()
    {
        // Traced values: mode 0 gives 6, mode 1 gives 2, mode 2 gives 4; with both low bits set,
        // adding 8 yields 8 and adding 4 yields 16.
        Assert.Equal(6, M.GetStateFromMode(null, 0));
        Assert.Equal(2, M.GetStateFromMode(null, 1));
        Assert.Equal(4, M.GetStateFromMode(null, 2));
        Assert.Equal(8, M.GetStateFromMode(null, 3 | 8));
        Assert.Equal(16, M.GetStateFromMode(null, 3 | 4));
    }

    [Fact]
    public void OverflowAllocatesGrowsByAtLeast32AndRefuses()
    {
        var b = Buf();
        // Writing -1 adds nothing and returns 0; the first real character allocates a 32-byte
        // buffer, the minimum growth from empty.
        Assert.Equal(0, M.Overflow(b, -1));
        Assert.Equal('a', M.Overflow(b, 'a'));
        sbyte* p = M.GetBack(B(b));
        Assert.Equal(32, M.PutEnd(B(b)) - p);
        Assert.True(M.PutPointer(B(b)) == p + 1 && M.GetPointer(B(b)) == p && M.GetEnd(B(b)) == p + 1);
        // The offset-60 field keeps its distance from the buffer start across reallocation;
        // starting from zero it lands on the new base, and the state word becomes 1.
        Assert.True(At(b, 60) == (int)p && *State(b) == 1);
        // Characters p[1] through p[31] fill all 32 bytes, so the following 'z' forces growth to
        // 64 bytes, the old block is freed and 'z' lands at q[32].
        for (int i = 1; i < 32; i++) M.Overflow(b, 'a' + i % 26);
        Assert.Equal('z', M.Overflow(b, 'z'));
        Assert.False(M.IsAllocated(p));
        sbyte* q = M.GetBack(B(b));
        Assert.Equal(64, M.PutEnd(B(b)) - q);
        Assert.True(M.PutPointer(B(b)) == q + 33 && M.GetEnd(B(b)) == q + 33);
        Assert.True(q[1] == 'b' && q[32] == 'z');
        Assert.Equal((int)q, At(b, 60));
        // With state 4 the write still happens but the get pointer stays null; with state 2
        // Overflow refuses and returns -1.
        var noRead = Buf();
        *State(noRead) = 4;
        M.Overflow(noRead, 'a');
        Assert.True(M.GetPointer(B(noRead)) == null);
        var readOnly = Buf();
        *State(readOnly) = 2;
        Assert.Equal(-1, M.Overflow(readOnly, 'a'));
    }

    [Fact]
    public void OverflowGrowsByHalfAndAppends()
    {
        var b = Buf();
        // The 100 bytes belong to the test and the state starts at 0, so growing copies out of ext
        // and leaves it allocated.
        sbyte* ext = (sbyte*)New(100);
        ext[0] = (sbyte)'e';
        M.SetGet(B(b), ext, ext + 10, ext + 100);
        M.SetPut(B(b), ext, ext + 100, ext + 100);
        *(int*)((byte*)b + 60) = (int)(ext + 100);
        Assert.Equal('x', M.Overflow(b, 'x'));
        Assert.True(M.IsAllocated(ext));
        sbyte* q = M.GetBack(B(b));
        // Growth from a full 100-byte buffer adds half its size: 100 + 50 = 150; get offsets are
        // kept (q + 10) and the get end moves past the new 'x' to q + 101.
        Assert.Equal(150, M.PutEnd(B(b)) - q);
        Assert.True(q[0] == 'e' && q[100] == 'x');
        Assert.True(M.GetPointer(B(b)) == q + 10 && M.GetEnd(B(b)) == q + 101);
        Assert.True(At(b, 60) == (int)(q + 100) && *State(b) == 1);
        *State(b) |= 8;
        M.SetPut(B(b), q, q + 2, q + 150);
        M.Overflow(b, 'y');
        Assert.True(q[100] == 'y' && M.PutPointer(B(b)) == q + 101);
    }

    [Fact]
    public void UnderflowReadsNewlyWrittenChars()
    {
        var b = Buf();
        Assert.Equal(-1, M.Underflow(b));
        M.Overflow(b, 'a');
        M.Overflow(b, 'b');
        sbyte* p = M.GetBack(B(b));
        // Underflow extends the get end to the furthest written character and records it at offset
        // 60, so characters written after a read become readable.
        Assert.Equal('a', M.Underflow(b));
        M.GetBump(B(b), 1);
        Assert.Equal('b', M.Underflow(b));
        Assert.True(M.GetEnd(B(b)) == p + 2 && At(b, 60) == (int)(p + 2));
        M.GetBump(B(b), 1);
        Assert.Equal(-1, M.Underflow(b));
        M.Overflow(b, 'c');
        *State(b) |= 4;
        Assert.Equal(-1, M.Underflow(b));
        *State(b) &= ~4;
        Assert.Equal('c', M.Underflow(b));
    }

    [Fact]
    public void PutBackFailedRefusesChangesWhenReadOnly()
    {
        var b = Buf();
        sbyte* s = (sbyte*)New(4);
        s[0] = (sbyte)'a';
        s[1] = (sbyte)'b';
        M.SetGet(B(b), s, s + 2, s + 2);
        // From get pointer s + 2: -1 just steps back to s + 1 and returns 0, 'q' steps to s and is
        // stored there, and at the start of the get area a further put-back returns -1.
        Assert.Equal(0, M.PutBackFailed(b, -1));
        Assert.Equal('q', M.PutBackFailed(b, 'q'));
        Assert.True(*s == 'q' && M.GetPointer(B(b)) == s);
        Assert.Equal(-1, M.PutBackFailed(b, 'q'));
        *State(b) = 2;
        M.SetGet(B(b), s, s + 2, s + 2);
        Assert.Equal(-1, M.PutBackFailed(b, 'x'));
        Assert.Equal('b', M.PutBackFailed(b, 'b'));
        Assert.True(M.GetPointer(B(b)) == s + 1);
    }

    [Fact]
    public void TidyStringBufferFreesOnlyOwnedStorage()
    {
        var b = Buf();
        sbyte* ext = (sbyte*)New(8);
        M.SetGet(B(b), ext, ext, ext + 8);
        M.SetPut(B(b), ext, ext + 8);
        *(int*)((byte*)b + 60) = (int)ext;
        // State 0 means the storage is not the buffer's, so Tidy leaves ext allocated but clears
        // all 17 words, including offset 60 and the state.
        M.TidyStringBuffer(b);
        Assert.True(M.IsAllocated(ext));
        for (int i = 0; i < 68; i += 4) Assert.Equal(0, At(b, i));
        M.Overflow(b, 'a');
        sbyte* p = M.GetBack(B(b));
        // After Overflow has allocated (state 1), Tidy frees that storage and resets the state to
        // 0.
        M.TidyStringBuffer(b);
        Assert.False(M.IsAllocated(p) || *State(b) != 0);
    }

    [Fact]
    public void DestroyStringStreamBufferFreesTheBufferAt96()
    {
        // The string buffer is embedded 96 bytes into the stream object; destroying the stream
        // frees the buffer's storage and clears its put pointer.
        byte* stream = New(96 + 68);
        var b = (std.StringBuffer*)(stream + 96);
        M.Overflow(b, 'a');
        sbyte* p = M.GetBack(B(b));
        M.DestroyStringStreamBuffer((std.StringStream*)stream);
        Assert.True(!M.IsAllocated(p) && M.PutPointer(B(b)) == null);
    }

    [Fact]
    public void RegexMatchesOnlyTheWholeRange()
    {
        var regex = (boost.WideRegex*)New(8);
        var m = (boost.WideMatchResults*)New(12);
        M.AssignRegex(regex, W("(a)|a(b)"), 0);
        char* text = W("ab");
        Assert.True(M.RegexMatch(text, m, regex, 0));
        int* sub = (int*)At(m, 0);
        // The results vector holds three 3-int submatches (first, second, matched): the whole
        // match covers "ab", group 1 is unmatched (all zeros) and group 2 covers "b".
        Assert.Equal(new[] { (int)text, (int)(text + 2), 1, 0, 0, 0, (int)(text + 1), (int)(text + 2), 1 }, new Span<int>(sub, 9).ToArray());
        // Offset 4 holds the vector's end pointer, nine ints past its start.
        Assert.Equal((int)(sub + 9), At(m, 4));
        // "abc" matches only a prefix, so the whole-range match fails, the submatch storage is
        // freed and the begin pointer is zeroed.
        Assert.False(M.RegexMatch(W("abc"), m, regex, 0));
        Assert.False(M.IsAllocated(sub));
        Assert.Equal(0, At(m, 0));
        Assert.ThrowsAny<ArgumentException>(() => M.AssignRegex(regex, W("a)|(b"), 0));
        Assert.False(M.RegexMatch(W("abc"), m, regex, 0));
        M.AssignRegex(regex, W("a.^b"), 0);
        // Under flags 0 the dot accepts the newline and ^ matches right after it.
        Assert.True(M.RegexMatch(W("a\nb"), m, regex, 0));
    }

    [Fact]
    public void TheSharedRegexBlockIsFreedAtItsLastOwner()
    {
        var r1 = (boost.WideRegex*)New(8);
        var r2 = (boost.WideRegex*)New(8);
        M.ReleaseSharedPtr(M.InitSharedPtr((boost.RegexImplPtr*)r2));
        M.AssignRegex(r1, W("x"), 0);
        int* block = (int*)At(r1, 0);
        M.AssignRegex(r1, W("y"), 0);
        Assert.False(M.IsAllocated(block));
        block = (int*)At(r1, 0);
        *(long*)r2 = *(long*)r1;
        ++*block;
        // Destroying r1 drops one owner; r2 can still match until its release frees the block.
        M.DestroyRegex(r1);
        Assert.True(M.RegexMatch(W("y"), (boost.WideMatchResults*)New(12), r2, 0));
        M.ReleaseSharedPtr((boost.RegexImplPtr*)r2);
        Assert.False(M.IsAllocated(block));
    }

    [Fact]
    public void ScopedMatchResultsAreFreedWithWhatTheyOwn()
    {
        byte* m = New(12), subs = New(24), scoped = New(4);
        *(int*)m = (int)subs;
        *(int*)scoped = (int)m;
        // Destroying the scoped holder frees the match results it points at and, through the
        // results' first field, their submatch array.
        M.DestroyScopedMatchResults((boost.ScopedMatchResults*)scoped);
        Assert.False(M.IsAllocated(subs) || M.IsAllocated(m));
        M.DeleteMatchResults(null);
    }

    [Fact]
    public void VectorsAreTidiedOnce()
    {
        byte* v = New(12), elems = New(16);
        *(int*)v = (int)elems;
        *(int*)(v + 4) = *(int*)(v + 8) = (int)(elems + 16);
        // The header's three words are begin, end and capacity end; destruction frees the 16
        // element bytes.
        M.DestroyVector((std.SimpleVector*)v);
        Assert.False(M.IsAllocated(elems));
        byte* rv = New(16), infos = New(120), subs0 = New(12), subs1 = New(12);
        *(int*)(infos + 8) = (int)subs0;
        *(int*)(infos + 68) = (int)subs1;
        *(int*)rv = (int)infos;
        *(int*)(rv + 4) = *(int*)(rv + 8) = (int)(infos + 120);
        M.DestroyVector((std.RecursionInfoVector*)rv);
        Assert.False(M.IsAllocated(subs0) || M.IsAllocated(subs1) || M.IsAllocated(infos));
        M.TidyVector((std.SimpleVector*)v);
        M.TidyVector((std.RecursionInfoVector*)rv);
        // Tidying already-destroyed vectors leaves all three header words of each at zero.
        for (int i = 0; i < 12; i += 4) Assert.Equal(0, At(v, i) | At(rv, i));
    }
}
