using Constants;
using DataAccess.Entity;
using DataTransfer.DTO;
using Constants.Constants.Comercial;

using DataTransfer.ValueObject;
using System.Data.Linq.SqlClient;
using Domain.interfaces;

namespace DataAccess.Reader
{
    public partial class CustoAAtivarReader : BasicReader, ICustoAAtivarReader
    {

    }
}
