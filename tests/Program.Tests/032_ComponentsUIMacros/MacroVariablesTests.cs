using System.Collections.Generic;
using Components.UI.Config;
using Components.UI.Macros;
using Xunit;

namespace Program.Tests.ComponentsUIMacros
{
    // Macro variables: the {name} references that a command's value expands, the rule for a
    // variable's name, and the assignments that SetVariable turns away before it expands anything.
    // (A valid assignment goes on to ConfigurationManager's data link, whose type starts the WPF
    // application layer, so it does not run here.)
    public class MacroVariablesTests
    {
        [Fact]
        public void FindsEachBracedNameInOrder()
        {
            string text = "take {cam} at {speed_1}, then {cam}";

            Assert.Equal(new[] { "cam", "speed_1", "cam" }, MacroVariables.FindVars(ref text));
        }

        [Fact]
        public void EmptyNestedAndUnclosedBracesGiveNoExtraNames()
        {
            string text = "{} {x{y} {open";

            Assert.Equal(new[] { "xy" }, MacroVariables.FindVars(ref text));
        }

        [Theory]
        [InlineData("_tmp2", true)]
        [InlineData("2nd", false)]
        public void NameStartsWithoutADigitAndHoldsOnlyLettersDigitsAndUnderscores(string name, bool valid)
        {
            Assert.Equal(valid, MacroVariables.IsVariableNameValid(name));
        }

        [Fact]
        public void InvalidNameIsReportedAndSetsNothing()
        {
            var vars = new Dictionary<string, string> { ["a"] = "1" };
            int before = NotificationSystem.Instance.MessageQueue.Count;

            MacroVariables.SetVariable("{my var}=5", ref vars, false);
            MacroVariables.SetVariable("%link%=5", ref vars, false);

            Assert.Equal(before + 2, NotificationSystem.Instance.MessageQueue.Count);
            Assert.Equal(new Dictionary<string, string> { ["a"] = "1" }, vars);
        }

        [Fact]
        public void TextWithoutAssignmentIsIgnored()
        {
            var vars = new Dictionary<string, string>();
            int before = NotificationSystem.Instance.MessageQueue.Count;

            MacroVariables.SetVariable("count", ref vars, false);
            MacroVariables.SetVariable("=5", ref vars, false);

            Assert.Empty(vars);
            Assert.Equal(before, NotificationSystem.Instance.MessageQueue.Count);
        }
    }
}
