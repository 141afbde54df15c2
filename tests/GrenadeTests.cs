/*
 * Plays each grenade through real room ticks. A test builds a room through Host, puts a grenade in
 * a creature's grasp, steps room.Update, and reads the effects back from room.updateList,
 * room.sounds and the grenade's own flags. Held and HoldPickup give the shared start: grab into
 * grasp 0, then hold pickup with no direction until the pin comes out. Settings are static fields
 * of HandGrenadeMain that a test sets before acting, and a value set here stays for the later
 * tests in the run.
 */
using System;
using System.Linq;
using DinoLib;
using RWCustom;
using Smoke;
using UnityEngine;
using Xunit;

namespace HandGrenade.Tests
{
    public class GrenadeTests
    {
        /// <summary>
        /// Has the same shape as the make delegate that Held and Host.Realize take, so it can be
        /// passed to either.
        /// </summary>
        private static AbstractPhysicalObject Frag(World world, WorldCoordinate pos, EntityID id) => new AbstractFragGrenade(world, pos, id);

        /// <summary>A new game's room with a player at tile 10 who holds the grenade in grasp 0.</summary>
        private static (Room room, Player player, T grenade) Held<T>(Func<World, WorldCoordinate, EntityID, AbstractPhysicalObject> make) where T : HandGrenade
        {
            Room room = Host.NewRoom();
            // The player stands at tile 10, the same tile Host.Realize puts the grenade on.
            Player player = Host.AddCreature(room, 10, a => new Player(a, room.world));
            T grenade = Host.Realize<T>(room, make);
            // Grasp 0 matters because only the grenade in the first hand has its pin pulled, as
            // the last test shows.
            player.SlugcatGrab(grenade, 0);
            return (room, player, grenade);
        }

        /// <summary>Holds pickup with no direction until the pin is out (at most 100 ticks) and gives the ticks it took.</summary>
        private static int HoldPickup(Room room, Player player, HandGrenade grenade)
        {
            // A fresh InputPackage zeroes x and y, so the hold carries no direction, which would
            // otherwise restart the count.
            player.input[0] = new Player.InputPackage { pckp = true };
            int ticks = 0;
            // The 100-tick cap keeps the loop finite; a pin that never comes out returns 100 and
            // fails the caller's count instead of hanging.
            while (!grenade.pinPulled && ticks < 100)
            {
                room.Update();
                ticks++;
            }
            // Letting go of pickup keeps later updates from counting as part of the hold.
            player.input[0].pckp = false;
            return ticks;
        }

        [Fact]
        public void AFragGrenadePulledThrownAndBurntDownShowersFragmentsCreditedToThePlayer()
        {
            var (room, player, grenade) = Held<HandGrenade>(Frag);
            // Both values are set before the blast, which reads them when it spawns fragments: 8
            // fragments at 0.3 damage each.
            HandGrenadeMain.fragGrenadeFragmentNumber = 8;
            HandGrenadeMain.fragmentDamage = 0.3f;
            // The scavenger starts far away at tile 90 so nothing reaches it before it is moved
            // into the fragment's path.
            Scavenger scavenger = Host.AddCreature(room, 90, a => new Scavenger(a, room.world));

            // In a fresh, unbroken hold the pin comes out on the 41st tick.
            Assert.Equal(41, HoldPickup(room, player, grenade));
            Assert.NotEqual(Vector2.zero, room.updateList.OfType<GrenadePin>().Single().firstChunk.vel);
            // Pulling the pin already makes the player the kill-tag holder, which the fragments
            // later pass on to what they hit.
            Assert.Same(player, grenade.KillTagHolder);

            player.ThrowObject(0, false);
            // One update after the throw the lever flies off, the burn sound starts and a scare
            // object with a 2400 fear range appears.
            room.Update();
            Assert.NotEqual(Vector2.zero, room.updateList.OfType<GrenadeLever>().Single().firstChunk.vel);
            Assert.Contains(room.sounds, s => s.soundID == SoundID.Firecracker_Burn);
            var scare = room.updateList.OfType<FirecrackerPlant.ScareObject>().Single();
            Assert.Equal(2400f, scare.fearRange);

            // One Spark is added per fuse tick, so after the fuse runs out their count equals
            // grenadeFuseTime, and no fragment exists yet.
            while (grenade.fuse > 0)
            {
                room.Update();
            }
            Assert.Equal(HandGrenadeMain.grenadeFuseTime, room.updateList.OfType<Spark>().Count());
            // The scare object has followed the grenade and sits on it when the fuse ends.
            Assert.Equal(grenade.firstChunk.pos, scare.pos);
            Assert.Empty(room.updateList.OfType<Bullet>());

            // The scavenger stands on the floor in the path of the fragment that flies level to the right.
            scavenger.mainBodyChunk.pos = grenade.firstChunk.pos + new Vector2(100f, -1f);
            // The update after the fuse reaches zero is the blast: the grenade is slated for
            // deletion and one of each effect, with two explosion lights, is added.
            room.Update();
            Assert.True(grenade.slatedForDeletetion);
            Assert.Single(room.updateList.OfType<Explosion>());
            Assert.Single(room.updateList.OfType<SootMark>());
            Assert.Equal(2, room.updateList.OfType<Explosion.ExplosionLight>().Count());
            Assert.Single(room.updateList.OfType<ExplosionSpikes>());
            Assert.Single(room.updateList.OfType<ShockWave>());
            var fragments = room.updateList.OfType<Bullet>().ToList();
            Assert.Equal(8, fragments.Count);
            // Eight fragments are spread 45 degrees apart, since 360 / 8 = 45, so fragment k flies
            // along DegToVec(45 * k).
            for (int k = 0; k < 8; k++)
            {
                Assert.True((fragments[k].dir - Custom.DegToVec(45f * k)).magnitude < 0.001f, $"fragment {k} flies {fragments[k].dir}");
                Assert.Equal(0.3f, fragments[k].damage);
            }
            // Running until every fragment is gone lets the one aimed at the scavenger reach it.
            while (room.updateList.OfType<Bullet>().Any())
            {
                room.Update();
            }
            Assert.True(scavenger.health < 1f);
            // The hit credits the player's abstract creature, taken from the grenade's kill-tag
            // holder.
            Assert.Same(player.abstractCreature, scavenger.killTag);
        }

