namespace SUSReport
{
	using System.Data;

	/// <summary>
	/// Typed DataSet for susLogTasks, keyed on susLogTaskID so that a second Fill refreshes its rows.
	/// </summary>
	public class dsLogTasks : DataSet
	{
		public dsLogTasks()
		{
			DataTable table = Tables.Add("susLogTasks");
			DataColumn key = table.Columns.Add("susLogTaskID", typeof(int));
			table.Columns.Add("susHost", typeof(string));
			table.Columns.Add("susLogPath", typeof(string));
			table.PrimaryKey = new DataColumn[] {key};
		}
	}
}
