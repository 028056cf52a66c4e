using System;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Compras;
using Infra.NFe;
using Infra.TypeExtension;
using nfe400;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// The electronic documents received (C6): summaries of the SEFAZ distribution kept one per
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

        private static ResumoNFeDTO Resumo(string nsu, string schema, decimal valor = 0m) => new ResumoNFeDTO
        {
            Nsu = nsu, TipoDeSchema = schema, ChaveDeAcesso = "43250511222333000144550010000012341000012345", CnpjCpfDestinatario = "99888777000166",
            Cnpj = "11222333000144", RazaoSocial = "AGROPECUÁRIA BOA SAFRA", DataDeEmissao = new DateTime(2025, 5, 10), Valor = valor, SituacaoNFe = 1,
            IsContemNFe = schema == "procNFe", ArquivoXml = schema == "procNFe" ? "<nfeProc/>" : null
        };

        [Fact]
        public void C6_resumo_por_chave_atualizado_pelo_documento_mais_novo_e_manifestado()
        {
            var servico = new VeldeVik.services.ComprasAPIService();
            Func<object, System.IO.Stream> corpo = conteudo => new System.IO.MemoryStream(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(conteudo)));
            Func<ApiResponseDTO, string> dados = resposta => { Assert.True(resposta.IsSucesso, resposta.Mensagem); return resposta.Dados; };
            Assert.Equal("[1,0]", dados(servico.SalvaResumosDeDFes(banco.Sessao, corpo(new ResumosNFeDTO { Resumos = { Resumo("000000000000101", "resNFe", 1500m) }, MaxNSU = 101 }))));
            var id = NaSessao(repositorio => repositorio.ResumosNFes.ListaResumosUsandoChaveDeAcesso(new[] { Resumo("", "").ChaveDeAcesso }).Single().Id);
            // A later event for the key moves the NSU only; the whole NF-e brings its XML.
            var evento = new ResumoNFeDTO { Nsu = "000000000000102", TipoDeSchema = "resEvento", ChaveDeAcesso = Resumo("", "").ChaveDeAcesso, CnpjCpfDestinatario = "99888777000166" };
            Assert.Equal("[2,1]", dados(servico.SalvaResumosDeDFes(banco.Sessao, corpo(new ResumosNFeDTO { Resumos = { evento, Resumo("000000000000103", "procNFe", 1500m) }, MaxNSU = 103 }))));
            Assert.Equal("\"000000000000103\"", dados(servico.ConsultaUltimoNsu(banco.Sessao, "99888777000166")));
            var lido = Newtonsoft.Json.JsonConvert.DeserializeObject<ResumoNFeConsultaDTO>(dados(servico.ConsultaResumoDeDFe(banco.Sessao, id.ToString())));
            Assert.Equal(("000000000000103", "<nfeProc/>", true, "11222333000144", 1500m), (lido.Nsu, lido.ArquivoXml, lido.IsXmlArmazenado, lido.CnpjCpfEmitente, lido.Valor));

            // Manifestation: an unknown code is refused, a known one is kept and named.
            Assert.Equal("Tipo de manifestação do destinatário inválido!", Assert.Throws<Exception>(() => NaSessao(repositorio => { repositorio.ResumosNFes.ConsultaResumo(id).RegistraManifestacao(999); return 0; })).Message);
            dados(servico.RegistraManifestacaoDoDestinatarioDeDFe(banco.Sessao, corpo(new RegistroDeManifestacaoDoDestinatarioDTO { IdResumo = id, CodigoManifestacao = Constants.VO.TipoDeManifestacaoDoDestinatarioVO.CienciaDaEmissao.Codigo })));
            var filtro = new FiltroResumosNFesDTO { DataInicial = new DateTime(2025, 5, 1), DataFinal = new DateTime(2025, 5, 31), CnpjCpfDestinatario = "99888777000166" };
            var lista = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<ResumoNFeConsultaDTO>>(dados(servico.ListaResumosDeDFes(banco.Sessao, corpo(filtro))));
            Assert.Equal(("Ciência da Emissão", (string)null), (lista.Single().Manifestacao, lista.Single().ArquivoXml));
            filtro.SomenteSemManifestacao = true;
            Assert.Equal("[]", dados(servico.ListaResumosDeDFes(banco.Sessao, corpo(filtro))));

            // The pause between downloads reads the last inclusion of summaries; NSUs compare as numbers, a missing one as 0.
            Assert.Equal("false", dados(servico.AutorizaDownloadDeDFes(banco.Sessao)));
            Assert.Null(NaSessao(repositorio => repositorio.TransacoesRealizadas.ConsultaUltimaTransacao("RESUMOS DE NFes", "EXCLUSÃO")));
            Assert.Equal((987L, 0L), ("000000000000987".ToLong(), ((string)null).ToLong()));
        }

        [Fact]
        public void C6_xml_da_nfe_lido_para_o_arquivo_e_outros_documentos_deixados_de_lado()
        {
            const string xml = "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><NFe><infNFe Id=\"NFe43250511222333000144550010000012341000012345\" versao=\"4.00\">" +
                               "<ide><cUF>43</cUF><natOp>VENDA DE MERCADORIA</natOp><mod>55</mod><serie>1</serie><nNF>1234</nNF><dhEmi>2025-05-10T09:15:00-03:00</dhEmi><tpNF>1</tpNF></ide>" +
                               "<emit><CNPJ>11222333000144</CNPJ><xNome>AGROPECUÁRIA BOA SAFRA</xNome><IE>0961234567</IE></emit>" +
                               "<dest><CPF>12345678909</CPF><xNome>JOÃO</xNome><IE>ISENTO</IE></dest>" +
                               "<total><ICMSTot><vBC>0.00</vBC><vNF>1500.50</vNF></ICMSTot></total></infNFe></NFe></nfeProc>";
            var nota = Assert.IsType<TNFeInfNFe>(new NFeDeserializer().Deserialize(xml.ToMemoryStream()));
            Assert.Equal(("NFe43250511222333000144550010000012341000012345", "1234", "1", "VENDA DE MERCADORIA", 1, "1500.50"),
                         (nota.Id, nota.ide.nNF, nota.ide.serie, nota.ide.natOp, (int)nota.ide.tpNF, nota.total.ICMSTot.vNF));
            Assert.Equal((ItemChoiceType2.CNPJ, "11222333000144", "AGROPECUÁRIA BOA SAFRA", "12345678909", "ISENTO"),
                         (nota.emit.ItemElementName, nota.emit.Item, nota.emit.xNome, nota.dest.Item, nota.dest.IE));

            var evento = new NFeDeserializer().Deserialize("<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><evento/></procEventoNFe>".ToMemoryStream());
            Assert.IsNotType<TNFeInfNFe>(evento);
        }
    }
}
