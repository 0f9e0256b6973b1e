/*
 * Shows jug and cruse break animations one at a time, queuing any that arrive while another is
 * showing or before animating is allowed. CanPlayAnimation starts false, so requests wait in
 * AnimationQueue until SetCanAnimate is called. Each animation clears the flag and sets its
 * OnClosed back to SetCanAnimate, which starts the next pending one, jug before cruse.
 */
using UnityEngine;
using System.Collections.Generic;
using EvleTra;

public class GameOverAnimationManager : TELSAREXBaseScriptableObject {
    /// <summary>
    /// Holds at most one pending value per key; a second request while one is waiting is dropped
    /// and the first value is kept.
    /// </summary>
    private Dictionary<string, long> AnimationQueue = new Dictionary<string, long>();

	private bool CanPlayAnimation;

	public Transform Parent;

	public void ClearQueue()
	{
		AnimationQueue = new Dictionary<string, long>();
	}

	public void SetCanAnimate()
	{
		CanPlayAnimation = true;
		if (AnimationQueue.ContainsKey("jug"))
		{
			PlayJugBrokenAnimation(AnimationQueue["jug"]);
		}
		else if (AnimationQueue.ContainsKey("cruse"))
		{
			PlayCruseBrokenAnimation(AnimationQueue["cruse"]);
		}
		else
		{
			// With nothing pending, the queue is simply reset.
			ClearQueue();
		}
	}

	public void SetCanNotAnimate()
	{
		CanPlayAnimation = false;
	}

	public void PlayJugBrokenAnimation(long value)
	{
		if (CanPlayAnimation)
		{
			SetCanNotAnimate();
			JugBreakAnimation gameOverAnim = Instantiate(Resources.Load<JugBreakAnimation>("JugBreakAnimation"), Parent, false);
			gameOverAnim.OnClosed = SetCanAnimate;
			gameOverAnim.SetCoin(value);

			AudioManager.Instance.PlaySound(OKConstants.AudioType.GemIncrease);

			if (AnimationQueue.ContainsKey("jug"))
			{
				AnimationQueue.Remove("jug");
			}
		}
		else if (!AnimationQueue.ContainsKey("jug"))
		{
			AnimationQueue.Add("jug", value);
		}
	}

	public void PlayCruseBrokenAnimation(long value)
	{
		if (CanPlayAnimation)
		{
			SetCanNotAnimate();
			CruseBreakAnimation gameOverAnim = Instantiate(Resources.Load<CruseBreakAnimation>("CruseBreakAnimation"), Parent, false);

			gameOverAnim.OnClosed = SetCanAnimate;
			gameOverAnim.SetCoin(value);

			AudioManager.Instance.PlaySound(OKConstants.AudioType.GemIncrease);

			if (AnimationQueue.ContainsKey("cruse"))
			{
				AnimationQueue.Remove("cruse");
			}
		}
		else if (!AnimationQueue.ContainsKey("cruse"))
		{
			AnimationQueue.Add("cruse", value);
		}
	}
}
