/*
 * Builds an importer and a cluster converter on it, then runs a few conversions and prints their
 * results: the raster converter's trigger rate and new ids, generic base types for several bit
 * lengths, the cluster's protocol mapping, and a filter of PDU triggerings.
 */
using System;
using System.Collections.Generic;
using dSPACE.Common.BusData.Model.Interfaces;

// The host's part: an importer, a cluster converter made with it, and a few conversions.
internal static class Program
{
    private static unsafe void Main()
    {
        // The nested using blocks dispose the converter before the importer it was built from.
        using (DsCCommonBusDataImporter importer = new DsCCommonBusDataImporter())
        using (DsCClusterConverter clusterConverter = new DsCClusterConverter(importer))
        {
            clusterConverter.reset();
            DsCRasterConverter raster = clusterConverter.GetRasterConverter();
            raster.SetCycle(10000);
            Console.WriteLine($"triggers per second: {raster.TriggersPerSecondForCycleCounter(0)}");
            Console.WriteLine($"raster ids: {raster.GetNewRasterID()}, {raster.GetNewRasterID()}");

            foreach (long bits in new long[] { 1, 12, 32, 64, 100 })
            {
                // The helper takes a pointer, so each length is copied into a local whose address
                // can be passed.
                long bitLength = bits;
                Console.WriteLine($"{bits} bits: {DsCBUSConversionHelper.determinGenericBaseType(&bitLength)}");
            }

            Cluster cluster = new Cluster { Protocol = ProtocolType.CAN, Protocol_isSet = true };
            Console.WriteLine($"cluster type: {DsCBUSConversionHelper.BusProtocol2VarDesc(cluster.Protocol)}");

            IPDU pdu = new IPDU();
            // Two entries trigger pdu, one triggers another PDU and one is null, so Match meets
            // each case.
            List<IIPDUTriggering> triggerings = new List<IIPDUTriggering>
            {
                new IPDUTriggering { IPDU = pdu },
                new IPDUTriggering { IPDU = new IPDU() },
                null,
                new IPDUTriggering { IPDU = pdu }
            };
            List<IIPDUTriggering> found = triggerings.FindAll(new IsPDUTriggered(pdu).Match);
            Console.WriteLine($"triggerings of the PDU: {found.Count} of {triggerings.Count}");
        }
    }
}
