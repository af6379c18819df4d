/*
 * Converts CoinsCollector.SpawnEvtClass to and from a MessagePack map with the string keys "0",
 * "1" and "2", which carry num, value and place. Serialize writes the keys in that order.
 * Deserialize accepts the entries in any order, skips keys it does not know, and leaves a field at
 * its default when its key is missing. Both methods depend on two tables built once in the
 * constructor: the key-to-index lookup and the pre-encoded key bytes. The Vector2 field is handled
 * by whatever formatter the resolver supplies, so that resolver must provide one.
 */
using UnityEngine;
using GameSparks.Core;

namespace MessagePack.Formatters {
	public sealed class CoinsCollector_SpawnEvtClassFormatter : MessagePack.Formatters.IMessagePackFormatter<global::CoinsCollector.SpawnEvtClass>
	{
	    /// <summary>
	    /// Maps the raw UTF-8 bytes of a key to its case number in Deserialize, so reading a key
	    /// never allocates a string.
	    /// </summary>
	    readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
	    /// <summary>
	    /// Each key is encoded once here so Serialize only copies bytes; index n must hold the key
	    /// that the mapping sends to case n.
	    /// </summary>
	    readonly byte[][] ____stringByteKeys;
	
	    public CoinsCollector_SpawnEvtClassFormatter()
	    {
	        this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
	        {
				{"0",0},
				{"1",1},
				{"2",2}
	        };
	
	        this.____stringByteKeys = new byte[][]
	        {
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("0"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("1"),			   
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("2")	           
	        };
	    }
	
	    public int Serialize(ref byte[] bytes, int offset, global::CoinsCollector.SpawnEvtClass value, global::MessagePack.IFormatterResolver formatterResolver)
	    {
	        if (value == null)
	        {
	            return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
	        }
	
	        var startOffset = offset;
	        // The fixmap header is a single byte and holds at most 15 entries, which is why the
	        // count of 3 fits here; the count must match the number of key/value pairs written
	        // below.
	        offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 3);
	
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
	        offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.num);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
	        offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.value);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[2]);
	        // The resolver throws here if it has no formatter for Vector2, and the bytes written
	        // depend on that formatter.
	        offset += formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector2>().Serialize(ref bytes, offset, value.place, formatterResolver);
	
	        // The caller advances its own offset by this count, so it must include the header,
	        // every key and every value.
	        return offset - startOffset;
	    }

	    public global::CoinsCollector.SpawnEvtClass Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
	    {
	        if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
	        {
	            // A nil is one byte, so the caller moves past exactly that byte and gets null
	            // instead of an object.
	            readSize = 1;
	            return null;
	        }
	
	        var startOffset = offset;
			var length = MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
			offset += readSize;

			int __num__ = default(int);
			int __value__ = default(int);
			UnityEngine.Vector2 __place__ = default(UnityEngine.Vector2);

			// The loop runs once per map entry and does not depend on order; if a key repeats, the
			// last value read wins.
			for (int i = 0; i < length; i++)
			{
				var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
				offset += readSize;

				int key;
				if (!____keyMapping.TryGetValueSafe(stringKey, out key))
				{
					// An unknown key's value is skipped whole, whatever its type, so data with
					// extra fields can still be read.
					readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
				}
				else
				{
				switch (key)
				{
				
	                case 0:
	                    __num__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
	                    break;
	                case 1:
	                    __value__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
	                    break;
	                case 2:
	                    __place__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector2>().Deserialize(bytes, offset, formatterResolver, out readSize);
	                    break;
				default:
                    readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                    break;
				}
				}

				// Every branch sets readSize before this line, so the offset always lands on the
				// next key.
				offset += readSize;
			}

			readSize = offset - startOffset;

			// The object is built only after the whole map has been read, so it never exists
			// half-filled.
			var ____result = new global::CoinsCollector.SpawnEvtClass();
			____result.num = __num__;
			____result.value = __value__;
			____result.place = __place__;
	        return ____result;
	    }
	}
}
