// The start: does the host's part and no more. It loads the plug-in as BepInEx would, runs the
// game's mod init, shows the options menu and sets the values given as key=value, then throws one
// grenade (frag, flashbang or smoke) in a room with a player and a scavenger and prints what each
// tick adds; or, with "scavengers", shows the game's questions about the grenades, a treasury, an
// outpost and scavengers re-gearing in their den; with "saves", grenades loaded from their save
// strings and plain objects realized; with "replace", a bomb in a player's hand after one update;
// with "expedition", the registered perks and what they give at an expedition's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using DinoLib;
using HandGrenade;
using Menu.Remix;
using Menu.Remix.MixedUI;
using RWCustom;
using Smoke;
using UnityEngine;

// With no argument, or one matched neither by the switch nor by the grenade choice below, the run
// throws a frag grenade.
string kind = args.Length > 0 ? args[0] : "frag";
string modFolder = Path.Combine(AppContext.BaseDirectory, "mod");
// The mod folder beside the program must hold a modinfo.json with id, name and version; a missing
// file or property throws here.
JsonElement modInfo = JsonDocument.Parse(File.ReadAllText(Path.Combine(modFolder, "modinfo.json"))).RootElement;
// The mod is listed with its folder as path, which is where DCustom.LoadCustomAsset looks, by the
// mod's name, for sprites/NAME.png.
ModManager.ActiveMods.Add(new ModManager.Mod { id = modInfo.GetProperty("id").GetString(), name = modInfo.GetProperty("name").GetString(), version = modInfo.GetProperty("version").GetString(), path = modFolder });
ModManager.ActiveMods.Add(new ModManager.Mod { id = "expeditionenhanced", name = "Expedition Enhanced", path = "" });

// RainWorld's two init methods only run the hooks attached to them around an empty body, so the
// plug-in has to be enabled before they are called.
new HandGrenadeMain().OnEnable();
var rainWorld = new RainWorld();
rainWorld.OnModsInit();
rainWorld.PostModsInit();

// The menu is found by the plug-in's GUID and builds its tabs in Initialize; in the listing each
// element that is not a UIconfig is read as an OpLabel.
OptionInterface menu = MachineConnector.GetRegisteredOI(HandGrenadeMain.PLUGIN_GUID);
menu.Initialize();
foreach (OpTab tab in menu.Tabs)
{
    Console.WriteLine($"Tab \"{tab.name}\"");
    foreach (UIelement item in tab.items)
    {
        Console.WriteLine(item is UIconfig control
            ? $"  {item.GetType().Name} at {item.pos}: {control.cfgEntry.key} = {control.cfgEntry.defaultValue} ({item.description})"
            : $"  {item.GetType().Name} at {item.pos}: \"{((OpLabel)item).text}\"");
    }
}
// Each further argument is key=value. A key not in the menu, or one that appears there twice,
// makes Single throw. An argument with no '=' has no setting[1], and a value holding another '='
// keeps only the text before it.
foreach (string[] setting in args.Skip(1).Select(a => a.Split('=')))
{
    ConfigurableBase configurable = menu.config.configurables.Single(c => c.key == setting[0]);
    FieldInfo value = configurable.GetType().GetField("Value");
    // The public field Value is written by reflection, with the text converted to the field's type
    // in the invariant culture, so a float given as 0.5 reads the same in any locale.
    value.SetValue(configurable, Convert.ChangeType(setting[1], value.FieldType, CultureInfo.InvariantCulture));
    Console.WriteLine($"Set {setting[0]} = {setting[1]}");
}

var game = new RainWorldGame(new ProcessManager(rainWorld));
// Room index 0 matches the room part of every coordinate used here, which is how
// World.GetAbstractRoom finds this room when objects realize.
var abstractRoom = new AbstractRoom("SU_A01", 0, game.world);
var room = new Room(game, game.world, abstractRoom);
// The camera comes before any object is added, because Room.AddObject leases sprites only from
// cameras already on the room, and Sprites looks up the grenade's leaser with First.
game.cameras = new[] { new RoomCamera(room) };
// Tile 10 puts the player's body at x 210 and tile 90 puts the scavenger's at x 1810 (tile times
// 20, plus 10), both on the floor row.
Player player = (Player)AddCreature(10, a => new Player(a, game.world));
Creature scavenger = AddCreature(90, a => new Scavenger(a, game.world));
// A creature resting in a den: in the room, but not realized.
abstractRoom.AddEntity(new AbstractCreature(game.world, new WorldCoordinate(0, 50, 0, -1), game.GetNewID()));

