using System;
using System.Globalization;
using Assets.Scripts.BaseObjects;
using EvleTra;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Helpers used across the screens: Turkish number and letter formatting, elapsed time texts,
/// colours from hex and the size and alpha of UI objects.
/// </summary>
public static class ExtensionMethods
{
    private static readonly CultureInfo turkish = new CultureInfo("tr-TR");

    /// <summary>
    /// Server times are seconds since 1970 on the server clock; timestampDelta moves them to
    /// the local clock.
    /// </summary>
    private static readonly DateTime epoch = new DateTime(1970, 1, 1);

    /// <summary>
    /// Digits grouped by dots, for example 1234567 gives "1.234.567".
    /// </summary>
    public static string FormatTR(this int value)
    {
        return value.ToString("N0", turkish);
    }

    public static string FormatTR(this long value)
    {
        return value.ToString("N0", turkish);
    }

    /// <summary>
    /// Upper case with Turkish rules, so "i" gives "İ" and "ı" gives "I".
    /// </summary>
    public static string ToUpperTR(this string value)
    {
        return value == null ? null : value.ToUpper(turkish);
    }

    public static string ToLowerTR(this string value)
    {
        return value == null ? null : value.ToLower(turkish);
    }

    /// <summary>
    /// The first maxLength characters, with no ellipsis; shorter text is returned as it is.
    /// </summary>
    public static string Truncate(this string value, int maxLength)
    {
        if (value == null || value.Length <= maxLength)
        {
            return value;
        }

        return value.Substring(0, maxLength);
    }

    /// <summary>
    /// Percent-encoded for a URL query, so a space gives "%20".
    /// </summary>
    public static string EscapeURL(this string value)
    {
        return Uri.EscapeDataString(value);
    }

    /// <summary>
    /// "#RRGGBBAA" or "#RRGGBB" to a colour.
    /// </summary>
    public static Color ToColor(this string hex)
    {
        Color color;
        ColorUtility.TryParseHtmlString(hex, out color);
        return color;
    }

    /// <summary>
    /// Short text for a message time: the hour today, "Dün", the days within a week, then the
    /// date.
    /// </summary>
    public static string ShortElapsedTime(this long unixTime)
    {
        DateTime sent = LocalTime(unixTime);
        TimeSpan elapsed = DateTime.Now - sent;
        if (elapsed.Days < 1)
        {
            return sent.ToString("HH:mm");
        }
        if (elapsed.Days == 1)
        {
            return "Dün";
        }
        if (elapsed.Days < 7)
        {
            return elapsed.Days + " gün önce";
        }
        return sent.ToString("dd.MM.yyyy");
    }

    /// <summary>
    /// How long ago, in the largest whole unit: "5 dakika önce", "3 saat önce", "2 gün önce".
    /// </summary>
    public static string ElapsedTime(this long unixTime)
    {
        TimeSpan elapsed = DateTime.Now - LocalTime(unixTime);
        if (elapsed.TotalMinutes < 1)
        {
            return "Az önce";
        }
        if (elapsed.TotalHours < 1)
        {
            return (int)elapsed.TotalMinutes + " dakika önce";
        }
        if (elapsed.TotalDays < 1)
        {
            return (int)elapsed.TotalHours + " saat önce";
        }
        if (elapsed.TotalDays < 30)
        {
            return (int)elapsed.TotalDays + " gün önce";
        }
        if (elapsed.TotalDays < 365)
        {
            return (int)(elapsed.TotalDays / 30) + " ay önce";
        }
        return (int)(elapsed.TotalDays / 365) + " yıl önce";
    }

    private static DateTime LocalTime(long unixTime)
    {
        return epoch.AddSeconds(unixTime + Singleton<SettingsManager>.Instance.timestampDelta);
    }

    /// <summary>
    /// Scaled height: a sizeDelta height of 100 at localScale 0.5 gives 50. With no
    /// RectTransform the result is 0.
    /// </summary>
    public static float GetHeight(this GameObject gameObject)
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        return rt == null ? 0.0f : rt.sizeDelta.y * rt.localScale.y;
    }

    public static float GetWidth(this GameObject gameObject)
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        return rt == null ? 0.0f : rt.sizeDelta.x * rt.localScale.x;
    }

    /// <summary>
    /// Sets the unscaled width and keeps the height.
    /// </summary>
    public static void SetWidth(this GameObject gameObject, float width)
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
    }

    public static void SetSize(this GameObject gameObject, float width, float height)
    {
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// Fades the object and everything under it through its CanvasGroup, adding one if needed.
    /// </summary>
    public static void SetAlpha(this GameObject gameObject, float alpha)
    {
        CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = gameObject.AddComponent<CanvasGroup>();
        }
        group.alpha = alpha;
    }

    public static JToken GetItem(this JArray array, int index)
    {
        return array[index];
    }
}
