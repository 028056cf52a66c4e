/*
 * Holds one stock movement: the item, location and optional lot it touches, along with its
 * direction, amounts, cost and source. Each setter returns early when the value is unchanged and
 * otherwise raises change notifications. The id setters for item, location and lot also drop the
 * cached related object, so the next read of ItemDeEstoque, LocalDeArmazenagem or Lote fetches it
 * again by the new id. Those three are loaded lazily from the repository, throw when the id has no
 * match, and are left out of JSON. Atualiza fills the whole movement from a stock adjustment and
 * checks that the chosen lot belongs to the item. OrigemChanged copies a source object's Id into
 * IdOrigem.
 */
using System;
using System.ComponentModel;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;
using Domain.Pecuaria;
using Newtonsoft.Json;

namespace Domain.Estoques
{
    public class MovimentoDeEstoqueBO : BasicBO
    {
        #region Atributos de Composição

        /// <summary>
        /// The id fields decide which records are meant; the object fields below are caches filled
        /// on first read and cleared when the matching id changes.
        /// </summary>
        private int idItem;
        private int idLocal;
        private int? idLote;
        private ItemDeEstoqueBO itemDeEstoque;
        private LocalDeArmazenagemBO localDeArmazenagem;
        private LoteDeEstoqueBO lote;
        /// <summary>
        /// Unlike the other related objects, this one is only set from outside and is never fetched
        /// here.
        /// </summary>
        private LocalDePecuariaBO localDePecuaria;
        #endregion

        #region Atributos de Classe

        private int idUsuario;
        private DateTime dataReferencia;
        /// <summary>
        /// Atualiza sets this from the local clock, while DataReferencia comes from the adjustment.
        /// </summary>
        private DateTime dataEHora;
        /// <summary>
        /// Only the exact texts "ENTRADA" and "SAIDA" make IsEntrada or IsSaida true; any other
        /// text, lower case included, makes both false.
        /// </summary>
        private string natureza;
        private string historico;
        private string numeroDocumento;
        private decimal quantidade;
        private decimal valor;
        private decimal custoMedio;
        private string origem;
        /// <summary>
        /// Set by OrigemChanged, or to 0 by Atualiza.
        /// </summary>
        private int idOrigem;
        private int idUnidadeDeMedida;
        /// <summary>
        /// Atualiza always sets this to 1.
        /// </summary>
        private decimal multiplo;
        private decimal numeroDeVolumes;
        private int idUnidadeDeVolume;
        private int? idPesagem;
        
        #endregion

        #region Propriedades de Composição
        /// <summary>
        /// Serialized explicitly while ItemDeEstoque carries JsonIgnore, so only the id travels in
        /// JSON.
        /// </summary>
        [JsonProperty]
        public int IdItem
        {
            get => idItem;
            set
            {
                if (idItem == value)
                {
                    return;
                }
                idItem = value;
                // The cache is cleared before the notifications, so a listener that reads
                // ItemDeEstoque in its handler gets the item for the new id.
                itemDeEstoque = null;
                OnPropertyChanged(NomesDePropriedades.ItemDeEstoque);
                OnPropertyChanged(NomesDePropriedades.IdItem);
            }
        }

        [JsonProperty]
        public int IdLocal
        {
            get => idLocal;
            set
            {
                if (idLocal == value)
                {
                    return;
                }
                idLocal = value;
                // Same order as IdItem, so LocalDeArmazenagem listeners see the new location.
                localDeArmazenagem = null;
                OnPropertyChanged(NomesDePropriedades.LocalDeArmazenagem);
                OnPropertyChanged(NomesDePropriedades.IdLocal);
            }
        }
        #endregion

        #region Propriedades de Classe

        public int IdUsuario
        {
            get => idUsuario;
            set
            {
                if (idUsuario == value)
                {
                    return;
                }
                idUsuario = value;
                OnPropertyChanged(NomesDePropriedades.IdUsuario);
            }
        }

        public DateTime DataReferencia
        {
            get => dataReferencia;
            set
            {
                // DateTime equality compares ticks and ignores Kind, so a value that differs only
                // in Kind raises no notification.
                if (DateTime.Equals(dataReferencia, value))
                {
                    return;
                }
                dataReferencia = value;
                OnPropertyChanged(NomesDePropriedades.DataReferencia);
            }
        }

        public DateTime DataEHora
        {
            get => dataEHora;
            set
            {
                if (DateTime.Equals(dataEHora, value))
                {
                    return;
                }
                dataEHora = value;
                OnPropertyChanged(NomesDePropriedades.DataEHora);
            }
        }

