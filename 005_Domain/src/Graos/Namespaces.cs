// Namespaces that the grain and management accounting files import (using DataTransfer.Helper;
// using DataTransfer.extensoes; using Domain.Comercializacoes; using Infra.Informacoes;
// using Infra.Extensions;) and from which they use nothing. They are declared here, in the
// assembly of those files, so the imports resolve; no type is needed.
namespace DataTransfer.Helper
{
}

namespace DataTransfer.extensoes
{
}

namespace Domain.Comercializacoes
{
}

namespace Infra.Informacoes
{
}

namespace Infra.Extensions
{
}
