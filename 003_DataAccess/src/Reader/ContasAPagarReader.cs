/*
 * Builds an accounts-payable report by loading the payable items into one shared report object and
 * then running a series of enrichment steps over its items. These steps fill in company, crop
 * year, supplier, business unit, accounting, category and bank data, and optionally debit and
 * credit accounts and invoice dates. The user's saved column preferences decide which optional
 * lookups run and whether the observation text is kept. The report is created once per reader,
 * every step writes into it, and Normaliza runs last, after all fields are set.
 */
using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Entity;
using DataAccess.entity;
using Domain;
using Domain.ContabilidadeGerencial;
using Domain.Financeiro;
using Domain.interfaces;
using Infra.TypeExtension;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Linq;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.entity;

namespace DataAccess.Reader
{
    public partial class ContasAPagarReader : BasicReader
    {
        /// <summary>
        /// Single repository used for every per-item lookup; it is also assigned to loaded domain
        /// objects that have no repository of their own before their related data is read.
        /// </summary>
        private readonly IRepositorio repositorio = new Repositorio();
        /// <summary>
        /// Created once with the reader; both ListaContasAPagar overloads fill and return this same
        /// instance.
        /// </summary>
        private readonly ContasAPagarDTO relatorio = new ContasAPagarDTO();
        /// <summary>
        /// Set only by the filter overload; the id-list overload leaves it unchanged.
        /// </summary>
        private FiltroContasAPagarDTO filtro;
        private List<PreferenciaDeColunaBO> preferenciasDeColunas;

        /// <summary>
        /// Reads the system parameter on every access, so nothing here caches it.
        /// </summary>
        public bool DispensarConfFolha => this.repositorio.ParametrosDeSistema.ValorDeParametroAsBool("DISPENSAR_CONF_FOLHA");


        public List<PreferenciaDeColunaBO> PreferenciasDeColunas
        {
            get {
                // Lazy cache: preferences are queried once per reader instance and reused by all
                // the visibility properties below.
                if (this.preferenciasDeColunas != null)
                {
                    return this.preferenciasDeColunas;
                }
                var usuario = this.repositorio.Usuarios.ConsultaUsuarioDaSessao();
                // Falls back to user id 0 when there is no session user, and always asks for the
                // preferences of the "ContasAPagarView" view.
                this.preferenciasDeColunas = this.repositorio.PreferenciasDeColunas.Lista(usuario?.Id ?? 0, "ContasAPagarView");
                this.repositorio.Associa(this.preferenciasDeColunas);
                return this.preferenciasDeColunas;
            }
        }

        /// <summary>
        /// A column with no saved preference counts as hidden, so for Observacoes a missing
        /// preference means the observation text is cleared.
        /// </summary>
        public bool IsObservacoesVisivel => this.PreferenciasDeColunas.FirstOrDefault(p => p.NomeDaColuna == "Observacoes")?.IsVisivel ?? false;

        public bool IsContaDebitoVisivel => this.PreferenciasDeColunas.FirstOrDefault(p => p.NomeDaColuna == "DescricaoDaContaDebito")?.IsVisivel ?? false;

        public bool IsDataDeEmissaoDaNFVisivel => this.PreferenciasDeColunas.FirstOrDefault(p => p.NomeDaColuna == "DataDeEmissaoDaNF")?.IsVisivel ?? false;

        public bool IsContaCreditoVisivel => this.PreferenciasDeColunas.FirstOrDefault(p => p.NomeDaColuna == "DescricaoDaContaCredito")?.IsVisivel ?? false;

        public ContasAPagarDTO ListaContasAPagar(FiltroContasAPagarDTO filtro)
        {
            this.filtro = filtro;

            // Must run first because every following step iterates over relatorio.Itens.
            this.carregaContasAPagar();

            this.carregaEmpresas();
            this.carregaAnosAgricolas();
            this.carregaFornecedores();
            this.carregaUnidadesDeNegocio();
            this.carregaContabilizacao();
            this.carregaAdiantamentos();
            this.carregaCategorias();
            this.carregaContasCorrentes();
            // The payroll conference lookup runs only when the parameter does not waive it and at
            // least one item has origin "Folha Pgto".
            if (!this.DispensarConfFolha)
            {
                if (this.relatorio.Itens.Any(c => c.Origem == "Folha Pgto"))
                {
                    this.carregaSituacaoDeConferenciaDasFolhasDePagamento();
                }
            }

            // Debits must be loaded before credits: the debit step creates a fresh ContasContabeis
            // dictionary, while the credit step reuses an existing one. In the reverse order, the
            // debit step would discard the credit accounts.
            if (this.IsContaDebitoVisivel)
            {
                this.carregaDebitosContabeis();
            }

            if (this.IsContaCreditoVisivel)
            {
                this.carregaCreditosContabeis();
            }

            if (this.IsDataDeEmissaoDaNFVisivel)
            {
                this.carregaDataDeEmissaoDaNF();
            }

            if (!this.IsObservacoesVisivel)
            {
                this.removeObservacoes();
            }

            // Called only after every field is filled, so normalization sees the final item
            // values.
            this.relatorio.Normaliza();

            return this.relatorio;
        }

