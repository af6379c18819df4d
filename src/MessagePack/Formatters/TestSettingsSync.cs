/*
 * Two formatters convert TestSettingsSynch.UOEvtClass and TestSettingsSynch.UEvtClass to
 * MessagePack maps. The maps use the string keys "0" through "9" for index, price, buildTime,
 * health, atackDamageMin, atackDamageMax, atackRate, moveSpeed, armor and avoidence. The two
 * formatters use the same keys, field order and wire types: index is written as an Int32 and the
 * other nine fields as Singles. As a result, bytes written by one can be read by the other. In
 * each formatter the constructor builds a key lookup and a set of pre-encoded key bytes, and
 * Serialize and Deserialize both depend on them. Deserialize fills local variables from the map in
 * any order and only then creates the target object.
 */
using UnityEngine;
using GameSparks.Core;

namespace MessagePack.Formatters {
	public sealed class TestSettingsSynch_UOEvtClassFormatter : MessagePack.Formatters.IMessagePackFormatter<global::TestSettingsSynch.UOEvtClass>
	{
	    /// <summary>
	    /// Lookup from raw key bytes to the switch case in Deserialize; keys "0" to "9" map to
	    /// cases 0 to 9.
	    /// </summary>
	    readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
	    /// <summary>
	    /// Encoded forms of the same ten keys; the position in this array must equal the number the
	    /// mapping gives that key.
	    /// </summary>
	    readonly byte[][] ____stringByteKeys;
	
