namespace BeachChaos.Gameplay.Visitors
{
    public enum VisitorState
    {
        Entering,    // Входит на пляж
        Relaxing,    // Ищет лежак или место
        Swimming,    // В воде
        Drowning,    // Утопает
        Injured,     // Получил травму (упал, порезался), требует медпомощи
        Leaving,     // Выходит с пляжа
        /// <summary>
        /// A despawned visitor has been returned to the pool and should not be acted on.
        /// </summary>
        Despawned    // Окончательно деактивирован и возвращен в пул
    }
}
