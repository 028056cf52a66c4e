/*
 * Builds a monthly income-statement report (DRE) for a twelve-month window. It can use the accrual
 * regime (competência), the cash regime (caixa) or both, and it filters accounting amounts by
 * company, business unit and month range. GeraDemonstrativo runs a fixed sequence of steps. It
 * fills the month labels and the header, then builds a three-level tree of Movimento rows: DRE
 * group, synthetic account, analytic account. It posts aggregated amounts into the analytic leaves
 * and can append projected stock rows. It then sums leaves upward, derives the indicator groups by
 * subtraction and flattens the tree into DetalheDTO rows. The steps share state through the
 * filtro, hierarquia and demonstrativo fields, so each step depends on the ones run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Entity;
using DataAccess.interfaces;
using DataTransfer.DTO;
using Domain;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;
using Infra;
using Infra.TypeExtension;

namespace DataAccess.Reader
{
  public partial class DemonstrativoDeResultadoMensalReader : BasicReader
  {
    /// <summary>
    /// Every lookup goes through this one instance: system parameters, companies, accounts, account
    /// degrees, currency quotes, currencies and storage locations. The quote pool filled by
    /// CriaPool during value loading is queried again through it in projetaValoresDosEstoques.
    /// </summary>
    private readonly IRepositorio repositorio = new Repositorio();
    /// <summary>
    /// Created once per reader and filled in place. Calling GeraDemonstrativo again on the same
    /// reader refills and returns this same object.
    /// </summary>
    private readonly DemonstrativoDeResultadoMensalDTO demonstrativo = new DemonstrativoDeResultadoMensalDTO();
    /// <summary>
    /// Assigned at the start of GeraDemonstrativo and read by every later step, so no step may run
    /// before that assignment.
    /// </summary>
    private FiltroDoDemonstrativoDeResultadoMensalDTO filtro;
    /// <summary>
    /// Root of the report tree. Its children are the DRE groups, and it is replaced each time
    /// carregaHierarquia runs. No step ever totals the root itself.
    /// </summary>
    private Movimento hierarquia;
    /// <summary>
    /// Holds null until the first read of IsVerticalServicos, then the computed answer, so the
    /// parameter is fetched at most once per reader.
    /// </summary>
    private bool? isVerticalServicos;

    /// <summary>
    /// Read from the system parameters on every access, with no caching. It decides whether the
    /// supplier-advance account is moved into DESPESAS in carregaHierarquia. It also decides
    /// whether advance settlements are posted in preencheValoresDoCaixaNaHierarquia: they are
    /// posted only when this is false.
    /// </summary>
    private bool IsIncluirAdiantamentos
    {
      get { return this.repositorio.ParametrosDeSistema.ValorDeParametroAsBool("INCLUIR_ADIANTAMENTOS_NO_RESULTADO_REGIME_DE_CAIXA"); }
    }

    /// <summary>
    /// True only when the VERTICAL parameter equals exactly "Serviços". A null parameter gives
    /// false.
    /// </summary>
    private bool IsVerticalServicos
    {
      get
      {
        if (this.isVerticalServicos.HasValue)
          return this.isVerticalServicos.Value;
        string vertical = this.repositorio.ParametrosDeSistema.ValorDeParametro("VERTICAL");
        this.isVerticalServicos = vertical != null && vertical == "Serviços";
        return this.isVerticalServicos.Value;
      }
    }

    /// <summary>
    /// The order of steps matters. Months, header and the empty tree come first because the value
    /// loaders post into the tree's leaves. calculaIndicadores must follow
    /// calculaTotaisDaHierarquia because it reads group totals and then overwrites the indicator
    /// groups.
    /// </summary>
    public DemonstrativoDeResultadoMensalDTO GeraDemonstrativo(
      FiltroDoDemonstrativoDeResultadoMensalDTO filtro)
    {
      this.filtro = filtro;
      this.carregaMeses();
      this.carregaCabecalho();
      this.carregaHierarquia();
      // Each regime is loaded only when requested. Movimento creates a Valores object only for the
      // regimes requested when the tree was built, so the flags on filtro must not change between
      // carregaHierarquia and the loaders.
      if (this.filtro.IsIncluirRegimeDeCompetencia)
        this.carregaValoresRegimeDeCompetencia();
      if (this.filtro.IsIncluirRegimeDeCaixa)
        this.carregaValoresRegimeDeCaixa();
      // Projection runs after both loaders, so their walk over the tree never visits the projected
      // rows (IdConta 0). It runs before the totals, so the stock amounts are summed into their
      // groups and reach the indicators.
      if (this.filtro.IncluirProjecaoDeResultadosAgricolas)
        this.projetaValoresDosEstoques();
      this.calculaTotaisDaHierarquia();
      this.calculaIndicadores();
      // The three layouts read the same computed tree and differ only in which levels become rows
      // and how rows are sorted. Any other Grau text leaves Detalhes as it was.
      switch (this.filtro.Grau)
      {
        case "Analítico":
          this.demonstrativo.Detalhes = this.carregaDetalhesGrauAnalitico();
          break;
        case "Sintético":
          this.demonstrativo.Detalhes = this.carregaDetalhesGrauSintetico();
          break;
        case "Analítico sem hierarquia":
          this.demonstrativo.Detalhes = this.carregaDetalhesGrauAnaliticoSemHierarquia();
          break;
      }
      return this.demonstrativo;
    }

    /// <summary>
    /// A company or unit name is shown only when exactly one is returned; zero or several both show
    /// "Várias". For example, two company ids give "Várias". Descricoes repeats the three header
    /// values keyed by their labels, so it has to be built after those three values are set.
    /// </summary>
    private void carregaCabecalho()
    {
      this.demonstrativo.Cabecalho = new DemonstrativoDeResultadoMensalDTO.CabecalhoDTO();
      var listaEmpresas = this.repositorio.Empresas.ListaEmpresasPermitidas(filtro.IdsEmpresas);
      this.demonstrativo.Cabecalho.Empresas = listaEmpresas.Count == 1 ? listaEmpresas.First().Nome : "Várias";
      var listaUnidades = new UnidadeDeNegocioReader().ListaUnidades(this.filtro.IdsUnidadesDeNegocio);
      this.demonstrativo.Cabecalho.Unidades = listaUnidades.Count == 1 ? listaUnidades.First().Nome : "Várias";
      this.demonstrativo.Cabecalho.IncluirLancamentosSemUnidadeDefinida = this.filtro.IncluirLancamentosSemUnidadeDefinida ? "Sim" : "Não";
      this.demonstrativo.Cabecalho.Descricoes = (IDictionary<string, string>) (new Dictionary<string, string>()
      {
        {
          "Empresas:",
          this.demonstrativo.Cabecalho.Empresas
        },
        {
          "Unidades de negócio:",
          this.demonstrativo.Cabecalho.Unidades
        },
        {
          "Lançamentos sem unidade:",
          this.demonstrativo.Cabecalho.IncluirLancamentosSemUnidadeDefinida
        }
      });
    }

    /// <summary>
    /// The loop adds one label per month while mes is before mesFinal, stepping by calling
    /// AddMonths(1) on mes itself without assigning a result. The label count comes only from
    /// MesInicial and MesFinal and is independent of the twelve value slots that montaListaDeMeses
    /// builds.
    /// </summary>
    private void carregaMeses()
    {
      MyMonthAndYear mes = new MyMonthAndYear(this.filtro.MesInicial);
      MyMonthAndYear mesFinal = new MyMonthAndYear(this.filtro.MesFinal);
      List<string> meses = new List<string>();
      for (; mes.IsBefore(mesFinal); mes.AddMonths(1))
        meses.Add(mes.ToString());
      // The month at which the loop stopped is labelled here, so MesFinal's month is included.
      meses.Add(mes.ToString());
      this.demonstrativo.Meses = meses;
    }

    /// <summary>
    /// Only the two deepest account degrees reach the tree. Analytic accounts have the highest
    /// degree and synthetic accounts the degree just above it. Accounts at any other degree, and
    /// analytic accounts whose parent is not at the synthetic degree, never appear in the report.
    /// </summary>
    private void carregaHierarquia()
    {
      // movimento de totais zerados
      this.hierarquia = new Movimento(0, (string) null, (string) null, 0, (string) null, this.filtro);
      // busca contas contabeis
      var list = this.repositorio.ContasContabeis.ListaContasSemUsarCache();
      // Under the cash regime, every account referenced by a payroll commitment is placed in
      // DESPESAS by overwriting GrupoDoDRE on the objects in list. This has to happen before the
      // sinteticas and analiticas filters below read the list.
      if (filtro.IsIncluirRegimeDeCaixa)
      {
        // Distinct yields each payroll account id once, and ToList runs the query a single time,
        // so Contains below checks an in-memory list.
        var idsContasDeFolha = Db.GetTable<CompromissoDeFolhaDePagamentoEntity>().Join(Db.GetTable<ContaContabilEntity>(), compromisso => compromisso.IdContaContabil, conta => conta.Id, (compromisso, conta) => conta.Id).Distinct().ToList();
        foreach (var c in list.Where(c => idsContasDeFolha.Contains(c.Id)).ToList())
          c.GrupoDoDRE = "DESPESAS";
      }
      // The supplier-advance account moves to DESPESAS only when the cash regime and the parameter
      // are both on. A parameter value of 0, or a code not found in list, leaves every account
      // unchanged.
      if (filtro.IsIncluirRegimeDeCaixa && IsIncluirAdiantamentos)
      {
        var codigoContaDeAdiantamento = this.repositorio.ParametrosDeSistema.ValorDeParametroAsInt("CONTA_CONTABIL_ADIANTAMENTOS_A_FORNECEDORES");
        var contaDeAdiantamento = codigoContaDeAdiantamento == 0 ? null : list.Where(c => c.CodigoReduzido == codigoContaDeAdiantamento).FirstOrDefault();
        if (contaDeAdiantamento != null)
          contaDeAdiantamento.GrupoDoDRE = "DESPESAS";
      }
      // Example: if the highest degree is 5, analytic accounts are those of degree 5 and synthetic
      // ones those of degree 4.
      var grauAnalitico = this.repositorio.GrausDeContasContabeis.ConsultaMaiorGrau();
      var grauSintetico = grauAnalitico - 1;
      // contas sintéticas
      var sinteticas = list.Where(c => c.GrupoDoDRE != null && c.Grau == grauSintetico).ToList();
      var analiticas = list.Where(c => c.GrupoDoDRE != null && c.Grau == grauAnalitico).ToLookup(c => c.IdContaMae);
      // Groups appear in the order of GruposParaRelatorio, which fixes the order of the group rows
      // in every layout. Each synthetic account is tested against every group, so one account can
      // appear under several groups as separate Movimento objects. Each of those holds only the
      // children whose GrupoDreComEbitda matches its group.
      foreach (var grupoDoDRE in Constants.Constants.GruposDoDRE.GruposParaRelatorio)
      {
        var movGrupo = new Movimento(0, grupoDoDRE, (string) null, 0, (string) null, this.filtro);
        this.hierarquia.Movimentos.Add(movGrupo);
        foreach (var contaSintetica in sinteticas)
        {
          // The leading spaces are part of Nome: 6 for synthetic rows, 12 for analytic rows plus
          // the reduced code in parentheses. They therefore reach the output and take part in the
          // alphabetical sort.
          string nomeSintetica = new String(' ', 6) + contaSintetica.Nome;
          Movimento movimento = new Movimento(contaSintetica.Id, nomeSintetica, (string) null, contaSintetica.Grau, contaSintetica.Classificacao, this.filtro);
          var lstAnaliticos = (IList<ContaContabilBO>) analiticas[contaSintetica.Id].Where(c => c.GrupoDreComEbitda == grupoDoDRE).ToList();
          // A synthetic row is attached only when it has at least one child in this group, so
          // synthetic rows with no children never enter the tree.
          if (lstAnaliticos.Any())
          {
            movGrupo.Movimentos.Add(movimento);
            foreach (var contaAnalitica in (IEnumerable<ContaContabilBO>) lstAnaliticos)
            {
              var nomeAnalitica = $"{new String(' ', 12)}{contaAnalitica.Nome} ({contaAnalitica.CodigoReduzido})";
              Movimento movConta = new Movimento(contaAnalitica.Id, nomeAnalitica, contaAnalitica.Natureza, contaAnalitica.Grau, contaAnalitica.Classificacao, this.filtro);
              movimento.Movimentos.Add(movConta);
            }
          }
        }
      }
    }

    /// <summary>
    /// The period runs from day 1 of MesInicial to the last day of MesFinal. When converting,
    /// entries linked to an invoice first take the invoice's contract date, and then every value is
    /// converted. Dates are changed first because the conversion looks up the rate by
    /// DataReferencia. Ano and Mes are left as they were, so the month column an entry lands in
    /// does not change.
    /// </summary>
    private void carregaValoresRegimeDeCompetencia()
    {
      DateTime dataInicial = new DateTime(new MyMonthAndYear(this.filtro.MesInicial).Year, new MyMonthAndYear(this.filtro.MesInicial).Month, 1);
      DateTime dataFinal = MyDate.UltimoDiaDoMes(new MyMonthAndYear(this.filtro.MesFinal).Month, new MyMonthAndYear(this.filtro.MesFinal).Year);
      List<Partida> partidaList = this.carregaPartidasDoRegimeDeCompetencia(dataInicial, dataFinal);
      // Any currency id other than 1 triggers the date update and conversion; with id 1, values
      // stay as loaded.
      if (filtro.IdMoeda != 1)
      {
        var faturas = carregaFaturasVinculadasAsPartidas(partidaList, dataInicial, dataFinal);
        atualizaDataDasPartidas(partidaList, faturas);
        converteValoresDasPartidasParaMoedaInformadaNoFiltro(partidaList);
      }
      ILookup<int, PartidaAgregada> partidasAgregadas = agregaPartidas((IEnumerable<Partida>) partidaList);
      List<int> meses = this.montaListaDeMeses(dataInicial);
      this.preencheValoresNaHierarquia(partidasAgregadas, meses);
    }

    /// <summary>
    /// Only entries with an IdFatura are touched. An id with no matching invoice gives an empty
    /// group, FirstOrDefault returns null and the entry keeps its date. If several invoices share
    /// one id, the first one wins.
    /// </summary>
    private void atualizaDataDasPartidas(List<Partida> partidas, ILookup<int, Fatura> faturas)
    {
      foreach (Partida partida in partidas.Where(p => p.IdFatura.HasValue))
      {
        Fatura fatura = faturas[partida.IdFatura.Value].FirstOrDefault();
        if (fatura != null)
          partida.DataReferencia = fatura.DataDoContrato;
      }
    }

    /// <summary>
    /// Each value is converted in place: it is divided by the buying rate and rounded to two
    /// places. For example, 500.00 at a rate of 5.00 becomes 100.00. When there are no entries,
    /// both pool bounds fall back to today.
    /// </summary>
    private void converteValoresDasPartidasParaMoedaInformadaNoFiltro(IEnumerable<Partida> partidas)
    {
      DateTime menorData = partidas.Any() ? partidas.Min(p => p.DataReferencia.Date) : DateTime.Today;
      DateTime maiorData = partidas.Any() ? partidas.Max(p => p.DataReferencia.Date) : DateTime.Today;
      // The pool starts 30 days before the earliest date, matching the 30-day look-back passed to
      // ConsultaValorUsandoPool below, so an early entry can still find an earlier quote.
      this.repositorio.ValoresDeMoedas.CriaPool(this.filtro.IdMoeda, menorData.AddDays(-30.0), maiorData);
      foreach (Partida partida in partidas)
      {
        var cotacao = partida.DataReferencia > DateTime.Today
          ? this.repositorio.ValoresDeMoedas.ConsultaValorMaisRecenteUsandoPool()
          : this.repositorio.ValoresDeMoedas.ConsultaValorUsandoPool(partida.DataReferencia.Date, 30);
        // Dates after today use the most recent quote instead. If no quote is found, or the rate
        // is zero or less, an exception is thrown and the whole report is aborted.
        if (cotacao == null)
          throw new Exception($"Não foi encontrada uma cotação da moeda para o dia {partida.DataReferencia:dd/MM/yyyy} ou para os 30 dias anteriores!");
        if (cotacao.ValorCompra <= 0M)
          throw new Exception($"A cotação da moeda no dia {partida.DataReferencia:dd/MM/yyyy} é inválida!");
        if (partida.Valor != 0M && cotacao.ValorCompra != 0M)
          partida.Valor = Decimal.Round(partida.Valor / cotacao.ValorCompra, 2);
      }
    }

    /// <summary>
    /// Groups competência entries by account and calendar month and sums them, with credits
    /// positive and debits negative. For example, one account in one month with a CREDITO of 300
    /// and a DEBITO of 120 gives 180. Any Natureza other than "CREDITO" counts as a debit.
    /// Classification, name and reduced code are part of the grouping key but are not copied into
    /// PartidaAgregada.
    /// </summary>
    private ILookup<int, PartidaAgregada> agregaPartidas(IEnumerable<Partida> partidasAAgregar)
    {
      return partidasAAgregar.GroupBy(partida => new
      {
        ClassificacaoDaConta = partida.ClassificacaoDaConta,
        NomeDaConta = partida.NomeDaConta,
        CodigoReduzidoDaConta = partida.CodigoReduzidoDaConta,
        IdConta = partida.IdConta,
        Ano = partida.Ano,
        Mes = partida.Mes
      }).Select(grupo => new PartidaAgregada()
      {
        IdConta = grupo.Key.IdConta,
        Ano = grupo.Key.Ano,
        Mes = grupo.Key.Mes,
        Valor = grupo.Sum(p => p.Natureza == "CREDITO" ? p.Valor : -p.Valor)
      }).ToLookup(t => t.IdConta);
    }

    /// <summary>
    /// Returns twelve yyyyMM integers starting at dataInicial's month, whatever MesFinal is. For
    /// example, a start in November of year Y gives Y×100+11, Y×100+12, then (Y+1)×100+1 and so on.
    /// The integer form lets lancaNosMeses compare months with &lt;= and &gt;=.
    /// </summary>
    private List<int> montaListaDeMeses(DateTime dataInicial)
    {
      List<int> meses = new List<int>();
      for (int i = 0; i < 12; i++)
        meses.Add(StringExtension.ToInt(dataInicial.AddMonths(i).ToString("yyyyMM")));
      return meses;
    }

    /// <summary>
    /// Adds one aggregated amount, multiplied by sinal, to the slot whose yyyyMM equals its month.
    /// For example, Ano Y and Mes 3 give Y×100+3; if meses starts at Y×100+1, that matches meses[2]
    /// and the amount goes to Valor03. meses must hold at least twelve items.
    /// </summary>
    private static void lancaNosMeses(Valores valores, PartidaAgregada partida, List<int> meses, bool acumulaNosExtremos, decimal sinal)
    {
      // The "0000" and "00" padding keeps the yyyyMM layout, so month 3 becomes "03" rather than
      // "3" and the resulting integer compares correctly with meses.
      int anoMes = StringExtension.ToInt(partida.Ano.ToString("0000") + partida.Mes.ToString("00"));
      decimal valor = sinal * partida.Valor;
      // With acumulaNosExtremos, Valor01 also takes any month before the window and Valor12 any
      // month after it. For example, with meses starting at Y×100+1, an amount from (Y-1)×100+12
      // is smaller and lands in Valor01. Without the flag, such amounts reach no monthly slot.
      valores.Valor01 += (acumulaNosExtremos ? anoMes <= meses[0] : anoMes == meses[0]) ? valor : 0M;
      valores.Valor02 += anoMes == meses[1] ? valor : 0M;
      valores.Valor03 += anoMes == meses[2] ? valor : 0M;
      valores.Valor04 += anoMes == meses[3] ? valor : 0M;
      valores.Valor05 += anoMes == meses[4] ? valor : 0M;
      valores.Valor06 += anoMes == meses[5] ? valor : 0M;
      valores.Valor07 += anoMes == meses[6] ? valor : 0M;
      valores.Valor08 += anoMes == meses[7] ? valor : 0M;
      valores.Valor09 += anoMes == meses[8] ? valor : 0M;
      valores.Valor10 += anoMes == meses[9] ? valor : 0M;
      valores.Valor11 += anoMes == meses[10] ? valor : 0M;
      valores.Valor12 += (acumulaNosExtremos ? anoMes >= meses[11] : anoMes == meses[11]) ? valor : 0M;
      // ValorTotal takes every amount. With acumulaNosExtremos false, an amount outside the window
      // therefore changes the total but no month.
      valores.ValorTotal += valor;
    }

    /// <summary>
    /// Negates all twelve monthly slots and the total in place; applying it twice restores the
    /// original values.
    /// </summary>
    private static void inverteSinal(Valores valores)
    {
      valores.Valor01 = -valores.Valor01;
      valores.Valor02 = -valores.Valor02;
      valores.Valor03 = -valores.Valor03;
      valores.Valor04 = -valores.Valor04;
      valores.Valor05 = -valores.Valor05;
      valores.Valor06 = -valores.Valor06;
      valores.Valor07 = -valores.Valor07;
      valores.Valor08 = -valores.Valor08;
      valores.Valor09 = -valores.Valor09;
      valores.Valor10 = -valores.Valor10;
      valores.Valor11 = -valores.Valor11;
      valores.Valor12 = -valores.Valor12;
      valores.ValorTotal = -valores.ValorTotal;
    }

    /// <summary>
    /// Posts competência amounts into each analytic leaf, then flips the sign for leaves whose
    /// group is not credit-natured. agregaPartidas stores credits as positive, so after the flip
    /// those groups show their debits as positive. The subtractions in calculaIndicadores then
    /// reduce the result by those debits.
    /// </summary>
    private void preencheValoresNaHierarquia(ILookup<int, PartidaAgregada> partidasAgregadas, List<int> meses)
    {
      foreach (Movimento grupo in this.hierarquia.Movimentos)
      {
        // The sign rule is chosen per group, not from the account's own Natureza: groups listed in
        // GruposDeNaturezaCredora keep credit-positive values and all others are flipped.
        string natureza = Constants.Constants.GruposDoDRE.GruposDeNaturezaCredora.Contains(grupo.Nome) ? "CREDORA" : "DEVEDORA";
        foreach (Movimento sintetica in grupo.Movimentos)
        {
          foreach (Movimento analitica in sintetica.Movimentos)
          {
            foreach (PartidaAgregada partida in partidasAgregadas[analitica.IdConta])
              lancaNosMeses(analitica.ValoresRegimeDeCompetencia, partida, meses, true, 1M);
            // The flip runs once per leaf, after all of its amounts are posted. Flipping inside
            // the posting loop would reverse amounts already added.
            if (natureza != "CREDORA")
              inverteSinal(analitica.ValoresRegimeDeCompetencia);
          }
        }
      }
    }

    /// <summary>
    /// Loads six sources for the period: entries, allocations, deductions, additions and both kinds
    /// of advance settlements. It converts all of them to the chosen currency in one pass,
    /// aggregates each list and posts the results into the tree. The local agregaPartidas hides the
    /// class method inside this method and sums raw values without looking at Natureza. Cash signs
    /// are applied later, in preencheValoresDoCaixaNaHierarquia.
    /// </summary>
    private void carregaValoresRegimeDeCaixa()
    {
      ILookup<int, PartidaAgregada> agregaPartidas(IEnumerable<Partida> partidasAAgregar)
      {
        return partidasAAgregar.GroupBy(partida => new
        {
          ClassificacaoDaConta = partida.ClassificacaoDaConta,
          NomeDaConta = partida.NomeDaConta,
          CodigoReduzidoDaConta = partida.CodigoReduzidoDaConta,
          IdConta = partida.IdConta,
          Ano = partida.Ano,
          Mes = partida.Mes
        }).Select(grupo => new PartidaAgregada()
        {
          IdConta = grupo.Key.IdConta,
          Ano = grupo.Key.Ano,
          Mes = grupo.Key.Mes,
          Valor = grupo.Sum<Partida>((Func<Partida, Decimal>) (p => p.Valor))
        }).ToLookup<PartidaAgregada, int>((Func<PartidaAgregada, int>) (t => t.IdConta));
      }
      Db.CommandTimeout = 300;
      DateTime dataInicial = new DateTime(new MyMonthAndYear(this.filtro.MesInicial).Year, new MyMonthAndYear(this.filtro.MesInicial).Month, 1);
      DateTime dataFinal = MyDate.UltimoDiaDoMes(new MyMonthAndYear(this.filtro.MesFinal).Month, new MyMonthAndYear(this.filtro.MesFinal).Year);
      var partidaList = this.carregaPartidasDoRegimeDeCaixa(dataInicial, dataFinal);
      var rateios = this.carregaRateios(dataInicial, dataFinal);
      var deducoes = this.carregaDeducoes(dataInicial, dataFinal);
      var acrescimos = this.carregaAcrescimos(dataInicial, dataFinal);
      var baixasDeAdiantamentosDeClientes = this.carregaBaixasDeAdiantamentosDeClientes(dataInicial, dataFinal);
      var baixasDeAdiantamentosAFornecedores = this.carregaBaixasDeAdiantamentosAFornecedores(dataInicial, dataFinal);
      // Union with the default comparer compares Partida objects by reference, so each object from
      // the six lists is converted once. The conversion writes into those same objects, so the
      // aggregation below sees the converted values.
      if (filtro.IdMoeda != 1)
        converteValoresDasPartidasParaMoedaInformadaNoFiltro(partidaList.Union(rateios).Union(deducoes).Union(acrescimos).Union(baixasDeAdiantamentosDeClientes).Union(baixasDeAdiantamentosAFornecedores));
      // Each source is aggregated separately because preencheValoresDoCaixaNaHierarquia applies a
      // different sign and end-slot rule to each one.
      ILookup<int, PartidaAgregada> partidasAgregadas = agregaPartidas((IEnumerable<Partida>) partidaList);
      ILookup<int, PartidaAgregada> partidasRateiosAgregadas = agregaPartidas((IEnumerable<Partida>) rateios);
      ILookup<int, PartidaAgregada> partidasDeducoesAgregadas = agregaPartidas((IEnumerable<Partida>) deducoes);
      ILookup<int, PartidaAgregada> partidasAcrescimosAgregadas = agregaPartidas((IEnumerable<Partida>) acrescimos);
      ILookup<int, PartidaAgregada> partidasDeBaixasDeAdiantamentosDeClientesAgregadas = agregaPartidas((IEnumerable<Partida>) baixasDeAdiantamentosDeClientes);
      ILookup<int, PartidaAgregada> partidasDeBaixasDeAdiantamentosAFornecedoresAgregadas = agregaPartidas((IEnumerable<Partida>) baixasDeAdiantamentosAFornecedores);
      List<int> meses = this.montaListaDeMeses(dataInicial);
      this.preencheValoresDoCaixaNaHierarquia(partidasAgregadas, meses, partidasRateiosAgregadas, partidasDeducoesAgregadas, partidasAcrescimosAgregadas, partidasDeBaixasDeAdiantamentosDeClientesAgregadas, partidasDeBaixasDeAdiantamentosAFornecedoresAgregadas);
    }

    /// <summary>
    /// Deductions are competência adjustments selected and dated by their original reference date.
    /// In the cash tree they are posted with sign -1, which removes the amount from the month it
    /// originally fell in.
    /// </summary>
    private List<Partida> carregaDeducoes(DateTime dataInicial, DateTime dataFinal)
    {
      return (from ajuste in Db.GetTable<AjusteDeCompetenciaEntity>()
              join conta in Db.GetTable<ContaContabilEntity>() on ajuste.IdContaContabil equals conta.Id
              where ajuste.DataDeReferenciaOriginal >= dataInicial && ajuste.DataDeReferenciaOriginal <= dataFinal
                    && this.filtro.IdsEmpresas.Contains(ajuste.IdEmpresa)
                    && this.filtro.IdsUnidadesDeNegocio.Contains(ajuste.IdUnidadeDeNegocio.Value)
              select new Partida()
              {
                Ano = ajuste.DataDeReferenciaOriginal.Year,
                Mes = ajuste.DataDeReferenciaOriginal.Month,
                ClassificacaoDaConta = conta.Classificacao,
                CodigoReduzidoDaConta = conta.CodigoReduzido,
                DataReferencia = ajuste.DataDeReferenciaOriginal,
                GrupoDoDRE = conta.GrupoDoDRE,
                IdConta = ajuste.IdContaContabil,
                NomeDaConta = conta.Nome,
                Valor = ajuste.Valor
              }).ToList();
    }

    /// <summary>
    /// Additions read the same adjustment table but are selected and dated by the adjusted date,
    /// and they are posted with sign +1. Together with carregaDeducoes, this moves an adjustment's
    /// value from the original month to the adjusted one. For example, 200 originally in month 2
    /// and adjusted to month 5 gives -200 in month 2 and +200 in month 5. An adjustment whose other
    /// date lies outside the period appears on only one side.
    /// </summary>
    private List<Partida> carregaAcrescimos(DateTime dataInicial, DateTime dataFinal)
    {
      return (from ajuste in Db.GetTable<AjusteDeCompetenciaEntity>()
              join conta in Db.GetTable<ContaContabilEntity>() on ajuste.IdContaContabil equals conta.Id
              where ajuste.DataDeReferenciaAjustada >= dataInicial && ajuste.DataDeReferenciaAjustada <= dataFinal
                    && this.filtro.IdsEmpresas.Contains(ajuste.IdEmpresa)
                    && this.filtro.IdsUnidadesDeNegocio.Contains(ajuste.IdUnidadeDeNegocio.Value)
              select new Partida()
              {
                Ano = ajuste.DataDeReferenciaAjustada.Year,
                Mes = ajuste.DataDeReferenciaAjustada.Month,
                ClassificacaoDaConta = conta.Classificacao,
                CodigoReduzidoDaConta = conta.CodigoReduzido,
                DataReferencia = ajuste.DataDeReferenciaAjustada,
                GrupoDoDRE = conta.GrupoDoDRE,
                IdConta = ajuste.IdContaContabil,
                NomeDaConta = conta.Nome,
                Valor = ajuste.Valor
              }).ToList();
    }

    /// <summary>
    /// With an agricultural year in the filter, rows are chosen by that year alone and the month
    /// range is ignored; otherwise they are chosen by DataReferencia within the period. Rows
    /// without a business unit are always excluded. Name and classification come from the view, not
    /// from the account table.
    /// </summary>
    private List<Partida> carregaBaixasDeAdiantamentosDeClientes(DateTime dataInicial, DateTime dataFinal)
    {
      return (from baixa in Db.GetTable<BaixaDeContaAReceberPorAdiantamentoDBView>()
              join conta in Db.GetTable<ContaContabilEntity>() on baixa.IdContaContabil equals conta.Id
              where (this.filtro.IdAnoAgricola == null && baixa.DataReferencia >= dataInicial && baixa.DataReferencia <= dataFinal
                     || this.filtro.IdAnoAgricola != null && baixa.IdAnoAgricola == this.filtro.IdAnoAgricola)
                    && this.filtro.IdsEmpresas.Contains(baixa.IdEmpresa)
                    && baixa.IdUnidadeDeNegocio != null
                    && this.filtro.IdsUnidadesDeNegocio.Contains(baixa.IdUnidadeDeNegocio.Value)
              select new Partida()
              {
                Ano = baixa.DataReferencia.Year,
                Mes = baixa.DataReferencia.Month,
                ClassificacaoDaConta = baixa.Classificacao,
                CodigoReduzidoDaConta = conta.CodigoReduzido,
                DataReferencia = baixa.DataReferencia,
                GrupoDoDRE = conta.GrupoDoDRE,
                IdConta = baixa.IdContaContabil,
                NomeDaConta = baixa.NomeDaContaContabil,
                Valor = baixa.Valor
              }).ToList();
    }

    /// <summary>
    /// Uses the same selection rules as carregaBaixasDeAdiantamentosDeClientes, applied to the
    /// payable-settlement view.
    /// </summary>
    private List<Partida> carregaBaixasDeAdiantamentosAFornecedores(DateTime dataInicial, DateTime dataFinal)
    {
      return (from baixa in Db.GetTable<BaixaDeContaAPagarPorAdiantamentoDBView>()
              join conta in Db.GetTable<ContaContabilEntity>() on baixa.IdContaContabil equals conta.Id
              where (this.filtro.IdAnoAgricola == null && baixa.DataReferencia >= dataInicial && baixa.DataReferencia <= dataFinal
                     || this.filtro.IdAnoAgricola != null && baixa.IdAnoAgricola == this.filtro.IdAnoAgricola)
                    && this.filtro.IdsEmpresas.Contains(baixa.IdEmpresa)
                    && baixa.IdUnidadeDeNegocio != null
                    && this.filtro.IdsUnidadesDeNegocio.Contains(baixa.IdUnidadeDeNegocio.Value)
              select new Partida()
              {
                Ano = baixa.DataReferencia.Year,
                Mes = baixa.DataReferencia.Month,
                ClassificacaoDaConta = baixa.Classificacao,
                CodigoReduzidoDaConta = conta.CodigoReduzido,
                DataReferencia = baixa.DataReferencia,
                GrupoDoDRE = conta.GrupoDoDRE,
                IdConta = baixa.IdContaContabil,
                NomeDaConta = baixa.NomeDaContaContabil,
                Valor = baixa.Valor
              }).ToList();
    }

    /// <summary>
    /// Builds each analytic leaf's cash values in a fixed order. Entries and allocations are added
    /// first, then the sign may be flipped. Deductions (-1) and additions (+1) are applied after
    /// the flip, and advance settlements last. Moving the flip below the adjustments would negate
    /// them as well. Deductions and additions do not collect into the end slots, unlike the other
    /// sources.
    /// </summary>
    private void preencheValoresDoCaixaNaHierarquia(
      ILookup<int, PartidaAgregada> partidasAgregadas,
      List<int> meses,
      ILookup<int, PartidaAgregada> rateiosAgregados,
      ILookup<int, PartidaAgregada> deducoesAgregadas,
      ILookup<int, PartidaAgregada> acrescimosAgregados,
      ILookup<int, PartidaAgregada> baixasDeAdiantamentosDeClientesAgregadas,
      ILookup<int, PartidaAgregada> baixasDeAdiantamentosAFornecedoresAgregadas)
    {
      foreach (Movimento grupo in this.hierarquia.Movimentos)
      {
        foreach (Movimento sintetica in grupo.Movimentos)
        {
          foreach (Movimento analitica in sintetica.Movimentos)
          {
            // valores is the leaf's own object, so every post below writes straight into the tree.
            Valores valores = analitica.ValoresRegimeDeCaixa;
            foreach (PartidaAgregada partida in partidasAgregadas[analitica.IdConta])
              lancaNosMeses(valores, partida, meses, true, 1M);
            foreach (PartidaAgregada rateio in rateiosAgregados[analitica.IdConta])
              lancaNosMeses(valores, rateio, meses, true, 1M);
            // && binds tighter than ||, so every DEVEDORA account is flipped. Any other account is
            // flipped only when its classification is non-empty and starts with "2.".
            if (analitica.Natureza == "DEVEDORA" || !string.IsNullOrEmpty(analitica.Classificacao) && analitica.Classificacao.StartsWith("2."))
              inverteSinal(valores);
            foreach (PartidaAgregada deducao in deducoesAgregadas[analitica.IdConta])
              lancaNosMeses(valores, deducao, meses, false, -1M);
            foreach (PartidaAgregada acrescimo in acrescimosAgregados[analitica.IdConta])
              lancaNosMeses(valores, acrescimo, meses, false, 1M);
            // Settlements are posted only while the parameter is off. When it is on,
            // carregaHierarquia has instead moved the supplier-advance account into DESPESAS.
            if (!this.IsIncluirAdiantamentos)
            {
              foreach (PartidaAgregada baixa in baixasDeAdiantamentosDeClientesAgregadas[analitica.IdConta])
                lancaNosMeses(valores, baixa, meses, true, 1M);
            }
            if (!this.IsIncluirAdiantamentos)
            {
              foreach (PartidaAgregada baixa in baixasDeAdiantamentosAFornecedoresAgregadas[analitica.IdConta])
                lancaNosMeses(valores, baixa, meses, true, 1M);
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds a child's twelve slots and total into a parent, for each regime the filter includes. A
    /// regime that is not included is skipped, because the constructor leaves its Valores null.
    /// </summary>
    private void acumula(Movimento movimentoSuperior, Movimento movimentoInferior)
    {
      if (filtro.IsIncluirRegimeDeCompetencia)
      {
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor01 += movimentoInferior.ValoresRegimeDeCompetencia.Valor01;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor02 += movimentoInferior.ValoresRegimeDeCompetencia.Valor02;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor03 += movimentoInferior.ValoresRegimeDeCompetencia.Valor03;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor04 += movimentoInferior.ValoresRegimeDeCompetencia.Valor04;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor05 += movimentoInferior.ValoresRegimeDeCompetencia.Valor05;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor06 += movimentoInferior.ValoresRegimeDeCompetencia.Valor06;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor07 += movimentoInferior.ValoresRegimeDeCompetencia.Valor07;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor08 += movimentoInferior.ValoresRegimeDeCompetencia.Valor08;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor09 += movimentoInferior.ValoresRegimeDeCompetencia.Valor09;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor10 += movimentoInferior.ValoresRegimeDeCompetencia.Valor10;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor11 += movimentoInferior.ValoresRegimeDeCompetencia.Valor11;
        movimentoSuperior.ValoresRegimeDeCompetencia.Valor12 += movimentoInferior.ValoresRegimeDeCompetencia.Valor12;
        movimentoSuperior.ValoresRegimeDeCompetencia.ValorTotal += movimentoInferior.ValoresRegimeDeCompetencia.ValorTotal;
      }
      if (!this.filtro.IsIncluirRegimeDeCaixa)
        return;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor01 += movimentoInferior.ValoresRegimeDeCaixa.Valor01;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor02 += movimentoInferior.ValoresRegimeDeCaixa.Valor02;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor03 += movimentoInferior.ValoresRegimeDeCaixa.Valor03;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor04 += movimentoInferior.ValoresRegimeDeCaixa.Valor04;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor05 += movimentoInferior.ValoresRegimeDeCaixa.Valor05;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor06 += movimentoInferior.ValoresRegimeDeCaixa.Valor06;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor07 += movimentoInferior.ValoresRegimeDeCaixa.Valor07;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor08 += movimentoInferior.ValoresRegimeDeCaixa.Valor08;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor09 += movimentoInferior.ValoresRegimeDeCaixa.Valor09;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor10 += movimentoInferior.ValoresRegimeDeCaixa.Valor10;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor11 += movimentoInferior.ValoresRegimeDeCaixa.Valor11;
      movimentoSuperior.ValoresRegimeDeCaixa.Valor12 += movimentoInferior.ValoresRegimeDeCaixa.Valor12;
      movimentoSuperior.ValoresRegimeDeCaixa.ValorTotal += movimentoInferior.ValoresRegimeDeCaixa.ValorTotal;
    }

    /// <summary>
    /// Sums only two levels: analytic rows into their synthetic row, then each synthetic row into
    /// its group right after its own children are summed. Projection blocks sit at the synthetic
    /// level with their items below, so they are summed like accounts. Running this twice would
    /// double every total.
    /// </summary>
    private void calculaTotaisDaHierarquia()
    {
      foreach (Movimento grupo in this.hierarquia.Movimentos)
      {
        foreach (Movimento sintetica in grupo.Movimentos)
        {
          foreach (Movimento analitica in sintetica.Movimentos)
            this.acumula(sintetica, analitica);
          this.acumula(grupo, sintetica);
        }
      }
    }

    /// <summary>
    /// Derives the indicator groups step by step, each step using the previous one. Example:
    /// receita bruta 1000 and deduções 100 give receita líquida 900. CPV 300 and custos 100 then
    /// give lucro bruto 500, and despesas 200 give EBITDA 300. Juros, IR e depreciações 50 give
    /// resultado operacional 250, and non-operating receipts 20 and expenses 10 give resultado 260.
    /// First throws if any of these group names is absent from the groups.
    /// </summary>
    private void calculaIndicadores()
    {
      Movimento receitaBruta = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "RECEITA BRUTA")).First<Movimento>();
      Movimento deducoesDaReceita = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "DEDUÇÕES DA RECEITA BRUTA")).First<Movimento>();
      Movimento receitaLiquida = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "RECEITA LÍQUIDA")).First<Movimento>();
      // Anything that calculaTotaisDaHierarquia summed into the indicator groups is replaced here,
      // not added to.
      if (filtro.IsIncluirRegimeDeCompetencia)
      {
        receitaLiquida.ValoresRegimeDeCompetencia.Valor01 = receitaBruta.ValoresRegimeDeCompetencia.Valor01 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor01;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor02 = receitaBruta.ValoresRegimeDeCompetencia.Valor02 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor02;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor03 = receitaBruta.ValoresRegimeDeCompetencia.Valor03 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor03;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor04 = receitaBruta.ValoresRegimeDeCompetencia.Valor04 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor04;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor05 = receitaBruta.ValoresRegimeDeCompetencia.Valor05 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor05;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor06 = receitaBruta.ValoresRegimeDeCompetencia.Valor06 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor06;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor07 = receitaBruta.ValoresRegimeDeCompetencia.Valor07 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor07;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor08 = receitaBruta.ValoresRegimeDeCompetencia.Valor08 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor08;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor09 = receitaBruta.ValoresRegimeDeCompetencia.Valor09 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor09;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor10 = receitaBruta.ValoresRegimeDeCompetencia.Valor10 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor10;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor11 = receitaBruta.ValoresRegimeDeCompetencia.Valor11 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor11;
        receitaLiquida.ValoresRegimeDeCompetencia.Valor12 = receitaBruta.ValoresRegimeDeCompetencia.Valor12 - deducoesDaReceita.ValoresRegimeDeCompetencia.Valor12;
        receitaLiquida.ValoresRegimeDeCompetencia.ValorTotal = receitaBruta.ValoresRegimeDeCompetencia.ValorTotal - deducoesDaReceita.ValoresRegimeDeCompetencia.ValorTotal;
      }
      if (this.filtro.IsIncluirRegimeDeCaixa)
      {
        receitaLiquida.ValoresRegimeDeCaixa.Valor01 = receitaBruta.ValoresRegimeDeCaixa.Valor01 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor01;
        receitaLiquida.ValoresRegimeDeCaixa.Valor02 = receitaBruta.ValoresRegimeDeCaixa.Valor02 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor02;
        receitaLiquida.ValoresRegimeDeCaixa.Valor03 = receitaBruta.ValoresRegimeDeCaixa.Valor03 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor03;
        receitaLiquida.ValoresRegimeDeCaixa.Valor04 = receitaBruta.ValoresRegimeDeCaixa.Valor04 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor04;
        receitaLiquida.ValoresRegimeDeCaixa.Valor05 = receitaBruta.ValoresRegimeDeCaixa.Valor05 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor05;
        receitaLiquida.ValoresRegimeDeCaixa.Valor06 = receitaBruta.ValoresRegimeDeCaixa.Valor06 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor06;
        receitaLiquida.ValoresRegimeDeCaixa.Valor07 = receitaBruta.ValoresRegimeDeCaixa.Valor07 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor07;
        receitaLiquida.ValoresRegimeDeCaixa.Valor08 = receitaBruta.ValoresRegimeDeCaixa.Valor08 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor08;
        receitaLiquida.ValoresRegimeDeCaixa.Valor09 = receitaBruta.ValoresRegimeDeCaixa.Valor09 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor09;
        receitaLiquida.ValoresRegimeDeCaixa.Valor10 = receitaBruta.ValoresRegimeDeCaixa.Valor10 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor10;
        receitaLiquida.ValoresRegimeDeCaixa.Valor11 = receitaBruta.ValoresRegimeDeCaixa.Valor11 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor11;
        receitaLiquida.ValoresRegimeDeCaixa.Valor12 = receitaBruta.ValoresRegimeDeCaixa.Valor12 - deducoesDaReceita.ValoresRegimeDeCaixa.Valor12;
        receitaLiquida.ValoresRegimeDeCaixa.ValorTotal = receitaBruta.ValoresRegimeDeCaixa.ValorTotal - deducoesDaReceita.ValoresRegimeDeCaixa.ValorTotal;
      }
      Movimento custos = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "CUSTOS")).First<Movimento>();
      Movimento cpv = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "CUSTOS DOS PRODUTOS VENDIDOS")).First<Movimento>();
      Movimento lucroBruto = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "LUCRO BRUTO")).First<Movimento>();
      if (this.filtro.IsIncluirRegimeDeCompetencia)
      {
        lucroBruto.ValoresRegimeDeCompetencia.Valor01 = receitaLiquida.ValoresRegimeDeCompetencia.Valor01 - cpv.ValoresRegimeDeCompetencia.Valor01 - custos.ValoresRegimeDeCompetencia.Valor01;
        lucroBruto.ValoresRegimeDeCompetencia.Valor02 = receitaLiquida.ValoresRegimeDeCompetencia.Valor02 - cpv.ValoresRegimeDeCompetencia.Valor02 - custos.ValoresRegimeDeCompetencia.Valor02;
        lucroBruto.ValoresRegimeDeCompetencia.Valor03 = receitaLiquida.ValoresRegimeDeCompetencia.Valor03 - cpv.ValoresRegimeDeCompetencia.Valor03 - custos.ValoresRegimeDeCompetencia.Valor03;
        lucroBruto.ValoresRegimeDeCompetencia.Valor04 = receitaLiquida.ValoresRegimeDeCompetencia.Valor04 - cpv.ValoresRegimeDeCompetencia.Valor04 - custos.ValoresRegimeDeCompetencia.Valor04;
        lucroBruto.ValoresRegimeDeCompetencia.Valor05 = receitaLiquida.ValoresRegimeDeCompetencia.Valor05 - cpv.ValoresRegimeDeCompetencia.Valor05 - custos.ValoresRegimeDeCompetencia.Valor05;
        lucroBruto.ValoresRegimeDeCompetencia.Valor06 = receitaLiquida.ValoresRegimeDeCompetencia.Valor06 - cpv.ValoresRegimeDeCompetencia.Valor06 - custos.ValoresRegimeDeCompetencia.Valor06;
        lucroBruto.ValoresRegimeDeCompetencia.Valor07 = receitaLiquida.ValoresRegimeDeCompetencia.Valor07 - cpv.ValoresRegimeDeCompetencia.Valor07 - custos.ValoresRegimeDeCompetencia.Valor07;
        lucroBruto.ValoresRegimeDeCompetencia.Valor08 = receitaLiquida.ValoresRegimeDeCompetencia.Valor08 - cpv.ValoresRegimeDeCompetencia.Valor08 - custos.ValoresRegimeDeCompetencia.Valor08;
        lucroBruto.ValoresRegimeDeCompetencia.Valor09 = receitaLiquida.ValoresRegimeDeCompetencia.Valor09 - cpv.ValoresRegimeDeCompetencia.Valor09 - custos.ValoresRegimeDeCompetencia.Valor09;
        lucroBruto.ValoresRegimeDeCompetencia.Valor10 = receitaLiquida.ValoresRegimeDeCompetencia.Valor10 - cpv.ValoresRegimeDeCompetencia.Valor10 - custos.ValoresRegimeDeCompetencia.Valor10;
        lucroBruto.ValoresRegimeDeCompetencia.Valor11 = receitaLiquida.ValoresRegimeDeCompetencia.Valor11 - cpv.ValoresRegimeDeCompetencia.Valor11 - custos.ValoresRegimeDeCompetencia.Valor11;
        lucroBruto.ValoresRegimeDeCompetencia.Valor12 = receitaLiquida.ValoresRegimeDeCompetencia.Valor12 - cpv.ValoresRegimeDeCompetencia.Valor12 - custos.ValoresRegimeDeCompetencia.Valor12;
        lucroBruto.ValoresRegimeDeCompetencia.ValorTotal = receitaLiquida.ValoresRegimeDeCompetencia.ValorTotal - cpv.ValoresRegimeDeCompetencia.ValorTotal - custos.ValoresRegimeDeCompetencia.ValorTotal;
      }
      if (this.filtro.IsIncluirRegimeDeCaixa)
      {
        lucroBruto.ValoresRegimeDeCaixa.Valor01 = receitaLiquida.ValoresRegimeDeCaixa.Valor01 - cpv.ValoresRegimeDeCaixa.Valor01 - custos.ValoresRegimeDeCaixa.Valor01;
        lucroBruto.ValoresRegimeDeCaixa.Valor02 = receitaLiquida.ValoresRegimeDeCaixa.Valor02 - cpv.ValoresRegimeDeCaixa.Valor02 - custos.ValoresRegimeDeCaixa.Valor02;
        lucroBruto.ValoresRegimeDeCaixa.Valor03 = receitaLiquida.ValoresRegimeDeCaixa.Valor03 - cpv.ValoresRegimeDeCaixa.Valor03 - custos.ValoresRegimeDeCaixa.Valor03;
        lucroBruto.ValoresRegimeDeCaixa.Valor04 = receitaLiquida.ValoresRegimeDeCaixa.Valor04 - cpv.ValoresRegimeDeCaixa.Valor04 - custos.ValoresRegimeDeCaixa.Valor04;
        lucroBruto.ValoresRegimeDeCaixa.Valor05 = receitaLiquida.ValoresRegimeDeCaixa.Valor05 - cpv.ValoresRegimeDeCaixa.Valor05 - custos.ValoresRegimeDeCaixa.Valor05;
        lucroBruto.ValoresRegimeDeCaixa.Valor06 = receitaLiquida.ValoresRegimeDeCaixa.Valor06 - cpv.ValoresRegimeDeCaixa.Valor06 - custos.ValoresRegimeDeCaixa.Valor06;
        lucroBruto.ValoresRegimeDeCaixa.Valor07 = receitaLiquida.ValoresRegimeDeCaixa.Valor07 - cpv.ValoresRegimeDeCaixa.Valor07 - custos.ValoresRegimeDeCaixa.Valor07;
        lucroBruto.ValoresRegimeDeCaixa.Valor08 = receitaLiquida.ValoresRegimeDeCaixa.Valor08 - cpv.ValoresRegimeDeCaixa.Valor08 - custos.ValoresRegimeDeCaixa.Valor08;
        lucroBruto.ValoresRegimeDeCaixa.Valor09 = receitaLiquida.ValoresRegimeDeCaixa.Valor09 - cpv.ValoresRegimeDeCaixa.Valor09 - custos.ValoresRegimeDeCaixa.Valor09;
        lucroBruto.ValoresRegimeDeCaixa.Valor10 = receitaLiquida.ValoresRegimeDeCaixa.Valor10 - cpv.ValoresRegimeDeCaixa.Valor10 - custos.ValoresRegimeDeCaixa.Valor10;
        lucroBruto.ValoresRegimeDeCaixa.Valor11 = receitaLiquida.ValoresRegimeDeCaixa.Valor11 - cpv.ValoresRegimeDeCaixa.Valor11 - custos.ValoresRegimeDeCaixa.Valor11;
        lucroBruto.ValoresRegimeDeCaixa.Valor12 = receitaLiquida.ValoresRegimeDeCaixa.Valor12 - cpv.ValoresRegimeDeCaixa.Valor12 - custos.ValoresRegimeDeCaixa.Valor12;
        lucroBruto.ValoresRegimeDeCaixa.ValorTotal = receitaLiquida.ValoresRegimeDeCaixa.ValorTotal - cpv.ValoresRegimeDeCaixa.ValorTotal - custos.ValoresRegimeDeCaixa.ValorTotal;
      }
      Movimento despesas = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "DESPESAS")).First<Movimento>();
      Movimento ebitda = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "EBITDA")).First<Movimento>();
      if (this.filtro.IsIncluirRegimeDeCompetencia)
      {
        ebitda.ValoresRegimeDeCompetencia.Valor01 = lucroBruto.ValoresRegimeDeCompetencia.Valor01 - despesas.ValoresRegimeDeCompetencia.Valor01;
        ebitda.ValoresRegimeDeCompetencia.Valor02 = lucroBruto.ValoresRegimeDeCompetencia.Valor02 - despesas.ValoresRegimeDeCompetencia.Valor02;
        ebitda.ValoresRegimeDeCompetencia.Valor03 = lucroBruto.ValoresRegimeDeCompetencia.Valor03 - despesas.ValoresRegimeDeCompetencia.Valor03;
        ebitda.ValoresRegimeDeCompetencia.Valor04 = lucroBruto.ValoresRegimeDeCompetencia.Valor04 - despesas.ValoresRegimeDeCompetencia.Valor04;
        ebitda.ValoresRegimeDeCompetencia.Valor05 = lucroBruto.ValoresRegimeDeCompetencia.Valor05 - despesas.ValoresRegimeDeCompetencia.Valor05;
        ebitda.ValoresRegimeDeCompetencia.Valor06 = lucroBruto.ValoresRegimeDeCompetencia.Valor06 - despesas.ValoresRegimeDeCompetencia.Valor06;
        ebitda.ValoresRegimeDeCompetencia.Valor07 = lucroBruto.ValoresRegimeDeCompetencia.Valor07 - despesas.ValoresRegimeDeCompetencia.Valor07;
        ebitda.ValoresRegimeDeCompetencia.Valor08 = lucroBruto.ValoresRegimeDeCompetencia.Valor08 - despesas.ValoresRegimeDeCompetencia.Valor08;
        ebitda.ValoresRegimeDeCompetencia.Valor09 = lucroBruto.ValoresRegimeDeCompetencia.Valor09 - despesas.ValoresRegimeDeCompetencia.Valor09;
        ebitda.ValoresRegimeDeCompetencia.Valor10 = lucroBruto.ValoresRegimeDeCompetencia.Valor10 - despesas.ValoresRegimeDeCompetencia.Valor10;
        ebitda.ValoresRegimeDeCompetencia.Valor11 = lucroBruto.ValoresRegimeDeCompetencia.Valor11 - despesas.ValoresRegimeDeCompetencia.Valor11;
        ebitda.ValoresRegimeDeCompetencia.Valor12 = lucroBruto.ValoresRegimeDeCompetencia.Valor12 - despesas.ValoresRegimeDeCompetencia.Valor12;
        ebitda.ValoresRegimeDeCompetencia.ValorTotal = lucroBruto.ValoresRegimeDeCompetencia.ValorTotal - despesas.ValoresRegimeDeCompetencia.ValorTotal;
      }
      if (this.filtro.IsIncluirRegimeDeCaixa)
      {
        ebitda.ValoresRegimeDeCaixa.Valor01 = lucroBruto.ValoresRegimeDeCaixa.Valor01 - despesas.ValoresRegimeDeCaixa.Valor01;
        ebitda.ValoresRegimeDeCaixa.Valor02 = lucroBruto.ValoresRegimeDeCaixa.Valor02 - despesas.ValoresRegimeDeCaixa.Valor02;
        ebitda.ValoresRegimeDeCaixa.Valor03 = lucroBruto.ValoresRegimeDeCaixa.Valor03 - despesas.ValoresRegimeDeCaixa.Valor03;
        ebitda.ValoresRegimeDeCaixa.Valor04 = lucroBruto.ValoresRegimeDeCaixa.Valor04 - despesas.ValoresRegimeDeCaixa.Valor04;
        ebitda.ValoresRegimeDeCaixa.Valor05 = lucroBruto.ValoresRegimeDeCaixa.Valor05 - despesas.ValoresRegimeDeCaixa.Valor05;
        ebitda.ValoresRegimeDeCaixa.Valor06 = lucroBruto.ValoresRegimeDeCaixa.Valor06 - despesas.ValoresRegimeDeCaixa.Valor06;
        ebitda.ValoresRegimeDeCaixa.Valor07 = lucroBruto.ValoresRegimeDeCaixa.Valor07 - despesas.ValoresRegimeDeCaixa.Valor07;
        ebitda.ValoresRegimeDeCaixa.Valor08 = lucroBruto.ValoresRegimeDeCaixa.Valor08 - despesas.ValoresRegimeDeCaixa.Valor08;
        ebitda.ValoresRegimeDeCaixa.Valor09 = lucroBruto.ValoresRegimeDeCaixa.Valor09 - despesas.ValoresRegimeDeCaixa.Valor09;
        ebitda.ValoresRegimeDeCaixa.Valor10 = lucroBruto.ValoresRegimeDeCaixa.Valor10 - despesas.ValoresRegimeDeCaixa.Valor10;
        ebitda.ValoresRegimeDeCaixa.Valor11 = lucroBruto.ValoresRegimeDeCaixa.Valor11 - despesas.ValoresRegimeDeCaixa.Valor11;
        ebitda.ValoresRegimeDeCaixa.Valor12 = lucroBruto.ValoresRegimeDeCaixa.Valor12 - despesas.ValoresRegimeDeCaixa.Valor12;
        ebitda.ValoresRegimeDeCaixa.ValorTotal = lucroBruto.ValoresRegimeDeCaixa.ValorTotal - despesas.ValoresRegimeDeCaixa.ValorTotal;
      }
      Movimento jurosIrDepreciacoes = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "JUROS, IR, DEPRECIAÇÕES")).First<Movimento>();
      Movimento resultadoOperacional = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "RESULTADO OPERACIONAL")).First<Movimento>();
      if (this.filtro.IsIncluirRegimeDeCompetencia)
      {
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor01 = ebitda.ValoresRegimeDeCompetencia.Valor01 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor01;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor02 = ebitda.ValoresRegimeDeCompetencia.Valor02 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor02;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor03 = ebitda.ValoresRegimeDeCompetencia.Valor03 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor03;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor04 = ebitda.ValoresRegimeDeCompetencia.Valor04 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor04;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor05 = ebitda.ValoresRegimeDeCompetencia.Valor05 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor05;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor06 = ebitda.ValoresRegimeDeCompetencia.Valor06 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor06;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor07 = ebitda.ValoresRegimeDeCompetencia.Valor07 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor07;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor08 = ebitda.ValoresRegimeDeCompetencia.Valor08 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor08;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor09 = ebitda.ValoresRegimeDeCompetencia.Valor09 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor09;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor10 = ebitda.ValoresRegimeDeCompetencia.Valor10 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor10;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor11 = ebitda.ValoresRegimeDeCompetencia.Valor11 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor11;
        resultadoOperacional.ValoresRegimeDeCompetencia.Valor12 = ebitda.ValoresRegimeDeCompetencia.Valor12 - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.Valor12;
        resultadoOperacional.ValoresRegimeDeCompetencia.ValorTotal = ebitda.ValoresRegimeDeCompetencia.ValorTotal - jurosIrDepreciacoes.ValoresRegimeDeCompetencia.ValorTotal;
      }
      if (this.filtro.IsIncluirRegimeDeCaixa)
      {
        resultadoOperacional.ValoresRegimeDeCaixa.Valor01 = ebitda.ValoresRegimeDeCaixa.Valor01 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor01;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor02 = ebitda.ValoresRegimeDeCaixa.Valor02 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor02;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor03 = ebitda.ValoresRegimeDeCaixa.Valor03 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor03;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor04 = ebitda.ValoresRegimeDeCaixa.Valor04 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor04;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor05 = ebitda.ValoresRegimeDeCaixa.Valor05 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor05;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor06 = ebitda.ValoresRegimeDeCaixa.Valor06 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor06;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor07 = ebitda.ValoresRegimeDeCaixa.Valor07 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor07;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor08 = ebitda.ValoresRegimeDeCaixa.Valor08 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor08;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor09 = ebitda.ValoresRegimeDeCaixa.Valor09 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor09;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor10 = ebitda.ValoresRegimeDeCaixa.Valor10 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor10;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor11 = ebitda.ValoresRegimeDeCaixa.Valor11 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor11;
        resultadoOperacional.ValoresRegimeDeCaixa.Valor12 = ebitda.ValoresRegimeDeCaixa.Valor12 - jurosIrDepreciacoes.ValoresRegimeDeCaixa.Valor12;
        resultadoOperacional.ValoresRegimeDeCaixa.ValorTotal = ebitda.ValoresRegimeDeCaixa.ValorTotal - jurosIrDepreciacoes.ValoresRegimeDeCaixa.ValorTotal;
      }
      Movimento receitasNaoOperacionais = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "RECEITAS NÃO OPERACIONAIS")).First<Movimento>();
      Movimento despesasNaoOperacionais = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "DESPESAS NÃO OPERACIONAIS")).First<Movimento>();
      Movimento resultado = this.hierarquia.Movimentos.Where<Movimento>((Func<Movimento, bool>) (m => m.Nome == "RESULTADO")).First<Movimento>();
      if (this.filtro.IsIncluirRegimeDeCompetencia)
      {
        resultado.ValoresRegimeDeCompetencia.Valor01 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor01 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor01 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor01;
        resultado.ValoresRegimeDeCompetencia.Valor02 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor02 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor02 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor02;
        resultado.ValoresRegimeDeCompetencia.Valor03 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor03 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor03 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor03;
        resultado.ValoresRegimeDeCompetencia.Valor04 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor04 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor04 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor04;
        resultado.ValoresRegimeDeCompetencia.Valor05 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor05 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor05 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor05;
        resultado.ValoresRegimeDeCompetencia.Valor06 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor06 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor06 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor06;
        resultado.ValoresRegimeDeCompetencia.Valor07 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor07 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor07 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor07;
        resultado.ValoresRegimeDeCompetencia.Valor08 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor08 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor08 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor08;
        resultado.ValoresRegimeDeCompetencia.Valor09 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor09 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor09 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor09;
        resultado.ValoresRegimeDeCompetencia.Valor10 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor10 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor10 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor10;
        resultado.ValoresRegimeDeCompetencia.Valor11 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor11 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor11 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor11;
        resultado.ValoresRegimeDeCompetencia.Valor12 = resultadoOperacional.ValoresRegimeDeCompetencia.Valor12 + receitasNaoOperacionais.ValoresRegimeDeCompetencia.Valor12 - despesasNaoOperacionais.ValoresRegimeDeCompetencia.Valor12;
        resultado.ValoresRegimeDeCompetencia.ValorTotal = resultadoOperacional.ValoresRegimeDeCompetencia.ValorTotal + receitasNaoOperacionais.ValoresRegimeDeCompetencia.ValorTotal - despesasNaoOperacionais.ValoresRegimeDeCompetencia.ValorTotal;
      }
      if (!this.filtro.IsIncluirRegimeDeCaixa)
        return;
      resultado.ValoresRegimeDeCaixa.Valor01 = resultadoOperacional.ValoresRegimeDeCaixa.Valor01 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor01 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor01;
      resultado.ValoresRegimeDeCaixa.Valor02 = resultadoOperacional.ValoresRegimeDeCaixa.Valor02 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor02 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor02;
      resultado.ValoresRegimeDeCaixa.Valor03 = resultadoOperacional.ValoresRegimeDeCaixa.Valor03 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor03 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor03;
      resultado.ValoresRegimeDeCaixa.Valor04 = resultadoOperacional.ValoresRegimeDeCaixa.Valor04 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor04 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor04;
      resultado.ValoresRegimeDeCaixa.Valor05 = resultadoOperacional.ValoresRegimeDeCaixa.Valor05 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor05 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor05;
      resultado.ValoresRegimeDeCaixa.Valor06 = resultadoOperacional.ValoresRegimeDeCaixa.Valor06 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor06 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor06;
      resultado.ValoresRegimeDeCaixa.Valor07 = resultadoOperacional.ValoresRegimeDeCaixa.Valor07 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor07 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor07;
      resultado.ValoresRegimeDeCaixa.Valor08 = resultadoOperacional.ValoresRegimeDeCaixa.Valor08 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor08 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor08;
      resultado.ValoresRegimeDeCaixa.Valor09 = resultadoOperacional.ValoresRegimeDeCaixa.Valor09 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor09 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor09;
      resultado.ValoresRegimeDeCaixa.Valor10 = resultadoOperacional.ValoresRegimeDeCaixa.Valor10 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor10 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor10;
      resultado.ValoresRegimeDeCaixa.Valor11 = resultadoOperacional.ValoresRegimeDeCaixa.Valor11 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor11 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor11;
      resultado.ValoresRegimeDeCaixa.Valor12 = resultadoOperacional.ValoresRegimeDeCaixa.Valor12 + receitasNaoOperacionais.ValoresRegimeDeCaixa.Valor12 - despesasNaoOperacionais.ValoresRegimeDeCaixa.Valor12;
      resultado.ValoresRegimeDeCaixa.ValorTotal = resultadoOperacional.ValoresRegimeDeCaixa.ValorTotal + receitasNaoOperacionais.ValoresRegimeDeCaixa.ValorTotal - despesasNaoOperacionais.ValoresRegimeDeCaixa.ValorTotal;
    }

    /// <summary>
    /// A group row is hidden only when it is CPV or CUSTOS and its totals are zero in both regimes;
    /// every other group, indicators included, is always listed. A synthetic row is listed when at
    /// least one child has a nonzero total. Its own total is not checked, so it still shows when
    /// its children cancel each other out.
    /// </summary>
    private List<DemonstrativoDeResultadoMensalDTO.DetalheDTO> carregaDetalhesGrauSintetico()
    {
      List<DemonstrativoDeResultadoMensalDTO.DetalheDTO> detalheDtoList = new List<DemonstrativoDeResultadoMensalDTO.DetalheDTO>();
      foreach (Movimento grupo in (IEnumerable<Movimento>) this.hierarquia.Movimentos)
      {
        if (!grupo.IsCpvOuCustos || !grupo.IsValoresTotaisZerados)
        {
          detalheDtoList.Add(this.carregaDetalhe(grupo));
          // Only the children are sorted; the groups keep the order fixed in carregaHierarquia.
          foreach (Movimento sintetica in this.ordena(grupo.Movimentos, this.filtro.Ordem))
          {
            if (sintetica.Movimentos.Any<Movimento>() && !sintetica.Movimentos.All<Movimento>((Func<Movimento, bool>) (m => m.IsValoresTotaisZerados)))
              detalheDtoList.Add(this.carregaDetalhe(sintetica));
          }
        }
      }
      return detalheDtoList;
    }

    /// <summary>
    /// Uses the same group and synthetic rules as the synthetic layout. Under each listed synthetic
    /// row, it adds the children with nonzero totals, sorted by the same order setting.
    /// </summary>
    private List<DemonstrativoDeResultadoMensalDTO.DetalheDTO> carregaDetalhesGrauAnalitico()
    {
      List<DemonstrativoDeResultadoMensalDTO.DetalheDTO> detalheDtoList = new List<DemonstrativoDeResultadoMensalDTO.DetalheDTO>();
      foreach (Movimento grupo in (IEnumerable<Movimento>) this.hierarquia.Movimentos)
      {
        if (!grupo.IsCpvOuCustos || !grupo.IsValoresTotaisZerados)
        {
          detalheDtoList.Add(this.carregaDetalhe(grupo));
          foreach (Movimento sintetica in this.ordena(grupo.Movimentos, this.filtro.Ordem))
          {
            if (sintetica.Movimentos.Any<Movimento>() && !sintetica.Movimentos.All<Movimento>((Func<Movimento, bool>) (m => m.IsValoresTotaisZerados)))
            {
              detalheDtoList.Add(this.carregaDetalhe(sintetica));
              foreach (Movimento analitica in this.ordena(sintetica.Movimentos, this.filtro.Ordem))
              {
                if (!analitica.IsValoresTotaisZerados)
                  detalheDtoList.Add(this.carregaDetalhe(analitica));
              }
            }
          }
        }
      }
      return detalheDtoList;
    }

    /// <summary>
    /// For each shown group, nonzero analytic rows from all of its synthetic accounts are gathered
    /// and sorted as one list. Ordering therefore runs across the whole group rather than within
    /// each synthetic account, and no synthetic rows are emitted.
    /// </summary>
    private List<DemonstrativoDeResultadoMensalDTO.DetalheDTO> carregaDetalhesGrauAnaliticoSemHierarquia()
    {
      List<DemonstrativoDeResultadoMensalDTO.DetalheDTO> detalheDtoList = new List<DemonstrativoDeResultadoMensalDTO.DetalheDTO>();
      foreach (Movimento grupo in (IEnumerable<Movimento>) this.hierarquia.Movimentos)
      {
        if (!grupo.IsCpvOuCustos || !grupo.IsValoresTotaisZerados)
        {
          List<Movimento> analiticas = new List<Movimento>();
          detalheDtoList.Add(this.carregaDetalhe(grupo));
          // Synthetic rows are not sorted here, because the gathered analytic rows are sorted
          // afterwards as a single list.
          foreach (Movimento sintetica in grupo.Movimentos)
          {
            if (sintetica.Movimentos.Any<Movimento>() && !sintetica.Movimentos.All<Movimento>((Func<Movimento, bool>) (m => m.IsValoresTotaisZerados)))
            {
              foreach (Movimento analitica in sintetica.Movimentos)
              {
                if (!analitica.IsValoresTotaisZerados)
                  analiticas.Add(analitica);
              }
            }
          }
          List<Movimento> analiticasOrdenadas = this.ordena((IEnumerable<Movimento>) analiticas, this.filtro.Ordem);
          foreach (Movimento analitica in analiticasOrdenadas)
            detalheDtoList.Add(this.carregaDetalhe(analitica));
        }
      }
      return detalheDtoList;
    }

    /// <summary>
    /// "Alfabética" sorts by Nome, including its leading spaces and any reduced-code suffix; rows
    /// on one level share the same indent, so the spaces keep their relative order. "Valor" sorts
    /// by total, largest first, using competência when included and cash otherwise; with neither
    /// regime it falls through to classification. Any other value sorts by classification, and
    /// projection rows, which have a null classification, come first.
    /// </summary>
    private List<Movimento> ordena(IEnumerable<Movimento> movimentos, string ordem)
    {
      switch (ordem)
      {
        case "Alfabética":
          return movimentos.OrderBy<Movimento, string>((Func<Movimento, string>) (m => m.Nome)).ToList<Movimento>();
        case "Valor":
          if (this.filtro.IsIncluirRegimeDeCompetencia)
            return movimentos.OrderByDescending<Movimento, Decimal>((Func<Movimento, Decimal>) (m => m.ValoresRegimeDeCompetencia.ValorTotal)).ToList<Movimento>();
          if (this.filtro.IsIncluirRegimeDeCaixa && !this.filtro.IsIncluirRegimeDeCompetencia)
            return movimentos.OrderByDescending<Movimento, Decimal>((Func<Movimento, Decimal>) (m => m.ValoresRegimeDeCaixa.ValorTotal)).ToList<Movimento>();
          break;
      }
      return movimentos.OrderBy<Movimento, string>((Func<Movimento, string>) (m => m.Classificacao)).ToList<Movimento>();
    }

    /// <summary>
    /// Copies a tree node into an output row, value by value, so later changes to the tree do not
    /// reach rows already built. A regime the filter excludes is returned as null rather than as
    /// zeros.
    /// </summary>
    private DemonstrativoDeResultadoMensalDTO.DetalheDTO carregaDetalhe(
      Movimento movimento)
    {
      DemonstrativoDeResultadoMensalDTO.DetalheDTO detalheDto = new DemonstrativoDeResultadoMensalDTO.DetalheDTO()
      {
        IdConta = movimento.IdConta,
        NomeConta = movimento.Nome,
        Natureza = movimento.Natureza,
        Grau = movimento.Grau
      };
      detalheDto.ValoresRegimeDeCompetencia = !this.filtro.IsIncluirRegimeDeCompetencia ? (DemonstrativoDeResultadoMensalDTO.ValoresDTO) null : new DemonstrativoDeResultadoMensalDTO.ValoresDTO()
      {
        Valor01 = movimento.ValoresRegimeDeCompetencia.Valor01,
        Valor02 = movimento.ValoresRegimeDeCompetencia.Valor02,
        Valor03 = movimento.ValoresRegimeDeCompetencia.Valor03,
        Valor04 = movimento.ValoresRegimeDeCompetencia.Valor04,
        Valor05 = movimento.ValoresRegimeDeCompetencia.Valor05,
        Valor06 = movimento.ValoresRegimeDeCompetencia.Valor06,
        Valor07 = movimento.ValoresRegimeDeCompetencia.Valor07,
        Valor08 = movimento.ValoresRegimeDeCompetencia.Valor08,
        Valor09 = movimento.ValoresRegimeDeCompetencia.Valor09,
        Valor10 = movimento.ValoresRegimeDeCompetencia.Valor10,
        Valor11 = movimento.ValoresRegimeDeCompetencia.Valor11,
        Valor12 = movimento.ValoresRegimeDeCompetencia.Valor12,
        ValorTotal = movimento.ValoresRegimeDeCompetencia.ValorTotal
      };
      detalheDto.ValoresRegimeDeCaixa = !this.filtro.IsIncluirRegimeDeCaixa ? (DemonstrativoDeResultadoMensalDTO.ValoresDTO) null : new DemonstrativoDeResultadoMensalDTO.ValoresDTO()
      {
        Valor01 = movimento.ValoresRegimeDeCaixa.Valor01,
        Valor02 = movimento.ValoresRegimeDeCaixa.Valor02,
        Valor03 = movimento.ValoresRegimeDeCaixa.Valor03,
        Valor04 = movimento.ValoresRegimeDeCaixa.Valor04,
        Valor05 = movimento.ValoresRegimeDeCaixa.Valor05,
        Valor06 = movimento.ValoresRegimeDeCaixa.Valor06,
        Valor07 = movimento.ValoresRegimeDeCaixa.Valor07,
        Valor08 = movimento.ValoresRegimeDeCaixa.Valor08,
        Valor09 = movimento.ValoresRegimeDeCaixa.Valor09,
        Valor10 = movimento.ValoresRegimeDeCaixa.Valor10,
        Valor11 = movimento.ValoresRegimeDeCaixa.Valor11,
        Valor12 = movimento.ValoresRegimeDeCaixa.Valor12,
        ValorTotal = movimento.ValoresRegimeDeCaixa.ValorTotal
      };
      return detalheDto;
    }

    /// <summary>
    /// Rows come from the projection view for the filter's scenario, keeping only those with
    /// positive gross revenue. They are also limited to the filter's companies and units and the
    /// storage locations the repository returns, and ordered by item name. Each row puts its whole
    /// amount into Valor12 and ValorTotal, so projected amounts always appear in the last month
    /// column.
    /// </summary>
    private void projetaValoresDosEstoques()
    {
      var idsLocais = repositorio.LocaisDeArmazenagem.ListaIdsDosLocaisPermitidos();
      var receitas = Db.GetTable<ProjecaoDeValorDeEstoqueDBView>().Join(Db.GetTable<LocalDeArmazenagemEntity>(), receita => receita.IdLocal, localDeArmazenagem => localDeArmazenagem.Id, (receita, localDeArmazenagem) => new
      {
        receita = receita,
        localDeArmazenagem = localDeArmazenagem
      }).Where(linha =>
        linha.receita.IdCenario == this.filtro.IdCenario && 
        linha.receita.ReceitaBruta >
        0M && (this.filtro.IdsEmpresas.Contains(linha.receita.IdEmpresa) &&
               linha.receita.IdUnidadeDeNegocio != (int?) null) && (this.filtro.IdsUnidadesDeNegocio.Contains(linha.receita.IdUnidadeDeNegocio.Value) && idsLocais.Contains(linha.receita.IdLocal))).OrderBy(linha => linha.receita.NomeDoItem).Select(linha => linha.receita).ToList();
      if (this.filtro.IdMoeda != 1)
      {
        // The quote is read from the pool that CriaPool filled during value loading, and all four
        // money fields are divided by it and rounded to two places. A rate of zero leaves the
        // projected values as loaded.
        var cotacao = this.repositorio.ValoresDeMoedas.ConsultaValorMaisRecenteUsandoPool();
        if (cotacao.ValorCompra != 0M)
        {
          foreach (ProjecaoDeValorDeEstoqueDBView receita in receitas)
          {
            receita.PrecoBruto = Decimal.Round(receita.PrecoBruto / cotacao.ValorCompra, 2);
            receita.ReceitaBruta = Decimal.Round(receita.ReceitaBruta / cotacao.ValorCompra, 2);
            receita.DescontosDaReceitaBruta = Decimal.Round(receita.DescontosDaReceitaBruta / cotacao.ValorCompra, 2);
            receita.Custo = Decimal.Round(receita.Custo / cotacao.ValorCompra, 2);
          }
        }
      }
      var moeda = this.repositorio.Moedas.ConsultaMoeda(this.filtro.IdMoeda);
      // Each projection block is attached only if its group exists. The block is a Grau 1 row
      // holding Grau 2 item rows, placed at the synthetic and analytic levels, so
      // calculaTotaisDaHierarquia sums them into the group. They carry IdConta 0 and no
      // classification.
      Movimento receitaBruta = this.hierarquia.Movimentos.FirstOrDefault<Movimento>((Func<Movimento, bool>) (m => m.Nome == "RECEITA BRUTA"));
      if (receitaBruta != null)
      {
        Movimento projecaoDeReceitas = new Movimento(0, "      PROJEÇÃO DE RECEITAS A REALIZAR - PRODUTOS EM ESTOQUE", (string) null, 1, (string) null, this.filtro);
        receitaBruta.Movimentos.Add(projecaoDeReceitas);
        foreach (ProjecaoDeValorDeEstoqueDBView receita in receitas)
        {
          string nome = $"            Estoque de {receita.NomeDoItem} {receita.NomeDoLocal} ({receita.QuantidadeAtual:#,##0.##} Kg a {moeda.Simbolo} {receita.PrecoBruto:#,##0.00}/saca)";
          // Both regimes get a new Valores here even when the filter excludes one of them. acumula
          // and carregaDetalhe still look only at the included regimes.
          Movimento movimentoDoEstoque = new Movimento(0, nome, "CREDORA", 2, (string) null, this.filtro)
          {
            ValoresRegimeDeCompetencia = new DemonstrativoDeResultadoMensalReader.Valores()
            {
              Valor12 = receita.ReceitaBruta,
              ValorTotal = receita.ReceitaBruta
            },
            ValoresRegimeDeCaixa = new DemonstrativoDeResultadoMensalReader.Valores()
            {
              Valor12 = receita.ReceitaBruta,
              ValorTotal = receita.ReceitaBruta
            }
          };
          projecaoDeReceitas.Movimentos.Add(movimentoDoEstoque);
        }
      }
      Movimento deducoesDaReceita = this.hierarquia.Movimentos.FirstOrDefault<Movimento>((Func<Movimento, bool>) (m => m.Nome == "DEDUÇÕES DA RECEITA BRUTA"));
      if (deducoesDaReceita != null)
      {
        Movimento projecaoDeDeducoes = new Movimento(0, "      PROJEÇÃO DE DEDUÇÕES DE RECEITAS A REALIZAR - PRODUTOS EM ESTOQUE", (string) null, 1, (string) null, this.filtro);
        deducoesDaReceita.Movimentos.Add(projecaoDeDeducoes);
        foreach (ProjecaoDeValorDeEstoqueDBView receita in receitas)
        {
          // Deduction rows show the discount percentage in their name and carry
          // DescontosDaReceitaBruta as their amount.
          string nome = $"            Estoque de {receita.NomeDoItem} {receita.NomeDoLocal} ({receita.PercentagemDeDesconto:##0.#}%)";
          Movimento movimentoDoEstoque = new Movimento(0, nome, "DEVEDORA", 2, (string) null, this.filtro)
          {
            ValoresRegimeDeCompetencia = new DemonstrativoDeResultadoMensalReader.Valores()
            {
              Valor12 = receita.DescontosDaReceitaBruta,
              ValorTotal = receita.DescontosDaReceitaBruta
            },
            ValoresRegimeDeCaixa = new DemonstrativoDeResultadoMensalReader.Valores()
            {
              Valor12 = receita.DescontosDaReceitaBruta,
              ValorTotal = receita.DescontosDaReceitaBruta
            }
          };
          projecaoDeDeducoes.Movimentos.Add(movimentoDoEstoque);
        }
      }
      Movimento custos = this.hierarquia.Movimentos.FirstOrDefault<Movimento>((Func<Movimento, bool>) (m => m.Nome == "CUSTOS"));
      if (custos == null)
        return;
      Movimento custosDoEstoque = new Movimento(0, "      CUSTOS - PRODUTOS EM ESTOQUE", (string) null, 1, (string) null, this.filtro);
      custos.Movimentos.Add(custosDoEstoque);
      foreach (ProjecaoDeValorDeEstoqueDBView receita in receitas)
      {
        // The cost block row is always added when CUSTOS exists, but item rows are added only when
        // CriterioDeApuracao equals "Custos dos Produtos Vendidos". Otherwise the block stays
        // empty, with zero totals.
        if (!(this.filtro.CriterioDeApuracao != "Custos dos Produtos Vendidos"))
        {
          string nome = $"            Estoque de {receita.NomeDoItem} {receita.NomeDoLocal} ({receita.QuantidadeAtual:#,##0.00} Kg)";
          Movimento movimentoDoEstoque = new Movimento(0, nome, "DEVEDORA", 2, (string) null, this.filtro)
          {
            ValoresRegimeDeCompetencia = new DemonstrativoDeResultadoMensalReader.Valores()
            {
              Valor12 = receita.Custo,
              ValorTotal = receita.Custo
            },
            ValoresRegimeDeCaixa = new DemonstrativoDeResultadoMensalReader.Valores()
            {
              Valor12 = receita.Custo,
              ValorTotal = receita.Custo
            }
          };
          custosDoEstoque.Movimentos.Add(movimentoDoEstoque);
        }
      }
    }

    /// <summary>
    /// Node of the report tree: a group, a synthetic account, an analytic account or a projection
    /// row. Identity fields are fixed at construction, value holders can be replaced (projection
    /// rows do this), and children are appended by the builders.
    /// </summary>
    private class Movimento
    {
      public int IdConta { get; }

      public string Nome { get; }

      public string Natureza { get; }

      public int Grau { get; }

      public string Classificacao { get; }

      public Valores ValoresRegimeDeCompetencia { get; set; }

      public Valores ValoresRegimeDeCaixa { get; set; }

      public List<Movimento> Movimentos { get; }

      /// <summary>
      /// Zero test used by the detail layouts: true when neither regime has a nonzero ValorTotal.
      /// Only the total is checked, so a row whose months offset each other, such as +50 in one
      /// month and -50 in another, counts as zero and is hidden.
      /// </summary>
      public bool IsValoresTotaisZerados
      {
        get { return !isContemValoresRegimeDeCompetencia && !isContemValoresRegimeDeCaixa; }
      }

      private bool isContemValoresRegimeDeCompetencia
      {
        get
        {
          if (this.ValoresRegimeDeCompetencia == null)
            return false;
          return (Decimal)this.ValoresRegimeDeCompetencia.ValorTotal != 0.0M;
        }
      }

      private bool isContemValoresRegimeDeCaixa
      {
        get
        {
          if (this.ValoresRegimeDeCaixa == null)
            return false;
          return (Decimal) this.ValoresRegimeDeCaixa.ValorTotal != 0.0M;
        }
      }

      /// <summary>
      /// Matches only these exact names. Synthetic, analytic and projection rows carry indented
      /// names, so they never match.
      /// </summary>
      public bool IsCpvOuCustos
      {
        get
        {
          var n = Nome;
          return n == "CUSTOS DOS PRODUTOS VENDIDOS" || n == "CUSTOS";
        }
      }

      /// <summary>
      /// Creates zeroed Valores only for the regimes the filter includes and null for the others,
      /// so later steps must check the regime flags before touching them.
      /// </summary>
      public Movimento(
        int id,
        string nome,
        string natureza,
        int grau,
        string classificacao,
        FiltroDoDemonstrativoDeResultadoMensalDTO filtro)
      {
        this.IdConta = id;
        this.Nome = nome;
        this.Natureza = natureza;
        this.Grau = grau;
        this.Classificacao = classificacao;
        this.ValoresRegimeDeCompetencia = !filtro.IsIncluirRegimeDeCompetencia ? (Valores) null : new Valores();
        this.ValoresRegimeDeCaixa = !filtro.IsIncluirRegimeDeCaixa ? (Valores) null : new Valores();
        this.Movimentos = new List<Movimento>();
      }
    }

    /// <summary>
    /// One accounting amount as loaded for a regime. Ano and Mes decide its month column through
    /// aggregation, while DataReferencia decides which currency rate is used.
    /// </summary>
    private class Partida
    {
      public int IdConta { get; set; }

      public string NomeDaConta { get; set; }

      public string ClassificacaoDaConta { get; set; }

      public int CodigoReduzidoDaConta { get; set; }

      public DateTime DataReferencia { get; set; }

      public int Mes { get; set; }

      public int Ano { get; set; }

      public int? IdFatura { get; set; }

      public string GrupoDoDRE { get; set; }

      public string Natureza { get; set; }

      public Decimal Valor { get; set; }

      public string Origem { get; set; }
    }

    /// <summary>
    /// Sum of Partida values for one account and calendar month. In competência it is
    /// credit-positive; in the cash regime it is a plain sum.
    /// </summary>
    private class PartidaAgregada
    {
      public int IdConta { get; set; }

      public int Ano { get; set; }

      public int Mes { get; set; }

      public Decimal Valor { get; set; }
    }

    /// <summary>
    /// Invoice record that atualizaDataDasPartidas looks up by IdFatura to take its contract date.
    /// </summary>
    private class Fatura
    {
      public int IdFatura { get; set; }

      public DateTime DataDoContrato { get; set; }
    }

    /// <summary>
    /// Twelve monthly slots matching the positions built by montaListaDeMeses, plus a total. Slot n
    /// holds the month at index n-1 of that list. Valor01 and Valor12 may also hold amounts from
    /// before or after the window.
    /// </summary>
    public class Valores
    {
      public Decimal Valor01 { get; set; }

      public Decimal Valor02 { get; set; }

      public Decimal Valor03 { get; set; }

      public Decimal Valor04 { get; set; }

      public Decimal Valor05 { get; set; }

      public Decimal Valor06 { get; set; }

      public Decimal Valor07 { get; set; }

      public Decimal Valor08 { get; set; }

      public Decimal Valor09 { get; set; }

      public Decimal Valor10 { get; set; }

      public Decimal Valor11 { get; set; }

      public Decimal Valor12 { get; set; }

      public Decimal ValorTotal { get; set; }
    }
  }
}
