/*
 * Administration operations over profiles, users, permissions, system parameters, shared folders
 * and files, bulletins, document types, tags and the cache. Every public operation goes through
 * one of two private wrappers. consulta validates the session, opens the session's unit of work,
 * runs a read and closes the unit. altera does the same around a transaction and hands the change
 * a new Repositorio, committing afterwards or rolling back and rethrowing. Most changes validate,
 * set business objects on the Repositorio, submit, then record an audit entry inside that same
 * transaction, so an exception from the audit call undoes the change too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BusinessObjects.manager;
using DataAccess.Cache;
using DataAccess.Context;
using DataAccess.DAO;
using DataAccess.Reader;
using DataTransfer.DTO;
using DataTransfer.Proxy;
using Domain.Administracao;
using Domain.entity;

namespace VeldeVik.services
{
    /// <summary>
    /// The SOAP administration service: typed parameters, results returned directly, a refused
    /// operation throws (the host turns it into a fault). Each operation works on a unit of the
    /// session; changes run in a transaction and are audited.
    /// </summary>
    public class AdministracaoService : IAdministracaoService
    {
        /// <summary>
        /// Read-only wrapper: no transaction is opened. The session is validated before the try, so
        /// an invalid session throws without Init or FinalizeWork ever running. Once Init has run,
        /// FinalizeWork runs whether leitura returns or throws.
        /// </summary>
        private static T consulta<T>(string sessionId, Func<T> leitura)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                return leitura();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Write wrapper: the change gets a new Repositorio and runs between StartTransaction and
        /// CommitTransaction. Operations with nothing to answer return 0 only because the lambda
        /// must yield a T.
        /// </summary>
        private static T altera<T>(string sessionId, Func<Repositorio, T> alteracao)
        {
            // Validated outside the try, so a rejected session never reaches RollbackTransaction
            // or FinalizeWork.
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                // The result is taken before the commit but returned only after it succeeds; if
                // the commit throws, the catch below rolls back.
                T resultado = alteracao(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            catch
            {
                // Any exception from the change, its submits, the audit or the commit rolls back
                // everything done in this call; the bare throw keeps the original exception and
                // stack trace for the host.
                WorkingUnit.RollbackTransaction();
                throw;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #region Elementos de interface e árvores de permissões

        public IEnumerable<ElementoDeInterfaceDTO> ListaElementosDeInterface(string sessionId)
        {
            return consulta(sessionId, () => new PermissaoPorFuncionalidadeReader().ListaElementosDeInterface());
        }

        public PermissoesPorPerfilDTO ConsultaArvoreDePermissoesPorPerfil(string sessionId)
        {
            return consulta(sessionId, () => new PermissaoPorFuncionalidadeReader().ConsultaArvorePorPerfil());
        }

        public PermissoesPorFuncionalidadeDTO ConsultaArvoreDePermissoesPorFuncionalidade(string sessionId)
        {
            return consulta(sessionId, () => new PermissaoPorFuncionalidadeReader().ConsultaArvorePorFuncionalidade());
        }

        #endregion

        #region Permissões por funcionalidade

        /// <summary>
        /// The tree becomes a new version of every profile's permissions; the session's profile
        /// must keep the management of permissions (element 17).
        /// </summary>
        public void SalvaPermissoesPorFuncionalidade(string sessionId, PermissoesPorFuncionalidadeDTO permissoes)
        {
            altera(sessionId, repo =>
            {
                UsuarioDTO usuario = SessionController.GetSession(sessionId).Usuario;
                var porPerfil = new PermissoesPorPerfilDTO
                {
                    Perfis = permissoes.Funcionalidades.SelectMany(f => f.Perfis.Select(p => (f.IdElementoDeInterface, p)))
                        .GroupBy(e => e.p.IdPerfil)
                        .Select(g => new PermissoesPorPerfilDTO.Perfil
                        {
                            Id = g.Key,
                            Elementos = g.Select(e => new PermissoesPorPerfilDTO.Elemento { IdElementoDeInterface = e.IdElementoDeInterface, IsPermitido = e.p.IsPermitido }).ToList()
                        }).ToList()
                };
                var versao = new VersaoDePermissaoPorFuncionalidadeBO { DataEHora = DateTime.Now, IdUsuario = usuario.Id, Repositorio = repo };
                // The version is included and submitted before Cria builds the permissions from
                // it, and its Id is later used in the audit entry.
                repo.VersoesDePermissoesPorFuncionalidade.IncluiVersao(versao);
                repo.SubmitChanges();
                var novas = new PermissaoPorFuncionalidadeBuilder().Cria(versao, porPerfil);
                // The check runs before the new permissions are included, and its exception makes
                // altera roll back the version already submitted.
                verificaGerenciamentoDePermissoes(novas, usuario);
                repo.PermissoesPorFuncionalidade.IncluiPermissoes(novas);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.PermissoesPorFuncionalidade, "INCLUSÃO", versao.Id);
                return 0;
            });
        }

        /// <summary>
        /// Undoes the last save of the tree: the version before it comes back.
        /// </summary>
        public void RevertePermissoesPorFuncionalidade(string sessionId)
        {
            altera(sessionId, repo =>
            {
                // The restored permissions are checked just like a save, so a revert cannot leave
                // the session's profile without element 17.
                var restauradas = repo.PermissoesPorFuncionalidade.RevertePermissoes();
                verificaGerenciamentoDePermissoes(restauradas, SessionController.GetSession(sessionId).Usuario);
                repo.SubmitChanges();
                // The audit records the version of the first restored permission. It records 0
                // when that IdVersao is null or nothing was restored.
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.PermissoesPorFuncionalidade, "REVERSÃO", restauradas.Select(p => p.IdVersao ?? 0).FirstOrDefault());
                return 0;
            });
        }

        private static void verificaGerenciamentoDePermissoes(List<PermissaoPorFuncionalidadeBO> permissoes, UsuarioDTO usuario)
        {
            // Passes when any permission in the list has element 17 and the session user's
            // profile; when none does, the exception rolls back the whole save or revert.
            if (!permissoes.Any(p => p.IdElementoDeInterface == 17 && p.IdPerfil == usuario.IdPerfil))
                throw new Exception("Não é permitido remover a função de gerenciamento de permissões por funcionalidade do próprio perfil!");
        }

        public List<PermissaoPorFuncionalidadeDTO> ListaPermissoesDoPerfil(string sessionId, int idPerfil)
        {
            return consulta(sessionId, () => new PermissaoPorFuncionalidadeReader().ListaPermissoesDoPerfil(idPerfil));
        }

        public PermissaoPorFuncionalidadeDTO ConsultaPermissao(string sessionId, int idPerfil, int idElementoDeInterface)
        {
            return consulta(sessionId, () => new PermissaoPorFuncionalidadeReader().ConsultaPermissao(idPerfil, idElementoDeInterface));
        }

        #endregion

        #region Usuários

        public List<UsuarioDTO> ListaUsuarios(string sessionId)
        {
            return consulta(sessionId, () => new UsuarioReader().ListaUsuarios());
        }

        public List<UsuarioDTO> ListaUsuariosAtivosComPermissao(string sessionId, int idEmpresa, int idElementoDeInterface)
        {
            return consulta(sessionId, () => new UsuarioReader().ListaUsuariosAtivosComPermissao(idEmpresa, idElementoDeInterface));
        }

        public UsuarioDTO ConsultaUsuario(string sessionId, int id)
        {
            return consulta(sessionId, () => new UsuarioReader().ConsultaUsuario(id));
        }

        /// <summary>
        /// A new user needs a name not in use, a profile that exists and a password; an existing
        /// one keeps its password (AlteraSenhaDeUsuario changes it).
        /// </summary>
        public IdentificadorDTO SalvaUsuario(string sessionId, UsuarioDTO usuarioDTO)
        {
            return altera(sessionId, repo =>
            {
                // Id 0 means a new user whose password comes from the DTO. Any other Id loads the
                // stored user, whose password this method leaves unchanged.
                UsuarioBO usuario = usuarioDTO.Id == 0 ? new UsuarioBO { Senha = usuarioDTO.Senha } : repo.Usuarios.Consulta(usuarioDTO.Id);
                if (usuario == null)
                    throw new Exception("Usuário não encontrado!");
                if (string.IsNullOrWhiteSpace(usuarioDTO.Nome))
                    throw new Exception("Nome do usuário não informado!");
                // The name is looked up trimmed, as it is stored. Example: saving user 5 under
                // user 5's own name passes, but saving it under user 7's name is refused. For a
                // new user (Id 0), any existing user with that name is refused.
                var homonimo = repo.Usuarios.Consulta(usuarioDTO.Nome.Trim());
                if (homonimo != null && homonimo.Id != usuarioDTO.Id)
                    throw new Exception("Já existe um usuário com este nome!");
                if (repo.Perfis.ConsultaPerfil(usuarioDTO.IdPerfil) == null)
                    throw new Exception("Perfil não encontrado!");
                // Checked only after the name and profile pass. IsNullOrEmpty refuses null and "",
                // but accepts a password of spaces.
                if (usuarioDTO.Id == 0 && string.IsNullOrEmpty(usuarioDTO.Senha))
                    throw new Exception("Senha do usuário não informada!");
                usuario.Repositorio = repo;
                usuario.Nome = usuarioDTO.Nome.Trim();
                usuario.IdPerfil = usuarioDTO.IdPerfil;
                usuario.Ativo = usuarioDTO.Ativo;
                // A null purchase limit is stored as 0, and a null TimeStamp keeps the one already
                // on the user.
                usuario.ValorAlcadaCompras = usuarioDTO.ValorAlcadaCompras ?? 0m;
                usuario.TimeStamp = usuarioDTO.TimeStamp ?? usuario.TimeStamp;
                repo.Usuarios.SalvaUsuario(usuario);
                repo.SubmitChanges();
                // The action is chosen from the DTO's Id, since usuario.Id is filled for new and
                // existing users alike by now; the returned Identificador is read after
                // SubmitChanges.
                new TransacaoRealizadaService().Salva(sessionId, "USUÁRIOS", usuarioDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", usuario.Id);
                return usuario.Identificador;
            });
        }

        /// <summary>
        /// The session's own user cannot be deleted.
        /// </summary>
        public void ExcluiUsuario(string sessionId, int id)
        {
            altera(sessionId, repo =>
            {
                // Compared with the user of the session before any deletion, so the refusal leaves
                // nothing to roll back.
                if (SessionController.GetSession(sessionId).Usuario.Id == id)
                    throw new Exception("Não é permitido excluir o próprio usuário!");
                repo.Usuarios.ExcluiUsuario(id);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, "USUÁRIOS", "EXCLUSÃO", id);
                return 0;
            });
        }

        public void AlteraSenhaDeUsuario(string sessionId, int idUsuario, string novaSenha)
        {
            altera(sessionId, repo =>
            {
                // Checked before the lookup; as in SalvaUsuario, only null or "" is refused.
                if (string.IsNullOrEmpty(novaSenha))
                    throw new Exception("Senha do usuário não informada!");
                UsuarioBO usuario = repo.Usuarios.Consulta(idUsuario);
                if (usuario == null)
                    throw new Exception("Usuário não encontrado!");
                usuario.Senha = novaSenha;
                repo.Usuarios.SalvaUsuario(usuario);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, "USUÁRIOS", "ALTERAÇÃO DE SENHA", idUsuario);
                return 0;
            });
        }

        #endregion

        #region Perfis

        public List<PerfilDTO> ListaPerfis(string sessionId)
        {
            return consulta(sessionId, () => new PerfilReader().ListaPerfis());
        }

        public PerfilDTO ConsultaPerfil(string sessionId, int id)
        {
            // Reads every profile and filters in memory; null when no profile has the id.
            return consulta(sessionId, () => new PerfilReader().ListaPerfis().FirstOrDefault(p => p.Id == id));
        }

        public IdentificadorDTO SalvaPerfil(string sessionId, PerfilDTO perfilDTO)
        {
            return altera(sessionId, repo =>
            {
                // Id 0 creates a profile; otherwise the stored one is loaded and Atualiza copies
                // the DTO onto it.
                PerfilBO perfil = perfilDTO.Id == 0 ? new PerfilBO() : repo.Perfis.ConsultaPerfil(perfilDTO.Id);
                if (perfil == null)
                    throw new Exception("Perfil não encontrado!");
                perfil.Repositorio = repo;
                perfil.Atualiza(perfilDTO);
                repo.Perfis.SalvaPerfil(perfil);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, "PERFIS DE USUÁRIOS", perfilDTO.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", perfil.Id);
                return perfil.Identificador;
            });
        }

        public void ExcluiPerfil(string sessionId, int idPerfil)
        {
            altera(sessionId, repo =>
            {
                repo.Perfis.ExcluiPerfil(idPerfil);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, "PERFIS DE USUÁRIOS", "EXCLUSÃO", idPerfil);
                return 0;
            });
        }

        #endregion

        #region Parâmetros de sistema

        public ParametroDeSistemaDTO ConsultaParametroDeSistema(string sessionId, int id)
        {
            return consulta(sessionId, () => new ParametroDeSistemaReader().ConsultaParametro(id));
        }

        public ParametroDeSistemaDTO ConsultaParametroDeSistemaPorNome(string sessionId, string nome)
        {
            return consulta(sessionId, () => new ParametroDeSistemaReader().ConsultaParametro(nome));
        }

        public List<ParametroDeSistemaDTO> ListaParametrosDeSistema(string sessionId)
        {
            return consulta(sessionId, () => new ParametroDeSistemaReader().ListaParametros());
        }

        public IdentificadorDTO SalvaParametroDeSistema(string sessionId, ParametroDeSistemaDTO parametroDTO)
        {
            // Looks the parameter up through a one-id list; when no row matches, FirstOrDefault
            // gives null and salvaParametro throws, rolling back.
            var parametro = altera(sessionId, repo => salvaParametro(sessionId, repo, repo.ParametrosDeSistema.ListaParametros(new List<int> { parametroDTO.Id }).FirstOrDefault(), parametroDTO));
            return parametro.Identificador;
        }

        /// <summary>
        /// Every parameter of the group is saved in one transaction: one not found refuses all.
        /// </summary>
        public void SalvaParametrosDasRetencoesDeImpostos(string sessionId, ParametrosDasRetencoesDeImpostosDTO parametros)
        {
            altera(sessionId, repo =>
            {
                // One query loads every parameter of the group; each DTO is then matched by Id in
                // memory.
                var atuais = repo.ParametrosDeSistema.ListaParametros(parametros.Parametros.Select(p => p.Id).ToList());
                foreach (var dto in parametros.Parametros)
                    salvaParametro(sessionId, repo, atuais.FirstOrDefault(p => p.Id == dto.Id), dto);
                return 0;
            });
        }

        /// <summary>
        /// Sets the named parameter's value and answers its new row version.
        /// </summary>
        public byte[] AtualizaParametroDeSistema(string sessionId, string nome, string valor)
        {
            // The DTO carries only the value, so its TimeStamp is null and salvaParametro keeps
            // the stored one; the TimeStamp answered is read after SubmitChanges.
            var parametro = altera(sessionId, repo => salvaParametro(sessionId, repo, repo.ParametrosDeSistema.ConsultaParametro(nome), new ParametroDeSistemaDTO { Valor = valor }));
            return parametro.TimeStamp;
        }

        private static ParametroDeSistemaBO salvaParametro(string sessionId, Repositorio repo, ParametroDeSistemaBO parametro, ParametroDeSistemaDTO parametroDTO)
        {
            if (parametro == null)
                throw new Exception("Parâmetro de sistema não encontrado!");
            parametro.Repositorio = repo;
            parametro.Valor = parametroDTO.Valor;
            // Only a TimeStamp that was sent replaces the loaded one; otherwise the stored row
            // version stays on the object.
            if (parametroDTO.TimeStamp != null)
                parametro.TimeStamp = parametroDTO.TimeStamp;
            repo.ParametrosDeSistema.SalvaParametro(parametro);
            repo.SubmitChanges();
            // The audit note carries the new value, for example "Alterado para 12".
            new TransacaoRealizadaService().Salva(sessionId, "PARÂMETROS DE SISTEMA", "ALTERAÇÃO", parametro.Id, $"Alterado para {parametro.Valor}");
            // Clears the cached parameter list of the current unit's database, so the next read
            // loads it again.
            CacheProvider.RecuperaCache(WorkingUnit.DatabaseName).ParametrosDeSistema = null;
            return parametro;
        }

        #endregion

        #region Pastas

        /// <summary>
        /// The folders the session's user is authorised in.
        /// </summary>
        public List<PastaProxy> ListaPastas(string sessionId)
        {
            // The user id comes from the session inside the unit of work, not from the caller.
            return consulta(sessionId, () => new PastaReader().ListaPastas(SessionController.GetSession(sessionId).Usuario.Id));
        }

        public PastaDTO ConsultaPasta(string sessionId, int idPasta)
        {
            return consulta(sessionId, () => new PastaReader().ConsultaPasta(idPasta));
        }

        /// <summary>
        /// Saves the folder with exactly the permissions it carries.
        /// </summary>
        public PastaDTO SalvaPasta(string sessionId, PastaDTO pasta)
        {
            int id = altera(sessionId, repo =>
            {
                if (string.IsNullOrWhiteSpace(pasta.Nome))
                    throw new Exception("Nome da pasta não informado!");
                // The business object is built from the DTO rather than loaded: Id 0 makes a new
                // folder, and the sent TimeStamp goes with it. The name is trimmed after the blank
                // check above.
                var bo = new PastaBO { Id = pasta.Id, TimeStamp = pasta.TimeStamp, Nome = pasta.Nome.Trim(), Repositorio = repo };
                // A null permission list is handled as an empty one.
                foreach (var permissao in pasta.Permissoes ?? new List<PastaDTO.Permissao>())
                    bo.AdicionaPermissao(new PastaBO.PermissaoBO { IdUsuario = permissao.IdUsuario, Autorizado = permissao.Autorizado });
                repo.Pastas.Salva(bo);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.CompartilhamentoDeDocumentos, pasta.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", bo.Id, $"Pasta {bo.Nome}");
                return bo.Id;
            });
            // After the commit, the folder is read again through a second unit of work, so the
            // caller gets the stored state with its new Id and row version.
            return ConsultaPasta(sessionId, id);
        }

        public void ExcluiPasta(string sessionId, int idPasta)
        {
            altera(sessionId, repo =>
            {
                repo.Pastas.Exclui(idPasta);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.CompartilhamentoDeDocumentos, "EXCLUSÃO", idPasta, $"Pasta {idPasta}");
                return 0;
            });
        }

        /// <summary>
        /// Every active user, authorised only for the session's user (who creates the folder).
        /// </summary>
        public List<PastaDTO.Permissao> ListaPermissoesPadraoDePasta(string sessionId)
        {
            return consulta(sessionId, () => new PastaReader().ListaPermissoesPadrao(SessionController.GetSession(sessionId).Usuario.Id));
        }

        #endregion

        #region Arquivos

        /// <summary>
        /// The files of the folder (idEstrutura), without their content.
        /// </summary>
        public List<ArquivoDTO> ListaArquivos(string sessionId, int idEstrutura)
        {
            return consulta(sessionId, () => new ArquivosReader().ListaArquivosDaPasta(idEstrutura));
        }

        public ArquivoDTO ConsultaArquivo(string sessionId, int idArquivo)
        {
            return consulta(sessionId, () => new ArquivosReader().ConsultaArquivo(idArquivo));
        }

        public IdentificadorDTO SalvaArquivo(string sessionId, ArquivoDTO arquivo)
        {
            // Goes through the batch path with a single-item array; Single returns its one
            // identifier.
            return SalvaArquivos(sessionId, new[] { arquivo }).Single();
        }

        public List<IdentificadorDTO> SalvaArquivos(string sessionId, IEnumerable<ArquivoDTO> arquivos)
        {
            return altera(sessionId, repo =>
            {
                // Whether each file is new is taken from its DTO before saving. ToList runs every
                // Salva before SubmitChanges; a deferred Select would run them only after the
                // submit, and once more for each later enumeration.
                var salvos = arquivos.Select(dto =>
                {
                    var arquivo = new ArquivoBO { Repositorio = repo };
                    arquivo.Atualiza(dto);
                    repo.Arquivos.Salva(arquivo);
                    return (novo: dto.Id == 0, arquivo);
                }).ToList();
                repo.SubmitChanges();
                foreach (var salvo in salvos)
                    new TransacaoRealizadaService().Salva(sessionId, "COMPARTILHAMENTO DE DOCUMENTOS", salvo.novo ? "INCLUSÃO" : "ALTERAÇÃO", salvo.arquivo.Id);
                return salvos.Select(s => s.arquivo.Identificador).ToList();
            });
        }

        public void AlteraPastaDeDocumentosCompartilhados(string sessionId, IEnumerable<int> idsArquivos, int idPasta)
        {
            altera(sessionId, repo =>
            {
                repo.Arquivos.AlteraPasta(idsArquivos, idPasta);
                repo.SubmitChanges();
                // A single audit entry covers every moved id, and its note names the target
                // folder.
                new TransacaoRealizadaService().Salva(sessionId, "COMPARTILHAMENTO DE DOCUMENTOS", "ALTERAÇÃO", idsArquivos, $"Pasta {idPasta}");
                return 0;
            });
        }

        public void ExcluiArquivos(string sessionId, IEnumerable<int> idsArquivos)
        {
            altera(sessionId, repo =>
            {
                repo.Arquivos.Exclui(idsArquivos);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, "COMPARTILHAMENTO DE DOCUMENTOS", "EXCLUSÃO", idsArquivos);
                return 0;
            });
        }

        /// <summary>
        /// Each listed file is attached again, as a copy, to every origin given, in idPasta.
        /// </summary>
        public void ReanexaArquivos(string sessionId, IEnumerable<int> idsArquivos, string origem, List<int> idsOrigens, int idPasta)
        {
            altera(sessionId, repo =>
            {
                var leitor = new ArquivosReader();
                // Every file is read before any copy is made, so one missing id throws before
                // anything is saved and nothing is attached.
                var arquivos = idsArquivos.Select(id => leitor.ConsultaArquivo(id) ?? throw new Exception("Arquivo não encontrado!")).ToList();
                var anexos = new List<ArquivoBO>();
                // Origins form the outer loop and files the inner one. Example: origins 4 and 9
                // with files 10, 11 and 12 give six copies, each pointing at one origin and placed
                // in idPasta.
                foreach (int idOrigem in idsOrigens)
                    foreach (var arquivo in arquivos)
                    {
                        var anexo = new ArquivoBO { Repositorio = repo };
                        // The copy takes only name, extension and content from the original; its
                        // DTO Id is left at its default, so each copy is a new file.
                        anexo.Atualiza(new ArquivoDTO { Nome = arquivo.Nome, Extensao = arquivo.Extensao, Conteudo = arquivo.Conteudo, Origem = origem, IdOrigem = idOrigem, IdPasta = idPasta });
                        repo.Arquivos.Salva(anexo);
                        anexos.Add(anexo);
                    }
                repo.SubmitChanges();
                // One audit entry lists every new file id, with a note such as "origem 4,9" built
                // from the origin and the joined origin ids.
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.CompartilhamentoDeDocumentos, "INCLUSÃO", anexos.Select(a => a.Id), $"{origem} {string.Join(",", idsOrigens)}");
                return 0;
            });
        }

        public PropriedadesDeDocumentoCompartilhadoDTO ConsultaPropriedadesDeDocumentoCompartilhado(string sessionId, int idArquivo)
        {
            return consulta(sessionId, () => new PropriedadesDeDocumentoCompartilhadoDAO().Consulta(idArquivo));
        }

        public IdentificadorDTO SalvaPropriedadesDeDocumentoCompartilhado(string sessionId, PropriedadesDeDocumentoCompartilhadoDTO propriedades)
        {
            return altera(sessionId, repo =>
            {
                // The DAO saves on its own, without repo.SubmitChanges; it runs inside altera's
                // transaction all the same.
                var salvas = new PropriedadesDeDocumentoCompartilhadoDAO().Salva(propriedades);
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.CompartilhamentoDeDocumentos, "ALTERAÇÃO", propriedades.IdArquivo, "Propriedades");
                return new IdentificadorDTO { Id = salvas.Id, TimeStamp = salvas.TimeStamp };
            });
        }

        #endregion

        #region Boletins de versões

        /// <summary>
        /// Every bulletin, marked when the session's user has seen it.
        /// </summary>
        public List<BoletimDeVersaoDTO> ListaBoletinsDeVersoes(string sessionId)
        {
            return consulta(sessionId, () => new BoletimDeVersaoReader().ListaBoletins(SessionController.GetSession(sessionId).Usuario.Id));
        }

        /// <summary>
        /// A bulletin already seen keeps its first visualisation.
        /// </summary>
        public void RegistraVisualizacaoDeBoletinsDeVersao(string sessionId, List<int> idsBoletins)
        {
            altera(sessionId, repo =>
            {
                // No audit entry is written for this operation.
                new BoletimDeVersaoDAO().RegistraVisualizacoes(SessionController.GetSession(sessionId).Usuario.Id, idsBoletins);
                return 0;
            });
        }

        #endregion

        #region Permissões de acesso

        /// <summary>
        /// The accounts marked as permitted become the user's; kept permissions keep their row.
        /// </summary>
        public void SalvaPermissoesDeAcessoAContasCorrentes(string sessionId, PermissoesDeAcessoAContasCorrentesDTO permissoesDTO)
        {
            altera(sessionId, repo =>
            {
                // The user's current permissions, keyed by Id. ToDictionary throws if two share an
                // Id.
                var atuais = repo.PermissoesDeAcessoAContasCorrentes.ListaPermissoesDoUsuario(permissoesDTO.IdUsuario).ToDictionary(p => p.Id);
                // Only accounts marked as permitted are kept. An account whose IdPermissao is
                // among the current ones reuses that object; any other gets a new one. Example:
                // current permission 31 for account 2, with accounts 2 (IdPermissao 31) and 5 (no
                // IdPermissao) allowed, gives permission 31 plus a new one for account 5.
                var permissoes = permissoesDTO.ContasCorrentes.Where(c => c.IsAcessoPermitido)
                    .Select(c => c.IdPermissao.HasValue && atuais.ContainsKey(c.IdPermissao.Value) ? atuais[c.IdPermissao.Value]
                                 : new PermissaoDeAcessoAContaCorrenteBO { IdContaCorrente = c.IdContaCorrente, IdUsuario = permissoesDTO.IdUsuario, Repositorio = repo })
                    .ToList();
                repo.PermissoesDeAcessoAContasCorrentes.SalvaPermissoesDoUsuario(permissoesDTO.IdUsuario, permissoes);
                repo.SubmitChanges();
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.PermissoesDeUsuarioDeAcessoAContaCorrente, "ALTERAÇÃO", permissoesDTO.IdUsuario);
                return 0;
            });
        }

        public PermissoesDeAcessoALocaisDeArmazenagemDTO ListaPermissoesDeAcessoALocaisDeArmazenagem(string sessionId, int idUsuario)
        {
            return consulta(sessionId, () => new PermissoesDeAcessoALocaisDeArmazenagemReader().ListaPermissoes(idUsuario));
        }

        public PermissoesDeAcessoAGranjasDTO ListaPermissoesDeAcessoAGranjas(string sessionId, int idUsuario)
        {
            return consulta(sessionId, () => new PermissoesDeAcessoAGranjasReader().ListaPermissoes(idUsuario));
        }

        /// <summary>
        /// The locations marked as permitted become the user's; kept permissions keep their row.
        /// </summary>
        public void SalvaPermissoesDeAcessoALocaisDeArmazenagem(string sessionId, PermissoesDeAcessoALocaisDeArmazenagemDTO permissoesDTO)
        {
            altera(sessionId, repo =>
            {
                // Only the ids of the locations marked as permitted go to the DAO, which saves
                // them without repo.SubmitChanges.
                new PermissaoDeLocalDeArmazenagemDAO().SalvaPermissoesDoUsuario(permissoesDTO.IdUsuario,
                    permissoesDTO.LocaisDeArmazenagem.Where(l => l.IsAcessoPermitido).Select(l => l.IdLocalDeArmazenagem).ToList());
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.PermissoesDeAcessoALocaisDeArmazenagem, "ALTERAÇÃO", permissoesDTO.IdUsuario);
                return 0;
            });
        }

        /// <summary>
        /// The permissions of the session user's profile and the column preferences kept for it.
        /// </summary>
        public PermissoesEPreferenciasDTO ConsultaPermissoesEPreferencias(string sessionId)
        {
            return consulta(sessionId, () =>
            {
                // Both the user id and the profile id come from the session, so a caller can read
                // only its own permissions and preferences.
                var usuario = SessionController.GetSession(sessionId).Usuario;
                return new PermissoesEPreferenciasReader().Consulta(usuario.Id, usuario.IdPerfil);
            });
        }

        #endregion

        #region Modelos de e-mail

        public List<ModeloDeEmailDTO> ListaModelosDeEmail(string sessionId)
        {
            return consulta(sessionId, () => new ModeloDeEmailReader().ListaModelos());
        }

                #endregion

        #region Tipos de documentos

        public TipoDeDocumento ConsultaTipoDeDocumento(string sessionId, int id)
        {
            return consulta(sessionId, () => new TipoDeDocumentoManager().Consulta(id));
        }

        public IEnumerable<TipoDeDocumento> ListaTiposDeDocumentos(string sessionId)
        {
            return consulta(sessionId, () => new TipoDeDocumentoManager().Lista());
        }

        public TipoDeDocumento SalvaTipoDeDocumento(string sessionId, TipoDeDocumento tipoDeDocumento)
        {
            return altera(sessionId, repo =>
            {
                // Decided before Salva, whose audit entry then uses tipoDeDocumento.Id as it
                // stands after the save; the same object the caller sent is returned.
                bool novo = tipoDeDocumento.Id == 0;
                new TipoDeDocumentoManager().Salva(tipoDeDocumento);
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.TipoDeDocumento, novo ? "INCLUSÃO" : "ALTERAÇÃO", tipoDeDocumento.Id);
                return tipoDeDocumento;
            });
        }

        /// <summary>
        /// False when the type does not exist or documents still use it.
        /// </summary>
        public bool ExcluiTipoDeDocumento(string sessionId, int id)
        {
            // Validated before the try, so an invalid session still throws instead of being
            // answered with false.
            SessionController.ValidateSession(sessionId);
            try
            {
                // altera validates the session again and rolls back on any exception before the
                // catch below sees it.
                altera(sessionId, repo =>
                {
                    new TipoDeDocumentoManager().Exclui(id);
                    new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.TipoDeDocumento, "EXCLUSÃO", id);
                    return 0;
                });
                return true;
            }
            catch (Exception e)
            {
                // Every exception from the deletion or its audit is logged by message only and
                // becomes false.
                LoggerWriter.Write(e.Message);
                return false;
            }
        }

        #endregion

        #region Cache

        /// <summary>
        /// Drops every cached list of the session's database, so the next use reads it again.
        /// </summary>
        public void AtualizaCache(string sessionId)
        {
            // Runs through consulta only so that Init sets WorkingUnit.DatabaseName; nothing is
            // read, and the 0 is discarded.
            consulta(sessionId, () =>
            {
                var cache = CacheProvider.RecuperaCache(WorkingUnit.DatabaseName);
                cache.ParametrosDeSistema = null;
                cache.Empresas = null;
                cache.UnidadesDaFederacao = null;
                cache.ClientesFornecedores = null;
                return 0;
            });
        }

        #endregion

        #region Tags

        public List<TagDTO> ListaTags(string sessionId)
        {
            return consulta(sessionId, () => new TagReader().ListaTags());
        }

        public List<TagProxy> ListaTagsProxy(string sessionId)
        {
            return consulta(sessionId, () => new TagReader().ListaTagsProxy());
        }

        public TagDTO ConsultaTag(string sessionId, int idTag)
        {
            return consulta(sessionId, () => new TagReader().ConsultaTag(idTag));
        }

        /// <summary>
        /// Saves the tag with its values and screen associations; those it no longer lists go.
        /// </summary>
        public IdentificadorDTO SalvaTag(string sessionId, TagDTO tag)
        {
            return altera(sessionId, repo =>
            {
                // The DAO saves the tag itself, without repo.SubmitChanges; the identifier is
                // built from what it returns, so a new tag answers its new Id and row version.
                var salva = new TagDAO().Salva(tag);
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.Tags, tag.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", salva.Id);
                return new IdentificadorDTO { Id = salva.Id, TimeStamp = salva.TimeStamp };
            });
        }

        public void ExcluiTag(string sessionId, int idTag)
        {
            altera(sessionId, repo =>
            {
                // As with saving, the DAO deletes directly, with altera's transaction around it;
                // the audit entry follows in the same transaction.
                new TagDAO().Exclui(idTag);
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.Tags, "EXCLUSÃO", idTag);
                return 0;
            });
        }

        #endregion
    }
}
