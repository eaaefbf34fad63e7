using BeachChaos.Gameplay.Loot;
using UnityEngine;

namespace BeachChaos.Gameplay.Visitors
{
    /// <summary>
    /// Полотенце посетителя с его вещью. Tells the owner when the player takes the belonging; a
    /// belonging removed by DespawnTowel does not count.
    /// </summary>
    public class BeachTowelView : MonoBehaviour
    {
        [SerializeField] private Vector3 _itemOffset = new Vector3(0f, 0.1f, 0f);

        private VisitorBrain _owner;
        private ILootSpawnerService _lootSpawner;
        private LootItemView _item;

        /// <summary>
        /// A null mesh or material keeps the towel's default look; the towel has a MeshFilter and
        /// a MeshRenderer, as both the prefab and VisitorBrain's bare towel do.
        /// </summary>
        public void Initialize(VisitorBrain owner, Mesh mesh, Material material)
        {
            _owner = owner;
            if (mesh != null)
                GetComponent<MeshFilter>().sharedMesh = mesh;
            if (material != null)
                GetComponent<MeshRenderer>().sharedMaterial = material;
        }

        public void PlaceItem(LootItemData data, ILootSpawnerService lootSpawner)
        {
            _lootSpawner = lootSpawner;
            _item = lootSpawner.Spawn(data, transform.position + _itemOffset, transform.rotation);
        }

        public void DespawnTowel()
        {
            if (_item != null && _item.gameObject.activeSelf)
                _lootSpawner.Despawn(_item);
            _item = null;
            Destroy(gameObject);
        }

        private void Update()
        {
            // A picked-up item goes back to its pool, which switches it off.
            if (_item != null && !_item.gameObject.activeSelf)
            {
                _item = null;
                if (_owner != null)
                    _owner.OnBelongingTaken(this);
            }
        }
    }
}
