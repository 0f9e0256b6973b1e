/*
 * Parameters set for a controller type reach a component of that type; a later value for a key
 * replaces the earlier one, and after removal none remain.
 */
using System.Collections.Generic;
using EvleTra;
using UnityEngine;
using Xunit;

/// <summary>Scene parameters: what one screen hands to the next screen's controller.</summary>
public class SceneParamsTests
{
    [Fact]
    public void ParamsSetForAControllerTypeReachItsControllerAndAreKeptPerKey()
    {
        Engine.Reset();
        SceneManager scenes = SceneManager.Instance;
        scenes.WakeUp();
        var holder = new GameObject("holder");
        // The holder is made inactive before the component is added, so the controller's Awake and
        // Start do not run.
        holder.SetActive(false);
        var rooms = holder.AddComponent<RoomSceneController>();

        scenes.SetParam(typeof(RoomSceneController), "room", 3);
        scenes.SetParam(typeof(RoomSceneController), "invite", true);
        scenes.SetParam(typeof(RoomSceneController), "room", 4);

        Dictionary<string, object> got = scenes.GetParams(rooms);
        Assert.Equal(4, got["room"]);
        Assert.Equal(true, got["invite"]);
        scenes.RemoveParams(rooms);
        Assert.Null(scenes.GetParams(rooms));
    }
}
