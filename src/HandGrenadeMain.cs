/*
 * Three throwable grenades built on the game's Weapon class: a fragmentation grenade, a flashbang
 * and a smoke grenade. A player arms one by holding pickup with no direction while it sits in the
 * first hand, and a countdown then pulls the pin. AI throwers pull the pin when they throw. Once
 * the armed grenade leaves the hand the lever pops off, which ignites a fuse that Update counts
 * down each tick. At zero the frag grenade's Explode spawns blast effects and a ring of Bullet
 * fragments, and the flashbang spawns a flare and deafens and blinds the room; the smoke grenade
 * instead emits haze while its fuse burns. Fuse times, bounce and fragment settings come from
 * static fields on HandGrenadeMain.
 */
using RWCustom;
using System;
using System.Security.Permissions;
using UnityEngine;
using Fisobs.Sandbox;
using Fisobs.Core;
using DinoLib;
using static SharedPhysics;
using ExpeditionEnhanced;
using Fisobs.Properties;
using Smoke;

namespace HandGrenade
{
    public class HandGrenade : Weapon
    {
        /// <summary>
        /// Filled with an `as` cast, so it is null when the abstract object is not an
        /// AbstractFragGrenade.
        /// </summary>
        public AbstractFragGrenade Abstr { get; }

        /// <summary>
        /// Set once, on the tick the lever is released; from then on Update burns the fuse.
        /// </summary>
        public bool ignited;

        /// <summary>
        /// Ticks left before detonation; set to -1 after exploding so the zero branch runs only
        /// once.
        /// </summary>
        public int fuse;

        /// <summary>
        /// The lever can only release after this is set, and DrawSprites hides the pin sprite once
        /// it is.
        /// </summary>
        public bool pinPulled;

        /// <summary>
        /// Countdown for the hold-to-pull gesture; it starts at 0 and is reset to 40 whenever the
        /// gesture is not held.
        /// </summary>
        public int pinTimer;

        /// <summary>
        /// Created at ignition and moved with the grenade while the fuse burns.
        /// </summary>
        public FirecrackerPlant.ScareObject scareObj = null;

        /// <summary>
        /// Set only when a player pulls the pin, and passed to every fragment Bullet.
        /// </summary>
        public Creature KillTagHolder;

        public bool leverReleased;

        /// <summary>
        /// Builds one body chunk with radius 11 and mass 0.2; bounce is read from HandGrenadeMain
        /// so it can be tuned.
        /// </summary>
        public HandGrenade(AbstractPhysicalObject abstr, Vector2 pos, Vector2 vel) : base(abstr, abstr.world)
        {
            Abstr = abstr as AbstractFragGrenade;
            bodyChunks = new BodyChunk[1];
            bodyChunks[0] = new BodyChunk(this, 0, Vector2.zero, 11f, 0.2f);
            bodyChunkConnections = new BodyChunkConnection[0];
            airFriction = 0.999f;
            gravity = 0.9f;
            bounce = HandGrenadeMain.fragGrenadeBounce;
            surfaceFriction = 0.4f;
            collisionLayer = 1;
            waterFriction = 0.98f;
            buoyancy = 0.4f;
            firstChunk.loudness = 4f;
        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // Order matters: DrawSprites hides index 1 (pin) and index 2 (lever) on their own.
            sLeaser.sprites = new FSprite[3];
            sLeaser.sprites[0] = new FSprite("HandGrenade", true);
            sLeaser.sprites[0].scale = 0.3f;
            sLeaser.sprites[1] = new FSprite("HandGrenadePin", true);
            sLeaser.sprites[1].scale = 0.3f;
            sLeaser.sprites[2] = new FSprite("HandGrenadeLever", true);
            sLeaser.sprites[2].scale = 0.3f;
            AddToContainer(sLeaser, rCam, null);
        }

        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Every sprite gets the same interpolated position and rotation, so the pin and lever
            // stay over the body.
            for (var sprite = 0; sprite < sLeaser.sprites.Length; sprite++)
            {
                sLeaser.sprites[sprite].x = Mathf.Lerp(firstChunk.lastPos.x, firstChunk.pos.x, timeStacker) - camPos.x;
                sLeaser.sprites[sprite].y = Mathf.Lerp(firstChunk.lastPos.y, firstChunk.pos.y, timeStacker) - camPos.y;
                Vector3 vector = Vector3.Slerp(lastRotation, rotation, timeStacker);
                sLeaser.sprites[sprite].rotation = Custom.AimFromOneVectorToAnother(Vector2.zero, vector);
            }

