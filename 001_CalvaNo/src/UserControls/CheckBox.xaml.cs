/*
 * A check box control built on a Grid keeps its checked state in the bindable Value property. The
 * constructor builds a command that flips Value and then raises OnToggleCheckBox, and
 * OnValueChanged re-announces IsChecked and IsUnchecked so the XAML can swap its icons. Setting
 * AllowEnteredText to true adds a third column holding a framed text entry. While that mode is on,
 * a long DisplayText widens the label column.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBox : Grid
    {
        #region Delegates

        /// <summary>
        /// Handlers get no arguments, so they read Value, which is already flipped when the event
        /// fires.
        /// </summary>
        public delegate void ToggleCheckBoxEvent();

        #endregion Delegates

        #region Events

        public event ToggleCheckBoxEvent OnToggleCheckBox;

        #endregion Events

        #region BindableProperty

        public static readonly BindableProperty AllowEnteredTextProperty = BindableProperty.Create(
            propertyName: nameof(AllowEnteredText),
            returnType: typeof(bool),
            declaringType: typeof(CheckBox),
            defaultValue: default(bool),
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty DisplayTextProperty = BindableProperty.Create(
            propertyName: nameof(DisplayText),
            returnType: typeof(string),
            declaringType: typeof(CheckBox),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty EnteredTextProperty = BindableProperty.Create(
            propertyName: nameof(EnteredText),
            returnType: typeof(string),
            declaringType: typeof(CheckBox),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The propertyChanged callback runs on every change of the stored value, including changes
        /// pushed by a two-way binding that never reach the Value setter.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            propertyName: nameof(Value),
            returnType: typeof(bool),
            declaringType: typeof(CheckBox),
            defaultValue: default(bool),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnValueChanged);

        #endregion BindableProperty

        #region Fields

        /// <summary>
        /// Stays null until AllowEnteredText is first set to true through its setter.
        /// </summary>
        private Helpers.CustomEntry enteredText;
        private ICommand _ToggleCheckBox;

        #endregion Fields

        #region Constructors

        public CheckBox()
        {
            InitializeComponent();
            // Value is flipped before the event is raised, so subscribers see the new state.
            ToggleCheckBox = new Command(() =>
            {
                Value = !Value;
                OnToggleCheckBox?.Invoke();
            });
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// This property is computed and has no storage of its own, so it relies on OnValueChanged
        /// to raise its change notification.
        /// </summary>
        public bool IsChecked => Value;

        public bool IsUnchecked => !Value;

        public ICommand ToggleCheckBox
        {
            get => _ToggleCheckBox;
            set
            {
                // Assigning the same command again raises no notification.
                if (!Equals(_ToggleCheckBox, value))
                {
                    _ToggleCheckBox = value;
                    OnPropertyChanged(nameof(ToggleCheckBox));
                }
            }
        }

        public bool AllowEnteredText
        {
            get
            {
                return (bool)GetValue(AllowEnteredTextProperty);
            }

            set
            {
                // The layout work below runs only in this setter. A binding or a direct SetValue
                // on AllowEnteredTextProperty stores the value without adding the column or the
                // entry.
                if (AllowEnteredText != value)
                {
                    SetValue(AllowEnteredTextProperty, value);
                    if (value)
                    {
                        // This requires the XAML to define at least two columns. The label column
                        // shrinks to its content, and the new star column at index 2 takes the
                        // remaining width.
                        ColumnDefinitions.ElementAt(1).Width = GridLength.Auto;
                        ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = GridLength.Star,
                        });

                        // BindingContext is copied once, at this moment, so a later context change
                        // on the check box does not reach the entry. WidthRequest of 1 leaves the
                        // width to the star column.
                        enteredText = new Helpers.CustomEntry
                        {
                            BindingContext = BindingContext,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Helpers.CustomEntry)),
                            HeightRequest = 35,
                            WidthRequest = 1,
                            VerticalOptions = LayoutOptions.Center
                        };
                        // The path resolves on the copied BindingContext, not on this control's
                        // own EnteredText property.
                        enteredText.SetBinding(Entry.TextProperty, "EnteredText", BindingMode.TwoWay);

                        // The frame is placed in column 2, row 0, the column added just above.
                        Children.Add(new Frame
                        {
                            VerticalOptions = LayoutOptions.Start,
                            CornerRadius = 5f,
                            Margin = new Thickness
                            {
                                Bottom = 0,
                                Left = 20,
                                Right = 0,
                                Top = 0
                            },
                            Padding = 0,
                            Content = enteredText
                        }, 2, 0);
                    }
                    OnPropertyChanged(nameof(AllowEnteredText));
                }
            }
        }

        public string DisplayText
        {
            get
            {
                return (string)GetValue(DisplayTextProperty);
            }

            set
            {
                if (!string.Equals(DisplayText, value, StringComparison.Ordinal))
                {
                    SetValue(DisplayTextProperty, value);
                    if (AllowEnteredText)
                    {
                        // Only applies once text entry is on. For example, a 31-character label
                        // sets column 1 to 2* beside the entry's 1*, giving the label two thirds
                        // of the star width. Nothing here sets it back when the text gets shorter.
                        if (value != null && value.Length > 30)
                        {
                            ColumnDefinitions.ElementAt(1).Width = new GridLength(2, GridUnitType.Star);
                        }
                    }
                    OnPropertyChanged(nameof(DisplayText));
                }
            }
        }

        public string EnteredText
        {
            get
            {
                return (string)GetValue(EnteredTextProperty);
            }

            set
            {
                // There is no equality check here, so every assignment raises a notification.
                SetValue(EnteredTextProperty, value);
                OnPropertyChanged(nameof(EnteredText));
            }
        }

        public bool Value
        {
            get
            {
                return (bool)GetValue(ValueProperty);
            }

            set
            {
                // Equal values are skipped, so no redundant Value notification is raised.
                if (Value != value)
                {
                    SetValue(ValueProperty, value);
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// IsChecked and IsUnchecked are computed from Value, so these notifications are what make
        /// the XAML swap the two icons, whether Value is set from code or through a binding.
        /// </summary>
        static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast assumes the property is only registered on CheckBox, which its
            // declaringType guarantees.
            var checkBox = (CheckBox)bindable;
            checkBox.OnPropertyChanged(nameof(IsChecked));
            checkBox.OnPropertyChanged(nameof(IsUnchecked));
        }

        #endregion Methods
    }
}
