using UnityEngine;

namespace BeachChaos.Gameplay.Audit
{
    [CreateAssetMenu(fileName = "BeachAuditConfig", menuName = "BeachChaos/Audit/BeachAuditConfig")]
    public class BeachAuditConfigSO : ScriptableObject
    {
        [Header("Penalties")]
        public int InjuryPenalty = 150; // +150$ штрафа за полученную травму
        public int DrowningPenalty = 500; // +500$ штрафа за утопление
        public int RageQuitPenalty = 30; // Штраф при жестоком выгоне (из ТЗ)

        [Header("Rating Parameters")]
        public int MaxPenaltiesForFiveStars = 0; // Чистый день
        public int MaxPenaltiesForFourStars = 150; // макс. 1 ошибка
        public int MaxPenaltiesForThreeStars = 300; // макс. 2 мелкие ошибки
        public int MaxPenaltiesForTwoStars = 500;
    }
}
