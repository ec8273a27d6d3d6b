// Stand-in for Win32: modules whose string tables are laid out as Win32 lays them out (resource
// type 6, block id / 16 + 1 holding 16 strings, each a 16-bit count and that many UTF-16 units,
// one block per language), the resource lookup and loading, the list of loaded modules, and the
// code-page conversions, handed to System.Text.Encoding for the code page given; code page 0
// (CP_ACP) maps one byte to one UTF-16 unit.
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal partial class Module1
{
    private static readonly List<nint> s_loadedModules = new List<nint>();
    // A resource is a native block: its size in bytes, then its bytes.
    private static readonly List<(nint Module, ushort Type, ushort Name, ushort Language, nint Resource)> s_resources = new List<(nint, ushort, ushort, ushort, nint)>();

    /// <summary>
    /// Loads a module whose string tables hold the given strings, each in its language, and adds
    /// it to the end of the loaded modules.
    /// </summary>
    internal static unsafe HINSTANCE__* LoadStringModule(params (ushort Language, uint Id, string Text)[] strings)
    {
        nint module = (nint)@new(4u);
        lock (s_resources)
        {
            foreach (var block in strings.GroupBy(s => (s.Language, Name: (ushort)(s.Id / 16u + 1u))))
            {
                string[] texts = new string[16];
                foreach (var s in block)
                {
                    texts[s.Id % 16u] = s.Text;
                }
                int size = texts.Sum(t => 2 + 2 * (t ?? "").Length);
                byte* resource = (byte*)@new((uint)(4 + size));
                *(int*)resource = size;
                char* p = (char*)(resource + 4);
                foreach (string t in texts)
                {
                    *p++ = (char)(t ?? "").Length;
                    foreach (char c in t ?? "")
                    {
                        *p++ = c;
                    }
                }
                s_resources.Add((module, 6, block.Key.Name, block.Key.Language, (nint)resource));
            }
            s_loadedModules.Add(module);
        }
        return (HINSTANCE__*)module;
    }

    /// <summary>
    /// The loaded module at index, in load order; null past the last.
    /// </summary>
    internal static unsafe HINSTANCE__* GetResourceInstance(int index)
    {
        lock (s_resources)
        {
            return index < s_loadedModules.Count ? (HINSTANCE__*)s_loadedModules[index] : null;
        }
    }

    /// <summary>
    /// The resource of that type and name in the module: the neutral one (language 0) if there is
    /// one, else the first in any language; null if none.
    /// </summary>
    internal static unsafe HRSRC__* FindResourceW(HINSTANCE__* hModule, ushort name, ushort type)
    {
        return FindResourceIn(hModule, type, name, -1);
    }

    /// <summary>
    /// The resource of that type and name in exactly that language, or as FindResourceW finds it for
    /// language 0 (LANG_NEUTRAL); null if none.
    /// </summary>
    internal static unsafe HRSRC__* FindResourceExW(HINSTANCE__* hModule, ushort type, ushort name, ushort wLanguage)
    {
        return FindResourceIn(hModule, type, name, wLanguage == 0 ? -1 : wLanguage);
    }

    private static unsafe HRSRC__* FindResourceIn(HINSTANCE__* hModule, ushort type, ushort name, int language)
    {
        HRSRC__* first = null;
        lock (s_resources)
        {
            foreach (var r in s_resources)
            {
                if (r.Module == (nint)hModule && r.Type == type && r.Name == name && (language < 0 || r.Language == language))
                {
                    // Any language (-1) still takes the neutral block before one loaded ahead of it.
                    if (language >= 0 || r.Language == 0)
                    {
                        return (HRSRC__*)r.Resource;
                    }
                    first = first != null ? first : (HRSRC__*)r.Resource;
                }
            }
        }
        return first;
    }

    /// <summary>
    /// The resource's bytes (the module's image is always loaded).
    /// </summary>
    internal static unsafe void* LoadResource(HINSTANCE__* hModule, HRSRC__* hResInfo)
    {
        return (byte*)hResInfo + 4;
    }

    internal static unsafe uint SizeofResource(HINSTANCE__* hModule, HRSRC__* hResInfo)
    {
        return *(uint*)hResInfo;
    }

    private static Encoding CodePage(uint codePage)
    {
        // The code-page provider serves the Windows code pages; the runtime's own serve the rest.
        return codePage == 0 ? Encoding.Latin1 : CodePagesEncodingProvider.Instance.GetEncoding((int)codePage) ?? Encoding.GetEncoding((int)codePage);
    }

    /// <summary>
    /// Converts srcLength bytes (-1: up to and with the terminator) into UTF-16 units; with a
    /// destLength of 0 only the count is returned, and 0 when the destination is too small.
    /// </summary>
    internal static unsafe int MultiByteToWideChar(uint codePage, uint flags, sbyte* src, int srcLength, char* dest, int destLength)
    {
        if (srcLength == -1)
        {
            srcLength = (int)strlen(src) + 1;
        }
        Encoding encoding = CodePage(codePage);
        int count = encoding.GetCharCount((byte*)src, srcLength);
        if (destLength == 0)
        {
            return count;
        }
        if (destLength < count)
        {
            return 0;
        }
        return encoding.GetChars((byte*)src, srcLength, dest, destLength);
    }

    /// <summary>
    /// Converts srcLength UTF-16 units (-1: up to and with the terminator) into bytes, a unit the
    /// code page lacks (code page 0: above 255) becoming its best fit, as Win32 does, or '?'; with a
    /// destLength of 0 only the count is returned, and 0 when the destination is too small.
    /// </summary>
    internal static unsafe int WideCharToMultiByte(uint codePage, uint flags, char* src, int srcLength, sbyte* dest, int destLength, sbyte* defaultChar, int* usedDefaultChar)
    {
        if (srcLength == -1)
        {
            srcLength = (int)wcslen(src) + 1;
        }
        Encoding encoding = CodePage(codePage);
        int count = encoding.GetByteCount(src, srcLength);
        if (destLength == 0)
        {
            return count;
        }
        if (destLength < count)
        {
            return 0;
        }
        return encoding.GetBytes(src, srcLength, (byte*)dest, destLength);
    }
}
