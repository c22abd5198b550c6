/*
 * Detects Korean jamo in the Hangul Compatibility Jamo and Hangul Jamo ranges, and returns false
 * whenever Version.isKorean() is false.
 */
using UnityEngine;

public class TextUtil
{
    public static bool isJamo(int code)
    {
        return (0x3131 <= code && code <= 0x318E) || (0x1100 <= code && code <= 0x11F9);
    }

    public static bool hasJamo(string str)
    {
        if (!Version.isKorean())
        {
            return false;
        }

        for (int i = 0; i < str.Length; i++)
        {
            if (isJamo(System.Convert.ToUInt16(str[i])))
            {
                return true;
            }
        }

        return false;
    }
}
