/*
 * Reads the ContainerTypeAttribute entries declared on the product code's enum member.
 */
using System.Reflection;

namespace Framework.Licensing.TELDEVEL;

public static class TELDEVELProductCodeExtensions
{
    public static List<TELDEVELContainerType> GetContainerTypes(this TELDEVELProductCode productCode, bool useTestEnvironment)
    {
        // Keeps only the container types whose firm code matches the requested test or production
        // environment.
        return typeof(TELDEVELProductCode).GetField(productCode.ToString())!.GetCustomAttributes<ContainerTypeAttribute>()
            .Where(x => x.ContainerType.TestEnvironment == useTestEnvironment).Select(x => x.ContainerType).ToList();
    }
}
