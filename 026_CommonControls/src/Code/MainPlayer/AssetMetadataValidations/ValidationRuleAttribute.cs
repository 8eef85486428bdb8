/*
 * Attribute that carries a rule type, given to its constructor and kept in ruleType.
 */
using System;

namespace CommonControls.Code.MainPlayer.AssetMetadataValidations
{
    public class ValidationRuleAttribute : System.Attribute
    {
        public Type ruleType { get; set; }

        public ValidationRuleAttribute(Type inRuleType)
        {
            ruleType = inRuleType;
        }
    }
}
