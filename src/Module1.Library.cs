/*
 * Thin helpers that work on raw 32-bit native memory. COM-style pointer wrappers are treated as
 * one int slot: DereferencePtr reads the slot and reports zero through _com_issue_error with
 * E_POINTER, the equality helpers compare the slot against a literal zero, and DestroyPtr passes
 * the wrapper to ReleasePtr. Further groups handle a circular pointer list, a string-backed stream
 * buffer, narrow and wide strings, and regex and vector teardown. Overflow, Underflow,
 * PutBackFailed and TidyStringBuffer share the high-water mark at offset 60 and the mode flags at
 * offset 64. The last group reads and resets module-initialization state. Layouts are reached by
 * fixed byte offsets, so these routines depend on the structures keeping exactly those offsets and
 * 4-byte pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
  /// <summary>
  /// Implements the literal-zero form "0 != p": a nonzero first argument is reported through
  /// _com_issue_error with E_POINTER before the wrapper itself is tested.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool NullNotEqualsPtr(int @null, UnknownObjectPtr* p)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return PtrNotEqualsNull(p, 0);
  }

  /// <summary>
  /// Releasing is left entirely to ReleasePtr; this method does not clear the slot itself.
  /// </summary>
  internal static unsafe void DestroyPtr(InternalCalculatorPtr* ptr)
  {
    ReleasePtr(ptr);
  }

  /// <summary>
  /// Reads the interface pointer from the wrapper's first 4 bytes and reinterprets it as the
  /// interface type; a zero slot is reported through _com_issue_error with E_POINTER. The other
  /// DereferencePtr overloads follow the same pattern.
  /// </summary>
  internal static unsafe BASICVARDESC.IVDInternalCalculator* DereferencePtr(InternalCalculatorPtr* ptr)
  {
    // The slot is read as an int and widened to uint, so both the zero test and the cast work on a
    // 32-bit address.
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDInternalCalculator*) pointer;
  }

  internal static unsafe BASICVARDESC.IVDTypedefs* DereferencePtr(TypedefsPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDTypedefs*) pointer;
  }

  internal static unsafe void DestroyPtr(VariablesPtr* ptr)
  {
    ReleasePtr(ptr);
  }

  internal static unsafe void DestroyPtr(VariablePtr* ptr)
  {
    ReleasePtr(ptr);
  }

  /// <summary>
  /// Unlike DereferencePtr, this raises nothing; it only reports whether the first 4-byte slot is
  /// nonzero.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsPtrValid(VariablePtr* ptr)
  {
    return *(int*) ptr != 0;
  }

  internal static unsafe void DestroyPtr(VariableLimitInfoPtr* ptr)
  {
    ReleasePtr(ptr);
  }

  internal static unsafe void DestroyPtr(VariableAddressInfoPtr* ptr)
  {
    ReleasePtr(ptr);
  }

  internal static unsafe void DestroyPtr(VariableDisplayPtr* ptr)
  {
    ReleasePtr(ptr);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsPtrValid(TypedefPtr* ptr)
  {
    return *(int*) ptr != 0;
  }

  internal static unsafe void DestroyPtr(MeasurementPtr* ptr)
  {
    ReleasePtr(ptr);
  }

  /// <summary>
  /// Zeroes the slot without releasing anything already stored there, so it suits fresh storage; it
  /// returns the same pointer so the call can be chained.
  /// </summary>
  internal static unsafe BusSignalPtr* InitPtr(BusSignalPtr* ptr)
  {
    *(int*) ptr = 0;
    return ptr;
  }

  internal static unsafe void DestroyPtr(BusSignalPtr* ptr)
  {
    ReleasePtr(ptr);
  }

  internal static unsafe BASICVARDESC.IVDBusSignal* DereferencePtr(BusSignalPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDBusSignal*) pointer;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsPtrValid(BusSignalPtr* ptr)
  {
    return *(int*) ptr != 0;
  }

  /// <summary>
  /// The list is torn down as a plain PtrList, which relies on the list sitting at the start of the
  /// FlaggedPtrList layout; the flag byte at offset 12 is left as it is.
  /// </summary>
  internal static unsafe void DestroyFlaggedList(FlaggedPtrList* list)
  {
    DestroyPtrList((std.PtrList*) list);
  }

  /// <summary>
  /// Clears the single byte at offset 8 and returns the same record so the call can be chained.
  /// </summary>
  internal static unsafe FlagRecord* ClearFlag(FlagRecord* record)
  {
    *((sbyte*) record + 8) = 0;
    return record;
  }

  /// <summary>
  /// The flag here is the byte at offset 4, the same byte GetFlag(FlagState*) reads.
  /// </summary>
  internal static unsafe FlagState* ClearFlag(FlagState* state)
  {
    *((sbyte*) state + 4) = 0;
    return state;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsPtrValid(DataObjectPtr* ptr)
  {
    return *(int*) ptr != 0;
  }

  internal static unsafe BASICVARDESC.IVDVariables* DereferencePtr(VariablesPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDVariables*) pointer;
  }

  internal static unsafe BASICVARDESC.IVDVariableLimitInfo* DereferencePtr(VariableLimitInfoPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDVariableLimitInfo*) pointer;
  }

  internal static unsafe BASICVARDESC.IVDVariableAddressInfo* DereferencePtr(VariableAddressInfoPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDVariableAddressInfo*) pointer;
  }

  internal static unsafe BASICVARDESC.IVDVariableDisplay* DereferencePtr(VariableDisplayPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDVariableDisplay*) pointer;
  }

  /// <summary>
  /// Returns the raw slot with no null check, so the result can be null, unlike DereferencePtr.
  /// </summary>
  internal static unsafe BASICVARDESC.IVDTypedef* GetInterfacePtr(TypedefPtr* ptr)
  {
    return (BASICVARDESC.IVDTypedef*) *(int*) ptr;
  }

  internal static unsafe MeasurementPtr* InitPtr(MeasurementPtr* ptr)
  {
    *(int*) ptr = 0;
    return ptr;
  }

  internal static unsafe BASICVARDESC.IVDMeasurement* GetInterfacePtr(MeasurementPtr* ptr)
  {
    return (BASICVARDESC.IVDMeasurement*) *(int*) ptr;
  }

  internal static unsafe BASICVARDESC.IVDMeasurement* DereferencePtr(MeasurementPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDMeasurement*) pointer;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsPtrValid(StatusObjectPtr* ptr)
  {
    return *(int*) ptr != 0;
  }

  /// <summary>
  /// Two positions are equal when the int at offset 8 and the byte at offset 12 both match; the
  /// bytes before offset 8 play no part in the comparison.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PositionEquals(MatchPosition* position, MatchPosition* iCmp)
  {
    return *(int*) ((byte*) position + 8) == *(int*) ((byte*) iCmp + 8) && *((byte*) position + 12) == *((byte*) iCmp + 12);
  }

  internal static unsafe BASICVARDESC.IVDBusSignal* GetInterfacePtr(BusSignalPtr* ptr)
  {
    return (BASICVARDESC.IVDBusSignal*) *(int*) ptr;
  }

  /// <summary>
  /// The list's first field is its sentinel head node, so the end iterator is that node pointer; it
  /// is written into result, which is then returned.
  /// </summary>
  internal static unsafe std.PtrListIterator* GetEnd(std.PtrList* list, std.PtrListIterator* result)
  {
    *(int*) result = *(int*) list;
    return result;
  }

  /// <summary>
  /// The element count is the int at offset 4, right after the head pointer.
  /// </summary>
  internal static unsafe uint GetSize(std.PtrList* list)
  {
    return (uint) *(int*) ((byte*) list + 4);
  }

  /// <summary>
  /// Builds an empty circular list. The count is zeroed, one sentinel node is allocated, and that
  /// node's links at offsets 0 and 4 both point back to the node. After this call, walking from the
  /// head's next link reaches GetEnd at once, so nothing is visited.
  /// </summary>
  internal static unsafe std.PtrListVal* InitListVal(std.PtrListVal* listVal, std.PtrAllocator* _Al)
  {
    *(int*) ((byte*) listVal + 4) = 0;
    std.PtrListTypes._Node* head = AllocateNodes(1U, null);
    *(int*) listVal = (int) head;
    *(int*) head = (int) head;
    *(int*) ((byte*) head + 4) = (int) head;
    return listVal;
  }

  /// <summary>
  /// Frees only the sentinel node. Any element nodes must already be destroyed and unlinked, or
  /// they stay allocated.
  /// </summary>
  internal static unsafe void FreeHead(std.PtrListVal* listVal)
  {
    delete((void*) *(int*) listVal);
  }

  /// <summary>
  /// Any nonzero value in the byte at offset 12 counts as set.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool GetFlag(FlaggedPtrList* list)
  {
    return *((byte*) list + 12) != 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool GetFlag(FlagState* state)
  {
    return *((byte*) state + 4) != 0;
  }

  /// <summary>
  /// An iterator is a node pointer, and the stored ItemPtr sits 8 bytes into the node, after the
  /// two link fields.
  /// </summary>
  internal static unsafe ItemPtr* DereferenceIterator(std.PtrListIterator* iterator)
  {
    return (ItemPtr*) (*(int*) iterator + 8);
  }

  /// <summary>
  /// Iterators compare by node address only.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IteratorNotEquals(std.PtrListIterator* iterator, std.PtrListIterator* _Right)
  {
    return *(int*) iterator != *(int*) _Right;
  }

  /// <summary>
  /// Frees the node directly; the count argument is not read.
  /// </summary>
  internal static unsafe void DeallocateNode(std.PtrNodeAllocator* allocator, std.PtrListTypes._Node* _Ptr, uint count)
  {
    delete(_Ptr);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool NullNotEqualsPtr(int @null, MeasurementPtr* p)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return PtrNotEqualsNull(p, 0);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool NullNotEqualsPtr(int @null, BusSignalPtr* p)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return PtrNotEqualsNull(p, 0);
  }

  /// <summary>
  /// The forward_iterator_tag selects the forward-iterator overload of InsertRangeImpl for this
  /// range.
  /// </summary>
  internal static unsafe void InsertRange(std.PtrList* list, std.PtrListIterator _Where, std.PtrListIterator _First, std.PtrListIterator _Last)
  {
    InsertRangeImpl(list, _Where, _First, _Last, new std.forward_iterator_tag());
  }

  /// <summary>
  /// Releases only the element held in the node; the node memory itself is freed separately,
  /// through DeallocateNode.
  /// </summary>
  internal static unsafe void DestroyNode(std.PtrNodeAllocator* _Alval, std.PtrListTypes._Node* _Pdest)
  {
    DestroyNodeValue(_Pdest);
  }

  internal static unsafe void ConstructItem(std.PtrAllocator* _Alval, ItemPtr* _Pdest, ItemPtr* _Src)
  {
    ConstructItemAt(_Pdest, _Src);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrNotEqualsNull(MeasurementPtr* ptr, int @null)
  {
    return !PtrEqualsNull(ptr, @null);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrNotEqualsNull(BusSignalPtr* ptr, int @null)
  {
    return !PtrEqualsNull(ptr, @null);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrEqualsNull(MeasurementPtr* ptr, int @null)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return *(int*) ptr == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrEqualsNull(BusSignalPtr* ptr, int @null)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return *(int*) ptr == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool NullNotEqualsPtr(int @null, VariablePtr* p)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return PtrNotEqualsNull(p, 0);
  }

  /// <summary>
  /// Copy-constructs an ItemPtr in place. The interface pointer is copied from _Val and AddRefItem
  /// is called on the new wrapper. A null destination skips the copy but still counts as
  /// constructed. The flag is set only after AddRefItem returns, so if it throws, the finally block
  /// runs the placement delete on the destination.
  /// </summary>
  internal static unsafe void ConstructItemAt(ItemPtr* _Ptr, ItemPtr* _Val)
  {
    void* place = _Ptr;
    bool constructed = false;
    try
    {
      if (_Ptr != null)
      {
        *(int*) _Ptr = *(int*) _Val;
        AddRefItem(_Ptr);
      }
      constructed = true;
    }
    finally
    {
      if (!constructed)
        delete(_Ptr, place);
    }
  }

  /// <summary>
  /// The element lives at offset 8 inside the node, the same place DereferenceIterator returns.
  /// </summary>
  internal static unsafe void DestroyNodeValue(std.PtrListTypes._Node* node)
  {
    ReleasePtr((ItemPtr*) ((byte*) node + 8));
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrNotEqualsNull(VariablesPtr* ptr, int @null)
  {
    return !PtrEqualsNull(ptr, @null);
  }

  internal static unsafe BASICVARDESC.IVDVariable* DereferencePtr(VariablePtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDVariable*) pointer;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrNotEqualsNull(VariablePtr* ptr, int @null)
  {
    return !PtrEqualsNull(ptr, @null);
  }

  internal static unsafe BASICVARDESC.IVDTypedef* DereferencePtr(TypedefPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDTypedef*) pointer;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrNotEqualsNull(TypedefPtr* ptr, int @null)
  {
    return !PtrEqualsNull(ptr, @null);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrEqualsNull(VariablesPtr* ptr, int @null)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return *(int*) ptr == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrEqualsNull(VariablePtr* ptr, int @null)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return *(int*) ptr == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrEqualsNull(TypedefPtr* ptr, int @null)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return *(int*) ptr == 0;
  }

  /// <summary>
  /// Copies by passing cp's raw slot value to AssignPtr, which updates ptr.
  /// </summary>
  internal static unsafe TypedefPtr* CopyAssignPtr(TypedefPtr* ptr, TypedefPtr* cp)
  {
    return AssignPtr(ptr, *(int*) cp);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool NullEqualsPtr(int @null, TypedefPtr* p)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return *(int*) p == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool NullNotEqualsPtr(int @null, TypedefPtr* p)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return PtrNotEqualsNull(p, 0);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrNotEqualsNull(TypedefsPtr* ptr, int @null)
  {
    return !PtrEqualsNull(ptr, @null);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool PtrEqualsNull(TypedefsPtr* ptr, int @null)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return *(int*) ptr == 0;
  }

  /// <summary>
  /// Compares the 16 GUID bytes as four 32-bit words and returns 1 when all four match, otherwise
  /// 0; the first unequal word ends the comparison.
  /// </summary>
  internal static unsafe int InlineIsEqualGUID(_GUID* rguid1, _GUID* rguid2)
  {
    return *(int*) rguid1 == *(int*) rguid2 && *(int*) ((byte*) rguid1 + 4) == *(int*) ((byte*) rguid2 + 4) && *(int*) ((byte*) rguid1 + 8) == *(int*) ((byte*) rguid2 + 8) && *(int*) ((byte*) rguid1 + 12) == *(int*) ((byte*) rguid2 + 12) ? 1 : 0;
  }

  /// <summary>
  /// The buffer pointer is at offset 0 and the count at offset 4. The buffer is freed only when the
  /// count is positive, and neither field is reset afterwards.
  /// </summary>
  internal static unsafe void ReleaseUnkArray(ATL.CComDynamicUnkArray* array)
  {
    if (*(int*) ((byte*) array + 4) > 0)
      free((void*) *(int*) array);
  }

  internal static unsafe void DestroyBoolStruct(std._Bool_struct* value)
  {
  }

  /// <summary>
  /// Replaces the _bstr_t's data with a fresh Data_t built from s, unless s is the very pointer
  /// GetCharString already returns for this bstr, in which case nothing changes. A null s always
  /// takes the replacement path.
  /// </summary>
  internal static unsafe _bstr_t* AssignBstr(_bstr_t* bstr, sbyte* s)
  {
    if (s == null || GetCharString(bstr) != s)
    {
      // The old data is released before the new block is allocated, so the bstr is never left
      // pointing at two data blocks at once.
      ReleaseBstr(bstr);
      _bstr_t.Data_t* data;
      _bstr_t.Data_t* memory = (_bstr_t.Data_t*) @new(12U);
      // The flag is set only once InitBstrData has returned, so if it throws, the finally block
      // frees the 12-byte block instead of leaking it.
      bool constructed = false;
      try
      {
        if (memory != null)
          data = InitBstrData(memory, s);
        else
          data = null;
        constructed = true;
      }
      finally
      {
        if (!constructed)
          delete(memory);
      }
      *(int*) bstr = (int) data;
      // The slot is written before this check, so a failed allocation leaves the bstr holding null
      // when the error is reported.
      if (data == null)
        _com_issue_error(-2147024882);
    }
    return bstr;
  }

  /// <summary>
  /// Data_t layout: offset 0 holds the wide BSTR, offset 4 a narrow copy that starts out null and
  /// is built later by GetDataString, and offset 8 an int that starts at 1.
  /// </summary>
  internal static unsafe _bstr_t.Data_t* InitBstrData(_bstr_t.Data_t* data, sbyte* s)
  {
    *(int*) ((byte*) data + 4) = 0;
    *(int*) ((byte*) data + 8) = 1;
    *(int*) data = (int) ConvertStringToBSTR(s);
    return data;
  }

  /// <summary>
  /// Builds the narrow copy on the first request by converting the BSTR at offset 0, caches it at
  /// offset 4, and returns the cached pointer on later calls. A conversion that yields null is
  /// tried again on the next call.
  /// </summary>
  internal static unsafe sbyte* GetDataString(_bstr_t.Data_t* data)
  {
    if (*(int*) ((byte*) data + 4) == 0)
      *(int*) ((byte*) data + 4) = (int) ConvertBSTRToString(*(int*) data);
    return (sbyte*) *(int*) ((byte*) data + 4);
  }

  /// <summary>
  /// Connects a new converter at offset 4, zeroes the int at offset 8 and clears the info list at
  /// offset 40, so nothing from a previously connected object carries over.
  /// </summary>
  internal static unsafe void SetConnectedObject(VdCConversionInformationHandler* handler, ImportConverterPtr* rspConnectedObject)
  {
    AssignPtr((ImportConverterPtr*) ((byte*) handler + 4), *(int*) rspConnectedObject);
    *(int*) ((byte*) handler + 8) = 0;
    ClearInfoList((std.InfoList*) ((byte*) handler + 40));
  }

  /// <summary>
  /// Same reset as SetConnectedObject, but with a null pointer, so no converter stays connected.
  /// </summary>
  internal static unsafe void ResetConnectedObject(VdCConversionInformationHandler* handler)
  {
    AssignPtr((ImportConverterPtr*) ((byte*) handler + 4), 0);
    *(int*) ((byte*) handler + 8) = 0;
    ClearInfoList((std.InfoList*) ((byte*) handler + 40));
  }

  /// <summary>
  /// The sink array at offset 4 starts with a null buffer and a zero count, which ReleaseUnkArray
  /// later treats as nothing to free.
  /// </summary>
  internal static unsafe ATL.FirstConnectionPoint* InitConnectionPoint(ATL.FirstConnectionPoint* point)
  {
    ATL.CComDynamicUnkArray* array = (ATL.CComDynamicUnkArray*) ((byte*) point + 4);
    *(int*) ((byte*) array + 4) = 0;
    *(int*) array = 0;
    return point;
  }

  internal static unsafe ATL.SecondConnectionPoint* InitConnectionPoint(ATL.SecondConnectionPoint* point)
  {
    ATL.CComDynamicUnkArray* array = (ATL.CComDynamicUnkArray*) ((byte*) point + 4);
    *(int*) ((byte*) array + 4) = 0;
    *(int*) array = 0;
    return point;
  }

  /// <summary>
  /// The string buffer sits 96 bytes into the stream. Its string part is torn down first and its
  /// base stream-buffer part second, the derived-before-base order.
  /// </summary>
  internal static unsafe void DestroyStringStreamBuffer(std.StringStream* stream)
  {
    std.StringStream* buffer = (std.StringStream*) ((byte*) stream + 96);
    DestroyStringBuffer(buffer);
    DestroyStreamBuffer((std.StreamBuffer*) buffer);
  }

  /// <summary>
  /// TidyString with false sets the target to an empty state without freeing, which uninitialized
  /// memory needs before MoveAssignString runs its own tidy with true.
  /// </summary>
  internal static unsafe std.NarrowString* MoveConstructString(std.NarrowString* text, std.NarrowString* _Right)
  {
    TidyString(text, false, 0U);
    MoveAssignString(text, _Right);
    return text;
  }

  /// <summary>
  /// Code page 0 is the system ANSI code page for WideCharToMultiByte.
  /// </summary>
  internal static unsafe sbyte* ToAnsi(dsstl.UnicodeString* text)
  {
    return ToMultiByte(text, 0U);
  }

  internal static unsafe void DestroyPtr(DatabaseOptionsPtr* ptr)
  {
    ReleasePtr(ptr);
  }

  internal static unsafe BASICVARDESC.IVDDatabaseOptions* DereferencePtr(DatabaseOptionsPtr* ptr)
  {
    uint pointer = (uint) *(int*) ptr;
    if (pointer == 0U)
      _com_issue_error(E_POINTER);
    return (BASICVARDESC.IVDDatabaseOptions*) pointer;
  }

  internal static unsafe CONVERTERMANAGER.IVDImportExportOptions* GetInterfacePtr(ImportExportOptionsPtr* ptr)
  {
    return (CONVERTERMANAGER.IVDImportExportOptions*) *(int*) ptr;
  }

  /// <summary>
  /// A regex holds its implementation as a shared pointer at its start, so destroying the regex
  /// only drops that shared reference.
  /// </summary>
  internal static unsafe void DestroyRegex(boost.WideRegex* regex)
  {
    ReleaseSharedPtr((boost.RegexImplPtr*) regex);
  }

  /// <summary>
  /// Writes _Meta at the put position and grows the backing array when it is full. The flags at
  /// offset 64 steer it: flag 2 makes a full buffer fail instead of growing, flag 4 keeps the get
  /// area empty, and flag 1 marks the array as owned and freeable.
  /// </summary>
  internal static unsafe int Overflow(std.StringBuffer* buffer, int _Meta)
  {
    std.StreamBufferBase* baseBuffer = (std.StreamBufferBase*) buffer;
    // When the append flag (bit 8) is set and the put pointer is behind the recorded
    // high-water mark at offset 60, writing resumes at that mark, so new characters land after
    // everything written so far.
    if ((*(int*) ((byte*) buffer + 64) & 8) != 0 && PutPointer(baseBuffer) != null && !((uint) PutPointer(baseBuffer) >= (uint) *(int*) ((byte*) buffer + 60)))
      SetPut(baseBuffer, PutBase(baseBuffer), (sbyte*) *(int*) ((byte*) buffer + 60), PutEnd(baseBuffer));
    // -1 is end-of-file: nothing is written, and 0 is returned as a result distinct from EOF.
    if (_Meta == -1)
      return 0;
    if (PutPointer(baseBuffer) != null && PutPointer(baseBuffer) < PutEnd(baseBuffer))
    {
      *PutIncrement(baseBuffer) = (sbyte) _Meta;
      return _Meta;
    }
    if ((*(int*) ((byte*) buffer + 64) & 2) != 0)
      return -1;
    // Current capacity is measured from the array start (GetBack) to the put end, not from the put
    // base.
    int oldSize = PutPointer(baseBuffer) == null ? 0 : (int) (PutEnd(baseBuffer) - GetBack(baseBuffer));
    uint half = (uint) oldSize >> 1;
    // Growth is half the current size, but at least 32. An empty buffer grows to 32 bytes; a
    // 100-byte buffer grows by 50 to 150.
    uint growth = half < 32U ? 32U : half;
    if (0U < growth)
    {
      // Halves the growth until size plus growth fits within int range; if growth reaches zero,
      // the write fails with -1.
      while (2147483647U - growth < (uint) oldSize)
      {
        growth >>= 1;
        if (0U >= growth)
          break;
      }
    }
    if (growth == 0U)
      return -1;
    uint newSize = growth + (uint) oldSize;
    sbyte* newBuffer = AllocateChars(newSize, 0);
    sbyte* oldBuffer = GetBack(baseBuffer);
    if (0U < (uint) oldSize)
      memcpy(newBuffer, oldBuffer, (uint) oldSize);
    // On the first allocation, the high-water mark and the whole put area start at the new array.
    // The get area either stays empty (flag 4) or covers one character, which the write below
    // fills.
    if (oldSize == 0)
    {
      *(int*) ((byte*) buffer + 60) = (int) newBuffer;
      SetPut(baseBuffer, newBuffer, newBuffer + (int) newSize);
      if ((*(int*) ((byte*) buffer + 64) & 4) != 0)
        SetGet(baseBuffer, newBuffer, null, newBuffer);
      else
        SetGet(baseBuffer, newBuffer, newBuffer, newBuffer + 1);
    }
    else
    {
      *(int*) ((byte*) buffer + 60) = (int) (*(int*) ((byte*) buffer + 60) + (newBuffer - oldBuffer));
      // When the array already existed, the mark, put pointers and get pointers are all shifted by
      // the distance between the new and old arrays, so they keep their relative positions.
      int offset = (int) (newBuffer - oldBuffer);
      SetPut(baseBuffer, PutBase(baseBuffer) + offset, PutPointer(baseBuffer) + offset, newBuffer + (int) newSize);
      if ((*(int*) ((byte*) buffer + 64) & 4) != 0)
        SetGet(baseBuffer, newBuffer, null, newBuffer);
      else
        SetGet(baseBuffer, newBuffer, GetPointer(baseBuffer) + offset, PutPointer(baseBuffer) + 1);
    }
    // The old array is freed only when flag 1 marked it as owned. Flag 1 is then set, because the
    // new array was allocated here.
    if ((*(int*) ((byte*) buffer + 64) & 1) != 0)
      delete(oldBuffer);
    *(int*) ((byte*) buffer + 64) = *(int*) ((byte*) buffer + 64) | 1;
    *PutIncrement(baseBuffer) = (sbyte) _Meta;
    return _Meta;
  }

  /// <summary>
  /// Puts _Meta back by stepping the get pointer back one character; this needs a character before
  /// the get pointer. It is refused only when _Meta differs from that character and flag 2 is set.
  /// EOF backs up and returns 0; otherwise the character is stored and returned, and a refusal
  /// returns -1.
  /// </summary>
  internal static unsafe int PutBackFailed(std.StringBuffer* buffer, int _Meta)
  {
    std.StreamBufferBase* baseBuffer = (std.StreamBufferBase*) buffer;
    if (GetPointer(baseBuffer) != null && GetPointer(baseBuffer) > GetBack(baseBuffer))
    {
      bool refused = false;
      if (_Meta != -1)
      {
        sbyte* previous = GetPointer(baseBuffer) - 1;
        if ((sbyte) _Meta != *previous && (*(int*) ((byte*) buffer + 64) & 2) != 0)
          refused = true;
      }
      if (!refused)
      {
        GetBump(baseBuffer, -1);
        if (_Meta != -1)
          *GetPointer(baseBuffer) = (sbyte) _Meta;
        return _Meta == -1 ? 0 : _Meta;
      }
    }
    return -1;
  }

  /// <summary>
  /// Returns the next readable byte without advancing, or -1. When the get area is used up, flag 4
  /// is clear and a put area exists, the read end grows to the high-water mark, which is first
  /// raised to the put pointer if writing has passed it. For example, with get pointer 5, read end
  /// 5, put pointer 9 and mark 7, the mark becomes 9, the read end becomes 9, and the byte at 5 is
  /// returned.
  /// </summary>
  internal static unsafe int Underflow(std.StringBuffer* buffer)
  {
    std.StreamBufferBase* baseBuffer = (std.StreamBufferBase*) buffer;
    if (GetPointer(baseBuffer) == null)
      return -1;
    if (GetPointer(baseBuffer) < GetEnd(baseBuffer))
      return (byte) *GetPointer(baseBuffer);
    if ((*(int*) ((byte*) buffer + 64) & 4) == 0 && PutPointer(baseBuffer) != null)
    {
      if (PutPointer(baseBuffer) > GetPointer(baseBuffer) || !((uint) *(int*) ((byte*) buffer + 60) <= (uint) GetPointer(baseBuffer)))
      {
        if (!((uint) *(int*) ((byte*) buffer + 60) >= (uint) PutPointer(baseBuffer)))
          *(int*) ((byte*) buffer + 60) = (int) PutPointer(baseBuffer);
        SetGet(baseBuffer, GetBack(baseBuffer), GetPointer(baseBuffer), (sbyte*) *(int*) ((byte*) buffer + 60));
        return (byte) *GetPointer(baseBuffer);
      }
    }
    return -1;
  }

  /// <summary>
  /// The int at offset 4 is handed to ReleaseCount; a zero there means there is nothing to release.
  /// </summary>
  internal static unsafe void ReleaseSharedPtr(boost.RegexImplPtr* ptr)
  {
    uint count = (uint) *(int*) ((byte*) ptr + 4);
    if (count != 0U)
      ReleaseCount(count);
  }

  internal static unsafe void ReleaseSharedPtr(boost.SharedStatePtr* ptr)
  {
    uint count = (uint) *(int*) ((byte*) ptr + 4);
    if (count != 0U)
      ReleaseCount(count);
  }

  /// <summary>
  /// Same tidy-then-assign pattern as MoveConstructString, copying _Count characters from _Ptr.
  /// </summary>
  internal static unsafe std.NarrowString* ConstructString(std.NarrowString* text, sbyte* _Ptr, uint _Count)
  {
    TidyString(text, false, 0U);
    AssignString(text, _Ptr, _Count);
    return text;
  }

  /// <summary>
  /// Moves _Right into text; a self-move does nothing. Offset 0 holds either inline characters or a
  /// heap pointer, offset 16 the length and offset 20 the capacity, and a capacity below 16 means
  /// inline storage. A 5-character inline string copies 6 bytes, terminator included; a heap string
  /// hands over its pointer, and _Right's pointer slot is zeroed. Either way, _Right ends with
  /// length and capacity set to 0.
  /// </summary>
  internal static unsafe std.NarrowString* MoveAssignString(std.NarrowString* text, std.NarrowString* _Right)
  {
    if (text != _Right)
    {
      TidyString(text, true, 0U);
      if ((uint) *(int*) ((byte*) _Right + 20) < 16U)
      {
        memmove(text, _Right, (uint) (*(int*) ((byte*) _Right + 16) + 1));
      }
      else
      {
        *(int*) text = *(int*) _Right;
        *(int*) _Right = 0;
      }
      *(int*) ((byte*) text + 16) = *(int*) ((byte*) _Right + 16);
      *(int*) ((byte*) text + 20) = *(int*) ((byte*) _Right + 20);
      *(int*) ((byte*) _Right + 16) = 0;
      *(int*) ((byte*) _Right + 20) = 0;
    }
    return text;
  }

  /// <summary>
  /// Converts inside the wide string's own storage: the multibyte result goes into reserved space
  /// just past the wide terminator, so it depends on text staying unchanged. Passing -1 makes
  /// required include the terminator. For "abc", length is 4 and required is 4, so 4 + 2 + 1 = 7
  /// wide characters are reserved and the result starts at byte 8.
  /// </summary>
  internal static unsafe sbyte* ToMultiByte(dsstl.UnicodeString* text, uint uiCodepage)
  {
    int length = *(int*) ((byte*) text + 16) + 1;
    char* data = GetWideData((std.WideString*) text);
    int required = WideCharToMultiByte(uiCodepage, 0U, data, -1, null, 0, null, null);
    ReserveWide((std.WideString*) text, (uint) (length + (int) ((uint) (required + 1) >> 1) + 1));
    // The data pointer is read again after ReserveWide, because reserving can change where the
    // characters live.
    sbyte* result = (sbyte*) ((byte*) GetWideData((std.WideString*) text) + length * 2);
    // An empty string gets only a terminating zero, skipping the second conversion.
    if (*(int*) ((byte*) text + 16) != 0)
      WideCharToMultiByte(uiCodepage, 0U, GetWideData((std.WideString*) text), length, result, required, null, null);
    else
      *result = 0;
    return result;
  }

  /// <summary>
  /// Finds the end of the null-terminated pattern with wcslen and passes the half-open range [p, p
  /// + length).
  /// </summary>
  internal static unsafe boost.WideRegex* AssignRegex(boost.WideRegex* regex, char* p, uint f)
  {
    uint length = wcslen(p);
    return AssignRegexRange(regex, p, p + length, f);
  }

  /// <summary>
  /// Zeroes both the object pointer and the pointer at offset 4, the empty state ReleaseSharedPtr
  /// skips.
  /// </summary>
  internal static unsafe boost.RegexImplPtr* InitSharedPtr(boost.RegexImplPtr* ptr)
  {
    *(int*) ptr = 0;
    *(int*) ((byte*) ptr + 4) = 0;
    return ptr;
  }

  internal static unsafe void DestroyVector(std.SimpleVector* vector)
  {
    TidyVector(vector);
  }

  /// <summary>
  /// Frees the array only when flag 1 marks it as owned, empties the get and put areas and the
  /// mark, and clears flag 1 while keeping the other flags.
  /// </summary>
  internal static unsafe void TidyStringBuffer(std.StringBuffer* buffer)
  {
    std.StreamBufferBase* baseBuffer = (std.StreamBufferBase*) buffer;
    if ((*(int*) ((byte*) buffer + 64) & 1) != 0)
      delete(GetBack(baseBuffer));
    SetGet(baseBuffer, null, null, null);
    SetPut(baseBuffer, null, null);
    *(int*) ((byte*) buffer + 60) = 0;
    *(int*) ((byte*) buffer + 64) = *(int*) ((byte*) buffer + 64) & -2;
  }

  /// <summary>
  /// Layout: first element at offset 0, last at offset 4, end of storage at offset 8. Storage is
  /// freed only when the first pointer is nonzero, and all three fields are zeroed, so a second
  /// call frees nothing.
  /// </summary>
  internal static unsafe void TidyVector(std.SimpleVector* vector)
  {
    if (*(int*) vector != 0)
    {
      OrphanAll((std._Container_base0*) vector);
      delete((void*) *(int*) vector);
    }
    *(int*) vector = 0;
    *(int*) ((byte*) vector + 4) = 0;
    *(int*) ((byte*) vector + 8) = 0;
  }

  /// <summary>
  /// Maps open-mode bits to the flags read by the buffer routines. Mode without 1 gives 4, mode
  /// without 2 adds 2, mode 8 adds 8, and mode 4 adds 16. For example, mode 2 alone yields 4 and
  /// mode 3 yields 0; flag 1 is never produced here.
  /// </summary>
  internal static unsafe int GetStateFromMode(std.StringBuffer* buffer, int _Mode)
  {
    int state = 0;
    if ((_Mode & 1) == 0)
      state = 4;
    if ((_Mode & 2) == 0)
      state = state | 2;
    if ((_Mode & 8) != 0)
      state = state | 8;
    if ((_Mode & 4) != 0)
      state = state | 16;
    return state;
  }

  /// <summary>
  /// True when _Ptr points into the first length characters; the terminator position counts as
  /// outside.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsInside(std.NarrowString* text, sbyte* _Ptr)
  {
    return _Ptr != null && _Ptr >= GetCString(text) && GetCString(text) + *(int*) ((byte*) text + 16) > _Ptr;
  }

  /// <summary>
  /// Same null-terminated-to-range pattern as AssignRegex.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool RegexMatch(char* str, boost.WideMatchResults* m, boost.WideRegex* e, boost.regex_constants._match_flags flags)
  {
    uint length = wcslen(str);
    return RegexMatchRange(str, str + length, m, e, flags);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool NullNotEqualsPtr(int @null, ImportExportOptionsPtr* p)
  {
    if (@null != 0)
      _com_issue_error(E_POINTER);
    return PtrNotEqualsNull(p, 0);
  }

  /// <summary>
  /// Starts from an empty slot and queries p for the interface. E_NOINTERFACE is tolerated without
  /// an error, while any other negative HRESULT goes to _com_issue_error.
  /// </summary>
  internal static unsafe ImportConverterPtr* ConstructPtr(ImportConverterPtr* ptr, DsCVDImportConverter* p)
  {
    *(int*) ptr = 0;
    int result = QueryInterfaceFrom(ptr, p);
    if (result < 0 && result != E_NOINTERFACE)
      _com_issue_error(result);
    return ptr;
  }

  /// <summary>
  /// The owned match results pointer is at offset 0; DeleteMatchResults handles a null pointer.
  /// </summary>
  internal static unsafe void DestroyScopedMatchResults(boost.ScopedMatchResults* scoped)
  {
    DeleteMatchResults((boost.WideMatchResults*) *(int*) scoped);
  }

  internal static unsafe void DestroyVector(std.RecursionInfoVector* vector)
  {
    TidyVector(vector);
  }

  /// <summary>
  /// Unlike the simple vector, each element from first to last is destroyed before the storage is
  /// freed, using the allocator at offset 12.
  /// </summary>
  internal static unsafe void TidyVector(std.RecursionInfoVector* vector)
  {
    if (*(int*) vector != 0)
    {
      OrphanAll((std._Container_base0*) vector);
      DestroyRange((boost.re_detail.RecursionInfo*) *(int*) vector, (boost.re_detail.RecursionInfo*) *(int*) ((byte*) vector + 4), (std.RecursionInfoAllocator*) ((byte*) vector + 12));
      delete((void*) *(int*) vector);
    }
    *(int*) vector = 0;
    *(int*) ((byte*) vector + 4) = 0;
    *(int*) ((byte*) vector + 8) = 0;
  }

  internal static unsafe void AssignFromString(dsstl.UnicodeString* pStr, std.NarrowString* src)
  {
    AssignAnsi(pStr, GetCString(src));
  }

  /// <summary>
  /// Null is allowed and does nothing; otherwise the contents are destroyed before the memory is
  /// freed.
  /// </summary>
  internal static unsafe void DeleteMatchResults(boost.WideMatchResults* x)
  {
    if (x != null)
    {
      DestroyMatchResults(x);
      delete(x);
    }
  }

  /// <summary>
  /// Walks [_First, _Last) in 60-byte steps, the element size; an empty range does nothing.
  /// </summary>
  internal static unsafe void DestroyRange(boost.re_detail.RecursionInfo* _First, boost.re_detail.RecursionInfo* _Last, std.RecursionInfoAllocator* _Al)
  {
    boost.re_detail.RecursionInfo* current = _First;
    if (_First != _Last)
    {
      do
      {
        DestroyElement(_Al, current);
        current = (boost.re_detail.RecursionInfo*) ((byte*) current + 60);
      }
      while (current != _Last);
    }
  }

  internal static unsafe void DestroyElement(std.RecursionInfoAllocator* _Alval, boost.re_detail.RecursionInfo* _Pdest)
  {
    DestroyRecursionInfo(_Pdest);
  }

  /// <summary>
  /// Only the match results at offset 8 are destroyed here.
  /// </summary>
  internal static unsafe void DestroyRecursionInfo(boost.re_detail.RecursionInfo* info)
  {
    DestroyMatchResults((boost.WideMatchResults*) ((byte*) info + 8));
  }

  /// <summary>
  /// uint.MaxValue in __native_dllmain_reason allows loading at once, and so does any vcclrit
  /// reason other than uint.MaxValue. Otherwise loading is refused while the DllMain reason is 0 or
  /// 1.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsSafeToLoad()
  {
    if (__native_dllmain_reason == uint.MaxValue)
      return true;
    if (__native_vcclrit_reason != uint.MaxValue)
      return true;
    return __native_dllmain_reason != 1U && __native_dllmain_reason != 0U;
  }

  /// <summary>
  /// Throws unconditionally and keeps both the primary and the later exception, so neither is lost.
  /// </summary>
  internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
  {
    throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
  }

  /// <summary>
  /// Reads the native layout as one 32-bit field, two 16-bit fields and eight single bytes, in
  /// native byte order.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe Guid InlineGuidGuid(_GUID* guid)
  {
    return new Guid(*(uint*) guid, *(ushort*) ((byte*) guid + 4), *(ushort*) ((byte*) guid + 6), *((byte*) guid + 8), *((byte*) guid + 9), *((byte*) guid + 10), *((byte*) guid + 11), *((byte*) guid + 12), *((byte*) guid + 13), *((byte*) guid + 14), *((byte*) guid + 15));
  }

  [SecuritySafeCritical]
  internal static unsafe int NullRef(void* cookie)
  {
    GC.KeepAlive(int.MaxValue);
    return 0;
  }

  /// <summary>
  /// Initialization is needed when per-domain variables exist and are not yet initialized, or when
  /// native variables exist, are not initialized, and native startup is still uninitialized.
  /// </summary>
  [SecuritySafeCritical]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool NeedsInitialization()
  {
    return HasPerAppDomainVariables() && !PerAppDomainInitializedFlag || HasNativeVariables() && !NativeInitializedFlag && __native_startup_state == __enative_startup_state.__uninitialized;
  }

  /// <summary>
  /// This and the following resets return module counters and progress states to their starting
  /// values, independently of one another.
  /// </summary>
  internal static void ResetInitializationCount()
  {
    InitializationCount = 0;
  }

  internal static void ResetModuleCount()
  {
    ModuleCount = 0;
  }

  internal static void ResetDefaultDomainFlag()
  {
    IsDefaultDomain = false;
  }

  internal static void ResetVtablesState()
  {
    InitializedVtables = CrtImplementationDetails.Progress.State.Uninitialized;
  }

  internal static void ResetNativeState()
  {
    InitializedNative = CrtImplementationDetails.Progress.State.Uninitialized;
  }

  internal static void ResetPerAppDomainState()
  {
    InitializedPerAppDomain = CrtImplementationDetails.Progress.State.Uninitialized;
  }
}
