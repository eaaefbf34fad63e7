/*
 * Contract for dig spots: a required tool tier, a reward, a dig attempt, and a probe returning a
 * sound type.
 */
using BeachChaos.Gameplay.Loot;

namespace BeachChaos.Gameplay.Digging
{
    public interface IDiggable
    {
        int RequiredTier { get; }
        bool IsDugUp { get; }
        LootItemData Reward { get; }
        bool TryDig(int shovelTier, out LootItemData reward);
        
        // Методы для поисковых характеристик
        ProbeSoundType Probe(int shovelTier);
    }
}
