/*
 * Speaks text through one Android TextToSpeech engine, created once behind a static instance. The
 * constructor registers the object as the engine's init listener, and OnInit completes a shared
 * task that Speak waits on before it optionally sets a locale and speaks. Failures are logged, not
 * thrown to callers.
 */
using Android.Runtime;
using Android.Speech.Tts;
using EvviRel.AppBase.Log;

namespace EvviRel.PlatformAndroid.Tts
{
    public class TtsManager : Java.Lang.Object, TextToSpeech.IOnInitListener
    {
        public static TtsManager Instance { get { return instance; } }
        private readonly System.Threading.Tasks.TaskCompletionSource<bool> tts;
        private readonly TextToSpeech textToSpeech;
        private static readonly TtsManager instance = new TtsManager();
        private TtsManager()
        {
            // Set first: a failing engine calls OnInit from within the TextToSpeech constructor.
            tts= new System.Threading.Tasks.TaskCompletionSource<bool>();
            textToSpeech = new TextToSpeech(MainActivity.Context, this);
        }
        public void OnInit([GeneratedEnum] OperationResult status)
        {
            if (status == OperationResult.Error)
            {
                tts.SetException(new System.Exception("TTS Error"));
                return;
            }
            tts.SetResult(true);
        }

        /// <summary>
        /// Callers cannot await this async void method, so every exception is caught and logged
        /// here.
        /// </summary>
        public async void Speak(string text, string language = null, string country = null)
        {
            try
            {
                // This waits only while the engine is still initializing.
                if (!tts.Task.IsCompleted)
                {
                    await tts.Task;
                }
                // The locale changes only when both parts are given; otherwise the engine keeps
                // its current language.
                if (language != null && country != null)
                {
                    var result = textToSpeech.SetLanguage(new Java.Util.Locale(language, country));
                    if (result != LanguageAvailableResult.Available)
                        Logger.error($"Language:{language}, Country:{country} is not supported!");
                }
                // Flush drops any speech still playing or queued, so each call replaces the
                // previous utterance.
                if (textToSpeech.Speak(text, QueueMode.Flush, Android.OS.Bundle.Empty, null) != OperationResult.Success)
                    Logger.error("TTS Error");
            }
            catch (System.Exception e)
            {
                Logger.error(e);
            }
        }
    }
}
