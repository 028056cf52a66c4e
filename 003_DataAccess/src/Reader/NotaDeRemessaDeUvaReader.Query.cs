/*
 * Supplies the two halves of a shipment note, the header and the pallet lines. Both carry
 * IdExpedicao, so a caller can filter each by the same shipment and put them together.
 */
using DataAccess.Entity;
using DataTransfer.DTO;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class NotaDeRemessaDeUvaReader
    {
        /// <summary>
        /// The note's header: the shipment, its order's packing house and client.
        /// </summary>
        private IQueryable<NotaDeRemessaDeUvaDTO> QueryNotaDeRemessa
        {
            get
            {
                // The join to the order is inner, so a shipment without its production order is
                // absent. Packing house and client are left joins: when either is missing the row
                // stays and, in the translated query, its name comes back null. IdCliente still
                // comes from the order.
                return from expedicao in Db.GetTable<ExpedicaoPackingEntity>()
                       join ordem in Db.GetTable<OrdemDeProducaoPackingEntity>() on expedicao.IdOrdemDeProducao equals ordem.Id
                       join packing in Db.GetTable<PackingHouseEntity>() on ordem.IdPackingHouse equals packing.Id into packings
                       from packing in packings.DefaultIfEmpty()
                       join cliente in Db.GetTable<ClienteFornecedorEntity>() on ordem.IdCliente equals cliente.Id into clientes
                       from cliente in clientes.DefaultIfEmpty()
                       select new NotaDeRemessaDeUvaDTO
                       {
                           IdExpedicao = expedicao.Id,
                           DataDaExpedicao = expedicao.DataDaExpedicao,
                           IdOrdemDeProducao = ordem.Id,
                           NomeDaPackingHouse = packing.Nome,
                           IdCliente = ordem.IdCliente,
                           NomeDoCliente = cliente.Nome,
                           Observacoes = expedicao.Observacoes
                       };
            }
        }

        /// <summary>
        /// One item per shipped pallet, by pallet number: its sheet, the sheet's product, boxes and
        /// kg.
        /// </summary>
        private IQueryable<NotaDeRemessaDeUvaDTO.ItemDTO> QueryItens
        {
            get
            {
                // All joins are inner, so an item whose pallet, technical sheet or stock product
                // is missing drops out. The ordering is by pallet number across all shipments.
                // Boxes and volume are read from the pallet, not from the shipment item.
                return from item in Db.GetTable<ItemDeExpedicaoPackingEntity>()
                       join pallet in Db.GetTable<PalletDaProducaoPackingEntity>() on item.IdPalletDaProducao equals pallet.Id
                       join ficha in Db.GetTable<FichaTecnicaPackingEntity>() on pallet.IdFichaTecnica equals ficha.Id
                       join produto in Db.GetTable<ItemDeEstoqueEntity>() on ficha.IdProduto equals produto.Id
                       orderby pallet.NumeroDoPallet
                       select new NotaDeRemessaDeUvaDTO.ItemDTO
                       {
                           IdExpedicao = item.IdExpedicao,
                           IdPallet = pallet.Id,
                           NumeroDoPallet = pallet.NumeroDoPallet,
                           DescricaoDaFichaTecnica = ficha.Descricao,
                           NomeDoProduto = produto.Nome,
                           NumeroDeCaixas = pallet.Caixas,
                           Volume = pallet.Volume
                       };
            }
        }
    }
}
