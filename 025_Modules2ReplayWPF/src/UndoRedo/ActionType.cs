/*
 * Kinds of undoable range actions, with fixed numeric values.
 */
namespace Modules2.Replay.WPF.UndoRedo
{
    public enum ActionType
    {
        InsertRange = 0,
        DeleteRange = 1,
        MoveRange = 2
    }
}
