/*
 * Keeps label and control columns aligned across several form groups. On every measure pass it
 * finds the FormPanel hosting each group's items, registers itself as that panel's coordinator,
 * and sets all panels to the largest sizes found. A panel reporting a size change re-runs the same
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonControls.Controls.FormPanelManager
{
    public class FormGroupHost : ItemsControl, IFormPanelCoordinator
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size s = base.MeasureOverride(constraint);
            DoSizing();
            return s;
        }

        void DoSizing()
        {
            List<FormPanel> formPanels = new List<Controls.FormPanelManager.FormPanel>();

            FormPanel fp;
            FormGroup fg;

            for (int i = 0; i < Items.Count; i++)
            {
                // A group is skipped until it has items and its first container exists; the
                // hosting panel is taken as the visual parent of that container.
                fg = ItemContainerGenerator.ContainerFromIndex(i) as FormGroup;
                if (fg != null && fg.Items.Count > 0 && fg.ItemContainerGenerator.ContainerFromIndex(0) != null)
                {
                    fp = VisualTreeHelper.GetParent(fg.ItemContainerGenerator.ContainerFromIndex(0)) as FormPanel;
                    if (fp != null)
                    {
                        fp.Coordinator = this;
                        formPanels.Add(fp);
                    }
                    
                }
            }

            // Widths and heights are maximized independently: labels of 80x20 and 120x18 both
            // become 120x20, and control sizes work the same way.
            double maxLabelWidth = 0;
            double maxLabelHeight = 0;
            double maxControlWidth = 0;
            double maxControlHeight = 0;
            foreach(FormPanel panel in formPanels)
            {
                maxLabelWidth = Math.Max(maxLabelWidth, panel.LabelSize.Width);
                maxLabelHeight = Math.Max(maxLabelHeight, panel.LabelSize.Height);
                maxControlWidth = Math.Max(maxControlWidth, panel.ControlSize.Width);
                maxControlHeight = Math.Max(maxControlHeight, panel.ControlSize.Height);
            }

            foreach(FormPanel panel in formPanels)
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
