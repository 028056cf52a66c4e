using System.Collections.Generic;
using Domain.entity;
using DataAccess.DAO;

namespace BusinessObjects.manager
{
    /// <summary>
    /// Passes the operations on the categories of the fixed assets straight to its DAO.
    /// </summary>
    public class CategoriaDeImobilizadoManager
    {
        public List<CategoriaDeImobilizado> Lista() => new CategoriaDeImobilizadoDAO().Lista();

        public CategoriaDeImobilizado Consulta(int id) => new CategoriaDeImobilizadoDAO().Consulta(id);

        public void Salva(CategoriaDeImobilizado categoria)
            => new CategoriaDeImobilizadoDAO().Salva(categoria);

        public void Exclui(int id)
            => new CategoriaDeImobilizadoDAO().Exclui(id);
    }
}
