namespace Application.WorkspaceDesigner;

/// <summary>
/// Supported kinds of workspaces.
/// </summary>
public enum WorkspaceType
{
    /// <summary>
    /// The label shown for a kind of workspace in the designer.
    /// </summary>
    [DisplayName("Interface")]
    INTERFACE,
    [DisplayName("Multiview")]
    MULTIVIEW,
}
