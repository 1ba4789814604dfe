namespace SUSReport
{
	using System.Data;

	/// <summary>
	/// Typed DataSet for susClientNodes, keyed on CompID so that a second Fill refreshes its rows.
	/// </summary>
	public class dsClientNodes : DataSet
	{
		public dsClientNodes()
		{
			DataTable table = Tables.Add("susClientNodes");
			DataColumn key = table.Columns.Add("CompID", typeof(int));
			table.Columns.Add("CompName", typeof(string));
			table.Columns.Add("CompSUSID", typeof(string));
			table.Columns.Add("CompLastIP", typeof(string));
			table.PrimaryKey = new DataColumn[] {key};
		}
	}
}
