/*
 * Checks the scavenger side of the mod: how the game scores the grenades for holding and pickup,
 * how treasuries and outposts are stocked on a room's first realization, how a squad scavenger
 * re-gears in its den, and when its gear counts as right for its mission. The spawn chances and
 * amounts are static settings that each test sets before building what it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using MissionID = ScavengerAbstractAI.ScavengerSquad.MissionID;

namespace HandGrenade.Tests
{
    public class ScavengerTests
    {
        /// <summary>
        /// A placed-object position low in the room, where stock is expected; a point high above it
        /// gets none.
        /// </summary>
        private static readonly Vector2 OnTheFloor = new Vector2(410f, 30f);

        /// <summary>A scavenger in the room's den with a squad on the mission (none when null), gripping an item in each of the grasps.</summary>
        private static ScavengerAbstractAI ScavengerInDen(Room room, MissionID? mission, params int[] grasps)
        {
            // The scavenger stays abstract, with only a grip on each item, which is what the
            // re-gear and gear-check code read.
            var scavenger = new AbstractCreature(room.world, new WorldCoordinate(0, 10, 0, -1), room.game.GetNewID());
            room.abstractRoom.AddEntity(scavenger);
            foreach (int grasp in grasps)
            {
                // Every pre-gripped item is a scavenger bomb, so any other type found later was
                // added by the mod.
                var item = new AbstractPhysicalObject(room.world, AbstractPhysicalObject.AbstractObjectType.ScavengerBomb, null, scavenger.pos, room.game.GetNewID());
                room.abstractRoom.AddEntity(item);
                new AbstractPhysicalObject.CreatureGripStick(scavenger, item, grasp, true);
            }
            // A null mission gives no squad at all, which is not the same as a squad with
            // MissionID.None.
            return new ScavengerAbstractAI(room.world, scavenger) { squad = mission == null ? null : new ScavengerAbstractAI.ScavengerSquad { missionType = mission.Value } };
        }

        /// <summary>
        /// Reads every grip from the scavenger's stuck objects, both the pre-gripped items and any
        /// the AI adds.
        /// </summary>
        private static List<AbstractPhysicalObject.CreatureGripStick> Grips(ScavengerAbstractAI ai) => ai.parent.stuckObjects.OfType<AbstractPhysicalObject.CreatureGripStick>().ToList();

        [Fact]
        public void TheGameAsksEachGrenadesPropertiesHowItIsHeldAndScored()
        {
            Room room = Host.NewRoom();
            Player player = Host.AddCreature(room, 10, a => new Player(a, room.world));
            Scavenger scavenger = Host.AddCreature(room, 12, a => new Scavenger(a, room.world));
            HandGrenade[] grenades =
            {
                Host.Realize<HandGrenade>(room, (world, pos, id) => new AbstractFragGrenade(world, pos, id)),
                Host.Realize<Flashbang>(room, (world, pos, id) => new AbstractFlashbang(world, pos, id)),
                Host.Realize<SmokeGrenade>(room, (world, pos, id) => new AbstractSmokeGrenade(world, pos, id)),
            };
            Assert.True(player.IsObjectThrowable(grenades[0]));
            Assert.Equal(Player.ObjectGrabability.OneHand, player.Grabability(grenades[0]));
            // The frag grenade is held in one hand, can be thrown, and scores 4 when collected.
            Assert.Equal(4, scavenger.AI.CollectScore(grenades[0]));

            // Frag leaves the game's own pickup score (1 for a weapon) until it is lit.
            Assert.Equal(new[] { 1, 2, 2 }, grenades.Select(g => scavenger.AI.WeaponScore(g, true)));
            scavenger.AI.currentViolenceType = ScavengerAI.ViolenceType.Lethal;
            // When lethal violence is wanted, frag scores highest; when non-lethal, frag drops to
            // 0 and smoke scores highest.
            Assert.Equal(new[] { 3, 2, 2 }, grenades.Select(g => scavenger.AI.WeaponScore(g, false)));
            scavenger.AI.currentViolenceType = ScavengerAI.ViolenceType.NonLethal;
            Assert.Equal(new[] { 0, 2, 3 }, grenades.Select(g => scavenger.AI.WeaponScore(g, false)));
            foreach (HandGrenade grenade in grenades)
            {
                grenade.ignited = true;
            }
            // Once lit, every grenade scores 0 as pickup.
            Assert.Equal(new[] { 0, 0, 0 }, grenades.Select(g => scavenger.AI.WeaponScore(g, true)));
        }

        [Fact]
        public void ATreasuryGetsFromMinToMaxGrenadesOnItsTilesAsItsPropertyOnlyOnItsRoomsFirstRealization()
        {
            Room room = Host.NewRoom();
            HandGrenadeMain.spawnAmountMin = 2;
            HandGrenadeMain.spawnAmountMax = 4;
            var counts = new HashSet<int>();
            // Counts are gathered over 200 treasuries, and every grenade must be on a treasury
            // tile and added to the room.
            for (int i = 0; i < 200; i++)
            {
                var treasury = new ScavengerTreasury(room, new PlacedObject(OnTheFloor));
                counts.Add(treasury.property.Count);
                Assert.All(treasury.property, grenade =>
                {
                    Assert.Contains(grenade.pos.Tile, treasury.tiles);
                    Assert.Contains(grenade, room.abstractRoom.entities);
                });
            }
            // Exactly 2, 3 and 4 turn up, so both min and max are reachable and nothing falls
            // outside.
            Assert.Equal(new[] { 2, 3, 4 }, counts.OrderBy(c => c));
            // Once the room has been realized before, a new treasury gets no grenades.
            room.abstractRoom.firstTimeRealized = false;
            Assert.Empty(new ScavengerTreasury(room, new PlacedObject(OnTheFloor)).property);
        }

        [Fact]
        public void TreasuryChancesPickTheKindAndAMinAboveMaxIsBroughtDown()
        {
            // The rows show how the chances combine: smoke at 100 alone still yields frag
            // grenades, smoke appears only with flashbang also at 100, and flashbang at 100 with
            // smoke at 0 yields flashbangs.
            foreach (var (flashbangChance, smokeChance, kind) in new[] { (0, 100, typeof(AbstractFragGrenade)), (100, 100, typeof(AbstractSmokeGrenade)), (100, 0, typeof(AbstractFlashbang)) })
            {
                Room room = Host.NewRoom();
                HandGrenadeMain.flashbangChance = flashbangChance;
                HandGrenadeMain.smokeGrenadeChance = smokeChance;
                HandGrenadeMain.spawnAmountMin = 5;
                HandGrenadeMain.spawnAmountMax = 3;
                for (int i = 0; i < 20; i++)
                {
                    var property = new ScavengerTreasury(room, new PlacedObject(OnTheFloor)).property;
                    // With min 5 above max 3, every treasury gets exactly 3.
                    Assert.Equal(3, property.Count);
                    Assert.All(property, grenade => Assert.IsType(kind, grenade));
                }
            }
        }

        [Fact]
        public void AnOutpostGetsFragGrenadesOnlyOnItsRoomsFirstRealizationAndWithAccessibleTiles()
        {
            Room room = Host.NewRoom();
            var outpost = new ScavengerOutpost(new PlacedObject(OnTheFloor), room);
            Assert.NotEmpty(outpost.outPostProperty);
            Assert.All(outpost.outPostProperty, grenade =>
            {
                Assert.IsType<AbstractFragGrenade>(grenade);
                Assert.Contains(grenade.pos.Tile, outpost.scavAccessibleTiles);
                Assert.Contains(grenade, room.abstractRoom.entities);
            });

            // High above the floor no tile is within the scavengers' reach.
            Assert.Empty(new ScavengerOutpost(new PlacedObject(new Vector2(410f, 400f)), room).outPostProperty);
            room.abstractRoom.firstTimeRealized = false;
            Assert.Empty(new ScavengerOutpost(new PlacedObject(OnTheFloor), room).outPostProperty);
        }

        [Fact]
        public void ASquadScavengerReGearsInItsDenWithAGrenadeInItsLowestFreeGrasp()
        {
            Room room = Host.NewRoom();
            HandGrenadeMain.ScavGrenadeSpawnChance = 100;
            HandGrenadeMain.flashbangChance = 0;
            // Grasps 0 and 2 are taken, so the grenade must land in grasp 1.
            ScavengerAbstractAI ai = ScavengerInDen(room, MissionID.HuntCreature, 0, 2);
            ai.ReGearInDen();

            var grip = Grips(ai).Single(g => g.B is AbstractFragGrenade);
            Assert.Equal(1, grip.grasp);
            Assert.Contains(grip.B, room.abstractRoom.entities);
            // Re-gearing also marks the scavenger as geared for its mission.
            Assert.True(ai.missionAppropriateGear);
        }

        [Fact]
        public void DenReGearFollowsMissionChanceKindAndGraspRules()
        {
            // Each of the three missions gets a grenade of the kind the chances pick; no squad, no mission or chance 0 gets none.
            foreach (var (mission, chance, flashbangChance, smokeChance, kind) in new (MissionID?, int, int, int, Type)[]
            {
                (MissionID.HuntCreature, 100, 100, 100, typeof(AbstractSmokeGrenade)),
                (MissionID.ProtectCreature, 100, 100, 0, typeof(AbstractFlashbang)),
                (MissionID.GuardOutpost, 100, 0, 100, typeof(AbstractFragGrenade)),
                (null, 100, 0, 0, null),
                (MissionID.None, 100, 0, 0, null),
                (MissionID.HuntCreature, 0, 0, 0, null),
            })
            {
                Room room = Host.NewRoom();
                HandGrenadeMain.ScavGrenadeSpawnChance = chance;
                HandGrenadeMain.flashbangChance = flashbangChance;
                HandGrenadeMain.smokeGrenadeChance = smokeChance;
                ScavengerAbstractAI ai = ScavengerInDen(room, mission);
                ai.ReGearInDen();
                Assert.Equal(kind, Grips(ai).SingleOrDefault()?.B.GetType());
            }

            // With all four grasps full one is freed for the grenade.
            Room fullRoom = Host.NewRoom();
            HandGrenadeMain.ScavGrenadeSpawnChance = 100;
            // The flashbang and smoke chances are still 0 from the last row above, so the added
            // grenade is a frag.
            ScavengerAbstractAI full = ScavengerInDen(fullRoom, MissionID.GuardOutpost, 0, 1, 2, 3);
            full.ReGearInDen();
            Assert.Equal(new[] { 0, 1, 2, 3 }, Grips(full).Select(g => g.grasp).OrderBy(g => g));
            // All four grasps stay filled, and exactly one of them now holds something other than
            // a bomb.
            Assert.Single(Grips(full), g => g.B.type != AbstractPhysicalObject.AbstractObjectType.ScavengerBomb);

            // A grip outside 0..3 is dropped and its item destroyed; the others stay.
            ScavengerAbstractAI badGrip = ScavengerInDen(fullRoom, MissionID.HuntCreature, 0, 5, 1);
            var outside = Grips(badGrip).Single(g => g.grasp == 5).B;
            badGrip.ReGearInDen();
            Assert.True(outside.slatedForDeletion);
            Assert.Equal(new[] { 0, 1, 2 }, Grips(badGrip).Select(g => g.grasp).OrderBy(g => g));
            Assert.All(Grips(badGrip), g => Assert.False(g.B.slatedForDeletion));
        }

        [Fact]
        public void OnlyAFragGrenadeInHandGearsASquadForItsMission()
        {
            Room room = Host.NewRoom();
            // A scavenger with no squad, or with a squad that has no mission, counts as geared. A
            // mission counts as geared only with a frag grenade in hand; a flashbang does not.
            foreach (var (mission, grips, geared) in new (MissionID?, Func<World, WorldCoordinate, EntityID, AbstractPhysicalObject>, bool)[]
            {
                (null, null, true),
                (MissionID.None, null, true),
                (MissionID.GuardOutpost, null, false),
                (MissionID.HuntCreature, (world, pos, id) => new AbstractFlashbang(world, pos, id), false),
                (MissionID.ProtectCreature, (world, pos, id) => new AbstractFragGrenade(world, pos, id), true),
            })
            {
                ScavengerAbstractAI ai = ScavengerInDen(room, mission);
                if (grips != null)
                {
                    // The grenade is made and gripped in grasp 0 without being added to the room,
                    // since only the grip is read.
                    new AbstractPhysicalObject.CreatureGripStick(ai.parent, grips(room.world, ai.parent.pos, room.game.GetNewID()), 0, true);
                }
                ai.UpdateMissionAppropriateGear();
                Assert.Equal(geared, ai.missionAppropriateGear);
            }
        }
    }
}
