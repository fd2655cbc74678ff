/*
 * Models one named group of navigation entries: a display name, a string identifier and an ordered
 * list of NavigationSectionPage items that AddPage appends to.
 */
using System;
using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    public class NavigationSection
    {
        /// <summary>
        /// A fresh GUID string gives each section built this way a distinct identifier.
        /// </summary>
        public NavigationSection(string sectionName)
        {
            Name = sectionName;
            Identifier = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The identifier is stored as given, with no check for null or for uniqueness against
        /// other sections.
        /// </summary>
        public NavigationSection(string sectionName, string identifier)
        {
            Name = sectionName;
            Identifier = identifier;
        }

        public string Identifier { get; set; }

        string name = string.Empty;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        List<NavigationSectionPage> pages = new List<NavigationSectionPage>();
        /// <summary>
        /// The setter replaces the whole list, and AddPage then appends to the new list.
        /// </summary>
        public List<NavigationSectionPage> Pages
        {
            get { return pages; }
            set { pages = value; }
        }

        /// <summary>
        /// Passes null as the parameter. Entries are appended in call order, and duplicate keys are
        /// not checked.
        /// </summary>
        public void AddPage(string pageKey, string navigationTitle)
        {
            this.pages.Add(new NavigationSectionPage(pageKey, navigationTitle, null));
        }

        public void AddPage(string pageKey, string navigationTitle, object parameter)
        {
            this.pages.Add(new NavigationSectionPage(pageKey, navigationTitle, parameter));
        }
    }
}
