// Stand-in for the regex engine: compiling a wide pattern into a regex's shared block and matching
// a whole range against it. The matching is handed to System.Text.RegularExpressions; a managed
// regex can't live in native memory, so it is kept in a table under its shared block's address.
// The syntax and match flags are not read: no caller in the module chooses any, so the engine's
// defaults hold: '.' matches a newline, and ^ and $ match at the ends of each line too.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

internal partial class Module1
{
  private static readonly ConcurrentDictionary<int, Regex> s_regexes = new ConcurrentDictionary<int, Regex>();

  /// <summary>
  /// Compiles [first, last) anchored at both ends, so a match must cover the whole range. The new
  /// shared block is both the regex's object (slot 0) and its count block (slot 4), with one owner;
  /// the old one is released. A bad pattern throws before the regex changes.
  /// </summary>
  internal static unsafe boost.WideRegex* AssignRegexRange(boost.WideRegex* regex, char* first, char* last, uint flags)
  {
    // The pattern is compiled on its own first, so that one that is bad alone can't pass once wrapped.
    Regex compiled = new Regex("\\A(?:" + new Regex(new string(first, 0, (int) (last - first))) + ")\\z", RegexOptions.Singleline | RegexOptions.Multiline);
    int* block = (int*) @new(4U);
    *block = 1;
    s_regexes[(int) block] = compiled;
    ReleaseSharedPtr((boost.RegexImplPtr*) regex);
    *(int*) regex = (int) block;
    *(int*) ((byte*) regex + 4) = (int) block;
    return regex;
  }

  /// <summary>
  /// On a match the results hold one sub-match per group (first, second, matched: three 4-byte
  /// slots; an unmatched group is zeroed) from begin to end. A failed match leaves them empty.
  /// </summary>
  internal static unsafe bool RegexMatchRange(char* first, char* last, boost.WideMatchResults* m, boost.WideRegex* e, boost.regex_constants._match_flags flags)
  {
    Match match = s_regexes[*(int*) e].Match(new string(first, 0, (int) (last - first)));
    DestroyMatchResults(m);
    if (!match.Success)
      return false;
    int count = match.Groups.Count;
    int* sub = (int*) @new((uint) (count * 12));
    *(int*) m = (int) sub;
    *(int*) ((byte*) m + 4) = (int) (sub + count * 3);
    *(int*) ((byte*) m + 8) = (int) (sub + count * 3);
    for (int i = 0; i < count; i++)
    {
      Group group = match.Groups[i];
      if (!group.Success)
        continue;
      sub[i * 3] = (int) (first + group.Index);
      sub[i * 3 + 1] = (int) (first + group.Index + group.Length);
      sub[i * 3 + 2] = 1;
    }
    return true;
  }

  /// <summary>
  /// Drops the compiled regex kept for a shared block that is being freed, if any.
  /// </summary>
  internal static void ForgetRegex(uint block)
  {
    s_regexes.TryRemove((int) block, out _);
  }
}
