namespace SUSReport
{
	using System.Data;

	/// <summary>
	/// Typed DataSet for rows of v_susLogEntries; each page's select fills in the columns it asks for.
	/// </summary>
	public class dsSusLogEntries : DataSet
	{
	}
}
