// Stand-in for the host game's own classes: the members the plug-in and its start use, doing plain
// bookkeeping. Objects live in rooms; one room tick updates each object once; chunks fall under
// gravity down to the room's floor (no other terrain); creatures hold things in grasps and throw
// them; effects keep what they were given. No rendering and no real physics.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

/// <summary>An extensible enum: values compare by name.</summary>
public class ExtEnum<T> where T : ExtEnum<T>
{
    public readonly string value;

    /// <summary>
    /// The register argument is ignored in this stub, so no value is listed anywhere; in the game a
    /// value made with register true is added to its enum type's list of values.
    /// </summary>
    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
    }

    public override string ToString() => value;
    public override bool Equals(object obj) => obj is ExtEnum<T> other && other.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a?.value == b?.value;
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}

public enum SoundID
{
    Slugcat_Throw_Creature,
    Firecracker_Burn,
    Firecracker_Bang,
    Snail_Pop,
    Gate_Clamp_Lock,
    Bomb_Explode,
    Hazer_Squirt_Smoke_LOOP
}

public struct WorldCoordinate
{
    public int room;
    public int x;
    public int y;
    public int abstractNode;

    public WorldCoordinate(int room, int x, int y, int abstractNode)
    {
        this.room = room;
        this.x = x;
        this.y = y;
        this.abstractNode = abstractNode;
    }

    public IntVector2 Tile => new IntVector2(x, y);

    /// <summary>Reads "room.x.y", as SaveToString writes it.</summary>
    public static WorldCoordinate FromString(string s)
    {
        int[] parts = s.Split('.').Select(int.Parse).ToArray();
        return new WorldCoordinate(parts[0], parts[1], parts[2], -1);
    }
}

public struct EntityID
{
    public int spawner;
    public int number;

    public EntityID(int spawner, int number)
    {
        this.spawner = spawner;
        this.number = number;
    }

    public override string ToString() => "ID." + spawner + "." + number;

    public static EntityID FromString(string s)
    {
        string[] parts = s.Split('.');
        return new EntityID(int.Parse(parts[1]), int.Parse(parts[2]));
    }
}

public static class ModManager
{
    public static readonly List<Mod> ActiveMods = new List<Mod>();

    public class Mod
    {
        public string id;
        public string name;
        public string version;
        public string path;
    }
}

public class RainWorld
{
    public void OnModsInit() => On.RainWorld.Run_OnModsInit(self => { })(this);

    public void PostModsInit() => On.RainWorld.Run_PostModsInit(self => { })(this);
}

public static class SaveState
{
    /// <summary>Loads an object from its save string (ID, type, room.x.y, custom data); the host knows no item of its own, so it gives a plain object of that type.</summary>
    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString) => On.SaveState.Run_AbstractPhysicalObjectFromString((w, s) =>
    {
        string[] parts = s.Split(new[] { "<oA>" }, StringSplitOptions.None);
        return new AbstractPhysicalObject(w, new AbstractPhysicalObject.AbstractObjectType(parts[1]), null, WorldCoordinate.FromString(parts[2]), EntityID.FromString(parts[0]));
    })(world, objString);
}

public class ProcessManager
{
    public RainWorld rainWorld;

    public ProcessManager(RainWorld rainWorld)
    {
        this.rainWorld = rainWorld;
    }
}

public class RainWorldGame
{
    public ProcessManager manager;
    public World world;
    public RoomCamera[] cameras = new RoomCamera[0];
    private int nextIssuedId;

    public RainWorldGame(ProcessManager manager) => On.RainWorldGame.Run_ctor((self, m) => self.Start(m))(this, manager);

    private void Start(ProcessManager manager)
    {
        this.manager = manager;
        world = new World(this);
    }

    public EntityID GetNewID() => new EntityID(-1, ++nextIssuedId);
}

public class World
{
    public RainWorldGame game;
    public readonly List<AbstractRoom> abstractRooms = new List<AbstractRoom>();

    public World(RainWorldGame game)
    {
        this.game = game;
    }

