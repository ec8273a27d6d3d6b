using System;
using System.Collections;

internal class DsCBaseConverter : IDisposable
{
	private DsCCommonBusDataImporter m_pCommonBusDataImporter;
	private uint m_nImportedElementCount;
	private uint m_nImportedFSElementCount;
	/// <summary>
	/// Emptied by reset so a repeated conversion starts with no renames from the last run.
	/// </summary>
	private Hashtable m_pAutoRenamedObjects;

	/*
	   Constructor for class DsCBaseConverter
	*/
	public DsCBaseConverter(DsCCommonBusDataImporter pCommonBusDataImporter)
	{
		// Language, error info and the conversion helper are all taken from this importer, so it
		// must not be null.
		m_pCommonBusDataImporter			= pCommonBusDataImporter;
		m_nImportedElementCount				= 0;
		m_nImportedFSElementCount			= 0;
		m_pAutoRenamedObjects				= new Hashtable();
	}

	/*
	  Returns a pointer to the common bus data importer class
	*/
	public DsCCommonBusDataImporter GetCommonBusDataImporter()
	{
		return m_pCommonBusDataImporter;
	}

	/*
	  Returns the import errorinfo object
	*/
	public unsafe DsCUserErrorInfo* GetUserErrorInfo()
	{
		return m_pCommonBusDataImporter.GetUserErrorInfo();
	}

	/*
	  Returns the bus conversion helper
	*/
	public DsCBUSConversionHelper GetBUSConversionHelper()
	{
		return m_pCommonBusDataImporter.GetBUSConversionHelper();
	}

	/*
	  Returns the import element count
	*/
	public uint GetImportedElementCount()
	{
		return m_nImportedElementCount;
	}

	/*
	  Returns the import framesignal element count
	*/
	public uint GetImportedFSElementCount()
	{
		return m_nImportedFSElementCount;
	}

	/*
	  Reset the bus converter in order to allow repeated bus data version conversions
	  to import a bus system. Reseting is necessary in order to recreate all bus elements
	  and to get rid of obsolete pointers.
	*/
	public virtual void reset()
	{
		// The element counters are not cleared here, so they keep counting across repeated
		// conversions.
		m_pAutoRenamedObjects.Clear();
	}

	/*
	  Increments the import element count by one.
	*/
	protected void IncrementImportedElementCount()
	{
		// Unsigned counter; after 4294967295 it wraps to 0 unless the code runs in a checked
		// context.
		m_nImportedElementCount += 1;
	}

	/*
	  Increments the import framesignal element count by one.
	*/
	protected void IncrementImportedFSElementCount()
	{
		m_nImportedFSElementCount += 1;
	}

	protected virtual void Dispose(bool disposing)
	{
	}

	public void Dispose()
	{
		Dispose(true);
		// No finalizer is declared here, but a subclass that adds one is then not run twice.
		GC.SuppressFinalize(this);
	}
}
