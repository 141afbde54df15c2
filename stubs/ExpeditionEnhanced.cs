// Small working replacement for the ExpeditionEnhanced mod, written from the plug-in's calls: the
// base class of its Expedition perks, registered through the game's Modding.Expedition.CustomPerks,
// and what it does at an expedition's start.
using System.Linq;
using Expedition;
using Modding.Expedition;

namespace ExpeditionEnhanced
{
    public enum CustomPerkType
    {
        OnStart,
        Custom
    }

    public abstract class EECustomPerk : CustomPerk
    {
        public abstract CustomPerkType PerkType { get; }
        public abstract int StartObjectCount { get; }
        public abstract AbstractPhysicalObject.AbstractObjectType StartItem { get; }

        /// <summary>Called StartObjectCount times in the starting room when a picked OnStart perk starts an expedition.</summary>
        public abstract void OnStart(Room room, WorldCoordinate position);
    }

    public static class ExpeditionStart
    {
        /// <summary>Called by the host when an expedition begins: each picked OnStart perk gives its start objects in the starting room.</summary>
        public static void Begin(Room room, WorldCoordinate position)
        {
            foreach (EECustomPerk perk in CustomPerks.registeredPerks.OfType<EECustomPerk>().Where(p => p.PerkType == CustomPerkType.OnStart && ExpeditionGame.activeUnlocks.Contains(p.ID)))
            {
                for (int i = 0; i < perk.StartObjectCount; i++)
                {
                    perk.OnStart(room, position);
                }
            }
        }
    }
}
