/*
 * Enumerates input source kinds numbered from 0, ending with eUnknown at 5.
 */
namespace MelraRel.CommonCtrl.Pattern
{
    public enum eInputSourceKind
    {
        eSource_Ev,
        eSource_AnalogIn,
        eSource_RmAux,
        eSource_NwUnit,
        eSource_Chime,
        eUnknown,
    }
}
