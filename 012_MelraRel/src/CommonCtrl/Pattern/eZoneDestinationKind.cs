/*
 * Enumerates zone destination kinds numbered from 0, ending with eUnknown at 3.
 */
namespace MelraRel.CommonCtrl.Pattern
{
    public enum eZoneDestinationKind
    {
        ePattern,
        eZone,
        eNwUnit,
        eUnknown,
    }
}
