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
        [SerializeField] private MeshFilter _meshFilter;
        [SerializeField] private MeshRenderer _meshRenderer;
        [SerializeField] private Vector3 _itemOffset = new Vector3(0f, 0.1f, 0f);

        private VisitorBrain _owner;
        private ILootSpawnerService _lootSpawner;
        private LootItemView _item;

        /// <summary>
        /// A null mesh or material keeps the towel's default look.
        /// </summary>
        public void Initialize(VisitorBrain owner, Mesh mesh, Material material)
        {
            _owner = owner;
            if (_meshFilter == null) _meshFilter = GetComponent<MeshFilter>();
            if (_meshRenderer == null) _meshRenderer = GetComponent<MeshRenderer>();

            if (mesh != null && _meshFilter != null)
                _meshFilter.sharedMesh = mesh;
            if (material != null && _meshRenderer != null)
                _meshRenderer.sharedMaterial = material;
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
