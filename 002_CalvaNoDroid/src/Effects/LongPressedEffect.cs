/*
 * Turns an Android long press on a view into a Forms command, under the effect name
 * LanviZa.LongPressedEffect. On attach it makes the native control long-clickable and subscribes
 * to LongClick, or the container when there is no control; on detach it undoes the same. Each long
 * click reads the command and its parameter from the CalvaNo.Effects.LongPressedEffect attached
 * properties of the element and runs it.
 */
using Android.Views;
using CalvaNo.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("LanviZa")]
[assembly: ExportEffect(typeof(LongPressedEffect), nameof(LongPressedEffect))]
namespace CalvaNo.Droid.Effects
{
    public class LongPressedEffect : PlatformEffect
    {
        /// <summary>
        /// Keeps the handler from being added twice or removed when it was never added.
        /// </summary>
        bool _attached;

        public static void Initialize()
        {

        }

        protected override void OnAttached()
        {
            if (!_attached)
            {
                if (Control != null)
                {
                    Control.LongClickable = true;
                    Control.LongClick += Control_LongClick;
                }
                else
                {
                    Container.LongClickable = true;
                    Container.LongClick += Control_LongClick;
                }

                _attached = true;
            }
        }

        void Control_LongClick(object sender, Android.Views.View.LongClickEventArgs e)
        {
            var command = CalvaNo.Effects.LongPressedEffect.GetCommand(Element);
            // When no command is set, nothing runs.
            command?.Execute(CalvaNo.Effects.LongPressedEffect.GetCommandParameter(Element));
        }

        protected override void OnDetached()
        {
            if (_attached)
            {
                if (Control != null)
                {
                    Control.LongClickable = false;
                    Control.LongClick -= Control_LongClick;
                }
                else
                {
                    Container.LongClickable = false;
                    Container.LongClick -= Control_LongClick;
                }

                _attached = false;
            }
        }
    }
}
