/*
 * Parameter objects handed to the framed control constructors: CtrlParams carries shared settings
 * such as colors and the binding path, and each subclass adds settings for one kind of control.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CalvaNo.UserControls
{

    public class BtnCtrlParams: CtrlParams
    {
        /// <summary>
        /// Target link, email address or phone number used when ContentType is not 0.
        /// </summary>
        public string Content { get; set; } = "";
        public string IconText { get; set; } = "";
        public Action OnClicked;
        public Func<System.Threading.Tasks.Task> OnClickedAsync;
        public string BtnText { get; set; }
        /// <summary>
        /// Zero runs OnClicked and OnClickedAsync in FramedButton; other values are matched against
        /// PDHelper.ContentType members cast to byte.
        /// </summary>
        public byte ContentType { get; set; }
        /// <summary>
        /// Held as object and cast to Style in FramedButton, so whichever one UseInverseStyle
        /// selects must be a Style or null.
        /// </summary>
        public object FrameBtnStyle { get; set; }
        public object FrameInverseBtnStyle { get; set; }
        public bool UseInverseStyle { get; set; }
        public bool HasIcon { get; set; }
    }

    public class CtrlParams
    {      
        /// <summary>
        /// FramedButton unboxes these to Color, so a null or non-Color value throws when it is
        /// selected.
        /// </summary>
        public object AppColor { get; set; }
        public object AppTextColor { get; set; }
        /// <summary>
        /// Path passed to SetBinding, resolved against the inner control's BindingContext.
        /// </summary>
        public string BindingProperty { get; set; }
        public bool IsSingleLine { get; set; }
        public string Text { get; set; }
    }

    public class DlgParams:CtrlParams
    {
        public View Content { get; set; }
    }

    public class DateCtrlParams: CtrlParams {
        public DateTime MaxDate { get; set; }
        public DateTime MinDate { get; set; }
    }

    public class FramedEditorParams:CtrlParams
    {
        public double HeightRequest { get; set; }
    }

    public class FramedEntryParams: CtrlParams {
                
        public string Placeholder { get; set; } = "";
        public Keyboard Keyboard { get; set; }
    
        public IEnumerable<Behavior> Behaviors { get; set; }
    }

  
    public class LabelParams: CtrlParams {
    }

  
    public class TimeCtrlParams: CtrlParams
    {
       
    }
}
