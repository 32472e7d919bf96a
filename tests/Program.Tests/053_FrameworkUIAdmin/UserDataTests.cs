using Framework.UI.Admin.TELDEVEL;
using Xunit;

namespace Program.Tests.FrameworkUIAdmin
{
    // The customer form of the registration (UserData) and its field rules.
    public class UserDataTests
    {
        [Fact]
        public void FieldRulesAcceptGoodAndRefuseBadInput()
        {
            Assert.True(UserData.IsValidEmail("jane.doe+news@studio-one.example"));
            Assert.False(UserData.IsValidEmail("jane doe@studio.example"));
            Assert.False(UserData.IsValidEmail(".jane@studio.example"));

            Assert.False(UserData.NotValidCompanyName("Studio 1 (Zürich) & Co."));
            Assert.True(UserData.NotValidCompanyName("Studio <1>"));

            Assert.False(UserData.NotValidFirstLastName("Anne-Marie O'Neil"));
            Assert.True(UserData.NotValidFirstLastName("R2D2"));

            Assert.False(UserData.NotValidPostalCode("SW1A 1AA"));
            Assert.True(UserData.NotValidPostalCode("sw1a 1aa"));
            Assert.True(UserData.NotValidPostalCode("12"));
        }

        [Fact]
        public void EmptyFormFailsOnItsFirstField()
        {
            var form = new UserData();
            Assert.False(form.IsCompanyNameNotValid);

            Assert.False(form.IsAllTextFieldDataValid());
            Assert.True(form.IsCompanyNameNotValid);
            Assert.Equal(nameof(Framework.UI.Localization.Strings.CompanyNamefieldCantBeEmpty), form.CompanyNameError);
        }

        [Fact]
        public void CompanySizeMustBeAPositiveNumber()
        {
            var form = new UserData { CompanySizeStr = "0" };
            Assert.True(form.IsCompanySizeStrNotValid);
            Assert.Equal(nameof(Framework.UI.Localization.Strings.InvalidValueInTheCompanySizeField), form.CompanySizeStrError);

            form.CompanySizeStr = " 12 ";
            Assert.False(form.IsCompanySizeStrNotValid);
        }
    }
}
