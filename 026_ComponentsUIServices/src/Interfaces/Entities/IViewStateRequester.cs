namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// <para>Classes that need to load and save IViewStateElement can implement this interface.<br/>
    /// Through ViewState service, an IViewStateRquester root node will have its view state requster hierarchy<br/>
    /// initialized. From there the implemeting class can request to load/save viewstates from the IViewStateElement hierarchy.<br/>
    /// Do not forget to save the view state.</p>
    /// </summary>
    public interface IViewStateRequester
    {
        /// <summary>
        /// <para>Return the IViewStateRequester parent if any or null.<br/>
        /// The implementour should keep a reference to its parent through the ViewState service.</p>
        /// </summary>
        IViewStateRequester ParentViewStateRequester { get; set; }

        /// <summary>
        /// <para>Gets/Sets the unique name of the implementour's IViewStateElement.</para>
        /// </summary>
        string ViewStateElementName { get; set; }

        /// <summary>
        /// <para>Returns the list IViewStateRequester children. If the child is null, the hierarchy was not initialized with the
        /// children flag set. Or this implementour choice not to provide children.</para>
        /// </summary>
        IViewStateRequester[] ViewStateRequesterChildren { get; }

        /// <summary>
        /// <para>Gets/Sets the IViewStateElement of the implementour.</para>
        /// <para> During view state initialization, the view state root is set for each element prior to being initialized. </para> 
        /// </summary>
        IViewStateElement ViewState { get; set; }

        /// <summary>
        /// <para>Called when the IViewState is ready to initialize.</para>
        /// </summary>
        void ViewStateInitializeBegin();

        /// <summary>
        /// <para>Called when the IViewState finished initializing. If saving was not disabled
        /// save the state using GetChild(name, true) and ComponentAdd an object to save.
        /// Associate an event handler to the object property change notification.
        /// Save with IsDirty is true.</para>
        /// </summary>
        void ViewStateInitializeEnd();
    }
}
