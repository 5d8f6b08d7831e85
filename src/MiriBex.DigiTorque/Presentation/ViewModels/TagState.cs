/*
 * States a tag operation can show: connecting or reading, failed, read or write done, or not read.
 */
namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public enum TagState
    {
        ConnectingReading,
        Failed,
        ReadDoneOK,
        WriteDoneOK,
        NotReadTag
    }
}
