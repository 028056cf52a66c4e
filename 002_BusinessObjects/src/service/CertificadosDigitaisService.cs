/*
 * Keeps customers' A1 signing certificates encrypted in the database and handles every operation
 * on them. A caller first fetches the transport public certificate, then sends the .pfx and its
 * password in an envelope encrypted to it. Envia opens that envelope, checks the certificate
 * against the chosen companies, encrypts it through CofreDeCertificados under the key-encryption
 * key (KEK), and inserts the certificate row, its company links and log entries. SalvaVinculos and
 * Exclui change the links, or blank out the encrypted material, of certificates the user can see.
 * The recovery methods pick a company's current certificate, rewrap its data key under the current
 * KEK when needed, and log each use or failure. All database work shares one lazily created
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Constants.Constants;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataAccess.Repository;
using DataTransfer.DTO;
using Domain.dto;
using Infra.Security;
using Newtonsoft.Json;

namespace BusinessObjects.service
{
    /// <summary>
    /// Regras do armazenamento de certificados digitais A1 (e-CNPJ/e-CPF) no servidor:
    /// envio cifrado pelo cofre de certificados, vínculos com empresas, exclusão,
    /// log de operações e recuperação do certificado para uso.
    /// </summary>
    public partial class CertificadosDigitaisService
    {
        /// <summary>
        /// 100 × 1024 = 102400 bytes, checked against the decrypted .pfx bytes before any attempt
        /// to parse them.
        /// </summary>
        private const int tamanhoMaximoDoPfx = 100 * 1024;

        /// <summary>
        /// Passed as is to TransacaoRealizadaService, so transaction records use the same session
        /// identifier as the caller.
        /// </summary>
        private readonly string sessionId;
        /// <summary>
        /// Null whenever no sessionId is given. Null turns off permission checks, makes log entries
        /// show "SISTEMA" and the server machine name, and makes IdUsuario throw.
        /// </summary>
        private readonly Session session;
        /// <summary>
        /// Names the transport certificate whose public part is handed to clients and whose private
        /// key opens envelopes; an envelope must name this same thumbprint.
        /// </summary>
        private readonly string thumbprintDeTransporte;
        /// <summary>
        /// Handed to every CofreDeCertificados instance; when blank, sending is refused and
        /// PossuiCertificadoVigente answers false.
        /// </summary>
        private readonly string thumbprintKek;
        /// <summary>
        /// Must pass HospedagemDoServidor.IsValida, and it also selects which version of the terms
        /// must be accepted.
        /// </summary>
        private readonly string hospedagem;
        private AppDataContext db;

        /// <summary>
        /// Created on first use from WorkingUnit.GetDb and reused for the whole instance, so
        /// entities loaded by one method and changed later are submitted through the same change
        /// tracker.
        /// </summary>
        private AppDataContext Db => db ?? (db = WorkingUnit.GetDb());

        /// <summary>
        /// Nome do aplicativo na administração de certificados (tela + instalação).
        /// Não é constante: o pacote é compartilhado com o Global, que identifica
        /// a administração pelo seu próprio nome ("Gerente Global").
        /// </summary>
        private string nomeDoAplicativo
        {
            // Computed on every access, so each message that includes the name queries the system
            // parameter again; only the value "Serviços" selects the alternate name.
            get
            {
                try
                {
                    // Any failure reading the parameter falls back to "SelleZa", so error
                    // messages never fail just because of the application name.
                    return new ParametroDeSistemaRepository().ValorDeParametro("VERTICAL") == "Serviços" ? "Gerente Global" : "SelleZa";
                }
                catch
                {
                    return "SelleZa";
                }
            }
        }

        public CertificadosDigitaisService(string sessionId, string thumbprintDeTransporte, string thumbprintKek, string hospedagem)
        {
            this.sessionId = sessionId;
            // The session is resolved once here, and later permission checks and log entries all
            // read this cached object.
            session = sessionId == null ? null : SessionController.GetSession(sessionId);
            this.thumbprintDeTransporte = thumbprintDeTransporte;
            this.thumbprintKek = thumbprintKek;
            this.hospedagem = hospedagem;
        }

        /// <summary>
        /// Chave pública de transporte consultada antes do envio do certificado.
        /// </summary>
        public ChaveDeTransporteDTO ConsultaChaveDeTransporte()
        {
            // Checked before the certificate store is touched, so a server that is not configured
            // returns the guidance message instead of a store lookup error.
            VerificaConfiguracaoParaEnvio();

            // Only the public certificate is exported (X509ContentType.Cert), never the private
            // key. The returned terms version is what the client must send back, and Envia
            // compares it with the current one.
            using (var cert = CofreDeCertificados.RecuperaCertificadoDoServidor(thumbprintDeTransporte, "transporte"))
                return new ChaveDeTransporteDTO
                {
                    Thumbprint = cert.Thumbprint,
                    Certificado = cert.Export(X509ContentType.Cert),
                    HospedagemDoServidor = hospedagem,
                    VersaoDoTermoDeCiencia = TermoDeCienciaCertificadoDigital.Versao(hospedagem)
                };
        }

        /// <summary>
        /// Recebe o .pfx + senha (em envelope), valida, cifra pelo cofre e grava o certificado.
        /// A senha nunca é logada nem persistida em claro.
        /// Retorna o id do certificado criado.
        /// </summary>
        public int Envia(EnvioDeCertificadoDigitalDTO envio)
        {
            // The permission check comes before any validation or decryption, so a user without
            // access learns nothing about the envelope.
            VerificaPermissao(1353, "enviar certificados digitais");

            if (!envio.AceitouTermoDeCiencia)
                throw new Exception("É necessário aceitar o termo de ciência para enviar o certificado.");

            VerificaConfiguracaoParaEnvio();

            // Rejects an envelope when the terms changed, or the hosting setting changed, between
            // the key query and the send; the client must reload and accept the current version.
            if (envio.VersaoDoTermoDeCiencia != TermoDeCienciaCertificadoDigital.Versao(hospedagem))
                throw new Exception("O termo de ciência apresentado está desatualizado ou não corresponde a este servidor. Feche a tela, atualize o " + nomeDoAplicativo + " se necessário e tente novamente.");

            // Null becomes empty and duplicates are dropped, so [5, 5, 7] yields two link rows,
            // for 5 and 7, rather than three.
            var id = (envio.IdsEmpresas ?? new List<int>()).Distinct().ToList();
            if (!id.Any())
                throw new Exception("Selecione ao menos uma empresa para vincular o certificado.");

            // Every requested company must be among the user's accessible ones; the first missing
            // id aborts the send before the envelope is decrypted.
            var permitidasPorId = listaEmpresasPermitidas().ToDictionary(e => e.Id);
            var idsDasEmpresas = new List<EmpresaDoCertificadoDigitalDTO>();
            foreach (var idEmpresa in id)
            {
                if (!permitidasPorId.TryGetValue(idEmpresa, out var empresa))
                    throw new Exception($"Você não tem permissão de acesso à empresa {idEmpresa}.");
                idsDasEmpresas.Add(empresa);
            }

            // The envelope is opened only after the cheap checks pass; from here on, the finally
            // block wipes its plaintext whatever happens.
            var conteudo = abreEnvelope(envio);
            try
            {
                if (conteudo.Pfx == null || conteudo.Pfx.Length == 0)
                    throw new Exception("O arquivo do certificado está vazio.");
                if (conteudo.Pfx.Length > tamanhoMaximoDoPfx)
                    throw new Exception("O arquivo é grande demais para um certificado A1 (.pfx).");

                X509Certificate2 pfx;
                try
                {
                    // EphemeralKeySet: a chave privada nunca é persistida no perfil — o certificado
                    // do cliente só vive cifrado no banco.
                    pfx = new X509Certificate2(conteudo.Pfx, conteudo.Senha ?? "", X509KeyStorageFlags.EphemeralKeySet);
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // Only a cryptographic failure is turned into the password/format message;
                    // other exceptions propagate unchanged.
                    throw new Exception("Não foi possível abrir o certificado. Confira se a senha está correta e se o arquivo é um certificado A1 (.pfx ou .p12).");
                }

                using (pfx)
                {
                    if (!pfx.HasPrivateKey)
                        throw new Exception("O arquivo não contém a chave privada do certificado.");

                    // The RSA key is disposed at once; this only proves that a usable RSA private
                    // key is present.
                    using (var chave = pfx.GetRSAPrivateKey())
                        if (chave == null)
                            throw new Exception("O certificado não possui chave RSA utilizável para assinatura.");

                    // NotAfter and NotBefore are local times, so both are compared with
                    // DateTime.Now; a certificate outside its validity window is never stored.
                    if (pfx.NotAfter < DateTime.Now)
                        throw new Exception($"O certificado venceu em {pfx.NotAfter:dd/MM/yyyy}.");
                    if (pfx.NotBefore > DateTime.Now)
                        throw new Exception($"O certificado só é válido a partir de {pfx.NotBefore:dd/MM/yyyy HH:mm}.");

                    // The holder's CNPJ/CPF comes from the certificate itself, not from the
                    // request, and it is what every company link is checked against.
                    var documento = IdentificacaoIcpBrasil.ExtraiCnpjCpf(pfx);
                    if (string.IsNullOrEmpty(documento))
                        throw new Exception("Não foi possível identificar o CNPJ/CPF do titular. Verifique se é um certificado ICP-Brasil (e-CNPJ ou e-CPF).");

                    // All incompatible companies are gathered first, so one message names every
                    // one of them instead of stopping at the first.
                    var empresasIncompativeis = idsDasEmpresas.Where(e => !IdentificacaoIcpBrasil.IsDocumentoCompativel(documento, e.CnpjCpf)).ToList();
                    if (empresasIncompativeis.Any())
                        throw new Exception($"O certificado pertence a {CertificadoDigitalDTO.FormataCnpjCpf(documento)} e não pode ser vinculado a: {string.Join(", ", empresasIncompativeis.Select(e => e.Nome + " (" + e.CnpjCpf + ")"))}.");

                    // Uppercased so the duplicate check and the stored value use one form; only
                    // rows not yet deleted count, so a certificate that was deleted can be sent
                    // again.
                    var thumbprint = pfx.Thumbprint.ToUpperInvariant();
                    var jaExiste = Db.GetTable<CertificadoDigitalEntity>()
                        .Where(c => c.Thumbprint == thumbprint && c.DataDeExclusao == null)
                        .Select(c => new { c.Id, c.DataDeInclusao })
                        .FirstOrDefault();
                    if (jaExiste != null)
                        throw new Exception($"Este certificado já está armazenado no servidor (incluído em {jaExiste.DataDeInclusao:dd/MM/yyyy}). Para vinculá-lo a outras empresas, use \"Empresas vinculadas\".");

                    var cofre = new CofreDeCertificados(thumbprintKek, StoreLocation.LocalMachine);
                    // The returned encrypted .pfx, encrypted password, wrapped data key and KEK
                    // thumbprint are stored exactly as the vault produced them.
                    var cifrado = cofre.Cifra(conteudo.Pfx, conteudo.Senha, thumbprint);

                    // Name, issuer and serial number are cut to 250, 250 and 100 characters by
                    // Limita before insertion.
                    var certificado = new CertificadoDigitalEntity
                    {
                        CnpjCpfTitular = documento,
                        NomeDoTitular = Limita(IdentificacaoIcpBrasil.ExtraiNomeDoTitular(pfx), 250),
                        Emissor = Limita(IdentificacaoIcpBrasil.ExtraiNomeDoEmissor(pfx), 250),
                        NumeroDeSerie = Limita(pfx.SerialNumber, 100),
                        Thumbprint = thumbprint,
                        ValidoDe = pfx.NotBefore,
                        ValidoAte = pfx.NotAfter,
                        PfxCifrado = cifrado.PfxCifrado,
                        SenhaCifrada = cifrado.SenhaCifrada,
                        ChaveCifrada = cifrado.ChaveCifrada,
                        ThumbprintKek = cifrado.ThumbprintKek,
                        VersaoDoTermoDeCiencia = envio.VersaoDoTermoDeCiencia,
                        DataDeInclusao = DateTime.Now,
                        IdUsuarioInclusao = IdUsuario()
                    };

                    Db.GetTable<CertificadoDigitalEntity>().InsertOnSubmit(certificado);
                    // Submitted on its own first, so the generated certificado.Id is available for
                    // the link rows inserted next.
                    Db.SubmitChanges();

                    foreach (var empresa in idsDasEmpresas)
                        Db.GetTable<CertificadoDigitalEmpresaEntity>().InsertOnSubmit(new CertificadoDigitalEmpresaEntity
                        {
                            IdCertificadoDigital = certificado.Id,
                            IdEmpresa = empresa.Id
                        });
                    // All link rows for the selected companies go in one second submit.
                    Db.SubmitChanges();

                    // The full text goes to the certificate log, cut at 1000 characters there, and
                    // a copy cut to 250 characters goes to the transaction record.
                    var descricao = $"{certificado.NomeDoTitular} ({CertificadoDigitalDTO.FormataCnpjCpf(documento)}), válido até {certificado.ValidoAte:dd/MM/yyyy}, termo de ciência versão {certificado.VersaoDoTermoDeCiencia} aceito. Empresas: {string.Join(", ", idsDasEmpresas.Select(e => e.Nome))}";
                    RegistraLog(certificado.Id, "INCLUSAO", null, descricao);
                    new TransacaoRealizadaService().Salva(sessionId, "CERTIFICADOS DIGITAIS", "INCLUSÃO", certificado.Id, Limita(descricao, 250));
                    return certificado.Id;
                }
            }
            finally
            {
                // Runs on success and on every exception: the decrypted .pfx bytes are overwritten
                // with zeros and the password reference is dropped.
                if (conteudo.Pfx != null)
                    Array.Clear(conteudo.Pfx, 0, conteudo.Pfx.Length);
                conteudo.Senha = null;
            }
        }

        /// <summary>
        /// Altera só as empresas vinculadas ao certificado. Não toca PFX, senha nem cofre.
        /// </summary>
        public void SalvaVinculos(VinculosDeCertificadoDigitalDTO vinculos)
        {
            // Only the links change; the encrypted material, the KEK and the validity dates are
            // left as they are.
            VerificaPermissao(1354, "alterar as empresas vinculadas aos certificados digitais");

            // Throws the same "not found" message for a deleted certificate and for one outside
            // the user's list.
            var certificado = consultaCertificadoAtivo(vinculos.IdCertificado);
            var permitidas = listaEmpresasPermitidas().ToDictionary(e => e.Id);
            // Includes companies the user cannot access, so log text can name every company added
            // or removed.
            var todasAsEmpresas = listaTodasAsEmpresas().ToDictionary(e => e.Id);
            var atuais = Db.GetTable<CertificadoDigitalEmpresaEntity>()
                .Where(v => v.IdCertificadoDigital == certificado.Id)
                .ToList();
            // A set, so duplicate ids collapse, and a null list means the user asks for no
            // accessible links at all.
            var solicitados = new HashSet<int>(vinculos.IdsEmpresas ?? new List<int>());

            // A requested accessible company must match the holder's document; a requested
            // inaccessible company is allowed only if it is already linked.
            foreach (var idEmpresa in solicitados)
            {
                if (permitidas.TryGetValue(idEmpresa, out var empresa))
                {
                    if (!IdentificacaoIcpBrasil.IsDocumentoCompativel(certificado.CnpjCpfTitular, empresa.CnpjCpf))
                        throw new Exception($"O certificado pertence a {CertificadoDigitalDTO.FormataCnpjCpf(certificado.CnpjCpfTitular)} e não pode ser vinculado a {empresa.Nome} ({empresa.CnpjCpf}).");
                }
                else if (!atuais.Any(v => v.IdEmpresa == idEmpresa))
                {
                    // Um vínculo já existente com empresa sem acesso é aceito e mantido.
                    throw new Exception($"Você não tem permissão de acesso à empresa {idEmpresa}.");
                }
            }

            // Vínculos com empresas às quais o usuário não tem acesso são preservados.
            foreach (var vinculo in atuais.Where(v => !permitidas.ContainsKey(v.IdEmpresa)).ToList())
                solicitados.Add(vinculo.IdEmpresa);
            // Checked after inaccessible links are merged back. Example: a user who can see only
            // company 3 removes it while company 9 stays linked, so the set is {9} and the call
            // passes.
            if (!solicitados.Any())
                throw new Exception("O certificado precisa estar vinculado a pelo menos uma empresa. Para removê-lo do servidor, use \"Excluir\".");

            // Example: current links {3, 9}, request {4}, accessible {3, 4}. The set becomes {4,
            // 9}, so link 3 is removed and link 4 is added.
            var aRemover = atuais.Where(v => !solicitados.Contains(v.IdEmpresa)).ToList();
            var aIncluir = solicitados.Where(id => atuais.All(v => v.IdEmpresa != id)).ToList();
            // With nothing to change, the method returns without a log entry or a transaction
            // record.
            if (!aRemover.Any() && !aIncluir.Any())
                return;

            Db.GetTable<CertificadoDigitalEmpresaEntity>().DeleteAllOnSubmit(aRemover);
            foreach (var idEmpresa in aIncluir)
                Db.GetTable<CertificadoDigitalEmpresaEntity>().InsertOnSubmit(new CertificadoDigitalEmpresaEntity
                {
                    IdCertificadoDigital = certificado.Id,
                    IdEmpresa = idEmpresa
                });
            // Removals and inclusions go out in one submit.
            Db.SubmitChanges();

            var trechos = new List<string>();
            // A company missing from the full list is shown by its id instead of its name.
            if (aIncluir.Any()) trechos.Add("Incluídas: " + string.Join(", ", aIncluir.Select(id => todasAsEmpresas.TryGetValue(id, out var empresa) ? empresa.Nome : id.ToString())));
            if (aRemover.Any()) trechos.Add("Removidas: " + string.Join(", ", aRemover.Select(v => todasAsEmpresas.TryGetValue(v.IdEmpresa, out var empresa) ? empresa.Nome : v.IdEmpresa.ToString())));
            var descricao = string.Join(". ", trechos);

            RegistraLog(certificado.Id, "ALTERACAO_VINCULOS", null, descricao);
            new TransacaoRealizadaService().Salva(sessionId, "CERTIFICADOS DIGITAIS", "ALTERAÇÃO", certificado.Id, Limita(descricao, 250));
        }

        /// <summary>
        /// Exclusão definitiva: zera arquivo e senha cifrados, preenche a data de exclusão
        /// e deixa registrado no log. Exige acesso a todas as empresas vinculadas.
        /// </summary>
        public void Exclui(int idCertificado)
        {
            // Deletion also requires access to every linked company, which is checked below.
            VerificaPermissao(1355, "excluir certificados digitais");

            // Deleted or invisible certificates fail here with "Certificado não encontrado."
            var certificado = consultaCertificadoAtivo(idCertificado);

            var permitidas = new HashSet<int>(listaEmpresasPermitidas().Select(e => e.Id));
            var vinculos = Db.GetTable<CertificadoDigitalEmpresaEntity>()
                .Where(v => v.IdCertificadoDigital == certificado.Id)
                .ToList();

            // A single linked company outside the user's access blocks the deletion.
            if (vinculos.Any(v => !permitidas.Contains(v.IdEmpresa)))
                throw new Exception("O certificado está vinculado a empresas às quais você não tem acesso. Apenas um usuário com acesso a todas elas pode excluí-lo.");

            // The row stays, with its encrypted material blanked. The deletion date keeps it out
            // of every query that filters on DataDeExclusao == null, and its log remains readable.
            certificado.PfxCifrado = null;
            certificado.SenhaCifrada = null;
            certificado.ChaveCifrada = null;
            certificado.ThumbprintKek = null;
            certificado.DataDeExclusao = DateTime.Now;
            certificado.IdUsuarioExclusao = IdUsuario();

            // The links are deleted in the same submit as the row update.
            Db.GetTable<CertificadoDigitalEmpresaEntity>().DeleteAllOnSubmit(vinculos);
            Db.SubmitChanges();

            var descricao = $"{certificado.NomeDoTitular} ({CertificadoDigitalDTO.FormataCnpjCpf(certificado.CnpjCpfTitular)}). Arquivo e senha apagados do servidor.";
            RegistraLog(certificado.Id, "EXCLUSAO", null, descricao);
            new TransacaoRealizadaService().Salva(sessionId, "CERTIFICADOS DIGITAIS", "EXCLUSÃO", certificado.Id, Limita(descricao, 250));
        }

        public List<LogDeCertificadoDigitalDTO> ListaLog(int idCertificado)
        {
            // Visibility is decided by Lista(), so a deleted certificate that the list no longer
            // shows cannot have its log read.
            VerificaPermissao(1352, "consultar certificados digitais");

            // Somente certificados que o usuário consegue enxergar.
            if (Lista().Certificados.All(c => c.Id != idCertificado))
                throw new Exception("Certificado não encontrado.");

            // Maps log company ids to names, including companies the user cannot access.
            var empresas = listaTodasAsEmpresas().ToDictionary(e => e.Id, e => e.Nome);
            // Newest first, with Id breaking ties between entries that share a timestamp. The
            // projection after ToList runs in memory, where the dictionary lookup and the
            // operation description are computed.
            return Db.GetTable<LogDeCertificadoDigitalEntity>()
                .Where(l => l.IdCertificadoDigital == idCertificado)
                .OrderByDescending(l => l.DataEHora).ThenByDescending(l => l.Id)
                .ToList()
                .Select(l => new LogDeCertificadoDigitalDTO
                {
                    Id = l.Id,
                    DataEHora = l.DataEHora,
                    NomeDoUsuario = l.NomeDoUsuario,
                    Operacao = l.Operacao,
                    DescricaoDaOperacao = OperacoesDeCertificadoDigital.Descricao(l.Operacao),
                    NomeDaEmpresa = l.IdEmpresa.HasValue && empresas.TryGetValue(l.IdEmpresa.Value, out var nome) ? nome : null,
                    Descricao = l.Descricao,
                    NomeDoComputador = l.NomeDoComputador,
                    EnderecoIp = l.EnderecoIp
                })
                .ToList();
        }

        /// <summary>
        /// Recupera o certificado vigente de uma empresa para uso no servidor.
        /// Cada uso, e cada falha, fica registrado no log do certificado;
        /// <paramref name="finalidade"/> descreve o uso.
        /// </summary>
        public X509Certificate2 RecuperaCertificadoParaUso(int idEmpresa, string finalidade)
        {
            // Only the final opening step differs between the two recovery methods; lookup, rewrap
            // and logging are shared in recuperaParaUso.
            return recuperaParaUso(idEmpresa, finalidade, (cofre, conteudo, thumbprint) => cofre.AbreCertificado(conteudo, thumbprint));
        }

        /// <summary>
        /// Igual a <see cref="RecuperaCertificadoParaUso"/>, mas devolve o PFX aberto pelo cofre.
        /// </summary>
        public CofreDeCertificados.PfxAberto RecuperaPfxParaUso(int idEmpresa, string finalidade)
        {
            // Same lookup, rewrap and logging as RecuperaCertificadoParaUso; only the vault call
            // that opens the content differs.
            return recuperaParaUso(idEmpresa, finalidade, (cofre, conteudo, thumbprint) => cofre.AbrePfx(conteudo, thumbprint));
        }

        /// <summary>
        /// Indica, sem abrir o certificado nem registrar uso, se a empresa tem certificado
        /// vigente pronto para ser usado.
        /// </summary>
        public bool PossuiCertificadoVigente(int idEmpresa)
        {
            // Without a configured KEK nothing can be opened, so the answer is false without a
            // query.
            if (string.IsNullOrWhiteSpace(thumbprintKek)) return false;
            // Only the database filters are checked; whether the certificate's KEK is current, or
            // whether it decrypts, is not tested here.
            return consultaCertificadoVigente(idEmpresa) != null;
        }

        /// <summary>
        /// Reembrulha de uma vez, pela KEK atual, as chaves de dados ainda cifradas por
        /// outra KEK, sem esperar o primeiro uso de cada certificado.
        /// </summary>
        public ResultadoDoReembrulhamento ReembrulhaChavesPendentes()
        {
            // The KEK is verified before any row is loaded, so a missing KEK fails the whole call
            // instead of each certificate.
            var cofre = new CofreDeCertificados(thumbprintKek, StoreLocation.LocalMachine);
            cofre.VerificaKek();
            var atual = cofre.ThumbprintKekAtual;

            var resultado = new ResultadoDoReembrulhamento();
            // Unlike consultaCertificadoVigente, this ignores validity dates, so expired but not
            // deleted certificates are rewrapped too.
            var pendentes = Db.GetTable<CertificadoDigitalEntity>()
                .Where(c => c.DataDeExclusao == null && c.ChaveCifrada != null && c.ThumbprintKek != atual)
                .ToList();
            // Pendentes always equals Reembrulhados plus Falhas.Count after the loop, because each
            // pass ends either in the increment or in one added failure.
            resultado.Pendentes = pendentes.Count;

            foreach (var certificado in pendentes)
            {
                // Kept before the update so the log text can name the KEK the key moved away from.
                var kekAntiga = certificado.ThumbprintKek;
                try
                {
                    var chaveNova = cofre.ReembrulhaChave(certificado.ChaveCifrada, kekAntiga);
                    certificado.ChaveCifrada = chaveNova;
                    certificado.ThumbprintKek = atual;
                    // Submitted per certificate, so each successful rewrap persists even if a
                    // later one fails.
                    Db.SubmitChanges();
                    // Logged with no company, since the batch is not tied to any company's use.
                    RegistraLog(certificado.Id, "REEMBRULHAMENTO", null,
                        $"Chave de dados reembrulhada da KEK {kekAntiga} para {atual} (troca em lote).");
                    resultado.Reembrulhados++;
                }
                catch (Exception ex)
                {
                    // Um certificado com falha não interrompe os demais.
                    resultado.Falhas.Add($"certificado {certificado.Id} ({certificado.NomeDoTitular}): {ex.GetBaseException().Message}");
                }
            }

            // The caller reads success and failure counts here; nothing is thrown for individual
            // failures.
            return resultado;
        }

        /// <summary>
        /// Certificado válido (não vencido e ainda não excluído) vinculado à empresa.
        /// Se houver mais de um, prevalece o de validade mais longa.
        /// </summary>
        private CertificadoDigitalEntity consultaCertificadoVigente(int idEmpresa)
        {
            // A single timestamp is used for both bounds, so a certificate is current when
            // ValidoDe <= now < ValidoAte.
            var agora = DateTime.Now;
            var certificados = Db.GetTable<CertificadoDigitalEntity>();
            var vinculos = Db.GetTable<CertificadoDigitalEmpresaEntity>();

            // Deleted rows have ChaveCifrada null, and both filters exclude them. Example: two
            // current certificates, one expiring in 3 months and one in 14; the 14-month one is
            // returned.
            return certificados
                .Join(vinculos, c => c.Id, v => v.IdCertificadoDigital, (certificado, vinculo) => new { certificado, vinculo })
                .Where(h => h.vinculo.IdEmpresa == idEmpresa
                            && h.certificado.DataDeExclusao == null
                            && h.certificado.ChaveCifrada != null
                            && h.certificado.ValidoDe <= agora
                            && h.certificado.ValidoAte > agora)
                .OrderByDescending(h => h.certificado.ValidoAte)
                .Select(h => h.certificado)
                .FirstOrDefault();
        }

        private T recuperaParaUso<T>(int idEmpresa, string finalidade, Func<CofreDeCertificados, CofreDeCertificados.ConteudoCifrado, string, T> abre)
        {
            // A missing certificate throws before the try block, so this case gets no FALHA_USO
            // entry.
            var certificado = consultaCertificadoVigente(idEmpresa);
            if (certificado == null)
                throw new Exception("Não há certificado digital válido armazenado no servidor para esta empresa.");

            var cofre = new CofreDeCertificados(thumbprintKek, StoreLocation.LocalMachine);
            try
            {
                // A key still wrapped by another KEK is rewrapped and saved before opening, so
                // later uses skip this step.
                if (!cofre.IsKekAtual(certificado.ThumbprintKek))
                {
                    // Reembrulha a chave de dados pela KEK atual.
                    var kekAntiga = certificado.ThumbprintKek;
                    certificado.ChaveCifrada = cofre.ReembrulhaChave(certificado.ChaveCifrada, kekAntiga);
                    certificado.ThumbprintKek = cofre.ThumbprintKekAtual;
                    Db.SubmitChanges();
                    RegistraLog(certificado.Id, "REEMBRULHAMENTO", idEmpresa, $"Chave de dados reembrulhada da KEK {kekAntiga} para {cofre.ThumbprintKekAtual}.");
                }

                // Built after any rewrap, so it carries the new wrapped key and the current KEK
                // thumbprint.
                var entrada = new CofreDeCertificados.ConteudoCifrado
                {
                    PfxCifrado = certificado.PfxCifrado,
                    SenhaCifrada = certificado.SenhaCifrada,
                    ChaveCifrada = certificado.ChaveCifrada,
                    ThumbprintKek = certificado.ThumbprintKek
                };

                T resultado = abre(cofre, entrada, certificado.Thumbprint);
                // USO is logged only after the open succeeded; the purpose is cut to 1000
                // characters.
                RegistraLog(certificado.Id, "USO", idEmpresa, Limita(finalidade, 1000));

                return resultado;
            }
            catch (Exception ex)
            {
                // Any failure after the lookup, including a failed rewrap, is logged with its
                // message, and then the original exception is rethrown.
                RegistraLog(certificado.Id, "FALHA_USO", idEmpresa, Limita(finalidade + ": " + ex.Message, 1000));
                throw;
            }
        }

        /// <summary>
        /// Shared by ConsultaChaveDeTransporte and Envia, so both refuse in the same way on a
        /// misconfigured server.
        /// </summary>
        private void VerificaConfiguracaoParaEnvio()
        {
            // The same guidance text ends both configuration error messages.
            var comoCorrigir = $"Execute \"VeldeVik.exe /configurar-cofre\" como administrador no servidor ou contate o suporte do {nomeDoAplicativo}.";

            if (string.IsNullOrWhiteSpace(thumbprintDeTransporte) || string.IsNullOrWhiteSpace(thumbprintKek))
                throw new Exception("O cofre de certificados não está configurado neste servidor. " + comoCorrigir);

            // The hosting value is validated here because it also selects the terms version.
            if (!HospedagemDoServidor.IsValida(hospedagem))
                throw new Exception("O tipo de hospedagem do servidor não está configurado. " + comoCorrigir);
        }

        /// <summary>
        /// Thumbprints are normalized and compared without case, so formatting differences between
        /// client and server do not cause a false mismatch.
        /// </summary>
        private ConteudoDoCertificadoDigitalDTO abreEnvelope(EnvioDeCertificadoDigitalDTO envio)
        {
            // O envelope precisa ter sido cifrado para a chave de transporte atual do servidor.
            if (!string.Equals(CofreDeCertificados.NormalizaThumbprint(envio.ThumbprintDaChaveDeTransporte), CofreDeCertificados.NormalizaThumbprint(thumbprintDeTransporte), StringComparison.OrdinalIgnoreCase))
                throw new Exception("A chave de transporte do servidor mudou. Feche a tela e tente novamente.");

            // Declared outside the try so the finally block can zero the decrypted bytes on
            // success and on failure.
            byte[] dados = null;
            try
            {
                // The transport certificate, with its private key, is disposed right after
                // decryption.
                using (var chave = CofreDeCertificados.RecuperaCertificadoDoServidor(thumbprintDeTransporte, "transporte"))
                    dados = EnvelopeDeTransporte.Decifra(chave, envio.ChaveCifrada, envio.DadosCifrados);

                // The decrypted bytes are UTF-8 JSON holding the .pfx and its password.
                return JsonConvert.DeserializeObject<ConteudoDoCertificadoDigitalDTO>(Encoding.UTF8.GetString(dados));
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // Only cryptographic errors become this message; a JSON error propagates as it is.
                throw new Exception("Não foi possível abrir o envelope de envio do certificado. Tente novamente.");
            }
            finally
            {
                if (dados != null) Array.Clear(dados, 0, dados.Length);
            }
        }

        /// <summary>
        /// Certificado ainda não excluído e visível ao usuário na lista de certificados.
        /// </summary>
        private CertificadoDigitalEntity consultaCertificadoAtivo(int idCertificado)
        {
            // The row must not be deleted and must also appear in Lista(); both failures give the
            // same message.
            var certificado = Db.GetTable<CertificadoDigitalEntity>().FirstOrDefault(c => c.Id == idCertificado && c.DataDeExclusao == null);
            if (certificado == null || Lista().Certificados.All(c => c.Id != idCertificado))
                throw new Exception("Certificado não encontrado.");

            return certificado;
        }

        /// <summary>
        /// Every company the context exposes is marked permitted; names are sorted in memory after
        /// loading.
        /// </summary>
        private List<EmpresaDoCertificadoDigitalDTO> listaEmpresasPermitidas()
        {
            // Todas marcadas como permitidas: são as empresas a que o usuário tem acesso.
            return Db.Empresas.Select(e => new EmpresaDoCertificadoDigitalDTO
            {
                Id = e.Id,
                Nome = e.Nome,
                CnpjCpf = e.CnpjCpf,
                IsPermitida = true
            }).ToList().OrderBy(e => e.Nome).ToList();
        }

        /// <summary>
        /// Unsorted and without the permission flag; it is used only to put names to ids.
        /// </summary>
        private List<EmpresaDoCertificadoDigitalDTO> listaTodasAsEmpresas()
        {
            return Db.GetTable<EmpresaEntity>()
                .Select(e => new EmpresaDoCertificadoDigitalDTO
                {
                    Id = e.Id,
                    Nome = e.Nome,
                    CnpjCpf = e.CnpjCpf
                })
                .ToList();
        }

        private void VerificaPermissao(int idElementoDeInterface, string acao)
        {
            if (session == null) return; // chamada interna, sem sessão

            // Any non-null permission record grants the action; null refuses it with the action
            // named in the message.
            var permissao = new PermissaoPorFuncionalidadeReader().ConsultaPermissao(session.Usuario.IdPerfil, idElementoDeInterface);
            if (permissao == null)
                throw new Exception("Você não tem permissão para " + acao + ".");
        }

        private int IdUsuario()
        {
            // Keeps inclusion and deletion from recording a row with no user.
            if (session == null) throw new Exception("Operação disponível apenas para usuários autenticados.");
            return session.Usuario.Id;
        }

        private void RegistraLog(int idCertificado, string operacao, int? idEmpresa, string descricao)
        {
            // Each entry is submitted at once, which also flushes any other pending changes in the
            // shared context.
            Db.GetTable<LogDeCertificadoDigitalEntity>().InsertOnSubmit(new LogDeCertificadoDigitalEntity
            {
                IdCertificadoDigital = idCertificado,
                DataEHora = DateTime.Now,
                IdUsuario = session?.Usuario.Id,
                NomeDoUsuario = Limita(session?.Usuario.Nome ?? "SISTEMA", 100),
                Operacao = operacao,
                IdEmpresa = idEmpresa,
                Descricao = Limita(descricao, 1000),
                NomeDoComputador = Limita(session?.NomeDoComputadorCliente ?? Environment.MachineName, 100),
                EnderecoIp = Limita(session?.EnderecoIpDoComputadorCliente, 50)
            });
            Db.SubmitChanges();
        }

        private static bool isDocumentoCompativel(string documentoDoCertificado, string cnpjCpfDaEmpresa)
        {
            // Delegates straight to IdentificacaoIcpBrasil.IsDocumentoCompativel.
            return IdentificacaoIcpBrasil.IsDocumentoCompativel(documentoDoCertificado, cnpjCpfDaEmpresa);
        }

        private static string Limita(string texto, int tamanho)
        {
            // Null stays null; for example Limita("abcdef", 4) gives "abcd", and a shorter text is
            // returned unchanged.
            if (texto == null) return null;
            return texto.Length > tamanho ? texto.Substring(0, tamanho) : texto;
        }

        /// <summary>
        /// Resultado da troca em lote das chaves de dados pendentes de reembrulhamento.
        /// </summary>
        public class ResultadoDoReembrulhamento
        {
            /// <summary>
            /// The count of non-deleted certificates whose wrapped key used a KEK other than the
            /// current one.
            /// </summary>
            public int Pendentes { get; set; }
            /// <summary>
            /// Incremented only after the new key is saved and its log entry is written.
            /// </summary>
            public int Reembrulhados { get; set; }
            /// <summary>
            /// Each entry names the certificate id, the holder and the base exception message.
            /// </summary>
            public List<string> Falhas { get; } = new List<string>();
        }
    }
}
