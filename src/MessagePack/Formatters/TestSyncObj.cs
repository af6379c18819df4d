/*
 * Two formatters convert TestSyncObj.AutoUpadateClass and TestSyncObj.EventClass to and from
 * MessagePack maps with string keys. AutoUpadateClass is written as one entry, "0" for pos, which
 * is a Vector2. EventClass is written as two entries, "0" for someName (a string) and "1" for
 * color (a Color). Every field value goes through a formatter taken from the resolver, so that
 * resolver must supply formatters for Vector2, string and Color. Deserialize reads the entries in
 * any order, skips unknown keys, and leaves a missing field at its default.
 */
using UnityEngine;
using GameSparks.Core;

namespace MessagePack.Formatters {
	public sealed class TestSyncObj_AutoUpadateClassFormatter : MessagePack.Formatters.IMessagePackFormatter<global::TestSyncObj.AutoUpadateClass>
	{
	    /// <summary>
	    /// Lookup from key bytes to switch case; only "0" is known to this formatter.
	    /// </summary>
	    readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
	    readonly byte[][] ____stringByteKeys;
	    public TestSyncObj_AutoUpadateClassFormatter()
	    {
	        // A one-key table; any other key in incoming data falls through to the skip path in
	        // Deserialize.
	        this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
	        {
				{"0",0}
	        };
	
	        this.____stringByteKeys = new byte[][]
	        {
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("0")
	        };
	    }
	
	    public int Serialize(ref byte[] bytes, int offset, global::TestSyncObj.AutoUpadateClass value, global::MessagePack.IFormatterResolver formatterResolver)
	    {
	        if (value == null)
	        {
	            return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
	        }
	
	        var startOffset = offset;
	        // A map of one entry; the count must match the single pair written next.
	        offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 1);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
	        // The Vector2 formatter comes from the resolver, which must supply one, so the size of
	        // pos on the wire depends on that formatter.
	        offset += formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector2>().Serialize(ref bytes, offset, value.pos, formatterResolver);
	
	        return offset - startOffset;
	    }

	    public global::TestSyncObj.AutoUpadateClass Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
	    {
	        if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
	        {
	            readSize = 1;
	            return null;
	        }
	
	        var startOffset = offset;
			var length = MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
			offset += readSize;

			// If key "0" is absent, pos stays at the default Vector2, with all components zero.
			UnityEngine.Vector2 __pos__ = default(UnityEngine.Vector2);

			for (int i = 0; i < length; i++)
			{
				var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
				offset += readSize;

				int key;
				// Matching on raw bytes means a key must have exactly the bytes of "0" to count as
				// pos.
				if (!____keyMapping.TryGetValueSafe(stringKey, out key))
				{
					readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
				}
				else
				{
				switch (key)
				{
				
	                case 0:
	                    // readSize is set by the Vector2 formatter, so offset advances by however
	                    // many bytes it consumed.
	                    __pos__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector2>().Deserialize(bytes, offset, formatterResolver, out readSize);
	                    break;
				default:
                    readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                    break;
				}
				}

				// Every branch sets readSize, so the loop stays aligned with the next key.
				offset += readSize;
			}

			readSize = offset - startOffset;

			var ____result = new global::TestSyncObj.AutoUpadateClass();
			____result.pos = __pos__;
	        return ____result;
	    }
	}
	/// <summary>
	/// This formatter handles EventClass in the same way, with two entries: "0" for someName and
	/// "1" for color.
	/// </summary>
	public sealed class TestSyncObj_EventClassFormatter : MessagePack.Formatters.IMessagePackFormatter<global::TestSyncObj.EventClass>
	{
	    readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
	    readonly byte[][] ____stringByteKeys;
	
	    public TestSyncObj_EventClassFormatter()
	    {
	        this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
	        {
				{"0",0},
				{"1",1}
	        };
	
	        this.____stringByteKeys = new byte[][]
	        {
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("0"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("1")
	        };
	    }
	
	    public int Serialize(ref byte[] bytes, int offset, global::TestSyncObj.EventClass value, global::MessagePack.IFormatterResolver formatterResolver)
	    {
	        if (value == null)
	        {
	            return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
	        }
	
	        var startOffset = offset;
	        // The count of 2 must equal the two key/value pairs written below.
	        offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 2);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
	        // The string goes through the resolver's string formatter instead of a direct write,
	        // so that formatter decides how the value is encoded.
	        offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.someName, formatterResolver);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
	        // Color must have a formatter in the resolver, just as Vector2 does for pos.
	        offset += formatterResolver.GetFormatterWithVerify<global::UnityEngine.Color>().Serialize(ref bytes, offset, value.color, formatterResolver);
	
	        return offset - startOffset;
	    }

	    public global::TestSyncObj.EventClass Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
	    {
	        if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
	        {
	            readSize = 1;
	            return null;
	        }
	
	        var startOffset = offset;
			var length = MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
			offset += readSize;

			// Missing keys leave someName as null and color as the default Color.
			string __someName__ = default(string);
			UnityEngine.Color __color__ = default(UnityEngine.Color);

			for (int i = 0; i < length; i++)
			{
				var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
				offset += readSize;

				int key;
				if (!____keyMapping.TryGetValueSafe(stringKey, out key))
				{
					readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
				}
				else
				{
				switch (key)
				{
				
	                case 0:
	                    // The string formatter reports its own readSize, which covers the header
	                    // plus the text bytes.
	                    __someName__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
	                    break;
	                case 1:
	                    __color__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Color>().Deserialize(bytes, offset, formatterResolver, out readSize);
	                    break;
				default:
                    readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                    break;
				}
				}

				offset += readSize;
			}

			readSize = offset - startOffset;

			// Both fields are assigned only after the map has been read in full.
			var ____result = new global::TestSyncObj.EventClass();
			____result.someName = __someName__;
			____result.color = __color__;
	        return ____result;
	    }
	}
}
