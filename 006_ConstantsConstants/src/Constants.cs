/*
 * Groups fixed status, option and label strings, plus one set of integer codes, into classes so
 * other code can compare and store these exact values instead of repeating literals. A few classes
 * add helpers on top of their constants. List properties build a fresh List on each read, in a
 * fixed order. Procedencia classifies a pair of state abbreviations, and Descricao turns a
 * certificate operation code into display text. IsValida and Versao both work from the two hosting
 * codes in HospedagemDoServidor. Every member is a const or a stateless static method or property,
 * so no state is shared and the order of calls does not matter.
 */
using System.Collections.Generic;

namespace Constants.Constants
{
    /// <summary>
    /// These values are compared with == elsewhere, which is ordinal and case-sensitive, so "baixa"
    /// does not equal Baixa. The text "Baixa" is also the value of
    /// SignificadosDeOcorrenciasBancarias.Baixa, so a stored string alone does not show which set
    /// it came from.
    /// </summary>
    public class PrioridadeDeCompra
    {
        /// <summary>
        /// Because these members are const, the compiler copies their values into every assembly
        /// that uses them. Changing a value here only takes effect in those assemblies after they
        /// are rebuilt; until then they keep the old text.
        /// </summary>
        public const string Baixa = "Baixa";
        public const string Normal = "Normal";
        public const string Alta = "Alta";
    }
    /// <summary>
    /// The first three values are fully upper-case, unlike most sets in this file, and NaoInformada
    /// contains an accented character, so comparisons must use the text exactly as written.
    /// </summary>
    public class Procedencias
    {
        public const string Estado = "ESTADO";
        public const string OutrosEstados = "OUTROS ESTADOS";
        public const string Exterior = "EXTERIOR";
        public const string NaoInformada = "NÃO INFORMADA";

        /// <summary>
        /// Checks run in a fixed order: missing input first, then the EX code, then equality.
        /// Because of that order EX wins over equality, so ("EX", "EX") gives Exterior and not
        /// Estado.
        /// </summary>
        public static string Procedencia( string siglaDoEstadoDeOrigem, string siglaDoEstadoDeDestino )
        {
            // Null and empty are both treated as missing. A value made only of spaces is not empty
            // and goes on to the comparisons below; for example (" ", "SP") gives OutrosEstados.
            if ( string.IsNullOrEmpty( siglaDoEstadoDeOrigem ) || string.IsNullOrEmpty( siglaDoEstadoDeDestino ) )
            {
                return NaoInformada;
            }

            // EX on either side yields Exterior, whichever direction the movement goes.
            // Upper-casing first makes "ex" and "Ex" count as well.
            if ( siglaDoEstadoDeDestino.ToUpper() == "EX" || siglaDoEstadoDeOrigem.ToUpper() == "EX" )
                return Exterior;

            // Both sides are upper-cased before comparing, so case is ignored: ("sp", "SP") gives
            // Estado and ("SP", "RJ") gives OutrosEstados. Any two equal strings count as the same
            // state; for example ("XY", "xy") gives Estado.
            return ( siglaDoEstadoDeDestino.ToUpper() == siglaDoEstadoDeOrigem.ToUpper() ) ? Estado : OutrosEstados;
        }
    }
    /// <summary>
    /// Two accounting-regime labels; Competencia carries an accented character, so it must be
    /// matched exactly as written.
    /// </summary>
    public class RegimesContabeis
    {
        public const string Competencia = "Competência";
        public const string Caixa = "Caixa";

        /// <summary>
        /// A new list is built on every read, so a caller may add to, remove from or sort its copy
        /// without changing what the next caller gets. It holds two entries, Competencia then
        /// Caixa.
        /// </summary>
        public static List<string> Regimes
        {
            get { return new List<string>() { Competencia, Caixa }; }
        }
    }
    /// <summary>
    /// Plain labels with no list or lookup. Outros is an ordinary value like the rest; nothing in
    /// this class maps unknown input to it.
    /// </summary>
    public class SignificadosDeOcorrenciasBancarias
    {
        public const string ConfirmacaoDeEntrada = "Confirmação de entrada";
        public const string Liquidacao = "Liquidação";
        public const string Baixa = "Baixa";
        public const string ConfirmacaoDeInstrucao = "Confirmação de instrução";
        public const string EmSer = "Em ser";
        public const string RejeicaoDeEntrada = "Rejeição de entrada";
        public const string RejeicaoDeInstrucao = "Rejeição de instrução";
        public const string AceitePeloSacado = "Aceite pelo sacado";
        public const string RejeicaoPeloSacado = "Rejeição pelo sacado";
        public const string InformacaoDeDespesas = "Informação de despesas";
        public const string LiquidacaoCancelada = "Liquidação cancelada";
        public const string Outros = "Outros";
    }
    /// <summary>
    /// Nao is "Não" with a tilde, so a comparison against plain "Nao" does not match.
    /// </summary>
    public class SimNao
    {
        public const string Sim = "Sim";
        public const string Nao = "Não";

