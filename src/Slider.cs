/*
 * Runs a three-panel carousel that pages through an array of tables and wraps around at both ends.
 * CreateTables stores the data and builds three prefab panels laid side by side in a content area
 * three canvases wide. SortContent then re-orders them so the previous, active and next panels sit
 * left, middle and right, with the scroll snapped to the middle. A swipe (endDrag) or a button
 * press picks a target slot (0, 1 or 2) and tweens sliderPosition's x from 0 to 1. While isMove is
 * set, Update copies that x into the scroll position; endTween then re-sorts the panels around the
 * new active table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Slider : MonoBehaviour {
	
    public Camera cam;

	public RectTransform HorizantalContentsPanel;
	public GameObject ContentPanelPrefab;
	public GameObject canvas;

	private RectTransform objectRectTransform;
	public ScrollRect scrollRect;

	public GameObject sliderPosition;
	Vector2 easingResult;

	float durationForButtons = 15;

	private GameObject[] contentArray;
	private int contentCount;
	private GameObject content;

	/// <summary>
	/// Verified table items 
	/// </summary>
	private EvleTra.Table[] contentData;

	/// <summary>
	/// Normalized position of the next content horizontally
	/// </summary>
	private float horizontalNormalizePosition;

	/// <summary>
	/// Current vertical and horizontal content position index
	/// </summary>
	private int activeVerticalContentID;

	/// <summary>
	/// Index of the active table data
	/// </summary>
	private int activeData;

	private bool isTablesCreated = false;
	private float targetPos;
	private Button rightButton;
	private int pos;
	private int leenID;
	private bool isMove;

	// Use this for initialization
	void Start () {}
		
	public void CreateTables(EvleTra.Table[] tables){
		this.contentData = tables;
		StartCoroutine (CreateObjects ());
	}
	/// <summary>
	/// The first call builds the panels; later calls only refresh the data through updateData. With
	/// only one table no panels are built, and every later SortContent returns at its guard.
	/// </summary>
	public IEnumerator CreateObjects()
	{
		if (!isTablesCreated) {
			contentArray = new GameObject[3];
			contentCount = 3;
			objectRectTransform = canvas.GetComponent<RectTransform> ();
			HorizantalContentsPanel.sizeDelta = new Vector2 (objectRectTransform.rect.width * 3, objectRectTransform.rect.height);
			if (contentData.Length > 1) {
				for (int horizontal = 0; horizontal < 3; horizontal++) {
					content = Instantiate (ContentPanelPrefab, new Vector3 (horizontal * objectRectTransform.rect.width, -60, 0), Quaternion.identity);
					content.SetActive (false);
					content.transform.SetParent (HorizantalContentsPanel, false);
					content.transform.localPosition = new Vector3 (horizontal * objectRectTransform.rect.width, -60, 0);
					content.SetActive (true);
					contentArray [horizontal] = content;
					content.SetSize (objectRectTransform.rect.width, objectRectTransform.rect.height);
				}
			}
			// With three panels this is 1 / 2 = 0.5, the normalized scroll position of the middle
			// panel. Moving right targets 2 × 0.5 = 1 and moving left targets 0.
			horizontalNormalizePosition = 1f / ((contentCount) - 1);
			SortContent (0, 0, true);
			// With no panels made, a later, longer list makes them.
			isTablesCreated = contentData.Length > 1;
		} else {
			updateData ();
		}
		yield return null;
	}
	// Update is called once per frame
	void Update () {
		if (this == null && transform == null && contentArray [0] == null && contentArray [0].gameObject == null) {
			return;
		}
		if (isMove) {
			// sliderPosition's x is read as a normalized scroll value, so tweening that object's x
			// animates the scroll rect.
			scrollRect.normalizedPosition = new Vector2 (sliderPosition.transform.position.x, 0);
		}
	}

	public void toLeftButton() {
		EvleTra.AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton, 0);
		// Horizontal scrolling is switched off for the whole move, so this check also ignores
		// presses while a move is already running. endTween or stopSliding switches it back on.
		if (scrollRect.horizontal) {
			scrollRect.horizontal = false;
			StopAllCoroutines ();
			DoMove (0);
			LeanTween.moveX (sliderPosition, 0, 0.5f).setOnComplete(endTween);
		}
	}

	public void toRightButton() {
		EvleTra.AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton, 0);
		if (scrollRect.horizontal) {
			scrollRect.horizontal = false;
			StopAllCoroutines ();
			DoMove (2);
			LeanTween.moveX (sliderPosition, 2 * horizontalNormalizePosition, 0.5f).setOnComplete (endTween);
		}
	}

	void endTween()
	{
		if (this == null || transform == null || contentArray == null || contentArray [0] == null || contentArray [0].gameObject == null || scrollRect == null) {
			return;
		}

		isMove = false;
		scrollRect.horizontal = true;
		scrollRect.normalizedPosition = new Vector2 (targetPos, 0);
		// pos − 1 turns the target slot into a step: slot 0 gives −1 (previous table), slot 1
		// gives 0 (stay) and slot 2 gives +1 (next table).
		SortContent (activeVerticalContentID + (pos - 1), pos - 1);
	}
	public void endDrag(){
		int id = 1;
		float v = scrollRect.horizontalNormalizedPosition;
		sliderPosition.transform.position = new Vector3 (v, 0, 0);

		// A release more than 0.04 past the middle (0.5) pages. For example, v = 0.6 is above
		// 0.54, so id = 2, the target is 1.0 and the tween lasts |1.0 − 0.6| = 0.4 s. A release
		// within the band springs back to the middle.
		if (horizontalNormalizePosition + 0.04f < v) {
			id = 2;
		}
		if (horizontalNormalizePosition - 0.04f > v) {
			id = 0;
		}
		scrollRect.horizontal = false;
		StopAllCoroutines ();
		DoMove (id);
		LeanTween.move (sliderPosition, new Vector3 (id * horizontalNormalizePosition, 0, 0), Mathf.Abs (id * horizontalNormalizePosition - v)).setOnComplete (endTween);
	}
	#region PublicMethods


	/// <summary>
	/// Updates the data.
	/// </summary>
	public void updateData()
	{
		SortContent (activeVerticalContentID, 0, true);
	}

	/// <summary>
	/// In each swipe the corresponding content will be shown 
	/// with the right data and the content height will be proper.
	/// The other contents will be sort on its own places
	/// </summary>
	/// <param name="contentID">Sorts the content based on its index.</param>
	void SortContent(int contentID, int pos, bool refreshCurrentTable = false)
	{
		if (this == null || transform == null || contentArray == null || contentArray [0] == null || contentArray [0].gameObject == null) {
			return;
		}
		// Callers pass the active panel plus a step of −1..1, so contentID ranges from −1 to 3.
		// Here −1 wraps to 3 + (−1) = 2, and 3 wraps to 3 − 3 = 0.
		if (contentID < 0)
		{
			contentID = contentCount + contentID;
		}
		else if (contentID > (contentCount - 1))
		{
			contentID = contentCount - contentID;
		}

		activeVerticalContentID = contentID;

		int prevContentId = GivePrevContentID(contentID);

		// Steps the data index by pos and wraps it. For example, with 5 tables, index 4 plus 1
		// gives 0, and index 0 minus 1 gives 4.
		activeData = (activeData + pos < 0) ? contentData.Length - 1 : ((activeData + pos == (contentData.Length)) ? 0 : activeData + pos);

		for(int horizontal = 0; horizontal < contentCount; horizontal++)
		{
			GameObject currentContent = contentArray[horizontal];

			var table = currentContent.GetComponent<EvleTra.TablePanel>();

			// Panels to the left of the previous panel are pushed one full cycle right. With
			// contentID 0 and prev 2: panel 2 goes to x = 0, panel 0 to 1 × width, and panel 1 to
			// 2 × width. The result is previous, active, next from left to right.
			if(horizontal < prevContentId)
			{
				
				currentContent.transform.localPosition = new Vector2((contentCount + horizontal - prevContentId) * objectRectTransform.rect.width, -60);
			}
			else
			{
				
				currentContent.transform.localPosition = new Vector2((horizontal - prevContentId) * objectRectTransform.rect.width, -60);
			}

			if (activeData > contentData.Length - 1) {
				activeData = 0;
			}
			if (horizontal == contentID) 
			{
				// The active panel only receives SetData when checkTableData reports a difference
				// from what it already shows. The neighbours are always reassigned.
				if(checkTableData(contentData[activeData],table)){
					table.SetData(contentData[activeData]);
				}
			} 
			else if (horizontal == prevContentId)
			{
				// The neighbours show the wrapped previous and next tables. With only two tables,
				// both neighbours show the same table.
				table.SetData(contentData[activeData - 1 < 0 ? contentData.Length - 1: activeData - 1]);
			}
			else 
			{
				table.SetData(contentData[activeData + 1 == (contentData.Length) ? 0 : activeData + 1]);
			}
		}
		// Snaps back to the middle, so the active panel is always centred once the re-sort is
		// done.
		scrollRect.horizontalNormalizedPosition = horizontalNormalizePosition;
		sliderPosition.transform.position = new Vector3 (horizontalNormalizePosition, 0, 0);
	}

	private int GivePrevContentID(int activeContentId)
	{
		if (activeContentId == 0)
		{
			// The panel before panel 0 is the last panel, 2, which closes the ring.
			return contentCount - 1;
		}
		else
		{
			return activeContentId - 1;
		}
	}
	#endregion

	public void Scroll(){
		// Scrolling is turned off here, so the arrow buttons are ignored until a drag end or
		// stopSliding turns it back on.
		scrollRect.horizontal = false;
	}

	void DoMove(int p){
		// The stored slot is read by endTween once the tween completes.
		pos = p;
		isMove = true;
	}

	/// <summary>
	/// Returns true as soon as any table field, seat occupancy or seat id differs from what the
	/// panel holds. It returns false only when every compared value matches.
	/// </summary>
	bool checkTableData(EvleTra.Table data,EvleTra.TablePanel table){
		if (table == null) {
			return true;
		}
		if (data.Vault != table.vault) {
			return true;
		}
		if (data.Id != table.id) {
			return true;
		}
		if (data.RoomId != table.roomId) {
			return true;
		}
		if (data.Pot != table.pot) {
			return true;
		}
		if (data.Status != table.status) {
			return true;
		}
		// Seat occupancy is compared first. The id comparisons below only run when both sides hold
		// a seat.
		if (data.TableSeats.Seat0 == null && table.seat0Id != null||data.TableSeats.Seat0 != null && table.seat0Id == null) {
			return true;
		}
		if (data.TableSeats.Seat1 == null && table.seat1Id != null||data.TableSeats.Seat1 != null && table.seat1Id == null) {
			return true;
		}
		if (data.TableSeats.Seat2 == null && table.seat2Id != null||data.TableSeats.Seat2 != null && table.seat2Id == null) {
			return true;
		}
		if (data.TableSeats.Seat3 == null && table.seat3Id != null||data.TableSeats.Seat3 != null && table.seat3Id == null) {
			return true;
		}
		if (data.TableSeats.Seat0 != null && table.seat0Id != null && data.TableSeats.Seat0.Id != table.seat0Id) {
			return true;
		}
		if (data.TableSeats.Seat1 != null && table.seat1Id != null && data.TableSeats.Seat1.Id != table.seat1Id) {
			return true;
		}
		if (data.TableSeats.Seat2 != null && table.seat2Id != null && data.TableSeats.Seat2.Id != table.seat2Id) {
			return true;
		}
		if (data.TableSeats.Seat3 != null && table.seat3Id != null && data.TableSeats.Seat3.Id != table.seat3Id) {
			return true;
		}
		return false;
	}

	public void stopSliding(){
		// Only this slider's move tween is cancelled; its endTween will not fire, so scrolling is
		// turned back on here.
		LeanTween.cancel (sliderPosition);
		isMove = false;
		scrollRect.horizontal = true;
	}
}
