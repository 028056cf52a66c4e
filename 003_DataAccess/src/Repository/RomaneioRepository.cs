/*
 * Finds stored slips that share documents with a given set of document numbers, and queues slip
 * deletes, through the unit of work's context. QueryRomaneios projects only the columns the match
 * compares, so ListaRomaneiosCoincidentes filters in the database and returns lightweight business
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Graos;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class RomaneioRepository : RepositoryBase, IRomaneioRepository
    {
        private IQueryable<RomaneioBO> QueryRomaneios
        {
            get
            {
                return from romaneio in Db.GetTable<RomaneioEntity>()
                       select new RomaneioBO
                       {
                           Id = romaneio.Id,
                           TimeStamp = romaneio.TimeStamp,
                           IdAnoAgricola = romaneio.IdAnoAgricola,
                           Safra = romaneio.Safra,
                           IdItemDeEstoque = romaneio.IdItemDeEstoque,
                           InscricaoEstadual = romaneio.InscricaoEstadual,
                           NumeroRomaneioOrigem = romaneio.NumeroRomaneioOrigem,
                           NumeroNotaFiscalOrigem = romaneio.NumeroNotaFiscalOrigem,
                           IdCliente = romaneio.IdCliente,
                           IdLocalDestino = romaneio.IdLocalDestino,
                           NumeroRomaneioDestino = romaneio.NumeroRomaneioDestino,
                           NumeroNotaFiscalDestino = romaneio.NumeroNotaFiscalDestino
                       };
            }
        }

        public List<RomaneioBO> ListaRomaneiosCoincidentes(DocumentosDeRomaneioDTO documentos)
        {
            // Numbers the validator skips (null or zero slips, empty invoices) select nothing here.
            int? romaneioOrigem = documentos.NumeroRomaneioOrigem == 0 ? null : documentos.NumeroRomaneioOrigem;
            int? romaneioDestino = documentos.NumeroRomaneioDestino == 0 ? null : documentos.NumeroRomaneioDestino;
            string notaOrigem = string.IsNullOrEmpty(documentos.NumeroNotaFiscalOrigem) ? null : documentos.NumeroNotaFiscalOrigem;
            string notaDestino = string.IsNullOrEmpty(documentos.NumeroNotaFiscalDestino) ? null : documentos.NumeroNotaFiscalDestino;
            // The state registration and the two ids are used as given. A null one turns off its
            // part of the match.
            string inscricao = documentos.InscricaoEstadual;
            int? idCliente = documentos.IdCliente;
            int? idLocal = documentos.IdLocalDestino;

            // A slip matches by origin or by destination. By origin, it needs the same state
            // registration and the same origin slip number or origin invoice. By destination, it
            // needs the same client or destination place, and the same destination slip number or
            // invoice. Each null guard makes a missing value match nothing, so two slips never
            // match just because both lack a number. Example: origin slip 0 and an empty origin
            // invoice turn the origin part off, leaving only the destination test.
            return QueryRomaneios.Where(r =>
                    (inscricao != null && r.InscricaoEstadual == inscricao &&
                        ((romaneioOrigem != null && r.NumeroRomaneioOrigem == romaneioOrigem) ||
                         (notaOrigem != null && r.NumeroNotaFiscalOrigem == notaOrigem))) ||
                    (((idCliente != null && r.IdCliente == idCliente) || (idLocal != null && r.IdLocalDestino == idLocal)) &&
                        ((romaneioDestino != null && r.NumeroRomaneioDestino == romaneioDestino) ||
                         (notaDestino != null && r.NumeroNotaFiscalDestino == notaDestino))))
                .ToList();
        }

        /// <summary>
        /// Queues the slip's delete; it is written when the shared context is submitted.
        /// </summary>
        public void ExcluiRomaneio(int idRomaneio)
        {
            // An unknown id throws, and no delete is queued.
            var entity = Db.GetTable<RomaneioEntity>().Cast<RomaneioEntity>().Where(r => r.Id == idRomaneio).FirstOrDefault();

            if (entity == null)
                throw new Exception(String.Format("Romaneio {0} não encontrado!", idRomaneio));

            Db.GetTable<RomaneioEntity>().DeleteOnSubmit(entity);
        }
    }
}
