/*
 * Displays one table row of up to three invitable friends in three sub-cells and turns a tap on
 * one of them into an index into the view model's presented list. SetData stores the row and fills
 * the sub-cells. DidTapCell computes the index and forwards it through DidSelectFriend, which
 * FriendsInvite sets when it creates the cell.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EvleTra;
using Prinovio;

public class FriendsInviteCell : TableViewCell
{
    private FacebookInvitableFriend[] facebookInviteFriends;

    public UnityAction<bool, int> DidSelectFriend;

    [SerializeField]
    public InvitableFriendCell InvitableFriendCell1;
    [SerializeField]
    public InvitableFriendCell InvitableFriendCell2;
    [SerializeField]
    public InvitableFriendCell InvitableFriendCell3;

    private int  Row;

    #region Monobehaviour Impl.

    void Start()
    {
        InvitableFriendCell1.DidTapCell = DidTapCell;
        InvitableFriendCell2.DidTapCell = DidTapCell;
        InvitableFriendCell3.DidTapCell = DidTapCell;
    }

    void Update()
    {
    }

    #endregion

    public void SetData (FacebookInvitableFriend[] data, int row)
    {
        facebookInviteFriends = data; 
        Row = row;

        // Each slot's entry, null included, goes to the sub-cell for that column along with the
        // column number 0 to 2.
        for (int i = 0; i < facebookInviteFriends.Length; i ++)
        {
            var friend = facebookInviteFriends [i];

            switch (i) {
            case 0:
                InvitableFriendCell1.SetData (friend, i);
                break;
            case 1:
                InvitableFriendCell2.SetData (friend, i);
                break;
            case 2:
                InvitableFriendCell3.SetData (friend, i);
                break;
            default:
                break;
            }
        }
    }


    #region Invitable Events
    public void DidTapCell (bool isSelected, int column)
    {
        // For example, a tap on column 2 of row 4 gives index 14.
        var index = (Row * 3) + column;
        DidSelectFriend (isSelected, index);
    }
    #endregion
}
