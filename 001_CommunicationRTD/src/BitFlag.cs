/*
 * Packs a fixed number of boolean flags eight to a byte, with flag n in byte n/8 at bit position
 * n%8. It converts the whole set to and from a hex string of two uppercase digits per byte.
 */
using System;

[Serializable]
public class BitFlag
{
    /// <summary>
    /// max counts bytes, so max 4 gives flags 0 to 31; ini true fills every byte with 0xFF, which
    /// sets every flag.
    /// </summary>
    public BitFlag(int max, bool ini)
    {
        total = max * 8;
        bytesTotal = max;
        bytes = new byte[max];
        byte b = 0;
        if (ini)
        {
            b = 0xFF;
        }
        for (int i = 0; i < max; i++)
        {
            bytes[i] = b;
        }
    }

    public void LoadFromString(string str, bool ini)
    {
        bytes = new byte[bytesTotal];
        byte b = 0;
        if (ini)
        {
            b = 0xFF;
        }
        for (int i = 0; i < bytesTotal; i++)
        {
            bytes[i] = b;
        }
        // Every byte is refilled before parsing, so bytesTotal 3 with "0AFF" and ini false gives
        // 0A FF 00; characters past bytesTotal*2 are ignored.
        for (int j = 0; j < str.Length && j < bytesTotal * 2; j += 2)
        {
            bytes[j / 2] = (byte)Convert.ToInt32(str.Substring(j, 2), 16);
        }
    }

    public bool GetBit(int index)
    {
        int b = index / 8;
        int shift = index % 8;
        // Indices below 0, or at or above total, read as false, and SetBit ignores them; with max
        // 4, index 32 is out of range.
        if (index < 0 || index >= total)
        {
            return false;
        }
        return (bytes[b] & 1 << shift) != 0;
    }

    public void SetBit(int index, bool sw)
    {
        int b = index / 8;
        int b2 = index % 8;
        if (index < 0 || index >= total)
        {
            return;
        }
        if (sw)
        {
            bytes[b] |= (byte)Util.GET_BIT(b2);
            return;
        }
        bytes[b] = (byte)(bytes[b] & ~Util.GET_BIT(b2));
    }

    public string GetFlagString()
    {
        string text = string.Empty;
        for (int i = 0; i < bytesTotal; i++)
        {
            text += bytes[i].ToString("X2");
        }
        return text;
    }

    public int total;
    public byte[] bytes;
    public int bytesTotal;
}
