/*
 * Turns a grain entry slip into its stock entry and its accounting. Atualiza validates and copies
 * the DTO, and GeraMovimentoDeEstoque builds the stock entry. ContabilizaEntradaEmEstoque books
 * that movement against the field's cost centre, and ContabilizaFreteAPagar books the freight.
 * Lavoura and LocalDestino are loaded on first use, cached, and reloaded when their id changes.
 * novoLancamento gives both accounting entries the slip's date, year, document and the destination
 * location's company, so the accounting reflects the slip's state at the time it is called.
 */
using System;
using System.Text;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Infra.TypeExtension;

namespace Domain.Graos
{
    /// <summary>
    /// A grain delivery slip entering a storage location. Its net weight at destination enters
    /// the location's stock: grain of an own field (origin LAVOURA) valued at the product's
    /// estimated cost for the year and harvest, with that value leaving the field's cost centre
    /// for the stock account; a producer's grain without value. A net freight is owed to the
    /// carrier.
    /// </summary>
    public class RomaneioDeEntradaBO : BasicBO
    {
        /// <summary>
        /// TipoDeOrigem is compared with this text exactly. Any other value, null included, is
        /// treated as a producer's grain: it needs a state registration and enters stock without
        /// value.
        /// </summary>
        public const string OrigemLavoura = "LAVOURA";
        /// <summary>
        /// These Origem texts tag the generated records: the stock entry and its accounting use
        /// OrigemDoMovimento, and the freight entry uses OrigemDoFrete.
        /// </summary>
        public const string OrigemDoMovimento = "Romaneio";
        public const string OrigemDoFrete = "FreteDeGraos";

        /// <summary>
        /// Caches for Lavoura and LocalDestino; they are replaced whenever the cached Id no longer
        /// matches the current id.
        /// </summary>
        private PlanejamentoAgricola.LavouraBO lavoura;
        private LocalDeArmazenagemBO localDestino;

        public DateTime Data { get; set; }
        public int IdAnoAgricola { get; set; }
        public string Safra { get; set; }
        public int IdItemDeEstoque { get; set; }
        public string TipoDeOrigem { get; set; }
        public int? IdLavoura { get; set; }
        public string InscricaoEstadual { get; set; }
        public int? NumeroRomaneioOrigem { get; set; }
        public string NumeroNotaFiscalOrigem { get; set; }
        public int? IdCliente { get; set; }
        public int? IdLocalDestino { get; set; }
        public int? NumeroRomaneioDestino { get; set; }
        public string NumeroNotaFiscalDestino { get; set; }
        public int PesoLiquidoDestino { get; set; }
        public decimal PercentagemDeUmidade { get; set; }
        public int? IdTransportador { get; set; }
        public decimal ValorLiquidoFrete { get; set; }
        /// <summary>
        /// When this is set, Atualiza refuses any change to ValorLiquidoFrete or IdTransportador.
        /// </summary>
        public int? IdAutorizacaoDePagamentoDoFrete { get; set; }

        public PlanejamentoAgricola.LavouraBO Lavoura
        {
            get
            {
                // Without a field this returns null instead of throwing.
                // ContabilizaEntradaEmEstoque and the own-field branch of ContabilizaFreteAPagar
                // read Lavoura.IdCentroDeCusto, so they need IdLavoura set.
                if (IdLavoura == null) return null;
                if (lavoura == null || lavoura.Id != IdLavoura.Value)
                {
                    lavoura = repositorio.Lavouras.Consulta(IdLavoura.Value)
                              ?? throw new Exception(string.Format("Lavoura {0} não encontrada!", IdLavoura));
                }
                return lavoura;
            }
        }

        public LocalDeArmazenagemBO LocalDestino
        {
            get
            {
                // With IdLocalDestino null the ids never match, so every read queries id 0 and
                // throws when no location comes back.
                if (localDestino == null || localDestino.Id != IdLocalDestino)
                {
                    localDestino = repositorio.LocaisDeArmazenagem.ConsultaLocal(IdLocalDestino.GetValueOrDefault())
                                   ?? throw new Exception(string.Format("Local de armazenagem {0} não encontrado!", IdLocalDestino));
                }
                return localDestino;
            }
        }

