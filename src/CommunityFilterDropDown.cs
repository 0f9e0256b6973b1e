/*
 * Shows the selected community sort option in a label and fades the option list open and closed.
 * SelectItem records the sort type and toggles the list. GetSortType returns the last recorded
 * type for CommunityFilter's search.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommunityFilterDropDown : EvleTra.TELSAREXBaseMonoBehaviour {
    public GameObject Container;
    public GameObject Content;

    public UnityAction<int> OnChanged;
    public Text DrowDownText;

    int tweenId;

    public OKConstants.CommunityCriteriaSortType lastSelectedSortType;

    // Use this for initialization
    protected override void Start () {
        base.Start();
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void SetupLayout(int index)
    {
        // An index outside the five sort types clears the label but is still stored as the sort
        // type.
        switch ((OKConstants.CommunityCriteriaSortType)index)
        {
            case OKConstants.CommunityCriteriaSortType.Login:
                DrowDownText.text = "SON GÖRÜNÜM";
                break;
            case OKConstants.CommunityCriteriaSortType.Coin:
                DrowDownText.text = "ALTIN";
                break;
            case OKConstants.CommunityCriteriaSortType.Level:
                DrowDownText.text = "SEVİYE";
                break;
            case OKConstants.CommunityCriteriaSortType.TotalMatch:
                DrowDownText.text = "MAÇ SAYISI";
                break;
            case OKConstants.CommunityCriteriaSortType.Win:
                DrowDownText.text = "BAŞARI ORANI";
                break;
            default:
                DrowDownText.text = string.Empty;
                break;
        }
        this.lastSelectedSortType = (OKConstants.CommunityCriteriaSortType)index;
    }

    public void SelectItem(int index)
    {
        SetupLayout(index);
        ToggleList();
    }

    void ToggleList()
    {
        CanvasGroup cvg = Container.GetComponent<CanvasGroup>();

        // Cancelling the running fade stops an earlier open or close from finishing on top of this
        // one.
        LeanTween.cancel(tweenId);

        // A hidden list is shown at alpha 0 and fades in over 0.4 s; a visible list fades out over
        // 0.2 s and is then deactivated.
        if (!Container.activeInHierarchy)
        {
            cvg.alpha = 0;
            Container.SetActive(true);
            tweenId = LeanTween.alphaCanvas(cvg, 1f, 0.4f).id;
        }
        else
        {
            tweenId = LeanTween.alphaCanvas(cvg, 0f, 0.2f).setOnComplete(() =>
            {
                // Unity's null check skips the deactivation if this component was destroyed during
                // the fade.
                if (this == null || gameObject == null)
                {
                    return;
                }
                Container.SetActive(false);
            }).id;
        }
    }

    public void ShowList()
    {
        // This is also a toggle, so calling it while the list is open closes the list.
        ToggleList();
    }

    public OKConstants.CommunityCriteriaSortType GetSortType()
    {
        return this.lastSelectedSortType;
    }
}
