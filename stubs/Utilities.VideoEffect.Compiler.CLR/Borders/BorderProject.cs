// Stand-in for Utilities.LiveSet.Compiler.CLR's BorderProject: the native LiveSet compiler that builds border projects is not here.
namespace Utilities.LiveSet.Compiler.CLR.Borders
{
    public static class BorderProject
    {
        /// <summary>
        /// The name that starts the border stream the compiler writes into a border file; a file
        /// holding such a stream is a border (052's BorderPreset looks for it). The name is this
        /// build's own.
        /// </summary>
        public const string DefaultBorderFilename = "Border";
    }
}
