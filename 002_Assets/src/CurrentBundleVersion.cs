/// <summary>
/// Holds the app's bundle identifier, version string and integer version code as static constants.
/// </summary>
public class CurrentBundleVersion
{
    public static readonly string bundleIdentifier = "com.handelabra.OneDeckDungeon";
    public static readonly string version = "1.3.1";
    public static readonly int versionCode = 142;
}
