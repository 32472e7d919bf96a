// Stand-in for the engine's media information reader (Processing.FileReader.Main.CLR.MediaInfoReader): the native video engine is not here.
using Processing.FileReader.Main.CLR.Base;

namespace Processing.FileReader.Main.CLR
{
    /// <summary>
    /// There is no decoder: processing ends at once with an error and nothing read.
    /// </summary>
    public class MediaInfoReader : BaseMediaInfoReader
    {
        public MediaInfoReader(string sourceLocation)
        {
            SourceLocation = sourceLocation;
        }

        public string SourceLocation { get; }

        public override void Process()
        {
            HasError = true;
            RaiseProcessCompleted();
        }
    }
}
