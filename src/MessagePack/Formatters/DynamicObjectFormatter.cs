/*
 * Thin formatter types that hand all work to MessagePack's DynamicObjectResolver. The generic base
 * fetches the resolver's formatter for T when an instance is created, and forwards Serialize and
 * Deserialize to it unchanged, including the offset and read-size bookkeeping. Each sealed
 * subclass only fixes T to one concrete type, so it can be created by name without a type
 * argument.
 */
namespace MessagePack.Formatters
{
    // Formatters named by the generated resolver and not generated: MessagePack builds them at run time from the [Key] attributes.
    public class DynamicObjectFormatter<T> : IMessagePackFormatter<T>
    {
        /// <summary>
        /// Fetched in the field initializer, so the lookup runs once per formatter instance, not
        /// once per call.
        /// </summary>
        readonly IMessagePackFormatter<T> formatter = MessagePack.Resolvers.DynamicObjectResolver.Instance.GetFormatter<T>();

        /// <summary>
        /// Returns the number of bytes written at offset; bytes is passed by ref because the inner
        /// formatter may replace it with a larger buffer.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, T value, IFormatterResolver formatterResolver)
        {
            return formatter.Serialize(ref bytes, offset, value, formatterResolver);
        }

        /// <summary>
        /// readSize tells the caller how many bytes the value took, so it can move on to the next
        /// value.
        /// </summary>
        public T Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return formatter.Deserialize(bytes, offset, formatterResolver, out readSize);
        }
    }

    /// <summary>
    /// The sealed classes have empty bodies, so all their behaviour comes from the base. This group
    /// fixes T to classes nested in TestSettingsSynch.
    /// </summary>
    public sealed class TestSettingsSynch_TEvtClassFormatter : DynamicObjectFormatter<global::TestSettingsSynch.TEvtClass> { }
    public sealed class TestSettingsSynch_PEvtClassFormatter : DynamicObjectFormatter<global::TestSettingsSynch.PEvtClass> { }
    public sealed class TestSettingsSynch_UWEvtClassFormatter : DynamicObjectFormatter<global::TestSettingsSynch.UWEvtClass> { }
    public sealed class TestSettingsSynch_UAEvtClassFormatter : DynamicObjectFormatter<global::TestSettingsSynch.UAEvtClass> { }
    public sealed class TestSettingsSynch_UGEvtClassFormatter : DynamicObjectFormatter<global::TestSettingsSynch.UGEvtClass> { }
    public sealed class TestSettingsSynch_USEvtClassFormatter : DynamicObjectFormatter<global::TestSettingsSynch.USEvtClass> { }
    /// <summary>
    /// A class nested in CoinsCollector.
    /// </summary>
    public sealed class CoinsCollector_CollectEvtClassFormatter : DynamicObjectFormatter<global::CoinsCollector.CollectEvtClass> { }
    /// <summary>
    /// Top-level ArmySerData and the classes nested in MyLocalPlayer, all of which the profile and
    /// save code also use.
    /// </summary>
    public sealed class ArmySerDataFormatter : DynamicObjectFormatter<global::ArmySerData> { }
    public sealed class MyLocalPlayer_LocalPlayerSaveDataFormatter : DynamicObjectFormatter<global::MyLocalPlayer.LocalPlayerSaveData> { }
    public sealed class MyLocalPlayer_GameSaveDataFormatter : DynamicObjectFormatter<global::MyLocalPlayer.GameSaveData> { }
    /// <summary>
    /// Classes nested in SparksRT.
    /// </summary>
    public sealed class SparksRT_AutoUpdateClassFormatter : DynamicObjectFormatter<global::SparksRT.AutoUpdateClass> { }
    public sealed class SparksRT_UpdaterClassFormatter : DynamicObjectFormatter<global::SparksRT.UpdaterClass> { }
    public sealed class SparksRT_EventClassFormatter : DynamicObjectFormatter<global::SparksRT.EventClass> { }
    /// <summary>
    /// Classes nested in Catapult.
    /// </summary>
    public sealed class Catapult_LaunchEvtClassFormatter : DynamicObjectFormatter<global::Catapult.LaunchEvtClass> { }
    public sealed class Catapult_ExploadEvtClassFormatter : DynamicObjectFormatter<global::Catapult.ExploadEvtClass> { }
    /// <summary>
    /// Classes nested in UnitController.
    /// </summary>
    public sealed class UnitController_AutoUpadateClassFormatter : DynamicObjectFormatter<global::UnitController.AutoUpadateClass> { }
    public sealed class UnitController_AtackEvtClassFormatter : DynamicObjectFormatter<global::UnitController.AtackEvtClass> { }
    public sealed class UnitController_DamageEvtClassFormatter : DynamicObjectFormatter<global::UnitController.DamageEvtClass> { }
    public sealed class UnitController_JumpEvtClassFormatter : DynamicObjectFormatter<global::UnitController.JumpEvtClass> { }
    public sealed class UnitController_CaptureEvtClassFormatter : DynamicObjectFormatter<global::UnitController.CaptureEvtClass> { }
    /// <summary>
    /// Per-unit classes; types with the same nested name in different outer types, such as
    /// ArcherAtackEvtClass, get separate formatters.
    /// </summary>
    public sealed class ArcherUnitCtrl_ArcherAtackEvtClassFormatter : DynamicObjectFormatter<global::ArcherUnitCtrl.ArcherAtackEvtClass> { }
    public sealed class DruidUnitCtrl_DruidHealEvtClassFormatter : DynamicObjectFormatter<global::DruidUnitCtrl.DruidHealEvtClass> { }
    public sealed class GiantUnitCtrl_GiantAtackEvtClassFormatter : DynamicObjectFormatter<global::GiantUnitCtrl.GiantAtackEvtClass> { }
    public sealed class WizardAirUnitCtrl_WizardAirHealEvtClassFormatter : DynamicObjectFormatter<global::WizardAirUnitCtrl.WizardAirHealEvtClass> { }
    public sealed class OrkArcherUnitCtrl_ArcherAtackEvtClassFormatter : DynamicObjectFormatter<global::OrkArcherUnitCtrl.ArcherAtackEvtClass> { }
    public sealed class DragonUnitCtrl_RangeAtackEvtClassFormatter : DynamicObjectFormatter<global::DragonUnitCtrl.RangeAtackEvtClass> { }
    public sealed class LancerUnitCtrl_RangeAtackEvtClassFormatter : DynamicObjectFormatter<global::LancerUnitCtrl.RangeAtackEvtClass> { }
    public sealed class LancerUnitCtrl_LanceAtackEvtClassFormatter : DynamicObjectFormatter<global::LancerUnitCtrl.LanceAtackEvtClass> { }
    public sealed class ShamanUnitCtrl_ShamanHealEvtClassFormatter : DynamicObjectFormatter<global::ShamanUnitCtrl.ShamanHealEvtClass> { }
    public sealed class WizardFireUnitCtrl_WizardFireHealEvtClassFormatter : DynamicObjectFormatter<global::WizardFireUnitCtrl.WizardFireHealEvtClass> { }
    /// <summary>
    /// Classes nested in BaseTower and WatchTowerCtrl, each with its own DamageEvtClass.
    /// </summary>
    public sealed class BaseTower_DamageEvtClassFormatter : DynamicObjectFormatter<global::BaseTower.DamageEvtClass> { }
    public sealed class WatchTowerCtrl_DamageEvtClassFormatter : DynamicObjectFormatter<global::WatchTowerCtrl.DamageEvtClass> { }
}
