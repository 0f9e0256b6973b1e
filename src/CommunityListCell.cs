/*
 * Displays one table row of up to four community profiles in four slot cells and turns a tap on
 * any slot into a flat profile index. Start points every slot's DidTapCell at DidTapSingleCell,
 * and SetData stores the row number that the tap handler later combines with the slot's column.
 */
using EvleTra;
using Prinovio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommunityListCell : TableViewCell
{
    private Profile[] CommunityProfiles;
    public UnityAction<int> DidTapProfile;
    public CommunitySingleCell CommunitySingleCell1;
    public CommunitySingleCell CommunitySingleCell2;
    public CommunitySingleCell CommunitySingleCell3;
    public CommunitySingleCell CommunitySingleCell4;
    
    
    private int Row;

    void Start()
    {
        CommunitySingleCell1.DidTapCell = DidTapSingleCell;
        CommunitySingleCell2.DidTapCell = DidTapSingleCell;
        CommunitySingleCell3.DidTapCell = DidTapSingleCell;
        CommunitySingleCell4.DidTapCell = DidTapSingleCell;
    }

    void Update()
    {
    }

    public void SetData(Profile[] data, int row,bool desiredVelocity)
    {
        CommunityProfiles = data;
        Row = row;

        // All four slots are set; those past the end of a short row get null, which hides them.
        for (int i = 0; i < 4; i++)
        {
            Profile item = i < CommunityProfiles.Length ? CommunityProfiles[i] : null;
            switch (i)
            {
                case 0:
                    CommunitySingleCell1.SetData(item,0, desiredVelocity);
                    break;

                case 1:
                    CommunitySingleCell2.SetData(item,1, desiredVelocity);
                    break;

                case 2:
                    CommunitySingleCell3.SetData(item,2, desiredVelocity);
                    break;

                case 3:
                    CommunitySingleCell4.SetData(item,3, desiredVelocity);
                    break;
            }
        }
    }

    /// <summary>
    /// Converts a slot's column into an index into the full profile list, assuming four profiles
    /// per row: row 2, column 1 gives 2 * 4 + 1 = 9. DidTapProfile must be assigned before any tap,
    /// since it is invoked without a check.
    /// </summary>
    public void DidTapSingleCell(int column)
    {
        int index = Row* 4 + column;
        DidTapProfile(index);       
    }
}
