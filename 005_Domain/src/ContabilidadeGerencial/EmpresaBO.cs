using System;
using Infra.TypeExtension;

namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// A company of the group (the legal entity that issues documents and owns the entries).
    /// </summary>
    public class EmpresaBO : BasicBO
    {
        private string nome;

        public string Nome
        {
            get
            {
                return nome;
            }
            set
            {
                if (String.Equals(nome, value, StringComparison.Ordinal))
                    return;
                nome = value;
                NotifyPropertyChanged(nameof(Nome));
            }
        }

        private string razaoSocial;

        public string RazaoSocial
        {
            get
            {
                return razaoSocial;
            }
            set
            {
                if (String.Equals(razaoSocial, value, StringComparison.Ordinal))
                    return;
                razaoSocial = value;
                NotifyPropertyChanged(nameof(RazaoSocial));
            }
        }

        private string cnpjCpf;

        /// <summary>
        /// The CNPJ or CPF as registered (usually formatted).
        /// </summary>
        public string CnpjCpf
        {
            get
            {
                return cnpjCpf;
            }
            set
            {
                if (String.Equals(cnpjCpf, value, StringComparison.Ordinal))
                    return;
                cnpjCpf = value;
                NotifyPropertyChanged(nameof(CnpjCpf));
                NotifyPropertyChanged(nameof(CnpjCpfSemFormatacao));
                NotifyPropertyChanged(nameof(IsJuridica));
            }
        }

        /// <summary>
        /// The CNPJ or CPF without its punctuation, the form documents are compared in.
        /// </summary>
        public string CnpjCpfSemFormatacao
        {
            get
            {
                return this.CnpjCpf.DesformataCnpjCpf();
            }
        }

        /// <summary>
        /// True for a legal person: a CNPJ has 14 digits, a CPF 11.
        /// </summary>
        public bool IsJuridica
        {
            get
            {
                return (this.CnpjCpf.RemoveNonNumericChars() ?? string.Empty).Length == 14;
            }
        }

        private bool ativa;

        public bool Ativa
        {
            get
            {
                return ativa;
            }
            set
            {
                if (ativa == value)
                    return;
                ativa = value;
                NotifyPropertyChanged(nameof(Ativa));
            }
        }

        /// <summary>
        /// The tax regime code (CRT) of the NF-e, a RegimeTributarioVO code; 0 while not defined.
        /// </summary>
        public int CodigoRegimeTributario { get; set; }
        public string Telefone { get; set; }
        public byte[] Logotipo { get; set; }

        /// <summary>
        /// The address of the head office (the company's first EnderecoDeEmpresa).
        /// </summary>
        public Domain.Vendas.EnderecoBO EnderecoDaSede { get; set; }

        /// <summary>
        /// Purchase orders must be committed by approved requisitions (OrdemDeCompraBO.ValidaEmpenho).
        /// </summary>
        public bool ControlarComprasPorEmpenho { get; set; }
    }
}
