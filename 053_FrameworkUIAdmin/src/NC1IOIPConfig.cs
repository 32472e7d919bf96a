using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the NC1 IO module (IP): the SDI module's, with its own type and launcher;
    /// RegistrationWindowTELDEVEL shows the NC1IOIP logo for its type.
    /// </summary>
    internal class NC1IOIPConfig : NC1IOConfig
    {
        public override string Name { get { return "NC1IOIP"; } }
        public override ProductType ProductType { get { return ProductType.ConnectTetraOHFIP; } }
        public override string VerboseName { get { return "ZennoNia NC1 IO IP"; } }
        public override string LauncherScriptPath { get { return @"NC1IO IP.xml"; } }
    }
}
