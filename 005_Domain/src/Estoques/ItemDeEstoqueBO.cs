/*
 * Holds one stock item's registration data and the fiscal codes its NF-e lines need. Each setter
 * stores only a real change and then calls OnPropertyChanged. The ids of its unit, taxable unit,
 * stock group and crop each back a cached object. The matching read-only property loads that
 * object through the inherited repository on first read, and the id's setter empties the cache so
 * the next read fetches the new record. The required links (Unidade, GrupoDeEstoque) throw when
 * the record is missing, while the optional ones return null.
 */
using System;
using Domain.ControleAgricola;
using Newtonsoft.Json;

namespace Domain.Estoques
{
    /// <summary>
    /// A stock item (product, input, fuel, packaging...). IdTipo is one of TipoDeEstoqueVO; IdUnidade
    /// is the unit its stock is kept in, IdUnidadeTributavel the taxable unit of the NF-e when it differs.
    /// </summary>
    public class ItemDeEstoqueBO : BasicBO
    {
        /// <summary>
        /// Backing fields of the plain properties; the string setters compare ordinally, so a
        /// change of letter case alone counts as a change and is notified.
        /// </summary>
        private string nome;
        private bool ativo;
        private int idTipo;
        private int idUnidade;
        /// <summary>
        /// Null means the item has no separate taxable unit, and UnidadeDeMedidaTributavel then
        /// returns null without querying the repository.
        /// </summary>
        private int? idUnidadeTributavel;
        private int idGrupoDeEstoque;
        private int? idCultura;
        private string referencia;
        private string referenciaAlternativa;
        private string aplicacao;
        private string codigoNcm;
        private string codigoExcecaoIpi;
        private string gTIN;
        private string cest;
        private string origemMercadoria;
        private string codigoAnp;
        private string nomeAnp;
        /// <summary>
        /// Caches of the composed objects below, filled on the first read of the matching property
        /// and set back to null by the setter of its id; null here only means nothing is cached
        /// yet.
        /// </summary>
        private UnidadeDeMedidaBO unidade;
        private UnidadeDeMedidaBO unidadeDeMedidaTributavel;
        private GrupoDeEstoqueBO grupoDeEstoque;
        private CulturaBO cultura;

