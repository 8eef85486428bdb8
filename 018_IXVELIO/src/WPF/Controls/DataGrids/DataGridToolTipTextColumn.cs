/*
 * A text column whose cells show ellipsis-trimmed text and a tooltip bound to ToolTipTextBinding
 * or, when that is null, to the column's own Binding.
 */
namespace IXVELIO.WPF.Controls.DataGrids
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class DataGridToolTipTextColumn : DataGridTextColumn
    {
        private BindingBase _ToolTipTextBinding;

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var element = (TextBlock)base.GenerateElement(cell, dataItem);
            element.TextTrimming = TextTrimming.CharacterEllipsis;
            // The tooltip goes on the cell rather than the TextBlock, so hovering anywhere in the
            // cell shows it.
            ApplyToolTipBinding(cell);
            return element;
        }

        internal void ApplyToolTipBinding(DependencyObject target)
        {
            var property = FrameworkElement.ToolTipProperty;
            var binding = ToolTipTextBinding ?? Binding;
            // With neither binding set, any tooltip binding already on the target is removed.
            if (null == binding)
            {
                BindingOperations.ClearBinding(target, property);
            }
            else
            {
                BindingOperations.SetBinding(target, property, binding);
            }
        }

        public virtual BindingBase ToolTipTextBinding
        {
            get { return _ToolTipTextBinding; }
            // Setting this only stores the value; a cell picks it up when ApplyToolTipBinding next
            // runs for it, as GenerateElement does.
            set
            {
                if (_ToolTipTextBinding != value)
                {
                    _ToolTipTextBinding = value;
                }
            }
        }
    }
}
