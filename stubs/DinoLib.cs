// Small working replacement for the DinoLib mod, written from the plug-in's calls: sprite loading
// from a mod's folder into Futile's atlas, and the Bullet fragment.
using System.IO;
using System.Linq;
using UnityEngine;

namespace DinoLib
{
    public static class DCustom
    {
        /// <summary>Loads sprites/NAME.png from the active mod called modName; a missing file throws.</summary>
        public static void LoadCustomAsset(string name, string modName)
        {
            ModManager.Mod mod = ModManager.ActiveMods.First(m => m.name == modName);
            Futile.atlasManager.AddElement(name, File.ReadAllBytes(Path.Combine(mod.path, "sprites", name + ".png")));
        }
    }

    /// <summary>
    /// A fragment: it flies from its position along its direction for its life time, hits the first
    /// creature it reaches, deals its damage crediting the kill-tag holder, and goes.
    /// </summary>
    public class Bullet : UpdatableAndDeletable
    {
        public Vector2 pos;
        public Vector2 dir;
        public float damage;
        public float speed;
        public float lifeTime;
        public Creature killTagHolder;

        public Bullet(PhysicalObject weapon, Creature killTagHolder, Room room, Vector2 pos, Vector2 dir, float range, float damage, float speed, float lifeTime, Color color, int tailLength, bool glow, float width, int layer, float alpha)
        {
            this.room = room;
            this.killTagHolder = killTagHolder;
            this.pos = pos;
            this.dir = dir.normalized;
            this.damage = damage;
            this.speed = speed;
            this.lifeTime = System.Math.Min(lifeTime, range / speed);
        }

        public override void Update(bool eu)
        {
            Creature target = null;
            BodyChunk hitChunk = null;
            float nearest = speed;
            foreach (Creature creature in room.abstractRoom.creatures.Select(c => c.realizedCreature).Where(c => c != null && c.room == room))
            {
                foreach (BodyChunk chunk in creature.bodyChunks)
                {
                    // How far along this tick's flight the chunk lies, and how far off the line.
                    float along = Vector2.Dot(chunk.pos - pos, dir);
                    if (along >= 0f && along <= nearest && (pos + dir * along - chunk.pos).magnitude <= chunk.rad)
                    {
                        nearest = along;
                        target = creature;
                        hitChunk = chunk;
                    }
                }
            }
            if (target != null)
            {
                target.SetKillTag(killTagHolder?.abstractCreature);
                target.Violence(null, dir * speed, hitChunk, damage);
                Destroy();
                return;
            }
            pos += dir * speed;
            if (--lifeTime <= 0f)
            {
                Destroy();
            }
        }
    }
}
