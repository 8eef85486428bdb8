/*
 * Plain settable record for one property row of a validation template view: its label, its
 * property path, the Validator it edits, and the rule types allowed for that property.
 */
using System.Collections.Generic;
using IXVELIO.Validations;
using IXVELIO.WPF.Controls;
using System;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using IXVELIO.Validations.ValidationRules;

namespace CommonControls.Controls.MainPlayer.AssetMetadataValidationsManage
{
    public class ClassValidator_DisplayObject
    {
        public string displayName { get; set; }

        public string propertyPath { get; set; }

        public object ownerObject { get; set; }

        public List<Type> ruleTypes { get; set; }
    }
}
