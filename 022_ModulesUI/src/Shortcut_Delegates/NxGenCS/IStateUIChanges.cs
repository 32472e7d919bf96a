/*
 * Keeps the control surface in step with switcher state. It holds the target surface, runs setup,
 * refreshes stripes and transition delegates, and reacts to source, follow-preview and talkback
 * changes.
 */
using Components.UI.Shortcuts;
using Components.UI.Switcher;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface IStateUIChanges
    {
        IFlexCS TheFlex { get; set; }
        bool IsInitStateUIChanges { get; set; }

        void Init();
        void PostInit();
        void UpdateCSByStripe(bool BlankOutDskPrgPrvRows = true);
        void TurnOffSelectSrcMain();
        void OnFollowPreviewCHanged(bool IsFollowPreview);
        void SetSelectCamBtnBlink(bool YesBlink);
        /// <summary>
        /// Results come back through out parameters, and GetDDRLoop also returns a bool alongside
        /// the preset index.
        /// </summary>
        void GetFollowPreviewSelectedInput(out string selected_source_is, out Column colSelected);
        bool GetDDRLoop(out int PresetIndex);
        /// <summary>
        /// The result can be null, so callers must check it before use.
        /// </summary>
        NxGenCS.Rate? GetCurrentRate();
        void InitStateUIChanges();
        /// <summary>
        /// The (sender, args) shape lets this be subscribed directly to an input-changed event,
        /// just as OnTalkBackChanged can be for feedback events.
        /// </summary>
        void ProcessIncomingSourceChanges(object sender, InputChangedArgs e);
        void UpdateTransitionDelegates(string ReturnedDelegates = "");
        void SetCameraFocusAndIris(Column col);
        void ResetHasSentFlexConnected();
        void ResetItemsDuringConnection();
        void OnTalkBackChanged(object o, FeedbackEventArgs fea);
        void CheckStripeFTB(Stripe stripe);
    }
}
