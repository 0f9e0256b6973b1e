/*
 * Sends HTTP GET and POST requests to endpoints under a base URL from LaunchManager and passes the
 * response text to caller callbacks. Each request gets its own GameObject with a fresh component,
 * whose fields hold the callbacks, URL and optional form. A coroutine on that component waits for
 * the transfer, calls success when there is no error and failure otherwise, then destroys the
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using System;

public class OKHTTPAPI : MonoBehaviour
{
	/// <summary>
	/// The static request helpers fill these fields before the coroutine starts, and the coroutine
	/// reads them from the instance it is passed.
	/// </summary>
	private Action<object> successCallBack;
	private Action<object> failureCallBack;
	private Hashtable parameters;
	private string url;
	/// <summary>
	/// Only POST requests set this, so it stays null for GET.
	/// </summary>
	private WWWForm form;

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	    
	}
	
	public static void GetConfig(Action<object> success, Action<object> failure)
	{
		// The endpoint name is appended straight onto the base URL, with no separator added.
		string url = Assets.Scripts.BaseObjects.Singleton<EvleTra.LaunchManager>.Instance.GetHTTPURL() + "parameters";
		GetHTTPRequest(url, success, failure);
	}

	public static void FacebookRegisterWithAccessToken(string accessToken, string profile, Action<object> success, Action<object> failure)
	{
		string url = Assets.Scripts.BaseObjects.Singleton<EvleTra.LaunchManager>.Instance.GetHTTPURL() + "fb_register";
		
		WWWForm form = new WWWForm();
		form.AddField( "access_token", accessToken);
		// The platform field is sent as "ios" whatever platform is running.
		form.AddField( "platform", "ios" );
		form.AddField("profile", profile);
		
		PostHTTPRequest(url, form, success, failure);
	}

	public static void PreGuestRegister(Action<object> success, Action<object> failure)
	{
		string url = Assets.Scripts.BaseObjects.Singleton<EvleTra.LaunchManager>.Instance.GetHTTPURL() + "pre_guest_register";
	
		WWWForm form = new WWWForm();
		form.AddField( "register", "guest" );

		PostHTTPRequest(url, form, success, failure);
	}

	public static void GuestRegister(string id, string name, string token, string locale, Action<object> success, Action<object> failure)
	{
		string url = Assets.Scripts.BaseObjects.Singleton<EvleTra.LaunchManager>.Instance.GetHTTPURL() + "guest_register";
		
		WWWForm form = new WWWForm();
		form.AddField( "id", id);
		form.AddField( "name", name);
		form.AddField( "token", token);
		form.AddField( "locale", locale);
		
		PostHTTPRequest(url, form, success, failure);
	}

	/// <summary>
	/// A separate GameObject per request lets several requests run at once without sharing
	/// callbacks or URLs.
	/// </summary>
	public static OKHTTPAPI GetNewInstance()
	{
		GameObject gameObject = new GameObject("OKHTTPAPI");
		return (OKHTTPAPI)gameObject.AddComponent(typeof(OKHTTPAPI));
	}

	public static void GetHTTPRequest(string url, Action<object> success, Action<object> failure)
	{
		OKHTTPAPI request = GetNewInstance();

		request.successCallBack = success;
		request.failureCallBack = failure;
		request.url = url;
		request.StartGetRequest();
	}
    
    public void StartGetRequest()
    {
		this.StartCoroutine(StartGetRequest(this));
    }
    
	public IEnumerator StartGetRequest(OKHTTPAPI request)
    {
	    WWW www = new WWW(request.url);
	    yield return www;
	    
	    if (www.error == null)
		    request.successCallBack(www.text);
	    else
		    request.failureCallBack(www.text);
	    // The per-request object has done its work.
	    Destroy(request.gameObject);
    }

	public static void PostHTTPRequest(string url, WWWForm form, Action<object> success, Action<object> failure)
	{
		OKHTTPAPI request = GetNewInstance();

		request.successCallBack = success;
		request.failureCallBack = failure;
		request.url = url;
		request.form = form;
		request.StartPostRequest();
	}

	public void StartPostRequest()
	{
		this.StartCoroutine(StartPostRequest(this));
	}

	public IEnumerator StartPostRequest(OKHTTPAPI request)
	{
		WWW www = new WWW (request.url, request.form);
		yield return www;
		
		if (www.error == null)
			request.successCallBack(www.text);
		else
			request.failureCallBack(www.text);
		// The callbacks have already returned by this point, and the destroy removes this
		// one-request component along with its object.
		Destroy(request.gameObject);
	}
}
