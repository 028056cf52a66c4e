/*
 * Handles supplier invoices that arrive through the integration. ValidaNota walks the request, its
 * items, the items' debit entries, the withholdings and the referenced notes, looking up each id
 * in the repository. It appends one message per problem to the instance's list. SalvaNota does not
 * run ValidaNota itself: it copies the request into a new or loaded NotaFiscalDeCompraBO and fills
 * in purchase order data for lines tied to order items. It then saves the stock items and the note
 * and submits everything in one SubmitChanges.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using Constants.VO;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Compras;
using Domain.Estoques;
using Domain.interfaces;
using Domain.Vendas;

namespace VeldeVik.localServices
{
    /// <summary>
    /// Checks and saves the supplier invoices (NF de entrada) received through the integration:
    /// ValidaNota reports what would keep the note from being saved as sent, then SalvaNota
    /// writes it, new (IdNota 0) or over the stored one.
    /// </summary>
    public class NotaFiscalDeEntradaIntegracaoService
    {
        /// <summary>
        /// Used for the lookups of ValidaNota and for saving and submitting in SalvaNota.
        /// </summary>
        private readonly IRepositorio repositorio;

        /// <summary>
        /// Errors build up for the lifetime of the instance, so calling ValidaNota twice on one
        /// instance returns the earlier messages as well.
        /// </summary>
        private readonly List<string> erros = new List<string>();

        public NotaFiscalDeEntradaIntegracaoService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// Collects every problem rather than stopping at the first: the required fields, the
        /// dates the database takes and the ids the note names, which must exist. An empty list
        /// means the request passed.
        /// </summary>
        public List<string> ValidaNota(NotaFiscalDeEntradaIntegracaoRequestDTO notaDTO)
        {
            // An id of 0 counts as not informed; the lookup runs only for a non-zero id, so each
            // field yields at most one message.
            if (notaDTO.IdEmpresa == 0)
            {
                erros.Add("Empresa não informada!");
            }
            else if (repositorio.Empresas.ConsultaEmpresa(notaDTO.IdEmpresa) == null)
            {
                erros.Add("Empresa não encontrada!");
            }

            if (notaDTO.IdFornecedor == 0)
            {
                erros.Add("Fornecedor não informado!");
            }
            else if (repositorio.ClientesFornecedores.Consulta(notaDTO.IdFornecedor) == null)
            {
                erros.Add("Fornecedor não encontrado!");
            }

            // Optional, but once given it must belong to the note's company. With IdEmpresa 0, any
            // registration found reports the mismatch as well.
            if (notaDTO.IdInscricaoEstadual != null)
            {
                InscricaoEstadualBO inscricaoEstadual = repositorio.InscricoesEstaduais.Consulta(notaDTO.IdInscricaoEstadual.Value);
                if (inscricaoEstadual == null)
                {
                    erros.Add("Inscrição estadual não encontrada!");
                }
                else if (inscricaoEstadual.IdEmpresa != notaDTO.IdEmpresa)
                {
                    erros.Add("Inscrição estadual não pertence à empresa informada!");
                }
            }

            if (notaDTO.IdAnoAgricola == 0)
            {
                erros.Add("Ano agrícola não informado!");
            }
            else if (repositorio.AnosAgricolas.ConsultaAno(notaDTO.IdAnoAgricola) == null)
            {
                erros.Add("Ano agrícola não encontrado!");
            }

            // Optional; only checked when an id is sent.
            if (notaDTO.IdPesagem != null && repositorio.Pesagens.ConsultaPesagem(notaDTO.IdPesagem.Value) == null)
            {
                erros.Add("Pesagem não encontrada!");
            }

            // An id that TipoDeEntradaVO does not know gives null, which is reported.
            if (TipoDeEntradaVO.Tipo(notaDTO.IdTipoDeEntrada) == null)
            {
                erros.Add("Tipo de entrada inválido!");
            }

            // The business unit is reported under the message text "Centro de investimento".
            if (notaDTO.IdUnidadeDeNegocio != null && repositorio.UnidadesDeNegocio.ConsultaUnidade(notaDTO.IdUnidadeDeNegocio.Value) == null)
            {
                erros.Add("Centro de investimento não encontrado!");
            }

            // Negative numbers are rejected the same way as 0.
            if (notaDTO.NumeroNotaFiscal <= 0)
            {
                erros.Add("Número da nota fiscal não informado!");
            }

            // A date left out of the request arrives as DateTime.MinValue, which the database
            // does not take either.
            if (notaDTO.DataDeEmissao < SqlDateTime.MinValue.Value)
            {
                erros.Add("Data de emissão inválida!");
            }
            if (notaDTO.DataDeEntrada < SqlDateTime.MinValue.Value)
            {
                erros.Add("Data de entrada inválida!");
            }
            // The due date is optional; only a value that is present is checked.
            if (notaDTO.DataDeVencimento != null && notaDTO.DataDeVencimento < SqlDateTime.MinValue.Value)
            {
                erros.Add("Data de vencimento inválida!");
            }

            // Both credit entries are optional and, when present, follow the same rules as item
            // debits.
            if (notaDTO.CreditoDoDesconto != null)
            {
                validaPartida(notaDTO.CreditoDoDesconto, "no crédito do desconto");
            }
            if (notaDTO.CreditoDaBonificacao != null)
            {
                validaPartida(notaDTO.CreditoDaBonificacao, "no crédito da bonificação");
            }

            // Item problems go into the same list, after the note-level ones and before the
            // withholdings.
            validaItens(notaDTO);

            // Withholdings are matched by tax name when the note is saved again, so each needs a
            // name of its own.
            int numeroDaRetencao = 0;
            foreach (NotaFiscalDeEntradaIntegracaoRequestDTO.RetencaoDTO retencao in notaDTO.Retencoes ?? new List<NotaFiscalDeEntradaIntegracaoRequestDTO.RetencaoDTO>())
            {
                numeroDaRetencao++;
                // The duplicate check compares only with earlier entries, with case-sensitive
                // equality. Names ISS, IRRF, ISS, ISS report the third and the fourth, and "ISS"
                // and "iss" count as different taxes.
                if (string.IsNullOrWhiteSpace(retencao.NomeDoImposto))
                {
                    erros.Add(string.Format("Nome do imposto não informado para a retenção {0}!", numeroDaRetencao));
                }
                else if (notaDTO.Retencoes.Take(numeroDaRetencao - 1).Any(r => r.NomeDoImposto == retencao.NomeDoImposto))
                {
                    erros.Add(string.Format("Retenção de {0} informada mais de uma vez!", retencao.NomeDoImposto));
                }
            }

            // Each reference needs at least one of the two ids. When both are given, both must
            // exist.
            int numeroDaReferenciada = 0;
            foreach (NotaFiscalDeEntradaIntegracaoRequestDTO.NotaReferenciadaDTO referenciada in notaDTO.NotasReferenciadas ?? new List<NotaFiscalDeEntradaIntegracaoRequestDTO.NotaReferenciadaDTO>())
            {
                numeroDaReferenciada++;
                if (referenciada.IdNotaDeFornecedorReferenciada == null && referenciada.IdNotaDeSaidaReferenciada == null)
                {
                    erros.Add(string.Format("Nota referenciada {0} não informada!", numeroDaReferenciada));
                }
                if (referenciada.IdNotaDeFornecedorReferenciada != null && repositorio.NotasFiscaisDeCompra.ConsultaNota(referenciada.IdNotaDeFornecedorReferenciada.Value, null) == null)
                {
                    erros.Add(string.Format("Nota de fornecedor referenciada {0} não encontrada!", numeroDaReferenciada));
                }
                if (referenciada.IdNotaDeSaidaReferenciada != null && repositorio.NotasFiscaisDeSaida.Consulta(referenciada.IdNotaDeSaidaReferenciada.Value) == null)
                {
                    erros.Add(string.Format("Nota de saída referenciada {0} não encontrada!", numeroDaReferenciada));
                }
            }

            // Returns the instance's own list, not a copy, so later calls keep adding to what the
            // caller holds.
            return erros;
        }

        private void validaItens(NotaFiscalDeEntradaIntegracaoRequestDTO notaDTO)
        {
            if (notaDTO.Itens == null || !notaDTO.Itens.Any())
            {
                erros.Add("Nenhum produto/serviço informado!");
                // With no items there is nothing to number, so the per-item checks are skipped.
                return;
            }

            // One-based position of the item in the request, used to point each message at its
            // item.
            int numeroDoItem = 0;
            foreach (NotaFiscalDeEntradaIntegracaoRequestDTO.ItemDTO item in notaDTO.Itens)
            {
                numeroDoItem++;
                var produto = item.ProdutoOuServico;
                // A missing product skips only the product checks; destination, location, order,
                // asset and debits of that item are still checked.
                if (produto == null)
                {
                    erros.Add(string.Format("Produto/serviço não informado para o item {0}!", numeroDoItem));
                }
                else
                {
                    // Without a stock item the line is a service or an expense.
                    if (produto.IdItemDeEstoque != null && repositorio.ItensDeEstoque.Consulta(produto.IdItemDeEstoque.Value) == null)
                    {
                        erros.Add(string.Format("Item de estoque não encontrado para o item {0}!", numeroDoItem));
                    }
                    if (produto.IdLote != null)
                    {
                        LoteDeEstoqueBO lote = repositorio.LotesDeEstoque.ConsultaLote(produto.IdLote.Value);
                        if (lote == null)
                        {
                            erros.Add(string.Format("Lote de estoque não encontrado para o item {0}!", numeroDoItem));
                        }
                        else if (lote.IdItemDeEstoque != produto.IdItemDeEstoque)
                        {
                            // The lot must belong to the line's stock item. A lot sent without
                            // IdItemDeEstoque compares unequal and is reported here.
                            erros.Add(string.Format("Lote não corresponde ao item de estoque informado para o item {0}!", numeroDoItem));
                        }
                    }
                    if (produto.IdUnidade != null && repositorio.UnidadesDeMedida.ConsultaUnidade(produto.IdUnidade.Value) == null)
                    {
                        erros.Add(string.Format("Unidade de medida não encontrada para o item {0}!", numeroDoItem));
                    }
                    if (produto.IdLaudoDeQualidade != null && repositorio.ClassificacoesDeProdutos.Consulta(produto.IdLaudoDeQualidade.Value) == null)
                    {
                        erros.Add(string.Format("Laudo de qualidade não encontrado para o item {0}!", numeroDoItem));
                    }
                    // The month must be 1 to 12 and the year within SqlDateTime's range, 1753 to
                    // 9999.
                    if (produto.MesDeReferencia != null && (produto.MesDeReferencia.Mes < 1 || produto.MesDeReferencia.Mes > 12
                        || produto.MesDeReferencia.Ano < SqlDateTime.MinValue.Value.Year || produto.MesDeReferencia.Ano > SqlDateTime.MaxValue.Value.Year))
                    {
                        erros.Add(string.Format("Mês de referência inválido para o item {0}!", numeroDoItem));
                    }
                    // Zero and negative quantities get the same message.
                    if (produto.Quantidade <= 0)
                    {
                        erros.Add(string.Format("Quantidade não informada para o item {0}!", numeroDoItem));
                    }
                }

                // Required, and it must be one of the values in DestinosDeCompras.Destinos.
                if (item.Destino == null)
                {
                    erros.Add(string.Format("Destino não informado para o item {0}!", numeroDoItem));
                }
                else if (!Constants.Constants.DestinosDeCompras.Destinos.Contains(item.Destino))
                {
                    erros.Add(string.Format("Destino inválido para o item {0}!", numeroDoItem));
                }

                if (item.IdLocalDeArmazenagem != null && repositorio.LocaisDeArmazenagem.ConsultaLocal(item.IdLocalDeArmazenagem.Value) == null)
                {
                    erros.Add(string.Format("Local de armazenagem não encontrado para o item {0}!", numeroDoItem));
                }
                // The null-conditional operator skips the check when the line has no order block
                // or the block has no item id.
                if (item.OrdemDeCompra?.IdItemDaOrdem != null && repositorio.OrdensDeCompras.ConsultaItem(item.OrdemDeCompra.IdItemDaOrdem.Value) == null)
                {
                    erros.Add(string.Format("Item da ordem de compra não encontrado para o item {0}!", numeroDoItem));
                }
                if (item.ManutencaoDeImobilizado?.IdItemDeImobilizado != null && repositorio.ItensDoImobilizado.Consulta(item.ManutencaoDeImobilizado.IdItemDeImobilizado.Value) == null)
                {
                    erros.Add(string.Format("Item de imobilizado não encontrado para o item {0}!", numeroDoItem));
                }

                // Counted per item, so the third item's second debit without an account reads
                // "Conta contábil não informada no débito 2 do item 3!".
                int numeroDoDebito = 0;
                foreach (NotaFiscalDeEntradaIntegracaoRequestDTO.PartidaDTO debito in item.Debitos ?? new List<NotaFiscalDeEntradaIntegracaoRequestDTO.PartidaDTO>())
                {
                    numeroDoDebito++;
                    validaPartida(debito, string.Format("no débito {0} do item {1}", numeroDoDebito, numeroDoItem));
                }
            }
        }

        /// <summary>
        /// An account entry of the note's accounting: the account is required and every id it
        /// names must exist. onde tells where the entry is ("no crédito do desconto", ...).
        /// </summary>
        private void validaPartida(NotaFiscalDeEntradaIntegracaoRequestDTO.PartidaDTO partida, string onde)
        {
            // As with the note's own ids, 0 means not informed and only a non-zero account is
            // looked up.
            if (partida.IdContaContabil == 0)
            {
                erros.Add(string.Format("Conta contábil não informada {0}!", onde));
            }
            else if (repositorio.ContasContabeis.ConsultaConta(partida.IdContaContabil) == null)
            {
                erros.Add(string.Format("Conta contábil não encontrada {0}!", onde));
            }
            if (partida.IdCentroDeCustos != null && repositorio.CentrosDeCustos.Consulta(partida.IdCentroDeCustos.Value) == null)
            {
                erros.Add(string.Format("Centro de custo não encontrado {0}!", onde));
            }
            if (partida.IdUnidadeDeNegocio != null && repositorio.UnidadesDeNegocio.ConsultaUnidade(partida.IdUnidadeDeNegocio.Value) == null)
            {
                erros.Add(string.Format("Centro de investimento não encontrado {0}!", onde));
            }
            if (partida.IdImovelRural != null && repositorio.ImoveisRurais.Consulta(partida.IdImovelRural.Value) == null)
            {
                erros.Add(string.Format("Imóvel rural não encontrado {0}!", onde));
            }
            if (partida.IdClienteFornecedor != null && repositorio.ClientesFornecedores.Consulta(partida.IdClienteFornecedor.Value) == null)
            {
                erros.Add(string.Format("Cliente/fornecedor não encontrado {0}!", onde));
            }
        }

        /// <summary>
        /// Saves the validated request: a new note, or the stored one updated. Each item that
        /// delivers a purchase order item takes that item's order, the order's currency and the
        /// item's unit of measure; product codes the request brings are written to the stock
        /// items. The note records no user; usuario is the integration user the request runs as.
        /// </summary>
        public IdentificadorDTO SalvaNota(NotaFiscalDeEntradaIntegracaoRequestDTO notaDTO, UsuarioBO usuario)
        {
            // IdNota 0 starts a new note; any other id loads the stored one with this repository.
            var nota = notaDTO.IdNota == 0 ? new NotaFiscalDeCompraBO() : repositorio.NotasFiscaisDeCompra.ConsultaNota(notaDTO.IdNota, repositorio);

            if (nota == null) throw new Exception("Nota fiscal de entrada não encontrada!");

            // Attached for new and loaded notes alike before Atualiza copies the request into the
            // note.
            nota.Repositorio = repositorio;
            nota.Atualiza(notaDTO);

            // The request names only the order items; their orders are looked up here.
            var itensDeOrdens = nota.Itens.Where(i => i.IdItemDeOrdemDeCompra.HasValue).Select(i => i.IdItemDeOrdemDeCompra.Value).Distinct()
                                    .Select(id => repositorio.OrdensDeCompras.ConsultaItem(id)).Where(i => i != null).ToDictionary(i => i.Id);
            // The order ids are made distinct so several lines from one order load that order
            // once.
            var idsOrdens = itensDeOrdens.Values.Select(i => i.IdOrdem).Distinct().ToList();
            // With no order lines the order lookup is not called at all.
            var ordens = idsOrdens.Any() ? repositorio.OrdensDeCompras.ListaOrdens(idsOrdens) : new List<OrdemDeCompraBO>();

            foreach (var item in nota.Itens.Where(i => i.IdItemDeOrdemDeCompra.HasValue))
            {
                // An order item id that the lookup could not find was dropped from the dictionary,
                // so it surfaces here with its id in the message.
                if (!itensDeOrdens.TryGetValue(item.IdItemDeOrdemDeCompra.Value, out OrdemDeCompraBO.ItemBO itemDeOrdem))
                    throw new Exception($"Item {item.IdItemDeOrdemDeCompra} da ordem de compra não encontrado!");

                item.IdOrdemDeCompra = itemDeOrdem.IdOrdem;
                // First expects ListaOrdens to have returned every order of the items found, and
                // throws if one is absent.
                item.IdMoedaDaOrdemDeCompra = ordens.First(o => o.Id == itemDeOrdem.IdOrdem).IdMoeda;
                item.IdUnidadeDeMedidaDaOrdemDeCompra = itemDeOrdem.IdUnidadeDeMedida;
            }

            // Only lines with a stock item are included; Distinct saves a stock item that several
            // lines share once.
            foreach (var itemDeEstoque in nota.Itens.Where(i => i.IdItem.HasValue).Select(i => i.ItemDeEstoque).Distinct())
            {
                repositorio.ItensDeEstoque.Salva(itemDeEstoque);
            }

            repositorio.NotasFiscaisDeCompra.SalvaNota(nota);
            // A single submit commits the stock items and the note together; a throw anywhere
            // above leaves nothing submitted by this call.
            repositorio.SubmitChanges();

            // The identifier of the saved note, so the caller learns the id of a new one.
            return nota.Identificador;
        }
    }
}
