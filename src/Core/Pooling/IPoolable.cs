namespace BeachChaos.Core.Pooling
{
    /// <summary>
    /// A pooled object told when the pool hands it out and takes it back.
    /// </summary>
    public interface IPoolable
    {
        void OnSpawn();
        void OnDespawn();
    }
}
