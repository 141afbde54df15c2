/*
 * Checks that grenades survive the save-string round trip, that plain abstract objects of the
 * mod's types realize as the mod's objects, that the replace option swaps a held scavenger bomb
 * for a frag grenade, and that the Expedition perks register and hand out grenades. Several tests
 * change shared static state (the replace option, the active mod list, the perk registry, the
 * active unlocks) and put it back at the end, some of them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Expedition;
using ExpeditionEnhanced;
using Modding.Expedition;
using Xunit;

namespace HandGrenade.Tests
{
    public class SaveAndPerkTests
    {
        private static readonly WorldCoordinate Tile10 = new WorldCoordinate(0, 10, 0, -1);

        /// <summary>
        /// Maps each grenade type to the class its realized object must have; its keys are also the
        /// kinds the random perk may give.
        /// </summary>
        private static readonly Dictionary<AbstractPhysicalObject.AbstractObjectType, Type> GrenadeOfType = new Dictionary<AbstractPhysicalObject.AbstractObjectType, Type>
        {
            [GrenadeFisob.HandGrenade] = typeof(HandGrenade),
            [FlashbangFisob.FlashbangType] = typeof(Flashbang),
            [SmokeGrenadeFisob.Smoke] = typeof(SmokeGrenade),
        };

        /// <summary>
        /// Single fails on zero or on several matches, so finding one realized object with an id
        /// also proves no duplicate was left behind.
        /// </summary>
        private static PhysicalObject RealizedWithId(Room room, EntityID id) => room.updateList.OfType<PhysicalObject>().Single(o => o.abstractPhysicalObject.ID.Equals(id));

        [Fact]
        public void EachGrenadesSaveStringLoadsBackThroughItsFisobAsTheSameGrenade()
        {
            Room room = Host.NewRoom();
            foreach (AbstractPhysicalObject saved in new AbstractPhysicalObject[] { new AbstractFragGrenade(room.world, Tile10, room.game.GetNewID()), new AbstractFlashbang(room.world, Tile10, room.game.GetNewID()), new AbstractSmokeGrenade(room.world, Tile10, room.game.GetNewID()) })
            {
                // The object's save string is parsed back; type, id and position must all match.
                AbstractPhysicalObject loaded = SaveState.AbstractPhysicalObjectFromString(room.world, saved.ToString());
                Assert.IsType(saved.GetType(), loaded);
                Assert.Equal(saved.ID, loaded.ID);
                Assert.Equal(saved.pos, loaded.pos);
                room.abstractRoom.AddEntity(loaded);
                loaded.RealizeInRoom();
                Assert.IsType(GrenadeOfType[saved.type], loaded.realizedObject);
            }
        }

        [Fact]
        public void APlainObjectOfAModTypeRealizesAsItsOwnObjectWithTheSameIdAndMakesWayForIt()
        {
            Room room = Host.NewRoom();
            foreach (var (type, realized, abstractType) in new[]
            {
                (GrenadeFisob.HandGrenade, typeof(HandGrenade), typeof(AbstractFragGrenade)),
                (FlashbangFisob.FlashbangType, typeof(Flashbang), typeof(AbstractFlashbang)),
                (SmokeGrenadeFisob.Smoke, typeof(SmokeGrenade), typeof(AbstractSmokeGrenade)),
                (EnumExt_Grenade.pinType, typeof(GrenadePin), typeof(AbstractPhysicalObject)),
                (EnumExt_Grenade.leverType, typeof(GrenadeLever), typeof(AbstractPhysicalObject)),
                (EnumExt_Grenade.flareType, typeof(Flashbang.SuperFlareBomb), typeof(AbstractConsumable)),
            })
            {
                // The flare type is created as an AbstractConsumable; every other type as a plain
                // AbstractPhysicalObject.
                AbstractPhysicalObject plain = type == EnumExt_Grenade.flareType
                    ? new AbstractConsumable(room.world, type, null, Tile10, room.game.GetNewID(), -1, -1, null)
                    : new AbstractPhysicalObject(room.world, type, null, Tile10, room.game.GetNewID());
                room.abstractRoom.AddEntity(plain);
                plain.RealizeInRoom();
                // Exactly one realized object carries the plain object's id, whether or not its
                // abstract object was swapped.
                PhysicalObject realizedObject = RealizedWithId(room, plain.ID);
                Assert.IsType(realized, realizedObject);
                Assert.IsType(abstractType, realizedObject.abstractPhysicalObject);
                // When realization put a new abstract object in place (the three grenades), the
                // plain one is slated for deletion. When the plain one is kept, as can happen for
                // the pin and lever, it must not be.
                Assert.Equal(realizedObject.abstractPhysicalObject != plain, plain.slatedForDeletion);
            }
        }

        [Fact]
        public void WithReplaceOnABombInEitherHandBecomesAFragGrenadeInThatHand()
        {
            try
            {
                // Four runs: replace on and off, crossed with each hand.
                foreach (bool replace in new[] { true, false })
                {
                    foreach (int hand in new[] { 0, 1 })
                    {
                        // The option is set before the game is made, and one update after the grab
                        // does the swap.
                        HandGrenadeMain.Options.replaceVannila.Value = replace;
                        Room room = Host.NewRoom();
                        Player player = Host.AddCreature(room, 10, a => new Player(a, room.world));
                        var bomb = Host.Realize<ScavengerBomb>(room, (world, pos, id) => new AbstractPhysicalObject(world, AbstractPhysicalObject.AbstractObjectType.ScavengerBomb, null, pos, id));
                        player.SlugcatGrab(bomb, hand);
                        room.Update();
                        Assert.IsType(replace ? typeof(HandGrenade) : typeof(ScavengerBomb), player.grasps[hand].grabbed);
                        // The original bomb is deleted only when it was replaced.
                        Assert.Equal(replace, bomb.slatedForDeletetion);
                        // Either way, the item in the hand has its abstract object in the room's
                        // entities.
                        Assert.Contains(player.grasps[hand].grabbed.abstractPhysicalObject, room.abstractRoom.entities);
                    }
                }
            }
            finally
            {
                // Resets the option even if an assertion failed, so later tests see bombs kept.
                HandGrenadeMain.Options.replaceVannila.Value = false;
            }
        }

        [Fact]
        public void PerksRegisterOnlyWithExpeditionEnhancedAndGiveTheirGrenadesAtTheStart()
        {
            _ = Host.RainWorld;
            // Expedition Enhanced is taken out of the active mods and the registry is cleared, so
            // PostModsInit alone decides whether perks appear.
            ModManager.Mod enhanced = ModManager.ActiveMods.Single(m => m.id == "expeditionenhanced");
            ModManager.ActiveMods.Remove(enhanced);
            CustomPerks.registeredPerks.Clear();
            Host.RainWorld.PostModsInit();
            Assert.Empty(CustomPerks.registeredPerks);
            ModManager.ActiveMods.Add(enhanced);
            Host.RainWorld.PostModsInit();
            // Once the mod is active again, the three perks register in this order.
            Assert.Equal(new[] { "unl-HandGrenade", "unl-FlashbangGrenade", "unl-RandGrenades" }, CustomPerks.registeredPerks.Select(p => p.ID));

            Room room = Host.NewRoom();
            foreach (var (perk, count, types) in new[]
            {
                ("unl-HandGrenade", 2, new[] { GrenadeFisob.HandGrenade }),
                ("unl-FlashbangGrenade", 2, new[] { FlashbangFisob.FlashbangType }),
                ("unl-RandGrenades", 3, GrenadeOfType.Keys.ToArray()),
            })
            {
                // Each perk is active on its own, and only what Begin adds after the remembered
                // count counts as given.
                ExpeditionGame.activeUnlocks.Clear();
                ExpeditionGame.activeUnlocks.Add(perk);
                int before = room.abstractRoom.entities.Count;
                ExpeditionStart.Begin(room, Tile10);
                var given = room.abstractRoom.entities.Skip(before).Cast<AbstractPhysicalObject>().ToList();
                Assert.Equal(count, given.Count);
                foreach (AbstractPhysicalObject item in given)
                {
                    Assert.Contains(item.type, types);
                    item.RealizeInRoom();
                    Assert.IsType(GrenadeOfType[item.type], RealizedWithId(room, item.ID));
                    // The realized grenade keeps the given abstract object, so no swap took place.
                    Assert.Same(item, RealizedWithId(room, item.ID).abstractPhysicalObject);
                }
            }
            // Clears the unlocks so later tests start with no active perk.
            ExpeditionGame.activeUnlocks.Clear();
        }
    }
}
