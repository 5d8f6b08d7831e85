/*
 * Declares getting a URL for a named media file and opening that file.
 */
namespace MiriBex.DigiTorque.Infrastructure
{
    public interface IDocView
    {
        string GetMediaUrl(string file);
        void OpenMediaFile(string file);
    }
}