    public AbstractRoom GetAbstractRoom(WorldCoordinate pos) => abstractRooms.FirstOrDefault(r => r.index == pos.room);
}

public class AbstractRoom
{
    public string name;
    public int index;
    public World world;
    public Room realizedRoom;
    public bool firstTimeRealized = true;
    public readonly List<AbstractWorldEntity> entities = new List<AbstractWorldEntity>();
    public readonly List<AbstractCreature> creatures = new List<AbstractCreature>();

    public AbstractRoom(string name, int index, World world)
    {
        this.name = name;
        this.index = index;
        this.world = world;
        world.abstractRooms.Add(this);
    }

    public void AddEntity(AbstractWorldEntity ent)
    {
        entities.Add(ent);
        if (ent is AbstractCreature creature)
        {
            creatures.Add(creature);
        }
    }
}

public class PlacedObject
{
    public Vector2 pos;

    public PlacedObject(Vector2 pos)
    {
        this.pos = pos;
    }

    /// <summary>The floor's tiles (y = 0) within 5 tiles of the object; none when it is more than 5 tiles up.</summary>
    internal IEnumerable<IntVector2> FloorTilesNear()
    {
        int x = (int)Math.Floor(pos.x / 20f);
        return Math.Floor(pos.y / 20f) > 5 ? Enumerable.Empty<IntVector2>() : Enumerable.Range(x - 5, 11).Select(tileX => new IntVector2(tileX, 0));
    }
}

public static class Noise
{
    public struct InGameNoise
    {
        public Vector2 pos;
        public float strength;
        public PhysicalObject sourceObject;
        public float interesting;

        public InGameNoise(Vector2 pos, float strength, PhysicalObject sourceObject, float interesting)
        {
            this.pos = pos;
            this.strength = strength;
            this.sourceObject = sourceObject;
            this.interesting = interesting;
        }
    }
}

public class ChunkSoundEmitter
{
    public SoundID soundID;
    public BodyChunk chunk;
    public bool loop;
    public bool requireActiveUpkeep;
    public bool alive = true;
    public float volume;
    public float pitch;
}

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public readonly List<UpdatableAndDeletable> updateList = new List<UpdatableAndDeletable>();
    public readonly List<ChunkSoundEmitter> sounds = new List<ChunkSoundEmitter>();
    public readonly List<Noise.InGameNoise> noises = new List<Noise.InGameNoise>();
    public float screenShake;
    private bool eu;

    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
    {
        this.game = game;
        this.world = world;
        this.abstractRoom = abstractRoom;
        abstractRoom.realizedRoom = this;
    }

    public bool BeingViewed => game.cameras.Any(c => c.room == this);

    public void AddObject(UpdatableAndDeletable obj)
    {
        updateList.Add(obj);
        obj.room = this;
        if (obj is IDrawable drawable)
        {
            foreach (RoomCamera camera in game.cameras.Where(c => c.room == this))
            {
                camera.spriteLeasers.Add(new RoomCamera.SpriteLeaser(drawable, camera));
            }
        }
    }

    /// <summary>One tick: every object updates once, then those slated for deletion are dropped.</summary>
    public void Update()
    {
        // A sound lasts one tick; a loop lasts while, where it asks for upkeep, something keeps it alive.
        sounds.RemoveAll(s => !s.loop || (s.requireActiveUpkeep && !s.alive));
        sounds.ForEach(s => s.alive = false);
        eu = !eu;
        foreach (UpdatableAndDeletable obj in updateList.ToArray())
        {
            if (!obj.slatedForDeletetion)
            {
                obj.Update(eu);
            }
        }
        updateList.RemoveAll(obj => obj.slatedForDeletetion);
    }

    public ChunkSoundEmitter PlaySound(SoundID soundId, BodyChunk chunk) => PlaySound(soundId, chunk, false, 1f, 1f);

    /// <summary>
    /// The position is ignored in this stub, so the sound has neither a chunk nor a place; in the
    /// game a sound played at a position is placed there.
    /// </summary>
    public ChunkSoundEmitter PlaySound(SoundID soundId, Vector2 pos) => PlaySound(soundId, null, false, 1f, 1f);

    public ChunkSoundEmitter PlaySound(SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch)
    {
        var sound = new ChunkSoundEmitter { soundID = soundId, chunk = chunk, loop = loop, volume = vol, pitch = pitch };
        sounds.Add(sound);
        return sound;
    }

    public void InGameNoise(Noise.InGameNoise noise) => noises.Add(noise);

    /// <summary>
    /// This stub keeps only the strongest shake and ignores the position and bump; in the game the
    /// call passes the movement on to the cameras viewing the room.
    /// </summary>
    public void ScreenMovement(Vector2? pos, Vector2 bump, float shake) => screenShake = Math.Max(screenShake, shake);

    public WorldCoordinate GetWorldCoordinate(Vector2 pos) => GetWorldCoordinate(new IntVector2((int)Math.Floor(pos.x / 20f), (int)Math.Floor(pos.y / 20f)));

    public WorldCoordinate GetWorldCoordinate(IntVector2 tile) => new WorldCoordinate(abstractRoom.index, tile.x, tile.y, -1);

    public Vector2 MiddleOfTile(IntVector2 tile) => new Vector2(tile.x * 20f + 10f, tile.y * 20f + 10f);
}

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public class RoomPalette
{
    public Color blackColor = Color.black;
}

