using System.Data.Linq.Mapping;

namespace DataAccess.DBView
{
    /// <summary>
    /// Read-only view mapping: per weighing, the number of documents whose stock movements carry
    /// it and the quantities those movements put in and took out.
    /// </summary>
    [Table(Name = "view_vinculosDePesagem")]
    public class VinculosDePesagemDBView
    {
        [Column(UpdateCheck = UpdateCheck.Never)]
        public int IdPesagem { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public int NumeroDeDocumentos { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal PesoVinculadoEntrada { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal PesoVinculadoSaida { get; set; }
    }
}
