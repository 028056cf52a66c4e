/*
 * Drives the ACBr boleto library to compute nosso número values, write remittance files, read
 * return files, render a PDF and print. Every public method builds a fresh ACBrBoleto through
 * inicializaBoleto, which maps the bank code to collection type, CNAB layout and file versions and
 * copies company and account data into the library's configuration. Each BoletoBancarioDTO becomes
 * a Titulo through inicializaTitulo, and the array goes in through IncluirTitulos.
 * MontarNossoNumero and the post-processing of the remittance file for the Bancos.Bradesco code
 * both rely on that array's index order. The class holds no fields, and each method disposes its
 * instance at the end, so no library state is kept between calls.
 */
using ACBrLib.Boleto;
using ACBrLib.Core.Boleto;
using Constants.VO;
using DataTransfer.DTO;
using Infra.TypeExtension;
using Infra.Service;
using System;
using ContaCorrenteDTO = DataTransfer.DTO.ContaCorrenteDTO;
using EmpresaDTO = DataTransfer.DTO.EmpresaDTO;
using BoletoBancarioDTO = DataTransfer.DTO.BoletoBancarioDTO;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Constants.Constants;

namespace BrinoVel
{
    /// <summary>
    /// Every call configures and disposes its own ACBrBoleto, so one instance of this class can
    /// serve repeated calls.
    /// </summary>
    public class BoletoConector
    {
        /// <summary>
        /// Fills NossoNumeroCompleto on each DTO in place. Interest and penalty are passed as 0,
        /// since only the returned numbers are used. MontarNossoNumero(i) is asked per index, and
        /// that index matches the position in boletosDTO because the Titulo array was filled in the
        /// same order.
        /// </summary>
        public void GeraNossoNumero(EmpresaDTO empresa, ContaCorrenteDTO contaCorrente, List<BoletoBancarioDTO> boletosDTO, bool isEmissaoPeloBanco)
        {
            ACBrBoleto acbrBoleto = inicializaBoleto(empresa, contaCorrente, isEmissaoPeloBanco, ACBrBolLayOut.lPadrao);
            Titulo[] titulos = new Titulo[boletosDTO.Count];
            for (int i = 0; i < boletosDTO.Count; i++)
            {
                titulos[i] = inicializaTitulo(boletosDTO[i], contaCorrente, 0, 0, false);
            }
            acbrBoleto.IncluirTitulos(titulos);
            for (int i = 0; i < boletosDTO.Count; i++)
            {
                boletosDTO[i].NossoNumeroCompleto = acbrBoleto.MontarNossoNumero(i);
            }
            acbrBoleto.Dispose();
        }