public class RoomCamera
{
    public Room room;
    public RoomPalette currentPalette = new RoomPalette();
    public readonly List<SpriteLeaser> spriteLeasers = new List<SpriteLeaser>();
    private readonly FContainer items = new FContainer();

    public RoomCamera(Room room)
    {
        this.room = room;
    }

    /// <summary>
    /// Every layer name gives the same container in this stub; in the game each name, such as
    /// "Items" or "Foreground", has its own layer.
    /// </summary>
    public FContainer ReturnFContainer(string layerName) => items;

    public void DrawUpdate(float timeStacker)
    {
        foreach (SpriteLeaser sLeaser in spriteLeasers.ToArray())
        {
            // The camera position passed is always zero in this stub; in the game it is the
            // camera's position.
            sLeaser.drawableObject.DrawSprites(sLeaser, this, timeStacker, Vector2.zero);
        }
        spriteLeasers.RemoveAll(s => s.deleteMeNextFrame);
    }

    public class SpriteLeaser
    {
        public IDrawable drawableObject;
        public FSprite[] sprites;
        public bool deleteMeNextFrame;

        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
            obj.ApplyPalette(this, rCam, rCam.currentPalette);
        }

        public void CleanSpritesAndRemove()
        {
            deleteMeNextFrame = true;
            foreach (FSprite sprite in sprites)
            {
                sprite.RemoveFromContainer();
            }
        }
    }
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;

    public virtual void Update(bool eu)
    {
    }

    public virtual void Destroy()
    {
        slatedForDeletetion = true;
    }
}

public abstract class AbstractWorldEntity
{
    public World world;
    public WorldCoordinate pos;
    public EntityID ID;
    public bool slatedForDeletion;

    protected AbstractWorldEntity(World world, WorldCoordinate pos, EntityID ID)
    {
        this.world = world;
        this.pos = pos;
        this.ID = ID;
    }

    public AbstractRoom Room => world.GetAbstractRoom(pos);

    public virtual void Destroy()
    {
        slatedForDeletion = true;
    }
}

