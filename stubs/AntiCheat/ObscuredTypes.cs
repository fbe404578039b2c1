// Stand-in for the CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): ObscuredPrefs
// keeps its values in PlayerPrefs; ObscuredBool holds a plain bool.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Keys and values go to PlayerPrefs exactly as given, unencrypted, whereas the real
        /// ObscuredPrefs encrypts both before storing them.
        /// </summary>
        public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);
        public static int GetInt(string key) => PlayerPrefs.GetInt(key);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
        public static float GetFloat(string key) => PlayerPrefs.GetFloat(key);
        public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);
        public static string GetString(string key) => PlayerPrefs.GetString(key);
        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
    }

    public struct ObscuredBool
    {
        readonly bool value;
        ObscuredBool(bool v) { value = v; }
        public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
        public static implicit operator bool(ObscuredBool v) => v.value;
        public override string ToString() => value.ToString();
    }
}
