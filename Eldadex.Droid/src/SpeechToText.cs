/*
 * Android implementation of ISpeechToText, registered with DependencyService: StartSpeechToText
 * launches the free-form recognizer from Forms.Context, which must be an Activity, with
 * MainActivity.VoiceRequest, so the recognized text returns through MainActivity.OnActivityResult
 * and MessagingCenter "STT".
 */
using Android.App;
using Android.Content;
using Android.Speech;
using Eldadex;
using Eldadex.Droid;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(SpeechToText))]
namespace Eldadex.Droid
{
    public class SpeechToText : ISpeechToText
    {
        public void StartSpeechToText()
        {
            var voiceIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
            voiceIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
            ((Activity)Forms.Context).StartActivityForResult(voiceIntent, MainActivity.VoiceRequest);
        }

        public void StopSpeechToText()
        {
        }
    }
}
