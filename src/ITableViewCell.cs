/// <summary>
/// Contract for a table cell filled from an untyped data object.
/// </summary>
public interface ITableViewCell {
	void SetData (object data);
}
