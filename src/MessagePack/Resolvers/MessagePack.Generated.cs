/*
 * Serializes a set of game types with MessagePack by mapping each type to a formatter and writing
 * one of those types as a string-keyed map. Callers ask the resolver for a formatter for some T. A
 * per-T static cache asks the helper once for each T. The helper turns the Type into an integer
 * through its table, then builds a new formatter in a switch on that integer. Types missing from
 * the table get null. The spawn-event formatter writes two string fields under the keys "0" and
 * "1". It reads them back in any order and skips keys it does not know.
 */
namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    /// <summary>
    /// Resolver that returns formatters only for the types in the helper's table, and null for
    /// every other type.
    /// </summary>
    public class GeneratedResolver : global::MessagePack.IFormatterResolver
    {
        /// <summary>
        /// The private constructor below means this field holds the only instance outside code can
        /// get.
        /// </summary>
        public static readonly global::MessagePack.IFormatterResolver Instance = new GeneratedResolver();

        GeneratedResolver()
        {
        }

        /// <summary>
        /// After the first call for a given T, this is a plain static field read with no dictionary
        /// lookup. The first access runs the cache's static constructor.
        /// </summary>
        public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.formatter;
        }

        /// <summary>
        /// Each closed type such as FormatterCache&lt;UnitSerData&gt; gets its own static field.
        /// The runtime runs its static constructor once, before first use, even with concurrent
        /// callers, so the helper is consulted once per T.
        /// </summary>
        static class FormatterCache<T>
        {
            /// <summary>
            /// Stays null when T has no entry in the helper's table, and callers then receive null.
            /// </summary>
            public static readonly global::MessagePack.Formatters.IMessagePackFormatter<T> formatter;

            static FormatterCache()
            {
                // The helper returns object because it serves every T. The cast below relies on
                // each table entry pairing a type with a formatter for exactly that type.
                var f = GeneratedResolverGetFormatterHelper.GetFormatter(typeof(T));
                if (f != null)
                {
                    // Example: for T = UnitSerData[], the lookup gives key 0. Case 0 builds
                    // ArrayFormatter<UnitSerData>, which implements
                    // IMessagePackFormatter<UnitSerData[]>, so the cast succeeds.
                    formatter = (global::MessagePack.Formatters.IMessagePackFormatter<T>)f;
                }
            }
        }
    }
}

namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    /// <summary>
    /// Resolves in two steps, Type to integer and then integer to a new formatter, so the
    /// construction code can be a switch on ints.
    /// </summary>
    internal static class GeneratedResolverGetFormatterHelper
    {
        /// <summary>
        /// Each key from 0 to 44 appears exactly once and must have a matching case in
        /// GetFormatter. An entry with no case falls to default and yields null.
        /// </summary>
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        static GeneratedResolverGetFormatterHelper()
        {
            // The capacity of 45 equals the number of entries, so the dictionary is filled without
            // resizing. Adding a type means adding an entry here, adding its case below and
            // raising this number.
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(45)
            {
                {typeof(global::UnitSerData[]), 0 },
                {typeof(global::ArmySerData[]), 1 },
                {typeof(global::System.Collections.Generic.List<int>), 2 },
                {typeof(global::System.Collections.Generic.List<global::UnitSerData>), 3 },
                {typeof(global::System.Collections.Generic.List<global::SparksRT.AutoUpdateClass>), 4 },
                {typeof(global::NetworkSpawnerTest.SpawnEventData), 5 },
                {typeof(global::TestSettingsSynch.TEvtClass), 6 },
                {typeof(global::TestSettingsSynch.PEvtClass), 7 },
                {typeof(global::TestSettingsSynch.UWEvtClass), 8 },
                {typeof(global::TestSettingsSynch.UAEvtClass), 9 },
                {typeof(global::TestSettingsSynch.UGEvtClass), 10 },
                {typeof(global::TestSettingsSynch.USEvtClass), 11 },
                {typeof(global::TestSettingsSynch.UOEvtClass), 12 },
                {typeof(global::TestSettingsSynch.UEvtClass), 13 },
                {typeof(global::TestSyncObj.AutoUpadateClass), 14 },
                {typeof(global::TestSyncObj.EventClass), 15 },
                {typeof(global::CoinsCollector.SpawnEvtClass), 16 },
                {typeof(global::CoinsCollector.CollectEvtClass), 17 },
                {typeof(global::UnitSpawner.SpawnEventData), 18 },
                {typeof(global::UnitSerData), 19 },
                {typeof(global::ArmySerData), 20 },
                {typeof(global::MyLocalPlayer.LocalPlayerSaveData), 21 },
                {typeof(global::MyLocalPlayer.GameSaveData), 22 },
                {typeof(global::SparksRT.AutoUpdateClass), 23 },
                {typeof(global::SparksRT.UpdaterClass), 24 },
                {typeof(global::SparksRT.EventClass), 25 },
                {typeof(global::Catapult.LaunchEvtClass), 26 },
                {typeof(global::Catapult.ExploadEvtClass), 27 },
                {typeof(global::UnitController.AutoUpadateClass), 28 },
                {typeof(global::UnitController.AtackEvtClass), 29 },
                {typeof(global::UnitController.DamageEvtClass), 30 },
                {typeof(global::UnitController.JumpEvtClass), 31 },
                {typeof(global::UnitController.CaptureEvtClass), 32 },
                {typeof(global::ArcherUnitCtrl.ArcherAtackEvtClass), 33 },
                {typeof(global::DruidUnitCtrl.DruidHealEvtClass), 34 },
                {typeof(global::GiantUnitCtrl.GiantAtackEvtClass), 35 },
                {typeof(global::WizardAirUnitCtrl.WizardAirHealEvtClass), 36 },
                {typeof(global::OrkArcherUnitCtrl.ArcherAtackEvtClass), 37 },
                {typeof(global::DragonUnitCtrl.RangeAtackEvtClass), 38 },
                {typeof(global::LancerUnitCtrl.RangeAtackEvtClass), 39 },
                {typeof(global::LancerUnitCtrl.LanceAtackEvtClass), 40 },
                {typeof(global::ShamanUnitCtrl.ShamanHealEvtClass), 41 },
                {typeof(global::WizardFireUnitCtrl.WizardFireHealEvtClass), 42 },
                {typeof(global::BaseTower.DamageEvtClass), 43 },
                {typeof(global::WatchTowerCtrl.DamageEvtClass), 44 },
            };
        }

        /// <summary>
        /// Builds a fresh formatter on every call. Reuse comes from the resolver's per-type cache,
        /// not from here.
        /// </summary>
        internal static object GetFormatter(Type t)
        {
            int key;
            // A type not in the table, such as string, stops here with null.
            if (!lookup.TryGetValue(t, out key)) return null;

            // Example: typeof(ArmySerData) maps to 20, and case 20 returns ArmySerDataFormatter.
            switch (key)
            {
                // The collection formatters in cases 0 to 4 handle only the container. They fetch
                // element formatters from the resolver they are given, so UnitSerData elements go
                // through the formatter in case 19.
                case 0: return new global::MessagePack.Formatters.ArrayFormatter<global::UnitSerData>();
                case 1: return new global::MessagePack.Formatters.ArrayFormatter<global::ArmySerData>();
                case 2: return new global::MessagePack.Formatters.ListFormatter<int>();
                case 3: return new global::MessagePack.Formatters.ListFormatter<global::UnitSerData>();
                case 4: return new global::MessagePack.Formatters.ListFormatter<global::SparksRT.AutoUpdateClass>();
                case 5: return new global::MessagePack.Formatters.NetworkSpawnerTest_SpawnEventDataFormatter();
                case 6: return new global::MessagePack.Formatters.TestSettingsSynch_TEvtClassFormatter();
                case 7: return new global::MessagePack.Formatters.TestSettingsSynch_PEvtClassFormatter();
                case 8: return new global::MessagePack.Formatters.TestSettingsSynch_UWEvtClassFormatter();
                case 9: return new global::MessagePack.Formatters.TestSettingsSynch_UAEvtClassFormatter();
                case 10: return new global::MessagePack.Formatters.TestSettingsSynch_UGEvtClassFormatter();
                case 11: return new global::MessagePack.Formatters.TestSettingsSynch_USEvtClassFormatter();
                case 12: return new global::MessagePack.Formatters.TestSettingsSynch_UOEvtClassFormatter();
                case 13: return new global::MessagePack.Formatters.TestSettingsSynch_UEvtClassFormatter();
                case 14: return new global::MessagePack.Formatters.TestSyncObj_AutoUpadateClassFormatter();
                case 15: return new global::MessagePack.Formatters.TestSyncObj_EventClassFormatter();
                case 16: return new global::MessagePack.Formatters.CoinsCollector_SpawnEvtClassFormatter();
                case 17: return new global::MessagePack.Formatters.CoinsCollector_CollectEvtClassFormatter();
                case 18: return new global::MessagePack.Formatters.UnitSpawner_SpawnEventDataFormatter();
                case 19: return new global::MessagePack.Formatters.UnitSerDataFormatter();
                case 20: return new global::MessagePack.Formatters.ArmySerDataFormatter();
                case 21: return new global::MessagePack.Formatters.MyLocalPlayer_LocalPlayerSaveDataFormatter();
                case 22: return new global::MessagePack.Formatters.MyLocalPlayer_GameSaveDataFormatter();
                case 23: return new global::MessagePack.Formatters.SparksRT_AutoUpdateClassFormatter();
                case 24: return new global::MessagePack.Formatters.SparksRT_UpdaterClassFormatter();
                case 25: return new global::MessagePack.Formatters.SparksRT_EventClassFormatter();
                case 26: return new global::MessagePack.Formatters.Catapult_LaunchEvtClassFormatter();
                case 27: return new global::MessagePack.Formatters.Catapult_ExploadEvtClassFormatter();
                case 28: return new global::MessagePack.Formatters.UnitController_AutoUpadateClassFormatter();
                case 29: return new global::MessagePack.Formatters.UnitController_AtackEvtClassFormatter();
                case 30: return new global::MessagePack.Formatters.UnitController_DamageEvtClassFormatter();
                case 31: return new global::MessagePack.Formatters.UnitController_JumpEvtClassFormatter();
                case 32: return new global::MessagePack.Formatters.UnitController_CaptureEvtClassFormatter();
                case 33: return new global::MessagePack.Formatters.ArcherUnitCtrl_ArcherAtackEvtClassFormatter();
                case 34: return new global::MessagePack.Formatters.DruidUnitCtrl_DruidHealEvtClassFormatter();
                case 35: return new global::MessagePack.Formatters.GiantUnitCtrl_GiantAtackEvtClassFormatter();
                case 36: return new global::MessagePack.Formatters.WizardAirUnitCtrl_WizardAirHealEvtClassFormatter();
                case 37: return new global::MessagePack.Formatters.OrkArcherUnitCtrl_ArcherAtackEvtClassFormatter();
                case 38: return new global::MessagePack.Formatters.DragonUnitCtrl_RangeAtackEvtClassFormatter();
                case 39: return new global::MessagePack.Formatters.LancerUnitCtrl_RangeAtackEvtClassFormatter();
                case 40: return new global::MessagePack.Formatters.LancerUnitCtrl_LanceAtackEvtClassFormatter();
                case 41: return new global::MessagePack.Formatters.ShamanUnitCtrl_ShamanHealEvtClassFormatter();
                case 42: return new global::MessagePack.Formatters.WizardFireUnitCtrl_WizardFireHealEvtClassFormatter();
                case 43: return new global::MessagePack.Formatters.BaseTower_DamageEvtClassFormatter();
                case 44: return new global::MessagePack.Formatters.WatchTowerCtrl_DamageEvtClassFormatter();
                // Only reached if a table entry lacks a matching case.
                default: return null;
            }
        }
    }
}