        /// <summary>
        /// Same pipeline for an explicit list of payable ids, except that the payroll conference
        /// and NF emission date steps never run here, whatever the preferences say.
        /// </summary>
        public ContasAPagarDTO ListaContasAPagar(List<int> idsContasAPagar)
        {
            this.carregaContasAPagar(idsContasAPagar);

            this.carregaEmpresas();
            this.carregaAnosAgricolas();
            this.carregaFornecedores();
            this.carregaUnidadesDeNegocio();
            this.carregaContabilizacao();
            this.carregaAdiantamentos();
            this.carregaCategorias();
            this.carregaContasCorrentes();

            if (this.IsContaDebitoVisivel)
            {
                this.carregaDebitosContabeis();
            }

            if (this.IsContaCreditoVisivel)
            {
                this.carregaCreditosContabeis();
            }

            if (!this.IsObservacoesVisivel)
            {
                this.removeObservacoes();
            }

            this.relatorio.Normaliza();

            return this.relatorio;
        }

        private void carregaEmpresas()
        {
            foreach (var item in this.relatorio.Itens)
            {
                // One repository query per item; the name becomes null when the company is not
                // found.
                item.NomeDaEmpresa = this.repositorio.Empresas.ConsultaEmpresa(item.IdEmpresa)?.Nome;
            }
        }

        private void carregaAnosAgricolas()
        {
            foreach (var item in this.relatorio.Itens)
            {
                // The crop year name becomes null when the year is not found.
                item.NomeDoAnoAgricola = this.repositorio.AnosAgricolas.ConsultaAno(item.IdAnoAgricola)?.AnoFormatado;
            }
        }

        private void carregaFornecedores()
        {
            foreach (var item in this.relatorio.Itens)
            {
                var fornecedor = this.repositorio.ClientesFornecedores.Consulta(item.IdFornecedor);
                // When the supplier is not found, the supplier fields keep whatever the load step
                // put there.
                if (fornecedor != null)
                {
                    item.CnpjCpfDoFornecedor = fornecedor.CnpjCpf;
                    item.NomeDoFornecedor = fornecedor.Nome;
                    item.NomeFantasiaDoFornecedor = fornecedor.NomeFantasia;
                }
            }
        }

        private void carregaUnidadesDeNegocio()
        {
            foreach (var item in this.relatorio.Itens)
            {
                // A null unit id gives a null name without any query.
                item.NomeDaUnidadeDeNegocio = item.IdUnidadeDeNegocio == null
                    ? null
                    : this.repositorio.UnidadesDeNegocio.ConsultaUnidade(item.IdUnidadeDeNegocio.Value)?.Nome;
            }
        }
        private void carregaContabilizacao()
        {
            // Loads the entire view, not only rows for the report's ids, and groups it by
            // IdContaAPagar. A lookup returns an empty sequence for an unknown key, so items
            // without accounting get a null Tipo. When there are several rows, the first in lookup
            // order wins.
            var contabilizacoes = Db.GetTable<ContabilizacaoDeContaAPagarDBView>()
                .Select(c => c)
                .ToLookup(c => c.IdContaAPagar);

            foreach (var item in this.relatorio.Itens)
            {
                item.Contabilizacao = contabilizacoes[item.Id].FirstOrDefault()?.Tipo;
            }
        }

        private void carregaCategorias()
        {
            foreach (var item in this.relatorio.Itens)
            {
                // The supplier is queried again, separately from carregaFornecedores. Items whose
                // supplier or category list is null keep their IdsCategorias unchanged.
                var fornecedor = this.repositorio.ClientesFornecedores.Consulta(item.IdFornecedor);
                if (fornecedor?.Categorias != null)
                {
                    fornecedor.Repositorio ??= this.repositorio;
                    // The category ids are joined into a single string with "," as the separator.
                    item.IdsCategorias = fornecedor.Categorias
                        .Select(c => c.IdCategoria)
                        .ToSeparatedString(",");
                }
            }
        }

