/*
 * Builds a NotasFiscaisDeEntradaDTO of incoming invoices from item-level rows in QueryItens, one
 * public method per kind of search. Each public method first narrows the rows, mostly to companies
 * the repository reports as permitted, and then calls carregaNotas. That method groups the rows by
 * IdNota into one DTO note each and appends it to the shared notas field. Each public method then
 * attaches every storage location as a dictionary keyed by Id, calls Normaliza and returns that
 * same notas instance. Because notas and repositorio are per-instance fields, every call on one
 * reader adds to the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using Domain.interfaces;
using DataTransfer.DTO;
using Constants;
using DataAccess.Context.MySql;
using MySql.Data.MySqlClient;

namespace DataAccess.Reader
{
    public partial class NotasFiscaisDeEntradaReader : BasicReader
    {
        /// <summary>
        /// Lists notes by entry date range and by whether they are covered by accounts payable;
        /// both bounds are optional and inclusive.
        /// </summary>
        public NotasFiscaisDeEntradaDTO ListaNotas(DateTime? dataDeEntradaInicial, DateTime? dataDeEntradaFinal,
            bool lancadasEmContasAPagar, bool naoLancadasEmContasAPagar)
        {
            var idsEmpresas = repositorio.Empresas.ListaIdsDasEmpresasPermitidas();
            // A row counts as launched when ValorContasAPagar is at least ValorLiquido. With
            // ValorLiquido 100 and ValorContasAPagar 60 it passes only when
            // naoLancadasEmContasAPagar is true. With both flags false, no row passes.
            var query = QueryItens.Where(item => idsEmpresas.Contains(item.IdEmpresa) && 
                ((item.ValorContasAPagar >= item.ValorLiquido && lancadasEmContasAPagar) ||
                 (item.ValorContasAPagar < item.ValorLiquido && naoLancadasEmContasAPagar)));

            if (dataDeEntradaInicial.HasValue)
                query = query.Where(n => n.DataDeEntrada >= dataDeEntradaInicial.Value);

            if (dataDeEntradaFinal.HasValue)
                query = query.Where(n => n.DataDeEntrada <= dataDeEntradaFinal.Value);

            // carregaNotas materializes the query here, so all filters must be composed before
            // this call.
            carregaNotas(query);

            var locais = repositorio.LocaisDeArmazenagem.ListaLocais().Select(l => new NotasFiscaisDeEntradaDTO.LocalDeArmazenagem
            {
                Id = l.Id,
                Nome = l.Nome
            });
            // ToDictionary throws if two locations share an Id.
            notas.LocaisDeArmazenagem = locais.ToDictionary(l => l.Id);

            notas.Normaliza();
            return notas;
        }

        /// <summary>
        /// Runs a single-field search chosen by argumentos.Campo; if Campo matches none of the
        /// fields below, only the permitted-company filter applies.
        /// </summary>
        public NotasFiscaisDeEntradaDTO ListaNotas(ArgumentosParaBuscaDTO argumentos)
        {
            var idsEmpresas = repositorio.Empresas.ListaIdsDasEmpresasPermitidas();
            var query = QueryItens.Where(item => idsEmpresas.Contains(item.IdEmpresa));

            // The content must convert to an int for this branch, since .Value is read inside the
            // filter.
            if (argumentos.Campo == Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.NumeroDaNotaFiscal)
                query = query.Where(n => n.NumeroNotaFiscal == argumentos.ConteudoAsNullableInt.Value);

            if (argumentos.Campo == Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.NumeroDaOS)
                query = query.Where(n => n.NumeroDoPedido == argumentos.Conteudo);

            if (argumentos.Campo == Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.NomeDoFornecedor)
            {
                // Every supplier is loaded and matched in memory, case-insensitively, against the
                // legal name or, when present, the trade name. Only the matching ids go into the
                // item query.
                var idsFornecedores = new ClienteFornecedorReader().ListaFornecedores()
                    .Where(f => f.Nome.ToUpper().Contains(argumentos.ConteudoEmMaiusculas) ||
                                (!string.IsNullOrWhiteSpace(f.NomeFantasia) && f.NomeFantasia.ToUpper().Contains(argumentos.ConteudoEmMaiusculas)))
                    .Select(f => f.Id).ToList();
                query = query.Where(n => idsFornecedores.Contains(n.IdFornecedor));
            }

            if (argumentos.Campo == Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.CNPJDoFornecedor)
            {
                // Strips mask characters so a formatted entry such as "12.345.678/0001-90" becomes
                // "12345678000190" and can match stored digits as a substring.
                string conteudoSemFormatacao = argumentos.Conteudo.Replace(".", "").Replace("/", "").Replace("-", "").Trim();
                var idsFornecedores = new ClienteFornecedorReader().ListaFornecedores()
                    .Where(f => f.Cnpj.Contains(conteudoSemFormatacao))
                    .Select(f => f.Id).ToList();
                query = query.Where(n => idsFornecedores.Contains(n.IdFornecedor));
            }

            if (argumentos.Campo == Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.CPFDoFornecedor)
            {
                // A CPF mask has no slash, so only dots and dashes are removed before the
                // substring match.
                string conteudoSemFormatacao = argumentos.Conteudo.Replace(".", "").Replace("-", "").Trim();
                var idsFornecedores = new ClienteFornecedorReader().ListaFornecedores()
                    .Where(f => f.Cpf.Contains(conteudoSemFormatacao))
                    .Select(f => f.Id).ToList();
                query = query.Where(n => idsFornecedores.Contains(n.IdFornecedor));
            }

            carregaNotas(query);

            var locais = repositorio.LocaisDeArmazenagem.ListaLocais().Select(l => new NotasFiscaisDeEntradaDTO.LocalDeArmazenagem
            {
                Id = l.Id,
                Nome = l.Nome
            });
            notas.LocaisDeArmazenagem = locais.ToDictionary(l => l.Id);

            notas.Normaliza();
            return notas;
        }

        /// <summary>
        /// Filters by an inclusive period, a company list and an optional supplier list.
        /// </summary>
        public NotasFiscaisDeEntradaDTO ListaNotas(FiltroDeNotasFiscaisDeEntradaDTO filtro)
        {
            var idsEmpresasPermitidas = repositorio.Empresas.ListaIdsDasEmpresasPermitidas();
            // When IsFiltrarEmpresas is set, only requested ids that are also permitted survive.
            // Requesting ids 1 and 5 with only 1 permitted leaves just 1. Otherwise every
            // permitted company is used.
            var idsEmpresas = filtro.IsFiltrarEmpresas
                ? filtro.IdsEmpresas.Where(id => idsEmpresasPermitidas.Contains(id)).ToList()
                : idsEmpresasPermitidas.ToList();
            // An empty IdsFornecedores list disables the supplier filter instead of matching
            // nothing.
            var query = QueryItens.Where(item => item.DataDeEntrada >= filtro.Periodo.DataInicial && item.DataDeEntrada <= filtro.Periodo.DataFinal && 
                idsEmpresas.Contains(item.IdEmpresa) && (!filtro.IdsFornecedores.Any() || filtro.IdsFornecedores.Contains(item.IdFornecedor)));
            carregaNotas(query);

            var locais = repositorio.LocaisDeArmazenagem.ListaLocais().Select(l => new NotasFiscaisDeEntradaDTO.LocalDeArmazenagem
            {
                Id = l.Id,
                Nome = l.Nome
            });
            notas.LocaisDeArmazenagem = locais.ToDictionary(l => l.Id);

            notas.Normaliza();
            return notas;
        }

        /// <summary>
        /// Restricts permitted-company notes to one state registration within an inclusive period.
        /// </summary>
        public NotasFiscaisDeEntradaDTO ListaNotas(int idInscricaoEstadual, PeriodoDTO periodo)
        {
            var idsEmpresas = repositorio.Empresas.ListaIdsDasEmpresasPermitidas();
            var query = QueryItens.Where(item => item.DataDeEntrada >= periodo.DataInicial && item.DataDeEntrada <= periodo.DataFinal && idsEmpresas.Contains(item.IdEmpresa) && item.IdInscricaoEstadual == idInscricaoEstadual);
            carregaNotas(query);

            var locais = repositorio.LocaisDeArmazenagem.ListaLocais().Select(l => new NotasFiscaisDeEntradaDTO.LocalDeArmazenagem
            {
                Id = l.Id,
                Nome = l.Nome
            });
            notas.LocaisDeArmazenagem = locais.ToDictionary(l => l.Id);

            notas.Normaliza();
            return notas;
        }

        /// <summary>
        /// Gathers notes for every registered company sharing the given company's unformatted
        /// CNPJ/CPF, not just idEmpresa, so all establishments of that document are included.
        /// </summary>
        public NotasFiscaisDeEntradaDTO ListaNotasPorEmpresaEPeriodo(int idEmpresa, PeriodoDTO periodo)
        {
            // An unknown idEmpresa stops the search with an exception before any query runs.
            var empresa = repositorio.Empresas.ConsultaEmpresa(idEmpresa) ?? throw new Exception("Empresa não cadastrada!");
            empresa.Repositorio = empresa.Repositorio ?? repositorio;
            List<Domain.ContabilidadeGerencial.EmpresaBO> empresas = repositorio.Empresas.ListaEmpresasPeloCnpjCpf(empresa.CnpjCpfSemFormatacao);
            var idsEmpresas = empresas.Select(e => e.Id).ToList();

            // Only rows with an access key are kept. This method does not apply the
            // permitted-company filter.
            var query = QueryItens.Where(item => item.DataDeEntrada >= periodo.DataInicial && item.DataDeEntrada <= periodo.DataFinal && item.ChaveDeAcesso != null && idsEmpresas.Contains(item.IdEmpresa));
            carregaNotas(query);

            var locais = repositorio.LocaisDeArmazenagem.ListaLocais().Select(l => new NotasFiscaisDeEntradaDTO.LocalDeArmazenagem
            {
                Id = l.Id,
                Nome = l.Nome
            });
            notas.LocaisDeArmazenagem = locais.ToDictionary(l => l.Id);

            notas.Normaliza();
            return notas;
        }

        /// <summary>
        /// Lists fiscal coupons of one company and supplier that are not yet linked to a parent
        /// note, plus those already linked to idNota.
        /// </summary>
        public NotasFiscaisDeEntradaDTO ListaCuponsFiscaisNaoAcobertados(int idEmpresa, int idFornecedor, DateTime dataLimite, int idNota)
        {
            // && binds tighter than ||, so the condition reads as (company, supplier, entry type,
            // no parent, date up to dataLimite) OR IdNotaMae == idNota. Rows already linked to
            // idNota are returned whatever their company, supplier, type or date.
            var query = QueryItens.Where(item => item.IdEmpresa == idEmpresa && item.IdFornecedor == idFornecedor && item.IdTipoDeEntrada == Constants.VO.TipoDeEntradaVO.CompraComCFePosteriorEmissaoDeNF.Id && 
                item.IdNotaMae == null && item.DataDeEntrada <= dataLimite || item.IdNotaMae == idNota);

            carregaNotas(query);

            var locais = repositorio.LocaisDeArmazenagem.ListaLocais().Select(l => new NotasFiscaisDeEntradaDTO.LocalDeArmazenagem
            {
                Id = l.Id,
                Nome = l.Nome
            });
            notas.LocaisDeArmazenagem = locais.ToDictionary(l => l.Id);

            notas.Normaliza();
            return notas;
        }

        /// <summary>
        /// Converts item rows into DTO notes and appends them to notas. It does not clear the list
        /// first.
        /// </summary>
        private void carregaNotas(IEnumerable<ItemDeNota> queryItens)
        {
            // Materializing once lets the lookup and the per-note aggregations below enumerate the
            // rows without re-running the query.
            var query = queryItens.ToList();
            // A note with three items yields one group of three rows; header fields are repeated
            // on each row.
            var todosOsItens = query.ToLookup(i => i.IdNota);

            // The pool is created before the loop, which calls InscricoesEstaduais.Consulta once
            // per note.
            repositorio.InscricoesEstaduais.CriaPool();

            foreach (var itens in todosOsItens)
            {
                // Header data is read from the first row of the group, so header fields are taken
                // as equal across a note's items.
                var item = itens.First();

                var empresa = repositorio.Empresas.ConsultaEmpresa(item.IdEmpresa);
                var fornecedor = repositorio.ClientesFornecedores.Consulta(item.IdFornecedor);
                // The supplier is dereferenced here, so Consulta must return a supplier for every
                // IdFornecedor in the rows.
                fornecedor.Repositorio = fornecedor.Repositorio ?? repositorio;
                var cliente = item.IdCliente.HasValue ? repositorio.ClientesFornecedores.Consulta(item.IdCliente.Value) : null;
                var unidadeDeNegocio = item.IdUnidadeDeNegocio.HasValue ? repositorio.UnidadesDeNegocio.ConsultaUnidade(item.IdUnidadeDeNegocio.Value) : null;

                // Scalar fields come from the first row. Location ids, purchase order numbers and
                // order numbers are gathered from all rows of the group and deduplicated. A
                // purchase order id of 0 and a null order number are skipped.
                // MunicipioDoFornecedor.Id comes from the row, while IdMunicipioDoFornecedor comes
                // from the supplier record, defaulting to 0.
                var nota = new NotasFiscaisDeEntradaDTO.Nota
                {
                    ChaveDeAcesso = item.ChaveDeAcesso,
                    Cliente = item.IdCliente == null ? null : new NotasFiscaisDeEntradaDTO.Cliente 
                    {
                        Id = item.IdCliente.Value,
                        Nome = cliente?.NomeFantasia,
                    },
                    CodigoDocumentoFiscalIcms = item.CodigoDocumentoFiscalIcms,
                    DataDeEmissao = item.DataDeEmissao,
                    DataDeEntrada = item.DataDeEntrada,
                    DataDeVencimento = item.DataDeVencimento,
                    Empresa = new NotasFiscaisDeEntradaDTO.Empresa
                    {
                        Id = item.IdEmpresa,
                        Nome = empresa?.Nome
                    },
                    Fornecedor = new NotasFiscaisDeEntradaDTO.Fornecedor
                    {
                        Cnpj = fornecedor?.Cnpj,
                        Cpf = fornecedor?.Cpf,
                        Id = item.IdFornecedor,
                        Nome = fornecedor?.Nome,
                        NomeFantasia = fornecedor?.NomeFantasia,
                        NumeraDaInscricaoEstadual = fornecedor?.InscricaoEstadual
                    },
                    Id = item.IdNota,
                    IdCliente = item.IdCliente,
                    IdConhecimentoDeTransporte = item.IdConhecimentoDeTransporte,
                    IdEmpresa = item.IdEmpresa,
                    IdFornecedor = item.IdFornecedor,
                    IdInscricaoEstadual = item.IdInscricaoEstadual,
                    IdsLocaisDeArmazenagem = itens.Where(i => i.IdLocalDeArmazenagem.HasValue).Select(i => i.IdLocalDeArmazenagem.Value).Distinct().ToList(),
                    IdMunicipioDoFornecedor = fornecedor?.IdMunicipio ?? 0,
                    IdTipoDeEntrada = item.IdTipoDeEntrada,
                    IdUnidadeDeNegocio = item.IdUnidadeDeNegocio,
                    InscricaoEstadual = item.IdInscricaoEstadual == null ? null : new NotasFiscaisDeEntradaDTO.InscricaoEstadual 
                    { 
                        Id = item.IdInscricaoEstadual.Value,
                        Numero = repositorio.InscricoesEstaduais.Consulta(item.IdInscricaoEstadual.Value)?.Numero
                    },
                    ModalidadeFrete = item.ModalidadeFrete,
                    MunicipioDoFornecedor = new NotasFiscaisDeEntradaDTO.Municipio
                    {
                        CodigoIbge = fornecedor?.Municipio?.CodigoIBGE,
                        Id = item.IdMunicipioDoFornecedor,
                        IdEstado = fornecedor?.Municipio?.IdEstado ?? 0,
                        Nome = fornecedor?.Municipio?.Nome,
                        SiglaDoEstado = fornecedor?.Municipio?.Estado?.Sigla
                    },
                    NumeroNotaFiscal = item.NumeroNotaFiscal,
                    NumerosDasOrdensDeCompra = itens.Where(i => i.IdOrdemDeCompra != 0).Select(i => i.IdOrdemDeCompra).Distinct().ToList(),
                    NumerosDosPedidos = itens.Where(i => i.NumeroDoPedido != null).Select(i => i.NumeroDoPedido).Distinct().ToList(),
                    SerieNotaFiscal = item.SerieNotaFiscal,
                    SituacaoDeCompraSemOrdem = item.SituacaoDeCompraSemOrdem,
                    Tag1 = item.Tag1,
                    UnidadeDeNegocio = item.IdUnidadeDeNegocio == null ? null : new NotasFiscaisDeEntradaDTO.UnidadeDeNegocio
                    {
                        Id = item.IdUnidadeDeNegocio.Value,
                        Nome = unidadeDeNegocio?.Nome
                    },
                    ValorBruto = item.ValorBruto,
                    ValorContasAPagar = item.ValorContasAPagar,
                    ValorLiquido = item.ValorLiquido,
                    ValorTotalLiquidoFrete = item.ValorTotalLiquidoFrete
                };

                // Each note is added once per distinct IdNota seen in this call.
                notas.Notas.Add(nota);
            }
        }
        
        /// <summary>
        /// Each reader instance owns its own repository, used for every lookup in this class.
        /// </summary>
        private readonly IRepositorio repositorio = new Repositorio();
        /// <summary>
        /// Shared result container; every ListaNotas variant fills and returns this same object.
        /// </summary>
        private readonly NotasFiscaisDeEntradaDTO notas = new NotasFiscaisDeEntradaDTO { Notas = new List<NotasFiscaisDeEntradaDTO.Nota>() };

        /// <summary>
        /// One row per invoice item, carrying both the item's own data and its note's header data.
        /// </summary>
        private class ItemDeNota
        {
            public int IdNota { get; set; }
            public int IdEmpresa { get; set; }
            public int IdFornecedor { get; set; }
            public DateTime DataDeEmissao { get; set; }
            public DateTime DataDeEntrada { get; set; }
            public DateTime? DataDeVencimento { get; set; }
            public int NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public decimal ValorBruto { get; set; }
            public decimal ValorLiquido { get; set; }
            /// <summary>
            /// Null when the item has no storage location; such items add nothing to
            /// IdsLocaisDeArmazenagem.
            /// </summary>
            public int? IdLocalDeArmazenagem { get; set; }
            /// <summary>
            /// Compared with ValorLiquido to decide whether a note counts as launched in accounts
            /// payable.
            /// </summary>
            public decimal ValorContasAPagar { get; set; }
            public decimal SaldoAIntegrarComFinanceiro { get; set; }
            public string Tag1 { get; set; }
            /// <summary>
            /// Zero is treated as no purchase order when the order list is built.
            /// </summary>
            public int IdOrdemDeCompra { get; set; }
            public string NumeroDoPedido { get; set; }
            public int IdTipoDeEntrada { get; set; }
            public int? IdCliente { get; set; }
            public int? IdInscricaoEstadual { get; set; }
            public string CodigoDocumentoFiscalIcms { get; set; }
            public int? ModalidadeFrete { get; set; }
            public decimal? ValorTotalLiquidoFrete { get; set; }
            public int? IdConhecimentoDeTransporte { get; set; }
            public string ChaveDeAcesso { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public int? IdMDFe { get; set; }
            public int IdMunicipioDoFornecedor { get; set; }
            /// <summary>
            /// Set when a coupon is linked to a parent note; null marks a coupon not yet covered.
            /// </summary>
            public int? IdNotaMae { get; set; }
            public int? SituacaoDeCompraSemOrdem { get; set; }
        }
    }
}
