using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe ATL.ATLSTRINGRESOURCEIMAGE* czy(HINSTANCE__* hInstance, HRSRC__* hResource, uint id) { throw new NotImplementedException(); }
    internal static unsafe HINSTANCE__* daa(uint id, ushort wLanguage) { throw new NotImplementedException(); }
    internal static unsafe bool cln(dsstl.bf* a, HINSTANCE__* hInst, uint nID) { throw new NotImplementedException(); }
    internal static unsafe int ddf(dsstl.bf* a, uint nID) { throw new NotImplementedException(); }
    internal static unsafe bool ctm(dsstl.bf* a, void* pv) { throw new NotImplementedException(); }
    internal static unsafe void cgo(ATL.ds* a, char* pch, int nLength, ATL.IAtlStringMgr* pStringMgr) { throw new NotImplementedException(); }
    internal static unsafe void cgq(ATL.ds* a, ATL.ds* strSrc) { throw new NotImplementedException(); }
    internal static unsafe char* cgs(ATL.ds* a, int nMinBufferLength) { throw new NotImplementedException(); }
    internal static unsafe void cgt(ATL.ds* a, int nNewLength) { throw new NotImplementedException(); }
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

    internal static unsafe char* cdf(dsstl.bf* a, uint nLength, bool bKeepText) { throw new NotImplementedException(); }
    internal static unsafe void cdg(dsstl.bf* a, uint nLength) { throw new NotImplementedException(); }
    internal static unsafe void ReserveWide(std.WideString* a, uint newCapacity) { throw new NotImplementedException(); }
    internal static unsafe int dji(std.cz* a, uint pos, uint count, char* ptr, uint length) { throw new NotImplementedException(); }
    internal static unsafe bool diw(sbyte* left, dsstl.bf* right) { throw new NotImplementedException(); }
    internal static unsafe void TidyString(std.NarrowString* text, bool built, uint newSize) { throw new NotImplementedException(); }
    internal static unsafe std.NarrowString* AssignString(std.NarrowString* text, sbyte* ptr, uint count) { throw new NotImplementedException(); }
    internal static unsafe sbyte* GetCString(std.NarrowString* text) { throw new NotImplementedException(); }
    internal static unsafe void dcu(VdCConversionInformationHandler* a, br* rspiVariableDescription, uint ulProgressValue, dsstl.bf* text, bool bIsAbsoluteProgressValue) { throw new NotImplementedException(); }
    internal static unsafe void ClearInfoList(std.InfoList* list) { throw new NotImplementedException(); }
    internal static unsafe HRSRC__* FindResourceW(HINSTANCE__* hModule, ushort name, ushort type) { throw new NotImplementedException(); }
    internal static unsafe HRSRC__* FindResourceExW(HINSTANCE__* hModule, ushort type, ushort name, ushort wLanguage) { throw new NotImplementedException(); }
    internal static unsafe int MultiByteToWideChar(uint codePage, uint flags, sbyte* src, int srcLength, char* dest, int destLength) { throw new NotImplementedException(); }
    internal static unsafe int WideCharToMultiByte(uint codePage, uint flags, char* src, int srcLength, sbyte* dest, int destLength, sbyte* defaultChar, int* usedDefaultChar) { throw new NotImplementedException(); }
    internal static unsafe char* ConvertStringToBSTR(sbyte* s) { throw new NotImplementedException(); }
    internal static unsafe sbyte* ConvertBSTRToString(int bstr) { throw new NotImplementedException(); }
    internal static unsafe sbyte* GetCharString(_bstr_t* bstr) { throw new NotImplementedException(); }
    internal static unsafe void ReleaseBstr(_bstr_t* bstr) { throw new NotImplementedException(); }
}
