/*
 * Defines the scaling, typedef and raster converters and the cluster converter that holds one of
 * each. The raster converter keeps a cycle time, a cycle count and a running raster ID, and turns
 * cycle time and repetition into a trigger rate. DsCClusterConverter.reset clears its own state
 * and then resets each held converter, and its Dispose releases itself and then the three held
 * converters in turn. DetermineClusterType maps a cluster's protocol to a cluster type through
 * DsCBUSConversionHelper.
 */
using dSPACE.Common.BusData.Model.Interfaces;

/************************ SCALING CONVERTER ******************************/
internal class DsCScalingConverter : DsCBaseConverter
{
	/// <summary>
	/// Error info pointer given at construction, kept beside the one the base reaches through the
	/// importer; the object it points to must outlive this converter.
	/// </summary>
	private unsafe DsCUserErrorInfo* m_UserErrorInfo;

	public unsafe DsCScalingConverter(DsCCommonBusDataImporter pCommonBusDataImporter, DsCUserErrorInfo* cUserErrorInfo) : base(pCommonBusDataImporter)
	{
		m_UserErrorInfo = cUserErrorInfo;
	}

	private void Cleanup()
	{
	}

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

/************************ TYPEDEF CONVERTER & RASTER CONVERTER ***********/
internal class DsCTypedefConverter : DsCBaseConverter
{
	private unsafe DsCUserErrorInfo* m_UserErrorInfo;

	public unsafe DsCTypedefConverter(DsCCommonBusDataImporter pCommonBusDataImporter, DsCUserErrorInfo* cUserErrorInfo) : base(pCommonBusDataImporter)
	{
		m_UserErrorInfo = cUserErrorInfo;
	}

	private void Cleanup()
	{
	}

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

internal class DsCRasterConverter : DsCBaseConverter
{
	private uint m_ulMaximumNumberOfCycles;
	/// <summary>
	/// Null until SetCycle is called and again after reset; GetCycle and the trigger rate methods
	/// read Value, which throws InvalidOperationException while it is null.
	/// </summary>
	private double? m_tCycle;
	private uint m_ulNumberOfCycles;
	private uint m_ulRasterID;

	public DsCRasterConverter(DsCCommonBusDataImporter pCommonBusDataImporter) : base(pCommonBusDataImporter)
	{
		// The constructor sets only the maximum and the ID, so the number of cycles stays 0 until
		// reset copies this 64 into it or SetNumberOfCycles is called.
		m_ulMaximumNumberOfCycles = 64;
		m_ulRasterID = 0;
	}

	private void Cleanup()
	{
	}

	public double GetCycle()
	{
		return m_tCycle.Value;
	}

	public void SetCycle(double dblCycle)
	{
		m_tCycle = dblCycle;
	}

	public uint GetNumberOfCycles()
	{
		return m_ulNumberOfCycles;
	}

	public void SetNumberOfCycles(uint ulNumberOfCycles)
	{
		m_ulNumberOfCycles = ulNumberOfCycles;
	}

	public override void reset()
	{
		base.reset();
		m_tCycle = null;
		m_ulNumberOfCycles = m_ulMaximumNumberOfCycles;
		m_ulRasterID = 0;
	}

	public double TriggersPerSecondForCycleCounter(int lCycleCounter)
	{
		// The rate comes from the stored number of cycles, passed on to
		// TriggersPerSecondForCycleRepetition.
		return TriggersPerSecondForCycleRepetition((int)m_ulNumberOfCycles);
	}

	public double TriggersPerSecondForCycleRepetition(int lCycleRepetition)
	{
		// Divides one million by cycle times repetition: a cycle of 1000 with repetition 10 gives
		// 1e6 / 10000 = 100. A repetition of 0 divides by zero in double arithmetic and gives an
		// infinite value, not an exception.
		return 1e+06 / (m_tCycle.Value * lCycleRepetition);
	}

