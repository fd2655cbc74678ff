/*
 * Connects a view's event, found by name through reflection when the behavior is attached, to an
 * ICommand. The behavior takes on the view's binding context and follows its changes, so a Command
 * binding resolves against the view's view model. Each time the event is raised, the command runs
 * with a null parameter, but only if CanExecute(null) returns true.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Behaviours
{
    /// <summary>
    /// Runs Command when the view raises the event named by EventName, e.g. an entry's Completed.
    /// The command binds against the view's binding context.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private EventInfo eventInfo;
        private Delegate eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // A behavior does not inherit the view's binding context, so the context is copied
            // here and kept in step by OnViewBindingContextChanged.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;

            // EventName must already be set when the behavior is attached; a name the view's type
            // does not have throws.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}.");
            // OnEvent is turned into a delegate of the event's own handler type. Events with
            // derived argument types, such as TextChangedEventArgs, therefore work too, because
            // OnEvent's (object, EventArgs) signature accepts them.
            eventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent))
                .CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            eventInfo?.RemoveEventHandler(bindable, eventHandler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((View)sender).BindingContext;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            if (Command?.CanExecute(null) == true)
            {
                Command.Execute(null);
            }
        }
    }
}
