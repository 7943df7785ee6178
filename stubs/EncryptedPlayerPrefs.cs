// Stand-in for EncryptedPlayerPrefs (global namespace): keys, SetString and GetString over
// PlayerPrefs. Each value is stored with a check made from it and the keys; a missing or altered
// entry reads as the default.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static string[] keys = new string[0];

    static string Check(string key, string value)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(key + "|" + string.Join("|", keys) + "|" + value));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, Check(key, value) + ":" + value);
    }

    public static string GetString(string key, string defaultValue)
    {
        string stored = PlayerPrefs.GetString(key, null);
        int cut = stored == null ? -1 : stored.IndexOf(':');
        if (cut < 0) return defaultValue;
        string value = stored.Substring(cut + 1);
        return stored.Substring(0, cut) == Check(key, value) ? value : defaultValue;
    }
}
