/*
 * Receives raw material for a packing production order and turns it into a stock movement and a
 * matching accounting entry. Atualiza takes the client's values, clears the cached order and
 * field, and checks the weight and that the field is one of the order's fields of origin.
 * GeraMovimentoDeEstoque then builds the stock movement, valued at the estimated unit cost for the
 * field's agricultural year and harvest. ContabilizaEntradaEmEstoque takes a movement and builds
 * the entry that balances it. The order and field are loaded through the repository on first use
 * and kept until Atualiza clears them.
 */
using System;
using System.Linq;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Infra.TypeExtension;

namespace Domain.Packing
{
    /// <summary>
    /// Raw material received for a production order from one field. It enters the stock of the
    /// order's product at the packing house's storage location, valued at the product's estimated
    /// cost for the field's agricultural year and harvest, and that value leaves the field's cost
    /// centre for the stock account.
    /// </summary>
    public class EntradaDeMateriaPrimaPackingBO : BasicBO
    {
        /// <summary>
        /// Cached order; null means it is loaded again on the next read of OrdemDeProducao.
        /// </summary>
        private OrdemDeProducaoPackingBO ordemDeProducao;
        private PlanejamentoAgricola.LavouraBO lavoura;

        public int IdOrdemDeProducao { get; set; }
        public int IdLavoura { get; set; }
        public DateTime DataDaEntrada { get; set; }
        public int? NumeroDeContentores { get; set; }
        public decimal? PesoMedioPorContentor { get; set; }
        /// <summary>
        /// Whole units, unlike the decimal average per container; Quantidade prefers this value
        /// whenever it is set.
        /// </summary>
        public int? PesoLiquido { get; set; }

        public OrdemDeProducaoPackingBO OrdemDeProducao
        {
            get
            {
                if (ordemDeProducao != null) return ordemDeProducao;
                // Throws rather than returning null, so callers may read the order's members
                // directly; the loaded order gets this object's repository when it has none of its
                // own.
                ordemDeProducao = repositorio.OrdemDeProducaoPacking.ConsultaOrdem(IdOrdemDeProducao);
                if (ordemDeProducao == null) throw new Exception(string.Format("Ordem de produção {0} não encontrada!", IdOrdemDeProducao));
                ordemDeProducao.Repositorio = ordemDeProducao.Repositorio ?? repositorio;
                return ordemDeProducao;
            }
        }

        public PlanejamentoAgricola.LavouraBO Lavoura
        {
            get
            {
                if (lavoura != null) return lavoura;
                // Same loading rule as the order: a missing field throws, and it borrows this
                // repository when it has none.
                lavoura = repositorio.Lavouras.Consulta(IdLavoura);
                if (lavoura == null) throw new Exception(string.Format("Lavoura {0} não encontrada!", IdLavoura));
                lavoura.Repositorio = lavoura.Repositorio ?? repositorio;
                return lavoura;
            }
        }

        /// <summary>
        /// The net weight when given, otherwise containers times the average weight per container.
        /// </summary>
        public decimal Quantidade => PesoLiquido ?? (NumeroDeContentores ?? 0) * (PesoMedioPorContentor ?? 0);

        /// <summary>
        /// Id and TimeStamp come from the client. Example: PesoLiquido null, 10 containers at 22.5
        /// gives Quantidade 225; PesoLiquido 0 gives 0 and is refused even when containers are
        /// given.
        /// </summary>
        public void Atualiza(EntradaDeMateriaPrimaPackingDTO dto)
        {
            Id = dto.Id;
            TimeStamp = dto.TimeStamp;
            IdOrdemDeProducao = dto.IdOrdemDeProducao;
            IdLavoura = dto.IdLavoura;
            DataDaEntrada = dto.DataDaEntrada;
            NumeroDeContentores = dto.NumeroDeContentores;
            PesoMedioPorContentor = dto.PesoMedioPorContentor;
            PesoLiquido = dto.PesoLiquido;
            // Cleared before the checks below, which read OrdemDeProducao, so a changed order or
            // field id is not answered from the old cache.
            ordemDeProducao = null;
            lavoura = null;
            // Values are assigned before the checks, so a refused DTO still leaves them on this
            // object.
            if (Quantidade <= 0)
                throw new Exception("Peso da entrada de matéria prima não informado!");
            // The order must exist and the field must be one of its fields of origin.
            if (IdLavoura != OrdemDeProducao.IdLavouraDeOrigem1 && IdLavoura != OrdemDeProducao.IdLavouraDeOrigem2)
                throw new Exception("Lavoura não é origem da ordem de produção!");
        }

