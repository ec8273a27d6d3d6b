/*
 * Tests bus-data conversion helpers and converters from the managed side: PDU triggering matches,
 * choice of localized texts by language, one coding info per coding, base types picked from bit
 * lengths, protocol-to-cluster-type mapping and resetting the raster and cluster converters. Two
 * nested subclasses widen protected members so the tests can call them. Converter tests first
 * create a common importer in a using declaration, so it is disposed at the end of the test, and
 * build converters on it, which then share its conversion helper and error info.
 */
using System;
using System.Collections.Generic;
using dSPACE.Common.BusData.Model.Interfaces;
using Xunit;

public class ConverterTests
{
    /// <summary>
    /// Exposes the protected localized-text lookups, each of which picks one entry from the
    /// candidates for a language.
    /// </summary>
    private class Helper : DsCBUSConversionHelper
    {
        public DescriptionStruct Description(string language, params DescriptionStruct[] elements) => GetLocalizedDescription(language, elements);
        public LongNameStruct LongName(string language, params LongNameStruct[] elements) => GetLocalizedLongName(language, elements);
    }

    /// <summary>
    /// Exposes the static cluster-type lookup and the protected imported-element counter.
    /// </summary>
    private class Clusters : DsCClusterConverter
    {
        public Clusters(DsCCommonBusDataImporter importer) : base(importer) { }
        public static BASICVARDESC.vdbctcVDBusClusterTypeConstants TypeOf(ICluster cluster) => DetermineClusterType(cluster);
        public void Count() => IncrementImportedElementCount();
    }

    [Fact]
    public void PduTriggeringsMatchOnlyTheSamePduObject()
    {
        IPDU pdu = new IPDU();
        var same = new IPDUTriggering { IPDU = pdu };
        var list = new List<IIPDUTriggering> { new IPDUTriggering { IPDU = new IPDU() }, null, same };
        // Match compares the PDU by reference, so a triggering holding a different IPDU instance
        // and the null entry are both skipped.
        Assert.Equal(new[] { same }, list.FindAll(new IsPDUTriggered(pdu).Match));
    }

    [Fact]
    public void LocalizedTextsMatchLanguageIgnoringCase()
    {
        var helper = new Helper();
        var en = new DescriptionStruct { Language = "en", Language_isSet = true };
        var de = new DescriptionStruct { Language = "de", Language_isSet = true };
        var unset = new DescriptionStruct { Language = "fr" };
        // 'DE' finds 'de' regardless of case and an empty language falls back to the first entry;
        // a null language, an entry whose Language_isSet is false, or no match gives a default
        // struct with null Language.
        Assert.Equal("de", helper.Description("DE", en, de).Language);
        Assert.Equal("en", helper.Description("", en, de).Language);
        Assert.Null(helper.Description("fr", unset, en).Language);
        Assert.Null(helper.Description(null, en).Language);
        var longName = new LongNameStruct { Language = "en-US", Language_isSet = true };
        // The default struct is skipped and 'EN-us' matches 'en-US' ignoring case; a non-matching
        // language gets no fallback.
        Assert.Equal("en-US", helper.LongName("EN-us", new LongNameStruct(), longName).Language);
        Assert.Null(helper.LongName("de", longName).Language);
        helper.SetLanguage("de");
        helper.SetAlternativeLanguage("en");
        Assert.Equal("de", helper.GetLanguage());
        Assert.Equal("en", helper.GetAlternativeLanguage());
    }

    [Fact]
    public unsafe void CodingInfosAreKeptOncePerCoding()
    {
        var helper = new DsCBUSConversionHelper();
        var coding = new Coding();
        // A new info is returned only on the first add for a coding object; a repeat returns null,
        // and a different Coding instance finds nothing.
        DsCCodingInfo info = helper.AddCodingInfo(coding);
        Assert.NotNull(info);
        Assert.Null(helper.AddCodingInfo(coding));
        Assert.Same(info, helper.GetCodingInfo(coding));
        Assert.Null(helper.GetCodingInfo(new Coding()));
        double value = 5;
        // With these base-type codes the call reports false for 5 and 22 and true for 6 and 21,
        // and the value is 5 again after all four calls.
        Assert.False(DsCCodingInfo.IncDecValueDependingOnType(&value, (CmnDSBaseInterfaces.BaseType)5, true));
        Assert.True(DsCCodingInfo.IncDecValueDependingOnType(&value, (CmnDSBaseInterfaces.BaseType)6, true));
        Assert.True(DsCCodingInfo.IncDecValueDependingOnType(&value, (CmnDSBaseInterfaces.BaseType)21, false));
        Assert.False(DsCCodingInfo.IncDecValueDependingOnType(&value, (CmnDSBaseInterfaces.BaseType)22, false));
        Assert.Equal(5, value);
    }