        /// <summary>
        /// Takes the DTO's data (not its Id), reporting every fault together. Once the freight
        /// payment is authorised, the freight value and carrier can no longer change.
        /// </summary>
        public void Atualiza(RomaneioDeEntradaDTO dto)
        {
            // Every check runs before any assignment, so a rejected DTO leaves the slip unchanged
            // and reports all its faults in one message.
            var erros = new StringBuilder();
            if (dto.Data == default(DateTime))
                erros.AppendLine("Data do romaneio não informada!");
            // A lookup that returns null gets the same message as a missing id.
            if (dto.IdAnoAgricola == 0 || repositorio.AnosAgricolas.ConsultaAno(dto.IdAnoAgricola) == null)
                erros.AppendLine("Ano agrícola não informado!");
            if (string.IsNullOrWhiteSpace(dto.Safra))
                erros.AppendLine("Safra não informada!");
            if (dto.IdItemDeEstoque == 0 || repositorio.ItensDeEstoque.Consulta(dto.IdItemDeEstoque) == null)
                erros.AppendLine("Produto não informado!");
            if (dto.IdLocalDestino == null || repositorio.LocaisDeArmazenagem.ConsultaLocal(dto.IdLocalDestino.Value) == null)
                erros.AppendLine("Local de destino não informado!");
            if (dto.PesoLiquidoDestino <= 0)
                erros.AppendLine("Peso líquido no destino deve ser maior que zero!");
            // Origin rule: LAVOURA needs a field, and any other origin needs the producer's state
            // registration.
            if (dto.TipoDeOrigem == OrigemLavoura && dto.IdLavoura == null)
                erros.AppendLine("Lavoura de origem não informada!");
            if (dto.TipoDeOrigem != OrigemLavoura && string.IsNullOrWhiteSpace(dto.InscricaoEstadual))
                erros.AppendLine("Inscrição estadual do produtor não informada!");
            if (dto.ValorLiquidoFrete < 0)
                erros.AppendLine("Valor do frete não pode ser negativo!");
            // A zero freight needs no carrier, while any positive freight does.
            if (dto.ValorLiquidoFrete > 0 && dto.IdTransportador == null)
                erros.AppendLine("Transportador do frete não informado!");
            // Compares against the stored values before they are overwritten. An authorised
            // freight of 500.00 passes with a DTO of 500.00 and the same carrier, and fails with
            // 510.00.
            if (IdAutorizacaoDePagamentoDoFrete != null && (dto.ValorLiquidoFrete != ValorLiquidoFrete || dto.IdTransportador != IdTransportador))
                erros.AppendLine("Pagamento do frete já autorizado. Alteração do frete não permitida!");
            if (erros.Length > 0)
                throw new Exception(erros.ToString().TrimEnd());

            // Only the date part is kept.
            Data = dto.Data.Date;
            IdAnoAgricola = dto.IdAnoAgricola;
            Safra = dto.Safra;
            IdItemDeEstoque = dto.IdItemDeEstoque;
            TipoDeOrigem = dto.TipoDeOrigem;
            // A field is kept only for LAVOURA, so switching to a producer origin clears it and
            // Lavoura then returns null.
            IdLavoura = dto.TipoDeOrigem == OrigemLavoura ? dto.IdLavoura : null;
            InscricaoEstadual = dto.InscricaoEstadual;
            NumeroRomaneioOrigem = dto.NumeroRomaneioOrigem;
            NumeroNotaFiscalOrigem = dto.NumeroNotaFiscalOrigem;
            IdLocalDestino = dto.IdLocalDestino;
            NumeroRomaneioDestino = dto.NumeroRomaneioDestino;
            NumeroNotaFiscalDestino = dto.NumeroNotaFiscalDestino;
            PesoLiquidoDestino = dto.PesoLiquidoDestino;
            PercentagemDeUmidade = dto.PercentagemDeUmidade;
            IdTransportador = dto.IdTransportador;
            ValorLiquidoFrete = dto.ValorLiquidoFrete;
        }

        /// <summary>
        /// The entry of the net weight (kg) at the destination location on the slip's date. Grain
        /// of an own field is valued at the product's estimated cost for the year and harvest,
        /// which must be registered; a producer's grain enters without value.
        /// </summary>
        public MovimentoDeEstoqueBO GeraMovimentoDeEstoque()
        {
            var item = repositorio.ItensDeEstoque.Consulta(IdItemDeEstoque)
                       ?? throw new Exception(string.Format("Item de estoque {0} não encontrado!", IdItemDeEstoque));
            decimal custoUnitario = 0m;
            if (TipoDeOrigem == OrigemLavoura)
            {
                // Picks the product's row from the year's and harvest's costs; when more than one
                // row matches, Find takes the first.
                var custo = repositorio.CustosEstimadosDeProdutosAgricolas.ListaCustos(IdAnoAgricola, Safra)
                    .Find(c => c.IdProduto == IdItemDeEstoque);
                if (custo == null)
                    throw new Exception(string.Format("Custo estimado de {0} não cadastrado para a safra {1}!", item.Nome, Safra));
                custoUnitario = custo.CustoUnitario;
            }
            // Quantity is the net weight, and Valor is rounded to two decimals. For example, 30000
            // kg at 0.85 gives 25500.00, and a producer's grain gives 0.00. The unit of measure
            // and the volume unit are both the item's own unit, with Multiplo 1 and one volume.
            return new MovimentoDeEstoqueBO()
            {
                DataEHora = DateTime.Now,
                DataReferencia = Data,
                Historico = string.Format("ENTRADA DE {0} - ROMANEIO {1}", item.Nome, Id).Truncate(150),
                IdItem = IdItemDeEstoque,
                IdLocal = LocalDestino.Id,
                IdOrigem = Id,
                IdUnidadeDeVolume = item.IdUnidade,
                IdUnidadeDeMedida = item.IdUnidade,
                IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                Multiplo = 1,
                Natureza = "ENTRADA",
                NumeroDeVolumes = 1,
                NumeroDocumento = string.Format("Romaneio {0}", Id),
                Origem = OrigemDoMovimento,
                Quantidade = PesoLiquidoDestino,
                CustoMedio = custoUnitario,
                Valor = decimal.Round(PesoLiquidoDestino * custoUnitario, 2),
                Repositorio = repositorio
            };
        }

