// Namespaces that some entity files import (using Transfer; using Transfer.EntityFunction;) and
// from which they use nothing. They are declared here so those imports resolve; no type is needed.
namespace Transfer
{
}

namespace Transfer.EntityFunction
{
}
