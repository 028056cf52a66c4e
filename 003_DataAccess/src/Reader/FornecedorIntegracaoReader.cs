/*
 * Lists the client/supplier records flagged both active and supplier as integration records. The
 * entity's Nome becomes RazaoSocial. Cnpj and Cpf are copied as stored, with no check.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using Domain.entity;
using Domain.interfaces;
using DataTransfer.DTO;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    public class FornecedorIntegracaoReader : BasicReader
    {
        readonly IRepositorio repositorio = new Repositorio();

        IQueryable<FornecedorIntegracaoDTO> QueryFornecedores
        {
            get
            {
                // Both flags must be true. A record that is active but only a client, or a
                // supplier that is inactive, is left out.
                return (from fornecedor in Db.GetTable<ClienteFornecedorEntity>()
                        where fornecedor.Ativo && fornecedor.IsFornecedor
                        select new FornecedorIntegracaoDTO()
                        {
                            IdFornecedor = fornecedor.Id,
                            RazaoSocial = fornecedor.Nome,
                            NomeFantasia = fornecedor.NomeFantasia,
                            Cnpj = fornecedor.Cnpj,
                            Cpf = fornecedor.Cpf
                        });
            }
        }

        public List<FornecedorIntegracaoDTO> ListaFornecedoresAtivos()
        {
            // ToList runs the deferred query once against the database.
            var lista = QueryFornecedores.ToList();

            return lista;
        }
    }
}
