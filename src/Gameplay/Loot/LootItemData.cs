/*
 * Asset describing one loot item: its text, icon, world mesh and material, the transform of the
 * visual child, an optional collider override, its sell price, stack size, category and pickup
 * sound. LootItemView reads it when the asset is applied.
 */
using BeachChaos.Services.Audio;
using UnityEngine;

namespace BeachChaos.Gameplay.Loot
{
    /// <summary>
    /// Унифицированные данные предмета лута.
    /// Источник: GDD §5.5 (Цены и стоимость), §7.2, §7.5.
    /// Пример: Data_Junk_Coke, Data_Ring_Mysterious.
    /// </summary>
    [CreateAssetMenu(fileName = "Item_", menuName = "BeachChaos/Loot/ItemData")]
    public class LootItemData : ScriptableObject
    {
        public string Id = null!;
        public string ItemName = null!;
        [TextArea(2, 4)]
        public string Description = null!;
        public Sprite? Icon;

        [Header("3D Visuals")]
        public Mesh? WorldMesh;
        public Material? WorldMaterial;

        [Header("3D Visuals - Transform Override")]
        [Tooltip("Local scale of visual child. If zero, defaults to (100, 100, 100).")]
        public Vector3 VisualScale = new Vector3(100, 100, 100);
        public Vector3 VisualOffset = Vector3.zero;
        public Vector3 VisualRotation = Vector3.zero;

        [Header("Collider Settings")]
        [Tooltip("If enabled, overrides PF_LootItem default collider with the values below.")]
        public bool CustomCollider = false;
        public Vector3 ColliderCenter = new Vector3(0, 0.05f, 0);
        /// <summary>
        /// This default equals LootItemView's default collider size, so an untouched asset with
        /// CustomCollider off keeps the prefab's collider.
        /// </summary>
        public Vector3 ColliderSize = new Vector3(0.35f, 0.35f, 0.35f);

        [Header("Economy & Audio")]
        public int SellPrice = 5;
        public int MaxStack = 1;
        public LootCategory Category;
        public SoundData? PickupSound;
    }
}
