/*
 * Stores the packing house's production pallets and the boxes scanned onto them, and reserves box
 * ids. Pallet headers are saved in batches against a single lookup of existing rows. The detailed
 * save first saves the header and, for a new pallet, submits the context so the key is known. It
 * then makes the pallet's stored boxes match the BO's list, inserting new boxes with the ids they
 * carry. GeraIdsDeNovasCaixas reserves such ids in a one-row sequence table and submits at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class PalletDaProducaoPackingRepository : RepositoryBase, IPalletDaProducaoPackingRepository
    {
        private IQueryable<PalletDaProducaoPackingBO> QueryPallets
        {
            get
            {
                return Db.GetTable<PalletDaProducaoPackingEntity>().Select(pallet => new PalletDaProducaoPackingBO
                {
                    Id = pallet.Id,
                    TimeStamp = pallet.TimeStamp,
                    IdOrdemDeProducao = pallet.IdOrdemDeProducao,
                    NumeroDoPallet = pallet.NumeroDoPallet,
                    IdFichaTecnica = pallet.IdFichaTecnica,
                    Caixas = pallet.Caixas,
                    Volume = pallet.Volume,
                    IdUltimoEvento = pallet.IdUltimoEvento,
                    DataDaConfirmacao = pallet.DataDaConfirmacao,
                    IdNotaFiscalDeRemessa = pallet.IdNotaFiscalDeRemessa
                });
            }
        }

        public PalletDaProducaoPackingBO ConsultaPalletDaProducao(int idPallet)
        {
            return QueryPallets.FirstOrDefault(p => p.Id == idPallet);
        }

        public List<PalletDaProducaoPackingBO> ListaPalletsDaOrdem(int idOrdem)
        {
            // Ordered by pallet number, not by Id.
            return QueryPallets.Where(p => p.IdOrdemDeProducao == idOrdem).OrderBy(p => p.NumeroDoPallet).ToList();
        }

        public List<PalletDaProducaoPackingBO.CaixaBO> ListaCaixasDeEmbaladeira(int idEmbaladeira)
        {
            // There is no OrderBy, so the boxes of this IdEmbaladeira come back in whatever order
            // the database returns them.
            return Db.GetTable<CaixaPackingEntity>()
                .Where(c => c.IdEmbaladeira == idEmbaladeira)
                .Select(c => new PalletDaProducaoPackingBO.CaixaBO
                {
                    Id = c.Id,
                    TimeStamp = c.TimeStamp,
                    IdPalletDaProducao = c.IdPalletDaProducao,
                    IdEmbaladeira = c.IdEmbaladeira,
                    DataEHoraDaBipagem = c.DataEHoraDaBipagem
                })
                .ToList();
        }

        public void SalvaPalletDaProducaoCabecalho(PalletDaProducaoPackingBO pallet)
        {
            // A single pallet goes through the batch path.
            SalvaPalletsDaProducaoCabecalho(new[] { pallet });
        }

        /// <summary>
        /// The existing pallets are loaded in one query; an id that is not zero and not found
        /// aborts the batch.
        /// </summary>
        public void SalvaPalletsDaProducaoCabecalho(IEnumerable<PalletDaProducaoPackingBO> pallets)
        {
            var tabela = Db.GetTable<PalletDaProducaoPackingEntity>();
            var lista = pallets.ToList();
            // Collects the ids of pallets that claim a stored row. When there are none, the query
            // is skipped and an empty dictionary is used.
            var ids = lista.Where(p => p.Id != 0).Select(p => p.Id).ToList();
            var existentes = ids.Any() ? tabela.Where(e => ids.Contains(e.Id)).ToDictionary(e => e.Id) : new Dictionary<int, PalletDaProducaoPackingEntity>();
            foreach (var pallet in lista)
            {
                PalletDaProducaoPackingEntity entity;
                if (pallet.Id == 0)
                {
                    entity = new PalletDaProducaoPackingEntity();
                    adapta(pallet, entity);
                    tabela.InsertOnSubmit(entity);
                }
                else
                {
                    // A nonzero id with no row throws. Any pallets before it in the list are
                    // already queued.
                    if (!existentes.TryGetValue(pallet.Id, out entity))
                    {
                        throw new Exception("Pallet da produção não encontrado!");
                    }
                    adapta(pallet, entity);
                }
                entity.PropertyChanged += pallet.EntityChanged;
            }
        }

        public List<PalletDaProducaoPackingBO> ListaPalletsDaProducao(List<int> idsPallets)
        {
            return QueryPallets.Where(p => idsPallets.Contains(p.Id)).ToList();
        }

        public List<PalletDaProducaoPackingBO> ListaPalletsDaOrdemComCaixas(int idOrdem)
        {
            // Pallets whose Caixas count is zero are left out, even if box rows point at them. The
            // boxes are loaded in one query for all the pallets kept.
            var pallets = QueryPallets.Where(p => p.IdOrdemDeProducao == idOrdem && p.Caixas > 0).OrderBy(p => p.NumeroDoPallet).ToList();
            var idsPallets = pallets.Select(p => p.Id).ToList();
            // ToList runs the query before ToLookup, so the grouping happens in memory. A pallet
            // with no box rows gets an empty group.
            var caixas = QueryCaixas.Where(c => idsPallets.Contains(c.IdPalletDaProducao)).ToList().ToLookup(c => c.IdPalletDaProducao);
            foreach (var pallet in pallets)
                pallet.CaixasDetalhadas.AddRange(caixas[pallet.Id]);
            return pallets;
        }

        public List<PalletDaProducaoPackingBO.CaixaBO> ListaCaixas(List<int> idsCaixas)
        {
            return QueryCaixas.Where(c => idsCaixas.Contains(c.Id)).ToList();
        }

        /// <summary>
        /// A new pallet is inserted first, so its boxes can take its id at submit.
        /// </summary>
        public void SalvaPalletDaProducaoDetalhado(PalletDaProducaoPackingBO pallet)
        {
            // For a new pallet, SubmitChanges writes the header along with everything else pending
            // on the context. The code below reads pallet.Id after that submit, so it relies on
            // the BO having been updated through the EntityChanged subscription made in the header
            // save.
            SalvaPalletDaProducaoCabecalho(pallet);
            if (pallet.Id == 0)
            {
                Db.SubmitChanges();
            }
            var tabela = Db.GetTable<CaixaPackingEntity>();
            // Stored boxes of this pallet whose ids are missing from the BO list are deleted. The
            // others are updated in place.
            var existentes = tabela.Where(c => c.IdPalletDaProducao == pallet.Id).ToList();
            var idsNovas = pallet.CaixasDetalhadas.Select(c => c.Id).ToList();
            tabela.DeleteAllOnSubmit(existentes.Where(c => !idsNovas.Contains(c.Id)));
            var porId = existentes.ToDictionary(c => c.Id);
            foreach (var caixa in pallet.CaixasDetalhadas)
            {
                // The BO box also takes the pallet's key, so the caller's objects agree with what
                // is written.
                caixa.IdPalletDaProducao = pallet.Id;
                CaixaPackingEntity entity;
                // A box whose id is not among this pallet's stored boxes is inserted with that
                // same explicit id. The id therefore has to be unused, for example one returned by
                // GeraIdsDeNovasCaixas.
                if (!porId.TryGetValue(caixa.Id, out entity))
                {
                    entity = new CaixaPackingEntity { Id = caixa.Id };
                    tabela.InsertOnSubmit(entity);
                }
                entity.IdPalletDaProducao = caixa.IdPalletDaProducao;
                entity.IdEmbaladeira = caixa.IdEmbaladeira;
                entity.DataEHoraDaBipagem = caixa.DataEHoraDaBipagem;
            }
        }

        public void ExcluiCaixasDoPallet(int idPallet)
        {
            var tabela = Db.GetTable<CaixaPackingEntity>();
            // Queues the deletion of every box of the pallet. The pallet row itself stays.
            tabela.DeleteAllOnSubmit(tabela.Where(c => c.IdPalletDaProducao == idPallet).ToList());
        }

        /// <summary>
        /// A pallet that went in a shipment stays: its remittance note lists it.
        /// </summary>
        public void ExcluiPalletDaProducao(int idPallet)
        {
            // The shipment check runs before the pallet is looked up. Box rows of the pallet are
            // not deleted by this method.
            if (Db.GetTable<ItemDeExpedicaoPackingEntity>().Any(i => i.IdPalletDaProducao == idPallet))
            {
                throw new Exception("Não é possível excluir pallets já expedidos!");
            }
            var tabela = Db.GetTable<PalletDaProducaoPackingEntity>();
            var pallet = tabela.Cast<PalletDaProducaoPackingEntity>().Where(p => p.Id == idPallet).FirstOrDefault();
            if (pallet == null)
            {
                throw new Exception("Pallet da produção não encontrado!");
            }
            tabela.DeleteOnSubmit(pallet);
        }

        /// <summary>
        /// Reserves the ids at once: they follow the last id handed out and the highest stored box,
        /// and the sequence row is written before returning, so a later call (from this or another
        /// client) gets other ids even before these boxes are saved. Two calls at the same time
        /// conflict on the row's version and the second fails.
        /// </summary>
        public List<int> GeraIdsDeNovasCaixas(int numeroDeIds)
        {
            // Zero or negative counts are rejected before the sequence row is touched.
            if (numeroDeIds <= 0)
            {
                throw new Exception("Número de ids de caixas inválido!");
            }
            var tabela = Db.GetTable<SequenciaDeCaixaPackingEntity>();
            // The sequence is a single row with Id 1, created on first use.
            var sequencia = tabela.Cast<SequenciaDeCaixaPackingEntity>().Where(s => s.Id == 1).FirstOrDefault();
            if (sequencia == null)
            {
                sequencia = new SequenciaDeCaixaPackingEntity { Id = 1 };
                tabela.InsertOnSubmit(sequencia);
            }
            // Example: UltimoId 100 and a highest box id of 130 give 130. Asking for 3 ids stores
            // 133 and returns 131, 132, 133. Taking the max with the stored boxes keeps the ids
            // clear of boxes inserted under other ids. The nullable cast makes Max return null,
            // and then 0, on an empty box table.
            var ultimo = Math.Max(sequencia.UltimoId, Db.GetTable<CaixaPackingEntity>().Max(c => (int?)c.Id) ?? 0);
            sequencia.UltimoId = ultimo + numeroDeIds;
            // This SubmitChanges also writes anything else already pending on the same context.
            Db.SubmitChanges();
            return Enumerable.Range(ultimo + 1, numeroDeIds).ToList();
        }

        /// <summary>
        /// The same box projection as ListaCaixasDeEmbaladeira, kept as an IQueryable for the list
        /// methods.
        /// </summary>
        private IQueryable<PalletDaProducaoPackingBO.CaixaBO> QueryCaixas
        {
            get
            {
                return Db.GetTable<CaixaPackingEntity>().Select(c => new PalletDaProducaoPackingBO.CaixaBO
                {
                    Id = c.Id,
                    TimeStamp = c.TimeStamp,
                    IdPalletDaProducao = c.IdPalletDaProducao,
                    IdEmbaladeira = c.IdEmbaladeira,
                    DataEHoraDaBipagem = c.DataEHoraDaBipagem
                });
            }
        }

        /// <summary>
        /// Id and the box rows are not touched here. Only the header fields and the timestamp go
        /// through Copia.
        /// </summary>
        private void adapta(PalletDaProducaoPackingBO bo, PalletDaProducaoPackingEntity entity)
        {
            entity.IdOrdemDeProducao = bo.IdOrdemDeProducao;
            entity.NumeroDoPallet = bo.NumeroDoPallet;
            entity.IdFichaTecnica = bo.IdFichaTecnica;
            entity.Caixas = bo.Caixas;
            entity.Volume = bo.Volume;
            entity.IdUltimoEvento = bo.IdUltimoEvento;
            entity.DataDaConfirmacao = bo.DataDaConfirmacao;
            entity.IdNotaFiscalDeRemessa = bo.IdNotaFiscalDeRemessa;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
