/*
 * Converter for CAN and LIN ECU connectors built on DsCBaseConverter, with one conversion entry
 * point per protocol that writes into a connector item reached by pointer.
 */
using dSPACE.Common.BusData.Model.Interfaces;

/********************** CONNECTOR CONVERTER *****************************/
internal class DsCConnectorConverter : DsCBaseConverter
{
	/*
		constructor for Connector converter
	*/
	public DsCConnectorConverter(DsCCommonBusDataImporter pCommonBusDataImporter) : base(pCommonBusDataImporter)
	{
	}

	private void Cleanup()
	{
	}

	protected unsafe void ConvertCANConnector(ICANECUConnector pConnector, VDbcConnectorItem* spConnector)
	{
	}

	protected unsafe void ConvertLINConnector(ILINECUConnector pConnector, VDbcConnectorItem* spConnector)
	{
	}

	/// <summary>
	/// The base dispose sits in a finally so it runs even when Cleanup throws.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				Cleanup();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
}