        /// <summary>
        /// Debits the stock account of the product's stock group and credits its cost account on
        /// the field's cost centre: the harvest's cost moves into stock.
        /// </summary>
        public LancamentoContabilBO ContabilizaEntradaEmEstoque(MovimentoDeEstoqueBO movimento)
        {
            // The movement's item group supplies both accounts: the stock account to debit, and
            // IdCustoDespesa to credit, which must be set.
            var grupo = movimento.ItemDeEstoque.GrupoDeEstoque;
            if (grupo.IdCustoDespesa == null)
                throw new Exception("Conta de custos não parametrizada para o grupo de estoque " + grupo.Nome + "!");
            // The field's cost centre also supplies the business unit of the credit; this needs
            // IdLavoura.
            var centroDeCusto = repositorio.CentrosDeCustos.Consulta(Lavoura.IdCentroDeCusto)
                                ?? throw new Exception(string.Format("Centro de custos {0} não encontrado!", Lavoura.IdCentroDeCusto));
            // The header total and both legs carry the movement's value, so debit equals credit.
            // The total quantity is taken from the movement.
            var lancamento = novoLancamento(OrigemDoMovimento, movimento.Historico, movimento.Valor);
            lancamento.QuantidadeTotal = movimento.Quantidade;
            lancamento.IsTransferenciaDeSaldo = true;
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida()
            {
                IdContaContabil = grupo.IdContaContabil,
                Quantidade = movimento.Quantidade,
                ValorDebito = movimento.Valor
            });
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida()
            {
                IdContaContabil = grupo.IdCustoDespesa.Value,
                IdCentroDeCustos = centroDeCusto.Id,
                IdUnidadeDeNegocios = centroDeCusto.IdUnidade,
                Quantidade = movimento.Quantidade,
                ValorCredito = movimento.Valor
            });
            // Valida runs only after both legs are added.
            lancamento.Valida();
            return lancamento;
        }

        /// <summary>
        /// Debits the grain freight expense (parameter CONTA_CONTABIL_FRETES_DE_GRAOS; on the
        /// field's cost centre for grain of an own field) and credits the freight payable to the
        /// carrier (CONTA_CONTABIL_FRETES_A_PAGAR).
        /// </summary>
        public LancamentoContabilBO ContabilizaFreteAPagar()
        {
            // A zero or negative freight has nothing to book.
            if (ValorLiquidoFrete <= 0)
                throw new Exception(string.Format("Romaneio {0} sem valor de frete!", Id));
            var contaFretes = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_FRETES_DE_GRAOS");
            var contaFretesAPagar = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_FRETES_A_PAGAR");
            if (contaFretes == null || contaFretesAPagar == null)
                throw new Exception("Contas contábeis de fretes de grãos ou de fretes a pagar não encontradas!");
            var lancamento = novoLancamento(OrigemDoFrete, string.Format("FRETE DO ROMANEIO {0}", Id), ValorLiquidoFrete);
            var debito = new LancamentoContabilBO.Partida()
            {
                IdContaContabil = contaFretes.Id,
                ValorDebito = ValorLiquidoFrete
            };
            // Only grain of an own field puts the freight expense on the field's cost centre and
            // its business unit. For a producer's grain the debit carries neither.
            if (TipoDeOrigem == OrigemLavoura)
            {
                var centroDeCusto = repositorio.CentrosDeCustos.Consulta(Lavoura.IdCentroDeCusto)
                                    ?? throw new Exception(string.Format("Centro de custos {0} não encontrado!", Lavoura.IdCentroDeCusto));
                debito.IdCentroDeCustos = centroDeCusto.Id;
                debito.IdUnidadeDeNegocios = centroDeCusto.IdUnidade;
            }
            lancamento.AdicionaPartida(debito);
            // The credit names the carrier as counterpart; Atualiza requires IdTransportador
            // whenever the freight is positive.
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida()
            {
                IdContaContabil = contaFretesAPagar.Id,
                IdClienteFornecedor = IdTransportador,
                ValorCredito = ValorLiquidoFrete
            });
            lancamento.Valida();
            return lancamento;
        }

        /// <summary>
        /// Shared header of both entries. The company comes from LocalDestino, so the destination
        /// must resolve, and the history is cut to 150 characters.
        /// </summary>
        private LancamentoContabilBO novoLancamento(string origem, string historico, decimal valor)
        {
            return new LancamentoContabilBO()
            {
                DataReferencia = Data,
                Historico = historico.Truncate(150),
                IdAnoAgricola = IdAnoAgricola,
                IdEmpresa = LocalDestino.IdEmpresa,
                IdOrigem = Id,
                NumeroDocumento = string.Format("Romaneio {0}", Id),
                Origem = origem,
                Valor = valor,
                Repositorio = repositorio
            };
        }
    }
}
