/*
 * Packing-house repositories of the unit of work: goals of packers and of production, delivery
 * confirmations, raw material discards, packers, the packing house, cost centres, production
 * pallets and technical sheets.
 */
namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        IMetaDeEmbaladeiraRepository MetasDeEmbaladeiras { get; }

        IMetaDeProducaoPackingRepository MetasDeProducaoPacking { get; }

        IConfirmacaoDeEntregaPackingRepository ConfirmacaoDeEntregaPacking { get; }

        IDescarteDeMateriaPrimaPackingRepository DescarteDeMateriaPrimaPacking { get; }

        IEmbaladeiraRepository Embaladeiras { get; }

        IPackingHouseRepository PackingHouse { get; }

        ICentroDeCustoRepository CentrosDeCustos { get; }

        IPalletDaProducaoPackingRepository PalletDaProducaoPacking { get; }

        IFichaTecnicaPackingRepository FichasTecnicasPacking { get; }
    }
}
