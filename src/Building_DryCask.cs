/*
 * Storage building that keeps its contents in an inner container and takes one load.
 * TryAcceptThing adds a thing only when Accepts finds the container empty, and returns false
 * otherwise. PostMake creates the storage settings and copies in the def's default settings when
 * the def has any. ExposeData saves and restores both the container and the settings.
 */
using RimWorld;
using Verse;

namespace Rimushima
{
    /// <summary>
    /// Dry cask for spent fuel rods: holds one load, and accepts a thing only while empty.
    /// </summary>
    public class Building_DryCask : Building, IStoreSettingsParent
    {
        public ThingContainer container = new ThingContainer();
        public StorageSettings settings;

        public bool Accepts(Thing thing)
        {
            return container.Count == 0;
        }

        public bool TryAcceptThing(Thing thing, bool allowSpecialEffects)
        {
            if (!Accepts(thing))
            {
                return false;
            }
            container.TryAdd(thing);
            return true;
        }

        public StorageSettings GetStoreSettings()
        {
            return this.settings;
        }

        public override void PostMake()
        {
            base.PostMake();
            this.settings = new StorageSettings(this);
            if (this.def.building.defaultStorageSettings != null)
            {
                this.settings.CopyFrom(this.def.building.defaultStorageSettings);
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Deep.LookDeep(ref container, "container");
            // On loading, the settings are rebuilt with this building passed as their owner, the
            // same argument PostMake gives them.
            Scribe_Deep.LookDeep(ref settings, "settings", new object[]
            {
                this
            });
        }
    }
}
