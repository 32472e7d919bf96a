namespace Components.UI.CG
{
    using FrameWork.Communication4.CLR;

    /// <summary>
    /// The change event of a title editor's data link settings state: each change published
    /// under the state's name calls the editor's OnDataLinkChanged.
    /// </summary>
    public class DataLinkCallback : ManagedEvent
    {
        private readonly IHasDatalink _owner;

        public DataLinkCallback(IHasDatalink owner)
        {
            _owner = owner;
        }

        public override void Changed<T>(StateData<T> data)
        {
            _owner.OnDataLinkChanged();
        }
    }
}
