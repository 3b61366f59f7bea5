using System.Collections.Generic;
using Entitas;
using BrataRen.MergeKingdom.Data;

namespace BrataRen.MergeKingdom.Components
{
    /// <summary>
    /// Hero gear, one slot per gear type.
    /// </summary>
    public class GearHolderComponent : IComponent
    {
        public List<GearSlot> gearSlots;

        /// <summary>
        /// The ids of the held gear in slot order; with equippedOnly, empty slots are left out.
        /// </summary>
        public List<string> GetAllGearsId(bool equippedOnly)
        {
            List<string> ids = new List<string>();
            foreach (GearSlot slot in gearSlots)
            {
                if (!equippedOnly || !string.IsNullOrEmpty(slot.gearId))
                {
                    ids.Add(slot.gearId);
                }
            }
            return ids;
        }

        /// <summary>
        /// Puts the gear into the slot of its type and returns the id it replaced (null for an
        /// empty or new slot).
        /// </summary>
        public string AddOrReplaceGear(string gearId, GearType type)
        {
            GearSlot slot = gearSlots.Find(s => s.type == type);
            if (slot == null)
            {
                slot = new GearSlot { type = type };
                gearSlots.Add(slot);
            }
            string oldGearId = slot.gearId;
            slot.gearId = gearId;
            return oldGearId;
        }
    }
}
