// Stand-in for the game's assemblies (Verse and RimWorld parts): only the members the mod calls,
// plus the least host state (Host) that lets a run reach them. Not the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
    public static partial class Host
    {
        public static Vector2? Click;
        public static bool InGui;
        public static Thing Selected;
        public static readonly List<ModContentPack> Mods = new List<ModContentPack>();
        public static string ConfigDir => Environment.GetEnvironmentVariable("GAME_CONFIG_DIR") ?? "Config";

        public static bool TakeClick(Rect r)
        {
            if (Click is Vector2 p && r.Contains(p)) { Click = null; return true; }
            return false;
        }

        // Like the game's OnGUI: widgets work only inside it.
        public static void OnGUI(Action draw) { InGui = true; try { draw(); } finally { InGui = false; } }
        public static bool Gui() => InGui ? true : throw new ArgumentException("You can only call GUI functions from inside OnGUI.");
    }

    public static class Log
    {
        public static readonly List<string> Lines = new List<string>();
        public static void Message(string text) { Lines.Add(text); Console.WriteLine(text); }
        public static void Error(string text) => Message("ERROR: " + text);
    }

    public static class Messages
    {
        public static void Message(string text, RimWorld.MessageTypeDef type, bool historical) => Log.Message($"[{type.defName}] {text}");
    }

    public class ModContentPack
    {
        public string RootDir;
        public ModContentPack(string rootDir) { RootDir = rootDir; Host.Mods.Add(this); }
    }

    public abstract class ModSettings { public virtual void ExposeData() { } }

    public static class Scribe
    {
        public static XElement node;
        public static bool saving;
    }

    public static class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default)
        {
            if (Scribe.saving) { Scribe.node.Add(new XElement(label, value)); return; }
            var e = Scribe.node?.Element(label);
            value = e == null ? defaultValue : (T)Convert.ChangeType(e.Value, typeof(T));
        }
    }

    public abstract class Mod
    {
        ModSettings modSettings;
        public ModContentPack Content;
        public Mod(ModContentPack content) { Content = content; }
        string File_ => Path.Combine(Host.ConfigDir, GetType().Name + ".xml");

        /// <summary>
        /// Each call builds a new T and rereads the file, whereas the game's Mod.GetSettings hands
        /// back the already loaded settings object on later calls.
        /// </summary>
        public T GetSettings<T>() where T : ModSettings, new()
        {
            var s = new T();
            modSettings = s;
            if (File.Exists(File_)) { Scribe.saving = false; Scribe.node = XElement.Load(File_); s.ExposeData(); }
            return s;
        }

        // What the host does when the settings window closes.
        public void WriteSettings()
        {
            Scribe.saving = true; Scribe.node = new XElement("SettingsBlock");
            modSettings.ExposeData();
            Scribe.saving = false;
            Directory.CreateDirectory(Host.ConfigDir);
            Scribe.node.Save(File_);
        }

        public virtual string SettingsCategory() => "";
        public virtual void DoSettingsWindowContents(Rect inRect) { }
    }

    public class Listing_Standard
    {
        Rect rect; float curY;
        public void Begin(Rect r) { rect = r; curY = r.y; }
        public void End() { }
        public void Gap(float h) { Console.WriteLine($"(gap {h})"); curY += h; }
        Rect Row() { var r = new Rect(rect.x, curY, rect.width, 24f); curY += 24f; return r; }
        public void Label(string text) { Row(); Log.Message("Label: " + text); }

        public void CheckboxLabeled(string label, ref bool check, string tooltip = null)
        {
            if (Host.TakeClick(Row())) check = !check;
            Log.Message($"Checkbox [{(check ? "X" : " ")}] {label} (tip: {tooltip})");
        }
    }

    public static class ContentFinder<T> where T : Texture2D, new()
    {
        public static T Get(string path, bool reportFailure = true)
        {
            foreach (var m in Host.Mods)
                if (File.Exists(Path.Combine(m.RootDir, "Textures", path + ".png"))) return new T { name = path };
            if (reportFailure) Log.Error("Could not load texture " + path);
            return null;
        }
    }

    public abstract class Gizmo { }
    public class Command : Gizmo { public string defaultLabel, defaultDesc; public Texture2D icon; }
    public class Command_Action : Command { public Action action; }

    public interface IThingHolder { IThingHolder ParentHolder { get; } }

    public class CompProperties { public Type compClass = typeof(ThingComp); }

    public class ThingComp
    {
        public ThingWithComps parent;
        public CompProperties props;
        public virtual void Initialize(CompProperties props) { this.props = props; }
        public virtual void PostExposeData() { }
        public virtual void DrawGUIOverlay() { }
        public virtual IEnumerable<Gizmo> CompGetGizmosExtra() { yield break; }
    }

    public class ThingDef
    {
        public string defName;
        public Type thingClass;
        public List<CompProperties> comps = new List<CompProperties>();
        public List<Type> inspectorTabs = new List<Type>();
    }

    public struct IntVec3
    {
        public int x, z;
        public override string ToString() => $"({x}, {z})";
    }

    public class Map { }

    public class Thing
    {
        public ThingDef def;
        public IThingHolder ParentHolder { get; set; }
        public Map Map { get; set; }
        public IntVec3 Position { get; set; }
        public virtual void ExposeData() { }
        public virtual IEnumerable<Gizmo> GetGizmos() { yield break; }
    }

    public class ThingWithComps : Thing
    {
        public List<ThingComp> comps = new List<ThingComp>();
        public override void ExposeData() { foreach (var c in comps) c.PostExposeData(); }
        public void DrawGUIOverlay() => Host.OnGUI(() => { foreach (var c in comps) c.DrawGUIOverlay(); });

        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (var c in comps)
                foreach (var g in c.CompGetGizmosExtra()) yield return g;
        }
    }

    public class ThingOwner : IThingHolder, IEnumerable<Thing>
    {
        readonly List<Thing> things = new List<Thing>();
        public int room = int.MaxValue;
        public IThingHolder ParentHolder { get; }
        public ThingOwner(IThingHolder owner) { ParentHolder = owner; }

        /// <summary>
        /// canMerge is ignored, and capacity is a plain count of things checked against room; the
        /// game's ThingOwner limits by stacks and merges stackable things.
        /// </summary>
        public bool TryAdd(Thing t, bool canMerge = true)
        {
            if (things.Count >= room) return false;
            things.Add(t); t.ParentHolder = this; return true;
        }

        public bool Remove(Thing t)
        {
            if (!things.Remove(t)) return false;
            t.ParentHolder = null; return true;
        }

        public IEnumerator<Thing> GetEnumerator() => things.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Pawn : ThingWithComps, IThingHolder
    {
        public string LabelShort;
        public RimWorld.Faction Faction;
        public bool Dead;
        public RimWorld.Pawn_ApparelTracker apparel;
        public RimWorld.Pawn_InventoryTracker inventory;
        public RimWorld.Pawn_OutfitTracker outfits = new RimWorld.Pawn_OutfitTracker();

        public Pawn() { apparel = new RimWorld.Pawn_ApparelTracker(this); inventory = new RimWorld.Pawn_InventoryTracker(this); }

        /// <summary>
        /// Yields only the comps' gizmos, whereas the game's Pawn.GetGizmos also adds drafting and
        /// other pawn commands.
        /// </summary>
        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (var g in base.GetGizmos()) yield return g;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public class Faction { public static readonly Faction OfPlayer = new Faction(); }
    public class MessageTypeDef { public string defName; }

    public static class MessageTypeDefOf
    {
        public static MessageTypeDef TaskCompletion = new MessageTypeDef { defName = "TaskCompletion" };
        public static MessageTypeDef NegativeEvent = new MessageTypeDef { defName = "NegativeEvent" };
    }

    public class Apparel : ThingWithComps
    {
        public Pawn Wearer => (ParentHolder as Pawn_ApparelTracker)?.pawn;
    }

    public class Pawn_InventoryTracker : IThingHolder
    {
        public Pawn pawn;
        public ThingOwner innerContainer;
        public Pawn_InventoryTracker(Pawn p) { pawn = p; innerContainer = new ThingOwner(this); }
        public IThingHolder ParentHolder => pawn;
    }

    public class OutfitForcedHandler
    {
        public readonly List<Apparel> forced = new List<Apparel>();
        public void SetForced(Apparel ap, bool f) { forced.Remove(ap); if (f) forced.Add(ap); }
    }

    public class Pawn_OutfitTracker { public OutfitForcedHandler forcedHandler = new OutfitForcedHandler(); }

    public class Pawn_ApparelTracker : IThingHolder
    {
        public Pawn pawn;
        public List<Apparel> WornApparel = new List<Apparel>();
        public Pawn_ApparelTracker(Pawn p) { pawn = p; }
        public IThingHolder ParentHolder => pawn;

        /// <summary>
        /// dropReplacedApparel and locked are ignored and nothing already worn comes off, whereas
        /// the game's Wear removes apparel that covers the same body parts and layers as the new
        /// piece.
        /// </summary>
        public void Wear(Apparel ap, bool dropReplacedApparel = true, bool locked = false)
        {
            (ap.ParentHolder as ThingOwner)?.Remove(ap);
            WornApparel.Add(ap); ap.ParentHolder = this;
        }

        public void Remove(Apparel ap) { if (WornApparel.Remove(ap)) ap.ParentHolder = null; }

        public bool TryDrop(Apparel ap, out Apparel result)
        {
            Remove(ap); result = ap;
            return GenPlace.TryPlaceThing(ap, pawn.Position, pawn.Map, ThingPlaceMode.Near);
        }
    }

    public enum ThingPlaceMode { Direct, Near }

    public static class GenPlace
    {
        /// <summary>
        /// Always succeeds and puts the thing exactly on cell whatever the mode, whereas the game's
        /// Near mode searches nearby free cells and can fail.
        /// </summary>
        public static bool TryPlaceThing(Thing t, IntVec3 cell, Map map, ThingPlaceMode mode)
        {
            t.Map = map; t.Position = cell; return true;
        }
    }

    public static class Widgets
    {
        public static bool ButtonImage(Rect r, Texture2D tex, bool doMouseoverSound = true) => Host.Gui() && Host.TakeClick(r);
        public static bool ButtonText(Rect r, string label) => Host.Gui() && Host.TakeClick(r);
    }

    public static class TooltipHandler
    {
        public static readonly List<string> Tips = new List<string>();
        public static void TipRegion(Rect r, string tip) { Host.Gui(); Tips.Add(tip); }
    }

    public abstract class ITab
    {
        public string labelKey;
        public Vector2 size;
        protected Pawn SelPawn => Host.Selected as Pawn;
        protected abstract void FillTab();
        public string Label => Host.Keyed.TryGetValue(labelKey, out var s) ? s : labelKey;
        public void Draw() => Host.OnGUI(FillTab);
    }
}