        /// <summary>
        /// Returns a new two-item list on every read, with Sim first and Nao second.
        /// </summary>
        public static List<string> Opcoes
        {
            get { return new List<string>() { Sim, Nao }; }
        }
    }
    /// <summary>
    /// Unlike the other sets these are int codes, 1 through 4 in the order declared. There is no
    /// list or lookup here, so nothing in this file rejects a value outside 1 to 4.
    /// </summary>
    public class SituacaoDeLoteDeRPS
    {
        public const int NaoRecebido = 1;
        public const int NaoProcessado = 2;
        public const int ProcessadoComErro = 3;
        public const int ProcessadoComSucesso = 4;
    }
    /// <summary>
    /// Single-letter codes. Since string == is case-sensitive, "c" does not match Conciliado.
    /// </summary>
    public class SituacaoDeMovimentacaoFinanceira
    {
        public const string Conciliado = "C";
        public const string Reconciliado = "R";
        public const string NaoConciliado = "N";
    }
    /// <summary>
    /// Eight labels mixing progress states with Optante and NaoOptante. EmAberto here is "Em
    /// aberto" with a lower-case a, which differs from SituacaoDeOrdemDeServico.EmAberto.
    /// </summary>
    public class SituacaoDeObrigacao
    {
        public const string EmAberto = "Em aberto";
        public const string EmAndamento = "Em andamento";
        public const string SemMovimento = "Sem movimento";
        public const string SemDebito = "Sem débito";
        public const string Concluida = "Concluída";
        public const string Cancelada = "Cancelada";
        public const string Optante = "Optante";
        public const string NaoOptante = "Não optante";

        /// <summary>
        /// Returns all eight values in declaration order, as a new list on each read, from EmAberto
        /// through NaoOptante.
        /// </summary>
        public static List<string> Situacoes
        {
            get { return new List<string>() { EmAberto, EmAndamento, SemMovimento, SemDebito, Concluida, Cancelada, Optante, NaoOptante }; }
        }
    }
    /// <summary>
    /// EmAberto here is "Em Aberto" with a capital A, so it is not equal to
    /// SituacaoDeObrigacao.EmAberto even though both constants share the same name.
    /// </summary>
    public class SituacaoDeOrdemDeServico
    {
        public const string EmAberto = "Em Aberto";
        public const string Encerrada = "Encerrada";
        public const string Cancelada = "Cancelada";
    }
    /// <summary>
    /// Three labels kept separate from SituacaoDeOrdemDeServico; none of these texts appears in
    /// that class.
    /// </summary>
    public class SituacaoDeOrdemDeServicoFrotas
    {
        public const string Faturada = "Faturada";
        public const string SemCusto = "Sem Custo";
        public const string EnviadoParaFinanceiro = "Enviado para Financeiro";
    }
    /// <summary>
    /// Eight labels and no list property. AguardandoAprovacao has the same text as the constant of
    /// that name in SituacoesDeOrdensDeCompras and SituacoesDeRequisicoesDeMateriais, so a stored
    /// value does not tell those sets apart.
    /// </summary>
    public class SituacaoDeRequisicaoDeCompra
    {
        public const string AguardandoSolicitacaoDePreAprovacao = "Aguardando solicitação de pré-aprovação";
        public const string AguardandoPreAprovacao = "Aguardando pré-aprovação";
        public const string AguardandoAprovacao = "Aguardando aprovação";
        public const string AguardandoProvidenciasParaPreAprovacao = "Aguardando providências para pré-aprovação";
        public const string AguardandoProvidenciasParaAprovacao = "Aguardando providências para aprovação";
        public const string Aprovada = "Aprovada";
        public const string Reprovada = "Reprovada";
        public const string Cancelada = "Cancelada";
    }
    /// <summary>
    /// Holds two gendered forms of the same pair: Ativo/Inativo and Ativa/Inativa. These are four
    /// distinct strings under ==.
    /// </summary>
    public class Situacoes
    {
        public const string Ativo = "Ativo";
        public const string Inativo = "Inativo";
        public const string Ativa = "Ativa";
        public const string Inativa = "Inativa";

        /// <summary>
        /// Holds only Ativo and Inativo. Ativa and Inativa are not included, so a membership check
        /// against Itens rejects them.
        /// </summary>
        public static List<string> Itens
        {
            get { return new List<string>() { Ativo, Inativo }; }
        }
    }
    /// <summary>
    /// Five cheque labels and no list property. NaoEmitido contains an accented character.
    /// </summary>
    public class SituacoesDeCheques
    {
        public const string NaoEmitido = "Não emitido";
        public const string Emitido = "Emitido";
        public const string Cancelado = "Cancelado";
        public const string Sustado = "Sustado";
        public const string Devolvido = "Devolvido";
    }
    /// <summary>
    /// These are upper-case "ATIVA" and "INATIVA", so they do not equal Situacoes.Ativa or
    /// Situacoes.Inativa, which are mixed case.
    /// </summary>
    public class SituacoesDeContaCorrente
    {
        public const string Ativa = "ATIVA";
        public const string Inativa = "INATIVA";
    }
    public class SituacoesDeContratosDeVendaDeGraos
    {
        public const string Aguardando = "Aguardando";
        public const string Entregando = "Entregando";
        public const string Encerrado = "Encerrado";

