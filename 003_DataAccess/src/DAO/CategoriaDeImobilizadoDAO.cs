using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using Domain.entity;

namespace DataAccess.DAO
{
    /// <summary>
    /// Categories of the fixed-asset items, read and written at once on the current unit of work.
    /// </summary>
    public class CategoriaDeImobilizadoDAO : GenericDAO<CategoriaDeImobilizado>
    {
        public List<CategoriaDeImobilizado> Lista()
        {
            return WorkingUnit.GetDb().GetTable<CategoriaDeImobilizado>().OrderBy(c => c.Nome).ToList();
        }

        /// <summary>
        /// Null when no category has that Id.
        /// </summary>
        public CategoriaDeImobilizado Consulta(int id)
        {
            var categoria = Get(id);
            return categoria.Id == 0 ? null : categoria;
        }

        public void Salva(CategoriaDeImobilizado categoria)
        {
            if (string.IsNullOrWhiteSpace(categoria.Nome))
                throw new Exception("Informe o nome da categoria.");
            if (Save(categoria).HasErrors)
                throw new Exception("Erro ao salvar a categoria de imobilizado.");
        }

        /// <summary>
        /// A category that does not exist, or that items still use, is not deleted.
        /// </summary>
        public void Exclui(int id)
        {
            var categoria = Consulta(id);
            if (categoria == null)
                throw new Exception("Categoria de imobilizado não encontrada.");
            if (WorkingUnit.GetDb().GetTable<ItemDeImobilizadoEntity>().Any(i => i.IdCategoria == id))
                throw new Exception("A categoria " + categoria.Nome + " possui itens e não pode ser excluída.");
            string mensagem;
            if (!Delete(categoria, out mensagem))
                throw new Exception("Não foi possível excluir a categoria de imobilizado: " + mensagem);
        }
    }
}
