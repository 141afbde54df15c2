/*
 * Adds three kinds of throwable grenade and places them in the world. OnEnable hooks the game and
 * registers the Fisobs content, and the hooks then realize the custom objects, arm scavenger
 * squads, stock treasuries and outposts, and can swap a vanilla bomb in the player's hand for a
 * frag grenade. Settings pass from the Remix options object into static fields through
 * ReadSettings, which runs after mods init and each time a game is built, so every hook reads
 * those static copies. ReadSettings dereferences Options, so ModsInitHook has to create it first.
 * Textures load after mods init, and Expedition perks are registered only when expeditionenhanced
 * is active.
 */
using Fisobs.Core;
using System;
using System.Collections.Generic;
using MoreSlugcats;
using Expedition;
using Menu.Remix;
using BepInEx;
using RWCustom;
using UnityEngine;
using System.Security.Permissions;
using System.Security;
using DinoLib;
using Smoke;
using BepInEx.Logging;
using System.Linq;
using Modding.Expedition;

#pragma warning disable CS0618

namespace HandGrenade
{
    /// <summary>
    /// With soft dependencies, BepInEx loads this plugin after the listed mods when they are
    /// present and still loads it when they are absent.
    /// </summary>
    [BepInPlugin(PLUGIN_GUID, PLUGIN_NAME, PLUGIN_VERSION)]
    [BepInDependency("fisobs", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("Dino.DinoLib", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("expeditionenhanced", BepInDependency.DependencyFlags.SoftDependency)]
    public class HandGrenadeMain : BaseUnityPlugin
    {
        public const string PLUGIN_GUID = "Modmaker.HandGrenade";
        public const string PLUGIN_NAME = "Hand Grenade";
        public const string PLUGIN_VERSION = "1.2.1";
        /// <summary>
        /// Built once in ModsInitHook and read by ReadSettings, so it must exist before either
        /// settings hook runs.
        /// </summary>
        public static GrenadeRemixMenu Options;

        /// <summary>
        /// Static snapshots of the Remix options, filled by ReadSettings. They change only when
        /// that method runs again or when the treasury hook clamps spawnAmountMin.
        /// </summary>
        public static int spawnAmountMin;
        public static int spawnAmountMax;
        /// <summary>
        /// A percentage. The treasury compares a 1–100 roll to it with &lt;=, and scavenger gear
        /// compares Random.value*100 to it with &lt;.
        /// </summary>
        public static int flashbangChance;
        /// <summary>
        /// Rolled only after the flashbang branch is taken, so smoke's overall odds are a product:
        /// a flashbang chance of 50 and a smoke chance of 20 give 10% smoke, 40% flashbang and 50%
        /// frag.
        /// </summary>
        public static int smokeGrenadeChance;
        public static float fragGrenadeBounce;
        public static float flashbangGrenadeBounce;
        public static float smokeGrenadeBounce;
        public static int grenadeFuseTime;
        public static int smokeGrenadeFuseTime;
        public static int fragGrenadeFragmentNumber;
        public static int flashbangBlindTime;
        public static int flashbangDeafenTime;
        public static int ScavGrenadeSpawnChance;
        public static float fragmentDamage;
        /// <summary>
        /// Checked on every player update, so turning it on affects bombs already in hand.
        /// </summary>
        public static bool handGrenadesReplaceVannila;

        /// <summary>
        /// The hooks are subscribed here, and registering the three Fisobs items makes their object
        /// types known to the game.
        /// </summary>
        public void OnEnable()
        {

            On.AbstractPhysicalObject.Realize += RealizeHook;
            On.ScavengerTreasury.ctor += ScavengerTreasuryHook;
            On.RainWorld.OnModsInit += ModsInitHook;
            On.RainWorld.PostModsInit += PostModsInitHook;
            On.RainWorldGame.ctor += RainWorldGameHook;

            Content.Register(new GrenadeFisob());
            Content.Register(new FlashbangFisob());
            Content.Register(new SmokeGrenadeFisob());

            On.ScavengerAbstractAI.UpdateMissionAppropriateGear += ScavMissionAppropriateGearHook;
            On.ScavengerAbstractAI.ReGearInDen += ScavGearHook;
            
            On.ScavengerOutpost.ctor += ScavengerOutpostHook;

            On.Player.Update += PlayerUpdateHook;
        }
        private void PlayerUpdateHook(On.Player.orig_Update orig, Player self, bool eu)
        { 
            orig(self, eu); 
            // Runs after orig, so the grasps already include anything picked up this frame.
            if (handGrenadesReplaceVannila)
            {
                // Covers both hands (0 and 1). A bomb in either hand is replaced in that same
                // grasp slot.
                for (int i = 0; i <= 1; i++)
                {
                    if (self.grasps[i] != null && self.grasps[i].grabbed is ScavengerBomb bomb)
                    {
                        // The frag grenade gets a new ID and the bomb's position, so it is a
                        // separate entity and not a reuse of the bomb.
                        AbstractPhysicalObject absGrenade = new AbstractFragGrenade(self.room.world, bomb.abstractPhysicalObject.pos, self.room.game.GetNewID());
                        // The bomb is destroyed before the grab, so the grasp is empty when
                        // SlugcatGrab fills it.
                        bomb.Destroy();
                        self.room.abstractRoom.AddEntity(absGrenade);
                        absGrenade.RealizeInRoom();
                        self.SlugcatGrab(absGrenade.realizedObject, i);

                    }
                }
            }
        }
        private void RainWorldGameHook(On.RainWorldGame.orig_ctor orig, RainWorldGame self, ProcessManager manager)
        {
            // Runs before orig, so anything created while the game is being built reads the
            // current menu values.
            ReadSettings();
            orig(self, manager);
        }
        private void PostModsInitHook(On.RainWorld.orig_PostModsInit orig, RainWorld self)
        {
            // Runs before orig and before the assets load, so the static settings are filled as
            // soon as mod initialization ends.
            ReadSettings();
            orig(self);

            DCustom.LoadCustomAsset("HandGrenade", PLUGIN_NAME);
            DCustom.LoadCustomAsset("HandGrenadePin", PLUGIN_NAME);
            DCustom.LoadCustomAsset("HandGrenadeLever", PLUGIN_NAME);

            DCustom.LoadCustomAsset("GrenadePin", PLUGIN_NAME);
            DCustom.LoadCustomAsset("GrenadeLever", PLUGIN_NAME);

            DCustom.LoadCustomAsset("Flashbang", PLUGIN_NAME);
            DCustom.LoadCustomAsset("FlashbangPin", PLUGIN_NAME);
            DCustom.LoadCustomAsset("FlashbangLever", PLUGIN_NAME);

            DCustom.LoadCustomAsset("SmokeGrenade", PLUGIN_NAME);
            DCustom.LoadCustomAsset("SmokeGrenadePin", PLUGIN_NAME);
            DCustom.LoadCustomAsset("SmokeGrenadeLever", PLUGIN_NAME);

            // The mod list is matched by id. Because an id appears only once, the perks are
            // registered once.
            foreach (ModManager.Mod mod in ModManager.ActiveMods)
            {
                if (mod.id == "expeditionenhanced")
                {
                    ModSupport();
                }
            }
        }
        void ModSupport()
        {
            CustomPerks.Register(new GrenadePerk());
            CustomPerks.Register(new FlashbangPerk());
            CustomPerks.Register(new RandGrenadePerk());
        }
        private void ModsInitHook(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            // The null check keeps the same options object if OnModsInit runs again, so the Remix
            // menu stays bound to one instance.
            if (Options == null)
                Options = new GrenadeRemixMenu();

            MachineConnector.SetRegisteredOI(PLUGIN_GUID, Options);

            orig(self);
        }
        /// <summary>
        /// Copies each configurable value into its static field. Menu changes made later apply only
        /// after the next call.
        /// </summary>
        public void ReadSettings()
        {
            // Load Options
            spawnAmountMin = Options.treasurySpawnAmountMin.Value;
            spawnAmountMax = Options.treasurySpawnAmountMax.Value;
            flashbangChance = Options.flashbangSpawnChance.Value;
            smokeGrenadeChance = Options.smokeGrenadeSpawnChance.Value;

            fragGrenadeBounce = Options.fragGrenadeBounce.Value;
            flashbangGrenadeBounce = Options.flashbangGrenadeBounce.Value;
            smokeGrenadeBounce = Options.smokeGrenadeBounce.Value;

            grenadeFuseTime = Options.grenadeFuseTime.Value;
            smokeGrenadeFuseTime = Options.smokeGrenadeFuseTime.Value;
            fragGrenadeFragmentNumber = Options.fragmentNumber.Value;
            flashbangDeafenTime = Options.flashbangDeafenTime.Value;
            flashbangBlindTime = Options.flashbangBlindTime.Value;
            ScavGrenadeSpawnChance = Options.scavSpawnChance.Value;
            fragmentDamage = Options.fragmentDamage.Value;
            handGrenadesReplaceVannila = Options.replaceVannila.Value;
        }
        private void RealizeHook(On.AbstractPhysicalObject.orig_Realize orig, AbstractPhysicalObject self)
        {
            // The pin, lever and flare types are realized here, before orig runs, by assigning
            // realizedObject directly.
            if (self.type == EnumExt_Grenade.pinType)
            {
                self.realizedObject = new GrenadePin(self, self.world);
            }
            else if (self.type == EnumExt_Grenade.flareType)
            {
                self.realizedObject = new Flashbang.SuperFlareBomb(self, self.world);
            }
            else if (self.type == EnumExt_Grenade.leverType)
            {
                self.realizedObject = new GrenadeLever(self, self.world);
            }
            // Orig runs for every type, including the three handled above.
            orig(self);

            // Objects of the Fisobs types that are not our own abstract subclasses are left
            // unrealized by orig. This happens, for example, when a save loads them as plain
            // AbstractPhysicalObjects. Each such object gets a proper abstract object with the
            // same ID and position, added to its room and realized there, and is then destroyed.
            if (self.realizedObject == null && self.type == FlashbangFisob.FlashbangType && !(self is AbstractFlashbang))
            {
                AbstractFlashbang abstractFlashbang = new AbstractFlashbang(self.world, self.pos, self.ID);
                // The replacement is added to the same abstract room and realized there before the
                // original is destroyed, so the object keeps its ID and position.
                self.Room.AddEntity(abstractFlashbang);
                abstractFlashbang.RealizeInRoom();
                self.Destroy();
            }
            if (self.realizedObject == null && self.type == SmokeGrenadeFisob.Smoke && !(self is AbstractSmokeGrenade))
            {
                AbstractSmokeGrenade abstractSmokeGrenade = new AbstractSmokeGrenade(self.world, self.pos, self.ID);
                self.Room.AddEntity(abstractSmokeGrenade);
                abstractSmokeGrenade.RealizeInRoom();
                self.Destroy();
            }
            if (self.realizedObject == null && self.type == GrenadeFisob.HandGrenade && !(self is AbstractFragGrenade))
            {
                AbstractFragGrenade abstractFragGrenade = new AbstractFragGrenade(self.world, self.pos, self.ID);
                self.Room.AddEntity(abstractFragGrenade);
                abstractFragGrenade.RealizeInRoom();
                self.Destroy();
            }

        }
        /// <summary>
        /// Works out missionAppropriateGear before orig runs. A scavenger with no squad or no
        /// mission always counts as geared. On guard, hunt and protect missions it counts as geared
        /// only while its own grip holds a frag grenade, and on any other mission the flag stays
        /// false.
        /// </summary>
        private void ScavMissionAppropriateGearHook(On.ScavengerAbstractAI.orig_UpdateMissionAppropriateGear orig, ScavengerAbstractAI self)
        {
            self.missionAppropriateGear = false;
            if (self.squad == null || self.squad.missionType == ScavengerAbstractAI.ScavengerSquad.MissionID.None)
            {
                self.missionAppropriateGear = true;
            }
            else if (self.squad.missionType == ScavengerAbstractAI.ScavengerSquad.MissionID.GuardOutpost || self.squad.missionType == ScavengerAbstractAI.ScavengerSquad.MissionID.HuntCreature || self.squad.missionType == ScavengerAbstractAI.ScavengerSquad.MissionID.ProtectCreature)
            {
                for (int i = 0; i < self.parent.stuckObjects.Count; i++)
                {
                    // Only grips owned by this scavenger that hold an AbstractFragGrenade count.
                    // Flashbangs and smoke grenades do not set the flag.
                    if (self.parent.stuckObjects[i] is AbstractPhysicalObject.CreatureGripStick && self.parent.stuckObjects[i].A == self.parent && self.parent.stuckObjects[i].B is AbstractFragGrenade)
                    {
                        self.missionAppropriateGear = true;
                        break;
                    }
                }
            }
            orig(self);
        }
        private void ScavGearHook(On.ScavengerAbstractAI.orig_ReGearInDen orig, ScavengerAbstractAI self)
        {
            // Runs after orig, so the vanilla re-gearing is finished before a grenade is added.
            orig(self);

            World world = self.world;
            AbstractCreature absCreature = self.parent;
            if (self.squad == null)
            {
                return;
            }
            // ScavGrenadeSpawnChance acts as a percentage, so a chance of 0 gives no grenade.
            if (UnityEngine.Random.value * 100 >= ScavGrenadeSpawnChance)
            {
                return;
            }

            Debug.Log("Scav Grenade0");
            if (self.squad.missionType == ScavengerAbstractAI.ScavengerSquad.MissionID.HuntCreature || self.squad.missionType == ScavengerAbstractAI.ScavengerSquad.MissionID.ProtectCreature || self.squad.missionType == ScavengerAbstractAI.ScavengerSquad.MissionID.GuardOutpost)
            {
                // Marks which of the scavenger's four grasps (0–3) are already holding something.
                int occupiedCount = 0;
                int grenadeGrasp = -1;
                bool[] occGrasps = new bool[4];
                // The loop runs from the end, so deactivating a stick inside it does not shift the
                // entries still to be checked.
                for (int i = absCreature.stuckObjects.Count - 1; i >= 0; i--)
                {
                    if (absCreature.stuckObjects[i] is AbstractPhysicalObject.CreatureGripStick && absCreature.stuckObjects[i].A == absCreature)
                    {
                        int grasp = (absCreature.stuckObjects[i] as AbstractPhysicalObject.CreatureGripStick).grasp;
                        if (grasp >= 0 && grasp < 4)
                        {
                            occGrasps[grasp] = true;
                            occupiedCount++;
                        }
                        else
                        {
                            // A grip whose index lies outside 0–3 has its held object destroyed
                            // and is released.
                            absCreature.stuckObjects[i].B.Destroy();
                            absCreature.stuckObjects[i].Deactivate();
                        }
                    }
                }
                // When all four grasps are full, the first grip found from the end of the list is
                // released to make room. Its object is freed, not destroyed.
                if (occupiedCount == 4)
                {
                    for (int g = absCreature.stuckObjects.Count - 1; g >= 0; g--)
                    {
                        if (absCreature.stuckObjects[g] is AbstractPhysicalObject.CreatureGripStick && absCreature.stuckObjects[g].A == absCreature)
                        {
                            int grasp = (absCreature.stuckObjects[g] as AbstractPhysicalObject.CreatureGripStick).grasp;
                            absCreature.stuckObjects[g].Deactivate();
                            occupiedCount--;
                            occGrasps[grasp] = false;
                            break;
                        }
                    }
                }
                // The grenade goes into the lowest free grasp index.
                for (int n = 0; n < 4; n++)
                {
                    if (!occGrasps[n])
                    {
                        grenadeGrasp = n;
                        break;
                    }
                }
                if (grenadeGrasp == -1)
                {
                    return;
                }

                AbstractPhysicalObject grenade;
                    // For example, with a flashbang chance of 30, rolls from 0 to 29.99 take the
                    // flashbang branch and every other roll gives a frag grenade. In that branch a
                    // smoke roll can swap the flashbang for a smoke grenade before anything is
                    // added to the room.
                    if (UnityEngine.Random.value * 100 >= flashbangChance)
                    {
                        grenade = new AbstractFragGrenade(self.world, self.parent.pos, self.world.game.GetNewID());
                    }
                    else
                    {
                        grenade = new AbstractFlashbang(self.world, self.parent.pos, self.world.game.GetNewID());
                        if (UnityEngine.Random.value * 100 < smokeGrenadeChance)
                        {
                            grenade = new AbstractSmokeGrenade(self.world, self.parent.pos, self.world.game.GetNewID());
                        }
                    }


                // The grenade is added to the scavenger's abstract room first. The stick then ties
                // it to the chosen grasp.
                world.GetAbstractRoom(absCreature.pos).AddEntity(grenade);
                new AbstractPhysicalObject.CreatureGripStick(absCreature, grenade, grenadeGrasp, true);
                occGrasps[grenadeGrasp] = true;
                // Marks the scavenger as geared, since it now holds a grenade.
                self.missionAppropriateGear = true;
            }
        }

        private void ScavengerTreasuryHook(On.ScavengerTreasury.orig_ctor orig, ScavengerTreasury self, Room room, PlacedObject placedObj)
        {
            orig(self, room, placedObj);
            // Like outpost grenades, these are placed only on a room's first realization.
            if (!room.abstractRoom.firstTimeRealized)
            {
                return;
            }
            // This clamp writes to the static field, so it lasts until ReadSettings runs again.
            // With a minimum of 5 and a maximum of 3, both become 3 and exactly 3 grenades spawn.
            if (spawnAmountMin > spawnAmountMax)
            {
                spawnAmountMin = spawnAmountMax;
            }
            // Unity's integer Range excludes its upper bound, and the +1 puts the maximum back in:
            // a range of 2..4 yields 2, 3 or 4.
            int spawnAmount = UnityEngine.Random.Range(spawnAmountMin, spawnAmountMax + 1);
            for (int i = 0; i < spawnAmount; i++)
            {

                // Each grenade picks a treasury tile on its own, so several can land on the same
                // tile.
                int index = UnityEngine.Random.Range(0, self.tiles.Count);
                // The roll is 1–100 and is compared with <=, so a chance of 0 never gives a
                // flashbang and a chance of 100 always takes that branch.
                int random = UnityEngine.Random.Range(1, 101);
                AbstractPhysicalObject absGrenade;
                if (random <= flashbangChance)
                {
                    absGrenade = new AbstractFlashbang(room.world, room.GetWorldCoordinate(self.tiles[index]), room.game.GetNewID());
                    random = UnityEngine.Random.Range(1, 101);
                    if (random <= smokeGrenadeChance)
                    {
                        absGrenade = new AbstractSmokeGrenade(room.world, room.GetWorldCoordinate(self.tiles[index]), room.game.GetNewID());
                    }

                }
                else
                {
                    absGrenade = new AbstractFragGrenade(room.world, room.GetWorldCoordinate(self.tiles[index]), room.game.GetNewID());
                }
                // The grenade becomes treasury property and is added straight to the room's entity
                // list.
                self.property.Add(absGrenade);
                room.abstractRoom.entities.Add(absGrenade);
            }
        }
        private void ScavengerOutpostHook(On.ScavengerOutpost.orig_ctor orig, ScavengerOutpost self, PlacedObject placedObj, Room room)
        {
            orig(self, placedObj, room);

            // Grenades spawn only on the room's first realization and only if scavengers can reach
            // at least one tile.
            if (room.abstractRoom.firstTimeRealized && self.scavAccessibleTiles.Count > 0)
            {
                // Outposts get twice the treasury counts. For example, a treasury range of 1–3
                // becomes 2–6 here.
                int minAmount = spawnAmountMin * 2;
                int maxAmount = spawnAmountMax * 2;

                // generate random number of grenades
                int spawnAmount = UnityEngine.Random.Range(minAmount, maxAmount + 1);

                for (int i = spawnAmount; i > 0; i--)
                {
                    // generate random tile
                    IntVector2 tile = self.scavAccessibleTiles[UnityEngine.Random.Range(0, self.scavAccessibleTiles.Count)];

                    // Only frag grenades are placed at outposts. The flashbang and smoke chances
                    // are not used here.
                    AbstractPhysicalObject absGrenade = new AbstractFragGrenade(room.world, room.GetWorldCoordinate(tile), room.game.GetNewID());

                    self.outPostProperty.Add(absGrenade);
                    room.abstractRoom.AddEntity(absGrenade);
                }
            }

        }

    }
    /// <summary>
    /// These object types are registered once, when the class first initializes. RealizeHook
    /// compares against these instances to pick which object to build.
    /// </summary>
    public static class EnumExt_Grenade
    {
        public static readonly AbstractPhysicalObject.AbstractObjectType pinType = new AbstractPhysicalObject.AbstractObjectType("HandGrenadePin", register: true);
        public static readonly AbstractPhysicalObject.AbstractObjectType leverType = new AbstractPhysicalObject.AbstractObjectType("HandGrenadeLever", register: true);
        public static readonly AbstractPhysicalObject.AbstractObjectType flareType = new AbstractPhysicalObject.AbstractObjectType("SuperFlareBomb", register: true);
    }

}