        /// <summary>
        /// Writes the remittance file for the batch. numeroDeSequenciaDoArquivo is both appended to
        /// NomeArqRemessa and passed to GerarRemessa: a file REM.txt with sequence 7 sets
        /// NomeArqRemessa to REM.txt7. For the Bancos.Bradesco code with the c400 layout, the file
        /// is then reopened at the exact path nomeDoArquivo and rewritten, so that step expects
        /// GerarRemessa to have written there.
        /// </summary>
        public void GeraArquivoDeRemessa(EmpresaDTO empresa, ContaCorrenteDTO contaCorrente, List<BoletoBancarioDTO> boletosDTO, string nomeDoArquivo, decimal percentagemJurosDia, decimal percentagemMulta, int numeroDeSequenciaDoArquivo, bool isEmissaoPeloBanco)
        {
            ACBrBoleto acbrBoleto = inicializaBoleto(empresa, contaCorrente, isEmissaoPeloBanco, ACBrBolLayOut.lPadrao);
            Titulo[] titulos = new Titulo[boletosDTO.Count];
            for (int i = 0; i < boletosDTO.Count; i++)
            {
                titulos[i] = inicializaTitulo(boletosDTO[i], contaCorrente, percentagemJurosDia, percentagemMulta, false);
                // For the Bancos.Bradesco account the title's own protest days are cleared. When
                // the boleto's own bank code is that one and DiasProtesto is positive,
                // inicializaTitulo has already put the protest request into Instrucao1 and
                // Instrucao2.
                titulos[i].DiasDeProtesto = contaCorrente.CodigoDoBanco == Constants.Constants.Bancos.Bradesco.Codigo ? 0 : titulos[i].DiasDeProtesto;
            }

            acbrBoleto.IncluirTitulos(titulos);
            acbrBoleto.Config.Diretorio.DirArqRemessa = Path.GetDirectoryName(nomeDoArquivo);
            // Same per-bank choice that inicializaBanco used for CNAB; the rewrite block below
            // tests this value to decide whether to run.
            acbrBoleto.Config.Diretorio.LayoutRemessa = obtemLayoutRemessa(contaCorrente.CodigoDoBanco);
            acbrBoleto.Config.Diretorio.NomeArqRemessa = $"{Path.GetFileName(nomeDoArquivo)}{numeroDeSequenciaDoArquivo}";
            acbrBoleto.Config.Diretorio.NomeArqRetorno = Path.GetFileName(nomeDoArquivo);
            acbrBoleto.Config.Diretorio.LeCedenteRetorno = false;
            // Accent removal is switched on only for the Bancos.Bradesco code; other banks keep
            // the text as given.
            acbrBoleto.Config.Diretorio.RemoveAcentosArqRemessa = contaCorrente.CodigoDoBanco == Constants.Constants.Bancos.Bradesco.Codigo;

            acbrBoleto.GerarRemessa(Path.GetDirectoryName(nomeDoArquivo), numeroDeSequenciaDoArquivo, Path.GetFileName(nomeDoArquivo));

            #region Regravar o arquivo remessa do Bradesco gerado pelo ACBrLib, com o primeiro registro correto

            // Each detail line whose boleto has a BeneficiarioFinal gets an extra line starting
            // with "7" inserted right after it, built from fixed-width fields. Every line of the
            // file is then renumbered.
            if (contaCorrente.CodigoDoBanco == Constants.Constants.Bancos.Bradesco.Codigo && acbrBoleto.Config.Diretorio.LayoutRemessa == ACBrLayoutRemessa.c400)
            {
                List<string> linhas = new List<string>();

                // Counts detail lines seen so far; starting at -1 makes the first ++idx yield 0.
                int idx = -1;

                foreach (string linha in File.ReadLines(nomeDoArquivo))
                {
                    linhas.Add(linha);
                    
                    // Only lines for which Left(1) gives "1" count as detail lines; all others are
                    // copied unchanged.
                    if (linha.Left(1) != "1") continue;

                    // Detail lines are matched to boletosDTO purely by order. This assumes the
                    // library wrote one such line per title, in the order given to IncluirTitulos.
                    // More such lines than DTOs would throw ArgumentOutOfRangeException.
                    BoletoBancarioDTO dto = boletosDTO[++idx];
                    // The index has already advanced for boletos without a beneficiary, so later
                    // lines stay aligned.
                    if (dto.BeneficiarioFinal == null) continue;
                    string enderecoCompleto = dto.BeneficiarioFinal.Logradouro + " " + dto.BeneficiarioFinal.Numero;
                    // Street plus number and the city go through Truncate and then PadRight with
                    // spaces, giving fixed widths of 45 and 20.
                    string rua = enderecoCompleto.Truncate(45).PadRight(45, ' ');
                    string cep = dto.BeneficiarioFinal.Cep.Replace("-", "");
                    string cidade = dto.BeneficiarioFinal.NomeDoMunicipio.Truncate(20).PadRight(20, ' ');
                    string uf = dto.BeneficiarioFinal.SiglaDoEstado;
                    string brancos = new string(' ', 290);
                    string carteira = contaCorrente.CodigoDaCarteiraDeCobranca.PadLeft(3, '0');
                    // If the account has no BeneficiarioFinal, agency, account and check digit
                    // fall back to zeros and a blank of widths 5, 7 and 1.
                    string agencia = contaCorrente.BeneficiarioFinal == null ? "00000" : contaCorrente.BeneficiarioFinal.CodigoAgencia.PadLeft(5, '0');
                    string conta = contaCorrente.BeneficiarioFinal == null ? "0000000" : contaCorrente.BeneficiarioFinal.NumeroContaSemDV.PadLeft(7, '0');
                    string dv = contaCorrente.BeneficiarioFinal == null ? " " : contaCorrente.BeneficiarioFinal.dvNumeroConta;
                    // Eleven characters from position 70 and one from position 81 are copied from
                    // the detail line just read, so that line must be at least 82 characters long.
                    string parteFinal = linha.Substring(70, 11);
                    string sufixo = linha.Substring(81, 1);

                    linhas.Add("7" + rua + cep + cidade + uf + brancos + carteira + agencia + conta + dv + parteFinal + sufixo + "0");
                }

                // Renumbering runs over the final list, inserted lines included. Each line keeps
                // its Left(394) and gets its 1-based position as six digits, so the third line
                // ends in 000003.
                for (int i = 0; i < linhas.Count; i++)
                {
                    string item = (i + 1).ToString("000000");
                    linhas[i] = linhas[i].Left(394) + item;
                }

                // Overwrites the file in place; File.WriteAllLines writes a line terminator after
                // every line, including the last.
                File.WriteAllLines(nomeDoArquivo, linhas);
            }

            #endregion

            acbrBoleto.Dispose();
        }

