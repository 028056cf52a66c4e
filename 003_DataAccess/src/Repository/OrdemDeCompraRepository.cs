using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class OrdemDeCompraRepository : RepositoryBase, IOrdemDeCompraRepository
    {
        private IQueryable<OrdemDeCompraBO> QueryOrdens
        {
            get
            {
                return from ordem in Db.GetTable<OrdemDeCompraEntity>()
                       select new OrdemDeCompraBO
                       {
                           Id = ordem.Id,
                           IdEmpresa = ordem.IdEmpresa,
                           IdFornecedor = ordem.IdFornecedor,
                           Data = ordem.Data,
                           Situacao = ordem.Situacao,
                           IdMoeda = ordem.IdMoeda,
                           Observacoes = ordem.Observacoes,
                           TimeStamp = ordem.TimeStamp
                       };
            }
        }

        private IQueryable<OrdemDeCompraBO.ItemBO> QueryItens
        {
            get
            {
                return from item in Db.GetTable<ItemDeOrdemDeCompraEntity>()
                       select new OrdemDeCompraBO.ItemBO
                       {
                           Id = item.Id,
                           IdOrdem = item.IdOrdem,
                           IdItem = item.IdItem,
                           Descricao = item.Descricao,
                           IdUnidadeDeMedida = item.IdUnidadeDeMedida,
                           Quantidade = item.Quantidade,
                           ValorUnitario = item.ValorUnitario,
                           TimeStamp = item.TimeStamp
                       };
            }
        }

        public OrdemDeCompraBO Consulta(int idOrdem)
        {
            return ListaOrdens(new List<int> { idOrdem }).FirstOrDefault();
        }

        public List<OrdemDeCompraBO> ListaOrdens(List<int> idsOrdens)
        {
            List<OrdemDeCompraBO> ordens = QueryOrdens.Where(o => idsOrdens.Contains(o.Id)).ToList();
            ILookup<int, OrdemDeCompraBO.ItemBO> itens = QueryItens.Where(i => idsOrdens.Contains(i.IdOrdem)).OrderBy(i => i.Id).ToLookup(i => i.IdOrdem);
            foreach (OrdemDeCompraBO ordem in ordens)
            {
                ordem.Itens.AddRange(itens[ordem.Id]);
            }
            return ordens;
        }
    }
}
