namespace IXVELIO.WPF.Controls.FormPanelManager
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Lays out its children in label/control pairs, one pair per row: even children are labels
    /// in the first column, odd children the controls beside them. All labels share LabelSize and
    /// all controls share ControlSize, so a coordinator can line up several panels by giving them
    /// the same sizes.
    /// </summary>
    public class FormPanel : Panel
    {
        private Size labelSize;
        private Size controlSize;

        public IFormPanelCoordinator Coordinator { get; set; }

        public Size LabelSize
        {
            get { return labelSize; }
            set
            {
                if (labelSize == value)
                {
                    return;
                }
                labelSize = value;
                InvalidateMeasure();
            }
        }

        public Size ControlSize
        {
            get { return controlSize; }
            set
            {
                if (controlSize == value)
                {
                    return;
                }
                controlSize = value;
                InvalidateMeasure();
            }
        }

        private double RowHeight => Math.Max(labelSize.Height, controlSize.Height);

        private int RowCount => (InternalChildren.Count + 1) / 2;

        /// <summary>
        /// Sizes only grow here; when a child needs more room than the shared sizes give, the
        /// sizes are enlarged and the coordinator is told so it can enlarge the other panels.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double maxLabelWidth = 0, maxLabelHeight = 0, maxControlWidth = 0, maxControlHeight = 0;
            var infinite = new Size(double.PositiveInfinity, double.PositiveInfinity);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                child.Measure(infinite);
                if (i % 2 == 0)
                {
                    maxLabelWidth = Math.Max(maxLabelWidth, child.DesiredSize.Width);
                    maxLabelHeight = Math.Max(maxLabelHeight, child.DesiredSize.Height);
                }
                else
                {
                    maxControlWidth = Math.Max(maxControlWidth, child.DesiredSize.Width);
                    maxControlHeight = Math.Max(maxControlHeight, child.DesiredSize.Height);
                }
            }

            var newLabelSize = new Size(Math.Max(labelSize.Width, maxLabelWidth), Math.Max(labelSize.Height, maxLabelHeight));
            var newControlSize = new Size(Math.Max(controlSize.Width, maxControlWidth), Math.Max(controlSize.Height, maxControlHeight));
            if (newLabelSize != labelSize || newControlSize != controlSize)
            {
                labelSize = newLabelSize;
                controlSize = newControlSize;
                Coordinator?.ControlOrLabelSizeChanged(this);
            }

            return new Size(labelSize.Width + controlSize.Width, RowHeight * RowCount);
        }

        /// <summary>
        /// Controls take the rest of the width after the label column.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double rowHeight = RowHeight;
            double controlWidth = Math.Max(controlSize.Width, finalSize.Width - labelSize.Width);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                double y = (i / 2) * rowHeight;
                if (i % 2 == 0)
                {
                    InternalChildren[i].Arrange(new Rect(0, y, labelSize.Width, rowHeight));
                }
                else
                {
                    InternalChildren[i].Arrange(new Rect(labelSize.Width, y, controlWidth, rowHeight));
                }
            }
            return finalSize;
        }
    }
}
