// Stand-in for the bus data model library: the interfaces with the members this project reads,
// and the plainest classes implementing the ones the example and the tests create.
namespace dSPACE.Common.BusData.Model.Interfaces
{
    public enum ProtocolType
    {
        CAN,
        LIN,
        FlexRay
    }

    public struct DescriptionStruct
    {
        public string Language;
        public bool Language_isSet;
    }

    public struct LongNameStruct
    {
        public string Language;
        public bool Language_isSet;
    }

    public interface ICluster
    {
        ProtocolType Protocol { get; }
        bool Protocol_isSet { get; }
    }

    public interface ICANCluster : ICluster { }
    public interface ILINCluster : ICluster { }
    public interface ICANChannel { }
    public interface ILINChannel { }
    public interface ICANECUConnector { }
    public interface ILINECUConnector { }
    public interface ILINCommunicationController { }
    public interface ICANFrameTriggering { }
    public interface ILINFrameTriggering { }
    public interface ICoding { }
    public interface IIPDU { }

    public interface IIPDUTriggering
    {
        IIPDU IPDU { get; }
    }

    public class Cluster : ICluster
    {
        public ProtocolType Protocol { get; set; }
        public bool Protocol_isSet { get; set; }
    }

    public class Coding : ICoding { }
    public class IPDU : IIPDU { }

    public class IPDUTriggering : IIPDUTriggering
    {
        public IIPDU IPDU { get; set; }
    }
}