        [Fact]
        public void AFlashbangStunsOutburnsAPlainFlareAndDeafensAndBlindsEveryRealizedCreature()
        {
            var (room, player, grenade) = Held<Flashbang>((world, pos, id) => new AbstractFlashbang(world, pos, id));
            // A 5-tick fuse keeps the loop short.
            HandGrenadeMain.grenadeFuseTime = 5;
            HandGrenadeMain.flashbangDeafenTime = 30;
            HandGrenadeMain.flashbangBlindTime = 70;
            Scavenger scavenger = Host.AddCreature(room, 90, a => new Scavenger(a, room.world));
            // A creature resting in a den is in the room but not realized.
            room.abstractRoom.AddEntity(new AbstractCreature(room.world, new WorldCoordinate(0, 50, 0, -1), room.game.GetNewID()));
            HoldPickup(room, player, grenade);
            player.ThrowObject(0, false);
            // Deletion marks the blast; everything below is read after it.
            while (!grenade.slatedForDeletetion)
            {
                room.Update();
            }

            // The flashbang's blast carries a stun of 250000.
            Assert.Equal(250000f, room.updateList.OfType<Explosion>().Single().stun);
            var flare = room.updateList.OfType<Flashbang.SuperFlareBomb>().Single();
            Assert.True(flare.burning > 0f);
            // A plain flare at the super flare's spot, lit afterwards, is the yardstick: once the
            // plain one has left the room the super flare must still be there.
            var plainFlare = new FlareBomb(new AbstractPhysicalObject(room.world, EnumExt_Grenade.flareType, null, flare.abstractPhysicalObject.pos, room.game.GetNewID()), room.world);
            plainFlare.PlaceInRoom(room);
            plainFlare.StartBurn();
            while (room.updateList.Contains(plainFlare))
            {
                room.Update();
            }
            Assert.Contains(flare, room.updateList);

            // Only the thrower and the scavenger are realized creatures; the den creature has no
            // Creature to check. The deafness asserted (60) is twice the flashbangDeafenTime set
            // above (30), while blindness (70) equals flashbangBlindTime.
            Assert.All(new Creature[] { player, scavenger }, creature =>
            {
                Assert.Equal(60, creature.deaf);
                Assert.Equal(70, creature.blinded);
            });
        }

        [Fact]
        public void ASmokeGrenadeHissesAndTrailsAHazeForItsFuseThenGoesWithoutABlast()
        {
            var (room, player, grenade) = Held<SmokeGrenade>((world, pos, id) => new AbstractSmokeGrenade(world, pos, id));
            HandGrenadeMain.smokeGrenadeFuseTime = 30;
            HoldPickup(room, player, grenade);
            player.ThrowObject(0, false);
            // The hiss starts one update after the throw.
            room.Update();
            ChunkSoundEmitter hiss = room.sounds.Single(s => s.soundID == SoundID.Hazer_Squirt_Smoke_LOOP);
            // A looped sound that needs active upkeep stops once the grenade no longer keeps it
            // alive, which the last lines check.
            Assert.True(hiss.loop && hiss.requireActiveUpkeep);

            int ticks = 0;
            while (!grenade.slatedForDeletetion)
            {
                room.Update();
                ticks++;
                Assert.Contains(hiss, room.sounds);
                // On every tick before deletion the haze sits exactly where the grenade is, so the
                // grenade trails it.
                Assert.True(grenade.slatedForDeletetion || grenade.firstChunk.pos.Equals(room.updateList.OfType<BlackHaze>().Single().pos));
            }
            // The first fuse tick makes the haze, each later one emits from it.
            Assert.Equal(31, ticks);
            BlackHaze haze = room.updateList.OfType<BlackHaze>().Single();
            // With a 30-tick fuse and the first tick spent making the haze, 30 - 1 = 29 emissions.
            Assert.Equal(29, haze.smokeEmitted);
            // Some, but not all, of the emissions are big smoke.
            Assert.InRange(haze.bigSmokeEmitted, 1, 28);
            // No blast and no fragments: the smoke grenade simply goes.
            Assert.Empty(room.updateList.OfType<Explosion>());
            Assert.Empty(room.updateList.OfType<Bullet>());

            // Two more updates after deletion are enough for the hiss to lose its upkeep and leave
            // room.sounds.
            room.Update();
            room.Update();
            Assert.DoesNotContain(hiss, room.sounds);
        }

