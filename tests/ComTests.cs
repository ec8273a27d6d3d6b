using System;
using System.Runtime.InteropServices;
using CONVERTERMANAGER;
using Xunit;

public unsafe class ComTests
{
    /// <summary>
    /// The signed form of this HRESULT, so it can be compared directly with COMException.HResult.
    /// </summary>
    const int E_POINTER = -2147467261;

    /// <summary>
    /// Passes only when f throws a COMException with exactly this HResult; any other exception type
    /// fails the test inside Assert.Throws.
    /// </summary>
    static void Raises(int hr, Action f) => Assert.Equal(hr, Assert.Throws<COMException>(f).HResult);
    /// <summary>
    /// A 4-byte smart-pointer wrapper holding p in slot 0, or an empty wrapper by default. No
    /// AddRef is made, so the wrapper takes over the object's first reference.
    /// </summary>
    static void* Wrapper(void* p = null) { int* w = (int*)Module1.@new(4); *w = (int)p; return w; }
    static int Count(void* o) => *(int*)o;
    /// <summary>
    /// Builds a 16-byte VARIANT with vt in its first two bytes and the value in the 4-byte slot at
    /// offset 8, which is where VariantClear reads them.
    /// </summary>
    static byte* Variant(VarEnum vt, void* value)
    {
        byte* v = (byte*)Module1.@new(16);
        *(ushort*)v = (ushort)vt;
        *(int*)(v + 8) = (int)value;
        return v;
    }

    [Fact]
    public void NullTestsOfBothFamiliesRaiseEPointerForANonzeroNull()
    {
        void* empty = Wrapper(), full = Wrapper(Module1.CreateComObject());
        Assert.False(Module1.IsNotNull(0, (dc*)empty));
        Assert.True(Module1.IsNotNull(0, (dc*)full));
        Assert.False(Module1.NullNotEqualsPtr(0, (UnknownObjectPtr*)empty));
        Assert.True(Module1.NullNotEqualsPtr(0, (UnknownObjectPtr*)full));
        Assert.False(Module1.NullNotEqualsPtr(0, (ImportExportOptionsPtr*)empty));
        Assert.True(Module1.NullNotEqualsPtr(0, (ImportExportOptionsPtr*)full));
        // A nonzero value where a null is expected raises E_POINTER whatever the wrapper holds;
        // the last check uses an empty wrapper to show this.
        Raises(E_POINTER, () => Module1.IsNotNull((dc*)full, 1));
        Raises(E_POINTER, () => Module1.PtrNotEqualsNull((UnknownObjectPtr*)full, 1));
        Raises(E_POINTER, () => Module1.PtrNotEqualsNull((ImportExportOptionsPtr*)empty, 1));
    }

    [Fact]
    public void DereferenceRaisesEPointerOnAnEmptyWrapper()
    {
        // With a wrapper that holds an object, both dereference helpers return that interface
        // pointer itself.
        IUnknown* o = Module1.CreateComObject();
        Raises(E_POINTER, () => Module1.Dereference((VariableDescriptionPtr*)Wrapper()));
        Raises(E_POINTER, () => Module1.DereferencePtr((TypedefPtr*)Wrapper()));
        Assert.True(Module1.Dereference((VariableDescriptionPtr*)Wrapper(o)) == o);
        Assert.True(Module1.DereferencePtr((TypedefPtr*)Wrapper(o)) == o);
    }

    [Fact]
    public void TheDescriptionsSlotIsReadApartFromTheOptionsBesideIt()
    {
        // The block is zeroed by @new, so only the options slot at 32 is filled. The descriptions
        // slot at 28 stays null, and dereferencing it must raise even though its neighbour holds
        // an object.
        byte* info = (byte*)Module1.@new(68);
        IUnknown* descriptions = Module1.CreateComObject();
        *(int*)(info + 32) = (int)Module1.CreateComObject();
        Raises(E_POINTER, () => Module1.Dereference(Module1.GetFirstDescriptions((DsCImportOperationInfo*)info)));
        *(int*)(info + 28) = (int)descriptions;
        Assert.True(Module1.Dereference(Module1.GetFirstDescriptions((DsCImportOperationInfo*)info)) == descriptions);
    }

