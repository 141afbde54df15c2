// Stand-in for MonoMod's generated On.* hooks into the host game. Each host member below runs the
// handlers added to its event around its own body: the last handler added runs outermost, and
// orig(...) reaches the next handler, then the body.
using System;

namespace On
{
    internal static class HookChain
    {
        /// <summary>
        /// Unlike MonoMod, which installs a detour on the game method as soon as a handler is added
        /// to an On event, this stub changes nothing until a host member calls one of the Run_
        /// methods. The chain is then rebuilt from whichever handlers are attached at that moment,
        /// so a handler added or removed later does not reach a chain that is already running.
        /// </summary>
        internal static TOrig Wrap<THook, TOrig>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> wrap) where THook : Delegate
        {
            if (hooks != null)
            {
                foreach (THook hook in hooks.GetInvocationList())
                {
                    body = wrap(hook, body);
                }
            }
            return body;
        }
    }

    public static class AbstractPhysicalObject
    {
        public delegate void orig_Realize(global::AbstractPhysicalObject self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractPhysicalObject self);
        public static event hook_Realize Realize;
        internal static orig_Realize Run_Realize(orig_Realize body) => HookChain.Wrap(Realize, body, (h, o) => self => h(o, self));
    }

    public static class ScavengerTreasury
    {
        public delegate void orig_ctor(global::ScavengerTreasury self, global::Room room, global::PlacedObject placedObj);
        public delegate void hook_ctor(orig_ctor orig, global::ScavengerTreasury self, global::Room room, global::PlacedObject placedObj);
        public static event hook_ctor ctor;
        internal static orig_ctor Run_ctor(orig_ctor body) => HookChain.Wrap(ctor, body, (h, o) => (self, room, placedObj) => h(o, self, room, placedObj));
    }

    public static class ScavengerOutpost
    {
        public delegate void orig_ctor(global::ScavengerOutpost self, global::PlacedObject placedObj, global::Room room);
        public delegate void hook_ctor(orig_ctor orig, global::ScavengerOutpost self, global::PlacedObject placedObj, global::Room room);
        public static event hook_ctor ctor;
        internal static orig_ctor Run_ctor(orig_ctor body) => HookChain.Wrap(ctor, body, (h, o) => (self, placedObj, room) => h(o, self, placedObj, room));
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        internal static orig_OnModsInit Run_OnModsInit(orig_OnModsInit body) => HookChain.Wrap(OnModsInit, body, (h, o) => self => h(o, self));

        public delegate void orig_PostModsInit(global::RainWorld self);
        public delegate void hook_PostModsInit(orig_PostModsInit orig, global::RainWorld self);
        public static event hook_PostModsInit PostModsInit;
        internal static orig_PostModsInit Run_PostModsInit(orig_PostModsInit body) => HookChain.Wrap(PostModsInit, body, (h, o) => self => h(o, self));
    }

    public static class RainWorldGame
    {
        public delegate void orig_ctor(global::RainWorldGame self, global::ProcessManager manager);
        public delegate void hook_ctor(orig_ctor orig, global::RainWorldGame self, global::ProcessManager manager);
        public static event hook_ctor ctor;
        internal static orig_ctor Run_ctor(orig_ctor body) => HookChain.Wrap(ctor, body, (h, o) => (self, manager) => h(o, self, manager));
    }

    public static class ScavengerAbstractAI
    {
        public delegate void orig_UpdateMissionAppropriateGear(global::ScavengerAbstractAI self);
        public delegate void hook_UpdateMissionAppropriateGear(orig_UpdateMissionAppropriateGear orig, global::ScavengerAbstractAI self);
        public static event hook_UpdateMissionAppropriateGear UpdateMissionAppropriateGear;
        internal static orig_UpdateMissionAppropriateGear Run_UpdateMissionAppropriateGear(orig_UpdateMissionAppropriateGear body) => HookChain.Wrap(UpdateMissionAppropriateGear, body, (h, o) => self => h(o, self));

        public delegate void orig_ReGearInDen(global::ScavengerAbstractAI self);
        public delegate void hook_ReGearInDen(orig_ReGearInDen orig, global::ScavengerAbstractAI self);
        public static event hook_ReGearInDen ReGearInDen;
        internal static orig_ReGearInDen Run_ReGearInDen(orig_ReGearInDen body) => HookChain.Wrap(ReGearInDen, body, (h, o) => self => h(o, self));
    }

    public static class Player
    {
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update;
        internal static orig_Update Run_Update(orig_Update body) => HookChain.Wrap(Update, body, (h, o) => (self, eu) => h(o, self, eu));

        public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, global::PhysicalObject obj);
        public delegate global::Player.ObjectGrabability hook_Grabability(orig_Grabability orig, global::Player self, global::PhysicalObject obj);
        public static event hook_Grabability Grabability;
        internal static orig_Grabability Run_Grabability(orig_Grabability body) => HookChain.Wrap(Grabability, body, (h, o) => (self, obj) => h(o, self, obj));

        public delegate bool orig_IsObjectThrowable(global::Player self, global::PhysicalObject obj);
        public delegate bool hook_IsObjectThrowable(orig_IsObjectThrowable orig, global::Player self, global::PhysicalObject obj);
        public static event hook_IsObjectThrowable IsObjectThrowable;
        internal static orig_IsObjectThrowable Run_IsObjectThrowable(orig_IsObjectThrowable body) => HookChain.Wrap(IsObjectThrowable, body, (h, o) => (self, obj) => h(o, self, obj));
    }

    public static class SaveState
    {
        public delegate global::AbstractPhysicalObject orig_AbstractPhysicalObjectFromString(global::World world, string objString);
        public delegate global::AbstractPhysicalObject hook_AbstractPhysicalObjectFromString(orig_AbstractPhysicalObjectFromString orig, global::World world, string objString);
        public static event hook_AbstractPhysicalObjectFromString AbstractPhysicalObjectFromString;
        internal static orig_AbstractPhysicalObjectFromString Run_AbstractPhysicalObjectFromString(orig_AbstractPhysicalObjectFromString body) => HookChain.Wrap(AbstractPhysicalObjectFromString, body, (h, o) => (world, objString) => h(o, world, objString));
    }

    public static class ScavengerAI
    {
        public delegate int orig_CollectScore(global::ScavengerAI self, global::PhysicalObject obj);
        public delegate int hook_CollectScore(orig_CollectScore orig, global::ScavengerAI self, global::PhysicalObject obj);
        public static event hook_CollectScore CollectScore;
        internal static orig_CollectScore Run_CollectScore(orig_CollectScore body) => HookChain.Wrap(CollectScore, body, (h, o) => (self, obj) => h(o, self, obj));

        public delegate int orig_WeaponScore(global::ScavengerAI self, global::PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
        public delegate int hook_WeaponScore(orig_WeaponScore orig, global::ScavengerAI self, global::PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
        public static event hook_WeaponScore WeaponScore;
        internal static orig_WeaponScore Run_WeaponScore(orig_WeaponScore body) => HookChain.Wrap(WeaponScore, body, (h, o) => (self, obj, pickup) => h(o, self, obj, pickup));
    }
}
