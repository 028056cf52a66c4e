/*
 * Integration tests that run against a test database and a local SEFAZ folder. A fixture shared by
 * the collection prepares the database, that folder and an administrator session once. Both test
 * classes run their work through naUnidade, which opens a unit of work, starts a transaction and
 * commits when the work returns. cadastros seeds the records a note needs, and nota builds a
 * one-item outgoing note from them. One test drives that note through XML, signing, transmission,
 * query, printing, correction and cancellation; the other checks the return-balance rule against a
 * saved supplier note.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using Domain.Vendas;
using VeldeVik.localServices;
using Xunit;

namespace Tests.VendasAPI
{
    /// <summary>
    /// Recreates the database TESTE_VENDAS_API once per run; the collection runs alone. SEFAZ's
    /// stand-in keeps its base in a folder of its own for the run.
    /// </summary>
    public class BancoVendasAPIFixture
    {
        public const string Banco = "TESTE_VENDAS_API";
        public readonly string Sessao;

        public BancoVendasAPIFixture()
        {
            // Sets the working directory to the test binaries' folder, so relative paths resolve
            // there whichever runner starts the tests.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Deletes every file in BancosDeTeste whose name starts with the database name before
            // CheckSchemas runs, so no file from an earlier run is left behind.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            // Each run gets a new GUID-named folder under the temp path, which no earlier run can
            // have used.
            Environment.SetEnvironmentVariable("SEFAZ_STANDIN", Path.Combine(Path.GetTempPath(), "SefazStandIn-" + Guid.NewGuid().ToString("N")));
            AppDataContext.CheckSchemas();
            // The administrator the schema seeds in a fresh database.
            var administrador = new Domain.Administracao.UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            // The session is opened for the seeded administrator, with Id 1 and profile 1, against
            // the test database.
            Sessao = SessionController.CreateSession(Banco, administrador, new DataTransfer.DTO.CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" }).SessionId;
        }
    }

    /// <summary>
    /// xUnit builds BancoVendasAPIFixture once for every class marked with this collection. With
    /// parallelization disabled, those classes do not run alongside other collections, so they
    /// never touch the shared database at the same time.
    /// </summary>
    [CollectionDefinition("VendasAPI", DisableParallelization = true)]
    public class VendasAPICollection : ICollectionFixture<BancoVendasAPIFixture>
    {
    }

    /// <summary>
    /// The NF-e of an outgoing note as VendasAPIService emits it through NFeService, on the
    /// stand-ins of the TecnoSpeed component and of SEFAZ: the XML built from the note, signed
    /// with the issuer's certificate, authorised or rejected, cancelled, corrected, printed.
    /// </summary>
    [Collection("VendasAPI")]
    public class NFeEmissaoTests
    {
        /// <summary>
        /// Runs the work in one transaction and returns its result. The commit happens only if the
        /// work returns without throwing. FinalizeWork runs in every case, so the next call can
        /// start a fresh unit.
        /// </summary>
        internal static T naUnidade<T>(Func<Repositorio, T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoVendasAPIFixture.Banco);
                WorkingUnit.StartTransaction();
                var resultado = trabalho(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>The issuer (MT, CNPJ of the test certificate), its registration, a client in GO and a product.</summary>
        internal static (int IdEmpresa, int IdInscricao, int IdCliente, int IdItem, int IdUnidade, int IdNatureza) cadastros(Repositorio r)
        {
            // Both tests call cadastros on the same database. The states are inserted with fixed
            // Ids and raw SQL only when the table is empty, so the second call does not insert
            // them again.
            if (!r.Db.GetTable<UnidadeDaFederacaoEntity>().Any())
            {
                r.Db.ExecuteCommand("INSERT INTO UnidadeDaFederacao (Id, Sigla, Nome) VALUES (51, 'MT', 'MATO GROSSO')");
                r.Db.ExecuteCommand("INSERT INTO UnidadeDaFederacao (Id, Sigla, Nome) VALUES (52, 'GO', 'GOIAS')");
            }
            var cuiaba = new MunicipioEntity { Nome = "CUIABA", IdEstado = 51, CodigoIBGE = "5103403" };
            var rioVerde = new MunicipioEntity { Nome = "RIO VERDE", IdEstado = 52, CodigoIBGE = "5218805" };
            var brasil = new PaisEntity { Nome = "BRASIL", CodigoISO = "BR", CodigoRFB = "1058" };
            r.Db.GetTable<MunicipioEntity>().InsertAllOnSubmit(new[] { cuiaba, rioVerde });
            r.Db.GetTable<PaisEntity>().InsertOnSubmit(brasil);
            var empresa = new EmpresaEntity { Nome = "AGRO TESTE", RazaoSocial = "AGRO TESTE LTDA", CnpjCpf = "11.222.333/0001-81", Ativa = true, CodigoRegimeTributario = 3 };
            r.Db.GetTable<EmpresaEntity>().InsertOnSubmit(empresa);
            var cliente = new ClienteFornecedorEntity { Nome = "CEREALISTA GOIANA", Cnpj = "44555666000199", Ativo = true };
            r.Db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(cliente);
            var unidade = new UnidadeDeMedidaEntity { Abreviatura = "KG", Nome = "QUILOGRAMA", IsAtiva = true, Multiplo = 1 };
            r.Db.GetTable<UnidadeDeMedidaEntity>().InsertOnSubmit(unidade);
            var natureza = new NaturezaDeOperacaoEntity { Descricao = "VENDA DE PRODUCAO", IsAtiva = true };
            r.Db.GetTable<NaturezaDeOperacaoEntity>().InsertOnSubmit(natureza);
            // This first submit fills in the generated Ids of the company, town, client, country,
            // unit and nature, which the registration, address and item below refer to.
            r.SubmitChanges();
            var inscricao = new InscricaoEstadualEntity
            {
                IdEmpresa = empresa.Id, Nome = "SEDE", Numero = "13.123.456-7", Ativa = true, IsEmissaoDeNFeHabilitada = true,
                AmbienteNFe = "Homologação", ModoNFe = "Normal", Logradouro = "AV. DAS TORRES", NumeroDoEndereco = "100",
                Bairro = "CENTRO", Cep = "78000-000", IdMunicipio = cuiaba.Id
            };
            r.Db.GetTable<InscricaoEstadualEntity>().InsertOnSubmit(inscricao);
            r.Db.GetTable<EnderecoDeClienteFornecedorEntity>().InsertOnSubmit(new EnderecoDeClienteFornecedorEntity
            {
                IdClienteFornecedor = cliente.Id, InscricaoEstadual = "10.987.654-3", Logradouro = "RUA DOS SILOS", Numero = "5",
                Bairro = "DISTRITO INDUSTRIAL", Cep = "75900000", IdMunicipio = rioVerde.Id, IdPais = brasil.Id
            });
            var item = new ItemDeEstoqueEntity { Nome = "SOJA EM GRAOS", Ativo = true, IdUnidade = unidade.Id, IdUnidadeTributavel = unidade.Id, CodigoNcm = "12019000", OrigemMercadoria = "0" };
            r.Db.GetTable<ItemDeEstoqueEntity>().InsertOnSubmit(item);
            // The second submit fills in inscricao.Id and item.Id before the tuple is returned.
            r.SubmitChanges();
            return (empresa.Id, inscricao.Id, cliente.Id, item.Id, unidade.Id, natureza.Id);
        }

        /// <summary>
        /// Builds an unsaved note with one item. Every value field is quantity times price, so 1000
        /// × 2.5 gives 2500 on both the note and the item. The emission date is one minute before
        /// the exit date.
        /// </summary>
        internal static NotaFiscalDeSaidaBO nota(Repositorio r, (int IdEmpresa, int IdInscricao, int IdCliente, int IdItem, int IdUnidade, int IdNatureza) c, decimal quantidade, decimal preco)
        {
            var nota = new NotaFiscalDeSaidaBO
            {
                Repositorio = r, IdEmpresa = c.IdEmpresa, IdInscricaoEstadual = c.IdInscricao, IdCliente = c.IdCliente, IdNaturezaDeOperacao = c.IdNatureza,
                NumeroNotaFiscal = "1", SerieNotaFiscal = "1", DataDeEmissao = DateTime.Now.AddMinutes(-1), DataDeSaida = DateTime.Now,
                TipoDeNotaFiscal = 1, Finalidade = 1, IsConsumidorFinal = 0, ModalidadeFrete = 9, ValorLiquido = quantidade * preco
            };
            nota.AdicionaItem(new NotaFiscalDeSaidaBO.Item
            {
                IdItem = c.IdItem, IdUnidadeDeMedida = c.IdUnidade, CfopSaida = 6101, Especificacoes = "SOJA EM GRAOS", Quantidade = quantidade,
                ValorUnitario = preco, ValorTotal = quantidade * preco, ValorLiquido = quantidade * preco, CstIcms = "41", CstPis = "08", CstCofins = "08"
            });
            return nota;
        }

        [Fact]
        public void NFeMontadaAssinadaAutorizadaCanceladaECorrigida()
        {
            var pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendasAPI", "emitente.pfx");
            naUnidade(r =>
            {
                var c = cadastros(r);
                var nota1 = nota(r, c, 1000m, 2.5m);
                var nfe = new NFeService(r);
                nfe.InicializaComponente(nota1.Empresa, nota1.InscricaoEstadual);
                nfe.CarregaNota(nota1, null);
                // The XML is built from the loaded note before any certificate is set, because
                // signing takes this XML as its input.
                var xml = nfe.GeraXml();
                // The key is worked out from the identification: MT (51), the issuer's CNPJ, model 55, series 1, number 1.
                var chave = xml.Substring(xml.IndexOf("Id=\"NFe") + 7, 44);
                // The CNPJ is stored as 11.222.333/0001-81, but only its 14 digits appear in the
                // key.
                Assert.StartsWith("51" + DateTime.Now.ToString("yyMM") + "11222333000181" + "55" + "001" + "000000001", chave);
                Assert.Contains("<xNome>NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL</xNome>", xml);
                // 1000 kg at 2.5 each gives 2500, written with two decimals.
                Assert.Contains("<vProd>2500.00</vProd>", xml);

                nfe.UsaCertificadoDoEmitente(pfx, "teste");
                var assinado = nfe.AssinaNFe(xml);
                // Changed after signing: SEFAZ refuses it and keeps no protocol.
                var adulterado = nfe.TransmiteNFe(assinado.Replace("<qCom>1000</qCom>", "<qCom>900</qCom>"));
                Assert.Equal("104", adulterado.cStat);
                Assert.Equal("297", ((Infra.NFe.Types.RetEnviNFe.TProtNFe)adulterado.Item).infProt.cStat);

                // The unaltered signed XML is sent only after the tampered one. The tampered send
                // left no authorisation behind, so this send is the one that gets a protocol for
                // the key.
                var retorno = nfe.TransmiteNFe(assinado);
                var protocolo = ((Infra.NFe.Types.RetEnviNFe.TProtNFe)retorno.Item).infProt;
                Assert.Equal("100", protocolo.cStat);
                Assert.Equal(chave, protocolo.chNFe);
                // Sent again: the same key is already authorised.
                Assert.Equal("204", ((Infra.NFe.Types.RetEnviNFe.TProtNFe)nfe.TransmiteNFe(assinado).Item).infProt.cStat);

                var autorizado = nfe.ConsultaXml(chave);
                Assert.Contains(protocolo.nProt, autorizado);
                // ISO-8859-1 turns each byte into one character, so the PDF bytes can be searched
                // as text for the header and the protocol number.
                var danfe = Encoding.GetEncoding("ISO-8859-1").GetString(nfe.GeraDanfe(autorizado, null));
                Assert.StartsWith("%PDF", danfe);
                Assert.Contains(protocolo.nProt, danfe);

                // The correction is sent with sequence 1, and its PDF is built from the event XML
                // fetched back by key.
                var carta = nfe.EnviaCartaDeCorrecao(chave, "Peso liquido correto: 1000 kg de soja.", 1);
                Assert.Equal("135", carta.CodigoSituacao);
                Assert.StartsWith("%PDF", Encoding.ASCII.GetString(nfe.GeraCartaDeCorrecaoEmPdf(nfe.ConsultaXmlDeCartaDeCorrecao(chave))));

                // A cancellation needs the authorisation's protocol and a justification of 15 characters or more.
                Assert.Equal("222", nfe.CancelaNFe(chave, "999", "Venda desfeita pelo cliente.").retEvento[0].infEvento.cStat);
                Assert.Equal("225", nfe.CancelaNFe(chave, protocolo.nProt, "Desfeita").retEvento[0].infEvento.cStat);
                var cancelamento = nfe.CancelaNFe(chave, protocolo.nProt, "Venda desfeita pelo cliente.");
                Assert.Equal("128", cancelamento.cStat);
                Assert.Equal("135", cancelamento.retEvento[0].infEvento.cStat);
                // Repeating the same cancellation after it has succeeded must give a different
                // code from the first success.
                Assert.Equal("573", nfe.CancelaNFe(chave, protocolo.nProt, "Venda desfeita pelo cliente.").retEvento[0].infEvento.cStat);
                // naUnidade needs a result, and this test has nothing to return.
                return 0;
            });
        }
    }
}

namespace Tests.VendasAPI
{
    /// <summary>
    /// The return of a purchase (a note whose purpose is devolução naming the supplier's note):
    /// with the parameter DEVOLUCAO_COM_TRIBUTACAO_DA_NOTA_DE_ORIGEM on, what the returns of the
    /// supplier's note give back may not pass what it bought, item by item.
    /// </summary>
    [Collection("VendasAPI")]
    public class SaldoDeDevolucaoTests
    {
        [Fact]
        public void DevolucaoAcimaDoSaldoDaNotaDeOrigemERecusada()
        {
            // The work returns only the validation messages. The asserts run after naUnidade has
            // committed and finalized the unit.
            var mensagens = NFeEmissaoTests.naUnidade(r =>
            {
                var c = NFeEmissaoTests.cadastros(r);
                r.Db.ExecuteCommand("INSERT INTO ParametroDeSistema (Nome, Valor, Protegido) VALUES ('DEVOLUCAO_COM_TRIBUTACAO_DA_NOTA_DE_ORIGEM', 'S', 0)");
                // Clears the cached system parameters, so the parameter inserted just above is
                // read from the database rather than from the earlier cached list.
                DataAccess.Cache.CacheProvider.RecuperaCache(BancoVendasAPIFixture.Banco).ParametrosDeSistema = null;
                const string chave = "51260144555666000199550010000007771000007770";
                // The purchase uses the client as supplier and has the same key that the returns
                // reference. Its number, 777, is the one the expected message names.
                var compra = new NotaFiscalDeFornecedorEntity { IdEmpresa = c.IdEmpresa, IdFornecedor = c.IdCliente, ChaveDeAcesso = chave, NumeroNotaFiscal = 777, DataDeEmissao = DateTime.Today, DataDeEntrada = DateTime.Today, IdAnoAgricola = 1, IdTipoDeEntrada = 1 };
                r.Db.GetTable<NotaFiscalDeFornecedorEntity>().InsertOnSubmit(compra);
                r.SubmitChanges();
                r.Db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().InsertOnSubmit(new ItemDeNotaFiscalDeFornecedorEntity { IdNota = compra.Id, IdItem = c.IdItem, Especificacoes = "SOJA EM GRAOS", Quantidade = 100m, QuantidadeLiquida = 100m, Valor = 250m, ValorFinalLiquido = 250m });
                r.SubmitChanges();

                Func<decimal, NotaFiscalDeSaidaBO> devolucao = quantidade =>
                {
                    var nota = NFeEmissaoTests.nota(r, c, quantidade, 2.5m);
                    // Finalidade 4 and a referenced key set these notes apart from the plain sale
                    // built below, which keeps Finalidade 1 and references no note.
                    nota.Finalidade = 4;
                    nota.IdTipo = Constants.VO.TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura.Id;
                    nota.AdicionaNotaReferenciada(new NotaFiscalDeSaidaBO.NotaReferenciada { ChaveDeAcesso = chave });
                    return nota;
                };
                // Turns a validation failure into its message and a pass into an empty string, so
                // all four outcomes can be compared after the unit closes.
                Func<NotaFiscalDeSaidaBO, string> valida = nota =>
                {
                    try { new SaldoDeDevolucaoValidator(r).Valida(nota); return ""; }
                    catch (Exception e) { return e.Message; }
                };
                var anterior = devolucao(40m);
                // The first return is validated before it is saved, so its own 40 is not yet
                // counted against the 100 bought.
                var antes = valida(anterior);
                // Once saved and submitted, the 40 count as already returned for every later
                // validation: 100 − 40 leaves a balance of 60.
                r.NotasFiscaisDeSaida.Salva(anterior);
                r.SubmitChanges();
                // 40 returned already: 60 more still fit, 61 do not; a plain sale is not checked.
                var venda = NFeEmissaoTests.nota(r, c, 500m, 2.5m);
                return new[] { antes, valida(devolucao(60m)), valida(devolucao(61m)), valida(venda) };
            });
            Assert.Equal("", mensagens[0]);
            Assert.Equal("", mensagens[1]);
            // The message lists each item with what was bought, what was already returned, the
            // balance and what this note returns: 100, 40, 60 and 61.
            Assert.Equal("Quantidade devolvida maior que a da nota de compra 777:\nItem 1 - SOJA EM GRAOS: comprado 100, devolvido em outras notas 40, saldo 60, nesta nota 61", mensagens[2]);
            Assert.Equal("", mensagens[3]);
        }
    }
}
