/*
 * Maps product codes to a display text and a set of container pairings, all held as attributes on
 * the members of one uint-backed enum. Each pairing couples 6000203 or 6001709 with a
 * four-character code string. Apart from the unset marker, the members fall into three groups by
 * the pairings they carry, and the lower-range codes and the 0x7E0000xx run share these groups.
 * One member at the largest uint value marks an unset code and has no pairings.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL
{
    /// <summary>
    /// The uint base lets 0xFFFFFFFF and the 0x7E0000xx values fit; with an int base, 0xFFFFFFFF
    /// would not compile as a constant.
    /// </summary>
    public enum TELDEVELProductCode : uint
    {
        /// <summary>
        /// This member carries the full group of seven pairings. 200D and 1000 occur with both
        /// numbers, 2002 and 3000 only with 6000203, and 2000 only with 6001709.
        /// </summary>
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
        /// This member shares its display text with the member above but has a different value, so
        /// the text alone cannot tell these two codes apart.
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
        /// <summary>
        /// This member takes a four-pairing group that is a subset of the seven: 2002 and 1000 with
        /// 6000203, and 1000 and 2000 with 6001709.
        /// </summary>
        [String("3Play by Viz Now")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        VL_TELDEVEL_ID_3P2_VIZ_NOW = 0x002C4020,
        /// <summary>
        /// The two-pairing group starts here: 200E with 6000203 and 2003 with 6001709. Neither code
        /// string appears in any other group.
        /// </summary>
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
        /// <summary>
        /// Values in this family are not in declaration order: 0x0004BAF7 and 0x0004BAF8 follow
        /// 0x0004BAFC, so sorting by value gives a different order.
        /// </summary>
        [String("IxteZo Vizion")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        VL_TELDEVEL_ID_3_IXTEZO_3 = 0x0004BAF7,
        [String("IxteZo Mini S")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        VL_TELDEVEL_ID_3_IXTEZO_MINI_CODE = 0x0004BAF8,
        /// <summary>
        /// The codes that the product configs name. Their values (0x7E0000xx) lie apart from the
        /// codes above; each takes the container pairings of its product family above.
        /// </summary>
        [String("Vectar")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        SELROTO_VECTAR = 0x7E000001,
        /// <summary>
        /// Each seven-pairing member repeats the whole list, so a change to that group must be made
        /// on every such member.
        /// </summary>
        [String("ZennoNia NDI Codec")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        SELROTO_ZENNONIA_NDI_CODEC = 0x7E000002,
        [String("Connect 7")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        SELROTO_CONNECT_7 = 0x7E000003,
        [String("Vectar Core 3D Elements")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        VECTAR_CORE_3D_ELEMENTS = 0x7E000004,
        [String("Vectar Plus Core Basic Elements")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        VECTAR_PLUS_CORE_BASIC_ELEMENTS = 0x7E000005,
        [String("Vectar Plus Core DVE Element")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "200D")]
        [ContainerType(6000203, "3000")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "200D")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        VECTAR_PLUS_CORE_DVE_ELEMENT = 0x7E000006,
        /// <summary>
        /// The config codes of the two-pairing family start here and continue the same 0x7E0000xx
        /// sequence as the config codes of the other groups.
        /// </summary>
        [String("LorraVel Tetra via Multiview")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        SELROTO_TETRA_VIA_MULTIVIEW = 0x7E000007,
        [String("LorraVel Tetra Multiview")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        SELROTO_TETRA_MULTIVIEW = 0x7E000008,
        /// <summary>
        /// TC_MiniS below is defined from this member, so changing this value changes both names.
        /// </summary>
        [String("TC Mini S")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        TcMiniS = 0x7E000009,
        /// <summary>
        /// Another name of TcMiniS: one code under both names.
        /// </summary>
        [String("TC Mini S")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        TC_MiniS = TcMiniS,
        [String("TC Mini S Subscription")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        TcMiniSSub = 0x7E00000A,
        [String("TC2 Elite Bundle")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        TC2EliteBundle = 0x7E00000B,
        [String("1-N-1")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        ONE_N_ONE = 0x7E00000C,
        /// <summary>
        /// This is the only config code with the four-pairing group, which it shares with the
        /// lower-range member of that group.
        /// </summary>
        [String("3Play 3P2 Software")]
        [ContainerType(6000203, "2002")]
        [ContainerType(6000203, "1000")]
        [ContainerType(6001709, "1000")]
        [ContainerType(6001709, "2000")]
        PRODUCT_3PUPLAY_3P2_SW = 0x7E00000D,
        [String("IxteZo I")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        eTELDEVELProducts_IxteZo_I = 0x7E00000E,
        /// <summary>
        /// The config run ends at 0x7E00000F with no gaps from 0x7E000001. A new code given an
        /// existing value would compile without error as an alias, like TC_MiniS.
        /// </summary>
        [String("IxteZo Vizion NDI Recorders")]
        [ContainerType(6000203, "200E")]
        [ContainerType(6001709, "2003")]
        eTELDEVELProducts_IxteZoVizion_NDIRecorders = 0x7E00000F,
        /// <summary>
        /// The largest uint value marks an unset code. It has a display text but no ContainerType,
        /// so it pairs with no container.
        /// </summary>
        [String("Unknown")]
        VL_TELDEVEL_ID_NOT_SET = 0xFFFFFFFF
    }
}
