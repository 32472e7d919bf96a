/*
 * Lists the fixed set of 80 selectable tags, each paired through two attributes with a label for
 * people and a lowercase identifier string. Members take implicit integer values 0 to 79 in
 * declaration order, so any code that keeps the numeric value rather than the name depends on that
 * order staying the same.
 */
namespace Application.WorkspaceDesigner;

/// <summary>
/// Relevant interface tags that may be configured to appear in workspaces.
/// </summary>
public enum Tag
{
    /// <summary>
    /// INPUT_1 through INPUT_44 hold values 0 to 43, so INPUT_n has value n − 1; the identifier
    /// drops the underscore and uses no padding, e.g. INPUT_10 maps to "input10".
    /// </summary>
    [DisplayName("Input 1")]
    [TagName("input1")]
    INPUT_1,
    [DisplayName("Input 2")]
    [TagName("input2")]
    INPUT_2,
    [DisplayName("Input 3")]
    [TagName("input3")]
    INPUT_3,
    [DisplayName("Input 4")]
    [TagName("input4")]
    INPUT_4,
    [DisplayName("Input 5")]
    [TagName("input5")]
    INPUT_5,
    [DisplayName("Input 6")]
    [TagName("input6")]
    INPUT_6,
    [DisplayName("Input 7")]
    [TagName("input7")]
    INPUT_7,
    [DisplayName("Input 8")]
    [TagName("input8")]
    INPUT_8,
    [DisplayName("Input 9")]
    [TagName("input9")]
    INPUT_9,
    [DisplayName("Input 10")]
    [TagName("input10")]
    INPUT_10,
    [DisplayName("Input 11")]
    [TagName("input11")]
    INPUT_11,
    [DisplayName("Input 12")]
    [TagName("input12")]
    INPUT_12,
    [DisplayName("Input 13")]
    [TagName("input13")]
    INPUT_13,
    [DisplayName("Input 14")]
    [TagName("input14")]
    INPUT_14,
    [DisplayName("Input 15")]
    [TagName("input15")]
    INPUT_15,
    [DisplayName("Input 16")]
    [TagName("input16")]
    INPUT_16,
    [DisplayName("Input 17")]
    [TagName("input17")]
    INPUT_17,
    [DisplayName("Input 18")]
    [TagName("input18")]
    INPUT_18,
    [DisplayName("Input 19")]
    [TagName("input19")]
    INPUT_19,
    [DisplayName("Input 20")]
    [TagName("input20")]
    INPUT_20,
    [DisplayName("Input 21")]
    [TagName("input21")]
    INPUT_21,
    [DisplayName("Input 22")]
    [TagName("input22")]
    INPUT_22,
    [DisplayName("Input 23")]
    [TagName("input23")]
    INPUT_23,
    [DisplayName("Input 24")]
    [TagName("input24")]
    INPUT_24,
    [DisplayName("Input 25")]
    [TagName("input25")]
    INPUT_25,
    [DisplayName("Input 26")]
    [TagName("input26")]
    INPUT_26,
    [DisplayName("Input 27")]
    [TagName("input27")]
    INPUT_27,
    [DisplayName("Input 28")]
    [TagName("input28")]
    INPUT_28,
    [DisplayName("Input 29")]
    [TagName("input29")]
    INPUT_29,
    [DisplayName("Input 30")]
    [TagName("input30")]
    INPUT_30,
    [DisplayName("Input 31")]
    [TagName("input31")]
    INPUT_31,
    [DisplayName("Input 32")]
    [TagName("input32")]
    INPUT_32,
    [DisplayName("Input 33")]
    [TagName("input33")]
    INPUT_33,
    [DisplayName("Input 34")]
    [TagName("input34")]
    INPUT_34,
    [DisplayName("Input 35")]
    [TagName("input35")]
    INPUT_35,
    [DisplayName("Input 36")]
    [TagName("input36")]
    INPUT_36,
    [DisplayName("Input 37")]
    [TagName("input37")]
    INPUT_37,
    [DisplayName("Input 38")]
    [TagName("input38")]
    INPUT_38,
    [DisplayName("Input 39")]
    [TagName("input39")]
    INPUT_39,
    [DisplayName("Input 40")]
    [TagName("input40")]
    INPUT_40,
    [DisplayName("Input 41")]
    [TagName("input41")]
    INPUT_41,
    [DisplayName("Input 42")]
    [TagName("input42")]
    INPUT_42,
    [DisplayName("Input 43")]
    [TagName("input43")]
    INPUT_43,
    [DisplayName("Input 44")]
    [TagName("input44")]
    INPUT_44,
    /// <summary>
    /// Here the identifier prefix differs from the label: V3 is shown as "M/E 3" but identified as
    /// "v3". V1 takes value 44, right after INPUT_44, so adding an input above would shift every
    /// value from here on.
    /// </summary>
    [DisplayName("M/E 1")]
    [TagName("v1")]
    V1,
    [DisplayName("M/E 2")]
    [TagName("v2")]
    V2,
    [DisplayName("M/E 3")]
    [TagName("v3")]
    V3,
    [DisplayName("M/E 4")]
    [TagName("v4")]
    V4,
    [DisplayName("M/E 5")]
    [TagName("v5")]
    V5,
    [DisplayName("M/E 6")]
    [TagName("v6")]
    V6,
    [DisplayName("M/E 7")]
    [TagName("v7")]
    V7,
    [DisplayName("M/E 8")]
    [TagName("v8")]
    V8,
    /// <summary>
    /// DDR1 to DDR4 take values 52 to 55, and GFX1 and GFX2 below take 56 and 57.
    /// </summary>
    [DisplayName("DDR 1")]
    [TagName("ddr1")]
    DDR1,
    [DisplayName("DDR 2")]
    [TagName("ddr2")]
    DDR2,
    [DisplayName("DDR 3")]
    [TagName("ddr3")]
    DDR3,
    [DisplayName("DDR 4")]
    [TagName("ddr4")]
    DDR4,
    [DisplayName("GFX 1")]
    [TagName("gfx1")]
    GFX1,
    [DisplayName("GFX 2")]
    [TagName("gfx2")]
    GFX2,
    /// <summary>
    /// Buffer labels spell the word out while identifiers use "bfr", e.g. "Buffer 12" maps to
    /// "bfr12"; BFR1 to BFR15 hold values 58 to 72.
    /// </summary>
    [DisplayName("Buffer 1")]
    [TagName("bfr1")]
    BFR1,
    [DisplayName("Buffer 2")]
    [TagName("bfr2")]
    BFR2,
    [DisplayName("Buffer 3")]
    [TagName("bfr3")]
    BFR3,
    [DisplayName("Buffer 4")]
    [TagName("bfr4")]
    BFR4,
    [DisplayName("Buffer 5")]
    [TagName("bfr5")]
    BFR5,
    [DisplayName("Buffer 6")]
    [TagName("bfr6")]
    BFR6,
    [DisplayName("Buffer 7")]
    [TagName("bfr7")]
    BFR7,
    [DisplayName("Buffer 8")]
    [TagName("bfr8")]
    BFR8,
    [DisplayName("Buffer 9")]
    [TagName("bfr9")]
    BFR9,
    [DisplayName("Buffer 10")]
    [TagName("bfr10")]
    BFR10,
    [DisplayName("Buffer 11")]
    [TagName("bfr11")]
    BFR11,
    [DisplayName("Buffer 12")]
    [TagName("bfr12")]
    BFR12,
    [DisplayName("Buffer 13")]
    [TagName("bfr13")]
    BFR13,
    [DisplayName("Buffer 14")]
    [TagName("bfr14")]
    BFR14,
    [DisplayName("Buffer 15")]
    [TagName("bfr15")]
    BFR15,
    /// <summary>
    /// The unnumbered tags start at value 73, and from here on each identifier is exactly the
    /// member name in lowercase, as "preview_scopes" for PREVIEW_SCOPES.
    /// </summary>
    [DisplayName("Preview")]
    [TagName("preview")]
    PREVIEW,
    [DisplayName("Program")]
    [TagName("program")]
    PROGRAM,
    /// <summary>
    /// ME_FOLLOW and ME_PREVIEW are labelled with "ME" and no slash, unlike the "M/E" labels of V1
    /// to V8, so a label prefix alone does not group them together.
    /// </summary>
    [DisplayName("ME Follow")]
    [TagName("me_follow")]
    ME_FOLLOW,
    [DisplayName("ME Preview")]
    [TagName("me_preview")]
    ME_PREVIEW,
    [DisplayName("Waveform")]
    [TagName("waveform")]
    WAVEFORM,
    [DisplayName("Vectorscope")]
    [TagName("vectorscope")]
    VECTORSCOPE,
    /// <summary>
    /// PREVIEW_SCOPES is the last member, value 79; new members added after it leave every existing
    /// value unchanged.
    /// </summary>
    [DisplayName("Preview Scopes")]
    [TagName("preview_scopes")]
    PREVIEW_SCOPES,
}
