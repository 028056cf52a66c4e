/*
 * Exercises the outgoing-note repository and reader against a test database whose files the
 * fixture deletes before the schema check. The collection runs serially because every test commits
 * to that one database. Each step runs in its own unit of work through naUnidade, so a read comes
 * from what earlier units committed, not from objects still in memory. The tests save notes with
 * items and instalments through salvaNota and read them back. They check the receivables the
 * instalments produce, and they check when a note may or may not be switched to the plain,
 * non-invoice type.
 */
using System;
using System.IO;
using System.Linq;
using Constants.VO;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using Domain.ContabilidadeGerencial;
using Domain.entity;
using Domain.Vendas;
using Xunit;

namespace Tests.NFRepo
{
    /// <summary>
    /// Recreates the database TESTE_NFREPO once per run; the collection runs alone.
    /// </summary>
    public class BancoNFRepoFixture
    {
        public BancoNFRepoFixture()
        {
            // The working directory is pointed at the test output folder, and leftover
            // TESTE_NFREPO files are deleted so the schema check starts without them.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_NFREPO*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// DisableParallelization keeps these tests from running alongside other collections that could
    /// touch the same database.
    /// </summary>
    [CollectionDefinition("NFRepo", DisableParallelization = true)]
    public class NFRepoCollection : ICollectionFixture<BancoNFRepoFixture>
    {
    }

    /// <summary>
    /// The outgoing notes as their repository keeps them: saved with items and instalments (the receivables) and read
    /// back; a note already received or billed is not turned into a plain note.
    /// </summary>
    [Collection("NFRepo")]
    public class NFRepoTests
    {
        private const string Banco = "TESTE_NFREPO";

        /// <summary>
        /// Starts a unit bound to the test database, opens a transaction, runs the work and
        /// commits. FinalizeWork sits in finally so the unit is released even when the work throws.
        /// In that case the commit is skipped and the exception reaches the test, which is how the
        /// Assert.Throws checks read the repository's messages.
        /// </summary>
        private static T naUnidade<T>(Func<Repositorio, T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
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

        /// <summary>
        /// Saves an invoice-type note with one item at 2 per unit and one instalment per value in
        /// parcelas, the first due a month after issue and the rest a month apart. It returns the
        /// id the note holds after submit. For example, quantidade 10 gives a total of 20, and
        /// parcelas 12 and 8 give instalments 1 and 2.
        /// </summary>
        private static int salvaNota(string numero, decimal quantidade, params decimal[] parcelas)
        {
            return naUnidade(r =>
            {
                var nota = new NotaFiscalDeSaidaBO
                {
                    IdEmpresa = 1, IdCliente = 7, IdAnoAgricola = 1, IdInscricaoEstadual = 3, IdTipo = TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura.Id,
                    NumeroNotaFiscal = numero, SerieNotaFiscal = "1", DataDeEmissao = new DateTime(2026, 5, 4), Observacoes = "Venda de soja"
                };
                nota.AdicionaItem(new NotaFiscalDeSaidaBO.Item
                {
                    IdItem = 5, Quantidade = quantidade, ValorUnitario = 2m, ValorTotal = 2m * quantidade, ValorLiquido = 2m * quantidade, CfopSaida = 5101,
                    CodificacaoDoCredito = new CodificacaoContabilBO { IdContaContabil = 40, IdCentroDeCusto = 8 }
                });
                for (int i = 0; i < parcelas.Length; i++)
                    nota.AdicionaDuplicata(new NotaFiscalDeSaidaBO.Duplicata { NumeroParcela = i + 1, DataVencimento = new DateTime(2026, 6, 4).AddMonths(i), ValorPrincipal = parcelas[i] });
                r.NotasFiscaisDeSaida.Salva(nota);
                r.SubmitChanges();
                return nota.Id;
            });
        }

        [Fact]
        public void NotaSalvaELida_ComItensEParcelas()
        {
            int idNota = salvaNota("101", 10m, 12m, 8m);

            var lida = naUnidade(r => r.NotasFiscaisDeSaida.Consulta(idNota));
            Assert.Equal("101", lida.NumeroNotaFiscal);
            var item = Assert.Single(lida.Itens);
            // The item comes back with the note's id and the values salvaNota gave: 10 units at 2
            // make 20. Only the credit coding was set, so the debit coding reads as null.
            Assert.Equal((idNota, 5, 10m, 20m, 5101), (item.IdNota, item.IdItem.Value, item.Quantidade, item.ValorTotal, (int)item.CfopSaida));
            Assert.Equal((40, 8), (item.CodificacaoDoCredito.IdContaContabil, item.CodificacaoDoCredito.IdCentroDeCusto.Value));
            Assert.Null(item.CodificacaoDoDebito);
            Assert.Equal(new[] { (1, 12m), (2, 8m) }, lida.Duplicatas.Select(d => (d.NumeroParcela, d.ValorPrincipal)).ToArray());
            // The instalments also exist as receivables with origin "NF Saída" and the note id.
            // Each one's document number is the note number and series, "101/1".
            var contas = naUnidade(r => r.Db.GetTable<ContaAReceber>().Where(c => c.Origem == "NF Saída" && c.IdOrigem == idNota).ToList());
            Assert.All(contas, c => Assert.Equal("101/1", c.NumeroDocumento));
            Assert.Equal(idNota, naUnidade(r => r.NotasFiscaisDeSaida.Lista(new[] { idNota })).Single().Id);

            // A note unknown to the database is not saved as a new one.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.NotasFiscaisDeSaida.Salva(new NotaFiscalDeSaidaBO { Id = idNota + 1000 }); return 0; }));
            Assert.Equal("Nota fiscal não encontrada!", erro.Message);
        }

        [Fact]
        public void NaoIncluirFatura_RecusadaComParcelaRecebidaOuNotaFaturada_SenaoExcluiAsParcelas()
        {
            int recebida = salvaNota("201", 1m, 2m);
            int faturada = salvaNota("202", 1m, 2m);
            int livre = salvaNota("203", 1m, 2m);
            // Prepares two of the three notes. One gets its receivable marked as received. The
            // other gets two billing items under the same bill, one of them carrying a contract.
            // The third stays untouched.
            naUnidade(r =>
            {
                r.Db.GetTable<ContaAReceber>().Single(c => c.Origem == "NF Saída" && c.IdOrigem == recebida).Situacao = Domain.Faturamento.ContaSituacao.Recebida.Codigo;
                r.Db.GetTable<ItemDeFaturaEntity>().InsertOnSubmit(new ItemDeFaturaEntity { IdFatura = 1, TipoDeOrigem = "NF DE SAÍDA", IdOrigem = faturada, Quantidade = 1m });
                r.Db.GetTable<ItemDeFaturaEntity>().InsertOnSubmit(new ItemDeFaturaEntity { IdFatura = 1, TipoDeOrigem = "NF DE SAÍDA", IdOrigem = faturada, IdContrato = 4, Quantidade = 1m });
                r.SubmitChanges();
                return 0;
            });

            // The free note and the received one go in one call, and the whole call fails with the
            // message for note 201, series 1. Because the unit is never committed, the free note
            // keeps its instalment.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.NotasFiscaisDeSaida.AlteraParaNaoIncluirFatura(new[] { livre, recebida }, false); r.SubmitChanges(); return 0; }));
            Assert.Equal("Nota 201/1: há parcelas já recebidas!", erro.Message);
            erro = Assert.Throws<Exception>(() => naUnidade(r => { r.NotasFiscaisDeSaida.AlteraParaNaoIncluirFatura(new[] { faturada }, false); r.SubmitChanges(); return 0; }));
            Assert.Equal("Nota 202/1: já foi faturada!", erro.Message);
            // Both billing items point at bill 1, so the note reports that bill once.
            Assert.Equal(new[] { 1 }, naUnidade(r => r.NotasFiscaisDeSaida.Consulta(faturada)).IdsFaturas.ToArray());
            // With approval required, a note whose instalments are receivables is refused.
            erro = Assert.Throws<Exception>(() => naUnidade(r => { r.NotasFiscaisDeSaida.AlteraParaNaoIncluirFatura(new[] { livre }, true); r.SubmitChanges(); return 0; }));
            Assert.Equal("Nota 203/1: a alteração das duplicatas requer aprovação superior!", erro.Message);
            // After both refusals the free note still holds its one instalment.
            Assert.Single(naUnidade(r => r.NotasFiscaisDeSaida.Consulta(livre)).Duplicatas);

            // Without approval required the free note is converted. Its type becomes the plain
            // note and its instalments are removed, while the received note, refused earlier,
            // keeps its instalment.
            naUnidade(r => { r.NotasFiscaisDeSaida.AlteraParaNaoIncluirFatura(new[] { livre }, false); r.SubmitChanges(); return 0; });
            var convertida = naUnidade(r => r.NotasFiscaisDeSaida.Consulta(livre));
            Assert.Equal(TipoDeNotaFiscalDeSaidaVO.NotaFiscal.Id, convertida.IdTipo);
            Assert.Empty(convertida.Duplicatas);
            Assert.Single(naUnidade(r => r.NotasFiscaisDeSaida.Consulta(recebida)).Duplicatas);
        }
        [Fact]
        public void Leitor_NotaComLocalDeEntregaEContratoDoRateio()
        {
            // Builds the rows the reader joins: a delivery place with an address, a grain
            // contract, country, state, municipality and operation nature. SubmitChanges runs
            // before the municipality, which needs the state's id, and again before the address,
            // which needs the municipality's id.
            int idNota = naUnidade(r =>
            {
                var local = new ClienteFornecedorEntity { Nome = "Armazém Sul", Cnpj = "12345678000190", Ativo = true };
                var contrato = new ContratoDeVendaDeGraosEntity { Numero = "CV-9", NumeroDoContratoDoCliente = "A-77", Criterio = "ORIGEM" };
                var pais = new PaisEntity { Nome = "Brasil", CodigoISO = "BRA", CodigoRFB = "1058" };
                var uf = new UnidadeDaFederacaoEntity { Sigla = "RS", Nome = "Rio Grande do Sul" };
                r.Db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(local);
                r.Db.GetTable<ContratoDeVendaDeGraosEntity>().InsertOnSubmit(contrato);
                r.Db.GetTable<PaisEntity>().InsertOnSubmit(pais);
                r.Db.GetTable<UnidadeDaFederacaoEntity>().InsertOnSubmit(uf);
                var natureza = new NaturezaDeOperacaoEntity { Nome = "VENDA" };
                r.Db.GetTable<NaturezaDeOperacaoEntity>().InsertOnSubmit(natureza);
                r.SubmitChanges();
                var municipio = new MunicipioEntity { Nome = "Cruz Alta", IdEstado = uf.Id };
                r.Db.GetTable<MunicipioEntity>().InsertOnSubmit(municipio);
                r.SubmitChanges();
                r.Db.GetTable<EnderecoDeClienteFornecedorEntity>().InsertOnSubmit(new EnderecoDeClienteFornecedorEntity
                {
                    IdClienteFornecedor = local.Id, InscricaoEstadual = "0123456789", Logradouro = "Rodovia 158", Numero = "km 12", Cep = "98000000",
                    IdMunicipio = municipio.Id, IdPais = pais.Id, EmailNFe = "nfe@armazem.example"
                });
                var nota = new NotaFiscalDeSaidaBO
                {
                    IdEmpresa = 1, IdCliente = 7, IdAnoAgricola = 1, IdInscricaoEstadual = 3, IdTipo = TipoDeNotaFiscalDeSaidaVO.NotaFiscal.Id,
                    NumeroNotaFiscal = "301", SerieNotaFiscal = "1", DataDeEmissao = new DateTime(2026, 5, 6), IdLocalDeEntrega = local.Id, IdNaturezaDeOperacao = natureza.Id
                };
                var item = new NotaFiscalDeSaidaBO.Item { IdItem = 5, Quantidade = 1000m, ValorUnitario = 1.5m, ValorTotal = 1500m, ValorLiquido = 1500m };
                // The item's whole quantity and value are apportioned to the contract. The reader
                // later describes it as the contract number followed by the client's number in
                // parentheses.
                item.AdicionaApropriacaoAContrato(new NotaFiscalDeSaidaBO.ApropriacaoAContrato { IdContrato = contrato.Id, Quantidade = 1000m, ValorTotal = 1500m, ValorLiquido = 1500m });
                nota.AdicionaItem(item);
                r.NotasFiscaisDeSaida.Salva(nota);
                r.SubmitChanges();
                return nota.Id;
            });

            var dto = naUnidade(r => new NotaFiscalDeSaidaReader().Consulta(idNota));
            Assert.Equal("301", dto.NumeroNotaFiscal);
            var local = dto.LocalDeEntrega;
            // Both flags are expected true for a place saved with a CNPJ and an address carrying a
            // state registration. Municipality, state and country names come through the address.
            Assert.Equal(("Armazém Sul", true, true, "Rodovia 158", "Cruz Alta", "RS", "Brasil"), (local.Nome, local.Juridica, local.IsPossuiInscricaoEstadual, local.Logradouro, local.Municipio, local.Estado, local.Pais));
            var apropriacao = Assert.Single(Assert.Single(dto.Itens).ApropriacoesAContratos);
            Assert.Equal(("CV-9 (A-77)", 1000m), (apropriacao.DescricaoDoContrato, apropriacao.Quantidade));
            // An unknown id makes the reader return null, unlike the repository's Salva, which
            // throws for an unknown note.
            Assert.Null(naUnidade(r => new NotaFiscalDeSaidaReader().Consulta(idNota + 1000)));
        }
    }
}
