using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using System;
using System.Linq;

namespace BusinessObjects.service
{
    /// <summary>
    /// Brings the documents in a foreign currency whose exchange is still open up to a new rate of
    /// that currency: their rate becomes the new one and their value in reais is recalculated.
    /// Works in the current unit of work (and its transaction), writing at once.
    /// </summary>
    public class AtualizadorDeValoresEmMoedaEstrangeira
    {
        /// <summary>
        /// Documents that are assets (amounts to receive) are valued at the buying rate; the others,
        /// amounts to pay, at the selling rate.
        /// </summary>
        static readonly string[] documentosAReceber = { "Conta a Receber" };

        public void Atualiza(ValorDeMoedaDTO valor)
        {
            AppDataContext db = WorkingUnit.GetDb();
            if (db == null)
                throw new InvalidOperationException("Unidade de trabalho não iniciada.");

            var documentos = db.GetTable<DocumentoEmMoedaEstrangeiraEntity>()
                               .Where(d => d.IdMoeda == valor.IdMoeda && !d.CambioFechado)
                               .ToList();
            if (!documentos.Any())
                return;

            foreach (var documento in documentos)
            {
                decimal taxa = documentosAReceber.Contains(documento.TipoDeDocumento) ? valor.ValorCompra : valor.ValorVenda;
                documento.TaxaDeCambio = taxa;
                documento.ValorEmMoedaCorrente = Decimal.Round(documento.ValorEmMoedaEstrangeira * taxa, 2);
            }

            db.SubmitChanges();
        }
    }
}