        public string Natureza
        {
            get => natureza;
            set
            {
                // An ordinal comparison means a change of case alone counts as a change and
                // notifies.
                if (string.Equals(natureza, value, StringComparison.Ordinal))
                {
                    return;
                }
                natureza = value;
                // IsEntrada and IsSaida are computed from Natureza, so their listeners are told as
                // well.
                OnPropertyChanged(NomesDePropriedades.IsEntrada);
                OnPropertyChanged(NomesDePropriedades.IsSaida);
                OnPropertyChanged(NomesDePropriedades.Natureza);
            }
        }

        public string Historico
        {
            get => historico;
            set
            {
                if (string.Equals(historico, value, StringComparison.Ordinal))
                {
                    return;
                }
                historico = value;
                OnPropertyChanged(NomesDePropriedades.Historico);
            }
        }

        public string NumeroDocumento
        {
            get => numeroDocumento;
            set
            {
                if (string.Equals(numeroDocumento, value, StringComparison.Ordinal))
                {
                    return;
                }
                numeroDocumento = value;
                OnPropertyChanged(NomesDePropriedades.NumeroDocumento);
            }
        }

        public decimal Quantidade
        {
            get => quantidade;
            set
            {
                // decimal equality ignores scale, so setting 1.0 when the value is 1.00 raises
                // nothing.
                if (decimal.Equals(quantidade, value))
                {
                    return;
                }
                quantidade = value;
                OnPropertyChanged(NomesDePropriedades.Quantidade);
            }
        }
        
        public decimal Valor
        {
            get => valor;
            set
            {
                if (decimal.Equals(valor, value))
                {
                    return;
                }
                valor = value;
                OnPropertyChanged(NomesDePropriedades.Valor);
            }
        }

        public decimal CustoMedio
        {
            get => custoMedio;
            set
            {
                if (decimal.Equals(custoMedio, value))
                {
                    return;
                }
                custoMedio = value;
                OnPropertyChanged(NomesDePropriedades.CustoMedio);
            }
        }

        public string Origem
        {
            get => origem;
            set
            {
                if (string.Equals(origem, value, StringComparison.Ordinal))
                {
                    return;
                }
                origem = value;
                OnPropertyChanged(NomesDePropriedades.Origem);
            }
        }

        public int IdOrigem
        {
            get => idOrigem;
            set
            {
                if (idOrigem == value)
                {
                    return;
                }
                idOrigem = value;
                OnPropertyChanged(NomesDePropriedades.IdOrigem);
            }
        }

        public int IdUnidadeDeMedida
        {
            get => idUnidadeDeMedida;
            set
            {
                if (idUnidadeDeMedida == value)
                {
                    return;
                }
                idUnidadeDeMedida = value;
                OnPropertyChanged(NomesDePropriedades.IdUnidadeDeMedida);
            }
        }

        public decimal Multiplo
        {
            get => multiplo;
            set
            {
                if (decimal.Equals(multiplo, value))
                {
                    return;
                }
                multiplo = value;
                OnPropertyChanged(NomesDePropriedades.Multiplo);
            }
        }

        public decimal NumeroDeVolumes
        {
            get => numeroDeVolumes;
            set
            {
                if (decimal.Equals(numeroDeVolumes, value))
                {
                    return;
                }
                numeroDeVolumes = value;
                OnPropertyChanged(NomesDePropriedades.NumeroDeVolumes);
            }
        }

        public int IdUnidadeDeVolume
        {
            get => idUnidadeDeVolume;
            set
            {
                if (idUnidadeDeVolume == value)
                {
                    return;
                }
                idUnidadeDeVolume = value;
                OnPropertyChanged(NomesDePropriedades.IdUnidadeDeVolume);
            }
        }

        public int? IdLote
        {
            get => idLote;
            set
            {
                // Two nulls count as equal, while null against a value counts as a change.
                if (Nullable.Equals(idLote, value))
                {
                    return;
                }
                idLote = value;
                lote = null;
                OnPropertyChanged(NomesDePropriedades.Lote);
                OnPropertyChanged(NomesDePropriedades.IdLote);
            }
        }

        public int? IdPesagem
        {
            get => idPesagem;
            set
            {
                if (Nullable.Equals(idPesagem, value))
                {
                    return;
                }
                idPesagem = value;
                OnPropertyChanged(NomesDePropriedades.IdPesagem);
            }
        }

        /// <summary>
        /// The == comparison on strings is ordinal and case-sensitive.
        /// </summary>
        public bool IsEntrada => Natureza == "ENTRADA";
        public bool IsSaida => Natureza == "SAIDA";
        #endregion