// Tile (10, 10) has its middle at (210, 210), so items start above the player and fall under
// gravity unless held.
var position = new WorldCoordinate(0, 10, 0, -1);
switch (kind)
{
    case "scavengers":
        Scavengers();
        return;
    case "saves":
        Saves();
        return;
    case "replace":
        Replace();
        return;
    case "expedition":
        Expedition();
        return;
}
AbstractPhysicalObject abstractGrenade = kind switch
{
    "flashbang" => new AbstractFlashbang(game.world, position, game.GetNewID()),
    "smoke" => new AbstractSmokeGrenade(game.world, position, game.GetNewID()),
    _ => new AbstractFragGrenade(game.world, position, game.GetNewID()),
};
abstractRoom.AddEntity(abstractGrenade);
abstractGrenade.RealizeInRoom();
// The cast requires each of the three grenades to realize as a HandGrenade.HandGrenade.
var grenade = (HandGrenade.HandGrenade)abstractGrenade.realizedObject;
// Hand 0 is the grasp that ThrowObject(0) empties later.
player.SlugcatGrab(grenade, 0);
Console.WriteLine($"Player holds a {grenade.GetType().Name}; scavenger at {scavenger.mainBodyChunk.pos}");

// runStart and runEnd bound the current run of identical tick lines and lastLine holds its text;
// printedLever limits the lever's sprite report to one line.
int tick = 0, runStart = 0, runEnd = 0;
string lastLine = "";
bool printedLever = false;
// The pickup input is held on every tick until the grenade reports its pin pulled; if that never
// happens, this loop does not end.
player.input[0].pckp = true;
while (!grenade.pinPulled)
{
    Tick();
}
player.input[0].pckp = false;
Say($"Pin out after {tick} ticks; kill tag holder: {grenade.KillTagHolder?.GetType().Name}; sprites shown: {Sprites(grenade)}");
// No direction is held, so the host's throw sends the grenade to the right at 40 units a tick from
// the player's main body chunk.
player.ThrowObject(0, false);
Say($"tick {tick}: thrown from {grenade.firstChunk.pos} at {grenade.firstChunk.vel}");
// The loop ends with the tick in which the grenade is destroyed, because Room.Update drops slated
// objects after updating them all.
while (room.updateList.Contains(grenade))
{
    Tick();
}
Say($"tick {tick}: the {grenade.GetType().Name} is gone from the room, last at {grenade.firstChunk.pos}");
// A fragment goes when it hits a creature or its life time runs out, and a burning flare bomb goes
// 30 ticks after StartBurn; this loop waits for both.
while (room.updateList.Any(o => o is Bullet || o is FlareBomb))
{
    Tick();
}
Say($"tick {tick}: no fragment or flare is left");
// The kill tag names the creature that a fragment credited when it hit, or "none" when no fragment
// hit.
Console.WriteLine($"Scavenger: health {scavenger.health}, kill tag {scavenger.killTag?.realizedCreature?.GetType().Name ?? "none"}, deafened {scavenger.deaf}, blinded {scavenger.blinded}");
Console.WriteLine($"Player: health {player.health}, deafened {player.deaf}, blinded {player.blinded}");

// The entity goes into the abstract room first so it counts among the room's creatures, where
// fragments look for targets. The Creature constructor links itself to its abstract creature, and
// PlaceInRoom sets the body on the tile's middle and adds it to the update list.
Creature AddCreature(int tileX, Func<AbstractCreature, Creature> realize)
{
    var abstractCreature = new AbstractCreature(game.world, new WorldCoordinate(0, tileX, 0, -1), game.GetNewID());
    abstractRoom.AddEntity(abstractCreature);
    Creature creature = realize(abstractCreature);
    creature.PlaceInRoom(room);
    return creature;
}

