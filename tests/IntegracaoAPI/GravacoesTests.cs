/*
 * Integration tests that post write requests to the running API and then query the database to
 * check what was saved, audited or left out. Catalogue rows are written first with Grava, and
 * their generated ids go into the request. The request is sent through Chama or Json, which return
 * the status and body or the parsed reply. The database cache from CacheProvider.RecuperaCache is
 * shared with the service. Each test nulls the part of the cache it changed, so new companies and
 * parameters are seen. Dispose deletes the two system parameters by name and nulls the cached
 * parameters, so later tests start without them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Newtonsoft.Json;
using Xunit;
using static Tests.IntegracaoAPI.BancoDeIntegracaoFixture;
using Nota = DataTransfer.DTO.NotaFiscalDeEntradaIntegracaoRequestDTO;
using Ordem = DataTransfer.DTO.OrdemDeCompraIntegracaoRequestDTO;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// The write jobs of IntegracaoAPIService over HTTP, the request as JSON as a client
    /// sends it, the rows read back; and the refusals shared by every job.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class GravacoesTests : IDisposable
    {
        /// <summary>
        /// Drops the system parameters the purchase-order tests set: other tests of this database
        /// add them in transactions of their own.
        /// </summary>
        public void Dispose()
        {
            // Deleting by name works whether the purchase-order test wrote one parameter, both, or
            // none.
            Le(db => db.ExecuteCommand("DELETE FROM [ParametroDeSistema] WHERE [Nome] IN ('NUMERO_MAXIMO_DE_PARCELAS', 'PERMITIR_ORDENS_DE_COMPRA_SEM_CODIGO_ITEM')"));
            // Without this reset the cached parameter values would outlive the deleted rows, as
            // the reset after writing the parameter in the order test shows.
            DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeIntegracaoFixture.Banco).ParametrosDeSistema = null;
        }

        /// <summary>
        /// A supplier's invoice sent as JSON: saved and audited under the integration user, its id in
        /// the envelope; one without items is refused with the reason and nothing saved.
        /// </summary>
        [Fact]
        public void nota_de_entrada_salva_e_nota_sem_itens_recusada()
        {
            // Company, supplier, crop year, unit and account have no foreign keys among them, so
            // they go in one batch.
            var empresa = new EmpresaEntity { Nome = "AGRO NOTAS", RazaoSocial = "AGRO NOTAS LTDA", Ativa = true };
            var fornecedor = new ClienteFornecedorEntity { Nome = "SEMENTES DO VALE", IsFornecedor = true, Ativo = true };
            var ano = new AnoAgricolaEntity { AnoFormatado = "2043/2044", DataInicial = new DateTime(2043, 7, 1), DataFinal = new DateTime(2044, 6, 30) };
            var unidade = new UnidadeDeMedidaEntity { Abreviatura = "SC40", Nome = "SACO 40 KG", IsAtiva = true, Multiplo = 1 };
            var conta = new ContaContabilEntity { Nome = "SEMENTES", CodigoReduzido = 3302, Grau = 5 };
            Grava(empresa, fornecedor, ano, unidade, conta);
            // The item and depot need the unit's and the company's ids, which exist only after the
            // batch above is written.
            var semente = new ItemDeEstoqueEntity { Nome = "SEMENTE DE SOJA", Ativo = true, IdTipo = 1, IdUnidade = unidade.Id };
            var deposito = new LocalDeArmazenagemEntity { Nome = "DEPÓSITO DE SEMENTES", Ativo = true, IdEmpresa = empresa.Id };
            Grava(semente, deposito);
            // The new company must be visible to the service, so the cached company list is
            // dropped.
            DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeIntegracaoFixture.Banco).Empresas = null;
            // Traced values: 4 sacks at 200 gives 800, which equals ValorTotalDosProdutos,
            // ValorLiquido and the one debit to the account.
            var nota = new Nota
            {
                IdEmpresa = empresa.Id, IdFornecedor = fornecedor.Id, IdAnoAgricola = ano.Id, IdTipoDeEntrada = 1, NumeroNotaFiscal = 7788, SerieNotaFiscal = "2",
                DataDeEmissao = new DateTime(2043, 9, 1), DataDeEntrada = new DateTime(2043, 9, 2), ValorTotalDosProdutos = 800m, ValorLiquido = 800m,
                Itens = new List<Nota.ItemDTO>
                {
                    new Nota.ItemDTO
                    {
                        Destino = "Estoque", IdLocalDeArmazenagem = deposito.Id,
                        ProdutoOuServico = new Nota.ProdutoOuServicoDTO { IdItemDeEstoque = semente.Id, IdUnidade = unidade.Id, Quantidade = 4, ValorUnitario = 200, ValorLiquido = 800 },
                        Debitos = new List<Nota.PartidaDTO> { new Nota.PartidaDTO { Valor = 800m, IdContaContabil = conta.Id } }
                    }
                }
            };
            // The body is serialised by hand and sent as text/plain. The lambda reads `nota` on
            // each call, so the changes made below reach the second request. The reply is the
            // ApiResponseDTO envelope in Item2.
            Func<ApiResponseDTO> envia = () => JsonConvert.DeserializeObject<ApiResponseDTO>(Chama("/NotasFiscaisDeEntrada/SalvaNota/" + Token, JsonConvert.SerializeObject(nota), "text/plain").Item2);

            // The failure message is passed to Assert.True so a refusal shows the service's
            // reason.
            var salva = envia();
            Assert.True(salva.IsSucesso, salva.Mensagem);
            // Dados carries a second JSON document, an IdentificadorDTO, so it is deserialised
            // separately.
            int id = JsonConvert.DeserializeObject<IdentificadorDTO>(salva.Dados).Id;
            // Exactly one note numbered 7788 must exist; Single throws on none or several.
            var lida = Le(db => db.GetTable<NotaFiscalDeFornecedorEntity>().Where(n => n.NumeroNotaFiscal == 7788).ToList().Single());
            Assert.Equal((id, empresa.Id, fornecedor.Id, 800m), (lida.Id, lida.IdEmpresa, lida.IdFornecedor, lida.ValorLiquido));
            // The audit row is tied to the note by screen name and IdOrigem; the user name checks
            // that the save ran as the integration user.
            var auditoria = Le(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == "NOTAS FISCAIS DE FORNECEDORES" && t.IdOrigem == id).ToList().Single());
            Assert.Equal(("INCLUSÃO", "INTEGRAÇÃO"), (auditoria.Acao, auditoria.NomeDoUsuario));

            // A new number lets the refused note be counted apart from the saved one.
            nota.NumeroNotaFiscal = 7789;
            nota.Itens = null;
            var recusada = envia();
            Assert.Equal((false, "Nenhum produto/serviço informado!"), (recusada.IsSucesso, recusada.Mensagem));
            // Zero rows under the new number shows the refusal saved nothing.
            Assert.Equal(0, Le(db => db.GetTable<NotaFiscalDeFornecedorEntity>().Count(n => n.NumeroNotaFiscal == 7789)));
        }

        /// <summary>
        /// A withdrawal of 4 gloves at the average cost of 5: the stock issue, its entry on the cost
        /// centre against the group's stock account, the audit under the integration user. Every
        /// fault of an incomplete request is listed; a group without an expense account undoes all.
        /// </summary>
        [Fact]
        public void retirada_baixa_a_ficha_ao_custo_medio_e_contabiliza_no_centro_de_custo()
        {
            // The expense account demands a cost centre, so the withdrawal must carry one to be
            // booked.
            var ano = new AnoAgricolaEntity { AnoFormatado = "2024/2025", DataInicial = new DateTime(2024, 7, 1), DataFinal = new DateTime(2025, 6, 30) };
            var despesa = new ContaContabilEntity { Nome = "MATERIAIS DE CONSUMO", CodigoReduzido = 3201, Grau = 5, ExigeCentroDeCustos = true };
            var estoque = new ContaContabilEntity { Nome = "ESTOQUE DE MATERIAIS", CodigoReduzido = 1105, Grau = 5 };
            var local = new LocalDeArmazenagemEntity { Nome = "DEPÓSITO", Ativo = true, IdEmpresa = 1 };
            // This centre's IdUnidade of 4 reappears below as the business unit on the debit
            // entry.
            var centro = new CentroDeCustoEntity { Nome = "OFICINA", Ativo = true, IdUnidade = 4 };
            var unidade = new UnidadeDeMedidaEntity { Abreviatura = "UN", Nome = "UNIDADE", IsAtiva = true, Multiplo = 1 };
            Grava(ano, despesa, estoque, local, centro, unidade);
            // One group has both a stock account and an expense account; the other lacks the
            // expense account, to make the refusal happen.
            var grupo = new GrupoDeEstoqueEntity { Nome = "MATERIAIS", IdContaContabil = estoque.Id, IdCustoDespesa = despesa.Id };
            var semDespesa = new GrupoDeEstoqueEntity { Nome = "SEM DESPESA", IdContaContabil = estoque.Id };
            Grava(grupo, semDespesa);
            var luva = new ItemDeEstoqueEntity { Nome = "LUVA", Ativo = true, IdTipo = 1, IdUnidade = unidade.Id, IdGrupoDeEstoque = grupo.Id };
            var bota = new ItemDeEstoqueEntity { Nome = "BOTA", Ativo = true, IdTipo = 1, IdUnidade = unidade.Id, IdGrupoDeEstoque = semDespesa.Id };
            Grava(luva, bota);
            // Each item gets an opening entry of 10 units worth 50, with the average cost set to
            // 5, which is 50 / 10.
            Func<ItemDeEstoqueEntity, MovimentoDeEstoque> entrada = item =>
            {
                var movimento = Movimento(item.Id, local.Id, "ENTRADA", 10m, 50m, new DateTime(2025, 1, 2));
                movimento.CustoMedio = 5m;
                return movimento;
            };
            Grava(entrada(luva), entrada(bota));
            // Dates go as dd/MM/yyyy strings. A cost centre is sent only with the real depot; any
            // other depot gets 0, which the incomplete request relies on.
            Func<string, int, int, int?, decimal, RetiradaDeMaterialIntegracaoResponseDTO> retira = (data, idLocal, idItem, idLote, quantidade) =>
                Json<RetiradaDeMaterialIntegracaoResponseDTO>("/RetiradasDeMateriais/SalvaRetirada/" + Token, new
                {
                    Data = data, IdLocalDeArmazenagem = idLocal, IdCentroDeCusto = idLocal == local.Id ? centro.Id : 0, NumeroDoDocumento = "RM-1",
                    Itens = new[] { new { IdItemDeEstoque = idItem, IdLote = idLote, Quantidade = quantidade } }
                });

            // Each argument is wrong in its own way: 31/02 is no date, depot 999 does not exist,
            // so the cost centre is 0, lot 0 rather than null, and quantity 0.
            var incompleta = retira("31/02/2025", 999, luva.Id, 0, 0);
            Assert.False(incompleta.IsSucesso);
            // All five faults come back, in this order, with item faults prefixed by the item's
            // position, so validation does not stop at the first fault.
            Assert.Equal(new[] { "Data inválida!", "Local de armazenagem não encontrado!", "Centro de custo não informado!", "Item 1: Lote inválido!", "Item 1: Quantidade inválida!" }, incompleta.Erros);

            // Traced values: 4 gloves at average cost 5 gives an issue valued at 20.
            var feita = retira("10/01/2025", local.Id, luva.Id, null, 4);
            Assert.True(feita.IsSucesso, string.Join(" ", feita.Erros ?? new List<string>()));
            var saida = Le(db => db.GetTable<MovimentoDeEstoque>().Where(m => m.IdItem == luva.Id && m.Natureza == "SAIDA").ToList().Single());
            // The reply lists the id of the single movement it created, which must be the SAIDA
            // row just read.
            Assert.Equal((saida.Id, 4m, 20m, "RM-1", "Integração"), (feita.IdsMovimentos.Single(), saida.Quantidade, saida.Valor, saida.NumeroDocumento, saida.Origem));
            // The accounting entry points at the stock movement through Origem and IdOrigem; its
            // history text and crop year are checked next.
            var lancamento = Le(db => db.GetTable<LancamentoContabilEntity>().Where(l => l.Origem == "MovimentoDeEstoque" && l.IdOrigem == saida.Id).ToList().Single());
            Assert.Equal(("RETIRADA DE 4 UN DE LUVA VIA INTEGRAÇÃO", ano.Id), (lancamento.Historico, lancamento.IdAnoAgricola));
            var partidas = Le(db => db.GetTable<PartidaContabil>().Where(p => p.IdLancamento == lancamento.Id).ToList());
            // Sorting on ValorCredito.HasValue puts the debit (false) before the credit (true).
            // The debit goes to the expense account with centre and unit 4; the credit of the same
            // 20 goes to the group's stock account, with no centre.
            Assert.Equal(new[] { (despesa.Id, (int?)centro.Id, (int?)4, (decimal?)20m, (decimal?)null), (estoque.Id, null, null, null, 20m) },
                         partidas.OrderBy(p => p.ValorCredito.HasValue).Select(p => (p.IdContaContabil, p.IdCentroDeCusto, p.IdUnidadeDeNegocio, p.ValorDebito, p.ValorCredito)).ToArray());
            var auditoria = Le(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == "LANÇAMENTOS CONTÁBEIS" && t.IdOrigem == lancamento.Id).ToList().Single());
            Assert.Equal(("INCLUSÃO", "INTEGRAÇÃO"), (auditoria.Acao, auditoria.NomeDoUsuario));

            // The boot's group has no expense account; the message names the item's id.
            var recusada = retira("10/01/2025", local.Id, bota.Id, null, 1);
            Assert.Equal(new[] { $"Grupo de estoque do item {bota.Id} não possui ID de custo/despesa!" }, recusada.Erros);
            // Only the opening entry remains for the boot, so nothing of the refused withdrawal is
            // kept.
            Assert.Equal(1, Le(db => db.GetTable<MovimentoDeEstoque>().Count(m => m.IdItem == bota.Id)));
        }

        /// <summary>
        /// A buyer's pre-approved order of 500 in two instalments, sent as JSON: saved, approved by the
        /// buyer and audited, one payable forecast per instalment; its instalments sent again as three
        /// replace the forecasts. Refused, with every fault listed: a wrong password (the attempt
        /// audited), orders and instalments that do not agree.
        /// </summary>
        [Fact]
        public void ordem_salva_com_previsoes_e_parcelas_substituidas_e_cada_falta_relatada()
        {
            // The inactive company and the customer-only record exist to be rejected in the faulty
            // order below.
            var empresa = new EmpresaEntity { Nome = "AGRO COMPRAS", RazaoSocial = "AGRO COMPRAS LTDA", Ativa = true };
            var inativa = new EmpresaEntity { Nome = "VELHA", RazaoSocial = "VELHA LTDA", Ativa = false };
            var fornecedor = new ClienteFornecedorEntity { Nome = "ADUBOS DO CERRADO", IsFornecedor = true, Ativo = true };
            var cliente = new ClienteFornecedorEntity { Nome = "SÓ CLIENTE", Ativo = true };
            var unidade = new UnidadeDeMedidaEntity { Abreviatura = "T", Nome = "TONELADA", IsAtiva = true, Multiplo = 1 };
            var perfil = new PerfilEntity { Nome = "COMPRAS INTEGRADAS" };
            // The maximum of 3 instalments is what the faulty order with 4 instalments and the
            // replacement with 3 are measured against.
            Grava(empresa, inativa, fornecedor, cliente, unidade, perfil, new ParametroDeSistemaEntity { Nome = "NUMERO_MAXIMO_DE_PARCELAS", Valor = "3" });
            // The buyer is written after the profile, since it needs the profile's id. The
            // password's case matters to the refused login below.
            var comprador = new UsuarioEntity { Nome = "COMPRADOR", Senha = "S3nha", IdPerfil = perfil.Id, Ativo = true };
            var adubo = new ItemDeEstoqueEntity { Nome = "ADUBO 20-00-20", Ativo = true, IdTipo = 1, IdUnidade = unidade.Id, IdGrupoDeEstoque = 1 };
            Grava(comprador, adubo, new PermissaoPorFuncionalidadeEntity { IdPerfil = perfil.Id, IdElementoDeInterface = 1206 },
                  new PermissaoPorFuncionalidadeEntity { IdPerfil = perfil.Id, IdElementoDeInterface = 1357 }, new PermissaoPorFuncionalidadeEntity { IdPerfil = perfil.Id, IdElementoDeInterface = 1358 });
            // The buyer may act only for the active company.
            Grava(new PermissaoDeAcessoAEmpresaEntity { IdUsuario = comprador.Id, IdEmpresa = empresa.Id });
            // New companies and a new parameter were written, so both cached lists are dropped.
            var cache = DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeIntegracaoFixture.Banco);
            cache.Empresas = null;
            cache.ParametrosDeSistema = null;
            // Dates are counted from today, so the checks against today give the same result on
            // any day the test runs.
            Func<int, string> dia = dias => DateTime.Today.AddDays(dias).ToString("dd/MM/yyyy");
            // The gross value is 250 × quantity, but the net value is passed on its own, so an
            // item can be made to disagree.
            Func<decimal, decimal, Ordem.ItemDTO> item = (quantidade, liquido) => new Ordem.ItemDTO
            {
                IdItemDeEstoque = adubo.Id, IdUnidadeDeMedida = unidade.Id, Quantidade = quantidade, PrecoUnitario = 250m, ValorBruto = 250m * quantidade, ValorDoDesconto = 0m,
                ValorRateioDesconto = 0m, ValorLiquido = liquido, Destino = "Estoque"
            };
            // A factory hands out a fresh order on each call, so mutating one request never alters
            // the next. Traced values: 2 × 250 = 500 gross and net, instalments 200 + 300 = 500.
            Func<Ordem> ordem = () => new Ordem
            {
                Usuario = new Ordem.UsuarioDTO { Nome = "COMPRADOR", Senha = "S3nha" }, Data = dia(0), TipoDeOrdem = "Compra", Titulo = "ADUBO DA SAFRA", IdEmpresa = empresa.Id,
                IdFornecedor = fornecedor.Id, CondicaoDePagamento = "30/60", FormaDePagamento = "Boleto", ValorBruto = 500m, ValorDoDesconto = 0m, ValorLiquido = 500m,
                IsPreAprovada = true, IsGerarPrevisoesDeContasAPagar = true, Itens = new List<Ordem.ItemDTO> { item(2, 500m) },
                Parcelas = new List<Ordem.ParcelaDTO> { new Ordem.ParcelaDTO { NumeroParcela = 1, DataVencimento = dia(30), Valor = 200m }, new Ordem.ParcelaDTO { NumeroParcela = 2, DataVencimento = dia(60), Valor = 300m } }
            };
            Func<Ordem, OrdemDeCompraIntegracaoResponseDTO> envia = pedido => Json<OrdemDeCompraIntegracaoResponseDTO>("/OrdensDeCompras/SalvaOrdem/" + Token, pedido);

            var intruso = ordem();
            // The password differs from the stored one only in letter case, and this is still
            // refused.
            intruso.Usuario.Senha = "s3nha";
            Assert.Equal(new[] { "Acesso negado!" }, envia(intruso).Erros);
            // The failed login is audited under the LOGIN screen; the latest such row carries the
            // reason.
            Assert.Equal("Acesso negado. Nome e/ou senha incorretos!", Le(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == "LOGIN").ToList().Last().Parametros));
            // Items without a stock code are refused while the parameter does not allow them.
            var semCodigo = ordem();
            semCodigo.Itens[0].IdItemDeEstoque = null;
            Assert.Equal(new[] { "Código do item de estoque não informado para o item 1!" }, envia(semCodigo).Erros);
            // Once the parameter allows items without a code, the same request passes that check
            // and fails on the next one, the missing product name.
            Grava(new ParametroDeSistemaEntity { Nome = "PERMITIR_ORDENS_DE_COMPRA_SEM_CODIGO_ITEM", Valor = "S" });
            cache.ParametrosDeSistema = null;
            Assert.Equal(new[] { "Nome do produto não informado para o item 1!" }, envia(semCodigo).Erros);
            // Traced values: items now sum to 500 + 250 = 750 gross against the order's 500. Item
            // 2's net of 4 disagrees with its 250. The instalments are four, over the maximum of
            // 3. They total 200 + 300 + 0 + 1 = 501. Their due dates run +30, +60, then -1, and
            // "x" counts as no due date.
            var errada = ordem();
            errada.Data = dia(1);
            errada.TipoDeOrdem = "Doação";
            errada.IdEmpresa = inativa.Id;
            errada.IdFornecedor = cliente.Id;
            errada.Itens[0].Destino = "Consumo";
            errada.Itens.Add(item(1, 4m));
            errada.ValorLiquido = 750m;
            errada.EnderecoDeEntrega = new Ordem.EnderecoDTO { Estado = "RGS", Cep = "123" };
            errada.Parcelas.Add(new Ordem.ParcelaDTO { NumeroParcela = 3, DataVencimento = dia(-1), Valor = 0m });
            errada.Parcelas.Add(new Ordem.ParcelaDTO { NumeroParcela = 4, DataVencimento = "x", Valor = 1m });
            // Every fault is reported in one reply, in this order: header, delivery address,
            // items, then instalments.
            Assert.Equal(new[]
            {
                "Data não pode ser posterior a hoje!", "Tipo de ordem inválido!", "Empresa inativa!", "Cadastro não identificado como fornecedor!",
                "Valor bruto da ordem de compra não confere com a soma dos itens!", "Estado do endereço de entrega deve ter 2 caracteres!", "CEP do endereço de entrega não é válido!",
                "Destino inválido para o item 1!", "Destino incompatível com o tipo de ordem para o item 2!", "Valor líquido do item 2 não confere com o valor bruto e os descontos!",
                "O número máximo de parcelas é 3!", "Valor não informado para a parcela 3!", "Parcela 3 já está vencida!", "Vencimento da parcela 4 não informado!",
                "Os vencimentos das parcelas estão fora da ordem cronológica!", "O valor total das parcelas difere do valor da ordem!"
            }, envia(errada).Erros);
            errada = ordem();
            // With no instalments at all, this single error is the whole reply.
            errada.Parcelas = null;
            Assert.Equal(new[] { "Parcelas não informadas!" }, envia(errada).Erros);
            // A unit that is not the stock item's own, nor shares its base unit, is refused.
            var saco = new UnidadeDeMedidaEntity { Abreviatura = "SC", Nome = "SACO", IsAtiva = true, Multiplo = 1 };
            Grava(saco);
            errada = ordem();
            errada.Itens[0].IdUnidadeDeMedida = saco.Id;
            Assert.Equal(new[] { "Unidade de medida incompatível para o item 1!" }, envia(errada).Erros);
            // None of the refused requests left an order behind for either record.
            Assert.Empty(Le(db => db.GetTable<OrdemDeCompraEntity>().Where(o => o.IdFornecedor == fornecedor.Id || o.IdFornecedor == cliente.Id).ToList()));

            var resposta = envia(ordem());
            Assert.True(resposta.IsSucesso, string.Join(" ", resposta.Erros ?? new List<string>()));
            // The pre-approved order records the sending buyer as its approver.
            var salva = Le(db => db.GetTable<OrdemDeCompraEntity>().Cast<OrdemDeCompraEntity>().Single(o => o.Id == resposta.IdOrdem));
            Assert.Equal((fornecedor.Id, (int?)comprador.Id), (salva.IdFornecedor, salva.IdUsuarioAprovador));
            // The forecasts are read in due-date order, so their values line up with the
            // instalments.
            Func<decimal[]> previsoes = () => Le(db => db.GetTable<ContaAPagar>().Where(c => c.Origem == "OrdemDeCompra" && c.IdOrigem == salva.Id).OrderBy(c => c.DataVencimento).Select(c => c.ValorPrincipal).ToArray());
            Assert.Equal(new[] { 200m, 300m }, previsoes());
            // Actions are sorted before comparing, so the order in which approval and inclusion
            // were audited does not matter.
            Assert.Equal(new[] { "APROVAÇÃO", "INCLUSÃO" }, Le(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == "ORDENS DE COMPRAS" && t.IdOrigem == salva.Id).Select(t => t.Acao).OrderBy(a => a).ToArray()));

            // Instalments are numbered from 1 and fall due at 30, 60, 90… days from today.
            Func<decimal[], ParcelasDeOrdemDeCompraIntegracaoResponseDTO> parcelas = valores => Json<ParcelasDeOrdemDeCompraIntegracaoResponseDTO>("/OrdensDeCompras/SalvaParcelas/" + Token,
                new ParcelasDeOrdemDeCompraIntegracaoRequestDTO
                {
                    IdOrdem = salva.Id, Usuario = new ParcelasDeOrdemDeCompraIntegracaoRequestDTO.UsuarioDTO { Nome = "COMPRADOR", Senha = "S3nha" },
                    Parcelas = valores.Select((v, n) => new ParcelasDeOrdemDeCompraIntegracaoRequestDTO.ParcelaDTO { NumeroParcela = n + 1, DataVencimento = dia(30 * (n + 1)), Valor = v }).ToList()
                });
            // Traced values: 100 + 150 + 250 = 500, matching the order, and three instalments are
            // within the maximum.
            var trocadas = parcelas(new[] { 100m, 150m, 250m });
            Assert.True(trocadas.IsSucesso, string.Join(" ", trocadas.Erros ?? new List<string>()));
            Assert.Equal(new[] { 100m, 150m, 250m }, previsoes());
            // 100 + 150 = 250 differs from 500, so the request is refused, and the three forecasts
            // stay as they were.
            Assert.Equal(new[] { "O valor total das parcelas difere do valor da ordem!" }, parcelas(new[] { 100m, 150m }).Erros);
            Assert.Equal(3, previsoes().Length);
        }

        /// <summary>
        /// A token no database holds is refused by every kind of job, each in its own way; so are an
        /// unknown session and an invoice body that is no JSON (in the envelope).
        /// </summary>
        [Fact]
        public void Token_desconhecido_recusado_em_cada_tipo_de_resposta()
        {
            // "OUTRO" stands for a token no database holds; the same token is sent to each kind of
            // endpoint below.
            var envelope = Json<ApiResponseDTO>("/PerfisDeUsuarios/OUTRO");
            Assert.Equal((false, "Token inválido!"), (envelope.IsSucesso, envelope.Mensagem));
            // This endpoint refuses with a non-OK status rather than a message.
            Assert.NotEqual(HttpStatusCode.OK, Chama("/Culturas/OUTRO").Item1);
            // This endpoint answers 200 with the refusal as the whole body.
            Assert.Equal((HttpStatusCode.OK, "Token inválido!"), Chama("/SumarioFolhasDeServicos/OUTRO"));
            Assert.Equal(new[] { "Token inválido!" }, Json<RetiradaDeMaterialIntegracaoResponseDTO>("/RetiradasDeMateriais/SalvaRetirada/OUTRO", new { Data = "10/01/2025" }).Erros);
            Assert.Equal(new[] { "Token inválido!" }, Json<OrdemDeCompraIntegracaoResponseDTO>("/OrdensDeCompras/SalvaOrdem/OUTRO", new { IdOrdem = 0 }).Erros);
            Assert.Equal(new[] { "Token inválido!" }, Json<ParcelasDeOrdemDeCompraIntegracaoResponseDTO>("/OrdensDeCompras/SalvaParcelas/OUTRO", new { IdOrdem = 1 }).Erros);
            // The token is rejected before the body is used, so the empty JSON object never needs
            // to be valid.
            var nota = JsonConvert.DeserializeObject<ApiResponseDTO>(Chama("/NotasFiscaisDeEntrada/SalvaNota/OUTRO", "{}", "text/plain").Item2);
            Assert.Equal((false, "Token inválido!"), (nota.IsSucesso, nota.Mensagem));

            Assert.NotEqual(HttpStatusCode.OK, Chama("/OrigensDeIntegracao/sessao-que-nao-existe").Item1);
            // The body is cut off mid-array. The reply still comes in the envelope, with the
            // parser's own message in Mensagem.
            var malFormada = JsonConvert.DeserializeObject<ApiResponseDTO>(Chama("/NotasFiscaisDeEntrada/SalvaNota/" + Token, "{\"IdNota\": 0, \"Itens\": [", "text/plain").Item2);
            Assert.False(malFormada.IsSucesso);
            Assert.StartsWith("Unexpected end", malFormada.Mensagem);
        }
    }
}
