// Stand-in for the Prinovio list view's data source interface (the plug-in's TableViewCell is in src/Prinovio).
namespace Prinovio
{
	/// <summary>
	/// What a TableView asks of the screen that fills it: how many rows, how high each is, and the
	/// cell that shows a row.
	/// </summary>
	public interface ITableViewDataSource
	{
		int GetNumberOfRowsForTableView(TableView tableView);

		float GetHeightForRowInTableView(TableView tableView, int row);

		TableViewCell GetCellForRowInTableView(TableView tableView, int row);
	}
}