        /// <summary>
        /// Three entries in declaration order, Aguardando, Entregando and Encerrado, built fresh on
        /// each read.
        /// </summary>
        public static List<string> Situacoes
        {
            get { return new List<string>() { Aguardando, Entregando, Encerrado }; }
        }
    }
    /// <summary>
    /// Encerrado has the same text as SituacoesDeContratosDeVendaDeGraos.Encerrado; NaoEncerrado
    /// has no counterpart there.
    /// </summary>
    public class SituacoesDeEncerramentoDeExercicio
    {
        public const string Encerrado = "Encerrado";
        public const string NaoEncerrado = "Não encerrado";
    }
    /// <summary>
    /// Cancelado here is the masculine form, while several other sets in this file use "Cancelada".
    /// The two strings are not equal.
    /// </summary>
    public class SituacoesDeFaturaveis
    {
        public const string AguardandoEncaminhamento = "Aguardando encaminhamento";
        public const string AguardandoAutorizacao = "Aguardando autorização";
        public const string FaturamentoAutorizado = "Faturamento autorizado";
        public const string Faturado = "Faturado";
        public const string RecebidoPorAdiantamento = "Recebido por adiantamento";
        public const string Compensado = "Compensado";
        public const string Cancelado = "Cancelado";

        public static List<string> Situacoes
        {
            // The list is built from the constants above and has seven entries. The order here is
            // the order callers receive.
            get { return new List<string>() { AguardandoEncaminhamento, AguardandoAutorizacao, FaturamentoAutorizado, Faturado, RecebidoPorAdiantamento, Compensado, Cancelado }; }
        }
    }
    /// <summary>
    /// Three labels; AguardandoAprovacao, Aprovada and Cancelada repeat texts used by
    /// SituacaoDeRequisicaoDeCompra.
    /// </summary>
    public class SituacoesDeOrdensDeCompras
    {
        public const string AguardandoAprovacao = "Aguardando aprovação";
        public const string Aprovada = "Aprovada";
        public const string Cancelada = "Cancelada";
    }
    /// <summary>
    /// Five boleto registration labels with no list property.
    /// </summary>
    public class SituacoesDeRegistroDeBoletos
    {
        public const string Enviado = "Enviado";
        public const string Confirmado = "Confirmado";
        public const string Liquidado = "Liquidado";
        public const string Baixado = "Baixado";
        public const string Rejeitado = "Rejeitado";
    }
    /// <summary>
    /// Encerrada is the only value here that the requisition-of-purchase set does not also contain.
    /// </summary>
    public class SituacoesDeRequisicoesDeMateriais
    {
        public const string AguardandoAprovacao = "Aguardando aprovação";
        public const string Aprovada = "Aprovada";
        public const string Encerrada = "Encerrada";
    }
    /// <summary>
    /// The values are text that uses a period as the thousands separator; for example, taxa9600bps
    /// is "9.600". Parsing one with the invariant culture gives 9.6, not 9600. Treat the values as
    /// display strings, or parse them with a culture that uses the period for grouping.
    /// </summary>
    public class TaxasDeTransmissao
    {
        public const string taxa1200bps = "1.200";
        public const string taxa1800bps = "1.800";
        public const string taxa2400bps = "2.400";
        public const string taxa4800bps = "4.800";
        public const string taxa7200bps = "7.200";
        public const string taxa9600bps = "9.600";
        public const string taxa14400bps = "14.400";
        public const string taxa19200bps = "19.200";
        public const string taxa38400bps = "38.400";
        public const string taxa57600bps = "57.600";
        public const string taxa115200bps = "115.200";
        public const string taxa128000bps = "128.000";

        /// <summary>
        /// Twelve entries in ascending rate order, from "1.200" to "128.000", in a new list on each
        /// read.
        /// </summary>
        public static List<string> Valores
        {
            get { return new List<string>() { taxa1200bps, taxa1800bps, taxa2400bps, taxa4800bps, taxa7200bps, taxa9600bps, taxa14400bps, taxa19200bps, taxa38400bps, taxa57600bps, taxa115200bps, taxa128000bps }; }
        }
    }
    /// <summary>
    /// A static class, so it cannot be instantiated. The codes are upper-case with underscores, and
    /// Descricao turns them into readable text.
    /// </summary>
    public static class OperacoesDeCertificadoDigital
    {
        public const string Inclusao = "INCLUSAO";
        public const string AlteracaoDeVinculos = "ALTERACAO_VINCULOS";
        public const string Exclusao = "EXCLUSAO";
        public const string Uso = "USO";
        public const string FalhaDeUso = "FALHA_USO";
        public const string Reembrulhamento = "REEMBRULHAMENTO";

        /// <summary>
        /// Maps each of the six codes to its display text through an exact, case-sensitive switch.
        /// For example, "FALHA_USO" gives "Falha de uso", while "uso" in lower case matches no
        /// case.
        /// </summary>
        public static string Descricao( string operacao )
        {
            switch ( operacao )
            {
                case Inclusao: return "Inclusão";
                case AlteracaoDeVinculos: return "Alteração de empresas vinculadas";
                case Exclusao: return "Exclusão";
                case Uso: return "Uso";
                case FalhaDeUso: return "Falha de uso";
                case Reembrulhamento: return "Troca da chave mestra";
                // Anything unrecognised comes back unchanged, so callers show the raw code. A null
                // argument matches no case and is returned as null.
                default: return operacao;
            }
        }
    }
    /// <summary>
    /// The two accepted hosting codes. TermoDeCienciaCertificadoDigital.Versao compares against
    /// Cliente from this class.
    /// </summary>
    public static class HospedagemDoServidor
    {
        public const string SelleZa = "SELLEZA";
        public const string Cliente = "CLIENTE";

