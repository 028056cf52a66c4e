/*
 * Contract listing every packer award policy; the call takes no filter.
 */
using System.Collections.Generic;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IPoliticaDePremiacaoEmbaladeirasRepository
    {
        List<PoliticaDePremiacaoEmbaladeirasBO> ListaPoliticas();
    }
}
