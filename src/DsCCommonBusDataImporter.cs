using System;

/*
   The common bus data importer: every converter takes its language, error info and conversion
   helper from here.
*/
internal class DsCCommonBusDataImporter : IDisposable
{
	private readonly DsCBUSConversionHelper m_BUSConversionHelper;
	private unsafe DsCUserErrorInfo* m_pUserErrorInfo;

	public unsafe DsCCommonBusDataImporter()
	{
		m_BUSConversionHelper = new DsCBUSConversionHelper();
		// The importer owns this native block until Dispose; converters get the same pointer
		// through GetUserErrorInfo.
		m_pUserErrorInfo = (DsCUserErrorInfo*)Module1.@new((uint)sizeof(DsCUserErrorInfo));
	}

	/*
	  Returns the bus conversion helper
	*/
	public DsCBUSConversionHelper GetBUSConversionHelper()
	{
		return m_BUSConversionHelper;
	}

	/*
	  Returns the import errorinfo object
	*/
	public unsafe DsCUserErrorInfo* GetUserErrorInfo()
	{
		return m_pUserErrorInfo;
	}

	public unsafe void Dispose()
	{
		m_BUSConversionHelper.Dispose();
		Module1.delete(m_pUserErrorInfo);
		// Once disposed, GetUserErrorInfo returns null rather than the freed block.
		m_pUserErrorInfo = null;
	}
}
