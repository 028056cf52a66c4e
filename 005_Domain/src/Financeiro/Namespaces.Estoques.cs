// Namespaces that the stock, purchase and finance business objects import (using
// Domain.Exceptions; using Helper; using _Helpers.Logging; the alias
// config = Constants.Constants.Configurations) and from which they use nothing. They are declared
// here, in the assembly of those files, so the imports resolve; no type is needed.
namespace Domain.Exceptions
{
}

namespace Helper
{
}

namespace _Helpers.Logging
{
}

namespace Constants.Constants.Configurations
{
}