        /// <summary>
        /// Reads a return file and maps each returned title to a Detalhe. DataDaGravacao is today's
        /// date in dd/MM/yyyy, not a date taken from the file. Only exceptions raised while mapping
        /// titles are caught: their message goes to Mensagem, and the details already added stay in
        /// the result.
        /// </summary>
        public ArquivoDeRetornoDeCobrancaDTO CarregaArquivoDeRetorno(EmpresaDTO empresa, ContaCorrenteDTO contaCorrente, string nomeDoArquivo)
        {
            ACBrBoleto acbrBoleto = inicializaBoleto(empresa, contaCorrente, false, ACBrBolLayOut.lPadrao);
            // Set to true here, while remittance generation sets it to false.
            acbrBoleto.Config.Diretorio.LeCedenteRetorno = true;

            RetornoBoleto retornoBoleto = acbrBoleto.ObterRetorno(Path.GetDirectoryName(nomeDoArquivo), Path.GetFileName(nomeDoArquivo));

            ArquivoDeRetornoDeCobrancaDTO dto = new ArquivoDeRetornoDeCobrancaDTO
            {
                IdContaCorrente = contaCorrente.Id,
                Nome = Path.GetFileName(nomeDoArquivo),
                DataDaGravacao = DateTime.Today.ToString("dd/MM/yyyy"),
                Detalhes = new List<ArquivoDeRetornoDeCobrancaDTO.Detalhe>()
            };

            try
            {
                foreach (RetornoTitulo tituloRetorno in retornoBoleto.Titulos)
                {
                    // A title counts as paid only when its occurrence code contains
                    // toRetornoLiquidado and a credit date is filled in; DateTime.MinValue is
                    // treated as no credit date.
                    bool isPagamento = (tituloRetorno.CodTipoOcorrencia.Contains("toRetornoLiquidado") && tituloRetorno.DataCredito > DateTime.MinValue);
                    // ValorMulta is always 0, and ValorJuros is kept only for payments, so
                    // interest on other occurrences is dropped. CodigoDaOcorrencia is parsed out
                    // of the description text by extraiCodigoDaOcorrencia, while the library's own
                    // code is stored in TipoDeOcorrenciaAcbr.
                    ArquivoDeRetornoDeCobrancaDTO.Detalhe detalhe = new ArquivoDeRetornoDeCobrancaDTO.Detalhe
                    {
                        CodigoDaOcorrencia = extraiCodigoDaOcorrencia(tituloRetorno.DescricaoTipoOcorrencia),
                        DataDaOcorrencia = tituloRetorno.DataOcorrencia.ToString("dd/MM/yyyy"),
                        DataDoCredito = tituloRetorno.DataCredito.ToString("dd/MM/yyyy"),
                        Descricao = tituloRetorno.DescricaoTipoOcorrencia,
                        IsPagamento = isPagamento,
                        TipoDeOcorrenciaAcbr = tituloRetorno.CodTipoOcorrencia,
                        NossoNumero = tituloRetorno.NossoNumero,
                        ValorAbatimento = tituloRetorno.ValorAbatimento,
                        ValorDesconto = tituloRetorno.ValorDesconto,
                        ValorMulta = 0,
                        ValorJuros = isPagamento ? tituloRetorno.ValorMoraJuros : 0,
                        ValorOutrosAcrescimos = tituloRetorno.ValorOutrosCreditos,
                        ValorPrincipal = tituloRetorno.ValorDocumento,
                        ValorRecebido = tituloRetorno.ValorRecebido
                    };

                    dto.Detalhes.Add(detalhe);
                }
            }
            catch (Exception ex)
            {
                dto.Mensagem = ex.Message;
            }

            acbrBoleto.Dispose();

            return dto;
        }

