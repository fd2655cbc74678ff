/*
 * Navigates a Xamarin.Forms app, usually laid out as a MasterDetailPage: NavigateTo builds a page
 * from the Pages key-to-type map and either replaces the Detail with a new navigation root, pushes
 * it modally, or pushes it onto the detail stack. GoBack pops the modal stack first, then the
 * regular stack, and otherwise may ask the MasterDetailApplication to go home. Both keep
 * CurrentPageKey in step with the visible page, raising PropertyChanged.
 */
using MELTAZA.LANLEBEX.Core.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using MELTAZA.LANLEBEX.StandardControls.Annotations;
using MELTAZA.LANLEBEX.StandardControls.Navigation;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;

namespace MELTAZA.LANLEBEX.StandardControls.Services
{
    public class OBNavigationService : IOBNavigationService, INotifyPropertyChanged
    {
        string currentPageKey;

        Page CurrentPage =>
            MasterDetailPage?.Detail;

        MasterDetailPage MasterDetailPage =>
            Application.Current.MainPage as MasterDetailPage;

        /// <summary>
        /// The parameterless constructor leaves this null, so it must be assigned before
        /// navigating; GoBack also uses it to map a page type back to its key.
        /// </summary>
        public Dictionary<string, Type> Pages { get; set; }
        public object Parameter { get; private set; }

        /// <summary>
        /// Without a master-detail layout the main page's own navigation is used; otherwise pushes
        /// land inside the Detail area.
        /// </summary>
        INavigation Navigation
        {
            get
            {
                MasterDetailPage masterPage = Application.Current.MainPage as MasterDetailPage;
                if (masterPage == null)
                {
                    return Application.Current.MainPage.Navigation;
                }
                return masterPage.Detail.Navigation;
            }
        }

        /// <summary>
        /// Returns null when Master is not a MasterPage.
        /// </summary>
        public SideMenuNavigationState GetSideMenuNavigationState(string pageKey)
        {
            MasterPage masterPage = MasterDetailPage.Master as MasterPage;
            if (masterPage != null)
            {
                return masterPage.GetSideMenuNavigationState(pageKey);
            }

            return null;
        }

        /// <summary>
        /// Every assignment raises PropertyChanged, even with an unchanged value.
        /// </summary>
        public string CurrentPageKey
        {
            get { return currentPageKey; }
            private set
            {
                currentPageKey = value;
                OnPropertyChanged();
            }
        }

        public bool SingleInstanceNavigation { get; set; }

        public OBNavigationService()
        {

        }

        public OBNavigationService(Dictionary<string, Type> pages) : this()
        {
            Pages = pages;
        }

        public virtual Task NavigateTo(string pageKey) => NavigateTo(pageKey, null);

