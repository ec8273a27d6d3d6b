/*
   Constructor and cleanup of the cluster converter; the rest stands in DsCCommonCluster.cs.
*/
internal partial class DsCClusterConverter
{
	public unsafe DsCClusterConverter(DsCCommonBusDataImporter pCommonBusDataImporter) : base(pCommonBusDataImporter)
	{
		// The scaling and typedef converters report into the importer's error info, so all three
		// converters share one importer.
		m_ScalingConverter = new DsCScalingConverter(pCommonBusDataImporter, GetUserErrorInfo());
		m_TypedefConverter = new DsCTypedefConverter(pCommonBusDataImporter, GetUserErrorInfo());
		m_RasterConverter = new DsCRasterConverter(pCommonBusDataImporter);
	}

	private void Cleanup()
	{
	}
}
