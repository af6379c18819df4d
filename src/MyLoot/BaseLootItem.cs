/*
 * A base for pooled loot display items. Init shows the count as "x" plus the number, Apply only
 * marks the item as applied, and DeInit resets its state and returns the object to its pool or
 * destroys it. Subclasses override these virtual members to add behavior.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyLoot
{
    public class BaseLootItem : MonoBehaviour
    {
        public TMP_Text valueText;

        public LootType lootType;

        protected int count;
        protected bool applied = false;

        public virtual LootType GetLootType() 
        {
            return lootType;
        }

        public virtual void Apply()
        {
            applied = true;
            return;
        }

        public virtual void Init(string _key, int cnt)
        {
            // The "D" format prints a plain integer, so 5 shows as "x5". The key is not used here.
            valueText.text = "x" + cnt.ToString("D");
        }

        /// <summary>
        /// Resets count and applied so a pooled item starts clean the next time it is reused.
        /// </summary>
        public virtual void DeInit()
        {
            count = 0;
            applied = false;
            IPoolable poolable = GetComponent<IPoolable>();
            if (poolable != null)
            {
                poolable.ReturnToPool();
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