        private void carregaContasCorrentes()
        {
            // Inner join of every supplier bank account with its bank, grouped by supplier; an
            // account whose IdBanco matches no bank row is dropped.
            var contasCorrentes = Db.GetTable<ContaCorrenteDeClienteFornecedorEntity>()
                .Join(Db.GetTable<Banco>(), conta => conta.IdBanco, banco => banco.Id,
                    (conta, banco) => new ContaCorrente()
                    {
                        CodigoBanco = banco.Codigo,
                        IdBanco = conta.IdBanco,
                        IdConta = conta.Id,
                        IdFornecedor = conta.IdClienteFornecedor,
                        NomeBanco = banco.Nome
                    })
                .ToLookup(c => c.IdFornecedor);

            foreach (var item in this.relatorio.Itens)
            {
                // Picks the account with the highest IdConta: for accounts 12 and 15, account 15
                // is used. Items whose supplier has no account keep their bank fields unchanged.
                var conta = contasCorrentes[item.IdFornecedor].OrderByDescending(c => c.IdConta).FirstOrDefault();
                if (conta != null)
                {
                    item.IdBanco = conta.IdBanco;
                    item.CodigoDoBanco = conta.CodigoBanco;
                    item.NomeDoBanco = conta.NomeBanco;
                }
            }
        }

        /// <summary>
        /// Per-supplier advance balance that carries the supplier's CNPJ and derives its
        /// eight-character root.
        /// </summary>
        private class SaldoDeAdiantamento
        {
            private string cnpj;
            private string raizDoCnpj;

            public int IdFornecedor { get; set; }

            public string Cnpj
            {
                get => this.cnpj;
                set
                {
                    this.cnpj = value;
                    // Clears the cached root so that the next read of RaizDoCnpj recomputes it
                    // from the new value.
                    this.raizDoCnpj = null;
                }
            }

            public decimal Valor { get; set; }

            /// <summary>
            /// Returns the first eight characters, e.g. "12345678000190" gives "12345678". An empty
            /// CNPJ or a root of eight zeros returns null, and a null result is not cached, so it
            /// is recomputed on each read.
            /// </summary>
            public string RaizDoCnpj
            {
                get
                {
                    if (this.raizDoCnpj != null)
                    {
                        return this.raizDoCnpj;
                    }

                    if (string.IsNullOrEmpty(Cnpj))
                    {
                        return null;
                    }

                    if (this.Cnpj.Left(8) == "00000000")
                    {
                        return null;
                    }

                    this.raizDoCnpj = this.Cnpj.Left(8);
                    return this.raizDoCnpj;
                }
            }
        }

        /// <summary>
        /// Row shape produced by the account-to-bank join in carregaContasCorrentes.
        /// </summary>
        private class ContaCorrente
        {
            public int IdConta { get; set; }
            public int IdFornecedor { get; set; }
            public int IdBanco { get; set; }
            public string CodigoBanco { get; set; }
            public string NomeBanco { get; set; }
        }

        private void carregaDebitosContabeis()
        {
            // Min and Max throw on an empty sequence, so an empty report leaves here and
            // ContasContabeis is not created.
            if (!this.relatorio.Itens.Any())
            {
                return;
            }

            // Bounds the query by id range: items 10, 25 and 40 load debit rows for ids 10 through
            // 40. Rows for ids between them that are not in the report are fetched but never
            // looked up.
            var idInicial = this.relatorio.Itens.Min(c => c.Id);
            var idFinal = this.relatorio.Itens.Max(c => c.Id);

            var debitos = Db.GetTable<DebitoDeContaAPagarDBView>().Where(p => p.IdContaAPagar >= idInicial && p.IdContaAPagar <= idFinal)
                .Select(p => new { p.IdContaAPagar, p.IdContaContabil, p.Valor })
                .ToLookup(c => c.IdContaAPagar);

            // Replaced on every call; the credit step then adds its accounts to this same
            // dictionary.
            this.relatorio.ContasContabeis = new Dictionary<int, ContasAPagarDTO.ContaContabilDTO>();

            foreach (var item in this.relatorio.Itens)
            {
                // The dominant debit is the row with the largest value, and on a tie the first row
                // in order is taken. With no debit rows, IdContaDebito becomes null.
                var debitoDominante = debitos[item.Id].OrderByDescending(c => c.Valor).FirstOrDefault();
                item.IdContaDebito = debitoDominante?.IdContaContabil;

                // Each distinct account is fetched only once. If the account is not found, the
                // item keeps its id but the dictionary gets no entry for it.
                if (item.IdContaDebito != null && !this.relatorio.ContasContabeis.ContainsKey(item.IdContaDebito.Value))
                {
                    var conta = this.repositorio.ContasContabeis.ConsultaConta(item.IdContaDebito.Value);
                    if (conta != null)
                    {
                        conta.Repositorio ??= this.repositorio;
                        var contaDTO = new ContasAPagarDTO.ContaContabilDTO()
                        {
                            Classificacao = conta.Classificacao,
                            CodigoReduzido = conta.CodigoReduzido,
                            Id = conta.Id,
                            Nome = conta.Nome
                        };

                        this.relatorio.ContasContabeis.Add(contaDTO.Id, contaDTO);
                    }
                }
            }
        }

