/*
 * Holds one TalhaoBO as a change-tracked business object. Its setters store a value only when it
 * differs and report it through LogPropertyChanged, together with CodigoENome when the code or
 * name changes. The farm is loaded lazily through the repository and cached until IdFazenda
 * changes. CodigoENome merges code and name into the single label that LavouraBO puts into
 * cost-centre names.
 */
using Domain.ControleAgricola;
using System;

namespace Domain.PlanejamentoAgricola
{
    public class TalhaoBO : BasicBO
    {
        /// <summary>
        /// Cache for Fazenda, cleared by the IdFazenda setter.
        /// </summary>
        private FazendaBO fazenda;

        private int id;

        /// <summary>
        /// Obtêm/Define Identificador desta TalhaoBO.
        /// </summary>
        public override int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    LogPropertyChanged(TalhaoBO.Mapping.Id);
                }
            }
        }

        private byte[] timeStamp;

        /// <summary>
        /// Obtêm/Define Campo para controle de concorrência desta TalhaoBO. 
        /// </summary>
        public override byte[] TimeStamp
        {
            get
            {
                return timeStamp;
            }
            set
            {
                // object.Equals on arrays compares references, so assigning a new array with the
                // same bytes still counts as a change and is logged.
                if (!object.Equals(timeStamp, value))
                {
                    timeStamp = value;

                    LogPropertyChanged(TalhaoBO.Mapping.TimeStamp);
                }
            }
        }

        private int idAnoAgricola;

        /// <summary>
        /// Obtêm/Define Chave estrangeira para o Ano Agrícola. 
        /// </summary>
        public int IdAnoAgricola
        {
            get
            {
                return idAnoAgricola;
            }
            set
            {
                if (idAnoAgricola != value)
                {
                    idAnoAgricola = value;

                    this.LogPropertyChanged(TalhaoBO.Mapping.IdAnoAgricola);
                }
            }
        }

        private int idFazenda;

        /// <summary>
        /// Obtêm/Define Código da Fazenda desta TalhaoBO. 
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
                    // Dropping the cached farm makes the next read of Fazenda query the new id.
                    this.fazenda = null;

                    LogPropertyChanged(TalhaoBO.Mapping.Fazenda);
                    LogPropertyChanged(TalhaoBO.Mapping.IdFazenda);
                }
            }
        }

        private string codigo;

        public string Codigo
        {
            get
            {
                return codigo;
            }
            set
            {
                if (!string.Equals(codigo, value, StringComparison.Ordinal))
                {
                    codigo = value;

                    // CodigoENome is built from this value, so it is reported as changed too.
                    LogPropertyChanged(TalhaoBO.Mapping.CodigoENome);
                    LogPropertyChanged(TalhaoBO.Mapping.Codigo);
                }
            }
        }

        private string nome;

        public string Nome
        {
            get
            {
                return nome;
            }
            set
            {
                if (!string.Equals(nome, value, StringComparison.Ordinal))
                {
                    nome = value;

                    // CodigoENome also reads the name, so it is flagged alongside Nome.
                    LogPropertyChanged(TalhaoBO.Mapping.CodigoENome);
                    LogPropertyChanged(TalhaoBO.Mapping.Nome);
                }
            }
        }

        private decimal areaUtil;

        public decimal AreaUtil
        {
            get
            {
                return areaUtil;
            }
            set
            {
                // decimal.Equals compares numeric value, so 5.0 and 5.00 count as equal and
                // nothing is logged.
                if (!decimal.Equals(areaUtil, value))
                {
                    areaUtil = value;

                    LogPropertyChanged(TalhaoBO.Mapping.AreaUtil);
                }
            }
        }

        private int? teorDeArgila;

        /// <summary>
        /// Obtêm/Define Quantidade de argila existente no solo do talhão (%). 
        /// </summary>
        public int? TeorDeArgila
        {
            get
            {
                return teorDeArgila;
            }
            set
            {
                if (!Nullable.Equals(teorDeArgila, value))
                {
                    teorDeArgila = value;

                    LogPropertyChanged(TalhaoBO.Mapping.TeorDeArgila);
                }
            }
        }

        /// <summary>
        /// Obtêm/Define Fazenda desta TalhaoBO. 
        /// </summary>
        public FazendaBO Fazenda
        {
            get
            {
                if (this.fazenda != null)
                {
                    return this.fazenda;
                }

                // Any failure here becomes a plain Exception with a fixed message. This includes a
                // null lookup result, which makes the Repositorio assignment throw.
                try
                {
                    this.fazenda = this.repositorio.Fazendas.ConsultaFazenda(this.IdFazenda);
                    // Passing on the repository lets the farm's own lazy properties query the same
                    // one.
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
        /// Obtêm Código e Nome do talhão desta TalhaoBO.
        /// </summary>
        public string CodigoENome
        {
            get
            {
                // Without a code the label is empty, even when a name exists; without a name it is
                // the code alone.
                if (string.IsNullOrWhiteSpace(this.Codigo))
                {
                    return string.Empty;
                }
                else if (string.IsNullOrWhiteSpace(this.Nome))
                {
                    return this.Codigo;
                }
                else if (!this.Nome.Trim().ToUpper().Contains(this.Codigo.Trim().ToUpper()))
                {
                    // The returned parts keep their original case and spacing; trimming and
                    // upper-casing apply only to the check.
                    return this.Codigo + " " + this.Nome;
                }

                return this.Nome;
            }
        }
    }
}
