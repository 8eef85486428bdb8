/*
 * Converter that turns a ClassValidator for one of the AssetMetadata section types into one
 * display row per validatable property of that type. Convert tests the value against a fixed list
 * of ten section types and dispatches to the generic GetDisplayObject, returning null for anything
 * else. GetDisplayObject reflects over a fresh instance of the type and skips properties excluded
 * from templates. It pairs each remaining property with its Validator, creating and adding one to
 * the ClassValidator when none exists, so the conversion also fills in the validator list.
 */
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata.AS_11;
using IXVELIO.Validations;
using IXVELIO.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CommonControls.Controls.MainPlayer.AssetMetadataValidationsManage
{
    public class ValidatorCollection_FromClassValidatorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Each section type is tested explicitly because GetDisplayObject needs T fixed at
            // compile time; a ClassValidator of any unlisted type falls through to null.
            if (value is ClassValidator<General>)
                return GetDisplayObject(value as ClassValidator<General>);
            if (value is ClassValidator<Loudness>)
                return GetDisplayObject(value as ClassValidator<Loudness>);
            if (value is ClassValidator<Video>)
                return GetDisplayObject(value as ClassValidator<Video>);
            if (value is ClassValidator<Audio>)
                return GetDisplayObject(value as ClassValidator<Audio>);
            if (value is ClassValidator<Subtitle>)
                return GetDisplayObject(value as ClassValidator<Subtitle>);
            if (value is ClassValidator<ExternalSubtitle>)
                return GetDisplayObject(value as ClassValidator<ExternalSubtitle>);
            if (value is ClassValidator<Timecode>)
                return GetDisplayObject(value as ClassValidator<Timecode>);
            if (value is ClassValidator<CoreFramework>)
                return GetDisplayObject(value as ClassValidator<CoreFramework>);
            if (value is ClassValidator<SegmentationFramework>)
                return GetDisplayObject(value as ClassValidator<SegmentationFramework>);
            if (value is ClassValidator<UKDPPFramework>)
                return GetDisplayObject(value as ClassValidator<UKDPPFramework>);

            return null;
        }

        private List<ClassValidator_DisplayObject> GetDisplayObject<T>(ClassValidator<T> classValidator)
        {
            // T needs a public parameterless constructor, or Activator.CreateInstance throws; the
            // instance serves only as the source for TypeDescriptor's property list.
            T o = Activator.CreateInstance<T>();
            var result = new List<ClassValidator_DisplayObject>();
            foreach (PropertyDescriptor props in TypeDescriptor.GetProperties(o))
            {
                // 不在 validate template 中出现的直接 continue
                if (props.Attributes.OfType<ExcludeInValidationTemplateAttribute>().Count() > 0)
                    continue;

                var display = new ClassValidator_DisplayObject();
                // The label comes from DescriptionAttribute when present and otherwise from the
                // property name; for example, a property Duration without the attribute shows as
                // Duration.
                var displayNameAttribute = props.Attributes.OfType<DescriptionAttribute>().FirstOrDefault();
                if (displayNameAttribute != null)
                    display.displayName = displayNameAttribute.Description;
                else
                    display.displayName = props.Name;
                var propertyPath = props.Name;
                // Rule types come from every ValidationRuleAttribute on the property; a property
                // without any gives an empty list.
                display.ruleTypes =
                    props.Attributes.OfType<ValidationRuleAttribute>().Select(a => a.ruleType).ToList();

                // Matching is by exact property name, and when several validators share a path the
                // first one is used.
                var validator = classValidator.validators.FirstOrDefault(v => v.propertyPath == propertyPath);
                if (validator == null)
                {
                    validator = new Validator
                    {
                        propertyPath = propertyPath
                    };
                    // Adding here changes the bound ClassValidator, so after a conversion it holds
                    // a validator for every listed property, and a repeated conversion finds them
                    // and adds nothing.
                    classValidator.validators.Add(validator);
                }

                // The row points at the live Validator, so edits made through the view land
                // directly in classValidator.validators.
                display.ownerObject = validator;

                result.Add(display);
            }

            return result;
        }


        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
