/*
 * Lists the canvas proportions a workspace can use, each with a display label.
 */
namespace Application.WorkspaceDesigner
{
    public enum AspectRatio
    {
        [DisplayName("16:9")]
        W16H9,
        [DisplayName("9:16")]
        H16W9,
        [DisplayName("Square")]
        SQUARE
    }
}
