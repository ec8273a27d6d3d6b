/********************** ECU CONVERTER ************************************/
internal class DsCECUConverter : DsCBaseConverter
{
	/// <summary>
	/// Only passes the importer to the base, which keeps it for the accessors.
	/// </summary>
	public DsCECUConverter(DsCCommonBusDataImporter pCommonBusDataImporter) : base(pCommonBusDataImporter)
	{
	}

	private void Cleanup()
	{
	}

	/// <summary>
	/// Cleanup runs before the base dispose, which a finally guards against a throwing Cleanup.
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
