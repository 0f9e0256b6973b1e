/*
 * Runs the launch screen. On a cold start it wakes the launch and scene managers and copies asset
 * bundle download progress into a label every frame. An update-required notification stores the
 * download link and shows an alert that comes back on every resume. A ban notification shows when
 * access ends, moved by the gap between the device and server clocks.
 */
using System;
using System.Globalization;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;
using UnityThreading;

public class LaunchSceneController : SceneController
{

	private AlertWindow alertWindow;
	private string updateURL;
	private bool updateRequired;
	public Text LoadingText;
	private int delayedCallId;

	private void Awake()
	{
		Singleton<HintsManager>.Instance.ClearUserRateData();

		// The managers and the thread helper are woken only on a fresh start, not when returning
		// from background.
		if (!Singleton<LaunchManager>.Instance.DidEnterBackground) {
			LaunchManager.Instance.WakeUp ();
			SceneManager.Instance.WakeUp ();

			UnityThreadHelper.EnsureHelper();
		}

	}

	// Use this for initialization
	private void Start ()
	{
		base.Start();


		updateRequired = false;

		alertWindow = AlertWindow.Instance();

		subscribeToNotificationWithSelector (OKConstants.NotificationType.UpdateRequired, UpdateRequired);
		subscribeToNotificationWithSelector (OKConstants.NotificationType.ShowBannedAlert, UserBanned);

	}

	void OnApplicationPause(bool isPaused)
	{

		// On each resume the update alert is shown again while an update is required, so
		// dismissing it once is not enough.
		if(!(isPaused)){
			if (updateRequired) {
				ShowAlert();
			}
		}

	}

	private void ShowAlert(){
		// Unity's overloaded == treats a destroyed component as null, so a call that arrives after
		// teardown does nothing.
		if (this == null || this.gameObject == null) {
			return;
		}


		alertWindow.ShowAlertOk("GÜNCELLEME VAR!","Yeni versiyonumuz yayında! Oyuna devam etmek için lütfen yeni versiyonu yükleyiniz!", GoToAppStore);
	}

	// Update is called once per frame
	private void Update ()
	{
		if (this == null || this.gameObject == null) {
			return;
		}
		
		LoadingText.text = AssetBundleManager.Instance.ProgressValue;

	}

	public void UpdateRequired(Notification notification)
	{
		// Kept for GoToAppStore, which opens the link only when it is non-null.
		updateURL = (string)notification.Data;
		updateRequired = true;
		ShowAlert ();
	}

	public void GoToAppStore(){
		if (updateURL != null) {
			Application.OpenURL (updateURL);
		}

	}

	public void UserBanned(Notification notification){
		Debug.Log("Notification Data: " + notification.Data);

		LoginBanInfo info = (LoginBanInfo)notification.Data;

		TimeSpan span = DateTime.Now - new DateTime (1970, 1, 1);
		// timeOffset is the device's seconds since the epoch minus the server timestamp, rounded
		// to an int. With a device at 1000, a server at 990 and EndsAt 2000, the offset is 10 and
		// the shown moment is 2010 seconds after the epoch.
		int timeOffset = Convert.ToInt32(span.TotalSeconds - info.ServerTimestamp);

		long gmtTime = info.EndsAt + timeOffset; 
		DateTime dt = new DateTime(1970, 1, 1).AddSeconds(gmtTime);

		CultureInfo cultureinfo = new CultureInfo ("tr-TR");
		string message = "Oyun kurallarına uymadığınız için " + dt.ToString ("dd MMMM yyyy", cultureinfo) + " tarihine kadar erişiminiz engellenmiştir. Bir hata olduğunu düşünüyorsanız, destek@oyun.example adresinden bize ulaşabilirsiniz.";
		alertWindow.ShowAlertOk ("ERİŞİMİNİZ ENGELLENDİ!", message,null);
	}


}
