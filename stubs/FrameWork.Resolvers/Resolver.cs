// Stand-in for the standalone DDR program's vendor media path resolvers: that program is not part of this product.
namespace FrameWork.Resolvers
{
    /// <summary>
    /// The standalone program's resolution of vendor media paths: no resolver is here, so a path
    /// resolves to itself.
    /// </summary>
    public class ResolverPool
    {
        public static ResolverPool Singleton { get; } = new ResolverPool();

        public Resolver GetResolver(string name)
        {
            return new Resolver();
        }
    }

    public class Resolver
    {
        public string MakeResolution(string path, out string vendorFilename, bool all)
        {
            vendorFilename = path;
            return path;
        }
    }
}
