/*
 * Contract for an action that can be undone and then redone.
 */
namespace Modules2.Replay.WPF.UndoRedo;

public interface IUndoRedo
{
    void Undo();
    void Redo();
}
