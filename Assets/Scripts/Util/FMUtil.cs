using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using UnityEngine;

namespace Assets.Scripts.Util
{
    public static class FMUtil
    {
        /// <summary>
        /// Thousands separators, e.g. 12345 gives "12,345".
        /// </summary>
        public static string FormatComma(this int value)
        {
            return value.ToString("#,##0");
        }

        public static string FormatComma(this ObscuredInt value)
        {
            return ((int)value).ToString("#,##0");
        }

        /// <summary>
        /// A colour from 0-255 channel values.
        /// </summary>
        public static Color ColorPercentFromBinary(int r, int g, int b, int a = 255)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        public static bool JsonDataContainsKey(JsonData data, string key)
        {
            return data != null && data.IsObject && data.ContainsKey(key);
        }

        /// <summary>
        /// Restarts the object's tweens and its children's from the beginning.
        /// </summary>
        public static void ResetTweener(GameObject target)
        {
            UIHelper.ResetForwardTweener(target, true);
        }
    }
}
