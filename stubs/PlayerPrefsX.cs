// Working replacement of the community PlayerPrefsX script (not served by any registry): arrays and bools
// kept in PlayerPrefs strings. An unset key gives an empty array or false.
using System;
using UnityEngine;

public class PlayerPrefsX
{
    public static bool SetBool(string name, bool value)
    {
        PlayerPrefs.SetString(name, value.ToString());
        return true;
    }

    public static bool GetBool(string name)
    {
        return PlayerPrefs.GetString(name) == true.ToString();
    }

    public static bool SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, string.Join(",", intArray));
        return true;
    }

    public static int[] GetIntArray(string key)
    {
        return Array.ConvertAll(Items(key), int.Parse);
    }

    public static bool SetBoolArray(string key, bool[] boolArray)
    {
        PlayerPrefs.SetString(key, string.Join(",", boolArray));
        return true;
    }

    public static bool[] GetBoolArray(string key)
    {
        return Array.ConvertAll(Items(key), bool.Parse);
    }

    static string[] Items(string key)
    {
        string stored = PlayerPrefs.GetString(key);
        return stored.Length == 0 ? new string[0] : stored.Split(',');
    }
}
