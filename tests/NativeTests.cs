/*
 * Tests small native helper routines exposed through Module1: double comparison with a selectable
 * tolerance, GUID equality and conversion, typed variant construction, optional-value and flag
 * records, match-position equality, and the module-load checks and resets. Records are built in
 * stack or local memory and read back at fixed offsets. The load-state test writes Module1's
 * static fields directly and puts the ones it changes back to their starting values, because later
 * tests in the same process read them.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

// Tests check that heap blocks were freed, and the heap reuses freed blocks: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class NativeTests
{
    [Fact]
    public void CompareDoublesUsesTheChosenToleranceAndFlagsNaN()
    {
        // The comparer's first byte selects the tolerance: with 1, 1.0 and 1.0000001 compare as
        // different (-1, then 1); with 0 they compare equal.
        byte useDouble = 1, useFloat = 0;
        double one = 1.0, near = 1.0000001, nan = double.NaN, zero = 0, minusZero = -0.0, small = 1e-300;
        Assert.Equal(-1, Module1.CompareDoubles((ds_double_compare*)&useDouble, &one, &near));
        Assert.Equal(1, Module1.CompareDoubles((ds_double_compare*)&useDouble, &near, &one));
        Assert.Equal(0, Module1.CompareDoubles((ds_double_compare*)&useFloat, &one, &near));
        // NaN on either side gives -2 instead of an ordering.
        Assert.Equal(-2, Module1.CompareDoubles((ds_double_compare*)&useFloat, &nan, &one));
        Assert.Equal(-2, Module1.CompareDoubles((ds_double_compare*)&useFloat, &one, &nan));
        // Both signed zeros count as zero, while even 1e-300 does not.
        Assert.True(Module1.IsZero(null, &zero));
        Assert.True(Module1.IsZero(null, &minusZero));
        Assert.False(Module1.IsZero(null, &small));
    }

    [Fact]
    public void GuidsCompareAndConvert()
    {
        Guid a = Guid.NewGuid(), b = a, c = Guid.NewGuid();
        // Equality is reported as 1 or 0; InlineGuidGuid gives back a managed Guid equal to the
        // same 16 bytes.
        Assert.Equal(1, Module1.InlineIsEqualGUID((_GUID*)&a, (_GUID*)&b));
        Assert.Equal(0, Module1.InlineIsEqualGUID((_GUID*)&a, (_GUID*)&c));
        Assert.Equal(a, Module1.InlineGuidGuid((_GUID*)&a));
    }

    [Fact]
    public void VariantsAreBuiltWithTheirTypes()
    {
        // The variant is 16 bytes: a short type tag at offset 0 and the value from offset 8.
        byte* v = stackalloc byte[16];
        _variant_t* variant = (_variant_t*)v;
        Module1.ConstructVariant(variant, 7, (ushort)VarEnum.VT_ERROR);
        Assert.Equal((short)VarEnum.VT_ERROR, *(short*)v);
        Assert.Equal(7, *(int*)(v + 8));
        Module1.ConstructVariant(variant, 2, (ushort)VarEnum.VT_BOOL);
        // A nonzero input such as 2 becomes -1 in a boolean variant.
        Assert.Equal(-1, *(short*)(v + 8));
        Module1.ConstructVariant(variant, 9, (ushort)VarEnum.VT_I4);
        Assert.Equal((short)VarEnum.VT_I4, *(short*)v);
        Assert.Equal(9, *(int*)(v + 8));
        // The overload taking a value and a type tag accepts VT_ERROR, VT_BOOL and VT_I4 here but
        // throws for VT_I2, with that HRESULT in the COMException.
        var error = Assert.Throws<COMException>(() => Module1.ConstructVariant((_variant_t*)v, 1, (ushort)VarEnum.VT_I2));
        Assert.Equal(unchecked((int)0x80070057), error.HResult);
        // The typed overloads choose the tag from the argument type: bool, uint, long and ulong.
        Module1.ConstructVariant(variant, false);
        Assert.Equal((short)VarEnum.VT_BOOL, *(short*)v);
        Assert.Equal(0, *(short*)(v + 8));
        Module1.ConstructVariant(variant, 5u);
        Assert.Equal((short)VarEnum.VT_UINT, *(short*)v);
        Module1.ConstructVariant(variant, -3L);
        Assert.Equal((short)VarEnum.VT_I8, *(short*)v);
        Assert.Equal(-3L, *(long*)(v + 8));
        Module1.ConstructVariant(variant, ulong.MaxValue);
        Assert.Equal((short)VarEnum.VT_UI8, *(short*)v);
        Assert.Equal(ulong.MaxValue, *(ulong*)(v + 8));
    }

    [Fact]
    public void OptionalValuesFlagsAndIteratorPositions()
    {
        byte* a = stackalloc byte[16];
        byte* b = stackalloc byte[16];
        // Both blocks start zeroed so every flag reads false before it is set.
        new Span<byte>(a, 16).Clear();
        new Span<byte>(b, 16).Clear();
        double d = 2.5;
        Assert.False(Module1.HasValue((OptionalDouble*)a));
        Module1.SetValue((OptionalDouble*)a, &d);
        // OptionalDouble keeps the value at offset 0 and its has-value byte at offset 8.
        Assert.Equal(2.5, *(double*)a);
        Assert.Equal(1, a[8]);
        Assert.True(Module1.HasValue((OptionalDouble*)a));
        uint u = 4;
        Module1.SetValue((ln*)b, &u);
        Assert.True(Module1.HasValue((ln*)b) && *(uint*)b == 4);
        Assert.True(Module1.GetFlag((FlagState*)b));
        Module1.ClearFlag((FlagState*)b);
        Assert.False(Module1.GetFlag((FlagState*)b));
        // Through FlaggedPtrList the flag is byte 12, while ClearFlag through FlagRecord zeroes
        // byte 8 of the same block.
        a[12] = 1;
        Assert.True(Module1.GetFlag((FlaggedPtrList*)a));
        Module1.ClearFlag((FlagRecord*)a);
        Assert.Equal(0, a[8]);

        new Span<byte>(a, 16).Clear();
        new Span<byte>(b, 16).Clear();
        *(int*)(a + 8) = *(int*)(b + 8) = 40;
        Assert.True(Module1.AreEqual((MatchPosition*)a, (MatchPosition*)b) && !Module1.AreNotEqual((fe*)a, (fe*)b));
        Assert.True(Module1.PositionEquals((MatchPosition*)a, (MatchPosition*)b));
        b[12] = 1;
        Assert.True(Module1.AreNotEqual((MatchPosition*)a, (MatchPosition*)b) && Module1.AreNotEqual((fe*)a, (fe*)b));
        b[12] = 0;
        *(int*)(b + 8) = 44;
        Assert.False(Module1.PositionEquals((MatchPosition*)a, (MatchPosition*)b));
        Assert.True(Module1.AreNotEqual((fe*)a, (fe*)b));
    }

    [Fact]
    public void ModuleLoadChecksFollowTheRecordedState()
    {
        // In the cases traced, loading is refused only when the dllmain reason is 1 while the
        // vcclrit reason still holds uint.MaxValue.
        Assert.True(Module1.IsSafeToLoad());
        Module1.__native_dllmain_reason = 1;
        Assert.False(Module1.IsSafeToLoad());
        Module1.__native_vcclrit_reason = 1;
        Assert.True(Module1.IsSafeToLoad());
        Module1.__native_vcclrit_reason = uint.MaxValue;
        Module1.__native_dllmain_reason = 2;
        Assert.True(Module1.IsSafeToLoad());
        Module1.__native_dllmain_reason = uint.MaxValue;

        // An initialized native startup state or NativeInitializedFlag switches initialization
        // off; the per-domain flag alone does not.
        Assert.True(Module1.NeedsInitialization());
        Module1.PerAppDomainInitializedFlag = true;
        Assert.True(Module1.NeedsInitialization());
        Module1.__native_startup_state = Module1.__enative_startup_state.__initialized;
        Assert.False(Module1.NeedsInitialization());
        Module1.__native_startup_state = Module1.__enative_startup_state.__uninitialized;
        Module1.NativeInitializedFlag = true;
        Assert.False(Module1.NeedsInitialization());
        Module1.PerAppDomainInitializedFlag = Module1.NativeInitializedFlag = false;

        Module1.InitializationCount = Module1.ModuleCount = 3;
        Module1.IsDefaultDomain = true;
        Module1.InitializedVtables = Module1.InitializedNative = Module1.InitializedPerAppDomain = CrtImplementationDetails.Progress.State.Completed;
        // Each reset routine clears one piece of the recorded state, so all six are needed to
        // bring every counter, flag and progress state back.
        Module1.ResetInitializationCount();
        Module1.ResetModuleCount();
        Module1.ResetDefaultDomainFlag();
        Module1.ResetVtablesState();
        Module1.ResetNativeState();
        Module1.ResetPerAppDomainState();
        Assert.True(Module1.InitializationCount == 0 && Module1.ModuleCount == 0 && !Module1.IsDefaultDomain);
        Assert.Equal(CrtImplementationDetails.Progress.State.Uninitialized, Module1.InitializedVtables);
        Assert.Equal(CrtImplementationDetails.Progress.State.Uninitialized, Module1.InitializedNative);
        Assert.Equal(CrtImplementationDetails.Progress.State.Uninitialized, Module1.InitializedPerAppDomain);

        var inner = new Exception("inner");
        var nested = new Exception("nested");
        // The thrown exception carries both the original and the nested exception.
        var thrown = Assert.Throws<CrtImplementationDetails.ModuleLoadExceptionHandlerException>(() => Module1.ThrowNestedModuleLoadException(inner, nested));
        Assert.Same(inner, thrown.InnerException);
        Assert.Same(nested, thrown.NestedException);
    }
}
