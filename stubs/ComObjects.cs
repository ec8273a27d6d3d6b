// Stand-in for the COM object runtime. An object is a native-heap block: its reference count at
// offset 0, the number of interface ids it answers at 4, and those ids (16 bytes each) from 8.
// An interface type's id is typeof(T).GUID; every object also answers IUnknown. No vtables.
using System;

internal partial class Module1
{
    internal static unsafe IUnknown* CreateComObject(params Guid[] interfaceIds)
    {
        byte* block = (byte*)@new((uint)(8 + 16 * interfaceIds.Length));
        *(int*)block = 1;
        *(int*)(block + 4) = interfaceIds.Length;
        for (int i = 0; i < interfaceIds.Length; i++)
        {
            *(Guid*)(block + 8 + 16 * i) = interfaceIds[i];
        }
        return (IUnknown*)block;
    }

    internal static unsafe uint AddRef(void* unknown)
    {
        return (uint)++*(int*)unknown;
    }

    /// <summary>
    /// Drops one reference; the last one frees the object.
    /// </summary>
    internal static unsafe uint Release(void* unknown)
    {
        int count = --*(int*)unknown;
        if (count == 0)
        {
            delete(unknown);
        }
        return (uint)count;
    }

    /// <summary>
    /// S_OK with a new reference in the 4-byte slot ppv when the object answers iid, else
    /// E_NOINTERFACE with null there.
    /// </summary>
    internal static unsafe int QueryInterface(void* unknown, Guid iid, void* ppv)
    {
        bool answers = iid == typeof(IUnknown).GUID;
        for (int i = 0; !answers && i < *(int*)((byte*)unknown + 4); i++)
        {
            answers = *(Guid*)((byte*)unknown + 8 + 16 * i) == iid;
        }
        if (!answers)
        {
            *(int*)ppv = 0;
            return E_NOINTERFACE;
        }
        AddRef(unknown);
        *(int*)ppv = (int)unknown;
        return 0;
    }
}
