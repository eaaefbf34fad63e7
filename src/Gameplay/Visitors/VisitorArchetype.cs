namespace BeachChaos.Gameplay.Visitors
{
    public enum VisitorArchetype
    {
        Standard,   // Обычный турист
        PartyAnimal, // Шумный "тусовщик"
        Slob,
        VIP
    }
}