        /// <summary>
        /// Renders one boleto to a PDF named nomeDoArquivo in diretorio. Only this method passes
        /// isEmissaoPeloBanco through to inicializaTitulo, so the payer e-mail and CarteiraEnvio
        /// follow it here; the other public methods pass false.
        /// </summary>
        public void GeraBoletoEmPdf(EmpresaDTO empresa, ContaCorrenteDTO contaCorrente, BoletoBancarioDTO boletoDTO, decimal percentagemJurosDia, decimal percentagemMulta, bool isEmissaoPeloBanco, string diretorio, string nomeDoArquivo)
        {
            #region Criar Boleto

            string[] linhas = string.IsNullOrWhiteSpace(boletoDTO.Demonstrativo) ? null : boletoDTO.Demonstrativo.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The detailed invoice layout is chosen only when the demonstrativo splits on newline
            // into more than one non-empty line. "a\nb" gives two lines and lFaturaDetal; "a\n\n"
            // gives one line and lPadrao.
            var tipoBoleto = linhas != null && linhas.Length > 1 ? ACBrBolLayOut.lFaturaDetal : ACBrBolLayOut.lPadrao;

            ACBrBoleto acbrBoleto = inicializaBoleto(empresa, contaCorrente, isEmissaoPeloBanco, tipoBoleto);
            Titulo[] titulos = new Titulo[1];
            titulos[0] = inicializaTitulo(boletoDTO, contaCorrente, percentagemJurosDia, percentagemMulta, isEmissaoPeloBanco);
            acbrBoleto.IncluirTitulos(titulos);
            acbrBoleto.SetDiretorioArquivo(diretorio, nomeDoArquivo);
            // Index 0 is the single title included just above.
            acbrBoleto.GerarPDF(0);

            #endregion

            acbrBoleto.Dispose();
        }

        /// <summary>
        /// Prints the batch through the library's Imprimir. First() throws
        /// InvalidOperationException on an empty list.
        /// </summary>
        public void ImprimeBoletos(EmpresaDTO empresa, ContaCorrenteDTO contaCorrente, List<BoletoBancarioDTO> boletosDTO, bool isEmissaoPeloBanco)
        {
            #region Criar Boleto

            // The first boleto alone decides the layout for the whole batch. Any non-blank
            // demonstrativo selects lFaturaDetal, unlike GeraBoletoEmPdf, which needs more than
            // one line.
            ACBrBolLayOut layoutDoBoleto = string.IsNullOrWhiteSpace(boletosDTO.First().Demonstrativo) ? ACBrBolLayOut.lPadrao : ACBrBolLayOut.lFaturaDetal;

            ACBrBoleto acbrBoleto = inicializaBoleto(empresa, contaCorrente, isEmissaoPeloBanco, layoutDoBoleto);

            Titulo[] titulos = new Titulo[boletosDTO.Count];
            for (int i = 0; i < boletosDTO.Count; i++)
            {
                // Interest and penalty are passed as 0, so printed titles get a zero
                // ValorMoraJuros and PercentualMulta.
                titulos[i] = inicializaTitulo(boletosDTO[i], contaCorrente, 0, 0, false);
            }
            acbrBoleto.IncluirTitulos(titulos);
            acbrBoleto.Imprimir("");

            #endregion

            acbrBoleto.Dispose();
        }

        /// <summary>
        /// Each of the four lookups throws for a code outside the BancoDoBrasil, Bradesco, Itau and
        /// Santander entries, so an unsupported bank fails before any title is built.
        /// </summary>
        private Banco inicializaBanco(string codigoDoBanco)
        {
            return new Banco
            {
                TipoCobranca = obtemTipoDeCobranca(codigoDoBanco),
                CNAB = obtemLayoutRemessa(codigoDoBanco),
                VersaoArquivo = obtemVersaoArquivo(codigoDoBanco),
                VersaoLote = obtemVersaoLote(codigoDoBanco)
            };
        }

        private Conta inicializaConta(ContaCorrenteDTO contaCorrente)
        {
            return new Conta
            {
                Agencia = contaCorrente.CodigoAgenciaSemDigitoVerificador,
                DigitoAgencia = contaCorrente.DigitoVerificadorDaAgencia,
                Numero = contaCorrente.NumeroSemDigitoVerificador,
                Digito = contaCorrente.DigitoVerificadorDaConta
            };
        }

