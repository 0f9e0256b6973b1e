/*
 * Shows a paged grid of community profiles, four per row, as a singleton screen that slides in
 * from the right. It acts as the TableView data source and reads counts and profiles from a view
 * model, which calls back into ViewModelUpdated when data arrives. Rows past the loaded data
 * become a footer cell whose request triggers the next page fetch. A pull-down past a threshold
 * reloads page zero and locks scrolling until that callback restores it. The filter panel and the
 * search field each send new criteria or search text to the same view model.
 */
using UnityEngine;
using System;
using OKConstants;
using EvleTra;
using Prinovio;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.BaseObjects;

/// <summary>
/// Implements ITableViewDataSource, so TVMain asks this class for row counts, heights and cells.
/// </summary>
public class CommunityList : TELSAREXBaseMonoBehaviour, ITableViewDataSource {
	private enum ScrollRectState {
		ScrollRectStateCanRender = 0,
		ScrollRectStateCanNotRender = 1
	}

	#region PublicReferences
	public TableView 				TVMain;
	public InputFieldExtension 		SearchField;
	public CommunityListCell 	  	CommunityListCellPrefab;
	public CommunityListFooterCell 	CommunityListFooterCellPrefab;
	public Image                 	SearchIcon;
	public ScrollRect            	scrollRect;
	public CommunityFilter      	FilterPanel;
	public CanvasGroup				indicatorCanvasGroup;
	public CanvasGroup				filterBGCanvasGroup;
	public Image					activityFillImage;
	public GameObject				lockPanel;
	#endregion

	#region PrivateReferences
	private ProfilPanel 			  			profilePanel;
	private CommunityListViewModel  			CommunityListViewModel;
	private bool                    			isActive					=  true;
	private CommunityListCriteria   			Criteria;
	/// <summary>
	/// Shared across all copies, so only one list exists at a time; CloseCommunity clears it so the
	/// screen can be opened again.
	/// </summary>
	private static GameObject                   instance;
	private bool                    			isRefreshing				= false;
	private int                     			sceneId;
	/// <summary>
	/// True while the list scrolls slower than 200 units per second, updated each FixedUpdate and
	/// passed to every cell's SetData.
	/// </summary>
	private bool           						desiredVelocity;
	private ScrollRectState              		scrollRectState;
	private bool								isEnableEventPosted			= false;
	private bool								isDisableEventPosted		= false;
	#endregion

	public GameObject LoadingIndicator;
	
	#region LifeCycle
	/// <summary>
	/// The first copy claims the static slot; any later copy destroys itself right away.
	/// </summary>
	private void Awake () {
		base.Awake();
		if (instance == null) {
			instance = gameObject;
		} else {
			Destroy(gameObject);
			return;
		}
	}

	private void OnDestroy () {
		base.OnDestroy();
		Destroy(CommunityListViewModel);
	}

	/// <summary>
	/// Registers the screen, then slides it in: with the pivot at the bottom left it starts at x =
	/// Screen.width and eases to 0 over 0.4 seconds.
	/// </summary>
	private void Start () {
		this.sceneId = SceneManager.Instance.AddToOnScreenList();
		base.Start();
		AudioManager.Instance.PlaySound(AudioType.ScreenFadeIn);

        // Game Analytics
        GameAnalyticsManager.Instance.TrackDesignEvent($"PageView:{GetType().Name}");

        // Animation
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.pivot = new Vector2(0, 0);
		this.gameObject.transform.position = new Vector2(Screen.width, 0);
		LeanTween.moveX(this.gameObject, 0, 0.4f).setEase(LeanTweenType.easeOutQuad);
        SceneManager.Instance.IsSceneActive = false;

		// Scroll View (Lazy Loading)
		TVMain.dataSource = this;

        Criteria = ScriptableObject.CreateInstance<CommunityListCriteria>();
        this.CommunityListViewModel = ScriptableObject.CreateInstance<CommunityListViewModel>();
		LoadingIndicator.SetActive (true);
        // Starts from fresh default criteria, which begin at page 0 with every filter unset.
        this.CommunityListViewModel.GetCommunity(Criteria);
        this.CommunityListViewModel.ViewModelUpdated = this.ViewModelUpdated;
        this.CommunityListViewModel.ViewModelDataError = this.ViewModelDataError;
        FilterPanel.FilteredSearch = this.FilteredSearch;
    }

