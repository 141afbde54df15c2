/*
 * Defines Expedition Enhanced perks that place grenades in the starting room. GrenadePerk places
 * frag grenades. FlashbangPerk keeps GrenadePerk's OnStart and changes only its texts, sprite and
 * StartItem, and OnStart's type check then builds flashbangs. RandGrenadePerk replaces OnStart to
 * pick one of three grenade kinds at random on each call.
 */
using System;
using ExpeditionEnhanced;
using UnityEngine;

namespace HandGrenade
{
    internal class GrenadePerk : EECustomPerk
    {
        public override string ID => "unl-HandGrenade";
        public override string DisplayName => "Hand Grenade";
        public override string Description => "Start the expedition with hand grenades!";
        public override string ManualDescription => "Start the expedition with 2 hand grenades, use them wisely~";
        public override string SpriteName => "icon_HandGrenade";
        public override Color Color => Color.red;
        /// <summary>
        /// Returns the base value, so the default unlock state is left as is.
        /// </summary>
        public override bool UnlockedByDefault => base.UnlockedByDefault;
        public override CustomPerkType PerkType => CustomPerkType.OnStart;
        public override int StartObjectCount => 2;
        public override AbstractPhysicalObject.AbstractObjectType StartItem => GrenadeFisob.HandGrenade;
        /// <summary>
        /// Each call adds exactly one new entity with a fresh ID from the game.
        /// </summary>
        public override void OnStart(Room room, WorldCoordinate position)
        {
            // The item is built as the grenade's own abstract class, so it realizes as the grenade.
            AbstractPhysicalObject item = this.StartItem == FlashbangFisob.FlashbangType ? new AbstractFlashbang(room.world, position, room.game.GetNewID()) : new AbstractFragGrenade(room.world, position, room.game.GetNewID());
            
            // The entity is added to the abstract room. Realizing it is left to AbstractGrenade's
            // Realize methods.
            room.abstractRoom.AddEntity(item);
        }
    }
    /// <summary>
    /// Inherits the count of 2, the red colour and OnStart from GrenadePerk.
    /// </summary>
    internal class FlashbangPerk : GrenadePerk
    {
        public override string ID => "unl-FlashbangGrenade";
        public override string DisplayName => "Flashbang";
        public override string Description => "Start the expedition with flashbangs!";
        public override string ManualDescription => "Start the expedition with 2 flashbangs, use them wisely~";
        public override string SpriteName => "icon_Flashbang";
        public override AbstractPhysicalObject.AbstractObjectType StartItem => FlashbangFisob.FlashbangType;
    }
    internal class RandGrenadePerk : GrenadePerk
    {
        public override string ID => "unl-RandGrenades";
        public override string DisplayName => "Assortment of Grenades!";
        public override string Description => "Start the expedition with a assortment of grenades!";
        public override string ManualDescription => "Start the expedition with 3 random grenades, use them wisely~";
        public override string SpriteName => "HunterA";
        public override int StartObjectCount => 3;
        /// <summary>
        /// OnStart below does not read StartItem, so this value does not affect which grenade is
        /// placed.
        /// </summary>
        public override AbstractPhysicalObject.AbstractObjectType StartItem => GrenadeFisob.HandGrenade;
        public override void OnStart(Room room, WorldCoordinate position)
        {
            // Range with int arguments excludes the upper bound, so it yields 0, 1 or 2, each with
            // a one-in-three chance. 2 gives a flashbang, 1 gives a smoke grenade, and 0 falls to
            // the default arm and gives a frag grenade.
            AbstractPhysicalObject item = UnityEngine.Random.Range(0, 3) switch
            {
                2 => new AbstractFlashbang(room.world, position, room.game.GetNewID()),
                1 => new AbstractSmokeGrenade(room.world, position, room.game.GetNewID()),
                _ => new AbstractFragGrenade(room.world, position, room.game.GetNewID()),
            };
            room.abstractRoom.AddEntity(item);
        }
    }
}
