// An id with its display name (StripeRow lists the stages of the utility row with it).
namespace Modules.UI.Utilities
{
    public class am<TId, TName>
    {
        public am(TId id, TName name)
        {
            Id = id;
            Name = name;
        }

        public TId Id { get; }

        public TName Name { get; }
    }
}
