/*
 * Builds a header bar in code with back and menu tap areas on the left, a centered title in the
 * middle and a tappable logo on the right, plus a thin line along the bottom edge. Each tap runs a
 * Command lambda that calls a protected virtual On...Clicked method, and that method raises the
 * matching public event for the host page. HideBackButton, HideBurgerIcon and Title keep a backing
 * field and push each change straight to the control built in the constructor, so they can be set
 * at any time after construction.
 */
using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    public class NavigationBar : ContentView
    {
        public NavigationBar() : base()
        {
            // Zero spacing lets the cells touch, so the white background and the separator run the
            // full width without gaps.
            var mainGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.White
            };
            // Star widths 2:1:2 split the bar 40/20/40 percent; on a bar 500 wide that gives
            // columns of 200, 100 and 200.
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star)
            });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star)
            });
            // Star heights 1:2:1 give 25/50/25 percent of the height. Every child except the
            // separator spans all three rows, so this split only places the separator.
            mainGrid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            mainGrid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(2, GridUnitType.Star)
            });
            mainGrid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            // Back and menu areas sit side by side in this stack. A hidden child takes no space,
            // so hiding the back area moves the menu area to the left edge.
            var stackLayout = new StackLayout()
            {
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            // The tap recognizer is attached to this fixed 44-wide layout rather than to the
            // image, so the whole strip responds to taps, not just the icon.
            backButtonLayout = new AbsoluteLayout()
            {
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, false),
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 44,
                AutomationId = "ButtonNavigationBack"
            };
            backButtonLayout.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => { OnBackButtonClicked(); }),
            });
            // With AbsoluteLayoutFlags.All every rectangle value is proportional. The icon is
            // centered and takes 24 percent of the width (about 10.6 of 44) and 30 percent of the
            // height.
            backButtonLayout.Children.Add(new Image
            {
                Source = Helper.GetImageSourceFromAssembly("Resources.backIcon.png", typeof(Helper)),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true),
                VerticalOptions = LayoutOptions.Center,
            }, new Rectangle(.5, .5, .24, .3), AbsoluteLayoutFlags.All);

            burgerButtonLayout = new AbsoluteLayout()
            {
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, false),
                VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                WidthRequest = 44,
                AutomationId = "ButtonNavigationMenu"                
            };
            burgerButtonLayout.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => { OnMenuButtonClicked(); }),
            });
            // Same proportional placement as the back icon, but 55 percent wide (about 24 of 44).
            burgerButtonLayout.Children.Add(new Image
            {
                Source = Helper.GetImageSourceFromAssembly("Resources.burgerIcon.png", typeof(Helper)),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            }, new Rectangle(.5, .5, .55, .3), AbsoluteLayoutFlags.All);

            stackLayout.Children.Add(backButtonLayout);
            stackLayout.Children.Add(burgerButtonLayout);
            Grid.SetColumn(stackLayout, 0);
            Grid.SetRowSpan(stackLayout, 3);
            mainGrid.Children.Add(stackLayout);

            // titleLabel already exists here because field initializers run before the constructor
            // body. Title is still string.Empty at this point, and later Title assignments update
            // the label.
            titleLabel.HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true);
            titleLabel.VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true);
            titleLabel.HorizontalTextAlignment = TextAlignment.Center;
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            titleLabel.Text = Title;
            Grid.SetColumn(titleLabel, 1);
            Grid.SetRowSpan(titleLabel, 3);
            mainGrid.Children.Add(titleLabel);

            var evvodorLogo = new Image
            {
                Source = Helper.GetImageSourceFromAssembly("Resources.evvodor_logo.png", typeof(Helper)),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = new LayoutOptions(LayoutAlignment.End, false),
                VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                Margin = new Thickness(0, 0, 10, 0),
                AutomationId = "ButtonNavigationEvvodorLogo"
            };
            // The flag is read on every tap, not at construction, so changing
            // DeactivateEvvodorIconFunction later takes effect at once. The logo stays visible and
            // only stops raising the event.
            evvodorLogo.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => { if (!DeactivateEvvodorIconFunction) { OnEvvodorLogoClicked(); } })
            });
            Grid.SetRowSpan(evvodorLogo, 3);
            Grid.SetColumn(evvodorLogo, 2);
            mainGrid.Children.Add(evvodorLogo);

            // One unit high and end-aligned in the last row, so it draws as a line along the
            // bottom edge across all three columns.
            var seperatorLine = new BoxView()
            {
                Color = OBCorporateStandards.OboGreyBrown20,
                HeightRequest = 1,
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                VerticalOptions = new LayoutOptions(LayoutAlignment.End, false)
            };
            Grid.SetColumnSpan(seperatorLine, 3);
            Grid.SetRow(seperatorLine, 2);
            mainGrid.Children.Add(seperatorLine);

            this.Content = mainGrid;
        }

        public event EventHandler BackButtonClicked;
        public event EventHandler MenuButtonClicked;
        public event EventHandler EvvodorLogoClicked;

        public bool DeactivateEvvodorIconFunction { get; set; }

        bool hideBackButton = false;
        readonly AbsoluteLayout backButtonLayout;
        /// <summary>
        /// The setter always writes IsVisible, even when the value is unchanged. The default false
        /// leaves the back area visible.
        /// </summary>
        public bool HideBackButton
        {
            get { return hideBackButton; }
            set
            {
                hideBackButton = value;
                backButtonLayout.IsVisible = !value;
            }
        }

        bool hideBurgerIcon = false;
        readonly AbsoluteLayout burgerButtonLayout;
        public bool HideBurgerIcon
        {
            get { return hideBurgerIcon; }
            set
            {
                hideBurgerIcon = value;
                burgerButtonLayout.IsVisible = !value;
            }
        }

        readonly OBLabel titleLabel = new OBLabel();
        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                titleLabel.Text = value;
            }
        }

        /// <summary>
        /// With no subscribers the null-conditional call does nothing. Subclasses can override this
        /// method to act on the tap or suppress the event.
        /// </summary>
        protected virtual void OnBackButtonClicked()
        {
            BackButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnMenuButtonClicked()
        {
            MenuButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnEvvodorLogoClicked()
        {
            EvvodorLogoClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
