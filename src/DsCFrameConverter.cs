/*
 * Converter for CAN and LIN frame triggerings built on DsCBaseConverter, with one method per
 * protocol that takes a model triggering and a frame item pointer.
 */
using dSPACE.Common.BusData.Model.Interfaces;

/******************** FRAME TRIGGERING CONVERTER *************************/
internal class DsCFrameConverter : DsCBaseConverter
{
	/*
		constructor for Frame converter
	*/
	public DsCFrameConverter(DsCCommonBusDataImporter pCommonBusDataImporter) : base(pCommonBusDataImporter)
	{
	}

	private void Cleanup()
	{
	}

	protected unsafe void ConvertCANFrameTriggering(ICANFrameTriggering pFrameTriggering, VDbcFrameItem* spFrame)
	{
	}

	protected unsafe void ConvertLINFrameTriggering(ILINFrameTriggering pFrameTriggering, VDbcFrameItem* spFrame)
	{
	}

	/// <summary>
	/// Cleanup comes first; the finally makes sure the base dispose still runs if it throws.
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
