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

        /// <summary>The form 022's importers create by reflection (ImportConfiguration, TranscoderService); the stand-in reads nothing either way.</summary>
        public MediaInfoReader(string sourceLocation, bool readInfoOnly) : this(sourceLocation)
        {
        }

        public string SourceLocation { get; }

        public override void Process()
        {
            HasError = true;
            RaiseProcessCompleted();
        }
    }
}
