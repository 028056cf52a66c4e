using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Queries;
using DataTransfer.DTO;
using DataTransfer.Helpers;
using Domain.DataTransfer.DTO;
using Domain.entity;
using Domain.Helpers;
using Domain.interfaces;
using Infra.Helpers;
using System.Data.Linq;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    /// <summary>
    /// Declares no members; only what the base reader provides is available.
    /// </summary>
    public class RankingDasEmbaladeirasReader : BasicReader
    {
        
    }
}
