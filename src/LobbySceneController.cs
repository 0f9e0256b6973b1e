using EvleTra;
using UnityEngine;

/// <summary>
/// Lobby screen controller; it adds nothing beyond the base SceneController start-up.
/// </summary>
public class LobbySceneController : SceneController
{

	// Use this for initialization
	private void Start ()
	{
		base.Start();
	}

	// Update is called once per frame
	private void Update ()
	{
	}




}
