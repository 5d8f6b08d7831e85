/*
 * Gives the torque unit label to show for a tag's type and unit.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;

namespace MiriBex.DigiTorque.Domain
{
    public interface IMeasureTypeProvider
    {
        string GetDisplayName(NfcModel nfcModel);
    }
}