	public uint GetNewRasterID()
	{
		// Returns the current ID and then advances it, so successive calls give 0, 1, 2 until
		// reset starts again at 0.
		uint rasterID = m_ulRasterID;
		m_ulRasterID++;
		return rasterID;
	}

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

internal partial class DsCClusterConverter : DsCBaseConverter
{
	private readonly DsCScalingConverter m_ScalingConverter;
	private readonly DsCTypedefConverter m_TypedefConverter;
	private readonly DsCRasterConverter m_RasterConverter;
	private double m_dblProgressStepSize;
	private int m_lNumberOfStaticSlots;

	/*********************************************************************
	   Get number of static slots
	*********************************************************************/
	public int GetNumberOfStaticSlots()
	{
	   return m_lNumberOfStaticSlots;
	}

	/*********************************************************************
	   Get raster converter
	*********************************************************************/
	public DsCRasterConverter GetRasterConverter()
	{
	   return m_RasterConverter;
	}

	/*********************************************************************
	   Get typedef converter 
	*********************************************************************/
	public DsCTypedefConverter GetTypedefConverter()
	{
	   return m_TypedefConverter;
	}

	/*********************************************************************
	   Get scaling converter
	*********************************************************************/
	public DsCScalingConverter GetScalingConverter()
	{
	   return m_ScalingConverter;
	}

	/*********************************************************************
	   Reset - the converter in order to allow repeated bus data version
	   conversions to import a bus system. Reseting is necessary in order
	   to recreate all bus elements and to get rid of obsolete pointers.
	*********************************************************************/
	public override void reset()
	{
	   base.reset();
	   // Clears the base table of renamed objects and the static slot count, then resets the
	   // raster, typedef and scaling converters so none keeps state from an earlier import.
	   m_lNumberOfStaticSlots = 0;

	   m_RasterConverter.reset();
	   m_TypedefConverter.reset();
	   m_ScalingConverter.reset();
	}

	/*********************************************************************
	   Returns the cluster type corresponding to the specified cluster
	   object (s. DsdBUSVarDescItfU_BusInfoItf.h )
	*********************************************************************/
	protected static BASICVARDESC.vdbctcVDBusClusterTypeConstants DetermineClusterType(ICluster pCluster)
	{
	   BASICVARDESC.vdbctcVDBusClusterTypeConstants retClusterType = BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcUnknown;
	   // A null cluster or one whose protocol is not set yields vdbctcUnknown; otherwise the
	   // protocol decides, with only CAN and LIN mapped to their own constants.
	   if (pCluster != null)
	   {
	      // CAN/LIN decides
	      if (pCluster.Protocol_isSet == true)
	      {
	         retClusterType = DsCBUSConversionHelper.BusProtocol2VarDesc(pCluster.Protocol);
	      }
	   }
	   return retClusterType;
	}

	protected unsafe void ConvertCANCluster(ICANCluster pCluster, VDbcClusterItem* spCluster)
	{
	}

	protected unsafe void ConvertLINCluster(ILINCluster pCluster, VDbcClusterItem* spCluster)
	{
	}

	protected override void Dispose(bool disposing)
	{
	   if (disposing)
	   {
	      // Each step sits in the finally of the one before, so Cleanup, the base dispose and the
	      // disposal of the raster, typedef and scaling converters all run even if an earlier step
	      // throws, and a later exception then replaces the earlier one. With disposing false only
	      // the base is called and the held converters are left alone.
	      try
	      {
	         Cleanup();
	      }
	      finally
	      {
	         try
	         {
	            base.Dispose(true);
	         }
	         finally
	         {
	            try
	            {
	               m_RasterConverter.Dispose();
	            }
	            finally
	            {
	               try
	               {
	                  m_TypedefConverter.Dispose();
	               }
	               finally
	               {
	                  m_ScalingConverter.Dispose();
	               }
	            }
	         }
	      }
	   }
	   else
	   {
	      base.Dispose(false);
	   }
	}
}
