namespace Modules2.Replay.WPF
{
    
    // Enables hashed lookup of a clip's start time per angle.
    public struct HashKey
    {
        public readonly Clip Clip;
        public readonly int Angle;

        public HashKey(Clip clip, int angle)
        {
            Clip = clip;
            Angle = angle;
        }
        // Override Equals to compare the contents of the struct, not the reference
        public override bool Equals(object obj)
        {
            if (obj is HashKey)
            {
                HashKey other = (HashKey)obj;
                // Clip is compared with ==, so two keys match only if that comparison on Clip says
                // so.
                return this.Clip == other.Clip
                    &&
                this.Angle == other.Angle;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Keys that are equal under Equals must also hash equally for dictionary lookups to
            // find them.
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
