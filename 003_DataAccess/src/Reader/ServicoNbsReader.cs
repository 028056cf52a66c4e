/*
 * Reads service DTOs from QueryServicos: Consulta finds one by id or returns null, and
 * ListaServicosAnaliticos returns those with 12-character codes, sorted by code.
 */
using DataTransfer.DTO;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class ServicoNbsReader : BasicReader
    {
        public ServicoNbsDTO Consulta(int id)
        {
            return QueryServicos.FirstOrDefault(i => i.Id == id);
        }

        public List<ServicoNbsDTO> ListaServicosAnaliticos()
        {
            return QueryServicos.Where(servico => servico.Codigo.Length == 12).OrderBy(servico => servico.Codigo).ToList();
        }
    }
}
