/*
 * Describes a news item with a validity window, and picks the icon glyph and colour to show from
 * its type unless an icon is given.
 */
using dalmedor.Enumerations;
using System;

namespace dalmedor.Models
{
    public class News
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string? Text { get; set; }
        public string? Html { get; set; }
        public string? Icon { get; set; }
        public NewsType Type { get; set; }
        public bool IsDismissable { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidUntil { get; set; }

        public string IconUnicode
        {
            get
            {
                // An explicit Icon always wins over the type-based glyph; an unknown type with no
                // Icon gives an empty string.
                if (Icon != null)
                    return Icon;

                switch (Type)
                {
                    case NewsType.DalmedorNews:
                        return "\uF0F3"; // .fa-bell
                    case NewsType.Information:
                        return "\uF05A"; // .fa-info-circle
                    case NewsType.Warning:
                        return "\uF071"; // .fa-exclamation-triangle
                    case NewsType.Error:
                        return "\uF5F2"; // .fa-exclamation-octagon
                    default:
                        return "";
                }
            }
        }
        
        public string Color
        {
            get
            {
                // Information and any type not listed fall back to the default colour, so only the
                // news, warning and error types differ.
                switch (Type)
                {
                    case NewsType.DalmedorNews:
                        return "#666";
                    case NewsType.Warning:
                        return "orange";
                    case NewsType.Error:
                        return "red";
                    default:
                        return "#32a736";
                }
            }
        }
    }
}
