using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Reader;
using Domain.ContabilidadeGerencial;
using Domain.Integracao;
using Domain.interfaces;
using Infra.TypeExtension;

namespace BusinessObjects.Integracao
{
    /// <summary>
    /// Reads the purchases of the DORNEVO fleet system from its origin database and accounts each
    /// by the rule of its category: an entry (Origem "CompraFrotas", IdOrigem the purchase's id in
    /// the fleet system) debiting the rule's debit account, on its cost centre, and crediting its
    /// credit account, for the company of the parameters. A purchase that can't be accounted is
    /// left as an exception with the reason. Changes are queued on the repository; the caller
    /// commits.
    /// </summary>
    public class LeituraFrotasService
    {
        public const string Origem = "CompraFrotas";

        private readonly IRepositorio repositorio;

        public LeituraFrotasService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// Reads the purchases entered since the last read and records the run; returns the
        /// number of purchases read.
        /// </summary>
        public int RealizaLeitura()
        {
            var parametros = consultaParametros();
            var leitura = new LeituraFrotasBO { DataEHora = DateTime.Now };
            var compras = new ComprasDORNEVOReader().ListaCompras(parametros.Origem, repositorio.LeiturasFrotas.DataDaUltimaLeitura());
            foreach (var compra in compras)
            {
                var excecao = new ExcecaoFrotasBO
                {
                    IdCompra = compra.Id,
                    Data = compra.Data,
                    Documento = compra.Documento,
                    Fornecedor = compra.Fornecedor,
                    Categoria = compra.Categoria,
                    Valor = compra.Valor
                };
                excecao.Motivo = contabiliza(parametros, excecao);
                if (excecao.Motivo != null)
                {
                    leitura.QuantidadeDeFalhas++;
                    repositorio.LeiturasFrotas.SalvaExcecao(excecao);
                }
            }
            leitura.QuantidadeDeCompras = compras.Count;
            repositorio.LeiturasFrotas.SalvaLeitura(leitura);
            return compras.Count;
        }

        /// <summary>
        /// Accounts the open exceptions among the ids again and closes those that now post;
        /// returns their ids.
        /// </summary>
        public List<int> Reprocessa(IEnumerable<int> idsExcecoes)
        {
            var parametros = consultaParametros();
            var resolvidas = new List<int>();
            foreach (var excecao in repositorio.LeiturasFrotas.ListaExcecoes(idsExcecoes ?? new int[0]))
            {
                if (contabiliza(parametros, excecao) != null)
                    continue;
                repositorio.LeiturasFrotas.ResolveExcecao(excecao.Id);
                resolvidas.Add(excecao.Id);
            }
            return resolvidas;
        }

        private ParametrosDeIntegracaoFrotasBO consultaParametros()
        {
            var parametros = repositorio.ParametrosDeIntegracaoFrotas.ConsultaParametros();
            if (parametros?.IdEmpresa == null)
                throw new Exception("Parâmetros de integração DORNEVO não configurados!");
            return parametros;
        }

        /// <summary>
        /// Queues the purchase's entry; returns why it can't be accounted, or null.
        /// </summary>
        private string contabiliza(ParametrosDeIntegracaoFrotasBO parametros, ExcecaoFrotasBO compra)
        {
            var regra = parametros.Regra(compra.Categoria);
            if (regra == null)
                return string.Format("Nenhuma regra de contabilização para a categoria {0}!", compra.Categoria);
            var ano = repositorio.AnosAgricolas.ConsultaAno(compra.Data.Date);
            if (ano == null)
                return string.Format("Ano agrícola de {0:dd/MM/yyyy} não encontrado!", compra.Data);
            try
            {
                var lancamento = new LancamentoContabilBO()
                {
                    DataReferencia = compra.Data.Date,
                    Historico = string.Format("COMPRA FROTAS {0} {1} {2}", compra.Categoria, compra.Documento, compra.Fornecedor).Truncate(150),
                    IdAnoAgricola = ano.Id,
                    IdEmpresa = parametros.IdEmpresa.Value,
                    IdOrigem = compra.IdCompra,
                    NumeroDocumento = compra.Documento,
                    Origem = Origem,
                    Valor = compra.Valor,
                    Repositorio = repositorio
                };
                var debito = new LancamentoContabilBO.Partida() { IdContaContabil = regra.IdContaContabilDebito, ValorDebito = compra.Valor };
                if (regra.IdCentroDeCusto != null)
                {
                    var centroDeCusto = repositorio.CentrosDeCustos.Consulta(regra.IdCentroDeCusto.Value)
                                        ?? throw new Exception(string.Format("Centro de custos {0} não encontrado!", regra.IdCentroDeCusto));
                    debito.IdCentroDeCustos = centroDeCusto.Id;
                    debito.IdUnidadeDeNegocios = centroDeCusto.IdUnidade;
                }
                lancamento.AdicionaPartida(debito);
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida() { IdContaContabil = regra.IdContaContabilCredito, ValorCredito = compra.Valor });
                lancamento.Valida();
                repositorio.LancamentosContabeis.Salva(lancamento);
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message.Trim().Truncate(500);
            }
        }
    }
}