    [Theory]
    [InlineData(8, "cUInt8")]
    [InlineData(9, "cUInt16")]
    [InlineData(16, "cUInt16")]
    [InlineData(32, "cUInt32")]
    [InlineData(33, "cUInt64")]
    [InlineData(64, "cUInt64")]
    [InlineData(65, "cBitField")]
    [InlineData(0, "cUInt8")]
    public unsafe void GenericBaseTypeFollowsBitLength(long bits, string expected)
    {
        // Bit lengths round up to the next unsigned width (9 to 16, 33 to 64); 0 also gives the
        // 8-bit type and anything over 64 becomes a bit field.
        Assert.Equal(expected, DsCBUSConversionHelper.determinGenericBaseType(&bits).ToString());
    }

    [Fact]
    public void ClusterTypeFollowsProtocol()
    {
        // Only a set CAN or LIN protocol yields a known type; FlexRay, an unset protocol flag and
        // a null cluster all give unknown.
        Assert.Equal(BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcCAN, Clusters.TypeOf(new Cluster { Protocol = ProtocolType.CAN, Protocol_isSet = true }));
        Assert.Equal(BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcLIN, Clusters.TypeOf(new Cluster { Protocol = ProtocolType.LIN, Protocol_isSet = true }));
        Assert.Equal(BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcUnknown, Clusters.TypeOf(new Cluster { Protocol = ProtocolType.FlexRay, Protocol_isSet = true }));
        Assert.Equal(BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcUnknown, Clusters.TypeOf(new Cluster { Protocol = ProtocolType.CAN }));
        Assert.Equal(BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcUnknown, Clusters.TypeOf(null));
    }

    [Fact]
    public void RasterTimingNeedsACycleAndResetRestoresDefaults()
    {
        using var importer = new DsCCommonBusDataImporter();
        var raster = new DsCRasterConverter(importer);
        Assert.Throws<InvalidOperationException>(() => raster.GetCycle());
        raster.SetCycle(10000);
        // The expected 1.5625 equals 1 000 000 / (10000 × 64).
        Assert.Equal(1.5625, raster.TriggersPerSecondForCycleRepetition(64));
        // IDs count up from 0, and reset clears the cycle, restores 64 cycles and restarts IDs at
        // 0.
        Assert.Equal(0u, raster.GetNewRasterID());
        Assert.Equal(1u, raster.GetNewRasterID());
        raster.reset();
        Assert.Throws<InvalidOperationException>(() => raster.GetCycle());
        Assert.Equal(64u, raster.GetNumberOfCycles());
        Assert.Equal(0u, raster.GetNewRasterID());
    }

    [Fact]
    public unsafe void ClusterConverterSetsUpResetsAndDisposesItsSubConverters()
    {
        using var importer = new DsCCommonBusDataImporter();
        var clusters = new Clusters(importer);
        // The sub-converter shares the importer's conversion helper and error info instead of
        // making its own.
        Assert.Same(importer.GetBUSConversionHelper(), clusters.GetBUSConversionHelper());
        Assert.True(importer.GetUserErrorInfo() == clusters.GetUserErrorInfo() && clusters.GetUserErrorInfo() != null);
        Assert.NotNull(clusters.GetScalingConverter());
        Assert.NotNull(clusters.GetTypedefConverter());
        DsCRasterConverter raster = clusters.GetRasterConverter();
        raster.SetCycle(1);
        raster.GetNewRasterID();
        clusters.Count();
        // Resetting the cluster converter resets its raster converter too, but the
        // imported-element count stays at 1.
        clusters.reset();
        Assert.Throws<InvalidOperationException>(() => raster.GetCycle());
        Assert.Equal(0u, raster.GetNewRasterID());
        Assert.Equal(1u, clusters.GetImportedElementCount());
        clusters.Dispose();
    }
}
