/*
 * Exposes each icon as a Geometry parsed from SVG-style path data by Xamarin.Forms'
 * PathGeometryConverter. Every property uses =>, so it has no stored value and each read parses
 * its string again.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Lorrorix.Common
{
    /// <summary>
    /// Icon shapes for Path.Data, drawn on a 24 by 24 grid.
    /// </summary>
    public static class Icons
    {
        /// <summary>
        /// Reading or binding one of these properties twice yields two separate Geometry objects,
        /// and a malformed path string throws at the read rather than when the class loads.
        /// </summary>
        public static Geometry IconAdd => Parse("M11,5 H13 V11 H19 V13 H13 V19 H11 V13 H5 V11 H11 Z");
        public static Geometry IconBackArrow => Parse("M20,11 H7.8 L13.4,5.4 L12,4 L4,12 L12,20 L13.4,18.6 L7.8,13 H20 Z");
        public static Geometry IconCheck => Parse("M9,16.2 L4.8,12 L3.4,13.4 L9,19 L21,7 L19.6,5.6 Z");
        public static Geometry IconClose => Parse("M19,6.4 L17.6,5 L12,10.6 L6.4,5 L5,6.4 L10.6,12 L5,17.6 L6.4,19 L12,13.4 L17.6,19 L19,17.6 L13.4,12 Z");
        public static Geometry IconDelete => Parse("M6,19 C6,20.1 6.9,21 8,21 H16 C17.1,21 18,20.1 18,19 V7 H6 Z M19,4 H15.5 L14.5,3 H9.5 L8.5,4 H5 V6 H19 Z");
        public static Geometry IconEditPane => Parse("M3,17.2 V21 H6.8 L17.8,10 L14,6.2 Z M20.7,7 C21.1,6.6 21.1,6 20.7,5.6 L18.4,3.3 C18,2.9 17.4,2.9 17,3.3 L15.2,5.1 L19,8.9 Z");
        public static Geometry IconHeart => Parse("M12,21 L10.6,19.7 C5.4,15 2,11.9 2,8.1 C2,5 4.4,2.6 7.5,2.6 C9.2,2.6 10.9,3.4 12,4.7 C13.1,3.4 14.8,2.6 16.5,2.6 C19.6,2.6 22,5 22,8.1 C22,11.9 18.6,15 13.4,19.7 Z");
        public static Geometry IconPlay => Parse("M8,5 V19 L19,12 Z");
        public static Geometry IconPreferences => Parse("M3,17 V19 H9 V17 Z M3,5 V7 H13 V5 Z M13,21 V19 H21 V17 H13 V15 H11 V21 Z M7,9 V11 H3 V13 H7 V15 H9 V9 Z M21,13 V11 H11 V13 Z M15,9 H17 V7 H21 V5 H17 V3 H15 Z");
        public static Geometry IconRefresh => Parse("M17.6,6.4 C16.2,4.9 14.2,4 12,4 C7.6,4 4,7.6 4,12 C4,16.4 7.6,20 12,20 C15.7,20 18.8,17.5 19.7,14 H17.6 C16.8,16.3 14.6,18 12,18 C8.7,18 6,15.3 6,12 C6,8.7 8.7,6 12,6 C13.7,6 15.1,6.7 16.2,7.8 L13,11 H20 V4 Z");
        public static Geometry IconStar => Parse("M12,17.3 L18.2,21 L16.5,14 L22,9.2 L14.8,8.6 L12,2 L9.2,8.6 L2,9.2 L7.5,14 L5.8,21 Z");
        public static Geometry IconTime => Parse("M12,2 C6.5,2 2,6.5 2,12 C2,17.5 6.5,22 12,22 C17.5,22 22,17.5 22,12 C22,6.5 17.5,2 12,2 Z M12,20 C7.6,20 4,16.4 4,12 C4,7.6 7.6,4 12,4 C16.4,4 20,7.6 20,12 C20,16.4 16.4,20 12,20 Z M12.5,7 H11 V13 L16.2,16.2 L17,14.9 L12.5,12.2 Z");

        private static Geometry Parse(string data)
        {
            // Invariant-culture parsing reads decimals such as 7.8 with a dot on every device
            // locale. The cast relies on the converter returning a Geometry for path data.
            return (Geometry)new PathGeometryConverter().ConvertFromInvariantString(data);
        }
    }
}
