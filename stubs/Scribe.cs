// Stand-in for the host game's saving and loading: an in-memory save by label of what
// ExposeData looks at, and the save and load of a map's things.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public interface IExposable
    {
        void ExposeData();
    }

    public enum LoadSaveMode
    {
        Inactive,
        Saving,
        LoadingVars
    }

    public static class Scribe
    {
        public static LoadSaveMode mode = LoadSaveMode.Inactive;
        public static Dictionary<string, object> curNode;

        public static Dictionary<string, object> Save(IExposable obj)
        {
            Dictionary<string, object> node = new Dictionary<string, object> { { "Class", obj.GetType() } };
            Expose(obj, node, LoadSaveMode.Saving);
            return node;
        }

        /// <summary>
        /// A saved thing is made again from its def, as the game makes it; anything else from its
        /// class, with ctorArgs.
        /// </summary>
        public static object Load(Dictionary<string, object> node, params object[] ctorArgs)
        {
            object def;
            node.TryGetValue("def", out def);
            IExposable obj = def is ThingDef ? ThingMaker.MakeThing((ThingDef)def) : (IExposable)Activator.CreateInstance((Type)node["Class"], ctorArgs);
            Expose(obj, node, LoadSaveMode.LoadingVars);
            return obj;
        }

        private static void Expose(IExposable obj, Dictionary<string, object> node, LoadSaveMode newMode)
        {
            Dictionary<string, object> parentNode = curNode;
            LoadSaveMode parentMode = mode;
            curNode = node;
            mode = newMode;
            obj.ExposeData();
            curNode = parentNode;
            mode = parentMode;
        }

        /// <summary>
        /// Saves every thing on the current map, then loads them onto a new map that becomes the
        /// current one, spawning each at its saved position.
        /// </summary>
        public static void SaveAndLoadMap()
        {
            Map saved = Find.Map;
            List<Dictionary<string, object>> nodes = saved.things.Select(t => Save(t)).ToList();
            Find.Map = new Map { TicksGame = saved.TicksGame, temperature = saved.temperature, roofed = saved.roofed };
            foreach (Dictionary<string, object> node in nodes)
            {
                Thing thing = (Thing)Load(node);
                GenSpawn.Spawn(thing, thing.Position);
            }
        }
    }

    public static class Scribe_Values
    {
        public static void LookValue<T>(ref T value, string label, T defaultValue = default(T), bool forceSave = false)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                Scribe.curNode[label] = value;
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                object saved;
                value = Scribe.curNode.TryGetValue(label, out saved) ? (T)saved : defaultValue;
            }
        }
    }

    public static class Scribe_Deep
    {
        public static void LookDeep<T>(ref T target, string label, params object[] ctorArgs) where T : IExposable
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                Scribe.curNode[label] = target == null ? null : Scribe.Save(target);
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                object saved;
                Scribe.curNode.TryGetValue(label, out saved);
                target = saved == null ? default(T) : (T)Scribe.Load((Dictionary<string, object>)saved, ctorArgs);
            }
        }
    }
}
