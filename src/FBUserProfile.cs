/*
 * Keeps one name and id in static fields, which serializers skip.
 */
using System;
using UnityEngine;

[Serializable]
public class FBUserProfile
{
    public static string name;
    public static string id;
}
