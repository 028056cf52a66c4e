using System.Collections.Generic;
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface IContabilistaRepository
    {
        /// <summary>The accountants, in the order they were registered.</summary>
        List<ContabilistaBO> ListaContabilistas();
    }
}