        public MovimentoDeEstoqueBO GeraMovimentoDeEstoque()
        {
            var materiaPrima = OrdemDeProducao.MateriaPrima;
            // Takes the first estimated cost of the harvest whose product is the order's raw
            // material; none found throws.
            var custo = repositorio.CustosEstimadosDeProdutosAgricolas.ListaCustos(Lavoura.IdAnoAgricola, Lavoura.Safra)
                .FirstOrDefault(c => c.IdProduto == materiaPrima.Id);
            if (custo == null)
                throw new Exception(string.Format("Custo estimado de {0} não cadastrado para a safra {1}!", materiaPrima.Nome, Lavoura.Safra));
            var idLocal = OrdemDeProducao.PackingHouse.IdLocalDeArmazenagem;
            // The movement needs the packing house's storage location; a house without one refuses
            // the entry.
            if (idLocal == null)
                throw new Exception("Local de armazenagem não definido para a packing house " + OrdemDeProducao.PackingHouse.Nome + "!");
            // DataEHora is the time of creation and DataReferencia the entry date. Valor example:
            // 225 × 1.237 = 278.325, rounded to even gives 278.32. NumeroDeVolumes is 1 when no
            // container count was given.
            return new MovimentoDeEstoqueBO()
            {
                DataEHora = DateTime.Now,
                DataReferencia = DataDaEntrada,
                Historico = string.Format("ENTRADA DE {0} DA LAVOURA {1}", materiaPrima.Nome, IdLavoura).Truncate(150),
                IdItem = materiaPrima.Id,
                IdLocal = idLocal.Value,
                IdOrigem = Id,
                IdUnidadeDeVolume = materiaPrima.IdUnidade,
                IdUnidadeDeMedida = materiaPrima.IdUnidade,
                IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                Multiplo = 1,
                Natureza = "ENTRADA",
                NumeroDeVolumes = NumeroDeContentores ?? 1,
                NumeroDocumento = string.Format("Ordem de Produção {0}", IdOrdemDeProducao),
                Origem = "Matéria prima packing",
                Quantidade = Quantidade,
                CustoMedio = custo.CustoUnitario,
                Valor = decimal.Round(Quantidade * custo.CustoUnitario, 2),
                Repositorio = repositorio
            };
        }

        /// <summary>
        /// Debits the stock account of the product's stock group and credits its cost account on
        /// the field's cost centre: the harvest's cost moves into stock.
        /// </summary>
        public LancamentoContabilBO ContabilizaEntradaEmEstoque(MovimentoDeEstoqueBO movimento)
        {
            // The stock group supplies both accounts: IdContaContabil for the debit and
            // IdCustoDespesa for the credit.
            var grupo = movimento.ItemDeEstoque.GrupoDeEstoque;
            if (grupo.IdCustoDespesa == null)
                throw new Exception("Conta de custos não parametrizada para o grupo de estoque " + grupo.Nome + "!");
            var centroDeCusto = repositorio.CentrosDeCustos.Consulta(Lavoura.IdCentroDeCusto);
            if (centroDeCusto == null)
                throw new Exception(string.Format("Centro de custos {0} não encontrado!", Lavoura.IdCentroDeCusto));
            // Quantity, value, history and document number are copied from the movement, so the
            // entry matches the stock figures exactly.
            var lancamento = new LancamentoContabilBO()
            {
                DataReferencia = DataDaEntrada,
                Historico = movimento.Historico.Truncate(150),
                IdAnoAgricola = Lavoura.IdAnoAgricola,
                IdEmpresa = OrdemDeProducao.PackingHouse.IdEmpresa,
                IdOrigem = Id,
                NumeroDocumento = movimento.NumeroDocumento,
                Origem = "Entrada de matéria prima packing",
                QuantidadeTotal = movimento.Quantidade,
                Valor = movimento.Valor,
                IsTransferenciaDeSaldo = true,
                Repositorio = repositorio
            };
            // Debit on the stock account, with no cost centre.
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida()
            {
                IdContaContabil = grupo.IdContaContabil,
                Quantidade = movimento.Quantidade,
                ValorDebito = movimento.Valor
            });
            // Credit of the same value on the cost account, carrying the field's cost centre and
            // that centre's business unit.
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida()
            {
                IdContaContabil = grupo.IdCustoDespesa.Value,
                IdCentroDeCustos = centroDeCusto.Id,
                IdUnidadeDeNegocios = centroDeCusto.IdUnidade,
                Quantidade = movimento.Quantidade,
                ValorCredito = movimento.Valor
            });
            // Checked only after both lines exist; by construction debit and credit are equal.
            lancamento.Valida();
            return lancamento;
        }
    }
}
