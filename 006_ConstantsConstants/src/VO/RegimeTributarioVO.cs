/*
 * Fixed instances for the four tax regime codes 0 to 3, built through a private constructor so no
 * others can be created. There is no lookup method, so a stored code must be matched by comparing
 * it with Codigo.
 */
namespace Constants.VO
{
    /// <summary>
    /// Tax regime of the issuing company (CRT of the NF-e).
    /// </summary>
    public class RegimeTributarioVO
    {
        /// <summary>
        /// Code 0 is also the default of an int, so a code never assigned compares equal to
        /// NaoDefinido.
        /// </summary>
        public static readonly RegimeTributarioVO NaoDefinido = new RegimeTributarioVO(0, "Não definido");
        public static readonly RegimeTributarioVO SimplesNacional = new RegimeTributarioVO(1, "Simples Nacional");
        public static readonly RegimeTributarioVO SimplesNacionalComExcecao = new RegimeTributarioVO(2, "Simples Nacional - excesso de sublimite de receita bruta");
        public static readonly RegimeTributarioVO RegimeNormal = new RegimeTributarioVO(3, "Regime Normal");

        private RegimeTributarioVO(int codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public int Codigo { get; private set; }

        public string Nome { get; private set; }
    }
}
