using Assets.Scripts.BaseObjects;

/// <summary>
/// The entry CommunityListViewModel appends after a full page: the list shows a footer cell there,
/// which loads the next page. It carries no data.
/// </summary>
public class FooterCellData : Singleton<FooterCellData>
{
    private FooterCellData()
    {
    }
}
