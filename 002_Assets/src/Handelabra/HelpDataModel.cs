/*
 * Parses help JSON into an ordered list of sections, each holding the pages it keeps, and
 * navigates between them with wrap-around. The constructor walks the top-level "sections" array,
 * and each HelpSection reads its own "pages" array. Each HelpPage keeps a back-reference to its
 * section, which the page-stepping methods use to find its neighbours. Stepping past either end of
 * a section moves into the adjacent section, and stepping past the first or last section wraps to
 * the other end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Boomlagoon.JSON;
using TMPro;

namespace Handelabra
{
    /// <summary>
    /// This class handles parsing all of the information in the help JSON file
    /// and converting it into sections and pages we can easily access and navigate.
    /// </summary>
    public class HelpDataModel
    {
        [NonSerialized]
        private List<HelpSection> _sections = new List<HelpSection> { };

        /// <summary>
        /// Read-only view of the sections in the order they appear in the JSON, which is also the
        /// navigation order.
        /// </summary>
        public IEnumerable<HelpSection> Sections { get { return _sections; } }

        /// <summary>
        /// Create a HelpDataModel from a string containing JSON.
        /// </summary>
        /// <param name="jsonText">A string full of JSON, most likely the contents of a text file</param>
        public HelpDataModel(string jsonText)
        {
            // Any parse error is logged rather than thrown, leaving whatever sections were added
            // before the failure, possibly none.
            try
            {
                var root = JSONObject.Parse(jsonText);

                JSONArray sectionObjects = root.GetArray("sections");
                foreach (JSONValue sectionJson in sectionObjects)
                {
                    HelpSection helpSection = new HelpSection(sectionJson.Obj);
                    _sections.Add(helpSection);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        public HelpPage FindNextPage(HelpPage page)
        {
            // Position of the page in its own section; the nullable result is unwrapped directly,
            // so the page is expected to be in Section.Pages.
            int currIndex = page.Section.Pages.IndexOf(page).Value;
            // On the last page, moves to the first page of the following section, wrapping from
            // the last section to the first; that section needs at least one page for First to
            // succeed.
            if (currIndex == page.Section.Pages.Count() - 1)
            {
                var nextSection = FindNextSection(page.Section);
                return nextSection.Pages.First();
            }
            return page.Section.Pages.ElementAt(currIndex + 1);
        }

        public HelpPage FindPreviousPage(HelpPage page)
        {
            int currIndex = page.Section.Pages.IndexOf(page).Value;
            // On the first page, moves to the last page of the preceding section, wrapping from
            // the first section to the last.
            if (currIndex == 0)
            {
                var prevSection = FindPreviousSection(page.Section);
                return prevSection.Pages.Last();
            }
            return page.Section.Pages.ElementAt(currIndex - 1);
        }

        public HelpSection FindNextSection(HelpSection section)
        {
            int nextIndex = _sections.IndexOf(section) + 1;
            // Wraps past the end: with three sections, the one at index 2 gives nextIndex 3, which
            // resets to 0.
            if (nextIndex >= _sections.Count)
            {
                nextIndex = 0;
            }
            return _sections.ElementAt(nextIndex);
        }

        public HelpSection FindPreviousSection(HelpSection section)
        {
            int prevIndex = _sections.IndexOf(section) - 1;
            // Wraps before the start: with three sections, index 0 gives -1, which becomes 2.
            if (prevIndex < 0)
            {
                prevIndex = _sections.Count - 1;
            }
            return _sections.ElementAt(prevIndex);
        }
    }

    public class HelpSection
    {
        private List<HelpPage> _pages = new List<HelpPage> { };

        public string Identifier { get; private set; }

        public string Title { get; private set; }

        public IEnumerable<HelpPage> Pages { get { return _pages; } }

        public HelpSection(JSONObject jsonObject)
        {
            Identifier = jsonObject.GetString("id");
            Title = jsonObject.GetString("title");

            JSONArray pageObjects = jsonObject.GetArray("pages");
            foreach (JSONValue pageJson in pageObjects)
            {
                var standalone = true;
                // Pages whose standaloneOnly flag is true are skipped; a missing flag or false
                // keeps the page.
                if (pageJson.Obj.ContainsKey("standaloneOnly") && pageJson.Obj.GetBoolean("standaloneOnly"))
                {
                    standalone = false;
                }

                if (standalone)
                {
                    HelpPage helpPage = new HelpPage(pageJson.Obj, this);
                    _pages.Add(helpPage);
                }
            }
        }
    }

    public class HelpPage
    {
        public string Identifier { get; private set; }

        public string Title { get; private set; }

        public HelpSection Section { get; private set; }

        public int AtlasIndex { get; private set; }

        public HelpPage(JSONObject jsonObject, HelpSection section)
        {
            Identifier = jsonObject.GetString("id");
            Title = jsonObject.GetString("title");

            Section = section;

            // The JSON number is cast to int, so any fractional part is dropped.
            AtlasIndex = (int)jsonObject.GetNumber("atlas");
        }
    }
}
