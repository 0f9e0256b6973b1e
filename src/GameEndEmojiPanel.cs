/*
 * Freezes the panel's Animator by setting its speed to zero.
 */
using UnityEngine;

public class GameEndEmojiPanel : MonoBehaviour {

    public void StopOpenAnim()
    {
        Animator anim = GetComponent<Animator>();
        anim.speed = 0;
    }
}
