/*
 * Meets the setting handler contract for the docking layout without touching any settings.
 * ApplySetting ignores its parameters and returns a fresh DockingLayout result, and
 * PrepareEnvironmentData does nothing. The nested result type adds a DockingLayoutApplied flag and
 * its own lock-free PropertyChanged event, through which changes to the flag can be observed.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_DockingLayout : ISettingHandler
    {
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            // The caller receives the derived type through the base return type and must cast it
            // to read DockingLayoutApplied. That flag starts false, as does AppSetChanged.
            var result = new SettingHandle_DockingLayout_ApplySettingResult();

            return result;
        }

        /// <summary>
        /// Writes nothing into param.data.
        /// </summary>
        public void PrepareEnvironmentData(SettingHandler_Params param)
        {
        }

        public class SettingHandle_DockingLayout_ApplySettingResult : SettingHandle_ApplySettingResult, INotifyPropertyChanged
        {
            /// <summary>
            /// Determine whether docking layout has been applied
            /// </summary>
            bool v_DockingLayoutApplied;
            public bool DockingLayoutApplied
            {
                get
                {
                    return v_DockingLayoutApplied;
                }
                set
                {
                    // Assigning the current value raises no notification.
                    if (v_DockingLayoutApplied == value)
                        return;

                    v_DockingLayoutApplied = value;
                    OnPropertyChanged(nameof(DockingLayoutApplied));
                }
            }




            /// <summary>
            /// Marks the handler field for exclusion by serializers that honor NonSerialized, so
            /// subscribers are not written along with the result.
            /// </summary>
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                // The field is read into a local first, so a subscriber removed on another thread
                // after the null check cannot cause a null invocation.
                var h = _propertyChanged;
                if (h != null)
                    h(this, new PropertyChangedEventArgs(propertyName));
            }

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    PropertyChangedEventHandler propertyChangedEventHandler = this._propertyChanged;
                    PropertyChangedEventHandler comparand;
                    // Lock-free add: the new handler is combined with a snapshot of the field and
                    // published with CompareExchange. If another thread changed the field
                    // meanwhile, CompareExchange returns that newer value and the loop retries
                    // with it, so no concurrent subscription is lost.
                    do
                    {
                        comparand = propertyChangedEventHandler;
                        PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                        propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, value2, comparand);
                    }
                    while (propertyChangedEventHandler != comparand);
                }
                remove
                {
                    PropertyChangedEventHandler propertyChangedEventHandler = this._propertyChanged;
                    PropertyChangedEventHandler comparand;
                    // Uses the same retry loop as add, with Delegate.Remove. Removing a handler
                    // that was never subscribed leaves the list as it was.
                    do
                    {
                        comparand = propertyChangedEventHandler;
                        PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                        propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, value2, comparand);
                    }
                    while (propertyChangedEventHandler != comparand);
                }
            }
        }
    }
}
