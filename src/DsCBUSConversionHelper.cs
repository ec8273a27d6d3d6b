/*
 * Keeps settings shared during one import: a preferred and an alternative language, and a table
 * that maps each model coding object to one DsCCodingInfo holding extra data for it. AddCodingInfo
 * creates an entry once per coding and GetCodingInfo looks it up later, so a coding must be added
 * before it can be found. Two protected helpers pick a language-specific entry from description or
 * long-name arrays, and two static helpers map a cluster protocol and a bit length to target type
 * constants. Disposal follows the standard disposing pattern.
 */
using System;
using System.Collections;
using dSPACE.Common.BusData.Model.Interfaces;

internal class DsCBUSConversionHelper : IDisposable
{
	/// <summary>
	/// Null until SetLanguage or SetAlternativeLanguage is called; the getters return whatever was
	/// stored, null included.
	/// </summary>
	private string m_pLanguage;
	private string m_pAlternativeLanguage;
	/// <summary>
	/// Keyed by the ICoding object through its Equals and GetHashCode, with DsCCodingInfo values; a
	/// null coding makes Hashtable throw ArgumentNullException in ContainsKey and Add.
	/// </summary>
	private readonly Hashtable m_CodingInfos = new Hashtable();

	public DsCBUSConversionHelper()
	{
	}

	/*********************************************************************
	   Cleanup for CConvHelper class
	*********************************************************************/
	private void Cleanup()
	{
	}

	/*********************************************************************
	   Return current language setting
	*********************************************************************/
	public string GetLanguage()
	{
	   return m_pLanguage;
	}

	/*********************************************************************
	   Set language for additional info.
	*********************************************************************/
	public void SetLanguage(string strlanguage)
	{
	   m_pLanguage = strlanguage;
	}

	/*********************************************************************
	   Return current alternative language setting
	*********************************************************************/
	public string GetAlternativeLanguage()
	{
	   return m_pAlternativeLanguage;
	}

	/*********************************************************************
	   Set alternative language for additional info.
	*********************************************************************/
	public void SetAlternativeLanguage(string strlanguage)
	{
	   m_pAlternativeLanguage = strlanguage;
	}

	/*********************************************************************
	   Add a class for additional info.
	*********************************************************************/
	public DsCCodingInfo AddCodingInfo(ICoding pCoding)
	{
	   DsCCodingInfo retCoding = null;

	   // A coding already in the table is not replaced, and the call then returns null instead of
	   // the existing entry, so after a repeated add the caller must use GetCodingInfo.
	   if (m_CodingInfos.ContainsKey(pCoding) == false)
	   {
	      retCoding = new DsCCodingInfo(pCoding);
	      m_CodingInfos.Add(pCoding, retCoding);
	   }

	   return retCoding;
	}

	/*********************************************************************
	   Get a coding corresponding to given model coding.
	*********************************************************************/
	public DsCCodingInfo GetCodingInfo(ICoding pCoding)
	{
	   DsCCodingInfo retCoding = null;

	   // Returns null for any coding never passed to AddCodingInfo.
	   if (true == m_CodingInfos.ContainsKey(pCoding))
	   {
	      retCoding = (DsCCodingInfo)m_CodingInfos[pCoding];
	   }

	   return retCoding;
	}

