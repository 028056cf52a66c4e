using System;
using System.Text;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Financeiro;
using Domain.Imobilizado;
using Infra.TypeExtension;

namespace Domain.Frota
{
    /// <summary>
    /// A fuel fill-up: Quantidade of a fuel (stock item) taken from a storage place into a
    /// fixed-asset item (vehicle or machine) on DataReferencia. It leaves stock as a movement of
    /// origin "AbastecimentoDeCombustivel" valued at the card's average cost, and that value is
    /// posted to the debit account (or, for an asset of a third party, charged to its owner as an
    /// advance).
    /// </summary>
    public class AbastecimentoDeCombustivelBO : BasicBO
    {
        public const string OrigemDoMovimento = "AbastecimentoDeCombustivel";

        private LocalDeArmazenagemBO localDeArmazenagem;
        private ItemDeEstoqueBO itemDeEstoque;
        private ItemDeImobilizadoBO itemDeImobilizado;

        public DateTime DataReferencia { get; set; }

        public int IdLocalDeArmazenagem { get; set; }

        public int IdItemDeEstoque { get; set; }

        public int IdItemDeImobilizado { get; set; }

        public decimal Quantidade { get; set; }

        public int? IdAnoAgricola { get; set; }

        public int IdContaDebito { get; set; }

        public int? IdCentroDeCusto { get; set; }

