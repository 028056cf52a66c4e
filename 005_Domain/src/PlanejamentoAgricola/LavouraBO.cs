/*
 * Holds one LavouraBO as a change-tracked business object. Each setter stores a value only when it
 * differs and reports it through LogPropertyChanged, along with the derived properties that read
 * it, and a changed foreign key drops the cached related object. The farm, talhão, culture,
 * variety, cost centre, agricultural year and company are loaded lazily through the inherited
 * repositorio on first read and cached, and each is given that same repository. Atualiza copies
 * the editable values from a DTO through these setters and then fills in the linked cost centre
 * from the loaded relations. Every lookup it touches must therefore succeed.
 */
using BRANELOREnvironment;
using static DataTransfer.DTO.EditaLavouraDTO;
using Domain.ContabilidadeGerencial;
using Domain.ControleAgricola;
using System;


namespace Domain.PlanejamentoAgricola
{
    public class LavouraBO : BasicBO
    {
        /// <summary>
        /// Foreign key values. Each setter below clears the matching cached object when its id
        /// changes, so the next read reloads it.
        /// </summary>
        private int idFazenda;
        private int idTalhao;
        private int idCultura;
        private int? idVariedade;
        private int idCentroDeCusto;
        private int idAnoAgricola;
        private int idEmpresa;

        /// <summary>
        /// Lazy caches, null until the first read and again after the matching id changes.
        /// </summary>
        private FazendaBO fazenda;
        private TalhaoBO talhao;
        private CulturaBO cultura;
        private VariedadeBO variedade;
        private CentroDeCustoBO centroDeCusto;
        private AnoAgricolaBO anoAgricola;
        private EmpresaBO empresa;

        /// <summary>
        /// Obtêm/Define Ano agrícola desta Lavoura. 
        /// </summary>
        public int IdAnoAgricola
        {
            get
            {
                return idAnoAgricola;
            }
            set
            {
                // AnoAgricola is reported as well because its getter depends on this id. Clearing
                // the cache makes the next read query the new year.
                if (idAnoAgricola != value)
                {
                    idAnoAgricola = value;

                    LogPropertyChanged(LavouraBO.Mapping.AnoAgricola);
                    LogPropertyChanged(LavouraBO.Mapping.IdAnoAgricola);

                    anoAgricola = null;
                }
            }
        }

        private string safra;

