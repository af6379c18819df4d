/*
 * Converts UnitSerData to and from a MessagePack map with the short string keys "uk", "lv", "pr"
 * and "ub". These keys carry key (a string), lvl, progress and bools (Int32 values). Serialize
 * writes all four keys in that fixed order. Deserialize takes them in any order, skips unknown
 * keys, and leaves any missing field at its default. The constructor builds the key lookup and the
 * encoded key bytes that both methods depend on.
 */
using UnityEngine;
using GameSparks.Core;

namespace MessagePack.Formatters {
	public sealed class UnitSerDataFormatter : MessagePack.Formatters.IMessagePackFormatter<global::UnitSerData>
	{
	    readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
	    readonly byte[][] ____stringByteKeys;
	
	    public UnitSerDataFormatter()
	    {
	        // Lookup from the bytes of each two-letter key to its switch case; the numbers must
	        // match the positions in ____stringByteKeys.
	        this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
	        {
				{"uk",0},
				{"lv",1},
				{"pr",2},
				{"ub",3}
				
	        };
	
	        // Each two-letter key encodes to 3 bytes: a fixstr marker followed by the two
	        // characters.
	        this.____stringByteKeys = new byte[][]
	        {
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("uk"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("lv"),			   
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("pr"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("ub")
	        };
	    }
	
	    public int Serialize(ref byte[] bytes, int offset, global::UnitSerData value, global::MessagePack.IFormatterResolver formatterResolver)
	    {
	        if (value == null)
	        {
	            return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
	        }
	
	        var startOffset = offset;
	        // A one-byte fixmap header for 4 entries, which must equal the pairs written below.
	        offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 4);
	
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
	        // The string field goes through the resolver's string formatter, so its encoded size
	        // depends on that formatter and on the text.
	        offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.key, formatterResolver);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
	        // WriteInt32 uses the shortest form; for example, lvl = 3 takes 1 byte while lvl = 300
	        // takes 3 (a uint16 marker plus 2 bytes), so the "lv" entry is 4 or 6 bytes.
	        offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.lvl);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[2]);
	        offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.progress);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[3]);
	        offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.bools);
	
	        return offset - startOffset;
	    }

	    public global::UnitSerData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
	    {
	        if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
	        {
	            readSize = 1;
	            return null;
	        }
	
	        var startOffset = offset;
			var length = MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
			offset += readSize;

			string __key__ = default(string);
			int __lvl__ = default(int);
			int __progress__ = default(int);
			// The local for bools starts at 0, so a map without "ub" produces bools = 0.
			int __bool__ = default(int);

			for (int i = 0; i < length; i++)
			{
				var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
				offset += readSize;

				int key;
				// Key bytes are matched directly, so "uk" and "UK" count as different keys and the
				// second is skipped.
				if (!____keyMapping.TryGetValueSafe(stringKey, out key))
				{
					readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
				}
				else
				{
				switch (key)
				{
				
	                case 0:
	                    // The string is read with the resolver's string formatter, which matches
	                    // the one used in Serialize.
	                    __key__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
	                    break;
	                case 1:
	                    __lvl__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
	                    break;
	                case 2:
	                    __progress__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
	                    break;
	                case 3:
	                    __bool__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
	                    break;
				default:
                    readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                    break;
				}
				}

				// readSize comes from the read or skip that just ran, so offset moves past the
				// whole entry.
				offset += readSize;
			}

			readSize = offset - startOffset;

			// The result is filled from the locals in one step, after all entries have been read.
			var ____result = new global::UnitSerData();
			____result.key = __key__;
			____result.lvl = __lvl__;
			____result.progress = __progress__;
			____result.bools = __bool__;
	        return ____result;
	    }
	}
}
