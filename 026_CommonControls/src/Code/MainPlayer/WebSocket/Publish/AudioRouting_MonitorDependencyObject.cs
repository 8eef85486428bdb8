/*
 * Holds a page size and a page number as WPF dependency properties that start at 0 and notify
 * INotifyPropertyChanged listeners when they change. Like the other monitor objects, each value
 * has a static metadata callback that covers writes from any source, plus a setter that raises the
 * event itself.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public class AudioRouting_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static void OnPageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioRouting_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("pageSize");
        }
        public static readonly DependencyProperty pageSizeProperty = DependencyProperty.Register("pageSize", typeof(int), typeof(AudioRouting_MonitorDependencyObject), new FrameworkPropertyMetadata(OnPageSizeChanged));
        public int pageSize
        {
            get
            {
                return (int)GetValue(pageSizeProperty);
            }
            set
            {
                // An equal value returns early. A different value makes SetValue fire
                // OnPageSizeChanged before the setter's own call, so listeners get two pageSize
                // notifications. Nothing here requires a positive size or links it to pageNo.
                if (pageSize == value)
                {
                    return;
                }
                SetValue(pageSizeProperty, value);
                OnPropertyChanged("pageSize");
            }
        }

        private static void OnPageNoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioRouting_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("pageNo");
        }
        public static readonly DependencyProperty pageNoProperty = DependencyProperty.Register("pageNo", typeof(int), typeof(AudioRouting_MonitorDependencyObject), new FrameworkPropertyMetadata(OnPageNoChanged));
        /// <summary>
        /// Whether pages count from 0 or 1 is not fixed here; the default is 0 and any int,
        /// negative included, is accepted and reported.
        /// </summary>
        public int pageNo
        {
            get
            {
                return (int)GetValue(pageNoProperty);
            }
            set
            {
                if (pageNo == value)
                {
                    return;
                }
                SetValue(pageNoProperty, value);
                OnPropertyChanged("pageNo");
            }
        }

    }
}