    [Fact]
    public void CopiesAddAReferenceAndTheLastReleaseFreesTheObject()
    {
        // Count trace: 1 from creation, plus 5 ConstructCopy calls and 1 CopyAssignPtr, gives 7.
        // Four direct Releases stand in for the four copies that are never destroyed, leaving 3.
        // The two destroys take it to 1, and destroying w frees the object.
        IUnknown* o = Module1.CreateComObject();
        void* w = Wrapper(o), copy = Wrapper(), assigned = Wrapper();
        Module1.ConstructCopy((VariableDescriptionPtr*)copy, (VariableDescriptionPtr*)w);
        Module1.ConstructCopy((dj*)Wrapper(), (dj*)w);
        Module1.ConstructCopy((MetaInformationPtr*)Wrapper(), (MetaInformationPtr*)w);
        Module1.ConstructCopy((RelatedFilePtr*)Wrapper(), (RelatedFilePtr*)w);
        Module1.ConstructCopy((VariableDescriptionsPtr*)Wrapper(), (VariableDescriptionsPtr*)w);
        Module1.CopyAssignPtr((TypedefPtr*)assigned, (TypedefPtr*)w);
        Assert.Equal(7, Count(o));
        Assert.True(*(int*)copy == (int)o);
        for (int i = 0; i < 4; i++)
        {
            Module1.Release(o);
        }
        Module1.Destroy((VariableDescriptionPtr*)copy);
        Module1.DestroyPtr((VariablePtr*)assigned);
        Assert.Equal(1, Count(o));
        Module1.Destroy((VariableDescriptionPtr*)w);
        // Freeing clears the header flag that IsAllocated reads, and no allocation between here
        // and the free can reuse the block.
        Assert.False(Module1.IsAllocated(o));

        // An empty wrapper copies as empty; destroying it releases nothing.
        Module1.ConstructCopy((VariableDescriptionPtr*)copy, (VariableDescriptionPtr*)Wrapper());
        Assert.Equal(0, *(int*)copy);
        Module1.Destroy((VariableDescriptionPtr*)copy);
    }

    [Fact]
    public void AssignFromUnknownTakesTheInterfaceOrNull()
    {
        // Only answers carries IVDVariableDescription's id. Assigning it queries for that id,
        // which takes a second reference (count 2), and releases old, whose single reference then
        // frees it.
        IUnknown* old = Module1.CreateComObject(), other = Module1.CreateComObject();
        IUnknown* answers = Module1.CreateComObject(typeof(BASICVARDESC.IVDVariableDescription).GUID);
        VariableDescriptionPtr* w = (VariableDescriptionPtr*)Wrapper(old);
        Module1.AssignFromUnknown(w, answers);
        Assert.True(*(int*)w == (int)answers);
        Assert.Equal(2, Count(answers));
        Assert.False(Module1.IsAllocated(old));

        // other fails the query, so the wrapper becomes empty and its hold on answers is dropped
        // (back to 1). The failed query takes no reference on other.
        Module1.AssignFromUnknown(w, other);
        Assert.Equal(0, *(int*)w);
        Assert.Equal(1, Count(answers));
        Assert.Equal(1, Count(other));

        Module1.AssignFromUnknown(w, answers);
        Module1.AssignFromUnknown(w, null);
        Assert.Equal(0, *(int*)w);
        Assert.Equal(1, Count(answers));
    }

    [Fact]
    public void IsSameObjectComparesThroughIUnknown()
    {
        // The tear-off answers queries as o does, so the two compare as the same object.
        // Afterwards o is at 2 (creation plus the tear-off's hold) and the tear-off at 1, so each
        // comparison gives back any references its queries took.
        IUnknown* o = Module1.CreateComObject(), tearOff = Module1.CreateTearOff(o);
        ImportExportEventsPtr* w = (ImportExportEventsPtr*)Wrapper(o);
        Assert.True(Module1.IsSameObject(w, (_IVDImportExportEvents*)tearOff));
        Assert.False(Module1.IsSameObject(w, (_IVDImportExportEvents*)Module1.CreateComObject()));
        Assert.False(Module1.IsSameObject((ImportExportEventsPtr*)Wrapper(), (_IVDImportExportEvents*)tearOff));
        Assert.Equal(2, Count(o));
        Assert.Equal(1, Count(tearOff));
    }

    [Fact]
    public void ConstructPtrQueriesTheConverter()
    {
        // The converter answers the id of the wrapper type ImportConverterPtr, so ConstructPtr's
        // query succeeds and adds one reference (count 2).
        IUnknown* converter = Module1.CreateComObject(typeof(ImportConverterPtr).GUID);
        ImportConverterPtr* ptr = (ImportConverterPtr*)Wrapper();
        Module1.ConstructPtr(ptr, (DsCVDImportConverter*)converter);
        Assert.True(*(int*)ptr == (int)converter);
        Assert.Equal(2, Count(converter));
        Module1.ConstructPtr(ptr, (DsCVDImportConverter*)Module1.CreateComObject());
        Assert.Equal(0, *(int*)ptr);
        *(int*)ptr = 1;
        Module1.ConstructPtr(ptr, null);
        Assert.Equal(0, *(int*)ptr);
    }

