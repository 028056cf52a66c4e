/*
 * Builds the quotation map DTO from the business object loaded through the repository. It adds
 * supplier names with a single query on the client and supplier table, keyed by id.
 */
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Reader
{
    public class MapaDeCotacoesReader : BasicReader
    {
        /// <summary>
        /// Each reader creates its own repository instance. The map is read through it, while the
        /// supplier names come from this reader's Db.
        /// </summary>
        private readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// The map with its suppliers (named), items and quotes, or null for an unknown id.
        /// </summary>
        public MapaDeCotacoesDTO ConsultaMapa(int idMapa)
        {
            MapaDeCotacoesBO mapa = repositorio.MapasDeCotacoes.ConsultaMapa(idMapa);
            if (mapa == null)
            {
                return null;
            }
            // The supplier ids are collected first so that all names are fetched in one query.
            var idsFornecedores = mapa.Fornecedores.Select(f => f.IdFornecedor).ToList();
            // A supplier id with no matching row is simply missing from the dictionary. That
            // supplier later gets a null name through TryGetValue.
            var nomes = Db.GetTable<ClienteFornecedorEntity>().Where(c => idsFornecedores.Contains(c.Id)).ToDictionary(c => c.Id, c => c.Nome);
            // Each quote is copied with only its supplier and unit price, nested under the item it
            // belongs to.
            return new MapaDeCotacoesDTO
            {
                Id = mapa.Id,
                IdEmpresa = mapa.IdEmpresa,
                Data = mapa.Data,
                Descricao = mapa.Descricao,
                TimeStamp = mapa.TimeStamp,
                Fornecedores = mapa.Fornecedores.Select(f => new MapaDeCotacoesDTO.FornecedorDTO
                {
                    Id = f.Id, IdMapa = f.IdMapa, IdFornecedor = f.IdFornecedor, Sequencia = f.Sequencia, NomeDoContato = f.NomeDoContato,
                    NomeDoFornecedor = nomes.TryGetValue(f.IdFornecedor, out string nome) ? nome : null
                }).ToList(),
                Itens = mapa.Itens.Select(i => new MapaDeCotacoesDTO.ItemDTO
                {
                    Id = i.Id, IdItemDeRequisicao = i.IdItemDeRequisicao, IdItemDeEstoque = i.IdItemDeEstoque, Descricao = i.Descricao,
                    IdUnidadeDeMedida = i.IdUnidadeDeMedida, Quantidade = i.Quantidade,
                    Cotacoes = i.Cotacoes.Select(c => new MapaDeCotacoesDTO.CotacaoDTO { IdFornecedor = c.IdFornecedor, ValorUnitario = c.ValorUnitario }).ToList()
                }).ToList()
            };
        }
    }
}
