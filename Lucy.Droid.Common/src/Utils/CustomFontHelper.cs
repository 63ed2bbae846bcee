/*
 * Turns a font choice into a typeface loaded from the app's assets, reading each style's asset
 * path from a string resource.
 */
using Android.Content;
using Android.Graphics;

namespace Lucy.Droid.Common.Utils
{
    public static class CustomFontHelper
    {
        public static Typeface GetFontFromEnum(Context context, FontType fontType)
        {
            string fontPath;
            switch (fontType)
            {
                case FontType.AsapBold:
                    fontPath = context.Resources.GetString(Resource.String.fontpath_asap_bold);
                    break;
                case FontType.AsapMedium:
                    fontPath = context.Resources.GetString(Resource.String.fontpath_asap_medium);
                    break;
                case FontType.AsapItalic:
                    fontPath = context.Resources.GetString(Resource.String.fontpath_asap_italic);
                    break;
                case FontType.AsapSemiBold:
                    fontPath = context.Resources.GetString(Resource.String.fontpath_asap_semibold);
                    break;
                // AsapRegular, and any integer cast to FontType outside the named values, fall
                // back to the regular font.
                default:
                    fontPath = context.Resources.GetString(Resource.String.fontpath_asap_regular);
                    break;
            }
            // A new Typeface is created from the assets on each call; nothing here caches it.
            return Typeface.CreateFromAsset(context.Assets, fontPath);
        }

        /// <summary>
        /// AsapRegular is 0, so default(FontType) selects the regular font.
        /// </summary>
        public enum FontType
        {
            AsapRegular,
            AsapBold,
            AsapMedium,
            AsapItalic,
            AsapSemiBold
        }
    }
}
