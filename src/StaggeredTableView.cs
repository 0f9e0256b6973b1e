/*
 * Creates one cell per data item under Content, one at a time, 0.05 seconds apart, and passes each
 * cell its item through ITableViewCell. For example, with 10 items the first cell appears at once
 * and the last about 0.45 s later.
 */
using UnityEngine;

public class StaggeredTableView : EvleTra.TELSAREXBaseMonoBehaviour
{
    public GameObject CellInstance;
    public GameObject Content;
    private int currentItemIndex;
    private int totalItemCount;

    private object[] tableData;

    private int delayedCallId;

    public void SetData(object[] data)
    {        
        this.tableData = data;
        this.currentItemIndex = 0;
        this.totalItemCount = this.tableData.Length;

        this.CreateCell();
    }

    private void CreateCell()
    {
        if(this.Content == null)
        {
            return;
        }

        if(this.currentItemIndex >= this.totalItemCount)
        {
            return;
        }

        GameObject go = Instantiate(this.CellInstance, this.Content.transform, false);
        go.GetComponent<ITableViewCell>().SetData(this.tableData[this.currentItemIndex]);
        this.currentItemIndex++;
        if(this.currentItemIndex < this.totalItemCount)
        {
            // The id is kept so that OnDestroy can cancel a pending step.
            this.delayedCallId = LeanTween.delayedCall(0.05f, () =>
            {
                this.CreateCell();
            }).id;
        }
    }

    private void OnDestroy()
    {
        LeanTween.cancel(this.delayedCallId);
        base.OnDestroy();
    }
}
