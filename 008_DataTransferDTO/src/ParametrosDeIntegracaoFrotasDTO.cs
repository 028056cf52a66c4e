using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The DORNEVO fleet integration: the origin database (the fleet system JMK's), the company its
    /// purchases are accounted to and the accounting rules of the purchases.
    /// </summary>
    public class ParametrosDeIntegracaoFrotasDTO
    {
        public int? IdEmpresa { get; set; }
        public Origem BancoDeDadosDeOrigem { get; set; }
        public List<RegraDeContabilizacaoDeComprasJMKDTO> RegrasDeContabilizacaoDeCompras { get; set; }

        /// <summary>
        /// What a connection to the origin database needs.
        /// </summary>
        public class Origem
        {
            public string Servidor { get; set; }
            public string BancoDeDados { get; set; }
            public string Usuario { get; set; }
            public string Senha { get; set; }
        }
    }
}
