// Stand-in for the COM object runtime. An object is a native-heap block: its reference count at
// offset 0, the number of interface ids it answers at 4, and those ids (16 bytes each) from 8.
// An interface type's id is typeof(T).GUID; every object also answers IUnknown. No vtables.
// A tear-off is a second pointer to an object: its own block and count, -1 at offset 4 and the
// object, on which it holds a reference, at 8; it answers queries as the object does.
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

    internal static unsafe IUnknown* CreateTearOff(IUnknown* owner)
    {
        byte* block = (byte*)@new(12);
        *(int*)block = 1;
        *(int*)(block + 4) = -1;
        *(int*)(block + 8) = (int)owner;
        AddRef(owner);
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
            if (*(int*)((byte*)unknown + 4) == -1)
            {
                Release((void*)*(int*)((byte*)unknown + 8));
            }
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
        if (*(int*)((byte*)unknown + 4) == -1)
        {
            return QueryInterface((void*)*(int*)((byte*)unknown + 8), iid, ppv);
        }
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