void Scavengers()
{
    var scav = (Scavenger)scavenger;
    foreach (AbstractPhysicalObject abstractObject in new AbstractPhysicalObject[] { new AbstractFragGrenade(game.world, position, game.GetNewID()), new AbstractFlashbang(game.world, position, game.GetNewID()), new AbstractSmokeGrenade(game.world, position, game.GetNewID()) })
    {
        abstractRoom.AddEntity(abstractObject);
        abstractObject.RealizeInRoom();
        var item = (HandGrenade.HandGrenade)abstractObject.realizedObject;
        // Each use score is read with the scavenger's violence type set just before it, which
        // leaves NonLethal set afterwards. string.Join runs the selection at once, so these scores
        // are for the unlit item.
        string useScores = string.Join(", ", new[] { ScavengerAI.ViolenceType.Lethal, ScavengerAI.ViolenceType.NonLethal }.Select(v => { scav.AI.currentViolenceType = v; return $"{scav.AI.WeaponScore(item, false)} when {v}"; }));
        string pickupUnlit = $"{scav.AI.WeaponScore(item, true)}";
        // Igniting comes between the two pickup scores, so the line shows both the unlit and the
        // lit score; the items stay lit afterwards.
        item.ignited = true;
        Console.WriteLine($"{item.GetType().Name}: throwable {player.IsObjectThrowable(item)}, {player.Grabability(item)}; scavenger scores: collect {scav.AI.CollectScore(item)}, pick up {pickupUnlit} (lit {scav.AI.WeaponScore(item, true)}), use {useScores}");
    }

    // At (410, 30) the object is on tile x 20, row 1, so the treasury covers floor tiles 15 to 25;
    // the outpost at x 1010 is on tile 50 and covers tiles 45 to 55.
    var treasury = new ScavengerTreasury(room, new PlacedObject(new Vector2(410f, 30f)));
    Console.WriteLine($"Treasury on tiles {treasury.tiles.First().x}-{treasury.tiles.Last().x}: {Kinds(treasury.property)}");
    var outpost = new ScavengerOutpost(new PlacedObject(new Vector2(1010f, 30f)), room);
    Console.WriteLine($"Outpost on tiles {outpost.scavAccessibleTiles.First().x}-{outpost.scavAccessibleTiles.Last().x}, first realization: {Kinds(outpost.outPostProperty)}");
    // Clearing firstTimeRealized lets the next two constructions show what is given when the room
    // is realized again.
    abstractRoom.firstTimeRealized = false;
    Console.WriteLine($"Outpost, room realized again: {Kinds(new ScavengerOutpost(new PlacedObject(new Vector2(1010f, 30f)), room).outPostProperty)}");
    Console.WriteLine($"Treasury, room realized again: {Kinds(new ScavengerTreasury(room, new PlacedObject(new Vector2(410f, 30f))).property)}");

    foreach (var mission in new[] { ScavengerAbstractAI.ScavengerSquad.MissionID.HuntCreature, ScavengerAbstractAI.ScavengerSquad.MissionID.None })
    {
        var grenades = new List<AbstractPhysicalObject>();
        int geared = 0;
        for (int i = 0; i < 100; i++)
        {
            var den = new ScavengerAbstractAI(game.world, new AbstractCreature(game.world, position, game.GetNewID())) { squad = new ScavengerAbstractAI.ScavengerSquad { missionType = mission } };
            // The grip stick adds itself to the stuck lists of both objects, so each new scavenger
            // holds a bomb in grasp 0 before re-gearing; whatever is then gripped in grasp 1 is
            // collected.
            new AbstractPhysicalObject.CreatureGripStick(den.parent, new AbstractPhysicalObject(game.world, AbstractPhysicalObject.AbstractObjectType.ScavengerBomb, null, position, game.GetNewID()), 0, true);
            den.ReGearInDen();
            grenades.AddRange(den.parent.stuckObjects.OfType<AbstractPhysicalObject.CreatureGripStick>().Where(g => g.grasp == 1).Select(g => g.B));
            // Mission gear is checked after re-gearing and counted once for each of the 100
            // scavengers.
            den.UpdateMissionAppropriateGear();
            geared += den.missionAppropriateGear ? 1 : 0;
        }
        Console.WriteLine($"100 scavengers of a {mission} squad re-geared in their den, each holding a bomb in grasp 0: grasp 1 got {Kinds(grenades)}; {geared} count as geared for their mission");
    }
}