public class AbstractPhysicalObject : AbstractWorldEntity
{
    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public readonly List<AbstractObjectStick> stuckObjects = new List<AbstractObjectStick>();

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) : base(world, pos, ID)
    {
        this.type = type;
        this.realizedObject = realizedObject;
    }

    public virtual void Realize() => On.AbstractPhysicalObject.Run_Realize(self => self.RealizeKnownType())(this);

    // The host builds only the types it knows; for any other the object stays unrealized.
    private void RealizeKnownType()
    {
        // In the game Realize builds many kinds of object, such as spears and rocks; this stub
        // builds only the scavenger bomb.
        if (realizedObject == null && type == AbstractObjectType.ScavengerBomb)
        {
            realizedObject = new ScavengerBomb(this, world);
        }
    }

    public void RealizeInRoom()
    {
        Realize();
        realizedObject?.PlaceInRoom(Room.realizedRoom);
    }

    public string SaveToString(string customData) => ID + "<oA>" + type + "<oA>" + pos.room + "." + pos.x + "." + pos.y + "<oA>" + customData;

    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public static readonly AbstractObjectType Creature = new AbstractObjectType("Creature", true);
        public static readonly AbstractObjectType ScavengerBomb = new AbstractObjectType("ScavengerBomb", true);

        public AbstractObjectType(string value, bool register = false) : base(value, register)
        {
        }
    }

    public abstract class AbstractObjectStick
    {
        public AbstractPhysicalObject A;
        public AbstractPhysicalObject B;

        protected AbstractObjectStick(AbstractPhysicalObject A, AbstractPhysicalObject B)
        {
            this.A = A;
            this.B = B;
            A.stuckObjects.Add(this);
            B.stuckObjects.Add(this);
        }

        public void Deactivate()
        {
            A.stuckObjects.Remove(this);
            B.stuckObjects.Remove(this);
        }
    }

    public class CreatureGripStick : AbstractObjectStick
    {
        public int grasp;
        public bool carry;

        public CreatureGripStick(AbstractCreature creature, AbstractPhysicalObject carried, int grasp, bool carry) : base(creature, carried)
        {
            this.grasp = grasp;
            this.carry = carry;
        }
    }
}

public class AbstractConsumable : AbstractPhysicalObject
{
    public int originRoom;
    public int placedObjectIndex;

    public AbstractConsumable(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, PlacedObject consumableData) : base(world, type, realizedObject, pos, ID)
    {
        this.originRoom = originRoom;
        this.placedObjectIndex = placedObjectIndex;
    }
}

public class AbstractCreature : AbstractPhysicalObject
{
    public AbstractCreature(World world, WorldCoordinate pos, EntityID ID) : base(world, AbstractObjectType.Creature, null, pos, ID)
    {
    }

    public Creature realizedCreature => realizedObject as Creature;
}

public class MultiplayerUnlocks
{
    public static readonly List<SandboxUnlockID> ItemUnlockList = new List<SandboxUnlockID>();

    public class SandboxUnlockID : ExtEnum<SandboxUnlockID>
    {
        public static readonly SandboxUnlockID ScavengerBomb = new SandboxUnlockID("ScavengerBomb", true);

        public SandboxUnlockID(string value, bool register = false) : base(value, register)
        {
        }
    }
}

public static class SharedPhysics
{
    public struct CollisionResult
    {
        public PhysicalObject obj;
    }
}

public class BodyChunk
{
    public PhysicalObject owner;
    public int index;
    public Vector2 pos;
    public Vector2 lastPos;
    public Vector2 vel;
    public float rad;
    public float mass;
    public float loudness;
    public IntVector2 ContactPoint;

    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
    {
        this.owner = owner;
        this.index = index;
        this.pos = pos;
        lastPos = pos;
        this.rad = rad;
        this.mass = mass;
    }
}

public class GraphicsModule
{
    public PhysicalObject owner;

    public GraphicsModule(PhysicalObject owner)
    {
        this.owner = owner;
    }
}

