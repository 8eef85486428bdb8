using IXVELIO.Validations;
using IXVELIO.Validations.ValidationRules;
using Xunit;

namespace IXVELIO.Tests
{
    public class ValidationTests
    {
        [Fact]
        public void ValidatorFailsWhenOneOfItsRulesFails()
        {
            var validator = new Validator();
            validator.rules.Add(new IntRule { mode = IntRule.Mode.EQUAL, targetValue = 2 });
            validator.rules.Add(new IntRule { mode = IntRule.Mode.RANGE, targetRangeFrom = 4, targetRangeTo = 8 });

            validator.Validate(2);

            Assert.False(validator.isValid);
            Assert.Single(validator.errMsgs);
        }
    }
}
