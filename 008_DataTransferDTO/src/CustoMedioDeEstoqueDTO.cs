/*
 * Serializable row of an average stock cost per storage location, stock item and lot, under the
 * contract name DC266 with one-letter member names.
 */
using System.Runtime.Serialization;

namespace DataTransfer.DTO
{
    [DataContract(Name = "DC266", Namespace = "")]
    public class CustoMedioDeEstoqueDTO
    {
        /// <summary>
        /// EmitDefaultValue = false leaves out zero ids, a null lot number and a zero cost when
        /// serialized, so readers get default values for missing members.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "A")]
        public int IdLocalDeArmazenagem { get; set; }

        [DataMember(EmitDefaultValue = false, Name = "B")]
        public int IdItemDeEstoque { get; set; }

        [DataMember(EmitDefaultValue = false, Name = "C")]
        public string NumeroDoLote { get; set; }

        [DataMember(EmitDefaultValue = false, Name = "D")]
        public decimal CustoMedio { get; set; }
    }
}
