using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
  /// <summary>
  /// Releases the interface held in the wrapper's first slot, if any. Every wrapper type uses this
  /// one form.
  /// </summary>
  internal static unsafe void ReleasePtr(void* ptr)
  {
    void* pointer = (void*) *(int*) ptr;
    if (pointer != null)
      Release(pointer);
  }

  /// <summary>
  /// Adds a reference to the interface held in the item, if any.
  /// </summary>
  internal static unsafe void AddRefItem(ItemPtr* item)
  {
    void* pointer = (void*) *(int*) item;
    if (pointer != null)
      AddRef(pointer);
  }

  /// <summary>
  /// Assigns a raw interface pointer: the new one gets a reference before the old one is released,
  /// so assigning the same pointer again keeps it alive.
  /// </summary>
  internal static unsafe T* AssignPtr<T>(T* ptr, int p) where T : unmanaged
  {
    if (p != 0)
      AddRef((void*) p);
    ReleasePtr(ptr);
    *(int*) ptr = p;
    return ptr;
  }

  /// <summary>
  /// Copy construction from a raw interface pointer: the wrapper stores it and adds a reference.
  /// </summary>
  internal static unsafe T* ConstructFromRaw<T>(T* ptr, int p) where T : unmanaged
  {
    *(int*) ptr = p;
    AddRefItem((ItemPtr*) ptr);
    return ptr;
  }

    /// <summary>
    /// Queries p for the wrapper's interface, releases what the wrapper held and stores the result,
    /// which is null when the query fails. A null p answers E_NOINTERFACE, as a failed query does.
    /// </summary>
    internal static unsafe int QueryInterfaceFrom(VariableDescriptionPtr* a, IUnknown* p)
    {
        int result = 0;
        int hr = E_NOINTERFACE;
        if (p != null)
        {
            hr = QueryInterface(p, typeof(BASICVARDESC.IVDVariableDescription).GUID, &result);
        }
        ReleasePtr(a);
        *(int*)a = result;
        return hr;
    }

    /// <summary>
    /// Compares the objects behind the wrapper and p by their IUnknown, which is one pointer per
    /// object however it is reached: 0 for the same object. An empty side counts as null.
    /// </summary>
    internal static unsafe int CompareUnknown(ImportExportEventsPtr* a, CONVERTERMANAGER._IVDImportExportEvents* p)
    {
        return GetIdentity((void*)*(int*)a) - GetIdentity(p);
    }

    private static unsafe int GetIdentity(void* p)
    {
        int unknown = 0;
        if (p != null)
        {
            // The wrapper or caller keeps the object alive, so the query's reference is dropped at once.
            QueryInterface(p, typeof(IUnknown).GUID, &unknown);
            Release((void*)unknown);
        }
        return unknown;
    }

  /// <summary>
  /// Queries the converter for the interface the wrapper holds. No interface type is declared for
  /// it, so the wrapper type's own id, typeof(ImportConverterPtr).GUID, stands for it. A null
  /// converter leaves the wrapper null and answers E_NOINTERFACE.
  /// </summary>
  internal static unsafe int QueryInterfaceFrom(ImportConverterPtr* ptr, DsCVDImportConverter* p)
  {
    return p == null ? E_NOINTERFACE : QueryInterface(p, typeof(ImportConverterPtr).GUID, ptr);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrNotEqualsNull(UnknownObjectPtr* ptr, int @null)
  {
    return !PtrEqualsNull(ptr, @null);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrEqualsNull(UnknownObjectPtr* ptr, int @null)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return *(int*) ptr == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrNotEqualsNull(ImportExportOptionsPtr* ptr, int @null)
  {
    return IsNotNull(ptr, @null);
  }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotNull(dc* a, int @null)
    {
        return !IsNull(a, @null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNull(dc* a, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(E_POINTER);
        }
        return *(int*)a == 0;
    }

    internal static unsafe void Clear(_variant_t* a)
    {
        int hr = VariantClear((tagVARIANT*)a);
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    /// <summary>
    /// Destroys the members in the reverse of their order: the second descriptions, the second
    /// text, the import options, the first descriptions and the first text.
    /// </summary>
    internal static unsafe void Destroy(DsCImportOperationInfo* a)
    {
        Destroy(GetSecondDescriptions(a));
        TidyWideString((std.WideString*)GetSecondText(a));
        Destroy(GetImportOptions(a));
        Destroy(GetFirstDescriptions(a));
        TidyWideString((std.WideString*)GetFirstText(a));
    }

    /// <summary>
    /// The version info's handle is a native heap block that it owns.
    /// </summary>
    internal static unsafe void ReleaseHandle(uint handle)
    {
        free((void*)handle);
    }
}