#pragma warning disable 168
#pragma warning disable 219

namespace MessagePack.Formatters
{
    using System;
    using MessagePack;

    /// <summary>
    /// Writes SpawnEventData as a two-entry map whose keys are the strings "0" and "1". It reads
    /// such a map back, matching keys by their raw bytes.
    /// </summary>
    public sealed class NetworkSpawnerTest_SpawnEventDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<NetworkSpawnerTest.SpawnEventData>
    {
        /// <summary>
        /// Maps the key bytes read during Deserialize to a field index: 0 for key and 1 for netId.
        /// </summary>
        readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
        /// <summary>
        /// Holds the key strings already encoded as MessagePack strings, so Serialize copies bytes
        /// instead of encoding the keys on every call. Each index matches the one in the key
        /// mapping.
        /// </summary>
        readonly byte[][] ____stringByteKeys;

        public NetworkSpawnerTest_SpawnEventDataFormatter()
        {
            this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
            {
                { "0", 0 },
                { "1", 1 },
            };

            this.____stringByteKeys = new byte[][]
            {
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("0"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("1"),
            };
        }

        /// <summary>
        /// Returns the number of bytes written starting at offset. The buffer is passed by ref so
        /// the writers can grow it.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, NetworkSpawnerTest.SpawnEventData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // A null object becomes a single nil byte, which Deserialize checks for first.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The fixmap header takes one byte and holds counts from 0 to 15. The count of 2 must
            // equal the number of key/value pairs written below, or readers will misparse what
            // follows.
            offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 2);

