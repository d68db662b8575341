using System;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Parses an enum member from its name; an unknown name throws, as callers such as
    /// Common.GetSystemLanguage expect.
    /// </summary>
    public static class EnumUtil<T> where T : struct
    {
        public static T Parse(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
