/*
 * Items control that gives every FormPanel inside its FormGroup items the same label and control
 * size. After each measure pass, and whenever a panel reports a change through
 * IFormPanelCoordinator, DoSizing finds the panels, registers itself as their coordinator and
 * copies the largest label and control dimensions onto all of them.
 */
namespace IXVELIO.WPF.Controls.FormPanelManager
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class FormGroupHost : ItemsControl, IFormPanelCoordinator
    {
        protected override Size MeasureOverride(Size constraint)
        {
            var result = base.MeasureOverride(constraint);
            // Runs after the base measure so item containers have been generated and
            // ContainerFromIndex can return them.
            DoSizing();
            return result;
        }

        private void DoSizing()
        {
            var formPanels = new List<FormPanel>();
            for (var groupIndex = 0; groupIndex < Items.Count; groupIndex++)
            {
                var formGroup = ItemContainerGenerator.ContainerFromIndex(groupIndex) as FormGroup;
                if (formGroup != null && formGroup.Items.Count > 0)
                {
                    // The panel is found as the visual parent of the group's first item container;
                    // groups that are empty, not yet generated or not laid out in a FormPanel are
                    // left out.
                    var firstItem = formGroup.ItemContainerGenerator.ContainerFromIndex(0);
                    var formPanel = firstItem == null ? null : VisualTreeHelper.GetParent(firstItem) as FormPanel;
                    if (formPanel != null)
                    {
                        formPanel.Coordinator = this;
                        formPanels.Add(formPanel);
                    }
                }
            }

            // now size the form panels so that they all have the same size
            var maxLabelWidth = 0.0;
            var maxLabelHeight = 0.0;
            var maxControlWidth = 0.0;
            var maxControlHeight = 0.0;
            // Width and height are maximised separately: label sizes 80x20 and 120x16 give every
            // panel a label size of 120x20.
            foreach (var panel in formPanels)
            {
                maxLabelWidth = Math.Max(maxLabelWidth, panel.LabelSize.Width);
                maxLabelHeight = Math.Max(maxLabelHeight, panel.LabelSize.Height);
                maxControlWidth = Math.Max(maxControlWidth, panel.ControlSize.Width);
                maxControlHeight = Math.Max(maxControlHeight, panel.ControlSize.Height);
            }
            foreach (var panel in formPanels)
            {
                panel.LabelSize = new Size(maxLabelWidth, maxLabelHeight);
                panel.ControlSize = new Size(maxControlWidth, maxControlHeight);
            }
        }

        void IFormPanelCoordinator.ControlOrLabelSizeChanged(FormPanel sender)
        {
            DoSizing();
        }
    }
}
