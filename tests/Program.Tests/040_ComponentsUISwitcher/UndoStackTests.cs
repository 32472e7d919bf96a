using Components.UI.Switcher;
using Xunit;

namespace Program.Tests.ComponentsUISwitcher
{
    // The switcher's undo and redo stacks keep the newest states up to their size (100 in the
    // view model): a push past the limit drops the oldest. SwitcherViewModel's undo and redo
    // (SwitcherViewModel.16.cs), which push and pop them, are WPF objects.
    public class UndoStackTests
    {
        [Fact]
        public void PushingPastTheLimitDropsTheOldest()
        {
            var stack = new StackSizeLimited<int>(3);
            for (int i = 1; i <= 5; i++)
                stack.Push(i);

            Assert.Equal(3, stack.Count);
            Assert.Equal(5, stack.Peek());
            Assert.Equal(5, stack.Pop());
            Assert.Equal(4, stack.Pop());
            Assert.Equal(3, stack.Pop());
            Assert.Empty(stack);
        }
    }
}