        public static bool IsValida( string hospedagem )
        {
            // Exact, case-sensitive match against the two codes. Null, empty or "cliente" in lower
            // case all give false.
            return hospedagem == SelleZa || hospedagem == Cliente;
        }
    }
    public static class TermoDeCienciaCertificadoDigital
    {
        /// <summary>
        /// The Cliente version is the SelleZa version with "-C" appended, so the two stored values
        /// are distinct.
        /// </summary>
        public const string VersaoHospedagemSelleZa = "1.0";
        public const string VersaoHospedagemCliente = "1.0-C";

        /// <summary>
        /// Any value other than Cliente, including null or an invalid one, falls back to the
        /// SelleZa version. Check IsValida first if that default must not be applied silently.
        /// </summary>
        public static string Versao( string hospedagem )
        {
            // Uses the same exact comparison as IsValida, so "cliente" in lower case gets
            // VersaoHospedagemSelleZa.
            return hospedagem == HospedagemDoServidor.Cliente ? VersaoHospedagemCliente : VersaoHospedagemSelleZa;
        }
    }
    /// <summary>
    /// Upper-case labels that mostly keep their accents. There is no list property, so the values
    /// cannot be enumerated from here. A constant's name does not always match its text, so search
    /// by the value when tracing where a text comes from.
    /// </summary>
    public class Tela
    {
        public const string InventariosDeRacoesEmGranjas = "INVENTÁRIOS DE RAÇÕES EM GRANJA";
        public const string FichasDeAplicacaoDeInsumos = "FICHAS DE APLICAÇÃO DE INSUMOS";
        public const string Operadores = "OPERADORES";
        public const string OrdensDeServico = "ORDENS DE SERVIÇO";
        public const string ApontamentosEmOrdensDeServicos = "APONTAMENTOS EM ORDENS DE SERVIÇOS";
        public const string ContratosDeServicosAgricolas = "CONTRATOS DE SERVIÇOS AGRÍCOLAS";
        public const string ContratosDeServicos = "CONTRATOS DE SERVIÇOS";
        public const string ContratosDeServicosDeTerceiros = "CONTRATOS DE SERVIÇOS DE TERCEIROS";
        public const string ElementosDeInterface = "ELEMENTOS DE INTERFACE";
        public const string PermissoesPorFuncionalidade = "PERMISSÕES POR FUNCIONALIDADE";
        public const string PermissoesDeAcessoAEmpresa = "PERMISSÕES DE ACESSO A EMPRESAS";
        public const string PermissoesDeUsuarioDeAcessoAEmpresa = "PERMISSÕES DE USUÁRIO DE ACESSO A EMPRESAS";
        public const string PermissoesDeUsuarioDeAcessoAContaCorrente = "PERMISSÕES DE USUÁRIO DE ACESSO A CONTAS CORRENTES";
        public const string PermissoesDeUsuarioDeAcessoACentroDeCustos = "PERMISSÕES DE USUÁRIO DE ACESSO A CENTROS DE CUSTOS";
        public const string PermissoesDeUsuarioDeAcessoAUnidadeDeNegocio = "PERMISSÕES DE USUÁRIO DE ACESSO A UNIDADES DE NEGÓCIOS";
        public const string ContasCorrentesParaDeposito = "CONTAS CORRENTES PARA DEPÓSITO";
        public const string Usuarios = "USUÁRIOS";
        public const string PreferenciasDeUsuario = "PREFERÊNCIAS DE USUÁRIO";
        public const string PerfisDeUsuarios = "PERFIS DE USUÁRIOS";
        public const string ParametrosDeSistema = "PARÂMETROS DE SISTEMA";
        public const string ParametrosDeReplicacao = "PARÂMETROS DE REPLICAÇÃO";
        public const string RequisicoesDeCompras = "REQUISIÇÕES DE COMPRAS";
        public const string OrdensDeCompras = "ORDENS DE COMPRAS";
        public const string ParametrosDeEmail = "PARÂMETROS DE EMAIL";
        public const string ComposicaoDeOrdensDeCompra = "COMPOSIÇÃO DE ORDEM DE COMPRAS";
        public const string NotasFiscaisDeFornecedores = "NOTAS FISCAIS DE FORNECEDORES";
        public const string IntegracaoFinanceira = "INTEGRAÇÃO FINANCEIRA";
        public const string FretesDeCompras = "FRETES DE COMPRAS";
        public const string ClassificacoesExtrasContabeis = "CLASSIFICAÇÕES EXTRA CONTÁBEIS";
        public const string CentrosDeCustos = "CENTROS DE CUSTOS";
        public const string RateioDeCentroDeCusto = "RATEIO DE CENTRO DE CUSTO";
        public const string Empresas = "EMPRESAS";
        public const string GrausDeContasContabeis = "GRAUS DE CONTAS CONTÁBEIS";
        public const string PlanoDeContas = "PLANO DE CONTAS";
        /// <summary>
        /// The value starts with the whole text of PlanoDeContas. A StartsWith or Contains match on
        /// "PLANO DE CONTAS" would also hit this entry; only == keeps them apart.
        /// </summary>
        public const string PlanoDeContasIRPF = "PLANO DE CONTAS PARA IRPF";
        public const string UnidadesDeNegocios = "UNIDADES DE NEGÓCIOS";
        public const string AnosExercicio = "ANOS EXERCÍCIO";
        public const string LancamentosContabeis = "LANÇAMENTOS CONTÁBEIS";
        public const string CenariosDePrecosAgricolas = "CENÁRIOS DE PREÇOS AGRÍCOLAS";
        public const string RateioAgricola = "RATEIO AGRÍCOLA";
        /// <summary>
        /// This value is a prefix of RateioPorCentroDeCustosEContrato, so the same rule applies:
        /// compare the whole string.
        /// </summary>
        public const string RateioPorCentroDeCustos = "RATEIO POR CENTRO DE CUSTOS";
        public const string RateioPorContrato = "RATEIO POR CONTRATO";
        public const string RateioPorCentroDeCustosEContrato = "RATEIO POR CENTRO DE CUSTOS E CONTRATOS";
        public const string ExportacaoContabil = "EXPORTAÇÃO CONTÁBIL";
        public const string ExportacaoIRPF = "EXPORTAÇÃO IRPF";
        public const string Impostos = "IMPOSTOS";
        public const string GruposDeEstoque = "GRUPOS DE ESTOQUE";
        public const string ItensDeEstoque = "ITENS DE ESTOQUE";
        public const string UnidadesDeMedida = "UNIDADES DE MEDIDA";
        public const string LocaisDeArmazenagem = "LOCAIS DE ARMAZENAGEM";
        public const string PermissoesDeAcessoALocaisDeArmazenagem = "PERMISSÕES DE ACESSO A LOCAIS DE ARMAZENAGEM";
        public const string RequisicoesDeMateriais = "REQUISIÇÕES DE MATERIAIS";
        public const string AjusteDeEstoque = "AJUSTE DE ESTOQUE";
        public const string TransferenciaDeEstoque = "TRANSFERÊNCIA DE ESTOQUE";
        public const string Beneficiamento = "BENEFICIAMENTO";
        public const string Fabricacao = "FABRICAÇÃO";
        public const string QuebrasTecnicas = "QUEBRAS TÉCNICAS";
        public const string ImplantacaoDeSaldo = "IMPLANTAÇÃO DE SALDO";
        public const string FichaDeEstoque = "FICHA DE ESTOQUE";
        public const string RegistroDeProducao = "REGISTRO DE PRODUÇÃO";
        public const string EnderecoDeEstoque = "ENDEREÇO DE ESTOQUE";
        public const string AnalisesDeSoloMacronutrientes = "ANÁLISES DE SOLO MACRONUTRIENTES";
        public const string Bancos = "BANCOS";
        public const string ClientesEFornecedores = "CLIENTES E FORNECEDORES";
        public const string ContasCorrentes = "CONTAS CORRENTES";
        public const string EventosFinanceiros = "EVENTOS FINANCEIROS";
        public const string MovimentacaoFinanceira = "MOVIMENTAÇÃO FINANCEIRA";
        public const string FretesDeEntrada = "FRETES DE ENTRADA";
        public const string ContasAPagar = "CONTAS A PAGAR";
        public const string ClassesDeContasAPagar = "CLASSES DE CONTAS A PAGAR";
        public const string ClassesDeContasAReceber = "CLASSES DE CONTAS A RECEBER";
        public const string ContasAReceber = "CONTAS A RECEBER";
        public const string FiltroDeFluxoDeCaixa = "FILTRO DE FLUXO DE CAIXA";
        public const string ContasDeAdiantamento = "CONTAS DE ADIANTAMENTO";
        public const string Adiantamentos = "ADIANTAMENTOS";
        /// <summary>
        /// The singular "CONTA CORRENTE" here differs from the plural used in
        /// PermissoesDeUsuarioDeAcessoAContaCorrente; the two texts are not interchangeable.
        /// </summary>
        public const string PermissoesDeAcessoAContaCorrente = "PERMISSÕES DE ACESSO A CONTA CORRENTE";
        public const string Abastecimentos = "ABASTECIMENTOS";
        public const string TabelasDeClassificacaoDeGraos = "TABELAS DE CLASSIFICAÇÃO DE GRÃOS";
        public const string CargasDeGraos = "CARGAS DE GRÃOS";
        public const string Fretes = "FRETES";
        public const string CategoriasDeImobilizado = "CATEGORIAS DE IMOBILIZADO";
        public const string InventarioDoImobilizado = "INVENTÁRIO DO IMOBILIZADO";
        public const string ManutencoesDoAtivoFixo = "MANUTENÇÕES DO ATIVO FIXO";
        public const string Fazendas = "FAZENDAS";
        public const string Talhoes = "TALHÕES";
        public const string Culturas = "CULTURAS";
        public const string Variedades = "VARIEDADES";
        public const string Lavouras = "LAVOURAS";
        public const string AtividadesAgricolas = "ATIVIDADES AGRÍCOLAS";
        public const string PlanilhaDeReceitaBruta = "PLANILHA DE RECEITA BRUTA";
        public const string PlanilhaDeImpostosSobreReceita = "PLANILHA DE IMPOSTOS SOBRE RECEITA";
        public const string PlanilhaDeCustosVariaveis = "PLANILHA DE CUSTOS VARIÁVEIS";
        public const string PlanilhaDeCustosFixos = "PLANILHA DE CUSTOS FIXOS";
        public const string ComposicaoDeContaDeInsumo = "COMPOSIÇÃO DE CONTA DE INSUMO";
        public const string ComposicaoDeContaDeServico = "COMPOSIÇÃO DE CONTA DE SERVIÇO";
        public const string OperacoesAgricolas = "OPERAÇÕES AGRÍCOLAS";
        public const string FormulasDeRacoes = "FÓRMULAS DE RAÇÕES";
        public const string Granjas = "GRANJAS";
        public const string PedidosDeRacoes = "PEDIDOS DE RAÇÕES";
        public const string PlanejamentoEProducaoDeRacoes = "PLANEJAMENTO E PRODUÇÃO DE RAÇÕES";
        public const string OrdensDeCarregamentoDeRacoes = "ORDENS DE CARREGAMENTO DE RAÇÕES";
        public const string NotasFiscaisDeServicos = "NOTAS FISCAIS DE SERVIÇOS";
        public const string Servicos = "SERVIÇOS";
        public const string DescricoesParaNotasDeDebito = "DESCRICOES PARA NOTAS DE DÉBITO";
        public const string OpcoesDeVenda = "OPÇÕES DE VENDA";
        public const string ContratosDeVendaDeGraos = "CONTRATOSS DE VENDA DE GRÃOS";
        public const string FixacoesDePrecos = "FIXAÇÕES DE PREÇOS";
        public const string Faturas = "FATURAS";
        public const string FaturasPadrao = "FATURAS PADRÃO";
        /// <summary>
        /// A single word, unlike most entries, so a Contains search for "LOGIN" can also match
        /// longer texts that include it.
        /// </summary>
        public const string Login = "LOGIN";
        public const string UnidadesDaFederacao = "UNIDADES DA FEDERAÇÃO";
        public const string ExportacaoDeNotasFiscaisDeServicos = "EXPORTAÇÃO DE NFS DE SERVIÇOS";
        public const string Municipios = "MUNICÍPIOS";
        public const string ServicoISS = "SERVIÇO ISS";
        public const string DataDoFechamentoContabil = "DATA DO FECHAMENTO CONTÁBIL";
        public const string ContasDeEmail = "CONTAS DE E-MAIL";
        public const string CertificadosDigitais = "CERTIFICADOS DIGITAIS";
        public const string NotasDeDebitos = "NOTAS DE DÉBITOS";
        public const string RecibosDeServicos = "RECIBOS DE SERVIÇOS";
        public const string ModelosDeEmails = "MODELOS DE EMAILS";
        public const string FolhaDeServicos = "FOLHAS DE SERVIÇOS";
        public const string Projetos = "PROJETOS";
        public const string Obrigacoes = "OBRIGAÇÕES";
        public const string Atribuicoes = "ATRIBUIÇÕES DE OBRIGAÇÕES";
        public const string AgendaDeObrigacoes = "AGENDA DE OBRIGAÇÕES";
        public const string FolhaDePagamento = "FOLHA DE PAGAMENTO";
        public const string EventoDeFolhaDePagamento = "EVENTO DE FOLHA DE PAGAMENTO";
        public const string ParametroDeFolhaDePagamento = "PARÂMETRO DE FOLHA DE PAGAMENTO";
        public const string TipoDeDocumento = "TIPO DE DOCUMENTO";
        public const string HistoricoDeNotificacaoDeObrigacao = "HISTÓRICO DE NOTIFICAÇÃO DE OBRIGAÇÃO";
        public const string FilaDeFaturamento = "FILA DE FATURAMENTO";
        public const string ContasAPagarVinculadasAContasAReceber = "CONTAS A PAGAR VINCULADAS A CONTAS A RECEBER";
        public const string CompartilhamentoDeDocumentos = "COMPARTILHAMENTO DE DOCUMENTOS";
        public const string NotasFiscaisDeSaida = "NOTAS FISCAIS DE SAÍDA";
        /// <summary>
        /// Budgets holds "ORÇAMENTOS MODELO II", which begins with this value, so a prefix match on
        /// Orcamentos would also catch Budgets.
        /// </summary>
        public const string Orcamentos = "ORÇAMENTOS";
        public const string Balancas = "BALANÇAS";
        public const string Pesagens = "PESAGENS";
        public const string InscricoesEstaduais = "INSCRIÇÕES ESTADUAIS";
        public const string NaturezasDeOperacoes = "NATUREZAS DE OPERAÇÕES";
        public const string ConfirmacoesDeEntrega = "CONFIRMAÇÕES DE ENTREGA";
        public const string AjustesDeCompetencia = "AJUSTES DE COMPETÊNCIA";
        public const string Moedas = "MOEDAS";
        /// <summary>
        /// The name says values while the text says quotations; code that looks up this screen must
        /// use the text "COTAÇÕES DE MOEDAS".
        /// </summary>
        public const string ValoresDeMoedas = "COTAÇÕES DE MOEDAS";
        public const string ModelosDeDocumentos = "MODELOS DE DOCUMENTOS";
        public const string Recibos = "RECIBOS";
        public const string OcorrenciasDeCobranca = "OCORRÊNCIAS DE COBRANÇA";
        public const string BoletosBancarios = "BOLETOS BANCÁRIOS";
        public const string ParametrosDeIntegracaoFrotas = "PARÂMETROS DE INTEGRAÇÃO FROTAS";
        public const string RegrasDeVencimentoDeFaturaveis = "REGRAS DE VENCIMENTO DE SERVIÇOS A FATURAR";
        public const string FaixasDePrazosDePagamento = "FAIXAS DE PRAZOS DE PAGAMENTO";
        public const string DeterminacoesDeUmidade = "DETERMINAÇÕES DE UMIDADE";
        public const string CategoriasDeClientesFornecedores = "CATEGORIAS DE CLIENTES E FORNECEDORES";
        public const string CustosDeArmazenagem = "CUSTOS DE ARMAZENAGEM";
        public const string TabelasDeCustosDeRecepcao = "TABELAS DE CUSTOS DE RECEPÇÃO";
        public const string ContratosDeArmazenagem = "CONTRATOS DE ARMAZENAGEM";
        public const string AutorizacoesDePagamento = "AUTORIZAÇÕES DE PAGAMENTO";
        public const string Tags = "TAGS";
        public const string Pluviometros = "PLUVIOMETROS";
        public const string Chuvas = "CHUVAS";
        public const string Depreciacoes = "DEPRECIAÇÕES";
        public const string ConsumosDeRacoes = "CONSUMOS DE RAÇÕES";
        public const string MovimentacaoDeRebanho = "MOVIMENTAÇÃO DE REBANHO";
        public const string LocaisDePecuaria = "LOCAIS DE PECUÁRIA";
        public const string ContratoDeMutuo = "CONTRATOS DE MÚTUO";
        public const string SaldosIniciaisIRPF = "SALDOS INICIAIS IRPF";
        public const string Animais = "ANIMAIS";
        public const string RacasAnimais = "RAÇAS DA PECUÁRIA";
        public const string LancamentosIRPF = "LANÇAMENTOS IRPF";
        public const string PlanoOrcamentario = "PLANO ORÇAMENTÁRIO";
        public const string ControleDeCheques = "CONTROLE DE CHEQUES";
        /// <summary>
        /// The name does not appear in the text, which reads "ORÇAMENTOS MODELO II".
        /// </summary>
        public const string Budgets = "ORÇAMENTOS MODELO II";
        public const string OrdensDeServicoFrotas = "ORDENS DE SERVIÇO FROTAS";
        public const string AutorizacoesDeLancamentoForaDoPrazo = "AUTORIZAÇÕES DE LANÇAMENTO FORA DO PRAZO";
        public const string ApropriacoesDoBudget = "APROPRIAÇÕES DO BUDGET";
        public const string ConsumosDeRacoesDaPecuaria = "CONSUMOS DE RAÇÕES DA PECUÁRIA";
        public const string ClassificacoesDeProdutos = "CLASSIFICAÇÕES DE PRODUTOS";
        public const string AnalisesDeMilho = "ANÁLISES DE QUALIDADE DE MILHO";
        public const string EncerramentoDeExercicioIRPF = "ENCERRAMENTO DE EXERCÍCIO IRPF";
        /// <summary>
        /// This text keeps the lower-case "s" in "NFEs", as do ResumosNFes, MDFEs and CTes.
        /// Comparing against an upper-cased copy of these values would fail to match.
        /// </summary>
        public const string InutilizacoesDeNFes = "INUTILIZAÇÕES DE NFEs";
        public const string ExportacaoEFD = "EXPORTAÇÃO EFD";
        public const string ExportacaoLCDPR = "EXPORTAÇÃO LCDPR";
        public const string Contabilistas = "CONTABILISTAS";
        public const string PesagensVacinacoes = "PESAGENS/VACINAÇÕES";
        public const string TiposDeManutencoes = "TIPOS DE MANUTENÇÕES";
        public const string RegrasDeManutencao = "REGRAS DE MANUTENÇÃO";
        public const string ImoveisRurais = "IMÓVEIS RURAIS";
        public const string ConhecimentosDeTransporte = "CONHECIMENTOS DE TRANSPORTE";
        public const string ResumosNFes = "RESUMOS DE NFes";
        public const string AgendaDeManutencoes = "AGENDA DE MANUTENÇÕES";
        public const string ContratoDeFinanciamento = "CONTRATO DE FINANCIAMENTO";
        public const string ImportacoesDeDados = "IMPORTAÇÕES DE DADOS";
        public const string ExportacoesDeDados = "EXPORTAÇÕES DE DADOS";
        public const string CustosFabrisRacoes = "CUSTOS FABRIS RAÇÕES";
        public const string MDFEs = "MDFes";
        public const string Condutores = "CONDUTORES";
        public const string Veiculos = "VEÍCULOS";
        public const string ProprietariosDeVeiculos = "PROPRIETÁRIOS DE VEÍCULOS";
        public const string PedidosDeVenda = "PEDIDOS DE VENDA";
        public const string CategoriasDeFinanciamento = "CATEGORIAS DE FINANCIAMENTO";
        public const string TributosSobreFolha = "TRIBUTOS SOBRE FOLHA";
        /// <summary>
        /// The constant's name and its text differ in wording; go by the text when matching stored
        /// values.
        /// </summary>
        public const string ReceitasESocial = "CÓDIGOS DE RECEITOS DO E-SOCIAL";
        public const string CTes = "CTes";
        public const string GradesDeSensibilidade = "GRADES DE SENSIBILIDADE";
        public const string PlanosDiariosDeProducaoDeRacoes = "PLANOS DIÁRIOS DE PRODUÇÃO DE RAÇÕES";
        public const string PatogenosVeterinarios = "PATÓGENOS VETERINÁRIOS";
        public const string PrescricoesDeMedicamentosParaRacoes = "PRESCRIÇÕES DE MEDICAMENTOS PARA RAÇÕES";
        public const string DosagensDeMedicamentosParaRacoes = "DOSAGENS DE MEDICAMENTOS PARA RAÇÕES";
        public const string IntegracaoNuntec = "INTEGRAÇÃO NUNTEC";
        public const string IntegracaoBRANELORSmart = "INTEGRAÇÃO BRANELOR SMART";
        public const string WorkflowDeProducaoDeRacoes = "WORKFLOW DE PRODUÇÃO DE RAÇÕES";
        public const string PesagemDeMicroEMesoIngredientesParaRacoes = "PESAGEM DE MICRO E MESO INGREDIENTES PARA RAÇÕES";
        public const string PesagemDeMacroIngredientesParaRacoes = "PESAGEM DE MACRO INGREDIENTES PARA RAÇÕES";
        public const string TaxasReferenciaisDeJuros = "TAXAS REFERENCIAIS DE JUROS";
        public const string MedicoesDeServicos = "MEDIÇÕES DE SERVIÇOS";
        public const string LotesDeEstoque = "LOTES DE ESTOQUE";
        public const string CadastroDeEmbaladeiras = "CADASTRO DE EMBALADEIRAS";
        public const string CadastroDeFichasTecnicas = "CADASTRO DE FICHAS TÉCNICAS";
        public const string MapasDeCotacoes = "MAPAS DE COTAÇÕES";
        public const string OrdemDeProducaoPacking = "ORDEM DE PRODUÇÃO PACKING";
        public const string CustosEstimadosDeProdutosAgricolas = "CUSTOS ESTIMADOS DE PRODUTOS AGRÍCOLAS";
        public const string NomenclaturaFiscalDeServicos = "NOMENCLATURA FISCAL DE SERVIÇOS";
        public const string LotesDeAnimais = "LOTES DE ANIMAIS";
        public const string RazaoContabil = "RAZÃO CONTÁBIL";
        public const string MetasDeProducaoPacking = "METAS DE PRODUÇÃO PACKING";
        /// <summary>
        /// The text is much longer than the name suggests and ends with "- ESPECÍFICAS".
        /// MetasDeProducaoPacking is a separate value, and neither text contains the other.
        /// </summary>
        public const string MetasDeEmbaladeiras = "METAS DE PRODUÇÃO DAS EMBALADEIRAS - ESPECÍFICAS";
    }
    /// <summary>
    /// Labels for the screens whose records can carry tags. ContasAPagar appears twice, as Tag 1
    /// and Tag 2, while each other screen has one.
    /// </summary>
    public class TelasAssociaveisATags
    {
        public const string ContasAPagarTag1 = "Contas a pagar - Tag 1";
        public const string ContasAPagarTag2 = "Contas a pagar - Tag 2";
        public const string NotasFiscaisDeFornecedoresTag1 = "Notas fiscais de fornecedores - Tag 1";
        public const string OrdensDeComprasTag1 = "Ordens de compras - Tag 1";
        public const string RequisicoesDeComprasTag1 = "Requisições de compras - Tag 1";

        /// <summary>
        /// Returns the five labels in declaration order, in a new list on each read.
        /// </summary>
        public static List<string> Telas
        {
            get
            {
                return new List<string>()
                {
                    ContasAPagarTag1, ContasAPagarTag2, NotasFiscaisDeFornecedoresTag1, OrdensDeComprasTag1,
                    RequisicoesDeComprasTag1
                };
            }
        }
    }
    /// <summary>
    /// Values are written without accents ("Previsao", "Titulo"), unlike most labels in this file.
    /// </summary>
    public class TipoDeContaAPagar
    {
        public const string Previsao = "Previsao";
        public const string Titulo = "Titulo";
    }
    /// <summary>
    /// Holds exactly the same two texts as TipoDeContaAPagar, so a stored value alone does not say
    /// whether it refers to a payable or a receivable.
    /// </summary>
    public class TipoDeContaAReceber
    {
        public const string Previsao = "Previsao";
        public const string Titulo = "Titulo";
    }
}
