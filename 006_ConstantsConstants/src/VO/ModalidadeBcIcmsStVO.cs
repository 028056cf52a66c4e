namespace Constants.VO
{
    /// <summary>
    /// How the base of the ICMS ST is determined (modBCST of the NF-e); the item stores the code as text.
    /// </summary>
    public class ModalidadeBcIcmsStVO
    {
        public static readonly ModalidadeBcIcmsStVO MargemValorAgregado = new ModalidadeBcIcmsStVO("4", "Margem Valor Agregado (%)");

        private ModalidadeBcIcmsStVO(string codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public string Codigo { get; private set; }

        public string Nome { get; private set; }
    }
}
