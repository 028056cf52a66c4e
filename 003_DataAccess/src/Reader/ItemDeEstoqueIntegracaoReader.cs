/*
 * Lists active stock items and, once the query has run, fills in each item's stock-type name from
 * TipoDeEstoqueVO.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using Domain.entity;
using Domain.interfaces;
using DataTransfer.DTO;
using DataAccess.Entity;
using Constants.VO;

namespace DataAccess.Reader
{
    public partial class ItemDeEstoqueIntegracaoReader : BasicReader
    {
        readonly IRepositorio repositorio = new Repositorio();

        public List<ItemDeEstoqueIntegracaoDTO> ListaItensDeEstoqueAtivos()
        {
            var lista = QueryItensDeEstoque.ToList();

            foreach (var item in lista)
            {
                // Each item needs a non-null TipoDeEstoque. When Tipo returns null for the id,
                // Nome is set to null.
                item.TipoDeEstoque.Nome = TipoDeEstoqueVO.Tipo(item.TipoDeEstoque.IdTipoDeEstoque)?.Nome;
            }

            return lista;
        }
    }
}
