/*
 * Drives the registration screen. On start it logs a funnel event, creates the alert window and
 * shows a sprite fetched from the asset bundle manager. The Facebook and guest buttons each show
 * an overlay, ask RegisterLoginManager to register, and on success start the login process, while
 * failures hide the overlay again. The guest path first checks the device and, if that check
 * fails, opens a nick input panel whose submit calls StartGuestRegister. Escape asks for
 * confirmation before quitting.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using EvleTra;
using UnityEngine.UI;
using OKConstants;
using Assets.Scripts.BaseObjects;
using AssemblyCSharp;

public class RegisterSceneController : EvleTra.SceneController
{
	public UnityEngine.GameObject nickInputPanelInstance;
	public UnityEngine.GameObject nickInputPanel;

	public Image Girl;

	void Start()
	{
		base.Start();

		GameAnalyticsManager.Instance.TrackDesignEvent ("Funnel:FirstSession:RegisterScene");
		// Made here as in the other scenes.
		AlertWindow.Instance ();
		Girl.sprite = AssetBundleManager.Instance.GetSprite("okey_girl");
		Girl.gameObject.SetActive (true);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			AlertWindow.Instance().ShowAlertYesNo("OYUNU KAPAT", "Oyundan çıkmak istediğine emin misin?", CloseApplication);
		}
	}

	void CloseApplication()
	{
		Application.Quit();
	}

	public void RegisterWithFacebook()
	{
		AudioManager.Instance.PlaySound(AudioType.UIButton);

		GameAnalyticsManager.Instance.TrackDesignEvent ("Funnel:FirstSession:TapRegisterBtn");

		GameAnalyticsManager.Instance.TrackDesignEvent ("Funnel:FBRegister:Start");
		showOverlay();
		// A successful registration keeps the overlay visible until login moves the player on; a
		// false result or the error callback hides it, so the player can tap again.
		RegisterLoginManager.Instance.RegisterAsFacebook(delegate(bool result)
			{
				if (result)
				{
					GameAnalyticsManager.Instance.TrackDesignEvent("Funnel:FBRegister:Complete");

					RegisterLoginManager.Instance.StartLoginProcess();

				} else {
					hideOverylay();
					return;
				}
			},
			delegate(string loginError)
			{
				hideOverylay();
				// Only these three error strings bring up the connection alert; any other error
				// just hides the overlay without a message.
				if(loginError == "CONNECTION_FAILURE: CONNECTION_FAILURE" || loginError == "Conection Error" || loginError == "Me fail")
				{
					AlertWindow.Instance().ShowAlertOk("FACEBOOK HATASI", "Facebook'a bağlanırken bir hata oluştu. \nİnternet bağlantınızı kontrol edip tekrar deneyiniz.", null);
				}
			});
	}

	/// <summary>
	/// Called by the nick input panel with the entered name. Unlike the other paths it plays no
	/// sound, and a failed result only hides the overlay, with no alert.
	/// </summary>
	public void StartGuestRegister(String userName)
	{
		GameAnalyticsManager.Instance.TrackDesignEvent("Funnel:GuestRegister:NameInput");
		showOverlay();

		RegisterLoginManager.Instance.RegisterAsGuest(userName, delegate(bool result)
		{
			if (result)
			{
				GameAnalyticsManager.Instance.TrackDesignEvent ("Funnel:GuestRegister:Complete");
				RegisterLoginManager.Instance.StartLoginProcess();
			} 
			else 
			{
				hideOverylay();
			}
		});
	}

	public void RegisterAsGuest()
	{
		AudioManager.Instance.PlaySound(AudioType.UIButton);
		GameAnalyticsManager.Instance.TrackDesignEvent ("Funnel:GuestRegister:Start");
		GameAnalyticsManager.Instance.TrackDesignEvent ("Funnel:FirstSession:TapRegisterBtn");
		showOverlay();

		// A true device check goes straight to login without asking for a name.
		RegisterLoginManager.Instance.CheckDevice(delegate(bool result)
		{
			if(result)
			{
				RegisterLoginManager.Instance.StartLoginProcess();
			}
			else
			{
				hideOverylay();
				// The panel is created and wired once and then reused, so later failed checks only
				// show it again. The first Canvas found becomes its parent, and passing false
				// keeps the panel's own local layout instead of its world position.
				if(nickInputPanel == null)
				{
					nickInputPanel = Instantiate(nickInputPanelInstance);
					nickInputPanel.GetComponent<NickInputPanel>().CanChange = true;
					nickInputPanel.GetComponent<NickInputPanel>().delegateAction = StartGuestRegister;
					Canvas canvas = FindObjectOfType(typeof(Canvas)) as Canvas;
					nickInputPanel.transform.SetParent(canvas.transform, false);
				}
				nickInputPanel.SetActive(true);
			}
		});
	}
}
