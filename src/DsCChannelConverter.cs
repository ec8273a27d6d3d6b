/*
 * Converter for channels built on DsCBaseConverter, declaring CAN and LIN conversion entry points
 * that each take a model channel and a target channel item by pointer.
 */
using dSPACE.Common.BusData.Model.Interfaces;

/********************** CHANNEL CONVERTER *******************************/
internal class DsCChannelConverter : DsCBaseConverter
{
	/*
		constructor for Channel converter
	*/
	public DsCChannelConverter(DsCCommonBusDataImporter pCommonBusDataImporter) : base(pCommonBusDataImporter)
	{
	}

	private void Cleanup()
	{
	}

	protected unsafe void ConvertCANChannel(ICANChannel pChannel, VDbcChannelItem* spChannel)
	{
	}

	protected unsafe void ConvertLINChannel(ILINChannel pChannel, VDbcChannelItem* spChannel)
	{
	}

	/// <summary>
	/// Cleanup runs first; the finally keeps the base dispose running if it throws.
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
