using System.Linq;
using Constants.VO;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Financeiro;
using Domain.Servicos;
using Domain.Vendas;

namespace Domain.Compras
{
    /// <summary>
    /// The records the note names by Id, read through the repository on first use (null without
    /// a repository or an Id), and the totals read with it.
    /// </summary>
    public partial class NotaFiscalDeCompraBO
    {
        private ClienteFornecedorBO fornecedor;
        private ClienteFornecedorBO remetente;
        private LancamentoContabilBO lancamentoContabil;
        private bool lancamentoContabilLido;
        private NotaDeDebitoBO notaDeDebito;
        private PesagemBO pesagem;
        private EmpresaBO empresa;
        private InscricaoEstadualBO inscricaoEstadual;
        private UnidadeDeNegocioBO unidadeDeNegocio;

        public ClienteFornecedorBO Fornecedor => fornecedor ?? (repositorio == null ? null : fornecedor = repositorio.ClientesFornecedores.Consulta(IdFornecedor));

        public ClienteFornecedorBO Remetente => remetente ?? (repositorio == null || IdRemetente == null ? null : remetente = repositorio.ClientesFornecedores.Consulta(IdRemetente.Value));

        /// <summary>
        /// The note's accounting entry (origin "Nota Fiscal de Fornecedor"), null while it has none.
        /// </summary>
        public LancamentoContabilBO LancamentoContabil
        {
            get
            {
                if (!lancamentoContabilLido && repositorio != null && Id != 0)
                {
                    lancamentoContabil = repositorio.LancamentosContabeis.Consulta("Nota Fiscal de Fornecedor", Id);
                    if (lancamentoContabil != null)
                        lancamentoContabil.Repositorio = repositorio;
                    lancamentoContabilLido = true;
                }
                return lancamentoContabil;
            }
        }

        public NotaDeDebitoBO NotaDeDebito => notaDeDebito ?? (repositorio == null || IdNotaDeDebito == null ? null : notaDeDebito = repositorio.NotasDeDebito.ListaNotas(new[] { IdNotaDeDebito.Value }).FirstOrDefault());

        public PesagemBO Pesagem => pesagem ?? (repositorio == null || IdPesagem == null ? null : pesagem = repositorio.Pesagens.ConsultaPesagem(IdPesagem.Value));

        public EmpresaBO Empresa => empresa ?? (repositorio == null || IdEmpresa == null ? null : empresa = repositorio.Empresas.ConsultaEmpresa(IdEmpresa.Value));

        public InscricaoEstadualBO InscricaoEstadual => inscricaoEstadual ?? (repositorio == null || IdInscricaoEstadual == null ? null : inscricaoEstadual = repositorio.InscricoesEstaduais.Consulta(IdInscricaoEstadual.Value));

        public UnidadeDeNegocioBO UnidadeDeNegocio => unidadeDeNegocio ?? (repositorio == null || IdUnidadeDeNegocio == null ? null : unidadeDeNegocio = repositorio.UnidadesDeNegocio.ConsultaUnidade(IdUnidadeDeNegocio.Value));

        public TipoDeEntradaVO TipoDeEntrada => TipoDeEntradaVO.Tipo(IdTipoDeEntrada);

        /// <summary>
        /// What the note's integrations (payables, advance settlements...) account for, as read
        /// with the note.
        /// </summary>
        public decimal ValorIntegrado { get; set; }

        public decimal ValorLiquidoDosItens => Itens.Sum(i => i.ValorLiquido);

        public partial class Item
        {
            private LoteDeEstoqueBO lote;
            private UnidadeDeMedidaBO unidadeDeMedida;

            /// <summary>
            /// The entry CFOP with its description (null when the code is not registered).
            /// </summary>
            public CfopBO CfopEntradaBO => string.IsNullOrEmpty(CfopEntrada) || repositorio == null ? null : repositorio.Cfops.ConsultaCfop(CfopEntrada);

            public LoteDeEstoqueBO Lote => lote ?? (repositorio == null || IdLote == null ? null : lote = repositorio.LotesDeEstoque.ConsultaLote(IdLote.Value));

            public UnidadeDeMedidaBO UnidadeDeMedida => unidadeDeMedida ?? (repositorio == null || IdUnidade == null ? null : unidadeDeMedida = repositorio.UnidadesDeMedida.ConsultaUnidade(IdUnidade.Value));
        }
    }
}
