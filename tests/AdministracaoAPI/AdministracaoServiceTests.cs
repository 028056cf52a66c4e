using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using VeldeVik.services;
using Xunit;
using static Tests.AdministracaoAPI.BancoDeAdministracaoFixture;

namespace Tests.AdministracaoAPI
{
    /// <summary>
    /// The SOAP AdministracaoService called as the host calls it (typed parameters, refusals
    /// thrown), with the administrator's session, on TESTE_ADMINISTRACAO_API.
    /// </summary>
    [Collection("AdministracaoAPI")]
    public class AdministracaoServiceTests
    {
        private readonly string sessao;
        private readonly AdministracaoService servico = new AdministracaoService();

        public AdministracaoServiceTests(BancoDeAdministracaoFixture banco)
        {
            sessao = banco.Sessao;
        }

        private static string erro(Action acao) => Assert.ThrowsAny<Exception>(acao).Message;

        [Fact]
        public void Usuarios_incluido_com_senha_alterado_listado_por_permissao_e_excluido()
        {
            int empresa = Grava(new EmpresaEntity { Nome = "SOAP AGRO", Ativa = true }).Id;
            var id = servico.SalvaUsuario(sessao, new UsuarioDTO { Nome = "COMPRADOR SOAP", IdPerfil = 1, Ativo = true, Senha = "abc", ValorAlcadaCompras = 500m }).Id;
            Assert.Equal("Já existe um usuário com este nome!", erro(() => servico.SalvaUsuario(sessao, new UsuarioDTO { Nome = "COMPRADOR SOAP", IdPerfil = 1, Senha = "x" })));
            Assert.Equal("Senha do usuário não informada!", erro(() => servico.SalvaUsuario(sessao, new UsuarioDTO { Nome = "SEM SENHA", IdPerfil = 1 })));
            Assert.Equal("Perfil não encontrado!", erro(() => servico.SalvaUsuario(sessao, new UsuarioDTO { Nome = "SEM PERFIL", IdPerfil = 999, Senha = "x" })));

            var usuario = servico.ConsultaUsuario(sessao, id);
            Assert.Equal((500m, true), (usuario.ValorAlcadaCompras.Value, usuario.Ativo));
            Grava(new PermissaoDeAcessoAEmpresaEntity { IdUsuario = id, IdEmpresa = empresa });
            Grava(new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = 4321 });
            Assert.Equal(new[] { id }, servico.ListaUsuariosAtivosComPermissao(sessao, empresa, 4321).Select(u => u.Id));
            usuario.Ativo = false;
            servico.SalvaUsuario(sessao, usuario);
            Assert.Empty(servico.ListaUsuariosAtivosComPermissao(sessao, empresa, 4321));

            servico.AlteraSenhaDeUsuario(sessao, id, "nova");
            Assert.Equal("nova", NoBanco(db => db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>().Single(u => u.Id == id).Senha));
            Assert.Equal("Não é permitido excluir o próprio usuário!", erro(() => servico.ExcluiUsuario(sessao, 1)));
            servico.ExcluiUsuario(sessao, id);
            Assert.DoesNotContain(servico.ListaUsuarios(sessao), u => u.Id == id);
        }

        [Fact]
        public void Perfis_salvo_consultado_e_excluido_so_sem_usuarios()
        {
            var id = servico.SalvaPerfil(sessao, new PerfilDTO { Nome = "SOAP" }).Id;
            Assert.Equal("SOAP", servico.ConsultaPerfil(sessao, id).Nome);
            Assert.Equal("Não é possível excluir o perfil porque há usuários com ele!", erro(() => servico.ExcluiPerfil(sessao, 1)));
            servico.ExcluiPerfil(sessao, id);
            Assert.Null(servico.ConsultaPerfil(sessao, id));
        }

