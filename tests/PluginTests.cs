/*
 * Checks what the plug-in sets up as the game starts: its three item types and sandbox unlocks,
 * its realize hook, its options menu and how that menu's values reach the static settings, and
 * when its sprites become usable. Each test first touches Host.RainWorld, which runs Host's static
 * constructor (enabling the plug-in and running OnModsInit and PostModsInit) before anything else,
 * whichever test runs first.
 */
using System.Linq;
using Fisobs.Core;
using Menu.Remix;
using Menu.Remix.MixedUI;
using Xunit;

namespace HandGrenade.Tests
{
    public class PluginTests
    {
        [Fact]
        public void OnEnableRegistersTheThreeGrenadesAndInstallsItsHooks()
        {
            _ = Host.RainWorld;
            // All three grenades share a sandbox cost of 0.35, one unlock each with ScavengerBomb
            // as its parent, and a place in the item unlock list.
            foreach (var (type, unlock) in new[] { (GrenadeFisob.HandGrenade, GrenadeFisob.FragUnlock), (FlashbangFisob.FlashbangType, FlashbangFisob.FlashUnlock), (SmokeGrenadeFisob.Smoke, SmokeGrenadeFisob.SmokeUnlock) })
            {
                var fisob = Content.fisobs[type];
                Assert.Equal(0.35f, fisob.SandboxPerformanceCost.Linear);
                // Assert.Single also fails if a grenade registers more than one unlock.
                Assert.Equal(unlock, Assert.Single(fisob.SandboxUnlocks).Type);
                Assert.Equal(MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb, fisob.SandboxUnlocks[0].Parent);
                Assert.Contains(unlock, MultiplayerUnlocks.ItemUnlockList);
            }

            // The plug-in's Realize hook builds the pin, which the host itself does not know.
            Room room = Host.NewRoom();
            Assert.IsType<GrenadePin>(Host.Realize<PhysicalObject>(room, (world, pos, id) => new AbstractPhysicalObject(world, EnumExt_Grenade.pinType, null, pos, id)));
        }

        [Fact]
        public void OptionsMenuIsMadeOnceAndBindsEachSettingToAControl()
        {
            _ = Host.RainWorld;
            // The menu is read before OnModsInit runs a second time, so the Same checks prove that
            // a repeat call keeps the first menu and that it stays registered under the plug-in
            // id.
            GrenadeRemixMenu menu = HandGrenadeMain.Options;
            Host.RainWorld.OnModsInit();
            Assert.Same(menu, HandGrenadeMain.Options);
            Assert.Same(menu, MachineConnector.GetRegisteredOI(HandGrenadeMain.PLUGIN_GUID));

            menu.Initialize();
            Assert.Equal(new[] { "Options", "Grenade Stats" }, menu.Tabs.Select(t => t.name));
            var controls = menu.Tabs.SelectMany(t => t.items).OfType<UIconfig>().ToList();
            // Comparing both sides sorted by key means every bound setting has exactly one control
            // and no control points at an unbound setting.
            Assert.Equal(menu.config.configurables.OrderBy(c => c.key), controls.Select(c => c.cfgEntry).OrderBy(c => c.key));
            // The fragment count's default is 64, which the next test restores.
            Assert.Equal(64, controls.Single(c => c.cfgEntry == menu.fragmentNumber).cfgEntry.defaultValue);
            Assert.IsType<OpCheckBox>(controls.Single(c => c.cfgEntry == menu.replaceVannila));
        }

        [Fact]
        public void AMenuValueReachesTheGrenadesAtTheNextGameStart()
        {
            _ = Host.RainWorld;
            // Only the menu value changes here; the static fragGrenadeFragmentNumber becomes 5
            // when the next game is made.
            HandGrenadeMain.Options.fragmentNumber.Value = 5;
            try
            {
                Room room = Host.NewRoom();
                Assert.Equal(5, HandGrenadeMain.fragGrenadeFragmentNumber);
                // Explode is called directly, with no throw or fuse, and the count of bullets must
                // follow the new value.
                Host.Realize<HandGrenade>(room, (world, pos, id) => new AbstractFragGrenade(world, pos, id)).Explode(false);
                Assert.Equal(5, room.updateList.OfType<DinoLib.Bullet>().Count());
            }
            finally
            {
                // Restoring 64 and starting one more game copies the default back into the static
                // field for the tests that follow.
                HandGrenadeMain.Options.fragmentNumber.Value = 64;
                Host.NewRoom();
            }
        }

        [Fact]
        public void SpritesLoadAtPostModsInitAndPinAndLeverHideOnceOut()
        {
            // Host recorded which sprite names could be made between OnModsInit and PostModsInit;
            // none could.
            Assert.Empty(Host.SpritesMadeBeforePostModsInit);
            Assert.All(Host.SpriteNames, name => Assert.True(Host.CanMakeSprite(name), name));

            Room room = Host.NewRoom();
            RoomCamera camera = room.game.cameras[0];
            var grenade = Host.Realize<Flashbang>(room, (world, pos, id) => new AbstractFlashbang(world, pos, id));
            // The flashbang has three sprites: body, pin and lever.
            FSprite[] sprites = camera.spriteLeasers.Single(s => s.drawableObject == grenade).sprites;
            Assert.Equal(new[] { "Flashbang", "FlashbangPin", "FlashbangLever" }, sprites.Select(s => s.elementName));

            grenade.PullPin(false);
            grenade.ReleaseLever(false);
            camera.DrawUpdate(1f);
            // Once both parts are out, only the body sprite is drawn.
            Assert.Equal(new[] { true, false, false }, sprites.Select(s => s.isVisible));
            // The lever's object also passes the `is GrenadePin` check, so two separate drawables
            // are found: pin and lever, each a single sprite in the palette's black.
            var parts = camera.spriteLeasers.Where(s => s.drawableObject is GrenadePin).Select(s => s.sprites.Single()).ToList();
            Assert.Equal(new[] { "GrenadePin", "GrenadeLever" }, parts.Select(s => s.elementName));
            Assert.All(parts, s => Assert.Equal(camera.currentPalette.blackColor, s.color));
        }
    }
}
