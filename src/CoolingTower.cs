using RimWorld;
using Verse;

namespace Rimushima
{
    /// <summary>
    /// Like Turbine, no behaviour of its own; the reactor core sets crackedRod.
    /// </summary>
    public class CoolingTower : Building
    {
        public bool crackedRod = false;
    }
}