	public void HideLoadingIndicator () {
		LoadingIndicator.SetActive (false);
	}

	// For Filter Panel
    private void Update () {
        if (Input.GetMouseButtonDown(0) && !RectTransformUtility.RectangleContainsScreenPoint(FilterPanel.GetComponent<RectTransform>(), Input.mousePosition) && FilterPanel.gameObject.activeInHierarchy) {
            HideFilter();
        }
    }

	#endregion

	#region Scrolling
    /// <summary>
    /// Two-state switch keyed on vertical speed, so CanRenderNow is posted once per change from
    /// fast scrolling to slow, not on every slow frame.
    /// </summary>
    private void FixedUpdate () {
        desiredVelocity = Math.Floor(Math.Abs(scrollRect.velocity.y)) < 200;
        switch (scrollRectState) {
            case ScrollRectState.ScrollRectStateCanRender:
                if (!desiredVelocity) {
                    scrollRectState = ScrollRectState.ScrollRectStateCanNotRender;
                }
            break;

            case ScrollRectState.ScrollRectStateCanNotRender:
                if (desiredVelocity) {
                    scrollRectState = ScrollRectState.ScrollRectStateCanRender;
                    NotificationCenter.Instance.PostNotification(this, NotificationType.CanRenderNow);
                }
            break;
        }
    }

	/// <summary>
	/// Pull-to-refresh driven by TVMain.scrollY, which goes negative as the list is dragged down
	/// past its top.
	/// </summary>
	public void OnScrollValueChanged () {
		if (isRefreshing) {
			// Stays set until the list has returned to within 0.2 of its top, so one pull cannot
			// start a second reload.
			isRefreshing = TVMain.scrollY < -0.2f;
		} else {
			if (TVMain.scrollY < -20 && TVMain.scrollY > -90) {
				// Fills the indicator between -20 and -90; for example scrollY -65 gives |-65 +
				// 20| / 90 = 0.5.
				activityFillImage.fillAmount = Math.Abs(TVMain.scrollY + 20) / 90;
			} else if (TVMain.scrollY < -90) {
				indicatorCanvasGroup.alpha = 1f;
				activityFillImage.fillAmount = 0;
				// Freezes the list in its pulled position until ViewModelUpdated sets it back to
				// Elastic and vertical.
				TVMain.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Unrestricted;
				TVMain.GetComponent<ScrollRect>().vertical = false;

				if(this.CommunityListViewModel.isSearchModeOn) {
					this.CommunityListViewModel.SearchForFriend(SearchField.text);
				} else {
					CommunityListCriteria crt = this.CommunityListViewModel.currentCriteria;
					// Resets the current criteria to page 0 in both the parameter map and
					// PageIndex before asking for the list again.
					crt.Parameters["page"] = ""+0;
                	crt.PageIndex = 0;
					this.CommunityListViewModel.GetCommunity(crt);
				}

				isRefreshing = true;
			} else {
				activityFillImage.fillAmount = 0;
			}
		}
	}

    private void ActivateIndicator (float scrollY) {
	}
	#endregion

	#region UIAction
	/// <summary>
	/// Clears isActive first so view model callbacks that arrive during the slide-out do not touch
	/// the UI.
	/// </summary>
	public void CloseCommunity () {
		AudioManager.Instance.PlaySound(AudioType.ScreenFadeOut);
		SceneManager.Instance.RemoveFromSceneList();
		isActive = false;
	    SceneManager.Instance.IsSceneActive = true;
		instance = null;
		LeanTween.moveX(this.gameObject, Screen.width, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() => {
			// The object may already be destroyed by the time the 0.3 second tween ends.
			if(this == null || this.gameObject == null) {
				return;
			}
			Destroy(this.gameObject);
		});
	}

	public void RefreshCommunity () {
		Criteria = ScriptableObject.CreateInstance<CommunityListCriteria>();
		LoadingIndicator.SetActive (true);
		this.CommunityListViewModel.GetCommunity(Criteria);
		// A normalized position of 1 is the top of the scroll view.
		scrollRect.verticalNormalizedPosition = 1;
	}

