/*
 * Provides helpers that work directly on raw native memory for code built on COM interfaces. The
 * helpers cover smart-pointer wrappers that keep an interface pointer as a 32-bit slot at offset
 * 0, optional values that keep a has-value byte after the value, and VARIANT construction and
 * transfer. They also load string-table resources into string buffers and compare doubles within a
 * tolerance. The wrapper helpers repeat one pattern across wrapper types: ConstructEmpty and
 * ConstructCopy set the slot, IsNull, IsNotNull and HasInterface test it, GetInterfacePtr returns
 * it unchecked, Dereference returns it or raises E_POINTER when it is zero, and Destroy hands it
 * to ReleasePtr. String loading runs from LoadString through FindStringResourceInstance and
 * FindStringResourceImage to CopyChars, and errors are reported through _com_issue_error with
 * HRESULT codes.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// HRESULT raised by the null checks and Dereference helpers below, either when a wrapper slot
    /// is zero or when a nonzero null flag is passed.
    /// </summary>
    private const int E_POINTER = unchecked((int)0x80004003);
    /// <summary>
    /// Raised only by ConstructVariant, when the requested variant type is not one of the three it
    /// can build from a 32-bit source.
    /// </summary>
    private const int E_INVALIDARG = unchecked((int)0x80070057);
    /// <summary>
    /// The one failure code that AssignFromUnknown lets through without raising an error.
    /// </summary>
    private const int E_NOINTERFACE = unchecked((int)0x80004002);

    /// <summary>
    /// Each IsNotNull(wrapper, flag) overload is the negation of the matching IsNull, so it raises
    /// the same E_POINTER error for a nonzero flag before it answers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(eu* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(bm* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(BusClusterPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    /// <summary>
    /// The IsNull overloads share one rule: the second argument must be zero, and any nonzero value
    /// raises E_POINTER. Otherwise the result is true only when the 32-bit slot at offset 0 holds
    /// zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(es* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(eu* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(bm* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(BusClusterPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    /// <summary>
    /// The argument-reversed overloads check the flag themselves and then delegate with 0, so the
    /// inner check can never fire a second time. The answer is the same as IsNotNull(p, flag).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, bm* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    internal static unsafe ATL.ATLSTRINGRESOURCEIMAGE* FindStringResourceImage(HINSTANCE__* hInstance, uint id)
    {
        // String ids are grouped sixteen to a block and block numbers start at 1, so the block is
        // (id >> 4) + 1. For id 35 that is 35 >> 4 = 2, plus 1, giving block 3. A missing block
        // returns null rather than raising an error.
        HRSRC__* resource = FindResourceW(hInstance, (ushort)((id >> 4) + 1u), 6);
        if (resource == null)
        {
            return null;
        }
        // GetStringResourceImage receives the full id, not just the block number, so it can pick
        // the right string inside the block.
        return GetStringResourceImage(hInstance, resource, id);
    }

    /// <summary>
    /// Does the same lookup as the overload above but restricted to one language, so a block
    /// present only in other languages returns null.
    /// </summary>
    internal static unsafe ATL.ATLSTRINGRESOURCEIMAGE* FindStringResourceImage(HINSTANCE__* hInstance, uint id, ushort wLanguage)
    {
        HRSRC__* resource = FindResourceExW(hInstance, 6, (ushort)((id >> 4) + 1u), wLanguage);
        if (resource == null)
        {
            return null;
        }
        return GetStringResourceImage(hInstance, resource, id);
    }

    /// <summary>
    /// Writes a VARIANT in place, with the 16-bit type tag at offset 0 and the value at offset 8.
    /// The same pointer is returned so that calls can be chained.
    /// </summary>
    internal static unsafe _variant_t* ConstructVariant(_variant_t* a, int lSrc, ushort vtSrc)
    {
        // Only VT_I4, VT_ERROR and VT_BOOL are accepted for a 32-bit source; any other tag raises
        // E_INVALIDARG.
        if (vtSrc != (ushort)VarEnum.VT_I4 && vtSrc != (ushort)VarEnum.VT_ERROR && vtSrc != (ushort)VarEnum.VT_BOOL)
        {
            _com_issue_error(E_INVALIDARG);
        }
        // VT_ERROR and VT_I4 both store the full 32-bit value. VT_BOOL narrows it to a 16-bit flag
        // where any nonzero input becomes -1 and zero stays 0, so lSrc = 5 stores -1.
        if (vtSrc == (ushort)VarEnum.VT_ERROR)
        {
            *(short*)a = (short)VarEnum.VT_ERROR;
            *(int*)((nint)a + 8) = lSrc;
        }
        else if (vtSrc == (ushort)VarEnum.VT_BOOL)
        {
            *(short*)a = (short)VarEnum.VT_BOOL;
            *(short*)((nint)a + 8) = (short)(lSrc != 0 ? -1 : 0);
        }
        else
        {
            *(short*)a = (short)VarEnum.VT_I4;
            *(int*)((nint)a + 8) = lSrc;
        }
        return a;
    }

    /// <summary>
    /// A bool source always produces VT_BOOL, with -1 for true and 0 for false, the same encoding
    /// as the VT_BOOL branch of the 32-bit overload.
    /// </summary>
    internal static unsafe _variant_t* ConstructVariant(_variant_t* a, [MarshalAs(UnmanagedType.U1)] bool boolSrc)
    {
        *(short*)a = (short)VarEnum.VT_BOOL;
        *(short*)((nint)a + 8) = (short)(boolSrc ? -1 : 0);
        return a;
    }

    /// <summary>
    /// The unsigned value is stored through a signed cast, which keeps the bits. For example,
    /// 4294967295 is written as the bit pattern of -1 and still reads back as 4294967295 under
    /// VT_UINT.
    /// </summary>
    internal static unsafe _variant_t* ConstructVariant(_variant_t* a, uint uiSrc)
    {
        *(short*)a = (short)VarEnum.VT_UINT;
        *(int*)((nint)a + 8) = (int)uiSrc;
        return a;
    }

    /// <summary>
    /// The 64-bit value fills offsets 8 to 15, which is the end of the 16-byte VARIANT.
    /// </summary>
    internal static unsafe _variant_t* ConstructVariant(_variant_t* a, long i8Src)
    {
        *(short*)a = (short)VarEnum.VT_I8;
        *(long*)((nint)a + 8) = i8Src;
        return a;
    }

    /// <summary>
    /// nSrcLength counts characters, including any terminator the caller wants copied, and
    /// nDestLength is the capacity of pszDest in characters.
    /// </summary>
    internal static unsafe void CopyChars(char* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
    {
        // A length of -1 asks for the source to be measured as wcslen plus one, so the terminator
        // is copied too; for "abc" that gives 4.
        if (nSrcLength == -1)
        {
            nSrcLength = (int)wcslen(pszSrc) + 1;
        }
        // wmemcpy_s fails when the destination is shorter than the source, and its error code is
        // passed to CrtErrorCheck rather than ignored.
        CrtErrorCheck(wmemcpy_s(pszDest, (uint)nDestLength, pszSrc, (uint)nSrcLength));
    }

    internal static unsafe void UpdateProgress(VdCConversionInformationHandler* a, VariableDescriptionPtr* rspiVariableDescription, uint ulProgressValue, uint uiDescriptionID, [MarshalAs(UnmanagedType.U1)] bool bIsAbsoluteProgressValue)
    {
        // Progress is reported only when LoadString returns nonzero for the description text stored
        // at offset 12 and this description id.
        if (LoadString((dsstl.UnicodeString*)((nint)a + 12), uiDescriptionID) != 0)
        {
            // Passes the same buffer at offset 12 that LoadString just filled, so the reported
            // text always matches uiDescriptionID.
            UpdateProgress(a, rspiVariableDescription, ulProgressValue, (dsstl.UnicodeString*)((nint)a + 12), bIsAbsoluteProgressValue);
        }
    }

    internal static unsafe void Destroy(VdCVersionInfo* a)
    {
        // A zero handle means nothing was acquired, so ReleaseHandle is skipped.
        uint handle = (uint)(*(int*)a);
        if (handle != 0u)
        {
            ReleaseHandle(handle);
        }
    }

    /// <summary>
    /// The accessors below map fixed offsets in the operation info. A first text sits at 0 with its
    /// descriptions at 28, the import options at 32, and a second text at 36 with its descriptions
    /// at 64, so in each text-and-descriptions pair the descriptions sit 28 bytes after the text.
    /// </summary>
    internal static unsafe dsstl.UnicodeString* GetFirstText(DsCImportOperationInfo* a)
    {
        return (dsstl.UnicodeString*)a;
    }

    internal static unsafe VariableDescriptionsPtr* GetFirstDescriptions(DsCImportOperationInfo* a)
    {
        return (VariableDescriptionsPtr*)((nint)a + 28);
    }

    internal static unsafe BusImportOptionsPtr* GetImportOptions(DsCImportOperationInfo* a)
    {
        return (BusImportOptionsPtr*)((nint)a + 32);
    }

    internal static unsafe dsstl.UnicodeString* GetSecondText(DsCImportOperationInfo* a)
    {
        return (dsstl.UnicodeString*)((nint)a + 36);
    }

    internal static unsafe VariableDescriptionsPtr* GetSecondDescriptions(DsCImportOperationInfo* a)
    {
        return (VariableDescriptionsPtr*)((nint)a + 64);
    }

    internal static unsafe void MakeLower(dsstl.UnicodeString* a)
    {
        // The length stored at offset 16 excludes the terminator, so the buffer size passed is
        // length + 1. A 5-character string passes 6 and is lowered in place.
        _wcslwr_s(GetWideData((std.WideString*)a), (uint)(*(int*)((nint)a + 16) + 1));
    }

    /// <summary>
    /// Assigns through the simpler base string type and returns the destination so that assignments
    /// can be chained.
    /// </summary>
    internal static unsafe ATL.CStringT* Assign(ATL.CStringT* a, ATL.CStringT* strSrc)
    {
        Assign((ATL.CSimpleStringT*)a, (ATL.CSimpleStringT*)strSrc);
        return a;
    }

    internal static unsafe int ReverseFind(ATL.CStringT* a, [MarshalAs(UnmanagedType.U2)] char ch)
    {
        // The character buffer pointer is the first field of the string. wcsrchr finds the last
        // occurrence, so searching "a.b.c" for '.' gives index 3, and an absent character gives
        // -1.
        char* buffer = (char*)*(int*)a;
        char* found = wcsrchr(buffer, ch);
        if (found == null)
        {
            return -1;
        }
        // Subtracting char pointers yields a count of characters, not bytes.
        return (int)(found - buffer);
    }

    internal static unsafe int LoadString(ATL.CStringT* a, uint nID)
    {
        // Looks up which loaded module holds the string id. When no module holds it, 0 is returned
        // and the string is left untouched.
        HINSTANCE__* instance = FindStringResourceInstance(nID, 0);
        if (instance == null)
        {
            return 0;
        }
        return LoadString(a, instance, nID);
    }

    /// <summary>
    /// An empty wrapper is one whose slot is zero, which is the state that the IsNull and
    /// HasInterface helpers test for.
    /// </summary>
    internal static unsafe VariableDescriptionPtr* ConstructEmpty(VariableDescriptionPtr* a)
    {
        *(int*)a = 0;
        return a;
    }

    /// <summary>
    /// Copies by reading the raw 32-bit slot of cp and handing that value to ConstructFromRaw; cp
    /// itself is only read.
    /// </summary>
    internal static unsafe VariableDescriptionPtr* ConstructCopy(VariableDescriptionPtr* a, VariableDescriptionPtr* cp)
    {
        return ConstructFromRaw(a, *(int*)cp);
    }

    /// <summary>
    /// Releasing the held interface is left to ReleasePtr, which the Destroy overloads for the
    /// wrapper types share.
    /// </summary>
    internal static unsafe void Destroy(VariableDescriptionPtr* a)
    {
        ReleasePtr(a);
    }

    /// <summary>
    /// Returns the slot without checking it, so the result can be null; use Dereference when a null
    /// should raise an error.
    /// </summary>
    internal static unsafe BASICVARDESC.IVDVariableDescription* GetInterfacePtr(VariableDescriptionPtr* a)
    {
        return (BASICVARDESC.IVDVariableDescription*)*(int*)a;
    }

    /// <summary>
    /// The Dereference overloads read the slot and raise E_POINTER when it is zero instead of
    /// returning null.
    /// </summary>
    internal static unsafe BASICVARDESC.IVDVariableDescription* Dereference(VariableDescriptionPtr* a)
    {
        BASICVARDESC.IVDVariableDescription* pointer = (BASICVARDESC.IVDVariableDescription*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe dj* ConstructEmpty(dj* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal static unsafe dj* ConstructCopy(dj* a, dj* cp)
    {
        return ConstructFromRaw(a, *(int*)cp);
    }

    internal static unsafe void Destroy(MetaInformationPtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe BASICVARDESC.IVDMetaInformation* Dereference(MetaInformationPtr* a)
    {
        BASICVARDESC.IVDMetaInformation* pointer = (BASICVARDESC.IVDMetaInformation*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    /// <summary>
    /// Unlike IsNull, this takes no flag and never raises an error; it only reports whether the
    /// slot is nonzero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasInterface(MetaInformationPtr* a)
    {
        return *(int*)a != 0;
    }

    internal static unsafe void Destroy(MetaInformationsPtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe void Destroy(bn* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe void Destroy(bo* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe void Destroy(RelatedFilePtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe void Destroy(RelatedFilesPtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe void Destroy(VariableDescriptionInfoPtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe BASICVARDESC.IVDVariableDescriptionInfo* Dereference(VariableDescriptionInfoPtr* a)
    {
        BASICVARDESC.IVDVariableDescriptionInfo* pointer = (BASICVARDESC.IVDVariableDescriptionInfo*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe void Destroy(bq* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe void Destroy(VariableDescriptionsPtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe BASICVARDESC.IVDVariableDescriptions* Dereference(VariableDescriptionsPtr* a)
    {
        BASICVARDESC.IVDVariableDescriptions* pointer = (BASICVARDESC.IVDVariableDescriptions*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe void Destroy(bp* a)
    {
        ReleasePtr(a);
    }

    /// <summary>
    /// Inequality is defined as the negation of AreEqual, so the two always agree.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreNotEqual(fe* a, fe* iCmp)
    {
        return !AreEqual(a, iCmp);
    }

    internal static unsafe CONVERTERMANAGER._IVDImportExportEvents* Dereference(ImportExportEventsPtr* a)
    {
        CONVERTERMANAGER._IVDImportExportEvents* pointer = (CONVERTERMANAGER._IVDImportExportEvents*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe BusConverter.IVDBusImportOptions* GetInterfacePtr(BusImportOptionsPtr* a)
    {
        return (BusConverter.IVDBusImportOptions*)*(int*)a;
    }

    internal static unsafe BusConverter.IVDBusImportOptions* Dereference(BusImportOptionsPtr* a)
    {
        BusConverter.IVDBusImportOptions* pointer = (BusConverter.IVDBusImportOptions*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasInterface(BusImportOptionsPtr* a)
    {
        return *(int*)a != 0;
    }

    internal static unsafe void Destroy(CollectionBasePtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe BASICVARDESC.IVDCollectionBase* Dereference(CollectionBasePtr* a)
    {
        BASICVARDESC.IVDCollectionBase* pointer = (BASICVARDESC.IVDCollectionBase*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasInterface(CollectionBasePtr* a)
    {
        return *(int*)a != 0;
    }

    /// <summary>
    /// Optional values keep the value first and a has-value byte right after it. SetValue copies
    /// the 32-bit value and then sets that byte to 1, which HasValue later reads.
    /// </summary>
    internal static unsafe OptionalAccessibility* SetValue(OptionalAccessibility* a, BASICVARDESC.vdacVDAccessibilityConstants* newVal)
    {
        *(int*)a = *(int*)newVal;
        *(sbyte*)((nint)a + 4) = 1;
        return a;
    }

    internal static unsafe OptionalMetaInformationVisibility* SetValue(OptionalMetaInformationVisibility* a, BASICVARDESC.vdmvcVDMetaInformationVisibilityConstants* newVal)
    {
        *(int*)a = *(int*)newVal;
        *(sbyte*)((nint)a + 4) = 1;
        return a;
    }

    internal static unsafe bh* SetValue(bh* a, uint* newVal)
    {
        *(int*)a = *(int*)newVal;
        *(sbyte*)((nint)a + 4) = 1;
        return a;
    }

    /// <summary>
    /// A double takes 8 bytes, so its has-value byte sits at offset 8 instead of 4.
    /// </summary>
    internal static unsafe OptionalDouble* SetValue(OptionalDouble* a, double* newVal)
    {
        *(double*)a = *newVal;
        *(sbyte*)((nint)a + 8) = 1;
        return a;
    }

    internal static unsafe ln* SetValue(ln* a, uint* newVal)
    {
        *(int*)a = *(int*)newVal;
        *(sbyte*)((nint)a + 4) = 1;
        return a;
    }

    internal static unsafe int LoadString(dsstl.UnicodeString* a, HINSTANCE__* hInst, uint nID)
    {
        // Converts the bool result to the 1 or 0 convention that the other LoadString overloads
        // return.
        return TryLoadString(a, hInst, nID) ? 1 : 0;
    }

    internal static unsafe ATL.CStringT* ConstructString(ATL.CStringT* a, char* pch, int nLength, ATL.IAtlStringMgr* pStringMgr)
    {
        ConstructString((ATL.CSimpleStringT*)a, pch, nLength, pStringMgr);
        return a;
    }

    /// <summary>
    /// A string image starts with a 16-bit character count, followed by that many characters at
    /// offset 2.
    /// </summary>
    internal static unsafe int LoadString(ATL.CStringT* a, HINSTANCE__* hInstance, uint nID)
    {
        ATL.ATLSTRINGRESOURCEIMAGE* image = FindStringResourceImage(hInstance, nID);
        if (image == null)
        {
            return 0;
        }
        int length = *(ushort*)image;
        // The source length is given explicitly, so CopyChars skips wcslen and copies exactly
        // length characters with no terminator. A 7-character entry requests a 7-character buffer
        // and copies 7.
        CopyChars(GetBuffer((ATL.CSimpleStringT*)a, length), length, (char*)((nint)image + 2), *(ushort*)image);
        // Sets the string length from the count rather than by searching for a terminator, since
        // none was copied.
        ReleaseBufferSetLength((ATL.CSimpleStringT*)a, length);
        // Returns 1 for any image that was found, including one whose count is 0.
        return 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CheckImplicitLoad(ATL.CStringT* a, void* pv)
    {
        bool loaded = false;
        // A non-null value whose bits above the low 16 are all zero is taken as a string id rather
        // than a text pointer. A value of 0x7B loads string 123, while any address of 65536 or
        // more falls through.
        if (pv != null && ((nint)pv & -65536) == 0)
        {
            LoadString(a, (uint)(ushort)(nint)pv);
            // The result reports that the value was taken as an id, not that loading succeeded; it
            // is true even when LoadString returns 0.
            loaded = true;
        }
        return loaded;
    }

    internal static unsafe MetaInformationPtr* ConstructEmpty(MetaInformationPtr* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal static unsafe MetaInformationPtr* ConstructCopy(MetaInformationPtr* a, MetaInformationPtr* cp)
    {
        return ConstructFromRaw(a, *(int*)cp);
    }

    internal static unsafe BASICVARDESC.IVDMetaInformations* Dereference(MetaInformationsPtr* a)
    {
        BASICVARDESC.IVDMetaInformations* pointer = (BASICVARDESC.IVDMetaInformations*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe RelatedFilePtr* ConstructEmpty(RelatedFilePtr* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal static unsafe RelatedFilePtr* ConstructCopy(RelatedFilePtr* a, RelatedFilePtr* cp)
    {
        return ConstructFromRaw(a, *(int*)cp);
    }

    internal static unsafe BASICVARDESC.IVDRelatedFile* GetInterfacePtr(RelatedFilePtr* a)
    {
        return (BASICVARDESC.IVDRelatedFile*)*(int*)a;
    }

    internal static unsafe BASICVARDESC.IVDRelatedFile* Dereference(RelatedFilePtr* a)
    {
        BASICVARDESC.IVDRelatedFile* pointer = (BASICVARDESC.IVDRelatedFile*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe BASICVARDESC.IVDRelatedFiles* Dereference(RelatedFilesPtr* a)
    {
        BASICVARDESC.IVDRelatedFiles* pointer = (BASICVARDESC.IVDRelatedFiles*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe BusClusterPtr* ConstructEmpty(BusClusterPtr* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal static unsafe BASICVARDESC.IVDBusCluster* GetInterfacePtr(BusClusterPtr* a)
    {
        return (BASICVARDESC.IVDBusCluster*)*(int*)a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasValue(OptionalMetaInformationVisibility* a)
    {
        return *(byte*)((nint)a + 4) != 0;
    }

    /// <summary>
    /// Reads the flag at offset 8, the byte that SetValue for a double writes.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasValue(OptionalDouble* a)
    {
        return *(byte*)((nint)a + 8) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasValue(ln* a)
    {
        return *(byte*)((nint)a + 4) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameObject(ImportExportEventsPtr* a, CONVERTERMANAGER._IVDImportExportEvents* p)
    {
        // Pointer identity is checked first as a fast path. Only when the pointers differ does
        // CompareUnknown decide, and a return of 0 from it counts as the same object.
        if ((CONVERTERMANAGER._IVDImportExportEvents*)*(int*)a == p)
        {
            return true;
        }
        return CompareUnknown(a, p) == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, VariableDescriptionsPtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, VariableDescriptionPtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreNotEqual(sbyte* _L, dsstl.UnicodeString* _R)
    {
        return !AreEqual(_L, _R);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, dc* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, MetaInformationPtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, RelatedFilePtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, BusClusterPtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(VariableDescriptionPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(MetaInformationPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(RelatedFilePtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(VariableDescriptionsPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(VariableDescriptionsPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(VariableDescriptionPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(MetaInformationPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(RelatedFilePtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    internal static unsafe void AssignAnsi(dsstl.UnicodeString* pStr, sbyte* pszSrc)
    {
        // CheckImplicitLoad gets the first chance to handle the source. The ANSI conversion below
        // runs only when CheckImplicitLoad reports that it did not handle it.
        if (!CheckImplicitLoad(pStr, pszSrc))
        {
            // strlen excludes the terminator, and SetAnsiText adds it back when converting.
            SetAnsiText(pStr, pszSrc, (int)strlen(pszSrc));
        }
    }

    internal static unsafe void SetAnsiText(dsstl.UnicodeString* a, sbyte* pszSrc, int nLen)
    {
        // Uses one more than nLen so the source terminator is converted as well; for nLen = 3,
        // four characters are converted.
        int count = nLen + 1;
        MultiByteToWideChar(0u, 0u, pszSrc, count, GetBuffer(a, (uint)nLen, true), count);
        // The length is then fixed at nLen, regardless of the terminator written into the buffer.
        ReleaseBufferSetLength(a, (uint)nLen);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(MetaInformationsPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(RelatedFilesPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    internal static unsafe int Compare(std.WideString* a, std.WideString* _Right)
    {
        uint rightLength = (uint)(*(int*)((nint)_Right + 16));
        // Lengths are read from offset 16 of each string. The whole left string, from position 0
        // for its full length, is compared against the right string's data and length.
        return Compare(a, 0u, (uint)(*(int*)((nint)a + 16)), GetWideData(_Right), rightLength);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(MetaInformationsPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(RelatedFilesPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    internal static unsafe void* DeletingDestroy(DsCImportOperationInfo* a, uint flags)
    {
        // The members are torn down first, and the memory is freed only when bit 0 of flags is
        // set. Flags 0 destroys in place and flags 1 also deletes; the same pointer is returned in
        // both cases.
        Destroy(a);
        if ((flags & 1u) != 0u)
        {
            delete(a);
        }
        return a;
    }

    internal static unsafe VariableDescriptionsPtr* ConstructCopy(VariableDescriptionsPtr* a, VariableDescriptionsPtr* cp)
    {
        return ConstructFromRaw(a, *(int*)cp);
    }

    internal static unsafe void Destroy(ImportExportOptionsPtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe void Destroy(BusImportOptionsPtr* a)
    {
        ReleasePtr(a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreNotEqual(MatchPosition* a, MatchPosition* iCmp)
    {
        return !AreEqual(a, iCmp);
    }

    internal static unsafe VariableDescriptionPtr* GetVariableDescription(MatchPosition* a)
    {
        // The variable description wrapper of a match position lives at offset 20.
        return (VariableDescriptionPtr*)((nint)a + 20);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreEqual(MatchPosition* a, MatchPosition* iCmp)
    {
        // Equality looks only at the int at offset 8 and the byte at offset 12. Other fields,
        // including the description at offset 20, are not compared, so two positions over
        // different descriptions can still be equal.
        return *(int*)((nint)a + 8) == *(int*)((nint)iCmp + 8) && *(byte*)((nint)a + 12) == *(byte*)((nint)iCmp + 12);
    }

    /// <summary>
    /// Applies the same flag rule as IsNull(p, flag), with the arguments reversed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(int @null, VariableDescriptionsPtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)p == 0;
    }

    internal static unsafe VariableDescriptionPtr* AssignFromUnknown(VariableDescriptionPtr* a, IUnknown* p)
    {
        int hr = QueryInterfaceFrom(a, p);
        // E_NOINTERFACE is tolerated and leaves the wrapper in whatever state QueryInterfaceFrom
        // set, so the caller must test for null afterwards. Every other failure HRESULT raises an
        // error.
        if (hr < 0 && hr != E_NOINTERFACE)
        {
            _com_issue_error(hr);
        }
        return a;
    }

    internal static unsafe CONVERTERMANAGER.IVDImportExportOptions* Dereference(ImportExportOptionsPtr* a)
    {
        CONVERTERMANAGER.IVDImportExportOptions* pointer = (CONVERTERMANAGER.IVDImportExportOptions*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(ImportExportOptionsPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(MessagePtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(ImportExportOptionsPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(MessagePtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    internal static unsafe void Attach(_variant_t* a, tagVARIANT* varSrc)
    {
        // The current value is cleared first, so anything it held is released before all 16 bytes
        // of the source are copied over it.
        Clear(a);
        // Setting the source to VT_EMPTY after the copy moves ownership, so only the destination
        // holds the value and clearing the source later does not release it twice.
        memcpy_s(a, 16u, varSrc, 16u);
        *(short*)varSrc = (short)VarEnum.VT_EMPTY;
    }

    internal static unsafe void Destroy(DsCCommonBusDataMessage* a)
    {
        // The message wrapper is the first field of the common message, so the object itself can
        // be treated as its wrapper pointer, which GetMessagePtr also relies on.
        ReleasePtr((MessagePtr*)a);
    }

    internal static unsafe MessagePtr* GetMessagePtr(DsCCommonBusDataMessage* a)
    {
        return (MessagePtr*)a;
    }

    internal static unsafe BASICVARDESC.IVDBusController* Dereference(BusControllerPtr* a)
    {
        BASICVARDESC.IVDBusController* pointer = (BASICVARDESC.IVDBusController*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe void Destroy(BusConnectorPtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe BASICVARDESC.IVDBusConnector* Dereference(BusConnectorPtr* a)
    {
        BASICVARDESC.IVDBusConnector* pointer = (BASICVARDESC.IVDBusConnector*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe BASICVARDESC.IVDBusConnector* GetInterfacePtr(BusConnectorPtr* a)
    {
        return (BASICVARDESC.IVDBusConnector*)*(int*)a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, BusConnectorPtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(BusConnectorPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(BusConnectorPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    /// <summary>
    /// As in the signed 64-bit overload, the unsigned value is stored bit for bit through a signed
    /// cast.
    /// </summary>
    internal static unsafe _variant_t* ConstructVariant(_variant_t* a, ulong ui8Src)
    {
        *(short*)a = (short)VarEnum.VT_UI8;
        *(long*)((nint)a + 8) = (long)ui8Src;
        return a;
    }

    internal static unsafe BASICVARDESC.IVDBusNetworkNode* Dereference(BusNetworkNodePtr* a)
    {
        BASICVARDESC.IVDBusNetworkNode* pointer = (BASICVARDESC.IVDBusNetworkNode*)*(int*)a;
        if (pointer == null)
        {
            _com_issue_error(E_POINTER);
        }
        return pointer;
    }

    internal static unsafe void Destroy(BusControllerPtr* a)
    {
        ReleasePtr(a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasInterface(BusControllerPtr* a)
    {
        return *(int*)a != 0;
    }

    internal static unsafe BASICVARDESC.IVDBusController* GetInterfacePtr(BusControllerPtr* a)
    {
        return (BASICVARDESC.IVDBusController*)*(int*)a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, BusControllerPtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(BusControllerPtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(BusControllerPtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    internal static unsafe void Destroy(BusNetworkNodePtr* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe BASICVARDESC.IVDBusNetworkNode* GetInterfacePtr(BusNetworkNodePtr* a)
    {
        return (BASICVARDESC.IVDBusNetworkNode*)*(int*)a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(int @null, BusNetworkNodePtr* p)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return IsNotNull(p, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(BusNetworkNodePtr* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(BusNetworkNodePtr* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsZero(ds_double_isnull* a, double* _D)
    {
        // The left side scales the value by a tiny factor, so for any nonzero finite input it is
        // below the magnitude and the result is false. For 0 the test 0 < 0 fails, so the result
        // is true, and a NaN input also makes the comparison false and returns true.
        return !(fabs(*_D * 2.220446049250313e-16) < fabs(0d - *_D));
    }

    /// <summary>
    /// Returns 0 when the two values are within tolerance, 1 when the first is larger, -1 when it
    /// is smaller, and -2 when either value is NaN.
    /// </summary>
    internal static unsafe int CompareDoubles(ds_double_compare* a, double* _V1, double* _V2)
    {
        if (_isnan(*_V1) == 0 && _isnan(*_V2) == 0)
        {
            double tolerance;
            double difference = *_V1 - *_V2;
            // A nonzero first byte of the comparer selects the much smaller tolerance. Comparing
            // 1.0 with 1.0 + 1e-10 gives -1 with that tolerance and 0 with the larger one.
            if (*(byte*)a != 0)
            {
                tolerance = 2.220446049250313e-16;
            }
            else
            {
                tolerance = 1.1920928955078125e-07;
            }
            // The tolerance is absolute, not relative, so large magnitudes almost never compare
            // equal unless they are bit-identical. For example, 1e10 and 1e10 + 1 give -1 under
            // both tolerances.
            if (fabs(difference) < tolerance)
            {
                return 0;
            }
            if (difference > 0d)
            {
                return 1;
            }
            return -1;
        }
        // Because -2 lies outside the three ordering results, a NaN comparison can be told apart
        // from a real order.
        return -2;
    }

    internal static unsafe void Destroy(eb* a)
    {
        ReleasePtr(a);
    }

    internal static unsafe void Destroy(eg* a)
    {
        ReleasePtr(a);
    }
}
