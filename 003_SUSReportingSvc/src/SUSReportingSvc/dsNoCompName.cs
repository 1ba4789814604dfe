namespace SUSReportingSvc
{
	using System.Data;

	/// <summary>
	/// Typed DataSet for the clients without a computer name (v_susNoCompName).
	/// </summary>
	public class dsNoCompName : DataSet
	{
	}
}
