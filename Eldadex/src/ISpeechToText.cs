/*
 * Declares start and stop calls for speech-to-text; both return nothing.
 */
namespace Eldadex
{
    public interface ISpeechToText
    {
        void StartSpeechToText();
        void StopSpeechToText();
    }
}
