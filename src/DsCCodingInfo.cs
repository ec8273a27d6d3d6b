/*
 * Holds extra data for one model coding: weak minimum and maximum limits and a display format,
 * each set and read through plain accessors with no checks. Instances are created and stored by
 * DsCBUSConversionHelper.AddCodingInfo. A static helper steps a double by one, but only for base
 * types whose enum value lies in a fixed range.
 */
using System;
using dSPACE.Common.BusData.Model.Interfaces;

internal class DsCCodingInfo : IDisposable
{
	/// <summary>
	/// Inclusive bounds on the integer value of a BaseType for IncDecValueDependingOnType; types
	/// outside 6 to 21 leave the value unchanged.
	/// </summary>
	private const int MinIncDecBaseType = 6;
	private const int MaxIncDecBaseType = 21;

	private ICoding m_pCoding;
	private CmnDSBaseInterfaces.BaseType m_nBaseType;
	private double m_dblMinWeak;
	private double m_dblMaxWeak;
	private string m_pDisplayFormat;

	public DsCCodingInfo(ICoding pCoding)
	{
	   // Only the coding is set here; the weak limits start at 0 and the display format at null
	   // until their setters are called.
	   m_pCoding = pCoding;
	}

	/*********************************************************************
	   Cleanup of DsCCodingInfo
	*********************************************************************/
	private void Cleanup()
	{
	}

	/*********************************************************************
	   Read the MinWeak for additional info.
	*********************************************************************/
	public double GetMinWeak()
	{
	   return m_dblMinWeak;
	}

	/*********************************************************************
	   Set the MinWeak for additional info.
	*********************************************************************/
	public void SetMinWeak(double dblValue)
	{
	   m_dblMinWeak = dblValue;
	}

	/*********************************************************************
	   Read the MaxWeak for additional info.
	*********************************************************************/
	public double GetMaxWeak()
	{
	   return m_dblMaxWeak;
	}

	/*********************************************************************
	   Set the MaxWeak for additional info.
	*********************************************************************/
	public void SetMaxWeak(double dblValue)
	{
	   m_dblMaxWeak = dblValue;
	}

	/*********************************************************************
	   Read the DisplayFormat for additional info.
	*********************************************************************/
	public string GetDisplayFormat()
	{
	   return m_pDisplayFormat;
	}

	/*********************************************************************
	   Set the DisplayFormat for additional info.
	*********************************************************************/
	public void SetDisplayFormat(string strDisplayFormat)
	{
	   m_pDisplayFormat = strDisplayFormat;
	}

	/*********************************************************************
	   Method to increment or decrement used for computing by dependend
	   on BaseType
	*********************************************************************/
	public static unsafe bool IncDecValueDependingOnType(double* dblValue, CmnDSBaseInterfaces.BaseType nBaseType, bool bIncrement)
	{
	   bool bRet = false;
	   // Changes the value in place through the pointer and returns true only inside the range:
	   // 10.5 with a type of value 6 and bIncrement true becomes 11.5, while with a type of value
	   // 22 it stays 10.5 and false is returned.
	   if ((((int)nBaseType) >= MinIncDecBaseType) &&
	       (((int)nBaseType) <= MaxIncDecBaseType))
	   {
	      if (bIncrement == true)
	      {
	         *dblValue = *dblValue + 1;
	      }
	      else
	      {
	         *dblValue = *dblValue - 1;
	      }
	      bRet = true;
	   }
	   return bRet;
	}

	protected virtual void Dispose(bool disposing)
	{
	   if (disposing)
	   {
	      Cleanup();
	   }
	}

	public void Dispose()
	{
	   Dispose(true);
	   GC.SuppressFinalize(this);
	}
}