        /// <summary>
        /// Obtêm/Define Safra desta Lavoura. 
        /// </summary>
        public string Safra
        {
            get
            {
                return safra;
            }
            set
            {
                // The comparison is ordinal, so a change of letter case alone is stored and
                // logged.
                if (!string.Equals(safra, value, StringComparison.Ordinal))
                {
                    safra = value;

                    LogPropertyChanged(LavouraBO.Mapping.Safra);
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Identificador da fazenda desta Lavoura. 
        /// </summary>
        public int IdFazenda
        {
            get
            {
                return idFazenda;
            }
            set
            {
                if (idFazenda != value)
                {
                    idFazenda = value;

                    // Descricao is not reported here because it reads the farm through Talhao, not
                    // through this id.
                    LogPropertyChanged(LavouraBO.Mapping.Fazenda);
                    LogPropertyChanged(LavouraBO.Mapping.IdFazenda);

                    fazenda = null;
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Identificador do talhão desta Lavoura. 
        /// </summary>
        public int IdTalhao
        {
            get
            {
                return idTalhao;
            }
            set
            {
                if (idTalhao != value)
                {
                    idTalhao = value;

                    // Descricao is reported because its text is built from the talhão's code, name
                    // and farm.
                    LogPropertyChanged(LavouraBO.Mapping.Talhao);
                    LogPropertyChanged(LavouraBO.Mapping.Descricao);
                    LogPropertyChanged(LavouraBO.Mapping.IdTalhao);

                    talhao = null;
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Identificador do centro de custo desta Lavoura. 
        /// </summary>
        public int IdCentroDeCusto
        {
            get
            {
                return idCentroDeCusto;
            }
            set
            {
                if (idCentroDeCusto != value)
                {
                    idCentroDeCusto = value;

                    // Clearing the cache makes the next read of CentroDeCusto look up the new id.
                    LogPropertyChanged(LavouraBO.Mapping.CentroDeCusto);
                    LogPropertyChanged(LavouraBO.Mapping.IdCentroDeCusto);

                    centroDeCusto = null;
                }
            }
        }

        private decimal area;

        /// <summary>
        /// Obtêm/Define Area desta Lavoura. 
        /// </summary>
        public decimal Area
        {
            get
            {
                return area;
            }
            set
            {
                // decimal.Equals compares numeric value, so 10.0 and 10.00 count as equal and
                // nothing is logged.
                if (!decimal.Equals(area, value))
                {
                    area = value;

                    // ProducaoEstimada and Descricao both read Area, so they are reported together
                    // with it.
                    LogPropertyChanged(LavouraBO.Mapping.ProducaoEstimada);
                    LogPropertyChanged(LavouraBO.Mapping.Descricao);
                    LogPropertyChanged(LavouraBO.Mapping.Area);
                }
            }
        }

        private int ordemDePlantio;

        /// <summary>
        /// Obtêm/Define Ordem De plantio desta Lavoura. 
        /// </summary>
        public int OrdemDePlantio
        {
            get
            {
                return ordemDePlantio;
            }
            set
            {
                if (ordemDePlantio != value)
                {
                    ordemDePlantio = value;

                    LogPropertyChanged(LavouraBO.Mapping.OrdemDePlantio);
                }
            }
        }

        private string tipoDeCultura;

        /// <summary>
        /// Obtêm/Define Tipo De cultura desta Lavoura. 
        /// </summary>
        public string TipoDeCultura
        {
            get
            {
                return tipoDeCultura;
            }
            set
            {
                if (!string.Equals(tipoDeCultura, value, StringComparison.Ordinal))
                {
                    tipoDeCultura = value;

                    LogPropertyChanged(LavouraBO.Mapping.TipoDeCultura);
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Código da cultura do plantio realizado no talhão desta Lavoura. 
        /// </summary>
        public int IdCultura
        {
            get
            {
                return idCultura;
            }
            set
            {
                if (idCultura != value)
                {
                    idCultura = value;

                    // Descricao and NomeDaCulturaEVariedade both print the culture name, so they
                    // are flagged along with it.
                    LogPropertyChanged(LavouraBO.Mapping.Cultura);
                    LogPropertyChanged(LavouraBO.Mapping.Descricao);
                    LogPropertyChanged(LavouraBO.Mapping.NomeDaCulturaEVariedade);
                    LogPropertyChanged(LavouraBO.Mapping.IdCultura);

                    cultura = null;
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Código da variedade da cultura do plantio realizado no talhão desta Lavoura. 
        /// </summary>
        public int? IdVariedade
        {
            get
            {
                return idVariedade;
            }
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against a value as
                // different, so switching between no variety and a variety is logged.
                if (!Nullable.Equals(idVariedade, value))
                {
                    idVariedade = value;

                    LogPropertyChanged(LavouraBO.Mapping.NomeDaCulturaEVariedade);
                    LogPropertyChanged(LavouraBO.Mapping.Variedade);
                    // Descricao prints the variety name when one exists, so it changes with this
                    // id.
                    LogPropertyChanged(LavouraBO.Mapping.Descricao);
                    LogPropertyChanged(LavouraBO.Mapping.IdVariedade);

                    variedade = null;
                }
            }
        }

        private int populacao;

        /// <summary>
        /// Obtêm/Define Populacao desta Lavoura. 
        /// </summary>
        public int Populacao
        {
            get
            {
                return populacao;
            }
            set
            {
                if (populacao != value)
                {
                    populacao = value;

                    LogPropertyChanged(LavouraBO.Mapping.Populacao);
                }
            }
        }

        private int pms;

        /// <summary>
        /// Obtêm/Define Pms desta Lavoura. 
        /// </summary>
        public int Pms
        {
            get
            {
                return pms;
            }
            set
            {
                if (pms != value)
                {
                    pms = value;

                    LogPropertyChanged(LavouraBO.Mapping.Pms);
                }
            }
        }

        private int? germinacao;

        /// <summary>
        /// Obtêm/Define Germinacao desta Lavoura. 
        /// </summary>
        public int? Germinacao
        {
            get
            {
                return germinacao;
            }
            set
            {
                if (!Nullable.Equals(germinacao, value))
                {
                    germinacao = value;

                    LogPropertyChanged(LavouraBO.Mapping.Germinacao);
                }
            }
        }

        private decimal coeficienteDeAjuste;

        /// <summary>
        /// Obtêm/Define Coeficiente De ajuste desta Lavoura. 
        /// </summary>
        public decimal CoeficienteDeAjuste
        {
            get
            {
                return coeficienteDeAjuste;
            }
            set
            {
                if (!decimal.Equals(coeficienteDeAjuste, value))
                {
                    coeficienteDeAjuste = value;

                    LogPropertyChanged(LavouraBO.Mapping.CoeficienteDeAjuste);
                }
            }
        }

        private decimal quantidadeUnitariaDeSementes;

        /// <summary>
        /// Obtêm/Define Quantidade de Sementes por hectare desta Lavoura. 
        /// </summary>
        public decimal QuantidadeUnitariaDeSementes
        {
            get
            {
                return quantidadeUnitariaDeSementes;
            }
            set
            {
                if (!decimal.Equals(quantidadeUnitariaDeSementes, value))
                {
                    quantidadeUnitariaDeSementes = value;

                    LogPropertyChanged(LavouraBO.Mapping.QuantidadeUnitariaDeSementes);
                }
            }
        }

        private decimal quantidadeTotalDeSementes;

        /// <summary>
        /// Obtêm/Define Quantidade total de Sementes desta Lavoura. 
        /// </summary>
        public decimal QuantidadeTotalDeSementes
        {
            get
            {
                return quantidadeTotalDeSementes;
            }
            set
            {
                if (!decimal.Equals(quantidadeTotalDeSementes, value))
                {
                    quantidadeTotalDeSementes = value;

                    LogPropertyChanged(LavouraBO.Mapping.QuantidadeTotalDeSementes);
                }
            }
        }

        private decimal produtividade;

        /// <summary>
        /// Obtêm/Define Produtividade esperada (sacas por hectares) desta Lavoura. 
        /// </summary>
        public decimal Produtividade
        {
            get
            {
                return produtividade;
            }
            set
            {
                if (!decimal.Equals(produtividade, value))
                {
                    produtividade = value;

                    // ProducaoEstimada is Area times this value, so it is reported with it.
                    LogPropertyChanged(LavouraBO.Mapping.ProducaoEstimada);
                    LogPropertyChanged(LavouraBO.Mapping.Produtividade);
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Identificador da Empresa desta Lavoura. 
        /// </summary>
        public int IdEmpresa
        {
            get
            {
                return idEmpresa;
            }
            set
            {
                if (idEmpresa != value)
                {
                    idEmpresa = value;

                    LogPropertyChanged(LavouraBO.Mapping.Empresa);
                    LogPropertyChanged(LavouraBO.Mapping.IdEmpresa);

                    // Clearing the cache makes the Empresa getter query again on its next read.
                    empresa = null;
                }
            }
        }

        private bool situacao;

        /// <summary>
        /// Obtêm/Define Situação (True = Ativo; False = Inativo) desta Lavoura. 
        /// </summary>
        public bool Situacao
        {
            get
            {
                return situacao;
            }
            set
            {
                if (situacao != value)
                {
                    situacao = value;

                    LogPropertyChanged(LavouraBO.Mapping.Situacao);
                }
            }
        }

        private decimal percentagemColhida;

        /// <summary>
        /// Obtêm/Define Percentagem já colhida desta Lavoura. 
        /// </summary>
        public decimal PercentagemColhida
        {
            get
            {
                return percentagemColhida;
            }
            set
            {
                if (!decimal.Equals(percentagemColhida, value))
                {
                    percentagemColhida = value;

                    LogPropertyChanged(LavouraBO.Mapping.PercentagemColhida);
                }
            }
        }

        private DateTime? dataDePlantioInicial;

        /// <summary>
        /// Obtêm/Define Data inicial de plantio desta Lavoura. 
        /// </summary>
        public DateTime? DataDePlantioInicial
        {
            get
            {
                return dataDePlantioInicial;
            }
            set
            {
                // DateTime comparison includes the time of day, so the same date at another hour
                // counts as a change.
                if (!Nullable.Equals(dataDePlantioInicial, value))
                {
                    dataDePlantioInicial = value;

                    LogPropertyChanged(LavouraBO.Mapping.DataDePlantioInicial);
                }
            }
        }

        private DateTime? dataDePlantioFinal;

        /// <summary>
        /// Obtêm/Define  Data de termino de plantio desta Lavoura. 
        /// </summary>
        public DateTime? DataDePlantioFinal
        {
            get
            {
                return dataDePlantioFinal;
            }
            set
            {
                if (!Nullable.Equals(dataDePlantioFinal, value))
                {
                    dataDePlantioFinal = value;

                    LogPropertyChanged(LavouraBO.Mapping.DataDePlantioFinal);
                }
            }
        }

        private DateTime? dataMedia;

        /// <summary>
        /// Obtêm/Define Data Média desta Lavoura. 
        /// </summary>
        public DateTime? DataMedia
        {
            get
            {
                return dataMedia;
            }
            set
            {
                if (!Nullable.Equals(dataMedia, value))
                {
                    dataMedia = value;

                    LogPropertyChanged(LavouraBO.Mapping.DataMedia);
                }
            }
        }

        /// <summary>
        /// Obtêm Producao esperada (sacas) desta Lavoura. 
        /// </summary>
        public decimal ProducaoEstimada
        {
            get
            {
                // Computed on each read, never stored. Example: 12.5 ha at 4.01 gives 50.125,
                // which rounds away from zero to 50.13 rather than to the even 50.12.
                return decimal.Round(this.Area * this.Produtividade, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Obtêm Descrição para exibição desta Lavoura. 
        /// </summary>
        public string Descricao
        {
            get
            {
                // The farm is read through Talhao, so the first call loads both the talhão and its
                // farm. Every occurrence of FAZENDA, FAZ. and "FAZ " is removed from the
                // upper-cased name before trimming, so "Fazenda Boa Vista" becomes "BOA VISTA".
                string antigaFazendaUpper = string.IsNullOrEmpty(this.Talhao.Fazenda.Nome) ? string.Empty : this.Talhao.Fazenda.Nome.Trim().ToUpper();
                if (!string.IsNullOrEmpty(antigaFazendaUpper))
                {
                    antigaFazendaUpper = antigaFazendaUpper.Replace("FAZENDA", string.Empty);
                    antigaFazendaUpper = antigaFazendaUpper.Replace("FAZ.", string.Empty);
                    antigaFazendaUpper = antigaFazendaUpper.Replace("FAZ ", string.Empty);
                    antigaFazendaUpper = antigaFazendaUpper.Trim();
                }

                // The talhão name loses its code and every hyphen. For example, code "T1" with
                // name "T1 - Norte" leaves "NORTE", and the two are joined as "T1 NORTE". A name
                // emptied this way leaves just the code.
                string codigoUpper = string.IsNullOrEmpty(this.Talhao.Codigo) ? string.Empty : this.Talhao.Codigo.Trim().ToUpper();
                string nomeUpper = string.IsNullOrEmpty(this.Talhao.Nome) ? string.Empty : this.Talhao.Nome.Trim().ToUpper();
                if (!string.IsNullOrEmpty(nomeUpper))
                {
                    nomeUpper = string.IsNullOrEmpty(codigoUpper) ? nomeUpper : nomeUpper.Replace(codigoUpper, string.Empty);
                    nomeUpper = nomeUpper.Replace("-", string.Empty);
                    nomeUpper = nomeUpper.Trim();
                }

                string internoNomeCodigoTalhao = string.IsNullOrEmpty(nomeUpper) ? codigoUpper : codigoUpper + " " + nomeUpper;

                // This check runs only after the talhão and farm have been loaded, so those
                // lookups and their exceptions still happen when the area is zero.
                if (this.Area == decimal.Zero)
                {
                    return string.Empty;
                }

                // Example: farm "BOA VISTA", talhão "T1 NORTE", culture Soja, no variety and area
                // 12.5 give "BOA VISTA - T1 NORTE - Soja  - 12,5 ha". Any dot in the area text
                // becomes a comma, and the culture and variety names keep their own case.
                return antigaFazendaUpper + " - " + internoNomeCodigoTalhao + " - " + Cultura.Nome + " " + (this.Variedade == null ? string.Empty : this.Variedade.Nome) + " - " + (this.Area.ToString() + " ha").Replace(".", ",");
            }
        }

        /// <summary>
        /// Obtêm Nome da Cultura e Variedade desta Lavoura. 
        /// </summary>
        public string NomeDaCulturaEVariedade
        {
            get
            {
                // The branch is chosen by the id rather than the cache, so a set IdVariedade
                // forces the Variedade lookup, which throws if the variety is not found.
                if (this.IdVariedade.HasValue)
                {
                    return this.Cultura.Nome + " " + this.Variedade.Nome;
                }

                return this.Cultura.Nome;
            }
        }

        /// <summary>
        /// Obtêm/Define Fazenda desta LavouraBO. 
        /// </summary>
        public FazendaBO Fazenda
        {
            get
            {
                if (this.fazenda != null)
                {
                    return this.fazenda;
                }

                // Any failure here becomes a plain Exception with a fixed message and no inner
                // exception. This includes a null lookup result, which makes the Repositorio
                // assignment throw.
                try
                {
                    this.fazenda = this.repositorio.Fazendas.ConsultaFazenda(this.idFazenda);
                    // Passing on this object's repository lets the farm's own lazy properties
                    // query the same one.
                    this.fazenda.Repositorio = this.repositorio;

                    return this.fazenda;
                }
                catch (Exception)
                {
                    throw new Exception("Fazenda não encontrada!");
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Talhão desta LavouraBO. 
        /// </summary>
        public TalhaoBO Talhao
        {
            get
            {
                if (this.talhao != null)
                {
                    return this.talhao;
                }

                try
                {
                    this.talhao = this.repositorio.Talhoes.ConsultaTalhao(this.IdTalhao);
                    this.talhao.Repositorio = this.repositorio;

                    return this.talhao;
                }
                catch (Exception)
                {
                    throw new Exception("Talhao não encontrado!");
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Cultura desta LavouraBO. 
        /// </summary>
        public CulturaBO Cultura
        {
            get
            {
                if (this.cultura != null)
                {
                    return this.cultura;
                }

                try
                {
                    this.cultura = this.repositorio.Culturas.Consulta(this.IdCultura);
                    this.cultura.Repositorio = this.repositorio;

                    return this.cultura;
                }
                catch (Exception)
                {
                    throw new Exception("Cultura não encontrada!");
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Variedade desta LavouraBO. 
        /// </summary>
        public VariedadeBO Variedade
        {
            get
            {
                if (this.variedade != null)
                {
                    return this.variedade;
                }

                // With no variety id, null is returned without a query and nothing is cached.
                if (!this.IdVariedade.HasValue)
                {
                    return null;
                }

                try
                {
                    // This line is reached only when IdVariedade has a value, so .Value cannot
                    // throw here.
                    this.variedade = this.repositorio.Variedades.ConsultaVariedade(this.IdVariedade.Value);
                    this.variedade.Repositorio = this.repositorio;

                    return this.variedade;
                }
                catch (Exception)
                {
                    throw new Exception("Variedade não encontrada!");
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Centro De custo desta LavouraBO. 
        /// </summary>
        public CentroDeCustoBO CentroDeCusto
        {
            get
            {
                if (this.centroDeCusto != null)
                {
                    return this.centroDeCusto;
                }

                // Unlike the farm, talhão, culture and variety getters, this one detects a missing
                // record with a null check and puts the id in the message.
                this.centroDeCusto = this.repositorio.CentrosDeCustos.Consulta(this.IdCentroDeCusto);

                if (this.centroDeCusto == null)
                {
                    throw new Exception(string.Format("Centro de custo {0} não encontrado!", this.idCentroDeCusto));
                }

                this.centroDeCusto.Repositorio = this.repositorio;

                return this.centroDeCusto;
            }
        }

        /// <summary>
        /// Obtêm/Define Ano agrícola desta LavouraBO. 
        /// </summary>
        public AnoAgricolaBO AnoAgricola
        {
            get
            {
                if (this.anoAgricola != null)
                {
                    return this.anoAgricola;
                }

                // A null result throws with the year id in the message. A loaded year stays cached
                // until IdAnoAgricola changes.
                this.anoAgricola = this.repositorio.AnosAgricolas.ConsultaAno(this.idAnoAgricola);

                if (this.anoAgricola == null)
                {
                    throw new Exception(string.Format("Ano agrícola {0} não encontrado!", this.idAnoAgricola));
                }

                this.anoAgricola.Repositorio = this.repositorio;

                return this.anoAgricola;
            }
        }

        /// <summary>
        /// Obtêm/Define Empresa desta LavouraBO. 
        /// </summary>
        public EmpresaBO Empresa
        {
            get
            {
                if (this.empresa != null)
                {
                    return this.empresa;
                }

                this.empresa = this.repositorio.Empresas.ConsultaEmpresa(this.idEmpresa);

                if (this.empresa == null)
                {
                    throw new Exception(string.Format("Empresa {0} não encontrada!", this.idEmpresa));
                }

                // A company that already carries a repository keeps it; only a missing one is
                // filled from this object.
                this.empresa.Repositorio = this.empresa.Repositorio ?? this.repositorio;

                return this.empresa;
            }
        }

        /// <summary>
        /// Atualiza as informações(Relativas aos atributos editaveis pelo usuario no front).
        /// </summary>
        /// <param name="lavouraDTO">Informações para atualização.</param>
        public void Atualiza(LavouraDTO lavouraDTO)
        {
            // Each setter logs only real changes. The derived Descricao and ProducaoEstimada are
            // flagged, not computed, while these assignments run.
            this.Area = lavouraDTO.Area;
            this.DataDePlantioFinal = lavouraDTO.DataDePlantioFinal;
            this.DataDePlantioInicial = lavouraDTO.DataDePlantioInicial;
            this.DataMedia = lavouraDTO.DataMedia;
            this.Germinacao = lavouraDTO.Germinacao;
            // Goes through the setter, so a changed id is logged and any cached AnoAgricola is
            // dropped.
            this.IdAnoAgricola = lavouraDTO.IdAnoAgricola;
            this.IdCultura = lavouraDTO.IdCultura;
            this.IdEmpresa = lavouraDTO.IdEmpresa;
            this.IdFazenda = lavouraDTO.IdFazenda;
            this.IdTalhao = lavouraDTO.IdTalhao;
            // A DTO variety of 0 is stored as null, so Variedade then returns null and no lookup
            // is made.
            this.IdVariedade = lavouraDTO.IdVariedade == 0 ? default(int?) : lavouraDTO.IdVariedade;
            this.OrdemDePlantio = lavouraDTO.Ordem;
            this.PercentagemColhida = lavouraDTO.PercentagemColhida;
            this.Pms = lavouraDTO.Pms;
            this.Populacao = lavouraDTO.Populacao;
            this.Produtividade = lavouraDTO.Produtividade;
            this.QuantidadeTotalDeSementes = lavouraDTO.SementesTotal;
            this.QuantidadeUnitariaDeSementes = lavouraDTO.Sementes;
            this.Safra = lavouraDTO.Safra;
            this.Situacao = lavouraDTO.Situacao;
            this.TipoDeCultura = lavouraDTO.TipoDeCultura;

            // When IdLavoura is 0, a new cost centre goes straight into the cache and the lookup
            // by IdCentroDeCusto is skipped. For any other id, the getter loads the existing
            // centre and throws if it is missing.
            if (lavouraDTO.IdLavoura == 0)
            {
                this.centroDeCusto = new CentroDeCustoBO { Repositorio = this.repositorio };
            }

            // The lines below read CentroDeCusto repeatedly; after the first load each read is
            // served from the cache.
            this.CentroDeCusto.Ativo = this.Situacao;

            this.CentroDeCusto.Capacidade = this.Area;

            // This needs the farm lookup to succeed. If it throws, the setters above have already
            // changed this object.
            this.CentroDeCusto.IdUnidade = this.Fazenda.IdUnidadeDeNegocio;

            // The unit of measure id comes from the system parameter with this key.
            this.CentroDeCusto.IdUnidadeDeMedida = this.repositorio.ParametrosDeSistema.ValorDeParametroAsInt("ID_UNIDADE_DE_MEDIDA_DE_LAVOURA");

            // The name joins the year's formatted text, the talhão label, the culture and variety,
            // and the area followed by the area-unit parameter. The area format adds group
            // separators and keeps at most two decimals, so 1234.5 prints as "1,234.5" under en-US
            // formatting and 12 as "12".
            this.CentroDeCusto.Nome = string.Format("{0} - {1} - {2} - {3:#,##0.##} {4}", this.AnoAgricola.AnoFormatado, this.Talhao.CodigoENome, this.NomeDaCulturaEVariedade, this.Area, this.repositorio.ParametrosDeSistema.ValorDeParametro("UNIDADE_DE_AREA"));

            this.CentroDeCusto.Tipo = "Produtivo";
        }
    }
}
