/*
 * Specializes the generic collection-emptiness converter for InputSourceInfo collections.
 */
namespace MelraRel.CommonCtrl.Pattern
{
    public class ObservableCollectionInputSourceInfoEmptyBoolConverter : ObservableCollectionEmptyBoolConverterGeneric<InputSourceInfo>
    {
    }
}
