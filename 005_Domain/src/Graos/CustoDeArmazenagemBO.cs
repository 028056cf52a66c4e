using System;
using System.Collections.Generic;
using Domain.ContabilidadeGerencial;
using DataTransfer.DTO;
using Domain.Estoques;
using Domain.Vendas;
using Infra.TypeExtension;
using Infra.Type;

namespace Domain.Graos
{
    /// <summary>
    /// Storage costs of one stock item at one storage location in one fortnight. Quantities are
    /// in kg: what entered and left, the stock, the base the storage fee and technical loss are
    /// calculated on, and the product retained; the money costs are in CustoRecepcao and
    /// CustoArmazenagem. IdFaturavel is set once the fortnight is sent to billing.
    /// </summary>
    public class CustoDeArmazenagemBO : BasicBO
    {
        public int IdLocalDeArmazenagem { get; set; }
        public int IdItemDeEstoque { get; set; }
        public int Ano { get; set; }
        public int Mes { get; set; }
        public int NumeroDaQuinzena { get; set; }
        public int Entradas { get; set; }
        public int Saidas { get; set; }
        public int Estoque { get; set; }
        public int BaseDeCalculo { get; set; }
        public int QuebraTecnica { get; set; }
        public int RetencaoRecepcao { get; set; }
        public int RetencaoArmazenagem { get; set; }
        public decimal CustoRecepcao { get; set; }
        public decimal CustoArmazenagem { get; set; }
        public int? IdFaturavel { get; set; }

        public Quinzena Quinzena => new Quinzena(Ano, Mes, NumeroDaQuinzena);

        /// <summary>
        /// What the fortnight charges in money, reception and storage together.
        /// </summary>
        public decimal CustoMonetario => CustoRecepcao + CustoArmazenagem;

        /// <summary>
        /// Drops the technical loss of the fortnight; the stock of the following fortnights is
        /// worked out again by the caller.
        /// </summary>
        public void ZeraQuebraTecnica()
        {
            QuebraTecnica = 0;
        }

        /// <summary>
        /// The billable that charges this fortnight's money costs to the contract's customer: dated
        /// on the last day of the fortnight, debiting the customers' account and crediting the
        /// storage revenue account (both system parameters), authorized for billing. The contract
        /// must have its customer; the object needs a repository.
        /// </summary>
        public FaturavelBO CriaFaturavel(ContratoDeArmazenagemBO contrato, string nomeDoLocal)
        {
            var contaClientes = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_CLIENTES");
            var contaReceitas = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_RECEITAS_CUSTOS_DE_ARMAZENAGEM");
            if (contaClientes == null || contaReceitas == null)
                throw new Exception("Contas contábeis de clientes ou de receitas de custos de armazenagem não encontradas!");
            return new FaturavelBO
            {
                Data = Quinzena.DataFinal,
                IdEmpresa = contrato.IdEmpresa,
                IdCliente = contrato.IdCliente.Value,
                IdUnidadeDeNegocio = contrato.IdUnidadeDeNegocio,
                IdAnoAgricola = contrato.IdAnoAgricola,
                Safra = contrato.Safra,
                Origem = OrigemDoFaturavel,
                IdOrigem = Id,
                Descricao = string.Format("Custos de armazenagem - {0} - {1}", nomeDoLocal, Quinzena.Descricao),
                Valor = CustoMonetario,
                IdContaDebito = contaClientes.Id,
                IdContaCredito = contaReceitas.Id,
                Situacao = Constants.Constants.SituacoesDeFaturaveis.FaturamentoAutorizado,
                Repositorio = repositorio
            };
        }

