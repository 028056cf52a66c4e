/*
 * Tests how the server keeps the electronic documents it receives. Distribution summaries and
 * events arrive as JSON, and the last NSU, manifestations, listings and the download pause are
 * read back. NF-e XML files uploaded inside a base64 zip produce a summary of their own. NaSessao
 * gives each direct check a fresh Repositorio inside an opened unit of work, which is closed in
 * the finally. Resumo builds summaries that all share one access key, so successive saves land on
 * the same stored summary.
 */
using System;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Compras;
using Infra.TypeExtension;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// The electronic documents received: summaries of the SEFAZ distribution kept one per
    /// access key, the recipient's manifestation, the pause between downloads, and the NF-e XML
    /// the archive reads. SEFAZ itself is queried by the client; the server only stores.
    /// </summary>
    public class DFesTests : IClassFixture<BancoDeComprasFixture>
    {
        private readonly BancoDeComprasFixture banco;

        public DFesTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// No transaction is started, so whatever the action changes is persisted only if it
        /// submits itself.
        /// </summary>
        private T NaSessao<T>(Func<Repositorio, T> acao)
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                return acao(new Repositorio());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Only the procNFe schema marks the summary as containing the NF-e and carries an XML.
        /// Resumo("", "") is used elsewhere only to read back the shared access key.
        /// </summary>
        private static ResumoNFeDTO Resumo(string nsu, string schema, decimal valor = 0m) => new ResumoNFeDTO
        {
            Nsu = nsu, TipoDeSchema = schema, ChaveDeAcesso = "43250511222333000144550010000012341000012345", CnpjCpfDestinatario = "99888777000166",
            Cnpj = "11222333000144", RazaoSocial = "AGROPECUÁRIA BOA SAFRA", DataDeEmissao = new DateTime(2025, 5, 10), Valor = valor, SituacaoNFe = 1,
            IsContemNFe = schema == "procNFe", ArquivoXml = schema == "procNFe" ? "<nfeProc/>" : null
        };

        [Fact]
        public void resumo_por_chave_atualizado_pelo_documento_mais_novo_e_manifestado()
        {
            var servico = new VeldeVik.services.ComprasAPIService();
            Func<object, System.IO.Stream> corpo = conteudo => new System.IO.MemoryStream(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(conteudo)));
            Func<ApiResponseDTO, string> dados = resposta => { Assert.True(resposta.IsSucesso, resposta.Mensagem); return resposta.Dados; };
            // The service answers with a two-number array. Here the first number equals the count
            // of documents sent in each call, and the second becomes 1 only in the batch carrying
            // a procNFe.
            Assert.Equal("[1,0]", dados(servico.SalvaResumosDeDFes(banco.Sessao, corpo(new ResumosNFeDTO { Resumos = { Resumo("000000000000101", "resNFe", 1500m) }, MaxNSU = 101 }))));
            // The stored summary is found by the shared access key and its id is used by the reads
            // below.
            var id = NaSessao(repositorio => repositorio.ResumosNFes.ListaResumosUsandoChaveDeAcesso(new[] { Resumo("", "").ChaveDeAcesso }).Single().Id);
            // A later event for the key moves the NSU only; the whole NF-e brings its XML.
            var evento = new ResumoNFeDTO { Nsu = "000000000000102", TipoDeSchema = "resEvento", ChaveDeAcesso = Resumo("", "").ChaveDeAcesso, CnpjCpfDestinatario = "99888777000166" };
            Assert.Equal("[2,1]", dados(servico.SalvaResumosDeDFes(banco.Sessao, corpo(new ResumosNFeDTO { Resumos = { evento, Resumo("000000000000103", "procNFe", 1500m) }, MaxNSU = 103 }))));
            // The last NSU of the recipient is the newest one saved, returned as a JSON string
            // with its zero padding.
            Assert.Equal("\"000000000000103\"", dados(servico.ConsultaUltimoNsu(banco.Sessao, "99888777000166")));
            var lido = Newtonsoft.Json.JsonConvert.DeserializeObject<ResumoNFeConsultaDTO>(dados(servico.ConsultaResumoDeDFe(banco.Sessao, id.ToString())));
            // The emitter's CNPJ comes from the summary's Cnpj, and the value 1500 survives the
            // event that was sent without one.
            Assert.Equal(("000000000000103", "<nfeProc/>", true, "11222333000144", 1500m), (lido.Nsu, lido.ArquivoXml, lido.IsXmlArmazenado, lido.CnpjCpfEmitente, lido.Valor));

            // Manifestation: an unknown code is refused, a known one is kept and named.
            Assert.Equal("Tipo de manifestação do destinatário inválido!", Assert.Throws<Exception>(() => NaSessao(repositorio => { repositorio.ResumosNFes.ConsultaResumo(id).RegistraManifestacao(999); return 0; })).Message);
            // The result is ignored; dados only asserts that the manifestation was accepted.
            dados(servico.RegistraManifestacaoDoDestinatarioDeDFe(banco.Sessao, corpo(new RegistroDeManifestacaoDoDestinatarioDTO { IdResumo = id, CodigoManifestacao = Constants.VO.TipoDeManifestacaoDoDestinatarioVO.CienciaDaEmissao.Codigo })));
            var filtro = new FiltroResumosNFesDTO { DataInicial = new DateTime(2025, 5, 1), DataFinal = new DateTime(2025, 5, 31), CnpjCpfDestinatario = "99888777000166" };
            var lista = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<ResumoNFeConsultaDTO>>(dados(servico.ListaResumosDeDFes(banco.Sessao, corpo(filtro))));
            // Listings carry the manifestation's name but no XML, even though the summary stores
            // one.
            Assert.Equal(("Ciência da Emissão", (string)null), (lista.Single().Manifestacao, lista.Single().ArquivoXml));
            filtro.SomenteSemManifestacao = true;
            // With the summary now manifested, the filter leaves nothing and the service returns
            // an empty JSON array.
            Assert.Equal("[]", dados(servico.ListaResumosDeDFes(banco.Sessao, corpo(filtro))));

            // The pause between downloads reads the last inclusion of summaries; NSUs compare as numbers, a missing one as 0.
            Assert.Equal("false", dados(servico.AutorizaDownloadDeDFes(banco.Sessao)));
            // No deletion of summaries has been recorded.
            Assert.Null(NaSessao(repositorio => repositorio.TransacoesRealizadas.ConsultaUltimaTransacao("RESUMOS DE NFes", "EXCLUSÃO")));
            Assert.Equal((987L, 0L), ("000000000000987".ToLong(), ((string)null).ToLong()));

            // An export registration sent again is recorded once.
            var averbacao = new ResumoNFeDTO { Nsu = "000000000000201", TipoDeSchema = "resEvento", TipoDeEvento = Constants.VO.TipoDeEventoNFeVO.AverbacaoDeExportacao.Codigo, ChaveDeAcesso = Resumo("", "").ChaveDeAcesso, CnpjCpfDestinatario = "55444333000122" };
            // Each of the two identical sends answers [1,0], yet only one event row is stored for
            // that recipient and NSU.
            for (var vez = 0; vez < 2; vez++)
                Assert.Equal("[1,0]", dados(servico.SalvaResumosDeDFes(banco.Sessao, corpo(new ResumosNFeDTO { Resumos = { averbacao }, MaxNSU = 201 }))));
            Assert.Single(NaSessao(repositorio => repositorio.EventosDFe.ListaEventos("55444333000122", new[] { "000000000000201" })));
        }

        [Fact]
        public void xmls_armazenados_criam_o_resumo_da_nfe_e_outros_documentos_ficam_de_lado()
        {
            const string chave = "43250511222333000144550010000056781000056789";
            // A minimal NF-e whose fields the assertions below read back: number, series, nature
            // of operation, emission time, operation type, emitter, recipient and total.
            const string xml = "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><NFe><infNFe Id=\"NFe" + chave + "\" versao=\"4.00\">" +
                               "<ide><cUF>43</cUF><natOp>VENDA DE MERCADORIA</natOp><mod>55</mod><serie>1</serie><nNF>5678</nNF><dhEmi>2025-05-10T09:15:00-03:00</dhEmi><tpNF>1</tpNF></ide>" +
                               "<emit><CNPJ>11222333000144</CNPJ><xNome>AGROPECUÁRIA BOA SAFRA</xNome><IE>0961234567</IE></emit>" +
                               "<dest><CPF>12345678909</CPF><xNome>JOÃO</xNome><IE>ISENTO</IE></dest>" +
                               "<total><ICMSTot><vBC>0.00</vBC><vNF>1500.50</vNF></ICMSTot></total></infNFe></NFe></nfeProc>";
            var zip = new System.IO.MemoryStream();
            // The third argument leaves the memory stream open. The using must end before
            // zip.ToArray, because the archive finishes writing its entries when it is disposed.
            using (var arquivo = new System.IO.Compression.ZipArchive(zip, System.IO.Compression.ZipArchiveMode.Create, true))
                foreach (var (nome, conteudo) in new[] { ("nfe.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + xml), ("evento.xml", "<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><evento/></procEventoNFe>") })
                    using (var escrita = new System.IO.StreamWriter(arquivo.CreateEntry(nome).Open()))
                        escrita.Write(conteudo);
            // The zip bytes travel base64-encoded in the envelope's Dados.
            var envelope = new EnvelopeDTO { Dados = Convert.ToBase64String(zip.ToArray()) };
            var resposta = new VeldeVik.services.ComprasAPIService().ArmazenaXmls(banco.Sessao, new System.IO.MemoryStream(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(envelope))));
            Assert.True(resposta.IsSucesso, resposta.Mensagem);

            // Exactly one summary exists for the key, created from the uploaded XML.
            var resumo = NaSessao(repositorio => repositorio.ResumosNFes.ListaResumosUsandoChaveDeAcesso(new[] { chave }).Single());
            // The stored XML equals the document without the declaration that came before it in
            // the file. The value comes from vNF (1500.50) and the date is the day of dhEmi.
            Assert.Equal((1500.50m, "5678", "1", "VENDA DE MERCADORIA", new DateTime(2025, 5, 10), 1, xml),
                         (resumo.Valor, resumo.NumeroNotaFiscal, resumo.SerieNotaFiscal, resumo.NaturezaDaOperacao, resumo.DataDeEmissao, resumo.TipoDeOperacao, resumo.ArquivoXml));
            // With an emitter CNPJ the Cpf stays null. The recipient's CPF is stored in
            // CnpjCpfDestinatario and its IE is kept as given.
            Assert.Equal(("11222333000144", (string)null, "AGROPECUÁRIA BOA SAFRA", "12345678909", "ISENTO"),
                         (resumo.Cnpj, resumo.Cpf, resumo.RazaoSocial, resumo.CnpjCpfDestinatario, resumo.InscricaoEstadualDestinatario));
        }
    }
}
