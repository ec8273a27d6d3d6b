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

    /// <summary>
    /// A new BSTR holding the narrow string converted through code page 0; null gives null.
    /// </summary>
    internal static unsafe char* ConvertStringToBSTR(sbyte* s)
    {
        if (s == null)
        {
            return null;
        }
        int count = MultiByteToWideChar(0u, 0u, s, -1, null, 0);
        char* bstr = SysAllocStringLen(null, (uint)(count - 1));
        MultiByteToWideChar(0u, 0u, s, -1, bstr, count);
        return bstr;
    }

    /// <summary>
    /// A new narrow string (from operator new) converted from the BSTR in the 4-byte slot value
    /// through code page 0; null gives null.
    /// </summary>
    internal static unsafe sbyte* ConvertBSTRToString(int bstr)
    {
        if (bstr == 0)
        {
            return null;
        }
        int count = (int)(*(uint*)(bstr - 4) / 2u) + 1;
        sbyte* s = (sbyte*)@new((uint)count);
        WideCharToMultiByte(0u, 0u, (char*)bstr, count, s, count, null, null);
        return s;
    }

    /// <summary>
    /// _bstr_t's narrow text: made once from the BSTR and kept in its data; null when it holds no data.
    /// </summary>
    internal static unsafe sbyte* GetCharString(_bstr_t* bstr)
    {
        _bstr_t.Data_t* data = (_bstr_t.Data_t*)*(int*)bstr;
        return data != null ? GetDataString(data) : null;
    }

    /// <summary>
    /// _bstr_t drops its data: the last reference frees the BSTR, the narrow copy and the data.
    /// </summary>
    internal static unsafe void ReleaseBstr(_bstr_t* bstr)
    {
        byte* data = (byte*)*(int*)bstr;
        if (data == null)
        {
            return;
        }
        if (--*(int*)(data + 8) == 0)
        {
            SysFreeString((char*)*(int*)data);
            delete((void*)*(int*)(data + 4));
            delete(data);
        }
        *(int*)bstr = 0;
    }
}
