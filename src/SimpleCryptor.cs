using System;
using System.IO;
using System.Text;

// XOR with a key stream seeded by the key; a 4-byte check sum of the plain data follows the data.
public static class SimpleCryptor
{
    public static byte[] Encode(byte[] data, string key)
    {
        byte[] result = new byte[data.Length + 4];
        uint sum = Crypt(data, result, data.Length, key, true);
        BitConverter.GetBytes(sum).CopyTo(result, data.Length);
        return result;
    }

    public static byte[] Decode(byte[] data, string key)
    {
        if (data.Length < 4)
        {
            throw new InvalidDataException("Data too short");
        }
        byte[] result = new byte[data.Length - 4];
        uint sum = Crypt(data, result, result.Length, key, false);
        if (BitConverter.ToUInt32(data, result.Length) != sum)
        {
            throw new InvalidDataException("Damaged data or wrong key");
        }
        return result;
    }

    static uint Crypt(byte[] src, byte[] dst, int length, string key, bool encode)
    {
        uint state = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(key))
        {
            state = (state ^ b) * 16777619;
        }
        uint sum = state;
        for (int i = 0; i < length; i++)
        {
            state = state * 1103515245 + 12345;
            dst[i] = (byte)(src[i] ^ (state >> 16));
            sum = (sum ^ (encode ? src[i] : dst[i])) * 16777619;
        }
        return sum;
    }
}
