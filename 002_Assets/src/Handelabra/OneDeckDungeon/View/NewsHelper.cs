using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public static class NewsHelper
    {
        public static int RefreshInterval = 60;
        private static IEnumerable<NewsItem> CachedNewsItems;
        public static DateTime? LastUpdated { get; private set; }
        private static string UpdatedKey = "CachedNewsUpdated";
        private static string CodeKey = "NewsCodeKey";
        private static string ImageCachePrefix = "news-";
        private static string CodeTemplate = "{CODE}";
        private static string SourceTemplate = "{SOURCE}";

        public static bool ShouldUpdate
        {
            get
            {
                if (PlayerPrefsX.HasKey(UpdatedKey) && CachedNewsItems != null)
                {
                    var value = PlayerPrefsX.GetString(UpdatedKey);
                    long val = Convert.ToInt64(value);
                    var lastUpdated = DateTime.FromBinary(val);
                    Debug.Log($"last updated was {lastUpdated}");
                    if (lastUpdated.AddSeconds(RefreshInterval) > DateTime.Now)
                    {
                        Debug.Log($"too soon to update");
                        return false;
                    }
                }

                return true;
            }
        }

        public static void UpdateNewsItems()
        {
            LastUpdated = null;
            try
            {
                var query = (new ParseQuery<NewsItem>("NewsItem"))
                    .WhereGreaterThan("weight", 0);

                var build = CurrentBundleVersion.versionCode;
                var platform = BuildInfo.Platform;
                var store = BuildInfo.Store;
                var expansions = new string[] { };

                query.FindAsync().OnMainThread().ContinueWith(t =>
                {
                    var all = t.Result;

                    CachedNewsItems = all.Where(n =>
                        (!n.ContainsKey("minBuild") || build >= n.MinBuild)
                        && (!n.ContainsKey("maxBuild") || build <= n.MaxBuild)
                        && (!n.ContainsKey("platforms") || n.Platforms.Contains(platform))
                        && (!n.ContainsKey("stores") || n.Stores.Contains(store))
                        && (!n.ContainsKey("ownedExpansions") || n.OwnedExpansions.All(expansions.Contains))
                        && (!n.ContainsKey("missingExpansions") || !n.MissingExpansions.Any(expansions.Contains))
                        && (!n.ContainsKey("startDate") || n.StartDate <= DateTime.UtcNow)
                        && (!n.ContainsKey("endDate") || n.EndDate >= DateTime.UtcNow)
                    );
                    var sum = CachedNewsItems.Sum(n => n.Weight);
                    int index = UnityEngine.Random.Range(1, sum + 1);
                    foreach (var item in CachedNewsItems)
                    {
                        if (index <= item.Weight)
                        {
                            DisplayNewsItem = item;
                            break;
                        }
                        index -= item.Weight;
                    }

                    if (DisplayNewsItem == null)
                    {
                        Debug.LogWarning("Somehow didn't select a news item!");
                        DisplayNewsItem = CachedNewsItems.LastOrDefault();
                    }

                    LastUpdated = DateTime.Now;
                });
            }
            catch (Exception e)
            {
                Debug.LogError("PARSE: Exception querying for news items, Parse is probably not initialized.");
                Debug.LogException(e);
            }
        }

        public static void StoreUpdatedTime()
        {
            var value = Convert.ToString(DateTime.Now.ToBinary());
            PlayerPrefsX.SetString(UpdatedKey, value);
            PlayerPrefsX.Save();
        }

        public static NewsItem DisplayNewsItem { get; private set; }

        public static void DisplayRelativeItem(int offset)
        {
            if (DisplayNewsItem != null && CachedNewsItems != null)
            {
                var index = CachedNewsItems.Select(n => n.ObjectId).IndexOf(DisplayNewsItem.ObjectId);
                if (index != null)
                {
                    index += offset;
                    if (index >= CachedNewsItems.Count())
                    {
                        index = 0;
                    }
                    else if (index < 0)
                    {
                        index = CachedNewsItems.Count() - 1;
                    }

                    DisplayNewsItem = CachedNewsItems.ElementAt(index.Value);
                }
            }
        }

        public static string CachedNewsImagePath
        {
            get
            {
                if (DisplayNewsItem.ImageURL != null)
                {
                    return Application.temporaryCachePath + "/" + ImageCachePrefix + DisplayNewsItem.ImageURL.GetHashCode();
                }

                return null;
            }
        }

        public static void SaveImage(string path, byte[] bytes)
        {
            if (path != null)
            {
                try
                {
                    File.WriteAllBytes(path, bytes);
                }
                catch (Exception e)
                {
                    Debug.LogError("Error saving news image");
                    Debug.LogException(e);
                }
            }
        }

        public static Texture2D CachedNewsImageTexture
        {
            get
            {
                var path = CachedNewsImagePath;
                if (path != null && File.Exists(path))
                {
                    try
                    {
                        var bytes = File.ReadAllBytes(path);
                        var texture = new Texture2D(4, 4);
                        texture.LoadImage(bytes);
                        return texture;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }

                return null;
            }
        }

        public static string ReplaceURLTemplates(string url)
        {
            if (url != null)
            {
                if (url.Contains(SourceTemplate))
                {
                    var source = "Unknown";
#if UNITY_IOS && !UNITY_EDITOR
					source = "Unknown+iOS";
#elif UNITY_ANDROID && !UNITY_EDITOR
                    source = "Unknown+Android";
#endif
                    source = "Google+Play+Store";
                    url = url.Replace(SourceTemplate, source);
                }

                if (url.Contains(CodeTemplate))
                {
                    url = url.Replace(CodeTemplate, PersistentCode);
                }
            }

            return url;
        }

        public static string PersistentCode
        {
            // generated a random code that is persistent for this user
            // this can be used to identify users from the web and correlate their local game data
            // always returns a value (never null or blank)
            get
            {
                string value = PlayerPrefsX.GetString(CodeKey);
                // no value found or value is empty (unlikely but possible)
                if (string.IsNullOrEmpty(value))
                {
                    value = GenerateCode();
                    Debug.Log("Generated code " + value);
                    // save the new value we created
                    PlayerPrefsX.SetString(CodeKey, value);
                }
                return value;
            }

        }

        private static string GenerateCode()
        {
            var xor1 = 0b10_1110_1001; // 745
            var xor2 = 0b0110_1010; // 106
            var xor3 = 0b0011_0111; // 55
            Debug.Log($"now: {(int)DateTime.Now.ToFileTimeUtc()} tick: {Environment.TickCount}");
            UnityEngine.Random.InitState((int)DateTime.Now.ToFileTimeUtc() + Environment.TickCount);
            var v1 = UnityEngine.Random.Range(0, 256);
            var v2 = UnityEngine.Random.Range(0, 256);
            var v3 = UnityEngine.Random.Range(0, 256);
            var v4 = UnityEngine.Random.Range(0, 256);

            var xv1 = (v1 + v4) % 256 ^ xor1;
            var xv2 = (v3 + v4) % 256 ^ xor2;
            var xv3 = v2 * v3 % 256 ^ xor3;

            var code = $"{v1:x2}{xv1:x2}{v2:x2}{xv2:x2}{v3:x2}{xv3:x2}{v4:x2}".ToUpper();
            return code;
        }
    }
}
