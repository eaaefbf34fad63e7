using R3;

namespace BeachChaos.Gameplay.Visitors
{
    /// <summary>
    /// Level of the beach amenities, 0 until the first upgrade is bought.
    /// </summary>
    public class BeachAmenityService : IBeachAmenityService, System.IDisposable
    {
        private readonly ReactiveProperty<int> _level = new ReactiveProperty<int>(0);

        public ReadOnlyReactiveProperty<int> Level => _level;

        public void Upgrade()
        {
            _level.Value++;
        }

        public void Dispose()
        {
            _level.Dispose();
        }
    }
}
