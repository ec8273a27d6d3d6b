// Stand-in for the C runtime's heap (operator new, operator delete, free). The module keeps
// pointers in 4-byte slots, so every block comes from one region mapped below 2 GB. Blocks are
// handed out zeroed; a freed block is reused for the next request of the same size.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    private const int HeaderSize = 8;
    private const long RegionSize = 256L << 20;
    private static readonly object s_heapLock = new object();
    private static readonly Dictionary<int, Stack<long>> s_freeBlocks = new Dictionary<int, Stack<long>>();
    private static long s_heapNext;
    private static long s_heapEnd;

    [DllImport("libc", EntryPoint = "mmap", SetLastError = true)]
    private static extern nint mmap(nint addr, nuint length, int prot, int flags, int fd, nint offset);

    [DllImport("libc", EntryPoint = "munmap")]
    private static extern int munmap(nint addr, nuint length);

    private static void MapRegion()
    {
        const int PROT_READ_WRITE = 3, MAP_PRIVATE_ANONYMOUS_NORESERVE = 0x02 | 0x20 | 0x4000, MAP_FIXED_NOREPLACE = 0x100000;
        for (long hint = 0x10000000; hint + RegionSize <= 0x80000000L; hint += RegionSize)
        {
            nint p = mmap((nint)hint, (nuint)RegionSize, PROT_READ_WRITE, MAP_PRIVATE_ANONYMOUS_NORESERVE | MAP_FIXED_NOREPLACE, -1, 0);
            if (p == -1)
            {
                continue;
            }
            if (p == hint)
            {
                s_heapNext = p;
                s_heapEnd = p + RegionSize;
                return;
            }
            munmap(p, (nuint)RegionSize);
        }
        throw new OutOfMemoryException("no memory region below 2 GB could be mapped for the native heap");
    }

    /// <summary>
    /// operator new: a zeroed block of at least size bytes, or null when the region is used up.
    /// </summary>
    internal static unsafe void* @new(uint size)
    {
        int rounded = (int)((Math.Max(size, 1u) + 7u) & ~7u);
        lock (s_heapLock)
        {
            if (s_heapEnd == 0)
            {
                MapRegion();
            }
            long block;
            if (s_freeBlocks.TryGetValue(rounded, out Stack<long> free) && free.Count > 0)
            {
                block = free.Pop();
            }
            else
            {
                if (s_heapEnd - s_heapNext < HeaderSize + rounded)
                {
                    return null;
                }
                block = s_heapNext;
                s_heapNext += HeaderSize + rounded;
            }
            *(int*)block = rounded;
            *(int*)(block + 4) = 1;
            new Span<byte>((void*)(block + HeaderSize), rounded).Clear();
            return (void*)(block + HeaderSize);
        }
    }

    /// <summary>
    /// operator delete: returns the block for reuse; null is ignored.
    /// </summary>
    internal static unsafe void delete(void* p)
    {
        if (p == null)
        {
            return;
        }
        lock (s_heapLock)
        {
            long block = (long)p - HeaderSize;
            if (*(int*)(block + 4) == 1)
            {
                *(int*)(block + 4) = 0;
                int size = *(int*)block;
                if (!s_freeBlocks.TryGetValue(size, out Stack<long> free))
                {
                    s_freeBlocks[size] = free = new Stack<long>();
                }
                free.Push(block);
            }
        }
    }

    /// <summary>
    /// Placement delete: the storage belongs to the caller, so nothing is freed.
    /// </summary>
    internal static unsafe void delete(void* p, void* place)
    {
    }

    internal static unsafe void free(void* p)
    {
        delete(p);
    }

    /// <summary>
    /// True while a block handed out by @new has not been freed.
    /// </summary>
    internal static unsafe bool IsAllocated(void* p)
    {
        lock (s_heapLock)
        {
            return *(int*)((long)p - HeaderSize + 4) == 1;
        }
    }
}
