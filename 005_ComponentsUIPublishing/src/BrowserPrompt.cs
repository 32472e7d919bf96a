/*
 * A dialog model that holds only a title, which Clone copies into a new instance.
 */
#region

using Framework.UI;

#endregion

namespace Components.UI.Publishing;

public class BrowserPrompt : DialogModel
{
    public string DialogTitle { get; set; }

    public override object Clone()
    {
        return new BrowserPrompt { DialogTitle = DialogTitle };
    }
}