public class PhysicalObject : UpdatableAndDeletable
{
    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public BodyChunkConnection[] bodyChunkConnections;
    public float airFriction = 0.999f;
    public float gravity = 0.9f;
    public float bounce;
    public float surfaceFriction;
    public float waterFriction;
    public float buoyancy;
    public int collisionLayer;
    public GraphicsModule graphicsModule;
    public readonly List<Creature.Grasp> grabbedBy = new List<Creature.Grasp>();

    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject)
    {
        this.abstractPhysicalObject = abstractPhysicalObject;
    }

    public BodyChunk firstChunk => bodyChunks[0];

    public virtual void PlaceInRoom(Room placeRoom)
    {
        foreach (BodyChunk chunk in bodyChunks)
        {
            chunk.pos = chunk.lastPos = placeRoom.MiddleOfTile(abstractPhysicalObject.pos.Tile);
        }
        placeRoom.AddObject(this);
    }

    /// <summary>A held object goes with its holder; a loose one falls and stops on the floor (y = 0).</summary>
    public override void Update(bool eu)
    {
        foreach (BodyChunk chunk in bodyChunks)
        {
            chunk.lastPos = chunk.pos;
            chunk.ContactPoint = new IntVector2(0, 0);
            if (grabbedBy.Count > 0)
            {
                chunk.pos = grabbedBy[0].grabber.mainBodyChunk.pos;
                chunk.vel = Vector2.zero;
                continue;
            }
            chunk.vel.y -= gravity;
            chunk.vel *= airFriction;
            chunk.pos += chunk.vel;
            if (chunk.pos.y <= chunk.rad)
            {
                chunk.pos.y = chunk.rad;
                chunk.vel = Vector2.zero;
                chunk.ContactPoint.y = -1;
            }
        }
    }

    public override void Destroy()
    {
        foreach (Creature.Grasp grasp in grabbedBy.ToArray())
        {
            grasp.Release();
        }
        base.Destroy();
    }

    public class BodyChunkConnection
    {
    }
}

public class Weapon : PhysicalObject, IDrawable
{
    public enum Mode
    {
        Free,
        Thrown,
        Carried
    }

    public Mode mode;
    public Creature thrownBy;
    public Vector2 rotation = new Vector2(0f, 1f);
    public Vector2 lastRotation = new Vector2(0f, 1f);
    public float rotationSpeed;
    public int vibrate;

    public Weapon(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject)
    {
    }

    public virtual void ChangeMode(Mode newMode) => mode = newMode;

    public void SetRandomSpin() => rotationSpeed = UnityEngine.Random.Range(-50f, 50f);

    /// <summary>Sets off the weapon from the thrower along the throw direction.</summary>
    public virtual void Thrown(Creature thrownBy, Vector2 thrownPos, Vector2? firstFrameTraceFromPos, IntVector2 throwDir, float frc, bool eu)
    {
        this.thrownBy = thrownBy;
        ChangeMode(Mode.Thrown);
        firstChunk.pos = thrownPos;
        firstChunk.vel = new Vector2(throwDir.x, throwDir.y) * 40f * frc;
    }

    public virtual bool HitSomething(SharedPhysics.CollisionResult result, bool eu) => result.obj != null;

    public virtual void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact)
    {
    }

    public override void Update(bool eu)
    {
        if (mode == Mode.Carried && grabbedBy.Count == 0)
        {
            ChangeMode(Mode.Free);
        }
        lastRotation = rotation;
        base.Update(eu);
        if (mode == Mode.Thrown && firstChunk.ContactPoint.y != 0)
        {
            TerrainImpact(0, firstChunk.ContactPoint, firstChunk.lastPos.y - firstChunk.pos.y, true);
            ChangeMode(Mode.Free);
        }
    }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[0];
    }

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
    }

    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
    }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        foreach (FSprite sprite in sLeaser.sprites)
        {
            (newContatiner ?? rCam.ReturnFContainer("Items")).AddChild(sprite);
        }
    }
}

public class ScavengerBomb : Weapon
{
    public ScavengerBomb(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 5f, 0.1f) };
    }
}

/// <summary>
/// In this stub burning only counts up until the object is removed; in the game a burning flare
/// bomb lights the room and blinds the creatures that see it.
/// </summary>
public class FlareBomb : PhysicalObject
{
    public float burning;
    public Vector2 tailPos;
    public Color color;

    public FlareBomb(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 5f, 0.07f) };
    }

    public void StartBurn()
    {
        if (burning == 0f)
        {
            burning = 0.01f;
        }
    }

    /// <summary>Once started it burns a step a tick to its end, then goes.</summary>
    public override void Update(bool eu)
    {
        base.Update(eu);
        if (burning > 0f)
        {
            burning += 1f / 30f;
            if (burning > 1f)
            {
                Destroy();
            }
        }
    }
}