            // Each pair is written as its key bytes, then the value through the string formatter
            // from the resolver.
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, this.____stringByteKeys[0]);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.key, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, this.____stringByteKeys[1]);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.netId, formatterResolver);
            // Subtracting startOffset gives the byte count. For example, if writing starts at 10
            // and ends at 25, this returns 15.
            return offset - startOffset;
        }

        /// <summary>
        /// On return, readSize holds the total bytes consumed, so callers can advance past this
        /// object.
        /// </summary>
        public NetworkSpawnerTest.SpawnEventData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil is one byte long, so exactly one byte is consumed.
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            // length is the number of key/value pairs. ReadMapHeader accepts any map header form,
            // not only the fixmap form Serialize writes.
            var length = global::MessagePack.MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
            offset += readSize;

            // These locals start as null. A key missing from the input leaves its field null, and
            // a repeated key keeps its last value.
            var __key__ = default(string);
            var __netId__ = default(string);

            for (int i = 0; i < length; i++)
            {
                // The key is read as a byte segment and matched without building a string.
                var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
                offset += readSize;
                int key;
                if (!____keyMapping.TryGetValueSafe(stringKey, out key))
                {
                    // For an unknown key, the whole value is skipped. ReadNextBlock returns its
                    // length, so extra fields in the input are tolerated.
                    readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                }
                else
                {
                    switch (key)
                    {
                        case 0:
                            __key__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 1:
                            __netId__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        // Unreachable while the mapping holds only indices 0 and 1, but it still
                        // skips the value so the offset stays correct.
                        default:
                            readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                            break;
                    }
                }
                // Every branch has set readSize to the value's length. Adding it moves offset to
                // the next key.
                offset += readSize;
            }

            // readSize now covers the header and all pairs, so it replaces the last value's size.
            readSize = offset - startOffset;

            // The object is built only after the whole map is read. This needs a parameterless
            // constructor and settable key and netId members.
            var ____result = new NetworkSpawnerTest.SpawnEventData();
            ____result.key = __key__;
            ____result.netId = __netId__;
            return ____result;
        }
    }
}
