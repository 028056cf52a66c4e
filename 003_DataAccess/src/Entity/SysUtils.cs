// Namespaces that an entity file imports (using Domain.sysUtils; using Bibliotecas.sysUtil;) and
// from which it uses nothing. They are declared here so those imports resolve; no type is needed.
namespace Domain.sysUtils
{
}

namespace Bibliotecas.sysUtil
{
}
