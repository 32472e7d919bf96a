using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Entities;
using Xunit;

namespace Program.Tests.ComponentsUISwitcher
{
    // The switcher's undo and redo stacks keep the newest states up to their size (100 in the
    // view model): a push past the limit drops the oldest.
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

        [Fact]
        public void PoppingAnEmptyStackThrows()
        {
            var stack = new StackSizeLimited<string>(2);
            Assert.ThrowsAny<System.Exception>(() => stack.Pop());
        }

        // The placement values a keyer saves with its state.
        [Fact]
        public void PlacementValuesRoundTripThroughTheirText()
        {
            var crop = new Crop { Left = 10, Top = 2.5, Right = 0, Bottom = 50, Feather = 0.1 };
            Assert.True(Crop.TryParse(crop.GetSerialization(), out Crop read));
            Assert.Equal(crop, read);

            // An older crop without a feather reads with none.
            Assert.True(Crop.TryParse("1,2,3,4", out Crop old));
            Assert.Equal(0, old.Feather);
            Assert.False(Scale.TryParse("1", out _));
            Assert.False(Rotation.TryParse("1,x,3", out _));

            var scale = new Scale { Horizontoal = 0.5, Vertical = 2 };
            Assert.True(Scale.TryParse(scale.GetSerialization(), out Scale s));
            Assert.True(s == scale);
        }
    }
}
