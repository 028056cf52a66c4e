/*
 * Handles outgoing invoices. They are found by id, by access keys, by state registration with an
 * issue-date range and situations, or through a product classification or a referencing key.
 * Besides full save and delete, it offers narrow writes: one event, a SEFAZ receipt number, and
 * flags set on several ids at once.
 */
using System;
using System.Collections.Generic;
using Domain.Vendas;

namespace Domain.interfaces
{
    public interface INotaFiscalDeSaidaRepository
    {
        NotaFiscalDeSaidaBO Consulta(int idNota);

        NotaFiscalDeSaidaBO ConsultaNotaRelacionadaAClassificacaoDeProduto(int idClassificacao);

        /// <summary>
        /// Takes the state registration id and returns the number as a plain int.
        /// </summary>
        int ConsultaNumeroDaUltimaNota(int idInscricaoEstadual);

        List<NotaFiscalDeSaidaBO> Lista(IEnumerable<int> idsNotas);

        List<NotaFiscalDeSaidaBO> Lista(IEnumerable<string> chavesDeAcesso);

        List<NotaFiscalDeSaidaBO> Lista(int idInscricaoEstadual, DateTime dataDeEmissaoInicial, DateTime dataDeEmissaoFinal, IEnumerable<string> situacoesNFes);

        List<NotaFiscalDeSaidaBO> ListaNotasQueReferenciam(string chaveDeAcesso);

        void Salva(NotaFiscalDeSaidaBO nota);

        void SalvaEvento(NotaFiscalDeSaidaBO.Evento evento);

        void SalvaReciboNFe(int idNota, string numeroReciboSefaz);

        void Exclui(int idNota);

        /// <summary>
        /// Dispensa and RemoveDispensa take sets of ids, while
        /// CancelaDispensaDeConfirmacaoDeEntrega takes a single id.
        /// </summary>
        void DispensaConfirmacaoDeEntrega(IEnumerable<int> ids);

        void RemoveDispensaDeConfirmacaoDeEntrega(IEnumerable<int> ids);

        void CancelaDispensaDeConfirmacaoDeEntrega(int id);

        void AlteraParaNaoIncluirFatura(IEnumerable<int> ids, bool isAprovacaoExigida);
    }
}
