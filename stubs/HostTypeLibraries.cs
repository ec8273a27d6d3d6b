// Stand-in for the host's type libraries (BASICVARDESC, CONVERTERMANAGER, BusConverter,
// CmnDSBaseInterfaces): the interfaces are reached only through pointers, so they are empty
// structs; an interface's id for the COM stand-in is typeof(T).GUID. Only the members this
// project names are declared.

namespace BASICVARDESC
{
    internal struct IVDBusCluster { }
    internal struct IVDBusConnector { }
    internal struct IVDBusController { }
    internal struct IVDBusNetworkNode { }
    internal struct IVDBusSignal { }
    internal struct IVDCollectionBase { }
    internal struct IVDDatabaseOptions { }
    internal struct IVDInternalCalculator { }
    internal struct IVDMeasurement { }
    internal struct IVDMetaInformation { }
    internal struct IVDMetaInformations { }
    internal struct IVDRelatedFile { }
    internal struct IVDRelatedFiles { }
    internal struct IVDTypedef { }
    internal struct IVDTypedefs { }
    internal struct IVDVariable { }
    internal struct IVDVariableAddressInfo { }
    internal struct IVDVariableDescription { }
    internal struct IVDVariableDescriptionInfo { }
    internal struct IVDVariableDescriptions { }
    internal struct IVDVariableDisplay { }
    internal struct IVDVariableLimitInfo { }
    internal struct IVDVariables { }

    internal enum vdbctcVDBusClusterTypeConstants
    {
        vdbctcUnknown = 0,
        vdbctcCAN = 1,
        vdbctcLIN = 2
    }

    internal enum vdacVDAccessibilityConstants
    {
        vdacReadWrite = 0
    }

    internal enum vdmvcVDMetaInformationVisibilityConstants
    {
        vdmvcVisible = 0
    }
}

namespace CONVERTERMANAGER
{
    internal struct IVDImportExportOptions { }
    internal struct _IVDImportExportEvents { }
}

namespace BusConverter
{
    internal struct IVDBusImportOptions { }
}

namespace CmnDSBaseInterfaces
{
    internal enum BaseType
    {
        cBitField = 0,
        cUInt8 = 6,
        cUInt16 = 8,
        cUInt32 = 10,
        cUInt64 = 12
    }
}
