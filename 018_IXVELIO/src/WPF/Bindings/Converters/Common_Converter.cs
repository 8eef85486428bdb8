/*
 * Gathers WPF value and multi-value converters for XAML bindings: string formatting, type and
 * equality tests that return booleans, index lookups into sequences, converter chaining, date and
 * number formatting, a numeric increment and a radio-style enum match. ObjectDisplay and
 * ObjectDisplayCollection_FromObjectConverter work as a pair. They turn an object into one row per
 * property that TypeDescriptor reports. Each row gets a MonitorDependencyObject bound to
 * "ownerObject.<path>", and that binding copies later property changes into the row's value. Only
 * INT_AllValuesSameConverter and Bool_EnumConverter implement ConvertBack; the others throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;
using System.Windows.Markup;
using System.Globalization;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System.Collections;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace IXVELIO.WPF.Bindings.Converters
{
    /// <summary>
    /// Formats the bound value with string.Format. A non-empty ConverterParameter replaces Format
    /// for that call. For example, Format "{0:N2}" and value 3.14159 give "3.14" in the current
    /// culture. Either Format or a non-empty parameter must be present, because a null format
    /// cannot be formatted and the call throws.
    /// </summary>
    public class String_StringFormatConverter : IValueConverter
    {
        public string Format { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strFormat = Format;
            if (parameter != null)
            {
                var tmp = parameter.ToString();
                if (tmp.IsNullOrEmpty() == false)
                {
                    strFormat = tmp;
                }
            }
            return string.Format(strFormat.ToString(), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Returns true when the value's runtime type matches a target type. A Type passed as
    /// ConverterParameter takes priority over TargetMatchType. With no target type, or with a null
    /// value, the result is false.
    /// </summary>
    public class BOOL_ValueIsTypeConverter : IValueConverter
    {
        public Type TargetMatchType { set; get; }
        public bool matchExactType { set; get; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pColType = parameter as Type;
            if (pColType == null)
            {
                pColType = TargetMatchType;
            }
            if (pColType == null)
            {
                return false;
            }

            if (value == null)
            {
                return false;
            }


            var dColType = value.GetType();
            if (dColType == pColType)
            {
                return true;
            }
            // Past the exact check, matchExactType decides whether subclasses and interface
            // implementations also count. Example: target typeof(Control) and a Button value give
            // true, but false once matchExactType is set.
            if (matchExactType == true)
            {
                return false;
            }
            return pColType.IsAssignableFrom(dColType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Expects values[0] to be the sequence and values[1] the item. It returns the item's
    /// zero-based position as a boxed int, or null when there are not exactly two values, either
    /// value is unusable, or the item is not found.
    /// </summary>
    public class INT_ElementIndexAtIEnumerableConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() != 2)
            {
                return null;
            }
            // The cast relies on IEnumerable covariance, so a List<string> passes but a List<int>
            // does not, because value-type sequences are not covariant, and the converter then
            // returns null.
            var pId = values[0] as IEnumerable<object>;
            if (pId == null)
            {
                return null;
            }
            var eleValue = values[1];
            if (eleValue == null)
            {
                return null;
            }
            // Count and ElementAt are indexed for IList sources, but for other sequences each
            // ElementAt call enumerates again from the start.
            var eleCount = pId.Count();
            for (int i = 0; i < eleCount; i++)
            {
                // Equals on the item's runtime type is used, so boxed numbers of the same type and
                // strings compare by value, while reference types without an override compare by
                // reference.
                if (object.Equals(pId.ElementAt(i), eleValue))
                {
                    return i;
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Runs the first converter as an IMultiValueConverter on the raw values and pipes its result
    /// through each later converter as an IValueConverter. Each step receives the same targetType,
    /// parameter and culture. XAML child elements fill Converters through ContentProperty.
    /// </summary>
    [ContentWrapper(typeof(MultiValueConverterCollection)), ContentProperty("Converters")]
    public class ChainMultiConverter : IMultiValueConverter
    {
        public MultiValueConverterCollection _converters;
        public MultiValueConverterCollection Converters
        {
            get
            {
                // The collection is created on first access, and the property has no setter, so
                // XAML adds children to this same instance.
                return _converters ?? (_converters = new MultiValueConverterCollection());
            }
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = null;
            // An empty chain returns null. An entry of the wrong kind for its position makes the
            // "as" cast yield null, so the call throws NullReferenceException.
            for (int i = 0; i < Converters.Count; i++)
            {
                if (i == 0)
                {
                    ret = (Converters[i] as IMultiValueConverter).Convert(values, targetType, parameter, culture);
                }
                else
                {
                    ret = (Converters[i] as IValueConverter).Convert(ret, targetType, parameter, culture);
                }
            }
            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Typed as object so that it can hold the leading multi-value converter together with the
    /// single-value converters that follow it.
    /// </summary>
    public sealed class MultiValueConverterCollection : System.Collections.ObjectModel.Collection<object>
    { }

    /// <summary>
    /// Feeds the value through each converter in order, each output becoming the next input. An
    /// empty chain returns the value unchanged.
    /// </summary>
    [ContentWrapper(typeof(ValueConverterCollection)), ContentProperty("Converters")]
    public class ChainConverter : IValueConverter
    {
        public ValueConverterCollection _converters;
        public ValueConverterCollection Converters
        {
            get
            {

                return _converters ?? (_converters = new ValueConverterCollection());
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (IValueConverter converter in Converters)
            {
                value = converter.Convert(value, targetType, parameter, culture);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }
    /// <summary>
    /// Strongly typed holder for ChainConverter's children, so only IValueConverter instances can
    /// be added.
    /// </summary>
    public sealed class ValueConverterCollection : System.Collections.ObjectModel.Collection<IValueConverter>
    { }



    /// <summary>
    /// Returns whether the value equals a target, inverted when Not is set. A non-null
    /// ConverterParameter overrides TargetValue for that call.
    /// </summary>
    public class BOOL_ValueIsEqualConverter : IValueConverter
    {

        public bool Not { set; get; }

        public object TargetValue { set; get; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tmp = TargetValue;
            if (parameter != null)
            {
                tmp = parameter;
            }
            // Equals uses the value's runtime type, so a boxed int 5 compared with a parameter
            // written in XAML as the string "5" gives false. A null value matches only a null
            // target.
            bool bResult = false;
            if (value != null)
            {

                bResult = value.Equals(tmp);

            }
            else
            {
                bResult = value == tmp;
            }

            if (Not == true)
            {
                return !bResult;
            }
            return bResult;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Formats a DateTime using ConverterParameter as the format string. Without a parameter it
    /// returns an empty string.
    /// </summary>
    public class DATETIMEToStringConverter : IValueConverter
    {
        public string DefaultValueForMin { set; get; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = parameter?.ToString();
            if (format != null)
            {
                // The unboxing cast needs a DateTime value and throws InvalidCastException for
                // anything else. DateTime.MinValue is shown as DefaultValueForMin instead, which
                // may be null. Formatting uses the current thread culture, not the culture
                // argument.
                DateTime tmp = (DateTime)value;
                if (tmp == DateTime.MinValue)
                {
                    return DefaultValueForMin;
                }
                return tmp.ToString(format);
            }
            return "";
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }



    /// <summary>
    /// Integer form of Numeric_Converter. With Increment set to 1, a bound 5 becomes 6, and the
    /// default Increment of 0 leaves values unchanged.
    /// </summary>
    public class INT_Converter : Numeric_Converter<int>
    {
    }



    /// <summary>
    /// Adds Increment to values of type T and passes every other value through untouched. The
    /// addition goes through dynamic, so operator resolution happens at runtime.
    /// </summary>
    public class Numeric_Converter<T> : IValueConverter
    {
        public T Increment { set; get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is T))
            {
                return value;
            }
            // Runtime binding follows C# operator rules, so byte plus byte yields an int, and a T
            // without a + operator throws RuntimeBinderException.
            var v1 = value as dynamic;
            var v2 = Increment as dynamic;
            return v1 + v2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }



    /// <summary>
    /// One row describing a single property of ownerObject. It has a display name, a property path,
    /// the current value and its display text, the property's attributes and two free extension
    /// slots. Each setter returns early when the new value equals the stored one, so change
    /// notifications fire only on real changes.
    /// </summary>
    public class ObjectDisplay : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Hosts the binding target that watches the owner's property. Its dependency property
        /// receives binding updates, and those updates are forwarded as the ordinary
        /// PropertyChanged event "valueChanged".
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public static readonly DependencyProperty valueChangedProperty =
         DependencyProperty.Register("valueChangedProperty", typeof(object), typeof(MonitorDependencyObject),
         new FrameworkPropertyMetadata(new PropertyChangedCallback(OnValueChanged)));


            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            /// <summary>
            /// Binding updates write the dependency property directly and bypass the CLR setter, so
            /// this callback is what notifies listeners when the source changes.
            /// </summary>
            private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var o = d as ObjectDisplay.MonitorDependencyObject;
                if (o == null)
                {
                    return;
                }
                o.OnPropertyChanged("valueChanged");
            }


            public object valueChanged
            {
                get
                {
                    return GetValue(valueChangedProperty);
                }
                // Assigning through the setter notifies twice, once from the callback triggered by
                // SetValue and once below. Listeners that copy the value are protected by their
                // own equality checks.
                set
                {
                    if (object.Equals(this.valueChanged, value) == true)
                    {
                        return;
                    }
                    SetValue(valueChangedProperty, value);
                    OnPropertyChanged("valueChanged");
                }
            }
        }


        private string _displayName;
        public string displayName
        {
            set
            {
                if (string.Equals(_displayName, value))
                {
                    return;
                }
                _displayName = value;
                // OnPropertyChanged here is inherited from ObjectWithApplyDefaultValue, not the
                // nested type's method.
                OnPropertyChanged("displayName");
            }
            get
            {
                return _displayName;
            }
        }




        private string _path;
        public string path
        {
            set
            {
                if (string.Equals(_path, value))
                {
                    return;
                }
                _path = value;
                OnPropertyChanged("path");
            }
            get
            {
                return _path;
            }
        }



        private object _value;
        public object value
        {
            set
            {
                if (object.Equals(_value, value))
                {
                    return;
                }
                _value = value;
                OnPropertyChanged("value");
            }
            get
            {
                return _value;
            }
        }



        private string _valueDisplay;
        public string valueDisplay
        {
            set
            {
                if (string.Equals(_valueDisplay, value))
                {
                    return;
                }
                _valueDisplay = value;
                OnPropertyChanged("valueDisplay");
            }
            get
            {
                return _valueDisplay;
            }
        }



        private object _ownerObject;
        public object ownerObject
        {
            set
            {
                if (object.Equals(_ownerObject, value))
                {
                    return;
                }
                _ownerObject = value;
                OnPropertyChanged("ownerObject");
            }
            get
            {
                return _ownerObject;
            }
        }



        private System.ComponentModel.AttributeCollection _attrs;
        public System.ComponentModel.AttributeCollection attrs
        {
            set
            {
                if (object.Equals(_attrs, value))
                {
                    return;
                }
                _attrs = value;
                OnPropertyChanged("attrs");
            }
            get
            {
                return _attrs;
            }
        }



        private object _extData;
        public object extData
        {
            set
            {
                if (object.Equals(_extData, value))
                {
                    return;
                }
                _extData = value;
                OnPropertyChanged("extData");
            }
            get
            {
                return _extData;
            }
        }



        private object _extData2;
        public object extData2
        {
            set
            {
                if (object.Equals(_extData2, value))
                {
                    return;
                }
                _extData2 = value;
                OnPropertyChanged("extData2");
            }
            get
            {
                return _extData2;
            }
        }
        /// <summary>
        /// Set by AttachMonitorDependencyObjectPropertyChanged; holding it on the row keeps the
        /// monitor and its binding referenced for the row's lifetime.
        /// </summary>
        public MonitorDependencyObject monitorDependencyObject;
    }




    /// <summary>
    /// Expands a bound object into a List&lt;ObjectDisplay&gt;, one row per property, and returns
    /// null for a null source.
    /// </summary>
    public class ObjectDisplayCollection_FromObjectConverter : IValueConverter
    {

        /// <summary>
        /// Binds a fresh monitor to "ownerObject." plus the row's path, with the row as Source. For
        /// path "Name" the binding path is "ownerObject.Name". When that property changes and the
        /// owner raises notifications, the row's value is updated, but valueDisplay keeps its
        /// original text.
        /// </summary>
        public static void AttachMonitorDependencyObjectPropertyChanged(ObjectDisplay od)
        {

            if (od == null)
            {
                return;
            }
            var monitorDependencyObject = new ObjectDisplay.MonitorDependencyObject();
            var b = new System.Windows.Data.Binding("ownerObject." + od.path);
            b.Source = od;
            BindingOperations.SetBinding(monitorDependencyObject, ObjectDisplay.MonitorDependencyObject.valueChangedProperty, b);
            od.monitorDependencyObject = monitorDependencyObject;
            monitorDependencyObject.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "valueChanged")
                {
                    od.value = monitorDependencyObject.valueChanged;
                }
            };
        }
        /// <summary>
        /// For each property descriptor, displayName is taken from a DescriptionAttribute on the
        /// property when one exists, and falls back to the property name otherwise. The current
        /// value is read once, and the monitor is attached after ownerObject and path are set,
        /// because its binding path is built from both.
        /// </summary>
        public static List<ObjectDisplay> ConvertObjectToObjectDisplayCollection(object value)
        {
            var objs = new List<ObjectDisplay>();
            var tmpObject = value;
            var descriptors = TypeDescriptor.GetProperties(tmpObject);
            foreach (PropertyDescriptor item in descriptors)
            {

                var o = new ObjectDisplay();
                o.attrs = item.Attributes;
                var mapAttribute = item.Attributes.OfType<DescriptionAttribute>().FirstOrDefault();
                if (mapAttribute != null)
                {
                    o.displayName = mapAttribute.Description;
                }
                else
                {
                    o.displayName = item.Name;
                }
                var propertyValue = item.GetValue(tmpObject);
                o.value = propertyValue;

                // propertyValue may be null here, since the null check comes on the next line. The
                // DescriptionAttribute found on the value, for example an enum member's
                // description, takes priority over ToString for the display text.
                mapAttribute = propertyValue.GetAttribute<DescriptionAttribute>();
                o.valueDisplay = mapAttribute == null ? (propertyValue == null ? null : propertyValue.ToString()) : mapAttribute.Description;
                o.path = item.Name;
                o.ownerObject = value;
                ObjectDisplayCollection_FromObjectConverter.AttachMonitorDependencyObjectPropertyChanged(o);
                objs.Add(o);
            }

            return objs;
        }

        /// <summary>
        /// Same expansion as the non-generic overload, but it creates rows of a caller-chosen
        /// ObjectDisplay subclass, which needs a parameterless constructor.
        /// </summary>
        public static List<T> ConvertObjectToObjectDisplayCollection<T>(object value) where T : ObjectDisplay, new()
        {
            var objs = new List<T>();
            var tmpObject = value;
            var descriptors = TypeDescriptor.GetProperties(tmpObject);
            foreach (PropertyDescriptor item in descriptors)
            {
                var o = new T();
                o.attrs = item.Attributes;
                var mapAttribute = item.Attributes.OfType<DescriptionAttribute>().FirstOrDefault();
                if (mapAttribute != null)
                {
                    o.displayName = mapAttribute.Description;
                }
                else
                {
                    o.displayName = item.Name;
                }
                var propertyValue = item.GetValue(tmpObject);
                o.value = propertyValue;

                mapAttribute = propertyValue.GetAttribute<DescriptionAttribute>();
                o.valueDisplay = mapAttribute == null ? (propertyValue == null ? null : propertyValue.ToString()) : mapAttribute.Description;
                o.path = item.Name;
                o.ownerObject = value;
                ObjectDisplayCollection_FromObjectConverter.AttachMonitorDependencyObjectPropertyChanged(o);
                objs.Add(o);
            }

            return objs;
        }

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // A new list is built on each call, so every binding update replaces all rows and
            // their monitors.
            var expandList = ConvertObjectToObjectDisplayCollection(value);
            return expandList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }






    /// <summary>
    /// Formats an integer with one of three format strings, depending on whether it lies above Max,
    /// below Min or within the range. All three default to "{0}". Min and Max default to 0, so with
    /// defaults every positive number uses GreaterThanMaxValue.
    /// </summary>
    public class STRING_NumberToStringConverter : IValueConverter
    {
        public int Min { set; get; }
        public int Max { set; get; }
        public string GreaterThanMaxValue { set; get; }
        public string LessThanMinValue { set; get; }

        public string ValueStringFormat { set; get; }
        public STRING_NumberToStringConverter()
        {
            this.GreaterThanMaxValue = "{0}";
            this.LessThanMinValue = "{0}";
            this.ValueStringFormat = "{0}";
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // System.Convert.ToInt32 turns null into 0, rounds doubles to even (2.5 becomes 2) and
            // throws for text that is not a number.
            int number = System.Convert.ToInt32(value);
            // Max is tested first, so if Min exceeds Max, numbers above Max still take the greater
            // branch. Example: Max 99 and GreaterThanMaxValue "99+" show 150 as "99+".
            if (number > Max)
            {
                return string.Format(GreaterThanMaxValue, number);
            }
            if (number < Min)
            {
                return string.Format(LessThanMinValue.ToString(), number);
            }
            return string.Format(ValueStringFormat.ToString(), number);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns true when every value converts to the same int. Empty and single-element arrays give
    /// true.
    /// </summary>
    public class INT_AllValuesSameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int? last = null;
            bool isEqual = true;
            // The loop stops at the first mismatch. Values are compared after conversion, so 3,
            // "3" and 3.0 are all equal, and null counts as 0.
            for (int i = 0; i < values.Length && isEqual; ++i)
            {
                if (i == 0)
                {
                    last = System.Convert.ToInt32(values[i]);
                }
                else if (last != System.Convert.ToInt32(values[i]))
                {
                    isEqual = false;
                }
            }
            return isEqual;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Splits the target text on single spaces and returns one string per source binding.
            object[] ret = ((string)value).Split(' ');
            return ret;
        }
    }

    /// <summary>
    /// Returns the element of value[0] at the index given in value[1], or null. The array must
    /// contain at least two entries.
    /// </summary>
    public class OBJECT_GetItemFromCollectionByIndex : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var sourceAsList = value[0] as IList;

            // Only a boxed int is accepted as the index; a long or a string index gives null.
            var converter = value[1] as int?;
            if (converter == null)
            {
                return null;
            }

            var elementIndex = (int)(converter);

            // IList sources are indexed directly after a bounds check. Other sequences are walked
            // up to the index, and a negative or too-large index finds nothing and falls through
            // to null.
            if (sourceAsList != null)
            {
                if (elementIndex < 0 || elementIndex >= sourceAsList.Count)
                {
                    return null;
                }
                else
                {
                    return sourceAsList[elementIndex];
                }
            }
            else
            {
                var sourceAsCollectionView = value[0] as IEnumerable;
                if (sourceAsCollectionView == null)
                {
                    return null;
                }
                int? count = 0;
                foreach (var item in sourceAsCollectionView)
                {
                    if (count == elementIndex)
                    {
                        return item;
                    }
                    count++;
                }
            }
            return null;
        }
        public object[] ConvertBack(object value,
            Type[] targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Drives a checkbox or radio button from an enum. ConverterParameter names the member that
    /// means checked.
    /// </summary>
    public class Bool_EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string enumString = parameter as string;
            if (enumString == null)
                return DependencyProperty.UnsetValue;

            if (value == null)
                return false;
            // Values that are not a defined member, such as combined flags, return UnsetValue
            // before parsing is tried.
            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            // The parameter is parsed as a member of the value's enum type and throws
            // ArgumentException if no member matches. Example: value Color.Red with parameter
            // "Red" gives true, and with "Blue" it gives false.
            return Enum.Parse(value.GetType(), enumString)
                .Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string enumString = parameter as string;
            if (enumString == null)
                return DependencyProperty.UnsetValue;

            // Checking the box selects the named member. Unchecking leaves the source unchanged.
            return value != null && value.Equals(true) ? Enum.Parse(targetType, enumString) : Binding.DoNothing;
        }
    }

}
