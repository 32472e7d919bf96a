namespace Application.UI.NDIRouting
{
    /// <summary>
    /// One NDI sender: its full NDI name ("HOST (Name)"), the name a route is made to, and the name
    /// under its host.
    /// </summary>
    public class TxTreeItemVM
    {
        public TxTreeItemVM(string fullName, string name)
        {
            FullName = fullName;
            Name = name;
        }

        public string FullName { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
