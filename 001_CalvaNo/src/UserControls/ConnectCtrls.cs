/*
 * Builds a Xamarin.Forms questionnaire from the flat ConnectItems list of a ConnectViewModel's
 * Connect object. Top-level items have a ParentID of "0". Each one becomes a view picked by its
 * QuestionType, then its ChildCtrlType, then its CtrlType. Fixed questions such as phone and
 * address bind by property path to Connect, which is set as the layout's binding context. Generic
 * items bind to themselves. The children section lives in the view model's shared SlChild layout,
 * and RefreshChildren rebuilds it from Connect.Children. The helpers wrap each input in a framed
 * control and attach the bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.ViewModels;
using Xamarin.Forms;

namespace CalvaNo.UserControls
{
    /// <summary>
    /// Keeps no state of its own: every view it makes is either returned to the caller or placed
    /// into the view model's SlChild layout.
    /// </summary>
    public class ConnectCtrls
    {
        /// <summary>
        /// Appends one view per top-level item to mainStackLayout, in list order, without clearing
        /// the layout first.
        /// </summary>
        public void BuildQuestions(StackLayout mainStackLayout, ConnectViewModel vm)
        {
            // Controls created without a ConnectItem have no binding context of their own, so they
            // inherit this one. Paths like "Phone" or "Address.City" then resolve against
            // vm.Connect.
            mainStackLayout.BindingContext = vm.Connect;
            // Items whose ParentID is "0" are questions. All others are options that are read only
            // when their parent's ChildCtrlType asks for them.
            var root = vm.Connect.ConnectItems.Where(x => x.ParentID == "0").ToList();
            var max = root.Count;
            for (var i = 0; i < max; i++)
            {
                // A matched QuestionType uses continue, so that item skips the later switches. An
                // unmatched value, such as 4 or 5, falls through to the ChildCtrlType and CtrlType
                // checks.
                if (root[i].QuestionType != null)
                {
                    switch (root[i].QuestionType)
                    {
                        case 1:
                            mainStackLayout.Children.Add(GetEntry(new QParams { PropNm = "Phone", IsSingleLine = true }));
                            continue;
                        case 2:
                            mainStackLayout.Children.Add(GetAddressQuestion());
                            continue;
                        case 3:
                            // The view model's own SlChild instance goes into the page, and
                            // RefreshChildren then fills it. Later calls to RefreshChildren update
                            // the page in place.
                            mainStackLayout.Children.Add(vm.SlChild);
                            RefreshChildren(vm);
                            continue;
                        case 6:
                            mainStackLayout.Children.Add(GetEntry(new QParams { PropNm = "BirthDay", LabelText = "Birthday", IsSingleLine = true }));
                            continue;
                        case 7:
                            mainStackLayout.Children.Add(GetEntry(new QParams { PropNm = "Occupation", IsSingleLine = true }));
                            continue;
                    }
                }

                // Only values 3 (check boxes) and 4 (radio buttons) are handled here. Any other
                // value falls through to the CtrlType switch, which ignores the item's children.
                if (root[i].ChildCtrlType != null)
                {
                    switch (root[i].ChildCtrlType)
                    {
                        case 3:
                            // Only direct children of this question are collected. Deeper visual
                            // nesting comes from each child's IndentLevel margin, not from the
                            // tree.
                            var qDtl = vm.Connect.ConnectItems.Where(x => x.ParentID == root[i].ID).ToList();
                            mainStackLayout.Children.Add(GetCheckBoxQuestion(root[i], qDtl));
                            continue;
                        case 4:
                            var qRDtl = vm.Connect.ConnectItems.Where(x => x.ParentID == root[i].ID).ToList();
                            mainStackLayout.Children.Add(GetRadioButtonQuestion(root[i], qRDtl));
                            continue;
                    }
                }

                // This is the fallback for items not claimed above: 0 is plain text, 1 a single
                // entry, 2 a multi-line editor, and anything else shows an error label in place of
                // the question.
                switch (root[i].CtrlType)
                {
                    case 0:
                        mainStackLayout.Children.Add(GetText(root[i].Text));
                        break;
                    case 1:
                        // Passing the item makes FramedView bind the input's "Value" path to this
                        // ConnectItem rather than to Connect.
                        mainStackLayout.Children.Add(GetEntry(new QParams { ConnectItem = root[i], LabelText = root[i].Text, PropNm = "Value"}));
                        break;
                    case 2:
                        mainStackLayout.Children.Add(GetEntry(new QParams { ConnectItem = root[i], IsEditor = true, LabelText = root[i].Text, PropNm = "Value" }));
                        break;
                    default:
                        mainStackLayout.Children.Add(GetText("Error -  Invalid question format..."));
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the contents of vm.SlChild from vm.Connect.Children. It must be called again
        /// after the children list changes, because each grid is built once from the list as it
        /// stands.
        /// </summary>
        public void RefreshChildren(ConnectViewModel vm)
        {
            // Clearing first keeps repeated calls from stacking duplicate grids and links.
            if (vm.SlChild.Children.Count > 0)
            {
                vm.SlChild.Children.Clear(); //Clear  Any Children
            }

            var numChildren = vm.Connect.Children.Count;
            if (numChildren == 0)
            {
                vm.SlChild.Children.Add(new LabelLatoBlack
                {
                    Text = "Please let us know about your children...",
                    TextColor = (Color)Application.Current.Resources["viewTextColor"],
                    Margin = new Thickness(10)
                });
            }

            // The add link always appears, below the placeholder text when there are no children
            // and above the existing child grids otherwise.
            vm.SlChild.Children.Add(IconLink("\uf055", "Add Child", vm.AddChild));
            for (var i = 0; i < numChildren; i++)
            {
                // Setting the child as the grid's binding context makes the FirstName, LastName
                // and Birthday paths below resolve against that child.
                var grid = new Grid
                {
                    BindingContext = vm.Connect.Children[i],
                    Margin = new Thickness(10),
                    RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto }
                        },
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                        }
                };

                // The Grid.Children.Add arguments are left, right, top and bottom with exclusive
                // ends, so (0, 1, 0, 1) is column 0, row 0. In the same way, (0, 2, 3, 4) further
                // down spans both columns of row 3.
                grid.Children.Add(BoldLabel("First Name"), 0, 1, 0, 1);
                grid.Children.Add(
                    FramedView(new QParams { PropNm = "FirstName" }),
                    1,
                    2,
                    0,
                    1);

                grid.Children.Add(BoldLabel("Last Name"), 0, 1, 1, 2);
                grid.Children.Add(
                    FramedView(new QParams { PropNm = "LastName" }),
                    1,
                    2,
                    1,
                    2);

                grid.Children.Add(BoldLabel("Birthday"), 0, 1, 2, 3);
                grid.Children.Add(
                    FramedView(new QParams { PropNm = "Birthday", IsDatePicker = true }),
                    1,
                    2,
                    2,
                    3);

                // The child's index i is the command parameter, so DeleteChild receives the
                // position in Connect.Children that this grid was built for.
                grid.Children.Add(IconLink("\uf014", "Delete Child", vm.DeleteChild, i), 0, 2, 3, 4);

                vm.SlChild.Children.Add(grid);
            }
        }

        protected LabelLatoBlack BoldLabel(string text) => new LabelLatoBlack
        {
            VerticalOptions = LayoutOptions.Center,
            Text = text,
            TextColor = (Color)Application.Current.Resources["viewTextColor"]
        };
        /// <summary>
        /// Chooses the input type in this order: an editor if IsEditor is set, else a date picker
        /// if IsDatePicker is set, else a single-line entry. The input is then wrapped in a frame
        /// with rounded corners and no padding.
        /// </summary>
        protected CustomFrame FramedView(QParams qParams)
        {
            View v;
            if (qParams.IsEditor)
            {
                v = new CustomEditor
                {
                    AutoSize = EditorAutoSizeOption.TextChanges
                };
                // A string path binds with the property's default mode, which is two-way for
                // Editor.Text, DatePicker.Date and Entry.Text, so edits flow back to the bound
                // object.
                v.SetBinding(Editor.TextProperty, qParams.PropNm);
            }
            else if (qParams.IsDatePicker)
            {
                // MaximumDate is read from the clock when the picker is built, so it does not move
                // forward while the page stays open.
                v = new DatePicker
                {
                    BackgroundColor = (Color)Application.Current.Resources["viewBackgroundColor"],
                    MinimumDate = new System.DateTime(1990, 1, 1),
                    MaximumDate = System.DateTime.Now
                };
                v.SetBinding(DatePicker.DateProperty, qParams.PropNm);
            }
            else
            {
                v = new CustomEntry
                {
                    BackgroundColor = (Color)Application.Current.Resources["viewBackgroundColor"],
                    WidthRequest = 1
                };
                v.SetBinding(Entry.TextProperty, qParams.PropNm);
            }

            // Without a ConnectItem the input keeps the binding context it inherits from its
            // parent layout.
            if (qParams.ConnectItem != null)
            {
                v.BindingContext = qParams.ConnectItem;
            }

            return new CustomFrame
            {
                Padding = new Thickness(0),
                CornerRadius = 5,
                Content = v
            };
        }

        /// <summary>
        /// Lays out the address fields in a five-row, four-column grid. The fields bind to
        /// Address.* paths on the inherited context, which is Connect when the grid is added by
        /// BuildQuestions.
        /// </summary>
        protected View GetAddressQuestion()
        {
            var grid = new Grid
            {
                Margin = new Thickness(10),
                RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
            };
            // A span of (0, 4) covers all four columns, so the heading and both street lines run
            // the full width.
            grid.Children.Add(BoldLabel("Address"), 0, 4, 0, 1);
            grid.Children.Add(FramedView(new QParams { PropNm = "Address.Adr1" }), 0, 4, 1, 2);
            grid.Children.Add(FramedView(new QParams { PropNm = "Address.Adr2" }), 0, 4, 2, 3);
            grid.Children.Add(BoldLabel("City"), 0, 1, 3, 4);
            grid.Children.Add(FramedView(new QParams { PropNm = "Address.City" }), 1, 4, 3, 4);

            grid.Children.Add(BoldLabel("State"), 0, 1, 4, 5);
            // The State field sits in column 1 and the ZIP field in column 3. Both are star
            // columns, so they split the leftover width equally after the Auto label columns.
            grid.Children.Add(FramedView(new QParams { PropNm = "Address.St" }), 1, 2, 4, 5);
            grid.Children.Add(BoldLabel("ZIP"), 2, 3, 4, 5);
            grid.Children.Add(FramedView(new QParams { PropNm = "Address.Zip" }), 3, 4, 4, 5);
            return grid;
        }

        /// <summary>
        /// Builds a stand-alone children section from a given list. Its grids set no binding
        /// context, so their paths resolve against whatever context they inherit.
        /// </summary>
        protected View GetChildrenQuestion(List<Child> children, ICommand addChildCmd, ICommand delChildCmd)
        {
            var cntChildren = children.Count;
           
            var sl = new StackLayout();
            if (cntChildren == 0)
            {
                sl.Children.Add(
                    new LabelLatoBlack {
                        Text = "Please let us know about your children...",
                        TextColor = (Color)Application.Current.Resources["viewTextColor"],
                        Margin = new Thickness(10) 
                });
            }

            sl.Children.Add(IconLink("\uf055", "Add Child", addChildCmd));

            // The inner layout holding the child grids is tagged with a StyleId, so it can be told
            // apart from the outer layout.
            var slChild = new StackLayout
            {
                StyleId = "slChild"
            };
            for(var i=0;i< cntChildren;i++)
            {
                var grid = new Grid
                {
                    Margin = new Thickness(10),
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
                };
                
                grid.Children.Add(BoldLabel("First Name"), 0, 1, 0, 1);
                grid.Children.Add(
                    FramedView(new QParams { PropNm = "FirstName" }),
                    1,
                    2,
                    0,
                    1);

                grid.Children.Add(BoldLabel("Last Name"), 0, 1, 1, 2);
                grid.Children.Add(
                    FramedView(new QParams { PropNm = "LastName" }),
                    1,
                    2,
                    1,
                    2);

                grid.Children.Add(BoldLabel("Birthday"), 0, 1, 2, 3);
                grid.Children.Add(
                    FramedView(new QParams { PropNm = "Birthday"}),
                    1,
                    2,
                    2,
                    3);

                grid.Children.Add(IconLink("\uf014", "Delete Child", delChildCmd, "ID"), 0, 2, 3, 4);

                slChild.Children.Add(grid);
            }

            sl.Children.Add(slChild);

            return sl;
        }

        /// <summary>
        /// Renders a question heading followed by its options. Options with CtrlType 0 become plain
        /// labels, and every other option becomes a check box bound to its ConnectItem.
        /// </summary>
        protected View GetCheckBoxQuestion(ConnectItem q, List<ConnectItem> qDtl)
        {
            var sl = new StackLayout {
            };
            sl.Children.Add(new LabelLatoBlack
            {
                Text = q.Text,
                TextColor = (Color)Application.Current.Resources["viewTextColor"],
                Margin = new Thickness(10)
            });

            var max = qDtl.Count;
            for (var i = 0; i < max; i++)
            {
                var r = qDtl[i];
                // The left margin grows by 10 per indent level: IndentLevel 0 gives 10, and
                // IndentLevel 2 gives 30.
                var margin = 10 + (r.IndentLevel * 10);
                if (r.CtrlType==0)
                {
                    sl.Children.Add(
                        new LabelLatoRegular
                        {
                            Text = r.Text,
                            TextColor = (Color)Application.Current.Resources["viewTextColor"],
                            Margin = new Thickness(margin, 0, 0, 0),
                        }
                    );

                    continue;
                }

                // Initial values are copied from the item first. The two-way bindings below then
                // keep BoolValue and Value in sync with the control afterwards.
                var control = new CheckBox
                {
                    BindingContext = r,
                    Margin = new Thickness(margin, 0, 0, 0),
                    AllowEnteredText = r.HasTextBox,
                    DisplayText = r.Text,
                    EnteredText = r.Value,
                    Value = r.BoolValue
                };
                
                control.SetBinding(CheckBox.ValueProperty,
                    new Binding { Path = "BoolValue", Mode = BindingMode.TwoWay });

                control.SetBinding(CheckBox.EnteredTextProperty,
                    new Binding { Path = "Value", Mode = BindingMode.TwoWay });

                sl.Children.Add(control);
            }


            return sl;
        }

        /// <summary>
        /// Returns a bold label plus a framed input. With IsSingleLine set they sit side by side in
        /// a grid; otherwise they are stacked vertically.
        /// </summary>
        protected View GetEntry(QParams qParams)
        {
            // This writes into the caller's QParams before FramedView reads it. For example,
            // PropNm "Phone" with no LabelText gets the label "Phone".
            if (string.IsNullOrEmpty(qParams.LabelText))
            {
                qParams.LabelText = qParams.PropNm;
            }

            if (qParams.IsSingleLine)
            {
                // The star weights 20 and 80 give the label a fifth of the row width and the input
                // the remaining four fifths.
                var grid = new Grid
                {
                    Margin = new Thickness(10),
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) }
                    }
                };
                grid.Children.Add(BoldLabel(qParams.LabelText), 0, 0);
                grid.Children.Add(FramedView(qParams), 1, 0);
                return grid;
            }

            var sl = new StackLayout {
            };
            sl.Children.Add(BoldLabel(qParams.LabelText));
            sl.Children.Add(FramedView(qParams));
            return sl;
        }

        /// <summary>
        /// Works like GetCheckBoxQuestion, except that the options are radio buttons placed in a
        /// RadioButtonGroup.
        /// </summary>
        protected View GetRadioButtonQuestion(ConnectItem q, List<ConnectItem> qDtl)
        {
            var rbg = new RadioButtonGroup {
            };
            rbg.Children.Add(new LabelLatoBlack
            {
                Text = q.Text,
                TextColor = (Color)Application.Current.Resources["viewTextColor"],
                Margin = new Thickness(10)
            });

            var max = qDtl.Count;
            for (var i = 0; i < max; i++)
            {
                var r = qDtl[i];
                var margin = 10 + (r.IndentLevel * 10);
                if (r.CtrlType == 0)
                {
                    rbg.Children.Add(
                        new LabelLatoRegular
                        {
                            Text = r.Text,
                            TextColor = (Color)Application.Current.Resources["viewTextColor"],
                            Margin = new Thickness(margin,0,0,0)
                        }
                    );

                    continue;
                }

                // Convert.ToInt32 parses the string ID. It throws a FormatException for
                // non-numeric text and yields 0 for null.
                var control = new RadioButton
                {
                    BindingContext = r,
                    Margin = new Thickness(margin, 0, 0, 0),
                    AllowEnteredText = r.HasTextBox,
                    DisplayText = r.Text,
                    EnteredText = r.Value,
                    ID = Convert.ToInt32(r.ID),
                    Value = r.BoolValue
                };

                control.SetBinding(RadioButton.ValueProperty,
                    new Binding {Path = "BoolValue", Mode = BindingMode.TwoWay });

                control.SetBinding(RadioButton.EnteredTextProperty,
                    new Binding { Path = "Value", Mode = BindingMode.TwoWay });

                // Hooking every button's toggle to the group's handler lets the group react to
                // each selection change.
                control.OnToggled += rbg.OnSelectionChanged;

                // Each button is added both to Items, the list the group tracks, and to Children,
                // which is what is displayed. Heading and plain-text labels go only to Children.
                rbg.Items.Add(control);
                rbg.Children.Add(control);
            }


            return rbg;
        }

        /// <summary>
        /// Wraps a single bold label in a StackLayout. BuildQuestions uses it for text-only items
        /// and for the invalid-format message.
        /// </summary>
        protected View GetText(string text) {
            var ret = new StackLayout {
            };
            ret.Children.Add(BoldLabel(text));
            return ret;
        }

        /// <summary>
        /// Builds a horizontal, centered link made of an icon glyph and a label, both orange at
        /// size 18.
        /// </summary>
        protected StackLayout IconLink(string FACode, string LblText, ICommand cmd, object cmdParam = null)
        {
            var sl = new StackLayout
            {
                Padding = new Thickness(5,0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // The same recognizer is attached to both the icon and the label, so a tap on either
            // one runs cmd.
            var tgr = new TapGestureRecognizer
            {
                Command = cmd
            };
            // The parameter is set only when one is given. An index of 0 is a non-null boxed
            // value, so it is still passed.
            if (cmdParam != null)
            {
                tgr.CommandParameter = cmdParam;
            }

            var fi = new FontAwesomeIcon
            {
                Text = FACode,
                TextColor = Color.Orange,
                FontSize = 18
            };

            fi.GestureRecognizers.Add(tgr);

            var label = new LabelLatoBlack
            {
                Text = LblText,
                TextColor = Color.Orange,
                FontSize = 18,
                
            };

            label.GestureRecognizers.Add(tgr);

            sl.Children.Add(fi);
            sl.Children.Add(label);

            return sl;
        }

        /// <summary>
        /// Carries the options that GetEntry and FramedView use to build one input: the binding
        /// path, an optional item to bind to, the label text and the kind of control.
        /// </summary>
        protected class QParams
        {
            public ConnectItem ConnectItem { get; set; }
            public string LabelText { get; set; }
            /// <summary>
            /// This is the binding path for the input. GetEntry also uses it as the label text when
            /// LabelText is empty.
            /// </summary>
            public string PropNm { get; set; }
            public bool IsSingleLine { get; set; }
            public bool IsEditor { get; set; }
            public bool IsDatePicker { get; set; }
        }
    }
}
