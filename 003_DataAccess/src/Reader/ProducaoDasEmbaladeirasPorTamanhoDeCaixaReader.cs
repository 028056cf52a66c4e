using DataTransfer.DTO;
using System.Collections.Generic;
using Domain.Packing;
using Domain.ENUM;
using Domain.interfaces;
using DataAccess.Context;

namespace DataAccess.Reader
{
    /// <summary>
    /// Reader for packer production by box size; it holds a repository and an empty report with an
    /// item list ready to fill.
    /// </summary>
    public class ProducaoDasEmbaladeirasPorTamanhoDeCaixaReader : BasicReader
    {
        readonly IRepositorio repositorio = new Repositorio() ;

        readonly ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO relatorio = new ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO() {
            Itens = new List<ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO.ItemDTO>()
        } ;
    }
}