void Saves()
{
    var grenades = new AbstractPhysicalObject[] { new AbstractFragGrenade(game.world, position, game.GetNewID()), new AbstractFlashbang(game.world, position, game.GetNewID()), new AbstractSmokeGrenade(game.world, position, game.GetNewID()) };
    foreach (AbstractPhysicalObject saved in grenades)
    {
        // Each grenade's ToString is fed back as a save string, so the printed type and ID show
        // what loading gives for it.
        AbstractPhysicalObject loaded = SaveState.AbstractPhysicalObjectFromString(game.world, saved.ToString());
        abstractRoom.AddEntity(loaded);
        loaded.RealizeInRoom();
        Console.WriteLine($"\"{saved}\" loads as {loaded.GetType().Name} {loaded.ID} at {loaded.pos.x}.{loaded.pos.y}, realized as {loaded.realizedObject.GetType().Name}");
    }
    foreach (AbstractPhysicalObject.AbstractObjectType type in grenades.Select(g => g.type).Concat(new[] { EnumExt_Grenade.pinType, EnumExt_Grenade.leverType, EnumExt_Grenade.flareType }))
    {
        // The flare type is built as a consumable and every other type as a plain object, to show
        // what realizing each of them gives.
        AbstractPhysicalObject plain = type == EnumExt_Grenade.flareType
            ? new AbstractConsumable(game.world, type, null, position, game.GetNewID(), -1, -1, null)
            : new AbstractPhysicalObject(game.world, type, null, position, game.GetNewID());
        abstractRoom.AddEntity(plain);
        plain.RealizeInRoom();
        // The realized object is found by ID in the update list rather than through
        // plain.realizedObject; Single throws unless exactly one object there carries that ID.
        PhysicalObject realized = room.updateList.OfType<PhysicalObject>().Single(o => o.abstractPhysicalObject.ID.Equals(plain.ID));
        Console.WriteLine($"A plain {plain.GetType().Name} of type {type} ({plain.ID}) realizes as {realized.GetType().Name} of {realized.abstractPhysicalObject.GetType().Name} {realized.abstractPhysicalObject.ID}; the plain object is {(plain.slatedForDeletion ? "destroyed" : "kept")}");
    }
}

void Replace()
{
    var bomb = new AbstractPhysicalObject(game.world, AbstractPhysicalObject.AbstractObjectType.ScavengerBomb, null, position, game.GetNewID());
    abstractRoom.AddEntity(bomb);
    bomb.RealizeInRoom();
    player.SlugcatGrab(bomb.realizedObject, 1);
    Console.WriteLine($"Player's hand 1 holds a {player.grasps[1].grabbed.GetType().Name}");
    // One room tick runs the player's update; hand 1 is then read with ?. because it may be empty.
    room.Update();
    Console.WriteLine($"After the player's update hand 1 holds a {player.grasps[1]?.grabbed.GetType().Name}; the bomb is {(bomb.realizedObject.slatedForDeletetion ? "destroyed" : "kept")}; the room's entities hold {Kinds(abstractRoom.entities.OfType<AbstractPhysicalObject>())}");
}

void Expedition()
{
    Console.WriteLine($"Registered perks: {string.Join(", ", Modding.Expedition.CustomPerks.registeredPerks.Select(p => $"{p.ID} ({p.DisplayName})"))}");
    foreach (Modding.Expedition.CustomPerk perk in Modding.Expedition.CustomPerks.registeredPerks)
    {
        // Only this perk's ID is active, so the expedition start runs only this perk, and only if
        // it is an EECustomPerk of type OnStart.
        global::Expedition.ExpeditionGame.activeUnlocks.Clear();
        global::Expedition.ExpeditionGame.activeUnlocks.Add(perk.ID);
        int before = abstractRoom.entities.Count;
        ExpeditionEnhanced.ExpeditionStart.Begin(room, position);
        // What the start gave is taken to be the entities added after the count read before it.
        var given = abstractRoom.entities.Skip(before).OfType<AbstractPhysicalObject>().ToList();
        given.ForEach(o => o.RealizeInRoom());
        Console.WriteLine($"An expedition started with {perk.ID}: the starting room gets {string.Join(", ", given.Select(o => o.GetType().Name))}, realized as {string.Join(", ", given.Select(o => room.updateList.OfType<PhysicalObject>().Single(r => r.abstractPhysicalObject.ID.Equals(o.ID)).GetType().Name))}");
    }
}

