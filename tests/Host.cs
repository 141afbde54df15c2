using System;
using System.IO;
using System.Linq;
using HandGrenade;
using Xunit;

// The plug-in's hooks and settings are static, as in the host, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HandGrenade.Tests
{
    /// <summary>Starts the plug-in once per test run the way the start does, and makes rooms to play in.</summary>
    internal static class Host
    {
        public static readonly string[] SpriteNames = { "HandGrenade", "HandGrenadePin", "HandGrenadeLever", "GrenadePin", "GrenadeLever", "Flashbang", "FlashbangPin", "FlashbangLever", "SmokeGrenade", "SmokeGrenadePin", "SmokeGrenadeLever" };
        public static readonly RainWorld RainWorld = new RainWorld();
        public static readonly string[] SpritesMadeBeforePostModsInit;

        static Host()
        {
            ModManager.ActiveMods.Add(new ModManager.Mod { id = HandGrenadeMain.PLUGIN_GUID, name = HandGrenadeMain.PLUGIN_NAME, path = Path.Combine(AppContext.BaseDirectory, "mod") });
            ModManager.ActiveMods.Add(new ModManager.Mod { id = "expeditionenhanced", name = "Expedition Enhanced", path = "" });
            new HandGrenadeMain().OnEnable();
            RainWorld.OnModsInit();
            SpritesMadeBeforePostModsInit = SpriteNames.Where(CanMakeSprite).ToArray();
            RainWorld.PostModsInit();
        }

        public static bool CanMakeSprite(string name)
        {
            try
            {
                return new FSprite(name) != null;
            }
            catch (FutileException)
            {
                return false;
            }
        }

        /// <summary>Starts a game with one realized room, seen by a camera.</summary>
        public static Room NewRoom()
        {
            var game = new RainWorldGame(new ProcessManager(RainWorld));
            var room = new Room(game, game.world, new AbstractRoom("SU_A01", 0, game.world));
            game.cameras = new[] { new RoomCamera(room) };
            return room;
        }

        /// <summary>Adds an abstract object to the room at tile (10, 0) and realizes it there.</summary>
        public static T Realize<T>(Room room, Func<World, WorldCoordinate, EntityID, AbstractPhysicalObject> make) where T : PhysicalObject
        {
            AbstractPhysicalObject abstractObject = make(room.world, new WorldCoordinate(0, 10, 0, -1), room.game.GetNewID());
            room.abstractRoom.AddEntity(abstractObject);
            abstractObject.RealizeInRoom();
            return (T)abstractObject.realizedObject;
        }

        /// <summary>Adds a creature to the room at tile (tileX, 0), realized there.</summary>
        public static T AddCreature<T>(Room room, int tileX, Func<AbstractCreature, T> realize) where T : Creature
        {
            var abstractCreature = new AbstractCreature(room.world, new WorldCoordinate(0, tileX, 0, -1), room.game.GetNewID());
            room.abstractRoom.AddEntity(abstractCreature);
            T creature = realize(abstractCreature);
            creature.PlaceInRoom(room);
            return creature;
        }
    }
}