        [Fact]
        public void Parametros_consultados_por_id_e_nome_e_alterados()
        {
            var parametro = servico.ConsultaParametroDeSistemaPorNome(sessao, "DATA_FECHAMENTO_CONTABIL");
            Assert.Equal(parametro.Id, servico.ConsultaParametroDeSistema(sessao, parametro.Id).Id);
            Assert.Contains(servico.ListaParametrosDeSistema(sessao), p => p.Nome == "DATA_FECHAMENTO_CONTABIL");
            parametro.Valor = "28/02/2025";
            servico.SalvaParametroDeSistema(sessao, parametro);
            var versao = servico.AtualizaParametroDeSistema(sessao, "DATA_FECHAMENTO_CONTABIL", "31/03/2025");
            var lido = servico.ConsultaParametroDeSistema(sessao, parametro.Id);
            Assert.Equal("31/03/2025", lido.Valor);
            Assert.Equal(versao, lido.TimeStamp);
            Assert.Equal("Parâmetro de sistema não encontrado!", erro(() => servico.AtualizaParametroDeSistema(sessao, "NAO_EXISTE", "1")));
        }

        [Fact]
        public void Arquivos_de_uma_pasta_salvos_movidos_e_excluidos()
        {
            var ids = servico.SalvaArquivos(sessao, new[] { new ArquivoDTO { Nome = "b.pdf", IdPasta = 71, Conteudo = new byte[] { 9 } }, new ArquivoDTO { Nome = "a.txt", IdPasta = 71 } })
                             .Select(i => i.Id).ToList();
            Assert.Equal(new[] { ids[1], ids[0] }, servico.ListaArquivos(sessao, 71).Select(a => a.Id));
            Assert.Equal(new byte[] { 9 }, servico.ConsultaArquivo(sessao, ids[0]).Conteudo);
            servico.AlteraPastaDeDocumentosCompartilhados(sessao, new[] { ids[0] }, 72);
            Assert.Equal(new[] { ids[0] }, servico.ListaArquivos(sessao, 72).Select(a => a.Id));
            servico.ExcluiArquivos(sessao, ids);
            Assert.Empty(servico.ListaArquivos(sessao, 71));
            Assert.Null(servico.ConsultaArquivo(sessao, ids[0]));
        }

