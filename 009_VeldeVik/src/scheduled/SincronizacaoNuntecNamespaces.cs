// Namespaces that SincronizacaoNuntecService.cs imports and from which it uses nothing. They are
// declared here, in the assembly of that service, so the imports resolve; no type is needed.
namespace Domain.Extensions
{
}

namespace Domain.Identities
{
}

namespace DataAccess.query
{
}

namespace VeldeVik.Properties
{
}
