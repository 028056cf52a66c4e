/*
 * Assembles one service contract, with its items and each item's installments, from three queries.
 * The installments of all items are grouped by item in memory.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.interfaces;
using Constants.Constants.Comercial;
using Constants.Constants;
using DataAccess.Context;

namespace DataAccess.Reader
{
    public partial class ContratoDeServicosReader : BasicReader
    {
        readonly private IRepositorio repositorio = new Repositorio();



        public ContratoDeServicosDTO Consulta(int idContrato)
        {
            // Returns null when no contract has idContrato, before any item or installment query
            // runs.
            var objContrato = QueryContratos.FirstOrDefault(c => c.Id == idContrato);
            
            if(objContrato == null)
            {
                return null;
            }

            objContrato.Itens = new BindingList<ContratoDeServicosDTO.ItemDTO>(QueryItens.Where(i => i.IdContrato == idContrato).ToList());
            
            var idsItens = objContrato.Itens.Select(i => i.Id).ToList();
            // One query fetches the installments of all the contract's items, and ToLookup groups
            // them by IdItem.
            var parcelas =
                QueryParcelas.Where(p => idsItens.Contains(p.IdItem)).ToLookup(i => i.IdItem);

            foreach (var itemDTO in objContrato.Itens)
            {
                // The lookup gives an empty sequence for an item with no installments. So every
                // item gets a list, which may be empty, never null.
                itemDTO.Parcelas = new BindingList<ContratoDeServicosDTO.ParcelaDTO>(parcelas[itemDTO.Id].ToList());
            }

            return objContrato;
        }
    }
}
