using System.IO;

namespace Components.UI.LiveSetControls.Resources
{
    /// <summary>
    /// The live sets shipped inside this assembly, used when no set file can be read.
    /// </summary>
    public static class DefaultLiveSets
    {
        private const string Default_2_Layer_LiveSetResourceName = "Components.UI.LiveSetControls.Resources.DefaultLiveSets.2 Layer.LiveSet";

        /// <summary>
        /// The bytes of the embedded "2 Layer.LiveSet".
        /// </summary>
        public static byte[] Default_2_Layer_LiveSet
        {
            get
            {
                using (Stream stream = typeof(DefaultLiveSets).Assembly.GetManifestResourceStream(Default_2_Layer_LiveSetResourceName))
                using (MemoryStream bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
        }
    }
}
