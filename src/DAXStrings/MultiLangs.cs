/*
 * Supplies the panel's user-facing text as static read-only properties: each string getter returns
 * a fixed English literal, while CurLang only reports the current UI culture's name and never
 * changes which text is returned.
 */
using System.Globalization;

namespace DAXStrings
{
    /// <summary>
    /// The panel's user-facing strings, in English.
    /// </summary>
    public static class MultiLangs
    {
        /// <summary>
        /// The current UI culture's name, e.g. "en-US".
        /// </summary>
        public static string CurLang { get { return CultureInfo.CurrentUICulture.Name; } }

        /// <summary>
        /// Like every string below it, this getter returns the same literal on each call, whatever
        /// CurLang is.
        /// </summary>
        public static string IDS_MAINWND_TITLE { get { return "Fentetia Audio"; } }
        /// <summary>
        /// These three messages carry no {n} placeholders, so they are used as they stand, with no
        /// string.Format arguments.
        /// </summary>
        public static string IDS_COMPONENTS_CHANGED_MSG { get { return "The audio components have changed. Please restart the application."; } }
        public static string IDS_NO_API_UI_EXIT_MSG { get { return "The audio service is no longer available. The application will close."; } }
        public static string IDS_DEMO_LOCKED_MSG { get { return "This setting is locked in demo mode."; } }

        /// <summary>
        /// {0} is the frequency in Hz, {1} the band and {2} the gain in dB.
        /// </summary>
        public static string IDS_BAND_CONTROL_NAR { get { return "{0} Hz, band {1}, {2} dB"; } }

        /// <summary>
        /// Profile names in the order of ProfileType's members from Dynamic through Voice, then
        /// Personalize at the sixth place, where ProfileType has Adv.
        /// </summary>
        public static string IDS_PROFILE_DYNAMIC { get { return "Dynamic"; } }
        public static string IDS_MOVIE { get { return "Movie"; } }
        public static string IDS_MUSIC { get { return "Music"; } }
        public static string IDS_GAME { get { return "Game"; } }
        public static string IDS_VOICE { get { return "Voice"; } }
        public static string IDS_PROFILE_PERSONALIZE { get { return "Personalize"; } }

        /// <summary>
        /// Descriptions exist for the first five profiles only; Personalize has no IDS_RICHPROFILE_
        /// counterpart.
        /// </summary>
        public static string IDS_RICHPROFILE_DYNAMIC { get { return "Adapts the sound to what is playing."; } }
        public static string IDS_RICHPROFILE_MOVIE { get { return "Clear dialogue and wide surround for films."; } }
        public static string IDS_RICHPROFILE_MUSIC { get { return "Balanced, detailed sound for music."; } }
        public static string IDS_RICHPROFILE_GAME { get { return "Precise placement of sounds for games."; } }
        public static string IDS_RICHPROFILE_VOICE { get { return "Clear speech for calls and podcasts."; } }
    }
}