        [Fact]
        public void AScavengersThrowPullsThePinItselfAndLobsTheGrenadeLit()
        {
            Room room = Host.NewRoom();
            Scavenger scavenger = Host.AddCreature(room, 10, a => new Scavenger(a, room.world));
            var grenade = Host.Realize<HandGrenade>(room, Frag);
            // Grabbing and then releasing leaves the grenade loose, so Thrown is called on an item
            // that no one holds.
            scavenger.Grab(grenade, 0);
            scavenger.ReleaseGrasp(0);
            // Thrown is called directly with a level direction (1, 0); the pin comes out inside
            // the call, and the velocity points up, so even a level throw is lobbed.
            grenade.Thrown(scavenger, scavenger.mainBodyChunk.pos, null, new IntVector2(1, 0), 1f, false);
            Assert.True(grenade.pinPulled);
            Assert.True(grenade.firstChunk.vel.y > 0f);

            room.Update();
            // The lever goes and the fuse lights on the next update.
            Assert.True(grenade.leverReleased && grenade.ignited);
        }

        [Fact]
        public void HittingAnObjectTurnsTheGrenadeBackByItsBounceSettingAndNoObjectIsNoHit()
        {
            Room room = Host.NewRoom();
            // The setting is 0.8; with the other factors that gives exactly 1 times the speed
            // back, as worked below.
            HandGrenadeMain.flashbangGrenadeBounce = 0.8f;
            var grenade = Host.Realize<Flashbang>(room, (world, pos, id) => new AbstractFlashbang(world, pos, id));
            Scavenger scavenger = Host.AddCreature(room, 12, a => new Scavenger(a, room.world));
            grenade.firstChunk.vel = new Vector2(30f, 0f);

            // A collision result with no object is no hit and leaves the velocity untouched.
            Assert.False(grenade.HitSomething(new SharedPhysics.CollisionResult(), false));
            Assert.Equal(new Vector2(30f, 0f), grenade.firstChunk.vel);

            Assert.True(grenade.HitSomething(new SharedPhysics.CollisionResult { obj = scavenger }, false));
            // Turned back at 0.5 * 2.5 * 0.8 = 1 times its speed, plus a push of 10% to 40% of that speed.
            Assert.InRange((grenade.firstChunk.vel - new Vector2(-30f, 0f)).magnitude, 2.99f, 12.01f);
            // After the hit the grenade is free, no longer a thrown weapon.
            Assert.Equal(Weapon.Mode.Free, grenade.mode);
        }

        [Fact]
        public void ThePinNeedsAnUnbrokenHoldInTheFirstHandAndOnlyALooseGrenadeLights()
        {
            // A tick with a direction held, or with pickup let go, starts the count again.
            foreach (Action<Player> breakHold in new Action<Player>[] { p => p.input[0].x = 1, p => p.input[0].pckp = false })
            {
                var (room, player, grenade) = Held<HandGrenade>(Frag);
                // Pickup is set directly rather than through HoldPickup, so these 30 ticks come
                // before the break.
                player.input[0].pckp = true;
                for (int tick = 0; tick < 30; tick++)
                {
                    room.Update();
                }
                breakHold(player);
                room.Update();
                // The pin needs 40 ticks from here; had the 30 earlier ticks counted, far fewer
                // would have been needed.
                Assert.Equal(40, HoldPickup(room, player, grenade));
            }

            // Only the grenade in the first hand is pulled.
            var (sameRoom, holder, first) = Held<HandGrenade>(Frag);
            var second = Host.Realize<HandGrenade>(sameRoom, Frag);
            // The second grenade sits in grasp 1 while pickup is held for the first.
            holder.SlugcatGrab(second, 1);
            Assert.Equal(41, HoldPickup(sameRoom, holder, first));
            Assert.False(second.pinPulled);

            // Held with the pin out it does not light; dropped, it does.
            for (int tick = 0; tick < 30; tick++)
            {
                sameRoom.Update();
            }
            Assert.False(first.leverReleased || first.ignited);
            holder.ReleaseGrasp(0);
            // Released from the hand, it lets its lever go and lights on the next update, adding
            // exactly one GrenadeLever.
            sameRoom.Update();
            Assert.True(first.leverReleased && first.ignited);
            Assert.Single(sameRoom.updateList.OfType<GrenadeLever>());
        }
    }
}
