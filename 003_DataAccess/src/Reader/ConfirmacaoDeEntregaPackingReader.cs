using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// Reads the delivery confirmations of the pallets of a production order.
    /// </summary>
    public class ConfirmacaoDeEntregaPackingReader : BasicReader
    {
        /// <summary>
        /// The confirmations of the order's pallets, in the order they happened.
        /// </summary>
        public List<ConfirmacaoDeEntregaPackingDTO> ListaConfirmacoesDeEntrega(int idOrdem)
        {
            return (from confirmacao in Db.GetTable<ConfirmacaoDeEntregaPackingEntity>()
                    where confirmacao.IdOrdemDeProducao == idOrdem
                    orderby confirmacao.DataEHora, confirmacao.Id
                    select new ConfirmacaoDeEntregaPackingDTO
                    {
                        Id = confirmacao.Id,
                        TimeStamp = confirmacao.TimeStamp,
                        IdOrdemDeProducao = confirmacao.IdOrdemDeProducao,
                        IdPalletDaProducao = confirmacao.IdPalletDaProducao,
                        DataEHora = confirmacao.DataEHora,
                        NomeDoRecebedor = confirmacao.NomeDoRecebedor,
                        IsProblema = confirmacao.IsProblema,
                        Observacoes = confirmacao.Observacoes
                    }).ToList();
        }
    }
}
