/*
 * Declares a reader derived from BasicReader whose only member is a private Repositorio instance;
 * it has no methods.
 */
using DataAccess.Context;
using DataAccess.DBView;
using DataTransfer.DTO;
using Domain.interfaces;
using System.Data.Linq;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    public class ArvoreDeAtivacoesDeCustosAgricolasReader : BasicReader
    {
        private readonly IRepositorio repositorio = new Repositorio();

    }
}
