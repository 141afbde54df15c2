// Small working replacement for the Fisobs library (custom items for the host game), written from the
// plug-in's calls: it keeps each registered fisob by its object type, adds its sandbox unlocks, loads
// saved items of its type through its Parse, and answers the game's questions about its items
// through the fisob's properties.
using System.Collections.Generic;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;

namespace Fisobs.Core
{
    public static class Content
    {
        public static readonly Dictionary<AbstractPhysicalObject.AbstractObjectType, Fisob> fisobs = new Dictionary<AbstractPhysicalObject.AbstractObjectType, Fisob>();

        // A saved item of a registered type loads through its fisob's Parse. The game's questions
        // about such an item go to its fisob's properties, which may change the game's own answer.
        static Content()
        {
            On.SaveState.AbstractPhysicalObjectFromString += (orig, world, objString) =>
            {
                AbstractPhysicalObject saved = orig(world, objString);
                // Only the ID and position reach Parse in this stub, and the unlock is null; in
                // Fisobs the save data also carries the object's type and its custom data string.
                return fisobs.TryGetValue(saved.type, out Fisob fisob) ? fisob.Parse(world, new EntitySaveData { ID = saved.ID, Pos = saved.pos }, null) : saved;
            };
            On.Player.Grabability += (orig, self, obj) =>
            {
                Player.ObjectGrabability grabability = orig(self, obj);
                PropertiesOf(obj)?.Grabability(self, ref grabability);
                return grabability;
            };
            On.Player.IsObjectThrowable += (orig, self, obj) =>
            {
                bool throwable = orig(self, obj);
                PropertiesOf(obj)?.Throwable(self, ref throwable);
                return throwable;
            };
            On.ScavengerAI.CollectScore += (orig, self, obj) =>
            {
                int score = orig(self, obj);
                PropertiesOf(obj)?.ScavCollectScore(self.scavenger, ref score);
                return score;
            };
            On.ScavengerAI.WeaponScore += (orig, self, obj, pickupDropInsteadOfWeaponSelection) =>
            {
                int score = orig(self, obj, pickupDropInsteadOfWeaponSelection);
                if (pickupDropInsteadOfWeaponSelection)
                {
                    PropertiesOf(obj)?.ScavWeaponPickupScore(self.scavenger, ref score);
                }
                else
                {
                    PropertiesOf(obj)?.ScavWeaponUseScore(self.scavenger, ref score);
                }
                return score;
            };
        }

        private static ItemProperties PropertiesOf(PhysicalObject obj) => fisobs.TryGetValue(obj.abstractPhysicalObject.type, out Fisob fisob) ? fisob.Properties(obj) : null;

        public static void Register(params Fisob[] content)
        {
            foreach (Fisob fisob in content)
            {
                fisobs[fisob.Type] = fisob;
                foreach (SandboxUnlock unlock in fisob.SandboxUnlocks)
                {
                    MultiplayerUnlocks.ItemUnlockList.Add(unlock.Type);
                }
            }
        }
    }

    public struct EntitySaveData
    {
        public EntityID ID;
        public WorldCoordinate Pos;
    }
}

namespace Fisobs.Items
{
    public abstract class Fisob
    {
        public readonly List<SandboxUnlock> SandboxUnlocks = new List<SandboxUnlock>();

        protected Fisob(AbstractPhysicalObject.AbstractObjectType type)
        {
            Type = type;
        }

        public AbstractPhysicalObject.AbstractObjectType Type { get; }

        public SandboxPerformanceCost SandboxPerformanceCost { get; set; }

        protected void RegisterUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent = null)
        {
            SandboxUnlocks.Add(new SandboxUnlock(type, parent));
        }

        public abstract AbstractPhysicalObject Parse(World world, Core.EntitySaveData saveData, SandboxUnlock unlock);

        public virtual ItemProperties Properties(PhysicalObject forObject) => null;
    }
}

namespace Fisobs.Properties
{
    /// <summary>An item's answers to the game's questions; each leaves the game's own answer by default.</summary>
    public abstract class ItemProperties
    {
        public virtual void Throwable(Player player, ref bool throwable)
        {
        }

        public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability)
        {
        }

        public virtual void ScavCollectScore(Scavenger scavenger, ref int score)
        {
        }

        public virtual void ScavWeaponPickupScore(Scavenger scav, ref int score)
        {
        }

        public virtual void ScavWeaponUseScore(Scavenger scav, ref int score)
        {
        }
    }
}

namespace Fisobs.Sandbox
{
    public struct SandboxPerformanceCost
    {
        public float Linear;
        public float Exponential;

        public SandboxPerformanceCost(float linear, float exponential)
        {
            Linear = linear;
            Exponential = exponential;
        }
    }

    public class SandboxUnlock
    {
        public readonly MultiplayerUnlocks.SandboxUnlockID Type;
        public readonly MultiplayerUnlocks.SandboxUnlockID Parent;

        public SandboxUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent)
        {
            Type = type;
            Parent = parent;
        }
    }
}