            // Pin and lever are hidden once they have been spawned as separate loose objects.
            sLeaser.sprites[1].isVisible = !pinPulled;
            sLeaser.sprites[2].isVisible = !leverReleased;

            if (slatedForDeletetion || room != rCam.room)
            {
                sLeaser.CleanSpritesAndRemove();
            }
        }

        public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            // Only the pin and lever are recoloured; the body sprite keeps its own colour.
            sLeaser.sprites[1].color = palette.blackColor;
            sLeaser.sprites[2].color = palette.blackColor;
        }

        public override void Thrown(Creature thrownBy, Vector2 thrownPos, Vector2? firstFrameTraceFromPos, IntVector2 throwDir, float frc, bool eu)
        {
            // AI throwers cannot do the hold gesture, so the pin is pulled here; because the
            // grenade is then no longer carried, the next Update releases the lever.
            if (thrownBy is not Player) PullPin(eu);

            // Throw force is fixed at 0.5 whatever the caller passed.
            frc = 0.5f;
            // Horizontal throws become lobs, e.g. throwDir (1,0) becomes (1,2); purely vertical
            // throws keep their direction.
            throwDir.y = throwDir.x != 0 ? 2 : throwDir.y;
            base.Thrown(thrownBy, thrownPos, firstFrameTraceFromPos, throwDir, frc, eu);
            room?.PlaySound(SoundID.Slugcat_Throw_Creature, firstChunk);
            this.thrownBy = thrownBy;
        }

        public override void Update(bool eu)
        {
            base.Update(eu);

            // The gesture only applies while a player carries the grenade with its pin still in.
            if (mode == Mode.Carried && !pinPulled && grabbedBy[0].grabber is Player)
            {
                var grabbingPlayer = grabbedBy[0].grabber as Player;
                if (grabbingPlayer.grasps[0] != null)
                {
                    // Requires pickup held, no direction input, a nonzero timer and this grenade
                    // in the first hand; anything else falls through and resets the timer.
                    if (grabbingPlayer.input[grabbingPlayer.playerState.playerNumber].pckp
                        && grabbingPlayer.input[grabbingPlayer.playerState.playerNumber].x == 0 && grabbingPlayer.input[grabbingPlayer.playerState.playerNumber].y == 0
                        && pinTimer != 0 && grabbingPlayer.grasps[0].grabbed == this)
                    {
                        // In the last 29 ticks the player plays a bite animation and the grenade
                        // is pulled 35% of the way to the body each tick.
                        if (pinTimer < 30)
                        {
                            (grabbingPlayer.graphicsModule as PlayerGraphics).BiteFly(0);
                            firstChunk.pos.x = Mathf.Lerp(firstChunk.pos.x, grabbingPlayer.mainBodyChunk.pos.x, 0.35f);
                            firstChunk.pos.y = Mathf.Lerp(firstChunk.pos.y, grabbingPlayer.mainBodyChunk.pos.y, 0.35f);
                        }
                        pinTimer--;
                        // Ten ticks into the countdown (40 down to 30) the swallow animation
                        // starts.
                        if (pinTimer == 30)
                        {
                            (grabbingPlayer.graphicsModule as PlayerGraphics).swallowing = 30;
                        }
                        // After 40 held ticks the player becomes the kill tag holder and the pin
                        // comes out.
                        if (pinTimer == 0)
                        {
                            KillTagHolder = grabbingPlayer;
                            PullPin(eu);
                        }
                    }
                    else
                    {
                        // This also turns the initial value of 0 into 40, so the first held tick
                        // only starts the countdown.
                        pinTimer = 40;
                    }
                }
            }

            // Fires once the armed grenade is thrown or dropped, since any mode other than Carried
            // counts.
            if (!leverReleased && mode != Mode.Carried && pinPulled)
            {
                ReleaseLever(eu);
            }

            // Touching floor or ceiling spins the grenade by its horizontal speed: with
            // rotationSpeed 0 and vel.x 3 the result is (0 + 15) / 3 = 5.
            if (firstChunk.ContactPoint.y != 0)
            {
                rotationSpeed = (rotationSpeed * 2f + firstChunk.vel.x * 5f) / 3f;
            }

            // SmokeGrenade runs its own fuse and ignition after base.Update, so it stops here.
            if (this is SmokeGrenade) { return; }

            if (ignited)
            {
                // Each burning tick throws a yellow spark and keeps the scare object on the
                // grenade.
                if (fuse > 0)
                {
                    room.AddObject(new Spark(firstChunk.pos, new Vector2(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f)), Color.yellow,null,30,60));
                    fuse--;
                    if (scareObj != null)
                    {
                        scareObj.pos = firstChunk.pos;
                    }
                }

                else if (fuse == 0)
                {
                    Explode(eu);
                    fuse = -1;
                }
            }

            if (firstChunk.ContactPoint.y != 0)
            {
                rotationSpeed = (rotationSpeed * 2f + firstChunk.vel.x * 5f) / 3f;
            }

            // Ignition happens on the same tick the lever releases, so the countdown starts on the
            // next tick.
            if (!ignited && leverReleased)
            {
                ignited = true;
                fuse = HandGrenadeMain.grenadeFuseTime;
                room.PlaySound(SoundID.Firecracker_Burn, firstChunk);
                scareObj = new FirecrackerPlant.ScareObject(firstChunk.pos);
                // The scare object covers a 2400 radius and also frightens scavengers.
                scareObj.fearRange = 2400f;
                scareObj.fearScavs = true;
                room.AddObject(scareObj);
            }
        }

        /// <summary>
        /// Spawns the pin as its own physical object at the grenade's position and flings it at
        /// (5,5), up and to the right.
        /// </summary>
        public void PullPin(bool eu)
        {
            var abstractPin = new AbstractPhysicalObject(room.world, EnumExt_Grenade.pinType, null, room.GetWorldCoordinate(firstChunk.pos), room.game.GetNewID());
            room.abstractRoom.AddEntity(abstractPin);
            abstractPin.RealizeInRoom();
            room.PlaySound(SoundID.Snail_Pop, firstChunk);
            abstractPin.realizedObject.firstChunk.vel = Vector2.one * 5f;
            pinPulled = true;
        }

        /// <summary>
        /// Spawns the lever as a loose object, launched at speed 5 perpendicular to the grenade's
        /// rotation.
        /// </summary>
        public void ReleaseLever(bool eu)
        {
            var abstractLever = new AbstractPhysicalObject(room.world, EnumExt_Grenade.leverType, null, room.GetWorldCoordinate(firstChunk.pos), room.game.GetNewID());
            room.abstractRoom.AddEntity(abstractLever);
            abstractLever.RealizeInRoom();
            room.PlaySound(SoundID.Gate_Clamp_Lock, firstChunk, false, 0.5f, 3f);
            abstractLever.realizedObject.firstChunk.vel = Custom.PerpendicularVector(rotation) * -5f;
            leverReleased = true;
        }

        /// <summary>
        /// Sound, noise and screen shake happen even when the grenade is already slated for
        /// deletion; the blast and fragments are skipped in that case.
        /// </summary>
        public virtual void Explode(bool eu)
        {
            room.PlaySound(SoundID.Bomb_Explode, firstChunk.pos);
            room.InGameNoise(new Noise.InGameNoise(firstChunk.pos, 9000f, this, 1f));
            if (room.BeingViewed)
            {
                room.ScreenMovement(new Vector2?(firstChunk.pos), Custom.DegToVec(UnityEngine.Random.value * 360f), 1f);
            }
            if (slatedForDeletetion) return;

            // The blast is centred 35% of the way back toward last tick's position.
            Vector2 centerPosition = Vector2.Lerp(firstChunk.pos, firstChunk.lastPos, 0.35f);
            room.AddObject(new SootMark(room, centerPosition, 80f, true));
            // The blast credits thrownBy, while the fragments below credit KillTagHolder.
            room.AddObject(new Explosion(room, this, centerPosition, 7, 250f, 6.2f, 2f, 280f, 0.25f, thrownBy, 0.7f, 160f, 1f));
            room.AddObject(new Explosion.ExplosionLight(centerPosition, 280f, 1f, 7, Color.white));
            room.AddObject(new Explosion.ExplosionLight(centerPosition, 230f, 1f, 3, Color.white));
            room.AddObject(new ExplosionSpikes(room, centerPosition, 14, 30f, 9f, 7f, 170f, Color.white));
            room.AddObject(new ShockWave(centerPosition, 330f, 0.045f, 5, false));

            int fragments = HandGrenadeMain.fragGrenadeFragmentNumber;
            float lifeTime = 300f;
            float fragmentDamage = HandGrenadeMain.fragmentDamage;

            // Fragments are spaced evenly around a circle: with 8 fragments, k = 0 points straight
            // up (0,1) and k = 2 gives angle π/2, pointing right (1,0). A count of 0 spawns none.
            for (int k = 0; k < fragments; k++)
            {
                float angle = Mathf.PI * 2f / fragments * k;
                Vector2 direction = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));

                var fragment = new Bullet(this, KillTagHolder, room, firstChunk.pos, direction, 10000f, fragmentDamage, 35f, lifeTime, Color.white, 20, true, 1f, 1, 1f);
                room.AddObject(fragment);
            }

            // Removes the grenade after its effects are queued in the room.
            Destroy();
        }

        /// <summary>
        /// Overridden to do nothing, so terrain impacts skip the base class handling.
        /// </summary>
        public override void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact)
        {
            return;
        }

        /// <summary>
        /// Returns false when there is no object, so only real hits count.
        /// </summary>
        public override bool HitSomething(CollisionResult result, bool eu)
        {
            if (result.obj == null)
            {
                return false;
            }

            vibrate = 20;
            ChangeMode(Mode.Free);
            // Reverses and damps velocity by -0.5 × 2.5 × bounce (bounce 0.4 gives a factor of
            // -0.5), then adds a random push worth 10–40% of the current speed.
            firstChunk.vel = firstChunk.vel * -0.5f * (bounce * 2.5f) + Custom.DegToVec(UnityEngine.Random.value * 360f) * Mathf.Lerp(0.1f, 0.4f, UnityEngine.Random.value) * firstChunk.vel.magnitude;
            SetRandomSpin();

            return true;
        }
    }

    public class Flashbang : HandGrenade
    {
        /// <summary>
        /// Hides the base property so the flashbang's abstract type is exposed directly.
        /// </summary>
        public new AbstractFlashbang Abstr { get; }

        /// <summary>
        /// Repeats the base physics setup, but takes its bounce from the flashbang setting.
        /// </summary>
        public Flashbang(AbstractFlashbang abstr, Vector2 pos, Vector2 vel) : base(abstr, pos, vel) 
        {
            Abstr = abstr;

            bodyChunks = new BodyChunk[1];
            bodyChunks[0] = new BodyChunk(this, 0, Vector2.zero, 11f, 0.2f);
            bodyChunkConnections = new BodyChunkConnection[0];
            airFriction = 0.999f;
            gravity = 0.9f;
            bounce = HandGrenadeMain.flashbangGrenadeBounce;
            surfaceFriction = 0.4f;
            collisionLayer = 1;
            waterFriction = 0.98f;
            buoyancy = 0.4f;
            firstChunk.loudness = 4f;
        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[3];
            sLeaser.sprites[0] = new FSprite("Flashbang", true);
            sLeaser.sprites[0].scale = 0.3f;
            sLeaser.sprites[1] = new FSprite("FlashbangPin", true);
            sLeaser.sprites[1].scale = 0.3f;
            sLeaser.sprites[2] = new FSprite("FlashbangLever", true);
            sLeaser.sprites[2].scale = 0.3f;
            AddToContainer(sLeaser, rCam, null);
        }

        /// <summary>
        /// No fragments; the flashbang relies on the flare and on sensory effects.
        /// </summary>
        public override void Explode(bool eu)
        {
            room.PlaySound(SoundID.Firecracker_Bang, firstChunk, false, 2f, 1f);
            // The bang still plays for a grenade already slated for deletion, but no further
            // effects follow.
            if (slatedForDeletetion) return;

            Vector2 centerPosition = Vector2.Lerp(firstChunk.pos, firstChunk.lastPos, 0.35f);
            room.AddObject(new Explosion(room, this, centerPosition, 7, 2500f, 0.1f, 0.1f, 280f, 250000f, thrownBy, 0.7f, 160f, 1f));
            room.AddObject(new Explosion.ExplosionLight(centerPosition, 280f, 1f, 7, Color.white));
            room.AddObject(new Explosion.ExplosionLight(centerPosition, 230f, 1f, 3, Color.white));
            room.AddObject(new ExplosionSpikes(room, centerPosition, 14, 30f, 9f, 7f, 170f, Color.white));
            room.AddObject(new ShockWave(centerPosition, 330f, 0.045f, 5, false));

            // The flare is spawned as a consumable; its realized object must be a FlareBomb for
            // StartBurn to run.
            AbstractConsumable flare = new AbstractConsumable(room.world, EnumExt_Grenade.flareType, null, room.GetWorldCoordinate(firstChunk.pos), room.game.GetNewID(), -1, -1, null);
            room.abstractRoom.AddEntity(flare);
            flare.RealizeInRoom();
            // Copying both pos and lastPos stops the flare from interpolating from its spawn
            // point.
            flare.realizedObject.firstChunk.pos = firstChunk.pos;
            flare.realizedObject.firstChunk.lastPos = firstChunk.lastPos;
            (flare.realizedObject as FlareBomb).StartBurn();


            // Deafen time is twice the configured value; blind time is used as is.
            int deafenTime = HandGrenadeMain.flashbangDeafenTime * 2;
            int blindTime = HandGrenadeMain.flashbangBlindTime;
            // Affects every realized creature in the room, with no distance check, so the thrower
            // is included.
            for (int p = 0; p < room.abstractRoom.creatures.Count; p++)
            {
                room.abstractRoom.creatures[p].realizedCreature?.Deafen(deafenTime);
                room.abstractRoom.creatures[p].realizedCreature?.Blind(blindTime);
            }

            Destroy();
        }

        /// <summary>
        /// A FlareBomb whose burn is stretched by repeatedly rolling burning back.
        /// </summary>
        public class SuperFlareBomb : FlareBomb
        {
            /// <summary>
            /// Grows by 0.05 per rollback and stops the rollbacks once it reaches 1, which takes
            /// about twenty of them.
            /// </summary>
            public float newBurnTime = 0;
            public SuperFlareBomb(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world) 
            {
                bodyChunks = new BodyChunk[1];
                bodyChunks[0] = new BodyChunk(this, 0, Vector2.zero, 5f, 0.07f);
                bodyChunkConnections = new BodyChunkConnection[0];
                airFriction = 0.99f;
                gravity = 0.9f;
                bounce = 0.2f;
                surfaceFriction = 0.4f;
                collisionLayer = 2;
                waterFriction = 0.98f;
                buoyancy = 0.8f;
                tailPos = firstChunk.pos;
                color = new Color(0.2f, 0f, 1f);
            }

            public override void Update(bool eu)
            {
                // Each time burning reaches 0.8 it drops back to 0.5; this runs before base.Update
                // so the base class sees the reset value.
                if (newBurnTime < 1 && burning >= 0.8f)
                {
                    burning = 0.5f;
                    newBurnTime += 0.05f;
                }
                base.Update(eu);
            }
        }
    }

    public class SmokeGrenade : HandGrenade
    {
        /// <summary>
        /// Hides the base property so the smoke grenade's abstract type is exposed directly.
        /// </summary>
        public new AbstractSmokeGrenade Abstr { get; }

        /// <summary>
        /// The haze that follows the grenade; it is dropped and recreated when it leaves the room
        /// or is deleted.
        /// </summary>
        BlackHaze smoke;

        /// <summary>
        /// Looping hiss that must be kept alive every tick.
        /// </summary>
        ChunkSoundEmitter emitter;

        /// <summary>
        /// Same physics as the other grenades, with bounce from the smoke setting.
        /// </summary>
        public SmokeGrenade(AbstractSmokeGrenade abstr, Vector2 pos, Vector2 vel) : base(abstr, pos, vel) 
        { 
            Abstr = abstr;

            bodyChunks = new BodyChunk[1];
            bodyChunks[0] = new BodyChunk(this, 0, Vector2.zero, 11f, 0.2f);
            bodyChunkConnections = new BodyChunkConnection[0];
            airFriction = 0.999f;
            gravity = 0.9f;
            bounce = HandGrenadeMain.smokeGrenadeBounce;
            surfaceFriction = 0.4f;
            collisionLayer = 1;
            waterFriction = 0.98f;
            buoyancy = 0.4f;
            firstChunk.loudness = 4f;
        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[3];
            sLeaser.sprites[0] = new FSprite("SmokeGrenade", true);
            sLeaser.sprites[0].scale = 0.3f;
            sLeaser.sprites[1] = new FSprite("SmokeGrenadePin", true);
            sLeaser.sprites[1].scale = 0.3f;
            sLeaser.sprites[2] = new FSprite("SmokeGrenadeLever", true);
            sLeaser.sprites[2].scale = 0.3f;
            AddToContainer(sLeaser, rCam, null);
        }

        /// <summary>
        /// No blast: calling it just removes the grenade.
        /// </summary>
        public override void Explode(bool eu)
        {
            Destroy();
        }

        /// <summary>
        /// base.Update handles the pin, the lever and the spin, then returns early for this class,
        /// so ignition and the fuse are handled here.
        /// </summary>
        public override void Update(bool eu)
        {
            base.Update(eu);

            if (ignited)
            {
                if (fuse > 0)
                {
                    if (smoke != null)
                    {
                        // A haze that changed room or was deleted is dropped, and a new one is
                        // created on the next tick.
                        if (smoke.room != this.room || smoke.slatedForDeletetion)
                        {
                            smoke = null;
                        }
                        else
                        {
                            smoke.MoveTo(base.firstChunk.pos, eu);
                            // Emits 200 smoke particles with a random velocity of up to ±200 on
                            // each axis.
                            smoke.EmitSmoke(new Vector2(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f)) * 20f, 200);
                            float rng = UnityEngine.Random.Range(0f, 1f);
                            // On roughly half of the ticks a big puff is added, with strength
                            // between 2.5 and 5.
                            if (rng > 0.5f)
                            {
                                smoke.EmitBigSmoke(rng * 5f);
                            }
                        }
                    }
                    else
                    {
                        smoke = new BlackHaze(room, firstChunk.pos);
                        room.AddObject(smoke);
                    }
                    // The fuse also counts down on the tick the haze is first created.
                    fuse--;
                }

                else if (fuse == 0)
                {
                    Destroy();
                    fuse = -1;
                }
            }

            if (!ignited && leverReleased)
            {
                ignited = true;
                // Because the sound needs active upkeep, it keeps playing only while the block
                // below renews it each tick.
                emitter = room.PlaySound(SoundID.Hazer_Squirt_Smoke_LOOP, firstChunk, true, 1f, 2.5f);
                emitter.requireActiveUpkeep = true;
                fuse = HandGrenadeMain.smokeGrenadeFuseTime;
            }

            if (emitter != null)
            {
                // Renewed every tick, with pitch forced to 0.25, overriding the 2.5 given when the
                // sound started.
                emitter.alive = true;
                emitter.volume = 1;
                emitter.pitch = 0.25f;
            }
        }
    }
}