public class Creature : PhysicalObject
{
    public AbstractCreature abstractCreature;
    public Grasp[] grasps;
    public float health = 1f;
    public AbstractCreature killTag;
    public int deaf;
    public int blinded;

    public Creature(AbstractCreature abstractCreature, World world, int graspCount) : base(abstractCreature)
    {
        this.abstractCreature = abstractCreature;
        abstractCreature.realizedObject = this;
        grasps = new Grasp[graspCount];
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 10f, 0.7f) };
    }

    public BodyChunk mainBodyChunk => bodyChunks[0];

    public void Deafen(int df) => deaf = df;

    public void Blind(int blnd) => blinded = blnd;

    public void SetKillTag(AbstractCreature killer) => killTag = killer;

    /// <summary>
    /// In this stub damage comes straight off health; in the game Violence also pushes the hit
    /// chunk and stuns the creature.
    /// </summary>
    public virtual void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, float damage) => health -= damage;

    public void Grab(PhysicalObject obj, int graspUsed)
    {
        grasps[graspUsed] = new Grasp(this, obj, graspUsed);
        obj.grabbedBy.Add(grasps[graspUsed]);
        (obj as Weapon)?.ChangeMode(Weapon.Mode.Carried);
    }

    public void ReleaseGrasp(int grasp) => grasps[grasp]?.Release();

    public class Grasp
    {
        public Creature grabber;
        public PhysicalObject grabbed;
        public int graspUsed;

        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed)
        {
            this.grabber = grabber;
            this.grabbed = grabbed;
            this.graspUsed = graspUsed;
        }

        public void Release()
        {
            grabber.grasps[graspUsed] = null;
            grabbed.grabbedBy.Remove(this);
        }
    }
}

public class PlayerState
{
    public int playerNumber;
}

public class PlayerGraphics : GraphicsModule
{
    public int swallowing;
    public int biteHand = -1;

    public PlayerGraphics(PhysicalObject owner) : base(owner)
    {
    }

    public void BiteFly(int hand) => biteHand = hand;
}

public class Player : Creature
{
    public enum ObjectGrabability
    {
        CantGrab,
        OneHand
    }

    public struct InputPackage
    {
        public int x;
        public int y;
        public bool pckp;
    }

    public InputPackage[] input = new InputPackage[4];
    public PlayerState playerState = new PlayerState();

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 2)
    {
        graphicsModule = new PlayerGraphics(this);
    }

    public override void Update(bool eu) => On.Player.Run_Update((self, e) => self.UpdateBody(e))(this, eu);

    private void UpdateBody(bool eu) => base.Update(eu);

    public void SlugcatGrab(PhysicalObject obj, int graspUsed) => Grab(obj, graspUsed);

    // The host's questions about an object: a weapon is held in one hand and thrown; mods may answer otherwise for theirs.
    public ObjectGrabability Grabability(PhysicalObject obj) => On.Player.Run_Grabability((self, o) => o is Weapon ? ObjectGrabability.OneHand : ObjectGrabability.CantGrab)(this, obj);

    public bool IsObjectThrowable(PhysicalObject obj) => On.Player.Run_IsObjectThrowable((self, o) => o is Weapon)(this, obj);

    /// <summary>The host's throw: the hand lets go and the weapon goes the way the input points, forward when none.</summary>
    public void ThrowObject(int grasp, bool eu)
    {
        if (grasps[grasp]?.grabbed is Weapon weapon)
        {
            ReleaseGrasp(grasp);
            InputPackage dir = input[playerState.playerNumber];
            weapon.Thrown(this, mainBodyChunk.pos, null, new IntVector2(dir.x == 0 && dir.y == 0 ? 1 : dir.x, dir.y), 1f, eu);
        }
    }
}

public class ScavengerAI
{
    public enum ViolenceType
    {
        None,
        NonLethal,
        Lethal
    }

    public ViolenceType currentViolenceType;
    public Scavenger scavenger;

