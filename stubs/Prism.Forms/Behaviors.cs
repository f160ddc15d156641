// Stand-in for Prism.Forms' EventToCommandBehavior: runs Command when the named event fires, with a property of the event's arguments.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public string EventName { get; set; }

        public string EventArgsParameterPath { get; set; }

        /// <summary>
        /// Nothing here undoes this: no OnDetachingFrom removes the handler, unlike Prism's
        /// behavior, which unhooks the event when detached.
        /// </summary>
        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += (s, e) => BindingContext = bindable.BindingContext;
            var eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            var handler = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(bindable, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        void OnEvent(object sender, EventArgs args)
        {
            object parameter = args;
            foreach (var name in (EventArgsParameterPath ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
                parameter = parameter?.GetType().GetRuntimeProperty(name)?.GetValue(parameter);
            if (Command?.CanExecute(parameter) == true) Command.Execute(parameter);
        }
    }
}
