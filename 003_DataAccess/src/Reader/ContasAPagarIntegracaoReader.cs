/*
 * Builds the list of payables for integration and adds each supplier's bank details to it.
 * ListaContasAPagar runs three loaders in a fixed order against the shared contasAPagar field and
 * then returns that same list. The bank-account step only updates entries already in the list, so
 * it has to run after the list is filled. The nested classes hold intermediate rows: advance
 * balances with a cached CNPJ root, and joined account rows.
 */
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Domain.interfaces;
using Infra.TypeExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    public partial class ContasAPagarIntegracaoReader : BasicReader
    {
        /// <summary>
        /// Shared result that the loaders fill and update in place. ListaContasAPagar returns this
        /// same instance.
        /// </summary>
        List<ContaAPagarIntegracaoDTO> contasAPagar;

        public List<ContaAPagarIntegracaoDTO> ListaContasAPagar()
        {
            carregaContasAPagar();
            carregaAdiantamentos();
            // Must run last because it only changes entries already in contasAPagar. If the list
            // is still null here, the foreach throws.
            carregaContasCorrentesDeFornecedores();

            return contasAPagar;
        }

        void carregaContasCorrentesDeFornecedores()
        {
            // The inner join drops any account whose IdBanco matches no Banco row, so such
            // accounts are never chosen.
            var contasCorrentes = from conta in Db.GetTable<ContaCorrenteDeClienteFornecedorEntity>()
                                  join banco in Db.GetTable<Banco>() on conta.IdBanco equals banco.Id
                                  select new ContaCorrente
                                  {
                                      CodigoBanco = banco.Codigo,
                                      IdConta = conta.Id,
                                      IdFornecedor = conta.IdClienteFornecedor,
                                      NomeBanco = banco.Nome,
                                      CodigoAgencia = conta.CodigoAgencia,
                                      Numero = conta.Numero,
                                  };

            // ToLookup runs the query once and groups every account by supplier, so the loop below
            // makes no further database calls.
            var contasPorFornecedor = contasCorrentes.ToLookup(c => c.IdFornecedor);

            foreach (var conta in contasAPagar)
            {
                // Takes the supplier's account with the highest IdConta. For example, with
                // accounts 5 and 9, account 9 is used. A supplier with no accounts gives an empty
                // group, so the result is null.
                var contaCorrente = contasPorFornecedor[conta.IdFornecedor].OrderByDescending(c => c.IdConta).FirstOrDefault();

                // When there is no account, the entry's bank fields stay as they were.
                if (contaCorrente != null)
                {
                    conta.CodigoBanco = contaCorrente.CodigoBanco;
                    conta.NomeBanco = contaCorrente.NomeBanco;
                    conta.CodigoAgencia = contaCorrente.CodigoAgencia;
                    conta.NumeroContaCorrente = contaCorrente.Numero;
                }
            }
        }

        /// <summary>
        /// Returns Left(8) of a 14-character value and null in every other case. A value such as
        /// "12345678000190" gives "12345678". Null, empty, other lengths and an all-zero prefix all
        /// return null.
        /// </summary>
        string calculaRaizDoCnpj(string cnpjCpf)
        {
            if (String.IsNullOrEmpty(cnpjCpf))
                return null;

            if (cnpjCpf.Length != 14)
                return null;

            if (cnpjCpf.Left(8) == "00000000")
                return null;

            return cnpjCpf.Left(8);
        }

        /// <summary>
        /// Advance balance per supplier. RaizDoCnpj is computed on first read and cached.
        /// </summary>
        class SaldoDeAdiantamento
        {
            string cnpj;
            string raizDoCnpj;

            public int IdFornecedor { get; set; }
            public string Cnpj
            {
                get { return cnpj; }
                // Setting Cnpj clears the cached root so that the next read recomputes it from the
                // new value.
                set { cnpj = value; raizDoCnpj = null; }
            }

            public decimal Valor { get; set; }
            /// <summary>
            /// Unlike calculaRaizDoCnpj, this does not check the length. A null result is not
            /// cached, so it is worked out again on each read.
            /// </summary>
            public string RaizDoCnpj
            {
                get
                {
                    if (raizDoCnpj != null)
                        return raizDoCnpj;

                    if (String.IsNullOrEmpty(Cnpj))
                        return null;

                    if (Cnpj.Left(8) == "00000000")
                        return null;

                    raizDoCnpj = Cnpj.Left(8);
                    return raizDoCnpj;
                }
            }
        }

        class ContaCorrente
        {
            public int IdConta { get; set; }
            public int IdFornecedor { get; set; }
            public string CodigoBanco { get; set; }
            public string NomeBanco { get; set; }
            public string CodigoAgencia { get; set; }
            public string Numero { get; set; }
        }
    }
}
