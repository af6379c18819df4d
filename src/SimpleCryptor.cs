using System.Text;

// XOR with a key stream seeded by the key: the same call encodes and decodes.
public static class SimpleCryptor
{
    public static byte[] Encode(byte[] data, string key)
    {
        return Crypt(data, key);
    }

    public static byte[] Decode(byte[] data, string key)
    {
        return Crypt(data, key);
    }

    static byte[] Crypt(byte[] src, string key)
    {
        uint state = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(key))
        {
            state = (state ^ b) * 16777619;
        }
        byte[] dst = new byte[src.Length];
        for (int i = 0; i < src.Length; i++)
        {
            state = state * 1103515245 + 12345;
            dst[i] = (byte)(src[i] ^ (state >> 16));
        }
        return dst;
    }
}
