/*
 * Specializes the generic list-emptiness converter for lists of string triples.
 */
using System;

namespace MelraRel.CommonCtrl.Pattern
{
    public class ListTuple3EmptyBoolConverter : ListEmptyBoolConverterGeneric<Tuple<string, string, string>>
    {
    }
}
