using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Constants;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;

namespace Domain.Vendas
{
    /// <summary>
    /// BO de Nota Fiscal de Saída.
    /// </summary>
    public partial class NotaFiscalDeSaidaBO : BasicBO
    {
        /// <summary>
        /// BO de Item de Nota de uma Nota Fiscal de Saída.
        /// </summary>
        public partial class Item : BasicBO
        {
            public LocalDeArmazenagemBO LocalDeArmazenagem {
                get {
                    if (localDeArmazenagem != null) { return localDeArmazenagem; }
                    if (!idLocalDeArmazenagem.HasValue) { return null; }
                    localDeArmazenagem = repositorio.LocaisDeArmazenagem.ConsultaLocal(idLocalDeArmazenagem.Value);
                    // A repository already set on the loaded location is kept, and this item's
                    // repository is used only when it has none.
                    if (localDeArmazenagem != null) { localDeArmazenagem.Repositorio = localDeArmazenagem.Repositorio ?? this.repositorio; }
                    return localDeArmazenagem;
                }
            }

            public ConfirmacaoDeEntregaBO.Item ItemDeConfirmacaoDeEntrega
            {
                get
                {
                    if (itemDeConfirmacaoDeEntrega == null)
                    {
                        if (this.Nota.ConfirmacaoDeEntrega == null) { throw new Exception("Confirmação de entrega não encontrada!"); }
                        // The result stays null when no confirmation item matches this Id, and in
                        // that case the lookup is repeated on every access. A note without a
                        // delivery confirmation throws.
                        itemDeConfirmacaoDeEntrega = this.Nota.ConfirmacaoDeEntrega.Itens.FirstOrDefault(i => i.IdItemDeNota == this.Id);
                    }
                    return itemDeConfirmacaoDeEntrega;
                }
            }
            public LoteDeEstoqueBO Lote {
                get {
                    if (lote != null) { return lote; }
                    if (!idLote.HasValue) { return null; }
                    lote = repositorio.LotesDeEstoque.ConsultaLote(idLote.Value);
                    lote.Repositorio = lote.Repositorio ?? this.repositorio;
                    return lote;
                }
            }

            public List<LavouraDeOrigem> LavourasDeOrigem { get; } = new List<LavouraDeOrigem>();
            /// <summary>
            /// Método responsável por adicionar uma lavoura de origem ao item de nota.
            /// </summary>
            /// <param name="lavoura">Lavoura de origem.</param>
            public void AdicionaLavouraDeOrigem(LavouraDeOrigem lavoura)
            {
                this.LavourasDeOrigem.Add(lavoura);
                lavoura.IdItemDeNota = this.Id;
                lavoura.Repositorio = this.repositorio;
                // Each origin listens to this item's property changes so it can follow them.
                // Removing an origin unsubscribes it, because a delegate built from the same
                // target and method compares equal.
                this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(lavoura.ItemDeNotaChanged);
                // Percentages are recalculated on every add and remove, so adding a range
                // recalculates once for each entry.
                this.calculaPercentagemDasLavourasDeOrigem();
            }

            /// <summary>
            /// Método responsável por adicionar os lote de origem ao item de nota.
            /// </summary>
            /// <param name="lavouras">Lotes de origem.</param>
            public void AdicionaLavourasDeOrigem(IEnumerable<LavouraDeOrigem> lavouras)
            {
                foreach (var lavoura in lavouras) { this.AdicionaLavouraDeOrigem(lavoura); }
            }

            /// <summary>
            /// Método responsável por remover uma lavoura de origem ao item de nota.
            /// </summary>
            /// <param name="lavoura">Lavoura de origem.</param>
            public void RemoveLavouraDeOrigem(LavouraDeOrigem lavoura)
            {
                this.LavourasDeOrigem.Remove(lavoura);
                this.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(lavoura.ItemDeNotaChanged);
                this.calculaPercentagemDasLavourasDeOrigem();
            }

            /// <summary>
            /// Método responsável por remover uma lavoura de origem ao item de nota.
            /// </summary>
            /// <param name="lavouras">Lavouras de origem.</param>
            public void RemoveLavourasDeOrigem(IEnumerable<LavouraDeOrigem> lavouras)
            {
                foreach (var lavoura in lavouras) { this.RemoveLavouraDeOrigem(lavoura); }
            }