// Groups keep the order in which their names first appear, so two frags and then a smoke grenade
// give "2 AbstractFragGrenade, 1 AbstractSmokeGrenade"; an empty list gives "nothing".
string Kinds(IEnumerable<AbstractPhysicalObject> objects) => objects.Any()
    ? string.Join(", ", objects.GroupBy(o => o.GetType().Name).Select(g => $"{g.Count()} {g.Key}"))
    : "nothing";

string Sprites(IDrawable drawable)
{
    // First throws when the camera holds no leaser for the object; hidden sprites are marked after
    // their element name.
    FSprite[] sprites = game.cameras[0].spriteLeasers.First(s => s.drawableObject == drawable).sprites;
    return string.Join(", ", sprites.Select(s => s.elementName + (s.isVisible ? "" : " (hidden)")));
}

// One room tick, then a line with what it added, its sounds and its noise; a run of like lines is
// printed once with its range of ticks.
void Tick()
{
    // Objects, sounds and the noise count are taken before the tick. New noises are found by index
    // because the list only grows, while objects and sounds are compared as sets.
    var before = new HashSet<UpdatableAndDeletable>(room.updateList);
    var heard = new HashSet<ChunkSoundEmitter>(room.sounds);
    int noises = room.noises.Count;
    room.Update();
    game.cameras[0].DrawUpdate(1f);
    tick++;
    var added = room.updateList.Where(o => !before.Contains(o)).GroupBy(Describe).Select(g => g.Count() > 1 ? $"{g.Count()} {g.Key}" : g.Key).ToList();
    added.AddRange(room.sounds.Where(s => !heard.Contains(s)).Select(s => $"sound {s.soundID}"));
    added.AddRange(room.noises.Skip(noises).Select(n => $"noise {n.strength}"));
    // The assignment inside the condition sets printedLever as a side effect, so the sprite line
    // is added only on the first tick on which the lever is released.
    if (grenade.leverReleased && !printedLever && (printedLever = true))
    {
        added.Add($"grenade sprites shown: {Sprites(grenade)}");
    }
    // The filter tests only the tick, so every haze is reported on each 50th tick.
    foreach (BlackHaze haze in room.updateList.OfType<BlackHaze>().Where(h => tick % 50 == 0))
    {
        added.Add($"haze at {haze.pos} has emitted {haze.smokeEmitted} smoke, {haze.bigSmokeEmitted} big");
    }
    string line = string.Join(", ", added);
    // A new text, or an empty tick, prints the run before it. A repeated text only moves runEnd,
    // so ticks 5 to 7 that each add the same sound print once as "ticks 5-7, each: ...".
    if (line != lastLine || line == "")
    {
        Flush();
        runStart = tick;
        lastLine = line;
    }
    runEnd = tick;
}

void Flush()
{
    // A run is printed only if it had text. Clearing lastLine makes the next non-empty tick begin
    // a new run, even if its text repeats.
    if (lastLine != "")
    {
        Console.WriteLine((runStart == runEnd ? $"tick {runStart}: " : $"ticks {runStart}-{runEnd}, each: ") + lastLine);
    }
    lastLine = "";
}

void Say(string text)
{
    Flush();
    Console.WriteLine(text);
}

// These descriptions are Tick's grouping keys: fragments of equal damage group into one count,
// while a physical object's position and speed keep moving objects apart.
string Describe(UpdatableAndDeletable obj) => obj switch
{
    Explosion e => $"Explosion (rad {e.rad}, damage {e.damage}, stun {e.stun})",
    Bullet b => $"Bullet (damage {b.damage})",
    FirecrackerPlant.ScareObject s => $"ScareObject (range {s.fearRange})",
    PhysicalObject p => $"{p.GetType().Name} at {p.firstChunk.pos} moving {p.firstChunk.vel}",
    _ => obj.GetType().Name,
};
