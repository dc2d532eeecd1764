using System;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    /// <summary>
    /// Weight of a typography style's font.
    /// </summary>
    public enum FontWeight
    {
        light,
        normal,
        bold
    }

    /// <summary>
    /// Font size and weight of a TypographyUtility.TypographyStyle member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TypographyPropertiesAttribute : Attribute
    {
        public int Size { get; }
        public FontWeight Weight { get; }

        public TypographyPropertiesAttribute(int size, FontWeight weight)
        {
            Size = size;
            Weight = weight;
        }
    }
}
