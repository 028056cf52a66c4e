using DataAccess.Context;
using DataTransfer.DTO;
using Domain.entity;
using Domain.interfaces;
using Constants;
using DataAccess;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    public class MovimentoDeEstoqueIntegracaoReader : BasicReader
    {
        /// <summary>
        /// Holds its own repository instance; no members of this reader use it.
        /// </summary>
        readonly Repositorio repositorio = new Repositorio();
    }
}
