/*
 * Describes the running build from Unity's runtime values and CurrentBundleVersion. It covers the
 * version and version code, the platform name, and a store name inferred from the platform alone.
 * GetSystemInformationText joins these into a multi-line report, and the caller chooses whether
 * the operating system line is included.
 */
using System;
using System.Text;
using UnityEngine;

namespace Handelabra
{
    /// <summary>
    /// What this build is and where it runs: version, platform and store, as shown to players and sent with feedback.
    /// </summary>
    public static class BuildInfo
    {
        public static string VersionString
        {
            // For example, version 1.2 with code 34 gives "1.2 (34)".
            get { return string.Format("{0} ({1})", CurrentBundleVersion.version, CurrentBundleVersion.versionCode); }
        }

        public static string Platform
        {
            get { return Application.platform.ToString(); }
        }

        public static string Store
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return "AppStore";
                    case RuntimePlatform.Android:
                        return "GooglePlay";
                    case RuntimePlatform.Switch:
                        return "Nintendo";
                    // Every platform not listed above, such as desktop players or the editor,
                    // reports Steam.
                    default:
                        return "Steam";
                }
            }
        }

        /// <summary>
        /// Each part goes on its own line followed by the environment's newline, and the language
        /// line is always last.
        /// </summary>
        public static string GetSystemInformationText(bool includeOperatingSystem)
        {
            var text = new StringBuilder();
            text.AppendLine(Application.productName + " " + VersionString);
            text.AppendLine("Platform: " + Platform + ", store: " + Store);
            if (includeOperatingSystem)
            {
                text.AppendLine("Operating system: " + Environment.OSVersion);
            }
            text.AppendLine("Language: " + Application.systemLanguage);
            return text.ToString();
        }
    }
}
