/*
 * Defines the two loose parts a grenade sheds. Each part is a single light body chunk that falls,
 * bounces and floats under the room's physics, and draws as one sprite. The game calls
 * InitiateSprites once, which builds the sprite and hands it to AddToContainer for the Items
 * layer. After that, DrawSprites places the sprite every frame and ApplyPalette tints it.
 * GrenadeLever inherits all of this and changes only the sprite element.
 */
using RWCustom;
using UnityEngine;

namespace HandGrenade
{
    /// <summary>
    /// The pin pulled out of a grenade: a small loose object with one body chunk that flies off and
    /// falls, drawn black with the "GrenadePin" sprite.
    /// </summary>
    public class GrenadePin : PhysicalObject, IDrawable
    {
        public GrenadePin(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject)
        {
            // Only one chunk exists, and DrawSprites reads it through firstChunk, so the array
            // must hold at least this element.
            bodyChunks = new BodyChunk[1];
            bodyChunks[0] = new BodyChunk(this, 0, Vector2.zero, 2f, 0.02f);
            bodyChunkConnections = new BodyChunkConnection[0];
            airFriction = 0.999f;
            gravity = 0.9f;
            bounce = 0.3f;
            surfaceFriction = 0.4f;
            collisionLayer = 2;
            waterFriction = 0.98f;
            buoyancy = 0.4f;
        }

        public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[1];
            // The element name must already be loaded into the atlas, or the FSprite constructor
            // throws.
            sLeaser.sprites[0] = new FSprite("GrenadePin", true);
            sLeaser.sprites[0].scale = 0.3f;
            AddToContainer(sLeaser, rCam, null);
        }

        public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Blends last and current positions by timeStacker so the part moves smoothly between
            // physics ticks, then subtracts camPos to get screen coordinates.
            sLeaser.sprites[0].x = Mathf.Lerp(firstChunk.lastPos.x, firstChunk.pos.x, timeStacker) - camPos.x;
            sLeaser.sprites[0].y = Mathf.Lerp(firstChunk.lastPos.y, firstChunk.pos.y, timeStacker) - camPos.y;
            sLeaser.sprites[0].rotation = Custom.AimFromOneVectorToAnother(firstChunk.lastPos, firstChunk.pos);

            // Checked after positioning: once the object is deleted or is no longer in the
            // camera's room, its sprites are removed and the leaser stops drawing it.
            if (slatedForDeletetion || room != rCam.room)
            {
                sLeaser.CleanSpritesAndRemove();
            }
        }

        public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            sLeaser.sprites[0].color = palette.blackColor;
        }

        public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            // InitiateSprites always passes null, so the sprite always lands in the Items
            // container unless a caller supplies another one.
            newContatiner ??= rCam.ReturnFContainer("Items");
            newContatiner.AddChild(sLeaser.sprites[0]);
        }
    }

    /// <summary>
    /// The lever released from a grenade: the same loose part, drawn with the "GrenadeLever" sprite.
    /// </summary>
    public class GrenadeLever : GrenadePin
    {
        /// <summary>
        /// Passes straight to the pin constructor, so the lever gets the pin's mass, friction,
        /// bounce and buoyancy.
        /// </summary>
        public GrenadeLever(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
        {
        }

        /// <summary>
        /// Replaces the whole setup instead of calling base, so only the element name differs,
        /// while scale and container match the pin's.
        /// </summary>
        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[1];
            sLeaser.sprites[0] = new FSprite("GrenadeLever", true);
            sLeaser.sprites[0].scale = 0.3f;
            AddToContainer(sLeaser, rCam, null);
        }
    }
}