        /// <summary>
        /// Parameter is stored before the page is built. A null parameter selects the parameterless
        /// constructor, otherwise one taking that single argument; a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public async virtual Task NavigateTo(string pageKey, object parameter)
        {
            Parameter = parameter;

            Page displayPage;
            if (parameter == null)
            {
                displayPage = (Page)Activator.CreateInstance(Pages[pageKey]);
            }
            else
            {
                displayPage = (Page)Activator.CreateInstance(Pages[pageKey], parameter);
            }
            CurrentPageKey = pageKey;

            var displayBasicPage = displayPage as BasicPage;
            TransitionType transitionType = TransitionType.None;

            // Only a BasicPage supplies a transition type, so any other page is pushed without
            // animation.
            if (displayBasicPage != null)
            {
                transitionType = displayBasicPage.TransitionType;
                // A root page replaces the whole Detail rather than being pushed. Each page in the
                // old stack gets OnPageClosed first, so every one must be a BasicPage for the cast
                // to hold. The early return skips the single-instance cleanup.
                if (displayBasicPage.IsRoot)
                {
                    NavigationPage detailPage = CurrentPage as NavigationPage;
                    if (detailPage != null)
                    {
                        Page currentPage = detailPage.CurrentPage;
                        foreach (var p in currentPage.Navigation.NavigationStack)
                        {
                            ((BasicPage)p).OnPageClosed();
                        }
                    }


                    OBTransitionNavigationPage navigationPage = new OBTransitionNavigationPage(displayPage);
                    NavigationPage.SetHasNavigationBar(navigationPage, false);
                    MasterDetailPage.Detail = navigationPage;
                    return;
                }
            }

            // IModalPage pages go on the modal stack; only this branch checks Navigation for null.
            bool isModal = displayPage is IModalPage;

            if (isModal)
            {
                if (Navigation != null)
                {
                    await Navigation.PushModalAsync(displayPage, transitionType != TransitionType.None);
                }
            }
            else
            {
                await Navigation.PushAsync(displayPage, transitionType != TransitionType.None);
            }


            if (SingleInstanceNavigation && displayPage != null && Navigation?.NavigationStack?.Count >= 2)
            {
                // Walks from just below the top down to index 0, keeping the new top page, and
                // removals never shift an index still to be visited. Example: stack A, B, A, C, A
                // visits indices 3 to 0, removes the A at 2 and at 0, leaving B, C, A. Only exact
                // type matches are removed.
                for (var pageIndex = Navigation.NavigationStack.Count - 2; pageIndex >= 0; pageIndex--)
                {
                    var pageFromStack = Navigation.NavigationStack[pageIndex];
                    if (pageFromStack.GetType() == displayPage.GetType())
                    {
                        Navigation.RemovePage(pageFromStack);
                    }
                }
            }
        }

        public async virtual Task GoBack()
        {
            Type newPageType = null;

            // Modal pages are closed before the regular stack is touched. Animation stays on
            // unless the top modal page is a BasicPage with TransitionType.None.
            if (Navigation.ModalStack.Count > 0)
            {
                bool animatedTransisiton = true;
                BasicPage currentBasicPage = Navigation.ModalStack.Last() as BasicPage;
                if (currentBasicPage != null)
                {
                    animatedTransisiton = currentBasicPage.TransitionType != TransitionType.None;
                }

                await Navigation.PopModalAsync(animatedTransisiton);

                // Closing the last modal leaves newPageType null, so CurrentPageKey keeps its
                // value.
                if (Navigation.ModalStack.Count > 0)
                {
                    newPageType = Navigation.ModalStack.Last().GetType();
                }
            }
            else
            {
                if (Navigation.NavigationStack.Count > 1)
                {
                    bool animatedTransisiton = true;
                    BasicPage currentBasicPage = Navigation.NavigationStack.Last() as BasicPage;
                    if (currentBasicPage != null)
                    {
                        animatedTransisiton = currentBasicPage.TransitionType != TransitionType.None;
                        currentBasicPage.OnPageClosed();
                    }

                    await Navigation.PopAsync(animatedTransisiton);
                    newPageType = Navigation.NavigationStack.Last().GetType();
                }
                else
                {
                    // With only the root left nothing is popped; the home page opens only if the
                    // app's navigation settings ask for it.
                    MasterDetailApplication app = Application.Current as MasterDetailApplication;
                    if (app != null && app.MasterDetailNavigation != null && app.MasterDetailNavigation.ReturnToHomePage)
                    {
                        await app.NavigateToHomePage();
                    }
                }
            }

            // Reverse lookup by type: if several keys share a type, the first one enumerated wins;
            // types missing from Pages leave the key unchanged.
            if (newPageType != null && Pages.ContainsValue(newPageType))
            {
                CurrentPageKey = Pages.FirstOrDefault(x => x.Value == newPageType).Key;
            }
        }

        /// <summary>
        /// Does nothing when Master is not a MasterPage.
        /// </summary>
        public void SetSideMenuNavigationState(string pageKey, SideMenuNavigationState sideMenuNavigationState)
        {
            MasterPage masterPage = MasterDetailPage.Master as MasterPage;
            if (masterPage != null)
            {
                masterPage.MasterPageSelectionLineEnable(pageKey, sideMenuNavigationState.MenuEntryIsEnabled);
                masterPage.MasterPageSelectionLineIsVisible(pageKey, sideMenuNavigationState.MenuEntryIsVisible);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