    // The host's scores: nothing is worth collecting of itself, and any weapon scores 1 to pick up
    // (pickupDropInsteadOfWeaponSelection) or to use.
    public int CollectScore(PhysicalObject obj) => On.ScavengerAI.Run_CollectScore((self, o) => 0)(this, obj);

    /// <summary>
    /// Every weapon scores the same in this stub and nothing is worth collecting; in the game both
    /// scores depend on the kind of object and on the scavenger's situation.
    /// </summary>
    public int WeaponScore(PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection) => On.ScavengerAI.Run_WeaponScore((self, o, pickup) => o is Weapon ? 1 : 0)(this, obj, pickupDropInsteadOfWeaponSelection);
}

public class Scavenger : Creature
{
    public ScavengerAI AI;

    public Scavenger(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 4)
    {
        AI = new ScavengerAI { scavenger = this };
    }
}

public class ScavengerAbstractAI
{
    public World world;
    public AbstractCreature parent;
    public ScavengerSquad squad;
    public bool missionAppropriateGear;

    public ScavengerAbstractAI(World world, AbstractCreature parent)
    {
        this.world = world;
        this.parent = parent;
    }

    /// <summary>
    /// The body does nothing in this stub beyond running the hooks attached to it; in the game a
    /// scavenger re-gearing in its den gets new items in its grasps.
    /// </summary>
    public void ReGearInDen() => On.ScavengerAbstractAI.Run_ReGearInDen(self => { })(this);

    /// <summary>
    /// missionAppropriateGear is never set in this stub; in the game this compares the carried gear
    /// with the squad's mission.
    /// </summary>
    public void UpdateMissionAppropriateGear() => On.ScavengerAbstractAI.Run_UpdateMissionAppropriateGear(self => { })(this);

    public class ScavengerSquad
    {
        public MissionID missionType;

        public enum MissionID
        {
            None,
            GuardOutpost,
            HuntCreature,
            ProtectCreature
        }
    }
}

public class ScavengerTreasury : UpdatableAndDeletable
{
    public readonly List<IntVector2> tiles = new List<IntVector2>();
    public readonly List<AbstractPhysicalObject> property = new List<AbstractPhysicalObject>();

    public ScavengerTreasury(Room room, PlacedObject placedObj) => On.ScavengerTreasury.Run_ctor((self, r, p) =>
    {
        self.room = r;
        self.tiles.AddRange(p.FloorTilesNear());
    })(this, room, placedObj);
}

public class ScavengerOutpost : UpdatableAndDeletable
{
    public readonly List<IntVector2> scavAccessibleTiles = new List<IntVector2>();
    public readonly List<AbstractPhysicalObject> outPostProperty = new List<AbstractPhysicalObject>();

    public ScavengerOutpost(PlacedObject placedObj, Room room) => On.ScavengerOutpost.Run_ctor((self, p, r) =>
    {
        self.room = r;
        self.scavAccessibleTiles.AddRange(p.FloorTilesNear());
    })(this, placedObj, room);
}

public class FirecrackerPlant
{
    /// <summary>
    /// This stub has no Update, so it frightens nothing; in the game it makes creatures within its
    /// fear range flee.
    /// </summary>
    public class ScareObject : UpdatableAndDeletable
    {
        public Vector2 pos;
        public float fearRange;
        public bool fearScavs;

        public ScareObject(Vector2 pos)
        {
            this.pos = pos;
        }
    }
}

/// <summary>
/// This stub has no Update, so the spark neither moves nor expires and stays in the update list; in
/// the game a spark flies and goes at the end of its life time.
/// </summary>
public class Spark : UpdatableAndDeletable
{
    public Vector2 pos;
    public Vector2 vel;
    public Color color;

    public Spark(Vector2 pos, Vector2 vel, Color color, GraphicsModule lizard, int standardLifeTime, int exceptionalLifeTime)
    {
        this.pos = pos;
        this.vel = vel;
        this.color = color;
    }
}

public class SootMark : UpdatableAndDeletable
{
    public Vector2 pos;
    public float size;

    public SootMark(Room room, Vector2 pos, float size, bool bigSprite)
    {
        this.pos = pos;
        this.size = size;
    }
}

