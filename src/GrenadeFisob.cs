/*
 * Registers the frag grenade item with Fisobs. It creates the HandGrenade object type and sandbox
 * unlock ID and sets the performance cost. Parse turns save data into an AbstractFragGrenade, and
 * Properties supplies FragGrenadeProperties for a realized grenade.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using UnityEngine;

namespace HandGrenade
{
    internal sealed class GrenadeFisob : Fisob
    {
        public static readonly AbstractPhysicalObject.AbstractObjectType HandGrenade = new AbstractPhysicalObject.AbstractObjectType("HandGrenade", true);
        public static readonly MultiplayerUnlocks.SandboxUnlockID FragUnlock = new MultiplayerUnlocks.SandboxUnlockID("FragGrenadeUnlock", true);
        public GrenadeFisob() : base(HandGrenade)
        {
            SandboxPerformanceCost = new SandboxPerformanceCost(0.35f, 0f);

            // Links the frag unlock to the scavenger bomb unlock ID.
            RegisterUnlock(FragUnlock, MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb);
        }

        public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock)
        {
            // Keeps only the saved position and ID and ignores the unlock.
            return new AbstractFragGrenade(world, saveData.Pos, saveData.ID);
        }

        public override ItemProperties Properties(PhysicalObject forObject)
        {
            // forObject must be a HandGrenade for the cast and the Abstr access to succeed.
            return new FragGrenadeProperties((forObject as HandGrenade).Abstr);
        }
    }
}
