/*
 * A confirmation dialog model with no data of its own; Clone copies only DialogResult into a new
 * instance.
 */
namespace DataLinkConfiguration
{
    public class DeleteConfirmationDialogModel : Framework.UI.DialogModel
    {
        public DeleteConfirmationDialogModel()
        {
        }

        public override object Clone()
        {
            return new DeleteConfirmationDialogModel
            {
                DialogResult = DialogResult
            };
        }
    }
}