        /// <summary>
        /// CodigoDoCedente feeds both CodigoCedente and Convenio, and the collection wallet code
        /// becomes Modalidade. RespEmis records whether the bank or the client issues the boleto.
        /// The address always comes from the company's EnderecoDaSede.
        /// </summary>
        private Cedente inicializaCedente(EmpresaDTO empresa, ContaCorrenteDTO contaCorrente, bool isEmissaoPeloBanco, ACBrBolLayOut layoutDoBoleto)
        {
            return new Cedente
            {
                Nome = empresa.RazaoSocial,
                CNPJCPF = empresa.CnpjApenasNumeros,
                Logradouro = empresa.EnderecoDaSede.Logradouro,
                Numero = empresa.EnderecoDaSede.Numero,
                CEP = empresa.EnderecoDaSede.Cep,
                Cidade = empresa.EnderecoDaSede.NomeDoMunicipio,
                UF = empresa.EnderecoDaSede.SiglaDoEstado,
                Complemento = empresa.EnderecoDaSede.Complemento,
                RespEmis = isEmissaoPeloBanco ? ACBrResponEmissao.tbBcoEmite : ACBrResponEmissao.tbCliEmite,
                CodigoCedente = contaCorrente.CodigoDoCedente,
                LayoutBol = layoutDoBoleto,
                CaracTitulo = obtemCaracteristicaTitulo(contaCorrente, isEmissaoPeloBanco),
                TipoCarteira = ACBrTipoCarteira.tctRegistrada,
                TipoDocumento = ACBrTipoDocumento.Tradicional,
                CodigoTransmissao = contaCorrente.CodigoTransmissaoCobranca,
                Convenio = contaCorrente.CodigoDoCedente,
                Modalidade = contaCorrente.CodigoDaCarteiraDeCobranca
            };
        }

        /// <summary>
        /// Creates and configures a library instance, which the caller owns and must dispose.
        /// Banco, Conta and Cedente are built first and their values are copied into Config field
        /// by field. All three objects are then passed to ConfigurarDados as the last step.
        /// </summary>
        private ACBrBoleto inicializaBoleto(EmpresaDTO empresa, ContaCorrenteDTO contaCorrente, bool isEmissaoPeloBanco, ACBrBolLayOut layoutDoBoleto)
        {
            ACBrBoleto acbrBoleto = new ACBrBoleto("", "");
            Banco banco = inicializaBanco(contaCorrente.CodigoDoBanco);
            Conta conta = inicializaConta(contaCorrente);
            Cedente cedente = inicializaCedente(empresa, contaCorrente, isEmissaoPeloBanco, layoutDoBoleto);

            #region configuracoes

            acbrBoleto.Config.Impressao.MostrarPreview = false;
            acbrBoleto.Config.Impressao.MostrarProgresso = false;
            acbrBoleto.Config.Impressao.MostrarSetup = false;
            acbrBoleto.Config.Impressao.NomeArquivo = null;
            acbrBoleto.Config.Impressao.NumeroCopias = 1;
            acbrBoleto.Config.Impressao.PrinterName = null;
            // Logos are looked up in a boletos subfolder of the application directory; the
            // trailing backslash is added only when the base directory lacks one.
            acbrBoleto.Config.Impressao.DirLogo = (AppDomain.CurrentDomain.BaseDirectory.EndsWith("\\") ? AppDomain.CurrentDomain.BaseDirectory : AppDomain.CurrentDomain.BaseDirectory + "\\") + "boletos\\";

            acbrBoleto.Config.Banco.TipoCobranca = banco.TipoCobranca;

            acbrBoleto.Config.Cedente.TipoCarteira = cedente.TipoCarteira;
            acbrBoleto.Config.Cedente.TipoDocumento = cedente.TipoDocumento;
            // Document length decides the registration type. Up to 11 characters is treated as a
            // CPF, giving pFisica; anything longer, such as a 14-digit CNPJ, gives pJuridica.
            acbrBoleto.Config.Cedente.TipoInscricao = cedente.CNPJCPF.Length <= 11 ? ACBrPessoa.pFisica : ACBrPessoa.pJuridica;
            acbrBoleto.Config.Cedente.Agencia = conta.Agencia;
            acbrBoleto.Config.Cedente.AgenciaDigito = conta.DigitoAgencia;
            acbrBoleto.Config.Cedente.Conta = conta.Numero;
            acbrBoleto.Config.Cedente.ContaDigito = conta.Digito;

            acbrBoleto.Config.Cedente.CodigoTransmissao = cedente.CodigoTransmissao;
            acbrBoleto.Config.Cedente.Convenio = cedente.Convenio;
            acbrBoleto.Config.Cedente.Modalidade = cedente.Modalidade;
            acbrBoleto.Config.Cedente.CodigoCedente = cedente.CodigoCedente;
            acbrBoleto.Config.Cedente.ResponEmissao = cedente.RespEmis;
            // Bairro is not carried by the Cedente and is set to null explicitly.
            acbrBoleto.Config.Cedente.Bairro = null;
            acbrBoleto.Config.Cedente.CEP = cedente.CEP;
            acbrBoleto.Config.Cedente.Cidade = cedente.Cidade;
            acbrBoleto.Config.Cedente.CNPJCPF = cedente.CNPJCPF;
            acbrBoleto.Config.Cedente.Complemento = cedente.Complemento;
            acbrBoleto.Config.Cedente.Logradouro = cedente.Logradouro;
            acbrBoleto.Config.Cedente.Nome = cedente.Nome;
            acbrBoleto.Config.Cedente.NumeroRes = cedente.Numero;
            acbrBoleto.Config.Cedente.Telefone = cedente.Telefone;
            acbrBoleto.Config.Cedente.UF = cedente.UF;

            // Mail and webservice credentials are all left empty. Only the webservice environment
            // gets a real value, production.
            acbrBoleto.Config.Email.Nome = null;
            acbrBoleto.Config.Email.Conta = null;
            acbrBoleto.Config.Email.Usuario = null;
            acbrBoleto.Config.Email.Senha = null;
            acbrBoleto.Config.Email.Servidor = null;
            acbrBoleto.Config.Email.Porta = null;
            acbrBoleto.Config.Email.SSL = false;
            acbrBoleto.Config.Email.TLS = false;

            acbrBoleto.Config.CedenteWebservice.ClientID = null;
            acbrBoleto.Config.CedenteWebservice.ClientSecret = null;
            acbrBoleto.Config.CedenteWebservice.KeyUser = null;
            acbrBoleto.Config.CedenteWebservice.Scope = null;
            acbrBoleto.Config.CedenteWebservice.IndicadorPix = false;

            acbrBoleto.Config.Webservice.LogRegistro = false;
            acbrBoleto.Config.Webservice.PathGravarRegistro = null;
            acbrBoleto.Config.Webservice.Ambiente = AmbienteWebservice.taProducao;
            acbrBoleto.Config.Webservice.VersaoDF = null;
            acbrBoleto.Config.Webservice.Timeout = 0;
            acbrBoleto.Config.Webservice.ArquivoCRT = null;
            acbrBoleto.Config.Webservice.ArquivoKEY = null;

            #endregion

            acbrBoleto.ConfigurarDados(banco, conta, cedente);
            return acbrBoleto;
        }