/// <summary>
/// This stub has no Update, so it harms, pushes and stuns nothing and never leaves the update list;
/// in the game an explosion strikes the objects within its radius over its life time and then goes.
/// </summary>
public class Explosion : UpdatableAndDeletable
{
    public PhysicalObject sourceObject;
    public Vector2 pos;
    public float rad;
    public float damage;
    public float stun;
    public Creature killTagHolder;

    public Explosion(Room room, PhysicalObject sourceObject, Vector2 pos, int lifeTime, float rad, float force, float damage, float deafen, float stun, Creature killTagHolder, float killTagHolderDmgFactor, float minStun, float backgroundNoise)
    {
        this.sourceObject = sourceObject;
        this.pos = pos;
        this.rad = rad;
        this.damage = damage;
        this.stun = stun;
        this.killTagHolder = killTagHolder;
    }

    public class ExplosionLight : UpdatableAndDeletable
    {
        public Vector2 pos;
        public float rad;
        public Color color;

        public ExplosionLight(Vector2 pos, float rad, float alpha, int lifeTime, Color lightColor)
        {
            this.pos = pos;
            this.rad = rad;
            color = lightColor;
        }
    }
}

public class ExplosionSpikes : UpdatableAndDeletable
{
    public Vector2 pos;
    public int spikes;

    public ExplosionSpikes(Room room, Vector2 pos, int spikes, float innerRad, float lifeTime, float width, float length, Color color)
    {
        this.pos = pos;
        this.spikes = spikes;
    }
}

public class ShockWave : UpdatableAndDeletable
{
    public Vector2 pos;
    public float size;

    public ShockWave(Vector2 pos, float size, float intensity, int lifeTime, bool highLayer)
    {
        this.pos = pos;
        this.size = size;
    }
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Custom
    {
        public static Vector2 DegToVec(float deg) => new Vector2(Mathf.Sin(deg * (float)Math.PI / 180f), Mathf.Cos(deg * (float)Math.PI / 180f));

        public static float AimFromOneVectorToAnother(Vector2 p1, Vector2 p2) => (float)(Math.Atan2(p2.x - p1.x, p2.y - p1.y) * 180.0 / Math.PI);

        public static Vector2 PerpendicularVector(Vector2 v) => new Vector2(-v.y, v.x).normalized;
    }
}

namespace Smoke
{
    /// <summary>A smoke cloud: it keeps where it is and counts the smoke it emits.</summary>
    public class BlackHaze : UpdatableAndDeletable
    {
        public Vector2 pos;
        public int smokeEmitted;
        public int bigSmokeEmitted;

        public BlackHaze(Room room, Vector2 pos)
        {
            this.room = room;
            this.pos = pos;
        }

        public void MoveTo(Vector2 pos, bool eu) => this.pos = pos;

        public void EmitSmoke(Vector2 vel, int lifeTime) => smokeEmitted++;

        public void EmitBigSmoke(float size) => bigSmokeEmitted++;
    }
}

namespace Expedition
{
    public static class ExpeditionGame
    {
        /// <summary>The IDs of the perks picked for this expedition.</summary>
        public static readonly List<string> activeUnlocks = new List<string>();
    }
}

namespace Modding.Expedition
{
    public abstract class CustomPerk
    {
        public abstract string ID { get; }
        public abstract string DisplayName { get; }
        public abstract string Description { get; }
        public abstract string ManualDescription { get; }
        public abstract string SpriteName { get; }
        public abstract Color Color { get; }
        public virtual bool UnlockedByDefault => false;
    }

    public static class CustomPerks
    {
        public static readonly List<CustomPerk> registeredPerks = new List<CustomPerk>();

        public static void Register(params CustomPerk[] perks) => registeredPerks.AddRange(perks);
    }
}

// The plug-in names these namespaces; it calls nothing in them.
namespace MoreSlugcats
{
    internal static class MoreSlugcatsEnums
    {
    }
}

namespace DevInterface
{
    internal static class DevUINode
    {
    }
}
