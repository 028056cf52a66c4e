/*
 * Lists the ISS service codes that contain a dot, sorted by code, and wraps them in a container
 * DTO.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ServicosISSReader : BasicReader
    {
        public IQueryable<ServicoISSDTO> QueryServicos
        {
            get
            {
                // The filter keeps only codes with a "." in them. The sort compares the codes as
                // text, so "10.01" comes before "2.01".
                return Db.GetTable<ServicoISSEntity>()
                         .Where(servico => servico.Codigo.Contains("."))
                         .OrderBy(servico => servico.Codigo)
                         .Select(servico => new ServicoISSDTO
                         {
                             Codigo = servico.Codigo,
                             CodigoCnae = servico.CodigoCnae,
                             CodigoMunicipal = servico.CodigoMunicipal,
                             Descricao = servico.Descricao,
                             Id = servico.Id,
                         });
            }
        }
        public ServicosISSDTO ListaServicos()
        {
            // The whole filtered, sorted list is loaded at once and handed back inside a
            // ServicosISSDTO.
            return new ServicosISSDTO()
            {
                Servicos = QueryServicos.ToList()
            };
        }
    }
}