        /// <summary>
        /// Maps one boleto to a library Titulo registered as toRemessaRegistrar. Daily interest
        /// becomes an amount, and decimal.Round rounds half to even: 1500.00 at 0.033 gives 0.495,
        /// which rounds to 0.50. Fine and interest both start on the due date. Protest days count
        /// as calendar days. SeuNumero carries the receivable id as text.
        /// </summary>
        private Titulo inicializaTitulo(BoletoBancarioDTO boleto, ContaCorrenteDTO contaCorrente, decimal percentagemJurosDia, decimal percentagemMulta, bool isEmissaoPeloBanco)
        {
            // Sacado and OcorrenciaOriginal use nested initializers, which set properties on
            // objects the new Titulo already holds. The payer is marked pJuridica only when
            // CNPJDoSacado is non-blank, yet the document itself comes from CNPJCPFDoSacado.
            // Aceite is atSim only for the exact text "Sim", and the payer e-mail is set only when
            // the bank issues.
            Titulo titulo = new Titulo()
            {
                #region Identificacao

                NumeroDocumento = boleto.NumeroDocumento,
                NossoNumero = boleto.NossoNumero,
                Carteira = boleto.CodigoDaCarteiraDeCobranca,

                #endregion

                #region Datas

                ValorDocumento = boleto.Valor,
                Vencimento = boleto.DataDeVencimento,
                DataDocumento = boleto.DataDoDocumento,
                DataProcessamento = DateTime.Now,

                #endregion

                #region Multa e Juros

                DataMulta = boleto.DataDeVencimento,
                DataMoraJuros = boleto.DataDeVencimento,
                TipoDesconto = TipoDesconto.tdNaoConcederDesconto,
                ValorMoraJuros = decimal.Round(boleto.Valor * (percentagemJurosDia / 100), 2),
                PercentualMulta = percentagemMulta,

                #endregion

                #region Data protesto

                DiasDeProtesto = boleto.DiasProtesto,
                DataProtesto = null,
                TipoDiasProtesto = TipoDiasIntrucao.diCorridos,

                #endregion

                #region Outros

                Especie = boleto.TipoDeDocumento,
                EspecieMod = "R$",

                Sacado =
                {
                    NomeSacado = boleto.NomeDoSacado,
                    Pessoa = string.IsNullOrWhiteSpace(boleto.CNPJDoSacado) ? ACBrPessoa.pFisica : ACBrPessoa.pJuridica,
                    CNPJCPF = boleto.CNPJCPFDoSacado,
                    Logradouro = boleto.LogradouroDoSacado,
                    Numero = boleto.NumeroDoEnderecoDoSacado,
                    Bairro = boleto.BairroDoSacado,
                    Complemento = boleto.ComplementoDoEnderecoDoSacado,
                    Cidade = boleto.NomeDoMunicipioDoSacado,
                    UF = boleto.SiglaDoEstadoDoSacado,
                    CEP = FormatadorDeCep.Formata(boleto.CepDoSacado),
                    Email = isEmissaoPeloBanco ? boleto.EmailDoSacado : null
                },

                Aceite = boleto.Aceite == "Sim" ? AceiteTitulo.atSim : AceiteTitulo.atNao,
                OcorrenciaOriginal = { Tipo = TipoOcorrencia.toRemessaRegistrar },
                SeuNumero = boleto.IdContaAReceber.ToString(),
                TipoImpressao = TipoImpressao.tipNormal,
                CarteiraEnvio = isEmissaoPeloBanco ? CarteiraEnvio.tceBanco : CarteiraEnvio.tceCedente

                #endregion
            };

            #region Protesto

            // Protest goes as instruction "06" with the day count in two digits, so 5 days gives
            // Instrucao2 "05". This test uses the boleto's bank code, while the remittance zeroes
            // DiasDeProtesto using the account's code.
            if (boleto.CodigoDoBanco == Constants.Constants.Bancos.Bradesco.Codigo && boleto.DiasProtesto > 0)
            {
                titulo.Instrucao1 = "06";
                titulo.Instrucao2 = boleto.DiasProtesto.ToString("00");
            }

            #endregion

            // Each non-empty newline-separated line of the demonstrativo becomes one Detalhamento
            // entry.
            if (!string.IsNullOrWhiteSpace(boleto.Demonstrativo))
            {
                string[] linhas = boleto.Demonstrativo.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string linha in linhas)
                {
                    titulo.Detalhamento.Add(linha);
                }
            }

