// Namespaces that some readers import (using Domain.Helpers; using Infra.Helpers;
// using DataTransfer.Consultas; using MySql.Data.MySqlClient; using DataAccess.Context.MySql;) and from which they use nothing. They are declared here, in the
// assembly of those readers, so the imports resolve; no type is needed.
namespace Domain.Helpers
{
}

namespace Infra.Helpers
{
}

namespace DataTransfer.Consultas
{
}

namespace MySql.Data.MySqlClient
{
}

namespace DataAccess.Context.MySql
{
}
