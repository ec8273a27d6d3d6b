using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool dgg(fe* a, fe* iCmp)
    {
        // Same rule as AreEqual(lr*): the position at offset 8 and the byte at offset 12 decide.
        return *(int*)((nint)a + 8) == *(int*)((nint)iCmp + 8) && *(byte*)((nint)a + 12) == *(byte*)((nint)iCmp + 12);
    }

    internal static unsafe std.PtrListTypes._Node* AllocateNodes(uint count, void* hint) { throw new NotImplementedException(); }
    internal static unsafe void InsertRangeImpl(std.PtrList* list, std.PtrListIterator _Where, std.PtrListIterator _First, std.PtrListIterator _Last, std.forward_iterator_tag tag) { throw new NotImplementedException(); }
    internal static unsafe void DestroyPtrList(std.PtrList* list) { throw new NotImplementedException(); }
    internal static unsafe sbyte* PutPointer(std.StreamBufferBase* b) { throw new NotImplementedException(); }
    internal static unsafe sbyte* PutBase(std.StreamBufferBase* b) { throw new NotImplementedException(); }
    internal static unsafe sbyte* PutEnd(std.StreamBufferBase* b) { throw new NotImplementedException(); }
    internal static unsafe sbyte* GetPointer(std.StreamBufferBase* b) { throw new NotImplementedException(); }
    internal static unsafe sbyte* GetBack(std.StreamBufferBase* b) { throw new NotImplementedException(); }
    internal static unsafe sbyte* GetEnd(std.StreamBufferBase* b) { throw new NotImplementedException(); }
    internal static unsafe void SetPut(std.StreamBufferBase* b, sbyte* first, sbyte* last) { throw new NotImplementedException(); }
    internal static unsafe void SetPut(std.StreamBufferBase* b, sbyte* first, sbyte* next, sbyte* last) { throw new NotImplementedException(); }
    internal static unsafe void SetGet(std.StreamBufferBase* b, sbyte* first, sbyte* next, sbyte* last) { throw new NotImplementedException(); }
    internal static unsafe void GetBump(std.StreamBufferBase* b, int offset) { throw new NotImplementedException(); }
    internal static unsafe sbyte* PutIncrement(std.StreamBufferBase* b) { throw new NotImplementedException(); }
    internal static unsafe sbyte* AllocateChars(uint count, int hint) { throw new NotImplementedException(); }
    internal static unsafe void DestroyStringBuffer(std.StringStream* buffer) { throw new NotImplementedException(); }
    internal static unsafe void DestroyStreamBuffer(std.StreamBuffer* buffer) { throw new NotImplementedException(); }
    internal static unsafe void OrphanAll(std._Container_base0* container) { throw new NotImplementedException(); }
    internal static unsafe void DestroyMatchResults(boost.WideMatchResults* results) { throw new NotImplementedException(); }
    internal static unsafe void ReleaseCount(uint count) { throw new NotImplementedException(); }
    internal static unsafe boost.WideRegex* AssignRegexRange(boost.WideRegex* regex, char* first, char* last, uint flags) { throw new NotImplementedException(); }
    internal static unsafe bool RegexMatchRange(char* first, char* last, boost.WideMatchResults* m, boost.WideRegex* e, boost.regex_constants._match_flags flags) { throw new NotImplementedException(); }
}