    [Fact]
    public void AttachReleasesTheTargetAndTakesOverTheSource()
    {
        IUnknown* held = Module1.CreateComObject(), taken = Module1.CreateComObject();
        byte* target = Variant(VarEnum.VT_UNKNOWN, held), source = Variant(VarEnum.VT_UNKNOWN, taken);
        // The target's old object is released (it had one reference, so it is freed). The target
        // takes the source's value without an AddRef, and the source is left VT_EMPTY, so taken
        // stays at 1.
        Module1.Attach((_variant_t*)target, (tagVARIANT*)source);
        Assert.False(Module1.IsAllocated(held));
        Assert.True(*(int*)(target + 8) == (int)taken);
        Assert.Equal((ushort)VarEnum.VT_UNKNOWN, *(ushort*)target);
        Assert.Equal((ushort)VarEnum.VT_EMPTY, *(ushort*)source);
        Assert.Equal(1, Count(taken));

        char* bstr = Module1.SysAllocStringLen(null, 3);
        Module1.Attach((_variant_t*)Variant(VarEnum.VT_BSTR, bstr), (tagVARIANT*)Variant(VarEnum.VT_I4, null));
        // A BSTR held by the target is freed through SysFreeString, whose heap block starts 4
        // bytes before the characters.
        Assert.False(Module1.IsAllocated((byte*)bstr - 4));
    }

    [Fact]
    public void DeletingDestroyReleasesTheMembersAndFreesOnlyWithBit0()
    {
        byte* info = (byte*)Module1.@new(68);
        DsCImportOperationInfo* a = (DsCImportOperationInfo*)info;
        Assert.True(Module1.GetFirstText(a) == info && Module1.GetSecondText(a) == info + 36);
        Assert.True(Module1.GetFirstDescriptions(a) == info + 28 && Module1.GetSecondDescriptions(a) == info + 64);
        Assert.True(Module1.GetImportOptions(a) == info + 32);
        var members = new void*[5];
        // The first three offsets take COM objects: the two descriptions slots and the options
        // slot. The last two take heap buffers as the text pointers at the start of each text.
        int[] offsets = { 28, 32, 64, 0, 36 };
        for (int i = 0; i < 5; i++)
        {
            members[i] = i < 3 ? Module1.CreateComObject() : Module1.@new(40);
            *(int*)(info + offsets[i]) = (int)members[i];
        }
        // Both texts hold heap buffers: capacity 19 at offset 20.
        *(int*)(info + 20) = *(int*)(info + 56) = 19;
        // Flag 0 releases and frees every member but keeps the info block. Flag 1 also frees the
        // block itself, and on an all-zero block there are no members to release.
        Module1.DeletingDestroy(a, 0);
        Assert.True(Module1.IsAllocated(info));
        foreach (void* member in members)
        {
            Assert.False(Module1.IsAllocated(member));
        }
        void* empty = Module1.@new(68);
        Module1.DeletingDestroy((DsCImportOperationInfo*)empty, 1);
        Assert.False(Module1.IsAllocated(empty));
    }

    [Fact]
    public void MessageHandsOutAndReleasesItsPointer()
    {
        IUnknown* o = Module1.CreateComObject();
        // The message's first slot holds its interface pointer, as a wrapper's does, so
        // GetMessagePtr returns the message itself and Destroy drops the object's only reference.
        DsCCommonBusDataMessage* m = (DsCCommonBusDataMessage*)Wrapper(o);
        Assert.True(Module1.GetMessagePtr(m) == m);
        Module1.Destroy(m);
        Assert.False(Module1.IsAllocated(o));
    }

    [Fact]
    public void VersionInfoReleasesOnlyANonzeroHandle()
    {
        void* handle = Module1.@new(16);
        Module1.Destroy((VdCVersionInfo*)Wrapper(handle));
        Assert.False(Module1.IsAllocated(handle));
        // A zero handle must pass through Destroy without a call that throws.
        Module1.Destroy((VdCVersionInfo*)Wrapper());
    }

    [Fact]
    public void InitConnectionPointLeavesAnArrayThatReleaseUnkArraySkips()
    {
        // The unknown array sits at offset 4 of the connection point: its storage pointer there
        // and its size at 8. Both are re-filled before each step so that every check starts from
        // the same array.
        byte* point = (byte*)Module1.@new(12);
        void* storage = Module1.@new(16);
        *(int*)(point + 4) = (int)storage;
        *(int*)(point + 8) = 1;
        Module1.InitConnectionPoint((ATL.FirstConnectionPoint*)point);
        Module1.ReleaseUnkArray((ATL.CComDynamicUnkArray*)(point + 4));
        Assert.True(Module1.IsAllocated(storage));
        *(int*)(point + 4) = (int)storage;
        *(int*)(point + 8) = 1;
        Module1.InitConnectionPoint((ATL.SecondConnectionPoint*)point);
        Assert.Equal(0, *(int*)(point + 4) | *(int*)(point + 8));
        *(int*)(point + 4) = (int)storage;
        *(int*)(point + 8) = 1;
        Module1.ReleaseUnkArray((ATL.CComDynamicUnkArray*)(point + 4));
        Assert.False(Module1.IsAllocated(storage));
    }
}
