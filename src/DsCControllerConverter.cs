/*
 * Converter for LIN communication controllers built on DsCBaseConverter; its conversion method
 * writes into a controller item reached by pointer.
 */
using dSPACE.Common.BusData.Model.Interfaces;

/********************** CONTROLLER CONVERTER *****************************/
internal class DsCControllerConverter : DsCBaseConverter
{
	/*
		constructor for Controller converter
	*/
	public DsCControllerConverter(DsCCommonBusDataImporter pCommonBusDataImporter) : base(pCommonBusDataImporter)
	{
	}

	private void Cleanup()
	{
	}

	protected unsafe void ConvertLINController(ILINCommunicationController pController, VDbcControllerItem* spController)
	{
	}

	/// <summary>
	/// The try/finally keeps the base dispose running if Cleanup throws.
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
