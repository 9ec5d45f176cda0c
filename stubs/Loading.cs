// Stand-in for the host game's loading: defs read from the mod's Defs/ XML, the mod's assembly,
// the [StaticConstructorOnStartup] classes, textures and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public class Def
    {
        public string defName;
        public string label;
        public string description;
    }

    public static class DefDatabase<T> where T : Def
    {
        public static Dictionary<string, T> defs = new Dictionary<string, T>();

        public static IEnumerable<T> AllDefs
        {
            get
            {
                return defs.Values;
            }
        }

        public static T GetNamed(string defName)
        {
            T def;
            if (!defs.TryGetValue(defName, out def))
            {
                Log.Error("Failed to find " + typeof(T).Name + " named " + defName);
            }
            return def;
        }
    }

    public enum TickerType
    {
        Never,
        Normal,
        Rare
    }

    public class ThingDef : Def
    {
        public Type thingClass = typeof(ThingWithComps);
        public IntVec2 size = new IntVec2(1, 1);
        public TickerType tickerType = TickerType.Never;
        public List<CompProperties> comps = new List<CompProperties>();
        public BuildingProperties building;
        public RaceProperties race;
        public GraphicData graphicData;
        public Graphic graphic;
        public IntVec3 interactionCellOffset;
        public ConceptDef storedConceptLearnOpportunity;

        public static ThingDef Named(string defName)
        {
            return DefDatabase<ThingDef>.GetNamed(defName);
        }
    }

    public class BuildingProperties
    {
        public StorageSettings fixedStorageSettings;
        public StorageSettings defaultStorageSettings;
    }

    public class RaceProperties
    {
        public bool IsFlesh;
    }

    public class GraphicData
    {
        public string texPath;
    }

    public class Graphic
    {
        public Vector2 drawSize = new Vector2(1f, 1f);
    }

    public class Graphic_Single : Graphic
    {
    }

    public static class ShaderDatabase
    {
        public static Shader DefaultShader = new Shader();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute
    {
    }

    public static class ContentFinder<T> where T : class
    {
        /// <summary>
        /// Finds Textures/itemPath.png in the loaded mod, and logs an error when it is missing.
        /// </summary>
        public static T Get(string itemPath)
        {
            if (!File.Exists(Path.Combine(LoadedModManager.RootDir, "Textures", itemPath + ".png")))
            {
                Log.Error("Could not load " + typeof(T).Name + " at " + itemPath);
                return null;
            }
            // Only the file's presence is checked; the texture handed back is empty, and nothing
            // is read from the file.
            return new Texture2D() as T;
        }
    }

    public static class GraphicDatabase
    {
        public static T Get<T>(string path, Shader shader) where T : Graphic, new()
        {
            // The shader is ignored, and the graphic comes from new T(), so its path and shader
            // are never set and drawSize stays 1 by 1; the game initialises the graphic from them.
            ContentFinder<Texture2D>.Get(path);
            return new T();
        }
    }

    /// <summary>
    /// Prints each line and keeps it, so a run can be checked afterwards.
    /// </summary>
    public static class Log
    {
        public static List<string> lines = new List<string>();

        public static void Message(string text)
        {
            lines.Add(text);
            Console.WriteLine(text);
        }

        public static void Warning(string text)
        {
            Message("Warning: " + text);
        }

        public static void Error(string text)
        {
            Message("Error: " + text);
        }
    }

    /// <summary>
    /// Loads one mod from its folder, as the game does at startup: the assemblies in Assemblies/,
    /// every def in Defs/ (after the host's own), the def graphics, then the static constructors
    /// of the [StaticConstructorOnStartup] classes.
    /// </summary>
    public static class LoadedModManager
    {
        public static string RootDir;
        private static Dictionary<string, Type> types = new Dictionary<string, Type>();
        private static List<Action> crossRefs = new List<Action>();

        public static void LoadMod(string rootDir)
        {
            // Only the first call loads anything, and later calls return at once, so one mod is
            // loaded per run, whereas the game loads every active mod.
            if (RootDir != null)
            {
                return;
            }
            RootDir = rootDir;
            List<Assembly> assemblies = new List<Assembly> { typeof(Thing).Assembly };
            foreach (string path in Directory.GetFiles(Path.Combine(rootDir, "Assemblies"), "*.dll"))
            {
                assemblies.Add(LoadAssembly(path));
            }
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
            {
                types[type.Name] = type;
                types[type.FullName] = type;
            }
            // The host's own defs come from an embedded Races.xml and are read before the mod's,
            // so a mod def with the same defName silently replaces one of them.
            ReadDefs(XDocument.Load(typeof(Thing).Assembly.GetManifestResourceStream("Races.xml")));
            foreach (string file in Directory.GetFiles(Path.Combine(rootDir, "Defs"), "*.xml", SearchOption.AllDirectories))
            {
                ReadDefs(XDocument.Load(file));
            }
            foreach (Action crossRef in crossRefs)
            {
                crossRef();
            }
            foreach (ThingDef def in DefDatabase<ThingDef>.AllDefs.Where(d => d.graphicData != null))
            {
                def.graphic = GraphicDatabase.Get<Graphic_Single>(def.graphicData.texPath, ShaderDatabase.DefaultShader);
            }
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
        }

        private static Assembly LoadAssembly(string path)
        {
            // The one already known to the process by that name comes first, so the mod's types
            // are the same ones a program that references the mod sees.
            try
            {
                return Assembly.Load(AssemblyName.GetAssemblyName(path));
            }
            catch (FileNotFoundException)
            {
                return Assembly.LoadFrom(path);
            }
        }

        private static void ReadDefs(XDocument doc)
        {
            foreach (XElement element in doc.Root.Elements())
            {
                Def def = (Def)Parse(element, types[element.Name.LocalName]);
                IDictionary defs = (IDictionary)typeof(DefDatabase<>).MakeGenericType(def.GetType()).GetField("defs").GetValue(null);
                defs[def.defName] = def;
            }
        }

        private static object Parse(XElement element, Type type)
        {
            XAttribute classAttribute = element.Attribute("Class");
            if (classAttribute != null)
            {
                type = types[classAttribute.Value];
            }
            string text = element.Value.Trim();
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(Type))
            {
                return types[text];
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(IntVec3) || type == typeof(IntVec2))
            {
                int[] n = text.Trim('(', ')').Split(',').Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 3 ? (object)new IntVec3(n[0], n[1], n[2]) : new IntVec2(n[0], n[1]);
            }
            object made = Activator.CreateInstance(type);
            if (made is IList)
            {
                foreach (XElement item in element.Elements("li"))
                {
                    ((IList)made).Add(Parse(item, type.GetGenericArguments()[0]));
                }
                return made;
            }
            foreach (XElement child in element.Elements())
            {
                FieldInfo field = type.GetField(child.Name.LocalName);
                if (field == null)
                {
                    Log.Error("XML error: " + type.Name + " has no field " + child.Name.LocalName);
                }
                else if (typeof(Def).IsAssignableFrom(field.FieldType))
                {
                    // Def names are resolved once every def has been read.
                    string defName = child.Value.Trim();
                    crossRefs.Add(() => field.SetValue(made, typeof(DefDatabase<>).MakeGenericType(field.FieldType).GetMethod("GetNamed").Invoke(null, new object[] { defName })));
                }
                else
                {
                    field.SetValue(made, Parse(child, field.FieldType));
                }
            }
            return made;
        }
    }
}
