using System.Collections.Generic;

namespace Infra.Type
{
    /// <summary>
    /// The list the readers build a DTO's items in; it is the List the DTOs declare.
    /// </summary>
    public class ExtendedBindingList<T> : List<T>
    {
    }
}
