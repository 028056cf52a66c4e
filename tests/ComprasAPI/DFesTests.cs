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
            var id = NaSessao(repositorio =>
            {
                var resumo = new ResumoNFeBO();
                resumo.Atualiza(Resumo("000000000000101", "resNFe", 1500m));
                repositorio.ResumosNFes.SalvaResumos(new[] { resumo });
                repositorio.SubmitChanges();
                new TransacaoRealizadaService().Salva(banco.Sessao, "RESUMOS DE NFes", "INCLUSÃO", resumo.Id);
                return resumo.Id;
            });
            // A later event for the key moves the NSU only; the whole NF-e brings its XML.
            NaSessao(repositorio =>
            {
                var resumo = repositorio.ResumosNFes.ListaResumosUsandoChaveDeAcesso(new[] { Resumo("", "").ChaveDeAcesso }).Single();
                resumo.Atualiza(new ResumoNFeDTO { Nsu = "000000000000102", TipoDeSchema = "resEvento", ChaveDeAcesso = resumo.ChaveDeAcesso });
                Assert.Equal((1500m, (string)null), (resumo.Valor, resumo.ArquivoXml));
                resumo.Atualiza(Resumo("000000000000103", "procNFe", 1500m));
                repositorio.ResumosNFes.SalvaResumo(resumo);
                repositorio.SubmitChanges();
                return 0;
            });
            var lido = NaSessao(repositorio => new ResumoNFeReader().ConsultaResumo(id));
            Assert.Equal(("000000000000103", "<nfeProc/>", true, "11222333000144"), (lido.Nsu, lido.ArquivoXml, lido.IsXmlArmazenado, lido.CnpjCpfEmitente));

            // Manifestation: an unknown code is refused, a known one is kept and named.
            NaSessao(repositorio =>
            {
                var resumo = repositorio.ResumosNFes.ConsultaResumo(id);
                Assert.Equal("Tipo de manifestação do destinatário inválido!", Assert.Throws<Exception>(() => resumo.RegistraManifestacao(999)).Message);
                resumo.RegistraManifestacao(Constants.VO.TipoDeManifestacaoDoDestinatarioVO.CienciaDaEmissao.Codigo);
                repositorio.ResumosNFes.SalvaResumo(resumo);
                repositorio.SubmitChanges();
                return 0;
            });
            var filtro = new FiltroResumosNFesDTO { DataInicial = new DateTime(2025, 5, 1), DataFinal = new DateTime(2025, 5, 31), CnpjCpfDestinatario = "99888777000166" };
            var lista = NaSessao(repositorio => new ResumoNFeReader().ListaResumos(filtro));
            Assert.Equal(("Ciência da Emissão", (string)null), (lista.Single().Manifestacao, lista.Single().ArquivoXml));
            filtro.SomenteSemManifestacao = true;
            Assert.Empty(NaSessao(repositorio => new ResumoNFeReader().ListaResumos(filtro)));

            // The pause between downloads reads the last inclusion of summaries; NSUs compare as numbers, a missing one as 0.
            var ultima = NaSessao(repositorio => repositorio.TransacoesRealizadas.ConsultaUltimaTransacao("RESUMOS DE NFes", "INCLUSÃO"));
            Assert.True(DateTime.Now - ultima.DataEHora < TimeSpan.FromMinutes(5));
            Assert.Null(NaSessao(repositorio => repositorio.TransacoesRealizadas.ConsultaUltimaTransacao("RESUMOS DE NFes", "MANIFESTAÇÃO DO DESTINATÁRIO")));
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
