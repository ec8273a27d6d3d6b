using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreEqual(fe* a, fe* iCmp)
    {
        // The same kind of iterator as MatchPosition: the position at offset 8 and the byte at offset 12 decide.
        return AreEqual((MatchPosition*)a, (MatchPosition*)iCmp);
    }

  /// <summary>
  /// Zeroed storage for count nodes of three 4-byte slots: next, previous, value.
  /// </summary>
  internal static unsafe std.PtrListTypes._Node* AllocateNodes(uint count, void* hint)
  {
    return (std.PtrListTypes._Node*) @new(count * 12U);
  }

  internal static unsafe void InsertRangeImpl(std.PtrList* list, std.PtrListIterator _Where, std.PtrListIterator _First, std.PtrListIterator _Last, std.forward_iterator_tag tag)
  {
    // An iterator holds its node, and moving on follows the node's next link in its first slot.
    // Each item gets a new node, linked in just before _Where, with its own reference.
    std.PtrListTypes._Node* where = (std.PtrListTypes._Node*) *(int*) &_Where;
    for (; IteratorNotEquals(&_First, &_Last); *(int*) &_First = *(int*) *(int*) &_First)
    {
      std.PtrListTypes._Node* node = AllocateNodes(1U, null);
      ConstructItemAt((ItemPtr*) ((byte*) node + 8), DereferenceIterator(&_First));
      *(int*) node = (int) where;
      *(int*) ((byte*) node + 4) = *(int*) ((byte*) where + 4);
      *(int*) *(int*) ((byte*) where + 4) = (int) node;
      *(int*) ((byte*) where + 4) = (int) node;
      ++*(int*) ((byte*) list + 4);
    }
  }

  internal static unsafe void DestroyPtrList(std.PtrList* list)
  {
    // Every node after the head has its item released and is freed, then the head itself.
    std.PtrListTypes._Node* head = (std.PtrListTypes._Node*) *(int*) list;
    std.PtrListTypes._Node* node = (std.PtrListTypes._Node*) *(int*) head;
    while (node != head)
    {
      std.PtrListTypes._Node* next = (std.PtrListTypes._Node*) *(int*) node;
      DestroyNodeValue(node);
      DeallocateNode(null, node, 1U);
      node = next;
    }
    FreeHead((std.PtrListVal*) list);
  }

  // The stream buffer's area pointers sit in 4-byte slots: the get area's first (back), next and
  // end at 0, 4 and 8, the put area's base, next and end at 12, 16 and 20.

  internal static unsafe sbyte* GetBack(std.StreamBufferBase* buffer)
  {
    return (sbyte*) *(int*) buffer;
  }

  internal static unsafe sbyte* GetPointer(std.StreamBufferBase* buffer)
  {
    return (sbyte*) *(int*) ((byte*) buffer + 4);
  }

  internal static unsafe sbyte* GetEnd(std.StreamBufferBase* buffer)
  {
    return (sbyte*) *(int*) ((byte*) buffer + 8);
  }

  internal static unsafe sbyte* PutBase(std.StreamBufferBase* buffer)
  {
    return (sbyte*) *(int*) ((byte*) buffer + 12);
  }

  internal static unsafe sbyte* PutPointer(std.StreamBufferBase* buffer)
  {
    return (sbyte*) *(int*) ((byte*) buffer + 16);
  }

  internal static unsafe sbyte* PutEnd(std.StreamBufferBase* buffer)
  {
    return (sbyte*) *(int*) ((byte*) buffer + 20);
  }

  internal static unsafe void SetGet(std.StreamBufferBase* buffer, sbyte* first, sbyte* next, sbyte* last)
  {
    *(int*) buffer = (int) first;
    *(int*) ((byte*) buffer + 4) = (int) next;
    *(int*) ((byte*) buffer + 8) = (int) last;
  }

  internal static unsafe void SetPut(std.StreamBufferBase* buffer, sbyte* first, sbyte* next, sbyte* last)
  {
    *(int*) ((byte*) buffer + 12) = (int) first;
    *(int*) ((byte*) buffer + 16) = (int) next;
    *(int*) ((byte*) buffer + 20) = (int) last;
  }

  /// <summary>
  /// The put area becomes [first, last) with writing starting at first.
  /// </summary>
  internal static unsafe void SetPut(std.StreamBufferBase* buffer, sbyte* first, sbyte* last)
  {
    SetPut(buffer, first, first, last);
  }

  internal static unsafe void GetBump(std.StreamBufferBase* buffer, int offset)
  {
    *(int*) ((byte*) buffer + 4) += offset;
  }

  /// <summary>
  /// Returns the put pointer and moves it on by one character.
  /// </summary>
  internal static unsafe sbyte* PutIncrement(std.StreamBufferBase* buffer)
  {
    sbyte* next = PutPointer(buffer);
    *(int*) ((byte*) buffer + 16) = (int) (next + 1);
    return next;
  }

  internal static unsafe sbyte* AllocateChars(uint count, int hint)
  {
    return (sbyte*) @new(count);
  }

  internal static unsafe void DestroyStringBuffer(std.StringStream* buffer)
  {
    TidyStringBuffer((std.StringBuffer*) buffer);
  }

  internal static unsafe void DestroyStreamBuffer(std.StreamBuffer* buffer)
  {
    // The base part owns nothing: its area pointers point into storage of the derived part.
  }

  internal static unsafe void OrphanAll(std._Container_base0* container)
  {
    // This container keeps no iterators, so there are none to orphan.
  }

  /// <summary>
  /// Frees the sub-match array the results own (begin, end and capacity end in slots 0, 4 and 8,
  /// the layout of a vector) and leaves them empty. The results block itself stays.
  /// </summary>
  internal static unsafe void DestroyMatchResults(boost.WideMatchResults* results)
  {
    TidyVector((std.SimpleVector*) results);
  }

  /// <summary>
  /// The shared block starts with its count of owners. The last owner frees the block, and the
  /// regex engine drops what it keeps for it.
  /// </summary>
  internal static unsafe void ReleaseCount(uint count)
  {
    if (--*(int*) count == 0)
    {
      ForgetRegex(count);
      delete((void*) count);
    }
  }
}
