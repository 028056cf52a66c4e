using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.interfaces;
using Domain.Nuntec;

namespace Domain.Frota
{
    /// <summary>
    /// Turns the fill-ups read from a fuel-management server into fill-ups of the system: the
    /// vehicle by its fleet code (ItemDeImobilizado.CodigoDeFrota), the tank by the name of a
    /// storage place that keeps fuel, the fuel by the stock item's name (case and blanks around
    /// ignored); posted to the Nuntec integration's consumption account and cost centre.
    /// </summary>
    public class AbastecimentoDeCombustivelBuilder
    {
        private readonly IRepositorio repositorio;

        public AbastecimentoDeCombustivelBuilder(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// One fill-up per fueling, at its start time; throws at the first one that cannot be
        /// matched or is not valid.
        /// </summary>
        public List<AbastecimentoDeCombustivelBO> Build(fuelings fuelings)
        {
            var parametros = repositorio.ParametrosDeIntegracaoNuntec.ConsultaParametros();
            return fuelings.Itens.Select(f => Build(f.StartAt, f.VehicleCode, f.ReservoirName, f.ProductName, f.Pointing.Amount,
                                                    parametros?.IdContaContabilConsumo ?? 0, parametros?.IdCentroDeCustosConsumo))
                                 .ToList();
        }

        public AbastecimentoDeCombustivelBO Build(DateTime dataEHora, string codigoDoVeiculo, string nomeDoTanque, string nomeDoCombustivel, decimal quantidade,
                                                  int idContaDebito, int? idCentroDeCusto)
        {
            var veiculo = repositorio.ItensDoImobilizado.ConsultaPorCodigoDeFrota(codigoDoVeiculo?.Trim())
                          ?? throw new Exception(string.Format("Veículo de código {0} não encontrado!", codigoDoVeiculo));
            var tanque = repositorio.LocaisDeArmazenagem.ListaLocais()
                                    .FirstOrDefault(l => l.ArmazenaCombustivel && string.Equals(l.Nome?.Trim(), nomeDoTanque?.Trim(), StringComparison.OrdinalIgnoreCase))
                         ?? throw new Exception(string.Format("Tanque {0} não encontrado!", nomeDoTanque));
            var combustivel = repositorio.ItensDeEstoque.Consulta(nomeDoCombustivel)
                              ?? throw new Exception(string.Format("Combustível {0} não encontrado!", nomeDoCombustivel));

            var abastecimento = new AbastecimentoDeCombustivelBO { Repositorio = repositorio };
            abastecimento.Atualiza(new AbastecimentoDeCombustivelDTO
            {
                DataReferencia = dataEHora,
                IdItemDeImobilizado = veiculo.Id,
                IdLocalDeArmazenagem = tanque.Id,
                IdItemDeEstoque = combustivel.Id,
                Quantidade = quantidade,
                IdContaDebito = idContaDebito,
                IdCentroDeCusto = idCentroDeCusto
            });
            abastecimento.Valida();
            return abastecimento;
        }
    }
}
