/*
 * Shows one avatar as a UI item: SetData stores the avatar and a selection callback, then loads
 * the avatar's image by URL, and SetSprite hides the spinner and shows the image once it arrives.
 * The item scales itself by its horizontal position on screen, at Start and whenever SetScale is
 * called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine.EventSystems;
using Assets.Scripts.APIs;
using Facebook.Unity;
using UnityEngine.SceneManagement;

public class AvatarItem : TELSAREXBaseMonoBehaviour {

	public Image itemImage, backgroundImage, lightImage;
	public GameObject activityIndicator;
	public EvleTra.Avatar _avatar;
	public Action<string> Select;

	bool isShaking, isRotated;
	private bool _isEmptyt;

	/// <summary>
	/// Setting true hides every child object; setting false does not turn them back on.
	/// </summary>
	public bool IsEmptyt {
		get {
			return _isEmptyt;
		}

		set {
			_isEmptyt = value;
			if (value == true) {
				foreach (Transform child in gameObject.transform) {
					child.gameObject.SetActive (false);
				}
			}
		}
	}

	protected void Start() {
		base.Start ();
		subscribeToNotificationWithSelector (OKConstants.NotificationType.ProfileChanged, ProfileChanged);
		ScaleBackgroundImage ();
	}

	public void SetScale() {
		ScaleBackgroundImage ();
	}

	public void ResetRotateObj() {
		gameObject.transform.rotation = Quaternion.identity;
	}


	void ScaleBackgroundImage(){
		int width = Screen.width / 2;
		float initial = 1;
		float absoluteValue = Math.Abs (gameObject.transform.position.x);
		float val = Math.Abs(width - absoluteValue );
		// Example: on a 1000×800 screen, width is 500, and x = 500 gives val 0 and scale 500 /
		// 615.4 ≈ 0.81, while x = 100 gives 0.16, clamped up to 0.4.
		float scale = Mathf.Clamp((width - val)  *  1f / (Screen.height /1.3f), 0.4f / initial ,  1.2f / initial);

		Vector2 dumbItemScale = new Vector2(scale > 0 ? scale : 0.1f, scale > 0 ? scale : 0.1f);
		gameObject.transform.GetComponent<RectTransform>().localScale = dumbItemScale;
	}

	public void SetData(EvleTra.Avatar avatar, Action<string> action) {
		_avatar = avatar;
		Select = action;
		// Load errors are ignored, so a failed load leaves the activity indicator showing.
		HTTPAPI.Instance.LoadImage (GenerateURL (), SetSprite, s => { });
	}

	public void SelectItem() {
		// Needs SetData to have run first, so that the avatar and callback are set.
		Select (_avatar.name);
	}


	public string GenerateURL() {
		return _avatar.url;
	}


	void SetSprite(Sprite sprite) {
		// Skips the update when the image arrives after the item or its image was destroyed.
		if (this == null || gameObject == null || itemImage == null)
			return;
		activityIndicator.SetActive (false);
		itemImage.sprite = sprite;
	}

	void ProfileChanged(Notification notication) {

	}

}
