using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// A protected pref: the key is stored hashed and the value masked with a pad made from the key.
/// </summary>
public static class SecurityPlayerPrefs
{
    static string Hash(string text)
    {
        return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
    }

    static byte[] Mask(byte[] data, string key)
    {
        byte[] pad = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        for (int i = 0; i < data.Length; i++)
            data[i] ^= pad[i % pad.Length];
        return data;
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(Hash(key), Convert.ToBase64String(Mask(Encoding.UTF8.GetBytes(value), key)));
        PlayerPrefs.Save();
    }

    public static string GetString(string key, string defaultValue)
    {
        string stored = PlayerPrefs.GetString(Hash(key), string.Empty);
        if (stored == string.Empty)
            return defaultValue;
        return Encoding.UTF8.GetString(Mask(Convert.FromBase64String(stored), key));
    }
}
