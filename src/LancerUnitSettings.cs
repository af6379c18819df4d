using UnityEngine;

[CreateAssetMenu(fileName = "LancerUnitSet", menuName = "Settings/Units/Orks/LancerUnitSet")]
public class LancerUnitSettings : UnitSettings {
  [Space(5)]
  [Header("Lancer parameters")]
  public float rangeDamageMin; // Минимальный урон удара издалека
  public float rangeDamageMax; // Максимальнй урон удара издаляека
  public float rangeAtackRate; // Скорость атаки в секундах издалека
  public float atackDist; // Дистанция атаки копьем

  protected override void CalcValues() {
    // Вычисляет приоритеты критериев
    base.CalcValues();
    avgDamage = (rangeDamageMin + rangeDamageMax) * .5f;
    damagePerSec = avgDamage / rangeAtackRate;
    rangeDps = ((rangeDamageMin + rangeDamageMax) * .5f) / rangeAtackRate;
    range = true;
  }

  public override string GetDispParamStr(int num) {
    // Получить параметр для отображения
    switch ((UnitInfoParam)num) {
      case UnitInfoParam.RangeDamage:
        return ((rangeDamageMin + rangeDamageMax) * .5f).ToString("F1");
      case UnitInfoParam.RangeDps:
        return (((rangeDamageMin + rangeDamageMax) * .5f) / rangeAtackRate).ToString("F1");
      default:
        return base.GetDispParamStr(num);
    }
  }

  public override float GetDispParam(int num) {
    // Получить параметр для отображения
    switch ((UnitInfoParam)num) {
      case UnitInfoParam.RangeDamage:
        return (rangeDamageMin + rangeDamageMax) * .5f;
      case UnitInfoParam.RangeDps:
        return ((rangeDamageMin + rangeDamageMax) * .5f) / rangeAtackRate;
      default:
        return base.GetDispParam(num);
    }
  }

  public override void Apply(int t = -1, bool net = false) {
    // Применяет уровень
    base.Apply(2, net); // Только для выбранного уровня
  }
}
