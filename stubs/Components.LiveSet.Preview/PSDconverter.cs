// Stand-in for the preview engine's Photoshop converter (native C++, not here): it converts nothing, so it always reports an error.
using System;

namespace Components.LiveSet.Preview
{
    public class PSDconverter : IDisposable
    {
        public PSDconverter(string infile, string outdir)
        {
        }

        public bool error()
        {
            return true;
        }

        public void Dispose()
        {
        }
    }
}
