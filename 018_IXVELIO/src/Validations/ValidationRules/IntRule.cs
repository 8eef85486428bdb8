/*
 * Checks an integer against either one exact value or an inclusive range, and stores the outcome
 * as the rule's validation result. Validate converts the incoming object with Convert.ToInt32, and
 * InternalValidate then picks the check from mode. ApplyDefaultRuleSetting turns a sample value
 * into an equality rule, and IsEmptyRule reports whether the active mode has nothing to check.
 * Each property setter raises a change notification only when the new value differs.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.ComponentModel;

namespace IXVELIO.Validations.ValidationRules
{
    public class IntRule : Rule
    {
        public enum Mode
        {
            [Description("Equal")]
            EQUAL,
            [Description("Range")]
            RANGE
        }

        /// <summary>
        /// Selects which check InternalValidate runs: the range fields are ignored in EQUAL mode,
        /// and targetValue is ignored in RANGE mode.
        /// </summary>
        private Mode myMode;
        private int? myTargetValue;
        private int? myRangeValueFrom;
        private int? myRangeValueTo;

        [DefaultValue(Mode.EQUAL)]
        public Mode mode
        {
            get => myMode;
            set
            {
                if (myMode == value)
                    return;

                myMode = value;
                OnPropertyChanged(nameof(mode));
            }
        }

        public int? targetValue
        {
            get => myTargetValue;
            set
            {
                if (Nullable.Equals(myTargetValue, value))
                    return;

                myTargetValue = value;
                OnPropertyChanged(nameof(targetValue));
            }
        }

        public int? targetRangeFrom
        {
            get => myRangeValueFrom;
            set
            {
                if (Nullable.Equals(myRangeValueFrom, value))
                    return;

                myRangeValueFrom = value;
                OnPropertyChanged(nameof(targetRangeFrom));
            }
        }

        public int? targetRangeTo
        {
            get => myRangeValueTo;
            set
            {
                if (Nullable.Equals(myRangeValueTo, value))
                    return;

                myRangeValueTo = value;
                OnPropertyChanged(nameof(targetRangeTo));
            }
        }

        private int GetActualValue(object value)
        {
            // Convert.ToInt32 turns null into 0 and throws for values it cannot convert or that
            // fall outside the int range, so Validate and ApplyDefaultRuleSetting share those
            // outcomes.
            return Convert.ToInt32(value);
        }

        public override void Validate(object value)
        {
            int intValue = GetActualValue(value);
            validationResult = InternalValidate(intValue);
        }
        public Result InternalValidate(int value)
        {
            switch (mode)
            {
                case Mode.EQUAL:
                    // When targetValue is null, the lifted comparison is true, so an equality rule
                    // with no target rejects every value.
                    if (targetValue != value)
                        return new Result(inIsValid: false, inValidatedMsg: $"Possible value : {targetValue.ToString()}");
                    break;
                case Mode.RANGE:
                    // Because && binds tighter than ||, a missing bound is skipped and both bounds
                    // are inclusive: with a range of 1 to 10, the value 10 passes and 11 fails.
                    if (targetRangeFrom is int rangeValueFrom && value < rangeValueFrom || targetRangeTo is int rangeValueTo && value > rangeValueTo)
                    {
                        string rangeName;
                        // Reaching this point means at least one bound is set, so the last branch
                        // runs only when just the upper bound exists.
                        if (targetRangeFrom is int defaultRangeValueFrom && targetRangeTo is int defaultRangeValueTo)
                            rangeName = $"Possible range values : {defaultRangeValueFrom} to {defaultRangeValueTo}";
                        else if (targetRangeFrom is int defaultFromRange)
                            rangeName = $"Value should be greater than / equal to : {defaultFromRange}";
                        else
                            rangeName = $"Value should be less than / equal to : {targetRangeTo}";

                        return new Result(inIsValid: false, inValidatedMsg: $"{rangeName}");
                    }
                    break;
                default:
                    break;
            }
            // Also reached for any mode value outside the enum, which is treated as passing.
            return new Result(inIsValid: true);
        }

        public override void ApplyDefaultRuleSetting(object value)
        {
            int intValue = GetActualValue(value);

            // Setting mode before targetValue leaves the rule checking equality against the
            // sample; for example, a sample of 5 then accepts only 5.
            mode = Mode.EQUAL;
            targetValue = intValue;
        }

        public override bool IsEmptyRule()
        {
            switch (mode)
            {
                case Mode.EQUAL:
                    return targetValue is null;
                case Mode.RANGE:
                    // A range with either bound set is not empty, since InternalValidate checks
                    // each bound on its own.
                    return targetRangeFrom is null && targetRangeTo is null;
                default:
                    return false;
            }
        }
    }
}
