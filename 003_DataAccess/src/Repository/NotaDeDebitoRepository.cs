using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Servicos;

namespace DataAccess.Repository
{
    /// <summary>
    /// Debit notes (read only).
    /// </summary>
    public class NotaDeDebitoRepository : RepositoryBase, INotaDeDebitoRepository
    {
        /// <summary>
        /// The notes of these ids that exist, by id; an unknown id is simply left out.
        /// </summary>
        public List<NotaDeDebitoBO> ListaNotas(IEnumerable<int> idsNotas)
        {
            var ids = idsNotas.Distinct().ToList();
            if (!ids.Any())
                return new List<NotaDeDebitoBO>();

            return (from nota in Db.GetTable<NotaDeDebitoEntity>().Cast<NotaDeDebitoEntity>()
                    where ids.Contains(nota.Id)
                    orderby nota.Id
                    select new NotaDeDebitoBO
                    {
                        Id = nota.Id,
                        TimeStamp = nota.TimeStamp,
                        IdEmpresa = nota.IdEmpresa,
                        IdCliente = nota.IdCliente,
                        DataDeEmissao = nota.DataDeEmissao,
                        ValorTotal = nota.ValorTotal
                    }).ToList();
        }
    }
}
