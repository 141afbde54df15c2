/*
 * Registers the smoke grenade item with Fisobs. It creates the SmokeGrenade object type and
 * sandbox unlock ID and sets the performance cost. Parse turns save data into an
 * AbstractSmokeGrenade, and Properties supplies SmokeGrenadeProperties for a realized smoke
 * grenade.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using UnityEngine;

namespace HandGrenade
{
    internal sealed class SmokeGrenadeFisob : Fisob
    {
        public static readonly AbstractPhysicalObject.AbstractObjectType Smoke = new AbstractPhysicalObject.AbstractObjectType("SmokeGrenade", true);
        public static readonly MultiplayerUnlocks.SandboxUnlockID SmokeUnlock = new MultiplayerUnlocks.SandboxUnlockID("SmokeGrenadeUnlock", true);
        public SmokeGrenadeFisob() : base(Smoke)
        {
            SandboxPerformanceCost = new SandboxPerformanceCost(0.35f, 0f);

            // Links the smoke unlock to the scavenger bomb unlock ID.
            RegisterUnlock(SmokeUnlock, MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb);
        }

        public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock)
        {
            // Only the saved position and ID are kept; the unlock is ignored.
            return new AbstractSmokeGrenade(world, saveData.Pos, saveData.ID);
        }

        public override ItemProperties Properties(PhysicalObject forObject)
        {
            // forObject must be a SmokeGrenade for the cast and the Abstr access to succeed.
            return new SmokeGrenadeProperties((forObject as SmokeGrenade).Abstr);
        }
    }
}