            // For the Santander code a guarantor is never sent, even when a BeneficiarioFinal
            // exists. For other banks the beneficiary is copied as guarantor and always marked
            // pJuridica, whatever the length of its document.
            if (contaCorrente.CodigoDoBanco == Constants.Constants.Bancos.Santander.Codigo)
                titulo.Sacado.Avalista.Pessoa = ACBrPessoa.pNenhum;
            else if (boleto.BeneficiarioFinal != null)
            {
                titulo.Sacado.Avalista.Bairro = boleto.BeneficiarioFinal.Bairro;
                titulo.Sacado.Avalista.CEP = boleto.BeneficiarioFinal.Cep;
                titulo.Sacado.Avalista.CNPJCPF = boleto.BeneficiarioFinal.CnpjCpf;
                titulo.Sacado.Avalista.Cidade = boleto.BeneficiarioFinal.NomeDoMunicipio;
                titulo.Sacado.Avalista.Complemento = boleto.BeneficiarioFinal.Complemento;
                titulo.Sacado.Avalista.Email = boleto.BeneficiarioFinal.Email;
                titulo.Sacado.Avalista.Logradouro = boleto.BeneficiarioFinal.Logradouro;
                titulo.Sacado.Avalista.NomeAvalista = boleto.BeneficiarioFinal.Nome;
                titulo.Sacado.Avalista.Numero = boleto.BeneficiarioFinal.Numero;
                titulo.Sacado.Avalista.UF = boleto.BeneficiarioFinal.SiglaDoEstado;
                titulo.Sacado.Avalista.Pessoa = ACBrPessoa.pJuridica;

                // The beneficiary is also written into Mensagem as a 15-character code, two
                // spaces, and the name through Truncate(43). More than 11 characters means a CNPJ:
                // 8 base digits, 4 branch digits from position 8, and the last 2. Otherwise the
                // code takes the first 9, then "0000", then the last 2. If Left and Right take
                // leading and trailing characters, 12345678000195 gives 012345678000195 after
                // PadLeft, and 12345678909 gives 123456789000009.
                if (contaCorrente.CodigoDoBanco == Constants.Constants.Bancos.Bradesco.Codigo)
                {
                    bool isPessoaJuridica = boleto.BeneficiarioFinal.CnpjCpf.Length > 11;
                    string netEmpresaPrincipal = isPessoaJuridica ? boleto.BeneficiarioFinal.CnpjCpf.Left(8) : boleto.BeneficiarioFinal.CnpjCpf.Left(9);
                    string netEmpresaFilial = isPessoaJuridica ? boleto.BeneficiarioFinal.CnpjCpf.Substring(8, 4) : "0000";
                    string netEmpresaControleCnpjCpf = boleto.BeneficiarioFinal.CnpjCpf.Right(2);
                    string netEmpresaCodigoPersonalizado = (netEmpresaPrincipal + netEmpresaFilial + netEmpresaControleCnpjCpf).PadLeft(15, '0');
                    titulo.Mensagem.Add(netEmpresaCodigoPersonalizado + "  " + boleto.BeneficiarioFinal.Nome.Truncate(43));
                }
            }

