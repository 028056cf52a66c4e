/*
 * Tests AdministracaoAPIService by calling its jobs the way the REST host does, all through one
 * shared database fixture. Each test passes the fixture's session, wraps request bodies with Corpo
 * and unwraps replies with Dados, or with Erro for a refusal. It then checks the outcome against
 * rows read directly through NoBanco, and checks the audit trail through auditoria. Rows that the
 * service has no job for are written straight to the database with Grava. When such a row is a
 * system parameter, the cached parameter list is cleared so that the service reads the new value.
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
    /// The jobs of AdministracaoAPIService called as the REST host calls them,
    /// with the administrator's session, on TESTE_ADMINISTRACAO_API.
    /// </summary>
    [Collection("AdministracaoAPI")]
    public class AdministracaoAPIServiceTests
    {
        /// <summary>
        /// Session token taken from the fixture and passed as the first argument of every service
        /// call, so all actions are recorded as the administrator's.
        /// </summary>
        private readonly string sessao;
        private readonly AdministracaoAPIService servico = new AdministracaoAPIService();

        /// <summary>
        /// The fixture comes from the "AdministracaoAPI" collection, so every test in the
        /// collection shares one database and one session.
        /// </summary>
        public AdministracaoAPIServiceTests(BancoDeAdministracaoFixture banco)
        {
            sessao = banco.Sessao;
        }

        /// <summary>
        /// Reads the audit rows for one screen name and one origin id. No ordering is applied, so
        /// the assertions that compare Acao sequences take the rows in the order the table returns
        /// them.
        /// </summary>
        private static List<TransacaoRealizadaEntity> auditoria(string tela, int id) =>
            NoBanco(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == tela && t.IdOrigem == id).ToList());

        [Fact]
        public void perfil_incluido_alterado_e_listado_com_auditoria()
        {
            var id = Dados<IdentificadorDTO>(servico.SalvaPerfil(sessao, Corpo(new PerfilDTO { Nome = "COMPRADORES" }))).Id;
            // Profile 1 already exists and the other tests use it as the administrator's profile,
            // so a newly included profile must get a larger id.
            Assert.True(id > 1);
            var perfil = Dados<List<PerfilDTO>>(servico.ListaPerfis(sessao)).Single(p => p.Id == id);
            perfil.Nome = "COMPRAS";
            // Saving a DTO that already carries an Id updates that row in place and returns the
            // same Id, instead of inserting a new profile.
            Assert.Equal(id, Dados<IdentificadorDTO>(servico.SalvaPerfil(sessao, Corpo(perfil))).Id);
            Assert.Contains(Dados<List<PerfilDTO>>(servico.ListaPerfis(sessao)), p => p.Id == id && p.Nome == "COMPRAS");
            // One inclusion followed by one alteration of the same profile leaves exactly these
            // two audit actions under its id.
            Assert.Equal(new[] { "INCLUSÃO", "ALTERAÇÃO" }, auditoria("PERFIS DE USUÁRIOS", id).Select(t => t.Acao));
        }

        [Fact]
        public void conta_de_email_salva_consultada_e_excluida_salvo_a_das_ordens_de_compra()
        {
            var conta = new ContaDeEmailDTO { Descricao = "COMPRAS", ServidorSMTP = "smtp.exemplo", Porta = 587, Usuario = "compras", Senha = "x", IsSslHabilitado = true };
            var id = Dados<IdentificadorDTO>(servico.SalvaContaDeEmail(sessao, Corpo(conta))).Id;
            var lida = Dados<ContaDeEmailDTO>(servico.ConsultaContaDeEmail(sessao, id.ToString()));
            // Compares the reloaded host, port and SSL flag in a single tuple, so a mismatch in
            // any one of them fails the test.
            Assert.Equal(("smtp.exemplo", 587, true), (lida.ServidorSMTP, lida.Porta, lida.IsSslHabilitado));
            lida.Porta = 465;
            Dados<IdentificadorDTO>(servico.SalvaContaDeEmail(sessao, Corpo(lida)));
            Assert.Equal(465, Dados<List<ContaDeEmailDTO>>(servico.ListaContasDeEmail(sessao)).Single(c => c.Id == id).Porta);
            // An account saved with no port set is refused with the port message, so validation
            // runs before anything is written.
            Assert.Equal("Porta do servidor SMTP inválida!", Erro(servico.SalvaContaDeEmail(sessao, Corpo(new ContaDeEmailDTO { Descricao = "X", ServidorSMTP = "s" }))));

            var daOrdem = Dados<IdentificadorDTO>(servico.SalvaContaDeEmail(sessao, Corpo(new ContaDeEmailDTO { Descricao = "OC", ServidorSMTP = "s", Porta = 25 }))).Id;
            // Registers the second account as the purchase-order sender by writing the system
            // parameter directly. Because that write bypasses the service, the cache is cleared on
            // the next line; without that step the service would not see the parameter.
            Grava(new ParametroDeSistemaEntity { Nome = "ID_CONTA_EMAIL_ORDENS_DE_COMPRA", Valor = daOrdem.ToString() });
            DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
            // Deleting the account named in that parameter is refused, while deleting the other
            // account on the next line succeeds.
            Assert.Equal("Não é possível excluir porque a conta é utilizada para envio de ordens de compra!", Erro(servico.ExcluiContaDeEmail(sessao, Corpo(daOrdem))));
            Assert.True(servico.ExcluiContaDeEmail(sessao, Corpo(id)).IsSucesso);
            // After deletion, a lookup returns success with null data, but a second deletion of
            // the same id returns the "not found" refusal.
            Assert.Null(Dados<ContaDeEmailDTO>(servico.ConsultaContaDeEmail(sessao, id.ToString())));
            Assert.Equal("Conta não encontrada!", Erro(servico.ExcluiContaDeEmail(sessao, Corpo(id))));
            // The included account, altered once and then deleted, leaves three audit actions in
            // that order.
            Assert.Equal(new[] { "INCLUSÃO", "ALTERAÇÃO", "EXCLUSÃO" }, auditoria("CONTAS DE E-MAIL", id).Select(t => t.Acao));
        }

        [Fact]
        public void arquivos_vinculados_a_notas_listados_por_origem_extensao_e_id()
        {
            // Saves one file linked to a supplier invoice and returns its id. The last content
            // byte is the invoice number cast to byte, so 901 wraps around to 133 (901 − 768).
            Func<string, int, int> salva = (nome, idNota) => Dados<IdentificadorDTO>(servico.SalvaArquivo(sessao, Corpo(new ArquivoDTO
            {
                Nome = nome, Origem = "Nota Fiscal de Fornecedor", IdOrigem = idNota, Conteudo = new byte[] { 1, 2, (byte)idNota }
            }))).Id;
            // Two files belong to invoice 901 (one XML, one PDF) and one XML belongs to invoice
            // 902. The differing letter case in the names is used by the XML listing below.
            int xml = salva("NFE-901.XML", 901), pdf = salva("danfe-901.pdf", 901), outro = salva("nfe-902.xml", 902);
            var vinculados = Dados<DocumentosVinculadosDTO>(servico.ListaDocumentosVinculados(sessao, "Nota Fiscal de Fornecedor", "901"));
            // The PDF is expected before the XML even though the XML was saved first, so this
            // listing is not ordered by id. Invoice 902's file is left out because of the origin
            // id.
            Assert.Equal(new[] { pdf, xml }, vinculados.Documentos.Select(d => d.Id));
            // The linked-documents listing returns metadata only, with no file content.
            Assert.All(vinculados.Documentos, d => Assert.Null(d.Conteudo));
            // Each document carries the name of the user who saved it, here the session's
            // administrator.
            Assert.Equal("ADMINISTRADOR", vinculados.Documentos[0].NomeDoUsuario);

            // Both "NFE-901.XML" and "nfe-902.xml" come back and the PDF does not, so the
            // extension match ignores case. This listing, unlike the one above, includes the
            // content.
            var xmls = Dados<List<ArquivoDTO>>(servico.ListaXmlsDeNotasFiscaisDeEntrada(sessao, Corpo(new[] { 901, 902 })));
            Assert.Equal(new[] { xml, outro }, xmls.Select(a => a.Id));
            // This is the first XML's content, with its last byte wrapped from 901 to 133 as
            // traced above.
            Assert.Equal(new byte[] { 1, 2, 133 }, xmls[0].Conteudo);
            // Id 999 matches no file and is simply left out of the result, with no error.
            Assert.Equal(new[] { pdf }, Dados<List<ArquivoDTO>>(servico.ListaArquivosUsandoId(sessao, Corpo(new[] { pdf, 999 }))).Select(a => a.Id));

            // A file is renamed by reading the full DTO back, changing its name and saving it
            // again.
            var renomeado = Dados<List<ArquivoDTO>>(servico.ListaArquivosUsandoId(sessao, Corpo(new[] { pdf }))).Single();
            renomeado.Nome = "DANFE.pdf";
            Dados<IdentificadorDTO>(servico.SalvaArquivo(sessao, Corpo(renomeado)));
            Assert.Equal("DANFE.pdf", Dados<List<ArquivoDTO>>(servico.ListaArquivosUsandoId(sessao, Corpo(new[] { pdf }))).Single().Nome);
            // An empty ArquivoDTO is refused for its missing name.
            Assert.Equal("Nome do arquivo não informado!", Erro(servico.SalvaArquivo(sessao, Corpo(new ArquivoDTO()))));
            // The PDF's inclusion and rename are audited under the file id.
            Assert.Equal(new[] { "INCLUSÃO", "ALTERAÇÃO" }, auditoria("COMPARTILHAMENTO DE DOCUMENTOS", pdf).Select(t => t.Acao));
        }

        /// <summary>
        /// Writes an active user on profile 1 straight to the database and returns the new user's
        /// id.
        /// </summary>
        private int usuario(string nome) => Grava(new UsuarioEntity { Nome = nome, Senha = "S", IdPerfil = 1, Ativo = true }).Id;

        [Fact]
        public void acesso_a_empresas_concedido_e_retirado_e_a_lista_das_permitidas_relida()
        {
            int operador = usuario("OPERADOR EMPRESAS");
            int a = Grava(new EmpresaEntity { Nome = "AGRO A", Ativa = true }).Id, b = Grava(new EmpresaEntity { Nome = "AGRO B", Ativa = true }).Id;
            var permissoes = Dados<PermissoesDeAcessoAEmpresasDTO>(servico.ListaPermissoesDeAcessoAEmpresas(sessao, operador.ToString()));
            // A freshly written user starts with no company access.
            Assert.DoesNotContain(permissoes.Empresas, e => e.IsAcessoPermitido);
            // Marks only the two new companies as allowed; every other entry in the list is set to
            // false.
            permissoes.Empresas.ForEach(e => e.IsAcessoPermitido = e.IdEmpresa == a || e.IdEmpresa == b);
            Assert.True(servico.SalvaPermissoesDeAcessoAEmpresas(sessao, Corpo(permissoes)).IsSucesso);
            // Reads the allowed company ids as the repository sees them for the operator. It first
            // sets the working unit's user id to the operator, so the repository answers for that
            // user rather than for the session's.
            Func<List<int>> permitidas = () => NoBanco(db =>
            {
                WorkingUnit_Usuario(operador);
                return new DataAccess.Repository.EmpresaRepository().ListaIdsDasEmpresasPermitidas().OrderBy(i => i).ToList();
            });
            Assert.Equal(new[] { a, b }, permitidas());

            // Reads the list again so that the entries carry the permission ids assigned by the
            // previous save.
            permissoes = Dados<PermissoesDeAcessoAEmpresasDTO>(servico.ListaPermissoesDeAcessoAEmpresas(sessao, operador.ToString()));
            var idPermissaoA = permissoes.Empresas.Single(e => e.IdEmpresa == a).IdPermissao;
            Assert.NotNull(idPermissaoA);
            permissoes.Empresas.Single(e => e.IdEmpresa == b).IsAcessoPermitido = false;
            // Saves with B switched off and A still on, in the same list that holds A's existing
            // permission id.
            Assert.True(servico.SalvaPermissoesDeAcessoAEmpresas(sessao, Corpo(permissoes)).IsSucesso);
            // The saved permission is kept (same row) and the cached list is read again.
            Assert.Equal(idPermissaoA, Dados<PermissoesDeAcessoAEmpresasDTO>(servico.ListaPermissoesDeAcessoAEmpresas(sessao, operador.ToString()))
                                           .Empresas.Single(e => e.IsAcessoPermitido).IdPermissao);
            // Only A remains allowed, which shows that the revoked permission is not served from
            // an earlier cached read.
            Assert.Equal(new[] { a }, permitidas());
            // Each of the two saves writes one audit row under the operator's user id.
            Assert.Equal(2, auditoria("PERMISSÕES DE USUÁRIO DE ACESSO A EMPRESAS", operador).Count);
        }

        /// <summary>
        /// Sets the current working unit's user id, which repository queries that depend on the
        /// current user then use.
        /// </summary>
        private static void WorkingUnit_Usuario(int idUsuario) => DataAccess.Context.WorkingUnit.GetDb().IdUsuario = idUsuario;

        [Fact]
        public void acesso_a_centros_de_custos_concedido_e_retirado()
        {
            int operador = usuario("OPERADOR CC");
            int cc = Grava(new CentroDeCustoEntity { Nome = "LAVOURA 1", Ativo = true, IdUnidade = 1 }).Id;
            var permissoes = Dados<PermissoesDeAcessoACentrosDeCustosDTO>(servico.ListaPermissoesDeAcessoACentrosDeCustos(sessao, operador.ToString()));
            // Single fails if the new cost center is missing from the list, so the listing must
            // include every cost center and not only the granted ones.
            permissoes.CentrosDeCustos.Single(c => c.IdCentroDeCustos == cc).IsAcessoPermitido = true;
            Assert.True(servico.SalvaPermissoesDeAcessoACentrosDeCustos(sessao, Corpo(permissoes)).IsSucesso);
            permissoes = Dados<PermissoesDeAcessoACentrosDeCustosDTO>(servico.ListaPermissoesDeAcessoACentrosDeCustos(sessao, operador.ToString()));
            Assert.Equal(new[] { cc }, permissoes.CentrosDeCustos.Where(c => c.IsAcessoPermitido).Select(c => c.IdCentroDeCustos));
            permissoes.CentrosDeCustos.ForEach(c => c.IsAcessoPermitido = false);
            Assert.True(servico.SalvaPermissoesDeAcessoACentrosDeCustos(sessao, Corpo(permissoes)).IsSucesso);
            // Clearing every flag and saving deletes the user's permission rows rather than
            // leaving them with the flag off.
            Assert.Empty(NoBanco(db => db.GetTable<PermissaoDeAcessoACentroDeCustoEntity>().Where(p => p.IdUsuario == operador).ToList()));
        }

        [Fact]
        public void acesso_a_unidades_de_negocios_concedido()
        {
            int operador = usuario("OPERADOR UN");
            int un = Grava(new UnidadeDeNegocioEntity { Nome = "FAZENDA SUL", Ativa = true }).Id;
            var permissoes = Dados<PermissoesDeAcessoAUnidadesDeNegociosDTO>(servico.ListaPermissoesDeAcessoAUnidadesDeNegocios(sessao, operador.ToString()));
            permissoes.Unidades.Single(u => u.IdUnidadeDeNegocio == un).IsAcessoPermitido = true;
            Assert.True(servico.SalvaPermissoesDeAcessoAUnidadesDeNegocios(sessao, Corpo(permissoes)).IsSucesso);
            // Checks the stored rows directly: exactly one business-unit permission, for the unit
            // that was granted.
            Assert.Equal(new[] { un }, NoBanco(db => db.GetTable<PermissaoDeAcessoAUnidadeDeNegocioEntity>().Where(p => p.IdUsuario == operador).Select(p => p.IdUnidadeDeNegocio).ToList()));
        }

        [Fact]
        public void uso_de_naturezas_de_operacao_concedido()
        {
            int operador = usuario("OPERADOR NAT");
            int venda = Grava(new NaturezaDeOperacaoEntity { Nome = "VENDA", IdTipo = 1, IsAtiva = true }).Id;
            var permissoes = Dados<PermissoesDeAcessoANaturezasDeOperacoesDTO>(servico.ListaPermissoesDeAcessoANaturezasDeOperacoes(sessao, operador.ToString()));
            permissoes.Naturezas.Single(n => n.IdNatureza == venda).IsAcessoPermitido = true;
            Assert.True(servico.SalvaPermissoesDeAcessoANaturezasDeOperacoes(sessao, Corpo(permissoes)).IsSucesso);
            // Only the granted nature of operation is stored for the operator.
            Assert.Equal(new[] { venda }, NoBanco(db => db.GetTable<PermissaoDeAcessoANaturezaDeOperacaoEntity>().Where(p => p.IdUsuario == operador).Select(p => p.IdNatureza).ToList()));
        }

        [Fact]
        public void contas_correntes_listadas_com_o_acesso_do_usuario()
        {
            int operador = usuario("OPERADOR CONTAS");
            int c1 = Grava(new ContaCorrenteEntity { IdEmpresa = 1, Descricao = "BANCO 1 - 123" }).Id, c2 = Grava(new ContaCorrenteEntity { IdEmpresa = 1, Descricao = "BANCO 2 - 456" }).Id;
            int permissao = Grava(new PermissaoDeAcessoAContaCorrenteEntity { IdUsuario = operador, IdContaCorrente = c2 }).Id;
            // Other bank accounts may already exist in the shared database, so only the two
            // created here are compared.
            var contas = Dados<PermissoesDeAcessoAContasCorrentesDTO>(servico.ListaPermissoesDeAcessoAContasCorrentes(sessao, operador.ToString())).ContasCorrentes.Where(c => c.IdContaCorrente == c1 || c.IdContaCorrente == c2);
            // A → no permission row, so it is reported as not allowed with a null permission id. B
            // → has the row written above, so it is reported as allowed and carries that row's id.
            Assert.Equal(new[] { (c1, false, (int?)null), (c2, true, (int?)permissao) }, contas.Select(c => (c.IdContaCorrente, c.IsAcessoPermitido, c.IdPermissao)));
        }

        [Fact]
        public void transacoes_listadas_por_origem_e_por_varias_origens()
        {
            var p1 = Dados<IdentificadorDTO>(servico.SalvaPerfil(sessao, Corpo(new PerfilDTO { Nome = "AUDITADO 1" }))).Id;
            var conta = Dados<IdentificadorDTO>(servico.SalvaContaDeEmail(sessao, Corpo(new ContaDeEmailDTO { Descricao = "AUD", ServidorSMTP = "s", Porta = 25 }))).Id;
            // The new profile has exactly one audit row, which records the session user's name and
            // the client computer name.
            var perfil = Dados<TransacoesRealizadasDTO>(servico.ListaTransacoesRealizadasDaOrigem(sessao, "PERFIS DE USUÁRIOS", p1.ToString())).Transacoes.Single();
            Assert.Equal(("ADMINISTRADOR", "TESTE-ADM"), (perfil.NomeDoUsuario, perfil.NomeDoComputadorCliente));
            // Asks for the audit rows of two origins in one call, each origin given as a screen
            // name plus an origin id.
            var ambas = Dados<TransacoesRealizadasDTO>(servico.ListaTransacoesRealizadasPorOrigens(sessao, Corpo(new List<FiltroDeOrigemDeTransacaoRealizadaDTO>
            {
                new FiltroDeOrigemDeTransacaoRealizadaDTO { Tela = "PERFIS DE USUÁRIOS", IdOrigem = p1 },
                new FiltroDeOrigemDeTransacaoRealizadaDTO { Tela = "CONTAS DE E-MAIL", IdOrigem = conta }
            })));
            // The e-mail account's row comes first even though the profile was saved first.
            Assert.Equal(new[] { "CONTAS DE E-MAIL", "PERFIS DE USUÁRIOS" }, ambas.Transacoes.Select(t => t.Tela));
        }

        [Fact]
        public void data_de_fechamento_e_parametros_salvos_e_o_cache_relido()
        {
            // A date after today is refused.
            Assert.Equal("Operação não permitida para data futura!", Erro(servico.SalvaDataDeFechamentoContabil(sessao, Corpo(DateTime.Today.AddDays(1)))));
            // A date in 1700 is refused with the generic invalid-date message.
            Assert.Equal("Data inválida!", Erro(servico.SalvaDataDeFechamentoContabil(sessao, Corpo(new DateTime(1700, 1, 1)))));
            // Reads the closing-date parameter row up front, because its id is the key of the
            // audit rows checked below.
            var fechamento = NoBanco(db => db.GetTable<ParametroDeSistemaEntity>().Single(p => p.Nome == "DATA_FECHAMENTO_CONTABIL"));
            var tolerancia = Grava(new ParametroDeSistemaEntity { Nome = "TOLERANCIA_TESTE", Valor = "1" });
            // The tolerance parameter was written directly, so the cache is cleared before reading
            // it through the repository.
            DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
            Func<string, string> valor = nome => NoBanco(db => new DataAccess.Repository.ParametroDeSistemaRepository().ValorDeParametro(nome));
            Assert.Equal("1", valor("TOLERANCIA_TESTE"));

            Assert.True(servico.SalvaDataDeFechamentoContabil(sessao, Corpo(new DateTime(2025, 1, 31))).IsSucesso);
            // The saved closing date is stored as day/month/year text.
            Assert.Equal("31/01/2025", valor("DATA_FECHAMENTO_CONTABIL"));
            // The parameter's audit entry records the new value in its text.
            Assert.Contains(auditoria("PARÂMETROS DE SISTEMA", fechamento.Id), t => t.Parametros == "Alterado para 31/01/2025");

            // Id 9999 matches no parameter, and the batch still succeeds while updating the
            // parameter that does exist.
            Assert.True(servico.SalvaParametrosDeSistema(sessao, Corpo(new List<ParametroDeSistemaDTO>
            {
                new ParametroDeSistemaDTO { Id = tolerancia.Id, Valor = "5" }, new ParametroDeSistemaDTO { Id = 9999, Valor = "X" }
            })).IsSucesso);
            Assert.Equal("5", valor("TOLERANCIA_TESTE"));
        }

        [Fact]
        public void notificacoes_do_usuario_do_perfil_e_de_todos_sem_as_vencidas()
        {
            // Writes a notification straight to the database. A null user or profile leaves that
            // target open, and a null expiry means the notification never expires.
            Func<string, int?, int?, DateTime?, int> notifica = (titulo, usuario, perfil, expira) => Grava(new NotificacaoDoSistemaEntity
            {
                DataEHora = DateTime.Now, Titulo = titulo, IdUsuario = usuario, IdPerfil = perfil, DataDeExpiracao = expira
            }).Id;
            // These three should be visible to the session: one for everyone, one for user 1 with
            // a future expiry, and one for profile 1.
            int todos = notifica("A TODOS", null, null, null), minha = notifica("AO ADMINISTRADOR", 1, null, DateTime.Now.AddDays(1)),
                doPerfil = notifica("AO PERFIL", null, 1, null);
            // These three should be hidden: one for another user, one for another profile, and one
            // already expired.
            notifica("A OUTRO", 999, null, null); notifica("A OUTRO PERFIL", null, 999, null); notifica("VENCIDA", null, null, DateTime.Now.AddDays(-1));
            var notificacoes = Dados<List<NotificacaoDoSistemaDTO>>(servico.ListaNotificacoesDoSistema(sessao));
            // The expected order is the reverse of creation, so the newest notification comes
            // first.
            Assert.Equal(new[] { doPerfil, minha, todos }, notificacoes.Select(n => n.Id));
        }

        [Fact]
        public void permissoes_por_perfil_salvas_numa_nova_versao_sem_tirar_a_17_do_proprio_perfil()
        {
            // Builds one profile's element list, where a negative element id marks that element as
            // not permitted.
            Func<int, int[], PermissoesPorPerfilDTO.Perfil> perfil = (id, elementos) => new PermissoesPorPerfilDTO.Perfil
            {
                Id = id, Elementos = elementos.Select(e => new PermissoesPorPerfilDTO.Elemento { IdElementoDeInterface = e, IsPermitido = e > 0 }).ToList()
            };
            var outro = Grava(new PerfilEntity { Nome = "OPERADORES" }).Id;
            // Profile 1 lists element 1352 twice, and the other profile marks element -21 as not
            // permitted.
            var arvore = new PermissoesPorPerfilDTO { Perfis = new List<PermissoesPorPerfilDTO.Perfil> { perfil(1, new[] { 17, 1352, 1352 }), perfil(outro, new[] { 20, -21 }) } };
            Assert.True(servico.SalvaPermissoesPorPerfil(sessao, Corpo(arvore)).IsSucesso);
            var gravadas = NoBanco(db => db.GetTable<PermissaoPorFuncionalidadeEntity>().ToList());
            // The duplicate 1352 becomes one row and the non-permitted -21 stores nothing, which
            // leaves three rows.
            Assert.Equal(new[] { (1, 17), (1, 1352), (outro, 20) }, gravadas.Select(p => (p.IdPerfil, p.IdElementoDeInterface)).OrderBy(p => p.Item1).ThenBy(p => p.Item2));
            var versao = NoBanco(db => db.GetTable<VersaoDePermissaoPorFuncionalidadeEntity>().ToList()).Last();
            // Every stored permission points to the newest permission version.
            Assert.All(gravadas, p => Assert.Equal(versao.Id, p.IdVersao));
            // Saving the tree writes a single audit row, keyed by the new version id.
            Assert.Single(auditoria("PERMISSÕES POR FUNCIONALIDADE", versao.Id));

            // Dropping element 17 from the caller's own profile is refused and nothing changes.
            arvore.Perfis[0] = perfil(1, new[] { 1352 });
            Assert.Equal("Não é permitido remover a função de gerenciamento de permissões por funcionalidade do próprio perfil!", Erro(servico.SalvaPermissoesPorPerfil(sessao, Corpo(arvore))));
            // The refused save leaves the three rows untouched.
            Assert.Equal(3, NoBanco(db => db.GetTable<PermissaoPorFuncionalidadeEntity>().Count()));
            // No new version was created by the refused save.
            Assert.Equal(versao.Id, NoBanco(db => db.GetTable<VersaoDePermissaoPorFuncionalidadeEntity>().ToList()).Last().Id);
        }

        [Fact]
        public void modelo_de_email_da_empresa_ou_o_geral()
        {
            // One template with no company, which acts as the general one, and one template for
            // company 7.
            Grava(new ModeloDeEmailEntity { Tipo = "ORDEM DE COMPRA", Assunto = "Ordem de compra", Corpo = "Segue a ordem." });
            Grava(new ModeloDeEmailEntity { Tipo = "ORDEM DE COMPRA", IdEmpresa = 7, Assunto = "OC da filial", Corpo = "Filial." });
            // Company 7 gets its own template.
            Assert.Equal("OC da filial", Dados<ModeloDeEmailDTO>(servico.ConsultaModeloDeEmail(sessao, "ORDEM DE COMPRA", "7")).Assunto);
            // Company 8 has no template of its own, so the general one is returned.
            Assert.Equal("Ordem de compra", Dados<ModeloDeEmailDTO>(servico.ConsultaModeloDeEmail(sessao, "ORDEM DE COMPRA", "8")).Assunto);
            // A type with no template at all returns null data rather than an error.
            Assert.Null(Dados<ModeloDeEmailDTO>(servico.ConsultaModeloDeEmail(sessao, "COTAÇÃO", "7")));
        }
    }
}
