namespace Components.UI.Services.Interfaces.Constants
{
    public enum OutputAudioType
    {
        /// <summary>
        /// Values run from no audio, through matching the source, to routing the audio to master,
        /// aux or an input.
        /// </summary>
        None, // output w/o audio
        MatchSource, // output have the same audio as source
        Master, // output pass audio to master
        Aux,// output pass audio to aux
        Input// output pass audio to input
    }
}