            public List<ApropriacaoAContrato> ApropriacoesAContratos { get; } = new List<ApropriacaoAContrato>();
            /// <summary>
            /// Método responsável por adicionar uma apropriação a contrato ao item de nota.
            /// </summary>
            /// <param name="apropriacao">Apropriação a contrato.</param>
            public void AdicionaApropriacaoAContrato(ApropriacaoAContrato apropriacao)
            {
                this.ApropriacoesAContratos.Add(apropriacao);
                // The allocation takes this item's current Id. A later change of Id reaches it
                // only through the subscribed handler.
                apropriacao.IdItemDeNota = this.Id;
                apropriacao.Repositorio = this.repositorio;
                this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(apropriacao.ItemDeNotaChanged);
            }

            /// <summary>
            /// Método responsável por adicionar as apropriações a contrato ao item de nota.
            /// </summary>
            /// <param name="apropriacoes">Apropriações a contratos.</param>
            public void AdicionaApropriacoesAContratos(IEnumerable<ApropriacaoAContrato> apropriacoes)
            {
                foreach (var apropriacao in apropriacoes) { this.AdicionaApropriacaoAContrato(apropriacao); }
            }

            /// <summary>
            /// Método responsável por remover uma apropriação a contrato ao item de nota.
            /// </summary>
            /// <param name="apropriacao">Apropriação a contrato.</param>
            public void RemoveApropriacaoAContrato(ApropriacaoAContrato apropriacao)
            {
                this.ApropriacoesAContratos.Remove(apropriacao);
                this.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(apropriacao.ItemDeNotaChanged);
            }

            /// <summary>
            /// Método responsável por remover uma apropriação a contrato ao item de nota.
            /// </summary>
            /// <param name="apropriacoes">Apropriação a contratos.</param>
            public void RemoveApropriacoesAContratos(IEnumerable<ApropriacaoAContrato> apropriacoes)
            {
                foreach (var apropriacao in apropriacoes) { this.RemoveApropriacaoAContrato(apropriacao); }
            }

            /// <summary>
            /// Retorna o peso em Kg de uma <see cref="quantidade"/> de unidades deste item.
            /// </summary>
            /// <param name="quantidade">Quantidade de unidades do item.</param>
            /// <returns>Peso em Kg.</returns>
            public decimal PesoEmKgDe(decimal quantidade)
            {
                // A missing or zero conversion factor gives a weight of 0 rather than an
                // exception. The result is rounded to whole Kg, so 2.5 units at factor 60 gives
                // 150.
                return !this.UnidadeDeMedida.FatorDeConversaoParaKg.HasValue || this.UnidadeDeMedida.FatorDeConversaoParaKg == decimal.Zero
                    ? decimal.Zero
                    : decimal.Round(quantidade * this.UnidadeDeMedida.FatorDeConversaoParaKg.Value, 0); // peso não tem decimal
            }

            /// <summary>
            /// Retorna a <see cref="ApropriacaoAContrato">apropriação deste item a um contrato de venda</see> específico.
            /// </summary>
            /// <param name="idContrato">ID da apropriação.</param>
            /// <returns>Apropriação ao contrato de venda que atende aos critérios de seleção.</returns>
            public ApropriacaoAContrato ApropriacaoDoContrato(int? idContrato)
            {
                // A null contract id returns null without searching. Otherwise the first
                // allocation to that contract is returned, or null if there is none.
                return idContrato == null
                    ? null
                    : this.ApropriacoesAContratos.FirstOrDefault(a => a.IdContrato == idContrato.Value);
            }

