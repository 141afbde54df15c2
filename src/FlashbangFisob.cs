/*
 * Registers the flashbang item with Fisobs. It creates the flashbang object type and sandbox
 * unlock ID and sets the sandbox performance cost. Parse turns save data into an
 * AbstractFlashbang, and Properties supplies FlashbangProperties for a realized flashbang.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using UnityEngine;

namespace HandGrenade
{
    internal sealed class FlashbangFisob : Fisob
    {
        public static readonly AbstractPhysicalObject.AbstractObjectType FlashbangType = new AbstractPhysicalObject.AbstractObjectType("Flashbang", true);
        public static readonly MultiplayerUnlocks.SandboxUnlockID FlashUnlock = new MultiplayerUnlocks.SandboxUnlockID("FlashbangUnlock", true);
        public FlashbangFisob() : base(FlashbangType)
        {
            SandboxPerformanceCost = new SandboxPerformanceCost(0.35f, 0f);

            // Links the new sandbox unlock to the scavenger bomb unlock ID.
            RegisterUnlock(FlashUnlock, MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb);
        }

        public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock)
        {
            // Only the saved position and ID are used; the unlock argument is ignored.
            return new AbstractFlashbang(world, saveData.Pos, saveData.ID);
        }

        public override ItemProperties Properties(PhysicalObject forObject)
        {
            // forObject must be a Flashbang for the cast and the Abstr access to succeed.
            return new FlashbangProperties((forObject as Flashbang).Abstr);
        }
    }
}
