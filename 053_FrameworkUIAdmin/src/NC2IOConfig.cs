using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the NC2 IO module: the NC1 IO module's, with 4K.
    /// </summary>
    internal class NC2IOConfig : NC1IOConfig
    {
        public override string Name { get { return "NC2IO"; } }
        public override ProductType ProductType { get { return ProductType.NC2IO; } }
        public override string VerboseName { get { return "ZennoNia NC2 IO"; } }
        public override string GenericName { get { return "NC2"; } }
        public override bool Supports4kp60 { get { return true; } }
        public override bool Supports4kp30 { get { return true; } }
        public override string LauncherScriptPath { get { return @"NC2IO.xml"; } }
    }
}