	public void ShowFilter () {
		AudioManager.Instance.PlaySound(AudioType.UIButton);
		// Places the panel one panel width past the right screen edge, then slides it to x =
		// Screen.width.
		FilterPanel.gameObject.transform.position = new Vector2(Screen.width + this.FilterPanel.gameObject.GetWidth(), this.FilterPanel.gameObject.transform.position.y);
        FilterPanel.gameObject.SetActive(true);
        // Loads the list's active criteria into the panel so it shows the current filter choices.
        FilterPanel.SetCriteria(this.CommunityListViewModel.currentCriteria);
        filterBGCanvasGroup.gameObject.SetActive(true);
        filterBGCanvasGroup.alpha = 0;
		LeanTween.alphaCanvas(this.filterBGCanvasGroup, 1, 0.3f);
        LeanTween.moveX(FilterPanel.gameObject, Screen.width, 0.3f).setEase(LeanTweenType.easeOutQuad);
	}

	public void HideFilter () {
		AudioManager.Instance.PlaySound(AudioType.UIButton);
        // Stops any slide-in still running so the two tweens do not move the panel at the same
        // time.
        LeanTween.cancel(FilterPanel.gameObject);
		LeanTween.alphaCanvas(this.filterBGCanvasGroup, 0, 0.3f).setOnComplete(() => {
            filterBGCanvasGroup.gameObject.SetActive(false);
		});
        LeanTween.moveX(FilterPanel.gameObject, Screen.width + this.FilterPanel.gameObject.GetWidth(), 0.3f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
			if(FilterPanel == null || FilterPanel.gameObject == null) {
				return;
			}
            FilterPanel.gameObject.SetActive(false);
        });
	}

	public void FilteredSearch (CommunityListCriteria criteria) {
        HideFilter();
        // Clears the search text before loading the filtered list.
        SearchField.text = string.Empty;
		LoadingIndicator.SetActive (true);
        CommunityListViewModel.GetCommunity(criteria);
	}

	#endregion

	#region ListHandling
	/// <summary>
	/// One row per four profiles, plus one footer row when more pages exist; for example 9 items
	/// with more pages gives ceil(8 / 4) + 1 = 3 rows, row 2 being the footer, and 9 items without
	/// more pages gives ceil(9 / 4) = 3 profile rows.
	/// </summary>
	public int GetNumberOfRowsForTableView (TableView tableView) {
		if (this.CommunityListViewModel.isLoaded) {
			int count;
			if (this.CommunityListViewModel.isSearchModeOn) {
                if (this.CommunityListViewModel.hasMorePages) {
                    count = (int) Mathf.Ceil((this.CommunityListViewModel.SearchList.Count - 1) / 4f);
                    count++;
                } else {
                    count = (int) Mathf.Ceil((this.CommunityListViewModel.SearchList.Count) / 4f);
                }
			} else {
				if (this.CommunityListViewModel.hasMorePages) {
					count = (int) Mathf.Ceil((this.CommunityListViewModel.CommunityList.Count - 1) / 4f);
                    count++;
				} else {
					count = (int) Mathf.Ceil((this.CommunityListViewModel.CommunityList.Count) / 4f);
				}
			}
			return count;
		}
		return 0;
	}

	public float GetHeightForRowInTableView (TableView tableView, int row) {
		if (this.CommunityListViewModel.isLoaded) {
			int itemCount = this.CommunityListViewModel.isSearchModeOn ? this.CommunityListViewModel.SearchList.Count : this.CommunityListViewModel.CommunityList.Count;
			// The footer row index uses the same formula as the row count, so with more pages the
			// last row is 120 high and every other row is 595.
			if (this.CommunityListViewModel.hasMorePages && row == (int) Mathf.Ceil((itemCount - 1) / 4f)) {
				return 120;
			} else {
				return 595;
			}
		}
		return 0;
	}

	public TableViewCell GetCellForRowInTableView (TableView tableView, int row) {
		if (!this.CommunityListViewModel.isSearchModeOn) {
			if (this.CommunityListViewModel.hasMorePages && row == (int) Mathf.Ceil((this.CommunityListViewModel.CommunityList.Count - 1) / 4f)) {
				CommunityListFooterCell cell = TVMain.GetReusableCell(CommunityListFooterCellPrefab.reuseIdentifier) as CommunityListFooterCell;
				if (cell == null) {
					cell = Instantiate (CommunityListFooterCellPrefab);
				}
				// Requesting the footer cell, which happens as it scrolls into view, is what loads
				// the next page.
				this.CommunityListViewModel.FetchMorePages();
				return cell;
			} else {
				CommunityListCell cell = TVMain.GetReusableCell(CommunityListCellPrefab.reuseIdentifier) as CommunityListCell;
				if (cell == null) {
					cell = Instantiate (CommunityListCellPrefab);
					// The tap handler is attached only when a cell is first created; reused cells
					// keep it.
					cell.DidTapProfile = DidTapProfile;
				}
				// Slots past the end of the list stay null; with 9 items, row 2 gets index 8 in
				// slot 0 and nulls in slots 1 to 3.
				Profile[]profiles = new Profile[4];
				for (int i = 0; i < 4; i++) {
					int index = row * 4 + i;
					if (index <= this.CommunityListViewModel.CommunityList.Count - 1) {
						profiles [i] = (Profile)this.CommunityListViewModel.CommunityList [index];
					} else {
						break;
					}

				}
				cell.SetData (profiles, row, desiredVelocity);
				return cell;
			}
		} else {
			// Same layout as the community branch, but it reads SearchList and pages the search
			// for the current field text.
			if (this.CommunityListViewModel.hasMorePages && row == (int) Mathf.Ceil((this.CommunityListViewModel.SearchList.Count - 1) / 4f)) {
				CommunityListFooterCell cell = TVMain.GetReusableCell(CommunityListFooterCellPrefab.reuseIdentifier) as CommunityListFooterCell;
				if (cell == null) {
					cell = Instantiate (CommunityListFooterCellPrefab);
				}
				this.CommunityListViewModel.FetchMorePagesForSearch(SearchField.text);
				return cell;
			} else {
				CommunityListCell cell = TVMain.GetReusableCell(CommunityListCellPrefab.reuseIdentifier) as CommunityListCell;
				if (cell == null) {
					cell = Instantiate (CommunityListCellPrefab);
					cell.DidTapProfile = DidTapProfile;
				}
				Profile[]profiles = new Profile[4];
				for (int i = 0; i < 4; i++) {
					int index = row * 4 + i;
					if (index <= this.CommunityListViewModel.SearchList.Count - 1) {
						profiles [i] = (Profile)this.CommunityListViewModel.SearchList [index];
					} else {
						break;
					}

				}
				cell.SetData (profiles, row, desiredVelocity);
				return cell;
			}
		}
	}

	/// <summary>
	/// The index comes from the cell; the id and profile are both looked up in the view model, and
	/// the VIP flag picks which panel prefab to load.
	/// </summary>
	public void DidTapProfile (int index) {
		string friendId = this.CommunityListViewModel.GetFriendIdAtIndex(index);
		Profile profile = this.CommunityListViewModel.GetFriendProfileAtIndex(index);
		if (friendId == null) {
			return;
		}
		Canvas canvas = FindObjectOfType(typeof(Canvas)) as Canvas;
		string prefab = "ProfilPanel";
		if(profile.isVip) {
			prefab = "ProfilPanelVip";
		}
		this.profilePanel = Instantiate (Resources.Load<ProfilPanel> (prefab));
		this.profilePanel.SetData (friendId);
		// Passing false keeps the panel's own layout values instead of its world position when it
		// is parented to the canvas.
		this.profilePanel.transform.SetParent (canvas.transform, false);
	}
	#endregion

	#region UIEvents
    public void DidTapToSearch () {
        AudioManager.Instance.PlaySound(AudioType.UIButton);
        // The search icon shows only while the field is empty.
        if (SearchField.text != string.Empty) {
            SearchIcon.gameObject.SetActive(false);
        } else {
            SearchIcon.gameObject.SetActive(true);
        }
        string searchText = SearchField.text;
        this.CommunityListViewModel.SearchForFriend(searchText);
    }

	public void DidValueChanged () {
	}

	public void DidEndEditing () {
	}
	#endregion

	#region ViewModelListenersImp
	public void ViewModelUpdated () {
        // Ignores updates once the screen has started closing.
        if (!isActive) {
            return;
        }
        TVMain.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
		TVMain.GetComponent<ScrollRect>().vertical = true;
        indicatorCanvasGroup.alpha = 0;
		TVMain.ReloadData();
		this.HideLoadingIndicator ();
	}

	public void ViewModelDataError () {
	}
	#endregion
}
