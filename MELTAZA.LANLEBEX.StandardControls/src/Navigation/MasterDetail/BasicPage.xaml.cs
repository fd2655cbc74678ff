/*
 * A Xamarin.Forms content page that lays out its content in a grid with four rows: navigation bar,
 * info bar, main content and status bar. A popup layout for dialogs and a busy overlay sit on top
 * of that grid. Navigation bar events either go to the MasterDetailApplication's navigation
 * service or open and close the master/detail menu. Each dialog method runs on the main thread,
 * turns off menu sliding while its popup is open, and returns a task that completes when the
 * dialog reports a result; menu sliding is then restored to its earlier value. Info bar settings
 * are kept in fields and copied into new InfoBarMaster/InfoBarDetail views each time InfoBarShow
 * is turned on, so they hold even while no bar exists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs.SelectionDialog;
using MELTAZA.LANLEBEX.StandardControls.Extensions;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail.InfoBar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    public partial class BasicPage : ContentPageExtension
    {
        //--------------------- Private Members ------------------------
        private bool disableMenuSliding = false;
        /// <summary>
        /// Height in device units given to grid row 3 when a non-null status bar view is set.
        /// </summary>
        private const int STATUS_BAR_HEIGHT = 33;
        /// <summary>
        /// Height given to grid row 1 while the info bar is shown; hiding the bar sets the row back
        /// to 0.
        /// </summary>
        private const int INFO_BAR_HEIGHT = 40;
        /// <summary>
        /// Last dialog shown by ShowCustomDialog or ShowDialog; while a popup is active,
        /// OnBackButtonPressed sends it a Cancel result.
        /// </summary>
        private IOBDialog dialog = null;
        /// <summary>
        /// Replaced on every ShowDialog call, so CloseDialog can only reach the most recently shown
        /// light dialog.
        /// </summary>
        private CancellationTokenSource showDialogCancellationTokenSource = null;
        /// <summary>
        /// Backing value for BusyIndicationInternal, which compares against it so the overlay views
        /// change only when the busy state really changes.
        /// </summary>
        private bool isBusy = false;
        private bool onBusyShowButton = false;

        /// <summary>
        /// The mInfoBar* fields hold info bar settings whether or not the bar exists; setters write
        /// here and forward to the live views if present, and InfoBarShow copies them into newly
        /// built views.
        /// </summary>
        private bool mInfoBarShow = false;
        private bool mInfoBarDetailShow = false;
        private bool mInfoBarDetailIsAllowed = false;
        private ICommand mInfoBarDetailButtonClickCommand = null;
        /// <summary>
        /// Non-null only while InfoBarShow is true; it is created and discarded by that setter.
        /// </summary>
        private InfoBarMaster obInfoBarMaster = null;
        ImageSource mInfoBarNavigationImageCollapse;
        ImageSource mInfoBarNavigationImageExpand;
        private ImageSource mInfoBarImage = null;
        /// <summary>
        /// Same lifetime as obInfoBarMaster; while it exists it is the child of slInfoBarDetail.
        /// </summary>
        private InfoBarDetail obInfoBarDetail = null;

        public NavigationBar NavigationBar
        {
            get => navigationBar;
            set => navigationBar = value;
        }

        /// <summary>
        /// Hiding collapses grid row 0 to zero height; showing restores a fixed height of 44
        /// instead of the value set in XAML.
        /// </summary>
        private bool hideNavigationBar = false;
        public bool HideNavigationBar
        {
            get {return hideNavigationBar;}
            set
            {
                hideNavigationBar = value;
                if (value)
                {
                    // Setting the row height as well as visibility makes the rows below move up
                    // instead of leaving an empty band.
                    basicGrid.RowDefinitions[0].Height = 0;
                    navigationBar.IsVisible = false;
                }
                else
                {
                    basicGrid.RowDefinitions[0].Height = 44;
                    navigationBar.IsVisible = true;
                }
            }           
        }

        /// <summary>
        /// True only when the navigation service maps the home page key to this page's runtime
        /// type. False when the app is not a MasterDetailApplication or navigation is not
        /// initialized.
        /// </summary>
        public bool IsHomePage
        {
            get
            {
                MasterDetailApplication app = Application.Current as MasterDetailApplication;
                if (app == null || app.MasterDetailNavigation == null || app?.NavigationService == null) 
                    return false;
                return (app.NavigationService.Pages[app.MasterDetailNavigation.HomePageKey] == GetType());
            }
        }

        public TransitionType TransitionType { get; set; } = TransitionType.None;

        /// <summary>
        /// Setting IsRoot runs InitializeNavigationBar again so the back button matches the new
        /// value.
        /// </summary>
        private bool isRoot = false;
        public bool IsRoot
        {
            get
            {
                return isRoot;
            }
            set
            {
                isRoot = value;
                InitializeNavigationBar();
            }
        }

        /// <summary>
        /// True while popupLayout shows any of the dialogs, selection dialogs included.
        /// </summary>
        public bool IsDialogActive
        {
            get
            {
                return popupLayout.IsPopupActive;
            }
        }

        private OBSelectionDialog selectionDialog = null;

        /// <summary>
        /// Replacing the content removes the old view from the grid and places the new one in row
        /// 2, between the info bar row and the status bar row.
        /// </summary>
        public ContentView MainContentView
        {
            get { return mainContentView; }
            set
            {
                basicGrid.Children.Remove(mainContentView);
                mainContentView = value;
                basicGrid.Children.Add(mainContentView);
                Grid.SetRow(mainContentView, 2);
            }
        }
        
        /// <summary>
        /// Read only in InitializeNavigationBar, which runs in the constructor and on each IsRoot
        /// assignment; a later change is applied only at the next IsRoot assignment.
        /// </summary>
        public bool ShowTitleInNavigationBar { get; set; }

        /// <summary>
        /// Stores the flag and, when the main page is a MasterDetailPage, turns off its menu swipe
        /// gesture; the dialog methods set this to true while a popup is open and restore it
        /// afterwards.
        /// </summary>
        public bool DisableMenuSliding
        {
            get
            {
                return disableMenuSliding;
            }

            set
            {
                disableMenuSliding = value;
                if (Application.Current.MainPage is MasterDetailPage master)
                {
                    master.IsGestureEnabled = !value;
                }
            }
        }
        /// <summary>
        /// A non-null view replaces the previous one in row 3 and sizes the row to
        /// STATUS_BAR_HEIGHT. Null only collapses the row to zero and leaves the old view in the
        /// grid.
        /// </summary>
        public ContentView StatusBarContentView
        {
            get => statusBarContentView;
            set
            {
                if (value != null)
                {
                    basicGrid.Children.Remove(statusBarContentView);
                    statusBarContentView = value;
                    basicGrid.Children.Add(statusBarContentView);
                    Grid.SetRow(statusBarContentView, 3);
                    basicGrid.RowDefinitions[3].Height = STATUS_BAR_HEIGHT;
                }
                else
                {
                    basicGrid.RowDefinitions[3].Height = 0;
                }
            }
        }

        /// <summary>
        /// Busy overlay options: text, spinner and gray background are on by default, and the
        /// button (onBusyShowButton) is off.
        /// </summary>
        private bool onBusyShowText = true;
        private bool onBusyShowActivityIndication = true;
        private bool onBusyGrayOut = true;
        /// <summary>
        /// Empty defaults, so a newly built info bar shows no text until a message is set.
        /// </summary>
        private string mInfoBarMessage = "";
        private string mInfoBarDetailMessage = "";
        private bool mInfoBarDetailButtonShow = false;
        private string mInfoBarDetailButtonText = "";
        private Color mInfoBarTextColor = Color.Black;
        private Color mInfoBarDetailTextColor = Color.Black;
        private string mInfoBarLabelFontFamily = "Arial Regular";
        private double mInfoBarMasterFontSize = OBCorporateStandards.SubHeadlineFontSize;
        private double mInfoBarDetailFontSize = OBCorporateStandards.DefaultLabelFontSize;

        /// <summary>
        /// InitializeComponent must run first because the padding, event wiring and navigation bar
        /// setup use its XAML elements. The platform navigation bar is hidden because the page
        /// draws its own navigationBar.
        /// </summary>
        public BasicPage()
        {
            InitializeComponent();
            CalculateiOSTopPadding(false);
            NavigationPage.SetHasNavigationBar(this, false);
            //Events
            navigationBar.BackButtonClicked += navigationBar_BackButtonClicked;
            navigationBar.MenuButtonClicked += navigationBar_MenuButtonClicked;
            navigationBar.EvvodorLogoClicked += navigationBar_EvvodorLogoClicked;
            buinButton.Clicked += OnBusyIndicationButtonClicked;

            InitializeNavigationBar();
        }

        /// <summary>
        /// Sets back button visibility. Without home page return, the back button is hidden exactly
        /// on root pages. With it, only the home page hides the button, and any other page keeps
        /// its current setting. Returns early when master/detail navigation is not configured.
        /// </summary>
        private void InitializeNavigationBar()
        {
            MasterDetailApplication app = Application.Current as MasterDetailApplication;
            if (app == null || app.MasterDetailNavigation == null)
                return;
            if (!app.MasterDetailNavigation.ReturnToHomePage)
                navigationBar.HideBackButton = IsRoot;
            else
            {
                if (IsHomePage)
                    navigationBar.HideBackButton = true;
            }
            if (ShowTitleInNavigationBar)
                navigationBar.Title = Title;
        }

        /// <summary>
        /// Passes lifecycle events to the main content's binding context when it implements
        /// IPageLifeCycleListener, then makes the title bar visible again on each appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (MainContentView?.BindingContext is IPageLifeCycleListener listener)
                listener.OnAppearing();
            SetTitleBarHidden(false, false);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (MainContentView?.BindingContext is IPageLifeCycleListener listener)
                listener.OnDisappearing();
        }

        /// <summary>
        /// ChangedSize is called after the base layout so it gets the new page size.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            ChangedSize(width, height);
        }

        /// <summary>
        /// Throws when the app has no navigation service, because back navigation cannot run
        /// without it.
        /// </summary>
        private async void navigationBar_BackButtonClicked(object sender, EventArgs e)
        {
            MasterDetailApplication app = Application.Current as MasterDetailApplication;
            if (app?.NavigationService == null)
                throw new Exception("NavigationService not correctly set. Please call MasterDetailApplication.InitializeMasterDetailNavigation");
            await app.NavigationService.GoBack();        
        }

        /// <summary>
        /// Opens or closes the master menu; does nothing when the main page is not a
        /// MasterDetailPage.
        /// </summary>
        private void navigationBar_MenuButtonClicked(object sender, EventArgs e)
        {
            if (Application.Current.MainPage is MasterDetailPage master)
            {
                master.IsPresented = !master.IsPresented;
            }                 
        }

        /// <summary>
        /// Goes to the home page only when master/detail navigation is configured; otherwise the
        /// tap is ignored.
        /// </summary>
        private async void navigationBar_EvvodorLogoClicked(object sender, EventArgs e)
        {
            MasterDetailApplication app = Application.Current as MasterDetailApplication;
            if (app?.MasterDetailNavigation != null)
            {
                await app.NavigateToHomePage();
            }
        }

        /// <summary>
        /// Hardware back handling. While a popup is open, it sends Canceled to the selection dialog
        /// and Cancel to the last dialog, then returns true so the page stays. Otherwise
        /// OnPageClosed runs before any navigation is decided.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (popupLayout.IsPopupActive)
            {
                selectionDialog?.OnSelectionDialogResultAvailable(new SelectionDialogResult
                    {SelectionResultType = SelectionResultType.Canceled});
                dialog?.OnDialogResultAvailable(DialogResult.Cancel);
                return true;
            }

            OnPageClosed();
            // On Android, when this page is the only one in its navigation stack and home page
            // return is configured, a page that is not home starts going home and returns true so
            // the app is not left. IsHomePage depends only on this page's type, so the second
            // check gives the same answer as the first. In every other case the base handler
            // decides.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (Navigation.NavigationStack.Count <= 1)
                {
                    MasterDetailApplication app = Application.Current as MasterDetailApplication;
                    if (app?.MasterDetailNavigation != null)
                    {
                        if (app.MasterDetailNavigation.ReturnToHomePage && !string.IsNullOrEmpty(app.MasterDetailNavigation.HomePageKey))
                        {
                            if (!IsHomePage)
                            {
                                app.NavigateToHomePage();
                                if (!string.IsNullOrEmpty(app.MasterDetailNavigation.HomePageKey))
                                {
                                    if (!IsHomePage)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }   
                    }
                    
                }
            }
            return base.OnBackButtonPressed();   
        }

        /// <summary>
        /// Called from OnBackButtonPressed when no popup is active; an override can release page
        /// resources there.
        /// </summary>
        [Obsolete("Obsolete, please use IPageLifeCycleListener instead.")]
        public virtual void OnPageClosed()
        {
            //do some shutdown stuff
        }

        /// <summary>
        /// Passes null for parameters, so the dialog type's parameterless constructor is used.
        /// </summary>
        public Task<DialogResult> ShowCustomDialog(Type dialogType) => ShowCustomDialog(dialogType, null);
        /// <summary>
        /// Creates a dialog of the given type on the main thread, shows it full size in the popup,
        /// and returns a task that completes when the dialog raises DialogResultAvailable. An open
        /// info bar detail is hidden first and set to reopen after the popup closes.
        /// </summary>
        public Task<DialogResult> ShowCustomDialog(Type dialogType, object viewModel, params object[] parameters)
        {
            return Device.InvokeOnMainThreadAsync<DialogResult>(() =>
            {
                if (InfoBarDetailShow)
                {
                    InfoBarDetailShow = false;
                    popupLayout.AfterClosingAction = () => Device.BeginInvokeOnMainThread(() => InfoBarDetailShow = true);
                }

                var tcs = new TaskCompletionSource<DialogResult>();

                // The earlier sliding state is captured so the result handler can restore it
                // instead of always turning sliding back on.
                bool oldDisableMenuSliding = DisableMenuSliding;
                DisableMenuSliding = true;

                //Create Instance
                object instance;
                // With no extra arguments, parameters is an empty array, not null, and is passed
                // here; Activator then looks for a constructor with no parameters. Only the
                // one-argument overload takes the other branch.
                if (parameters != null)
                {
                    instance = Activator.CreateInstance(dialogType, parameters);
                }
                else
                {
                    instance = Activator.CreateInstance(dialogType);
                }

                // The type must be a View, so it can be placed in the popup, and an IOBDialog, so
                // it can report a result; otherwise an ArgumentException is thrown.
                if (!(instance is IOBDialog) || !(instance is View))
                {
                    throw new ArgumentException($"The type: {dialogType} needs to implement {nameof(IOBDialog)} and inherit from {nameof(View)}");
                }

                View view = (View)instance;

                if (viewModel != null)
                {
                    view.BindingContext = viewModel;
                }
                IOBDialog obDialogInterface = (IOBDialog)view;

                DialogResultEventHandler eventHandler = null;
                // The handler is declared null first so the lambda can unsubscribe itself. It
                // dismisses the popup, queues restoring menu sliding on the main thread, and
                // completes the task.
                eventHandler = result =>
                {
                    popupLayout.DismissPopup();
                    Device.BeginInvokeOnMainThread(() => DisableMenuSliding = oldDisableMenuSliding);
                    tcs.SetResult(result);
                    obDialogInterface.DialogResultAvailable -= eventHandler;
                };

                obDialogInterface.DialogResultAvailable += eventHandler;
                // Placed at 0,0 with width and height tied to popupLayout.Content, so the dialog
                // covers the whole page.
                popupLayout.ShowPopup(view, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToView(popupLayout.Content, (layout, view1) => view1.Width), Constraint.RelativeToView(popupLayout.Content, (layout, view1) => view1.Height));
                // Stored so OnBackButtonPressed can cancel this dialog.
                dialog = obDialogInterface;
                return tcs.Task;
            });
        }

        /// <summary>
        /// Same popup flow for the built-in OBLightDialog, plus a cancellation source that lets
        /// CloseDialog end it from code; in that case the task completes with DialogResult.Null.
        /// </summary>
        public Task<DialogResult> ShowDialog(string title, string message, string cancellButtonText, string yesButtonText = null, string noButtonText = null, bool cancelButtonIsLight = false, bool yesButtonIsLight = false, bool noButtonIsLight = false, DialogMessageType dialogMessageType = DialogMessageType.Info)
        {
            return Device.InvokeOnMainThreadAsync<DialogResult>(() =>
            {
                // Overwrites the field, so an earlier light dialog's source can no longer be
                // reached by CloseDialog.
                showDialogCancellationTokenSource = new CancellationTokenSource();

                if (InfoBarDetailShow)
                {
                    InfoBarDetailShow = false;
                    popupLayout.AfterClosingAction = () => Device.BeginInvokeOnMainThread(() => InfoBarDetailShow = true);
                }

                var tcs = new TaskCompletionSource<DialogResult>();

                bool oldDisableMenuSliding = DisableMenuSliding;
                DisableMenuSliding = true;

                OBLightDialog dialogView = new OBLightDialog(title, message, cancellButtonText, yesButtonText, noButtonText, cancelButtonIsLight, yesButtonIsLight, noButtonIsLight, dialogMessageType);

                // registration is assigned after the handler is built, but the handler reads it
                // through the closure. When a result arrives, it disposes the real registration,
                // so a later CloseDialog cannot complete the task a second time.
                CancellationTokenRegistration registration = default;
                DialogResultEventHandler eventHandler = null;
                eventHandler = result =>
                {
                    dialogView.DialogResultAvailable -= eventHandler;
                    registration.Dispose();
                    // Dismissal and restoring menu sliding are queued to the main thread, while
                    // the task result is set right away.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        popupLayout.DismissPopup();
                        DisableMenuSliding = oldDisableMenuSliding;
                    });
                    tcs.SetResult(result);
                };

                // Cancellation path: unsubscribes the result handler so a late button press cannot
                // also set a result, then closes the popup and completes the task with
                // DialogResult.Null.
                registration = showDialogCancellationTokenSource.Token.Register(() =>
                {
                    dialogView.DialogResultAvailable -= eventHandler;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        popupLayout.DismissPopup();
                        DisableMenuSliding = oldDisableMenuSliding;
                    });
                    tcs.SetResult(DialogResult.Null);
                });

                dialogView.DialogResultAvailable += eventHandler;
                popupLayout.ShowPopup(dialogView, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToView(popupLayout.Content, (layout, view1) => view1.Width), Constraint.RelativeToView(popupLayout.Content, (layout, view1) => view1.Height));
                dialog = dialogView;
                return tcs.Task;
            });
        }

        /// <summary>
        /// Cancels the token of the most recent ShowDialog call and does nothing if ShowDialog was
        /// never called. Custom and selection dialogs are not affected.
        /// </summary>
        public void CloseDialog()
        {
            if (showDialogCancellationTokenSource != null)
            {
                showDialogCancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Defaults give a dark OK button, a light cancel button, no search bar, and a selection
        /// that is not required.
        /// </summary>
        public Task<SelectionDialogResult> ShowSelectionDialog(System.Collections.IList itemSource,
            string title,
            string okButtonText,
            string cancelButtonText,
            object preSelectedItem = null, string displayMemberPath = null,
            bool okButtonIsLight = false,
            bool cancelButtonIsLight = true,
            string description = "",
            bool useSearchBar = false,
            bool useOkButtonOnly = false,
            bool selectionRequired = false,
            string searchBarPlaceHolder = "")
        {
            // The options are passed to the dialog constructor, the light OK button and the
            // required selection to its properties; the overload taking a configured dialog shows
            // it the same way.
            OBSelectionDialog obView = new OBSelectionDialog(itemSource, title, okButtonText, cancelButtonText, preSelectedItem, displayMemberPath, useSearchBar, useOkButtonOnly, description, false, cancelButtonIsLight, false, searchBarPlaceHolder)
                { OkButtonIsLight = okButtonIsLight, SelectionRequired = selectionRequired };
            return ShowSelectionDialog(obView);
        }

        /// <summary>
        /// Shows an already configured selection dialog in the popup. Unlike the other dialog
        /// methods, it leaves the info bar detail as it is and does not set the dialog field; the
        /// back button reaches it through selectionDialog.
        /// </summary>
        public Task<SelectionDialogResult> ShowSelectionDialog(OBSelectionDialog configuredSelectionDialog)
        {
            return Device.InvokeOnMainThreadAsync<SelectionDialogResult>(() =>
            {
                var tcs = new TaskCompletionSource<SelectionDialogResult>();

                OBSelectionDialog obView = configuredSelectionDialog;
                bool oldDisableMenuSliding = DisableMenuSliding;
                DisableMenuSliding = true;

                OBSelectionDialog.SelectionDialogResultAvailableEventHandler eventHandler = null;
                // Dismisses the popup, queues restoring menu sliding, completes the task and then
                // unsubscribes, the same as the custom dialog handler.
                eventHandler = selectionDialogResult =>
                {
                    popupLayout.DismissPopup();
                    Device.BeginInvokeOnMainThread(() => DisableMenuSliding = oldDisableMenuSliding);
                    tcs.SetResult(selectionDialogResult);
                    obView.SelectionDialogResultAvailable -= eventHandler;
                };

                obView.SelectionDialogResultAvailable += eventHandler;
                popupLayout.ShowPopup(obView, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToView(popupLayout.Content, (layout, view) => view.Width), Constraint.RelativeToView(popupLayout.Content, (layout, view) => view.Height));
                // Kept after the dialog closes; OnBackButtonPressed sends it a Canceled result
                // whenever any popup is active.
                selectionDialog = obView;
                return tcs.Task;
            });
        }

        /// <summary>
        /// One-way bindable so a view model can drive the busy state; each change is passed to
        /// BusyIndicationInternal, which updates the overlay.
        /// </summary>
        public static readonly BindableProperty BusyProperty = BindableProperty.Create(nameof(Busy), typeof(bool), typeof(BasicPage), false, BindingMode.OneWay,
            propertyChanged: BusyChanged);

        private static void BusyChanged(BindableObject bindable, Object oldValue, Object newValue)
        {
            ((BasicPage)bindable).BusyIndicationInternal = (bool)newValue;
        }

        public bool Busy
        {
            get { return (bool)GetValue(BusyProperty); }
            set { SetValue(BusyProperty, value); }
        }

        /// <summary>
        /// These four options are read only when the busy state changes, so setting one while
        /// already busy takes effect at the next change.
        /// </summary>
        public bool BusyShowText
        {
            get => onBusyShowText;
            set => onBusyShowText = value;
        }

        public bool BusyShowButton
        {
            get => onBusyShowButton;
            set => onBusyShowButton = value;
        }

        public bool BusyShowActivityIndication
        {
            get => onBusyShowActivityIndication;
            set => onBusyShowActivityIndication = value;
        }

        public bool BusyGrayOut
        {
            get => onBusyGrayOut;
            set => onBusyGrayOut = value;
        }

        /// <summary>
        /// Each overlay part is visible only while busy and its option is on. For example, Busy
        /// true with default options shows the background, spinner and text but not the button. The
        /// spinner runs only while it is visible.
        /// </summary>
        private bool BusyIndicationInternal
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    buinBkgr.IsVisible = isBusy && onBusyGrayOut;
                    buinSpin.IsRunning = buinSpin.IsVisible = isBusy && onBusyShowActivityIndication;
                    buinLabel.IsVisible = isBusy && onBusyShowText;
                    buinButtonSL.IsVisible = buinButton.IsVisible = isBusy && onBusyShowButton;
                }
            }
        }

        public int BasicPageCnt { get; set; }

        /// <summary>
        /// The text is stored on the XAML label itself, so it can be set before or during the busy
        /// state.
        /// </summary>
        public string BusyIndicationText
        {
            get => buinLabel.Text;
            set => buinLabel.Text = value;
        }

        public string BusyButtonText
        {
            get => buinButton.Text;
            set => buinButton.Text = value;
        }

        /// <summary>
        /// Called by the overlay button, which is visible only while busy with BusyShowButton on;
        /// an override supplies the action.
        /// </summary>
        public virtual void OnBusyIndicationButtonClicked(object sender, EventArgs args)
        {
            //Hook this to do any actions
        }

        /// <summary>
        /// Turning on builds new master and detail views from the stored fields, puts the master in
        /// row 1 at INFO_BAR_HEIGHT and the detail in slInfoBarDetail. Turning off unhooks and
        /// drops both views and collapses the row. Setting the current value again returns at once.
        /// </summary>
        public bool InfoBarShow
        {
            get => mInfoBarShow;
            set
            {
                if (mInfoBarShow == value) return;
                mInfoBarShow = value;
                // Removes the previous info bar view before either branch so the grid never holds
                // two.
                basicGrid.Children.Remove(infoBar);
                if (mInfoBarShow)
                {
                    obInfoBarMaster = new InfoBarMaster
                    {
                        Image = mInfoBarImage,
                        NavigationImageCollapse = mInfoBarNavigationImageCollapse,
                        NavigationImageExpand = mInfoBarNavigationImageExpand,
                        Message = mInfoBarMessage,
                        MessageLabelFontFamily = mInfoBarLabelFontFamily,
                        MessageFontSize = mInfoBarMasterFontSize,
                        MessageTextColor = mInfoBarTextColor,
                        NavigationImageIsVisible = mInfoBarDetailIsAllowed,
                        IsTouchable = mInfoBarDetailIsAllowed,
                        AutomationId = "Infobar"
                    };
                    obInfoBarDetail = new InfoBarDetail
                    {
                        MessageText = mInfoBarDetailMessage,
                        MessageTextColor = mInfoBarDetailTextColor,
                        MessageButtonVisible = mInfoBarDetailButtonShow,
                        MessageLabelFontFamily = mInfoBarLabelFontFamily,
                        MessageFontSize = mInfoBarDetailFontSize,
                        MessageButtonText = mInfoBarDetailButtonText,
                        MessageButtonClickCommand = mInfoBarDetailButtonClickCommand
                    };
                    // The tap handler is removed in the off branch, so the dropped master view
                    // keeps no reference to this page.
                    obInfoBarMaster.Tapped += ObInfoBar_Tapped;
                    slInfoBarDetail.Children.Add(obInfoBarDetail);
                    // Applies the stored detail state; the panel still also needs
                    // InfoBarDetailIsAllowed to be visible.
                    InfoBarDetailMessageShowInternal(mInfoBarDetailShow, 2);
                    // CollapseOnTap mirrors whether the detail is open; ObInfoBar_Tapped reads it
                    // as the new detail state.
                    obInfoBarMaster.CollapseOnTap = mInfoBarDetailShow;
                    infoBar = obInfoBarMaster;
                    basicGrid.Children.Add(infoBar);
                    Grid.SetRow(infoBar, 1);
                    basicGrid.RowDefinitions[1].Height = INFO_BAR_HEIGHT;
                }
                else
                {
                    obInfoBarMaster.Tapped -= ObInfoBar_Tapped;
                    obInfoBarMaster = null;
                    obInfoBarDetail = null;
                    slInfoBarDetail.Children.Clear();
                    basicGrid.RowDefinitions[1].Height = 0;
                    // Hides the detail panel and reports false to InfoBarDetailIsShown;
                    // mInfoBarDetailShow keeps its value for the next time the bar is shown.
                    InfoBarDetailMessageShowInternal(false, 3);
                }
            }
        }

        /// <summary>
        /// The getter reads the live master view and returns "" while the bar is hidden, even if a
        /// message is stored; the setter keeps the value for later.
        /// </summary>
        public string InfoBarMessage
        {
            get => obInfoBarMaster?.Message ?? "";
            set
            {
                mInfoBarMessage = value;
                if (obInfoBarMaster != null)
                {
                    obInfoBarMaster.Message = mInfoBarMessage;
                }
            }
        }
        /// <summary>
        /// Write-only; the same font family is applied to both the master and detail labels.
        /// </summary>
        public string InfoBarFontFamily
        {
            set
            {
                mInfoBarLabelFontFamily = value;
                if (obInfoBarMaster != null)
                {
                    obInfoBarMaster.MessageLabelFontFamily = mInfoBarLabelFontFamily;
                }

                if (obInfoBarDetail != null)
                {
                    obInfoBarDetail.MessageLabelFontFamily = mInfoBarLabelFontFamily;
                }
            }
        }

        /// <summary>
        /// Write-only; the stored size is used by the next master view if no bar is shown now.
        /// </summary>
        public double InfoBarMasterFontSize
        {
            set
            {
                mInfoBarMasterFontSize = value;
                if (obInfoBarMaster != null)
                {
                    obInfoBarMaster.MessageFontSize = mInfoBarMasterFontSize;
                }
            }
        }

        public double InfoBarDetailFontSize
        {
            set
            {
                mInfoBarDetailFontSize = value;
                if (obInfoBarDetail != null)
                {
                    obInfoBarDetail.MessageFontSize = mInfoBarDetailFontSize;
                }
            }
        }

        /// <summary>
        /// Returns Black while the bar is hidden, whatever color is stored.
        /// </summary>
        public Color InfoBarTextColor
        {
            get => obInfoBarMaster?.MessageTextColor ?? Color.Black;
            set
            {
                mInfoBarTextColor = value;
                if (obInfoBarMaster != null)
                    obInfoBarMaster.MessageTextColor = mInfoBarTextColor;
            }
        }

        /// <summary>
        /// Takes the master's CollapseOnTap as the new detail state and reports it through
        /// InfoBarDetailTappedByUser.
        /// </summary>
        private void ObInfoBar_Tapped(object sender, EventArgs e)
        {
            InfoBarDetailShow = obInfoBarMaster.CollapseOnTap;
            InfoBarDetailTappedByUser(InfoBarDetailShow);
        }

        /// <summary>
        /// Called only after a user tap on the info bar, with the detail state that resulted.
        /// </summary>
        public virtual void InfoBarDetailTappedByUser(bool isShown)
        {
        }

        /// <summary>
        /// Called on every change of detail visibility, including changes made in code and hiding
        /// the whole bar.
        /// </summary>
        public virtual void InfoBarDetailIsShown(bool isShown)
        {
        }

        /// <summary>
        /// While a popup is active, a request to show is put off: it sets AfterClosingAction to
        /// reopen the detail and returns without changing state. Requests to hide are applied at
        /// once.
        /// </summary>
        public bool InfoBarDetailShow
        {
            get => mInfoBarDetailShow;
            set
            {
                if (this.popupLayout.IsPopupActive & value)
                {
                    this.popupLayout.AfterClosingAction = () => Device.BeginInvokeOnMainThread(() => InfoBarDetailShow = true);
                    return;
                }
                mInfoBarDetailShow = value;
                // The panel opens only when requested and the info bar is shown;
                // InfoBarDetailIsAllowed is checked inside the helper.
                InfoBarDetailMessageShowInternal(mInfoBarDetailShow && mInfoBarShow, 1);
                if (obInfoBarMaster != null)
                {
                    obInfoBarMaster.CollapseOnTap = mInfoBarDetailShow;
                }
            }
        }

        /// <summary>
        /// InfoBarDetailIsShown gets the requested value, not the final visibility, so it can
        /// report true while InfoBarDetailIsAllowed keeps the panel hidden. ForceLayout makes the
        /// stack lay out again after its visibility changes.
        /// </summary>
        private void InfoBarDetailMessageShowInternal(bool show, int origin = -1)
        {
            slInfoBarDetail.IsVisible = show && mInfoBarDetailIsAllowed;
            slInfoBarDetail.ForceLayout();
            InfoBarDetailIsShown(show);
        }

        public string InfoBarDetailMessage
        {
            get => mInfoBarDetailMessage;
            set
            {
                mInfoBarDetailMessage = value;
                if (obInfoBarDetail != null)
                {
                    obInfoBarDetail.MessageText = mInfoBarDetailMessage;
                }
            }
        }

        public Color InfoBarDetailTextColor
        {
            // Returns Black while no detail view exists, whatever color is stored.
            get => obInfoBarDetail?.MessageTextColor ?? Color.Black;
            set
            {
                mInfoBarDetailTextColor = value;
                if (obInfoBarDetail != null)
                {
                    obInfoBarDetail.MessageTextColor = mInfoBarDetailTextColor;
                }
            }
        }

        public ImageSource InfoBarImage
        {
            get => mInfoBarImage;
            set
            {
                mInfoBarImage = value;
                if (obInfoBarMaster != null)
                {
                    obInfoBarMaster.Image = mInfoBarImage;
                }
            }
        }

        public ImageSource InfoBarNavigationImageCollapse
        {
            get => mInfoBarNavigationImageCollapse;
            set
            {
                mInfoBarNavigationImageCollapse = value;
                if (obInfoBarMaster != null)
                {
                    obInfoBarMaster.NavigationImageCollapse = mInfoBarNavigationImageCollapse;
                }
            }
        }
        public ImageSource InfoBarNavigationImageExpand
        {
            get => mInfoBarNavigationImageExpand;
            set
            {
                mInfoBarNavigationImageExpand = value;
                if (obInfoBarMaster != null)
                {
                    obInfoBarMaster.NavigationImageExpand = mInfoBarNavigationImageExpand;
                }
            }
        }

        /// <summary>
        /// Also sets whether the master view is tappable and shows its navigation image. Assigning
        /// InfoBarDetailShow to its own value re-checks panel visibility under the new permission.
        /// </summary>
        public bool InfoBarDetailIsAllowed
        {
            get => mInfoBarDetailIsAllowed;
            set
            {
                mInfoBarDetailIsAllowed = value;
                if (obInfoBarMaster != null)
                {
                    obInfoBarMaster.NavigationImageIsVisible = mInfoBarDetailIsAllowed;
                    obInfoBarMaster.IsTouchable = mInfoBarDetailIsAllowed;
                }

                if (obInfoBarDetail != null)
                {
                    InfoBarDetailShow = mInfoBarDetailShow;
                }
            }
        }

        /// <summary>
        /// Like the other detail settings, the value is stored and copied to the live detail view
        /// if there is one.
        /// </summary>
        public bool InfoBarDetailButtonShow
        {
            get => mInfoBarDetailButtonShow;
            set
            {
                mInfoBarDetailButtonShow = value;
                if (obInfoBarDetail != null)
                {
                    obInfoBarDetail.MessageButtonVisible = mInfoBarDetailButtonShow;
                }
            }
        }

        public string InfoBarDetailButtonText
        {
            get => mInfoBarDetailButtonText;
            set
            {
                mInfoBarDetailButtonText = value;
                if (obInfoBarDetail != null)
                    obInfoBarDetail.MessageButtonText = mInfoBarDetailButtonText;
            }
        }

        public ICommand InfoBarDetailButtonClickCommand
        {
            get => mInfoBarDetailButtonClickCommand;
            set
            {
                mInfoBarDetailButtonClickCommand = value;
                if (obInfoBarDetail != null)
                    obInfoBarDetail.MessageButtonClickCommand = mInfoBarDetailButtonClickCommand;
            }
        }

        /// <summary>
        /// Hides or shows the title bar through LayoutService when one exists and recalculates the
        /// iOS top padding. It then applies the same state to the MasterPage when the main page is
        /// a MasterDetailPage.
        /// </summary>
        protected void SetTitleBarHidden(bool hidden, bool animated = false)
        {
            LayoutService?.SetTitleBarHidden(hidden, animated);
            CalculateiOSTopPadding(hidden);

            if (Application.Current?.MainPage == null)
                return;

            if (Application.Current.MainPage is MasterDetailPage masterDetailPage)
            {
                (masterDetailPage.Master as MasterPage)?.SetTitleBarHiddenOnMasterPage(hidden, animated);
            }
        }

    }
}
