// Plain stand-in of NaughtyAttributes (editor-only inspector attributes) for running the game without Unity.
using System;

namespace NaughtyAttributes
{
    public enum EInfoBoxType
    {
        Normal,
        Warning,
        Error
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class AllowNestingAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class InfoBoxAttribute : Attribute
    {
        /// <summary>
        /// The text and type are dropped, and with no inspector none of these attributes does
        /// anything here, unlike NaughtyAttributes, which keeps them for drawing.
        /// </summary>
        public InfoBoxAttribute(string text, EInfoBoxType type = EInfoBoxType.Normal) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition) { }
    }
}
