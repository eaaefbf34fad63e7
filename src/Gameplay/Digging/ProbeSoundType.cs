/*
 * Sound kinds a probe of a diggable spot can return.
 */
namespace BeachChaos.Gameplay.Digging
{
    public enum ProbeSoundType
    {
        SoftSand,
        SolidHit,
        Metallic
    }
}
