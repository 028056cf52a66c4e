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
    public class AdministracaoService
    {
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

        private static T altera<T>(string sessionId, Func<Repositorio, T> alteracao)
        {
            SessionController.ValidateSession(sessionId);
            try
            {
                WorkingUnit.Init(sessionId);
                WorkingUnit.StartTransaction();
                T resultado = alteracao(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            catch
            {
                WorkingUnit.RollbackTransaction();
                throw;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        #region Permissões por funcionalidade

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
                UsuarioBO usuario = usuarioDTO.Id == 0 ? new UsuarioBO { Senha = usuarioDTO.Senha } : repo.Usuarios.Consulta(usuarioDTO.Id);
                if (usuario == null)
                    throw new Exception("Usuário não encontrado!");
                if (string.IsNullOrWhiteSpace(usuarioDTO.Nome))
                    throw new Exception("Nome do usuário não informado!");
                var homonimo = repo.Usuarios.Consulta(usuarioDTO.Nome.Trim());
                if (homonimo != null && homonimo.Id != usuarioDTO.Id)
                    throw new Exception("Já existe um usuário com este nome!");
                if (repo.Perfis.ConsultaPerfil(usuarioDTO.IdPerfil) == null)
                    throw new Exception("Perfil não encontrado!");
                if (usuarioDTO.Id == 0 && string.IsNullOrEmpty(usuarioDTO.Senha))
                    throw new Exception("Senha do usuário não informada!");
                usuario.Repositorio = repo;
                usuario.Nome = usuarioDTO.Nome.Trim();
                usuario.IdPerfil = usuarioDTO.IdPerfil;
                usuario.Ativo = usuarioDTO.Ativo;
                usuario.ValorAlcadaCompras = usuarioDTO.ValorAlcadaCompras ?? 0m;
                usuario.TimeStamp = usuarioDTO.TimeStamp ?? usuario.TimeStamp;
                repo.Usuarios.SalvaUsuario(usuario);
                repo.SubmitChanges();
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
            return consulta(sessionId, () => new PerfilReader().ListaPerfis().FirstOrDefault(p => p.Id == id));
        }

        public IdentificadorDTO SalvaPerfil(string sessionId, PerfilDTO perfilDTO)
        {
            return altera(sessionId, repo =>
            {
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
            var parametro = altera(sessionId, repo => salvaParametro(sessionId, repo, repo.ParametrosDeSistema.ListaParametros(new List<int> { parametroDTO.Id }).FirstOrDefault(), parametroDTO));
            return parametro.Identificador;
        }

        /// <summary>
        /// Sets the named parameter's value and answers its new row version.
        /// </summary>
        public byte[] AtualizaParametroDeSistema(string sessionId, string nome, string valor)
        {
            var parametro = altera(sessionId, repo => salvaParametro(sessionId, repo, repo.ParametrosDeSistema.ConsultaParametro(nome), new ParametroDeSistemaDTO { Valor = valor }));
            return parametro.TimeStamp;
        }

        private static ParametroDeSistemaBO salvaParametro(string sessionId, Repositorio repo, ParametroDeSistemaBO parametro, ParametroDeSistemaDTO parametroDTO)
        {
            if (parametro == null)
                throw new Exception("Parâmetro de sistema não encontrado!");
            parametro.Repositorio = repo;
            parametro.Valor = parametroDTO.Valor;
            if (parametroDTO.TimeStamp != null)
                parametro.TimeStamp = parametroDTO.TimeStamp;
            repo.ParametrosDeSistema.SalvaParametro(parametro);
            repo.SubmitChanges();
            new TransacaoRealizadaService().Salva(sessionId, "PARÂMETROS DE SISTEMA", "ALTERAÇÃO", parametro.Id, $"Alterado para {parametro.Valor}");
            CacheProvider.RecuperaCache(WorkingUnit.DatabaseName).ParametrosDeSistema = null;
            return parametro;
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
            return SalvaArquivos(sessionId, new[] { arquivo }).Single();
        }

        public List<IdentificadorDTO> SalvaArquivos(string sessionId, IEnumerable<ArquivoDTO> arquivos)
        {
            return altera(sessionId, repo =>
            {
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

        #endregion

        #region Permissões de acesso

        /// <summary>
        /// The accounts marked as permitted become the user's; kept permissions keep their row.
        /// </summary>
        public void SalvaPermissoesDeAcessoAContasCorrentes(string sessionId, PermissoesDeAcessoAContasCorrentesDTO permissoesDTO)
        {
            altera(sessionId, repo =>
            {
                var atuais = repo.PermissoesDeAcessoAContasCorrentes.ListaPermissoesDoUsuario(permissoesDTO.IdUsuario).ToDictionary(p => p.Id);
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
            try
            {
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
                var salva = new TagDAO().Salva(tag);
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.Tags, tag.Id == 0 ? "INCLUSÃO" : "ALTERAÇÃO", salva.Id);
                return new IdentificadorDTO { Id = salva.Id, TimeStamp = salva.TimeStamp };
            });
        }

        public void ExcluiTag(string sessionId, int idTag)
        {
            altera(sessionId, repo =>
            {
                new TagDAO().Exclui(idTag);
                new TransacaoRealizadaService().Salva(sessionId, Constants.Constants.Tela.Tags, "EXCLUSÃO", idTag);
                return 0;
            });
        }

        #endregion
    }
}
