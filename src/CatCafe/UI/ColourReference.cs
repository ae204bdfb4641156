/*
 * The game's named UI colours.
 */
namespace CatCafe.UI
{
    using System.Collections.Generic;
    using UnityEngine;

    public enum ColourEnum
    {
        BrownColourText
    }

    public static class ColourReference
    {
        private static readonly Dictionary<ColourEnum, Color> Colours = new Dictionary<ColourEnum, Color>
        {
            { ColourEnum.BrownColourText, new Color(0.36f, 0.23f, 0.16f) }
        };

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for any ColourEnum value missing from
        /// Colours, so every new member needs an entry there.
        /// </summary>
        public static Color GetColour(ColourEnum colour)
        {
            return Colours[colour];
        }
    }
}
