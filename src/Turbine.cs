/*
 * Declares a building type that adds no behavior of its own.
 */
using RimWorld;
using Verse;

namespace Rimushima
{
    public class Turbine : Building
    {
    }
}
