using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL
{
    /// <summary>
    /// Each member's numeric value is the licence product code itself, so values must stay unique
    /// and unchanged. The String attribute supplies the display name and each ContainerType
    /// attribute one allowed pairing of container value and code string.
    /// </summary>
    public enum TELDEVELProductCode : uint
    {
        [String("Vectar Plus")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        VL_TELDEVEL_ID_VIZ_VECTAR_PLUS = 0x0002E630,
        /// <summary>
        /// This shares the display name and container list of the member above under a different
        /// product code, so a lookup from display name to member can match either one.
        /// </summary>
        [String("Vectar Plus")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        VL_TELDEVEL_ID_VIZ_VECTAR_CORE = 0x001CFDE0,
        [String("Vectar Plus with embedded Viz Engine")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        VL_TELDEVEL_ID_LIVE_PROD_PREMIUM = 0x00200B20,
        [String("3Play by Viz Now")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        VL_TELDEVEL_ID_3P2_VIZ_NOW = 0x002C4020,
        [String("IxteZo Core")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        VL_TELDEVEL_ID_3_IXTEZO_CORE = 0x0004BAF0,
        [String("IxteZo 2 Elite")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        VL_TELDEVEL_ID_3_IXTEZO_2_ELITE = 0x0004BAFC,
        [String("LorraVel Core")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        VL_TELDEVEL_ID_3_LORRAVEL_CORE = 0x00050910,
        [String("LorraVel Tetra")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        VL_TELDEVEL_ID_3_LORRAVEL_TETRA = 0x00050911,
        [String("IxteZo Vizion")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        VL_TELDEVEL_ID_3_IXTEZO_3 = 0x0004BAF7,
        [String("IxteZo Mini S")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        VL_TELDEVEL_ID_3_IXTEZO_MINI_CODE = 0x0004BAF8,
        /// <summary>
        /// Carries no ContainerType attributes, so no container pairing ever matches it; 0xFFFFFFFF
        /// is the largest uint and stands for a product that is not set.
        /// </summary>
        [String("Unknown")]
        VL_TELDEVEL_ID_NOT_SET = 0xFFFFFFFF
    }
}
