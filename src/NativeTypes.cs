using System.Runtime.InteropServices;

// Native types of the module. Each is read and written through pointers at the offsets that
// Module1 uses, so most are declared empty; a size is given only where a value is passed by copy.

// COM interface pointer wrappers: the interface pointer sits in the first 4-byte slot.
internal struct bm { }
internal struct bn { }
internal struct bo { }
internal struct bp { }
internal struct bq { }
internal struct dc { }
internal struct dj { }
internal struct eb { }
internal struct eg { }
internal struct es { }
internal struct eu { }
internal struct BusClusterPtr { }
internal struct BusConnectorPtr { }
internal struct BusControllerPtr { }
internal struct BusImportOptionsPtr { }
internal struct BusNetworkNodePtr { }
internal struct BusSignalPtr { }
internal struct CollectionBasePtr { }
internal struct DataObjectPtr { }
internal struct DatabaseOptionsPtr { }
internal struct ImportConverterPtr { }
internal struct ImportExportEventsPtr { }
internal struct ImportExportOptionsPtr { }
internal struct InternalCalculatorPtr { }
internal struct ItemPtr { }
internal struct MeasurementPtr { }
internal struct MessagePtr { }
internal struct MetaInformationPtr { }
internal struct MetaInformationsPtr { }
internal struct RelatedFilePtr { }
internal struct RelatedFilesPtr { }
internal struct StatusObjectPtr { }
internal struct TypedefPtr { }
internal struct TypedefsPtr { }
internal struct UnknownObjectPtr { }
internal struct VariableAddressInfoPtr { }
internal struct VariableDescriptionInfoPtr { }
internal struct VariableDescriptionPtr { }
internal struct VariableDescriptionsPtr { }
internal struct VariableDisplayPtr { }
internal struct VariableLimitInfoPtr { }
internal struct VariablePtr { }
internal struct VariablesPtr { }
internal struct IUnknown { }

// Optional values (value, then a presence flag) and flags.
internal struct bh { }
internal struct ln { }
internal struct OptionalAccessibility { }
internal struct OptionalDouble { }
internal struct OptionalMetaInformationVisibility { }
internal struct FlagRecord { }
internal struct FlagState { }
internal struct FlaggedPtrList { }

// Iterators: fe and MatchPosition compare a position at offset 8 and a kind at 12.
internal struct fe { }
internal struct MatchPosition { }

// Classes of the module.
internal struct DsCCommonBusDataMessage { }
internal struct DsCImportOperationInfo { }
internal struct DsCUserErrorInfo { }
internal struct DsCVDImportConverter { }
internal struct VdCConversionInformationHandler { }
internal struct VdCVersionInfo { }
internal struct VDbcChannelItem { }
internal struct VDbcClusterItem { }
internal struct VDbcConnectorItem { }
internal struct VDbcControllerItem { }
internal struct VDbcFrameItem { }
internal struct ds_double_compare { }
internal struct ds_double_isnull { }

// Windows and COM support types.
internal struct _GUID { }
internal struct _variant_t { }
internal struct tagVARIANT { }
internal struct HINSTANCE__ { }
internal struct HRSRC__ { }

internal struct _bstr_t
{
    // BSTR at offset 0, cached narrow copy at 4, reference count at 8.
    internal struct Data_t { }
}

namespace dsstl
{
    // Wide string with 4 more bytes after the std.WideString layout.
    internal struct UnicodeString { }
}

namespace ATL
{
    // CString and its base: pointer to its characters at offset 0.
    internal struct CStringT { }
    internal struct CSimpleStringT { }
    internal struct IAtlStringMgr { }
    internal struct ATLSTRINGRESOURCEIMAGE { }
    internal struct CComDynamicUnkArray { }
    internal struct FirstConnectionPoint { }
    internal struct SecondConnectionPoint { }
}

namespace std
{
    // Wide string: 16-byte buffer (or heap pointer), length at 16, capacity at 20.
    internal struct WideString { }
    internal struct NarrowString { }
    internal struct PtrList { }
    internal struct PtrListVal { }
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct PtrListIterator { }
    internal struct PtrAllocator { }
    internal struct PtrNodeAllocator { }
    internal struct forward_iterator_tag { }
    internal struct InfoList { }
    internal struct StreamBuffer { }
    internal struct StreamBufferBase { }
    internal struct StringBuffer { }
    internal struct StringStream { }
    internal struct SimpleVector { }
    internal struct RecursionInfoVector { }
    internal struct RecursionInfoAllocator { }
    internal struct _Container_base0 { }
    internal struct _Bool_struct { }

    internal static class PtrListTypes
    {
        // Node: next, previous, value (three 4-byte slots).
        internal struct _Node { }
    }
}

namespace boost
{
    internal struct WideRegex { }
    internal struct WideMatchResults { }
    internal struct ScopedMatchResults { }
    internal struct RegexImplPtr { }
    internal struct SharedStatePtr { }

    namespace re_detail
    {
        internal struct RecursionInfo { }
    }

    namespace regex_constants
    {
        internal enum _match_flags
        {
            match_default = 0
        }
    }
}
