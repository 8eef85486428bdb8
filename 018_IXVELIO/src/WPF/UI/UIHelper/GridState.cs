/*
 * Saves and restores the widths and collapsed state of named Grid columns. Restore matches saved
 * Column entries to ColumnDefinitions by Name, attaches each entry to its definition through the
 * ColumnState attached property, and watches its Collapsed flag to hide or show the column.
 * UpdateFromGrid later reads the attached entries back to record current widths, so it only
 * collects definitions that already carry an entry.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.UI.UIHelper {
    public class GridState : ObjectWithApplyDefaultValue {
        /// <summary>
        /// Links a ColumnDefinition to the Column object that holds its saved state.
        /// </summary>
        public static readonly DependencyProperty ColumnStateProperty =
            DependencyProperty.RegisterAttached("ColumnState",
            typeof(Column), typeof(GridState), new UIPropertyMetadata(null));

        private List<Column> columns;

        public static Column GetColumnState(DependencyObject obj) {
            return (Column) obj.GetValue(ColumnStateProperty);
        }

        public static void SetColumnState(DependencyObject obj, Column value) {
            obj.SetValue(ColumnStateProperty, value);
        }

        public List<Column> Columns {
            get => this.columns;
            set => this.SetValue(ref this.columns, value);
        }

        public GridState() {
            this.Columns = new List<Column>();
        }

        public void Restore(Grid grid) {
            List<Column> states = this.Columns;
            // This list is built fresh, so saved entries whose names match no column are dropped
            // when Columns is replaced at the end.
            List<Column> columns = new List<Column>();
            foreach (ColumnDefinition colDef in grid.ColumnDefinitions) {
                if (colDef.Name.IsNullOrEmpty(true)) {
                    continue;
                }

                // If the saved list has duplicate names, the first entry wins.
                Column colState = states.FirstOrDefault(col => col.Name == colDef.Name);
                bool isNotNew = colState != null;
                if (!isNotNew) {
                    colState = new Column {
                        Name = colDef.Name,
                    };
                }

                // 当列隐藏后
                colState.PropertyChanged -= OnColumnPropertyChanged;
                colState.PropertyChanged += OnColumnPropertyChanged;
                // Collapsing stores the rendered width and MinWidth, then hides the column.
                // Expanding restores them as a fixed pixel width, so a star column that was 200 px
                // wide comes back as 200 px, not as a star.
                void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e) {
                    Column state = sender as Column;
                    if (e.PropertyName == nameof(Column.Collapsed)) {
                        if (state.Collapsed) {
                            state.Width = colDef.ActualWidth;
                            state.PreviousMinWidth = colDef.MinWidth;
                            // 保存当前宽度，但需先设置 MinWidth = 0 才能起效
                            colDef.MinWidth = 0;
                            colDef.Width = new GridLength(0);
                        }
                        else {
                            colDef.MinWidth = colState.PreviousMinWidth;
                            colDef.Width = new GridLength(colState.Width);
                        }
                    }
                }


                columns.Add(colState);


                colDef.SetValue(ColumnStateProperty, colState);

                // New entries leave the XAML width untouched. Saved entries apply their stored
                // pixel width or, when collapsed, hide the column. PreviousMinWidth is not
                // serialized, so it is taken from the definition here.
                if (isNotNew) {
                    if (colState.Collapsed) {
                        colState.PreviousMinWidth = colDef.MinWidth;
                        colDef.MinWidth = 0;
                        colDef.Width = new GridLength(0);
                    }
                    else {
                        colDef.Width = new GridLength(colState.Width);
                    }
                }
            }

            this.Columns = columns;
        }

        /// <summary>
        /// Replaces Columns with the attached entries of named definitions and skips definitions
        /// without an entry.
        /// </summary>
        public void UpdateFromGrid(Grid grid) {
            ColumnDefinitionCollection colDefCol = grid.ColumnDefinitions;
            this.Columns = new List<Column>();
            foreach (ColumnDefinition colDef in colDefCol) {
                if (colDef.Name.IsNullOrEmpty(false)) {
                    continue;
                }

                if (!(colDef.GetValue(ColumnStateProperty) is Column state)) {
                    continue;
                }

                // A collapsed column renders 0 wide, so its width from before collapsing is kept
                // instead of ActualWidth.
                if (!state.Collapsed) {
                    state.Width = colDef.ActualWidth;
                }

                this.Columns.Add(state);
            }
        }

        public class Column : ObjectWithApplyDefaultValue {
            private string name;
            private double width;
            private bool collapsed;
            private double previousMinWidth;

            public string Name {
                get => this.name;
                set => this.SetValue(ref this.name, value);
            }

            public double Width {
                get => this.width;
                set => this.SetValue(ref this.width, value);
            }

            /// <summary>
            /// XmlSerializer leaves out a property that equals its DefaultValue, so false is not
            /// written.
            /// </summary>
            [DefaultValue(false)]
            public bool Collapsed {
                get => this.collapsed;
                set => this.SetValue(ref this.collapsed, value);
            }

            /// <summary>
            /// This value is only held at runtime, to restore MinWidth on expand. XmlIgnore keeps
            /// it out of the saved data.
            /// </summary>
            [XmlIgnore]
            public double PreviousMinWidth {
                get => this.previousMinWidth;
                set => this.SetValue(ref this.previousMinWidth, value);
            }
        }

    }
}
