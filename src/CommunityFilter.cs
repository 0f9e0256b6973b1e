/*
 * Holds the community search filters: three sliders for online status, gender and VIP, plus a sort
 * dropdown. SetCriteria copies an existing criteria object onto the controls, and SearchCommunity
 * builds a new criteria object from them and passes it to FilteredSearch. Each slider position is
 * an integer code. Its Changed handler turns the code into a label, and SearchCommunity turns it
 * into a request parameter.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.APIs;
using UnityEngine.Events;
using EvleTra;

public class CommunityFilter : TELSAREXBaseMonoBehaviour {
    public UnityEngine.UI.Slider OnlineSlider;
    public UnityEngine.UI.Slider GenderSlider;
    public UnityEngine.UI.Slider VIPSlider;

    public Text OnlineSliderText;
    public Text GenderSliderText;
    public Text VIPSliderText;
    public CommunityFilterDropDown FilterDropDown;

    public CommunityListCriteria criteria;

    public UnityAction<CommunityListCriteria> FilteredSearch;
    
    // Use this for initialization
    protected override void Start () {
        base.Start();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetCriteria(CommunityListCriteria criteria)
    {
        this.criteria = criteria;
        SetupLayout();
    }

    void SetupLayout()
    {
        // Dropdown
        FilterDropDown.SetupLayout((int)criteria.SortType);

        // Setup Params
        var parameters = criteria.Parameters;

        // Gender
        if (parameters.ContainsKey("gender") && parameters["gender"] != null)
        {
            // A gender parameter that is missing or null shows as position 2, which
            // SearchCommunity sends as a null gender.
            GenderSlider.value = criteria.GetIntValueForGender();
        }
        else
        {
            GenderSlider.value = 2;
        }
        // Calling the handler updates the label and also plays the button sound, so SetCriteria
        // plays that sound three times.
        GenderSliderChanged();

        // Online attribute
        if (parameters.ContainsKey("online") && parameters["online"] != null)
        {
            OnlineSlider.value = criteria.GetIntValueForOnline();
        }
        else
        {
            // Online and VIP default to position 1, which SearchCommunity sends as "false".
            OnlineSlider.value = 1;
        }
        OnlineSliderChanged();

        // VIP attribute
        if (parameters.ContainsKey("vip") && parameters["vip"] != null)
        {
            VIPSlider.value = criteria.GetIntValueForVIP();
        }
        else
        {
            VIPSlider.value = 1;
        }
        VIPSliderChanged();
    }

    public void OnlineSliderChanged()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        // Only position 0 has its own label; 1 and any other value share the same one.
        switch ((int)OnlineSlider.value)
        {
            case 0:
                OnlineSliderText.text = "ÇEVRİMİÇİ";
                break;
            case 1:
                OnlineSliderText.text = "HEPSİ";
                break;
            default:
                OnlineSliderText.text = "HEPSİ";
                break;
        }
    }

    public void GenderSliderChanged()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        switch ((int)GenderSlider.value)
        {
            // Positions 0 and 1 match the female and male values SearchCommunity sends; 2 and
            // anything else share the catch-all label.
            case 0:
                GenderSliderText.text = "KADIN";
                break;
            case 1:
                GenderSliderText.text = "ERKEK";
                break;
            case 2:
                GenderSliderText.text = "HEPSİ";
                break;
            default:
                GenderSliderText.text = "HEPSİ";
                break;
        }
    }

    public void VIPSliderChanged()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        switch ((int)VIPSlider.value)
        {
            case 0:
                VIPSliderText.text = "VIP";
                break;
            case 1:
                VIPSliderText.text = "HEPSİ";
                break;
            default:
                VIPSliderText.text = "HEPSİ";
                break;
        }
    }

    public void SearchCommunity()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);

        OKConstants.CommunityCriteriaSortType sortType = this.FilterDropDown.GetSortType();

        // A new instance is created on each search, so the criteria given to SetCriteria stays
        // unchanged, and paging restarts at 0.
        CommunityListCriteria newCriteria = ScriptableObject.CreateInstance<CommunityListCriteria>();
        newCriteria.PageIndex = 0;
        newCriteria.SortType = sortType;
        newCriteria.Parameters["page"] = "" + 0;
        // Position 2 sends a null gender, 0 sends female, and any other value, such as 1, sends
        // male.
        if (GenderSlider.value != 2)
        {
            if (GenderSlider.value == 0)
            {
                newCriteria.Parameters["gender"] = "female";
            }
            else
            {
                newCriteria.Parameters["gender"] = "male";
            }
        }
        else
        {
            newCriteria.Parameters["gender"] = null;
        }
        // Position 0 sends "true" and every other position sends "false"; VIP follows the same
        // rule below.
        if (OnlineSlider.value == 0)
        {
            newCriteria.Parameters["online"] = "true";
        }
        else
        {
            newCriteria.Parameters["online"] = "false";
        }

        if (VIPSlider.value == 0)
        {
            newCriteria.Parameters["vip"] = "true";
        }
        else
        {
            newCriteria.Parameters["vip"] = "false";
        }

        // Level sorts by "xp". A sort type outside these five cases adds no sort key.
        switch (sortType)
        {
            case OKConstants.CommunityCriteriaSortType.Login:
                newCriteria.Parameters["sort"] = "login";
                break;
            case OKConstants.CommunityCriteriaSortType.Coin:
                newCriteria.Parameters["sort"] = "coin";
                break;
            case OKConstants.CommunityCriteriaSortType.Level:
                newCriteria.Parameters["sort"] = "xp";
                break;
            case OKConstants.CommunityCriteriaSortType.TotalMatch:
                newCriteria.Parameters["sort"] = "total_match";
                break;
            case OKConstants.CommunityCriteriaSortType.Win:
                newCriteria.Parameters["sort"] = "win";
                break;
        }

        // The new criteria reaches the listener through FilteredSearch, which has to be assigned
        // before a search runs.
        FilteredSearch(newCriteria);
    }
}
