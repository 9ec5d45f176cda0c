/*
 * Loads three inserted-fuel-rod textures once at startup into a shared array, with index i holding
 * the texture whose suffix is i+1. FuelRod reads this array to draw rods that sit on a reactor
 * core.
 */
using UnityEngine;
using Verse;
using RimWorld;

namespace Rimushima
{
    [StaticConstructorOnStartup]
    public static class GraphicsLoader
    {
        public static Graphic[] graphic;


        private const int arraySize = 3;
        static GraphicsLoader()
        {
            graphic = new Graphic_Single[arraySize];
            for (var i = 0; i < arraySize; i++)
            {
                var texPath = "Things/Resources/fuelRod/insertedRod-" + (i+1).ToString();
                graphic[i] = GraphicDatabase.Get<Graphic_Single>(texPath, ShaderDatabase.DefaultShader);
            }
            Log.Warning("graphics loaded");
        }
    }
}
