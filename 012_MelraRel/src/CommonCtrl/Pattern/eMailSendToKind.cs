/*
 * Mail recipient kinds numbered from 1, so a default 0 matches neither member.
 */
namespace MelraRel.CommonCtrl.Pattern
{
    public enum eMailSendToKind
    {
        eIndividual = 1,
        eMailingList,
    }
}
