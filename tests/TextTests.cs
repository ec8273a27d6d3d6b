/*
 * Tests string resource lookup and the string types built on Module1: CStringT loading,
 * assignment, search and copying, wide strings converted from and to ANSI, narrow strings with
 * inline or heap text, BSTR wrappers and the progress list of a conversion-information handler.
 * Mod is a resource module loaded once from a fixed table of language, id and text entries.
 * Several tests pass a small integer cast to a pointer where a string is expected, and the callee
 * then loads the resource with that id. Helpers allocate raw blocks through Module1's new and read
 * data pointers and lengths at fixed offsets.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class TextTests
{
    // No other test uses these ids. Block 251 (ids 4000-4015) is in languages 0x407 and then 0, block 263 only in 0x409.
    private static readonly HINSTANCE__* Mod = Module1.LoadStringModule(
        (0x407, 4001, "Deutsch"), (0, 4001, "Neutral"), (0, 4003, "Third string, longer"), (0, 4101, "Progress"), (0x409, 4201, "English"));

    private static byte* New(uint n) => (byte*)Module1.@new(n);

    private static sbyte* Ansi(string s)
    {
        // Narrows each char to its low byte, so U+00E9 becomes byte 0xE9, which the accented-text
        // checks rely on.
        sbyte* p = (sbyte*)New((uint)s.Length + 1);
        for (int i = 0; i < s.Length; i++) p[i] = (sbyte)(byte)s[i];
        return p;
    }

    private static dsstl.UnicodeString* Text(string s)
    {
        // A 28-byte wide-string object filled from ANSI text.
        dsstl.UnicodeString* p = (dsstl.UnicodeString*)New(28);
        Module1.AssignAnsi(p, Ansi(s));
        return p;
    }

    /// <summary>
    /// The character count comes from offset 16 of the string object.
    /// </summary>
    private static string Wide(void* s) => new string(Module1.GetWideData((std.WideString*)s), 0, *(int*)((byte*)s + 16));

    private static ATL.CStringT* CString(string s, ATL.CStringT* p = null)
    {
        // Constructs into p when one is given, so two CStringT objects can share one 8-byte block.
        p = p != null ? p : (ATL.CStringT*)New(4);
        fixed (char* c = s) Module1.ConstructString(p, c, s.Length, null);
        return p;
    }

    /// <summary>
    /// The CStringT's first int points at its characters, which are read up to the terminating
    /// zero.
    /// </summary>
    private static string CStr(ATL.CStringT* s) => new string((char*)*(int*)s);

    private static std.NarrowString* Narrow(string s) => Module1.ConstructString((std.NarrowString*)New(24), Ansi(s), (uint)s.Length);

    private static string NStr(std.NarrowString* s) => new string(Module1.GetCString(s), 0, *(int*)((byte*)s + 16));

    private static uint Refs(void* o)
    {
        Module1.AddRef(o);
        return Module1.Release(o);
    }

    [Fact]
    public void StringResourceImagesAreFoundByBlockEntryAndLanguage()
    {
        ATL.ATLSTRINGRESOURCEIMAGE* image = Module1.FindStringResourceImage(Mod, 4001);
        // Without a language the lookup returns the language-0 entry although the block also holds
        // a 0x407 entry.
        Assert.Equal("Neutral", new string((char*)((byte*)image + 2), 0, *(ushort*)image));
        // 4002 is in the same block but has no text, and 5000 lies in a block that is absent; both
        // give null.
        Assert.True(Module1.FindStringResourceImage(Mod, 5000) == null);
        Assert.True(Module1.FindStringResourceImage(Mod, 4002) == null);
        image = Module1.FindStringResourceImage(Mod, 4001, 0x407);
        Assert.Equal("Deutsch", new string((char*)((byte*)image + 2), 0, *(ushort*)image));
        // 4101 falls in block 257 (ids 4096-4111), which exists only in language 0, so asking for
        // 0x407 finds nothing; likewise 4001 has no 0x409 entry, and no other language is tried.
        Assert.True(Module1.FindStringResourceImage(Mod, 4101) != null);
        Assert.True(Module1.FindStringResourceImage(Mod, 4101, 0x407) == null);
        Assert.True(Module1.FindStringResourceImage(Mod, 4001, 0x409) == null);
    }

    [Fact]
    public void LoadStringFillsCStringsAndWideStrings()
    {
        ATL.CStringT* s = CString("keep");
        Assert.Equal(0, Module1.LoadString(s, 5000u));
        // A failed load returns 0 and leaves the previous text in place.
        Assert.Equal(0, Module1.LoadString(s, Mod, 4002u));
        Assert.Equal("keep", CStr(s));
        Assert.Equal(1, Module1.LoadString(s, Mod, 4003u));
        Assert.Equal("Third string, longer", CStr(s));
        Assert.Equal(1, Module1.LoadString(s, 4001u));
        Assert.Equal("Neutral", CStr(s));
        // The overload without a module finds the same texts as Mod, and for 4201 it accepts the
        // 0x409 entry, the only one in that block.
        Assert.Equal(1, Module1.LoadString(s, 4201u));
        Assert.Equal("English", CStr(s));
        // A small integer in place of a string is loaded as a resource id and returns true; a real
        // string pointer returns false and changes nothing.
        Assert.True(Module1.CheckImplicitLoad(s, (void*)4003));
        Assert.Equal("Third string, longer", CStr(s));
        Assert.False(Module1.CheckImplicitLoad(s, Ansi("x")));
        Assert.Equal("Third string, longer", CStr(s));

        dsstl.UnicodeString* w = (dsstl.UnicodeString*)New(28);
        Assert.Equal(0, Module1.LoadString(w, Mod, 5000u));
        Assert.Equal(1, Module1.LoadString(w, Mod, 4003u));
        Assert.Equal("Third string, longer", Wide(w));
        Assert.Equal(1, Module1.LoadString(w, Mod, 4001u));
        Assert.Equal("Neutral", Wide(w));
    }

    [Fact]
    public void CStringsAreBuiltAssignedCopiedAndSearched()
    {
        ATL.CStringT* a = CString("a.b.c");
        ATL.CStringT* b = CString("x", (ATL.CStringT*)New(8));
        CString("y", (ATL.CStringT*)((byte*)b + 4));
        Assert.Equal("a.b.c", CStr(Module1.Assign(b, a)));
        // ReverseFind returns the index of the last '.', 3 in "a.b.c", or -1 when absent.
        Assert.Equal(3, Module1.ReverseFind(b, '.'));
        Assert.Equal(-1, Module1.ReverseFind(b, 'z'));
        Assert.Equal("", CStr(Module1.Assign(b, CString(""))));
        Assert.Equal("a.b.c", CStr(a));

        char* d = (char*)New(16);
        d[2] = '#';
        fixed (char* src = "abc")
        {
            // With a count of 2 only "ab" is copied and no terminator, so the '#' already at d[2]
            // stays; -1 copies through the terminator.
            Module1.CopyChars(d, 8, src, 2);
            Assert.Equal("ab#", new string(d));
            Module1.CopyChars(d, 8, src, -1);
            Assert.Equal("abc", new string(d));
            // The pointers are copied to nint because a lambda may not capture a fixed local; a
            // 3-char destination cannot hold "abc" plus its terminator, so the copy throws.
            nint dest = (nint)d, from = (nint)src;
            Assert.Throws<COMException>(() => Module1.CopyChars((char*)dest, 3, (char*)from, -1));
        }
    }

    [Fact]
    public void WideTextIsSetFromAnsiComparedAndConvertedBack()
    {
        dsstl.UnicodeString* t = Text("Hello World, Wide");
        Assert.Equal("Hello World, Wide", Wide(t));
        Module1.MakeLower(t);
        Assert.Equal("hello world, wide", Wide(t));
        Assert.Equal("hello world, wide", new string(Module1.ToMultiByte(t, 0)));
        // The integer in place of the ANSI pointer loads resource 4001.
        Module1.AssignAnsi(t, (sbyte*)4001);
        Assert.Equal("Neutral", Wide(t));
        Module1.SetAnsiText(t, Ansi("\u00e9t\u00e9"), 3);
        Assert.Equal("\u00e9t\u00e9", Wide(t));
        dsstl.UnicodeString* upper = Text("\u00c9T\u00c9");
        Module1.MakeLower(upper);
        // Only the ASCII 'T' is lowered; 'É' keeps its case.
        Assert.Equal("\u00c9t\u00c9", Wide(upper));
        Assert.Equal(unchecked((sbyte)0xE9), *Module1.ToAnsi(t));
        // Code page 65001 produces the two-byte UTF-8 form of each 'é' plus a terminating zero.
        Assert.Equal(new byte[] { 0xC3, 0xA9, 0x74, 0xC3, 0xA9, 0 }, new Span<byte>(Module1.ToMultiByte(t, 65001), 6).ToArray());
        // A freshly allocated object converts to an empty string.
        Assert.Equal(0, *Module1.ToAnsi((dsstl.UnicodeString*)New(28)));

        dsstl.UnicodeString* abc = Text("abc");
        Assert.Equal(0, Module1.Compare((std.WideString*)abc, (std.WideString*)Text("abc")));
        // Comparison returns -1, 0 or 1; a string that is a prefix of another sorts before it.
        Assert.Equal(-1, Module1.Compare((std.WideString*)abc, (std.WideString*)Text("abd")));
        Assert.Equal(1, Module1.Compare((std.WideString*)Text("abd"), (std.WideString*)abc));
        Assert.Equal(1, Module1.Compare((std.WideString*)abc, (std.WideString*)Text("ab")));
        Assert.Equal(-1, Module1.Compare((std.WideString*)Text("ab"), (std.WideString*)abc));
        // AreNotEqual compares ANSI text with a wide string character by character, so a shorter
        // prefix still counts as different.
        Assert.False(Module1.AreNotEqual(Ansi("abc"), abc));
        Assert.True(Module1.AreNotEqual(Ansi("ab"), abc));
        Assert.True(Module1.AreNotEqual(Ansi("abd"), abc));

        Module1.AssignFromString((dsstl.UnicodeString*)abc, Narrow("from a narrow string"));
        Assert.Equal("from a narrow string", Wide(abc));
    }

    [Fact]
    public void NarrowStringsMoveInlineAndHeapText()
    {
        std.NarrowString* small = Narrow("short");
        std.NarrowString* big = Narrow("a narrow string on the heap");
        Assert.Equal("short", NStr(small));
        // The long text lives on the heap, and the object's first int points at it.
        int heap = *(int*)big;
        // Moving takes over the heap pointer unchanged and leaves the source empty.
        std.NarrowString* m = Module1.MoveConstructString((std.NarrowString*)New(24), big);
        Assert.Equal("a narrow string on the heap", NStr(m));
        Assert.Equal(heap, *(int*)m);
        Assert.Equal("", NStr(big));
        // Move-assigning the short text copies it and empties the source too.
        Module1.MoveAssignString(m, small);
        Assert.Equal("short", NStr(m));
        Assert.Equal("", NStr(small));
        sbyte* c = Module1.GetCString(m);
        // IsInside covers the characters [begin, begin + size): for "short", c + 4 is inside and
        // the terminator position c + 5 is not.
        Assert.True(Module1.IsInside(m, c + 4));
        Assert.False(Module1.IsInside(m, c + 5));
        Assert.False(Module1.IsInside(m, null));
    }

    [Fact]
    public void BstrsAreAssignedOnceAndGiveTheirNarrowCopyOnce()
    {
        _bstr_t* b = (_bstr_t*)New(4);
        Module1.AssignBstr(b, Ansi("bstr text"));
        // The wrapper's first int points at a data object whose own first int points at the wide
        // characters.
        int data = *(int*)b;
        Assert.Equal("bstr text", new string((char*)*(int*)data));
        sbyte* copy = Module1.GetCharString(b);
        Assert.Equal("bstr text", new string(copy));
        // The narrow copy is kept in the data object, so GetDataString returns the same pointer.
        Assert.True(copy == Module1.GetDataString((_bstr_t.Data_t*)data));
        // Assigning the wrapper's own narrow copy keeps the same data object.
        Module1.AssignBstr(b, copy);
        Assert.Equal(data, *(int*)b);
        Module1.AssignBstr(b, null);
        Assert.True(Module1.GetCharString(b) == null);
    }

    [Fact]
    public void ProgressReachesTheInfoListUntilTheConnectedObjectChanges()
    {
        byte* h = New(48);
        var handler = (VdCConversionInformationHandler*)h;
        IUnknown* desc = Module1.CreateComObject(typeof(BASICVARDESC.IVDVariableDescription).GUID);
        VariableDescriptionPtr* d = (VariableDescriptionPtr*)New(4);
        *(int*)d = (int)desc;
        ImportConverterPtr* cp = (ImportConverterPtr*)New(4);
        *(int*)cp = (int)Module1.CreateComObject();
        Module1.SetConnectedObject(handler, cp);

        // An id without text (5000) is ignored entirely: neither the running total at offset 8 nor
        // the list at offset 40 changes.
        Module1.UpdateProgress(handler, d, 5, 5000, false);
        Assert.Equal(0, *(int*)(h + 8));
        Assert.Equal(0, *(int*)(h + 40));
        Module1.UpdateProgress(handler, d, 10, 4101, true);
        Module1.UpdateProgress(handler, d, 5, 4001, false);
        Assert.Equal(15, *(int*)(h + 8));
        // Each entry holds the next link at 0, the running total at 4, the description at 8 and
        // the loaded text from 12, in insertion order.
        byte* first = (byte*)*(int*)(h + 40);
        byte* second = (byte*)*(int*)first;
        Assert.Equal((10, "Progress", (int)desc), (*(int*)(first + 4), Wide(first + 12), *(int*)(first + 8)));
        Assert.Equal((15, "Neutral", (int)desc), (*(int*)(second + 4), Wide(second + 12), *(int*)(second + 8)));
        // Each entry holds its own reference to the description, so the count is 1 plus 2.
        Assert.Equal(3u, Refs(desc));

        // Connecting an object again clears the list and the total, releasing the entries'
        // references.
        Module1.SetConnectedObject(handler, cp);
        Assert.Equal((0, 0, 1u), (*(int*)(h + 8), *(int*)(h + 40), Refs(desc)));
        Module1.UpdateProgress(handler, d, 7, 4001, false);
        Assert.Equal(7, *(int*)(h + 8));
        // Resetting also clears the connected object at offset 4.
        Module1.ResetConnectedObject(handler);
        Assert.Equal((0, 0, 0, 1u), (*(int*)(h + 4), *(int*)(h + 8), *(int*)(h + 40), Refs(desc)));
    }
}
