/*
 * Exposes subtitle and QC settings on the nested monitor object as typed C# properties stored as
 * dependency property values, so callers read and write plain bool, int?, long and QCResult_Form
 * values instead of calling GetValue and SetValue. Each setter compares the incoming value with
 * the current one and returns early when nothing changed. Otherwise it stores the new value and
 * raises a property-changed notification under the property's own name. The paired static handlers
 * take a DependencyObject and its change arguments, cast it to the monitor type, and raise the
 * same notification, returning silently when the object is some other type.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Xaml;

using System.Windows.Interactivity;

using IrisVideoPlayerLib;
using static CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager.QCResultManager;
using System.Windows.Automation;
using WampSharp.Binding;
using WampSharp.V2;


namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public partial class Publisher
    {
        //This classs monitors some properties, making sure that when the properties are changed it calls 
        //OnPropertyChanged for that property.  It also allows the getting and setting of these properties with their C# types 
        //rather than through a DependencyProperty.
        public partial class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            /// <summary>
            /// The getter unboxes the stored object with a direct cast, so the stored value has to
            /// be a bool; a null would throw NullReferenceException and another boxed type would
            /// throw InvalidCastException.
            /// </summary>
            public Boolean overrideSCCFrameRate
            {
                get
                {
                    return (bool)GetValue(overrideSCCFrameRateChangedProperty);
                }

                set
                {
                    // Comparing first keeps a repeated assignment from storing again or notifying
                    // listeners; setting true when the property already reads true returns here
                    // with no event.
                    if (this.overrideSCCFrameRate == value)
                        return;
                    SetValue(overrideSCCFrameRateChangedProperty, value);
                    // The notification name is a string literal, so renaming the property without
                    // changing this text leaves listeners watching the old name.
                    this.OnPropertyChanged("overrideSCCFrameRate");
                }
            }
            /// <summary>
            /// The handler matches the PropertyChangedCallback shape of sender plus change
            /// arguments, and it uses only the sender, not the old or new value in e.
            /// </summary>
            private static void OnApplyPreRollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                // The as cast yields null rather than throwing when d is a different
                // DependencyObject type, and the next check turns that case into a silent no-op.
                MonitorDependencyObject newMonitor = d as MonitorDependencyObject;
                if (newMonitor == null)
                    return;
                newMonitor.OnPropertyChanged("applyPreRoll");
            }

            public Boolean applyPreRoll
            {
                get
                {
                    return (bool)GetValue(applyPreRollChangedProperty);
                }

                set
                {
                    if (this.applyPreRoll == value)
                        return;
                    SetValue(applyPreRollChangedProperty, value);
                    this.OnPropertyChanged("applyPreRoll");
                }
            }

            private static void OnPreRollValueChangedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject newMonitor = d as MonitorDependencyObject;
                if (newMonitor == null)
                    return;
                newMonitor.OnPropertyChanged("preRollValue");
            }

            public Boolean preRollValue
            {
                get
                {
                    return (bool)GetValue(preRollValueChangedProperty);
                }

                set
                {
                    if (this.preRollValue == value)
                        return;
                    SetValue(preRollValueChangedProperty, value);
                    this.OnPropertyChanged("preRollValue");
                }
            }

            private static void OnReportSCCTextDisplayTimesTooShortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject newMonitor = d as MonitorDependencyObject;
                if (newMonitor == null)
                    return;
                newMonitor.OnPropertyChanged("reportSCCTextDisplayTimesTooShort");
            }

            public Boolean reportSCCTextDisplayTimesTooShort
            {
                get
                {
                    return (bool)GetValue(reportSCCTextDisplayTimesTooShortChangedProperty);
                }

                set
                {
                    if (this.reportSCCTextDisplayTimesTooShort == value)
                        return;
                    SetValue(reportSCCTextDisplayTimesTooShortChangedProperty, value);
                    this.OnPropertyChanged("reportSCCTextDisplayTimesTooShort");
                }
            }

            private static void OnMinFramesWhereSCCTextDisplayTimesTooShortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject newMonitor = d as MonitorDependencyObject;
                if (newMonitor == null)
                    return;
                newMonitor.OnPropertyChanged("minFramesWhereSCCTextDisplayTimesTooShort");
            }

            /// <summary>
            /// Null is a legal stored state here, and the int? cast succeeds both for null and for
            /// a boxed int.
            /// </summary>
            public int? minFramesWhereSCCTextDisplayTimesTooShort
            {
                get
                {
                    return (int?)GetValue(minFramesWhereSCCTextDisplayTimesTooShortChangedProperty);
                }

                set
                {
                    // Nullable.Equals treats two nulls as equal and a null against a number as
                    // different; going from null to 5 passes through and notifies, while 5 to 5
                    // returns here.
                    if (Nullable.Equals<int>(this.minFramesWhereSCCTextDisplayTimesTooShort, value))
                        return;
                    SetValue(minFramesWhereSCCTextDisplayTimesTooShortChangedProperty, value);
                    this.OnPropertyChanged("minFramesWhereSCCTextDisplayTimesTooShort");
                }
            }

            private static void OnFirstFrameNumberForDisplayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject newMonitor = d as MonitorDependencyObject;
                if (newMonitor == null)
                    return;
                newMonitor.OnPropertyChanged("firstFrameNumberForDisplay");
            }

            /// <summary>
            /// The stored object must be a boxed long for this unboxing cast; a boxed int would
            /// throw InvalidCastException even though the number fits.
            /// </summary>
            public long firstFrameNumberForDisplay
            {
                get
                {
                    return (long)GetValue(firstFrameNumberForDisplayProperty);
                }

                set
                {
                    if (this.firstFrameNumberForDisplay == value)
                        return;
                    SetValue(firstFrameNumberForDisplayProperty, value);
                    this.OnPropertyChanged("firstFrameNumberForDisplay");
                }
            }

            /// <summary>
            /// Like the other handlers, it reports only that qcResultForm changed, leaving
            /// listeners to read the new form through the property.
            /// </summary>
            private static void OnQcResultFormChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject newMonitor = d as MonitorDependencyObject;
                if (newMonitor == null)
                    return;
                newMonitor.OnPropertyChanged("qcResultForm");
            }

            public QCResult_Form qcResultForm
            {
                get
                {
                    // A reference cast, so a stored null comes back as null rather than throwing.
                    return (QCResult_Form)GetValue(qcResultFormProperty);
                }

                set
                {
                    // object.Equals handles null on either side before calling the type's own
                    // Equals, so clearing an already-null form returns early; whether two distinct
                    // form instances count as unchanged depends on QCResult_Form's Equals.
                    if (object.Equals(this.qcResultForm, value))
                        return;
                    SetValue(qcResultFormProperty, value);
                    this.OnPropertyChanged("qcResultForm");
                }
            }
        }
    }
}
