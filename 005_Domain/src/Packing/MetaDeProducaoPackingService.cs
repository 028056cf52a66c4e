/*
 * Makes room for one production target's date range by adjusting every other stored target whose
 * dates overlap it. AjustaPeriodos reads all targets from the repository. Each overlapping target
 * is then shortened, split in two, or queued for deletion. The changed and new pieces are saved
 * first and the deletions run after, each batch committed by its own SubmitChanges. The target
 * passed in is neither changed nor saved here.
 */
using Domain.interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Packing {
    public class MetaDeProducaoPackingService {
        private readonly IRepositorio repositorio;

        public MetaDeProducaoPackingService(IRepositorio repositorio) {
            this.repositorio = repositorio;
        }

        public void AjustaPeriodos(MetaDeProducaoPackingBO meta) {
            var novas = new List<MetaDeProducaoPackingBO>();
            var excluir = new List<int>();
            // A null list ends the method before any write; an empty list matches nothing, so
            // nothing is written.
            var metas = repositorio.MetasDeProducaoPacking.ListaMetas();
            if (metas == null) {
                return;
            }

            // Compares calendar dates only and skips the target itself, so touching on a single
            // shared day counts as overlap. Ordering by start only sets the order of the saved
            // pieces.
            foreach (var m in metas.Where(m => m.Id != meta.Id && m.DataInicial.Date <= meta.DataFinal.Date && m.DataFinal.Date >= meta.DataInicial.Date).OrderBy(m => m.DataInicial).ToList()) {
                bool fimNoPeriodo = m.DataInicial.Date < meta.DataInicial.Date;
                bool inicioNoPeriodo = m.DataFinal.Date > meta.DataFinal.Date;
                // Example: a stored target of 1–31 Jan around a new one of 10–20 Jan keeps its Id
                // and TimeStamp as 1–9 Jan. A new row with no Id and the same kilograms covers
                // 21–31 Jan.
                if (fimNoPeriodo && inicioNoPeriodo) {
                    novas.Add(new MetaDeProducaoPackingBO { Id = m.Id, TimeStamp = m.TimeStamp, DataInicial = m.DataInicial, DataFinal = meta.DataInicial.Date.AddDays(-1), ProducaoKg = m.ProducaoKg });
                    novas.Add(new MetaDeProducaoPackingBO { DataInicial = meta.DataFinal.AddDays(1), DataFinal = m.DataFinal.Date, ProducaoKg = m.ProducaoKg });
                }
                else if (fimNoPeriodo) {
                    novas.Add(new MetaDeProducaoPackingBO { Id = m.Id, TimeStamp = m.TimeStamp, DataInicial = m.DataInicial, DataFinal = meta.DataInicial.Date.AddDays(-1), ProducaoKg = m.ProducaoKg });
                }
                else if (inicioNoPeriodo) {
                    novas.Add(new MetaDeProducaoPackingBO { Id = m.Id, TimeStamp = m.TimeStamp, DataInicial = meta.DataFinal.Date.AddDays(1), DataFinal = m.DataFinal.Date, ProducaoKg = m.ProducaoKg });
                }
                else {
                    // The stored range lies wholly inside the new one, so no part of it is left.
                    excluir.Add(m.Id);
                }
            }

            if (novas.Any()) {
                repositorio.MetasDeProducaoPacking.SalvaMetas(novas);
                repositorio.SubmitChanges();
            }

            if (excluir.Any()) {
                repositorio.MetasDeProducaoPacking.ExcluiMetas(excluir);
                repositorio.SubmitChanges();
            }
        }
    }
}
