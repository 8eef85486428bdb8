/*
 * Provides the base for validation rules: each rule keeps its latest Result in validationResult,
 * which starts as a passing Result and is replaced by derived Validate overrides. The virtual
 * members here either do nothing or report a non-empty rule, so derived rules override the parts
 * they support. Result carries a pass flag and a message and raises property change notifications
 * for both.
 */
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.ComponentModel;

namespace IXVELIO.Validations.ValidationRules
{
    public class Rule : ObjectWithApplyDefaultValue
    {
        private Result myValidationResult;

        /// <summary>
        /// Excluded from Newtonsoft.Json serialization, so the last outcome is not written out with
        /// the rule's settings.
        /// </summary>
        [JsonIgnore]
        public Result validationResult
        {
            get => myValidationResult;
            set
            {
                // Result does not override Equals, so this is a reference check, and each newly
                // built Result raises a change notification even when its contents match.
                if (object.Equals(myValidationResult, value))
                    return;

                myValidationResult = value;
                OnPropertyChanged(nameof(validationResult));
            }
        }

        public Rule()
        {
            // Starts the rule in a passing state so that validationResult is not null before the
            // first Validate call.
            ResetIsValid();
        }

        public void ResetIsValid() => validationResult = new Result(inIsValid: true);
        public virtual void Validate(object value)
        {
        }

        public virtual bool IsEmptyRule()
        {
            return false;
        }

        public virtual void ApplyDefaultRuleSetting(object value)
        {
        }
        public class Result : INotifyPropertyChanged
        {
            private bool myIsValid;
            private string myValidatedMsg;

            public bool isValid
            {
                get => myIsValid;
                set
                {
                    if (myIsValid == value)
                        return;

                    myIsValid = value;
                    OnPropertyChanged(nameof(isValid));
                }
            }

            public string validatedMsg
            {
                get => myValidatedMsg;
                set
                {
                    if (string.Equals(myValidatedMsg, value, StringComparison.Ordinal))
                        return;

                    myValidatedMsg = value;
                    OnPropertyChanged(nameof(validatedMsg));
                }
            }

            public Result(bool inIsValid, string inValidatedMsg = null)
            {
                // A failing Result is rejected when its message fails the IsNullOrEmpty check, so
                // code that shows an invalid result has text to display.
                if (inIsValid == false && inValidatedMsg.IsNullOrEmpty(false))
                    throw new Exception("please provide the validated msg for invalid result");

                isValid = inIsValid;
                validatedMsg = inValidatedMsg;
            }

            /// <summary>
            /// Keeps subscribed handlers out of binary serialization of the Result.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                // Copying the delegate first avoids a race in which the last handler unsubscribes
                // between the null check and the call.
                var handler = PropertyChanged;

                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
