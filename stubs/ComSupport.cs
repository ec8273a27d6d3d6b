// Stand-in for the COM support library and OLE automation: _com_issue_error raises an HRESULT,
// and BSTRs live on the native heap (a 4-byte byte count, then the UTF-16 characters and a
// terminator; the BSTR points at the characters).
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static void _com_issue_error(int hr)
    {
        throw new COMException(null, hr);
    }

    internal static unsafe char* SysAllocStringLen(char* s, uint length)
    {
        byte* block = (byte*)@new(4u + (length + 1u) * 2u);
        if (block == null)
        {
            return null;
        }
        *(uint*)block = length * 2u;
        char* bstr = (char*)(block + 4);
        if (s != null)
        {
            memcpy(bstr, s, length * 2u);
        }
        return bstr;
    }

    internal static unsafe void SysFreeString(char* bstr)
    {
        if (bstr != null)
        {
            delete((byte*)bstr - 4);
        }
    }

    /// <summary>
    /// Releases what the VARIANT owns (an interface or a BSTR) and leaves it VT_EMPTY.
    /// </summary>
    internal static unsafe int VariantClear(tagVARIANT* variant)
    {
        VarEnum type = (VarEnum)(*(ushort*)variant);
        void* value = (void*)*(int*)((byte*)variant + 8);
        if ((type == VarEnum.VT_UNKNOWN || type == VarEnum.VT_DISPATCH) && value != null)
        {
            Release(value);
        }
        else if (type == VarEnum.VT_BSTR)
        {
            SysFreeString((char*)value);
        }
        *(ushort*)variant = (ushort)VarEnum.VT_EMPTY;
        return 0;
    }
}