            /// <summary>
            /// Stops at the first problem neither in this item's fields nor in its contract split.
            /// Everything is checked and reported together, except a unit lacking a Kg factor on a
            /// fixed-price contract, which throws at once.
            /// </summary>
            public void Valida(string vertical, NotaFiscalDeSaidaBO nota)
            {
                // testa alterações nos dados do item de nota
                var erros = new StringBuilder();
                // A stock item is required when a storage location is set or for the "Agrícola"
                // vertical. Zero counts as missing, the same as null.
                if ((this.IdLocalDeArmazenagem != null || vertical == "Agrícola") && (this.IdItem == null || this.IdItem == 0)) { erros.AppendLine("Item de estoque inválido!"); }
                if (this.Especificacoes == null || this.Especificacoes.Trim().Length == 0) { erros.AppendLine("Especificação inválida!"); }
                if (this.IdUnidadeDeMedida == null || this.IdUnidadeDeMedida == 0) { erros.AppendLine("Unidade de medida inválida!"); }

                // só itens de nota contabilizáveis terão de ter informadas as contas e centros de custo e unidades de negócio
                if (nota.NaturezaDeOperacao.IsContabilizavel)
                {
                    // devoluções não têm contas pré-definidas para débito e crédito; é preciso consultar os módulos fiscal e de estoque para obter os dados da devolução na nota original
                    if (nota.IsSaida)
                    {
                        // A return with a storage location needs no credit account. Only returns
                        // without a location, and ordinary outgoing items, must have one.
                        var transferencia = nota.IsDevolucao && this.IdLocalDeArmazenagem != null;
                        var temInformacaoDaConta = this.CodificacaoDoCredito != null && this.CodificacaoDoCredito.IdContaContabil > 0;
                        if (!transferencia && !temInformacaoDaConta) { erros.AppendLine("Conta de crédito não informada!"); }

                        // A cost centre takes precedence over a business unit. A business unit is
                        // required only when the account does not already demand a cost centre, so
                        // at most one of the two errors is added per account.
                        if (temInformacaoDaConta && this.CodificacaoDoCredito.ContaContabil.ExigeCentroDeCustos && this.CodificacaoDoCredito.IdCentroDeCusto == null) { erros.AppendLine("Centro de custo não informado!"); }
                        if (temInformacaoDaConta && !this.CodificacaoDoCredito.ContaContabil.ExigeCentroDeCustos && this.CodificacaoDoCredito.ContaContabil.ExigeUnidadeDeNegocios && this.CodificacaoDoCredito.IdUnidadeDeNegocio == null) { erros.AppendLine("Unidade de negócio não informada!"); }
                    }
                    else
                    {
                        var temInformacaoDaConta = this.CodificacaoDoDebito != null && this.CodificacaoDoDebito.IdContaContabil > 0;
                        if (!temInformacaoDaConta) { erros.AppendLine("Conta de débito não informada!"); }

                        if (temInformacaoDaConta && this.CodificacaoDoDebito.ContaContabil.ExigeCentroDeCustos && this.CodificacaoDoDebito.IdCentroDeCusto == null) { erros.AppendLine("Centro de custo não informado!"); }
                        if (temInformacaoDaConta && !this.CodificacaoDoDebito.ContaContabil.ExigeCentroDeCustos && this.CodificacaoDoDebito.ContaContabil.ExigeUnidadeDeNegocios && this.CodificacaoDoDebito.IdUnidadeDeNegocio == null) { erros.AppendLine("Unidade de negócio não informada!"); }
                    }
                }

                this.validaApropriacoesAContratos(nota, erros);

                // All messages are gathered first, so a single exception lists every problem, one
                // per line.
                if (erros.Length > 0) { throw new Exception(erros.ToString()); }
            }

