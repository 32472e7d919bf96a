using Components.UI.Services.Interfaces.Entities;
using System.Diagnostics.CodeAnalysis;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// <p>Allows to register IViewStateRequester to the view state service.<br/>
    /// Also allows to initialize IViewStateRequester form the deserialized IViewStateElement state from disk.
    /// </p>
    /// </summary>
    public interface IViewStateService
    {
        /// <summary>
        /// <p>Register a IViewStateRequester hierarchy to the IViewStateService. This is expected to happen before the call to Initialize().</p>
        /// </summary>
        /// <param name="name">The IViewStateRequster element name.</param>
        /// <param name="viewStateRequester">The IViewStateRequester instance</param>
        /// <param name="children">Does the IViewStateRequester provides children IViewStateRequester intances ?</param>
        void RegisterRequester(string name, IViewStateRequester viewStateRequester, bool children);

        /// <summary>
        /// <p>Initialize a IViewStateRequester hierarchy with their IViewStateElement if any.<br/>
        /// Also calls IViewStateRequester.ViewStateInitializeBegin and ViewStateInitializeEnd for each requester
        /// down the hierarchy.</p>
        /// </summary>
        /// <param name="viewStateRequester">The root parent IViewStateRequester</param>
        /// <param name="children">Does the IViewStateRequeseter provides children requester instances ?</param>
        void Initialize(IViewStateRequester viewStateRequester, bool children);
    }
}
#nullable disable
