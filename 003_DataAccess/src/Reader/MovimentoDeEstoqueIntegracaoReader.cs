using DataAccess.Context;
using DataAccess.DocumentDB;
using DataAccess.Queries;
using DataTransfer.DTO;
using Domain.entity;
using Domain.interfaces;
using Infra.Helpers;
using Constants;
using Domain.Infra.Helpers;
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
