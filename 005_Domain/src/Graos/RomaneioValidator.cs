/*
 * Checks the document numbers of an incoming romaneio against romaneios already recorded and
 * throws one Exception listing every clash found. Origin romaneio numbers are compared within the
 * same state registration; origin invoices within the same state registration and agricultural
 * year; destination romaneio numbers and invoices both within the same client and within the same
 * destination location. A zero number or an empty invoice string counts as absent and is not
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataTransfer.DTO;

namespace Domain.Graos
{
    public class RomaneioValidator
    {
        /// <summary>
        /// Collects the clash messages in a builder and throws only at the end, so the caller sees
        /// all clashes at once.
        /// </summary>
        public void VerificaDuplicidades(DocumentosDeRomaneioDTO documentosDeRomaneio, List<RomaneioBO> romaneios) {
            StringBuilder sb = new StringBuilder();
            // With no recorded romaneios there is nothing to compare, and the method returns
            // without error.
            if (!romaneios.Any()) return;

            if (documentosDeRomaneio.NumeroRomaneioOrigem.HasValue) {
                // A number of zero is treated as not informed.
                if (documentosDeRomaneio.NumeroRomaneioOrigem.Value != 0) {
                    // The first match supplies the agricultural year, harvest and item name shown
                    // in the message.
                    var romaneioDuplicado = romaneios.Where(romaneio => romaneio.InscricaoEstadual == documentosDeRomaneio.InscricaoEstadual
                    && romaneio.NumeroRomaneioOrigem == documentosDeRomaneio.NumeroRomaneioOrigem).FirstOrDefault();
                    if (romaneioDuplicado != null) {
                        sb.AppendLine(string.Format("Romaneio {0} já lançado em {1} - {2} - {3}!",
                              documentosDeRomaneio.NumeroRomaneioOrigem, romaneioDuplicado.AnoAgricola.AnoFormatado, romaneioDuplicado.Safra, romaneioDuplicado.ItemDeEstoque.Nome));
                    }
                }
            }
            if (!string.IsNullOrEmpty(documentosDeRomaneio.NumeroNotaFiscalOrigem)) {
                // Unlike the origin romaneio number, the origin invoice is scoped to the
                // agricultural year as well.
                if (romaneios.Any(r => r.InscricaoEstadual == documentosDeRomaneio.InscricaoEstadual
                      && r.NumeroNotaFiscalOrigem == documentosDeRomaneio.NumeroNotaFiscalOrigem
                      && r.IdAnoAgricola == documentosDeRomaneio.IdAnoAgricola)) {
                    sb.AppendLine("Nota Fiscal " + documentosDeRomaneio.NumeroNotaFiscalOrigem + " já lançada!");
                }
            }
            if (documentosDeRomaneio.NumeroRomaneioDestino.HasValue) {
                if (documentosDeRomaneio.NumeroRomaneioDestino.Value != 0) {
                    // Destination checks by client run only when the incoming romaneio has a
                    // client; lifted nullable comparison means recorded romaneios with a null
                    // client never match.
                    if (documentosDeRomaneio.IdCliente.HasValue) {
                        if (romaneios.Any(r => r.IdCliente == documentosDeRomaneio.IdCliente &&
                        r.NumeroRomaneioDestino == documentosDeRomaneio.NumeroRomaneioDestino)) {
                            sb.AppendLine(string.Format("Romaneio {0} já lançado!", documentosDeRomaneio.NumeroRomaneioDestino));
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(documentosDeRomaneio.NumeroNotaFiscalDestino)) {
                if (documentosDeRomaneio.IdCliente.HasValue) {
                    if (romaneios.Any(r => r.IdCliente == documentosDeRomaneio.IdCliente &&
                    r.NumeroNotaFiscalDestino == documentosDeRomaneio.NumeroNotaFiscalDestino)) {
                        sb.AppendLine("Nota Fiscal " + documentosDeRomaneio.NumeroNotaFiscalDestino + " já lançada!");
                    }
                }
            }
            // The destination number is checked again, this time within the destination location;
            // a romaneio clashing on both client and location adds the same message twice.
            if (documentosDeRomaneio.NumeroRomaneioDestino.HasValue) {
                if (documentosDeRomaneio.NumeroRomaneioDestino.Value != 0) {
                    if (documentosDeRomaneio.IdLocalDestino.HasValue) {
                        if (romaneios.Any(r => r.IdLocalDestino == documentosDeRomaneio.IdLocalDestino &&
                        r.NumeroRomaneioDestino == documentosDeRomaneio.NumeroRomaneioDestino)) {
                            sb.AppendLine(string.Format("Romaneio {0} já lançado!", documentosDeRomaneio.NumeroRomaneioDestino));
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(documentosDeRomaneio.NumeroNotaFiscalDestino)) {
                if (documentosDeRomaneio.IdLocalDestino.HasValue) {
                    if (romaneios.Any(r => r.IdLocalDestino == documentosDeRomaneio.IdLocalDestino &&
                    r.NumeroNotaFiscalDestino == documentosDeRomaneio.NumeroNotaFiscalDestino)) {
                        sb.AppendLine("Nota Fiscal " + documentosDeRomaneio.NumeroNotaFiscalDestino + " já lançada!");
                    }
                }
            }
            // An empty builder means no clash, and the method returns normally.
            if (sb.Length > 0) throw new Exception(sb.ToString());
        }
    }
}
