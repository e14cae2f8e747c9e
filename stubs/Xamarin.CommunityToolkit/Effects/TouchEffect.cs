// Stand-in for Xamarin.CommunityToolkit's TouchEffect, written from the app's callers.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// A long press on a view: once the finger has stayed LongPressDuration milliseconds the device calls
    /// LongPress, which runs LongPressCommand with CommandParameter.
    /// </summary>
    public static class TouchEffect
    {
        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.CreateAttached("LongPressCommand", typeof(ICommand), typeof(TouchEffect), null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null);

        public static readonly BindableProperty LongPressDurationProperty = BindableProperty.CreateAttached("LongPressDuration", typeof(int), typeof(TouchEffect), 500);

        public static ICommand GetLongPressCommand(BindableObject view) => (ICommand)view.GetValue(LongPressCommandProperty);

        public static void SetLongPressCommand(BindableObject view, ICommand value) => view.SetValue(LongPressCommandProperty, value);

        public static object GetCommandParameter(BindableObject view) => view.GetValue(CommandParameterProperty);

        public static void SetCommandParameter(BindableObject view, object value) => view.SetValue(CommandParameterProperty, value);

        public static int GetLongPressDuration(BindableObject view) => (int)view.GetValue(LongPressDurationProperty);

        public static void SetLongPressDuration(BindableObject view, int value) => view.SetValue(LongPressDurationProperty, value);

        /// <summary>Runs the view's long-press command; false when it has none or it can't run now.</summary>
        public static bool LongPress(BindableObject view)
        {
            var command = GetLongPressCommand(view);
            var parameter = GetCommandParameter(view);
            if (command == null || !command.CanExecute(parameter))
                return false;
            command.Execute(parameter);
            return true;
        }
    }
}