	/*********************************************************************
	   Select an entry from a DescriptionStruct[] with
	   appropriate language. If language is empty then the first 
	   element is returned.
	*********************************************************************/
	protected DescriptionStruct GetLocalizedDescription(string pLanguage, DescriptionStruct[] pLocalizedElements)
	{
	   DescriptionStruct LocDescriptionElement = default(DescriptionStruct);
	   int nIndex;

	   // Only the exact empty string takes the first element; a null language is not treated as
	   // empty and goes through the matching loop.
	   if ("" != pLanguage)
	   {
	      for (nIndex = 0; nIndex < pLocalizedElements.Length; nIndex++)
	      {
	         DescriptionStruct element = pLocalizedElements[nIndex];

	         // Entries without a set language are skipped, and the comparison ignores case under
	         // the current culture, so "de" against the entries "en" and "DE" picks the second;
	         // the first match ends the scan.
	         if ((true == element.Language_isSet) && 
	            ( 0 == string.Compare(pLanguage, element.Language, StringComparison.CurrentCultureIgnoreCase)))
	         {
	            LocDescriptionElement = element;
	            break;
	         }
	      }
	   }
	   else if (0 < pLocalizedElements.Length)
	   {
	      LocDescriptionElement = pLocalizedElements[0];
	   }

	   // With no match, or an empty language and an empty array, this is
	   // default(DescriptionStruct), which the caller can tell from a real entry only by its
	   // fields.
	   return LocDescriptionElement;
	}

	/*********************************************************************
	  Select an entry from a LongNameStruct[] with
	  appropriate language. If language is empty then the first 
	  element is returned.
	*********************************************************************/
	protected LongNameStruct GetLocalizedLongName(string pLanguage, LongNameStruct[] pLocalizedElements)
	{
	   LongNameStruct LocDescriptionElement = default(LongNameStruct);
	   int nIndex;

	   // Same selection rules as GetLocalizedDescription, applied to LongNameStruct; an unmatched
	   // language likewise yields default(LongNameStruct).
	   if ("" != pLanguage)
	   {
	      for (nIndex = 0; nIndex < pLocalizedElements.Length; nIndex++)
	      {
	         LongNameStruct element = pLocalizedElements[nIndex];

	         if ((true == element.Language_isSet) && 
	            ( 0 == string.Compare(pLanguage, element.Language, StringComparison.CurrentCultureIgnoreCase)))
	         {
	            LocDescriptionElement = element;
	            break;
	         }
	      }
	   }
	   else if (0 < pLocalizedElements.Length)
	   {
	      LocDescriptionElement = pLocalizedElements[0];
	   }

	   return LocDescriptionElement;	
	}

	/// <summary>
	/// Cleanup runs only when disposing is true; with false nothing is done.
	/// </summary>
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
	   // Tells the runtime not to finalize this object, since Dispose has already run.
	   GC.SuppressFinalize(this);
	}

	/*********************************************************************
	   Map the protocol of a cluster to the cluster type: CAN and LIN to
	   their constants, anything else unknown.
	*********************************************************************/
	public static BASICVARDESC.vdbctcVDBusClusterTypeConstants BusProtocol2VarDesc(ProtocolType protocol)
	{
	   switch (protocol)
	   {
	      case ProtocolType.CAN:
	         return BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcCAN;
	      case ProtocolType.LIN:
	         return BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcLIN;
	      default:
	         return BASICVARDESC.vdbctcVDBusClusterTypeConstants.vdbctcUnknown;
	   }
	}

	/// <summary>
	/// Reads the bit length through the pointer without changing it and picks the smallest unsigned
	/// type that holds it: 12 gives cUInt16, 33 gives cUInt64, and anything above 64, such as 65,
	/// stays cBitField. Zero or a negative length falls into the first branch and gives cUInt8. The
	/// pointer must point to a valid long.
	/// </summary>
	public static unsafe CmnDSBaseInterfaces.BaseType determinGenericBaseType(long* rBitLength)
	{
	   CmnDSBaseInterfaces.BaseType retval = CmnDSBaseInterfaces.BaseType.cBitField;

	   if (8 >= *rBitLength){
	      retval = CmnDSBaseInterfaces.BaseType.cUInt8;
	   } else if(16 >= *rBitLength){
	      retval = CmnDSBaseInterfaces.BaseType.cUInt16;
	   } else if(32 >= *rBitLength){
	      retval = CmnDSBaseInterfaces.BaseType.cUInt32;
	   } else if(64 >= *rBitLength){
	      retval = CmnDSBaseInterfaces.BaseType.cUInt64;
	   }

	   return retval;
	}
}
