/*
 * Holds the mod's Remix settings and lays out their editing screen. The constructor binds every
 * setting to a config key with a default value. Initialize then builds two tabs: spawn options on
 * the first, and per-grenade stats on the second. The stats tab is arranged in columns, one for
 * General and one each for Frag, Flashbang and Smoke. Other code reads the public Configurable
 * fields.
 */
using BepInEx.Logging;
using Menu.Remix.MixedUI;
using UnityEngine;

namespace HandGrenade
{
    public class GrenadeRemixMenu : OptionInterface
    {
        /// <summary>
        /// Together with the maximum, this sets how many grenades go into scavenger treasuries,
        /// with defaults of 1 and 5.
        /// </summary>
        public readonly Configurable<int> treasurySpawnAmountMin;
        public readonly Configurable<int> treasurySpawnAmountMax;
        /// <summary>
        /// Both chances are whole-number percentages. Read as the option text describes, the
        /// defaults of 66 and 50 would make about 33% of treasury grenades flashbangs, 33% smoke
        /// grenades and 34% frag grenades.
        /// </summary>
        public readonly Configurable<int> flashbangSpawnChance;
        public readonly Configurable<int> smokeGrenadeSpawnChance;
        /// <summary>
        /// Bounce factors per grenade kind. Frag defaults to 0.1, and flashbang and smoke default
        /// to 0.4.
        /// </summary>
        public readonly Configurable<float> fragGrenadeBounce;
        public readonly Configurable<float> flashbangGrenadeBounce;
        public readonly Configurable<float> smokeGrenadeBounce;
        /// <summary>
        /// The fuse applies to both frag grenades and flashbangs. The smoke value is how long smoke
        /// is emitted. Both are frame counts, with defaults of 120 and 250.
        /// </summary>
        public readonly Configurable<int> grenadeFuseTime;
        public readonly Configurable<int> smokeGrenadeFuseTime;
        /// <summary>
        /// The fragment count and per-fragment damage only apply to frag grenades, with defaults of
        /// 64 and 1.
        /// </summary>
        public readonly Configurable<int> fragmentNumber;
        public readonly Configurable<float> fragmentDamage;
        /// <summary>
        /// Flashbang effect durations, both defaulting to 1000.
        /// </summary>
        public readonly Configurable<int> flashbangDeafenTime;
        public readonly Configurable<int> flashbangBlindTime;
        /// <summary>
        /// Percent chance that a scavenger spawns with a grenade, default 15. The option text says
        /// 0 turns it off.
        /// </summary>
        public readonly Configurable<int> scavSpawnChance;
        public readonly Configurable<bool> replaceVannila;
        /// <summary>
        /// One element array per tab, both filled in Initialize.
        /// </summary>
        private UIelement[] UIOptions;
        private UIelement[] UIOptions2;
        public GrenadeRemixMenu()
        {
            // Saved values are found by these key strings, not by the field names, so changing a
            // key drops values that were saved under it.
            this.treasurySpawnAmountMin = this.config.Bind<int>("treasurySpawnAmountMin", 1);
            this.treasurySpawnAmountMax = this.config.Bind<int>("treasurySpawnAmountMax",5);
            this.flashbangSpawnChance = this.config.Bind<int>("flashbangSpawnChance", 66);
            this.smokeGrenadeSpawnChance = this.config.Bind<int>("smokeGrenadeSpawnChance", 50);
            this.fragGrenadeBounce = this.config.Bind<float>("fragGrenadeBounce",0.1f);
            this.flashbangGrenadeBounce = this.config.Bind<float>("flashbangGrenadeBounce",0.4f);
            this.smokeGrenadeBounce = this.config.Bind<float>("smokeGrenadeBounce",0.4f);
            this.grenadeFuseTime = this.config.Bind<int>("grenadeFuseTime",120);
            this.smokeGrenadeFuseTime = this.config.Bind<int>("smokeGrenadeFuseTime",250);
            // The stored key differs from the field name, so code or files that look up the key
            // must use "fragGrenadeFragmentNumber".
            this.fragmentNumber = this.config.Bind<int>("fragGrenadeFragmentNumber",64);
            this.fragmentDamage = this.config.Bind<float>("fragGrenadeFragmentDamage", 1f);
            // The binding order here differs from the field order, but each value is bound to its
            // own key, so the order does not matter.
            this.flashbangBlindTime = this.config.Bind<int>("flashbangBlindTime", 1000);
            this.flashbangDeafenTime = this.config.Bind<int>("flashbangDeafenTime", 1000);
            this.scavSpawnChance = this.config.Bind<int>("ScavGrenadeSpawnChance",15);
            this.replaceVannila = this.config.Bind<bool>("HandGrenadesReplaceVannilaGrenades",false);
            
        }
        /// <summary>
        /// Tabs must be assigned before elements are added to them. The array order sets the tab
        /// order: Options first, then Grenade Stats.
        /// </summary>
        public override void Initialize()
        {
            
            OpTab t1 = new OpTab(this, "Options");
            OpTab t2 = new OpTab(this, "Grenade Stats");
            Tabs = new OpTab[]{
                t1,
                t2
            };
            // Elements run down the left edge at x = 10: the title at y 550, a section label at
            // 480, then one control every 30 units from 450 down to 300.
            this.UIOptions = new UIelement[]{
                new OpLabel(10f,550f,"Options",true),
                new OpLabel(new Vector2(10f,480f),new Vector2(100f,25f),"Natural spawning",FLabelAlignment.Left),
                new OpTextBox(this.treasurySpawnAmountMin, new Vector2(10f,450f),50f){
                    description="Minimum amount of grenades that will spawn in scavanger treasuries"
                },
                new OpTextBox(this.treasurySpawnAmountMax, new Vector2(10f,420f),50f){
                    description="Maximim amount of grenades that will spawn in scavanger treasuries"
                },
                new OpTextBox(this.flashbangSpawnChance, new Vector2(10f,390f),50f){
                    description="Percent chance that a flashbang will replace a hand grenade when spawned in a treasury"
                },
                new OpTextBox(this.smokeGrenadeSpawnChance, new Vector2(10f,360f),50f){
                    description="Percent chance that a smoke grenade will replace a flashbang grenade when spawned in a treasury"
                },
                new OpTextBox(this.scavSpawnChance, new Vector2(10f,330f),50f){
                    description="Percent chance a scavenger will spawn with a grenade(0 to disable)"
                },
                new OpCheckBox(this.replaceVannila,new Vector2(10,300)){
                    description="Do hand grenades replace vannila grenades?"
                }
                
            };
            // The headers at y 480 mark columns at x 10, 110, 210 and 310 for General, Frag,
            // Flashbang and Smoke. Each control sits under its grenade's column, in rows at 450,
            // 420 and 390.
            this.UIOptions2 = new UIelement[]{
                new OpLabel(10f,550f,"Grenade Stats",true),
                new OpLabel(new Vector2(10f,480f),new Vector2(100f,25f),"General",FLabelAlignment.Left),
                new OpLabel(new Vector2(110f,480f),new Vector2(100,25f),"Frag",FLabelAlignment.Left),
                new OpLabel(new Vector2(210f,480f),new Vector2(100f,25f),"Flashbang",FLabelAlignment.Left),
                new OpLabel(new Vector2(310f,480f),new Vector2(100f,25f),"Smoke",FLabelAlignment.Left),
                new OpTextBox(this.fragGrenadeBounce, new Vector2(110f,450f),50f){
                    description="How Bouncy Are Frag Grenades?"
                },
                new OpTextBox(this.flashbangGrenadeBounce, new Vector2(210f,450f),50f){
                    description="How Bouncy Are Flashbangs?"
                },
                new OpTextBox(this.smokeGrenadeBounce, new Vector2(310f,450f),50f){
                    description="How Bouncy Are Smoke Grenades?"
                },
                new OpTextBox(this.grenadeFuseTime, new Vector2(10f,450f),50f){
                    description="How Long are the fuses for Flashbangs and Frag Grenades?(30 frames = 1 second)"
                },
                new OpTextBox(this.smokeGrenadeFuseTime, new Vector2(310f,420f),50f){
                    description="How Long do Smoke Grenades emit smoke?(30 frames = 1 second)"
                },
                new OpTextBox(this.fragmentNumber, new Vector2(110,420f),50f){
                    description="How many fragments are spawned from a Frag Grenade?"
                },
                new OpTextBox(this.fragmentDamage, new Vector2(110,390f),50f){
                    description="How much damage do fragments from a Frag Grenade?"
                },
                new OpTextBox(this.flashbangDeafenTime, new Vector2(210f,420f),50f){
                    description="How long does a Flashbang deafen creatures?"
                },
                new OpTextBox(this.flashbangBlindTime, new Vector2(210f,390f),50f){
                    description="How long does a Flashbang blind creatures?"
                }
            };
            // Each array goes to its own tab.
            t1.AddItems(UIOptions);
            t2.AddItems(UIOptions2);
        }
    }
}
