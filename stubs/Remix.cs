// Stand-in for the host game's Remix options menu: configurables bound by key, tabs of controls that
// keep their configurable, position and description, and the registry of menus by mod id.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's OpLabel takes bigText and alignment to pick its font and text placement; both
/// constructors here ignore them, along with size, and keep only the position and text.
/// </summary>
public class ConfigurableBase
{
    public readonly string key;
    public readonly object defaultValue;

    public ConfigurableBase(string key, object defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }
}

public class Configurable<T> : ConfigurableBase
{
    public T Value;

    public Configurable(string key, T defaultValue) : base(key, defaultValue)
    {
        Value = defaultValue;
    }
}

public class OptionInterface
{
    public readonly ConfigHolder config = new ConfigHolder();
    public Menu.Remix.MixedUI.OpTab[] Tabs;

    public virtual void Initialize()
    {
    }

    public class ConfigHolder
    {
        public readonly List<ConfigurableBase> configurables = new List<ConfigurableBase>();

        public Configurable<T> Bind<T>(string key, T defaultValue)
        {
            var configurable = new Configurable<T>(key, defaultValue);
            configurables.Add(configurable);
            return configurable;
        }
    }
}

namespace Menu.Remix
{
    public static class MachineConnector
    {
        private static readonly Dictionary<string, OptionInterface> registeredOIs = new Dictionary<string, OptionInterface>();

        public static void SetRegisteredOI(string modID, OptionInterface oi) => registeredOIs[modID] = oi;

        public static OptionInterface GetRegisteredOI(string modID) => registeredOIs.TryGetValue(modID, out OptionInterface oi) ? oi : null;
    }
}

namespace Menu.Remix.MixedUI
{
    public class UIelement
    {
        public Vector2 pos;
        public string description = "";

        public UIelement(Vector2 pos)
        {
            this.pos = pos;
        }
    }

    public class UIconfig : UIelement
    {
        public readonly ConfigurableBase cfgEntry;

        public UIconfig(ConfigurableBase config, Vector2 pos) : base(pos)
        {
            cfgEntry = config;
        }
    }

    public class OpLabel : UIelement
    {
        public string text;

        public OpLabel(float posX, float posY, string text = "TEXT", bool bigText = false) : base(new Vector2(posX, posY))
        {
            this.text = text;
        }

        public OpLabel(Vector2 pos, Vector2 size, string text = "TEXT", FLabelAlignment alignment = FLabelAlignment.Center, bool bigText = false) : base(pos)
        {
            this.text = text;
        }
    }

    public class OpTextBox : UIconfig
    {
        /// <summary>
        /// sizeX is ignored here, while the game's OpTextBox uses it as the box width.
        /// </summary>
        public OpTextBox(ConfigurableBase config, Vector2 pos, float sizeX) : base(config, pos)
        {
        }
    }

    public class OpCheckBox : UIconfig
    {
        public OpCheckBox(Configurable<bool> config, Vector2 pos) : base(config, pos)
        {
        }
    }

    public class OpTab
    {
        public readonly OptionInterface owner;
        public readonly string name;
        public readonly List<UIelement> items = new List<UIelement>();

        public OpTab(OptionInterface owner, string name = "")
        {
            this.owner = owner;
            this.name = name;
        }

        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }
}