        /// <summary>
        /// The stock withdrawal of this fortnight's technical loss: QuebraTecnica kg leave the
        /// location on the last day of the fortnight, valued at the average cost of the balance
        /// given (the location's current balance of the item), in the item's unit. The object
        /// needs a repository and a session user.
        /// </summary>
        public MovimentoDeEstoqueBO GeraQuebraTecnica(SaldoDeEstoqueDTO saldo)
        {
            if (QuebraTecnica <= 0)
                throw new Exception($"Sem quebra técnica na {Quinzena.Descricao}!");
            var item = repositorio.ItensDeEstoque.Consulta(IdItemDeEstoque);
            if (item == null)
                throw new Exception($"Item de estoque {IdItemDeEstoque} não encontrado!");
            var custoMedio = saldo?.CustoMedio ?? 0M;
            return new MovimentoDeEstoqueBO
            {
                IdItem = IdItemDeEstoque,
                IdLocal = IdLocalDeArmazenagem,
                IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                DataReferencia = Quinzena.DataFinal,
                DataEHora = DateTime.Now,
                Natureza = "SAIDA",
                Historico = $"QUEBRA TÉCNICA DE {item.Nome} - {Quinzena.Descricao}".Truncate(150),
                NumeroDocumento = $"Custo de armazenagem {Id}",
                Quantidade = QuebraTecnica,
                CustoMedio = custoMedio,
                Valor = decimal.Round(QuebraTecnica * custoMedio, 2),
                Origem = OrigemDaQuebraTecnica,
                IdOrigem = Id,
                IdUnidadeDeMedida = item.IdUnidade,
                IdUnidadeDeVolume = item.IdUnidade,
                Multiplo = 1M,
                NumeroDeVolumes = QuebraTecnica,
                Repositorio = repositorio
            };
        }

        /// <summary>
        /// The transfer of this fortnight's reception retention (RetencaoRecepcao kg): an exit at
        /// the transfer's origin location and an entry at this cost's location, both on the last day
        /// of the fortnight and valued at the average cost of the origin's balance given. No
        /// retention gives no movements. The object needs a repository and a session user.
        /// </summary>
        public List<MovimentoDeEstoqueBO> GeraTransferenciaDeRetencao(SaldoDeEstoqueDTO saldo, TransferenciaDeRetencaoDTO transferencia)
        {
            if (transferencia?.LocalDeOrigem == null)
                throw new Exception("Local de origem da transferência de retenção não informado!");
            if (transferencia.LocalDeOrigem.Id == IdLocalDeArmazenagem)
                throw new Exception("O local de origem da transferência de retenção é o local do custo de armazenagem!");
            var movimentos = new List<MovimentoDeEstoqueBO>();
            if (RetencaoRecepcao <= 0)
                return movimentos;
            var item = repositorio.ItensDeEstoque.Consulta(IdItemDeEstoque);
            if (item == null)
                throw new Exception($"Item de estoque {IdItemDeEstoque} não encontrado!");
            var custoMedio = saldo?.CustoMedio ?? 0M;
            var idUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id;
            MovimentoDeEstoqueBO movimento(string natureza, int idLocal, string origem) => new MovimentoDeEstoqueBO
            {
                IdItem = IdItemDeEstoque,
                IdLocal = idLocal,
                IdUsuario = idUsuario,
                DataReferencia = Quinzena.DataFinal,
                DataEHora = DateTime.Now,
                Natureza = natureza,
                Historico = $"RETENÇÃO DE RECEPÇÃO DE {item.Nome} - {Quinzena.Descricao}".Truncate(150),
                NumeroDocumento = $"Custo de armazenagem {Id}",
                Quantidade = RetencaoRecepcao,
                CustoMedio = custoMedio,
                Valor = decimal.Round(RetencaoRecepcao * custoMedio, 2),
                Origem = origem,
                IdOrigem = Id,
                IdUnidadeDeMedida = item.IdUnidade,
                IdUnidadeDeVolume = item.IdUnidade,
                Multiplo = 1M,
                NumeroDeVolumes = RetencaoRecepcao,
                Repositorio = repositorio
            };
            movimentos.Add(movimento("SAIDA", transferencia.LocalDeOrigem.Id, OrigemDaSaidaDeRetencao));
            movimentos.Add(movimento("ENTRADA", IdLocalDeArmazenagem, OrigemDaEntradaDeRetencao));
            return movimentos;
        }

