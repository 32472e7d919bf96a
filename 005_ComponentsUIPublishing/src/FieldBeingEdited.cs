/*
 * Enum naming which field, if any, is currently being edited.
 */
namespace Components.UI.Publishing
{
    public enum FieldBeingEdited
    {
        None,
        Title,
        Custom,
        Comment
    }
}
