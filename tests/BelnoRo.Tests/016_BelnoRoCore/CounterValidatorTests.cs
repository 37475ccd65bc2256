using BelnoRo.Core.Data;
using Xunit;

namespace BelnoRo.Tests.Core
{
    public class CounterValidatorTests
    {
        [Fact]
        public void ACounterStartedAtAValueAcceptsTheValueThatFollowsIt()
        {
            var validator = new CounterSyncValidator(5, 8);

            validator.Validate(6);

            Assert.False(validator.Invalid);
        }
    }
}
