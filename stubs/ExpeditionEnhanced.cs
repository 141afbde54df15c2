// Small working replacement for the ExpeditionEnhanced mod, written from the plug-in's calls: the
// base class of its Expedition perks, registered through the game's Modding.Expedition.CustomPerks.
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
}
