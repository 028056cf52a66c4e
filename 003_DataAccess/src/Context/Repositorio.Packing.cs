/*
 * Groups the packing repositories: packer targets, packing production targets, delivery
 * confirmations, raw material discards, packers, packing houses, cost centres, production pallets
 * and technical sheets. Each of the nine properties returns its cached field when that field is
 * set; otherwise it constructs the concrete repository with no arguments, stores it and returns
 * it. No repository is created before its property is read, and once created it stays in place for
 * the life of this Repositorio.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private MetaDeEmbaladeiraRepository metasDeEmbaladeiras;
        private MetaDeProducaoPackingRepository metasDeProducaoPacking;
        private ConfirmacaoDeEntregaPackingRepository confirmacaoDeEntregaPacking;
        private DescarteDeMateriaPrimaPackingRepository descarteDeMateriaPrimaPacking;
        private EmbaladeiraRepository embaladeiras;
        private PackingHouseRepository packingHouse;
        /// <summary>
        /// Cost centres are held here as centrosDeCustos and exposed as CentrosDeCustos; it is the
        /// one field in this group whose name mentions neither packing nor packers.
        /// </summary>
        private CentroDeCustoRepository centrosDeCustos;
        private PalletDaProducaoPackingRepository palletDaProducaoPacking;
        private FichaTecnicaPackingRepository fichasTecnicasPacking;

        public IMetaDeEmbaladeiraRepository MetasDeEmbaladeiras
        {
            get
            {
                return metasDeEmbaladeiras ?? (metasDeEmbaladeiras = new MetaDeEmbaladeiraRepository());
            }
        }

        public IMetaDeProducaoPackingRepository MetasDeProducaoPacking
        {
            get
            {
                return metasDeProducaoPacking ?? (metasDeProducaoPacking = new MetaDeProducaoPackingRepository());
            }
        }

        public IConfirmacaoDeEntregaPackingRepository ConfirmacaoDeEntregaPacking
        {
            get
            {
                return confirmacaoDeEntregaPacking ?? (confirmacaoDeEntregaPacking = new ConfirmacaoDeEntregaPackingRepository());
            }
        }

        public IDescarteDeMateriaPrimaPackingRepository DescarteDeMateriaPrimaPacking
        {
            get
            {
                return descarteDeMateriaPrimaPacking ?? (descarteDeMateriaPrimaPacking = new DescarteDeMateriaPrimaPackingRepository());
            }
        }

        public IEmbaladeiraRepository Embaladeiras
        {
            get
            {
                return embaladeiras ?? (embaladeiras = new EmbaladeiraRepository());
            }
        }

        public IPackingHouseRepository PackingHouse
        {
            get
            {
                // The field packingHouse and the property PackingHouse differ only in case. C#
                // treats them as distinct members, and the getter reads and assigns the field.
                return packingHouse ?? (packingHouse = new PackingHouseRepository());
            }
        }

        public ICentroDeCustoRepository CentrosDeCustos
        {
            get
            {
                return centrosDeCustos ?? (centrosDeCustos = new CentroDeCustoRepository());
            }
        }

        public IPalletDaProducaoPackingRepository PalletDaProducaoPacking
        {
            get
            {
                return palletDaProducaoPacking ?? (palletDaProducaoPacking = new PalletDaProducaoPackingRepository());
            }
        }

        public IFichaTecnicaPackingRepository FichasTecnicasPacking
        {
            get
            {
                return fichasTecnicasPacking ?? (fichasTecnicasPacking = new FichaTecnicaPackingRepository());
            }
        }
    }
}
