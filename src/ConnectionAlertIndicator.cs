using UnityEngine;

/// <summary>
/// Has no behaviour yet; only the component type exists.
/// </summary>
public class ConnectionAlertIndicator : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
