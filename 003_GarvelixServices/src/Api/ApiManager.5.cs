namespace Garvelix.Services.Api
{
    public static partial class ApiManager
    {
        /// <summary>
        /// Each event forwards add and remove to a private static delegate field declared elsewhere
        /// in this partial class; subscribing and unsubscribing change only that field.
        /// </summary>
        public static event OnBoolPropertyChangedDelegate OnBoolPropertyChanged
        {
            // "+=" on a delegate field builds a new combined delegate and assigns it back, so two
            // threads subscribing at once can lose one handler; there is no lock here.
            add { ld += value; }
            // Removing a handler that was never added leaves the field unchanged and throws
            // nothing; removing the last one sets the field back to null.
            remove { ld -= value; }
        }

        public static event OnChoicePropertyChangedDelegate OnChoicePropertyChanged
        {
            add { le += value; }
            remove { le -= value; }
        }

        public static event OnColourPropertyChangedDelegate OnColourPropertyChanged
        {
            add { lf += value; }
            remove { lf -= value; }
        }

        public static event OnFloatPropertyChangedDelegate OnFloatPropertyChanged
        {
            add { lg += value; }
            remove { lg -= value; }
        }

        public static event OnRenderLayerPropertyChangedDelegate OnRenderLayerPropertyChanged
        {
            add { lh += value; }
            remove { lh -= value; }
        }

        public static event OnSoundPropertyChangedDelegate OnSoundPropertyChanged
        {
            add { li += value; }
            remove { li -= value; }
        }

        public static event OnStringPropertyChangedDelegate OnStringPropertyChanged
        {
            add { lj += value; }
            remove { lj -= value; }
        }

        public static event OnTexturePropertyChangedDelegate OnTexturePropertyChanged
        {
            add { lk += value; }
            remove { lk -= value; }
        }

        public static event OnTimePropertyChangedDelegate OnTimePropertyChanged
        {
            add { ll += value; }
            remove { ll -= value; }
        }

        public static event OnVectorPropertyChangedDelegate OnVectorPropertyChanged
        {
            add { lm += value; }
            remove { lm -= value; }
        }

        public static event OnScenePaletteChangedDelegate OnScenePaletteChanged
        {
            add { ln += value; }
            remove { ln -= value; }
        }

        public static event OnDirectColourPaletteChangedDelegate OnDirectColourPaletteChanged
        {
            add { lo += value; }
            remove { lo -= value; }
        }

        public static event OnDirectTexturePaletteChangedDelegate OnDirectTexturePaletteChanged
        {
            add { lp += value; }
            remove { lp -= value; }
        }

        public static event OnFavouritesChangedDelegate OnFavouritesChanged
        {
            add { lq += value; }
            remove { lq -= value; }
        }

        public static event OnSoundStartedDelegate OnSoundStarted
        {
            add { lr += value; }
            remove { lr -= value; }
        }

        public static event OnSoundStoppedDelegate OnSoundStopped
        {
            add { ls += value; }
            remove { ls -= value; }
        }

        public static event OnPlayingSoundChangedDelegate OnPlayingSoundChanged
        {
            add { lt += value; }
            remove { lt -= value; }
        }

        /// <summary>
        /// This event shares the add and remove pattern of the notice events even though its name
        /// reads as a setter rather than a notice.
        /// </summary>
        public static event SetSoundWaveDataDelegate SetSoundWaveData
        {
            add { lu += value; }
            remove { lu -= value; }
        }

        public static event OnSoundRecordingStartedDelegate OnSoundRecordingStarted
        {
            add { lv += value; }
            remove { lv -= value; }
        }

        public static event OnSoundRecordingProgressDelegate OnSoundRecordingProgress
        {
            add { lw += value; }
            remove { lw -= value; }
        }

        public static event OnSoundRecordingStoppedDelegate OnSoundRecordingStopped
        {
            add { lx += value; }
            remove { lx -= value; }
        }

        public static event OnClipboardChangedDelegate OnClipboardChanged
        {
            add { ly += value; }
            remove { ly -= value; }
        }

        public static event OnUndoBufferChangedDelegate OnUndoBufferChanged
        {
            add { lz += value; }
            remove { lz -= value; }
        }

        public static event OnEditActorRequestDelegate OnEditActorRequest
        {
            add { ma += value; }
            remove { ma -= value; }
        }

        public static event OnActorRightClickedDelegate OnActorRightClicked
        {
            add { mb += value; }
            remove { mb -= value; }
        }

        public static event OnActorDoubleClickedDelegate OnActorDoubleClicked
        {
            add { mc += value; }
            remove { mc -= value; }
        }

        static OnBoolPropertyChangedDelegate ld;
        static OnChoicePropertyChangedDelegate le;
        static OnColourPropertyChangedDelegate lf;
        static OnFloatPropertyChangedDelegate lg;
        static OnRenderLayerPropertyChangedDelegate lh;
        static OnSoundPropertyChangedDelegate li;
        static OnStringPropertyChangedDelegate lj;
        static OnTexturePropertyChangedDelegate lk;
        static OnTimePropertyChangedDelegate ll;
        static OnVectorPropertyChangedDelegate lm;
        static OnScenePaletteChangedDelegate ln;
        static OnDirectColourPaletteChangedDelegate lo;
        static OnDirectTexturePaletteChangedDelegate lp;
        static OnFavouritesChangedDelegate lq;
        static OnSoundStartedDelegate lr;
        static OnSoundStoppedDelegate ls;
        static OnPlayingSoundChangedDelegate lt;
        static SetSoundWaveDataDelegate lu;
        static OnSoundRecordingStartedDelegate lv;
        static OnSoundRecordingProgressDelegate lw;
        static OnSoundRecordingStoppedDelegate lx;
        static OnClipboardChangedDelegate ly;
        static OnUndoBufferChangedDelegate lz;
        static OnEditActorRequestDelegate ma;
        static OnActorRightClickedDelegate mb;
        static OnActorDoubleClickedDelegate mc;
    }
}
