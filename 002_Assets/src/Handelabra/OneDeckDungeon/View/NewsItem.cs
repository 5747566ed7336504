/*
 * Wraps a Parse "NewsItem" record. Each property reads one key through BaseParseObject's helpers,
 * and the comment beside each key gives the type stored under it. ParseManager registers this
 * subclass so that queries return it.
 */
using Parse;
using System.Collections;
using System.Collections.Generic;
using System;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Maps this subclass to the "NewsItem" class name on the Parse server.
    /// </summary>
    [ParseClassName("NewsItem")]
    public class NewsItem: BaseParseObject
    {
		/// <summary>
		/// These keys must match the record's column names exactly.
		/// </summary>
		public const string TitleKey = "title";			// string
		public const string DescriptionKey = "description"; // string
		public const string ButtonTitleKey = "buttonTitle"; // string
		public const string ButtonURLKey = "buttonURL"; // string
		public const string ImageKey = "image";			// ParseFile
		public const string WeightKey = "weight";		// integer
		public const string MinBuildKey = "minBuild";		// integer
		public const string MaxBuildKey = "maxBuild";		// integer
		public const string PlatformsKey = "platforms";		// array of strings
		public const string StoresKey = "stores";		// array of strings
		public const string OwnedExpansionsKey = "ownedExpansions";	// array of strings
		public const string MissingExpansionsKey = "missingExpansions";	// array of strings
		public const string StartDateKey = "startDate";		// DateTime UTC 	
		public const string EndDateKey = "endDate";		// DateTime UTC 

		public string Title
		{
			get
			{
				return GetValue<string>(TitleKey);
			}
		}

		public string Description
		{
			get
			{
				return GetValue<string>(DescriptionKey);
			}
		}

		public string ButtonTitle
		{
			get
			{
				return GetValue<string>(ButtonTitleKey);
			}
		}

		public string ButtonURL
		{
			get
			{
				return GetValue<string>(ButtonURLKey);
			}
		}

		public ParseFile Image
		{
			get
			{
				return GetValue<ParseFile>(ImageKey);
			}
		}

		/// <summary>
		/// Returns null when there is no image or the file has no URL, and the absolute URI string
		/// otherwise.
		/// </summary>
		public string ImageURL
		{
			get
			{
				string imageURL = null;
				ParseFile image = Image;
				if (image != null && image.Url != null)
				{
					imageURL = image.Url.AbsoluteUri;
				}
				return imageURL;
			}
		}

		public int Weight
		{
			get
			{
				// Passes 0 as the fallback for a missing weight. MinBuild and MaxBuild do the
				// same.
				return GetValue<int>(WeightKey, 0);
			}
		}

		public int MinBuild
		{
			get
			{
				return GetValue<int>(MinBuildKey, 0);
			}
		}

		public int MaxBuild
		{
			get
			{
				return GetValue<int>(MaxBuildKey, 0);
			}
		}

		public IEnumerable<string> Platforms
		{
			get
			{
				// A missing key gives an empty sequence rather than null, and each element is
				// converted with ToString. The same holds for Stores and both expansion lists.
				return GetStringList(PlatformsKey);
			}
		}

		public IEnumerable<string> Stores
		{
			get
			{
				return GetStringList(StoresKey);
			}
		}

		public IEnumerable<string> OwnedExpansions
		{
			get
			{
				return GetStringList(OwnedExpansionsKey);
			}
		}

		public IEnumerable<string> MissingExpansions
		{
			get
			{
				return GetStringList(MissingExpansionsKey);
			}
		}

		public DateTime? StartDate
		{
			get
			{
				// A nullable type is used so that a missing date can come back as null.
				return GetValue<DateTime?>(StartDateKey);
			}
		}

		public DateTime? EndDate
		{
			get
			{
				return GetValue<DateTime?>(EndDateKey);
			}
		}
    }
}