        public LocalDeArmazenagemBO LocalDeArmazenagem => localDeArmazenagem != null && localDeArmazenagem.Id == IdLocalDeArmazenagem
            ? localDeArmazenagem
            : (localDeArmazenagem = repositorio.LocaisDeArmazenagem.ConsultaLocal(IdLocalDeArmazenagem));

        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (itemDeEstoque == null || itemDeEstoque.Id != IdItemDeEstoque)
                {
                    itemDeEstoque = repositorio.ItensDeEstoque.Consulta(IdItemDeEstoque);
                    if (itemDeEstoque != null)
                        itemDeEstoque.Repositorio = itemDeEstoque.Repositorio ?? repositorio;
                }
                return itemDeEstoque;
            }
        }

        public ItemDeImobilizadoBO ItemDeImobilizado => itemDeImobilizado != null && itemDeImobilizado.Id == IdItemDeImobilizado
            ? itemDeImobilizado
            : (itemDeImobilizado = repositorio.ItensDoImobilizado.Consulta(IdItemDeImobilizado));

        private string historico => string.Format("ABASTECIMENTO {0} - {1}", Id, ItemDeImobilizado?.Descricao).Truncate(150);

        /// <summary>
        /// Takes the screen's values; the agricultural year is the one of the date.
        /// </summary>
        public void Atualiza(AbastecimentoDeCombustivelDTO dto)
        {
            if (dto.Id != 0)
                TimeStamp = dto.TimeStamp;
            DataReferencia = dto.DataReferencia;
            IdLocalDeArmazenagem = dto.IdLocalDeArmazenagem;
            IdItemDeEstoque = dto.IdItemDeEstoque;
            IdItemDeImobilizado = dto.IdItemDeImobilizado;
            Quantidade = dto.Quantidade;
            IdContaDebito = dto.IdContaDebito;
            IdCentroDeCusto = dto.IdCentroDeCusto;
            IdAnoAgricola = repositorio.AnosAgricolas.ConsultaAno(DataReferencia)?.Id;
        }

        /// <summary>
        /// Throws one exception listing every fault: the storage place must exist and keep fuel,
        /// the stock item and the fixed-asset item must exist, the quantity must be positive and
        /// the date must fall in a registered agricultural year.
        /// </summary>
        public void Valida()
        {
            var erros = new StringBuilder();
            if (LocalDeArmazenagem == null)
                erros.AppendLine(string.Format("Local de armazenagem {0} não encontrado!", IdLocalDeArmazenagem));
            else if (!LocalDeArmazenagem.ArmazenaCombustivel)
                erros.AppendLine(string.Format("O local de armazenagem {0} não armazena combustível!", LocalDeArmazenagem.Nome));
            if (ItemDeEstoque == null)
                erros.AppendLine(string.Format("Item de estoque {0} não encontrado!", IdItemDeEstoque));
            if (ItemDeImobilizado == null)
                erros.AppendLine(string.Format("Item do imobilizado {0} não encontrado!", IdItemDeImobilizado));
            if (Quantidade <= 0)
                erros.AppendLine("Quantidade abastecida não informada!");
            if (IdAnoAgricola == null)
                erros.AppendLine(string.Format("Ano agrícola de {0:dd/MM/yyyy} não cadastrado!", DataReferencia));
            if (erros.Length > 0)
                throw new Exception(erros.ToString());
        }

        /// <summary>
        /// The stock exit of the fill-up, to be added to its card: Recalcula values it at the
        /// average cost.
        /// </summary>
        public FichaDeEstoqueBO.Item BaixaEstoque()
        {
            return new FichaDeEstoqueBO.Item
            {
                DataEHora = DateTime.Now,
                DataReferencia = DataReferencia.Date,
                Historico = historico,
                IdItemDeEstoque = IdItemDeEstoque,
                IdLocalDeArmazenagem = IdLocalDeArmazenagem,
                IdOrigem = Id,
                IdUnidadeDeMedida = ItemDeEstoque.IdUnidade,
                IdUnidadeDeVolume = ItemDeEstoque.IdUnidade,
                IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao()?.Id ?? 0,
                Multiplo = 1,
                Natureza = "SAIDA",
                NumeroDeVolumes = Quantidade,
                NumeroDocumento = "Abastecimento " + Id,
                Origem = OrigemDoMovimento,
                QuantidadeMovimento = Quantidade,
                Repositorio = repositorio
            };
        }

        /// <summary>
        /// The entry of the stock exit (origin "MovimentoDeEstoque", the movement's id): its value
        /// debited to the account (on the cost centre and its business unit when given) and
        /// credited to the stock account of the fuel's stock group.
        /// </summary>
        public LancamentoContabilBO Contabiliza(FichaDeEstoqueBO.Item item, int idContaContabil, int? idCentroDeCusto)
        {
            var centroDeCusto = idCentroDeCusto.HasValue
                ? repositorio.CentrosDeCustos.Consulta(idCentroDeCusto.Value) ?? throw new Exception(string.Format("Centro de custos {0} não encontrado!", idCentroDeCusto))
                : null;
            var lancamento = new LancamentoContabilBO
            {
                DataReferencia = DataReferencia.Date,
                Historico = historico,
                IdAnoAgricola = IdAnoAgricola ?? 0,
                IdEmpresa = LocalDeArmazenagem.IdEmpresa,
                IdOrigem = item.Id,
                Origem = "MovimentoDeEstoque",
                Valor = item.ValorMovimento,
                QuantidadeTotal = item.QuantidadeMovimento,
                Repositorio = repositorio
            };
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
            {
                IdContaContabil = idContaContabil,
                IdCentroDeCustos = centroDeCusto?.Id,
                IdUnidadeDeNegocios = centroDeCusto?.IdUnidade,
                Quantidade = item.QuantidadeMovimento,
                ValorDebito = item.ValorMovimento
            });
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
            {
                IdContaContabil = ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                Quantidade = item.QuantidadeMovimento,
                ValorCredito = item.ValorMovimento
            });
            lancamento.Valida();
            return lancamento;
        }

        /// <summary>
        /// The fuel put into a third party's asset, charged to its owner: an advance on the owner's
        /// advance account worth the stock exit.
        /// </summary>
        public AdiantamentoAFornecedorBO GeraAdiantamentoAFornecedor(FichaDeEstoqueBO.Item item, ContaDeAdiantamentoBO contaDeAdiantamento)
        {
            return new AdiantamentoAFornecedorBO
            {
                IdEmpresa = LocalDeArmazenagem.IdEmpresa,
                IdContaDeAdiantamento = contaDeAdiantamento.Id,
                IdContaContabil = contaDeAdiantamento.IdContaContabil,
                IdClienteFornecedor = contaDeAdiantamento.IdTitular,
                IdAnoAgricola = IdAnoAgricola ?? 0,
                Data = DataReferencia.Date,
                Valor = item.ValorMovimento,
                Historico = historico,
                Origem = OrigemDoMovimento,
                IdOrigem = Id,
                IdContaContabilDoCombustivel = ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                Repositorio = repositorio
            };
        }
    }
}
