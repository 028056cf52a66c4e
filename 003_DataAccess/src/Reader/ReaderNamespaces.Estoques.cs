// Namespaces that the purchase readers import (using DataTransfer.Requisicoes;
// using DataTransfer.Dropdowns; using DataTransfer.InputModels;) and from which they use
// nothing. They are declared here, in the assembly of those readers, so the imports resolve; no
// type is needed.
namespace DataTransfer.Requisicoes
{
}

namespace DataTransfer.Dropdowns
{
}

namespace DataTransfer.InputModels
{
}
