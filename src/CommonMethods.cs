/*
 * Static helpers for a persistent user id, random chances, URL joining and list extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CommonMethods
{
    private const string USER_ID_KEY = "UserID";

    /// <summary>
    /// A GUID made on first use and kept in PlayerPrefs.
    /// </summary>
    public static string GetUserID()
    {
        string userID = PlayerPrefs.GetString(USER_ID_KEY);
        if (string.IsNullOrEmpty(userID))
        {
            userID = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(USER_ID_KEY, userID);
        }
        return userID;
    }

    public static bool RandomBool(float chance)
    {
        // A chance of 0.25 gives true about a quarter of the time, and a chance of 0 or below
        // never does.
        return UnityEngine.Random.Range(0f, 1f) < chance;
    }

    /// <summary>
    /// Joins two parts with one slash; an empty part is skipped.
    /// </summary>
    public static string CombineUrl(string baseUrl, string relative)
    {
        if (string.IsNullOrEmpty(baseUrl))
        {
            // A null relative part with an empty base gives an empty string.
            return relative ?? string.Empty;
        }
        if (string.IsNullOrEmpty(relative))
        {
            return baseUrl;
        }
        // All slashes at the join are trimmed, so "a//" and "//b" give "a/b".
        return baseUrl.TrimEnd('/') + "/" + relative.TrimStart('/');
    }

    public static string ToString<T>(this List<T> list, string separator)
    {
        return string.Join(separator, list);
    }

    public static void SetActive(this List<GameObject> gameObjects, bool value)
    {
        gameObjects.ForEach(o => o.SetActive(value));
    }
}
