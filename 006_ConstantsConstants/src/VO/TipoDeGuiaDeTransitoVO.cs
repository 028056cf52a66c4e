using System.Collections.Generic;
using System.Linq;

namespace Constants.VO
{
    /// <summary>
    /// Kinds of transit guide of the agricultural data of an NF-e (tpGuia); the invoice keeps the code.
    /// </summary>
    public class TipoDeGuiaDeTransitoVO
    {
        public static readonly TipoDeGuiaDeTransitoVO GTA = new TipoDeGuiaDeTransitoVO(1, "GTA - Guia de Trânsito Animal");
        public static readonly TipoDeGuiaDeTransitoVO TTA = new TipoDeGuiaDeTransitoVO(2, "TTA - Termo de Trânsito Animal");
        public static readonly TipoDeGuiaDeTransitoVO DTA = new TipoDeGuiaDeTransitoVO(3, "DTA - Documento de Transferência Animal");
        public static readonly TipoDeGuiaDeTransitoVO ATV = new TipoDeGuiaDeTransitoVO(4, "ATV - Autorização de Trânsito Vegetal");
        public static readonly TipoDeGuiaDeTransitoVO PTV = new TipoDeGuiaDeTransitoVO(5, "PTV - Permissão de Trânsito Vegetal");
        public static readonly TipoDeGuiaDeTransitoVO GTV = new TipoDeGuiaDeTransitoVO(6, "GTV - Guia de Trânsito Vegetal");
        public static readonly TipoDeGuiaDeTransitoVO GuiaFlorestal = new TipoDeGuiaDeTransitoVO(7, "Guia Florestal (DOF, SisFlora - PA e MT, SIAM - MG)");

        /// <summary>
        /// Must list every instance for Tipo to find it. It must also stay after the field
        /// declarations, because static initializers run in text order and an earlier list would
        /// hold nulls.
        /// </summary>
        private static readonly List<TipoDeGuiaDeTransitoVO> todos = new List<TipoDeGuiaDeTransitoVO>
        {
            GTA, TTA, DTA, ATV, PTV, GTV, GuiaFlorestal
        };

        private TipoDeGuiaDeTransitoVO(int codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public int Codigo { get; private set; }

        public string Nome { get; private set; }

        /// <summary>
        /// The entry with that Codigo, or null when there is none.
        /// </summary>
        public static TipoDeGuiaDeTransitoVO Tipo(int codigo)
        {
            // Codes 1 to 7 are unique, so the first match is the only one. Tipo(5) gives PTV, and
            // Tipo(0) or Tipo(8) gives null, which callers must check before reading Nome.
            return todos.FirstOrDefault(t => t.Codigo == codigo);
        }
    }
}
