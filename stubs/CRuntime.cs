// Stand-in for the C runtime's string, memory and floating-point functions, and for the C++/CLI
// module load state with its starting values. The heap is in NativeHeap.cs.
using System;

internal partial class Module1
{
    private const int EINVAL = 22;
    private const int ERANGE = 34;

    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state = __enative_startup_state.__uninitialized;
    internal static bool PerAppDomainInitializedFlag;
    internal static bool NativeInitializedFlag;
    internal static int InitializationCount;
    internal static int ModuleCount;
    internal static bool IsDefaultDomain;
    internal static CrtImplementationDetails.Progress.State InitializedVtables;
    internal static CrtImplementationDetails.Progress.State InitializedNative;
    internal static CrtImplementationDetails.Progress.State InitializedPerAppDomain;

    internal enum __enative_startup_state
    {
        __uninitialized,
        __initializing,
        __initialized
    }

    /// <summary>
    /// The module keeps its load state above in static variables of both kinds.
    /// </summary>
    internal static bool HasPerAppDomainVariables()
    {
        return true;
    }

    internal static bool HasNativeVariables()
    {
        return true;
    }

    internal static unsafe uint wcslen(char* s)
    {
        uint n = 0;
        while (s[n] != '\0')
        {
            n++;
        }
        return n;
    }

    internal static unsafe uint strlen(sbyte* s)
    {
        uint n = 0;
        while (s[n] != 0)
        {
            n++;
        }
        return n;
    }

    /// <summary>
    /// The last occurrence of c, the terminator included; null when there is none.
    /// </summary>
    internal static unsafe char* wcsrchr(char* s, char c)
    {
        char* found = null;
        do
        {
            if (*s == c)
            {
                found = s;
            }
        }
        while (*s++ != '\0');
        return found;
    }

    /// <summary>
    /// Copies count bytes; on a null argument or a destination that is too small the destination
    /// is cleared and EINVAL or ERANGE is returned.
    /// </summary>
    internal static unsafe int memcpy_s(void* dest, uint destSize, void* src, uint count)
    {
        if (count == 0)
        {
            return 0;
        }
        if (dest == null)
        {
            return EINVAL;
        }
        if (src == null || destSize < count)
        {
            new Span<byte>(dest, (int)destSize).Clear();
            return src == null ? EINVAL : ERANGE;
        }
        Buffer.MemoryCopy(src, dest, destSize, count);
        return 0;
    }

    internal static unsafe int wmemcpy_s(char* dest, uint destSize, char* src, uint count)
    {
        return memcpy_s(dest, destSize * 2u, src, count * 2u);
    }

    internal static unsafe void* memcpy(void* dest, void* src, uint count)
    {
        Buffer.MemoryCopy(src, dest, count, count);
        return dest;
    }

    internal static unsafe void* memmove(void* dest, void* src, uint count)
    {
        Buffer.MemoryCopy(src, dest, count, count);
        return dest;
    }

    /// <summary>
    /// Lowers the string in place as the "C" locale does, A to Z only; EINVAL when it is null or its
    /// terminator lies beyond size.
    /// </summary>
    internal static unsafe int _wcslwr_s(char* str, uint size)
    {
        if (str == null)
        {
            return EINVAL;
        }
        uint length = 0;
        while (length < size && str[length] != '\0')
        {
            length++;
        }
        if (length == size)
        {
            if (size != 0)
            {
                *str = '\0';
            }
            return EINVAL;
        }
        for (uint i = 0; i < length; i++)
        {
            str[i] = str[i] >= 'A' && str[i] <= 'Z' ? (char)(str[i] + 32) : str[i];
        }
        return 0;
    }

    internal static double fabs(double x)
    {
        return Math.Abs(x);
    }

    internal static int _isnan(double x)
    {
        return double.IsNaN(x) ? 1 : 0;
    }

    /// <summary>
    /// Raises the error of a failed C runtime call as an HRESULT; 0 passes through.
    /// </summary>
    internal static int CrtErrorCheck(int error)
    {
        if (error == 12)
        {
            _com_issue_error(unchecked((int)0x8007000E));
        }
        if (error == EINVAL || error == ERANGE)
        {
            _com_issue_error(E_INVALIDARG);
        }
        if (error != 0)
        {
            _com_issue_error(unchecked((int)0x80004005));
        }
        return error;
    }
}

namespace CrtImplementationDetails
{
    internal static class Progress
    {
        internal enum State
        {
            Uninitialized,
            Started,
            Completed
        }
    }

    internal class ModuleLoadExceptionHandlerException : Exception
    {
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException { get; }
    }
}
