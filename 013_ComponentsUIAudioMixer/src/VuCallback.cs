/*
 * Forwards every state-change notification, whatever its data type, to the owning mixer as a
 * VU-thread wake-up.
 */
using FrameWork.Communication4.CLR;
using Components.UI.AudioMixer;
using FrameWork.Data.AudioMixer;


namespace Components.UI.AudioMixer
{
    public class VuCallback : ManagedEvent
    {
        protected AudioMixer4 _parent;

        public VuCallback(AudioMixer4 mixer)
        {
            _parent = mixer;
        }

        /// <summary>
        /// The data is not read; the notification itself is what matters.
        /// </summary>
        public override void Changed<T>(StateData<T> data)
        {
            _parent.NotifyVuThreadOfChange();
        }
    }
}
