/*
 * Selects DefaultSelectedIndex on a ListBox when the behavior attaches, if the ItemsSource already
 * has items. It does so again whenever the ListBox receives TargetUpdated while it has items.
 * Create makes a new instance with the same index, so the setting can be reused on another
 * ListBox.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    /// <summary>
    /// 目的：让ListBox的SelectedIndex属性的结果能反映数据结果。
    /// 一般用XAML设定SelectedIndex或者用Select等方法，都只能保证SelectedIndex变化了，而无法保证Listbox把这个变化反映到
    /// 其他Binding的属性上，在Winform中有时候可以cast并且invoke，但是WPF中Threadsafe以及Covariance无法保证，因此就没有
    /// 类似的方法。解决方案是检测Update事件，做出主动的变化。此Behavior用于解决此需要。
    /// DefaultSelectedIndex为-1时取消选择。
    /// 用法示例：<i:Interaction.Behaviors>
    ///    <behaviours:ListBox_DefaultSelectItem_WhenTargetUpdated/>
    ///    </i:Interaction.Behaviors>
    /// </summary>

    public class ListBox_DefaultSelectItem_WhenTargetUpdated : Behavior<ListBox>,IBehaviorCreator
    {
        public Behavior Create()
        {
            return new ListBox_DefaultSelectItem_WhenTargetUpdated(this.DefaultSelectedIndex );
        }

        /// <summary>
        /// Defaults to 0 with the parameterless constructor, which selects the first item.
        /// </summary>
        public int DefaultSelectedIndex { get; set; }
        //DefaultItemIndex=-1 will cancel focus
        public ListBox_DefaultSelectItem_WhenTargetUpdated()
        {
        }

        public ListBox_DefaultSelectItem_WhenTargetUpdated(int inDefaultSelectedIndex)
        {
            this.DefaultSelectedIndex = inDefaultSelectedIndex;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            //害怕未来绑定的上下文可能有变化因此可以在此提前设置SelectedIndex
            if (this.AssociatedObject.ItemsSource != null && this.AssociatedObject.ItemsSource.Cast<object>().Count() > 0)
            {
                this.AssociatedObject.SelectedIndex = this.DefaultSelectedIndex;
            }

            // TargetUpdated is raised only by bindings that have NotifyOnTargetUpdated set, so the
            // ListBox's bindings need that flag for this handler to run.
            this.AssociatedObject.TargetUpdated += AssociatedObject_TargetUpdated;
        }

        void AssociatedObject_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            //当元素更新后，列表中有元素的情况下，设置选择元素
            var combo = sender as ListBox;
            // HasItems checks the ListBox's own items rather than the source, so an update that
            // leaves the list empty changes nothing.
            if (combo != null && combo.HasItems)
            {
                combo.SelectedIndex = this.DefaultSelectedIndex;
            }                
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.TargetUpdated -= AssociatedObject_TargetUpdated;

            base.OnDetaching();
        }
    }
}
