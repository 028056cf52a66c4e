/*
 * Closed set of the four recipient manifestation events, each with its event code and name.
 * Instances exist only as these static fields, and Tipo turns a stored code back into its instance
 * by scanning the tipos list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Constants.VO
{
    /// <summary>
    /// The recipient's manifestations on an NF-e issued against it, by event code (tpEvento).
    /// </summary>
    public class TipoDeManifestacaoDoDestinatarioVO
    {
        public static readonly TipoDeManifestacaoDoDestinatarioVO ConfirmacaoDaOperacao = new TipoDeManifestacaoDoDestinatarioVO(210200, "Confirmação da Operação");
        public static readonly TipoDeManifestacaoDoDestinatarioVO CienciaDaEmissao = new TipoDeManifestacaoDoDestinatarioVO(210210, "Ciência da Emissão");
        public static readonly TipoDeManifestacaoDoDestinatarioVO DesconhecimentoDaOperacao = new TipoDeManifestacaoDoDestinatarioVO(210220, "Desconhecimento da Operação");
        public static readonly TipoDeManifestacaoDoDestinatarioVO OperacaoNaoRealizada = new TipoDeManifestacaoDoDestinatarioVO(210240, "Operação não Realizada");

        /// <summary>
        /// Every instance must be listed here for Tipo to find it, after the fields so that static
        /// initialization sees them already assigned.
        /// </summary>
        private static readonly List<TipoDeManifestacaoDoDestinatarioVO> tipos = new List<TipoDeManifestacaoDoDestinatarioVO>
        {
            ConfirmacaoDaOperacao, CienciaDaEmissao, DesconhecimentoDaOperacao, OperacaoNaoRealizada
        };

        private TipoDeManifestacaoDoDestinatarioVO(int codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public int Codigo { get; private set; }

        public string Nome { get; private set; }

        /// <summary>
        /// The manifestation with that code, or null when there is none.
        /// </summary>
        public static TipoDeManifestacaoDoDestinatarioVO Tipo(int codigo)
        {
            // Codes are spaced rather than consecutive: Tipo(210210) gives CienciaDaEmissao, while
            // Tipo(210230) matches nothing and returns null.
            return tipos.FirstOrDefault(t => t.Codigo == codigo);
        }
    }
}
