/*
 * Attaches a command and its parameter to any bindable object and names the platform effect that
 * runs the command on a long press. Both values are attached properties, so a page sets them on
 * the element through the static Get and Set pairs, while the effect itself goes into the
 * element's Effects for the platform code to find.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace CalvaNo.Effects
{
    /// <summary>
    /// Runs the attached Command, with the attached CommandParameter, when the element is long
    /// pressed. The platform effect registered as "LanviZa.LongPressedEffect" does the work.
    /// </summary>
    public class LongPressedEffect : RoutingEffect
    {
        /// <summary>
        /// Defaults to null, so an element with the effect but no command set has nothing to run.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect), null);

        /// <summary>
        /// This string must match the group and name the platform effect is exported under, or
        /// Forms resolves no platform effect and long presses do nothing.
        /// </summary>
        public LongPressedEffect() : base("LanviZa.LongPressedEffect")
        {
        }

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }
    }
}
