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

        public List<PalletDaProducaoPackingBO> ListaPalletsDaOrdem(int idOrdem)
        {
            return QueryPallets.Where(p => p.IdOrdemDeProducao == idOrdem).OrderBy(p => p.NumeroDoPallet).ToList();
        }
    }
}