            private void validaApropriacoesAContratos(NotaFiscalDeSaidaBO nota, StringBuilder erros)
            {
                if (nota.NaturezaDeOperacao.IsContratoDeVendaObrigatorio && !this.ApropriacoesAContratos.Any()) { erros.AppendLine("Contrato de venda não informado!"); }
                // With no allocations there is nothing more to check. A missing contract on an
                // operation that requires one has already been recorded above.
                if (!this.ApropriacoesAContratos.Any()) { return; }

                #region Validações de apropriações
                // valida duplicidade de contrato na mesma apropriação
                if (this.ApropriacoesAContratos.GroupBy(a => a.IdContrato).Where(grupo => grupo.Count() > 1).Select(grupo => grupo.Key).Any())
                {
                    erros.AppendLine("Contrato de venda repetido no rateio do item!");
                }

                // valida quantidade zerada
                if (this.ApropriacoesAContratos.Any(a => a.Quantidade <= 0))
                {
                    erros.AppendLine("Quantidade do contrato de venda não informada!");
                }

                // Não pode haver parte de carga a descoberto (quantidade, valor bruto e valor líquido)
                if (this.QuantidadeAbaixoDoRateado() || this.ValorBrutoAbaixoDoRateado() || this.ValorLiquidoAbaixoDoRateado()) { erros.AppendLine("Alteração não aceita: o rateio entre contratos deixa parte da nota a descoberto!"); }

                // Não pode haver o rateio da apropriação acima do TOTAL do Item (quantidade, valor bruto e valor líquido)
                // O rateio não pode deixar a descoberto e nem ser maior que o que foi lançado na nota original
                if (this.QuantidadeAcimaDoRateado() || this.ValorBrutoAcimaDoRateado() || this.ValorLiquidoAcimaDoRateado()) { erros.AppendLine("Alteração não aceita: o rateio entre contratos passa da quantidade ou do valor da nota!"); }

                #endregion Validações de apropriações

                #region Validações dos contratos envolvidos
                // de acordo com o número de apropriações e tipos de contratos, é preciso valida a quantidade confirmada dos contratos

                // valida contratos abaixo da quantidade mínima
                var usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();
                var quantidadeMinima = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("QTDE_MINIMA_ENTREGA_CONTRATOS");

                foreach (var apropriacao in this.ApropriacoesAContratos)
                {
                    var contrato = apropriacao.Contrato;
                    if (contrato.Tipo == Constants.Constants.TipoDeContratoDeVendaDeGraos.PrecoFixo)
                    {
                        // A fixed-price contract is priced per Kg, so an item unit without a Kg
                        // factor cannot be compared and stops validation with an exception instead
                        // of being collected in the error list.
                        if (this.UnidadeDeMedida.FatorDeConversaoParaKg == null || this.UnidadeDeMedida.FatorDeConversaoParaKg == decimal.Zero) { throw new Exception($"A unidade {this.UnidadeDeMedida.Abreviatura} não possui fator de conversão para Kg!"); }

                        if (!this.precoConfereComContrato(apropriacao, contrato))
                        {
                            // --- esta regra serve para garantia de preço de venda; os usuários do BackOffice poderão modificar os itens de venda sem se preocupar se o valor está adequado ao contrato
                            // --- estamos agora excedendo estas regras para permitir vendas em lote (vendas agrupadas)
                            if (repositorio.PermissoesPorFuncionalidade.ConsultaPermissao(usuario.IdPerfil, (int)Funcionalidade.GestaoDeContratoPermitirVendaEmLote) == null) // testa se perfil do usuário de sistema permite "gestão de contrato: vendas em lote sem ligação direta contrato/venda"
                            {
                                erros.AppendLine($"Contrato {contrato.Numero}: o preço informado difere do preço que consta no contrato!");
                            }
                        }
                    }

                    // This runs for every allocation, fixed-price or not, and receives the same
                    // session user and minimum-quantity parameter read once above.
                    this.validaQuantidadeMinimaDoContrato(nota, apropriacao, usuario, quantidadeMinima, erros);
                }
                #endregion  Validações dos contratos envolvidos
            }

            #region Auxiliares da validação de apropriações

            private void calculaPercentagemDasLavourasDeOrigem() {
                // se não há itens não há rateio a calcular
                if (this.LavourasDeOrigem == null || !this.LavourasDeOrigem.Any()) { return; }

                // obtém total de quantidades para rateio
                var quantidadeRateada = this.LavourasDeOrigem.Sum(l => l.Quantidade);

                // se não há quantidade a rater não há o que calcular (evita exceção de divisão por zero)
                if (quantidadeRateada == decimal.Zero) { return; }

                // calcula percentagens dos itens rateados
                foreach (var item in this.LavourasDeOrigem) {
                    // Each share is its quantity over the summed quantity, rounded to two
                    // decimals. Quantities 30 and 70 give 30.00 and 70.00.
                    item.Percentagem = decimal.Round(item.Quantidade / quantidadeRateada * 100, 2);
                }

                // pega total de % jogadas e joga o arredondamento no último item
                var arredondamento = 100 - this.LavourasDeOrigem.Sum(l => l.Percentagem);
                // Rounding each share to two decimals can leave the total off 100, so the
                // difference goes to the last origin and the percentages always sum to exactly
                // 100. With quantities 1, 1 and 1, each share rounds to 33.33, the sum is 99.99,
                // and the last becomes 33.34.
                this.LavourasDeOrigem.Last().Percentagem += arredondamento;
            }