	    public TestSettingsSynch_UOEvtClassFormatter()
	    {
	        // Adding a field means adding its key here, in ____stringByteKeys, in Serialize and as
	        // a switch case, all under the same number.
	        this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
	        {
				{"0",0},
				{"1",1},
				{"2",2},
				{"3",3},
				{"4",4},

				{"5",5},
				{"6",6},
				{"7",7},
				{"8",8},
				{"9",9}
	        };
	
	        // Built once per formatter instance, so each Serialize call copies these bytes with
	        // WriteRaw and does no string encoding.
	        this.____stringByteKeys = new byte[][]
	        {
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("0"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("1"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("2"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("3"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("4"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("5"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("6"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("7"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("8"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("9")			
	        };
	}
	
	    public int Serialize(ref byte[] bytes, int offset, global::TestSettingsSynch.UOEvtClass value, global::MessagePack.IFormatterResolver formatterResolver)
	    {
	        if (value == null)
	        {
	            return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
	        }
	
	        var startOffset = offset;
	        // Ten entries still fit the single-byte fixmap header, which stops at 15; a map with
	        // more fields would need a larger header form.
	        offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 10);
	
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
	        // WriteInt32 picks the shortest encoding, so index takes 1 byte for values 0 to 127
	        // and up to 5 bytes for larger ones.
	        offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.index);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
	        // WriteSingle always writes the float32 form, which is a marker byte plus 4 bytes, so
	        // each of the nine Single fields takes 5 bytes.
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.price);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[2]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.buildTime);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[3]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.health);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[4]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.atackDamageMin);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[5]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.atackDamageMax);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[6]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.atackRate);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[7]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.moveSpeed);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[8]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.armor);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[9]);
	        // Worked size for index = 7: 1 header byte, plus 10 keys at 2 bytes each (20), plus 1
	        // byte for index, plus 9 × 5 = 45 for the floats, gives 67 bytes.
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.avoidence);
	
	        // The count returned is the bytes written from the starting offset; the caller uses it
	        // to advance past this object.
	        return offset - startOffset;
	    }

	    public global::TestSettingsSynch.UOEvtClass Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
	    {
	        if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
	        {
	            // A nil takes one byte, so the reader moves past it and gets null.
	            readSize = 1;
	            return null;
	        }
	
	        var startOffset = offset;
			// The length read here is the number of key/value pairs, not a byte count, and it
			// drives the loop below.
			var length = MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
			offset += readSize;

			// Locals start at 0 so that any key missing from the map leaves that field at 0 on the
			// result.
			int __index__ = default(int);
			float __price__ = default(float);
			float __buildTime__ = default(float);
			float __health__ = default(float);
			float __atackDamageMin__ = default(float);
			float __atackDamageMax__ = default(float);
			float __atackRate__ = default(float);
			float __moveSpeed__ = default(float);
			float __armor__ = default(float);
			float __avoidence__ = default(float);

			// Entries may come in any order; a repeated key overwrites the value read for it
			// earlier.
			for (int i = 0; i < length; i++)
			{
				var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
				offset += readSize;

				int key;
				// Keys are read as raw byte segments and matched against the automaton without
				// being decoded.
				if (!____keyMapping.TryGetValueSafe(stringKey, out key))
				{
					// An unknown key's value is skipped by measuring it, so maps written with
					// extra keys still decode.
					readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
				}
				else
				{
				switch (key)
				{
				
	                case 0:
	                    // The Int32 field is read with ReadInt32 to match the WriteInt32 call in
	                    // Serialize.
	                    __index__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
	                    break;
	                case 1:
	                    // Each ReadSingle call here matches a WriteSingle call in Serialize for
	                    // the same key.
	                    __price__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 2:
	                    __buildTime__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 3:
	                    __health__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 4:
	                    __atackDamageMin__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 5:
	                    __atackDamageMax__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 6:
	                    __atackRate__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 7:
	                    __moveSpeed__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 8:
	                    __armor__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 9:
	                    __avoidence__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
				default:
                    readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                    break;
				}
				}

				// Every path above sets readSize for the value just read or skipped, which keeps
				// offset lined up with the next key.
				offset += readSize;
			}

			// The total covers the header and all entries, so the caller can continue right after
			// this map.
			readSize = offset - startOffset;

			// The object is created only after parsing, so it is never left half-filled.
			var ____result = new global::TestSettingsSynch.UOEvtClass();
			____result.index = __index__;
			____result.price = __price__;
	        ____result.buildTime = __buildTime__;
	        ____result.health = __health__;
	        ____result.atackDamageMin = __atackDamageMin__;
	        ____result.atackDamageMax = __atackDamageMax__;
	        ____result.atackRate = __atackRate__;
	        ____result.moveSpeed = __moveSpeed__;
	        ____result.armor = __armor__;
	        ____result.avoidence = __avoidence__;
	        return ____result;
	}
	}
	
	
	/// <summary>
	/// This formatter works in the same way as the one above, but for UEvtClass. Its ten keys and
	/// the wire type of each one are the same.
	/// </summary>
	public sealed class TestSettingsSynch_UEvtClassFormatter : MessagePack.Formatters.IMessagePackFormatter<global::TestSettingsSynch.UEvtClass>
	{
	    /// <summary>
	    /// Maps the key bytes "0" to "9" to switch cases 0 to 9 in Deserialize.
	    /// </summary>
	    readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
	    readonly byte[][] ____stringByteKeys;

	
	    public TestSettingsSynch_UEvtClassFormatter()
	    {
	        this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
	        {
				{"0",0},
				{"1",1},
				{"2",2},
				{"3",3},
				{"4",4},

				{"5",5},
				{"6",6},
				{"7",7},
				{"8",8},
				{"9",9}
	        };
	
	        // Pre-encoded keys; index n must match case n in the mapping and the nth pair written
	        // by Serialize.
	        this.____stringByteKeys = new byte[][]
	        {
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("0"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("1"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("2"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("3"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("4"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("5"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("6"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("7"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("8"),
			   global::MessagePack.MessagePackBinary.GetEncodedStringBytes("9")			
	        };
	}
	
	    public int Serialize(ref byte[] bytes, int offset, global::TestSettingsSynch.UEvtClass value, global::MessagePack.IFormatterResolver formatterResolver)
	    {
	        if (value == null)
	        {
	            return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
	        }
	
	        var startOffset = offset;
	        // The count of 10 must equal the pairs written below, or a reader would go out of step
	        // with the stream.
	        offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 10);
	
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
	        // Only index is written as an integer; all of the other fields go through WriteSingle.
	        offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.index);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.price);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[2]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.buildTime);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[3]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.health);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[4]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.atackDamageMin);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[5]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.atackDamageMax);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[6]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.atackRate);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[7]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.moveSpeed);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[8]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.armor);
	        offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[9]);
	        offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.avoidence);
	
	        // For example, index = 200 needs the 2-byte uint8 form, so the total is 1 + 20 + 2 +
	        // 45 = 68 bytes.
	        return offset - startOffset;
	    }

	    public global::TestSettingsSynch.UEvtClass Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
	    {
	        // Nil takes one byte and gives a null object with readSize 1.
	        if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
	        {
	            readSize = 1;
	            return null;
	        }
	
	        var startOffset = offset;
			var length = MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
			offset += readSize;

			int __index__ = default(int);
			float __price__ = default(float);
			float __buildTime__ = default(float);
			float __health__ = default(float);
			float __atackDamageMin__ = default(float);
			float __atackDamageMax__ = default(float);
			float __atackRate__ = default(float);
			float __moveSpeed__ = default(float);
			float __armor__ = default(float);
			float __avoidence__ = default(float);

			// The loop does not depend on key order, and a field whose key never appears stays 0.
			for (int i = 0; i < length; i++)
			{
				var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
				offset += readSize;

				int key;
				// A segment lookup matches the key bytes without creating a string.
				if (!____keyMapping.TryGetValueSafe(stringKey, out key))
				{
					// The value of an unrecognised key is skipped whole, whatever its type.
					readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
				}
				else
				{
				// The case numbers come from ____keyMapping, and each case reads the same type
				// that Serialize wrote for that key.
				switch (key)
				{
				
	                case 0:
	                    __index__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
	                    break;
	                case 1:
	                    __price__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 2:
	                    __buildTime__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 3:
	                    __health__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 4:
	                    __atackDamageMin__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 5:
	                    __atackDamageMax__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 6:
	                    __atackRate__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 7:
	                    __moveSpeed__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 8:
	                    __armor__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
	                case 9:
	                    __avoidence__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
	                    break;
				default:
                    // A key found in the mapping but with no case here is also skipped, so the
                    // offset still moves forward.
                    readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                    break;
				}
				}

				// readSize was set by whichever read or skip ran, so offset now points at the next
				// key.
				offset += readSize;
			}

			// The bytes consumed are counted from the start offset, so the map header is included.
			readSize = offset - startOffset;

			// All ten fields are copied from the locals at once, after the whole map has been
			// read.
			var ____result = new global::TestSettingsSynch.UEvtClass();
			____result.index = __index__;
			____result.price = __price__;
	        ____result.buildTime = __buildTime__;
	        ____result.health = __health__;
	        ____result.atackDamageMin = __atackDamageMin__;
	        ____result.atackDamageMax = __atackDamageMax__;
	        ____result.atackRate = __atackRate__;
	        ____result.moveSpeed = __moveSpeed__;
	        ____result.armor = __armor__;
	        ____result.avoidence = __avoidence__;
	        return ____result;
	}
	}
	
}