        #region Objetos Compostos
        [JsonIgnore]
        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (itemDeEstoque != null)
                {
                    return itemDeEstoque;
                }
                // Queried only on a read with an empty cache. A missing item throws without
                // caching null, so the next read queries again.
                itemDeEstoque = repositorio.ItensDeEstoque
                                           .Consulta(idItem);
                if (itemDeEstoque == null)
                {
                    throw new Exception($"Item de estoque {idItem} não encontrado!");
                }
                // This overwrites any repository the fetched item already held, whereas Lote below
                // keeps an existing one.
                itemDeEstoque.Repositorio = repositorio;
                return itemDeEstoque;
            }
        }

        [JsonIgnore]
        public LocalDeArmazenagemBO LocalDeArmazenagem
        {
            get
            {
                if (localDeArmazenagem != null)
                {
                    return localDeArmazenagem;
                }
                localDeArmazenagem = repositorio.LocaisDeArmazenagem
                                                .ConsultaLocal(idLocal);
                if (localDeArmazenagem == null)
                {
                    throw new Exception($"Local de armazenagem {idLocal} não encontrado!");
                }
                localDeArmazenagem.Repositorio = repositorio;
                return localDeArmazenagem;
            }
        }

        [JsonIgnore]
        public LocalDePecuariaBO LocalDePecuaria
        {
            get => localDePecuaria;
            set
            {
                // The static object.Equals treats two nulls as equal and otherwise uses the
                // current value's own Equals.
                if (Equals(localDePecuaria, value))
                {
                    return;
                }
                localDePecuaria = value;
                OnPropertyChanged(NomesDePropriedades.LocalDePecuaria);
            }
        }

        [JsonIgnore]
        public LoteDeEstoqueBO Lote
        {
            get
            {
                if (lote != null)
                {
                    return lote;
                }
                // A movement without a lot gives null here instead of an error.
                if (IdLote == null)
                {
                    return null;
                }
                lote = repositorio.LotesDeEstoque.ConsultaLote((int) idLote);
                if (lote == null)
                {
                    throw new Exception($"Lote de estoque {IdLote} não encontrado!");
                }
                lote.Repositorio = lote.Repositorio ?? repositorio;
                return lote;
            }
        }

        #endregion

        public void Atualiza(AjusteDeEstoqueDTO ajuste)
        {
            // Each assignment goes through its setter and notifies. IdLote is set after IdItem, so
            // validaLote compares against the final item.
            TimeStamp = ajuste.TimeStamp;
            IdItem = ajuste.Item.Id;
            IdLocal = ajuste.Local.Id;
            Natureza = ajuste.Natureza;
            NumeroDocumento = ajuste.NumeroDoDocumento;
            // Records when the adjustment was applied, from the local clock, not a time taken from
            // the adjustment.
            DataEHora = DateTime.Now;
            DataReferencia = ajuste.DataReferencia;
            Quantidade = ajuste.Quantidade;
            // Volumes mirror the quantity, both unit ids are the item's unit and Multiplo is 1, so
            // a quantity of 25 gives 25 volumes of the same unit.
            NumeroDeVolumes = ajuste.Quantidade;
            CustoMedio = ajuste.CustoMedio;
            Historico = ajuste.Historico;
            Valor = ajuste.Valor;
            // Adjustments always get the origin "Ajuste" with IdOrigem 0.
            Origem = "Ajuste";
            IdOrigem = 0;
            IdUnidadeDeMedida = ajuste.Item.IdUnidade;
            IdUnidadeDeVolume = ajuste.Item.IdUnidade;
            // Needs a user in the session; the id is looked up on each call.
            IdUsuario = Repositorio.Usuarios.ConsultaUsuarioDaSessao().Id;
            Multiplo = 1M;
            IdLote = ajuste.Lote?.Id;
            validaLote();
            
            void validaLote()
            {
                if (IdLote == null)
                {
                    return; // um movimento sem lote é válido
                }
                // Queries the repository directly rather than reading Lote, so the check does not
                // rely on a lot cached earlier.
                var loteBO = Repositorio.LotesDeEstoque
                                     .ConsultaLote((int)IdLote);
                if (loteBO == null)
                {
                    throw new Exception($"Lote de estoque {IdLote} não encontrado!");
                }
                // This check runs after every field has been assigned, so when it throws the
                // object already holds the adjustment's values.
                if (loteBO.IdItemDeEstoque != IdItem)
                {
                    throw new Exception($"O lote {loteBO.Numero} não pertence ao item de estoque {IdItem} - {ajuste.Item.Nome}!");
                }
            }
        }
        
        /// <summary>
        /// Intended as a PropertyChanged handler on a source object. Id is read by reflection, so
        /// any sender type with an int Id property works.
        /// </summary>
        public void OrigemChanged(object sender,  PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Id")
            {
                return;
            }

            // An exception from the reflection lookup or the int cast is caught, and IdOrigem
            // keeps its previous value.
            try
            {
                IdOrigem = (int)sender.GetType().GetProperty("Id").GetValue(sender, null);
            }
            catch
            {
                //não fazer nada
            }
        }
    }
}
