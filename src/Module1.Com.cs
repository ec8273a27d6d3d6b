using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe void ReleasePtr(void* a) { throw new NotImplementedException(); }
    internal static unsafe void AddRefItem(ItemPtr* a) { throw new NotImplementedException(); }
    internal static unsafe br* dfc(br* a, int p) { throw new NotImplementedException(); }
    internal static unsafe dj* dff(dj* a, int p) { throw new NotImplementedException(); }
    internal static unsafe ed* dgu(ed* a, int p) { throw new NotImplementedException(); }
    internal static unsafe ei* dgv(ei* a, int p) { throw new NotImplementedException(); }
    internal static unsafe cd* dmq(cd* a, int p) { throw new NotImplementedException(); }
    internal static unsafe TypedefPtr* AssignPtr(TypedefPtr* ptr, int p) { throw new NotImplementedException(); }
    internal static unsafe ImportConverterPtr* AssignPtr(ImportConverterPtr* ptr, int p) { throw new NotImplementedException(); }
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
