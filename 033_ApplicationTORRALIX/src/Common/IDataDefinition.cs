// Moved here, unchanged, from 058_Application/src/Application/TORRALIX/Common/DataDefinitions.cs: the namespace is this part's src/Common.
namespace Application.TORRALIX.Common
{
    /// <summary>
    /// Marker interface for data definitions
    /// </summary>
    public interface IDataDefinition
    {
    }
}
