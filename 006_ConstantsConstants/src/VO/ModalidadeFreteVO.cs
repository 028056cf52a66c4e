namespace Constants.VO
{
    /// <summary>
    /// Freight arrangement of an NF-e (modFrete); the invoice stores the code in ModalidadeFrete.
    /// </summary>
    public class ModalidadeFreteVO
    {
        public static readonly ModalidadeFreteVO SemOcorrenciaDeTransporte = new ModalidadeFreteVO(9, "Sem ocorrência de transporte");

        private ModalidadeFreteVO(int codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public int Codigo { get; private set; }

        public string Nome { get; private set; }
    }
}
