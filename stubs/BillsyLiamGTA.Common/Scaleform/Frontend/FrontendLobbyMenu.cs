// Replacement for the helper library's frontend lobby menu: driven by the frontend controls, printed whole when shown or changed.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.UI;
using GTA.StandIn;

namespace BillsyLiamGTA.Common.SHVDN.Scaleform.Frontend
{
    public class FrontendMenuItemActivatedArgs : EventArgs { }

    public class FrontendLobbyMenuClosedArgs : EventArgs { }

    public class FrontendMenuSliderItemValueChangedArgs<T> : EventArgs
    {
        public FrontendMenuSliderItemValueChangedArgs(int index, T value) { Index = index; Value = value; }

        public int Index { get; }
        public T Value { get; }
    }

    public struct FrontendMenuHeading
    {
        public FrontendMenuHeading(string text, float id) { Text = text; Id = id; }

        public string Text;
        public float Id;
    }

    public abstract class FrontendLobbyMenuItemBase
    {
        protected FrontendLobbyMenuItemBase(string text, string description) { Text = text; Description = description; }

        public string Text { get; set; }
        public string Description { get; set; }
        public HudColor Color { get; set; }

        internal abstract string Shown { get; }
        internal virtual void Activate() { }
        internal virtual void Slide(int step) { }
    }

    public class FrontendLobbyMenuItem : FrontendLobbyMenuItemBase
    {
        public FrontendLobbyMenuItem(string text, string description) : base(text, description) { }

        public event EventHandler<FrontendMenuItemActivatedArgs> Activated;

        internal override string Shown => Color == default(HudColor) ? Text : $"{Text} [{Color}]";
        internal override void Activate() => Activated?.Invoke(this, new FrontendMenuItemActivatedArgs());
    }

    public class FrontendLobbyMenuSliderItem<T> : FrontendLobbyMenuItemBase
    {
        private readonly List<T> values;
        private int index;

        public FrontendLobbyMenuSliderItem(string text, string description, List<T> values, int index) : base(text, description)
        {
            this.values = values;
            this.index = index;
        }

        public event EventHandler<FrontendMenuSliderItemValueChangedArgs<T>> ValueChanged;

        internal override string Shown => $"{Text}: < {values[index]} >";

        internal override void Slide(int step)
        {
            index = (index + step + values.Count) % values.Count;
            ValueChanged?.Invoke(this, new FrontendMenuSliderItemValueChangedArgs<T>(index, values[index]));
        }
    }

    public class FrontendLobbyMenu
    {
        private readonly string title, description;
        private readonly Dictionary<int, int> headingColours;
        private readonly List<FrontendMenuHeading> headings = new List<FrontendMenuHeading>();
        private readonly List<FrontendLobbyMenuItemBase> items = new List<FrontendLobbyMenuItemBase>();
        private int selected;
        private bool visible;
        private string lastShown;

        public FrontendLobbyMenu(string title, string description, Dictionary<int, int> headingColours)
        {
            this.title = title;
            this.description = description;
            this.headingColours = headingColours;
        }

        public event EventHandler<FrontendLobbyMenuClosedArgs> Closed;

        public void AddHeading(FrontendMenuHeading heading) => headings.Add(heading);

        public void AddItem(FrontendLobbyMenuItemBase item) => items.Add(item);

        public void Show()
        {
            visible = true;
            Draw();
        }

        /// <summary>Reads the frontend controls once a frame: up and down select, left and right slide, accept activates, cancel closes.</summary>
        public void Process()
        {
            if (!visible || items.Count == 0) return;
            if (Game.IsControlJustPressed(GTA.Control.FrontendCancel))
            {
                Release(false);
                Closed?.Invoke(this, new FrontendLobbyMenuClosedArgs());
                return;
            }
            if (Game.IsControlJustPressed(GTA.Control.FrontendUp)) selected = (selected + items.Count - 1) % items.Count;
            if (Game.IsControlJustPressed(GTA.Control.FrontendDown)) selected = (selected + 1) % items.Count;
            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft)) items[selected].Slide(-1);
            if (Game.IsControlJustPressed(GTA.Control.FrontendRight)) items[selected].Slide(1);
            if (Game.IsControlJustPressed(GTA.Control.FrontendAccept)) items[selected].Activate();
            if (visible) Draw();
        }

        public void Release(bool keepCamera)
        {
            if (!visible) return;
            visible = false;
            lastShown = null;
            Sim.Print("menu", "closed");
        }

        private void Draw()
        {
            string shown = string.Join("\n", items.Select((item, i) => $"{(i == selected ? ">" : " ")} {item.Shown}")) + items[selected].Description;
            if (shown == lastShown) return;
            lastShown = shown;
            Sim.Print("menu", $"{title} - {description}");
            Sim.Print("menu", "headings " + string.Join(" | ", headings.Select(h => headingColours.TryGetValue((int)h.Id, out int colour) ? $"{h.Text} (colour {colour})" : h.Text)));
            for (int i = 0; i < items.Count; i++)
                Sim.Print("menu", $"{(i == selected ? ">" : " ")} {items[i].Shown}" + (i == selected ? $" - {items[i].Description}" : ""));
        }
    }
}
