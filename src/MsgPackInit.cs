/*
 * Sets up MessagePack once per run by registering custom Vector2 and Color formatters, ahead of
 * the generated and standard resolvers, as the default. Both formatters write their components as
 * a MessagePack array of single-precision floats and read them back the same way; the shared
 * WriteFloats and ReadFloats helpers track the byte counts.
 */
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;
using UnityEngine;

public static class MsgPackInit
{
    static bool inited;

    public static void InitMessagePack()
    {
        // Repeated calls return early, so the default resolver is registered only once.
        if (inited)
        {
            return;
        }
        inited = true;
        // The explicit formatters are listed before the resolvers, so Vector2 and Color use these
        // rather than any resolver's formatter.
        CompositeResolver.RegisterAndSetAsDefault(
            new IMessagePackFormatter[] { new Vector2Formatter(), new ColorFormatter() },
            new IFormatterResolver[] { GeneratedResolver.Instance, StandardResolver.Instance });
    }

    static int WriteFloats(ref byte[] bytes, int offset, params float[] values)
    {
        // Returns the bytes written; a Vector2 takes 1 header byte plus two 5-byte floats, 11 in
        // total, and a Color takes 21.
        int start = offset;
        offset += MessagePackBinary.WriteArrayHeader(ref bytes, offset, values.Length);
        foreach (float v in values)
        {
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, v);
        }
        return offset - start;
    }

    static float[] ReadFloats(byte[] bytes, int offset, out int readSize)
    {
        int start = offset;
        int size;
        // The array length comes from the header, and size receives the bytes each read consumed,
        // which advances offset.
        float[] values = new float[MessagePackBinary.ReadArrayHeader(bytes, offset, out size)];
        offset += size;
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = MessagePackBinary.ReadSingle(bytes, offset, out size);
            offset += size;
        }
        // Total bytes consumed, header included.
        readSize = offset - start;
        return values;
    }

    class Vector2Formatter : IMessagePackFormatter<Vector2>
    {
        public int Serialize(ref byte[] bytes, int offset, Vector2 value, IFormatterResolver formatterResolver)
        {
            return WriteFloats(ref bytes, offset, value.x, value.y);
        }

        public Vector2 Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            float[] v = ReadFloats(bytes, offset, out readSize);
            return new Vector2(v[0], v[1]);
        }
    }

    class ColorFormatter : IMessagePackFormatter<Color>
    {
        public int Serialize(ref byte[] bytes, int offset, Color value, IFormatterResolver formatterResolver)
        {
            return WriteFloats(ref bytes, offset, value.r, value.g, value.b, value.a);
        }

        public Color Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            float[] v = ReadFloats(bytes, offset, out readSize);
            // Components are read back in the order Serialize wrote them: r, g, b, a.
            return new Color(v[0], v[1], v[2], v[3]);
        }
    }
}