            return titulo;
        }

        /// <summary>
        /// A null from Bancos.Banco and a known entry outside the four both throw the same
        /// exception.
        /// </summary>
        private ACBrTipoCobranca obtemTipoDeCobranca(string codigoDoBanco)
        {
            BancoVO banco = Constants.Constants.Bancos.Banco(codigoDoBanco);
            if (banco == null) throw new Exception("Código do banco inválido!");

            if (banco == Constants.Constants.Bancos.BancoDoBrasil) return ACBrTipoCobranca.cobBancoDoBrasil;
            if (banco == Constants.Constants.Bancos.Bradesco) return ACBrTipoCobranca.cobBradesco;
            if (banco == Constants.Constants.Bancos.Itau) return ACBrTipoCobranca.cobItau;
            if (banco == Constants.Constants.Bancos.Santander) return ACBrTipoCobranca.cobSantander;

            throw new Exception("Código do banco inválido!");
        }

        /// <summary>
        /// The BancoDoBrasil and Santander entries use c240; the Bradesco and Itau entries use
        /// c400.
        /// </summary>
        private ACBrLayoutRemessa obtemLayoutRemessa(string codigoDoBanco)
        {
            BancoVO banco = Constants.Constants.Bancos.Banco(codigoDoBanco);
            if (banco == null) throw new Exception("Código do banco inválido!");

            if (banco == Constants.Constants.Bancos.BancoDoBrasil) return ACBrLayoutRemessa.c240;
            if (banco == Constants.Constants.Bancos.Bradesco) return ACBrLayoutRemessa.c400;
            if (banco == Constants.Constants.Bancos.Itau) return ACBrLayoutRemessa.c400;
            if (banco == Constants.Constants.Bancos.Santander) return ACBrLayoutRemessa.c240;

            throw new Exception("Código do banco inválido!");
        }

        /// <summary>
        /// A leading zero is not octal in C#, so 040 here and 030 in obtemVersaoLote are the
        /// numbers 40 and 30.
        /// </summary>
        private int obtemVersaoArquivo(string codigoDoBanco)
        {
            BancoVO banco = Constants.Constants.Bancos.Banco(codigoDoBanco);
            if (banco == null) throw new Exception("Código do banco inválido!");

            if (banco == Constants.Constants.Bancos.BancoDoBrasil) return 0;
            if (banco == Constants.Constants.Bancos.Bradesco) return 84;
            if (banco == Constants.Constants.Bancos.Itau) return 0;
            if (banco == Constants.Constants.Bancos.Santander) return 040;

            throw new Exception("Código do banco inválido!");
        }

        private int obtemVersaoLote(string codigoDoBanco)
        {
            BancoVO banco = Constants.Constants.Bancos.Banco(codigoDoBanco);
            if (banco == null) throw new Exception("Código do banco inválido!");

            if (banco == Constants.Constants.Bancos.BancoDoBrasil) return 0;
            if (banco == Constants.Constants.Bancos.Bradesco) return 0;
            if (banco == Constants.Constants.Bancos.Itau) return 0;
            if (banco == Constants.Constants.Bancos.Santander) return 030;

            throw new Exception("Código do banco inválido!");
        }

        /// <summary>
        /// Only the Santander code with client issuance gets tcVinculada. Every other case gets
        /// tcSimples, including Santander when the bank issues.
        /// </summary>
        private CaracTitulo obtemCaracteristicaTitulo(ContaCorrenteDTO contaCorrente, bool isEmissaoPeloBanco)
        {
            if (contaCorrente.CodigoDoBanco == Constants.Constants.Bancos.Santander.Codigo)
                return isEmissaoPeloBanco ? CaracTitulo.tcSimples : CaracTitulo.tcVinculada;
            return CaracTitulo.tcSimples;
        }

        /// <summary>
        /// Returns the trimmed text before the first hyphen, so "06 - Liquidação" gives "06". Blank
        /// input, or input without a hyphen, gives null.
        /// </summary>
        private string extraiCodigoDaOcorrencia(string descricao)
        {
            if (string.IsNullOrWhiteSpace(descricao)) return null;

            int indexSeparador = descricao.IndexOf("-", StringComparison.Ordinal);
            if (indexSeparador < 0) return null;

            return (descricao.Left(indexSeparador)).Trim();
        }
    }
}