        private void carregaCreditosContabeis()
        {
            if (!this.relatorio.Itens.Any())
            {
                return;
            }

            var idInicial = this.relatorio.Itens.Min(c => c.Id);
            var idFinal = this.relatorio.Itens.Max(c => c.Id);

            var creditos= Db.GetTable<ProvisaoContabilDeContaAPagarDBView>().Where(p => p.IdContaAPagar >= idInicial && p.IdContaAPagar <= idFinal)
                .Select(p => new { p.IdContaAPagar, p.IdContaContabil, p.Valor })
                .ToLookup(c => c.IdContaAPagar);

            // Reuses the dictionary when the debit step already created it, so accounts from both
            // steps share one map.
            if (this.relatorio.ContasContabeis == null)
                this.relatorio.ContasContabeis = new Dictionary<int, ContasAPagarDTO.ContaContabilDTO>();

            foreach (var item in this.relatorio.Itens)
            {
                // Same rule as for debits, applied to the provision rows: the largest value wins,
                // and with no rows the id is null.
                var creditoDominante = creditos[item.Id].OrderByDescending(c => c.Valor).FirstOrDefault();
                item.IdContaCredito = creditoDominante?.IdContaContabil;

                if (item.IdContaCredito != null && !this.relatorio.ContasContabeis.ContainsKey(item.IdContaCredito.Value))
                {
                    var conta = this.repositorio.ContasContabeis.ConsultaConta(item.IdContaCredito.Value);
                    if (conta != null)
                    {
                        conta.Repositorio ??= this.repositorio;
                        var contaDTO = new ContasAPagarDTO.ContaContabilDTO()
                        {
                            Classificacao = conta.Classificacao,
                            CodigoReduzido = conta.CodigoReduzido,
                            Id = conta.Id,
                            Nome = conta.Nome
                        };

                        this.relatorio.ContasContabeis.Add(contaDTO.Id, contaDTO);
                    }
                }
            }
        }

        private void carregaDataDeEmissaoDaNF()
        {
            // Joins invoice integrations with their invoices and keeps only the "CONTA A PAGAR"
            // type, whose IdObjeto holds the payable id. The query covers all such integrations,
            // not only those of the report's items.
            var integracoesNFDoRelatorio = Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>()
                                             .Join(Db.GetTable<NotaFiscalDeFornecedorEntity>(),
                                                   integracao => integracao.IdNotaFiscal,
                                                   nota => nota.Id,
                                                   (integracao, nota) => new { integracao, nota })
                                             .Where(h => h.integracao.TipoDeIntegracao == "CONTA A PAGAR");

            // Groups the invoices by payable and keeps the earliest emission date: a payable
            // linked to invoices issued on two different days gets the earlier day.
            var datasPaIdContaAPagar = integracoesNFDoRelatorio.GroupBy(h => h.integracao.IdObjeto, h => h.nota)
                                                               .Select(grupo => new { IdContaAPagar = grupo.Key, DataDeEmissao = grupo.Min(n => n.DataDeEmissao) })
                                                               .ToDictionary(c => c.IdContaAPagar);

            foreach (var item in this.relatorio.Itens)
            {
                // Items with no linked invoice keep their DataDeEmissaoDaNF unchanged.
                if (datasPaIdContaAPagar.ContainsKey(item.Id))
                {
                    item.DataDeEmissaoDaNF = datasPaIdContaAPagar[item.Id].DataDeEmissao;
                }
            }
        }

        /// <summary>
        /// Conference state of the payroll linked to one payable.
        /// </summary>
        private class SituacaoDeConferenciaDeFolhaDePagamento
        {
            public int IdContaAPagar { get; set; }

            public bool IsConferida { get; set; }
        }


        /// <summary>
        /// Clears the observations of every item, so the hidden column carries no text in the
        /// returned report.
        /// </summary>
        private void removeObservacoes()
        {
            foreach (var item in this.relatorio.Itens)
            {
                item.Observacoes = null;
            }
        }
    }
}
