/*
 * Defines the off-screen world entries for three grenade kinds. Each entry is tied to an object
 * type registered by its matching Fisob class. When the base realization leaves nothing in place,
 * Realize builds the in-room grenade at the middle of the entry's tile with zero velocity.
 * ToString saves the entry through SaveToString with an empty extra-data argument.
 */
using Fisobs.Core;
using UnityEngine;
using DevInterface;

namespace HandGrenade
{
    public class AbstractFragGrenade : AbstractPhysicalObject
    {
        public AbstractFragGrenade(World world, WorldCoordinate pos, EntityID ID) : base(world, GrenadeFisob.HandGrenade, null, pos, ID)
        {
        }
        /// <summary>
        /// Passes the caller's type and existing realized object straight to the base, unlike the
        /// shorter constructor, which fixes the type and starts with no realized object.
        /// </summary>
        public AbstractFragGrenade(World world, AbstractPhysicalObject.AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) : base(world, type, realizedObject, pos, ID)
        {
        }
        public override void Realize()
        {
            base.Realize();
            // Only builds a grenade when base.Realize left none, so an object that already exists
            // is kept. Placement reads Room.realizedRoom, so this relies on the room being
            // realized.
            if (realizedObject == null)
            {
                realizedObject = new HandGrenade(this, this.Room.realizedRoom.MiddleOfTile(this.pos.Tile), Vector2.zero);
            }
        }

        public override string ToString()
        {
            return this.SaveToString("");
        }
    }
    public class AbstractFlashbang : AbstractPhysicalObject
    {
        public AbstractFlashbang(World world, WorldCoordinate pos, EntityID ID) : base(world, FlashbangFisob.FlashbangType, null, pos, ID)
        {
        }

        public override void Realize()
        {
            base.Realize();
            if (realizedObject == null)
            {
                realizedObject = new Flashbang(this, this.Room.realizedRoom.MiddleOfTile(this.pos.Tile), Vector2.zero);
            }
        }

        public override string ToString()
        {
            return this.SaveToString("");
        }
    }
    public class AbstractSmokeGrenade : AbstractPhysicalObject
    {
        public AbstractSmokeGrenade(World world, WorldCoordinate pos, EntityID ID) : base(world, SmokeGrenadeFisob.Smoke, null, pos, ID)
        {
        }
        public override void Realize()
        {
            base.Realize();
            if (realizedObject == null)
            {
                realizedObject = new SmokeGrenade(this, this.Room.realizedRoom.MiddleOfTile(this.pos.Tile), Vector2.zero);
            }
        }

        public override string ToString()
        {
            return this.SaveToString("");
        }
    }
}