            private bool precoConfereComContrato(ApropriacaoAContrato apropriacao, ContratoDeVendaDeGraosBO contrato)
            {
                // Value is read without a check because the caller has already thrown for a
                // missing or zero factor.
                var fatorDeConversao = this.UnidadeDeMedida.FatorDeConversaoParaKg.Value;

                // When a single allocation covers the whole item, the unit price is compared per
                // Kg at four decimals instead of comparing totals. A unit price of 30 at factor 60
                // gives 0.5000 per Kg.
                if (apropriacao.Quantidade == this.Quantidade)
                {
                    // testa se valor unitário do item é igual ao preço do contrato
                    return decimal.Round(this.ValorUnitario / fatorDeConversao, 4) == decimal.Round(contrato.PrecoPorKg, 4);
                }
                else
                {
                    // For a partial split, the expected value is the allocated quantity converted
                    // to Kg times the contract price per Kg, rounded to cents. The allocation's
                    // ValorTotal may differ from it by at most one cent. 100 units at factor 60
                    // and 0.50 per Kg give 3000.00.
                    var valorDaApropriacao = decimal.Round(apropriacao.Quantidade * fatorDeConversao * contrato.PrecoPorKg, 2);
                    return Math.Abs(apropriacao.ValorTotal - valorDaApropriacao) <= 0.01M;
                }
            }

            // propriedade interna para obtenção da carga expedida com a qual o item está relacionado com base em seu documento emitido relacionado (NF de saída, NF de terceiros de entrada, NF devolução de compras) - se for contrato registrado na origem
            // propriedade interna para obtenção da carga confirmada com a qual o item está relacionado com base em seu documento emitido relacionado (NF de saída, NF de terceiros de entrada, NF devolução de compras) - se for contrato não registrado na origem
            internal static List<(string TipoDeDocumento, int IdDocumento, decimal Quantidade)> CargasDoContrato(ContratoDeVendaDeGraosBO contrato)
            {
                // se o contrato validado for registrado na origem, temos de obter todas as cargas de quantidades expedidas e seus respectivos documentos (os itens de nota de todas as cargas serão utilizados na verificação)
                if (contrato.IsPesoEClassificacaoNaOrigem)
                {
                    return contrato.CargasExpedidas.Select(c => (c.TipoDeDocumento, c.IdDocumento, c.Quantidade)).ToList();
                }

                // se a verificação da apropriação da nota for para um contrato destino determinado, somam-se as quantidades confirmadas em devoluções
                return contrato.CargasConfirmadas.Select(c => (c.TipoDeDocumento, c.IdDocumento, c.Quantidade)).ToList();
            }

            #region Máscara para Rateio dos Itens de NF em Contratos
            /// <summary>
            /// These six checks each re-sum the allocations. Each one covers a single direction,
            /// and together they enforce exact equality.
            /// </summary>
            private bool QuantidadeAbaixoDoRateado()
            {
                var somaRateios = this.ApropriacoesAContratos.Sum(a => a.Quantidade);
                return (somaRateios < this.Quantidade);
            }
            
            private bool ValorBrutoAbaixoDoRateado()
            {
                var somaRateios = this.ApropriacoesAContratos.Sum(a => a.ValorTotal);
                return (somaRateios < this.ValorTotal);
            }

            private bool ValorLiquidoAbaixoDoRateado()
            {
                var somaRateios = this.ApropriacoesAContratos.Sum(a => a.ValorLiquido);
                return (somaRateios < this.ValorLiquido);
            }

            private bool QuantidadeAcimaDoRateado()
            {
                var somaRateios = this.ApropriacoesAContratos.Sum(a => a.Quantidade);
                return (somaRateios > this.Quantidade);
            }

            private bool ValorBrutoAcimaDoRateado()
            {
                var somaRateios = this.ApropriacoesAContratos.Sum(a => a.ValorTotal);
                return (somaRateios > this.ValorTotal);                
            }

            private bool ValorLiquidoAcimaDoRateado()
            {
                var somaRateios = this.ApropriacoesAContratos.Sum(a => a.ValorLiquido);
                return (somaRateios > this.ValorLiquido);
            }
            #endregion Máscara para Rateio dos Itens de NF em Contratos

            #endregion

            public void NotaChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    // The note raises "Id" after it is saved, so the item copies the new note id.
                    // The cast assumes the sender is always a NotaFiscalDeSaidaBO.
                    case "Id": this.IdNota = (sender as NotaFiscalDeSaidaBO).Id; break;
                    case "Repositorio":
                        // A new repository is passed on to both accounting codings so that their
                        // lazy account lookups use it.
                        this.repositorio = (sender as NotaFiscalDeSaidaBO).Repositorio;
                        if (this.CodificacaoDoCredito != null) { this.CodificacaoDoCredito.Repositorio = this.repositorio; }
                        if (this.CodificacaoDoDebito != null) { this.CodificacaoDoDebito.Repositorio = this.repositorio; }
                        break;
                }
            }
        }


    }
}
