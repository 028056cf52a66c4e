/*
 * Tests the SOAP AdministracaoService the way its host calls it: with typed parameters and
 * returned DTOs, and with refusals thrown as exceptions whose messages the erro helper captures.
 * Every call uses the shared fixture's administrator session. Outcomes are checked against later
 * service reads or direct table reads through NoBanco. One test saves through this service and
 * reads back through AdministracaoAPIService, so data written by one service must be visible to
 * the other.
 */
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
        /// <summary>
        /// Session token from the fixture, passed as the first argument of every SOAP call.
        /// </summary>
        private readonly string sessao;
        private readonly AdministracaoService servico = new AdministracaoService();

        public AdministracaoServiceTests(BancoDeAdministracaoFixture banco)
        {
            sessao = banco.Sessao;
        }

        /// <summary>
        /// Accepts an exception of any type from the action and returns its message, which the
        /// tests compare as exact text.
        /// </summary>
        private static string erro(Action acao) => Assert.ThrowsAny<Exception>(acao).Message;

        [Fact]
        public void Usuarios_incluido_com_senha_alterado_listado_por_permissao_e_excluido()
        {
            int empresa = Grava(new EmpresaEntity { Nome = "SOAP AGRO", Ativa = true }).Id;
            // Includes a user with a password and a purchase approval limit; the result carries
            // the new id.
            var id = servico.SalvaUsuario(sessao, new UsuarioDTO { Nome = "COMPRADOR SOAP", IdPerfil = 1, Ativo = true, Senha = "abc", ValorAlcadaCompras = 500m }).Id;
            // A second user with the same name is refused.
            Assert.Equal("Já existe um usuário com este nome!", erro(() => servico.SalvaUsuario(sessao, new UsuarioDTO { Nome = "COMPRADOR SOAP", IdPerfil = 1, Senha = "x" })));
            // A new user without a password is refused.
            Assert.Equal("Senha do usuário não informada!", erro(() => servico.SalvaUsuario(sessao, new UsuarioDTO { Nome = "SEM SENHA", IdPerfil = 1 })));
            // A profile id that does not exist is refused.
            Assert.Equal("Perfil não encontrado!", erro(() => servico.SalvaUsuario(sessao, new UsuarioDTO { Nome = "SEM PERFIL", IdPerfil = 999, Senha = "x" })));

            var usuario = servico.ConsultaUsuario(sessao, id);
            Assert.Equal((500m, true), (usuario.ValorAlcadaCompras.Value, usuario.Ativo));
            Grava(new PermissaoDeAcessoAEmpresaEntity { IdUsuario = id, IdEmpresa = empresa });
            Grava(new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = 4321 });
            // The user is listed because it is active, may access the company and has a profile
            // holding element 4321.
            Assert.Equal(new[] { id }, servico.ListaUsuariosAtivosComPermissao(sessao, empresa, 4321).Select(u => u.Id));
            usuario.Ativo = false;
            servico.SalvaUsuario(sessao, usuario);
            // Once saved as inactive, the same user no longer appears, even though the user still
            // has the company and the element.
            Assert.Empty(servico.ListaUsuariosAtivosComPermissao(sessao, empresa, 4321));

            servico.AlteraSenhaDeUsuario(sessao, id, "nova");
            // Reads the row directly and expects exactly the value passed to AlteraSenhaDeUsuario.
            Assert.Equal("nova", NoBanco(db => db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>().Single(u => u.Id == id).Senha));
            // User 1 is the session's own user, so deleting it is refused.
            Assert.Equal("Não é permitido excluir o próprio usuário!", erro(() => servico.ExcluiUsuario(sessao, 1)));
            servico.ExcluiUsuario(sessao, id);
            Assert.DoesNotContain(servico.ListaUsuarios(sessao), u => u.Id == id);
        }

        [Fact]
        public void Perfis_salvo_consultado_e_excluido_so_sem_usuarios()
        {
            var id = servico.SalvaPerfil(sessao, new PerfilDTO { Nome = "SOAP" }).Id;
            Assert.Equal("SOAP", servico.ConsultaPerfil(sessao, id).Nome);
            // Profile 1 has users, so it cannot be deleted; the new profile, which has none, can
            // be.
            Assert.Equal("Não é possível excluir o perfil porque há usuários com ele!", erro(() => servico.ExcluiPerfil(sessao, 1)));
            servico.ExcluiPerfil(sessao, id);
            // After deletion, a lookup returns null instead of throwing.
            Assert.Null(servico.ConsultaPerfil(sessao, id));
        }

        [Fact]
        public void Parametros_consultados_por_id_e_nome_e_alterados()
        {
            var parametro = servico.ConsultaParametroDeSistemaPorNome(sessao, "DATA_FECHAMENTO_CONTABIL");
            // Looking the parameter up by id gives the same row as looking it up by name.
            Assert.Equal(parametro.Id, servico.ConsultaParametroDeSistema(sessao, parametro.Id).Id);
            Assert.Contains(servico.ListaParametrosDeSistema(sessao), p => p.Nome == "DATA_FECHAMENTO_CONTABIL");
            parametro.Valor = "28/02/2025";
            servico.SalvaParametroDeSistema(sessao, parametro);
            // Updates the value by name and returns a version stamp, which the next read must
            // match.
            var versao = servico.AtualizaParametroDeSistema(sessao, "DATA_FECHAMENTO_CONTABIL", "31/03/2025");
            var lido = servico.ConsultaParametroDeSistema(sessao, parametro.Id);
            // The later update by name overrides the value saved just before it.
            Assert.Equal("31/03/2025", lido.Valor);
            Assert.Equal(versao, lido.TimeStamp);
            // An unknown parameter name is refused.
            Assert.Equal("Parâmetro de sistema não encontrado!", erro(() => servico.AtualizaParametroDeSistema(sessao, "NAO_EXISTE", "1")));
        }

        [Fact]
        public void Arquivos_de_uma_pasta_salvos_movidos_e_excluidos()
        {
            // Saves two files into folder 71, the second one without content, and keeps the
            // returned ids in the order they were saved.
            var ids = servico.SalvaArquivos(sessao, new[] { new ArquivoDTO { Nome = "b.pdf", IdPasta = 71, Conteudo = new byte[] { 9 } }, new ArquivoDTO { Nome = "a.txt", IdPasta = 71 } })
                             .Select(i => i.Id).ToList();
            // The folder listing puts "a.txt" before "b.pdf", which is the reverse of save order.
            Assert.Equal(new[] { ids[1], ids[0] }, servico.ListaArquivos(sessao, 71).Select(a => a.Id));
            Assert.Equal(new byte[] { 9 }, servico.ConsultaArquivo(sessao, ids[0]).Conteudo);
            // Moves only the first file to folder 72.
            servico.AlteraPastaDeDocumentosCompartilhados(sessao, new[] { ids[0] }, 72);
            Assert.Equal(new[] { ids[0] }, servico.ListaArquivos(sessao, 72).Select(a => a.Id));
            servico.ExcluiArquivos(sessao, ids);
            Assert.Empty(servico.ListaArquivos(sessao, 71));
            // After deletion, folder 71 is empty and a lookup of the file gives null.
            Assert.Null(servico.ConsultaArquivo(sessao, ids[0]));
        }

        [Fact]
        public void Permissoes_do_perfil_e_modelos_de_email_listados()
        {
            Grava(new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = 555 });
            Assert.Contains(servico.ListaPermissoesDoPerfil(sessao, 1), p => p.IdElementoDeInterface == 555);
            // Looking up a single permission by profile and element finds the row written above.
            Assert.Equal(1, servico.ConsultaPermissao(sessao, 1, 555).IdPerfil);
            // An element the profile does not hold returns null.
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
            // The permission list is read through the REST service and then saved through SOAP
            // with the same DTO type.
            var permissoes = Dados<PermissoesDeAcessoAContasCorrentesDTO>(api.ListaPermissoesDeAcessoAContasCorrentes(sessao, usuario.ToString()));
            permissoes.ContasCorrentes.Single(c => c.IdContaCorrente == conta).IsAcessoPermitido = true;
            servico.SalvaPermissoesDeAcessoAContasCorrentes(sessao, permissoes);
            permissoes = Dados<PermissoesDeAcessoAContasCorrentesDTO>(api.ListaPermissoesDeAcessoAContasCorrentes(sessao, usuario.ToString()));
            // Only the granted account is allowed when the list is read back.
            Assert.Equal(new[] { conta }, permissoes.ContasCorrentes.Where(c => c.IsAcessoPermitido).Select(c => c.IdContaCorrente));
            permissoes.ContasCorrentes.ForEach(c => c.IsAcessoPermitido = false);
            servico.SalvaPermissoesDeAcessoAContasCorrentes(sessao, permissoes);
            // Revoking every account deletes the user's rows.
            Assert.Empty(NoBanco(db => db.GetTable<PermissaoDeAcessoAContaCorrenteEntity>().Where(p => p.IdUsuario == usuario).ToList()));
        }

        [Fact]
        public void Tipos_de_documentos_salvos_e_excluidos_so_os_que_existem()
        {
            var tipo = servico.SalvaTipoDeDocumento(sessao, new Domain.entity.TipoDeDocumento { Tipo = "LAUDO SOAP" });
            // Saving a new type assigns it a non-zero id.
            Assert.NotEqual(0, tipo.Id);
            Assert.Equal("LAUDO SOAP", servico.ConsultaTipoDeDocumento(sessao, tipo.Id).Tipo);
            Assert.Contains(servico.ListaTiposDeDocumentos(sessao), t => t.Id == tipo.Id);
            // A type with no text is refused.
            Assert.Equal("Informe o tipo de documento.", erro(() => servico.SalvaTipoDeDocumento(sessao, new Domain.entity.TipoDeDocumento())));
            Assert.True(servico.ExcluiTipoDeDocumento(sessao, tipo.Id));
            // Deletion returns true when a row was removed and false when the id no longer exists.
            Assert.False(servico.ExcluiTipoDeDocumento(sessao, tipo.Id));
            // A session token that is not valid is refused before the deletion is attempted.
            Assert.Equal("Sessão inválida!", erro(() => servico.ExcluiTipoDeDocumento("sem sessao", tipo.Id)));
            Assert.Null(servico.ConsultaTipoDeDocumento(sessao, tipo.Id));
        }

        [Fact]
        public void Cache_atualizado_le_o_parametro_alterado_fora_do_servico()
        {
            // Reads the closing date through the repository's cached parameters.
            string valor() => NoBanco(db => new DataAccess.Context.Repositorio().ParametrosDeSistema.ValorDeParametro("DATA_FECHAMENTO_CONTABIL"));
            string antes = valor();
            // Changes the row directly and submits it, bypassing the service and the cache.
            NoBanco(db => { db.GetTable<ParametroDeSistemaEntity>().Cast<ParametroDeSistemaEntity>().Single(p => p.Nome == "DATA_FECHAMENTO_CONTABIL").Valor = "01/01/2001"; db.SubmitChanges(); return 0; });
            // The cached value is still the old one.
            Assert.Equal(antes, valor());
            servico.AtualizaCache(sessao);
            // AtualizaCache reloads the parameters, so the direct change becomes visible.
            Assert.Equal("01/01/2001", valor());
        }

        [Fact]
        public void Tags_salvas_com_valores_e_telas_alteradas_e_excluidas()
        {
            // A tag with two values and one association to a screen.
            var id = servico.SalvaTag(sessao, new TagDTO
            {
                Nome = "SAFRA",
                Valores = new List<TagDTO.ValorDeTag> { new TagDTO.ValorDeTag { Valor = "24/25" }, new TagDTO.ValorDeTag { Valor = "25/26" } },
                Associacoes = new List<TagDTO.Associacao> { new TagDTO.Associacao { Tela = Constants.Constants.TelasAssociaveisATags.ContasAPagarTag1, Rotulo = "Safra", Obrigatorio = true } }
            }).Id;
            var tag = servico.ConsultaTag(sessao, id);
            Assert.Equal(new[] { "24/25", "25/26" }, tag.Valores.Select(v => v.Valor).OrderBy(v => v));
            // Removes one value, renames the other and clears the associations, then saves the
            // edited DTO.
            tag.Valores.RemoveAll(v => v.Valor == "24/25");
            tag.Valores.Single().Valor = "25/26 B";
            tag.Associacoes.Clear();
            servico.SalvaTag(sessao, tag);
            tag = servico.ListaTags(sessao).Single(t => t.Id == id);
            // The saved tag holds only the renamed value and no associations, so the save replaces
            // both lists.
            Assert.Equal(("25/26 B", 0), (tag.Valores.Single().Valor, tag.Associacoes.Count));
            // The tag also appears in the reduced proxy listing, with its name.
            Assert.Contains(servico.ListaTagsProxy(sessao), t => t.Id == id && t.Nome == "SAFRA");
            servico.ExcluiTag(sessao, id);
            Assert.Null(servico.ConsultaTag(sessao, id));
            // Deleting the tag deletes its values as well.
            Assert.Empty(NoBanco(db => db.GetTable<ValorDeTagEntity>().Where(v => v.IdTag == id).ToList()));
        }

        [Fact]
        public void Retencoes_salvas_em_grupo_ou_nenhuma()
        {
            // Two retention parameters are written directly, each with value "N".
            var ids = new[] { "RETER_PIS", "RETER_COFINS" }.Select(n => Grava(new ParametroDeSistemaEntity { Nome = n, Descricao = n, Valor = "N" }).Id).ToList();
            var grupo = new ParametrosDasRetencoesDeImpostosDTO { Parametros = ids.Select(id => new ParametroDeSistemaDTO { Id = id, Valor = "S" }).ToList() };
            // Adds an id that matches no parameter to the group.
            grupo.Parametros.Add(new ParametroDeSistemaDTO { Id = 99999, Valor = "S" });
            // The unknown id makes the whole group fail.
            Assert.Equal("Parâmetro de sistema não encontrado!", erro(() => servico.SalvaParametrosDasRetencoesDeImpostos(sessao, grupo)));
            // The first parameter still holds "N", so nothing in the group was saved.
            Assert.Equal("N", servico.ConsultaParametroDeSistema(sessao, ids[0]).Valor);
            grupo.Parametros.RemoveAt(2);
            // Without the unknown id, the group saves and both parameters become "S".
            servico.SalvaParametrosDasRetencoesDeImpostos(sessao, grupo);
            Assert.All(ids, id => Assert.Equal("S", servico.ConsultaParametroDeSistema(sessao, id).Valor));
        }

        [Fact]
        public void Acesso_a_locais_de_armazenagem_concedido_e_retirado_e_a_granjas_listado()
        {
            int usuario = Grava(new UsuarioEntity { Nome = "OPERADOR SOAP LOCAIS", Senha = "S", IdPerfil = 1, Ativo = true }).Id;
            int local = Grava(new LocalDeArmazenagemEntity { Nome = "SILO SOAP", Ativo = true, IdEmpresa = 1 }).Id;
            var permissoes = servico.ListaPermissoesDeAcessoALocaisDeArmazenagem(sessao, usuario);
            permissoes.LocaisDeArmazenagem.Single(l => l.IdLocalDeArmazenagem == local).IsAcessoPermitido = true;
            // The same DTO, still without permission ids, is saved twice in a row.
            servico.SalvaPermissoesDeAcessoALocaisDeArmazenagem(sessao, permissoes);
            servico.SalvaPermissoesDeAcessoALocaisDeArmazenagem(sessao, permissoes);
            permissoes = servico.ListaPermissoesDeAcessoALocaisDeArmazenagem(sessao, usuario);
            // After the double save, the silo is the only allowed local that carries a permission
            // id.
            Assert.Equal(new[] { local }, permissoes.LocaisDeArmazenagem.Where(l => l.IsAcessoPermitido && l.IdPermissao.HasValue).Select(l => l.IdLocalDeArmazenagem));
            permissoes.LocaisDeArmazenagem.ForEach(l => l.IsAcessoPermitido = false);
            servico.SalvaPermissoesDeAcessoALocaisDeArmazenagem(sessao, permissoes);
            // Revoking every local leaves none allowed.
            Assert.DoesNotContain(servico.ListaPermissoesDeAcessoALocaisDeArmazenagem(sessao, usuario).LocaisDeArmazenagem, l => l.IsAcessoPermitido);
            int granja = Grava(new GranjaEntity { Nome = "GRANJA SOAP" }).Id;
            Grava(new PermissaoDeAcessoAGranjaEntity { IdUsuario = usuario, IdGranja = granja });
            // A granja permission row written directly shows up as allowed in the listing.
            Assert.True(servico.ListaPermissoesDeAcessoAGranjas(sessao, usuario).Granjas.Single(g => g.IdGranja == granja).IsAcessoPermitido);
        }

        [Fact]
        public void Permissoes_e_preferencias_do_usuario_da_sessao()
        {
            Grava(new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = 777 });
            // This preference belongs to user 1, the session's user.
            Grava(new PreferenciaDeColunaEntity { IdUsuario = 1, NomeDaView = "VIEW SOAP", NomeDaColuna = "VALOR", IsVisivel = false });
            int outro = Grava(new UsuarioEntity { Nome = "OUTRO SOAP", Senha = "S", IdPerfil = 1, Ativo = true }).Id;
            // This preference belongs to another user in the same view.
            Grava(new PreferenciaDeColunaEntity { IdUsuario = outro, NomeDaView = "VIEW SOAP", NomeDaColuna = "OUTRO", IsVisivel = true });
            var sincronizacao = servico.ConsultaPermissoesEPreferencias(sessao);
            Assert.Contains(sincronizacao.Permissoes, p => p.IdElementoDeInterface == 777);
            // Only the session user's column preference is returned for the view, with its
            // visibility flag.
            Assert.Equal(new[] { ("VALOR", false) }, sincronizacao.Preferencias.Where(p => p.NomeDaView == "VIEW SOAP").Select(p => (p.NomeDaColuna, p.IsVisivel)));
        }

        [Fact]
        public void Pastas_com_permissoes_excluidas_so_vazias_e_propriedades_e_reanexos_de_arquivos()
        {
            var padrao = servico.ListaPermissoesPadraoDePasta(sessao);
            // The default folder permissions include user 1 as authorized.
            Assert.True(padrao.Single(p => p.IdUsuario == 1).Autorizado);
            var pasta = servico.SalvaPasta(sessao, new PastaDTO { Nome = "CONTRATOS", Permissoes = padrao });
            Assert.Contains(servico.ListaPastas(sessao), p => p.Id == pasta.Id && p.Nome == "CONTRATOS");
            pasta.Permissoes.Single(p => p.IdUsuario == 1).Autorizado = false;
            servico.SalvaPasta(sessao, pasta);
            // Once user 1 loses authorization, the folder no longer appears in the session's
            // folder listing.
            Assert.DoesNotContain(servico.ListaPastas(sessao), p => p.Id == pasta.Id);

            int arquivo = servico.SalvaArquivo(sessao, new ArquivoDTO { Nome = "contrato.pdf", IdPasta = pasta.Id, Conteudo = new byte[] { 7 } }).Id;
            // A folder that holds a file cannot be deleted.
            Assert.Equal("Não é possível excluir a pasta porque há arquivos nela!", erro(() => servico.ExcluiPasta(sessao, pasta.Id)));
            int tipo = servico.SalvaTipoDeDocumento(sessao, new Domain.entity.TipoDeDocumento { Tipo = "CONTRATO" }).Id;
            // A file with no saved properties returns a DTO whose Id is 0 rather than null.
            Assert.Equal(0, servico.ConsultaPropriedadesDeDocumentoCompartilhado(sessao, arquivo).Id);
            servico.SalvaPropriedadesDeDocumentoCompartilhado(sessao, new PropriedadesDeDocumentoCompartilhadoDTO { IdArquivo = arquivo, IdTipoDeDocumento = tipo, Descricao = "Arrendamento" });
            // The type and the description both read back as saved.
            Assert.Equal((tipo, "Arrendamento"), (servico.ConsultaPropriedadesDeDocumentoCompartilhado(sessao, arquivo).IdTipoDeDocumento.Value, servico.ConsultaPropriedadesDeDocumentoCompartilhado(sessao, arquivo).Descricao));
            // A type a file names is not deleted.
            Assert.False(servico.ExcluiTipoDeDocumento(sessao, tipo));

            // Reattaches the file to origins 5 and 6 under the "CONTRATO DE COMPRA" origin, in
            // folder 73.
            servico.ReanexaArquivos(sessao, new[] { arquivo }, "CONTRATO DE COMPRA", new List<int> { 5, 6 }, 73);
            var anexos = servico.ListaArquivos(sessao, 73);
            // One attachment is made per origin id.
            Assert.Equal(new int?[] { 5, 6 }, anexos.Select(a => a.IdOrigem).OrderBy(i => i));
            Assert.All(anexos, a => Assert.Equal("CONTRATO DE COMPRA", a.Origem));
            // The attachments carry the original file's content.
            Assert.Equal(new byte[] { 7 }, servico.ConsultaArquivo(sessao, anexos[0].Id).Conteudo);
            servico.ExcluiArquivos(sessao, new[] { arquivo });
            // With the file gone, nothing names the type any more, so it can be deleted.
            Assert.True(servico.ExcluiTipoDeDocumento(sessao, tipo));
            // The folder is now empty, so it can be deleted.
            servico.ExcluiPasta(sessao, pasta.Id);
            Assert.Null(servico.ConsultaPasta(sessao, pasta.Id));
        }

        [Fact]
        public void Boletins_de_versoes_marcados_como_vistos_pelo_usuario()
        {
            // Two bulletins with the same publication date.
            var boletins = new[] { "5.1", "5.2" }.Select(v => Grava(new BoletimDeVersaoEntity { Versao = v, Titulo = "Versão " + v, DataDePublicacao = DateTime.Today }).Id).ToList();
            servico.RegistraVisualizacaoDeBoletinsDeVersao(sessao, new List<int> { boletins[0] });
            // Marking the same bulletin a second time is accepted.
            servico.RegistraVisualizacaoDeBoletinsDeVersao(sessao, new List<int> { boletins[0] });
            var lidos = servico.ListaBoletinsDeVersoes(sessao).Where(b => boletins.Contains(b.Id)).ToList();
            // The later version is listed first. Only the bulletin that was marked is flagged as
            // viewed.
            Assert.Equal(new[] { (boletins[1], false), (boletins[0], true) }, lidos.Select(b => (b.Id, b.IsVisualizado)));
            // The repeated marking still leaves one viewing row.
            Assert.Single(NoBanco(db => db.GetTable<VisualizacaoDeBoletimDeVersaoEntity>().Where(v => v.IdBoletimDeVersao == boletins[0]).ToList()));
        }

        [Fact]
        public void Arvore_de_permissoes_salva_por_funcionalidade_e_revertida()
        {
            Assert.Contains(servico.ListaElementosDeInterface(sessao), e => e.Id == 17);
            // The tree is grouped by functionality, and each functionality lists every profile
            // with its flag.
            var arvore = servico.ConsultaArvoreDePermissoesPorFuncionalidade(sessao);
            PermissoesPorFuncionalidadeDTO.Perfil doAdministrador(int elemento) => arvore.Funcionalidades.Single(f => f.IdElementoDeInterface == elemento).Perfis.Single(p => p.IdPerfil == 1);
            doAdministrador(17).IsPermitido = false;
            doAdministrador(1352).IsPermitido = true;
            // Turning off element 17 for the session's own profile is refused.
            Assert.Equal("Não é permitido remover a função de gerenciamento de permissões por funcionalidade do próprio perfil!", erro(() => servico.SalvaPermissoesPorFuncionalidade(sessao, arvore)));
            doAdministrador(17).IsPermitido = true;
            servico.SalvaPermissoesPorFuncionalidade(sessao, arvore);
            // With 17 kept on, the save succeeds, and the per-profile tree shows 17 still
            // permitted.
            Assert.True(servico.ConsultaArvoreDePermissoesPorPerfil(sessao).Perfis.Single(p => p.Id == 1).Elementos.Single(e => e.IdElementoDeInterface == 17).IsPermitido);
            doAdministrador(1352).IsPermitido = false;
            servico.SalvaPermissoesPorFuncionalidade(sessao, arvore);
            // Switching 1352 off removes the profile's permission row.
            Assert.Null(servico.ConsultaPermissao(sessao, 1, 1352));
            servico.RevertePermissoesPorFuncionalidade(sessao);
            // Reverting restores the permissions of the earlier version, bringing 1352 back
            // alongside 17.
            Assert.NotNull(servico.ConsultaPermissao(sessao, 1, 1352));
            Assert.NotNull(servico.ConsultaPermissao(sessao, 1, 17));
        }
    }
}