        /// <summary>
        /// The accounting of a retention entry: debits the stock account of the item's stock group
        /// and credits the storage revenue account (system parameter), the product retained being
        /// the reception costs paid in kind. Company, agricultural year and business unit are those
        /// of the contract of this cost's location. The object needs a repository.
        /// </summary>
        public LancamentoContabilBO ContabilizaTransferenciaDeRetencao(MovimentoDeEstoqueBO entrada, TransferenciaDeRetencaoDTO transferencia)
        {
            var idContrato = repositorio.ContratosDeArmazenagem.ConsultaIdDoContratoDoLocal(IdLocalDeArmazenagem, 0);
            var contrato = idContrato == null ? null : repositorio.ContratosDeArmazenagem.Consulta(idContrato.Value);
            if (contrato == null || contrato.IdAnoAgricola == null)
                throw new Exception($"Contrato de armazenagem com ano agrícola não encontrado para o local {IdLocalDeArmazenagem}!");
            var contaReceitas = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_RECEITAS_CUSTOS_DE_ARMAZENAGEM");
            if (contaReceitas == null)
                throw new Exception("Conta contábil de receitas de custos de armazenagem não encontrada!");
            var grupo = entrada.ItemDeEstoque.GrupoDeEstoque;
            var lancamento = new LancamentoContabilBO()
            {
                DataReferencia = entrada.DataReferencia,
                Historico = entrada.Historico,
                IdAnoAgricola = contrato.IdAnoAgricola.Value,
                IdEmpresa = contrato.IdEmpresa,
                IdOrigem = Id,
                NumeroDocumento = entrada.NumeroDocumento,
                Origem = OrigemDaEntradaDeRetencao,
                QuantidadeTotal = entrada.Quantidade,
                Valor = entrada.Valor,
                Repositorio = repositorio
            };
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida()
            {
                IdContaContabil = grupo.IdContaContabil,
                Quantidade = entrada.Quantidade,
                ValorDebito = entrada.Valor
            });
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida()
            {
                IdContaContabil = contaReceitas.Id,
                IdUnidadeDeNegocios = contrato.IdUnidadeDeNegocio,
                IdClienteFornecedor = contrato.IdCliente,
                Quantidade = entrada.Quantidade,
                ValorCredito = entrada.Valor
            });
            return lancamento;
        }

        /// <summary>
        /// Origem of the movements (and of the accounting of the entries) of retention transfers;
        /// GraosAPIService deletes them by these texts.
        /// </summary>
        public const string OrigemDaEntradaDeRetencao = "Retenção recepção entrada";
        public const string OrigemDaSaidaDeRetencao = "Retenção recepção saída";

        /// <summary>
        /// Origem of the stock withdrawals of technical losses.
        /// </summary>
        public const string OrigemDaQuebraTecnica = "Quebra técnica";

        /// <summary>
        /// Origem of the billables made from storage costs.
        /// </summary>
        public const string OrigemDoFaturavel = "CustoDeArmazenagem";

        /// <summary>
        /// The hash of the key text: location with 3 digits, item with 5, year with 4, month with
        /// 2 and fortnight with 1 (location 7, item 120, March 2023, second fortnight give
        /// "007001202023032"). CustoDeArmazenagemService matches movements and slips to the costs
        /// by the hash of the same text.
        /// </summary>
        public override int GetHashCode()
        {
            return (IdLocalDeArmazenagem.ToString("000")
                    + IdItemDeEstoque.ToString("00000")
                    + Ano.ToString("0000")
                    + Mes.ToString("00")
                    + NumeroDaQuinzena.ToString("0")).GetHashCode();
        }
    }
}
