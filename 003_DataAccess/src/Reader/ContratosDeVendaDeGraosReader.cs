/*
 * Builds a crop year's grain sale contracts as a tree. It loads the contracts with their product
 * and client names in one query and reads the year. It then groups in memory by product and then
 * by client, sorting both levels by name and the contracts by number.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>The grain sale contracts of a crop year as a tree: product, client, contract.</summary>
    public class ContratosDeVendaDeGraosReader : BasicReader
    {
        public ArvoreDeContratosDeVendaDeGraosDTO ListaContratosDoAno(int idAnoAgricola)
        {
            // Inner joins leave out contracts whose product or client is missing. ToList runs the
            // query, so the grouping below happens in memory.
            var contratos = (from contrato in Db.GetTable<ContratoDeVendaDeGraosEntity>()
                             join item in Db.GetTable<ItemDeEstoqueEntity>() on contrato.IdItemDeEstoque equals item.Id
                             join cliente in Db.GetTable<ClienteFornecedorEntity>() on contrato.IdCliente equals cliente.Id
                             where contrato.IdAnoAgricola == idAnoAgricola
                             select new { contrato.Id, contrato.Numero, contrato.VolumeNegociado, IdItem = item.Id, Item = item.Nome, IdCliente = cliente.Id, Cliente = cliente.Nome }).ToList();
            // This is null when no crop year has the id.
            var ano = Db.GetTable<AnoAgricolaEntity>().Cast<AnoAgricolaEntity>().Where(a => a.Id == idAnoAgricola).FirstOrDefault();
            var arvore = new ArvoreDeContratosDeVendaDeGraosDTO { AnosAgricolas = new System.Collections.Generic.List<ArvoreDeContratosDeVendaDeGraosDTO.AnoAgricola>() };
            // An unknown year returns a tree with no years, even if contracts were loaded.
            if (ano == null)
                return arvore;
            // The group keys hold both the id and the name, so two products or clients with the
            // same name stay apart. The (int) cast truncates the volume, so 1500.75 becomes 1500.
            arvore.AnosAgricolas.Add(new ArvoreDeContratosDeVendaDeGraosDTO.AnoAgricola
            {
                IdAnoAgricola = ano.Id,
                Nome = ano.AnoFormatado,
                ItensDeEstoque = contratos.GroupBy(c => new { c.IdItem, c.Item }).OrderBy(g => g.Key.Item).Select(porItem => new ArvoreDeContratosDeVendaDeGraosDTO.ItemDeEstoque
                {
                    IdItemDeEstoque = porItem.Key.IdItem,
                    Nome = porItem.Key.Item,
                    Clientes = porItem.GroupBy(c => new { c.IdCliente, c.Cliente }).OrderBy(g => g.Key.Cliente).Select(porCliente => new ArvoreDeContratosDeVendaDeGraosDTO.Cliente
                    {
                        IdCliente = porCliente.Key.IdCliente,
                        Nome = porCliente.Key.Cliente,
                        Contratos = porCliente.OrderBy(c => c.Numero).Select(c => new ArvoreDeContratosDeVendaDeGraosDTO.Contrato { IdContrato = c.Id, Numero = c.Numero, QuantidadeNegociada = (int)c.VolumeNegociado }).ToList()
                    }).ToList()
                }).ToList()
            });
            // The tree holds at most one year.
            return arvore;
        }
    }
}
