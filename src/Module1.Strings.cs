using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Finds string id % 16 in a string-table block: 16 entries, each a 16-bit count and that many
    /// UTF-16 units. An entry with no characters, or one past the block, gives null.
    /// </summary>
    internal static unsafe ATL.ATLSTRINGRESOURCEIMAGE* GetStringResourceImage(HINSTANCE__* hInstance, HRSRC__* hResource, uint id)
    {
        byte* image = (byte*)LoadResource(hInstance, hResource);
        byte* end = image + SizeofResource(hInstance, hResource);
        for (uint index = id & 15u; index > 0u && image < end; index--)
        {
            image += 2 + *(ushort*)image * 2;
        }
        if (image >= end || *(ushort*)image == 0)
        {
            return null;
        }
        return (ATL.ATLSTRINGRESOURCEIMAGE*)image;
    }

    /// <summary>
    /// The first loaded module whose string table holds the id in that language, or null.
    /// </summary>
    internal static unsafe HINSTANCE__* FindStringResourceInstance(uint id, ushort wLanguage)
    {
        HINSTANCE__* instance;
        for (int index = 0; (instance = GetResourceInstance(index)) != null; index++)
        {
            if (FindStringResourceImage(instance, id, wLanguage) != null)
            {
                return instance;
            }
        }
        return null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryLoadString(dsstl.UnicodeString* a, HINSTANCE__* hInst, uint nID)
    {
        ATL.ATLSTRINGRESOURCEIMAGE* image = FindStringResourceImage(hInst, nID);
        if (image == null)
        {
            return false;
        }
        int length = *(ushort*)image;
        CopyChars(GetBuffer(a, (uint)length, false), length, (char*)((nint)image + 2), length);
        ReleaseBufferSetLength(a, (uint)length);
        return true;
    }

    internal static unsafe int LoadString(dsstl.UnicodeString* a, uint nID)
    {
        HINSTANCE__* instance = FindStringResourceInstance(nID, 0);
        if (instance == null)
        {
            return 0;
        }
        return LoadString(a, instance, nID);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CheckImplicitLoad(dsstl.UnicodeString* a, void* pv)
    {
        bool loaded = false;
        if (pv != null && ((nint)pv & -65536) == 0)
        {
            LoadString(a, (uint)(ushort)(nint)pv);
            loaded = true;
        }
        return loaded;
    }

    // A CString's characters sit in a heap block after two ints, the length and the capacity (both
    // in characters, the terminator not counted); the CString holds a pointer to the characters.
    // A zeroed 4-byte slot (a null pointer) is an empty string without a block.

    internal static unsafe void ConstructString(ATL.CSimpleStringT* a, char* pch, int nLength, ATL.IAtlStringMgr* pStringMgr)
    {
        *(int*)a = 0;
        memcpy(GetBuffer(a, nLength), pch, (uint)(nLength * 2));
        ReleaseBufferSetLength(a, nLength);
    }

    internal static unsafe void Assign(ATL.CSimpleStringT* a, ATL.CSimpleStringT* strSrc)
    {
        int length = *(int*)strSrc == 0 ? 0 : *(int*)(*(int*)strSrc - 8);
        char* buffer = GetBuffer(a, length);
        memmove(buffer, (void*)*(int*)strSrc, (uint)(length * 2));
        ReleaseBufferSetLength(a, length);
    }

    /// <summary>
    /// A buffer of at least nMinBufferLength characters (and a terminator), keeping the text.
    /// </summary>
    internal static unsafe char* GetBuffer(ATL.CSimpleStringT* a, int nMinBufferLength)
    {
        char* chars = (char*)*(int*)a;
        if (chars == null || *(int*)((nint)chars - 4) < nMinBufferLength)
        {
            byte* block = (byte*)@new((uint)(8 + (nMinBufferLength + 1) * 2));
            *(int*)((nint)block + 4) = nMinBufferLength;
            if (chars != null)
            {
                *(int*)block = *(int*)((nint)chars - 8);
                memcpy(block + 8, chars, (uint)((*(int*)block + 1) * 2));
                delete((void*)((nint)chars - 8));
            }
            chars = (char*)((nint)block + 8);
            *(int*)a = (int)chars;
        }
        return chars;
    }

    internal static unsafe void ReleaseBufferSetLength(ATL.CSimpleStringT* a, int nNewLength)
    {
        char* chars = (char*)*(int*)a;
        *(int*)((nint)chars - 8) = nNewLength;
        chars[nNewLength] = '\0';
    }

    /// <summary>
    /// The characters of a wide string: the 16-byte inline buffer while the capacity at offset 20
    /// is below 8, else the heap buffer whose pointer sits in the first 4 bytes.
    /// </summary>
    internal static unsafe char* GetWideData(std.WideString* a)
    {
        if (*(uint*)((nint)a + 20) < 8u)
        {
            return (char*)a;
        }
        return (char*)*(int*)a;
    }

    /// <summary>
    /// Frees a heap buffer the wide string owns and leaves it empty in its inline buffer.
    /// </summary>
    internal static unsafe void TidyWideString(std.WideString* a)
    {
        if (*(uint*)((nint)a + 20) >= 8u)
        {
            delete((void*)*(int*)a);
        }
        *(int*)((nint)a + 20) = 7;
        *(int*)((nint)a + 16) = 0;
        *(char*)a = '\0';
    }

    /// <summary>
    /// A buffer of at least nLength characters (and a terminator); without bKeepText the string is
    /// emptied first, so nothing is copied.
    /// </summary>
    internal static unsafe char* GetBuffer(dsstl.UnicodeString* a, uint nLength, [MarshalAs(UnmanagedType.U1)] bool bKeepText)
    {
        if (!bKeepText)
        {
            ReleaseBufferSetLength(a, 0u);
        }
        ReserveWide((std.WideString*)a, nLength);
        return GetWideData((std.WideString*)a);
    }

    internal static unsafe void ReleaseBufferSetLength(dsstl.UnicodeString* a, uint nLength)
    {
        *(int*)((nint)a + 16) = (int)nLength;
        GetWideData((std.WideString*)a)[nLength] = '\0';
    }

  /// <summary>
  /// Grows the capacity to newCapacity characters (and a terminator), keeping the text. The inline
  /// buffer holds up to 7; beyond that the text moves to a heap buffer.
  /// </summary>
  internal static unsafe void ReserveWide(std.WideString* a, uint newCapacity)
  {
    uint capacity = *(uint*) ((byte*) a + 20);
    if (newCapacity < 8U || newCapacity <= capacity)
      return;
    char* buffer = (char*) @new((newCapacity + 1U) * 2U);
    memcpy(buffer, GetWideData(a), (uint) (*(int*) ((byte*) a + 16) + 1) * 2U);
    if (capacity >= 8U)
      delete((void*) *(int*) a);
    *(int*) a = (int) buffer;
    *(uint*) ((byte*) a + 20) = newCapacity;
  }

    /// <summary>
    /// Compares count characters of the string from pos (fewer where it ends first) with length
    /// characters at ptr: -1, 0 or 1, a shorter equal beginning ordering first.
    /// </summary>
    internal static unsafe int Compare(std.WideString* a, uint pos, uint count, char* ptr, uint length)
    {
        uint size = (uint)(*(int*)((nint)a + 16));
        if (count > size - pos)
        {
            count = size - pos;
        }
        char* chars = GetWideData((std.WideString*)a) + pos;
        for (uint i = 0u; i < count && i < length; i++)
        {
            if (chars[i] != ptr[i])
            {
                return chars[i] < ptr[i] ? -1 : 1;
            }
        }
        return count < length ? -1 : (count > length ? 1 : 0);
    }

    /// <summary>
    /// True when the narrow string, each byte taken as one UTF-16 unit (code page 0), equals the
    /// wide string.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreEqual(sbyte* left, dsstl.UnicodeString* right)
    {
        uint length = (uint)(*(int*)((nint)right + 16));
        char* chars = GetWideData((std.WideString*)right);
        if (strlen(left) != length)
        {
            return false;
        }
        for (uint i = 0u; i < length; i++)
        {
            if ((char)(byte)left[i] != chars[i])
            {
                return false;
            }
        }
        return true;
    }

  /// <summary>
  /// Leaves the narrow string empty in its inline buffer (capacity 15); when built, a heap buffer
  /// it owns is freed first.
  /// </summary>
  internal static unsafe void TidyString(std.NarrowString* text, [MarshalAs(UnmanagedType.U1)] bool built, uint newSize)
  {
    if (built && (uint) *(int*) ((byte*) text + 20) >= 16U)
      delete((void*) *(int*) text);
    *(int*) ((byte*) text + 20) = 15;
    *(int*) ((byte*) text + 16) = (int) newSize;
    *((sbyte*) text + newSize) = 0;
  }

  /// <summary>
  /// Replaces the text with count bytes from ptr; more than the capacity holds moves it to a new
  /// heap buffer.
  /// </summary>
  internal static unsafe std.NarrowString* AssignString(std.NarrowString* text, sbyte* ptr, uint count)
  {
    uint capacity = (uint) *(int*) ((byte*) text + 20);
    if (count >= 16U && count > capacity)
    {
      sbyte* buffer = (sbyte*) @new(count + 1U);
      if (capacity >= 16U)
        delete((void*) *(int*) text);
      *(int*) text = (int) buffer;
      *(int*) ((byte*) text + 20) = (int) count;
    }
    sbyte* chars = GetCString(text);
    memcpy(chars, ptr, count);
    chars[count] = 0;
    *(int*) ((byte*) text + 16) = (int) count;
    return text;
  }

  /// <summary>
  /// The narrow string's characters: the inline buffer while the capacity is below 16, else the
  /// heap buffer.
  /// </summary>
  internal static unsafe sbyte* GetCString(std.NarrowString* text)
  {
    if ((uint) *(int*) ((byte*) text + 20) < 16U)
      return (sbyte*) text;
    return (sbyte*) *(int*) text;
  }

    /// <summary>
    /// Sets the progress (the count at offset 8: the value itself, or the value added to it) and
    /// appends an entry to the info list at offset 40 with that progress, a reference to the
    /// variable description and a copy of the text. An entry: next at 0, progress at 4, the
    /// description at 8, the text (a dsstl.UnicodeString) at 12; 40 bytes.
    /// </summary>
    internal static unsafe void UpdateProgress(VdCConversionInformationHandler* a, VariableDescriptionPtr* rspiVariableDescription, uint ulProgressValue, dsstl.UnicodeString* text, [MarshalAs(UnmanagedType.U1)] bool bIsAbsoluteProgressValue)
    {
        if (bIsAbsoluteProgressValue)
        {
            *(uint*)((nint)a + 8) = ulProgressValue;
        }
        else
        {
            *(uint*)((nint)a + 8) += ulProgressValue;
        }
        byte* entry = (byte*)@new(40u);
        *(int*)((nint)entry + 4) = *(int*)((nint)a + 8);
        void* description = (void*)*(int*)rspiVariableDescription;
        *(int*)((nint)entry + 8) = (int)description;
        if (description != null)
        {
            AddRef(description);
        }
        dsstl.UnicodeString* copy = (dsstl.UnicodeString*)((nint)entry + 12);
        uint length = (uint)(*(int*)((nint)text + 16));
        memcpy(GetBuffer(copy, length, false), GetWideData((std.WideString*)text), length * 2u);
        ReleaseBufferSetLength(copy, length);
        int* link = (int*)((nint)a + 40);
        while (*link != 0)
        {
            link = (int*)*link;
        }
        *link = (int)entry;
    }

  /// <summary>
  /// Frees every entry of the info list with the reference and the text it owns, and leaves the
  /// list empty.
  /// </summary>
  internal static unsafe void ClearInfoList(std.InfoList* list)
  {
    byte* entry = (byte*) *(int*) list;
    while (entry != null)
    {
      byte* next = (byte*) *(int*) entry;
      ReleasePtr(entry + 8);
      TidyWideString((std.WideString*) (entry + 12));
      delete(entry);
      entry = next;
    }
    *(int*) list = 0;
  }
}