        [Fact]
        public void Permissoes_do_perfil_e_modelos_de_email_listados()
        {
            Grava(new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = 555 });
            Assert.Contains(servico.ListaPermissoesDoPerfil(sessao, 1), p => p.IdElementoDeInterface == 555);
            Assert.Equal(1, servico.ConsultaPermissao(sessao, 1, 555).IdPerfil);
            Assert.Null(servico.ConsultaPermissao(sessao, 1, 556));
            Grava(new ModeloDeEmailEntity { Tipo = "SOAP", Assunto = "Teste" });
            Assert.Contains(servico.ListaModelosDeEmail(sessao), m => m.Tipo == "SOAP" && m.Assunto == "Teste");
        }

        [Fact]
        public void Acesso_a_contas_correntes_concedido_pelo_soap_e_lido_pela_api()
        {
            int usuario = Grava(new UsuarioEntity { Nome = "OPERADOR SOAP CONTAS", Senha = "S", IdPerfil = 1, Ativo = true }).Id;
            int conta = Grava(new ContaCorrenteEntity { IdEmpresa = 1, Descricao = "BANCO SOAP" }).Id;
            var api = new AdministracaoAPIService();
            var permissoes = Dados<PermissoesDeAcessoAContasCorrentesDTO>(api.ListaPermissoesDeAcessoAContasCorrentes(sessao, usuario.ToString()));
            permissoes.ContasCorrentes.Single(c => c.IdContaCorrente == conta).IsAcessoPermitido = true;
            servico.SalvaPermissoesDeAcessoAContasCorrentes(sessao, permissoes);
            permissoes = Dados<PermissoesDeAcessoAContasCorrentesDTO>(api.ListaPermissoesDeAcessoAContasCorrentes(sessao, usuario.ToString()));
            Assert.Equal(new[] { conta }, permissoes.ContasCorrentes.Where(c => c.IsAcessoPermitido).Select(c => c.IdContaCorrente));
            permissoes.ContasCorrentes.ForEach(c => c.IsAcessoPermitido = false);
            servico.SalvaPermissoesDeAcessoAContasCorrentes(sessao, permissoes);
            Assert.Empty(NoBanco(db => db.GetTable<PermissaoDeAcessoAContaCorrenteEntity>().Where(p => p.IdUsuario == usuario).ToList()));
        }

        [Fact]
        public void Tipos_de_documentos_salvos_e_excluidos_so_os_que_existem()
        {
            var tipo = servico.SalvaTipoDeDocumento(sessao, new Domain.entity.TipoDeDocumento { Tipo = "LAUDO SOAP" });
            Assert.NotEqual(0, tipo.Id);
            Assert.Equal("LAUDO SOAP", servico.ConsultaTipoDeDocumento(sessao, tipo.Id).Tipo);
            Assert.Contains(servico.ListaTiposDeDocumentos(sessao), t => t.Id == tipo.Id);
            Assert.Equal("Informe o tipo de documento.", erro(() => servico.SalvaTipoDeDocumento(sessao, new Domain.entity.TipoDeDocumento())));
            Assert.True(servico.ExcluiTipoDeDocumento(sessao, tipo.Id));
            Assert.False(servico.ExcluiTipoDeDocumento(sessao, tipo.Id));
            Assert.Null(servico.ConsultaTipoDeDocumento(sessao, tipo.Id));
        }

        [Fact]
        public void Cache_atualizado_le_o_parametro_alterado_fora_do_servico()
        {
            string valor() => NoBanco(db => new DataAccess.Context.Repositorio().ParametrosDeSistema.ValorDeParametro("DATA_FECHAMENTO_CONTABIL"));
            string antes = valor();
            NoBanco(db => { db.GetTable<ParametroDeSistemaEntity>().Cast<ParametroDeSistemaEntity>().Single(p => p.Nome == "DATA_FECHAMENTO_CONTABIL").Valor = "01/01/2001"; db.SubmitChanges(); return 0; });
            Assert.Equal(antes, valor());
            servico.AtualizaCache(sessao);
            Assert.Equal("01/01/2001", valor());
        }

        [Fact]
        public void Tags_salvas_com_valores_e_telas_alteradas_e_excluidas()
        {
            var id = servico.SalvaTag(sessao, new TagDTO
            {
                Nome = "SAFRA",
                Valores = new List<TagDTO.ValorDeTag> { new TagDTO.ValorDeTag { Valor = "24/25" }, new TagDTO.ValorDeTag { Valor = "25/26" } },
                Associacoes = new List<TagDTO.Associacao> { new TagDTO.Associacao { Tela = Constants.Constants.TelasAssociaveisATags.ContasAPagarTag1, Rotulo = "Safra", Obrigatorio = true } }
            }).Id;
            var tag = servico.ConsultaTag(sessao, id);
            Assert.Equal(new[] { "24/25", "25/26" }, tag.Valores.Select(v => v.Valor).OrderBy(v => v));
            tag.Valores.RemoveAll(v => v.Valor == "24/25");
            tag.Valores.Single().Valor = "25/26 B";
            tag.Associacoes.Clear();
            servico.SalvaTag(sessao, tag);
            tag = servico.ListaTags(sessao).Single(t => t.Id == id);
            Assert.Equal(("25/26 B", 0), (tag.Valores.Single().Valor, tag.Associacoes.Count));
            Assert.Contains(servico.ListaTagsProxy(sessao), t => t.Id == id && t.Nome == "SAFRA");
            servico.ExcluiTag(sessao, id);
            Assert.Null(servico.ConsultaTag(sessao, id));
            Assert.Empty(NoBanco(db => db.GetTable<ValorDeTagEntity>().Where(v => v.IdTag == id).ToList()));
        }
    }
}
