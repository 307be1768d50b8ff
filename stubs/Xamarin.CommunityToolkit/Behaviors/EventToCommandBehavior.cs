// Stand-in for Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior (Xamarin.CommunityToolkit 1.x).
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// Listens to the event named EventName of the view it is attached to and executes Command, with
    /// the event args (passed through EventArgsConverter when one is set) as the parameter. The
    /// behaviour takes the view's BindingContext, so Command can be bound to the view model.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        /// <summary>
        /// Resolves EventName by reflection once, when the behaviour is attached, so the name must
        /// be set before then; the handler is a delegate over OnEvent of the event's own handler
        /// type. Unlike the toolkit's behaviour, there is no CommandParameter: the command always
        /// gets the event args, converted when a converter is set.
        /// </summary>
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        static readonly MethodInfo onEventMethod =
            typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));

        View view;
        EventInfo eventInfo;
        Delegate handler;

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

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;

            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'", nameof(EventName));
            handler = onEventMethod.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            eventInfo.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            eventInfo = null;
            handler = null;
            view = null;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = view.BindingContext;

        void OnEvent(object sender, object eventArgs)
        {
            var command = Command;
            if (command == null)
                return;

            var converter = EventArgsConverter;
            var parameter = converter != null
                ? converter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture)
                : eventArgs;

            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
