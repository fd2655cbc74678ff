/*
 * Hosts an ordered set of wizard pages in a ContentView and shows one page at a time, with a
 * shared Next button and a pagination control beneath it. The 1-based Step property drives
 * everything: changing it refreshes the pagination, rebuilds Content around the new page, tells
 * every page whether it was opened or closed, and raises WizardPageChanged. Initialize has to run
 * before pages are assigned, because the WizardPages setter and page rebuilding use the pagination
 * control and Next button it creates. A one-second device timer, tracked by a TimerTag and a
 * generation counter, can advance the wizard or pass a custom ID to the pages. Passing the last
 * step either loops back to step 1 or finishes the wizard and resets Step to 0.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Wizard
{
    public class OBWizard : ContentView, IOBPaginationControlHideable, IOBPaginationControl, IOBWizard
    {
        /// <summary>
        /// Timer function ID that calls SkipToNextStep on expiry. It is the only kind that
        /// SkipTimerStop cancels when the page changes.
        /// </summary>
        public const int TIMER_SKIPTONEXTPAGE = 1;

        /// <summary>
        /// Timer function ID that, on expiry, passes the caller's custom ID to every page through
        /// OnWizardPageTimeElapsed.
        /// </summary>
        public const int TIMER_CUSTOMLAUNCHED = 100;

        public delegate void WizardFinishedEventHandle(object source, bool cancelled);
        /// <summary>
        /// Raised only when the wizard runs past its last step without looping. WizardCancel never
        /// raises it, so the cancelled argument is false whenever it fires.
        /// </summary>
        public event WizardFinishedEventHandle WizardFinished;

        public delegate void WizardPageChangedHandle(int newPageNo);
        /// <summary>
        /// Receives the new step number, which is 0 after the wizard finishes or is cancelled.
        /// </summary>
        public event WizardPageChangedHandle WizardPageChanged;

        OBPaginationControlHideable _paginationCtrl = null;
        OBWizardPage[] _wizardPages = null;
        OBButton _btnNext = null;
        object _wizardConfig = null;
        /// <summary>
        /// 1-based position in _wizardPages. A value of 0 means no page is selected.
        /// </summary>
        int _step = 0;
        /// <summary>
        /// Set when the wizard finishes or is cancelled. Nothing in this class sets it back to
        /// false.
        /// </summary>
        bool _wizardHasFinished = false;

        // Timers
        TimerTag _timerTag = null;
        /// <summary>
        /// Incremented by every TimerStart. A running device timer keeps ticking only while its
        /// captured value still matches, so starting a new timer ends any earlier one on that
        /// timer's next tick.
        /// </summary>
        int _timerGeneration = 0;

        public OBWizard()
        {
        }

        /// <summary>
        /// Creates the pagination control and the Next button. It must be called before
        /// WizardPages, Step or the NextButton size properties are used, because those members
        /// dereference these fields.
        /// </summary>
        public virtual void Initialize( object wizardConfig )
        {
            Loop = false;

            _wizardConfig = wizardConfig;

            _paginationCtrl = new OBPaginationControlHideable();
            _paginationCtrl.ParentCtrlEx = this;

            _btnNext = new OBButton()
            {
                Text = "[default]",
                HeightRequest = 38,
                WidthRequest = 112,
                HorizontalOptions = LayoutOptions.End,
                AutomationId = "ButtonNext"
            };

            // A page returning false from NextButtonTapped keeps the wizard on its current step.
            // With no current page (step 0), a click advances to step 1.
            _btnNext.Clicked += (object sender, EventArgs e) =>
            {
                OBWizardPage page = this.CurrentWizardPage;
                if ( page != null && page.NextButtonTapped == false )
                    return;
                this.SkipToNextStep();
            };
        }

        public double NextButtonWidthRequested
        {
            set { _btnNext.WidthRequest = value; }
            get { return _btnNext.WidthRequest; }
        }

        public double NextButtonHeightRequested
        {
            set { _btnNext.HeightRequest = value; }
            get { return _btnNext.HeightRequest; }
        }

        public bool Loop { get; set; }
        public OBPaginationControl PaginationCtrl { get { return _paginationCtrl; } }
        public OBButton BtnNext { get { return _btnNext; } }

        /// <summary>
        /// Links every non-null page back to this wizard, then resets the pagination count and
        /// moves to step 1 (or 0 when there are no pages) through StepSetDefaultValue.
        /// </summary>
        public OBWizardPage[] WizardPages
        {
            set
            {
                _wizardPages = value;
                if ( _wizardPages != null )
                {
                    for ( int i = 0; i < _wizardPages.Count(); i++ )
                    {
                        if ( _wizardPages[i] != null )
                            _wizardPages[i].Wizard = this;
                    }
                }

                StepCountSet( _wizardPages != null ? _wizardPages.Length : 0 );
            }
            get { return _wizardPages; }
        }

        /// <summary>
        /// Copies the list into an array in the same order. A null or empty list is ignored, so the
        /// existing pages stay in place.
        /// </summary>
        public void WizardPageListSet( System.Collections.Generic.List<OBWizardPage> pageList )
        {
            if ( pageList != null && pageList.Count() > 0 )
            {
                OBWizardPage[] newPages = new OBWizardPage[pageList.Count()];

                // The index starts at -1 so the pre-increment writes the first item to index 0.
                int i = -1;
                foreach ( var item in pageList )
                    newPages[++i] = item;

                WizardPages = newPages;
            }
        }

        public OBWizardPage CurrentWizardPage
        {
            get
            {
                // Maps the 1-based _step to array index _step-1. The result is null at step 0,
                // when there are no pages, or when _step exceeds the count; for example, _step 3
                // with 2 pages gives null.
                if ( _step > 0 && _wizardPages != null && _wizardPages.Count() >= _step && _wizardPages.Count() > 0 )
                {
                    return _wizardPages[_step - 1];
                }
                else
                    return null;
            }
        }

        void StepCountSet( int nStepCount )
        {
            _paginationCtrl.StepCountSet( nStepCount );
            StepSetDefaultValue();
        }

        /// <summary>
        /// Total page count, including pages that are hidden from the pagination.
        /// </summary>
        public int Steps { get { return _wizardPages != null ? _wizardPages.Length : 0; } }

        public int Step
        {
            get
            {
                return _step;
            }
            set
            {
                // Acts only on a real change. The pagination state and the new Content are updated
                // before WizardPageChanged fires, so handlers already see the new page. Assigning
                // the current value does nothing.
                if ( _step != value )
                {
                    _step = value;
                    _paginationCtrl.StateMachine();
                    this.WizardPageSet( Step );
                    OnWizardPageChanged();
                }
            }
        }

        /// <summary>
        /// Counts every page flagged ShowAsPaginationStep. With flags [true,false,true] the result
        /// is 2.
        /// </summary>
        public int PaginatedSteps
        {
            get
            {
                return PaginatedStepsGet( Steps );
            }
        }

        /// <summary>
        /// Counts flagged pages among the first Step pages, so the current page is included. With
        /// flags [true,false,true], Step 2 gives 1 and Step 3 gives 2.
        /// </summary>
        public int PaginatedStep
        {
            get
            {
                return PaginatedStepsGet( Step );
            }
        }

        /// <summary>
        /// nInd acts as an exclusive upper index, capped by the array length.
        /// </summary>
        int PaginatedStepsGet( int nInd )
        {
            int nPaginatedSteps = 0;
            if ( _wizardPages != null )
            {
                for ( int i = 0; i < _wizardPages.Length && i < nInd; i++ )
                {
                    if ( _wizardPages[i].ShowAsPaginationStep == true )
                        nPaginatedSteps++;
                }
            }

            return nPaginatedSteps;
        }

        /// <summary>
        /// Jumps to the first page, in array order, whose type name matches. Namespaces are not
        /// compared, and when nothing matches the step stays as it is.
        /// </summary>
        public void WizardPageSet( Type wizardPageObjectType )
        {
            if ( _wizardPages != null && wizardPageObjectType != null && wizardPageObjectType.Name.Length > 0 )
            {
                Debug.WriteLine( wizardPageObjectType.Name );
                for ( int i = 0; i < _wizardPages.Length; i++ )
                {
                    if ( GetTypeWithoutNamespace(_wizardPages[i].GetType().Name) == GetTypeWithoutNamespace(wizardPageObjectType.Name) )
                    {
                        this.Step = i + 1; // from 0...n-1 to 1...n
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text after the last dot. When there is no dot, the input is empty, or the
        /// dot is the last character ("A.B." stays "A.B."), the input comes back unchanged.
        /// </summary>
        string GetTypeWithoutNamespace(string type)
        {
            // "MELTAZA.LANLEBEX.StandardControls.Controls.OBTextEntry"
            // turns into:
            // "OBTextEntry"
            if ( type.Length > 0 )
            {
                int nLastIndexOf = type.LastIndexOf( '.' );
                if ( nLastIndexOf >= 0 )
                {
                    int nStart = nLastIndexOf + 1;
                    if ( nStart < type.Length )
                    {
                        return type.Substring( nStart, type.Length - nStart );
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Called from the Step setter with the new step. Step 0 or an out-of-range step leaves
        /// newPage null, and then only the pages are signalled.
        /// </summary>
        public virtual void WizardPageSet( int nNewPageNo )
        {
            // Only a pending auto-advance is cancelled here. A custom timer started through
            // SignalMeAfterSeconds survives the page change.
            SkipTimerStop();

            // A fresh container is built on every call to hold the Next button, a spacer and
            // either the pagination control or a same-sized placeholder under the page.
            StackLayout wizardPageCtrlContainer = new StackLayout()
            {
                Padding = new Thickness( 10d, 0, 10d, 32 ),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End
            };

            OBWizardPage newPage = GetPageByWizardStep( nNewPageNo );
            // Content is not replaced in this case, so whatever was shown before stays visible.
            // Because no index matches, every page receives OnWizardPageClosed.
            if ( newPage == null )
            {
                SignalPagesBeeingOpenedOrClosed( nNewPageNo );
                return;
            }

            // When the page has no Next button, an auto-advance is scheduled only for a value of 0
            // or more, since the default of -1 means never.
            if ( newPage.NextButtonShow == true )
            {
                BtnNext.Text = newPage.NextButtonText;
                if ( newPage.NextButtonFillHorizontally == true )
                    BtnNext.HorizontalOptions = LayoutOptions.Fill;
                else
                    BtnNext.HorizontalOptions = LayoutOptions.End;
                wizardPageCtrlContainer.Children.Add( this.BtnNext );
                wizardPageCtrlContainer.Children.Add( new Image()
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 16,
                    WidthRequest = 16
                } );
            }
            else
            {
                if ( newPage.SkipToNextPageAfterSeconds >= 0 )
                {
                    SkipToNextStepAfterSeconds( newPage.SkipToNextPageAfterSeconds );
                }
            }

            // A page hidden from the pagination gets a blank image slightly larger than the
            // pagination control, keeping the bottom area at a similar height.
            if ( newPage.ShowAsPaginationStep == true )
                wizardPageCtrlContainer.Children.Add( this.PaginationCtrl );
            else
                wizardPageCtrlContainer.Children.Add( new Image()
                {
                    BackgroundColor = Color.White,
                    HeightRequest = _paginationCtrl.Height+8,
                    WidthRequest = _paginationCtrl.Width+8
                } );

            // The inner FillAndExpand stack lets the page take the free height and pushes the
            // control container to the bottom.
            StackLayout spActingPage = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new StackLayout()
                    {
                        Orientation=StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children=
                        {
                            newPage
                        }
                    }
                }
            };

            spActingPage.Children.Add( wizardPageCtrlContainer ); // same height (PaginationCtrl height), but this is not part of wizard page itself

            Content = spActingPage;

            // This runs after Content is set, so OnWizardPageOpened sees the new page in place.
            // The base implementation uses it to set BtnNext.IsEnabled from NextButtonEnabled.
            SignalPagesBeeingOpenedOrClosed( nNewPageNo );
        }

        /// <summary>
        /// Returns the step now selected. With 3 pages, step 2 moves to 3. At step 3, the wizard
        /// returns to 1 when Loop is set; otherwise it finishes and the method returns 0. With no
        /// pages, it goes straight to finishing.
        /// </summary>
        public int SkipToNextStep()
        {
            if ( Step < Steps ) // including the "Step == 0" case
            {
                Step = Step + 1;
                return Step;
            }
            else
            {
                // Wizard has reached the end
                if ( Loop == true )
                    return StepSetDefaultValue();
                else
                {
                    OnWizardPageFinished( false );
                    return 0;
                }
            }
        }

        /// <summary>
        /// Performs the same reset as finishing, but listeners see only WizardPageChanged(0),
        /// because WizardFinished is not raised for a cancel.
        /// </summary>
        public void WizardCancel()
        {
            // Cancel whole wizard
            OnWizardPageFinished( true );
        }

        void OnWizardPageFinished( bool cancelled )
        {
            SkipTimerStop();
            // Writing the field directly bypasses the Step setter, so no page is rebuilt here.
            // Signalling with -1 then matches no index, which closes every page.
            this._step = 0;

            SignalPagesBeeingOpenedOrClosed( -1 );

            OnWizardPageChanged();

            // The flag is set after WizardPageChanged fires, so handlers of that event still read
            // WizardHasFinished as false.
            this._wizardHasFinished = true;

            if ( cancelled == false )
            {
                if ( this.WizardFinished != null )
                {
                    this.WizardFinished( this, cancelled );
                }
            }
        }

        public bool WizardHasFinished { get { return this._wizardHasFinished; } }

        void OnWizardPageChanged()
        {
            if (this.WizardPageChanged != null)
            {
                this.WizardPageChanged(this._step);
            }
        }

        /// <summary>
        /// Goes through the Step setter so that the rebuild and the events happen. The result is 1
        /// when pages exist, otherwise 0.
        /// </summary>
        public int StepSetDefaultValue()
        {
            this.Step = this.Steps > 0 ? 1 : 0;
            return this.Step;
        }

        /// <summary>
        /// Step 0 or a negative step returns null.
        /// </summary>
        public OBWizardPage GetPageByWizardStep(int nWizardStep)
        {
            OBWizardPage[] nWPArray = this.WizardPages;
            if (nWPArray != null)
            {
                if (nWPArray.Length > 0)
                {
                    // A step beyond the page count also yields null.
                    if (nWizardStep > 0 && nWizardStep <= nWPArray.Length)
                    {
                        return nWPArray[nWizardStep - 1];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each non-null page receives exactly one call: opened for index nOpenedWizardStep-1 and
        /// closed for all others, even pages that were never open. Any step outside 1..Length
        /// therefore closes every page.
        /// </summary>
        public void SignalPagesBeeingOpenedOrClosed( int nOpenedWizardStep )
        {
            if ( WizardPages != null )
            {
                for (int i = 0; i < this.WizardPages.Length; i++)
                {
                    OBWizardPage page = this.WizardPages[i];
                    if (page != null)
                    {
                        if (i == nOpenedWizardStep - 1) //this is the opening page
                        {
                            page.OnWizardPageOpened();
                        }
                        else //this is the closing page
                        {
                            page.OnWizardPageClosed();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only one timer exists at a time, so this replaces a pending auto-advance as well as an
        /// earlier custom timer.
        /// </summary>
        public void SignalMeAfterSeconds( int nSeconds, int nCustomID )
        {
            TimerStart( nSeconds, OBWizard.TIMER_CUSTOMLAUNCHED, nCustomID );
        }

        public void SkipToNextStepAfterSeconds( int nSeconds )
        {
            TimerStart( nSeconds, OBWizard.TIMER_SKIPTONEXTPAGE );
        }

        void TimerStart( int nSecondsDelay, int nFunctionID )
        {
            TimerStart( nSecondsDelay, nFunctionID, 0 );
        }

        void TimerStart( int nSecondsDelay, int nFunctionID, int nCustomID )
        {
            TimerStop();
            _timerTag = new TimerTag( nSecondsDelay, nFunctionID, nCustomID );
            // Ticks once per second. A timer started earlier ends on its next tick.
            int nGeneration = ++_timerGeneration;
            // The && short-circuits, so a superseded timer returns false without touching the tag,
            // and Device.StartTimer stops calling it.
            Device.StartTimer( TimeSpan.FromSeconds( 1 ), () => nGeneration == _timerGeneration && OnTickDeviceTmr() );
        }

        /// <summary>
        /// The snapshot is taken before the decrement. For a start value of 3, the ticks see 3, 2,
        /// 1 and then 0, so the action fires on the fourth tick, about 4 seconds in; a value of 0
        /// fires on the first tick. When the tag has been cleared, the method returns false and the
        /// device timer ends.
        /// </summary>
        public bool OnTickDeviceTmr()
        {
            if ( _timerTag != null )
            {
                TimerTag tmrTag = TimerTag.Clone(_timerTag);
                _timerTag.Seconds--;
                if ( tmrTag.Seconds <= 0 )
                {
                    switch ( tmrTag.FunctionalID )
                    {
                        case OBWizard.TIMER_SKIPTONEXTPAGE:
                            // The action is queued, and TimerStop below runs first. As a result,
                            // SkipTimerStop inside the resulting page change finds no tag.
                            Device.BeginInvokeOnMainThread( () =>
                            {
                                this.SkipToNextStep();
                            } );
                            break;
                        case OBWizard.TIMER_CUSTOMLAUNCHED:
                            Device.BeginInvokeOnMainThread( () =>
                            {
                                // The custom ID is read from the snapshot, so the queued action
                                // does not depend on _timerTag, which is cleared right after.
                                this.OnWizardPageTimeElapsed( tmrTag.CustomID );
                            } );
                            break;
                    }
                    TimerStop();
                    return false; // end the device timer
                }
                else
                    return true;
            }

            return false;
        }

        void TimerStop()
        {
            // Only the tag is cleared. The device timer then ends on its next tick, when
            // OnTickDeviceTmr finds no tag and returns false.
            _timerTag = null;
        }

        void SkipTimerStop()
        {
            if ( _timerTag != null && _timerTag.FunctionalID == OBWizard.TIMER_SKIPTONEXTPAGE )
                TimerStop();
        }

        /// <summary>
        /// Broadcasts to every non-null page, leaving each page to decide whether nCustomID
        /// concerns it.
        /// </summary>
        void OnWizardPageTimeElapsed(int nCustomID)
        {
            for (int i = 0; i < this.WizardPages.Count(); i++)
            {
                if (this.WizardPages[i] != null)
                    this.WizardPages[i].OnWizardPageTimeElapsed( nCustomID );
            }
        }

        /// <summary>
        /// Returns the object passed to Initialize, or null before Initialize has run.
        /// </summary>
        public object WizardCustomConfigurationObject
        {
            get
            {
                return this._wizardConfig;
            }
        }
    }

    /// <summary>
    /// Mutable countdown state for the single active timer. Seconds is decremented once per tick.
    /// </summary>
    public class TimerTag
    {
        public TimerTag( int nSeconds, int functionalID, int customID )
        {
            Seconds = nSeconds;
            FunctionalID = functionalID;
            CustomID = customID;
        }

        /// <summary>
        /// Used to freeze the values of one tick before the live tag is decremented or cleared.
        /// </summary>
        public static TimerTag Clone( TimerTag source )
        {
            return new TimerTag( source.Seconds, source.FunctionalID, source.CustomID );
        }

        public int FunctionalID { get; set; }
        public int CustomID { get; set; }
        public int Seconds { get; set; }
    }
}
