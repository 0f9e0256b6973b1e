/*
 * Table cell for the row after the last profile row; it records its row number and otherwise
 * ignores its data and visibility notices.
 */
using Prinovio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EvleTra;

public class CommunityListFooterCell : TableViewCell
{
    private int Row;
    void Start()
    {
    }

    void Update()
    {
    }

    public void SetData(Profile[] data, int row)
    {
        Row = row;
    }

    public void NotifyBecameVisible()
    {
    }
}
