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

    internal static unsafe br* dfc(br* a, int p) { throw new NotImplementedException(); }
    internal static unsafe dj* dff(dj* a, int p) { throw new NotImplementedException(); }
    internal static unsafe ed* dgu(ed* a, int p) { throw new NotImplementedException(); }
    internal static unsafe ei* dgv(ei* a, int p) { throw new NotImplementedException(); }
    internal static unsafe cd* dmq(cd* a, int p) { throw new NotImplementedException(); }
    internal static unsafe int dnh(br* a, IUnknown* p) { throw new NotImplementedException(); }
    internal static unsafe int dil(ff* a, CONVERTERMANAGER._IVDImportExportEvents* p) { throw new NotImplementedException(); }
    internal static unsafe int QueryInterfaceFrom(ImportConverterPtr* ptr, DsCVDImportConverter* p) { throw new NotImplementedException(); }
    internal static unsafe bool PtrEqualsNull(UnknownObjectPtr* ptr, int @null) { throw new NotImplementedException(); }
    internal static unsafe bool PtrNotEqualsNull(UnknownObjectPtr* ptr, int @null) { throw new NotImplementedException(); }
    internal static unsafe bool PtrEqualsNull(ImportExportOptionsPtr* ptr, int @null) { throw new NotImplementedException(); }
    internal static unsafe bool PtrNotEqualsNull(ImportExportOptionsPtr* ptr, int @null) { throw new NotImplementedException(); }
    internal static unsafe bool IsNotNull(dc* a, int @null) { throw new NotImplementedException(); }
    internal static unsafe void bxw(_variant_t* a) { throw new NotImplementedException(); }
    internal static unsafe void dmc(DsCImportOperationInfo* a) { throw new NotImplementedException(); }
    internal static unsafe void fio(uint handle) { throw new NotImplementedException(); }
}