        public string Nome
        {
            get => nome;
            set
            {
                // Ordinal comparison: "Milho" to "MILHO" is a change and notifies, setting the
                // same text again does nothing, and null to null counts as equal.
                if (string.Equals(nome, value, StringComparison.Ordinal))
                {
                    return;
                }
                nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }

        public bool Ativo
        {
            get => ativo;
            set
            {
                if (ativo == value)
                {
                    return;
                }
                ativo = value;
                OnPropertyChanged(nameof(Ativo));
            }
        }

        public int IdTipo
        {
            get => idTipo;
            set
            {
                if (idTipo == value)
                {
                    return;
                }
                idTipo = value;
                OnPropertyChanged(nameof(IdTipo));
            }
        }

        public int IdUnidade
        {
            get => idUnidade;
            set
            {
                // Equal ids return early, so the cached unit survives a repeated assignment of the
                // same id.
                if (idUnidade == value)
                {
                    return;
                }
                idUnidade = value;
                OnPropertyChanged(nameof(IdUnidade));
                // Dropping the cached unit makes the next Unidade read query the new id: with unit
                // 5 read and cached, setting 7 here makes the next read fetch unit 7 instead of
                // returning unit 5.
                unidade = null;
            }
        }

        public int? IdUnidadeTributavel
        {
            get => idUnidadeTributavel;
            set
            {
                // Nullable.Equals treats null and null as equal and null against a value as
                // different, so clearing the id from 3 to null notifies and drops the cached
                // taxable unit.
                if (Nullable.Equals(idUnidadeTributavel, value))
                {
                    return;
                }
                idUnidadeTributavel = value;
                OnPropertyChanged(nameof(IdUnidadeTributavel));
                unidadeDeMedidaTributavel = null;
            }
        }

        public int IdGrupoDeEstoque
        {
            get => idGrupoDeEstoque;
            set
            {
                if (idGrupoDeEstoque == value)
                {
                    return;
                }
                idGrupoDeEstoque = value;
                OnPropertyChanged(nameof(IdGrupoDeEstoque));
                // Drops the cached group, so GrupoDeEstoque reloads it for the new id, together
                // with that group's own lazily read cost account.
                grupoDeEstoque = null;
            }
        }

        public int? IdCultura
        {
            get => idCultura;
            set
            {
                if (Nullable.Equals(idCultura, value))
                {
                    return;
                }
                idCultura = value;
                OnPropertyChanged(nameof(IdCultura));
                // Same cache drop for the crop; a null id makes Cultura return null without a
                // query.
                cultura = null;
            }
        }

        public string Referencia
        {
            get => referencia;
            set
            {
                if (string.Equals(referencia, value, StringComparison.Ordinal))
                {
                    return;
                }
                referencia = value;
                OnPropertyChanged(nameof(Referencia));
            }
        }

        public string ReferenciaAlternativa
        {
            get => referenciaAlternativa;
            set
            {
                if (string.Equals(referenciaAlternativa, value, StringComparison.Ordinal))
                {
                    return;
                }
                referenciaAlternativa = value;
                OnPropertyChanged(nameof(ReferenciaAlternativa));
            }
        }

        public string Aplicacao
        {
            get => aplicacao;
            set
            {
                if (string.Equals(aplicacao, value, StringComparison.Ordinal))
                {
                    return;
                }
                aplicacao = value;
                OnPropertyChanged(nameof(Aplicacao));
            }
        }

        public string CodigoNcm
        {
            get => codigoNcm;
            set
            {
                if (string.Equals(codigoNcm, value, StringComparison.Ordinal))
                {
                    return;
                }
                codigoNcm = value;
                OnPropertyChanged(nameof(CodigoNcm));
            }
        }

        public string CodigoExcecaoIpi
        {
            get => codigoExcecaoIpi;
            set
            {
                if (string.Equals(codigoExcecaoIpi, value, StringComparison.Ordinal))
                {
                    return;
                }
                codigoExcecaoIpi = value;
                OnPropertyChanged(nameof(CodigoExcecaoIpi));
            }
        }

        public string GTIN
        {
            get => gTIN;
            set
            {
                if (string.Equals(gTIN, value, StringComparison.Ordinal))
                {
                    return;
                }
                gTIN = value;
                OnPropertyChanged(nameof(GTIN));
            }
        }

        public string Cest
        {
            get => cest;
            set
            {
                if (string.Equals(cest, value, StringComparison.Ordinal))
                {
                    return;
                }
                cest = value;
                OnPropertyChanged(nameof(Cest));
            }
        }

        public string OrigemMercadoria
        {
            get => origemMercadoria;
            set
            {
                if (string.Equals(origemMercadoria, value, StringComparison.Ordinal))
                {
                    return;
                }
                origemMercadoria = value;
                OnPropertyChanged(nameof(OrigemMercadoria));
            }
        }

        /// <summary>
        /// Drives InfoCombustivel: a null, empty or blank code makes it return null, whatever
        /// NomeAnp and AliquotaIcmsAdRem hold.
        /// </summary>
        public string CodigoAnp
        {
            get => codigoAnp;
            set
            {
                if (string.Equals(codigoAnp, value, StringComparison.Ordinal))
                {
                    return;
                }
                codigoAnp = value;
                OnPropertyChanged(nameof(CodigoAnp));
            }
        }

        public string NomeAnp
        {
            get => nomeAnp;
            set
            {
                if (string.Equals(nomeAnp, value, StringComparison.Ordinal))
                {
                    return;
                }
                nomeAnp = value;
                OnPropertyChanged(nameof(NomeAnp));
            }
        }
        /// <summary>
        /// The ANP (fuel agency) product of a fuel, or null when the item has no ANP code.
        /// </summary>
        [JsonIgnore]
        public InformacoesDeCombustivel InfoCombustivel => string.IsNullOrWhiteSpace(codigoAnp) ? null : new InformacoesDeCombustivel { CodigoAnp = codigoAnp, NomeAnp = nomeAnp, AliquotaIcmsAdRem = AliquotaIcmsAdRem };

        /// <summary>
        /// The fuel's ad rem ICMS rate (per unit), for the single-phase ICMS of the NF-e.
        /// </summary>
        public decimal? AliquotaIcmsAdRem { get; set; }

        /// <summary>
        /// Carrier of the fuel data read through InfoCombustivel, which builds a new instance on
        /// each read, so values set on it are not written back to the item.
        /// </summary>
        public class InformacoesDeCombustivel
        {
            public string CodigoAnp { get; set; }
            public string NomeAnp { get; set; }
            public decimal? AliquotaIcmsAdRem { get; set; }
        }

        #region Objetos Compostos

        /// <summary>
        /// The unit the stock of the item is kept in; loaded on first read and cached until
        /// IdUnidade changes. Throws when the unit is not found.
        /// </summary>
        [JsonIgnore]
        public UnidadeDeMedidaBO Unidade
        {
            get
            {
                // Only a non-null cache short-circuits; since a missing unit throws instead of
                // being cached, each read either returns a loaded unit or queries again.
                if (unidade != null)
                {
                    return unidade;
                }
                // Queries whatever idUnidade holds, including the default 0 when IdUnidade was
                // never set.
                unidade = repositorio.UnidadesDeMedida.ConsultaUnidade(idUnidade);
                if (unidade == null)
                {
                    throw new Exception($"Unidade de medida {idUnidade} não encontrada!");
                }
                return unidade;
            }
        }

        /// <summary>
        /// The taxable unit of the NF-e, or null when the item has none.
        /// </summary>
        [JsonIgnore]
        public UnidadeDeMedidaBO UnidadeDeMedidaTributavel
        {
            get
            {
                // Returns the cache when filled, and returns null with no query when there is no
                // taxable unit id.
                if (unidadeDeMedidaTributavel != null || idUnidadeTributavel == null)
                {
                    return unidadeDeMedidaTributavel;
                }
                // Unlike Unidade, a missing unit is not an error: null is returned, and since null
                // is not cached, the next read asks the repository again.
                unidadeDeMedidaTributavel = repositorio.UnidadesDeMedida.ConsultaUnidade(idUnidadeTributavel.Value);
                return unidadeDeMedidaTributavel;
            }
        }

        /// <summary>
        /// Loaded on first read and cached until IdGrupoDeEstoque changes. Throws when the group is
        /// not found.
        /// </summary>
        [JsonIgnore]
        public GrupoDeEstoqueBO GrupoDeEstoque
        {
            get
            {
                if (grupoDeEstoque != null)
                {
                    return grupoDeEstoque;
                }
                grupoDeEstoque = repositorio.GruposDeEstoque.Consulta(idGrupoDeEstoque);
                if (grupoDeEstoque == null)
                {
                    throw new Exception($"Grupo de estoque {idGrupoDeEstoque} não encontrado!");
                }
                // The loaded group gets this item's repository, so its own lazy ContaCustoDespesa
                // read can query the cost account; the group stays cached with that repository
                // set.
                grupoDeEstoque.Repositorio = repositorio;
                return grupoDeEstoque;
            }
        }

        /// <summary>
        /// The crop of an agricultural product, or null when the item has none.
        /// </summary>
        [JsonIgnore]
        public CulturaBO Cultura
        {
            get
            {
                if (cultura != null || idCultura == null)
                {
                    return cultura;
                }
                // A crop the repository does not find comes back as null, and each later read
                // repeats the query, since null is not cached.
                cultura = repositorio.Culturas.Consulta(idCultura.Value);
                return cultura;
            }
        }

        #endregion
    }
}
