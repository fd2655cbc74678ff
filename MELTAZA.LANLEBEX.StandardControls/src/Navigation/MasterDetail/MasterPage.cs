/*
 * Builds the side menu from a MasterDetailNavigation: an optional fixed home button, followed by a
 * scrollable list in which each section gets an optional bold title, one selection line per page
 * and a divider. The constructor records every line, title and per-section view list, so the
 * application can later enable, show or hide them by page key or section identifier. A tapped line
 * disables all lines, awaits the application's NavigateTo, restores the earlier enabled states and
 * may then close the menu. On iOS, scroll-start events from the list are relayed to each line's
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.Extensions;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    public class MasterPage : ContentPageExtension, IOBScrollViewEvents
    {
        /// <summary>
        /// Null when HomePageKey is empty, because the button is only created otherwise.
        /// </summary>
        private OBTextButton HomeButton { get; }

        public List<Label> SectionLabels { get; }
        public List<MasterPageSelectionLineView> SelectionLines { get; }

        //maps each section identifier to the corresponding view elements (i.e. the section title and the containing lines)
        public Dictionary<string, List<View>> SectionElementList { get; }

        /// <summary>
        /// Used to navigate and to read the menu settings when deciding whether to close the menu.
        /// </summary>
        private readonly MasterDetailApplication masterDetailApplication;

        public void MasterPageSelectionLineEnable(string pageKey, bool enabled)
        {
            // An unknown or null key makes this a no-op, unlike MasterPageSectionIsVisible, which
            // throws.
            MasterPageSelectionLineView line = MasterPageSelectionLineGet(pageKey);
            if (line != null)
            {
                line.LineIsEnabled = enabled;
            }
        }

        public void MasterPageSelectionLineIsVisible(string pageKey, bool isVisible)
        {
            MasterPageSelectionLineView line = MasterPageSelectionLineGet(pageKey);
            if (line != null)
            {
                line.LineIsVisible = isVisible;
            }
        }

        public void MasterPageSectionIsVisible(string sectionIdentifier, bool isVisible)
        {
            // Keys are the NavigationSection.Identifier values added in the constructor.
            if (!SectionElementList.ContainsKey(sectionIdentifier))
                throw new Exception("StandardControls:MasterPage - Section name was not found in MasterPageSectionIsVisible");
            foreach (View sectionElement in SectionElementList[sectionIdentifier])
            {
                if (sectionElement != null)
                {
                    sectionElement.IsVisible = isVisible;
                }
            }
        }

        /// <summary>
        /// Applies to every line in every section, overwriting any earlier per-line setting.
        /// </summary>
        public void MasterPageSelectionLinesEnable(bool enable)
        {
            foreach (MasterPageSelectionLineView line in SelectionLines)
            {
                line.LineIsEnabled = enable;
            }
        }

        public SideMenuNavigationState GetSideMenuNavigationState(string pageKey)
        {
            // Expects pageKey to match a line, because the lookup result is used below without a
            // null check.
            MasterPageSelectionLineView masterPageSelectionLineView = MasterPageSelectionLineGet(pageKey);
            SideMenuNavigationState sideMenuNavigationState = new SideMenuNavigationState();
            sideMenuNavigationState.MenuEntryIsVisible = masterPageSelectionLineView.LineIsVisible;
            sideMenuNavigationState.MenuEntryIsEnabled = masterPageSelectionLineView.LineIsEnabled;

            return sideMenuNavigationState;
        }

        public MasterPage(MasterDetailNavigation navigation, MasterDetailApplication parentApplication)
        {
            // Called with false here; SetTitleBarHiddenOnMasterPage calls it again with the
            // caller's flag.
            CalculateiOSTopPadding(false);
            SectionLabels = new List<Label>();
            SelectionLines = new List<MasterPageSelectionLineView>();
            SectionElementList = new Dictionary<string, List<View>>();

            masterDetailApplication = parentApplication;
            Title = "Title";
            BackgroundColor = OBCorporateStandards.OboWhite;

            //the actual master page content is scrollable, but the header is not
            StackLayout externalLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical,
                Spacing = 0, Padding = 0
            };

            // The home button and its divider sit in externalLayout above the scroll view, so they
            // stay in place while the list scrolls.
            if (!string.IsNullOrEmpty(navigation.HomePageKey))
            {
                HomeButton = new OBTextButton
                {
                    ColorStyle = OBColor.Green, FontStyle = OBTextButton.ObTextButtonFontStyle.Georgia, FontSize = 20,
                    HeightRequest = 43, FontAttributes = FontAttributes.None, TextAlignment = OBTextAlignment.Left,
                    Text = navigation.HomePageMenuTitle,
                    AutomationId = "NavigationHome"
                };
                HomeButton.Clicked += homePageButton_Click;

                //wrapping the home button with a stackLayout as left padding does not work for the reason unknown
                StackLayout buttonStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal, Padding = new Thickness(20, 0, 0, 0)
                };
                buttonStackLayout.Children.Add(HomeButton);

                externalLayout.Children.Add(buttonStackLayout);
                // One-unit-high rule spanning the full width under the home button.
                externalLayout.Children.Add(new BoxView
                {
                    HeightRequest = 1, HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                    Color = OBCorporateStandards.OboGreyBrown20
                });
            }

            // Holds every section title, line and divider directly, in menu order.
            StackLayout internalLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical, Spacing = 0,
                Padding = new Thickness(10, 0, 10, 0)
            };

            // Its 10-unit side padding adds to internalLayout's, so items are inset 20 units from
            // each edge.
            OBScrollView scrollableContent = new OBScrollView
            {
                Orientation = ScrollOrientation.Vertical, VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(10, 0, 10, 0), Content = internalLayout
            };
            externalLayout.Children.Add(scrollableContent);

            foreach (NavigationSection section in navigation.NavigationSections)
            {
                // Collects the views that MasterPageSectionIsVisible toggles together. The lines
                // go straight into internalLayout rather than into sectionLayout, so each one must
                // be listed here.
                List<View> sectionElements = new List<View>();
                StackLayout sectionLayout = new StackLayout {Padding = new Thickness(0, 10, 0, 0)};

                // Without a name the section gets no title, and sectionLayout is never added to
                // the menu.
                if (!string.IsNullOrEmpty(section.Name))
                {
                    Label label = new Label
                    {
                        Text = section.Name, FontSize = 20, FontFamily = "Arial Bold", FontAttributes = FontAttributes.Bold,
                        TextColor = OBCorporateStandards.GetColorByObColor(OBColor.Blue), HeightRequest = 40,
                        HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true)
                    };

                    sectionLayout.Children.Add(label);
                    internalLayout.Children.Add(sectionLayout);
                    SectionLabels.Add(label);
                    sectionElements.Add(sectionLayout);
                }

                foreach (NavigationSectionPage page in section.Pages)
                {
                    MasterPageSelectionLineView selectionLine = new MasterPageSelectionLineView();
                    selectionLine.Title = page.Name;
                    selectionLine.PageKey = page.PageKey;
                    // Parameter is passed unchanged to NavigateTo when the line is tapped.
                    selectionLine.Parameter = page.Parameter;
                    //We need to reference the parent line from every everything within the selectionline as we want every touch to activate the line
                    selectionLine.Button.Tag = selectionLine;
                    selectionLine.SelectionLineTapped += View_SelectionLineTapped;
                    // For example, page key "Settings" gives "Navigation_Settings".
                    selectionLine.AutomationId = "Navigation_" + page.PageKey;

                    SelectionLines.Add(selectionLine);
                    internalLayout.Children.Add(selectionLine);
                    sectionElements.Add(selectionLine);
                }


                BoxView dividerLine = new BoxView
                {
                    HeightRequest = 1, HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                    Color = OBCorporateStandards.OboGreyBrown20, Margin = new Thickness(0, 12, 0, 0)
                };
                internalLayout.Children.Add(dividerLine);
                sectionElements.Add(dividerLine);

                // Dictionary.Add throws for a duplicate or null Identifier, so each section needs
                // a distinct, non-null one.
                SectionElementList.Add(section.Identifier, sectionElements);
            }

            // Despite its name this is a vertical rule, one unit wide, placed to the right of the
            // menu inside the horizontal outerContainer.
            BoxView topDividerLine = new BoxView
            {
                WidthRequest = 1, VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                Color = OBCorporateStandards.OboGreyBrown20
            };

            //the views in the outer Stacklayout contain the complete content
            StackLayout outerContainer = new StackLayout
            {
                Children = {externalLayout}, HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Spacing = 0,
                Padding = 0
            };
            // The rule is left out only when the platform is iOS and the idiom is Desktop at the
            // same time.
            if (Device.RuntimePlatform != Device.iOS || Device.Idiom != TargetIdiom.Desktop)
            {
                outerContainer.Children.Add(topDividerLine);
            }

            Content = outerContainer;

            // Registering this page makes ScrollingStarted and ScrollingStopped run when the list
            // scrolls.
            scrollableContent.ParentScrollEventListener = this;
        }

        //implement functionality of interface IOBScrollViewEvents as forwarding events is not possible on iOS
        public void ScrollingStarted()
        {
            // Only iOS relays the event, to each line's button listener; ScrollingStopped relays
            // nothing.
            if (Device.RuntimePlatform == Device.iOS)
            {
                foreach (MasterPageSelectionLineView line in SelectionLines)
                {
                    line.PassFurtherScrollViewEvent_ScrollingStarted();
                }
            }
        }

        public void ScrollingStopped()
        {
        }

        /// <summary>
        /// Linear search returning the first line whose key equals pageKey; lines with a null key
        /// never match, and no match yields null.
        /// </summary>
        private MasterPageSelectionLineView MasterPageSelectionLineGet(string pageKey)
        {
            if (SelectionLines != null)
            {
                foreach (MasterPageSelectionLineView line in SelectionLines)
                {
                    if (line.PageKey != null && line.PageKey == pageKey)
                    {
                        return line;
                    }
                }
            }

            return null;
        }

        private async void View_SelectionLineTapped(object sender, EventArgs e)
        {
            MasterPageSelectionLineView line = sender as MasterPageSelectionLineView;

            // Taps on a disabled line are ignored here as well as in the line view itself.
            if (line != null && line.LineIsEnabled)
            {
                // Snapshot by index. For example, states [true, false, true] are saved, all three
                // lines are set to false so further taps are dropped during navigation, and
                // afterwards they are restored to [true, false, true]. The index pairing holds
                // because SelectionLines is only filled in the constructor.
                bool[] lineWasEnabled = new bool[SelectionLines.Count];
                int idx = 0;

                foreach (MasterPageSelectionLineView view in SelectionLines)
                {
                    lineWasEnabled[idx++] = view.LineIsEnabled;
                    view.LineIsEnabled = false;
                }

                await masterDetailApplication.NavigateTo(line.PageKey, line.Parameter);

                // A call to MasterPageSelectionLineEnable made during the await is overwritten
                // here by the saved state.
                idx = 0;
                foreach (MasterPageSelectionLineView view in SelectionLines)
                {
                    view.LineIsEnabled = lineWasEnabled[idx++];
                }

                // Runs only after navigation has completed.
                HideMenuAfterMenuSelection();
            }
        }

        private void HideMenuAfterMenuSelection()
        {
            // Closes the menu only when HideMenuAfterItemSelection is set; once the app is
            // initialized, MainPage is the shared MasterDetailPage, so that is the page whose menu
            // closes.
            if (masterDetailApplication.MasterDetailNavigation != null &&
                masterDetailApplication.MasterDetailNavigation.HideMenuAfterItemSelection)
            {
                // Dismiss the menu after selecting an item
                MasterDetailPage masterDetailPage = Application.Current.MainPage as MasterDetailPage;
                if (masterDetailPage != null)
                {
                    masterDetailPage.IsPresented = false;
                }
            }
        }

        public void SetTitleBarHiddenOnMasterPage(bool hidden, bool animated = false)
        {
            // Only hidden is used; it recomputes the iOS top padding first set in the constructor.
            CalculateiOSTopPadding(hidden);
        }

        private async void homePageButton_Click(object sender, EventArgs e)
        {
            // Unlike a line tap, the lines stay enabled while navigating home.
            await masterDetailApplication.NavigateToHomePage();

            HideMenuAfterMenuSelection();
        }
    }
}
